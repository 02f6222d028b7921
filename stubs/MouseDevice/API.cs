// Stand-in for the mouse and its driver library, which can't be had here. It keeps the mouse's
// state in the StandInMouse folder under the current directory:
//   mouse.txt     settings, one key=value a line (plugged, firmware, calibration, pixel, squal,
//                 profile = the mouse's current profile); created with defaults on first use and
//                 re-read on every call, so it can be edited while the program runs.
//   profiles.bin  the three 2048-byte profile images; a new mouse has blank memory (all 0xFF).
//   launch.txt    the launch registers, one a line: profile, button and the paths, tab separated.
//   reports.txt   reports the mouse sends by itself, one a line ("dpi 2", "lock 1 2", "cali 1",
//                 "button 4"); ReadReport takes them from the top and removes them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;

namespace BraviRo
{
    public static class API
    {
        public delegate void Cal_SensorCallBack(int[] Data);

        private const int ImageSize = 2048;
        private static readonly string[] ReportKinds = { "", "dpi", "lock", "cali", "button" };
        // How many values each kind takes.
        private static readonly int[] ReportValues = { 0, 1, 2, 1, 1 };

        private static Cal_SensorCallBack m_CalCallBack;
        private static SynchronizationContext m_CalContext;
        private static Timer m_CalTimer;

        private static string MouseFile(string name)
        {
            string folder = Path.Combine(Environment.CurrentDirectory, "StandInMouse");
            Directory.CreateDirectory(folder);
            return Path.Combine(folder, name);
        }

