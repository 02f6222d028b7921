using Xunit;

namespace BraviRo.Tests
{
    // Colours are checked through the profile bytes: a WPF Color can't be built under Mono.
    public class LedColorSequnceTests
    {
        // Fills a 10-colour bank with colour i = (10i+1, 10i+2, 10i+3).
        private static void fillBank(Memory m, int bank)
        {
            for (int i = 0; i < 30; i++)
                m[bank + i] = (byte)(10 * (i / 3) + i % 3 + 1);
        }

        // The field holds flow flag, brightness, n, the enabled colours in order (rest 0), mask.
        private static void assertField(Memory m, int field, byte flow, byte brightness, int[] colours)
        {
            Assert.Equal(flow, m[field]);
            Assert.Equal(brightness, m[field + 1]);
            Assert.Equal(colours.Length, m[field + 2]);
            int mask = 0;
            for (int k = 0; k < 10; k++)
                for (int c = 0; c < 3; c++)
                    Assert.Equal(k < colours.Length ? 10 * colours[k] + c + 1 : 0, m[field + 3 + 3 * k + c]);
            foreach (int i in colours)
                mask |= 1 << i;
            Assert.Equal(mask, m[field + 33] | (m[field + 34] << 8));
        }

        [Fact]
        public void DpiLevelRainbowSequenceRoundTrips()
        {
            Memory m = new Memory();
            fillBank(m, 1095 + 60 * 2);
            LedColorSequnce seq = new LedColorSequnce();
            seq.SetEnabled(3, false);
            seq.CopyTo(m, 2, true, "LED1COLOR_SEQ", true, 200);
            assertField(m, 480 + 145 * 2, 1, 200, new[] { 0, 1, 2, 4, 5, 6, 7, 8, 9 });

            LedColorSequnce back = new LedColorSequnce();
            back.Copy(m, 2, true);
            Assert.False(back.IsEnabled(3));
            Assert.True(back.IsEnabled(0) && back.IsEnabled(9));
        }

        [Fact]
        public void LogoBreathRemovedColourStaysRemoved()
        {
            Memory m = new Memory();
            fillBank(m, 1005);
            LedColorSequnce seq = new LedColorSequnce();
            seq.SetEnabled(0, false);
            seq.SetEnabled(5, false);
            seq.CopyTo(m, 4, false, "LED2COLOR_SEQ", false, 90);

            // A reloaded sequence writes the field again without the removed colours.
            LedColorSequnce back = new LedColorSequnce();
            back.Copy(m, 4, false);
            back.CopyTo(m, 4, false, "LED2COLOR_SEQ", false, 60);
            assertField(m, 0x93, 0, 60, new[] { 1, 2, 3, 4, 6, 7, 8, 9 });
            Assert.False(back.IsEnabled(0) || back.IsEnabled(5));
        }
    }
}
