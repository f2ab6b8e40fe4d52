// STAND-IN: this file replaces the Windows wireless service (the WLAN API) and the Wi-Fi adapter,
// which these machines lack. It is compiled into WiFiCore. Its state is a plain text file that
// every call reads and writes back: the file named by the environment variable WIFI_STUB_DATA,
// else wlan.txt beside WiFiCore.dll (stubs/wlan.txt is the example and describes the format).
// It holds the networks in range, the stored profiles in order and the current connection.
using System;
using System.Collections.Generic;
using System.IO;

namespace WiFiCore
{
    public static class WiFiConnect
    {
        /// <summary>
        /// A network in range as the adapter sees it: a hidden one still has its real SSID here.
        /// </summary>
        private class Station
        {
            public Network network;
            public bool hidden;
            public string key;
            public byte signal;
        }

        private static List<string> otherLines;
        private static List<Station> stations;
        private static List<FavoriteStructure> profiles;
        private static FavoriteStructure connection;
        private static List<Network> lastScan = new List<Network>();

        private static string DataFile
        {
            get
            {
                string file = Environment.GetEnvironmentVariable("WIFI_STUB_DATA");
                if (String.IsNullOrEmpty(file))
                    file = Path.Combine(Path.GetDirectoryName(typeof(WiFiConnect).Assembly.Location), "wlan.txt");
                return file;
            }
        }

        private static T Parse<T>(string text)
        {
            return (T)Enum.Parse(typeof(T), text);
        }

        private static void Load()
        {
            otherLines = new List<string>();
            stations = new List<Station>();
            profiles = new List<FavoriteStructure>();
            connection = null;
            foreach (string line in File.ReadAllLines(DataFile))
            {
                string[] f = line.Split('|');
                if (f[0] == "profile" || f[0] == "connection")
                {
                    FavoriteStructure profile = new FavoriteStructure();
                    profile.name = f[1];
                    profile.ssid = f[2];
                    profile.networkType = Parse<WiFiType>(f[3]);
                    profile.authentication = Parse<WiFiAuthentication>(f[4]);
                    profile.encryption = Parse<WiFiEncryption>(f[5]);
                    if (f[0] == "connection")
                    {
                        connection = profile;
                        continue;
                    }
                    profile.key = f[6];
                    profile.autoConnect = Parse<WiFiConnectionMode>(f[7]);
                    profile.groupPolicy = f[8] == "yes";
                    profile.position = profiles.Count;
                    profiles.Add(profile);
                    continue;
                }
                otherLines.Add(line);
                if (f[0] == "network")
                {
                    Station station = new Station();
                    station.network = new Network();
                    station.network.SSID = f[1];
                    station.hidden = f[2] == "yes";
                    station.network.MAC = f[3];
                    station.network.TypeAsEnum = Parse<WiFiType>(f[4]);
                    station.network.Authentication = Parse<WiFiAuthentication>(f[5]);
                    station.network.Encryption = Parse<WiFiEncryption>(f[6]);
                    station.key = f[7];
                    station.signal = Byte.Parse(f[8]);
                    stations.Add(station);
                }
            }
        }

        /// <summary>
        /// Writes the file back: its other lines as they were, then the profiles in their order
        /// and the connection.
        /// </summary>
        private static void Save()
        {
            List<string> lines = new List<string>(otherLines);
            foreach (FavoriteStructure p in profiles)
            {
                lines.Add(String.Join("|", "profile", p.name, p.ssid, p.networkType, p.authentication, p.encryption,
                    p.key, p.autoConnect, p.groupPolicy ? "yes" : "no"));
            }
            if (connection != null)
            {
                lines.Add(String.Join("|", "connection", connection.name, connection.ssid, connection.networkType,
                    connection.authentication, connection.encryption));
            }
            File.WriteAllLines(DataFile, lines);
        }

        private static Station FindStation(string ssid, WiFiType type, WiFiAuthentication authentication, WiFiEncryption encryption)
        {
            foreach (Station station in stations)
            {
                Network n = station.network;
                if (n.SSID == ssid && n.TypeAsEnum == type && n.Authentication == authentication && n.Encryption == encryption)
                    return station;
            }
            return null;
        }

        /// <summary>
        /// The named profile when it may be changed; null for an unknown or group-policy one.
        /// </summary>
        private static FavoriteStructure FindUserProfile(string name)
        {
            FavoriteStructure profile = profiles.Find(p => p.name == name);
            return profile == null || profile.groupPolicy ? null : profile;
        }

        /// <summary>
        /// Reads the networks in range; a hidden one is listed with an empty SSID. Returns 0, or 1
        /// when the data file can't be read.
        /// </summary>
        public static int WiFi_ScanForAvailableNetworks()
        {
            try
            {
                Load();
            }
            catch (Exception)
            {
                return 1;
            }
            lastScan = new List<Network>();
            foreach (Station station in stations)
            {
                Network n = station.network;
                n.SSID = station.hidden ? "" : n.SSID;
                lastScan.Add(n);
            }
            return 0;
        }

        /// <summary>
        /// The networks found by the last scan.
        /// </summary>
        public static Network[] WiFi_GetNetworkList()
        {
            return lastScan.ToArray();
        }

        /// <summary>
        /// The stored profiles, in their order.
        /// </summary>
        public static FavoriteStructure[] WiFi_GetProfileList()
        {
            Load();
            return profiles.ToArray();
        }

