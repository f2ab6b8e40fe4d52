/*
 * Edits a saved wireless profile held in a Favorite. InitializeInterface fills the controls from
 * the Favorite and shows a placeholder in place of any existing key, and the change handlers
 * enable Apply. OK and Apply both run ApplyChanges, which checks the input, writes it back into
 * the Favorite and saves it through WiFi_ModifyProfile. For infrastructure networks they then
 * reconnect, telling WiFiCommon.Connect whether the main window currently sees the network.
 * InitializeComboBoxSecurity, InitializeInterface and GetSecurityType all rely on the same order
 * of entries in the security-type combo box.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using WiFiCore;

namespace WiFi {

    public partial class WindowFavoriteModify : CoreWindow {

        /// <summary>
        /// Shown in the key box in place of the stored key, which is never displayed.
        /// </summary>
        private const string _bullets = "********";
        private Favorite _favorite;

        #region Constructor

        public WindowFavoriteModify(Favorite favorite) {
            InitializeComponent();
            this._favorite = favorite;
            InitializeInterface();
            // Setting the controls in InitializeInterface can raise the change handlers below, and
            // those enable Apply. Apply is disabled afterwards so that it starts off.
            ButtonApply.IsEnabled = false;
            ScaleIfResolutionIsLow();
        }

        private void InitializeInterface() {
            // Must run first, because the selections below index into the items it creates.
            InitializeComboBoxSecurity();
            if (_favorite.WiFiAutoConnect == WiFiConnectionMode.WlanAutoconnectModeAuto)
                CheckBoxAutoConnect.IsChecked = true;
            else
                CheckBoxAutoConnect.IsChecked = false;

            // The auto-connect option is hidden for infrastructure networks and shown only for
            // other network types.
            if (_favorite.WiFiNetworkType == WiFiType.WlanInterfaceInfrastructure)
                GridAutoConnect.Visibility = Visibility.Hidden;

            TextBlockFavoriteNameContent.Text = _favorite.Name;
            TextBlockFavoriteNameContent.ToolTip = _favorite.Name;

            TextBoxSsid.Text = _favorite.SSID;
            TextBlockNetworkTypeContent.Text = _favorite.NetworkType;

            // Open authentication with no encryption counts as unsecured, which is entry 0 of the
            // Secured combo box.
            if (_favorite.WiFiAuthentication == WiFiAuthentication.WlanAuthAlgoOpen &&
                _favorite.WiFiEncryption == WiFiEncryption.WlanCipherAlgoNone) {
                ComboBoxSecured.SelectedIndex = 0;
                ComboBoxSecurityType.SelectedIndex = 0;
                TextBoxSecurityKey.MaxLength = 26;
            } else {
                ComboBoxSecured.SelectedIndex = 1;
                if (_favorite.WiFiEncryption == WiFiEncryption.WlanCipherAlgoWEP || _favorite.WiFiEncryption == WiFiEncryption.WlanCipherAlgoWEP40Bit ||
                    _favorite.WiFiEncryption == WiFiEncryption.WlanCipherAlgoWEP104Bit) {
                    // WEP with open authentication selects entry 0 and shared authentication
                    // selects entry 1. Any other authentication leaves the first entry, which is
                    // preselected when the list is built.
                    if (_favorite.WiFiAuthentication == WiFiAuthentication.WlanAuthAlgoOpen) {
                        ComboBoxSecurityType.SelectedIndex = 0;
                        TextBoxSecurityKey.MaxLength = 26;
                    } else if (_favorite.WiFiAuthentication == WiFiAuthentication.WlanAuthAlgoShared) {
                        ComboBoxSecurityType.SelectedIndex = 1;
                        TextBoxSecurityKey.MaxLength = 26;
                    }
                } else {
                    // The infrastructure list holds WEP at 0 and possibly WPA2-PSK (AES) at 1, so
                    // WPAPSK authentication selects 1 and anything else selects WEP.
                    if (_favorite.WiFiNetworkType == WiFiType.WlanInterfaceInfrastructure) {
                        if (_favorite.WiFiAuthentication == WiFiAuthentication.WlanAuthAlgoWPAPSK) {
                            ComboBoxSecurityType.SelectedIndex = 1;
                            TextBoxSecurityKey.MaxLength = 64;
                        } else {
                            ComboBoxSecurityType.SelectedIndex = 0;
                            TextBoxSecurityKey.MaxLength = 26;
                        }
                    } else {
                        // The ad hoc positions 2 to 5 match GetSecurityType, so WPA with TKIP
                        // selects 3. Unlisted pairs keep the earlier selection.
                        if (_favorite.WiFiAuthentication == WiFiAuthentication.WlanAuthAlgoWPA &&
                            _favorite.WiFiEncryption == WiFiEncryption.WlanCipherAlgoCCMP) {
                            ComboBoxSecurityType.SelectedIndex = 2;
                            TextBoxSecurityKey.MaxLength = 64;
                        } else if (_favorite.WiFiAuthentication == WiFiAuthentication.WlanAuthAlgoWPA &&
                            _favorite.WiFiEncryption == WiFiEncryption.WlanCipherAlgoTKIP) {
                            ComboBoxSecurityType.SelectedIndex = 3;
                            TextBoxSecurityKey.MaxLength = 64;
                        } else if (_favorite.WiFiAuthentication == WiFiAuthentication.WlanAuthAlgoWPAPSK &&
                            _favorite.WiFiEncryption == WiFiEncryption.WlanCipherAlgoCCMP) {
                            ComboBoxSecurityType.SelectedIndex = 4;
                            TextBoxSecurityKey.MaxLength = 64;
                        } else if (_favorite.WiFiAuthentication == WiFiAuthentication.WlanAuthAlgoWPAPSK &&
                            _favorite.WiFiEncryption == WiFiEncryption.WlanCipherAlgoTKIP) {
                            ComboBoxSecurityType.SelectedIndex = 5;
                            TextBoxSecurityKey.MaxLength = 64;
                        }
                    }
                }
            }

            if (_favorite.WiFiAuthentication == WiFiAuthentication.WlanAuthAlgoOpen &&
                _favorite.WiFiEncryption == WiFiEncryption.WlanCipherAlgoNone) {
                TextBoxSecurityKey.Text = "";
            } else {
                TextBoxSecurityKey.Text = _bullets;
            }
            // Setting the key text above raises OnTextChangedTextBoxSecurityKey, which sets the
            // flag. It is cleared last so that the placeholder counts as unchanged.
            _password_changed = false;
        }
        #endregion

        private void OnClickOk(object sender, RoutedEventArgs e) {
            if (ApplyChanges()) {
                // Reconnects only while Apply is still enabled, meaning something changed since
                // the last Apply. The owner's owner must be a WindowMain, or the cast throws.
                if (ButtonApply.IsEnabled && _favorite.WiFiNetworkType == WiFiType.WlanInterfaceInfrastructure) {
                    bool wifi_visible;
                    wifi_visible = ((WindowMain)(this.Owner.Owner)).networkExists(
                        _favorite.SSID, 
                        WiFiType.WlanInterfaceInfrastructure, 
                        _favorite.WiFiAuthentication, 
                        _favorite.WiFiEncryption
                        );

                    WiFiCommon.Connect(_favorite, true, wifi_visible);
                }

                this.Close();
            }
        }
 
        private void OnClickClose(object sender, RoutedEventArgs e) {
            this.Close();
        }

        private void OnClickApply(object sender, RoutedEventArgs e) {
            if (ApplyChanges()) { 
                if (_favorite.WiFiNetworkType == WiFiType.WlanInterfaceInfrastructure) {
                    bool wifi_visible;
                    wifi_visible = ((WindowMain)(this.Owner.Owner)).networkExists(
                        _favorite.SSID,
                        WiFiType.WlanInterfaceInfrastructure,
                        _favorite.WiFiAuthentication,
                        _favorite.WiFiEncryption
                        );

                    WiFiCommon.Connect(_favorite, true, wifi_visible);
                }
                
                // Disabling Apply and clearing the flag means a further Apply needs a new edit.
                ButtonApply.IsEnabled = false;
                _password_changed = false;
                ButtonClose.Focus();
            }
        }

        /// <summary>
        /// False while the key box holds the placeholder or an untouched key. Any text change sets
        /// it to true.
        /// </summary>
        bool _password_changed = true;
        /// <summary>
        /// Returns false, and leaves the window open, when the SSID is empty, the key is invalid or
        /// saving the profile fails. The Favorite is changed before the save, so after a failed
        /// save it still holds the new values.
        /// </summary>
        private bool ApplyChanges() {
            if (TextBoxSsid.Text.Length == 0) {
                MessageBoxEx.Show(StringTable.GetString("SSIDEmpty"), StringTable.GetString("ApplicationName"));
                TextBoxSsid.Focus();
                return false;
            }

            // Entry 0 of the Secured combo box means unsecured, so authentication, encryption and
            // key are all reset.
            if (ComboBoxSecured.Items.CurrentItem == ComboBoxSecured.Items[0]) {
                this._favorite.WiFiEncryption = WiFiEncryption.WlanCipherAlgoNone;
                this._favorite.WiFiAuthentication = WiFiAuthentication.WlanAuthAlgoOpen;
                this._favorite.Key = "";
                TextBoxSecurityKey.Text = "";
            } else {
                // An unchanged non-empty key box holds the placeholder. The Favorite's key is then
                // cleared, and its authentication and encryption are kept instead of being
                // revalidated.
                if (_password_changed == false && TextBoxSecurityKey.Text.Length > 0) {
                    this._favorite.Key = "";
                } else {
                    WiFiSecurity _security = GetSecurityType();

                    bool keyvalid = WiFiCommon.Validatekey(_security, this.TextBoxSecurityKey.Text);
                    if (keyvalid == false) {
                        TextBoxSecurityKey.SelectAll();
                        TextBoxSecurityKey.Focus();
                        return false;
                    }
                    this.ApplyComboEncription(this._favorite, _security);

                    this._favorite.Key = TextBoxSecurityKey.Text;
                }
            }

            this._favorite.SSID = TextBoxSsid.Text;
            if (CheckBoxAutoConnect.IsChecked == true)
                this._favorite.WiFiAutoConnect = WiFiConnectionMode.WlanAutoconnectModeAuto;
            else
                this._favorite.WiFiAutoConnect = WiFiConnectionMode.WlanAutoconnectModeManual;

            int err;
            // The profile is saved under the Favorite's Name, and a non-zero result counts as
            // failure.
            err = WiFiConnect.WiFi_ModifyProfile(_favorite.GetStructure(), _favorite.Name);

            if (err != 0) {
                MessageBoxEx.Show(StringTable.GetString("ErrorFavoriteModify"), StringTable.GetString("ApplicationName"));
                return false;
            }
            return true;
        }

        /// <summary>
        /// Ad hoc networks get six fixed entries whose order matches GetSecurityType.
        /// Infrastructure networks get WEP, plus WPA2-PSK (AES) only when
        /// WiFi_IsAuthenticationSupported returns 1.
        /// </summary>
        private void InitializeComboBoxSecurity() {
            ComboBoxSecurityType.Items.Clear();
            if (_favorite.WiFiNetworkType == WiFiType.WlanInterfaceAdhoc) {
                ComboBoxItem ComboBoxItemComputerToComputerOpen = new ComboBoxItem();
                ComboBoxItemComputerToComputerOpen.Content = "WEP";
                ComboBoxItemComputerToComputerOpen.IsSelected = true;
                ComboBoxSecurityType.Items.Insert(0, ComboBoxItemComputerToComputerOpen);

                ComboBoxItem ComboBoxItemComputerToComputerShared = new ComboBoxItem();
                ComboBoxItemComputerToComputerShared.Content = "WEP " + "(" + StringTable.GetString("Shared") + ")";
                ComboBoxSecurityType.Items.Insert(1, ComboBoxItemComputerToComputerShared);

                ComboBoxItem ComboBoxItemWpa_Aes = new ComboBoxItem();
                ComboBoxItemWpa_Aes.Content = "WPA-PSK (AES)";
                ComboBoxSecurityType.Items.Insert(2, ComboBoxItemWpa_Aes);

                ComboBoxItem ComboBoxItemWpa_Tkip = new ComboBoxItem();
                ComboBoxItemWpa_Tkip.Content = "WPA-PSK (TKIP)";
                ComboBoxSecurityType.Items.Insert(3, ComboBoxItemWpa_Tkip);

                ComboBoxItem ComboBoxItemWpa2_Aes = new ComboBoxItem();
                ComboBoxItemWpa2_Aes.Content = "WPA2-PSK (AES)";
                ComboBoxSecurityType.Items.Insert(4, ComboBoxItemWpa2_Aes);

                ComboBoxItem ComboBoxItemWpa2_Tkip = new ComboBoxItem();
                ComboBoxItemWpa2_Tkip.Content = "WPA2-PSK (TKIP)";
                ComboBoxSecurityType.Items.Insert(5, ComboBoxItemWpa2_Tkip);
            } else {
                ComboBoxItem ComboBoxItemComputerToComputerOpen = new ComboBoxItem();
                ComboBoxItemComputerToComputerOpen.Content = "WEP";
                ComboBoxItemComputerToComputerOpen.IsSelected = true;
                ComboBoxSecurityType.Items.Insert(0, ComboBoxItemComputerToComputerOpen);

                int support = WiFiConnect.WiFi_IsAuthenticationSupported(WiFiType.WlanInterfaceInfrastructure, WiFiAuthentication.WlanAuthAlgoWPAPSK, WiFiEncryption.WlanCipherAlgoCCMP);
                if (support == 1) {
                    ComboBoxItem ComboBoxItemWpa2_Aes = new ComboBoxItem();
                    ComboBoxItemWpa2_Aes.Content = "WPA2-PSK (AES)";
                    ComboBoxSecurityType.Items.Insert(1, ComboBoxItemWpa2_Aes);
                }
            }
        }

        #region checkbox and combobox
        private void OnGotFocusTextBoxSecurityKey(object sender, RoutedEventArgs e) {
            // Clears the box only while it shows the untouched placeholder, so that typing starts
            // from empty.
            if (_password_changed == false && TextBoxSecurityKey.Text == _bullets) {
                TextBoxSecurityKey.Text = "";
            }
        }

        /// <summary>
        /// Changing the type discards the typed key and sets the limit: 26 for either WEP entry and
        /// 64 otherwise.
        /// </summary>
        private void OnSelectionChangedComboBoxSecurityType(object sender, SelectionChangedEventArgs e) {
            ButtonApply.IsEnabled = true;
            TextBoxSecurityKey.Text = "";
            TextBoxSecurityKey.Focus();
            WiFiSecurity _security = GetSecurityType();
            if (_security == WiFiSecurity.SecurityWEPOpen || _security == WiFiSecurity.SecurityWEPShared) {
                TextBoxSecurityKey.MaxLength = 26;
            } else {
                TextBoxSecurityKey.MaxLength = 64;
            }
        }
 
        private void OnSelectionChangedComboBoxSecured(object sender, SelectionChangedEventArgs e) {
            ButtonApply.IsEnabled = true;

            // Entry 0 (unsecured) hides the security controls.
            if (ComboBoxSecured.SelectedIndex == 0)
                GridSecurity.Visibility = Visibility.Hidden;
            else
                GridSecurity.Visibility = Visibility.Visible;
        }

        private void OnLoaded(object sender, RoutedEventArgs e) {
            Tools.CenterRelativeToParent(this, this.Owner); 
            ButtonClose.Focus();
            TextBoxSsid.ScrollToHome();
        }

        private void SsidChanged(object sender, System.Windows.Input.KeyEventArgs e) {
            // Enables Apply when the SSID differs from the saved one. Reverting the SSID does not
            // disable it again.
            if (TextBoxSsid.Text != _favorite.SSID) {
                ButtonApply.IsEnabled = true;
            }
            base.OnKeyUp(e);
        }

        private void OnAutoConnectionChanged(object sender, RoutedEventArgs e) {
            ButtonApply.IsEnabled = true;
        }
        #endregion

        /// <summary>
        /// Ensures the sizing below runs only on the first render.
        /// </summary>
        private bool neverRendered = true;

        protected override void OnContentRendered(EventArgs e) {
            if (true == this.neverRendered) {
                // After the first layout, SizeToContent is switched to manual and the content's
                // Width and Height are set to NaN (auto). The window keeps its initial size, and
                // the content follows later resizes.
                this.SizeToContent = System.Windows.SizeToContent.Manual;
                FrameworkElement el = this.Content as FrameworkElement;
                if (null != el) {
                    el.Width = Double.NaN;
                    el.Height = Double.NaN;
                }
                this.neverRendered = false;
            }
            
            base.OnContentRendered(e);
        }

        /// <summary>
        /// Reads the combo's CurrentPosition. For example, ad hoc position 3 gives WPA_TKIP and
        /// infrastructure position 1 gives WPA2_AES. Positions outside the list give WEPOpen.
        /// </summary>
        private WiFiSecurity GetSecurityType() {
            if (this._favorite.WiFiNetworkType == WiFiType.WlanInterfaceAdhoc) {
                switch (this.ComboBoxSecurityType.Items.CurrentPosition) {
                    case 0:
                        return WiFiSecurity.SecurityWEPOpen;
                    case 1:
                        return WiFiSecurity.SecurityWEPShared;
                    case 2:
                        return WiFiSecurity.SecurityWPA_AES;
                    case 3:
                        return WiFiSecurity.SecurityWPA_TKIP;
                    case 4:
                        return WiFiSecurity.SecurityWPA2_AES;
                    case 5:
                        return WiFiSecurity.SecurityWPA2_TKIP;
                    default:
                        return WiFiSecurity.SecurityWEPOpen;
                }
            } else {
                switch (this.ComboBoxSecurityType.Items.CurrentPosition) {
                    case 0:
                        return WiFiSecurity.SecurityWEPOpen;
                    case 1:
                        return WiFiSecurity.SecurityWPA2_AES;
                    default:
                        return WiFiSecurity.SecurityWEPOpen;
                }
            }
        }

        /// <summary>
        /// The WPA2 types map to WlanAuthAlgoWPAPSK and the WPA types to WlanAuthAlgoWPA, the same
        /// pairs InitializeInterface reads back into combo positions.
        /// </summary>
        private void ApplyComboEncription(Favorite _favorite, WiFiSecurity security) {
            switch (security) {
                case WiFiSecurity.SecurityWEPOpen:
                    _favorite.WiFiAuthentication = WiFiAuthentication.WlanAuthAlgoOpen;
                    _favorite.WiFiEncryption = WiFiEncryption.WlanCipherAlgoWEP;
                    break;
                case WiFiSecurity.SecurityWEPShared:
                    _favorite.WiFiAuthentication = WiFiAuthentication.WlanAuthAlgoShared;
                    _favorite.WiFiEncryption = WiFiEncryption.WlanCipherAlgoWEP;
                    break;
                case WiFiSecurity.SecurityWPA_AES:
                    _favorite.WiFiAuthentication = WiFiAuthentication.WlanAuthAlgoWPA;
                    _favorite.WiFiEncryption = WiFiEncryption.WlanCipherAlgoCCMP;
                    break;
                case WiFiSecurity.SecurityWPA_TKIP:
                    _favorite.WiFiAuthentication = WiFiAuthentication.WlanAuthAlgoWPA;
                    _favorite.WiFiEncryption = WiFiEncryption.WlanCipherAlgoTKIP;
                    break;
                case WiFiSecurity.SecurityWPA2_AES:
                    _favorite.WiFiAuthentication = WiFiAuthentication.WlanAuthAlgoWPAPSK;
                    _favorite.WiFiEncryption = WiFiEncryption.WlanCipherAlgoCCMP;
                    break;
                case WiFiSecurity.SecurityWPA2_TKIP:
                    _favorite.WiFiAuthentication = WiFiAuthentication.WlanAuthAlgoWPAPSK;
                    _favorite.WiFiEncryption = WiFiEncryption.WlanCipherAlgoTKIP;
                    break;
                default:
                    _favorite.WiFiAuthentication = WiFiAuthentication.WlanAuthAlgoOpen;
                    _favorite.WiFiEncryption = WiFiEncryption.WlanCipherAlgoWEP;
                    break;
            }
        }

        private void OnTextChangedTextBoxSecurityKey(object sender, TextChangedEventArgs e) {
            // Programmatic changes also count, including those made in InitializeInterface and
            // OnSelectionChangedComboBoxSecurityType.
            _password_changed = true;
            ButtonApply.IsEnabled = true;
        }


    }

}
