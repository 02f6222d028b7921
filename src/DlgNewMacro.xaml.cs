using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Win32;

namespace BraviRo
{
    /// <summary>
    /// Asks for one thing, by SkinType: 0 the name of a new macro group (strMacroGroupName), 1 a
    /// program to launch (strPath), 2 a key combination (KeyCode, a shortcut code
    /// {2, modifiers, key1, key2, key3}). OK is enabled once something was entered.
    /// </summary>
    public partial class DlgNewMacro : Window
    {
        // The modifier keys in the order of the shortcut code's modifier bits.
        private static readonly Key[] s_modifierKeys =
        {
            Key.LeftCtrl, Key.LeftShift, Key.LeftAlt, Key.LWin, Key.RightCtrl, Key.RightShift, Key.RightAlt, Key.RWin
        };

        private Languages m_language;
        // The shortcut being typed and the keys it holds so far (at most 3).
        private byte[] m_code = new byte[] { 2, 0, 0, 0, 0 };
        private readonly List<Key> m_keys = new List<Key>();

        public string strMacroGroupName;
        public string strPath;
        public byte[] KeyCode;

        public DlgNewMacro()
        {
            InitializeComponent();
        }

        public int SkinType { get; set; }

        public void setSelectedLanguage(Languages language)
        {
            this.m_language = language;
        }

        /// <summary>
        /// Shows the texts of the chosen skin, translated when a language was given.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            switch (this.SkinType)
            {
                case 1:
                    this.Title = translate(52, "Launch Program");
                    this.DLG_PROMPT.Content = translate(53, "Program:");
                    this.DBTN_BROWSE.Content = translate(54, "Browse...");
                    this.DBTN_BROWSE.Visibility = Visibility.Visible;
                    break;
                case 2:
                    this.Title = translate(55, "Shortcut");
                    this.DLG_PROMPT.Content = translate(56, "Press a key combination:");
                    this.DLG_INPUT.IsReadOnly = true;
                    break;
                default:
                    this.Title = translate(50, "New Macro Group");
                    this.DLG_PROMPT.Content = translate(51, "Group name:");
                    break;
            }
            this.DBTN_OK.Content = translate(43, "OK");
            this.DBTN_CANCEL.Content = translate(57, "Cancel");
            this.DLG_INPUT.Focus();
        }

        private string translate(int nMsg, string strEnglish)
        {
            return this.m_language == null ? strEnglish : this.m_language.getTranslatedMsg(nMsg);
        }

        private void Input_Changed(object sender, TextChangedEventArgs e)
        {
            this.DBTN_OK.IsEnabled = this.DLG_INPUT.Text.Trim().Length > 0;
        }

        private void Browse_Clicked(object sender, RoutedEventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "*.exe|*.exe";
            if (openFileDialog.ShowDialog(this) == true)
            {
                this.DLG_INPUT.Text = openFileDialog.FileName;
            }
        }

        /// <summary>
        /// In the shortcut skin every key goes into the shortcut. A key pressed while none of the
        /// keys taken so far is held starts a new shortcut; the modifiers held while its keys go
        /// down are added to it. Keys without a HID usage are ignored.
        /// </summary>
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (this.SkinType != 2)
            {
                return;
            }
            e.Handled = true;
            Key key = (e.Key == Key.System) ? e.SystemKey : e.Key;
            byte usage = HidTable.usageOfVirtualKey(KeyInterop.VirtualKeyFromKey(key));
            if (e.IsRepeat || usage == 0 || HidTable.modifierBitOfUsage(usage) != 0)
            {
                return;
            }
            bool bHeld = false;
            foreach (Key k in this.m_keys)
            {
                if (k != key && Keyboard.IsKeyDown(k))
                {
                    bHeld = true;
                }
            }
            if (!bHeld)
            {
                this.m_keys.Clear();
                this.m_code = new byte[] { 2, 0, 0, 0, 0 };
            }
            if (this.m_keys.Contains(key) || this.m_keys.Count == 3)
            {
                return;
            }
            this.m_keys.Add(key);
            this.m_code[1 + this.m_keys.Count] = usage;
            foreach (Key modifier in s_modifierKeys)
            {
                if (Keyboard.IsKeyDown(modifier))
                {
                    this.m_code[1] |= HidTable.modifierBitOfUsage(HidTable.usageOfVirtualKey(KeyInterop.VirtualKeyFromKey(modifier)));
                }
            }
            this.DLG_INPUT.Text = HidTable.strCodeSequnces(this.m_code);
        }

        private void OK_Clicked(object sender, RoutedEventArgs e)
        {
            switch (this.SkinType)
            {
                case 1:
                    this.strPath = this.DLG_INPUT.Text.Trim();
                    break;
                case 2:
                    this.KeyCode = this.m_code;
                    break;
                default:
                    this.strMacroGroupName = this.DLG_INPUT.Text.Trim();
                    break;
            }
            this.DialogResult = true;
        }
    }
}
