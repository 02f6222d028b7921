using System.Collections.Generic;

namespace BraviRo
{
    /// <summary>
    /// The profile being edited: a 16-byte header (byte 0 the mode) and then the 2048-byte
    /// profile image, with the macro group chosen for each button.
    /// </summary>
    public class Memory
    {
        private const int HeaderSize = 16;

        public byte[] Profile = new byte[HeaderSize + 2048];

        private Dictionary<int, string> m_MacroGroups = new Dictionary<int, string>();

        /// <summary>
        /// Byte i of the image (Profile[16 + i]); a write marks the profile modified.
        /// </summary>
        public byte this[int i]
        {
            get { return Profile[HeaderSize + i]; }
            set
            {
                Profile[HeaderSize + i] = value;
                IsModified = true;
            }
        }

        /// <summary>
        /// The profile number 0..2, kept in header byte 0.
        /// </summary>
        public int Mode
        {
            get { return Profile[0]; }
            set { Profile[0] = (byte)value; }
        }

        public bool IsModified { get; set; }

        public string Picture { get; set; }

        public string LinkProgram1 { get; set; }

        public string LinkProgram2 { get; set; }

        public string LinkProgram3 { get; set; }

        /// <summary>
        /// Sets the macro name the profile keeps for a device button (1, 2, 4, 5, 6, 7, 25, 26).
        /// </summary>
        public void setMacroName(int button, string name)
        {
            switch (button)
            {
                case 1: API.ProfileData.Macro1Name = name; break;
                case 2: API.ProfileData.Macro2Name = name; break;
                case 4: API.ProfileData.Macro4Name = name; break;
                case 5: API.ProfileData.Macro5Name = name; break;
                case 6: API.ProfileData.Macro6Name = name; break;
                case 7: API.ProfileData.Macro7Name = name; break;
                case 25: API.ProfileData.Macro25Name = name; break;
                case 26: API.ProfileData.Macro26Name = name; break;
            }
        }

        public void setMacroGroup(int button, string group)
        {
            m_MacroGroups[button] = group;
        }

        /// <summary>
        /// The macro group set for a button, or null when none was set.
        /// </summary>
        public string getMacroGroup(int button)
        {
            string group;
            return m_MacroGroups.TryGetValue(button, out group) ? group : null;
        }
    }
}
