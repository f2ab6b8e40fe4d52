/*
 * Asks for a network name when the chosen network reports an empty SSID. OK checks the text with
 * IsSsidValid. If it fails, a message is shown and the window stays open. If it passes, the text
 * is stored in SSID, OkPressed is set and the window closes. Cancel clears OkPressed, and callers
 * read both properties after ShowDialog returns.
 */
using System.Windows;
using System.Windows.Controls;

using WiFiCore;

namespace WiFi
{
    /// <summary>
    /// Interaction logic for WindowHiddenSsid.xaml
    /// </summary>
    public partial class WindowHiddenSsid : CoreWindow
    {
        private string _SSID;
        /// <summary>
        /// Stays false unless OK succeeded, so closing the window any other way counts as
        /// cancelled.
        /// </summary>
        private bool _ok;

        public string SSID
        {
            get { return _SSID; }
            set { _SSID = value; }
        }

        public bool OkPressed
        {
            get { return _ok; }
            set { _ok = value; }
        }

        public WindowHiddenSsid()
        {
            this.InitializeComponent();

            // focus network
            TextBoxNetwork.Focus();

            InitializeStrings();
            ScaleIfResolutionIsLow();
        }

        /// <summary>
        /// Rejects empty text and any text containing a character for which char.IsControl is true,
        /// such as a tab. No upper length limit is checked.
        /// </summary>
        public static bool IsSsidValid(string ssid)
        {
            // empty is not a valid SSID
            if (ssid.Length == 0)
                return false;

            // can not contain control characters
            foreach (char c in ssid)
            {
                if (char.IsControl(c))
                    return false;
            }

            return true;
        }

        // events
        void OnClickOK(object sender, RoutedEventArgs e)
        {
            // validate if this is a correct SSID
            if (!IsSsidValid(TextBoxNetwork.Text))
            {
                // show error box
                MessageBoxEx.Show(StringTable.GetString("SSIDEmpty"),
                    StringTable.GetString("ApplicationName"));

                // focus network
                TextBoxNetwork.Focus();
                return;
            }

            // Both values are set before Close so they are ready when the caller's ShowDialog
            // returns.
            SSID = TextBoxNetwork.Text;
            OkPressed = true;
            this.Close();
        }
        void OnClickCancel(object sender, RoutedEventArgs e)
        {
            OkPressed = false;
            this.Close();
        }

        private void InitializeStrings()
        {
            StringTable.ConvertTextBlockNewLines(this.TextBlockHiddenSSID);
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            Tools.CenterRelativeToParent(this, this.Owner);
        }
    }
}
