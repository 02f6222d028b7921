namespace BraviRo
{
    /// <summary>
    /// The mouse's button function codes and the names shown for them. A code is 5 bytes; its
    /// position in FunctionTable is the case number findFunctionName and findFunctionStyle use.
    /// The names hold English until the language texts (200 to 235) replace them.
    /// </summary>
    public static class GM62
    {
        public static byte[][] FunctionTable = new byte[][]
        {
            new byte[] { 1, 1, 0, 0, 0 },       // 0 left click
            new byte[] { 1, 2, 0, 0, 0 },       // 1 right click
            new byte[] { 1, 4, 0, 0, 0 },       // 2 middle click
            new byte[] { 1, 8, 0, 0, 0 },       // 3 back (X1)
            new byte[] { 1, 16, 0, 0, 0 },      // 4 forward (X2)
            new byte[] { 3, 1, 0, 0, 0 },       // 5 scroll up
            new byte[] { 3, 255, 0, 0, 0 },     // 6 scroll down
            new byte[] { 4, 1, 0, 0, 0 },       // 7 double click
            new byte[] { 130, 0, 0, 0, 0 },     // 8 new shortcut (a dialog asks for the keys)
            new byte[] { 5, 1, 0, 0, 0 },       // 9 DPI 1
            new byte[] { 5, 2, 0, 0, 0 },       // 10 DPI 2
            new byte[] { 5, 3, 0, 0, 0 },       // 11 DPI 3
            new byte[] { 5, 4, 0, 0, 0 },       // 12 DPI 4
            new byte[] { 5, 5, 0, 0, 0 },       // 13 DPI +
            new byte[] { 5, 6, 0, 0, 0 },       // 14 DPI -
            new byte[] { 5, 7, 0, 0, 0 },       // 15 DPI cycle
            new byte[] { 16, 0, 0, 0, 0 },      // 16 sniper
            new byte[] { 7, 1, 0, 0, 0 },       // 17 mode 1
            new byte[] { 7, 2, 0, 0, 0 },       // 18 mode 2
            new byte[] { 7, 3, 0, 0, 0 },       // 19 mode 3
            new byte[] { 7, 4, 0, 0, 0 },       // 20 mode +
            new byte[] { 7, 5, 0, 0, 0 },       // 21 mode -
            new byte[] { 7, 6, 0, 0, 0 },       // 22 mode cycle
            new byte[] { 8, 1, 0, 0, 0 },       // 23 direct mode 1
            new byte[] { 8, 2, 0, 0, 0 },       // 24 direct mode 2
            new byte[] { 8, 3, 0, 0, 0 },       // 25 direct mode 3
            new byte[] { 15, 0, 0, 0, 0 },      // 26 launch program (none chosen yet)
            new byte[] { 0, 0, 0, 0, 27 },      // 27 unused
            new byte[] { 0, 0, 0, 0, 28 },      // 28 unused
            new byte[] { 0, 0, 0, 0, 29 },      // 29 unused
            new byte[] { 9, 0xCD, 0, 0, 0 },    // 30 play/pause
            new byte[] { 9, 0xB7, 0, 0, 0 },    // 31 stop
            new byte[] { 9, 0xB6, 0, 0, 0 },    // 32 previous track
            new byte[] { 9, 0xB5, 0, 0, 0 },    // 33 next track
            new byte[] { 9, 0xE9, 0, 0, 0 },    // 34 volume +
            new byte[] { 9, 0xEA, 0, 0, 0 },    // 35 volume -
            new byte[] { 9, 0xE2, 0, 0, 0 }     // 36 mute
        };

        // A button with no function; it matches no table entry.
        public static byte[] funcDisabled = new byte[] { 0, 0, 0, 0, 0 };
        // Asks for a new shortcut, as table entry 8.
        public static byte[] funcHotkey = new byte[] { 130, 0, 0, 0, 0 };
        // The DPI cycle code, as table entry 15.
        public static byte[] funcDpiCycle = new byte[] { 5, 7, 0, 0, 0 };

        public static string strFuncButtonL = "Left Click";
        public static string strFuncButtonR = "Right Click";
        public static string strFuncButtonM = "Middle Click";
        public static string strFuncButtonX1 = "Back";
        public static string strFuncButtonX2 = "Forward";
        public static string strFuncScrollUp = "Scroll Up";
        public static string strFuncScrollDown = "Scroll Down";
        public static string strFuncDoubleClks = "Double Click";
        public static string strFuncHotkey = "Shortcut";
        public static string strFuncDpi1 = "DPI 1";
        public static string strFuncDpi2 = "DPI 2";
        public static string strFuncDpi3 = "DPI 3";
        public static string strFuncDpi4 = "DPI 4";
        public static string strFuncDpiInc = "DPI +";
        public static string strFuncDpiDec = "DPI -";
        public static string strFuncDpiCycle = "DPI Cycle";
        public static string strFuncAim = "Sniper";
        public static string strFuncMode1 = "Mode 1";
        public static string strFuncMode2 = "Mode 2";
        public static string strFuncMode3 = "Mode 3";
        public static string strFuncModeInc = "Mode +";
        public static string strFuncModeDec = "Mode -";
        public static string strFuncModeCycle = "Mode Cycle";
        public static string strFuncIMode1 = "Direct Mode 1";
        public static string strFuncIMode2 = "Direct Mode 2";
        public static string strFuncIMode3 = "Direct Mode 3";
        public static string strFuncLaunch = "Launch Program";
        public static string strFuncPlay = "Play/Pause";
        public static string strFuncStop = "Stop";
        public static string strFuncPrev = "Previous";
        public static string strFuncNext = "Next";
        public static string strFuncVolInc = "Volume +";
        public static string strFuncVolDec = "Volume -";
        public static string strFuncMute = "Mute";
        public static string strFuncMacro = "Macro";
        public static string strFuncDisabled = "Disabled";
    }
}
