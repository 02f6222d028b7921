/*
 * Shows a modal message: the caller sets its text and language, then reads DialogResult, which Yes
 * sets to true and No to false. changeSkinToUseOK hides the Yes/No pair and shows a lone OK button
 * instead.
 */
using System.Windows;

namespace BraviRo
{
    /// <summary>
    /// A modal warning: Yes/No, or only OK after changeSkinToUseOK. Yes and OK confirm.
    /// </summary>
    public partial class DlgWarning : Window
    {
        public DlgWarning()
        {
            InitializeComponent();
        }

        public void setSelectedLanguage(Languages language)
        {
            Title = language.getTranslatedMsg(44);          //Warning
            BTN_YES.Content = language.getTranslatedMsg(40);  //Yes
            BTN_NO.Content = language.getTranslatedMsg(42);   //No
            BTN_OK.Content = language.getTranslatedMsg(43);   //OK
        }

        public void setMessage(string strMsg)
        {
            MESSAGE.Text = strMsg;
        }

        public void changeSkinToUseOK()
        {
            BTN_YES.Visibility = Visibility.Collapsed;
            BTN_NO.Visibility = Visibility.Collapsed;
            BTN_OK.Visibility = Visibility.Visible;
            // As the default button, OK is activated by Enter, and it is now the only visible
            // button.
            BTN_OK.IsDefault = true;
        }

        private void Yes_Clicked(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a dialog opened with ShowDialog, and ShowDialog returns
            // this value.
            DialogResult = true;
        }

        private void No_Clicked(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
