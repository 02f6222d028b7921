/*
 * Checks that MousePadFile keeps named surfaces of nine byte parameters in its file across
 * instances, and skips lines it cannot parse. Each test gets its own temporary working directory,
 * so the first Load finds only what that test wrote.
 */
using System;
using System.IO;
using Xunit;

namespace BraviRo.Tests
{
    public class MousePadFileTests
    {
        public MousePadFileTests()
        {
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(dir);
            Environment.CurrentDirectory = dir;
        }

        [Fact]
        public void SurfacesRoundTripThroughTheFile()
        {
            MousePadFile pads = new MousePadFile();
            pads.Load();
            pads.Add("Cloth pad", new byte[] { 47, 30, 37, 24, 47, 30, 56, 36, 0 });
            pads.Add("Desk", new byte[] { 50, 20, 40, 16, 50, 20, 60, 24, 0 });
            // No save is called; the second instance still sees the removal, so Add and RemoveAt
            // write the file themselves.
            pads.RemoveAt(0);

            MousePadFile back = new MousePadFile();
            back.Load();
            Assert.Equal(1, back.Count);
            Assert.Equal("Desk", back.getName(0));
            Assert.Equal(new byte[] { 50, 20, 40, 16, 50, 20, 60, 24, 0 }, back.getParms(0));
        }

        [Fact]
        public void BadLinesAreSkipped()
        {
            // Each bad line breaks one rule: no tab before the numbers, eight values instead of
            // nine, and 256, which does not fit a byte.
            File.WriteAllLines(MousePadFile.FileName, new[]
            {
                "no tab 1 2 3 4 5 6 7 8 9",
                "Eight\t1 2 3 4 5 6 7 8",
                "Too big\t1 2 3 4 5 6 7 8 256",
                "Glass top\t1 2 3 4 5 6 7 8 9",
            });
            MousePadFile pads = new MousePadFile();
            pads.Load();
            Assert.Equal(1, pads.Count);
            Assert.Equal("Glass top", pads.getName(0));
        }
    }
}
