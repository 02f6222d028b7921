/*
 * Maps device-button function codes to labels and styles, and runs the performance page: DPI
 * levels, sniper DPI, lift-off, angle snap, the DPI button's on/off state and calibrated surfaces.
 * It also covers profile reset and language switching. Data moves both ways through ProfileData:
 * UpdateUIPage_DPI and ShowKeyFunction push profile bytes into controls, and the Checked,
 * TextChanged and selection handlers write edits back as fields and DPIOnOff bits. Labels come
 * from GM62 string fields, which UITranslatedByLanguage fills and findFunctionName reads, so
 * translation has to run before labels mean anything. loadMousePads has to fill m_MousePads before
 * MousePad_Selected or CloseCalibration_Clicked touch a calibrated surface.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using static BraviRo.API;
using System.Windows.Controls;

namespace BraviRo
{
	/// <summary>
	/// MainWindow.xaml 的交互逻辑
	/// </summary>
	public partial class MainWindow : Window
	{
		#region Control lable Name and Content
		/// <summary>
		/// Gets a slot from indexOfFunctionTable and returns that slot's GM62 label. Slots 8, 26
		/// and 37 first try a more specific name: the key sequence, the launched program or the
		/// macro. They fall back to the generic label when that lookup throws or finds nothing.
		/// Slots 27 to 29, -1 and anything above 37 take the disabled label.
		/// </summary>
		public string findFunctionName(byte[] functionCode, int nButtonIdx)
		{
			switch (this.indexOfFunctionTable(functionCode))
			{
				case 0:
					return GM62.strFuncButtonL;
				case 1:
					return GM62.strFuncButtonR;
				case 2:
					return GM62.strFuncButtonM;
				case 3:
					return GM62.strFuncButtonX1;
				case 4:
					return GM62.strFuncButtonX2;
				case 5:
					return GM62.strFuncScrollUp;
				case 6:
					return GM62.strFuncScrollDown;
				case 7:
					return GM62.strFuncDoubleClks;
				case 8:
					try
					{
						// HidTable.strCodeSequnces builds the text from the code's own bytes; any
						// exception it raises shows the generic hotkey label instead.
						return HidTable.strCodeSequnces(functionCode);
					}
					catch (Exception)
					{
						return GM62.strFuncHotkey;
					}
				case 9:
					return GM62.strFuncDpi1;
				case 10:
					return GM62.strFuncDpi2;
				case 11:
					return GM62.strFuncDpi3;
				case 12:
					return GM62.strFuncDpi4;
				case 13:
					return GM62.strFuncDpiInc;
				case 14:
					return GM62.strFuncDpiDec;
				case 15:
					return GM62.strFuncDpiCycle;
				case 16:
					return GM62.strFuncAim;
				case 17:
					return GM62.strFuncMode1;
				case 18:
					return GM62.strFuncMode2;
				case 19:
					return GM62.strFuncMode3;
				case 20:
					return GM62.strFuncModeInc;
				case 21:
					return GM62.strFuncModeDec;
				case 22:
					return GM62.strFuncModeCycle;
				case 23:
					return GM62.strFuncIMode1;
				case 24:
					return GM62.strFuncIMode2;
				case 25:
					return GM62.strFuncIMode3;
				case 26:
					try
					{
						// Byte 4 of the code picks the launch program slot. A null path, or an
						// exception such as a code shorter than 5 bytes, falls through to the
						// generic launch label. A path ending in game.exe is shown as game.
						string launchProgram = getLaunchProgram(functionCode[4]);
						if (launchProgram != null)
						{
							return System.IO.Path.GetFileNameWithoutExtension(launchProgram);
						}
					}
					catch (Exception)
					{
					}
					return GM62.strFuncLaunch;
				case 30:
					return GM62.strFuncPlay;
				case 31:
					return GM62.strFuncStop;
				case 32:
					return GM62.strFuncPrev;
				case 33:
					return GM62.strFuncNext;
				case 34:
					return GM62.strFuncVolInc;
				case 35:
					return GM62.strFuncVolDec;
				case 36:
					return GM62.strFuncMute;
				case 37:
					try
					{
						// Macro names follow the device button index, not the code bytes. Only
						// indices 1, 2, 4, 5, 6, 7, 25 and 26 have a name; any other index ends at
						// the generic macro label.
						switch (nButtonIdx)
						{
							case 1:
								return ProfileData.Macro1Name;
							case 2:
								return ProfileData.Macro2Name;
							case 4:
								return ProfileData.Macro4Name;
							case 5:
								return ProfileData.Macro5Name;
							case 6:
								return ProfileData.Macro6Name;
							case 7:
								return ProfileData.Macro7Name;
							case 25:
								return ProfileData.Macro25Name;
							case 26:
								return ProfileData.Macro26Name;
						}
					}
					catch (Exception)
					{
					}
					return GM62.strFuncMacro;
				default:
					return GM62.strFuncDisabled;
			}
		}
		/// <summary>
		/// The first byte alone decides four families whose later bytes vary: 6 gives 37, 16 gives
		/// 16, 15 gives 26 and 2 gives 8. Any other code must match a FunctionTable entry byte for
		/// byte, length included, and returns that entry's position, or -1. The switch in
		/// findFunctionName uses these positions directly, so reordering FunctionTable changes the
		/// labels shown. An empty array throws because byte 0 is read first.
		/// </summary>
		public int indexOfFunctionTable(byte[] function)
		{
			if (function[0] == 6)
			{
				return 37;
			}
			if (function[0] == 16)
			{
				return 16;
			}
			if (function[0] == 15)
			{
				return 26;
			}
			if (function[0] == 2)
			{
				return 8;
			}
			for (int i = 0; i < GM62.FunctionTable.Length; i++)
			{
				if (this.IsSameFunctionCode(function, GM62.FunctionTable[i]))
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Equal only when both arrays have the same length and every byte matches. For example,
		/// {1,0,0,0} against {1,0,0} is false on length alone.
		/// </summary>
		public bool IsSameFunctionCode(byte[] source, byte[] targetCode)
		{
			if (source.Length != targetCode.Length)
			{
				return false;
			}
			for (int i = 0; i < source.Length; i++)
			{
				if (source[i] != targetCode[i])
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// True only for the eight device-button controls, by their Name. A source that is not a
		/// FrameworkElement leaves the cast null; the resulting exception is caught and the answer
		/// is false.
		/// </summary>
		public bool IsDeviceButtonSetting(object source)
		{
			try
			{
				FrameworkElement frameworkElement = source as FrameworkElement;
				if (frameworkElement.Name.Equals("BTNFL"))
				{
					return true;
				}
				if (frameworkElement.Name.Equals("BTNFR"))
				{
					return true;
				}
				if (frameworkElement.Name.Equals("BTNFW"))
				{
					return true;
				}
				if (frameworkElement.Name.Equals("BTNFU"))
				{
					return true;
				}
				if (frameworkElement.Name.Equals("BTNFD"))
				{
					return true;
				}
				if (frameworkElement.Name.Equals("BTNX1"))
				{
					return true;
				}
				if (frameworkElement.Name.Equals("BTNX2"))
				{
					return true;
				}
				if (frameworkElement.Name.Equals("BTNFDPI"))
				{
					return true;
				}
			}
			catch (Exception)
			{
			}
			return false;
		}

		public bool IsDisabledFunction(object obj)
		{
			// Compares with the very Style object found for TSUBBTN_FRAME, so a radio whose style
			// only looks the same still counts as enabled.
			return (obj as System.Windows.Controls.RadioButton).Style == (Style)TryFindResource("TSUBBTN_FRAME");
		}

		public void setToDisabledFunction(object targetObj)
		{
			(targetObj as System.Windows.Controls.RadioButton).Style = (Style)TryFindResource("TSUBBTN_FRAME");
			// The frame style is set first, so IsDisabledFunction already reports true when
			// AssinKeyFunction stores the disabled code.
			AssinKeyFunction(targetObj, GM62.funcDisabled, null);
		}

		/// <summary>
		/// Changes the caller's array in place and keeps it as KEY.DataContext, so that later edits
		/// through DataContext change the same bytes. Bit 7 of the first byte is the off flag and
		/// is dropped before lookup, so 0x85 becomes 0x05.
		/// </summary>
		public void ShowKeyFunction(System.Windows.Controls.RadioButton KEY, byte[] codes, int Button)
		{
			if (codes[0] >= 128)
			{
				codes[0] -= 128;
			}
			// When bit 5 (32) of m_Memory[7] is set, a DPI-cycle code is shown, and stored, as the
			// disabled code.
			if (GM62.funcDpiCycle[0] == codes[0] && (m_Memory[7] & 32) == 32)
			{
				codes[0] = GM62.funcDisabled[0];
			}
			this.getDeviceButtonLabel(KEY).Content = this.findFunctionName(codes, Button);
			KEY.DataContext = codes;
			// 15 is the launch family (slot 26). When a program icon exists, the early return also
			// skips the DPI button on/off refresh below.
			if (codes[0] == 15)
			{
				ImageBrush launchProgramIcon = this.getLaunchProgramIcon(codes[4]);
				if (launchProgramIcon != null)
				{
					KEY.Style = (Style)TryFindResource("TQLAUNCHICON");
					KEY.Background = launchProgramIcon;
					return;
				}
			}
			KEY.Style = this.findFunctionStyle(codes);
			// A first B7 byte of 128 to 254 means the DPI button is off; 255 counts as on. This
			// refresh runs on every call, whichever key is being shown. Checking BUTTON_OFF here
			// runs Selected_BUTTON_OFF, which leaves B7 alone because it already reads as off.
			if (ProfileData.B7[0] >= 128 && ProfileData.B7[0] != 255)
			{
				BUTTON_OFF.IsChecked = true;
				BTNFDPI.IsEnabled = false;
				BTNFDPI_OFF.Visibility = Visibility.Visible;
				return;
			}
			BUTTON_ON.IsChecked = true;
			BTNFDPI.IsEnabled = true;
			BTNFDPI_OFF.Visibility = Visibility.Collapsed;
		}

		#endregion

		#region Button Definition
		void SubPageBasic_Selected(object sender, RoutedEventArgs e)
		{
			ShowSubPage_Basic();
		}

		void SubPageAdvance_Selected(object sender, RoutedEventArgs e)
		{
			this.ShowSubPage_Advance();
		}

		void SubPageMacro_Selected(object sender, RoutedEventArgs e)
		{
			this.ShowSubPage_Macro();
		}

		void FuncSetting_DoubleClicked(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			// A true result from CheckLeftButton stops the assignment; otherwise the sender gets a
			// hotkey function with an empty sequence.
			if (this.CheckLeftButton(sender))
			{
				return;
			}
			this.AssinKeyFunction(sender, GM62.funcHotkey, string.Empty);
		}

		#endregion

		#region DPI Operation and Bingding
		/// <summary>
		/// Binds each DPI text box to its level's slider. The two boxes of a shared XY pair bind to
		/// the same slider, so typing in one updates the other.
		/// </summary>
		public void createDpiBindValidation()
		{
			bindingDpiValidation(this.DPI1_XY_X, this.DPI1_SLIDER);
			bindingDpiValidation(this.DPI1_XY_Y, this.DPI1_SLIDER);
			bindingDpiValidation(this.DPI1_X, this.DPI1_SLIDERX);
			bindingDpiValidation(this.DPI1_Y, this.DPI1_SLIDERY);
			bindingDpiValidation(this.DPI2_XY_X, this.DPI2_SLIDER);
			bindingDpiValidation(this.DPI2_XY_Y, this.DPI2_SLIDER);
			bindingDpiValidation(this.DPI2_X, this.DPI2_SLIDERX);
			bindingDpiValidation(this.DPI2_Y, this.DPI2_SLIDERY);
			bindingDpiValidation(this.DPI3_XY_X, this.DPI3_SLIDER);
			bindingDpiValidation(this.DPI3_XY_Y, this.DPI3_SLIDER);
			bindingDpiValidation(this.DPI3_X, this.DPI3_SLIDERX);
			bindingDpiValidation(this.DPI3_Y, this.DPI3_SLIDERY);
			bindingDpiValidation(this.DPI4_XY_X, this.DPI4_SLIDER);
			bindingDpiValidation(this.DPI4_XY_Y, this.DPI4_SLIDER);
			bindingDpiValidation(this.DPI4_X, this.DPI4_SLIDERX);
			bindingDpiValidation(this.DPI4_Y, this.DPI4_SLIDERY);
			bindingDpiValidation(this.SNIPER_XY_X, this.SNIPER_SLIDERXY);
			bindingDpiValidation(this.SNIPER_XY_Y, this.SNIPER_SLIDERXY);
			bindingDpiValidation(this.SNIPER_X, this.SNIPER_SLIDERX);
			bindingDpiValidation(this.SNIPER_Y, this.SNIPER_SLIDERY);
		}
		/// <summary>
		/// Binding.Source is the slider and the path is its Value. TextBox.Text binds two-way by
		/// default, and with PropertyChanged each keystroke is validated by DpiRangeValidationRule.
		/// Text the rule rejects does not move the slider.
		/// </summary>
		public void bindingDpiValidation(System.Windows.Controls.TextBox text, System.Windows.Controls.Slider slider)
		{
			System.Windows.Data.Binding binding = new System.Windows.Data.Binding("Value");
			binding.Source = slider;
			binding.UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged;
			binding.ValidationRules.Add(new DpiRangeValidationRule());
			text.SetBinding(System.Windows.Controls.TextBox.TextProperty, binding);
		}
		#endregion

		/// <summary>
		/// Each call adds one more handler to every event here, so it should run once. All nine
		/// language radios share Language_Selected, which tells them apart by Name.
		/// </summary>
		public void addDpiDynamicEventHandle()
		{
			this.IDP.Checked += this.SwapToDpiIndependent;
			this.IDP.Unchecked += this.SwapToDpiDependent;
			this.SNIPER_IDP.Checked += this.SwapToSniperIndependent;
			this.SNIPER_IDP.Unchecked += this.SwapToSniperDependent;
			this.DPTL1.Checked += this.DPI1_Enabled;
			this.DPTL1.Unchecked += this.DPI1_Disabled;
			this.DPTL2.Checked += this.DPI2_Enabled;
			this.DPTL2.Unchecked += this.DPI2_Disabled;
			this.DPTL3.Checked += this.DPI3_Enabled;
			this.DPTL3.Unchecked += this.DPI3_Disabled;
			this.DPTL4.Checked += this.DPI4_Enabled;
			this.DPTL4.Unchecked += this.DPI4_Disabled;
			this.LOW.Checked += this.Selected_DoF_LOW;
			this.MIDDLE.Checked += this.Selected_DoF_MIDDLE;
			this.HIGH.Checked += this.Selected_DoF_HIGH;
			this.ANGLE_OFF.Checked += this.Selected_SNAP_OFF;
			this.ANGLE_ON.Checked += this.Selected_SNAP_ON;
			this.BUTTON_OFF.Checked += this.Selected_BUTTON_OFF;
			this.BUTTON_ON.Checked += this.Selected_BUTTON_ON;
			this.CN.Checked += this.Language_Selected;
			this.DE.Checked += this.Language_Selected;
			this.EN.Checked += this.Language_Selected;
			this.ES.Checked += this.Language_Selected;
			this.JA.Checked += this.Language_Selected;
			this.KO.Checked += this.Language_Selected;
			this.PT.Checked += this.Language_Selected;
			this.RU.Checked += this.Language_Selected;
			this.TW.Checked += this.Language_Selected;
		}
		public void ShowPage_DPI()
		{
			this.PagePerformance.Visibility = Visibility.Visible;
			this.PageKeyAssignment.Visibility = Visibility.Hidden;
			this.PageLighting.Visibility = Visibility.Hidden;
			// IsChecked is a nullable bool, so an indeterminate IDP or SNIPER_IDP is treated as
			// unchecked and shows the shared panel.
			if (this.IDP.IsChecked == true)
			{
				this.DPI_DEP.Visibility = Visibility.Hidden;
				this.DPI_IDP.Visibility = Visibility.Visible;
			}
			else
			{
				this.DPI_DEP.Visibility = Visibility.Visible;
				this.DPI_IDP.Visibility = Visibility.Hidden;
			}
			if (this.SNIPER_IDP.IsChecked == true)
			{
				this.SNIPER_DPI.Visibility = Visibility.Hidden;
				this.SNIPER_XYDPI.Visibility = Visibility.Visible;
			}
			else
			{
				this.SNIPER_DPI.Visibility = Visibility.Visible;
				this.SNIPER_XYDPI.Visibility = Visibility.Hidden;
			}
		}
		/// <summary>
		/// nDpi is zero based: 0 checks DPI1 and 3 checks DPI4. UpdateUIPage_DPI passes DPI_Level -
		/// 1, so a level of 0 gives -1 and no radio changes.
		/// </summary>
		public void ShowSelectedDpiLevel(int nDpi)
		{
			switch (nDpi)
			{
				case 0:
					this.DPI1.IsChecked = true;
					return;
				case 1:
					this.DPI2.IsChecked = true;
					return;
				case 2:
					this.DPI3.IsChecked = true;
					return;
				case 3:
					this.DPI4.IsChecked = true;
					return;
				default:
					return;
			}
		}
		public void ShowDpiSlider()
		{
			// Bit 7 (128) of DPIOnOff picks which sliders are loaded: shared XY when clear,
			// separate X and Y when set. The other set keeps whatever values it had.
			if ((ProfileData.DPIOnOff & 128) == 0)
			{
				this.DPI1_SLIDER.Value = ProfileData.DPI1XY;
				this.DPI2_SLIDER.Value = ProfileData.DPI2XY;
				this.DPI3_SLIDER.Value = ProfileData.DPI3XY;
				this.DPI4_SLIDER.Value = ProfileData.DPI4XY;
				return;
			}
			this.DPI1_SLIDERX.Value = ProfileData.DPI1X;
			this.DPI1_SLIDERY.Value = ProfileData.DPI1Y;
			this.DPI2_SLIDERX.Value = ProfileData.DPI2X;
			this.DPI2_SLIDERY.Value = ProfileData.DPI2Y;
			this.DPI3_SLIDERX.Value = ProfileData.DPI3X;
			this.DPI3_SLIDERY.Value = ProfileData.DPI3Y;
			this.DPI4_SLIDERX.Value = ProfileData.DPI4X;
			this.DPI4_SLIDERY.Value = ProfileData.DPI4Y;
		}
		public void ShowSniperDpiSlider()
		{
			// Bit 6 (64) does the same for the sniper DPI. In shared mode the profile's SniperDPIY
			// is first overwritten with SniperDPIX, before the XY slider is loaded from
			// SniperDPIXY.
			if ((ProfileData.DPIOnOff & 64) == 0)
			{
				ProfileData.SniperDPIY = ProfileData.SniperDPIX;
				this.SNIPER_SLIDERXY.Value = ProfileData.SniperDPIXY;
				return;
			}
			this.SNIPER_SLIDERX.Value = ProfileData.SniperDPIX;
			this.SNIPER_SLIDERY.Value = ProfileData.SniperDPIY;
		}
		/// <summary>
		/// Turns all controls of level 1 on or off together: the level radio, its three sliders and
		/// its four text boxes. DPI2_Enabled to DPI4_Enabled do the same for their levels.
		/// </summary>
		private void DPI1_Enabled(bool bEnable)
		{
			this.DPI1.IsEnabled = bEnable;
			this.DPI1_SLIDER.IsEnabled = bEnable;
			this.DPI1_SLIDERX.IsEnabled = bEnable;
			this.DPI1_SLIDERY.IsEnabled = bEnable;
			this.DPI1_XY_X.IsEnabled = bEnable;
			this.DPI1_XY_Y.IsEnabled = bEnable;
			this.DPI1_X.IsEnabled = bEnable;
			this.DPI1_Y.IsEnabled = bEnable;
		}
		private void DPI2_Enabled(bool bEnable)
		{
			this.DPI2.IsEnabled = bEnable;
			this.DPI2_SLIDER.IsEnabled = bEnable;
			this.DPI2_SLIDERX.IsEnabled = bEnable;
			this.DPI2_SLIDERY.IsEnabled = bEnable;
			this.DPI2_XY_X.IsEnabled = bEnable;
			this.DPI2_XY_Y.IsEnabled = bEnable;
			this.DPI2_X.IsEnabled = bEnable;
			this.DPI2_Y.IsEnabled = bEnable;
		}
		private void DPI3_Enabled(bool bEnable)
		{
			this.DPI3.IsEnabled = bEnable;
			this.DPI3_SLIDER.IsEnabled = bEnable;
			this.DPI3_SLIDERX.IsEnabled = bEnable;
			this.DPI3_SLIDERY.IsEnabled = bEnable;
			this.DPI3_XY_X.IsEnabled = bEnable;
			this.DPI3_XY_Y.IsEnabled = bEnable;
			this.DPI3_X.IsEnabled = bEnable;
			this.DPI3_Y.IsEnabled = bEnable;
		}
		private void DPI4_Enabled(bool bEnable)
		{
			this.DPI4.IsEnabled = bEnable;
			this.DPI4_SLIDER.IsEnabled = bEnable;
			this.DPI4_SLIDERX.IsEnabled = bEnable;
			this.DPI4_SLIDERY.IsEnabled = bEnable;
			this.DPI4_XY_X.IsEnabled = bEnable;
			this.DPI4_XY_Y.IsEnabled = bEnable;
			this.DPI4_X.IsEnabled = bEnable;
			this.DPI4_Y.IsEnabled = bEnable;
		}
		public void UpdateUIPage_DPI()
		{
			// Setting IsChecked below raises the Checked and Unchecked handlers only when the
			// state actually changes. Those handlers write the same DPIOnOff bits, lift-off and
			// snap values back, so the round trip leaves them as they were.
			this.ShowSelectedDpiLevel(ProfileData.DPI_Level - 1);
			this.ShowDpiSlider();
			if ((ProfileData.DPIOnOff & 128) == 0)
			{
				this.IDP.IsChecked = false;
			}
			else
			{
				this.IDP.IsChecked = true;
			}
			this.ShowSniperDpiSlider();
			if ((ProfileData.DPIOnOff & 64) == 0)
			{
				this.SNIPER_IDP.IsChecked = false;
			}
			else
			{
				this.SNIPER_IDP.IsChecked = true;
			}
			// Bits 0 to 3 (1, 2, 4, 8) of DPIOnOff enable levels 1 to 4. For example, a value of
			// 0x85 enables levels 1 and 3 and selects separate X/Y.
			if ((ProfileData.DPIOnOff & 1) == 0)
			{
				this.DPTL1.IsChecked = false;
			}
			else
			{
				this.DPTL1.IsChecked = true;
			}
			if ((ProfileData.DPIOnOff & 2) == 0)
			{
				this.DPTL2.IsChecked = false;
			}
			else
			{
				this.DPTL2.IsChecked = true;
			}
			if ((ProfileData.DPIOnOff & 4) == 0)
			{
				this.DPTL3.IsChecked = false;
			}
			else
			{
				this.DPTL3.IsChecked = true;
			}
			if ((ProfileData.DPIOnOff & 8) == 0)
			{
				this.DPTL4.IsChecked = false;
			}
			else
			{
				this.DPTL4.IsChecked = true;
			}
			if (!ProfileData.AngleSnapOn)
			{
				this.ANGLE_OFF.IsChecked = true;
			}
			else
			{
				this.ANGLE_ON.IsChecked = true;
			}
			// CurrentLiftcutoff 0 checks HIGH and 1 checks MIDDLE; 2 and any other value check
			// LOW.
			switch (ProfileData.CurrentLiftcutoff)
			{
				case 0:
					this.HIGH.IsChecked = true;
					break;
				case 1:
					this.MIDDLE.IsChecked = true;
					break;
				default:
					this.LOW.IsChecked = true;
					break;
			}
			// MousePad_Selected is detached while the index is set. Otherwise just loading the
			// page would run writeCalibratedData, setting LiftDetection and overwriting the
			// thresholds. A pad number past the end of the list falls back to pad 0.
			this.PadLIST.SelectionChanged -= this.MousePad_Selected;
			if (ProfileData.MousePad_Number >= this.PadLIST.Items.Count)
			{
				this.PadLIST.SelectedIndex = 0;
			}
			else
			{
				this.PadLIST.SelectedIndex = ProfileData.MousePad_Number;
			}
			this.PadLIST.SelectionChanged += this.MousePad_Selected;
		}

		public void DpiEdit_TextChanged(object sender)
		{
			// Text changes raised while the window is still being built, before m_Memory or IDP
			// exist, are ignored.
			if (this.m_Memory == null || this.IDP == null)
			{
				return;
			}
			System.Windows.Controls.TextBox textBox = sender as System.Windows.Controls.TextBox;
			// The typed DPI is stored as it is: the range rule lets only the profile's steps of 50
			// through, so the redraw below shows what was typed.
			// Convert.ToInt16 throws on non-numeric text or values beyond 32767.
			int nDpi = System.Convert.ToInt16(textBox.Text);
			// The box's Name together with the current mode picks one profile field. A box in the
			// hidden mode stores nothing; for example, typing in DPI2_X while IDP is unchecked
			// changes no field. Sniper fields are stored without calling InformCpiChanged.
			if (textBox.Name == "SNIPER_X" && this.SNIPER_IDP.IsChecked == true)
			{
				ProfileData.SniperDPIX = nDpi;
			}
			else
			{
				if (textBox.Name == "SNIPER_Y" && this.SNIPER_IDP.IsChecked == true)
				{
					ProfileData.SniperDPIY = nDpi;
				}
				else
				{
					if ((textBox.Name == "SNIPER_XY_Y" || textBox.Name == "SNIPER_XY_X") && this.SNIPER_IDP.IsChecked == false)
					{
						// Both boxes of a shared pair write the same field, so either one sets the
						// X and Y DPI together.
						ProfileData.SniperDPIXY = nDpi;
					}
					else
					{
						if (textBox.Name == "DPI1_X" && this.IDP.IsChecked == true)
						{
							ProfileData.DPI1X = nDpi;
							this.InformCpiChanged(this.DPI1_SLIDERX);
						}
						else
						{
							if (textBox.Name == "DPI1_Y" && this.IDP.IsChecked == true)
							{
								ProfileData.DPI1Y = nDpi;
								this.InformCpiChanged(this.DPI1_SLIDERY);
							}
							else
							{
								if ((textBox.Name == "DPI1_XY_X" || textBox.Name == "DPI1_XY_Y") && !this.IDP.IsChecked.Value)
								{
									ProfileData.DPI1XY = nDpi;
									this.InformCpiChanged(this.DPI1_SLIDER);
								}
								else
								{
									if (textBox.Name == "DPI2_X" && this.IDP.IsChecked == true)
									{
										ProfileData.DPI2X = nDpi;
										this.InformCpiChanged(this.DPI2_SLIDERX);
									}
									else
									{
										if (textBox.Name == "DPI2_Y" && this.IDP.IsChecked == true)
										{
											ProfileData.DPI2Y = nDpi;
											this.InformCpiChanged(this.DPI2_SLIDERY);
										}
										else
										{
											if ((textBox.Name == "DPI2_XY_X" || textBox.Name == "DPI2_XY_Y") && !this.IDP.IsChecked.Value)
											{
												ProfileData.DPI2XY = nDpi;
												this.InformCpiChanged(this.DPI2_SLIDER);
											}
											else
											{
												if (textBox.Name == "DPI3_X" && this.IDP.IsChecked == true)
												{
													ProfileData.DPI3X = nDpi;
													this.InformCpiChanged(this.DPI3_SLIDERX);
												}
												else
												{
													if (textBox.Name == "DPI3_Y" && this.IDP.IsChecked == true)
													{
														ProfileData.DPI3Y = nDpi;
														this.InformCpiChanged(this.DPI3_SLIDERY);
													}
													else
													{
														if ((textBox.Name == "DPI3_XY_X" || textBox.Name == "DPI3_XY_Y") && !this.IDP.IsChecked.Value)
														{
															ProfileData.DPI3XY = nDpi;
															this.InformCpiChanged(this.DPI3_SLIDER);
														}
														else
														{
															if (textBox.Name == "DPI4_X" && this.IDP.IsChecked == true)
															{
																ProfileData.DPI4X = nDpi;
																this.InformCpiChanged(this.DPI4_SLIDERX);
															}
															else
															{
																if (textBox.Name == "DPI4_Y" && this.IDP.IsChecked == true)
																{
																	ProfileData.DPI4Y = nDpi;
																	this.InformCpiChanged(this.DPI4_SLIDERY);
																}
																else
																{
																	if ((textBox.Name == "DPI4_XY_X" || textBox.Name == "DPI4_XY_Y") && !this.IDP.IsChecked.Value)
																	{
																		ProfileData.DPI4XY = nDpi;
																		this.InformCpiChanged(this.DPI4_SLIDER);
																	}
																}
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
			// The page is redrawn from the profile afterwards.
			this.UpdateUIPage_DPI();
		}
		/// <summary>
		/// Shows a level reported as 0 to 3 on both the DPI page radios and the lighting page
		/// radios, stores it one based, and then clears m_Memory.IsModified. Any other value still
		/// changes DPI_Level: 5 stores 6, and 255 wraps to 0 through the byte cast.
		/// </summary>
		private void Dispatch_DPIChanged(byte byDpi)
		{
			switch (byDpi)
			{
				case 0:
					this.DPI1.IsChecked = true;
					this.LBTN_DPI1.IsChecked = true;
					break;
				case 1:
					this.DPI2.IsChecked = true;
					this.LBTN_DPI2.IsChecked = true;
					break;
				case 2:
					this.DPI3.IsChecked = true;
					this.LBTN_DPI3.IsChecked = true;
					break;
				case 3:
					this.DPI4.IsChecked = true;
					this.LBTN_DPI4.IsChecked = true;
					break;
			}
			ProfileData.DPI_Level = (byte)(byDpi + 1);
			this.m_Memory.IsModified = false;
		}

		/// <summary>
		/// Action 0 starts the dialog's progress, 1 reports success and 2 reports failure.
		/// m_DlgCali is set in Calibration_Clicked and cleared when its dialog closes, so these
		/// calls only reach an open dialog.
		/// </summary>
		public void Dispatch_Caibration(byte action)
		{
			switch (action)
			{
				case 0:
					if (this.m_DlgCali != null)
					{
						this.m_DlgCali.Calibrated_Start();
					}
					break;
				case 1:
					if (this.m_DlgCali != null)
					{
						this.m_DlgCali.Calibrated_Success();
					}
					break;
				case 2:
					if (this.m_DlgCali != null)
					{
						this.m_DlgCali.Calibrated_Fail();
					}
					break;
			}
		}

		/// <summary>
		/// 223 is every bit except bit 5: action 0 clears that bit in Profile[23] and action 1 sets
		/// it. Both store Level with bit 6 (64) set in Profile[24], so level 2 becomes 66, and then
		/// redraw the key page. Other actions change nothing.
		/// </summary>
		public void Dispatch_LockDPI(byte action, byte Level)
		{
			switch (action)
			{
				case 0:
					this.m_Memory.Profile[23] &= 223;
					this.m_Memory.Profile[24] = (byte)(64 | Level);
					this.UpdateUIPage_KEY();
					break;
				case 1:
					this.m_Memory.Profile[23] |= 32;
					this.m_Memory.Profile[24] = (byte)(64 | Level);
					this.UpdateUIPage_KEY();
					break;
			}
		}

		/// <summary>
		/// Points the combo box's look resources at the with-items or no-item versions.
		/// CLOSE_CALIBRATION is enabled only while calibrated surfaces follow the default pads.
		/// Returns true when there is more than one item or any calibrated surface.
		/// </summary>
		public bool IsMoreThanOnePad()
		{
			bool result;
			if (this.PadLIST.Items.Count > 1)
			{
				Application.Current.Resources["MousePadSel_N"] = Application.Current.Resources["ComboBox175x25HaveItems_N"];
				Application.Current.Resources["MousePadSel_O"] = Application.Current.Resources["ComboBox175x25HaveItems_O"];
				result = true;
			}
			else
			{
				Application.Current.Resources["MousePadSel_N"] = Application.Current.Resources["ComboBox175x25NoItem_N"];
				Application.Current.Resources["MousePadSel_O"] = Application.Current.Resources["ComboBox175x25NoItem_O"];
				result = false;
			}
			if (this.PadLIST.Items.Count > Project.DefaultMousePads.Length)
			{
				this.CLOSE_CALIBRATION.IsEnabled = true;
				return true;
			}
			this.CLOSE_CALIBRATION.IsEnabled = false;
			return result;
		}
		/// <summary>
		/// Accepts exactly 9 bytes and uses the first 8 as four threshold/SQUAL pairs: default,
		/// then 1 to 3. The ninth byte is not read. Any other length returns false and leaves the
		/// profile untouched. Also sets LiftDetection to 1 and stores idx as the pad number that
		/// UpdateUIPage_DPI later selects.
		/// </summary>
		public bool writeCalibratedData(int idx, byte[] parms)
		{
			bool result;
			if (parms.Length != 9)
			{
				result = false;
			}
			else
			{
				ProfileData.LiftDetection = 1;
				ProfileData.MousePad_Number = idx;
				ProfileData.PixelThresholdDefault = parms[0];
				ProfileData.MinSQUALRunDefault = parms[1];
				ProfileData.PixelThreshold1 = parms[2];
				ProfileData.MinSQUALRun1 = parms[3];
				ProfileData.PixelThreshold2 = parms[4];
				ProfileData.MinSQUALRun2 = parms[5];
				ProfileData.PixelThreshold3 = parms[6];
				ProfileData.MinSQUALRun3 = parms[7];
				result = true;
			}
			return result;
		}
		#region Performance Page
		// The calibrated surfaces; PadLIST shows them after the default pads.
		private MousePadFile m_MousePads;

		// Each level's check box turns the level on or off: its controls and its DPIOnOff bit
		// (bits 0 to 3 for levels 1 to 4).
		private void DPI1_Enabled(object sender, RoutedEventArgs e)
		{
			this.DPI1_Enabled(true);
			ProfileData.DPIOnOff |= 1;
		}
		private void DPI1_Disabled(object sender, RoutedEventArgs e)
		{
			this.DPI1_Enabled(false);
			// 0xFE clears bit 0 only. The Disabled handlers below use 0xFD, 0xFB and 0xF7 for bits
			// 1 to 3.
			ProfileData.DPIOnOff &= 0xFE;
		}
		private void DPI2_Enabled(object sender, RoutedEventArgs e)
		{
			this.DPI2_Enabled(true);
			ProfileData.DPIOnOff |= 2;
		}
		private void DPI2_Disabled(object sender, RoutedEventArgs e)
		{
			this.DPI2_Enabled(false);
			ProfileData.DPIOnOff &= 0xFD;
		}
		private void DPI3_Enabled(object sender, RoutedEventArgs e)
		{
			this.DPI3_Enabled(true);
			ProfileData.DPIOnOff |= 4;
		}
		private void DPI3_Disabled(object sender, RoutedEventArgs e)
		{
			this.DPI3_Enabled(false);
			ProfileData.DPIOnOff &= 0xFB;
		}
		private void DPI4_Enabled(object sender, RoutedEventArgs e)
		{
			this.DPI4_Enabled(true);
			ProfileData.DPIOnOff |= 8;
		}
		private void DPI4_Disabled(object sender, RoutedEventArgs e)
		{
			this.DPI4_Enabled(false);
			ProfileData.DPIOnOff &= 0xF7;
		}

		// IDP sets bit 7 of DPIOnOff (separate X/Y) and shows the matching panel and sliders; only
		// the panels are switched, not the page.
		private void SwapToDpiIndependent(object sender, RoutedEventArgs e)
		{
			ProfileData.DPIOnOff |= 128;
			this.DPI_DEP.Visibility = Visibility.Hidden;
			this.DPI_IDP.Visibility = Visibility.Visible;
			// ShowDpiSlider reads bit 7, so the bit has to change before this call or the wrong
			// slider set is loaded.
			this.ShowDpiSlider();
		}
		private void SwapToDpiDependent(object sender, RoutedEventArgs e)
		{
			ProfileData.DPIOnOff &= 0x7F;
			this.DPI_DEP.Visibility = Visibility.Visible;
			this.DPI_IDP.Visibility = Visibility.Hidden;
			this.ShowDpiSlider();
		}
		// SNIPER_IDP does the same with bit 6 for the sniper DPI.
		private void SwapToSniperIndependent(object sender, RoutedEventArgs e)
		{
			ProfileData.DPIOnOff |= 64;
			this.SNIPER_DPI.Visibility = Visibility.Hidden;
			this.SNIPER_XYDPI.Visibility = Visibility.Visible;
			// ShowSniperDpiSlider reads bit 6 the same way. In the dependent case below it also
			// copies SniperDPIX into SniperDPIY.
			this.ShowSniperDpiSlider();
		}
		private void SwapToSniperDependent(object sender, RoutedEventArgs e)
		{
			ProfileData.DPIOnOff &= 0xBF;
			this.SNIPER_DPI.Visibility = Visibility.Visible;
			this.SNIPER_XYDPI.Visibility = Visibility.Hidden;
			this.ShowSniperDpiSlider();
		}

		// Lift-off distance: 2 low, 1 middle, 0 high.
		private void Selected_DoF_LOW(object sender, RoutedEventArgs e)
		{
			ProfileData.CurrentLiftcutoff = 2;
		}
		private void Selected_DoF_MIDDLE(object sender, RoutedEventArgs e)
		{
			ProfileData.CurrentLiftcutoff = 1;
		}
		private void Selected_DoF_HIGH(object sender, RoutedEventArgs e)
		{
			ProfileData.CurrentLiftcutoff = 0;
		}

		private void Selected_SNAP_OFF(object sender, RoutedEventArgs e)
		{
			ProfileData.AngleSnapOn = false;
		}
		private void Selected_SNAP_ON(object sender, RoutedEventArgs e)
		{
			ProfileData.AngleSnapOn = true;
		}

		/// <summary>
		/// Turns the DPI button off: bit 7 of B7's first byte is set, and BTNFDPI is shown as
		/// ShowKeyFunction shows it. ShowKeyFunction checks this radio itself, so B7 is written
		/// only when it does not read as off yet.
		/// </summary>
		private void Selected_BUTTON_OFF(object sender, RoutedEventArgs e)
		{
			// The array is changed in place and then assigned back through the B7 property.
			byte[] code = ProfileData.B7;
			if (code[0] < 128)
			{
				code[0] |= 128;
				ProfileData.B7 = code;
			}
			this.BTNFDPI.IsEnabled = false;
			this.BTNFDPI_OFF.Visibility = Visibility.Visible;
		}
		/// <summary>
		/// Turns the DPI button on: bit 7 of B7's first byte is cleared when it reads as off
		/// (128 to 254; 255 already reads as on and is kept).
		/// </summary>
		private void Selected_BUTTON_ON(object sender, RoutedEventArgs e)
		{
			byte[] code = ProfileData.B7;
			if (code[0] >= 128 && code[0] != 255)
			{
				// 127 clears bit 7 only, so 0x83 becomes 0x03.
				code[0] &= 127;
				ProfileData.B7 = code;
			}
			this.BTNFDPI.IsEnabled = true;
			this.BTNFDPI_OFF.Visibility = Visibility.Collapsed;
		}

		/// <summary>
		/// Applies the picked surface's thresholds: a default pad takes those of the default
		/// profile image (bytes 9 to 16), a calibrated one the 9 parameters saved with it.
		/// </summary>
		private void MousePad_Selected(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
		{
			int index = this.PadLIST.SelectedIndex;
			byte[] parms;
			// For a default pad, bytes 9 to 16 of the Default resource fill a 9-byte array whose
			// last byte stays 0, which passes writeCalibratedData's length check. A SelectedIndex
			// of -1 also takes this branch and is stored as the pad number.
			if (index < Project.DefaultMousePads.Length)
			{
				parms = new byte[9];
				Array.Copy(BraviRo.Properties.Resources.Default, 9, parms, 0, 8);
			}
			else
			{
				// Calibrated surfaces sit after the defaults. With 3 default pads, list index 4
				// reads saved surface 1.
				parms = this.m_MousePads.getParms(index - Project.DefaultMousePads.Length);
			}
			this.writeCalibratedData(index, parms);
		}

		/// <summary>
		/// Keeps the slider's DPI in gs_cpiValue. The profile field is already set;
		/// m_SystemTick writes it to the mouse.
		/// </summary>
		public void InformCpiChanged(System.Windows.Controls.Slider slider)
		{
			this.gs_cpiValue = (int)slider.Value;
		}

		/// <summary>
		/// Makes the checked level (DPI1-4 here, LBTN_DPI1-4 on the lighting page) the profile's
		/// current level and checks its twin on the other page. Checking a radio that is already
		/// checked raises no Checked event, so the twin's call stops there.
		/// </summary>
		private void SetTo_DPI(object sender, RoutedEventArgs e)
		{
			// Radios checked while the window is being built, before m_Memory exists, are left
			// alone, as in DpiEdit_TextChanged.
			if (this.m_Memory == null)
			{
				return;
			}
			// The two arrays pair each DPI page radio with its lighting page twin by position. The
			// first match sets DPI_Level from 1 to 4. A sender in neither array changes nothing.
			System.Windows.Controls.RadioButton[] levels = { this.DPI1, this.DPI2, this.DPI3, this.DPI4 };
			System.Windows.Controls.RadioButton[] ledLevels = { this.LBTN_DPI1, this.LBTN_DPI2, this.LBTN_DPI3, this.LBTN_DPI4 };
			for (int i = 0; i < 4; i++)
			{
				if (sender == levels[i] || sender == ledLevels[i])
				{
					ProfileData.DPI_Level = (byte)(i + 1);
					levels[i].IsChecked = true;
					ledLevels[i].IsChecked = true;
					return;
				}
			}
		}

		/// <summary>
		/// A DPI text box's text reaches the profile only when DpiRangeValidationRule accepts it,
		/// so an out-of-range or non-numeric text changes nothing.
		/// </summary>
		private void DpiText_Changed(object sender, System.Windows.Controls.TextChangedEventArgs e)
		{
			string text = (sender as System.Windows.Controls.TextBox).Text;
			// A fresh rule checks the text with the current culture; only a valid text reaches
			// DpiEdit_TextChanged and its redraw. The as-cast above throws for a sender that is
			// not a TextBox.
			if (new DpiRangeValidationRule().Validate(text, System.Globalization.CultureInfo.CurrentCulture).IsValid)
			{
				this.DpiEdit_TextChanged(sender);
			}
		}

		/// <summary>
		/// Opens the calibration dialog; a surface calibrated there is saved, added to PadLIST,
		/// selected and applied.
		/// </summary>
		private void Calibration_Clicked(object sender, RoutedEventArgs e)
		{
			this.m_DlgCali = new DlgCalibration();
			// A new dialog is built for every click, and its language is set before it is shown.
			this.m_DlgCali.setSelectedLanguage(this.language);
			// Any value up to 10 gives the dialog's shortest progress time, 22 seconds.
			this.m_DlgCali.CalibrationDurty = 10;
			// On a true result the surface is added to m_MousePads before the list item is
			// selected. Setting SelectedIndex runs MousePad_Selected, which reads that surface
			// back at index Count - 1 minus the number of default pads. The explicit write that
			// follows stores the dialog's parameters once more.
			if (this.ShowDialog(this.m_DlgCali) == true)
			{
				this.m_MousePads.Add(this.m_DlgCali.SurfaceName, this.m_DlgCali.CaliParms);
				this.PadLIST.Items.Add(new System.Windows.Controls.ComboBoxItem { Content = this.m_DlgCali.SurfaceName });
				this.PadLIST.SelectedIndex = this.PadLIST.Items.Count - 1;
				this.writeCalibratedData(this.PadLIST.SelectedIndex, this.m_DlgCali.CaliParms);
				this.IsMoreThanOnePad();
			}
			// Cleared so that Dispatch_Caibration no longer forwards once the dialog has closed.
			this.m_DlgCali = null;
		}

		/// <summary>
		/// Removes the selected calibrated surface from its file and PadLIST and selects pad 0;
		/// the default pads are never removed.
		/// </summary>
		private void CloseCalibration_Clicked(object sender, RoutedEventArgs e)
		{
			int index = this.PadLIST.SelectedIndex;
			if (index < Project.DefaultMousePads.Length)
			{
				return;
			}
			// Pad 0 is selected (and applied) before the surface goes, so the list always has a
			// selection.
			this.PadLIST.SelectedIndex = 0;
			this.m_MousePads.RemoveAt(index - Project.DefaultMousePads.Length);
			this.PadLIST.Items.RemoveAt(index);
			// Updates the look resources and disables CLOSE_CALIBRATION once only the default pads
			// are left.
			this.IsMoreThanOnePad();
		}

		/// <summary>
		/// Fills PadLIST with the default pads, then the calibrated surfaces saved in their file.
		/// </summary>
		public void loadMousePads()
		{
			this.m_MousePads = new MousePadFile();
			this.m_MousePads.Load();
			// Defaults come first and saved surfaces after them, which is the layout
			// MousePad_Selected and CloseCalibration_Clicked count on when they subtract the
			// number of default pads.
			foreach (string name in Project.DefaultMousePads)
			{
				this.PadLIST.Items.Add(new System.Windows.Controls.ComboBoxItem { Content = name });
			}
			for (int i = 0; i < this.m_MousePads.Count; i++)
			{
				this.PadLIST.Items.Add(new System.Windows.Controls.ComboBoxItem { Content = this.m_MousePads.getName(i) });
			}
			this.IsMoreThanOnePad();
		}
		#endregion

		#region Maintain Methods

		/// <summary>
		/// m_SystemTick is stopped for the whole rewrite and restarted only after
		/// WriteOnebyteProfile. Profile numbers 0 to 2 copy 2048 bytes from Default, Default2 or
		/// Default3 into that profile. Any other number copies nothing but still clears the picture
		/// and links, redraws and writes the profile.
		/// </summary>
		public void ResetToDefault()
		{
			this.m_SystemTick.Stop();
			switch (ProfileData.ProfileNum)
			{
				case 0:
					for (int i = 0; 2048 > i; i++)
					{
						ProfileData.FullData[ProfileData.ProfileNum][i] = BraviRo.Properties.Resources.Default[i];
					}
					break;
				case 1:
					for (int i = 0; 2048 > i; i++)
					{
						ProfileData.FullData[ProfileData.ProfileNum][i] = BraviRo.Properties.Resources.Default2[i];
					}
					break;
				case 2:
					for (int i = 0; 2048 > i; i++)
					{
						ProfileData.FullData[ProfileData.ProfileNum][i] = BraviRo.Properties.Resources.Default3[i];
					}
					break;
			}
			// The picture and all three linked programs are cleared whichever profile was reset.
			this.m_Memory.Picture = null;
			this.m_Memory.LinkProgram1 = null;
			this.m_Memory.LinkProgram2 = null;
			this.m_Memory.LinkProgram3 = null;
			this.updateUIStatus();
			ProfileData.UpdateAllStatus(false);
			API.WriteOnebyteProfile();
			this.m_SystemTick.Start();
		}
		public void InitialLanguageSetting()
		{
			// The font is applied before the branch, so it changes even when selectingLanguage
			// returns false. In that case the default language is loaded, and no radio is checked
			// or caption translated here.
			bool bSelected = this.language.selectingLanguage();
			this.selectingFontFamily(this.language.getSelectedFont());
			if (!bSelected)
			{
				this.language.loadDefaultLanguage();
				return;
			}
			// Index 2 (EN) and any unknown index fall to default and check EN. If
			// addDpiDynamicEventHandle has already run, checking a radio that was unchecked also
			// runs Language_Selected, and the UI is then translated a second time below.
			switch (this.language.getSelectedLanguageIndex())
			{
				case 0:
					this.CN.IsChecked = true;
					break;
				case 1:
					this.DE.IsChecked = true;
					break;
				case 3:
					this.ES.IsChecked = true;
					break;
				case 4:
					this.JA.IsChecked = true;
					break;
				case 5:
					this.KO.IsChecked = true;
					break;
				case 6:
					this.PT.IsChecked = true;
					break;
				case 7:
					this.RU.IsChecked = true;
					break;
				case 8:
					this.TW.IsChecked = true;
					break;
				default:
					this.EN.IsChecked = true;
					break;
			}
			this.UITranslatedByLanguage();
		}
		#endregion

		#region Language and font
		/// <summary>
		/// One of the nine language buttons was checked; its name gives the language index.
		/// </summary>
		private void Language_Selected(object sender, RoutedEventArgs e)
		{
			// Same order as Languages: CN 0, DE 1, EN 2, ES 3, JA 4, KO 5, PT 6, RU 7, TW 8.
			string[] names = { "CN", "DE", "EN", "ES", "JA", "KO", "PT", "RU", "TW" };
			// A sender whose Name is not in the list gives -1, which is passed on to
			// selectLanguage as it is.
			this.language.selectLanguage(Array.IndexOf(names, ((FrameworkElement)sender).Name));
			this.selectingFontFamily(this.language.getSelectedFont());
			this.UITranslatedByLanguage();
		}

		/// <summary>
		/// Puts the loaded language on the window: the function names (200-235) and the palette
		/// buttons showing them, the captions (300-350), then the device buttons' labels.
		/// </summary>
		public void UITranslatedByLanguage()
		{
			// Each line sets both a palette button and the GM62 label that findFunctionName
			// returns. The macro and disabled labels (234, 235) have no palette button.
			this.BSBTNL.Content = GM62.strFuncButtonL = this.language.getTranslatedMsg(200);
			this.BSBTNR.Content = GM62.strFuncButtonR = this.language.getTranslatedMsg(201);
			this.BSBTNM.Content = GM62.strFuncButtonM = this.language.getTranslatedMsg(202);
			this.BSBTN4.Content = GM62.strFuncButtonX1 = this.language.getTranslatedMsg(203);
			this.BSBTN5.Content = GM62.strFuncButtonX2 = this.language.getTranslatedMsg(204);
			this.BSBTNU.Content = GM62.strFuncScrollUp = this.language.getTranslatedMsg(205);
			this.BSBTND.Content = GM62.strFuncScrollDown = this.language.getTranslatedMsg(206);
			this.BSDBCLK.Content = GM62.strFuncDoubleClks = this.language.getTranslatedMsg(207);
			this.BSBTnShortcut.Content = GM62.strFuncHotkey = this.language.getTranslatedMsg(208);
			this.BSBTNDPI1.Content = GM62.strFuncDpi1 = this.language.getTranslatedMsg(209);
			this.BSBTNDPI2.Content = GM62.strFuncDpi2 = this.language.getTranslatedMsg(210);
			this.BSBTNDPI3.Content = GM62.strFuncDpi3 = this.language.getTranslatedMsg(211);
			this.BSBTNDPI4.Content = GM62.strFuncDpi4 = this.language.getTranslatedMsg(212);
			this.BSBTNDPIU.Content = GM62.strFuncDpiInc = this.language.getTranslatedMsg(213);
			this.BSDBTNPID.Content = GM62.strFuncDpiDec = this.language.getTranslatedMsg(214);
			this.BSDBTNPICYCLE.Content = GM62.strFuncDpiCycle = this.language.getTranslatedMsg(215);
			this.BSBTnSniper.Content = GM62.strFuncAim = this.language.getTranslatedMsg(216);
			this.BSBTNMM1.Content = GM62.strFuncMode1 = this.language.getTranslatedMsg(217);
			this.BSBTNMM2.Content = GM62.strFuncMode2 = this.language.getTranslatedMsg(218);
			this.BSBTNMM3.Content = GM62.strFuncMode3 = this.language.getTranslatedMsg(219);
			this.BSBTNMMU.Content = GM62.strFuncModeInc = this.language.getTranslatedMsg(220);
			this.BSBTNMMD.Content = GM62.strFuncModeDec = this.language.getTranslatedMsg(221);
			this.BSDBTNMMC.Content = GM62.strFuncModeCycle = this.language.getTranslatedMsg(222);
			this.BSBTNMODE1.Content = GM62.strFuncIMode1 = this.language.getTranslatedMsg(223);
			this.BSBTNMODE2.Content = GM62.strFuncIMode2 = this.language.getTranslatedMsg(224);
			this.BSBTNMODE3.Content = GM62.strFuncIMode3 = this.language.getTranslatedMsg(225);
			this.BSBTnQLAUNCH.Content = GM62.strFuncLaunch = this.language.getTranslatedMsg(226);
			this.BSBTNPLAY.Content = GM62.strFuncPlay = this.language.getTranslatedMsg(227);
			this.BSBTNSTOP.Content = GM62.strFuncStop = this.language.getTranslatedMsg(228);
			this.BSBTNPREV.Content = GM62.strFuncPrev = this.language.getTranslatedMsg(229);
			this.BSBTNNEXT.Content = GM62.strFuncNext = this.language.getTranslatedMsg(230);
			this.BSBTNVOLI.Content = GM62.strFuncVolInc = this.language.getTranslatedMsg(231);
			this.BSDBTNVOLD.Content = GM62.strFuncVolDec = this.language.getTranslatedMsg(232);
			this.BSDBTNMUTE.Content = GM62.strFuncMute = this.language.getTranslatedMsg(233);
			GM62.strFuncMacro = this.language.getTranslatedMsg(234);
			GM62.strFuncDisabled = this.language.getTranslatedMsg(235);

			// Each call gives its elements the captions numbered from its first number on; the DPI
			// button's and LED2's controls share 322-332 with their twins in the first call.
			void caption(int first, params ContentControl[] elements)
			{
				for (int i = 0; i < elements.Length; i++)
				{
					elements[i].Content = this.language.getTranslatedMsg(first + i);
				}
			}
			// The first call covers 43 elements, from 300 (PAGE_KEY) to 342 (LBL_MACROGROUP), so
			// ANGLE_ON gets 322 and BUTTON_ON gets the same number in the next call. Adding an
			// element anywhere here shifts every later number and runs into the list captions at
			// 343.
			caption(300, this.PAGE_KEY, this.PAGE_DPI, this.PAGE_LED, this.BTN_APPLY,
				this.BTN_RESET, this.KBTN_BS, this.KBTN_AD, this.KBTN_MC, this.MCBTN_NEWM, this.MCBTN_IMPORT,
				this.MCBTN_DELETE, this.MCBTN_COPY, this.MCBTN_EDIT, this.MCBTN_EXPORT, this.BTN_NEWGROUP,
				this.BTN_CALIBRATE, this.CLOSE_CALIBRATION, this.IDP, this.SNIPER_IDP, this.LOW, this.MIDDLE,
				this.HIGH, this.ANGLE_ON, this.ANGLE_OFF, this.LED1_OFF, this.LED1_ON, this.LED1_BREATH,
				this.LED1_SWIFT, this.LED1_Flow, this.NAME_SPEED1, this.NAME_BRIGHT1, this.BTN_REMOVECOLOR1,
				this.BTN_RESETCOLOR1, this.LBL_DPILEVELS, this.LBL_SNIPER, this.LBL_LIFTOFF, this.LBL_ANGLE,
				this.LBL_DPIBUTTON, this.LBL_SURFACE, this.LBL_LED1, this.LBL_LED2, this.LBL_LANGUAGE,
				this.LBL_MACROGROUP);
			caption(322, this.BUTTON_ON, this.BUTTON_OFF, this.LED2_OFF, this.LED2_ON,
				this.LED2_BREATH, this.LED2_SWIFT, this.LED2_Flow, this.NAME_SPEED2, this.NAME_BRIGHT2,
				this.BTN_REMOVECOLOR2, this.BTN_RESETCOLOR2);
			// A selected item's new content also shows in the closed list, so the selection stays.
			caption(343, this.SUBPAGELIST.Items.OfType<ContentControl>().ToArray());
			caption(350, this.BTNFDPI_OFF);

			// Runs last, so the device-button labels are rebuilt from the GM62 strings that were
			// just set.
			this.UpdateUIPage_KEY();
		}

		/// <summary>
		/// Makes the named font the window's font and the one the dialogs take from Project.
		/// </summary>
		public void selectingFontFamily(string name)
		{
			// The name and the FontFamily are kept in Project as well as being set on this window.
			Project.strCurFontName = name;
			Project.CurFontFamily = new FontFamily(name);
			this.FontFamily = Project.CurFontFamily;
		}
		#endregion
	}
}
