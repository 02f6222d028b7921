/*
 * Main window of a configuration program for a mouse driven through API. It finds the plugged
 * mouse, upgrades its firmware when the version differs from Project.newFwVersion, loads the
 * mouse's profile into m_Memory and redraws the pages from it. Three DispatcherTimers keep it in
 * step: ListDevice notices plugging every second, SystemTick drains the mouse's reports and writes
 * edits back every 200 ms, and LinkToProgram switches the mode to follow the foreground program.
 * Timers start only in Window_Loaded, once the window handle exists. Closing or minimising sends
 * the window to the tray, and a named mutex lets only one copy run.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Runtime.InteropServices;
using System.Diagnostics;
using Microsoft.Win32;
using System.Windows.Threading;
using System.Collections;
using System.Threading;
using System.Windows.Forms;
using System.IO.Ports;
using System.Security.RightsManagement;
using System.Windows.Media.TextFormatting;
using System.Runtime.Remoting.Messaging;
using System.Net.NetworkInformation;
using Microsoft.Win32.TaskScheduler;

namespace BraviRo
{
    /// <summary>
    /// MainWindow.xaml 的互動邏輯
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Fills an SHFILEINFO for a path; uFlags combines the SHGFI_ values below and cbFileInfo
        /// must be the marshalled size of the struct.
        /// </summary>
        [DllImport("shell32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr SHGetFileInfo(string pszPath, uint dwFileAttributes, ref SHFILEINFO psfi, uint cbFileInfo, uint uFlags);

        /// <summary>
        /// Passed by ref to native code, so the fields must keep this order and these fixed string
        /// sizes.
        /// </summary>
        public struct SHFILEINFO
        {
            public IntPtr hIcon;
            public IntPtr iIcon;
            public uint dwAttributes;
            /// <summary>
            /// Marshalled as an inline buffer of 260 characters, the size of MAX_PATH.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string szDisplayName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
            public string szTypeName;
        };

        public const uint SHGFI_ICON = 0x000000100;     // get icon 
        /// <summary>
        /// Zero, so OR-ing it in changes nothing; a large icon is what SHGFI_ICON gives when
        /// SHGFI_SMALLICON is not set.
        /// </summary>
        public const uint SHGFI_LARGEICON = 0x000000000;     // get large icon
        public const uint SHGFI_SMALLICON = 0x000000001;     // get small icon


        /// <summary>
        /// Every GDI handle obtained from these calls has to be freed through this, or it stays
        /// allocated for the life of the process.
        /// </summary>
        [DllImport("gdi32.dll", EntryPoint = "DeleteObject", SetLastError = true)]
        private static extern bool DeleteObject(IntPtr hObject);


        /// <summary>
        /// With no CharSet the string is marshalled as ANSI, and the runtime resolves the A export,
        /// which matches the method's name.
        /// </summary>
        [DllImport("gdi32", EntryPoint = "AddFontResource")]
        public static extern int AddFontResourceA(string lpFileName);

        [DllImport("gdi32", EntryPoint = "RemoveFontResource")]
        public static extern int RemoveFontResourceA(string lpFileName);

        /// <summary>
        /// conState receives the connection flags; dwReserved must be passed as 0.
        /// </summary>
        [DllImport("wininet.dll", EntryPoint = "InternetGetConnectedState")]
        public static extern Boolean InternetGetConnectedState(out Int32 conState, Int32 dwReserved);

        /// <summary>
        /// Started once a connected mouse's profile is loaded and stopped when it is unplugged, so
        /// IsEnabled also tells SystemTick_Tick whether a mouse is ready.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer LinkToProgram;
        private Languages language;


        /// <summary>
        /// Used with GetWindowThreadProcessId in LinkToProgram_Tick to find which process owns the
        /// foreground window.
        /// </summary>
        [DllImport("user32.dll", ExactSpelling = true, CharSet = CharSet.Auto)]
        static extern IntPtr GetForegroundWindow();

        

        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        static extern int GetWindowThreadProcessId(IntPtr handle, out int processId);

        /// <summary>
        /// CheckSingleInstance finds the running copy by its window title through this.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern IntPtr FindWindow(string lpClassName, string lpWindowName);


        [DllImport("user32.dll")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        /// <summary>
        /// SendMessage waits until the target window has handled the message; PostMessage only
        /// queues it and returns.
        /// </summary>
        [DllImport("User32.dll")]
        public static extern long SendMessage(IntPtr hWnd, uint Msg, uint wParam, uint lParam);

        [DllImport("User32.dll")]
        public static extern long PostMessage(IntPtr hWnd, uint Msg, uint wParam, uint lParam);


        /// <summary>
        /// Returns the colour as a COLORREF, with red in the low byte and blue in the third.
        /// </summary>
        [DllImport("gdi32.dll")]
        internal static extern uint GetPixel(IntPtr hdc, int nXPos, int nYPos);

        [DllImport("user32.dll")]
        internal static extern IntPtr GetWindowDC(IntPtr hWnd);

        /// <summary>
        /// Converts the points in place, which is why the array is marked In and Out.
        /// </summary>
        [DllImport("gdi32.dll")]
        public static extern bool DPtoLP(IntPtr hdc, [In, Out] System.Drawing.Point[] lpPoints, int nCount);


        /// <summary>
        /// A DC from GetDC, GetWindowDC or GetDCEx has to be given back with ReleaseDC on the same
        /// window.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern IntPtr GetDCEx(IntPtr hWnd, IntPtr hrgnClip, DeviceContextValues flags);


        [DllImport("user32")]
        internal static extern IntPtr GetDC(IntPtr hWnd);

        [DllImport("user32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        static extern IntPtr GetDesktopWindow();

        [DllImport("User32")]
        static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);




        /// <summary>
        /// Fills the point in place with the cursor's position in screen coordinates.
        /// </summary>
        [DllImport("user32.dll")]
        static extern bool GetCursorPos(ref System.Drawing.Point lpPoint);

        

        /// <summary>
        /// dwRop is the raster operation that decides how source and destination pixels combine.
        /// </summary>
        [DllImport("gdi32.dll", ExactSpelling = true, CharSet = CharSet.Auto, SetLastError = true)]
        public static extern int BitBlt(IntPtr hDC, int x, int y, int nWidth, int nHeight, IntPtr hSrcDC,
            int xSrc, int ySrc, int dwRop);
        /// <summary>
        /// Refreshed by IsDeviceConnected from API.ListDevice. Entry [0] is the list whose count
        /// tells whether any device is present; [4][0] is converted to int and compared with
        /// Project.newFwVersion.
        /// </summary>
        internal static System.Collections.ArrayList[] DeviceList;

        public System.Windows.FrameworkElement m_draggedSource;
        private DlgCalibration m_DlgCali;

        private volatile int gs_cpiValue;
        /// <summary>
        /// The LED level redrawn by updateLEDUI_DPILevel at the end of updateUIStatus.
        /// </summary>
        public int m_nLEDDpi;
        /// <summary>
        /// One pair per LED: updateUIStatus fills levels 1..4 from indices 0..3 and the logo from
        /// index 4, with the R sequence copied with true and the B sequence with false.
        /// </summary>
        public LedColorSequnce LedDpi1SequnceR, LedDpi2SequnceR, LedDpi3SequnceR, LedDpi4SequnceR, LedLogoSequnceR;
        public LedColorSequnce LedDpi1SequnceB, LedDpi2SequnceB, LedDpi3SequnceB, LedDpi4SequnceB, LedLogoSequnceB;
        /// <summary>
        /// Both looked up in the constructor; FindResource throws if either key is missing from the
        /// resources.
        /// </summary>
        private Style m_DisableStyle;
        private Style m_EnableStyle;


        /// <summary>
        /// Bytes per row of ColorPickerPixels, returned through the out parameter of
        /// createColorPickerPixels.
        /// </summary>
        private int g_PixelsStride;
        private byte[] ColorPickerPixels;
        private System.Windows.Media.Color m_FlowColor;

        private Thread Link;
        private DispatcherTimer m_SystemTick;
        private DispatcherTimer ListDevice;
        /// <summary>
        /// Name of the device ListDevice_Tick last acted on; "" means none, and clearing it makes
        /// the next tick treat a present mouse as newly plugged.
        /// </summary>
        private string OLDDevice;

        private MacroMemory m_MacroMemory;

        /// <summary>
        /// Import and export refuse to run while this is null.
        /// </summary>
        public string strCurrentMacroGroupName { get; set; }

        /// <summary>
        /// While true IsDeviceConnected reports false without asking API for devices.
        /// </summary>
        public bool bIsLockDevice { get; set; }
        /// <summary>
        /// Static, and zero until Window_Loaded sets it.
        /// </summary>
        public static IntPtr m_hWnd;
        public int m_nConnected;
        public  int m_nConnectedBefore;

        public MainWindow()
        {
            // Must come first: FindResource and every named control used below exist only after
            // it.
            InitializeComponent();

            language = new Languages();
            m_Memory = new Memory();
            m_MacroMemory = new MacroMemory(m_Memory);
            LedDpi1SequnceR = new LedColorSequnce();
            LedDpi2SequnceR = new LedColorSequnce();
            LedDpi3SequnceR = new LedColorSequnce();
            LedDpi4SequnceR = new LedColorSequnce();
            LedLogoSequnceR = new LedColorSequnce();
            LedDpi1SequnceB = new LedColorSequnce();
            LedDpi2SequnceB = new LedColorSequnce();
            LedDpi3SequnceB = new LedColorSequnce();
            LedDpi4SequnceB = new LedColorSequnce();
            LedLogoSequnceB = new LedColorSequnce();
            // These styles have to be found before any handler that applies them can run.
            m_EnableStyle = (Style)FindResource("TCOLORBTN_ENABLE");
            m_DisableStyle = (Style)FindResource("TCOLORBTN_DISABLE");
            ColorPickerPixels = createColorPickerPixels(out g_PixelsStride);

            // Reports from the mouse and writing changes back to it.
            m_SystemTick = new DispatcherTimer();
            // DispatcherTimer ticks on the UI thread, so the handlers may touch controls and
            // m_Memory without locking.
            m_SystemTick.Interval = TimeSpan.FromMilliseconds(200);
            m_SystemTick.Tick += SystemTick_Tick;
            // Plugging and unplugging.
            ListDevice = new DispatcherTimer();
            ListDevice.Interval = TimeSpan.FromSeconds(1);
            ListDevice.Tick += ListDevice_Tick;
            // Mode switching by foreground program; started by IsDeviceConnected.
            LinkToProgram = new DispatcherTimer();
            LinkToProgram.Interval = TimeSpan.FromSeconds(1);
            LinkToProgram.Tick += LinkToProgram_Tick;

            // All handlers and bindings are in place before the lists are loaded, so loading
            // drives the same code paths as a user change.
            createKeyFunctionBinding();
            // The level checkboxes' handlers are wired before the first DPI redraw, so a level
            // that the profile has off also disables its controls.
            addDpiDynamicEventHandle();
            createDpiBindValidation();
            bindingValidation(LED1R, LED1R_SLIDER);
            bindingValidation(LED1G, LED1G_SLIDER);
            bindingValidation(LED1B, LED1B_SLIDER);
            bindingValidation(LED2R, LED2R_SLIDER);
            bindingValidation(LED2G, LED2G_SLIDER);
            bindingValidation(LED2B, LED2B_SLIDER);
            addKeyDynamicEventHandle();
            addLEDDynamicEventHandle();
            InitialLanguageSetting();

            // Filled in the constructor so the lists are ready before the window is first shown.
            loadShortcuts();
            loadLaunchPrograms();
            loadMacroGroups();
            loadMousePads();

            // The window handle and device polling have to wait until the window is loaded.
            Loaded += Window_Loaded;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // WindowInteropHelper.Handle is zero until the window's native window exists, which is
            // why this runs here and not in the constructor.
            m_hWnd = new System.Windows.Interop.WindowInteropHelper(this).Handle;
            // The mouse present now is taken as already noticed, so ListDevice only reacts to a
            // later change and a start without a mouse warns once.
            OLDDevice = getDeviceName();
            // Both timers start before DeviceConnected, whose warning is modal; the dialog's
            // nested message loop keeps them ticking, so plugging the mouse in while the warning
            // is open is still noticed.
            m_SystemTick.Start();
            ListDevice.Start();
            DeviceConnected();
        }

        /// <summary>
        /// True when a mouse is present and either its profile is loaded or its firmware was
        /// upgraded; false when locked, absent or the upgrade failed. The absent case also sends
        /// the window to the tray and warns.
        /// </summary>
        internal bool IsDeviceConnected()
        {
            
            if (bIsLockDevice)
                return false;
            // Passing DeviceCount by ref lets API update the count along with the list.
            DeviceList = API.ListDevice(ref DeviceCount);
            if (DeviceList[0].Count <= 0)
            {
                NoDeviceConnected();
                return false;
            }
            else
            {
                // Selects the first listed device; all later API calls address it.
                API.SetUseDevice(0);

                if (Project.newFwVersion != Convert.ToInt32(DeviceList[4][0]))//判斷是否為最新韌體版本       
                {
                    // Overwrites log.txt in the current directory with this single marker line.
                    File.WriteAllText(System.Environment.CurrentDirectory + "\\log.txt", "isNewerFirmwareVersionExist");
                    
                    // Forced close Window and open firmware Upgrade Window
                    while (OwnedWindows.Count > 0)
                        OwnedWindows[0].Close();
                    
                    // The upgrade holds the UI thread until it finishes, so no timer ticks
                    // meanwhile.
                    if (UpgradingFirmware() == false)
                    {
                        // Cleared on both outcomes so the next ListDevice tick sees a name
                        // different from "" and connects again, reading version and profile
                        // afresh. Thread.Sleep then holds the UI thread for three seconds.
                        OLDDevice = "";
                        Thread.Sleep(3000);
                        return false;
                    }
                    OLDDevice = "";
                    Thread.Sleep(3000);
                    // True without loading a profile: the window is shown, and the profile is
                    // loaded by the reconnection on the next ListDevice tick.
                    return true;
                }
                // loadProfileAndSettings(-1, false) copies from ProfileData.FullData without
                // reading, so this read must come first.
                API.ReadProfile(3);
                loadProfileAndSettings(-1, false);
                // From here SystemTick_Tick handles reports and writes changes.
                LinkToProgram.Start();
                return true;
            }
        }

        /// <summary>
        /// Shows the main window only when IsDeviceConnected succeeds; on failure the window stays
        /// as NoDeviceConnected left it, in the tray.
        /// </summary>
        public void DeviceConnected()
        {
            if (IsDeviceConnected())
            {
                // A dialog other than this window that is still marked current is hidden so the
                // main window is not covered.
                if (m_CurrentDiloag != null && m_CurrentDiloag != this)
                    m_CurrentDiloag.Hide();
                Show();
            }
        }


        /// <summary>
        /// Returns the warning's result; with only an OK button that is true when OK was pressed.
        /// </summary>
        public bool NoDeviceConnected()
        {
            ShowInSystemTray();
            string strWarningMsg = language.getTranslatedMsg(41);
            return ShowWarningDialog(strWarningMsg, true, false);
        }

        /// <summary>
        /// Name of the first listed device, or "" when none is plugged in.
        /// </summary>
        private string getDeviceName()
        {
            // Queries API again instead of using DeviceList, and leaves DeviceList unchanged.
            System.Collections.ArrayList[] list = API.ListDevice(ref DeviceCount);
            if (list[0].Count <= 0)
                return "";
            return list[0][0].ToString();
        }

        /// <summary>
        /// Acts only when the first device's name changes, so swapping one mouse for another also
        /// reconnects.
        /// </summary>
        private void ListDevice_Tick(object sender, EventArgs e)
        {
            string strDevice = getDeviceName();
            if (strDevice == OLDDevice)
                return;
            // Recorded before connecting: after a firmware upgrade IsDeviceConnected clears it, so
            // the next tick connects again and reads the profile.
            OLDDevice = strDevice;
            // A nonempty name means a mouse was plugged in.
            if (strDevice.Length > 0)
            {
                DeviceConnected();
            }
            else
            {
                // Stopping it also makes SystemTick_Tick return early until a mouse is connected
                // again.
                LinkToProgram.Stop();
                NoDeviceConnected();
            }
        }

        /// <summary>
        /// Handles every report the mouse sent by itself, then brings any change of the profile to
        /// the mouse. LinkToProgram runs from the moment a connected mouse's profile is loaded
        /// until it is unplugged, so nothing is done while no mouse is connected.
        /// </summary>
        private void SystemTick_Tick(object sender, EventArgs e)
        {
            // Also keeps the tick quiet while the firmware path of IsDeviceConnected has returned
            // without starting LinkToProgram.
            if (!LinkToProgram.IsEnabled)
                return;

            int[] report;
            // Drains every queued report in one tick, so a burst of reports is handled before the
            // profile is synced.
            while ((report = API.ReadReport()) != null)
            {
                // report[0] gives the kind of report and report[1..2] its values; any other kind
                // is skipped.
                switch (report[0])
                {
                    case 1:
                        Dispatch_DPIChanged((byte)report[1]);
                        break;
                    case 2:
                        Dispatch_LockDPI((byte)report[1], (byte)report[2]);
                        break;
                    case 3:
                        Dispatch_Caibration((byte)report[1]);
                        break;
                    case 4:
                        // The button report is handed over with the current mode.
                        IcGM.reportButton(m_Memory.Mode, report[1]);
                        break;
                }
            }
            // syncProfile may mark the memory modified, and WriteConfigurationToDevice writes only
            // then, so a tick with no change sends nothing.
            syncProfile();
            WriteConfigurationToDevice();
        }

        /// <summary>
        /// Switches to the mode whose linked program (m_Memory.LinkProgram1..3, a path or a
        /// program name) is in the foreground.
        /// </summary>
        private void LinkToProgram_Tick(object sender, EventArgs e)
        {
            // Matching is by file name without extension, case-insensitive: a link
            // "C:\Games\Foo.exe" gives "Foo", which matches a process named "foo". Links are tried
            // in order 1..3 and the first match gives mode 0..2; with no match the mode stays.
            string strProcessName;
            try
            {
                int processId;
                GetWindowThreadProcessId(GetForegroundWindow(), out processId);
                // GetProcessById throws when the process is gone, and reading the name of an
                // exited process throws too; both end in the catch below.
                strProcessName = Process.GetProcessById(processId).ProcessName;
            }
            catch (Exception)
            {
                // The program ended in between.
                return;
            }

            string[] links = { m_Memory.LinkProgram1, m_Memory.LinkProgram2, m_Memory.LinkProgram3 };
            for (int nMode = 0; nMode < links.Length; nMode++)
            {
                if (string.IsNullOrEmpty(links[nMode]))
                    continue;
                if (string.Equals(Path.GetFileNameWithoutExtension(links[nMode]), strProcessName, StringComparison.OrdinalIgnoreCase))
                {
                    // Reloads only when the mode differs, so staying in the same program does not
                    // reread the profile every second.
                    if (nMode != m_Memory.Mode)
                        loadProfileAndSettings(nMode, true);
                    return;
                }
            }
        }

        /// <summary>
        /// Brings the mouse to the firmware version the program ships with. Message 45 is shown
        /// while it runs and 46 when it fails.
        /// </summary>
        public bool UpgradingFirmware()
        {
            DlgWarning dlgNotice = new DlgWarning();
            dlgNotice.setSelectedLanguage(language);
            dlgNotice.setMessage(language.getTranslatedMsg(45));
            dlgNotice.changeSkinToUseOK();
            // The notice only informs: it is not modal and takes no input.
            dlgNotice.IsEnabled = false;
            // WPF refuses an owner window that has never been shown, so the owner is set only
            // while this window is visible.
            if (IsVisible)
                dlgNotice.Owner = this;
            dlgNotice.Show();
            // Lets the notice draw before the upgrade holds this thread.
            Dispatcher.Invoke(DispatcherPriority.Background, new System.Action(delegate { }));

            // Runs synchronously on the UI thread; the window does not repaint until it returns.
            bool bResult = API.UpgradeFirmware(Project.newFwVersion);
            dlgNotice.Close();
            if (!bResult)
                ShowWarningDialog(language.getTranslatedMsg(46), true, false);
            return bResult;
        }


        public void LoadConfigurationFromDevice(int nProfile, bool bInform = true)
        {
            // Without bInform ProfileNum is left alone, so loadProfileAndSettings then reloads the
            // profile already selected instead of nProfile.
            if (bInform)
                API.ProfileData.ProfileNum = (byte)nProfile;
        }

        /// <summary>
        /// Loads a profile into m_Memory and every page. nProfile -1 takes the profile now in the
        /// mouse (read by ReadProfile(3)); 0..2 switches to that profile, and with bInform the
        /// mouse makes it its current one.
        /// </summary>
        public void loadProfileAndSettings(int nProfile, bool bInform)
        {
            if (nProfile >= 0)
            {
                // Changes not yet written go to the profile being left.
                syncProfile();
                // Runs while Mode and ProfileNum still name the profile being left, so pending
                // edits land in that profile and not in the new one.
                WriteConfigurationToDevice();
                LoadConfigurationFromDevice(nProfile, bInform);
                if (bInform)
                {
                    // Runs only after ProfileNum has been set to nProfile above.
                    API.ReadProfile(nProfile);
                    API.WriteOnebyteProfile();
                }
            }
            // Mode follows ProfileNum so that Mode and the image copied next refer to the same
            // profile.
            m_Memory.Mode = API.ProfileData.ProfileNum;
            // m_Memory.Profile bytes 16..2063 mirror FullData[ProfileNum] bytes 0..2047:
            // FullData[n][0] lands in Profile[16]. The first 16 bytes of Profile are not touched.
            Array.Copy(API.ProfileData.FullData[API.ProfileData.ProfileNum], 0, m_Memory.Profile, 16, 2048);
            CheckAndRecoverProfileFromMemoryFailure();
            updateUIStatus();
            // Cleared after the redraw, so values set while the pages are redrawn do not count as
            // user edits.
            m_Memory.IsModified = false;
        }

        /// <summary>
        /// If the first 32 bytes read through m_Memory's indexer are all 0xFF, the profile is
        /// treated as blank and reset to defaults; any other byte keeps it. Returns whether a reset
        /// happened.
        /// </summary>
        private bool CheckAndRecoverProfileFromMemoryFailure()
        {
            for (int i = 0; i < 32; i++)
                if (m_Memory[i] != 0xff)
                    return false;

            ResetToDefault();
            return true;
        }

        public bool WriteConfigurationToDevice(bool bDiscardModifiedValue = true)
        {
            // Only modes 0..2 are valid; any other value writes nothing and gives false.
            if (m_Memory.Mode < 0 || m_Memory.Mode >= 3)
                return false;
            // True is passed so IsModified is cleared after the write.
            if (m_Memory.IsModified)
                UpdateToDeviceImmediately(true);
            return true;
        }


        public bool WritebackConfigurationToDeviceAndFile(bool bDiscardModifiedValue = true)
        {
            bool bResult;

            // The && stops at a false device result, so an invalid Mode writes no file and never
            // indexes ProfileNameByMode with it.
            return WriteConfigurationToDevice(true) &&
                   saveProfile(Project.ProfileNameByMode[m_Memory.Mode],
                                ref m_Memory.Profile, out bResult);
        }

        /// <summary>
        /// Brings m_Memory and ProfileData together: m_Memory's image (lighting and lock bytes)
        /// goes into FullData[ProfileNum], the named fields over it, and a difference is copied
        /// back into m_Memory and marks it modified.
        /// </summary>
        private void syncProfile()
        {
            // The image in m_Memory goes into FullData first so that UpdateAllStatus(true) writes
            // the named fields over current bytes and not stale ones.
            Array.Copy(m_Memory.Profile, 16, API.ProfileData.FullData[API.ProfileData.ProfileNum], 0, 2048);
            API.ProfileData.UpdateAllStatus(true);
            byte[] image = API.ProfileData.FullData[API.ProfileData.ProfileNum];
            // One differing byte is enough: the whole 2048-byte image is copied back and the loop
            // stops.
            for (int i = 0; i < 2048; i++)
            {
                if (image[i] != m_Memory.Profile[16 + i])
                {
                    Array.Copy(image, 0, m_Memory.Profile, 16, 2048);
                    m_Memory.IsModified = true;
                    return;
                }
            }
        }

        public void UpdateToDeviceImmediately(bool bClearModified)
        {
            // Synced first, so the mouse gets named-field changes as well as edits made directly
            // in m_Memory.
            syncProfile();
            API.WriteOnebyteProfile();
            // With false the flag stays set, and the next SystemTick writes once more.
            if (bClearModified)
                m_Memory.IsModified = false;
        }

        /// <summary>
        /// Redraws every page from the profile FullData[ProfileNum].
        /// </summary>
        public void updateUIStatus()
        {
            // The opposite direction to syncProfile: false brings FullData into the named fields
            // before the image is copied into m_Memory for the pages.
            API.ProfileData.UpdateAllStatus(false);
            Array.Copy(API.ProfileData.FullData[API.ProfileData.ProfileNum], 0, m_Memory.Profile, 16, 2048);
            LedDpi1SequnceB.Copy(m_Memory, 0, false);
            LedDpi1SequnceR.Copy(m_Memory, 0, true);
            LedDpi2SequnceB.Copy(m_Memory, 1, false);
            LedDpi2SequnceR.Copy(m_Memory, 1, true);
            LedDpi3SequnceB.Copy(m_Memory, 2, false);
            LedDpi3SequnceR.Copy(m_Memory, 2, true);
            LedDpi4SequnceB.Copy(m_Memory, 3, false);
            LedDpi4SequnceR.Copy(m_Memory, 3, true);
            LedLogoSequnceB.Copy(m_Memory, 4, false);
            LedLogoSequnceR.Copy(m_Memory, 4, true);
            // Key and DPI pages first, then the LED page for the level in m_nLEDDpi.
            UpdateUIPage_KEY();
            UpdateUIPage_DPI();
            updateLEDUI_DPILevel(m_nLEDDpi);
        }

        /// <summary>
        /// Writes the profile bytes to the file strFileName; the result is also given as the
        /// return value.
        /// </summary>
        public bool saveProfile(string strFileName, ref byte[] profile, out bool bResult)
        {
            try
            {
                // Overwrites any existing file; only I/O and access errors are caught, and other
                // exceptions reach the caller.
                File.WriteAllBytes(strFileName, profile);
                bResult = true;
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                bResult = false;
            }
            return bResult;
        }

        private void PageKey_Checked(object sender, RoutedEventArgs e)
        {
            ShowPage_KEY();
        }

        private void PageDpi_Checked(object sender, RoutedEventArgs e)
        {
            ShowPage_DPI();
        }

        private void PageLed_Checked(object sender, RoutedEventArgs e)
        {
            ShowPage_LED();
        }

        /// <summary>
        /// Any selection change in the list redraws the advanced sub page.
        /// </summary>
        private void SubPageList_Selected(object sender, SelectionChangedEventArgs e)
        {
            ShowSubPage_Advance();
        }

        private void Apply_Clicked(object sender, RoutedEventArgs e)
        {
            // Named-field changes not yet seen by the tick are taken in first.
            syncProfile();
            // The result is not checked, so a failed write or save shows nothing.
            WritebackConfigurationToDeviceAndFile();
        }

        private void Reset_Clicked(object sender, RoutedEventArgs e)
        {
            ResetToDefault();
        }




        /// <summary>
        /// Scans from the last macro to the first and returns the first checked index, or -1 when
        /// none is checked. A child that is not a RadioButton makes the cast null, and the
        /// resulting exception also gives -1.
        /// </summary>
        public int getCurrentSelectedMacro()
        {
            try
            {
                for (int i = MACROLIST.Children.Count - 1; i >= 0; i--)
                {
                    if ((MACROLIST.Children[i] as System.Windows.Controls.RadioButton).IsChecked == true)
                        return i;
                }
            }
            catch (Exception ex)
            {
               return -1;
            }
            return -1;
        }

        /// <summary>
        /// Null for any index outside the list, -1 included.
        /// </summary>
        public string getSelectedMacroName(int i)
        {
            try
            {
                if (i >= 0 && i < MACROLIST.Children.Count)
                    return (MACROLIST.Children[i] as System.Windows.Controls.RadioButton).Content.ToString();
            }
            catch (Exception ex)
            {

            }
            return null;
        }



        /// <summary>
        /// Null when no macro is selected.
        /// </summary>
        public string strCurrentMacroName
        {
            get
            {
                try
                {
                    return getSelectedMacroName(getCurrentSelectedMacro());
                }
                catch (Exception ex)
                {
                }
                return null;
            }
        }

        public void enableMacroUI()
        {
            // The four buttons follow whether the group list is enabled.
            MCBTN_NEWM.IsEnabled =
            MCBTN_IMPORT.IsEnabled =
            MCBTN_DELETE.IsEnabled =
            MCBTN_COPY.IsEnabled = MACROGRPLIST.IsEnabled;
            // Edit and export are turned off along with the list, but are left as they were when
            // the list is enabled.
            if (MACROGRPLIST.IsEnabled == false)
            {
                MCBTN_EDIT.IsEnabled =
                MCBTN_EXPORT.IsEnabled = false;
            }

        }

        private void MacroImport_Clicked(object sender, RoutedEventArgs e)
        {
            // Copies the chosen file into the current group, overwriting a macro of the same name,
            // then relists the macros.
            Microsoft.Win32.OpenFileDialog ofd = new Microsoft.Win32.OpenFileDialog();
            ofd.FileName = "";
            ofd.InitialDirectory = null;
            ofd.Filter = "Macro File(*.MAC)|*.mac;*.Mac";
            if (ofd.ShowDialog() == true)
            {
                if (ofd.FileName != string.Empty && strCurrentMacroGroupName != null)
                {
                    try
                    {
                        // SafeFileName is the chosen file's name without its folder, so the copy
                        // keeps that name inside the group.
                        File.Copy(ofd.FileName, macroNameToPath(ofd.SafeFileName, false), true);
                        ListingMacros();
                    }
                    catch (SystemException ex)
                    {
                        // Every SystemException that File.Copy raises, such as I/O and access
                        // errors, ends here.
                        ShowWarningDialog("Fail in Import macro", false, false);
                    }
                }
                else
                {
                    ShowWarningDialog("No Selected Item!", false, false);
                }
            }
        }

        private void MacroExport_Clicked(object sender, RoutedEventArgs e)
        {
            // Copies the selected macro's file to a path the user picks, overwriting a file
            // already there.
            string strCurMacroName = strCurrentMacroName;
            if (strCurMacroName == null)
            {
                ShowWarningDialog("No Selected Item!", false, false);
                return;
            }

            // The source path is resolved before the dialog opens, from the macro selected at that
            // moment.
            string strCurMacroFilePath = macroNameToPath(strCurMacroName, true);
            Microsoft.Win32.SaveFileDialog ofd = new Microsoft.Win32.SaveFileDialog();
            ofd.FileName = strCurMacroName;
            ofd.InitialDirectory = null;
            ofd.Filter = "Macro File(*.MAC)|*.mac;*.Mac";

            if (ofd.ShowDialog() == true)
            {
                if (ofd.FileName != string.Empty && strCurrentMacroGroupName != null)
                {
                    try
                    {
                        File.Copy(strCurMacroFilePath, ofd.FileName, true);
                    }
                    catch (SystemException ex)
                    {
                        ShowWarningDialog("Fail in export the selected profile.", false, false);
                    }
                }
                else
                {
                    ShowWarningDialog("No Selected Item!", false, false);
                }
            }
        }


        private void NewGroup_Clicked(object sender, RoutedEventArgs e)
        {
            DlgNewMacro macroGroupsDialog = new DlgNewMacro();
            macroGroupsDialog.setSelectedLanguage(language);
            bool? oRes = ShowDialog(macroGroupsDialog);
            if (oRes == true)
            {
                // A group is created only when the dialog was confirmed.
                createNewMacroGroup(macroGroupsDialog.strMacroGroupName);
            }
            macroGroupsDialog = null;
        }

        private void NewMacro_Clicked(object sender, RoutedEventArgs e)
        {
            // Project.Macorpage stays false for as long as the macro editor is open.
            Project.Macorpage = false;
            DlgMacroEdit macroDialog = new DlgMacroEdit();
            macroDialog.setSelectedLanguage(language);
            macroDialog.IsCreateNew = true;
            // Proposes a macro name ending in .mac for the editor to start with.
            macroDialog.strMacroName = getNewFileName(string.Empty, ".mac", false);
            bool? oRes = ShowDialog(macroDialog);
            if (oRes == true)
            {
                // Only a confirmed editor adds an item; the existing items are left as they are.
                MACROLIST.Children.Add(createMacroItem(macroDialog.strMacroName));
            }
            macroDialog = null;
            Project.Macorpage = true;
        }

        /// <summary>
        /// Shows a warning with Yes/No, or only OK when bOkOnly; bTopmost keeps it above other
        /// windows. True when confirmed.
        /// </summary>
        public bool ShowWarningDialog(string strMsg, bool bOkOnly, bool bTopmost)
        {
            DlgWarning dlgWarning = new DlgWarning();
            dlgWarning.setSelectedLanguage(language);
            dlgWarning.setMessage(strMsg);
            if (bOkOnly)
                dlgWarning.changeSkinToUseOK();
            dlgWarning.Topmost = bTopmost;
            // A dialog closed without a result gives null, which counts as not confirmed.
            return ShowDialog(dlgWarning) == true;
        }

        /// <summary>
        /// Shows a modal dialog, owned by this window while it is visible. The dialog is the
        /// current dialog while it is open; the previous one is put back after.
        /// </summary>
        public bool? ShowDialog(System.Windows.Window dialog)
        {
            // Nested dialogs form a chain: with A open and B shown from A, B is current while open
            // and A is current again after B closes.
            System.Windows.Window previous = m_CurrentDiloag;
            // While the window is hidden in the tray the dialog has no owner, so it can still
            // appear on its own.
            if (IsVisible)
                dialog.Owner = this;
            m_CurrentDiloag = dialog;
            try
            {
                return dialog.ShowDialog();
            }
            finally
            {
                // In finally, so the previous dialog is put back even when ShowDialog throws.
                m_CurrentDiloag = previous;
            }
        }

        /// <summary>
        /// Hides the window and shows the tray icon (made once); clicking it restores the window.
        /// </summary>
        public void ShowInSystemTray()
        {
            if (m_NotifyIcon == null)
            {
                m_NotifyIcon = new NotifyIcon();
                // The stock application icon from System.Drawing is used for the tray.
                m_NotifyIcon.Icon = System.Drawing.SystemIcons.Application;
                m_NotifyIcon.Text = Title;
                // Left clicks restore the window; the menu made below handles Open and Exit.
                m_NotifyIcon.MouseClick += NotifyIcon_MouseClick;
                m_TrayOpen = new ToolStripMenuItem();
                m_TrayOpen.Click += TrayOpen_Clicked;
                m_TrayExit = new ToolStripMenuItem();
                m_TrayExit.Click += TrayExit_Clicked;
                m_NotifyIcon.ContextMenuStrip = new ContextMenuStrip();
                m_NotifyIcon.ContextMenuStrip.Items.Add(m_TrayOpen);
                m_NotifyIcon.ContextMenuStrip.Items.Add(m_TrayExit);
            }
            // The language may have changed since the menu was made.
            m_TrayOpen.Text = language.getTranslatedMsg(47);
            m_TrayExit.Text = language.getTranslatedMsg(48);
            // The icon stays visible after the window is restored.
            m_NotifyIcon.Visible = true;
            Hide();
        }

        private void RestoreFromTray()
        {
            Show();
            // Set after Show so a minimised window comes back at normal size; otherwise
            // Window_StateChanged would send it straight back to the tray.
            WindowState = WindowState.Normal;
            Activate();
        }

        private void NotifyIcon_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // The right button opens the menu.
            if (e.Button == MouseButtons.Left)
                RestoreFromTray();
        }

        private void TrayOpen_Clicked(object sender, EventArgs e)
        {
            RestoreFromTray();
        }

        private void TrayExit_Clicked(object sender, EventArgs e)
        {
            // Set before Shutdown so Window_Closing lets the window close; disposing removes the
            // icon from the tray at once.
            m_bExiting = true;
            m_NotifyIcon.Dispose();
            System.Windows.Application.Current.Shutdown();
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Closing the window only sends it to the tray; Exit in the tray menu ends the program.
            if (m_bExiting)
                return;
            e.Cancel = true;
            ShowInSystemTray();
        }

        private void Window_StateChanged(object sender, EventArgs e)
        {
            // Minimising also hides the window to the tray instead of leaving it on the taskbar.
            if (WindowState == WindowState.Minimized)
                ShowInSystemTray();
        }


        /// <summary>
        /// Static, so it is shared by every MainWindow; set by ShowDialog and hidden by
        /// DeviceConnected.
        /// </summary>
        public static System.Windows.Window m_CurrentDiloag;
        private bool CloseFWWindowFlag;
        private bool FWUpdateDone;
        /// <summary>
        /// Holds the profile image (bytes 16 onward mirror the mouse profile), the current Mode,
        /// the IsModified flag and the three linked programs.
        /// </summary>
        public Memory m_Memory;

        /// <summary>
        /// Updated by reference on every API.ListDevice call.
        /// </summary>
        private int DeviceCount;
        private Process[] allProcesses;
        /// <summary>
        /// Kept in a static field so the mutex stays referenced, and owned, for as long as the
        /// program runs.
        /// </summary>
        private static Mutex m_Mutex;

        [DllImport("user32.dll")]
        private static extern bool ShowWindowAsync(IntPtr hWnd, int nCmdShow);
        /// <summary>
        /// Standard ShowWindow values: 9 restores a minimised window, 1 shows it normally.
        /// </summary>
        private const int SW_RESTORE = 9;
        private const int SW_SHOWNORMAL = 1;

        private NotifyIcon m_NotifyIcon;
        private ToolStripMenuItem m_TrayOpen;
        private ToolStripMenuItem m_TrayExit;
        /// <summary>
        /// Only TrayExit_Clicked sets it; while false, closing the window only hides it.
        /// </summary>
        private bool m_bExiting;

        /// <summary>
        /// True for the first running copy. A second start brings the running window forward and
        /// gets false, so it ends.
        /// </summary>
        public static bool CheckSingleInstance()
        {
            bool bCreatedNew;
            // The mutex is created owned; bCreatedNew is false when another process already made
            // one with this name.
            m_Mutex = new Mutex(true, "BraviRo", out bCreatedNew);
            if (bCreatedNew)
                return true;

            // The running copy is found by the window title "BraviRo"; if none has that title
            // nothing is brought forward, and false is still returned.
            IntPtr hWnd = FindWindow(null, "BraviRo");
            if (hWnd != IntPtr.Zero)
            {
                // Asynchronous so this process does not wait on the other process's message loop.
                ShowWindowAsync(hWnd, SW_RESTORE);
                SetForegroundWindow(hWnd);
            }
            return false;
        }
    }

}
