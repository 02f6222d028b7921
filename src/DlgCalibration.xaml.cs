/*
 * Runs a surface calibration dialog for the device in four pages: Start, Prepare, CaliOk and
 * CaliFail. The Start button is enabled only while the surface name has non-whitespace text;
 * clicking it sends a calibration command through API and shows the Prepare page. The device then
 * reports back through Cal_Sensor, registered in the constructor. A start report begins a
 * one-second timer that advances the percentage label toward CalibrationDurty. A success report
 * stores the thresholds and shows CaliOk; a fail report shows CaliFail unless progress is still
 * under 15%. The percentage label doubles as the progress store, and setting it to "0" or "100"
 * starts or stops the timer.
 */
using System;
using System.IO.Ports;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using System.Windows.Media.Animation;
using System.Windows.Threading;

using System.Text.RegularExpressions;

namespace BraviRo
{
    /// <summary>
    /// DlgCalibration.xaml 的互動邏輯
    /// </summary>
    /// 
    public partial class DlgCalibration : Window
    {
        DispatcherTimer m_Tick;//计时器，相应频率
        /// <summary>
        /// Nine bytes filled by saveCalibrateData on success, for the caller to read after the
        /// dialog closes; index 8 is not written here.
        /// </summary>
        public byte[] CaliParms;

        /// <summary>
        /// Kept so ShowNameIsEmpty can pass the same translations to the warning dialog.
        /// </summary>
        Languages m_language = new Languages();
        public string SurfaceName
        {
            get { return this.SURFACE_NAME.Text; }
            set { SURFACE_NAME.Text = value; }
        }
        /// <summary>
        /// Sets every caption from translated message ids; call after construction and before
        /// showing.
        /// </summary>
        public void setSelectedLanguage(Languages language)
        {
            this.m_language = language;

            DLG_TITLE.Content = language.getTranslatedMsg(11);  //Diagnostic Tool
            DLG_SURFACE.Content = language.getTranslatedMsg(13);  //Surface Name
            DBTN_START.Content = language.getTranslatedMsg(14);  //Start
            DLG_TIP1.Content = language.getTranslatedMsg(15);  //Please lift the mouse and %n hold it 5 cm above the detection surface.
            DLG_TIP2.Content = language.getTranslatedMsg(16);  //Calibrating...
            DLG_DETECT.Content = language.getTranslatedMsg(17);  //Detecting...
            DLG_MSG1.Content = language.getTranslatedMsg(18);  //The mouse is ready for use.
            DLG_MSG2.Content = language.getTranslatedMsg(19);  //Calibration failed. Please recalibrate.
            
            DBTN_YES.Content = language.getTranslatedMsg(40);  //Yes
            DBTN_CANCEL.Content = language.getTranslatedMsg(40);  //Yes
        }

        /// <summary>
        /// Number of timer ticks so far; Calibrating_Tick divides it by CalibrationDurty to get the
        /// percentage.
        /// </summary>
        int time = 0;
        /// <summary>
        /// Stays 0 unless CalibrationDurty is set, in which case the first tick (1 &gt; 0) jumps
        /// progress straight to 100.
        /// </summary>
        int caliTimeUp = 0;

        /// <summary>
        /// Maps a requested duration to the tick count for 100%: 5 gives 22, 100 gives 64, 300
        /// gives 150.
        /// </summary>
        public int CalibrationDurty
        {
            get{ return this.caliTimeUp;}
            set//时间范围
            {
                if (value <= 10)
                {
                    this.caliTimeUp = 22;
                }
                else if (value <= 128)
                {
                    this.caliTimeUp = 64;
                }
                else
                {
                    this.caliTimeUp = value / 2;
                }
            }
        }


        /// <summary>
        /// The getter returns the label text with its "%" suffix, so readers such as
        /// Calibrated_Fail must strip it before parsing.
        /// </summary>
        public string Percentage
        {
            get
            {
                return DLG_PERCENTAGE.Content.ToString();
            }
            set
            {
                if (value == "0")//设置0时即开始计时
                {
                    if (this.m_Tick != null)
                    {
                        this.m_Tick.Start();
                    }
                }
                else if (value == "100")
                {
                   this.m_Tick.Stop();
                }
                DLG_PERCENTAGE.Content = value + "%";//改变进度
            }
        }

