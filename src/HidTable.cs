using System;
using System.Collections.Generic;

namespace BraviRo
{
    /// <summary>
    /// HID keyboard usages: the Windows virtual key each one is typed with, its name, and the text
    /// of a shortcut code {2, modifiers, key1, key2, key3}. The modifier usages 0xE0 to 0xE7 are
    /// the modifier byte's bits 0 to 7 (LCtrl, LShift, LAlt, LWin, RCtrl, RShift, RAlt, RWin).
    /// </summary>
    public static class HidTable
    {
        private static readonly byte[] s_usageOfVk = new byte[256];
        private static readonly string[] s_names = new string[256];

        // Keys outside the letter, digit and F-key runs: virtual key, usage, name.
        private static readonly int[] s_otherVks =
        {
            0x0D, 0x1B, 0x08, 0x09, 0x20, 0xBD, 0xBB, 0xDB, 0xDD, 0xDC, 0xBA, 0xDE, 0xC0, 0xBC, 0xBE, 0xBF,
            0x2D, 0x24, 0x21, 0x2E, 0x23, 0x22, 0x27, 0x25, 0x28, 0x26,
            0xA2, 0xA0, 0xA4, 0x5B, 0xA3, 0xA1, 0xA5, 0x5C
        };
        private static readonly byte[] s_otherUsages =
        {
            0x28, 0x29, 0x2A, 0x2B, 0x2C, 0x2D, 0x2E, 0x2F, 0x30, 0x31, 0x33, 0x34, 0x35, 0x36, 0x37, 0x38,
            0x49, 0x4A, 0x4B, 0x4C, 0x4D, 0x4E, 0x4F, 0x50, 0x51, 0x52,
            0xE0, 0xE1, 0xE2, 0xE3, 0xE4, 0xE5, 0xE6, 0xE7
        };
        private static readonly string[] s_otherNames =
        {
            "Enter", "Esc", "Backspace", "Tab", "Space", "-", "=", "[", "]", "\\", ";", "'", "`", ",", ".", "/",
            "Insert", "Home", "PageUp", "Delete", "End", "PageDown", "Right", "Left", "Down", "Up",
            "Ctrl", "Shift", "Alt", "Win", "RCtrl", "RShift", "RAlt", "RWin"
        };

        static HidTable()
        {
            for (int i = 0; i < 26; i++)
            {
                add(0x41 + i, 0x04 + i, ((char)('A' + i)).ToString());
            }
            // Usages run 1..9 then 0; virtual keys run 0..9.
            for (int i = 0; i < 10; i++)
            {
                add(0x30 + i, i == 0 ? 0x27 : 0x1D + i, i.ToString());
            }
            for (int i = 0; i < 12; i++)
            {
                add(0x70 + i, 0x3A + i, "F" + (i + 1));
            }
            for (int i = 0; i < s_otherVks.Length; i++)
            {
                add(s_otherVks[i], s_otherUsages[i], s_otherNames[i]);
            }
            // The side-less Ctrl, Shift and Alt virtual keys count as the left ones.
            s_usageOfVk[0x11] = 0xE0;
            s_usageOfVk[0x10] = 0xE1;
            s_usageOfVk[0x12] = 0xE2;
        }

        private static void add(int vk, int usage, string name)
        {
            s_usageOfVk[vk] = (byte)usage;
            s_names[usage] = name;
        }

        /// <summary>
        /// HID usage of a Windows virtual key, 0 when the key has none here.
        /// </summary>
        public static byte usageOfVirtualKey(int vk)
        {
            return (vk >= 0 && vk < 256) ? s_usageOfVk[vk] : (byte)0;
        }

        /// <summary>
        /// Name of a HID usage ("A", "F5", "Enter", "Ctrl", ...), null when the usage has none here.
        /// </summary>
        public static string nameOfUsage(byte usage)
        {
            return s_names[usage];
        }

        /// <summary>
        /// Bit of the shortcut modifier byte for a modifier usage (0xE0 to 0xE7), 0 for any other usage.
        /// </summary>
        public static byte modifierBitOfUsage(byte usage)
        {
            return usage >= 0xE0 && usage <= 0xE7 ? (byte)(1 << (usage - 0xE0)) : (byte)0;
        }

        /// <summary>
        /// Text of a shortcut code {2, modifiers, key1, key2, key3}: the modifier names in bit order,
        /// then the keys that are not 0, joined by '+' ("Ctrl+Shift+A"). Throws ArgumentException for
        /// a code that is not a shortcut, has no key, or holds a usage without a name.
        /// </summary>
        public static string strCodeSequnces(byte[] code)
        {
            if (code == null || code.Length != 5 || code[0] != 2)
            {
                throw new ArgumentException("Not a shortcut code.", "code");
            }
            List<string> parts = new List<string>();
            for (int bit = 0; bit < 8; bit++)
            {
                if ((code[1] & (1 << bit)) != 0)
                {
                    parts.Add(s_names[0xE0 + bit]);
                }
            }
            int nKeys = 0;
            for (int i = 2; i < 5; i++)
            {
                if (code[i] == 0)
                {
                    continue;
                }
                if (s_names[code[i]] == null)
                {
                    throw new ArgumentException("Unknown key usage " + code[i] + ".", "code");
                }
                parts.Add(s_names[code[i]]);
                nKeys++;
            }
            if (nKeys == 0)
            {
                throw new ArgumentException("The shortcut has no key.", "code");
            }
            return string.Join("+", parts);
        }
    }
}
