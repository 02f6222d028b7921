/*
 * Checks the Memory indexer against its profile buffer, the mapping of setMacroName onto
 * API.ProfileData's per-button name fields, and a full write and read-back of the built-in default
 * profile.
 */
using System;
using System.IO;
using Xunit;

namespace BraviRo.Tests
{
    public class ProfileTests
    {
        [Fact]
        public void IndexerIsTheImageAfterTheHeaderAndMarksModified()
        {
            var memory = new Memory();
            memory.Profile[23] = 0x20;
            // Index 7 reads Profile[23], so the indexer sits 16 bytes into the buffer; writing
            // Profile directly leaves IsModified false, and only the indexer write sets it.
            Assert.Equal(0x20, memory[7] & 0x20);
            Assert.False(memory.IsModified);

            memory[7] = 0;

            Assert.Equal(0, memory.Profile[23]);
            Assert.True(memory.IsModified);
        }

        [Fact]
        public void MacroNameLandsInTheFieldOfItsButton()
        {
            var memory = new Memory();
            foreach (int button in new[] { 1, 2, 4, 5, 6, 7, 25, 26 })
                memory.setMacroName(button, "M" + button);

            Assert.Equal(new[] { "M1", "M2", "M4", "M5", "M6", "M7", "M25", "M26" }, new[]
            {
                API.ProfileData.Macro1Name, API.ProfileData.Macro2Name, API.ProfileData.Macro4Name,
                API.ProfileData.Macro5Name, API.ProfileData.Macro6Name, API.ProfileData.Macro7Name,
                API.ProfileData.Macro25Name, API.ProfileData.Macro26Name
            });
        }

        [Fact]
        public void DefaultImageReadBackFromTheMouse()
        {
            Environment.CurrentDirectory = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            API.ProfileData.ProfileNum = 0;
            API.ProfileData.FullData[0] = Properties.Resources.Default;
            API.ProfileData.UpdateAllStatus(false);
            API.WriteOnebyteProfile();
            // Zeroing FullData[0] after the write means the assertions below pass only if
            // ReadProfile(0) refills the fields from what was written.
            API.ProfileData.FullData[0] = new byte[2048];
            API.ProfileData.UpdateAllStatus(false);

            API.ReadProfile(0);

            Assert.Equal(new byte[] { 1, 1, 0, 0, 0 }, API.ProfileData.B1);
            // Only the low four bits of DPIOnOff are compared.
            Assert.Equal(0x0F, API.ProfileData.DPIOnOff & 0x0F);
        }
    }
}
