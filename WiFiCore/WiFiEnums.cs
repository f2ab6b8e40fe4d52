namespace WiFiCore
{
    /// <summary>
    /// Kind of a network or profile. BSSIDINFRASTRUCTURE is the name the scan uses for the same
    /// value.
    /// </summary>
    public enum WiFiType
    {
        WlanInterfaceInfrastructure = 1,
        WlanInterfaceAdhoc = 2,
        BSSIDINFRASTRUCTURE = WlanInterfaceInfrastructure
    }

    /// <summary>
    /// In this code WlanAuthAlgoWPA is WPA-PSK and WlanAuthAlgoWPAPSK is WPA2-PSK;
    /// WlanAuthAlgo8021X marks an enterprise (802.1X) network.
    /// </summary>
    public enum WiFiAuthentication
    {
        WlanAuthAlgoOpen = 1,
        WlanAuthAlgoShared = 2,
        WlanAuthAlgoWPA = 3,
        WlanAuthAlgoWPAPSK = 4,
        WlanAuthAlgo8021X = 5
    }

    public enum WiFiEncryption
    {
        WlanCipherAlgoNone = 0,
        NONE = WlanCipherAlgoNone,
        WlanCipherAlgoWEP40Bit = 1,
        WlanCipherAlgoTKIP = 2,
        WlanCipherAlgoCCMP = 4,
        WlanCipherAlgoWEP104Bit = 5,
        WlanCipherAlgoWEP = 0x101
    }

    public enum WiFiSecurity
    {
        SecurityWEPOpen,
        SecurityWEPShared,
        SecurityWPA_AES,
        SecurityWPA_TKIP,
        SecurityWPA2_AES,
        SecurityWPA2_TKIP
    }

    public enum WiFiConnectionState
    {
        DISCONNECTED,
        CONNECTED
    }

    /// <summary>
    /// How to connect (PROFILE, TEMPORARY_PROFILE) and a profile's auto-connect mode.
    /// </summary>
    public enum WiFiConnectionMode
    {
        PROFILE,
        TEMPORARY_PROFILE,
        WlanAutoconnectModeAuto,
        WlanAutoconnectModeManual
    }
}
