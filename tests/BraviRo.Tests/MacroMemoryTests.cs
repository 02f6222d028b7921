/*
 * Checks that writeBackQueue turns a macro file in Macros/<group> into the button's macro slot,
 * both in the device profile and in the Memory image. It also checks that a missing, malformed or
 * oversized file leaves both untouched. Each test runs in a fresh working directory with an empty
 * Macros/Group folder, and reads profile 3 first so API.ProfileData starts from that profile.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace BraviRo.Tests
{
    public class MacroMemoryTests
    {
        public MacroMemoryTests()
        {
            Environment.CurrentDirectory = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            Directory.CreateDirectory(Path.Combine("Macros", "Group"));
            API.ReadProfile(3);
        }

        [Fact]
        public void MacroEventsReachTheButtonSlot()
        {
            Memory memory = new Memory();
            memory.setMacroGroup(4, "Group");
            File.WriteAllLines(Path.Combine("Macros", "Group", "Copy.mac"),
                new[] { "KeyDown 224 30", "KeyDown 6 300", "KeyUp 6 0", "MouseDown 1 1000" });

            Assert.True(new MacroMemory(memory).writeBackQueue(4, "Copy"));

            // Button 4 has slot 2: count, then kind, code, delay (little endian) an event.
            byte[] expected = { 4, 1, 224, 30, 0, 1, 6, 44, 1, 2, 6, 0, 0, 3, 1, 232, 3, 0 };
            // Delays are little endian, so 300 becomes 44, 1 and 1000 becomes 232, 3; the slot
            // starts at 1312 + 92·2 = 1496 in FullData and 16 bytes later in memory.Profile, past
            // its header.
            int n = API.ProfileData.ProfileNum;
            API.ReadProfile(n);
            Assert.Equal(expected, API.ProfileData.FullData[n].Skip(1312 + 92 * 2).Take(expected.Length));
            Assert.Equal(expected, memory.Profile.Skip(16 + 1312 + 92 * 2).Take(expected.Length));
            Assert.Equal(new byte[] { 6, 0, 0, 0, 0 }, API.ProfileData.B4);
        }

        [Theory]
        [InlineData(null, 0)]              // no file
        [InlineData("KeyDown 4", 1)]       // a line without a delay
        [InlineData("KeyDown 4 10", 23)]   // more events than the mouse holds
        public void BadMacroIsRefused(string line, int count)
        {
            Memory memory = new Memory();
            memory.setMacroGroup(1, "Group");
            if (line != null)
                File.WriteAllLines(Path.Combine("Macros", "Group", "Bad.mac"), Enumerable.Repeat(line, count));
            // Cloned so the check after re-reading profile 3 compares against the bytes as they
            // were, not against the same array.
            byte[] before = (byte[])API.ProfileData.FullData[API.ProfileData.ProfileNum].Clone();

            Assert.False(new MacroMemory(memory).writeBackQueue(1, "Bad"));

            API.ReadProfile(3);
            Assert.Equal(before, API.ProfileData.FullData[API.ProfileData.ProfileNum]);
            // A refused macro must also leave the Memory image unmarked.
            Assert.False(memory.IsModified);
        }
    }
}
