using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace BraviRo
{
    /// <summary>
    /// Records and edits a macro of the current group and saves it as its .mac file.
    /// Events are {kind, code, delay}: kind 1 key down, 2 key up, 3 mouse down, 4 mouse up; code
    /// the HID usage or the mouse button (1, 2, 4, 8, 16); delay the milliseconds after the event.
    /// </summary>
    public partial class DlgMacroEdit : Window
    {
        // Mouse button codes in the order of their names (messages 200..204).
        private static readonly int[] MouseButtonCodes = { 1, 2, 4, 8, 16 };

        Languages m_language = new Languages();
        private List<int[]> m_Events = new List<int[]>();
        private Stopwatch m_Watch = new Stopwatch();
        private bool m_bRecording;
        private bool m_bFirstInRecording;
        // The name the macro had when loaded: saving under another name renames its file.
        private string m_strOriginalName;

        public bool IsCreateNew { get; set; }

        public string strMacroName
        {
            get { return MACRONAME.Text; }
            set { MACRONAME.Text = value; }
        }

        public DlgMacroEdit()
        {
            InitializeComponent();
        }

        public void setSelectedLanguage(Languages language)
        {
            this.m_language = language;

            Title = language.getTranslatedMsg(60);  //Macro Editor
            DLG_NAME.Content = language.getTranslatedMsg(61);  //Macro name:
            DBTN_RECORD.Content = language.getTranslatedMsg(m_bRecording ? 63 : 62);  //Stop / Record
            DBTN_DELETE.Content = language.getTranslatedMsg(64);  //Delete Event
            DBTN_CLEAR.Content = language.getTranslatedMsg(65);  //Clear
            DBTN_SAVE.Content = language.getTranslatedMsg(66);  //Save
            DLG_DELAY.Content = language.getTranslatedMsg(67);  //Delay (ms):
            DBTN_CANCEL.Content = language.getTranslatedMsg(57);  //Cancel
            for (int i = 0; i < m_Events.Count; i++)
            {
                (EVENTLIST.Items[i] as ListBoxItem).Content = eventText(m_Events[i]);
            }
        }

        /// <summary>
        /// Loads the events of macro name of the current group; a file that can't be read gives
        /// an empty macro.
        /// </summary>
        public void LoadMacroFromFile(string name)
        {
            m_strOriginalName = name;
            strMacroName = name;
            m_Events.Clear();
            EVENTLIST.Items.Clear();
            List<int[]> events = MacroMemory.readMacroFile(((MainWindow)Application.Current.MainWindow).macroNameToPath(name, true));
            if (events != null)
            {
                foreach (int[] ev in events)
                {
                    addEventItem(ev);
                }
            }
        }

        /// <summary>
        /// The list text of an event: kind (messages 68..71), key or button name, delay.
        /// </summary>
        private string eventText(int[] ev)
        {
            string code = null;
            if (ev[0] <= 2)
            {
                code = HidTable.nameOfUsage((byte)ev[1]);
            }
            else if (Array.IndexOf(MouseButtonCodes, ev[1]) >= 0)
            {
                code = m_language.getTranslatedMsg(200 + Array.IndexOf(MouseButtonCodes, ev[1]));
            }
            return string.Format("{0}  {1}  {2} ms", m_language.getTranslatedMsg(67 + ev[0]), code ?? ev[1].ToString(), ev[2]);
        }

        private void addEventItem(int[] ev)
        {
            m_Events.Add(ev);
            ListBoxItem item = new ListBoxItem();
            item.Content = eventText(ev);
            EVENTLIST.Items.Add(item);
        }

        /// <summary>
        /// Adds a recorded event. The time since the previous event of this recording becomes
        /// that event's delay. Recording stops when the macro holds as many events as the mouse
        /// takes.
        /// </summary>
        private void recordEvent(int kind, int code)
        {
            if (!m_bFirstInRecording)
            {
                int last = m_Events.Count - 1;
                m_Events[last][2] = (int)Math.Min(m_Watch.ElapsedMilliseconds, 65535);
                (EVENTLIST.Items[last] as ListBoxItem).Content = eventText(m_Events[last]);
            }
            m_Watch.Restart();
            m_bFirstInRecording = false;
            addEventItem(new int[] { kind, code, 0 });
            EVENTLIST.ScrollIntoView(EVENTLIST.Items[EVENTLIST.Items.Count - 1]);
            if (m_Events.Count >= MacroMemory.MaxEvents)
            {
                setRecording(false);
            }
        }

        private void setRecording(bool bRecording)
        {
            m_bRecording = bRecording;
            m_bFirstInRecording = true;
            DBTN_RECORD.Content = m_language.getTranslatedMsg(bRecording ? 63 : 62);  //Stop / Record
        }

        private void Record_Clicked(object sender, RoutedEventArgs e)
        {
            setRecording(!m_bRecording && m_Events.Count < MacroMemory.MaxEvents);
        }

        // While recording, keys are recorded instead of reaching the dialog's controls. Held keys
        // repeat key down events: only the first is kept.
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (!m_bRecording)
            {
                return;
            }
            e.Handled = true;
            if (!e.IsRepeat)
            {
                recordKey(e, 1);
            }
        }

        private void Window_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (!m_bRecording)
            {
                return;
            }
            e.Handled = true;
            recordKey(e, 2);
        }

        private void recordKey(KeyEventArgs e, int kind)
        {
            // Alt and the keys pressed with it arrive as Key.System.
            Key key = e.Key == Key.System ? e.SystemKey : e.Key;
            byte usage = HidTable.usageOfVirtualKey(KeyInterop.VirtualKeyFromKey(key));
            if (usage != 0)
            {
                recordEvent(kind, usage);
            }
        }

        private int mouseButtonCode(MouseButton button)
        {
            switch (button)
            {
                case MouseButton.Left: return 1;
                case MouseButton.Right: return 2;
                case MouseButton.Middle: return 4;
                case MouseButton.XButton1: return 8;
                default: return 16;
            }
        }

        private void RecordArea_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (m_bRecording)
            {
                recordEvent(3, mouseButtonCode(e.ChangedButton));
                e.Handled = true;
            }
        }

        private void RecordArea_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (m_bRecording)
            {
                recordEvent(4, mouseButtonCode(e.ChangedButton));
                e.Handled = true;
            }
        }

        private void Event_Selected(object sender, SelectionChangedEventArgs e)
        {
            DELAY.Text = EVENTLIST.SelectedIndex >= 0 ? m_Events[EVENTLIST.SelectedIndex][2].ToString() : string.Empty;
        }

        /// <summary>
        /// A delay of 0..65535 typed for the selected event replaces its delay.
        /// </summary>
        private void Delay_Changed(object sender, TextChangedEventArgs e)
        {
            int i = EVENTLIST.SelectedIndex;
            int delay;
            if (i < 0 || !int.TryParse(DELAY.Text, out delay) || delay < 0 || delay > 65535)
            {
                return;
            }
            m_Events[i][2] = delay;
            (EVENTLIST.Items[i] as ListBoxItem).Content = eventText(m_Events[i]);
        }

        private void DeleteEvent_Clicked(object sender, RoutedEventArgs e)
        {
            int i = EVENTLIST.SelectedIndex;
            if (i >= 0)
            {
                m_Events.RemoveAt(i);
                EVENTLIST.Items.RemoveAt(i);
            }
        }

        private void Clear_Clicked(object sender, RoutedEventArgs e)
        {
            m_Events.Clear();
            EVENTLIST.Items.Clear();
        }

        /// <summary>
        /// Writes the events to the macro's file in the current group; under a new name the old
        /// file is removed. The name must be a file name not taken by another macro of the group.
        /// </summary>
        private void Save_Clicked(object sender, RoutedEventArgs e)
        {
            setRecording(false);
            MainWindow mainWindow = (MainWindow)Application.Current.MainWindow;
            string name = MACRONAME.Text;
            if (name.Length == 0 || name.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 ||
                (name != m_strOriginalName && File.Exists(mainWindow.macroNameToPath(name, true))))
            {
                MACRONAME.Focus();
                MACRONAME.SelectAll();
                return;
            }
            MacroMemory.writeMacroFile(mainWindow.macroNameToPath(name, true), m_Events);
            if (!IsCreateNew && m_strOriginalName != null && name != m_strOriginalName)
            {
                File.Delete(mainWindow.macroNameToPath(m_strOriginalName, true));
            }
            DialogResult = true;
        }

        private void Cancel_Clicked(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        // Closed without saving: the name goes back to the loaded one, since the caller reads it.
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (DialogResult != true && m_strOriginalName != null)
            {
                MACRONAME.Text = m_strOriginalName;
            }
        }
    }
}
