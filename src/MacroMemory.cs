using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace BraviRo
{
    /// <summary>
    /// Macro files and the macro slots of the profile image.
    /// A macro file (Macros/group/name.mac) is plain text, one event a line:
    /// "kind code delay", kind one of KeyDown, KeyUp, MouseDown, MouseUp; code the HID usage of
    /// the key, or the mouse button (1 left, 2 right, 4 middle, 8 back, 16 forward); delay the
    /// milliseconds to wait after the event (0..65535). Example: "KeyDown 4 120".
    /// </summary>
    public class MacroMemory
    {
        public const string MacroFolder = "Macros";
        public const string MacroExt = ".mac";
        // The mouse holds at most this many events a macro.
        public const int MaxEvents = 22;
        // Event kinds 1..4 as they are named in a macro file.
        public static readonly string[] EventKindNames = { "KeyDown", "KeyUp", "MouseDown", "MouseUp" };

        // The macro slots follow this button order; slot s starts at 1312 + 92 * s.
        private static readonly int[] ButtonOrder = { 1, 2, 4, 5, 6, 7, 25, 26 };
        private const int SlotStart = 1312;
        private const int SlotSize = 92;

        private Memory m_Memory;

        public MacroMemory(Memory memory)
        {
            m_Memory = memory;
        }

        /// <summary>
        /// The file of macro name in group: Macros/group/name.mac.
        /// </summary>
        public static string macroFile(string group, string name)
        {
            return Path.Combine(MacroFolder, group, name + MacroExt);
        }

        /// <summary>
        /// Reads a macro file into events {kind, code, delay}. Returns null when the file is
        /// missing or a line is not "kind code delay" with a known kind, a code 0..255 and a
        /// delay 0..65535. Empty lines are skipped.
        /// </summary>
        public static List<int[]> readMacroFile(string path)
        {
            if (!File.Exists(path))
                return null;
            List<int[]> events = new List<int[]>();
            foreach (string line in File.ReadAllLines(path))
            {
                string[] parts = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length == 0)
                    continue;
                int kind = Array.IndexOf(EventKindNames, parts.Length == 3 ? parts[0] : null) + 1;
                int code, delay;
                if (kind == 0 ||
                    !int.TryParse(parts[1], NumberStyles.None, CultureInfo.InvariantCulture, out code) || code > 255 ||
                    !int.TryParse(parts[2], NumberStyles.None, CultureInfo.InvariantCulture, out delay) || delay > 65535)
                    return null;
                events.Add(new int[] { kind, code, delay });
            }
            return events;
        }

        /// <summary>
        /// Writes events {kind, code, delay} as a macro file, one event a line.
        /// </summary>
        public static void writeMacroFile(string path, List<int[]> events)
        {
            List<string> lines = new List<string>();
            foreach (int[] ev in events)
                lines.Add(string.Format(CultureInfo.InvariantCulture, "{0} {1} {2}", EventKindNames[ev[0] - 1], ev[1], ev[2]));
            File.WriteAllLines(path, lines);
        }

        /// <summary>
        /// Puts the events of macro macroName (in the group the Memory keeps for the button) into
        /// the button's macro slot, in m_Memory and in the current profile image, gives the
        /// button the macro code and writes the profile to the mouse. Returns false, changing
        /// nothing, when the button has no slot, or the file is missing, malformed or holds more
        /// than MaxEvents events.
        /// </summary>
        public bool writeBackQueue(int button, string macroName)
        {
            int slot = Array.IndexOf(ButtonOrder, button);
            string group = m_Memory.getMacroGroup(button);
            if (slot < 0 || group == null)
                return false;
            List<int[]> events = readMacroFile(macroFile(group, macroName));
            if (events == null || events.Count > MaxEvents)
                return false;

            // Count, then 4 bytes an event (kind, code, delay little endian); the rest of the
            // slot is cleared.
            byte[] data = new byte[SlotSize];
            data[0] = (byte)events.Count;
            for (int i = 0; i < events.Count; i++)
            {
                data[1 + 4 * i] = (byte)events[i][0];
                data[2 + 4 * i] = (byte)events[i][1];
                data[3 + 4 * i] = (byte)(events[i][2] & 0xFF);
                data[4 + 4 * i] = (byte)(events[i][2] >> 8);
            }
            int offset = SlotStart + SlotSize * slot;
            byte[] image = API.ProfileData.FullData[API.ProfileData.ProfileNum];
            for (int i = 0; i < SlotSize; i++)
            {
                m_Memory[offset + i] = data[i];
                image[offset + i] = data[i];
            }

            byte[] code = { 6, 0, 0, 0, 0 };
            switch (button)
            {
                case 1: API.ProfileData.B1 = code; break;
                case 2: API.ProfileData.B2 = code; break;
                case 4: API.ProfileData.B4 = code; break;
                case 5: API.ProfileData.B5 = code; break;
                case 6: API.ProfileData.B6 = code; break;
                case 7: API.ProfileData.B7 = code; break;
                case 25: API.ProfileData.WheelUp = code; break;
                case 26: API.ProfileData.WheelDown = code; break;
            }
            API.WriteOnebyteProfile();
            return true;
        }
    }
}
