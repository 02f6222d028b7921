/*
 * Checks the translation tables. Every language index from 0 to 8 must answer every message number
 * the sources under src ask for, and text 15 must come back with Environment.NewLine inside it. A
 * choice made on one Languages instance must be picked up, with its font, by the next instance,
 * and with no choice the default language must answer. The constructor gives each test a fresh
 * temporary working directory, which the saved-choice tests rely on to start with nothing saved.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace BraviRo.Tests
{
    public class LanguagesTests
    {
        public LanguagesTests()
        {
            Environment.CurrentDirectory = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
        }

        // The numbers the program asks for: every getTranslatedMsg(<number>) in src/'s code, and the
        // ranges the code reaches by arithmetic or in runs (dialog texts, function names, captions).
        static List<int> AskedNumbers()
        {
            // Walks up from the test binary's directory until a parent holds src, so the sources
            // are found from any output depth; at the root Path.GetDirectoryName gives null and
            // Path.Combine throws, so a tree without src fails instead of looping.
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(dir, "src")))
            {
                dir = Path.GetDirectoryName(dir);
            }
            // The regex only catches literal numbers; computed ones come from the fixed list and
            // ranges, e.g. Range(300, 51) gives 300 through 350, and Distinct drops overlaps.
            return Directory.GetFiles(Path.Combine(dir, "src"), "*.cs")
                .SelectMany(file => Regex.Matches(File.ReadAllText(file), @"getTranslatedMsg\((\d+)\)").Cast<Match>())
                .Select(match => int.Parse(match.Groups[1].Value))
                .Concat(new[] { 11, 96, 97, 138, 139 }).Concat(Enumerable.Range(13, 7)).Concat(Enumerable.Range(40, 9))
                .Concat(Enumerable.Range(50, 8)).Concat(Enumerable.Range(60, 12)).Concat(Enumerable.Range(200, 36))
                .Concat(Enumerable.Range(300, 51)).Distinct().ToList();
        }

        [Fact]
        public void EveryLanguageHoldsEveryNumberTheProgramAsksFor()
        {
            List<int> asked = AskedNumbers();
            Languages languages = new Languages();
            // The missing numbers are joined into the failure message, so a failing language names
            // all of its gaps at once.
            for (int index = 0; index < 9; index++)
            {
                languages.selectLanguage(index);
                // getTranslatedMsg gives an empty string for a number the language lacks, as the
                // last test shows with 12.
                string missing = string.Join(",", asked.Where(n => languages.getTranslatedMsg(n) == ""));
                Assert.True(missing == "", "language " + index + " lacks " + missing);
            }
        }

        [Fact]
        public void PercentNBecomesALineBreak()
        {
            Languages languages = new Languages();
            languages.loadDefaultLanguage();
            Assert.Equal("Please lift the mouse and " + Environment.NewLine + " hold it 5 cm above the detection surface.",
                languages.getTranslatedMsg(15));
        }

        [Fact]
        public void ChosenLanguageIsTheOneANewLanguagesSelectsWithItsFont()
        {
            // This first instance only makes the choice; the assertions read a second instance to
            // show that the choice outlives the object that made it.
            new Languages().selectLanguage(4);
            Languages languages = new Languages();
            Assert.True(languages.selectingLanguage());
            Assert.Equal(4, languages.getSelectedLanguageIndex());
            Assert.Equal("Meiryo", languages.getSelectedFont());
            Assert.Equal("開始", languages.getTranslatedMsg(14));
        }

        [Fact]
        public void WithNoChoiceSavedTheDefaultLanguageAnswers()
        {
            Languages languages = new Languages();
            // With nothing saved, selectingLanguage is false and the caller loads the default
            // itself before asking for texts.
            Assert.False(languages.selectingLanguage());
            languages.loadDefaultLanguage();
            Assert.Equal("OK", languages.getTranslatedMsg(43));
            Assert.Equal("Segoe UI", languages.getSelectedFont());
            // A number the file does not hold gives an empty text.
            Assert.Equal("", languages.getTranslatedMsg(12));
        }
    }
}
