using System.Collections.ObjectModel;

namespace WiFiCore
{
    /// <summary>
    /// A network found by a scan. SSID is empty for a network that hides its name; MAC is written
    /// as "00-1A-2B-3C-4D-5E".
    /// </summary>
    public class Network
    {
        public string SSID { get; set; }
        public string MAC { get; set; }
        public WiFiType TypeAsEnum { get; set; }
        public WiFiAuthentication Authentication { get; set; }
        public WiFiEncryption Encryption { get; set; }

        /// <summary>
        /// The security's name as shown to the user, for example "WPA2-PSK (AES)".
        /// </summary>
        public string Security
        {
            get
            {
                if (Authentication == WiFiAuthentication.WlanAuthAlgo8021X)
                    return "802.1X";
                if (Encryption == WiFiEncryption.WlanCipherAlgoNone)
                    return "Open";
                if (Encryption != WiFiEncryption.WlanCipherAlgoCCMP && Encryption != WiFiEncryption.WlanCipherAlgoTKIP)
                    return Authentication == WiFiAuthentication.WlanAuthAlgoShared ? "WEP (Shared)" : "WEP";
                string cipher = Encryption == WiFiEncryption.WlanCipherAlgoCCMP ? " (AES)" : " (TKIP)";
                return (Authentication == WiFiAuthentication.WlanAuthAlgoWPA ? "WPA-PSK" : "WPA2-PSK") + cipher;
            }
        }
    }

    public class NetworksCollection : ObservableCollection<Network>
    {
    }
}
