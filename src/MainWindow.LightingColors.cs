/*
 * Edits the lighting settings held in the byte buffer m_Memory for two LED groups: LED1, with four
 * levels chosen by m_nLEDDpi, and the logo group LED2. Mode, speed and brightness bytes sit at
 * fixed offsets, 145 bytes apart from one level to the next or in the logo block. Colour lists
 * live in 30-byte blocks whose LedColorSequnce objects are written back with CopyTo and reloaded
 * with Copy. Swatch panels hold RadioButtons separated by flow-bar Buttons, and a swatch index
 * counts radio buttons only. Removing a swatch toggles its style and the sequence's enabled flag.
 * Colours enter through sliders, swatches or a palette image sampled under the mouse.
 */
using System;
using System.Collections.Generic;
using System.IO.MemoryMappedFiles;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Resources;
using Microsoft.Win32;
using Drawing = System.Drawing;
using System.Windows.Controls.Primitives;
using System.Windows.Automation;

namespace BraviRo {
    /// <summary>
    /// MainWindow.xaml 的互動邏輯
    /// </summary>
    /// 
    public partial class MainWindow : Window {
        /// <summary>
        /// Rebuilds a swatch panel from m_Memory. The panel's name picks the level group or the
        /// logo group, getCurrentSelectedSequence supplies the enabled flags, and the first colour
        /// also becomes the preview fill. Nothing is added when the sequence is null, so a level
        /// outside 0 to 3 leaves LED1COLOR_SEQ empty.
        /// </summary>
        private void LoadColorColorPickerList( Panel LIST ) {

            int nLed;
            bool bRainbow;
            LedColorSequnce currentSequence = getCurrentSelectedSequence( LIST, out nLed, out bRainbow);

            Color NewDpiColor = Colors.White;

            // Children are removed from the end so the remaining indices stay valid while the
            // collection shrinks; every old swatch and flow bar is gone before the new ones are
            // added.
            for(int i = LIST.Children.Count - 1 ; i >= 0 ; i-- )
                LIST.Children.RemoveAt(i);

            // Only the exact name LED1COLOR_SEQ selects the per-level colours; any other panel is
            // read as the logo list.
            if (LIST.Name == "LED1COLOR_SEQ") {                
                if (currentSequence != null) {
                    if( bRainbow) {
                        // Each level owns 60 bytes of colour. The first 30-byte block, read when
                        // bRainbow is false, starts at 0x0429 + 0x3C * level. A second 30-byte
                        // block, read when bRainbow is true, starts 0x1E later. Level 2 (m_nLEDDpi
                        // 1) thus reads its rainbow colours from 0x0483.
                        int AddressStart = 0x0447;
                        switch( m_nLEDDpi ) {
                            case 0 :AddressStart = 0x0447; break;
                            case 1 :AddressStart = 0x0483; break;
                            case 2 :AddressStart = 0x04BF; break;
                            case 3 :AddressStart = 0x04FB; break;
                        }
                        
                        // Seven RGB triples are shown, although the 30-byte block has room for
                        // ten. Colour k sits at AddressStart + 3k, so at level 2 in rainbow mode
                        // colour 2 occupies 0x0489 to 0x048B. Every swatch after the first gets a
                        // flow bar in front of it.
                        for( int k = 0 ; k < 7 ; k++ )
                        {
                            var col = Color.FromRgb( m_Memory[AddressStart+k*3], 
                                                     m_Memory[AddressStart+1+k*3],
                                                     m_Memory[AddressStart+2+k*3]);
                            AddColorPickerToList(LIST, col.R, col.G, col.B, k>0, currentSequence.IsEnabled(k));
                        }
                        // The preview shows the block's first colour whether or not that swatch is
                        // enabled.
                        LED1_DISPLAY.Fill = new SolidColorBrush( Color.FromRgb( m_Memory[AddressStart+0], 
                                                                                    m_Memory[AddressStart+1],
                                                                                    m_Memory[AddressStart+2]));
                        NewDpiColor = Color.FromRgb( m_Memory[AddressStart+0],                                                                               
                                                        m_Memory[AddressStart+1],
                                                        m_Memory[AddressStart+2]);                        
                    }
                    else {
                        // Same layout as the rainbow branch, but these blocks sit 0x1E bytes
                        // lower: 0x0429, 0x0465, 0x04A1 and 0x04DD for levels 1 to 4.
                        int AddressStart = 0x0429;
                        switch( m_nLEDDpi ) {
                            case 0 :AddressStart = 0x0429; break;
                            case 1 :AddressStart = 0x0465; break;
                            case 2 :AddressStart = 0x04A1; break;
                            case 3 :AddressStart = 0x04DD; break;
                        }
                        
                        for (int k = 0; k < 7 ; k++) {                            
                            var col = Color.FromRgb(m_Memory[AddressStart + k * 3],
                                                    m_Memory[AddressStart + 1 + k * 3],
                                                    m_Memory[AddressStart + 2 + k * 3]);
                            AddColorPickerToList(LIST, col.R, col.G, col.B, k>0, currentSequence.IsEnabled(k));
                        }
                        LED1_DISPLAY.Fill = new SolidColorBrush( Color.FromRgb( m_Memory[AddressStart+0], 
                                                                                    m_Memory[AddressStart+1],
                                                                                    m_Memory[AddressStart+2]));                    
                        NewDpiColor = Color.FromRgb( m_Memory[AddressStart+0],                                                                               
                                                        m_Memory[AddressStart+1],
                                                        m_Memory[AddressStart+2]);
                    }                    
                }
            }
            else {                
                if (currentSequence != null) {                    

                    if( bRainbow) {
                        // The logo's rainbow colours start at 0x40B, 30 bytes after its other
                        // block at 0x3ED. That block in turn sits 60 bytes before the first
                        // level's block at 0x0429.
                        for (int k = 0; k < 7; k++) {
                            var col = Color.FromRgb(m_Memory[0x40B + k * 3],
                                                    m_Memory[0x40C + k * 3],
                                                    m_Memory[0x40D + k * 3]);
                            AddColorPickerToList(LIST, col.R, col.G, col.B, k>0, currentSequence.IsEnabled(k));
                        }
                        LED2_DISPLAY.Fill = new SolidColorBrush( Color.FromRgb( m_Memory[0x040B+0], 
                                                                                    m_Memory[0x040B+1],
                                                                                    m_Memory[0x040B+2]));                    
                        NewDpiColor = Color.FromRgb( m_Memory[0x040B+0],                                                                               
                                                        m_Memory[0x040B+1],
                                                        m_Memory[0x040B+2]);
                    }
                    else {
                        // Read when m_bLED2Breah is set, since bRainbow is its inverse; same
                        // seven-swatch layout as above.
                        for (int k = 0; k < 7; k++) {
                            var col = Color.FromRgb(m_Memory[0x3ED + k * 3],
                                                    m_Memory[0x3ED + 1 + k * 3],
                                                    m_Memory[0x3ED + 2 + k * 3]);
                            AddColorPickerToList(LIST, col.R, col.G, col.B, k > 0, currentSequence.IsEnabled(k));
                        }
                        LED2_DISPLAY.Fill = new SolidColorBrush( Color.FromRgb( m_Memory[0x03ED], 
                                                                                    m_Memory[0x03ED+1],
                                                                                    m_Memory[0x03ED+2]));                    
                        NewDpiColor = Color.FromRgb( m_Memory[0x03ED],                                                                               
                                                        m_Memory[0x03ED+1],
                                                        m_Memory[0x03ED+2]);                       
                    }
                }
            }
        }
                
