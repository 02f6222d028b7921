/*
 * Keeps the main window's lighting page in step with the profile bytes in m_Memory for two lights.
 * The DPI light has one block per DPI level, 145 bytes apart and chosen by m_nLEDDpi; the logo
 * uses fixed addresses. Stored mode bytes become checked mode buttons. ShowPage_LED then enables
 * the controls each mode needs and fills the speed, brightness and color sliders from memory. The
 * set methods write an edited color back at an address picked from the mode, the level and the
 * selected sequence slot. The sub-page methods set m_bLED1Breah and m_bLED2Breah, which the
 * address and speed readers depend on, so those readers must run after them.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Data;

namespace BraviRo
{
    partial class MainWindow
    {
        // True while the DPI light (1) or the logo (2) shows its breathing sequence, false for
        // the rainbow (swift/flow) one; set by UpdateDpiColorPickerList / UpdateLogoColorPickerList.
        private bool m_bLED1Breah;
        private bool m_bLED2Breah;

        /// <summary>
        /// Hooks up the lighting page's controls: each light's ten color buttons share one Click
        /// handler, and each light's five mode buttons share one Checked handler. Every += adds
        /// another subscription, so calling this method a second time makes every handler run twice
        /// per event.
        /// </summary>
        public void addLEDDynamicEventHandle()
        {

            LED1C1.Click      += LED1_ColorPicked;
            LED1C2.Click       += LED1_ColorPicked;
            LED1C3.Click      += LED1_ColorPicked;
            LED1C4.Click       += LED1_ColorPicked;
            LED1C5.Click     += LED1_ColorPicked;
            LED1C6.Click        += LED1_ColorPicked;
            LED1C7.Click      += LED1_ColorPicked;
            LED1C8.Click      += LED1_ColorPicked;
            LED1C9.Click+= LED1_ColorPicked;
            LED1C10.Click    += LED1_ColorPicked; 

            LED2C1.Click += LED2_ColorPicked;
            LED2C2.Click += LED2_ColorPicked;
            LED2C3.Click += LED2_ColorPicked;
            LED2C4.Click += LED2_ColorPicked;
            LED2C5.Click += LED2_ColorPicked;
            LED2C6.Click += LED2_ColorPicked;
            LED2C7.Click += LED2_ColorPicked;
            LED2C8.Click += LED2_ColorPicked;
            LED2C9.Click += LED2_ColorPicked;
            LED2C10.Click += LED2_ColorPicked;

            // ValueChanged also fires when code assigns Value and the value actually changes. The
            // Show* methods assign these sliders during a refresh, so these handlers run then as
            // well.
            SPEED_SLIDER.ValueChanged += SPEED_ValueChanged;
            BRIGHT_SLIDER.ValueChanged += BRIGHT_ValueChanged;
            SPEED2_SLIDER.ValueChanged += SPEED2_ValueChanged;
            BRIGHT2_SLIDER.ValueChanged += BRIGHT2_ValueChanged;

    

            // Only Checked is handled, not Unchecked, so each handler learns of a change from the
            // newly checked button alone. Setting IsChecked to true on a button that is already
            // checked raises nothing.
            LBTN_DPI1.Checked += OptionDPI_Selected;
            LBTN_DPI2.Checked += OptionDPI_Selected;
            LBTN_DPI3.Checked += OptionDPI_Selected;
            LBTN_DPI4.Checked += OptionDPI_Selected;

            LED1_ON.Checked += OptionLED1_Selected;
            LED1_OFF.Checked += OptionLED1_Selected;
            LED1_BREATH.Checked += OptionLED1_Selected;
            LED1_SWIFT.Checked += OptionLED1_Selected;
            LED1_Flow.Checked += OptionLED1_Selected;

            LED2_ON.Checked += OptionLED2_Selected;
            LED2_OFF.Checked += OptionLED2_Selected;
            LED2_BREATH.Checked += OptionLED2_Selected;
            LED2_SWIFT.Checked += OptionLED2_Selected;
            LED2_Flow.Checked += OptionLED2_Selected;
        }

        /// <summary>
        /// Ties a text box to a slider's Value, so typing a number moves the slider and moving the
        /// slider rewrites the text. TextBox.Text binds two-way by default, so no Mode is set here.
        /// </summary>
        public void bindingValidation(TextBox text, Slider slider)
        {
            Binding b = new Binding("Value")
            {
                Source = slider
            };

            // TextBox.Text normally updates its source only on LostFocus. PropertyChanged pushes
            // every keystroke to the slider at once.
            b.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;
            // ByteRangeValidationRule is checked on each of these keystroke updates.
            b.ValidationRules.Add(new ByteRangeValidationRule());

            // SetBinding replaces any binding the text box's Text already had, so calling this
            // again for the same box rebinds it to the new slider.
            text.SetBinding(TextBox.TextProperty, b);
        }
        /// <summary>
        /// Checks the mode buttons of the DPI light for level nLevel and of the logo as the
        /// profile holds them (a newly checked button runs its Selected handler), then refreshes
        /// the lighting controls.
        /// </summary>
        public void updateLEDUI_DPILevel(int nLevel)
        {
            // The DPI mode byte sits at 0x1A9 (425) plus 145 per level; for example, level 2 reads
            // address 715. The ON brightness and ON color of the same level follow it at 426 and
            // 427..429 plus 145 per level. The logo keeps the same layout at fixed addresses: mode
            // 0x87 (135), brightness 136, color 137..139.
            checkLEDMode(m_Memory[0x1A9 + 145 * nLevel], LED1_OFF, LED1_ON, LED1_BREATH, LED1_SWIFT, LED1_Flow);
            checkLEDMode(m_Memory[0x87], LED2_OFF, LED2_ON, LED2_BREATH, LED2_SWIFT, LED2_Flow);
            // Passing false refreshes the lighting controls without switching page visibility, so
            // a DPI level change doesn't pull the user onto the lighting page.
            ShowPage_LED(false);
        }

        /// <summary>
        /// Mode codes: 0 off, 1 steady, 2 breathing, 4 swift, 9 flow. Any other code checks nothing.
        /// </summary>
        private void checkLEDMode(byte bMode, RadioButton off, RadioButton on, RadioButton breath, RadioButton swift, RadioButton flow)
        {
            // An unknown code, such as 3, leaves the earlier checked button as it was. The page
            // then keeps showing the previous mode, and no Checked handler runs.
            switch (bMode)
            {
                case 0: off.IsChecked = true; break;
                case 1: on.IsChecked = true; break;
                case 2: breath.IsChecked = true; break;
                case 4: swift.IsChecked = true; break;
                case 9: flow.IsChecked = true; break;
            }
        }

        /// <summary>
        /// With LightClick true (the default), the Performance and Key Assignment pages are hidden
        /// and the Lighting page is shown before the refresh. With false, only the lighting
        /// controls are refreshed.
        /// </summary>
        public void ShowPage_LED(bool LightClick = true)
        {
            if (LightClick)
            {
                PagePerformance.Visibility = Visibility.Hidden;
                PageKeyAssignment.Visibility = Visibility.Hidden;
                PageLighting.Visibility = Visibility.Visible;
            }
            // The sub-page calls must come before the Show* reads. They set m_bLED1Breah and
            // m_bLED2Breah, and those flags choose which memory fields are read.
            if (LED1_ON.IsChecked == true)
            {
                // The first checked button in ON, OFF, BREATH, FLOW/SWIFT order picks the
                // sub-page. If none of the five is checked, no sub-page runs and the breath flag
                // keeps its previous value.
                ShowSubPage_LedOn(LED1_ON);
            }
            else if (LED1_OFF.IsChecked == true)
            {
                ShowSubPage_LedOff(LED1_OFF);
            }
            else if (LED1_BREATH.IsChecked == true)
            {
                ShowSubPage_LedBreath(LED1_BREATH);
            }
            else if (LED1_Flow.IsChecked == true || LED1_SWIFT.IsChecked == true)
            {
                // A checked SWIFT button also goes through ShowSubPage_LedFlow with LED1_Flow.
                // That button's name matches "LED1_Flow", so swift gets the same enabled controls
                // and the same flag value (false) that ShowSubPage_LedSwift would give.
                ShowSubPage_LedFlow(LED1_Flow);
            }

            //el logo
            if (LED2_ON.IsChecked == true)
            {
                ShowSubPage_LedOn(LED2_ON);
            }
            else if (LED2_OFF.IsChecked == true)
            {
                ShowSubPage_LedOff(LED2_OFF);
            }
            else if (LED2_BREATH.IsChecked == true)
            {
                ShowSubPage_LedBreath(LED2_BREATH);
            }
            else if (LED2_Flow.IsChecked == true || LED2_SWIFT.IsChecked == true)
            {
                ShowSubPage_LedFlow(LED2_Flow);
            }

            // Each assignment below sets a slider's Value and so raises the ValueChanged handlers
            // hooked up in addLEDDynamicEventHandle.
            ShowCurrentDpiSpeed();
            ShowCurrentLOGOSpeed();
            ShowCurrentDpiBrightness();
            ShowCurrentLOGOBrightness();
            ShowCurrentDpiColorSettings();
            ShowCurrentLOGOColorSettings();

            // Checks the first RadioButton in LED1COLOR_SEQ whose Style is the very object
            // m_EnableStyle (Style has no == overload, so this compares references). Other child
            // types are skipped. If no button has that style, nothing is checked and the earlier
            // selection stays.
            for (int i = 0; i < LED1COLOR_SEQ.Children.Count; ++i)
            {
                if (LED1COLOR_SEQ.Children[i] is RadioButton)
                {
                    RadioButton button = (RadioButton)LED1COLOR_SEQ.Children[i];

                    if (button.Style == m_EnableStyle)
                    {
                        button.IsChecked = true;
                        break;
                    }
                }
            }
            //the logo
            for (int i = 0; i < LED2COLOR_SEQ.Children.Count; ++i)
            {
                // Same selection rule for the logo list: the first RadioButton whose Style is
                // m_EnableStyle gets checked.
                if (LED2COLOR_SEQ.Children[i] is RadioButton)
                {
                    RadioButton button = (RadioButton)LED2COLOR_SEQ.Children[i];

                    if (button.Style == m_EnableStyle)
                    {
                        button.IsChecked = true;
                        break;
                    }
                }
            }

        }
        /// <summary>
        /// Picks the light by the button's Name string, so renaming a button in the markup silently
        /// turns this into a no-op. OFF disables every speed, brightness and color control and
        /// shows the basic panel. The breath flag is left unchanged.
        /// </summary>
        public void ShowSubPage_LedOff(RadioButton b)
        {
            if (b.Name == "LED1_OFF")
            {
                NAME_SPEED1.IsEnabled = false;
                SPEED_SLIDER.IsEnabled = false;
                NAME_BRIGHT1.IsEnabled = false;
                BRIGHT_SLIDER.IsEnabled = false;
                LED1_PICKBAR.IsEnabled = false;
                LED1_DISPLAY.IsEnabled = false;
                LED1R.IsEnabled = false;
                LED1G.IsEnabled = false;
                LED1B.IsEnabled = false;
                LED1_BASIC.IsEnabled = false;
                LED1_SEQ.IsEnabled = false;
                LED1R_SLIDER.IsEnabled = false;
                LED1G_SLIDER.IsEnabled = false;
                LED1B_SLIDER.IsEnabled = false;
                LED1_BASIC.Visibility = Visibility.Visible;
                LED1_SEQ.Visibility = Visibility.Hidden;
            }
            else if (b.Name == "LED2_OFF")
            {
                NAME_SPEED2.IsEnabled = false;
                SPEED2_SLIDER.IsEnabled = false;
                NAME_BRIGHT2.IsEnabled = false;
                BRIGHT2_SLIDER.IsEnabled = false;
                LED2_PICKBAR.IsEnabled = false;
                LED2_DISPLAY.IsEnabled = false;
                LED2R.IsEnabled = false;
                LED2G.IsEnabled = false;
                LED2B.IsEnabled = false;
                LED2_BASIC.IsEnabled = false;
                LED2_SEQ.IsEnabled = false;
                LED2R_SLIDER.IsEnabled = false;
                LED2G_SLIDER.IsEnabled = false;
                LED2B_SLIDER.IsEnabled = false;
                LED2_BASIC.Visibility = Visibility.Visible;
                LED2_SEQ.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Steady mode turns off only the speed label and slider; brightness and all color controls
        /// stay usable on the basic panel. The breath flag is left as it was. ShowCurrentDpiSpeed
        /// still reads the speed by that flag, but the slider it fills is disabled here.
        /// </summary>
        public void ShowSubPage_LedOn(RadioButton b)
        {
            if (b.Name == "LED1_ON")
            {
                NAME_SPEED1.IsEnabled = false;
                SPEED_SLIDER.IsEnabled = false;
                NAME_BRIGHT1.IsEnabled = true;
                BRIGHT_SLIDER.IsEnabled = true;                     
                LED1_PICKBAR.IsEnabled = true;
                LED1_DISPLAY.IsEnabled = true;
                LED1R.IsEnabled = true;
                LED1G.IsEnabled = true;
                LED1B.IsEnabled = true;
                LED1_BASIC.IsEnabled = true;
                LED1_SEQ.IsEnabled = true;
                LED1R_SLIDER.IsEnabled = true;
                LED1G_SLIDER.IsEnabled = true;
                LED1B_SLIDER.IsEnabled = true;
                LED1_BASIC.Visibility = Visibility.Visible;
                LED1_SEQ.Visibility = Visibility.Hidden;
            }
            else if (b.Name == "LED2_ON")
            {
                NAME_SPEED2.IsEnabled = false;
                SPEED2_SLIDER.IsEnabled = false;
                NAME_BRIGHT2.IsEnabled = true;
                BRIGHT2_SLIDER.IsEnabled = true;                
                LED2_PICKBAR.IsEnabled = true;
                LED2_DISPLAY.IsEnabled = true;
                LED2R.IsEnabled = true;
                LED2G.IsEnabled = true;
                LED2B.IsEnabled = true;
                LED2_BASIC.IsEnabled = true;
                LED2_SEQ.IsEnabled = true;
                LED2R_SLIDER.IsEnabled = true;
                LED2G_SLIDER.IsEnabled = true;
                LED2B_SLIDER.IsEnabled = true;
                LED2_BASIC.Visibility = Visibility.Visible;
                LED2_SEQ.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Breathing swaps the basic panel for the sequence panel, enables every control and sets
        /// the breath flag to true. It then reloads the color list through UpdateDpiColorPickerList
        /// or UpdateLogoColorPickerList.
        /// </summary>
        public void ShowSubPage_LedBreath(RadioButton b)
        {
            if (b.Name == "LED1_BREATH")
            {
                NAME_SPEED1.IsEnabled = true;
                SPEED_SLIDER.IsEnabled = true;
                NAME_BRIGHT1.IsEnabled = true;
                BRIGHT_SLIDER.IsEnabled = true;                
                LED1_PICKBAR.IsEnabled = true;
                LED1_DISPLAY.IsEnabled = true;
                LED1R.IsEnabled = true;
                LED1G.IsEnabled = true;
                LED1B.IsEnabled = true;
                LED1_BASIC.IsEnabled = true;
                LED1_SEQ.IsEnabled = true;
                LED1R_SLIDER.IsEnabled = true;
                LED1G_SLIDER.IsEnabled = true;
                LED1B_SLIDER.IsEnabled = true;
                LED1_BASIC.Visibility = Visibility.Hidden;
                LED1_SEQ.Visibility = Visibility.Visible;

                UpdateDpiColorPickerList(true);
            }
            else if (b.Name == "LED2_BREATH")
            {
                NAME_SPEED2.IsEnabled = true;
                SPEED2_SLIDER.IsEnabled = true;
                NAME_BRIGHT2.IsEnabled = true;
                BRIGHT2_SLIDER.IsEnabled = true;                
                LED2_PICKBAR.IsEnabled = true;
                LED2_DISPLAY.IsEnabled = true;
                LED2R.IsEnabled = true;
                LED2G.IsEnabled = true;
                LED2B.IsEnabled = true;
                LED2_BASIC.IsEnabled = true;
                LED2_SEQ.IsEnabled = true;
                LED2R_SLIDER.IsEnabled = true;
                LED2G_SLIDER.IsEnabled = true;
                LED2B_SLIDER.IsEnabled = true;
                LED2_BASIC.Visibility = Visibility.Hidden;
                LED2_SEQ.Visibility = Visibility.Visible;

                UpdateLogoColorPickerList(true);
            }
        }

        /// <summary>
        /// Same controls and panels as breathing, but the flag is set to false. Later reads then
        /// use the rainbow addresses, for example speed at 478 instead of 430 plus 145 per level.
        /// </summary>
        public void ShowSubPage_LedSwift(RadioButton b)
        {
            if (b.Name == "LED1_SWIFT")
            {
                NAME_SPEED1.IsEnabled = true;
                SPEED_SLIDER.IsEnabled = true;
                NAME_BRIGHT1.IsEnabled = true;
                BRIGHT_SLIDER.IsEnabled = true;                 
                LED1_PICKBAR.IsEnabled = true;
                LED1_DISPLAY.IsEnabled = true;
                LED1R.IsEnabled = true;
                LED1G.IsEnabled = true;
                LED1B.IsEnabled = true;
                LED1_BASIC.IsEnabled = true;
                LED1_SEQ.IsEnabled = true;
                LED1R_SLIDER.IsEnabled = true;
                LED1G_SLIDER.IsEnabled = true;
                LED1B_SLIDER.IsEnabled = true;
                LED1_BASIC.Visibility = Visibility.Hidden;
                LED1_SEQ.Visibility = Visibility.Visible;

                UpdateDpiColorPickerList(false);
            }
            else if (b.Name == "LED2_SWIFT")
            {
                NAME_SPEED2.IsEnabled = true;
                SPEED2_SLIDER.IsEnabled = true;
                NAME_BRIGHT2.IsEnabled = true;
                BRIGHT2_SLIDER.IsEnabled = true;                 
                LED2_PICKBAR.IsEnabled = true;
                LED2_DISPLAY.IsEnabled = true;
                LED2R.IsEnabled = true;
                LED2G.IsEnabled = true;
                LED2B.IsEnabled = true;
                LED2_BASIC.IsEnabled = true;
                LED2_SEQ.IsEnabled = true;
                LED2R_SLIDER.IsEnabled = true;
                LED2G_SLIDER.IsEnabled = true;
                LED2B_SLIDER.IsEnabled = true;
                LED2_BASIC.Visibility = Visibility.Hidden;
                LED2_SEQ.Visibility = Visibility.Visible;

                UpdateLogoColorPickerList(false);
            }
        }

        /// <summary>
        /// Identical in effect to ShowSubPage_LedSwift for the same light. The swift branch of
        /// ShowPage_LED also lands here.
        /// </summary>
        public void ShowSubPage_LedFlow(RadioButton b)
        {
            if (b.Name == "LED1_Flow")
            {
                NAME_SPEED1.IsEnabled = true;
                SPEED_SLIDER.IsEnabled = true;
                NAME_BRIGHT1.IsEnabled = true;
                BRIGHT_SLIDER.IsEnabled = true;
                LED1_PICKBAR.IsEnabled = true;
                LED1_DISPLAY.IsEnabled = true;
                LED1R.IsEnabled = true;
                LED1G.IsEnabled = true;
                LED1B.IsEnabled = true;
                LED1_BASIC.IsEnabled = true;
                LED1_SEQ.IsEnabled = true;
                LED1R_SLIDER.IsEnabled = true;
                LED1G_SLIDER.IsEnabled = true;
                LED1B_SLIDER.IsEnabled = true;
                LED1_BASIC.Visibility = Visibility.Hidden;
                LED1_SEQ.Visibility = Visibility.Visible;

                UpdateDpiColorPickerList(false);
            }
            else if (b.Name == "LED2_Flow")
            {
                NAME_SPEED2.IsEnabled = true;
                SPEED2_SLIDER.IsEnabled = true;
                NAME_BRIGHT2.IsEnabled = true;
                BRIGHT2_SLIDER.IsEnabled = true;
                LED2_PICKBAR.IsEnabled = true;
                LED2_DISPLAY.IsEnabled = true;
                LED2R.IsEnabled = true;
                LED2G.IsEnabled = true;
                LED2B.IsEnabled = true;
                LED2_BASIC.IsEnabled = true;
                LED2_SEQ.IsEnabled = true;
                LED2R_SLIDER.IsEnabled = true;
                LED2G_SLIDER.IsEnabled = true;
                LED2B_SLIDER.IsEnabled = true;
                LED2_BASIC.Visibility = Visibility.Hidden;
                LED2_SEQ.Visibility = Visibility.Visible;

                UpdateLogoColorPickerList(false);
            }
        }

        /// <summary>
        /// The slider is inverted (255 minus the derived speed), so a larger stored value shows as
        /// a lower slider value. The derived speed comes from one of two fields, chosen by
        /// m_bLED1Breah.
        /// </summary>
        public void ShowCurrentDpiSpeed()
        {
            int nAddr = m_nLEDDpi * 145, nSpeed;
            if (m_bLED1Breah)
            {
                // Breathing speed is one byte scaled by 20 and capped at 255. A byte of 10 gives
                // 200, so the slider shows 55; a byte of 13 gives 260, capped to 255, so the
                // slider shows 0.
                nAddr += 430;

                nSpeed = m_Memory[nAddr] * 20;

                if (nSpeed > 255)
                    nSpeed = 255;
            }
            else
            {
                // The rainbow speed is the two bytes at 478 and 479 combined as low plus high
                // times 255, less 100, then integer-divided by 50. Example: low 44, high 1 gives
                // 44 + 255 - 100 = 199, which divides to 3, so the slider shows 252.
                nAddr += 478;

                nSpeed = (m_Memory[nAddr]
                    + m_Memory[nAddr + 1] * 255 - 100) / 50;

                // A result below 100 in the combined bytes can go negative. Low 50 with high 0
                // gives -50 / 50 = -1, which is clamped to 0, so the slider shows 255.
                if (nSpeed < 0)
                    nSpeed = 0;
            }

            SPEED_SLIDER.Value = 255 - nSpeed;
        }

        /// <summary>
        /// Logo counterpart of ShowCurrentDpiSpeed, with fixed addresses: the breathing byte at
        /// 140, or the rainbow pair at 188 and 189. The scaling, clamping and slider inversion are
        /// the same.
        /// </summary>
        public void ShowCurrentLOGOSpeed()
        {
            int nAddr, nSpeed;

            if (m_bLED2Breah)
            {
                nAddr = 140;

                nSpeed = m_Memory[nAddr] * 20;

                if (nSpeed > 255)
                    nSpeed = 255;
            }
            else
            {
                nAddr = 188;

                nSpeed = (m_Memory[nAddr]
                    + m_Memory[nAddr + 1] * 255 - 100) / 50;

                if (nSpeed < 0)
                    nSpeed = 0;
            }

            SPEED2_SLIDER.Value = 255 - nSpeed;
        }

        /// <summary>
        /// IsChecked.Value needs LED1_ON to be true or false; a null (indeterminate) state would
        /// throw InvalidOperationException. Steady mode reads the byte at the returned address (426
        /// plus 145 per level). Other modes read the byte after it: 438 for breathing and 481 for
        /// rainbow, plus 145 per level.
        /// </summary>
        public void ShowCurrentDpiBrightness()
        {
            int nAddr = getCurrentDPILEDSequencesAddress();

            if (LED1_ON.IsChecked.Value)
            {
                // permanent
                BRIGHT_SLIDER.Value = m_Memory[nAddr];
            }
            else
            {
                BRIGHT_SLIDER.Value = m_Memory[nAddr + 1];
            }
        }

        /// <summary>
        /// Logo brightness: 136 in steady mode, otherwise the byte after the sequence address,
        /// which is 148 for breathing and 191 for rainbow.
        /// </summary>
        public void ShowCurrentLOGOBrightness()
        {
            int nAddr = getCurrentLOGOSequencesAddress();

            if (LED2_ON.IsChecked.Value)
            {
                BRIGHT2_SLIDER.Value = m_Memory[nAddr];
            }
            else
            {
                BRIGHT2_SLIDER.Value = m_Memory[nAddr + 1];
            }
        }

        /// <summary>
        /// Copies the color worked out for the current DPI mode into the three RGB sliders. Each
        /// assignment raises that slider's ValueChanged handlers.
        /// </summary>
        public void ShowCurrentDpiColorSettings()
        {
            Color color = getCurrentDpiColorSetting();

            LED1R_SLIDER.Value = color.R;
            LED1G_SLIDER.Value = color.G;
            LED1B_SLIDER.Value = color.B;
        }

        public void ShowCurrentLOGOColorSettings()
        {
            Color color = getCurrentLogoColorSetting();

            LED2R_SLIDER.Value = color.R;
            LED2G_SLIDER.Value = color.G;
            LED2B_SLIDER.Value = color.B;
        }

        /// <summary>
        /// OFF gives opaque black. ON reads three bytes from the level's block. Sequence modes take
        /// the color of the selected entry in LED1COLOR_SEQ.
        /// </summary>
        public Color getCurrentDpiColorSetting()
        {
            if (LED1_OFF.IsChecked == true)
            {
                return Color.FromRgb(0, 0, 0);
            }
            else if (LED1_ON.IsChecked == true)
            {
                int bias;
                Color color = default(Color);

                // The four offsets equal 427 plus 145 per level. A level outside 0..3 falls
                // through and returns default(Color), with all four channels zero. The ON colors
                // keep alpha 0, since only R, G and B are set; the callers here use only those
                // three channels.
                switch (m_nLEDDpi)
                {
                    case 0:
                        bias = 427;

                        color.R = m_Memory[bias + 0];
                        color.G = m_Memory[bias + 1];
                        color.B = m_Memory[bias + 2];
                        return color;

                    case 1:
                        bias = 572;

                        color.R = m_Memory[bias + 0];
                        color.G = m_Memory[bias + 1];
                        color.B = m_Memory[bias + 2];
                        return color;

                    case 2:
                        bias = 717;

                        color.R = m_Memory[bias + 0];
                        color.G = m_Memory[bias + 1];
                        color.B = m_Memory[bias + 2];
                        return color;

                    case 3:
                        bias = 862;

                        color.R = m_Memory[bias + 0];
                        color.G = m_Memory[bias + 1];
                        color.B = m_Memory[bias + 2];
                        return color;
                }
                return color;
            }

            //breath or frowary
            if (LED1_Flow.IsChecked == true)
            {
                // Only flow mode also stores the picked color in m_FlowColor. Breathing and swift
                // return the same picked color without storing it. Both paths rebuild it with
                // FromRgb, which forces alpha to 255.
                m_FlowColor = getSelectedDPIColorFromList(LED1COLOR_SEQ);
                return Color.FromRgb(m_FlowColor.R, m_FlowColor.G, m_FlowColor.B);
            }
            else
            {
                Color nSelectedColor = getSelectedDPIColorFromList(LED1COLOR_SEQ);
                return Color.FromRgb(nSelectedColor.R, nSelectedColor.G, nSelectedColor.B);
            }
        }

        /// <summary>
        /// Writes an edited color into m_Memory at the place the current mode reads from. Returns
        /// true only when bytes were written: false for OFF, for no selection, for a missing
        /// sequence or for a slot index of 10 or more.
        /// </summary>
        public bool setCurrentDpiColorSetting(Color color)
        {
            if (LED1_OFF.IsChecked == true)
            {
                return false;
            }
            else if (LED1_ON.IsChecked == true)
            {
                // Same addresses as the getter: level 2 writes 717..719. This path does not
                // range-check m_nLEDDpi.
                int bias = 145 * m_nLEDDpi;

                m_Memory[427 + bias] = color.R;
                m_Memory[428 + bias] = color.G;
                m_Memory[429 + bias] = color.B;
                return true;
            }

            // The shown code treats a negative index as no selected entry.
            int selected = getCurrentSelectedItemFromList(LED1COLOR_SEQ, true, false);

            //sequences, we must get selected color
            if (LED1_Flow.IsChecked == true)
            {
                if (selected >= 0)
                {
                    int seqSize;
                    bool isValidSequnce;
                    LedColorSequnce seq = getCurrentSelectedSequence(
                        LED1COLOR_SEQ,
                        out seqSize,
                        out isValidSequnce
                    );

                    // Flow colors use one 60-byte table per level (1095, 1155, 1215, 1275) with 3
                    // bytes per slot. Level 1, slot 4 writes 1155 + 12 = 1167..1169. A level
                    // outside 0..3 takes the default label and writes level 0's table.
                    int bias = 1095;

                    switch (m_nLEDDpi)
                    {
                        default:
                            case 0:
                            bias = 1095;
                            break;
                        case 1:
                            bias = 1155;
                            break;
                        case 2:
                            bias = 1215;
                            break;
                        case 3:
                            bias = 1275;
                            break;
                    }

                    // Ten slots of 3 bytes fill 30 of the 60 bytes, so indexes of 10 or more are
                    // refused rather than written into the next block.
                    if (seq != null && selected < 10)
                    {
                        m_Memory[bias + selected * 3] = color.R;
                        m_Memory[bias + 1 + selected * 3] = color.G;
                        m_Memory[bias + 2 + selected * 3] = color.B;

                        // After the raw bytes are stored, the selected sequence is given m_Memory
                        // together with the level, the list name, the flow button state and the
                        // brightness slider value cast to byte.
                        seq.CopyTo(m_Memory,
                            m_nLEDDpi,
                            true,
                            LED1COLOR_SEQ.Name,
                            LED1_Flow.IsChecked.Value,
                            (byte)BRIGHT_SLIDER.Value);

                        return true;
                    }
                }
            }
            else
            {
                // Breathing and swift pick between two adjacent 30-byte tables per level, chosen
                // by isValidSequnce. Level 0 uses 1065..1094 when false and 1095..1124 when true;
                // level 1 uses 1125..1154 and 1155..1184. The same flag is passed to CopyTo as its
                // third argument.
                if (selected >= 0)
                {
                    int seqSize;
                    bool isValidSequnce;
                    LedColorSequnce seq = getCurrentSelectedSequence(
                        LED1COLOR_SEQ,
                        out seqSize,
                        out isValidSequnce
                    );

                    if (seq != null && selected < 10)
                    {
                        if (isValidSequnce)
                        {
                            int bias = 1095;

                            switch (m_nLEDDpi)
                            {
                                default:
                                case 0:
                                    bias = 1095;
                                    break;
                                case 1:
                                    bias = 1155;
                                    break;
                                case 2:
                                    bias = 1215;
                                    break;
                                case 3:
                                    bias = 1275;
                                    break;
                            }

                            m_Memory[bias + selected * 3] = color.R;
                            m_Memory[bias + 1 + selected * 3] = color.G;
                            m_Memory[bias + 2 + selected * 3] = color.B;

                            seq.CopyTo(m_Memory,
                                m_nLEDDpi,
                                true,
                                LED1COLOR_SEQ.Name,
                                LED1_Flow.IsChecked.Value,
                                (byte)BRIGHT_SLIDER.Value);
                        }
                        else
                        {
                            int bias = 1065;

                            switch (m_nLEDDpi)
                            {
                                default:
                                case 0:
                                    bias = 1065;
                                    break;
                                case 1:
                                    bias = 1125;
                                    break;
                                case 2:
                                    bias = 1185;
                                    break;
                                case 3:
                                    bias = 1245;
                                    break;
                            }

                            m_Memory[bias + selected * 3] = color.R;
                            m_Memory[bias + 1 + selected * 3] = color.G;
                            m_Memory[bias + 2 + selected * 3] = color.B;

                            seq.CopyTo(m_Memory,
                                m_nLEDDpi,
                                false,
                                LED1COLOR_SEQ.Name,
                                LED1_Flow.IsChecked.Value,
                                (byte)BRIGHT_SLIDER.Value);
                        }
                        // Reached after either table has been written.
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// ON builds the color with an object initializer, so alpha stays 0 as in the DPI getter.
        /// Sequence modes use getSelectedColorFromList, not the DPI variant
        /// getSelectedDPIColorFromList.
        /// </summary>
        public Color getCurrentLogoColorSetting()
        {
            if (LED2_OFF.IsChecked == true)
            {
                return Color.FromRgb(0, 0, 0);
            }
            else if (LED2_ON.IsChecked == true)
            {
                return new Color
                {
                    R = m_Memory[137],
                    G = m_Memory[138],
                    B = m_Memory[139]
                };
            }
            else
            {
                return getSelectedColorFromList(LED2COLOR_SEQ);
            }
        }

        /// <summary>
        /// Logo counterpart of setCurrentDpiColorSetting. Steady colors go to 137..139. For
        /// sequences the tables are 1035 (valid) and 1005 (not valid), each 30 bytes, so together
        /// they fill 1005..1064, just below the DPI tables at 1065. Unlike the DPI path, flow mode
        /// here also picks its table by isValidSequnce.
        /// </summary>
        public bool setCurrentLogoColorSetting(Color color)
        {
            if (LED2_OFF.IsChecked == true)
            {
                return false;
            }
            else if (LED2_ON.IsChecked == true)
            {
                m_Memory[137] = color.R;
                m_Memory[138] = color.G;
                m_Memory[139] = color.B;
                return true;
            }

            int selected = getCurrentSelectedItemFromList(LED2COLOR_SEQ, true, false);
            if (selected >= 0)
            {
                int seqSize;
                bool isValidSequnce;
                LedColorSequnce seq = getCurrentSelectedSequence(
                    LED2COLOR_SEQ,
                    out seqSize,
                    out isValidSequnce
                );

                if (seq != null && selected < 10)
                {
                    if (isValidSequnce)
                    {
                        int bias = 1035;
                        m_Memory[bias + selected * 3] = color.R;
                        m_Memory[bias + 1 + selected * 3] = color.G;
                        m_Memory[bias + 2 + selected * 3] = color.B;

                        // Where the DPI path passes the level 0..3, the logo passes 4. In the
                        // fifth position, where the DPI path passes the flow button state, it
                        // passes isValidSequnce.
                        seq.CopyTo(m_Memory, 
                            0x4, 
                            isValidSequnce,
                            LED2COLOR_SEQ.Name,
                            isValidSequnce,
                            (byte)BRIGHT2_SLIDER.Value);
                    }
                    else
                    {
                        int bias = 1005;
                        m_Memory[bias + selected * 3] = color.R;
                        m_Memory[bias + 1 + selected * 3] = color.G;
                        m_Memory[bias + 2 + selected * 3] = color.B;

                        seq.CopyTo(m_Memory, 
                            0x4, 
                            isValidSequnce,
                            LED2COLOR_SEQ.Name,
                            isValidSequnce,
                            (byte)BRIGHT2_SLIDER.Value);
                    }
                // True is returned for either table. It falls to false when nothing is selected,
                // the sequence is null or the slot is 10 or more.
                return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Shows a live preview on the selected entry of the sequence list by giving it a new
        /// SolidColorBrush as DataContext. It writes nothing to m_Memory. In steady or OFF mode, or
        /// with no selected entry, it does nothing.
        /// </summary>
        public void updateCurrentDpiColorPicker(byte R, byte G, byte B)
        {
            if (LED1_BREATH.IsChecked == true ||
                LED1_SWIFT.IsChecked == true ||
                LED1_Flow.IsChecked == true)
            {
                RadioButton colorpicker = getSelectedColorPickerFromList(LED1COLOR_SEQ);

                if (colorpicker != null)
                {
                    colorpicker.DataContext = new SolidColorBrush(
                        Color.FromRgb(R, G, B)
                    );
                }
            }
        }

        /// <summary>
        /// Logo counterpart of updateCurrentDpiColorPicker, working on LED2COLOR_SEQ.
        /// </summary>
        public void updateCurrentLOGOColorPicker(byte R, byte G, byte B)
        {
            if (LED2_BREATH.IsChecked == true ||
                LED2_SWIFT.IsChecked == true ||
                LED2_Flow.IsChecked == true)
            {
                RadioButton colorpicker = getSelectedColorPickerFromList(LED2COLOR_SEQ);

                if (colorpicker != null)
                {
                    colorpicker.DataContext = new SolidColorBrush(
                        Color.FromRgb(R, G, B)
                    );
                }
            }
        }

        /// <summary>
        /// The flag is stored before the list reload. The address and speed readers that
        /// ShowPage_LED runs afterwards depend on it.
        /// </summary>
        private void UpdateDpiColorPickerList(bool bBreath)
        {
            m_bLED1Breah = bBreath;
            LoadColorColorPickerList(LED1COLOR_SEQ);
        }

        /// <summary>
        /// Base address for the DPI brightness and sequence fields of the current level: 426 for
        /// steady, 437 for breathing, otherwise 480, each plus 145 per level. Example: level 3
        /// breathing gives 435 + 437 = 872. ON is checked first, so the breath flag does not matter
        /// in steady mode.
        /// </summary>
        private int getCurrentDPILEDSequencesAddress()
        {
            int nAddr = m_nLEDDpi * 145;

            if (LED1_ON.IsChecked.Value)
            {
                // on
                nAddr += 426;
            }
            else if (m_bLED1Breah)
            {
                nAddr += 437;
            }
            else
            {
                nAddr += 480;
            }

            return nAddr;
        }

        /// <summary>
        /// Fixed to level 1's block, with no steady case: 582 when m_bLED1Breah is set, otherwise
        /// 625.
        /// </summary>
        private int getCurrentDPILED2SequencesAddress()
        {
            int nAddr = 145;

            if (m_bLED1Breah)
            {
                nAddr += 437;
            }
            else
            {
                nAddr += 480;
            }

            return nAddr;
        }

        /// <summary>
        /// Fixed to level 2's block, with no steady case: 727 when m_bLED1Breah is set, otherwise
        /// 770.
        /// </summary>
        private int getCurrentDPILED3SequencesAddress()
        {
            int nAddr = 145 * 2;

            if (m_bLED1Breah)
            {
                nAddr += 437;
            }
            else
            {
                nAddr += 480;
            }

            return nAddr;
        }

        /// <summary>
        /// Logo addresses in decimal: 136 for steady, 147 for breathing, 190 otherwise. Like the
        /// DPI version, this calls IsChecked.Value and needs a non-null state.
        /// </summary>
        private int getCurrentLOGOSequencesAddress()
        {
            if (LED2_ON.IsChecked.Value)
            {
                return 0x88;
            }
            else if (m_bLED2Breah)
            {
                return 0x93;
            }
            else
            {
                return 0xbe;
            }
        }

        /// <summary>
        /// Stores the logo breath flag before reloading LED2COLOR_SEQ, for the same ordering reason
        /// as UpdateDpiColorPickerList.
        /// </summary>
        private void UpdateLogoColorPickerList(bool bBreath)
        {
            m_bLED2Breah = bBreath;
            LoadColorColorPickerList(LED2COLOR_SEQ);
        }
    }
}
