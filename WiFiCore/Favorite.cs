/*
 * Carries stored wireless profiles between the wireless calls and the favorites windows.
 * FavoriteStructure is the field record that WiFiConnect returns and accepts; Favorite copies it
 * into bindable properties, derives display texts from it, and GetStructure turns it back into a
 * record. Editing a Clone and passing its structure to WiFiConnect.WiFi_ModifyProfile leaves the
 * listed favorite unchanged. GetList reloads the profiles on every call.
 */
using System;
using System.Collections.ObjectModel;

namespace WiFiCore
{
    /// <summary>
    /// A stored profile as the wireless service holds it; position is its 0-based place in the
    /// connection order.
    /// </summary>
    public class FavoriteStructure
    {
        public string name;
        public string ssid;
        public WiFiType networkType;
        public WiFiAuthentication authentication;
        public WiFiEncryption encryption;
        /// <summary>
        /// May be empty, as for an open or 802.1X profile; WiFi_ModifyProfile and
        /// WiFi_ConnectToNetworkAsync keep the stored key when they are given an empty one.
        /// </summary>
        public string key;
        public WiFiConnectionMode autoConnect;
        public int position;
        /// <summary>
        /// When true, WiFi_ModifyProfile, WiFi_SetProfilePosition and WiFi_DeleteProfile refuse the
        /// profile and return 1.
        /// </summary>
        public bool groupPolicy;
    }

    /// <summary>
    /// A stored profile as the favorites windows show and change it.
    /// </summary>
    public class Favorite : ICloneable
    {
        public Favorite(FavoriteStructure favorite)
        {
            Name = favorite.name;
            SSID = favorite.ssid;
            WiFiNetworkType = favorite.networkType;
            WiFiAuthentication = favorite.authentication;
            WiFiEncryption = favorite.encryption;
            Key = favorite.key;
            WiFiAutoConnect = favorite.autoConnect;
            WiFiPosition = favorite.position;
            IsGroupPolicy = favorite.groupPolicy;
        }

        public string Name { get; set; }
        public string SSID { get; set; }
        public WiFiType WiFiNetworkType { get; set; }
        public WiFiAuthentication WiFiAuthentication { get; set; }
        public WiFiEncryption WiFiEncryption { get; set; }
        public string Key { get; set; }
        public WiFiConnectionMode WiFiAutoConnect { get; set; }
        public int WiFiPosition { get; set; }
        public bool IsGroupPolicy { get; set; }

        public bool IsEnterprise
        {
            get { return WiFiAuthentication == WiFiAuthentication.WlanAuthAlgo8021X; }
        }

        public string NetworkType
        {
            // Any value other than ad hoc, including one outside the enum, shows as
            // infrastructure.
            get { return WiFiNetworkType == WiFiType.WlanInterfaceAdhoc ? "Ad hoc" : "Infrastructure"; }
        }

        public string AutoConnect
        {
            // Only the automatic mode gives Yes; the manual mode and the two connection modes give
            // No.
            get { return WiFiAutoConnect == WiFiConnectionMode.WlanAutoconnectModeAuto ? "Yes" : "No"; }
        }

        public FavoriteStructure GetStructure()
        {
            FavoriteStructure favorite = new FavoriteStructure();
            favorite.name = Name;
            favorite.ssid = SSID;
            favorite.networkType = WiFiNetworkType;
            favorite.authentication = WiFiAuthentication;
            favorite.encryption = WiFiEncryption;
            favorite.key = Key;
            favorite.autoConnect = WiFiAutoConnect;
            favorite.position = WiFiPosition;
            favorite.groupPolicy = IsGroupPolicy;
            return favorite;
        }

        public object Clone()
        {
            // A shallow copy is enough here: every member is a string, enum, int or bool, so
            // setting a property on the copy leaves the original unchanged.
            return MemberwiseClone();
        }

        /// <summary>
        /// The stored profiles, in their connection order.
        /// </summary>
        public static FavoriteStructure[] GetList()
        {
            return WiFiConnect.WiFi_GetProfileList();
        }
    }

    public class FavoritesCollection : ObservableCollection<Favorite>
    {
    }
}