        /// <summary>
        /// Returns the second level's sequence whatever m_nLEDDpi holds, with nLed 1; LIST is not
        /// read. The level group's breathing flag picks between the R and B sequences, as in
        /// getCurrentSelectedSequence.
        /// </summary>
        private LedColorSequnce getCurrentDPI2SelectedSequence( Panel LIST, out int nLed, out bool bRainbow) {
            nLed = 1;
            bRainbow = !m_bLED1Breah;
            if( bRainbow ) return LedDpi2SequnceR;
            return LedDpi2SequnceB;            
        }

        /// <summary>
        /// Same as getCurrentDPI2SelectedSequence, but for the third level with nLed 2.
        /// </summary>
        private LedColorSequnce getCurrentDPI3SelectedSequence( Panel LIST, out int nLed, out bool bRainbow) {
            nLed = 2;
            bRainbow = !m_bLED1Breah;
            if( bRainbow ) return LedDpi3SequnceR;
            return LedDpi3SequnceB;            
        }
        
        /// <summary>
        /// Marks the checked swatch as removed. Its style changes to m_DisableStyle, it is
        /// unchecked, its slot is disabled in the sequence, and the sequence is written back into
        /// m_Memory. Nothing happens when no swatch is checked.
        /// </summary>
        private void RemoveColorFromDevice( Panel LIST ) {
            if( !excludeColorPickerFromList(LIST) ) return;

            int nLed;
            bool bRainbow;
            LedColorSequnce currentSequence = getCurrentSelectedSequence( LIST, out nLed, out bRainbow);
               
            // Passing true, true finds the checked radio button whose IsEnabled is true and
            // unchecks it. The index counts radio buttons only, so flow bars do not shift it.
            int nIndex = getCurrentSelectedItemFromList(LIST, true, true);

            // The bound of 10 matches the ten triples a 30-byte colour block holds; a -1 from a
            // failed lookup skips the write.
            if (currentSequence != null && nIndex >= 0 && nIndex < 10 ) {                
                currentSequence.SetEnabled(nIndex, false); 
                // CopyTo receives the LED slot, the rainbow choice, the panel name, whether the
                // matching Flow option is checked, and the matching brightness slider value
                // truncated to a byte. The logo panel uses LED2_Flow and BRIGHT2_SLIDER; any other
                // panel uses the LED1 controls.
                currentSequence.CopyTo(m_Memory, nLed, bRainbow, LIST.Name, (bool)(LIST == LED2COLOR_SEQ ? LED2_Flow : LED1_Flow).IsChecked,
                                       (byte)(LIST == LED2COLOR_SEQ ? BRIGHT2_SLIDER : BRIGHT_SLIDER).Value);
                return;
            }
        }

        /// <summary>
        /// Reverse of RemoveColorFromDevice: the checked swatch's slot is enabled again and the
        /// sequence is rewritten to m_Memory. The button's style is left for the caller to change.
        /// </summary>
        private void RestoreColorBackToDevice( Panel LIST ) {            

            int nLed;
            bool bRainbow;
            LedColorSequnce currentSequence = getCurrentSelectedSequence( LIST, out nLed, out bRainbow);
               
            // bNeedUnchecked false keeps the swatch checked; the ColorPicked handlers then go on
            // to read its colour.
            int nIndex = getCurrentSelectedItemFromList(LIST, true, false);

            if (currentSequence != null && nIndex >= 0 && nIndex < 10 ) {                
                currentSequence.SetEnabled(nIndex, true); 
                currentSequence.CopyTo(m_Memory, nLed, bRainbow, LIST.Name, (bool)(LIST == LED2COLOR_SEQ ? LED2_Flow : LED1_Flow).IsChecked,
                                        (byte)(LIST == LED2COLOR_SEQ ? BRIGHT2_SLIDER : BRIGHT_SLIDER).Value);
                return;
            }
        }
        