        public DlgCalibration()
        {
            this.InitializeComponent();

            m_Tick = new DispatcherTimer();
            m_Tick.Tick += new EventHandler(Calibrating_Tick);//添加Tick事件
            m_Tick.Interval = new TimeSpan(0, 0, 0, 1);//1秒

            // The callback is registered in the constructor so that device reports arriving after
            // Start have a handler, and dropped when the dialog closes.
            API.SetCal_SensorCallBack(new API.Cal_SensorCallBack(Cal_Sensor));
            this.Closed += delegate { API.SetCal_SensorCallBack(null); };
            CaliParms = new byte[9];
        }

        //******************* 定义Callback函数 *************************
         
        void Cal_Sensor(int[] Data)
        {
            switch (Data[0])
            {
                case 0 ://CALI_START
                    {
                        Calibrated_Start();
                        break;
                    }
                case 1://CALI_END_SUCCESS
                    {
                        saveCalibrateData(Data);
                        Calibrated_Success();
                        break;
                    }
                case 2://CALI_END_FAIL
                    {
                        Calibrated_Fail();
                        break;
                    }
            }
        }

        #region //******************* 定义“Yes/No”button的事件处理方法 *************************
       
        /// <summary>
        /// Setting DialogResult closes the dialog, which fires Closed and unregisters the sensor
        /// callback; the result is true only if the CaliOk page was showing.
        /// </summary>
        private void Yes_Clicked(object sender, RoutedEventArgs e)
        {
            if (m_Tick.IsEnabled)
            {
                m_Tick.Stop();
            }
            this.m_Tick = null;
            if (this.DialogPage_CaliOk.Visibility == Visibility.Visible)
            {
                this.DialogResult = true;
            }
            else
            {
                this.DialogResult = false;
            }
        }

