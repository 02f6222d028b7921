/*
 * Checks the key-assignment helpers by their results: the shape and a few fixed entries of the
 * function code table, the text built from a typed shortcut code, codes that text building
 * refuses, and the launch button that runs a stored program. The launch test writes a shell script
 * into a fresh temporary directory and makes it executable with chmod. It then watches for the
 * marker file the script touches, so it needs a Unix shell.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace BraviRo.Tests
{
    public class KeyAssignmentTests
    {
        [Fact]
        public void FunctionTableKeepsTheCodesTheLookupsRestOn()
        {
            byte[][] table = GM62.FunctionTable;
            Assert.All(table, code => Assert.Equal(5, code.Length));
            // Joining each code's bytes with commas makes it a comparable string, so the distinct
            // count equals the table length only when no two codes repeat.
            Assert.Equal(table.Length, table.Select(code => string.Join(",", code)).Distinct().Count());
            Assert.Equal(new byte[] { 1, 1, 0, 0, 0 }, table[0]);
            Assert.Equal(130, table[8][0]);
            Assert.Equal(16, table[16][0]);
            Assert.Equal(15, table[26][0]);
            Assert.DoesNotContain(table, code => code.SequenceEqual(GM62.funcDisabled));
            Assert.Equal(130, GM62.funcHotkey[0]);
            // Assert.Equal compares the arrays element by element, so funcDpiCycle need only match
            // table[15] in content.
            Assert.Equal(table[15], GM62.funcDpiCycle);
        }

        [Fact]
        public void TypedKeysGiveTheShortcutText()
        {
            // Left Ctrl, Left Shift, A, F5 as Windows virtual keys; Scroll Lock has no usage here.
            byte modifiers = (byte)(HidTable.modifierBitOfUsage(HidTable.usageOfVirtualKey(0xA2))
                | HidTable.modifierBitOfUsage(HidTable.usageOfVirtualKey(0xA0)));
            // The code is five bytes: 2 first, then the combined modifier bits, the two key
            // usages, and a trailing zero.
            byte[] code = { 2, modifiers, HidTable.usageOfVirtualKey(0x41), HidTable.usageOfVirtualKey(0x74), 0 };
            Assert.Equal("Ctrl+Shift+A+F5", HidTable.strCodeSequnces(code));
            Assert.Equal(0, HidTable.usageOfVirtualKey(0x91));
        }

        [Fact]
        public void ShortcutTextRefusesCodesItCannotRead()
        {
            // Each code is refused for a different reason: a first byte of 130, a modifier set
            // with both key bytes zero, and a usage of 0xFF.
            Assert.Throws<ArgumentException>(() => HidTable.strCodeSequnces(new byte[] { 130, 0, 0, 0, 0 }));
            Assert.Throws<ArgumentException>(() => HidTable.strCodeSequnces(new byte[] { 2, 1, 0, 0, 0 }));
            Assert.Throws<ArgumentException>(() => HidTable.strCodeSequnces(new byte[] { 2, 0, 0xFF, 0, 0 }));
        }

        [Fact]
        public void LaunchButtonStartsTheProgramKeptForItsModeOnly()
        {
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(dir);
            Environment.CurrentDirectory = dir;
            string mark = Path.Combine(dir, "launched");
            string program = Path.Combine(dir, "launch.sh");
            File.WriteAllText(program, "#!/bin/sh\ntouch '" + mark + "'\n");
            Process.Start("chmod", "+x " + program).WaitForExit();

            // The second setup must replace the first; otherwise the later press would try the
            // missing gone.sh and the mark would never appear.
            IcGM.setupLaunchpad(0, 4, Path.Combine(dir, "gone.sh"));
            IcGM.setupLaunchpad(0, 4, program);
            // A press whose first argument is 1 must start nothing, because the program was kept
            // for 0; the half-second wait gives a wrongly started script time to leave its mark.
            IcGM.reportButton(1, 4);
            Thread.Sleep(500);
            Assert.False(File.Exists(mark));

            IcGM.reportButton(0, 4);
            // The script can finish after reportButton returns, so the loop polls up to 50 times
            // at 100 ms, about five seconds, before the final check.
            for (int i = 0; i < 50 && !File.Exists(mark); i++)
            {
                Thread.Sleep(100);
            }
            Assert.True(File.Exists(mark));
        }
    }
}