        /// <summary>
        /// Maps a panel to its LedColorSequnce and to the slot number that CopyTo and Copy use.
        /// LED1COLOR_SEQ gives slot 0 to 3 from m_nLEDDpi; any other panel gives slot 4, the logo.
        /// bRainbow is the inverse of the group's breathing flag and selects the R sequence when
        /// true, the B sequence otherwise.
        /// </summary>
        private LedColorSequnce getCurrentSelectedSequence( Panel LIST, out int nLed, out bool bRainbow) {
            if (LIST.Name == "LED1COLOR_SEQ") {                
                nLed = 0;
                bRainbow = !m_bLED1Breah;
                switch (m_nLEDDpi) {
                    case 0: nLed = 0; 
                            bRainbow = !m_bLED1Breah;
                            if( bRainbow ) return LedDpi1SequnceR;
                            return LedDpi1SequnceB;
                    case 1: nLed = 1; 
                            bRainbow = !m_bLED1Breah;
                            if( bRainbow ) return LedDpi2SequnceR;
                            return LedDpi2SequnceB;
                    case 2: nLed = 2; 
                            bRainbow = !m_bLED1Breah;
                            if( bRainbow ) return LedDpi3SequnceR;
                            return LedDpi3SequnceB;
                    case 3: nLed = 3; 
                            bRainbow = !m_bLED1Breah;
                            if( bRainbow ) return LedDpi4SequnceR;
                            return LedDpi4SequnceB;
                }
                // A level outside 0 to 3 yields null with nLed 0 and bRainbow false. Every caller
                // in this class checks for null before using the sequence.
                bRainbow = false;
                return null;
            }
            else {                
                nLed = 4;
                bRainbow = !m_bLED2Breah;
                if( bRainbow ) return LedLogoSequnceR;
                return LedLogoSequnceB;
            }                
        }
        
        /// <summary>
        /// Returns the colour of the checked swatch, among those with IsEnabled true, read from the
        /// sequence rather than from the button. Returns black when nothing qualifies.
        /// </summary>
        public Color getSelectedColorFromList(Panel LIST)
        {
            int nLed;
            bool bRainbow;
            LedColorSequnce currentSequence = getCurrentSelectedSequence( LIST, out nLed, out bRainbow);
               
            int nIndex = getCurrentSelectedItemFromList(LIST);

            if (currentSequence != null && nIndex >= 0 && nIndex < 10 ) {                
                return currentSequence[nIndex];
            }
            return Color.FromRgb(0, 0, 0);
        }

        /// <summary>
        /// Same body and result as getSelectedColorFromList.
        /// </summary>
        public Color getSelectedDPIColorFromList(Panel LIST)
        {
            int nLed;
            bool bRainbow;
            LedColorSequnce currentSequence = getCurrentSelectedSequence( LIST, out nLed, out bRainbow);
               
            int nIndex = getCurrentSelectedItemFromList(LIST);

            if (currentSequence != null && nIndex >= 0 && nIndex < 10 ) {                
                return currentSequence[nIndex];
            }
            return Color.FromRgb(0, 0, 0);
        }

        /// <summary>
        /// Returns the position, counted among RadioButton children only, of the first checked
        /// radio button whose IsEnabled equals bEnabledItem, optionally unchecking it; otherwise
        /// returns -1. For the children radio, flow bar, radio, flow bar, radio, with the last one
        /// checked, the result is 2. Only children whose exact type is RadioButton are counted.
        /// </summary>
        public int getCurrentSelectedItemFromList(Panel LIST, bool bEnabledItem = true, bool bNeedUnchecked = false)
        {
            int nIndex = 0;
            for (int i = 0; i < LIST.Children.Count; i++)
            {
                Object obj = LIST.Children[i];
                if (obj.GetType() == typeof(RadioButton))
                {
                    RadioButton btnRadio = obj as RadioButton;
                    // A checked button with the other IsEnabled value is not returned but is still
                    // counted, so later indices keep lining up with sequence slots.
                    if( btnRadio.IsEnabled == bEnabledItem )
                    { 
                        if ((bool)btnRadio.IsChecked)
                        {
                            if( bNeedUnchecked ) {
                                btnRadio.IsChecked = false;
                            }                            
                            return nIndex;
                        }
                    }
                    nIndex++;
                }
            }
            return -1; 
        }
        
