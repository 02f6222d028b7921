using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;

namespace BraviRo
{
    /// <summary>
    /// The launchpad: which program each mode's button starts. The table lives in Launchpad.txt in
    /// the current directory, one "mode TAB button TAB path" a line, so it survives a restart.
    /// </summary>
    public static class IcGM
    {
        private const string LaunchpadFile = "Launchpad.txt";

        /// <summary>
        /// Keeps path as the program the button starts in the mode, replacing any earlier one.
        /// </summary>
        public static void setupLaunchpad(int mode, int button, string path)
        {
            string key = mode + "\t" + button + "\t";
            List<string> lines = new List<string>();
            if (File.Exists(LaunchpadFile))
            {
                foreach (string line in File.ReadAllLines(LaunchpadFile))
                {
                    if (!line.StartsWith(key, StringComparison.Ordinal))
                    {
                        lines.Add(line);
                    }
                }
            }
            lines.Add(key + path);
            File.WriteAllLines(LaunchpadFile, lines);
        }

        /// <summary>
        /// The mouse reported a press of a launch button: starts the program kept for that mode
        /// and button. Nothing happens when none is kept; a program that can't be started (gone
        /// since it was chosen) is left alone.
        /// </summary>
        public static void reportButton(int mode, int button)
        {
            string path = getLaunchpad(mode, button);
            if (string.IsNullOrEmpty(path))
            {
                return;
            }
            try
            {
                Process.Start(path);
            }
            catch (Win32Exception)
            {
            }
        }

        private static string getLaunchpad(int mode, int button)
        {
            if (!File.Exists(LaunchpadFile))
            {
                return null;
            }
            string key = mode + "\t" + button + "\t";
            foreach (string line in File.ReadAllLines(LaunchpadFile))
            {
                if (line.StartsWith(key, StringComparison.Ordinal))
                {
                    return line.Substring(key.Length);
                }
            }
            return null;
        }
    }
}
