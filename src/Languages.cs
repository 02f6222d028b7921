using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace BraviRo
{
    /// <summary>
    /// The user interface texts of one language. Each language is a UTF-8 file Languages/XX.txt
    /// beside the program with one message a line, "number=text"; "%n" in a text is a line break.
    /// The chosen language's index is kept in Language.ini in the current directory.
    /// </summary>
    public class Languages
    {
        // Index order of the language buttons: 0 CN, 1 DE, 2 EN, 3 ES, 4 JA, 5 KO, 6 PT, 7 RU, 8 TW.
        static readonly string[] Codes = { "CN", "DE", "EN", "ES", "JA", "KO", "PT", "RU", "TW" };
        static readonly string[] Fonts = { "Microsoft YaHei", "Segoe UI", "Segoe UI", "Segoe UI", "Meiryo",
            "Malgun Gothic", "Segoe UI", "Segoe UI", "Microsoft JhengHei" };
        const int English = 2;
        const string SettingFile = "Language.ini";

        int m_nSelected = English;
        Dictionary<int, string> m_Messages = new Dictionary<int, string>();

        /// <summary>
        /// The message with this number in the loaded language, or "" when the file has none.
        /// </summary>
        public string getTranslatedMsg(int number)
        {
            string text;
            return m_Messages.TryGetValue(number, out text) ? text.Replace("%n", Environment.NewLine) : string.Empty;
        }

        /// <summary>
        /// Loads the language kept in Language.ini; false (nothing loaded) when none was chosen yet.
        /// </summary>
        public bool selectingLanguage()
        {
            int index;
            if (!File.Exists(SettingFile) || !int.TryParse(File.ReadAllText(SettingFile).Trim(), out index)
                || index < 0 || index >= Codes.Length)
            {
                return false;
            }
            load(index);
            return true;
        }

        /// <summary>
        /// Loads English without keeping it as the choice.
        /// </summary>
        public void loadDefaultLanguage()
        {
            load(English);
        }

        /// <summary>
        /// Loads the language with this index and keeps it as the choice.
        /// </summary>
        public void selectLanguage(int index)
        {
            load(index);
            File.WriteAllText(SettingFile, index.ToString());
        }

        public int getSelectedLanguageIndex()
        {
            return m_nSelected;
        }

        /// <summary>
        /// The font family name that shows the selected language (English's while none is selected).
        /// </summary>
        public string getSelectedFont()
        {
            return Fonts[m_nSelected];
        }

        void load(int index)
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Languages", Codes[index] + ".txt");
            m_Messages.Clear();
            foreach (string line in File.ReadAllLines(path, Encoding.UTF8))
            {
                // Lines without a number before '=' are skipped.
                int number;
                int split = line.IndexOf('=');
                if (split > 0 && int.TryParse(line.Substring(0, split), out number))
                {
                    m_Messages[number] = line.Substring(split + 1);
                }
            }
            m_nSelected = index;
        }
    }
}