        /// <summary>
        /// Returns the first checked RadioButton child regardless of IsEnabled or style, or null.
        /// It uses the same exact-type match as getCurrentSelectedItemFromList.
        /// </summary>
        public RadioButton getSelectedColorPickerFromList(Panel LIST)
        {
            for (int i = 0; i < LIST.Children.Count; i++)
            {
                Object obj = LIST.Children[i];
                if (obj.GetType() == typeof(RadioButton))
                {
                    RadioButton btnRadio = obj as RadioButton;
                    if ((bool)btnRadio.IsChecked)
                    {
                        return btnRadio;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Restyles the checked swatch as removed and reports whether one was found; its IsEnabled
        /// property is left as it is.
        /// </summary>
        public bool excludeColorPickerFromList(Panel LIST)
        {
            RadioButton btnRadio = getSelectedColorPickerFromList(LIST);
            if (btnRadio != null) {
                btnRadio.Style = m_DisableStyle;
                return true;
            }
            return false;
        }

        /// <summary>
        /// When bNeedFlow is true, a flow-bar Button styled GBTN_FLOW goes in front of the swatch,
        /// so the loaders put bars only between swatches. TryFindResource gives null when the style
        /// is missing, which leaves the button's default style.
        /// </summary>
        private void AddColorPickerToList(Panel LIST, byte R, byte G, byte B, bool bNeedFlow = true, bool bEnabled = true)
        {            
            if (bNeedFlow)
            {
                Button flowBar = new Button();
                flowBar.Style = (Style)TryFindResource("GBTN_FLOW");
                LIST.Children.Add(flowBar);

            }
            RadioButton button = createColorPickerButton(LIST, R, G, B, bEnabled);
            LIST.Children.Add(button);
        }

        /// <summary>
        /// The colour is kept as a SolidColorBrush in DataContext, which the ColorPicked handlers
        /// read back. The Checked handler is chosen by panel name, matching the loaders, and the
        /// style marks the swatch as enabled or removed.
        /// </summary>
        private RadioButton createColorPickerButton(Panel LIST, byte R, byte G, byte B, bool bEnabled = true)
        {
            RadioButton button = new RadioButton();
            button.Style = bEnabled?m_EnableStyle:m_DisableStyle;
            button.DataContext = new SolidColorBrush(Color.FromRgb(R, G, B));
            if (LIST.Name == "LED1COLOR_SEQ")
                button.Checked += LED1_ColorPicked;
            else
                button.Checked += LED2_ColorPicked;
            
            return button;
        }
        
        /// <summary>
        /// Reads one screen pixel through a device context obtained with a null window handle.
        /// GetPixel's COLORREF holds red in the low byte, green in the next and blue in the third,
        /// so 0x00332211 becomes R 0x11, G 0x22, B 0x33.
        /// </summary>
        public Color GetPixelColor( System.Windows.Point point)
        {
            var desktopDC = GetDCEx(IntPtr.Zero, IntPtr.Zero, DeviceContextValues.LockWindowUpdate);
            //Convert device pixel point into logical points
            var points = new[] { new Drawing.Point((int)point.X, (int)point.Y) };
            DPtoLP(desktopDC, points, points.Length);

            var pixel = GetPixel(desktopDC, (int)point.X, (int)point.Y);
            ReleaseDC(IntPtr.Zero, desktopDC);
            return Color.FromRgb((byte)(pixel & 0x000000FF), 
                                 (byte)((pixel & 0x0000FF00) >> 8), 
                                 (byte)((pixel & 0x00FF0000) >> 16));
        }

        /// <summary>
        /// Copies a screen area into a new bitmap that the caller must dispose. Rectangle.Empty
        /// means the whole primary screen, starting at the origin of its bounds. The Graphics
        /// object is disposed before returning; the bitmap is not.
        /// </summary>
        public Drawing.Bitmap CaptureFromScreen(Drawing.Rectangle rect)
        {
            Drawing.Bitmap bmp = null;
            if (rect == Drawing.Rectangle.Empty)
            {
                bmp = new Drawing.Bitmap(System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width, System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height);
            }
            else
            {
                bmp = new Drawing.Bitmap(rect.Width, rect.Height);
            }
            Drawing.Graphics g = Drawing.Graphics.FromImage(bmp);
            if (rect == Drawing.Rectangle.Empty)
                g.CopyFromScreen(System.Windows.Forms.Screen.PrimaryScreen.Bounds.X,      // copy area source left,  area top
                                 System.Windows.Forms.Screen.PrimaryScreen.Bounds.Y,      // copy area source left,  area top
                                 0,                                  // parameter -> destinationX，destination x position
                                 0,                                  // parameter -> destinationY，destination y position
                                 bmp.Size,                           // parameter -> blockRegionSize，area size
                                 Drawing.CopyPixelOperation.SourceCopy);
            else
                g.CopyFromScreen(rect.X, rect.Y, 0, 0, rect.Size, Drawing.CopyPixelOperation.SourceCopy);
            g.Dispose();

            return bmp;
        }

        /// <summary>
        /// The 2 by 2 capture starts at p, so pixel (0, 0) of the bitmap is the screen pixel at p.
        /// The bitmap is disposed once that colour has been read.
        /// </summary>
        public Drawing.Color GetColorFromScreen(Drawing.Point p)
        {
            Drawing.Rectangle rect = new Drawing.Rectangle(p, new Drawing.Size(2, 2));
            Drawing.Bitmap bmp = CaptureFromScreen(rect);
            Drawing.Color color = bmp.GetPixel(0,0);
            bmp.Dispose();
            return color;
        }

        /// <summary>
        /// Decodes the palette image packed in the application resources and returns its pixels row
        /// by row. The stride assumes four bytes per pixel: a 300-pixel-wide image gives a
        /// 1200-byte stride and a buffer of height * 1200 bytes.
        /// </summary>
        public byte[] createColorPickerPixels(out int stride) {
            BitmapImage bi = new BitmapImage();
            // BitmapImage.UriSource must be in a BeginInit/EndInit block.
            bi.BeginInit();
            bi.UriSource = new Uri("pack://application:,,,/Resources/PageLed/ColorPickPanel.png");
            bi.EndInit();
            stride = bi.PixelWidth * 4;
            byte[] pixels = new byte[bi.PixelHeight * stride];
            bi.CopyPixels(pixels, stride, 0);
            return pixels;
        }

        /// <summary>
        /// Samples ColorPickerPixels at the mouse position relative to the Label that raised the
        /// event; g_PixelsStride must be that buffer's stride. X is clamped to 5 through 288, while
        /// Y is used as it comes. Bytes pos + 2, pos + 1 and pos are read as R, G and B. With a
        /// 1200-byte stride, X 300 clamps to 288 and Y 3 gives pos 3 * 1200 + 4 * 288 = 4752.
        /// </summary>
        public Color pickCurrentPositionPixelColor(MouseEventArgs e)  {
            Label target = e.Source as Label;
            var p = e.GetPosition(target);
            int X = (int)p.X;
            int Y = (int)p.Y;
            if( X < 5 ) X = 5;
            else if( X > 288 ) X = 288;
            int pos = Y * g_PixelsStride + 4*X;
            var newillu = Color.FromRgb(ColorPickerPixels[pos + 2], ColorPickerPixels[pos + 1], ColorPickerPixels[pos]);
            return newillu;
        }

        /// <summary>
        /// Centres the marker on pos, a point in pick-bar coordinates, by adding the bar's left and
        /// top margins and subtracting half the marker's size. Any other sender name is ignored.
        /// </summary>
        public void showPickerPosition(object sender, Point pos ) {
            Ellipse picker = sender as Ellipse;
            if( picker.Name == "LED1_PICKER" ) {
                LED1_PICKER.Margin = new Thickness( LED1_PICKBAR.Margin.Left + pos.X - LED1_PICKER.Width/2, LED1_PICKBAR.Margin.Top + pos.Y - LED1_PICKER.Height/2, 0, 0);
            } else if( picker.Name == "LED2_PICKER" ) {
            
                LED2_PICKER.Margin = new Thickness( LED2_PICKBAR.Margin.Left + pos.X - LED2_PICKER.Width/2, LED2_PICKBAR.Margin.Top + pos.Y - LED2_PICKER.Height/2, 0, 0);
            }
        }

        /// <summary>
        /// A left press shows the marker at the press point; the drag handler moves it while the
        /// button stays down, and the release handler samples the colour.
        /// </summary>
        void LED1PICK_MouseLBDown(object sender, MouseButtonEventArgs e){
            LED1_PICKER.Visibility = Visibility.Visible;
            showPickerPosition( LED1_PICKER, e.GetPosition(LED1_PICKBAR) );
        }

        /// <summary>
        /// On release, the sampled colour goes to the preview, the three sliders, the current
        /// level's colour setting and its swatch, in that order.
        /// </summary>
        void LED1PICK_MouseLBUp(object sender, MouseButtonEventArgs e){
            var newillu = pickCurrentPositionPixelColor(e);            
            LED1_DISPLAY.Fill = new SolidColorBrush(newillu);
            LED1R_SLIDER.Value = newillu.R;
            LED1G_SLIDER.Value = newillu.G;
            LED1B_SLIDER.Value = newillu.B;

            setCurrentDpiColorSetting(newillu);
            updateCurrentDpiColorPicker(newillu.R, newillu.G, newillu.B );
        }

        void LED1PICK_MouseDrag(object sender, MouseEventArgs e){

            if (e.LeftButton == MouseButtonState.Pressed)
            {
                showPickerPosition( LED1_PICKER, e.GetPosition(LED1_PICKBAR) );
            }
        }

        void LED2PICK_MouseLBDown(object sender, MouseButtonEventArgs e){
            LED2_PICKER.Visibility = Visibility.Visible;
            showPickerPosition( LED2_PICKER, e.GetPosition(LED2_PICKBAR) );
        }

        /// <summary>
        /// Logo counterpart of LED1PICK_MouseLBUp, going through setCurrentLogoColorSetting and
        /// updateCurrentLOGOColorPicker.
        /// </summary>
        void LED2PICK_MouseLBUp(object sender, MouseButtonEventArgs e){
            var newillu = pickCurrentPositionPixelColor(e);            
            LED2_DISPLAY.Fill = new SolidColorBrush(newillu);
            LED2R_SLIDER.Value = newillu.R;
            LED2G_SLIDER.Value = newillu.G;
            LED2B_SLIDER.Value = newillu.B;

            setCurrentLogoColorSetting(newillu);
            updateCurrentLOGOColorPicker(newillu.R, newillu.G, newillu.B );
        }

        void LED2PICK_MouseDrag(object sender, MouseEventArgs e){

            if (e.LeftButton == MouseButtonState.Pressed)
            {
                showPickerPosition( LED2_PICKER, e.GetPosition(LED2_PICKBAR) );
            }
        }

        /// <summary>
        /// Rebuilds the full colour from all three sliders, truncating their double values to
        /// bytes, and pushes it to the preview, the current level's setting and its swatch. The G
        /// and B handlers below do the same for their own channel.
        /// </summary>
        void LED1R_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            byte R = (byte)(LED1R_SLIDER.Value);
            LED1_DISPLAY.Fill = new SolidColorBrush(Color.FromRgb(R, (byte)(LED1G_SLIDER.Value), (byte)(LED1B_SLIDER.Value)));
            setCurrentDpiColorSetting( Color.FromRgb(R, (byte)(LED1G_SLIDER.Value), (byte)(LED1B_SLIDER.Value)));
            updateCurrentDpiColorPicker( R, (byte)(LED1G_SLIDER.Value), (byte)(LED1B_SLIDER.Value));            
        }
        
        void LED1G_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            byte G = (byte)(LED1G_SLIDER.Value);
            LED1_DISPLAY.Fill = new SolidColorBrush(Color.FromRgb((byte)(LED1R_SLIDER.Value), G, (byte)(LED1B_SLIDER.Value)));
            setCurrentDpiColorSetting( Color.FromRgb((byte)(LED1R_SLIDER.Value), G, (byte)(LED1B_SLIDER.Value)));
            updateCurrentDpiColorPicker( (byte)(LED1R_SLIDER.Value), G, (byte)(LED1B_SLIDER.Value));
        }

        void LED1B_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            byte B = (byte)(LED1B_SLIDER.Value);
            LED1_DISPLAY.Fill = new SolidColorBrush(Color.FromRgb((byte)LED1R_SLIDER.Value, (byte)LED1G_SLIDER.Value, B));
            setCurrentDpiColorSetting( Color.FromRgb((byte)LED1R_SLIDER.Value, (byte)LED1G_SLIDER.Value, B));
            updateCurrentDpiColorPicker( (byte)LED1R_SLIDER.Value, (byte)LED1G_SLIDER.Value, B);
        }

        /// <summary>
        /// Logo counterpart of the LED1 channel handlers, using the LED2 sliders and preview.
        /// </summary>
        void LED2R_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            byte R = (byte)LED2R_SLIDER.Value;
            LED2_DISPLAY.Fill = new SolidColorBrush(Color.FromRgb(R, (byte)LED2G_SLIDER.Value, (byte)LED2B_SLIDER.Value));
            setCurrentLogoColorSetting(Color.FromRgb(R, (byte)LED2G_SLIDER.Value, (byte)LED2B_SLIDER.Value));
            updateCurrentLOGOColorPicker(R, (byte)LED2G_SLIDER.Value, (byte)LED2B_SLIDER.Value);
        }

