/*
 * A two-step dialog picks one network from a supplied list by the first half of its MAC address
 * and then connects to it. OnTextChangedMac turns six characters that pass WiFiCommon.ValidateMac
 * into "XX-XX-XX" and enables OK. OnOk counts the networks whose MAC starts with that text. A
 * single match goes straight to ConnectAndClose. Several matches move the dialog to step 1, where
 * the second half is joined to the first and the first network matching the whole address is used.
 * ConnectAndClose gathers any missing details through child dialogs, skips networks that are
 * already connected, and otherwise starts an asynchronous connect.
 */
using System;
using WiFiCore;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace WiFi
{
    /// <summary>
    /// Interaction logic for WindowConnectionAssistant.xaml
    /// </summary>
    public partial class WindowConnectionAssistant : CoreWindow
    {
        /// <summary>
        /// The list is kept in m_list and read each time OK is pressed.
        /// </summary>
        public WindowConnectionAssistant(NetworksCollection list)
        {
            InitializeComponent();

            // focus editbox
            mac_editbox.Focus();

            // copy networks
            m_list = list;


            InitializeStrings();
            ScaleIfResolutionIsLow();
        }

        /// <summary>
        /// Always eight characters once set, e.g. typing "0A1B2C" gives "0A-1B-2C". Invalid later
        /// input disables OK but leaves the last valid value here.
        /// </summary>
        string formated_half_mac = "";

        /// <summary>
        /// The first half entered at step 0, kept for step 1.
        /// </summary>
        string first_half_mac = "";

        /// <summary>
        /// Handles the OK button according to current_step. The length check also blocks OK before
        /// any valid half has been typed, because the field starts empty.
        /// </summary>
        private void OnOk(object sender, RoutedEventArgs e)
        {
            // if no networks, show warning
            if (m_list.Count == 0)
            {
                // With an empty list the step does not change, so pressing Retry repeats this same
                // check.
                warning_text.Visibility = Visibility.Visible;
                Btn_ok.Content = StringTable.GetString("Retry");
                return;
            }

            // if incorrect format return
            if (formated_half_mac.Length != 8)
                return;

            if (current_step == 0)
            {
                // Every network is counted. networkFound ends up as the last match, which is only
                // used when exactly one network matched.
                int MatchesFound = 0;
                System.Collections.IEnumerator myEnumerator = m_list.GetEnumerator();

                Network networkFound = null;

                while (myEnumerator.MoveNext())
                {
                    Network n = (Network)myEnumerator.Current;
                    string mac = n.MAC;
                    // Both sides are upper-cased and IndexOf must return 0, so this is a
                    // case-insensitive prefix test. For example, "aa-bb-cc-11-22-33" matches
                    // "AA-BB-CC".
                    if (mac.ToUpper().IndexOf(formated_half_mac.ToUpper()) == 0)
                    {
                        MatchesFound++;
                        networkFound = n;
                    }
                }

                if (MatchesFound > 1)
                {
                    // current_step is set only here and is never set back to 0, so from now on
                    // every OK press runs step 1.
                    current_step = 1;
                    first_half_mac = formated_half_mac;

                    TextBlockConnectionAssistantInfo.Text = StringTable.GetString("Asistent_step1");
                    // Clearing the box raises OnTextChangedMac with empty text, which disables OK
                    // until six new valid characters are typed.
                    mac_editbox.Text = "";
                    mac_editbox.Focus();
                    warning_text.Visibility = Visibility.Hidden;
                    return;
                }
                else if (MatchesFound == 1)
                {
                    //close one and connect
                    ConnectAndClose(networkFound);
                    // The assistant closes here even when ConnectAndClose returned early because a
                    // child dialog was cancelled.
                    this.Close();
                    return;
                }
                else
                {
                    warning_text.Visibility = Visibility.Visible;
                    Btn_ok.Content = StringTable.GetString("Retry");
                    // Selecting the text lets the next entry replace the rejected one directly.
                    mac_editbox.SelectAll();
                    mac_editbox.Focus();
                    return;
                }
            }
            else if (current_step == 1)
            {
                System.Collections.IEnumerator myEnumerator = m_list.GetEnumerator();
                myEnumerator.Reset();

                while (myEnumerator.MoveNext())
                {
                    Network n = (Network)myEnumerator.Current;
                    string mac = n.MAC;
                    // The address must start with step 0's half, a separator and this half, as in
                    // "XX-XX-XX-YY-YY-YY"; the first match wins.
                    if (mac.ToUpper().IndexOf((first_half_mac + "-" + formated_half_mac).ToUpper()) == 0)
                    {
                        //close one and connect
                        ConnectAndClose(n);
                        this.Close();
                        return;
                    }
                }

                // No network starts with the joined address, so the dialog stays in step 1 and
                // first_half_mac keeps its value.
                warning_text.Visibility = Visibility.Visible;
                Btn_ok.Content = StringTable.GetString("Retry");
                mac_editbox.SelectAll();
                mac_editbox.Focus();
                return;
            }

            this.Close();
        }

        /// <summary>
        /// The checks run in this order: enterprise, hidden SSID, encryption, already connected,
        /// connect. An enterprise network only shows a warning and returns without connecting.
        /// </summary>
        void ConnectAndClose(Network networkInfo)
        {
            // handle enterprise
            if (WiFiCommon.isNetworkEnterprise(networkInfo) == true)
            {
                WindowWarning windowWarning = new WindowWarning();
                windowWarning.Owner = this;
                windowWarning.ShowDialog();
                Tools.RefreshVisual(this);
                return;
            }

            // handle hidden
            string newssid = "";
            // An empty SSID is treated as a hidden network. If the user cancels the name prompt,
            // the method returns without connecting.
            if (networkInfo.SSID.Length == 0)
            {
                WindowHiddenSsid hiddenSsid = new WindowHiddenSsid();
                hiddenSsid.Owner = this;
                hiddenSsid.ShowDialog();
                if (hiddenSsid.OkPressed == false)
                    return;
                else
                    newssid = hiddenSsid.SSID;
            }

            // handle encrypted
            string securitykey = "";
            // Any encryption other than NONE needs a key. The key is read from WindowConnect's
            // text box after that dialog closes, and only when its ok flag is true.
            if (networkInfo.Encryption != WiFiEncryption.NONE)
            {
                WindowConnect windowConnect = new WindowConnect(networkInfo);
                windowConnect.Owner = this;
                windowConnect.ShowDialog();
                if (windowConnect.ok == false)
                    return;
                else
                    securitykey = windowConnect.TextBoxSecurityKey.Text;
            }

            //
            // HANLDE ALREADY CONNECTED
            //

            // if already connected
            if (newssid != "") networkInfo.SSID = newssid;
            string ssid, profile;
            WiFiConnectionState state;
            byte RSSI;
            IntPtr pBssidList;
            WiFiType type;
            WiFiAuthentication authentication;
            WiFiEncryption encryption;
            profile = "";
            // Only state, profile, type, authentication and encryption are compared.
            // networkInfo.SSID is matched against the current profile name, and by this point it
            // already holds any hidden SSID the user typed.
            WiFiConnect.WiFi_GetConnectionInformationEx(out state, out ssid, out RSSI, out profile, out pBssidList, out type, out authentication, out encryption);
            if (state == WiFiConnectionState.CONNECTED &&
                networkInfo.SSID == profile &&
                networkInfo.TypeAsEnum == type &&
                networkInfo.Authentication == authentication &&
                networkInfo.Encryption == encryption)
            {
                // Inform user already connected and exit
                MessageBoxEx.Show(StringTable.GetString("AlreadyConnectedSimilarNetwork"), StringTable.GetString("ApplicationName"));
                // After the message the owner is redrawn and the assistant closes without starting
                // a new connection.
                Tools.RefreshVisual(Owner);
                this.Close();
                return;
            }

            // infrastructure or adhoc
            WiFiConnectionMode mode;
            // Infrastructure networks connect through a saved profile; every other type uses a
            // temporary profile.
            if (networkInfo.TypeAsEnum == WiFiType.BSSIDINFRASTRUCTURE)
                mode = WiFiConnectionMode.PROFILE;
            else
                mode = WiFiConnectionMode.TEMPORARY_PROFILE;

            //
            // NOW ATTEMPT NORMAL CONNECT
            //
            WiFiConnect.WiFi_ConnectToNetworkAsync(networkInfo.SSID, networkInfo.TypeAsEnum, mode, networkInfo.Authentication, networkInfo.Encryption,
                securitykey, networkInfo.SSID);

            // be gone
            this.Close();
        }

        private void InitializeStrings()
        {
            StringTable.ConvertTextBlockNewLines(this.TextBlockConnectionAssistantInfo);
        }

        /// <summary>
        /// Only text of exactly six characters can enable OK. Five or seven characters, or six that
        /// fail validation, disable it. The dashes are inserted at index 2 and then at index 5,
        /// which accounts for the first dash already added.
        /// </summary>
        private void OnTextChangedMac(object sender, TextChangedEventArgs e)
        {
            string txtmac = ((TextBox)sender).Text;

            if (txtmac.Length == 6 && WiFiCommon.ValidateMac(6, txtmac) == true)
            {
                formated_half_mac = txtmac;
                formated_half_mac = formated_half_mac.Insert(2, "-");
                formated_half_mac = formated_half_mac.Insert(5, "-");
                Btn_ok.IsEnabled = true;
            }
            else
            {
                Btn_ok.IsEnabled = false;
            }

            return;
        }

        private void OnKeyDown(object sender, KeyEventArgs e)
        {
            string txtmac = ((TextBox)sender).Text;
        }

        private NetworksCollection m_list;
        /// <summary>
        /// 0 while the first half is entered, 1 while the second half is entered.
        /// </summary>
        private int current_step = 0;


        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // hide
            SystemMenu.Hide(this);

            // show centered
            Tools.CenterRelativeToParent(this, this.Owner);
        }
    }
}
