/*
 * Asks the user for a security key before connecting to a network. The security type used to check
 * the key comes from the network's encryption and authentication, and the same encryption sets the
 * length limit of the key box. The OK button closes the window only once the key passes
 * WiFiCommon.Validatekey, and it sets the public ok flag. Cancel empties the key box and closes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using WiFiCore;

namespace WiFi {

    public partial class WindowConnect : CoreWindow {

        private Network _network;
        /// <summary>
        /// Becomes true only when OK closes the window with a key that validated. It stays false
        /// after Cancel or any other close.
        /// </summary>
        public bool ok;

        #region Constructor
        public WindowConnect(Network network) {
            InitializeComponent();
            this._network = network;
            TextBoxSecurityKey.Focus();
            InitializeStrings();
            // WEP keys are capped at 26 characters and every other encryption at 64.
            if (_network.Encryption == WiFiEncryption.WlanCipherAlgoWEP) {
                TextBoxSecurityKey.MaxLength = 26;
            } else {
                TextBoxSecurityKey.MaxLength = 64;
            }
            ScaleIfResolutionIsLow();
        }
        #endregion

        private void OnLoaded(object sender, RoutedEventArgs e) {
            Tools.CenterRelativeToParent(this, this.Owner); 
        }

        private void OnClickOk(object sender, RoutedEventArgs e) {
            WiFiSecurity _security = GetSecurityType();

            bool keyvalid = WiFiCommon.Validatekey(_security, this.TextBoxSecurityKey.Text);
            // On an invalid key, the text is selected and refocused so the user can retype it, and
            // the window stays open.
            if (keyvalid == false) {
                TextBoxSecurityKey.SelectAll();
                TextBoxSecurityKey.Focus();
                return; 
            }
            
            ok = true;
            this.Close();
        }

        private void OnClickCancel(object sender, RoutedEventArgs e) {
            // Emptying the key before closing means the window never keeps a key from a cancelled
            // dialog.
            TextBoxSecurityKey.Text = "";
            this.Close();
        }

        /// <summary>
        /// For example, CCMP with WPA authentication gives WPA_AES, and CCMP with any other
        /// authentication gives WPA2_AES. An encryption other than WEP, CCMP or TKIP falls back to
        /// WEPOpen.
        /// </summary>
        private WiFiSecurity GetSecurityType() {
            switch (this._network.Encryption) {
                case WiFiEncryption.WlanCipherAlgoWEP:
                    if (_network.Authentication == WiFiAuthentication.WlanAuthAlgoOpen) {
                        return WiFiSecurity.SecurityWEPOpen;
                    } else {
                        return WiFiSecurity.SecurityWEPShared;
                    }
                case WiFiEncryption.WlanCipherAlgoCCMP:
                    if (_network.Authentication == WiFiAuthentication.WlanAuthAlgoWPA) {
                        return WiFiSecurity.SecurityWPA_AES;
                    } else {
                        return WiFiSecurity.SecurityWPA2_AES;
                    }
                case WiFiEncryption.WlanCipherAlgoTKIP:
                    if (_network.Authentication == WiFiAuthentication.WlanAuthAlgoWPA) {
                        return WiFiSecurity.SecurityWPA_TKIP;
                    } else {
                        return WiFiSecurity.SecurityWPA2_TKIP;
                    }
                default:
                    return WiFiSecurity.SecurityWEPOpen;
            }
        }

        private void InitializeStrings() {
            StringTable.ConvertTextBlockNewLines(TextBlockConnectWindowInfo);

            string str = TextBlockNetworkSecuredWith.Text;
            // The localized text marks the insertion point with "%s". This is rewritten as "{0}"
            // so that String.Format puts the network's Security text there.
            str = str.Replace("%s", "{0}");

            TextBlockNetworkSecuredWith.Text = String.Format(str, _network.Security);
        }

    }

}