        void LED2G_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            byte G = (byte)LED2G_SLIDER.Value;
            LED2_DISPLAY.Fill = new SolidColorBrush(Color.FromRgb((byte)LED2R_SLIDER.Value, G, (byte)LED2B_SLIDER.Value));
            setCurrentLogoColorSetting(Color.FromRgb((byte)LED2R_SLIDER.Value, G, (byte)LED2B_SLIDER.Value));
            updateCurrentLOGOColorPicker((byte)LED2R_SLIDER.Value, G, (byte)LED2B_SLIDER.Value);
        }

        void LED2B_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            byte B = (byte)LED2B_SLIDER.Value;
            LED2_DISPLAY.Fill = new SolidColorBrush(Color.FromRgb((byte)LED2R_SLIDER.Value, (byte)LED2G_SLIDER.Value, B));
            setCurrentLogoColorSetting(Color.FromRgb((byte)LED2R_SLIDER.Value, (byte)LED2G_SLIDER.Value, B));
            updateCurrentLOGOColorPicker((byte)LED2R_SLIDER.Value, (byte)LED2G_SLIDER.Value, B);
        }

        /// <summary>
        /// The mode byte of each level sits at 0x1A9 (425) + 145 * level. The speed field is 5
        /// bytes past it when breathing and 53 bytes past it otherwise, so level 2 (m_nLEDDpi 1)
        /// writes at 575 or 623.
        /// </summary>
        void SPEED_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The speed goes where ShowCurrentDpiSpeed reads it, in the current level's block.
            writeLEDSpeed(m_nLEDDpi * 145 + (m_bLED1Breah ? 430 : 478), m_bLED1Breah, SPEED_SLIDER.Value);
        }

        /// <summary>
        /// The logo mode byte is 0x87 (135), so 140 and 188 keep the same offsets of 5 and 53 as
        /// the level blocks.
        /// </summary>
        void SPEED2_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            writeLEDSpeed(m_bLED2Breah ? 140 : 188, m_bLED2Breah, SPEED2_SLIDER.Value);
        }

        void BRIGHT_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Steady keeps the brightness at the start of its field, the sequences one byte
            // further, as ShowCurrentDpiBrightness reads it.
            m_Memory[getCurrentDPILEDSequencesAddress() + (LED1_ON.IsChecked.Value ? 0 : 1)] = (byte)BRIGHT_SLIDER.Value;
        }

        /// <summary>
        /// Logo counterpart of BRIGHT_ValueChanged, keyed by LED2_ON.
        /// </summary>
        void BRIGHT2_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            m_Memory[getCurrentLOGOSequencesAddress() + (LED2_ON.IsChecked.Value ? 0 : 1)] = (byte)BRIGHT2_SLIDER.Value;
        }

        /// <summary>
        /// The inverse of the speed scaling of ShowCurrentDpiSpeed and ShowCurrentLOGOSpeed: the
        /// slider runs the other way from the speed; breathing keeps speed / 20 at nAddr, flowing
        /// keeps speed * 50 + 100 as low + high * 255 at nAddr and nAddr + 1.
        /// </summary>
        private void writeLEDSpeed(int nAddr, bool bBreath, double value)
        {
            // A slider value of 55 gives nSpeed 200; the cast truncates any fraction.
            int nSpeed = 255 - (int)value;
            if (bBreath)
            {
                // Breathing stores 200 / 20 = 10. Integer division drops the remainder, so slider
                // values 36 to 55 all store 10.
                m_Memory[nAddr] = (byte)(nSpeed / 20);
            }
            else
            {
                // Flowing stores 200 * 50 + 100 = 10100 as 155 in the low byte and 39 in the high
                // byte, since 39 * 255 + 155 = 10100. The largest value, 12850 at slider 0, gives
                // 100 and 50, so both bytes stay in range.
                m_Memory[nAddr] = (byte)((nSpeed * 50 + 100) % 255);
                m_Memory[nAddr + 1] = (byte)((nSpeed * 50 + 100) / 255);
            }
        }

        /// <summary>
        /// A removed swatch that is clicked is restored before its colour is used. It is marked
        /// checked before RestoreColorBackToDevice looks it up by that state, and its style
        /// switches back only after the write.
        /// </summary>
        private void LED1_ColorPicked(object sender, RoutedEventArgs e)
        {            
            RadioButton btn = sender as RadioButton;

            if (btn.Style == m_DisableStyle) {
                btn.IsChecked = true;
                RestoreColorBackToDevice(LED1COLOR_SEQ);
                btn.Style = m_EnableStyle;
            }

            // The colour comes from the brush that createColorPickerButton stored in DataContext.
            // The sliders are set before setCurrentDpiColorSetting, and this handler does not call
            // updateCurrentDpiColorPicker itself.
            Color newillu = ((sender as RadioButton).DataContext as SolidColorBrush).Color;

            LED1_DISPLAY.Fill = new SolidColorBrush(newillu);
            LED1R_SLIDER.Value = newillu.R;
            LED1G_SLIDER.Value = newillu.G;
            LED1B_SLIDER.Value = newillu.B;
            setCurrentDpiColorSetting(newillu);
        }

        /// <summary>
        /// Logo counterpart of LED1_ColorPicked.
        /// </summary>
        private void LED2_ColorPicked(object sender, RoutedEventArgs e)
        {
            RadioButton btn = sender as RadioButton;

            if (btn.Style == m_DisableStyle) {
                btn.IsChecked = true;
                RestoreColorBackToDevice(LED2COLOR_SEQ);
                btn.Style = m_EnableStyle;
            }

            Color newillu = ((sender as RadioButton).DataContext as SolidColorBrush).Color;                    
            LED2_DISPLAY.Fill = new SolidColorBrush(newillu);
            LED2R_SLIDER.Value = newillu.R;
            LED2G_SLIDER.Value = newillu.G;
            LED2B_SLIDER.Value = newillu.B;
            setCurrentLogoColorSetting(newillu);
        }

        /// <summary>
        /// Maps the four level buttons to m_nLEDDpi 0 to 3; any other sender returns without
        /// changing the level. m_nLEDDpi is updated before SetTo_DPI and updateLEDUI_DPILevel run.
        /// </summary>
        private void OptionDPI_Selected(object sender, RoutedEventArgs e)
        {
            RadioButton btn = sender as RadioButton;

            if ( btn.Name == "LBTN_DPI1") m_nLEDDpi = 0;
            else if ( btn.Name == "LBTN_DPI2") m_nLEDDpi = 1;
            else if ( btn.Name == "LBTN_DPI3") m_nLEDDpi = 2;
            else if ( btn.Name == "LBTN_DPI4") m_nLEDDpi = 3;
            
            else return;
            SetTo_DPI(btn,null);
            updateLEDUI_DPILevel( m_nLEDDpi);
        }

        /// <summary>
        /// Writes the current level's mode code (1 steady, 0 off, 2 breathing, 4 swift, 9 flow) and
        /// switches the sub-page. An unknown sender returns before anything is written.
        /// </summary>
        private void OptionLED1_Selected(object sender, RoutedEventArgs e)
        {
            RadioButton btn = sender as RadioButton;
            byte bResult = 0;
            if (btn.Name == "LED1_ON") {
                bResult = 1;
                ShowSubPage_LedOn(LED1_ON);
            } else if (btn.Name == "LED1_OFF") {
                bResult = 0;
                ShowSubPage_LedOff(LED1_OFF);
            } else if (btn.Name == "LED1_BREATH") {
                bResult = 2;
                ShowSubPage_LedBreath(LED1_BREATH);
            } else if (btn.Name == "LED1_SWIFT") {
                bResult = 4;
                ShowSubPage_LedSwift(LED1_SWIFT);                
            } else if (btn.Name == "LED1_Flow") {
                bResult = 9;
                ShowSubPage_LedFlow(LED1_Flow);                
            } else return;
            // For example, the third level (m_nLEDDpi 2) writes its mode at 425 + 290 = 715.
            int nAddressStart = 0x1A9 + 145 * m_nLEDDpi ;
            m_Memory[nAddressStart] = bResult;
            ShowCurrentDpiBrightness();
            ShowCurrentDpiColorSettings();
            // The speed is refreshed only for the animated modes, and the first enabled swatch is
            // then checked so that its colour is loaded into the sliders.
            if( btn.Name == "LED1_Flow" || btn.Name == "LED1_SWIFT" || btn.Name == "LED1_BREATH" ) {
                ShowCurrentDpiSpeed();
                // The first swatch styled m_EnableStyle is checked. If it was not already checked,
                // this raises Checked and so LED1_ColorPicked for buttons made by
                // createColorPickerButton.
                for( int i = 0 ; i < LED1COLOR_SEQ.Children.Count ; i++ ) {
                    if( LED1COLOR_SEQ.Children[i] is RadioButton ) {
                        RadioButton cbtn = LED1COLOR_SEQ.Children[i] as RadioButton;
                        if (cbtn.Style == m_EnableStyle) {
                            cbtn.IsChecked = true;
                            break;
                        }
                    }
                }                
            }
        }

        /// <summary>
        /// The logo mode is the single byte 0x87, with the same codes as the levels. Unlike the
        /// level group, speed, brightness, colours and the first enabled swatch are refreshed for
        /// every mode, including off and steady.
        /// </summary>
        private void OptionLED2_Selected(object sender, RoutedEventArgs e)
        {
            RadioButton btn = sender as RadioButton;
            if (btn.Name == "LED2_ON") {                
                m_Memory[0x87] = 1;
                ShowSubPage_LedOn(LED2_ON);
            } else if (btn.Name == "LED2_OFF") {
                m_Memory[0x87] = 0;
                ShowSubPage_LedOff(LED2_OFF);
            } else if (btn.Name == "LED2_BREATH") {
                m_Memory[0x87] = 2;
                ShowSubPage_LedBreath(LED2_BREATH);
            } else if (btn.Name == "LED2_SWIFT") {
                m_Memory[0x87] = 4;
                ShowSubPage_LedSwift(LED2_SWIFT);
            } else if (btn.Name == "LED2_Flow") {
                m_Memory[0x87] = 9;
                ShowSubPage_LedFlow(LED2_Flow);
            } else return;

            ShowCurrentLOGOSpeed();
            ShowCurrentLOGOBrightness();            
            ShowCurrentLOGOColorSettings();

            for( int i = 0 ; i < LED2COLOR_SEQ.Children.Count ; i++ ) {
                if( LED2COLOR_SEQ.Children[i] is RadioButton ) {
                    RadioButton cbtn = LED2COLOR_SEQ.Children[i] as RadioButton;
                    if (cbtn.Style == m_EnableStyle) {
                        cbtn.IsChecked = true;
                        break;
                    }
                }
            }
        }

        private void RemoveColor1_Clicked(object sender, RoutedEventArgs e) {
            RemoveColorFromDevice(LED1COLOR_SEQ);
        }

        /// <summary>
        /// Restores defaults from Properties.Resources.Default, a byte image indexed with the same
        /// addresses as m_Memory. Subtracting 145 * level gives the first level's field start. The
        /// loop then copies the 41-byte field for all four levels, at offsets 0, 145, 290 and 435,
        /// not just for the current one.
        /// </summary>
        private void ResetColor1_Clicked(object sender, RoutedEventArgs e)
        {
            int nAddressStart = getCurrentDPILEDSequencesAddress() - 145 * m_nLEDDpi;
            for (int i = 0; i < 41  ; i++)
            {                
                m_Memory[nAddressStart + 0] = Properties.Resources.Default[nAddressStart + 0];
                m_Memory[nAddressStart + 145] = Properties.Resources.Default[nAddressStart + 145];
                m_Memory[nAddressStart + 290] = Properties.Resources.Default[nAddressStart + 290];
                m_Memory[nAddressStart + 435] = Properties.Resources.Default[nAddressStart + 435];
                nAddressStart++;
            }
            // Only the current level's colour block is reset. Its 30 bytes come from the rainbow
            // block when Flow or Swift is checked, otherwise from the other block; the switch is
            // re-evaluated each pass but always yields the same address.
            for( int pos = 0 ; pos < 30 ; pos++ ) {                
                if (LED1_Flow.IsChecked == true || LED1_SWIFT.IsChecked == true) {                    

                    int nAddress = 0x0447;
                    switch( m_nLEDDpi ) {
                        case 0 :nAddress = 0x0447; break;
                        case 1 :nAddress = 0x0483; break;
                        case 2 :nAddress = 0x04BF; break;
                        case 3 :nAddress = 0x04FB; break;
                    }

                    m_Memory[nAddress+pos] = Properties.Resources.Default[nAddress+pos];
                }
                else {
                    int nAddress = 0x0429;
                    switch( m_nLEDDpi ) {
                        case 0 :nAddress = 0x0429; break;
                        case 1 :nAddress = 0x0465; break;
                        case 2 :nAddress = 0x04A1; break;
                        case 3 :nAddress = 0x04DD; break;
                    }

                    m_Memory[nAddress+pos] = Properties.Resources.Default[nAddress+pos];
                }
            }

            // All eight sequences are reloaded from m_Memory so their colours and enabled flags
            // match the restored bytes before the list is rebuilt. Copy takes the slot number and
            // the rainbow choice.
            LedDpi1SequnceB.Copy(m_Memory, 0, false);
            LedDpi2SequnceB.Copy(m_Memory, 1, false);
            LedDpi3SequnceB.Copy(m_Memory, 2, false);
            LedDpi4SequnceB.Copy(m_Memory, 3, false);
            LedDpi1SequnceR.Copy(m_Memory, 0, true);
            LedDpi2SequnceR.Copy(m_Memory, 1, true);
            LedDpi3SequnceR.Copy(m_Memory, 2, true);
            LedDpi4SequnceR.Copy(m_Memory, 3, true);

            UpdateDpiColorPickerList( m_bLED1Breah);            
        }

        private void RemoveColor2_Clicked(object sender, RoutedEventArgs e)
        {
            RemoveColorFromDevice(LED2COLOR_SEQ);
        }

        /// <summary>
        /// Logo reset: the 41-byte field at getCurrentLOGOSequencesAddress, then the 30-byte colour
        /// block chosen by bRainbow, then only the current logo sequence is reloaded.
        /// </summary>
        private void ResetColor2_Clicked(object sender, RoutedEventArgs e)
        {
            int nAddressStart = getCurrentLOGOSequencesAddress();
            for (int i = 0; i < 41  ; i++)
            {                
                m_Memory[nAddressStart + 0] = Properties.Resources.Default[nAddressStart + 0];                
                nAddressStart++;
            }

            int nLed;
            bool bRainbow;
            LedColorSequnce currSequence = getCurrentSelectedSequence( LED2COLOR_SEQ, out nLed, out bRainbow );

            for( int pos = 0 ; pos < 30 ; pos++ ) {                
                if (bRainbow) {
                    m_Memory[0x40B+pos] = Properties.Resources.Default[0x40B+pos];
                }
                else {
                    m_Memory[0x3ED+pos] = Properties.Resources.Default[0x3ED+pos];
                }
            }

            if( currSequence != null )  {
                // !m_bLED2Breah equals the bRainbow just returned, and slot 4 is the logo slot
                // that getCurrentSelectedSequence assigns.
                currSequence.Copy(m_Memory, 4, !m_bLED2Breah);             
            }
            
            UpdateLogoColorPickerList( m_bLED2Breah);            
        }
    }
}
