using System;

namespace WiFiCore
{
    public static class WiFiCommon
    {
        /// <summary>
        /// WEP takes 5 or 13 characters or 10 or 26 hexadecimal digits; WPA and WPA2 take 8 to 63
        /// printable ASCII characters or 64 hexadecimal digits.
        /// </summary>
        public static bool Validatekey(WiFiSecurity security, string key)
        {
            if (String.IsNullOrEmpty(key))
                return false;
            switch (security)
            {
                case WiFiSecurity.SecurityWEPOpen:
                case WiFiSecurity.SecurityWEPShared:
                    if (key.Length == 10 || key.Length == 26)
                        return ValidateMac(key.Length, key);
                    return (key.Length == 5 || key.Length == 13) && IsPrintableAscii(key);
                case WiFiSecurity.SecurityWPA_AES:
                case WiFiSecurity.SecurityWPA_TKIP:
                case WiFiSecurity.SecurityWPA2_AES:
                case WiFiSecurity.SecurityWPA2_TKIP:
                    if (key.Length == 64)
                        return ValidateMac(64, key);
                    return key.Length >= 8 && key.Length <= 63 && IsPrintableAscii(key);
                default:
                    return false;
            }
        }

        /// <summary>
        /// True when text is exactly count hexadecimal digits.
        /// </summary>
        public static bool ValidateMac(int count, string text)
        {
            if (text == null || text.Length != count)
                return false;
            foreach (char c in text)
            {
                if (!Uri.IsHexDigit(c))
                    return false;
            }
            return true;
        }

        public static bool isNetworkEnterprise(Network network)
        {
            return network.Authentication == WiFiAuthentication.WlanAuthAlgo8021X;
        }

        /// <summary>
        /// Connects with the favorite's stored profile when its network is in range. A connection
        /// already made with this profile is left alone unless reconnect is set, so that a saved
        /// change takes effect.
        /// </summary>
        public static void Connect(Favorite favorite, bool reconnect, bool networkExists)
        {
            if (!networkExists)
                return;

            WiFiConnectionState state;
            string profile;
            WiFiConnect.WiFi_GetConnectionInformationEx(out state, out _, out _, out profile, out _, out _, out _, out _);
            if (state == WiFiConnectionState.CONNECTED && profile == favorite.Name && !reconnect)
                return;

            WiFiConnect.WiFi_ConnectToNetworkAsync(favorite.SSID, favorite.WiFiNetworkType, WiFiConnectionMode.PROFILE,
                favorite.WiFiAuthentication, favorite.WiFiEncryption, favorite.Key, favorite.Name);
        }

        private static bool IsPrintableAscii(string text)
        {
            foreach (char c in text)
            {
                if (c < ' ' || c > '~')
                    return false;
            }
            return true;
        }
    }
}