        public static void WiFi_GetConnectionInformationEx(out WiFiConnectionState state, out string ssid, out byte signal,
            out string profile, out IntPtr pBssidList, out WiFiType type, out WiFiAuthentication authentication,
            out WiFiEncryption encryption)
        {
            Load();
            pBssidList = IntPtr.Zero;
            FavoriteStructure c = connection ?? new FavoriteStructure();
            state = connection == null ? WiFiConnectionState.DISCONNECTED : WiFiConnectionState.CONNECTED;
            ssid = c.ssid ?? "";
            profile = c.name ?? "";
            type = c.networkType;
            authentication = c.authentication;
            encryption = c.encryption;
            Station station = FindStation(ssid, type, authentication, encryption);
            signal = station == null ? (byte)0 : station.signal;
        }

        /// <summary>
        /// PROFILE stores or updates the named profile first (an empty key keeps the stored one) and
        /// connects with it; TEMPORARY_PROFILE stores nothing. The network must be in range with this
        /// SSID, type, authentication and encryption, and a secured one needs its key. The real
        /// service connects in the background; this stand-in is done on return. Returns 0 when
        /// connected, else 1 and the state is not connected.
        /// </summary>
        public static int WiFi_ConnectToNetworkAsync(string ssid, WiFiType type, WiFiConnectionMode mode,
            WiFiAuthentication authentication, WiFiEncryption encryption, string key, string profileName)
        {
            Load();
            connection = null;
            if (mode == WiFiConnectionMode.PROFILE)
            {
                FavoriteStructure profile = profiles.Find(p => p.name == profileName);
                if (profile == null)
                {
                    profile = new FavoriteStructure();
                    profile.name = profileName;
                    profile.autoConnect = WiFiConnectionMode.WlanAutoconnectModeAuto;
                    profiles.Add(profile);
                }
                profile.ssid = ssid;
                profile.networkType = type;
                profile.authentication = authentication;
                profile.encryption = encryption;
                if (!String.IsNullOrEmpty(key))
                    profile.key = key;
                key = profile.key;
            }

            Station station = FindStation(ssid, type, authentication, encryption);
            if (station != null && (encryption == WiFiEncryption.WlanCipherAlgoNone || key == station.key))
            {
                connection = new FavoriteStructure();
                connection.name = profileName;
                connection.ssid = ssid;
                connection.networkType = type;
                connection.authentication = authentication;
                connection.encryption = encryption;
            }
            Save();
            return connection == null ? 1 : 0;
        }

        /// <summary>
        /// Replaces the named profile; an empty key keeps the stored key. Returns 1 for an unknown
        /// or group-policy profile.
        /// </summary>
        public static int WiFi_ModifyProfile(FavoriteStructure favorite, string name)
        {
            Load();
            FavoriteStructure profile = FindUserProfile(name);
            if (profile == null)
                return 1;
            profile.ssid = favorite.ssid;
            profile.networkType = favorite.networkType;
            profile.authentication = favorite.authentication;
            profile.encryption = favorite.encryption;
            profile.autoConnect = favorite.autoConnect;
            if (!String.IsNullOrEmpty(favorite.key))
                profile.key = favorite.key;
            Save();
            return 0;
        }

        /// <summary>
        /// Moves the named profile to the 0-based position; the others keep their order. Returns 1
        /// for an unknown or group-policy profile or a position outside the list.
        /// </summary>
        public static int WiFi_SetProfilePosition(string name, int position)
        {
            Load();
            FavoriteStructure profile = FindUserProfile(name);
            if (profile == null || position < 0 || position >= profiles.Count)
                return 1;
            profiles.Remove(profile);
            profiles.Insert(position, profile);
            Save();
            return 0;
        }

        /// <summary>
        /// Returns 1 for an unknown or group-policy profile.
        /// </summary>
        public static int WiFi_DeleteProfile(string name)
        {
            Load();
            FavoriteStructure profile = FindUserProfile(name);
            if (profile == null)
                return 1;
            profiles.Remove(profile);
            Save();
            return 0;
        }

        /// <summary>
        /// 1 when the stand-in adapter supports the pair: open with no cipher or WEP, shared with
        /// WEP, WPA-PSK and WPA2-PSK with TKIP or AES, and 802.1X with those on infrastructure only.
        /// </summary>
        public static int WiFi_IsAuthenticationSupported(WiFiType type, WiFiAuthentication authentication, WiFiEncryption encryption)
        {
            bool wep = encryption == WiFiEncryption.WlanCipherAlgoWEP || encryption == WiFiEncryption.WlanCipherAlgoWEP40Bit ||
                encryption == WiFiEncryption.WlanCipherAlgoWEP104Bit;
            bool wpa = encryption == WiFiEncryption.WlanCipherAlgoTKIP || encryption == WiFiEncryption.WlanCipherAlgoCCMP;
            switch (authentication)
            {
                case WiFiAuthentication.WlanAuthAlgoOpen:
                    return encryption == WiFiEncryption.WlanCipherAlgoNone || wep ? 1 : 0;
                case WiFiAuthentication.WlanAuthAlgoShared:
                    return wep ? 1 : 0;
                case WiFiAuthentication.WlanAuthAlgo8021X:
                    return wpa && type == WiFiType.WlanInterfaceInfrastructure ? 1 : 0;
                default:
                    return wpa ? 1 : 0;
            }
        }
    }
}