        private static Dictionary<string, string> ReadSettings()
        {
            var settings = new Dictionary<string, string>
            {
                { "plugged", "1" }, { "firmware", "105" }, { "calibration", "ok" },
                { "pixel", "47" }, { "squal", "30" }, { "profile", "0" }
            };
            string file = MouseFile("mouse.txt");
            if (!File.Exists(file))
                WriteSettings(settings);
            foreach (string line in File.ReadAllLines(file))
            {
                int eq = line.IndexOf('=');
                if (eq > 0)
                    settings[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
            }
            return settings;
        }

        private static void WriteSettings(Dictionary<string, string> settings)
        {
            File.WriteAllLines(MouseFile("mouse.txt"), settings.Select(s => s.Key + "=" + s.Value));
        }

        private static byte[] ReadImages()
        {
            string file = MouseFile("profiles.bin");
            if (!File.Exists(file))
                File.WriteAllBytes(file, Enumerable.Repeat((byte)0xFF, 3 * ImageSize).ToArray());
            return File.ReadAllBytes(file);
        }

        /// <summary>
        /// [0] the device names, empty when no mouse is plugged in; [4][0] the firmware version.
        /// </summary>
        public static ArrayList[] ListDevice(ref int count)
        {
            ArrayList[] list = { new ArrayList(), new ArrayList(), new ArrayList(), new ArrayList(), new ArrayList() };
            Dictionary<string, string> settings = ReadSettings();
            count = 0;
            if (settings["plugged"] == "1")
            {
                list[0].Add("BraviRo Mouse");
                list[4].Add(int.Parse(settings["firmware"]));
                count = 1;
            }
            return list;
        }

        public static void SetUseDevice(int index)
        {
            // There is only one stand-in mouse, so there is nothing to choose.
        }

        /// <summary>
        /// Reads profile n (0..2) into FullData[n]; 3 reads all three and takes the mouse's current
        /// profile as ProfileNum. The named fields then show FullData[ProfileNum].
        /// </summary>
        public static void ReadProfile(int n)
        {
            byte[] images = ReadImages();
            for (int i = 0; i < 3; i++)
                if (n == i || n == 3)
                    Array.Copy(images, i * ImageSize, ProfileData.FullData[i], 0, ImageSize);
            if (n == 3)
                ProfileData.ProfileNum = byte.Parse(ReadSettings()["profile"]);
            ProfileData.UpdateAllStatus(false);
        }

        /// <summary>
        /// Stores the named fields and FullData[ProfileNum] as the mouse's image ProfileNum and makes
        /// it the current profile.
        /// </summary>
        public static void WriteOnebyteProfile()
        {
            ProfileData.UpdateAllStatus(true);
            byte[] images = ReadImages();
            Array.Copy(ProfileData.FullData[ProfileData.ProfileNum], 0, images, ProfileData.ProfileNum * ImageSize, ImageSize);
            File.WriteAllBytes(MouseFile("profiles.bin"), images);
            Dictionary<string, string> settings = ReadSettings();
            settings["profile"] = ProfileData.ProfileNum.ToString();
            WriteSettings(settings);
        }

        /// <summary>
        /// 0C C4 06 07 00 00 starts the calibration: the callback gets {0} at once, then after about
        /// 5 s {1, pixel, squal} or {2} as mouse.txt says. Other commands are ignored.
        /// </summary>
        public static void SendCommand(byte[] cmd, int length)
        {
            if (!cmd.Take(6).SequenceEqual(new byte[] { 0x0C, 0xC4, 0x06, 0x07, 0x00, 0x00 }))
                return;
            Dictionary<string, string> settings = ReadSettings();
            int[] result = settings["calibration"] == "fail" ? new[] { 2 }
                : new[] { 1, int.Parse(settings["pixel"]), int.Parse(settings["squal"]) };
            Cal_SensorCallBack callBack = m_CalCallBack;
            SynchronizationContext context = m_CalContext;
            Answer(callBack, context, new[] { 0 });
            if (m_CalTimer != null)
                m_CalTimer.Dispose();
            m_CalTimer = new Timer(state => Answer(callBack, context, result), null, 5000, Timeout.Infinite);
        }

        // Calls the callback on the thread that registered it (directly when that thread had no
        // SynchronizationContext).
        private static void Answer(Cal_SensorCallBack callBack, SynchronizationContext context, int[] data)
        {
            if (callBack == null)
                return;
            if (context != null)
                context.Post(d => callBack((int[])d), data);
            else
                callBack(data);
        }

        public static void SetCal_SensorCallBack(Cal_SensorCallBack cb)
        {
            m_CalCallBack = cb;
            m_CalContext = SynchronizationContext.Current;
        }

        /// <summary>
        /// Keeps the programs that a profile's button launches (launch.txt).
        /// </summary>
        public static void writeLaunchAPRegister(int profile, int button, string[] paths)
        {
            string file = MouseFile("launch.txt");
            string key = profile + "\t" + button + "\t";
            List<string> lines = File.Exists(file) ? File.ReadAllLines(file).Where(l => !l.StartsWith(key)).ToList() : new List<string>();
            lines.Add(key + string.Join("\t", paths));
            File.WriteAllLines(file, lines);
        }

        /// <summary>
        /// The next report from reports.txt, or null: {1, level}, {2, action, level},
        /// {3, action}, {4, button}. Lines that can't be read, or don't hold the number of
        /// values their kind takes, are dropped.
        /// </summary>
        public static int[] ReadReport()
        {
            string file = MouseFile("reports.txt");
            if (!File.Exists(file))
                return null;
            List<string> lines = File.ReadAllLines(file).ToList();
            if (lines.Count == 0)
                return null;
            int[] report = null;
            while (report == null && lines.Count > 0)
            {
                string[] words = lines[0].Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                lines.RemoveAt(0);
                int kind = words.Length > 1 ? Array.IndexOf(ReportKinds, words[0]) : -1;
                if (kind <= 0 || words.Length != ReportValues[kind] + 1)
                    continue;
                int[] values = new int[words.Length];
                values[0] = kind;
                bool ok = true;
                for (int i = 1; i < words.Length; i++)
                    ok &= int.TryParse(words[i], out values[i]);
                if (ok)
                    report = values;
            }
            File.WriteAllLines(file, lines);
            return report;
        }

        /// <summary>
        /// The mouse takes the new firmware version; false when no mouse is plugged in.
        /// </summary>
        public static bool UpgradeFirmware(int version)
        {
            Dictionary<string, string> settings = ReadSettings();
            if (settings["plugged"] != "1")
                return false;
            settings["firmware"] = version.ToString();
            WriteSettings(settings);
            return true;
        }

        /// <summary>
        /// The profile images and the named fields of FullData[ProfileNum] (a cache that
        /// UpdateAllStatus moves to and from the image).
        /// </summary>
        public static class ProfileData
        {
            public static byte ProfileNum;
            public static byte[][] FullData = { new byte[ImageSize], new byte[ImageSize], new byte[ImageSize] };

            // Buttons 1, 2, 4, 5, 6, 7, 25 (wheel up), 26 (wheel down): codes at 40 + 5 * i,
            // macro names at 232 + 24 * i.
            private static byte[][] m_Buttons = Enumerable.Range(0, 8).Select(i => new byte[5]).ToArray();
            private static string[] m_MacroNames = Enumerable.Repeat("", 8).ToArray();
            // DPI1X, DPI1Y .. DPI4X, DPI4Y, SniperDPIX, SniperDPIY in 50-DPI steps, at 17 + 2 * i.
            private static int[] m_Dpi = new int[10];
            // PixelThresholdDefault, MinSQUALRunDefault, PixelThreshold1, MinSQUALRun1 .. at 9 + i.
            private static byte[] m_Surface = new byte[8];

            public static byte DPIOnOff { get; set; }
            public static byte DPI_Level { get; set; }
            public static bool AngleSnapOn { get; set; }
            public static byte CurrentLiftcutoff { get; set; }
            public static int MousePad_Number { get; set; }
            public static byte LiftDetection { get; set; }

            public static byte PixelThresholdDefault { get { return m_Surface[0]; } set { m_Surface[0] = value; } }
            public static byte MinSQUALRunDefault { get { return m_Surface[1]; } set { m_Surface[1] = value; } }
            public static byte PixelThreshold1 { get { return m_Surface[2]; } set { m_Surface[2] = value; } }
            public static byte MinSQUALRun1 { get { return m_Surface[3]; } set { m_Surface[3] = value; } }
            public static byte PixelThreshold2 { get { return m_Surface[4]; } set { m_Surface[4] = value; } }
            public static byte MinSQUALRun2 { get { return m_Surface[5]; } set { m_Surface[5] = value; } }
            public static byte PixelThreshold3 { get { return m_Surface[6]; } set { m_Surface[6] = value; } }
            public static byte MinSQUALRun3 { get { return m_Surface[7]; } set { m_Surface[7] = value; } }

            public static int DPI1X { get { return m_Dpi[0] * 50; } set { m_Dpi[0] = value / 50; } }
            public static int DPI1Y { get { return m_Dpi[1] * 50; } set { m_Dpi[1] = value / 50; } }
            public static int DPI2X { get { return m_Dpi[2] * 50; } set { m_Dpi[2] = value / 50; } }
            public static int DPI2Y { get { return m_Dpi[3] * 50; } set { m_Dpi[3] = value / 50; } }
            public static int DPI3X { get { return m_Dpi[4] * 50; } set { m_Dpi[4] = value / 50; } }
            public static int DPI3Y { get { return m_Dpi[5] * 50; } set { m_Dpi[5] = value / 50; } }
            public static int DPI4X { get { return m_Dpi[6] * 50; } set { m_Dpi[6] = value / 50; } }
            public static int DPI4Y { get { return m_Dpi[7] * 50; } set { m_Dpi[7] = value / 50; } }
            public static int SniperDPIX { get { return m_Dpi[8] * 50; } set { m_Dpi[8] = value / 50; } }
            public static int SniperDPIY { get { return m_Dpi[9] * 50; } set { m_Dpi[9] = value / 50; } }
            // The XY forms read X and set X and Y.
            public static int DPI1XY { get { return DPI1X; } set { DPI1X = value; DPI1Y = value; } }
            public static int DPI2XY { get { return DPI2X; } set { DPI2X = value; DPI2Y = value; } }
            public static int DPI3XY { get { return DPI3X; } set { DPI3X = value; DPI3Y = value; } }
            public static int DPI4XY { get { return DPI4X; } set { DPI4X = value; DPI4Y = value; } }
            public static int SniperDPIXY { get { return SniperDPIX; } set { SniperDPIX = value; SniperDPIY = value; } }

            // The codes are handed out and taken in as copies.
            public static byte[] B1 { get { return (byte[])m_Buttons[0].Clone(); } set { m_Buttons[0] = (byte[])value.Clone(); } }
            public static byte[] B2 { get { return (byte[])m_Buttons[1].Clone(); } set { m_Buttons[1] = (byte[])value.Clone(); } }
            public static byte[] B4 { get { return (byte[])m_Buttons[2].Clone(); } set { m_Buttons[2] = (byte[])value.Clone(); } }
            public static byte[] B5 { get { return (byte[])m_Buttons[3].Clone(); } set { m_Buttons[3] = (byte[])value.Clone(); } }
            public static byte[] B6 { get { return (byte[])m_Buttons[4].Clone(); } set { m_Buttons[4] = (byte[])value.Clone(); } }
            public static byte[] B7 { get { return (byte[])m_Buttons[5].Clone(); } set { m_Buttons[5] = (byte[])value.Clone(); } }
            public static byte[] WheelUp { get { return (byte[])m_Buttons[6].Clone(); } set { m_Buttons[6] = (byte[])value.Clone(); } }
            public static byte[] WheelDown { get { return (byte[])m_Buttons[7].Clone(); } set { m_Buttons[7] = (byte[])value.Clone(); } }

            public static string Macro1Name { get { return m_MacroNames[0]; } set { m_MacroNames[0] = value; } }
            public static string Macro2Name { get { return m_MacroNames[1]; } set { m_MacroNames[1] = value; } }
            public static string Macro4Name { get { return m_MacroNames[2]; } set { m_MacroNames[2] = value; } }
            public static string Macro5Name { get { return m_MacroNames[3]; } set { m_MacroNames[3] = value; } }
            public static string Macro6Name { get { return m_MacroNames[4]; } set { m_MacroNames[4] = value; } }
            public static string Macro7Name { get { return m_MacroNames[5]; } set { m_MacroNames[5] = value; } }
            public static string Macro25Name { get { return m_MacroNames[6]; } set { m_MacroNames[6] = value; } }
            public static string Macro26Name { get { return m_MacroNames[7]; } set { m_MacroNames[7] = value; } }

            /// <summary>
            /// true: the named fields go into FullData[ProfileNum]; false: they are read from it.
            /// Other bytes of the image are left as they are.
            /// </summary>
            public static void UpdateAllStatus(bool bToImage)
            {
                byte[] image = FullData[ProfileNum];
                if (bToImage)
                {
                    image[0] = DPIOnOff;
                    image[1] = DPI_Level;
                    image[2] = (byte)(AngleSnapOn ? 1 : 0);
                    image[3] = CurrentLiftcutoff;
                    image[4] = (byte)MousePad_Number;
                    image[5] = LiftDetection;
                    Array.Copy(m_Surface, 0, image, 9, 8);
                    for (int i = 0; i < 10; i++)
                    {
                        image[17 + 2 * i] = (byte)m_Dpi[i];
                        image[18 + 2 * i] = (byte)(m_Dpi[i] >> 8);
                    }
                    for (int i = 0; i < 8; i++)
                    {
                        Array.Copy(m_Buttons[i], 0, image, 40 + 5 * i, 5);
                        byte[] name = Encoding.UTF8.GetBytes(m_MacroNames[i] ?? "");
                        Array.Clear(image, 232 + 24 * i, 24);
                        Array.Copy(name, 0, image, 232 + 24 * i, Math.Min(name.Length, 24));
                    }
                }
                else
                {
                    DPIOnOff = image[0];
                    DPI_Level = image[1];
                    AngleSnapOn = image[2] != 0;
                    CurrentLiftcutoff = image[3];
                    MousePad_Number = image[4];
                    LiftDetection = image[5];
                    Array.Copy(image, 9, m_Surface, 0, 8);
                    for (int i = 0; i < 10; i++)
                        m_Dpi[i] = image[17 + 2 * i] | image[18 + 2 * i] << 8;
                    for (int i = 0; i < 8; i++)
                    {
                        m_Buttons[i] = new byte[5];
                        Array.Copy(image, 40 + 5 * i, m_Buttons[i], 0, 5);
                        int length = 0;
                        while (length < 24 && image[232 + 24 * i + length] != 0)
                            length++;
                        m_MacroNames[i] = Encoding.UTF8.GetString(image, 232 + 24 * i, length);
                    }
                }
            }
        }
    }
}
