namespace BraviRo
{
    /// <summary>
    /// Settings shared by the program's windows.
    /// </summary>
    public static class Project
    {
        // The firmware version this program ships with; a mouse with any other version is upgraded.
        public static int newFwVersion = 105;
        // The file each profile (mode) is saved to.
        public static string[] ProfileNameByMode = { "Profile1.dat", "Profile2.dat", "Profile3.dat" };
        // The surfaces the pad list always holds, before the calibrated ones.
        public static string[] DefaultMousePads = { "Default" };
        // False while a macro editor dialog is open.
        public static bool Macorpage = true;
        public static string strCurFontName;
        public static System.Windows.Media.FontFamily CurFontFamily;
    }
}
