namespace BraviRo
{
    /// <summary>
    /// The ten colours of one light's breathing or rainbow (swift/flow) sequence and which of
    /// them are enabled. Lights 0 to 3 are the DPI levels, 4 is the logo. The colours live in a
    /// 30-byte bank of the profile; the mouse plays the 41-byte sequence field: flow flag,
    /// brightness, number of enabled colours, their RGB in order, and the 16-bit enabled mask.
    /// </summary>
    public class LedColorSequnce
    {
        private readonly byte[] m_Colors = new byte[30];
        private readonly bool[] m_Enabled = new bool[10];

        public LedColorSequnce()
        {
            for (int i = 0; i < 10; i++)
                m_Enabled[i] = true;
        }

        /// <summary>
        /// Colour i as a WPF colour; the colours are kept as bytes.
        /// </summary>
        public System.Windows.Media.Color this[int i]
        {
            get { return System.Windows.Media.Color.FromRgb(m_Colors[i * 3], m_Colors[i * 3 + 1], m_Colors[i * 3 + 2]); }
        }

        public bool IsEnabled(int i)
        {
            return m_Enabled[i];
        }

        public void SetEnabled(int i, bool bEnabled)
        {
            m_Enabled[i] = bEnabled;
        }

        /// <summary>
        /// Reads the ten colours from the light's bank and the enabled mask from its field.
        /// </summary>
        public void Copy(Memory m, int led, bool rainbow)
        {
            readBank(m, led, rainbow);
            int nField = getFieldAddress(led, rainbow);
            int nMask = m[nField + 33] | (m[nField + 34] << 8);
            for (int i = 0; i < 10; i++)
                m_Enabled[i] = (nMask & (1 << i)) != 0;
        }

        /// <summary>
        /// Reads the bank's colours (the caller may just have written one), then writes the
        /// sequence field the mouse plays. listName names the page's list; led already says
        /// which light it is.
        /// </summary>
        public void CopyTo(Memory m, int led, bool rainbow, string listName, bool flow, byte brightness)
        {
            readBank(m, led, rainbow);
            int nField = getFieldAddress(led, rainbow);
            int n = 0, nMask = 0;
            for (int i = 0; i < 10; i++)
            {
                if (!m_Enabled[i]) continue;
                m[nField + 3 + n * 3] = m_Colors[i * 3];
                m[nField + 4 + n * 3] = m_Colors[i * 3 + 1];
                m[nField + 5 + n * 3] = m_Colors[i * 3 + 2];
                nMask |= 1 << i;
                n++;
            }
            for (int pos = n * 3; pos < 30; pos++)
                m[nField + 3 + pos] = 0;
            m[nField + 0] = (byte)(flow ? 1 : 0);
            m[nField + 1] = brightness;
            m[nField + 2] = (byte)n;
            m[nField + 33] = (byte)(nMask & 0xFF);
            m[nField + 34] = (byte)(nMask >> 8);
        }

        private void readBank(Memory m, int led, bool rainbow)
        {
            int nBank = led == 4 ? (rainbow ? 1035 : 1005) : (rainbow ? 1095 : 1065) + 60 * led;
            for (int i = 0; i < 30; i++)
                m_Colors[i] = m[nBank + i];
        }

        private static int getFieldAddress(int led, bool rainbow)
        {
            return led == 4 ? (rainbow ? 0xBE : 0x93) : (rainbow ? 480 : 437) + 145 * led;
        }
    }
}
