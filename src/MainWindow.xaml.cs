/*
 * Drives the key-assignment page of the main window: palette buttons, shortcut items,
 * launch-program items and macro items carry a five-byte function code as their DataContext.
 * Dragging one onto a device button runs Drag_MouseLeftButtonDown, then Drag_Drop, then
 * AssinKeyFunction, which stores the code in the API.ProfileData field picked by the button's
 * memory offset and shows its name on the button's label. Dropping on the Delete button instead
 * resets a device button or, after a confirmation, removes a shortcut, launch program or macro.
 * Shortcuts and launch programs persist in two text files whose lines follow the item positions
 * after each list's palette entry, and launch positions double as the indexes that assigned
 * buttons hold. Macros are .mac files in per-group folders, and the group name in
 * strCurrentMacroGroupName decides macro file paths, so a group has to be selected before macros
 * are listed, copied, edited or deleted.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Globalization;
using System.Windows.Data;

namespace BraviRo
{
    public partial class MainWindow : Window, IComponentConnector
    {
        /// <summary>
        /// Opens the macro editor on the current macro, but only when strCurrentMacroName is set
        /// and its .mac file exists in the current group. After the dialog closes, a changed name
        /// in the dialog's MACRONAME box is written into the content and tooltip of the list item
        /// that was selected when the edit began.
        /// </summary>
        private void MacroEdit_Clicked(object sender, RoutedEventArgs e)
        {
            // Read before the dialog opens, so the rename below goes to the item that was selected
            // at the start of the edit.
            int nSelected = getCurrentSelectedMacro();
            string currMacroName = this.strCurrentMacroName;
            if (currMacroName == null)
            {
                return;
            }
            if (!File.Exists(this.macroNameToPath(currMacroName, true)))
            {
                return;
            }
            // Project.Macorpage is cleared for as long as the editor dialog is open and set again
            // once ShowDialog returns.
            Project.Macorpage = false;
            DlgMacroEdit dlgMacroEdit = new DlgMacroEdit();
            dlgMacroEdit.setSelectedLanguage(this.language);
            dlgMacroEdit.LoadMacroFromFile(currMacroName);
            this.ShowDialog(dlgMacroEdit);
            Project.Macorpage = true;
            // Only a changed name touches the list. Any exception while updating the item at
            // nSelected, including a position the list doesn't have, is caught and ignored.
            if (dlgMacroEdit.MACRONAME.Text != currMacroName)
            {
                try
                {
                    (this.MACROLIST.Children[nSelected] as RadioButton).Content = dlgMacroEdit.MACRONAME.Text;
                    (this.MACROLIST.Children[nSelected] as RadioButton).ToolTip = dlgMacroEdit.MACRONAME.Text;
                }
                catch (Exception)
                {
                }
            }
            dlgMacroEdit = null;
        }

        /// <summary>
        /// With a macro selected, copies its .mac file under a fresh name and appends an item for
        /// the copy. With no macro selected but a valid group selected, copies the whole group
        /// folder under a fresh group name and appends the new group to MACROGRPLIST.
        /// </summary>
        private void MacroCopy_Clicked(object sender, RoutedEventArgs e)
        {
            int nSelected = getCurrentSelectedMacro();
            // A negative result from getCurrentSelectedMacro sends control to the group-copy
            // branch.
            if (nSelected >= 0)
            {
                string strMacroName = getSelectedMacroName(nSelected);
                string strMacroPath = this.macroNameToPath(strMacroName, true);
                if (File.Exists(strMacroPath))
                {
                    // With bCopy set, the new name is built from the old one: "Aim" gives "Aim
                    // Copy", or "Aim Copy 2" when that is taken, and so on.
                    string strNewName = getNewFileName(strMacroName, ".mac", true);
                    // File.Copy doesn't overwrite, so it relies on getNewFileName having found a
                    // name that isn't used yet.
                    File.Copy(strMacroPath, this.macroNameToPath(strNewName, true));
                    this.MACROLIST.Children.Add(this.createMacroItem(strNewName));
                    return;
                }
            }
            else if (this.MACROGRPLIST.SelectedIndex >= 0 && this.MACROGRPLIST.SelectedIndex < this.MACROGRPLIST.Items.Count)
            {
                // ConvertBack turns the current group name into its folder under
                // MacroMemory.MacroFolder.
                string strGroupFolder = (string)new MainWindow.macroGroupConverter().ConvertBack(this.strCurrentMacroGroupName, null, null, null);
                if (Directory.Exists(strGroupFolder))
                {
                    // The ".grp" extension makes getNewFileName check group folders rather than
                    // macro files for a free name.
                    string strNewName = getNewFileName(this.strCurrentMacroGroupName, ".grp", true);
                    string strNewGroupFolder = (string)new MainWindow.macroGroupConverter().ConvertBack(strNewName, null, null, null);
                    // Recursive copy: files and every subfolder of the group are duplicated.
                    DirectoryCopy(strGroupFolder, strNewGroupFolder, true);
                    this.MACROGRPLIST.Items.Add(Macro_prepareUIComboBoxItem(strNewName));
                    // Only the copy that brings the group count to two reruns IsMoreThanOneItem
                    // and enableMacroUI.
                    if (this.MACROGRPLIST.Items.Count == 2)
                    {
                        IsMoreThanOneItem(this.MACROGRPLIST, "Macro", 0);
                        enableMacroUI();
                    }
                }
            }
        }

        /// <summary>
        /// After the user confirms message 96, deletes the selected group's folder with all its
        /// macros and removes its item, then chooses a new selection. With one group left, that
        /// group is selected. With more, the same position is kept when it still exists, otherwise
        /// position 0: deleting position 1 of three selects the group that moved into position 1,
        /// while deleting position 2 of three leaves Count - 1 = 1 &lt; 2 and selects 0. An emptied
        /// list ends with nothing selected.
        /// </summary>
        private void MacroDelete_Clicked(object sender, RoutedEventArgs e)
        {
            if (this.MACROGRPLIST.SelectedIndex >= 0 && this.MACROGRPLIST.SelectedIndex < this.MACROGRPLIST.Items.Count)
            {
                string translatedMsg = this.language.getTranslatedMsg(96);
                // Nothing is deleted unless ShowWarningDialog returns true.
                if (this.ShowWarningDialog(translatedMsg, false, false))
                {
                    string strGroupFolder = (string)new MainWindow.macroGroupConverter().ConvertBack(this.strCurrentMacroGroupName, null, null, null);
                    if (Directory.Exists(strGroupFolder))
                    {
                        // Saved before the item is removed, so the selection can be put back at
                        // the same position afterwards.
                        int selectedIndex = this.MACROGRPLIST.SelectedIndex;
                        // The recursive delete removes the folder even when it still holds macro
                        // files.
                        Directory.Delete(strGroupFolder, true);
                        this.MACROGRPLIST.Items.RemoveAt(this.MACROGRPLIST.SelectedIndex);
                        // Rerun after the removal so the list's enabled state and styles follow
                        // the new item count.
                        IsMoreThanOneItem(this.MACROGRPLIST, "Macro", 0);
                        enableMacroUI();
                        if (this.MACROGRPLIST.Items.Count == 1)
                        {
                            this.MACROGRPLIST.SelectedIndex = 0;
                            return;
                        }
                        if (this.MACROGRPLIST.Items.Count > 1)
                        {
                            if (this.MACROGRPLIST.Items.Count - 1 >= selectedIndex)
                            {
                                this.MACROGRPLIST.SelectedIndex = selectedIndex;
                                return;
                            }
                            this.MACROGRPLIST.SelectedIndex = 0;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// On a new selection, takes the group name from the item's DataContext, set by
        /// Macro_prepareUIComboBoxItem, and relists that group's macros. With no selection, empties
        /// the macro list and disables the edit button.
        /// </summary>
        private void MacroGroup_Selected(object sender, SelectionChangedEventArgs e)
        {
            if (this.MACROGRPLIST.SelectedItem != null)
            {
                // This is the field that macroNameToPath and the group converter calls read, so it
                // changes which folder every later macro operation uses.
                this.strCurrentMacroGroupName = (string)((this.MACROGRPLIST.SelectedItem as ComboBoxItem).DataContext);
                this.ListingMacros();
                return;
            }
            this.removeAllMacroItems();
            this.MCBTN_EDIT.IsEnabled = false;
        }

        /// <summary>
        /// Selecting a macro item enables the edit and export buttons.
        /// </summary>
        private void MacroItem_Clicked(object sender, RoutedEventArgs e)
        {
            this.MCBTN_EDIT.IsEnabled = true;
            this.MCBTN_EXPORT.IsEnabled = true;
        }

        /// <summary>
        /// Redraws the eight device buttons from the profile. The third argument is the same memory
        /// offset that getDeviceButtonMemoryOffset returns for each button, and it is also the
        /// offset at which AssinKeyFunction stores that button's code.
        /// </summary>
        public void UpdateUIPage_KEY()
        {
            this.ShowKeyFunction(this.BTNFL, API.ProfileData.B1, 1);
            this.ShowKeyFunction(this.BTNFR, API.ProfileData.B2, 2);
            this.ShowKeyFunction(this.BTNFW, API.ProfileData.B4, 4);
            this.ShowKeyFunction(this.BTNX1, API.ProfileData.B5, 5);
            this.ShowKeyFunction(this.BTNX2, API.ProfileData.B6, 6);
            this.ShowKeyFunction(this.BTNFDPI, API.ProfileData.B7, 7);
            this.ShowKeyFunction(this.BTNFU, API.ProfileData.WheelUp, 25);
            this.ShowKeyFunction(this.BTNFD, API.ProfileData.WheelDown, 26);
        }

        /// <summary>
        /// Wires the three sub-page tabs of the key page to the handlers that switch sub-pages.
        /// </summary>
        public void addKeyDynamicEventHandle()
        {
            this.KBTN_BS.Checked += this.SubPageBasic_Selected;
            this.KBTN_AD.Checked += this.SubPageAdvance_Selected;
            this.KBTN_MC.Checked += this.SubPageMacro_Selected;
            DraggableAdorner.operatingLayer(this.BTNFR);
        }

        /// <summary>
        /// Each palette button carries its function code as DataContext, and Drag_Drop copies that
        /// code to the target. Table entries 27 to 29 are unused.
        /// </summary>
        public void createKeyFunctionBinding()
        {
            // The table index used here is the one findFunctionStyle maps back to the style of the
            // same palette button, so these two methods have to change together.
            this.BSBTNL.DataContext = GM62.FunctionTable[0];
            this.BSBTNR.DataContext = GM62.FunctionTable[1];
            this.BSBTNM.DataContext = GM62.FunctionTable[2];
            this.BSBTN4.DataContext = GM62.FunctionTable[3];
            this.BSBTN5.DataContext = GM62.FunctionTable[4];
            this.BSBTNU.DataContext = GM62.FunctionTable[5];
            this.BSBTND.DataContext = GM62.FunctionTable[6];
            this.BSDBCLK.DataContext = GM62.FunctionTable[7];
            this.BSBTnShortcut.DataContext = GM62.FunctionTable[8];
            this.BSBTNDPI1.DataContext = GM62.FunctionTable[9];
            this.BSBTNDPI2.DataContext = GM62.FunctionTable[10];
            this.BSBTNDPI3.DataContext = GM62.FunctionTable[11];
            this.BSBTNDPI4.DataContext = GM62.FunctionTable[12];
            this.BSBTNDPIU.DataContext = GM62.FunctionTable[13];
            this.BSDBTNPID.DataContext = GM62.FunctionTable[14];
            this.BSDBTNPICYCLE.DataContext = GM62.FunctionTable[15];
            this.BSBTnSniper.DataContext = GM62.FunctionTable[16];
            this.BSBTNMM1.DataContext = GM62.FunctionTable[17];
            this.BSBTNMM2.DataContext = GM62.FunctionTable[18];
            this.BSBTNMM3.DataContext = GM62.FunctionTable[19];
            this.BSBTNMMU.DataContext = GM62.FunctionTable[20];
            this.BSBTNMMD.DataContext = GM62.FunctionTable[21];
            this.BSDBTNMMC.DataContext = GM62.FunctionTable[22];
            this.BSBTNMODE1.DataContext = GM62.FunctionTable[23];
            this.BSBTNMODE2.DataContext = GM62.FunctionTable[24];
            this.BSBTNMODE3.DataContext = GM62.FunctionTable[25];
            this.BSBTnQLAUNCH.DataContext = GM62.FunctionTable[26];
            this.BSBTNPLAY.DataContext = GM62.FunctionTable[30];
            this.BSBTNSTOP.DataContext = GM62.FunctionTable[31];
            this.BSBTNPREV.DataContext = GM62.FunctionTable[32];
            this.BSBTNNEXT.DataContext = GM62.FunctionTable[33];
            this.BSBTNVOLI.DataContext = GM62.FunctionTable[34];
            this.BSDBTNVOLD.DataContext = GM62.FunctionTable[35];
            this.BSDBTNMUTE.DataContext = GM62.FunctionTable[36];
        }

        /// <summary>
        /// Shows the key page and hides the performance and lighting pages. When BUTTON_OFF is
        /// checked, the DPI device button is disabled and its overlay is shown. The sub-page shown
        /// is the one whose tab is checked; with no tab checked, the sub-pages keep their current
        /// visibility.
        /// </summary>
        public void ShowPage_KEY()
        {
            this.PagePerformance.Visibility = Visibility.Hidden;
            this.PageKeyAssignment.Visibility = Visibility.Visible;
            this.PageLighting.Visibility = Visibility.Hidden;

            // IsChecked.Value throws when IsChecked is null, so BUTTON_OFF has to hold true or
            // false here.
            if (this.BUTTON_OFF.IsChecked.Value)
            {
                this.BTNFDPI.IsEnabled = false;
                this.BTNFDPI_OFF.Visibility = Visibility.Visible;
            }
            else
            {
                this.BTNFDPI.IsEnabled = true;
                this.BTNFDPI_OFF.Visibility = Visibility.Collapsed;
            }
            if (this.KBTN_BS.IsChecked == true)
            {
                this.ShowSubPage_Basic();
                return;
            }
            if (this.KBTN_AD.IsChecked == true)
            {
                this.ShowSubPage_Advance();
                return;
            }
            if (this.KBTN_MC.IsChecked == true)
            {
                this.ShowSubPage_Macro();
            }
        }

        public void ShowSubPage_Basic()
        {
            this.SubPageBasic.Visibility = Visibility.Visible;
            this.SubPageAdvance.Visibility = Visibility.Hidden;
            this.SubPageMacro.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Hides every assign panel first, so at most one stays visible after the switch.
        /// </summary>
        public void ShowSubPage_Advance()
        {
            this.SubPageBasic.Visibility = Visibility.Hidden;
            this.SubPageAdvance.Visibility = Visibility.Visible;
            this.SubPageMacro.Visibility = Visibility.Hidden;
            this.SubPageAssignShortcut.Visibility = Visibility.Hidden;
            this.SubPageAssignDPI.Visibility = Visibility.Hidden;
            this.SubPageAssignSniper.Visibility = Visibility.Hidden;
            this.SubPageAssignModeControl.Visibility = Visibility.Hidden;
            this.SubPageAssignMode.Visibility = Visibility.Hidden;
            this.SubPageAssignLaunch.Visibility = Visibility.Hidden;
            this.SubPageAssignMedia.Visibility = Visibility.Hidden;
            // SUBPAGELIST positions 0 to 6 each show one panel. Any other value, such as -1 when
            // nothing is selected, leaves all of them hidden.
            switch (this.SUBPAGELIST.SelectedIndex)
            {
                default:
                    return;
                case 0:
                    this.SubPageAssignShortcut.Visibility = Visibility.Visible;
                    return;
                case 1:
                    this.SubPageAssignDPI.Visibility = Visibility.Visible;
                    return;
                case 2:
                    this.SubPageAssignSniper.Visibility = Visibility.Visible;
                    return;
                case 3:
                    this.SubPageAssignModeControl.Visibility = Visibility.Visible;
                    return;
                case 4:
                    this.SubPageAssignMode.Visibility = Visibility.Visible;
                    return;
                case 5:
                    this.SubPageAssignLaunch.Visibility = Visibility.Visible;
                    return;
                case 6:
                    this.SubPageAssignMedia.Visibility = Visibility.Visible;
                    return;
            }
        }

        public void ShowSubPage_Macro()
        {
            this.SubPageBasic.Visibility = Visibility.Hidden;
            this.SubPageAdvance.Visibility = Visibility.Hidden;
            this.SubPageMacro.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Starts a drag from a palette item, list item or device button. A pressed radio button is
        /// checked first, so it shows as selected whether or not a drag follows. A device button
        /// whose function IsDisabledFunction reports as disabled is checked but not dragged, and
        /// its press is left unhandled.
        /// </summary>
        private void Drag_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (sender.GetType() == typeof(RadioButton))
            {
                (sender as RadioButton).IsChecked = true;
            }
            if (this.IsDeviceButtonSetting(sender) && this.IsDisabledFunction(sender))
            {
                return;
            }
            e.Handled = true;
            // Drag_Drop reads this source to decide what a drop on Delete removes and which items
            // to uncheck, and then clears it.
            this.m_draggedSource = (sender as FrameworkElement);
            DraggableAdorner.Drag_MouseDown(sender, e, this, 300, 60, 34, 33);
        }

        /// <summary>
        /// Passes the drag feedback to DraggableAdorner and marks it handled.
        /// </summary>
        private void Drag_GiveFeedback(object sender, GiveFeedbackEventArgs e)
        {
            DraggableAdorner.Drag_GiveFeedbackEvent(sender, e);
            e.Handled = true;
        }

        /// <summary>
        /// Handles every drop. A drop on the window itself does nothing more than the adorner call.
        /// A drop on the Delete button resets a dragged device button, or removes a shortcut,
        /// launch program or macro after a confirmation. A drop on a device button that
        /// CheckLeftButton allows copies the dragged item's style and code onto the button and
        /// assigns the function through AssinKeyFunction.
        /// </summary>
        private void Drag_Drop(object sender, DragEventArgs e)
        {
            // The adorner's own drop handling runs before any of the checks below.
            DraggableAdorner.Drag_Drop(sender, e);
            if (!(sender is MainWindow))
            {
                if (sender is RadioButton)
                {
                    if (((RadioButton)sender).Name == "Delete")
                    {
                        // Puts the Delete button's normal image back once something has been
                        // dropped on it.
                        ImageBrush brush = new ImageBrush();
                        try
                        {
                            brush.ImageSource = new BitmapImage(new Uri("pack://application:,,,/Resources/PageKey/Delete_N.png", UriKind.Absolute));
                            this.Delete.Background = brush;
                        }
                        catch (ArgumentNullException)
                        {
                        }
                        string name = ((RadioButton)this.m_draggedSource).Name;
                        // The dragged item is a device button, so the drop clears its function
                        // instead of removing a list item.
                        if (name == "BTNFL" || name == "BTNFD" || name == "BTNFW" || name == "BTNFR" ||
                            name == "BTNB7" || name == "BTNB8" || name == "BTNB9" || name == "BTNB10" ||
                            name == "BTNB11" || name == "BTNB12" || name == "BTNX1" || name == "BTNX2"
                                || name == "BTNFU" || name == "BTNFDPI")
                        {
                            // A refusal from CheckLeftButton keeps the button's function, for
                            // example when it is the only button left with left click.
                            if (this.CheckLeftButton(this.m_draggedSource))
                            {
                                return;
                            }
                            this.setToDisabledFunction(this.m_draggedSource);
                            this.m_draggedSource = null;
                            return;
                        }
                        else
                        {
                            // On the shortcut (0) or launch (5) sub-page, a drop on Delete always
                            // ends here, whether or not an item was removed.
                            if (this.KBTN_AD.IsChecked == true)
                            {
                                if (this.SUBPAGELIST.SelectedIndex == 0 || this.SUBPAGELIST.SelectedIndex == 5)
                                {
                                    FrameworkElement frameworkElement = this.m_draggedSource;
                                    if (frameworkElement.GetType() == typeof(RadioButton))
                                    {
                                        string translatedMsg = this.language.getTranslatedMsg(139);
                                        if (!this.ShowWarningDialog(translatedMsg, false, false))
                                        {
                                            return;
                                        }
                                        // A launch-program item: it leaves APPLIST, then
                                        // removeLaunchProgram fills its place and empties its line
                                        // in the file, so other programs keep their launch
                                        // indexes.
                                        if ((frameworkElement as RadioButton).Style == (Style)this.TryFindResource("TQLAUNCHICON"))
                                        {
                                            this.APPLIST.Children.Remove(frameworkElement);
                                            this.removeLaunchProgram(frameworkElement.ToolTip.ToString());
                                            this.m_draggedSource = null;
                                            return;
                                        }
                                        // A shortcut item whose code starts with 130 is the one
                                        // that opens the new-shortcut dialog in AssinKeyFunction,
                                        // and it is never removed.
                                        if ((frameworkElement as RadioButton).Style == (Style)this.TryFindResource("TSUBBTNSHORTCUT") && ((byte[])(frameworkElement as RadioButton).DataContext)[0] != 130)
                                        {
                                            // The position is read before removal because
                                            // removeShortcut turns it into a line of
                                            // Shortcuts.txt.
                                            int index = this.SHORTCUTLIST.Children.IndexOf(frameworkElement);
                                            this.SHORTCUTLIST.Children.Remove(frameworkElement);
                                            this.removeShortcut(index);
                                            this.m_draggedSource = null;
                                            return;
                                        }
                                    }
                                    return;
                                }
                            }
                            // On the macro tab, the selected macro's .mac file and its list item
                            // are deleted after message 97 is confirmed.
                            if (this.KBTN_MC.IsChecked.Value)
                            {
                                int nSelected = this.getCurrentSelectedMacro();
                                if (nSelected >= 0)
                                {
                                    string translatedMsg = this.language.getTranslatedMsg(97);
                                    if (!this.ShowWarningDialog(translatedMsg, false, false))
                                    {
                                        return;
                                    }
                                    string path = this.macroNameToPath(this.getSelectedMacroName(nSelected), true);
                                    // The list item is removed only when the file existed and was
                                    // deleted.
                                    if (File.Exists(path))
                                    {
                                        File.Delete(path);
                                        this.MACROLIST.Children.RemoveAt(nSelected);
                                    }
                                }
                            }
                            return;
                        }
                    }
                    else if (this.CheckLeftButton(sender))
                    {
                        return;
                    }
                }
                else if (this.CheckLeftButton(sender))
                {
                    return;
                }
                try
                {
                    // A drop whose sender and source are both not device buttons, and whose source
                    // element isn't a radio button, removes a dragged launch or shortcut item with
                    // no confirmation.
                    if (!this.IsDeviceButtonSetting(sender))
                    {
                        if (!this.IsDeviceButtonSetting(this.m_draggedSource))
                        {
                            if (e.Source.GetType() != typeof(RadioButton))
                            {
                                FrameworkElement frameworkElement = this.m_draggedSource;
                                if (frameworkElement.GetType() == typeof(RadioButton))
                                {
                                    if ((frameworkElement as RadioButton).Style == (Style)this.TryFindResource("TQLAUNCHICON"))
                                    {
                                        this.APPLIST.Children.Remove(frameworkElement);
                                        this.removeLaunchProgram(frameworkElement.ToolTip.ToString());
                                        this.m_draggedSource = null;
                                        return;
                                    }
                                    if ((frameworkElement as RadioButton).Style == (Style)this.TryFindResource("TSUBBTNSHORTCUT") && ((byte[])(frameworkElement as RadioButton).DataContext)[0] != 130)
                                    {
                                        int index = this.SHORTCUTLIST.Children.IndexOf(frameworkElement);
                                        this.SHORTCUTLIST.Children.Remove(frameworkElement);
                                        this.removeShortcut(index);
                                        this.m_draggedSource = null;
                                        return;
                                    }
                                }
                            }
                        }
                    }
                    // Both the source and the target are unchecked after the drop, except when a
                    // macro item is dropped back on itself.
                    if (this.m_draggedSource != e.Source || (this.m_draggedSource.GetType() == typeof(RadioButton) && (this.m_draggedSource as RadioButton).Style != (Style)this.TryFindResource("TSUBBTNMACRO")))
                    {
                        if (this.m_draggedSource.GetType() == typeof(RadioButton))
                        {
                            (this.m_draggedSource as RadioButton).IsChecked = false;
                        }
                        if (sender.GetType() == typeof(RadioButton))
                        {
                            (sender as RadioButton).IsChecked = false;
                        }
                    }
                    // Cleared before the drop data is read, so a later drop can't reuse this
                    // source.
                    this.m_draggedSource = null;
                    Point position = e.GetPosition(sender as IInputElement);
                    // Only drops within 0 to 40 units from the target's left edge assign a
                    // function.
                    if (position.X < 0.0 || position.X > 40.0)
                    {
                        return;
                    }
                    IDataObject data = e.Data;
                    // The dragged item arrives in the drop data as a RadioButton.
                    if (data.GetDataPresent(typeof(RadioButton)))
                    {
                        RadioButton radioButton = data.GetData(typeof(RadioButton)) as RadioButton;
                        // The target's old style is kept so it can be put back if the assignment
                        // is refused.
                        Style style = (sender as RadioButton).Style;
                        (sender as RadioButton).Style = radioButton.Style;
                        (sender as RadioButton).DataContext = radioButton.DataContext;
                        string funcName = string.Empty;
                        // The code is copied into a new array, so changes AssinKeyFunction makes
                        // to it, such as a launch index or sniper DPI bytes, don't reach the
                        // dragged item's DataContext array. Only the first five bytes are taken.
                        byte[] functionCode = new byte[5];
                        for (int i = 0; i < 5; i++)
                        {
                            functionCode[i] = ((byte[])radioButton.DataContext)[i];
                        }
                        // Only a macro code, 6, needs a name, and that name is the macro item's
                        // content.
                        if (functionCode[0] == 6)
                        {
                            funcName = radioButton.Content.ToString();
                        }
                        // On refusal only the style goes back; the DataContext copied above stays.
                        if (!this.AssinKeyFunction(sender, functionCode, funcName))
                        {
                            (sender as RadioButton).Style = style;
                        }
                    }
                }
                catch (Exception)
                {
                }
                // Reached only by drops that weren't turned away by a return above.
                e.Handled = true;
            }
        }

        /// <summary>
        /// Returns true to refuse the change. It refuses when the target isn't a device button. It
        /// also refuses when the target currently shows the left click (FunctionTable[0]) and no
        /// other device button shows it, because the count includes the target itself.
        /// </summary>
        private bool CheckLeftButton(object targetObj)
        {
            // A target with no device label, meaning not one of the eight device buttons, is
            // refused at once.
            Label deviceButtonLabel = this.getDeviceButtonLabel(targetObj);
            if (deviceButtonLabel == null)
            {
                return true;
            }
            // Functions are compared by their displayed name, so every label showing this string
            // counts as a left click.
            string strLeftClick = this.findFunctionName(GM62.FunctionTable[0], 0);
            if (deviceButtonLabel.Content.ToString() == strLeftClick)
            {
                // Example: BTNFL and BTNFR both show left click, so a drop on BTNFL counts 2 and
                // is allowed. If only BTNFL shows it, the count is 1, warning 138 appears and the
                // change is refused.
                byte nCount = 0;
                if (this.BTNFL_NAME.Content.ToString() == strLeftClick)
                {
                    nCount += 1;
                }
                if (this.BTNFR_NAME.Content.ToString() == strLeftClick)
                {
                    nCount += 1;
                }
                if (this.BTNFD_NAME.Content.ToString() == strLeftClick)
                {
                    nCount += 1;
                }
                if (this.BTNFW_NAME.Content.ToString() == strLeftClick)
                {
                    nCount += 1;
                }
                if (this.BTNFU_NAME.Content.ToString() == strLeftClick)
                {
                    nCount += 1;
                }
                if (this.BTNFDPI_NAME.Content.ToString() == strLeftClick)
                {
                    nCount += 1;
                }
                if (this.BTNX1_NAME.Content.ToString() == strLeftClick)
                {
                    nCount += 1;
                }
                if (this.BTNX2_NAME.Content.ToString() == strLeftClick)
                {
                    nCount += 1;
                }
                if (nCount <= 1)
                {
                    this.ShowWarningDialog(this.language.getTranslatedMsg(138), true, true);
                    return true;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Writes a function to a device button and returns false only when the target has no
        /// memory offset, a dialog is cancelled or a macro is refused. Errors thrown during
        /// assignment are swallowed, and the method still returns true.
        /// </summary>
        public bool AssinKeyFunction(object targetObj, byte[] function, string funcName = null)
        {
            try
            {
                // All three lookups go by the target's name. A target that matches none of the
                // eight buttons gives -1, -1 and null.
                int deviceButtonIndex = this.getDeviceButtonIndex(targetObj);
                int deviceButtonMemoryOffset = this.getDeviceButtonMemoryOffset(targetObj);
                Label deviceButtonLabel = this.getDeviceButtonLabel(targetObj);
                if (deviceButtonMemoryOffset < 0)
                {
                    return false;
                }
                // Code 15 is a launch. A last byte of 0 opens the program picker; any other value
                // is the APPLIST position of a program already listed.
                if (function[0] == 15)
                {
                    if (function[4] == 0)
                    {
                        DlgNewMacro dlgNewMacro = new DlgNewMacro();
                        dlgNewMacro.setSelectedLanguage(this.language);
                        dlgNewMacro.SkinType = 1;
                        if (this.ShowDialog(dlgNewMacro) == false)
                        {
                            return false;
                        }
                        // The new item's index is the count before it is added, which is the
                        // position it takes. With the palette entry and two programs present
                        // (count 3), it gets index 3.
                        RadioButton appItem = (RadioButton)this.createAppItem(dlgNewMacro.strPath, (byte)this.APPLIST.Children.Count);
                        this.APPLIST.Children.Add(appItem);
                        (targetObj as RadioButton).Style = appItem.Style;
                        (targetObj as RadioButton).Background = appItem.Background;
                        this.appendLaunchProgram(dlgNewMacro.strPath);
                        // After the add, Count - 1 is the same position that was given to
                        // createAppItem, and it is written into the code as the launch index.
                        int launcherIndex = this.APPLIST.Children.Count - 1;
                        function[4] = (byte)launcherIndex;
                        this.setupLauncherForUIX(targetObj, launcherIndex);
                        dlgNewMacro = null;
                    }
                    else
                    {
                        (targetObj as RadioButton).Background = this.getLaunchProgramIcon(function[4]);
                        this.setupLauncherForUIX(targetObj, function[4]);
                    }
                }
                else if (function[0] == 130)
                {
                    DlgNewMacro dlgNewMacro = new DlgNewMacro();
                    dlgNewMacro.setSelectedLanguage(this.language);
                    dlgNewMacro.SkinType = 2;
                    if (this.ShowDialog(dlgNewMacro) == false)
                    {
                        return false;
                    }
                    function = dlgNewMacro.KeyCode;
                    RadioButton shortcutItem = (RadioButton)this.createShortcutItem(function);
                    this.SHORTCUTLIST.Children.Add(shortcutItem);
                    (targetObj as RadioButton).Style = shortcutItem.Style;
                    this.appendShortcut(function);
                    dlgNewMacro = null;
                }
                else if (function[0] == 6)
                {
                    // Macro assignments return here. writeBackQueue puts the macro into the
                    // button's slot and code; only a macro it accepts changes the label and the
                    // macro name, and a refused one returns false.
                    this.m_Memory.setMacroGroup(deviceButtonIndex, this.strCurrentMacroGroupName);
                    if (!this.m_MacroMemory.writeBackQueue(deviceButtonIndex, funcName))
                    {
                        return false;
                    }
                    deviceButtonLabel.Content = funcName;
                    this.m_Memory.setMacroName(deviceButtonIndex, funcName);
                    return true;
                }
                // Code 16 is sniper: the current sniper DPI is stored little-endian in bytes 1 to
                // 4. Example: SniperDPIX 1600 gives 1600 % 256 = 64 and 1600 / 256 = 6, and 6 *
                // 256 + 64 = 1600.
                if (function[0] == 16)
                {
                    function[1] = (byte)(API.ProfileData.SniperDPIX % 256);
                    function[2] = (byte)(API.ProfileData.SniperDPIX / 256);
                    function[3] = (byte)(API.ProfileData.SniperDPIY % 256);
                    function[4] = (byte)(API.ProfileData.SniperDPIY / 256);
                }
                deviceButtonLabel.Content = this.findFunctionName(function, 0);
                // The eight offsets match those returned by getDeviceButtonMemoryOffset, so each
                // device button lands in one profile field. The array itself is stored, not a
                // copy.
                switch (deviceButtonMemoryOffset)
                {
                    case 1:
                        API.ProfileData.B1 = function;
                        break;
                    case 2:
                        API.ProfileData.B2 = function;
                        break;
                    case 4:
                        API.ProfileData.B4 = function;
                        break;
                    case 5:
                        API.ProfileData.B5 = function;
                        break;
                    case 6:
                        API.ProfileData.B6 = function;
                        break;
                    case 7:
                        API.ProfileData.B7 = function;
                        break;
                    case 25:
                        API.ProfileData.WheelUp = function;
                        break;
                    case 26:
                        API.ProfileData.WheelDown = function;
                        break;
                }
            }
            catch (Exception)
            {
            }
            return true;
        }

        /// <summary>
        /// Sends the program at APPLIST position i to the device for this button. It writes the
        /// path twice into the launch register of the current profile and hands it to IcGM with the
        /// current mode. The palette position 0, a hidden placeholder and a position out of range
        /// all give no path, and then nothing is sent.
        /// </summary>
        public void setupLauncherForUIX(object targetObj, int i)
        {
            int deviceButtonIndex = this.getDeviceButtonIndex(targetObj);
            if (i >= 0 && deviceButtonIndex >= 0)
            {
                string launchProgram = this.getLaunchProgram(i);
                if (!string.IsNullOrEmpty(launchProgram))
                {
                    API.writeLaunchAPRegister(API.ProfileData.ProfileNum, deviceButtonIndex, new string[]
					{
						launchProgram,
						launchProgram
					});
                    IcGM.setupLaunchpad(this.m_Memory.Mode, deviceButtonIndex, launchProgram);
                }
            }
        }

        /// <summary>
        /// Maps a device button to the offset of its function in the profile. A source that isn't a
        /// FrameworkElement becomes null and ends in the catch, so it also gives -1.
        /// </summary>
        public int getDeviceButtonMemoryOffset(object source)
        {
            try
            {
                FrameworkElement frameworkElement = source as FrameworkElement;
                if (frameworkElement.Name.Equals("BTNFL"))
                {
                    return 1;
                }
                if (frameworkElement.Name.Equals("BTNFR"))
                {
                    return 2;
                }
                if (frameworkElement.Name.Equals("BTNFW"))
                {
                    return 4;
                }
                if (frameworkElement.Name.Equals("BTNFU"))
                {
                    return 25;
                }
                if (frameworkElement.Name.Equals("BTNFD"))
                {
                    return 26;
                }
                if (frameworkElement.Name.Equals("BTNX1"))
                {
                    return 5;
                }
                if (frameworkElement.Name.Equals("BTNX2"))
                {
                    return 6;
                }
                if (frameworkElement.Name.Equals("BTNFDPI"))
                {
                    return 7;
                }
                return -1;
            }
            catch (Exception)
            {
            }
            return -1;
        }

        /// <summary>
        /// Maps a button position to its memory offset: positions 0 to 5 give 1, 2, 4, 5, 6 and 7
        /// (position 3 gives 5, the BTNX1 offset), while 25 and 26 map to themselves. Any other
        /// value gives -1.
        /// </summary>
        public int getDeviceButtonMemoryOffset(int nBtnIdx)
        {
            switch (nBtnIdx)
            {
                case 0: return 1;
                case 1: return 2;
                case 2: return 4;
                case 3: return 5;
                case 4: return 6;
                case 5: return 7;
                case 26:return 26;
                case 25: return 25;
                default:return -1;
            }
        }

        /// <summary>
        /// Returns the label that shows the function name of a device button, or null for any other
        /// source. CheckLeftButton and AssinKeyFunction rely on that null to tell device buttons
        /// apart.
        /// </summary>
        public Label getDeviceButtonLabel(object source)
        {
            try
            {
                FrameworkElement frameworkElement = source as FrameworkElement;
                if (frameworkElement.Name.Equals("BTNFL"))
                {
                    return this.BTNFL_NAME;
                }
                if (frameworkElement.Name.Equals("BTNFR"))
                {
                    return this.BTNFR_NAME;
                }
                if (frameworkElement.Name.Equals("BTNFW"))
                {
                    return this.BTNFW_NAME;
                }
                if (frameworkElement.Name.Equals("BTNFU"))
                {
                    return this.BTNFU_NAME;
                }
                if (frameworkElement.Name.Equals("BTNFD"))
                {
                    return this.BTNFD_NAME;
                }
                if (frameworkElement.Name.Equals("BTNX1"))
                {
                    return this.BTNX1_NAME;
                }
                if (frameworkElement.Name.Equals("BTNX2"))
                {
                    return this.BTNX2_NAME;
                }
                if (frameworkElement.Name.Equals("BTNFDPI"))
                {
                    return this.BTNFDPI_NAME;
                }
                return null;
            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// Button index used for the macro and launcher tables. It equals the button's memory
        /// offset.
        /// </summary>
        public int getDeviceButtonIndex(object source)
        {
            try
            {
                FrameworkElement frameworkElement = source as FrameworkElement;
                if (frameworkElement.Name.Equals("BTNFL"))
                {
                    return 1;
                }
                if (frameworkElement.Name.Equals("BTNFR"))
                {
                    return 2;
                }
                if (frameworkElement.Name.Equals("BTNFW"))
                {
                    return 4;
                }
                if (frameworkElement.Name.Equals("BTNFU"))
                {
                    return 25;
                }
                if (frameworkElement.Name.Equals("BTNFD"))
                {
                    return 26;
                }
                if (frameworkElement.Name.Equals("BTNX1"))
                {
                    return 5;
                }
                if (frameworkElement.Name.Equals("BTNX2"))
                {
                    return 6;
                }
                if (frameworkElement.Name.Equals("BTNFDPI"))
                {
                    return 7;
                }
                return -1;
            }
            catch (Exception)
            {
            }
            return -1;
        }

        /// <summary>
        /// Turns a function code back into the style of the palette button for its table index.
        /// Shortcut (8) and launch (26) codes take the list item styles from resources, 37 takes
        /// the macro item style, and every other index takes the empty frame style.
        /// </summary>
        public Style findFunctionStyle(byte[] functionCode)
        {
            switch (this.indexOfFunctionTable(functionCode))
            {
                case 0:
                    return this.BSBTNL.Style;
                case 1:
                    return this.BSBTNR.Style;
                case 2:
                    return this.BSBTNM.Style;
                case 3:
                    return this.BSBTN4.Style;
                case 4:
                    return this.BSBTN5.Style;
                case 5:
                    return this.BSBTNU.Style;
                case 6:
                    return this.BSBTND.Style;
                case 7:
                    return this.BSDBCLK.Style;
                case 8:
                    return (Style)this.TryFindResource("TSUBBTNSHORTCUT");
                case 9:
                    return this.BSBTNDPI1.Style;
                case 10:
                    return this.BSBTNDPI2.Style;
                case 11:
                    return this.BSBTNDPI3.Style;
                case 12:
                    return this.BSBTNDPI4.Style;
                case 13:
                    return this.BSBTNDPIU.Style;
                case 14:
                    return this.BSDBTNPID.Style;
                case 15:
                    return this.BSDBTNPICYCLE.Style;
                case 16:
                    return this.BSBTnSniper.Style;
                case 17:
                    return this.BSBTNMM1.Style;
                case 18:
                    return this.BSBTNMM2.Style;
                case 19:
                    return this.BSBTNMM3.Style;
                case 20:
                    return this.BSBTNMMU.Style;
                case 21:
                    return this.BSBTNMMD.Style;
                case 22:
                    return this.BSDBTNMMC.Style;
                case 23:
                    return this.BSBTNMODE1.Style;
                case 24:
                    return this.BSBTNMODE2.Style;
                case 25:
                    return this.BSBTNMODE3.Style;
                case 26:
                    return (Style)this.TryFindResource("TSUBBTNQLAUNCH");
                case 30:
                    return this.BSBTNPLAY.Style;
                case 31:
                    return this.BSBTNSTOP.Style;
                case 32:
                    return this.BSBTNPREV.Style;
                case 33:
                    return this.BSBTNNEXT.Style;
                case 34:
                    return this.BSBTNVOLI.Style;
                case 35:
                    return this.BSDBTNVOLD.Style;
                case 36:
                    return this.BSDBTNMUTE.Style;
                case 37:
                    return (Style)this.TryFindResource("TSUBBTNMACRO");
                default:
                    return (Style)this.TryFindResource("TSUBBTN_FRAME");
            }
        }

        /// <summary>
        /// Relative names, so both files are read and written in the process's current directory.
        /// </summary>
        private const string ShortcutsFile = "Shortcuts.txt";
        private const string LaunchProgramsFile = "LaunchPrograms.txt";

        /// <summary>
        /// Frees the icon handle that SHGetFileInfo returns; getProgramIcon calls it once the
        /// bitmap has been made.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool DestroyIcon(IntPtr hIcon);

        /// <summary>
        /// List item for a saved shortcut: its code as DataContext, its keys as text.
        /// </summary>
        public object createShortcutItem(byte[] code)
        {
            RadioButton radioButton = new RadioButton();
            radioButton.Style = (Style)this.TryFindResource("TSUBBTNSHORTCUT");
            radioButton.DataContext = code;
            radioButton.Content = HidTable.strCodeSequnces(code);
            // The drag handlers let a saved shortcut be dropped on a device button or on Delete.
            radioButton.PreviewMouseLeftButtonDown += this.Drag_MouseLeftButtonDown;
            radioButton.GiveFeedback += this.Drag_GiveFeedback;
            return radioButton;
        }

        /// <summary>
        /// Adds a shortcut code to Shortcuts.txt, one code a line ("2 3 4 0 0").
        /// </summary>
        public void appendShortcut(byte[] code)
        {
            // AppendAllText creates the file when it is missing. string.Join writes each byte as a
            // decimal number, the form that loadShortcuts parses back with byte.Parse.
            File.AppendAllText(ShortcutsFile, string.Join(" ", code) + Environment.NewLine);
        }

        /// <summary>
        /// Drops the shortcut that was at SHORTCUTLIST position index. Position 0 is the palette
        /// entry, so the shortcut at position i is line i - 1 of the file.
        /// </summary>
        public void removeShortcut(int index)
        {
            if (!File.Exists(ShortcutsFile))
            {
                return;
            }
            List<string> lines = new List<string>(File.ReadAllLines(ShortcutsFile));
            if (index >= 1 && index <= lines.Count)
            {
                lines.RemoveAt(index - 1);
                File.WriteAllLines(ShortcutsFile, lines);
            }
        }

        /// <summary>
        /// List item for a launch program: its icon as background, its path as tooltip, and the
        /// launch code with its APPLIST position as DataContext.
        /// </summary>
        public object createAppItem(string path, byte index)
        {
            RadioButton radioButton = new RadioButton();
            radioButton.Style = (Style)this.TryFindResource("TQLAUNCHICON");
            radioButton.Background = this.getProgramIcon(path);
            radioButton.ToolTip = path;
            // A launch code with the item's position in its last byte. A nonzero position makes
            // AssinKeyFunction reuse this program instead of opening the picker.
            radioButton.DataContext = new byte[] { 15, 0, 0, 0, index };
            radioButton.PreviewMouseLeftButtonDown += this.Drag_MouseLeftButtonDown;
            radioButton.GiveFeedback += this.Drag_GiveFeedback;
            return radioButton;
        }

        /// <summary>
        /// Adds a program path to LaunchPrograms.txt, one path a line.
        /// </summary>
        public void appendLaunchProgram(string path)
        {
            // The line number of a path follows the APPLIST position of its item: line i - 1
            // belongs to position i, as loadLaunchPrograms reads it back.
            File.AppendAllText(LaunchProgramsFile, path + Environment.NewLine);
        }

        /// <summary>
        /// Path of the program at APPLIST position index (its launch index); null for 0 (the
        /// palette entry) and for a position the list doesn't have.
        /// </summary>
        public string getLaunchProgram(int index)
        {
            if (index < 1 || index >= this.APPLIST.Children.Count)
            {
                return null;
            }
            // Hidden placeholders have no tooltip, so they also give null here.
            return (this.APPLIST.Children[index] as FrameworkElement).ToolTip as string;
        }

        /// <summary>
        /// Icon of the program at APPLIST position index; null where there is no program or no icon.
        /// </summary>
        public ImageBrush getLaunchProgramIcon(int index)
        {
            string path = this.getLaunchProgram(index);
            return path == null ? null : this.getProgramIcon(path);
        }

        /// <summary>
        /// The shell's large icon of a file as a brush; null when the shell has none (file gone).
        /// </summary>
        private ImageBrush getProgramIcon(string path)
        {
            SHFILEINFO shinfo = new SHFILEINFO();
            // SHGetFileInfo fills hIcon with a large shell icon when SHGFI_ICON is requested; a
            // zero handle means no icon was found.
            SHGetFileInfo(path, 0, ref shinfo, (uint)Marshal.SizeOf(shinfo), SHGFI_ICON | SHGFI_LARGEICON);
            if (shinfo.hIcon == IntPtr.Zero)
            {
                return null;
            }
            try
            {
                ImageBrush brush = new ImageBrush(Imaging.CreateBitmapSourceFromHIcon(shinfo.hIcon, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions()));
                // A frozen brush can no longer be modified and can be shared freely.
                brush.Freeze();
                return brush;
            }
            finally
            {
                // The handle is destroyed in every case once CreateBitmapSourceFromHIcon has run,
                // even when it throws.
                DestroyIcon(shinfo.hIcon);
            }
        }

        /// <summary>
        /// Called once the item of program path is taken out of APPLIST: a hidden item takes its
        /// place and its line of LaunchPrograms.txt is emptied, so every other program keeps its
        /// position, the launch index that buttons hold.
        /// </summary>
        public void removeLaunchProgram(string path)
        {
            // The removed place is the first whose item holds another launch index.
            int index = 1;
            // Each remaining item holds its old launch index in byte 4. Example: [palette, P1(1),
            // P2(2), P3(3)] with P2 removed leaves [palette, P1(1), P3(3)]; the scan stops at 2,
            // where P3 holds 3. When the last program was removed, the scan ends at Count.
            while (index < this.APPLIST.Children.Count && ((byte[])(this.APPLIST.Children[index] as FrameworkElement).DataContext)[4] == index)
            {
                index++;
            }
            // The placeholder restores the old positions, so P3 is back at position 3 and the
            // buttons that hold index 3 still mean P3.
            this.APPLIST.Children.Insert(index, new FrameworkElement { Visibility = Visibility.Collapsed, DataContext = new byte[] { 15, 0, 0, 0, (byte)index } });
            if (!File.Exists(LaunchProgramsFile))
            {
                return;
            }
            List<string> lines = new List<string>(File.ReadAllLines(LaunchProgramsFile));
            // The line is emptied, not removed, and only when it holds this path, so [p1, p2, p3]
            // becomes [p1, "", p3] and the other lines keep their numbers.
            if (index <= lines.Count && lines[index - 1] == path)
            {
                lines[index - 1] = string.Empty;
                File.WriteAllLines(LaunchProgramsFile, lines);
            }
        }

        /// <summary>
        /// Puts the saved shortcuts into SHORTCUTLIST after its palette entry. Lines that are not a
        /// readable shortcut code are left out of the list and the file, so line i - 1 stays the
        /// shortcut at position i.
        /// </summary>
        public void loadShortcuts()
        {
            if (!File.Exists(ShortcutsFile))
            {
                return;
            }
            string[] lines = File.ReadAllLines(ShortcutsFile);
            List<string> kept = new List<string>();
            foreach (string line in lines)
            {
                try
                {
                    // A bad number such as "x", or one above 255, throws in byte.Parse, and that
                    // line is dropped.
                    byte[] code = line.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(byte.Parse).ToArray();
                    this.SHORTCUTLIST.Children.Add((RadioButton)this.createShortcutItem(code));
                    kept.Add(line);
                }
                catch (Exception)
                {
                    // Not a readable shortcut code.
                }
            }
            // The file is rewritten only when some lines were dropped.
            if (kept.Count != lines.Length)
            {
                File.WriteAllLines(ShortcutsFile, kept);
            }
        }

        /// <summary>
        /// Puts the saved programs into APPLIST after its palette entry; a program's position is
        /// its launch index. An empty line, a removed program, keeps its place as a hidden item.
        /// </summary>
        public void loadLaunchPrograms()
        {
            if (!File.Exists(LaunchProgramsFile))
            {
                return;
            }
            foreach (string path in File.ReadAllLines(LaunchProgramsFile))
            {
                // The position the item will take, which is also its launch index. Example: with
                // only the palette entry present, lines ["a.exe", "", "b.exe"] give items at 1, 2
                // (hidden) and 3 holding indexes 1, 2 and 3.
                byte index = (byte)this.APPLIST.Children.Count;
                this.APPLIST.Children.Add(path.Length > 0 ? (FrameworkElement)this.createAppItem(path, index) : new FrameworkElement { Visibility = Visibility.Collapsed, DataContext = new byte[] { 15, 0, 0, 0, index } });
            }
        }

        /// <summary>
        /// The path of a macro of the current group: Macros/group/name, with ".mac" appended when
        /// bAppendExt is true.
        /// </summary>
        public string macroNameToPath(string name, bool bAppendExt)
        {
            if (bAppendExt)
            {
                return MacroMemory.macroFile(this.strCurrentMacroGroupName, name);
            }
            return Path.Combine(MacroMemory.MacroFolder, this.strCurrentMacroGroupName, name);
        }

        /// <summary>
        /// Converts between a macro group folder (Macros/group) and the group name.
        /// ConvertBack gives the folder of a group name, Convert the name of a folder.
        /// </summary>
        public class macroGroupConverter : IValueConverter
        {
            /// <summary>
            /// Keeps the last part of a folder path, so a group folder gives its group name.
            /// </summary>
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                return Path.GetFileName((string)value);
            }

            /// <summary>
            /// Joins MacroMemory.MacroFolder and the group name into the group's folder path.
            /// </summary>
            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                return Path.Combine(MacroMemory.MacroFolder, (string)value);
            }
        }

        /// <summary>
        /// Fills MACROLIST with the macros (.mac files, shown without the extension) of the
        /// current group.
        /// </summary>
        public void ListingMacros()
        {
            // Cleared first, so the list never mixes macros from two groups, and a missing folder
            // leaves it empty.
            this.removeAllMacroItems();
            string folder = (string)new MainWindow.macroGroupConverter().ConvertBack(this.strCurrentMacroGroupName, null, null, null);
            if (!Directory.Exists(folder))
            {
                return;
            }
            // Files are sorted by name ignoring case, so "aim", "Burst" and "crouch" are listed in
            // that order.
            foreach (string file in Directory.GetFiles(folder, "*" + MacroMemory.MacroExt).OrderBy(f => f, StringComparer.OrdinalIgnoreCase))
            {
                this.MACROLIST.Children.Add(this.createMacroItem(Path.GetFileNameWithoutExtension(file)));
            }
        }

        /// <summary>
        /// A name not yet taken, returned without the extension. ext ".mac" looks among the
        /// macros of the current group, ".grp" among the group folders. An empty baseName gives
        /// "Macro 1", "Macro 2", ...; with bCopy the name is "baseName Copy", "baseName Copy 2",
        /// ...; otherwise baseName itself, then "baseName 2", ...
        /// </summary>
        public string getNewFileName(string baseName, string ext, bool bCopy)
        {
            // Examples: ("", ".mac", false) gives "Macro 1", then "Macro 2" when that is taken;
            // ("Aim", ".mac", true) gives "Aim Copy", then "Aim Copy 2"; ("Aim", ".grp", false)
            // gives "Aim", then "Aim 2".
            string prefix = baseName.Length == 0 ? "Macro" : (bCopy ? baseName + " Copy" : baseName);
            string name = baseName.Length == 0 ? prefix + " 1" : prefix;
            // Counting starts at 2 because the first candidate is "Macro 1" or the name without
            // any number.
            for (int i = 2; this.isNameTaken(name, ext); i++)
            {
                name = prefix + " " + i;
            }
            return name;
        }

        /// <summary>
        /// ".grp" looks for a group folder with that name. Any other ext is appended to the name
        /// and looked for as a file in the current group's folder.
        /// </summary>
        private bool isNameTaken(string name, string ext)
        {
            if (ext == ".grp")
            {
                return Directory.Exists((string)new MainWindow.macroGroupConverter().ConvertBack(name, null, null, null));
            }
            return File.Exists(this.macroNameToPath(name + ext, false));
        }

        /// <summary>
        /// A MACROLIST item for a macro: its DataContext is the macro code, so dropping it on a
        /// device button assigns the macro named by its content.
        /// </summary>
        public RadioButton createMacroItem(string name)
        {
            RadioButton radioButton = new RadioButton();
            // FindResource throws when the style is missing, unlike the TryFindResource calls
            // elsewhere, which return null.
            radioButton.Style = (Style)this.FindResource("TSUBBTNMACRO");
            radioButton.Content = name;
            radioButton.ToolTip = name;
            // Code 6 sends a drop of this item into the macro branch of AssinKeyFunction, with the
            // item's content as the macro name.
            radioButton.DataContext = new byte[] { 6, 0, 0, 0, 0 };
            radioButton.Click += this.MacroItem_Clicked;
            radioButton.PreviewMouseLeftButtonDown += this.Drag_MouseLeftButtonDown;
            radioButton.GiveFeedback += this.Drag_GiveFeedback;
            return radioButton;
        }

        /// <summary>
        /// Creates the group folder, adds the group to MACROGRPLIST and selects it.
        /// </summary>
        public void createNewMacroGroup(string name)
        {
            // CreateDirectory does nothing when the folder already exists, but the item is still
            // added, so a name already in the list would show twice.
            Directory.CreateDirectory((string)new MainWindow.macroGroupConverter().ConvertBack(name, null, null, null));
            ComboBoxItem item = this.Macro_prepareUIComboBoxItem(name);
            this.MACROGRPLIST.Items.Add(item);
            // The new group becomes the selected one.
            this.MACROGRPLIST.SelectedItem = item;
            IsMoreThanOneItem(this.MACROGRPLIST, "Macro", 0);
            enableMacroUI();
        }

        /// <summary>
        /// Copies the files of sourceDirName into destDirName (created when missing), and its
        /// subfolders too when copySubDirs is true.
        /// </summary>
        public void DirectoryCopy(string sourceDirName, string destDirName, bool copySubDirs)
        {
            // DirectoryInfo.GetFiles lists only the files at this level; subfolders are handled by
            // the recursion below.
            DirectoryInfo dir = new DirectoryInfo(sourceDirName);
            Directory.CreateDirectory(destDirName);
            foreach (FileInfo file in dir.GetFiles())
            {
                // Copying doesn't overwrite, so a file that already exists in the destination
                // raises an IOException and stops the copy.
                file.CopyTo(Path.Combine(destDirName, file.Name), false);
            }
            if (copySubDirs)
            {
                foreach (DirectoryInfo subdir in dir.GetDirectories())
                {
                    // copySubDirs is passed down, so the whole tree below the source is copied.
                    DirectoryCopy(subdir.FullName, Path.Combine(destDirName, subdir.Name), copySubDirs);
                }
            }
        }

        /// <summary>
        /// A MACROGRPLIST item showing the group name, with the name as its DataContext.
        /// </summary>
        public ComboBoxItem Macro_prepareUIComboBoxItem(string name)
        {
            ComboBoxItem item = new ComboBoxItem();
            item.Content = name;
            // MacroGroup_Selected reads the group name back from this DataContext.
            item.DataContext = name;
            return item;
        }

        /// <summary>
        /// Enables the list when it holds more than nCount items and points the resources
        /// name + "Sel_N" / "Sel_O" at the matching combo box styles. Returns whether it does.
        /// </summary>
        public bool IsMoreThanOneItem(ComboBox list, string name, int nCount)
        {
            // With nCount 0, the list is enabled as soon as it holds any item.
            bool result = list.Items.Count > nCount;
            list.IsEnabled = result;
            if (result)
            {
                // The entries are replaced at application level. For name "Macro" the keys are
                // "MacroSel_N" and "MacroSel_O".
                Application.Current.Resources[name + "Sel_N"] = Application.Current.Resources["ComboBox175x25HaveItems_N"];
                Application.Current.Resources[name + "Sel_O"] = Application.Current.Resources["ComboBox175x25HaveItems_O"];
            }
            else
            {
                Application.Current.Resources[name + "Sel_N"] = Application.Current.Resources["ComboBox175x25NoItem_N"];
                Application.Current.Resources[name + "Sel_O"] = Application.Current.Resources["ComboBox175x25NoItem_O"];
            }
            return result;
        }

        public void removeAllMacroItems()
        {
            this.MACROLIST.Children.Clear();
        }

        /// <summary>
        /// Fills MACROGRPLIST with the group folders under Macros and selects the first group.
        /// </summary>
        public void loadMacroGroups()
        {
            // Cleared first, so a reload doesn't add groups twice.
            this.MACROGRPLIST.Items.Clear();
            if (Directory.Exists(MacroMemory.MacroFolder))
            {
                // Every subfolder of the macro folder is a group; they are sorted by name ignoring
                // case, and the converter turns each path into its name.
                foreach (string folder in Directory.GetDirectories(MacroMemory.MacroFolder).OrderBy(f => f, StringComparer.OrdinalIgnoreCase))
                {
                    string name = (string)new MainWindow.macroGroupConverter().Convert(folder, null, null, null);
                    this.MACROGRPLIST.Items.Add(this.Macro_prepareUIComboBoxItem(name));
                }
            }
            // Selecting position 0 only when groups exist; an empty folder leaves nothing
            // selected.
            if (this.MACROGRPLIST.Items.Count > 0)
            {
                this.MACROGRPLIST.SelectedIndex = 0;
            }
            // Runs even with no groups, so the list is then disabled and shown with its empty
            // style.
            IsMoreThanOneItem(this.MACROGRPLIST, "Macro", 0);
            enableMacroUI();
        }
    }
}
