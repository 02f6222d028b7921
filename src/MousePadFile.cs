using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace BraviRo
{
    /// <summary>
    /// The calibrated surfaces, kept in MousePads.txt in the current directory: one surface a
    /// line, its name, a tab, then its 9 calibration parameters (0..255) separated by spaces.
    /// A line that does not read that way is skipped by Load, and the next Add or RemoveAt
    /// writes the file without it.
    /// </summary>
    public class MousePadFile
    {
        public const string FileName = "MousePads.txt";

        private readonly List<string> m_Names = new List<string>();
        private readonly List<byte[]> m_Parms = new List<byte[]>();

        public int Count
        {
            get { return m_Names.Count; }
        }

        public string getName(int index)
        {
            return m_Names[index];
        }

        public byte[] getParms(int index)
        {
            return (byte[])m_Parms[index].Clone();
        }

        /// <summary>
        /// Reads the surfaces from the file; no file means no surfaces.
        /// </summary>
        public void Load()
        {
            m_Names.Clear();
            m_Parms.Clear();
            string path = Path.Combine(Environment.CurrentDirectory, FileName);
            if (!File.Exists(path))
            {
                return;
            }
            foreach (string line in File.ReadAllLines(path))
            {
                // The name may hold spaces, so the parameters are what follows the last tab.
                int tab = line.LastIndexOf('\t');
                if (tab < 0)
                {
                    continue;
                }
                string[] fields = line.Substring(tab + 1).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                byte[] parms = new byte[9];
                bool ok = fields.Length == 9;
                for (int i = 0; ok && i < 9; i++)
                {
                    ok = byte.TryParse(fields[i], NumberStyles.None, CultureInfo.InvariantCulture, out parms[i]);
                }
                if (ok)
                {
                    m_Names.Add(line.Substring(0, tab));
                    m_Parms.Add(parms);
                }
            }
        }

        /// <summary>
        /// Appends a surface (parms: its 9 parameters) and saves the file.
        /// </summary>
        public void Add(string name, byte[] parms)
        {
            m_Names.Add(name);
            m_Parms.Add((byte[])parms.Clone());
            Save();
        }

        /// <summary>
        /// Removes the surface at index (0 = the first saved surface) and saves the file.
        /// </summary>
        public void RemoveAt(int index)
        {
            m_Names.RemoveAt(index);
            m_Parms.RemoveAt(index);
            Save();
        }

        private void Save()
        {
            string[] lines = new string[m_Names.Count];
            for (int i = 0; i < lines.Length; i++)
            {
                lines[i] = m_Names[i] + "\t" + string.Join(" ", m_Parms[i].Select(b => b.ToString(CultureInfo.InvariantCulture)));
            }
            File.WriteAllLines(Path.Combine(Environment.CurrentDirectory, FileName), lines);
        }
    }
}