        void No_Clicked(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
        #endregion

        #region  //******************* 定义 StartWindow_Loaded  方法 *************************

        private void StartWindow_Loaded(object sender, RoutedEventArgs e)
        {
            //***********Configure the Font ******
            if (!string.IsNullOrEmpty(BraviRo.Project.strCurFontName) && BraviRo.Project.CurFontFamily != null)
            {
                this.FontFamily = BraviRo.Project.CurFontFamily;
            }
            //************
            this.ShowInTaskbar = false;

            this.DialogPage_Start.Visibility = Visibility.Visible;
            this.DialogPage_Prepare.Visibility = Visibility.Hidden;
            this.DialogPage_CaliOk.Visibility = Visibility.Hidden;
            this.DialogPage_CaliFail.Visibility = Visibility.Hidden;

            SURFACE_NAME.Focus();//设置焦点

            if (string.IsNullOrWhiteSpace(SURFACE_NAME.Text))
            {
                DBTN_START.IsEnabled = false;
            }
            else
            {
                DBTN_START.IsEnabled = true;
            }
        }
        /// <summary>
        /// Disables this window while the modal warning is open and points
        /// MainWindow.m_CurrentDiloag at the warning, then restores both when it closes.
        /// </summary>
        public void ShowNameIsEmpty()
        {
            this.IsEnabled = false;

            string strerror = "Please enter the surface name first!";

            DlgWarning errDlg = new DlgWarning();
            errDlg.setSelectedLanguage(this.m_language);
            errDlg.setMessage(strerror);
            errDlg.changeSkinToUseOK();
            MainWindow.m_CurrentDiloag = errDlg;
            errDlg.Topmost = true;
            errDlg.ShowDialog();

            MainWindow.m_CurrentDiloag = this;
            this.IsEnabled = true;
        }
        #endregion

        #region//******************* 定义校准情况界面转换的方法 *************************
       
        public void Calibrated_Start()
        {
            Percentage = "0";
        }

        public void Calibrated_Success()
        {
            Percentage = "100";

            this.DialogPage_Start.Visibility = Visibility.Hidden;
            this.DialogPage_Prepare.Visibility = Visibility.Hidden;
            this.DialogPage_CaliOk.Visibility = Visibility.Visible;
            this.DialogPage_CaliFail.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// A fail report that arrives while progress is below 15% only stops the timer and leaves
        /// the Prepare page up; at 15% or more, or if the label cannot be parsed, it finishes the
        /// bar and shows the fail page.
        /// </summary>
        public void Calibrated_Fail()
        {
           
            short tempper = 0;
            //Note when the Percengtage has been percent,delete it and compare,otherwise,it will be exception.
            bool ok = short.TryParse(new Regex(@"%").Replace(Percentage, ""), out tempper);

            if (ok == true && tempper < 15)//是数字
            {             
                m_Tick.Stop();
            }
            else
            {
                Percentage = "100";
                this.DialogPage_Start.Visibility = Visibility.Hidden;
                this.DialogPage_Prepare.Visibility = Visibility.Hidden;
                this.DialogPage_CaliOk.Visibility = Visibility.Hidden;
                this.DialogPage_CaliFail.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Data[1] and Data[2] give three levels each at 0.8x, 1x and 1.2x, truncated by the byte
        /// cast; Data[2] = 7 gives 5, 7 and 8.
        /// </summary>
        public void saveCalibrateData(int[] Data)
        {
            API.ProfileData.PixelThresholdDefault = (byte)Data[1];
            API.ProfileData.MinSQUALRunDefault = (byte)Data[2];

            API.ProfileData.PixelThreshold1 = (byte)(Data[1] * 0.8);
            API.ProfileData.MinSQUALRun1 = (byte)(Data[2] * 0.8);

            API.ProfileData.PixelThreshold2 = (byte)Data[1];
            API.ProfileData.MinSQUALRun2 = (byte)Data[2];

            API.ProfileData.PixelThreshold3 = (byte)(Data[1] * 1.2);
            API.ProfileData.MinSQUALRun3 = (byte)(Data[2] * 1.2);

            // Writes the profile values set just above, so they must be assigned before this call.
            API.WriteOnebyteProfile();

            if (CaliParms.Length == 9)
            {
                // The layout is base pair at 0-1, then the 0.8x, 1x and 1.2x pairs at 2-3, 4-5 and
                // 6-7, each pair ordered as threshold then SQUAL run.
                CaliParms[1] = (byte)Data[2];
                CaliParms[0] = (byte)Data[1];
                CaliParms[2] = (byte)(Data[1] * 0.8);
                CaliParms[3] = (byte)(Data[2] * 0.8);
                CaliParms[4] = (byte)Data[1];
                CaliParms[5] = (byte)Data[2];
                CaliParms[6] = (byte)(Data[1] * 1.2);
                CaliParms[7] = (byte)(Data[2] * 1.2);
            }
        }
        #endregion

        #region  //******************* 定义  Window_MouseMove 和 Window_MouseLeftButtonDown 方法 *************************

        Point gs_WindowMouseXY = new Point(0, 0);

        /// <summary>
        /// Tracks the pointer so the button-down handler knows where the press landed.
        /// </summary>
        void Window_MouseMove(object sender, MouseEventArgs e)
        {
            gs_WindowMouseXY = Mouse.GetPosition(this);
        }

        void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Dragging is allowed only from the top 100 pixels of the window.
                if (gs_WindowMouseXY.Y < 100)
                {
                    // DragMove throws InvalidOperationException when the left button is no longer
                    // down, which the empty catch absorbs.
                    this.DragMove();
                }
            }
            catch (InvalidOperationException)
            {
            }
        } 
        #endregion

        //start
        private void Start_Clicked(object sender, MouseButtonEventArgs e)
        {
            // Whitespace-only names cannot reach this branch, because Text_Changed keeps the
            // button disabled for them.
            if (string.IsNullOrEmpty(SURFACE_NAME.Text))
            {
                this.ShowNameIsEmpty();
            }
            else
            {
                this.DialogPage_Start.Visibility = Visibility.Hidden;
                this.DialogPage_Prepare.Visibility = Visibility.Visible;
                this.DialogPage_CaliOk.Visibility = Visibility.Hidden;
                this.DialogPage_CaliFail.Visibility = Visibility.Hidden;

                // The Prepare page now waits for the device's start report to begin the timer.
                API.SendCommand(new byte[] { 0x0C, 0xC4, 0x06, 0x07, 0x00, 0x00 }, 10);
               
            }
        }

        /// <summary>
        /// Uses integer percentages; with CalibrationDurty 64, tick 32 gives 50% and tick 65 gives
        /// 100%, which stops the timer.
        /// </summary>
        private void Calibrating_Tick(object sender, EventArgs e)
        {
            time++;

            if (time > CalibrationDurty)
            {
                Percentage = "100";
            }
            else
            {
                int nPercent = time * 100 / CalibrationDurty;
                Percentage = nPercent.ToString();
            }
        }

        #region //>>>>>>>>>>>>>>>>>>>>>>>>TextChanged<<<<<<<<<<<<<<<<<<<<<<<<<

        /// <summary>
        /// Keeps the Start button's enabled state in step with the name, using the same rule as
        /// StartWindow_Loaded.
        /// </summary>
        private void Text_Changed(object sender, TextChangedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(SURFACE_NAME.Text))
            {
                DBTN_START.IsEnabled = false;
            }
            else
            {
                DBTN_START.IsEnabled = true;
            }

        }
        #endregion
    }
}
