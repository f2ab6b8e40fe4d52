/*
 * Tests the key and address checks, the network and favorite models, and the profile and
 * connection calls. Each test runs against its own data file. Every WiFiConnect call reloads that
 * file and writes its changes back, so a test sees only its own earlier steps. Parallel runs are
 * turned off because the file is chosen through a process-wide environment variable.
 */
using System;
using System.IO;
using System.Linq;
using WiFiCore;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WiFiCore.Tests
{
    /// <summary>
    /// xUnit makes a new instance for each test, so the constructor and Dispose run around every
    /// test.
    /// </summary>
    public class WiFiCoreTests : IDisposable
    {
        private const string Infra = "WlanInterfaceInfrastructure";

        /// <summary>
        /// GetTempFileName creates an empty file with a unique name, which the constructor then
        /// fills.
        /// </summary>
        private readonly string dataFile = Path.GetTempFileName();

        /// <summary>
        /// Each test gets its own data file: five networks in range (one hidden, one 802.1X, one ad
        /// hoc), four profiles (the second from group policy, the third 802.1X) and no connection.
        /// </summary>
        public WiFiCoreTests()
        {
            // Fields are split on |. A network line gives SSID, hidden flag, address, type,
            // authentication, encryption, key and signal. A profile line gives name, SSID, type,
            // authentication, encryption, key, auto-connect mode and group-policy flag. Any other
            // line, like the first, is written back unchanged.
            File.WriteAllLines(dataFile, new[]
            {
                "# test data",
                "network|Open|no|00-24-01-10-20-30|" + Infra + "|WlanAuthAlgoOpen|WlanCipherAlgoNone||70",
                "network|Home|no|00-1A-2B-3C-4D-5E|" + Infra + "|WlanAuthAlgoWPAPSK|WlanCipherAlgoCCMP|home-secret|90",
                "network|Attic|yes|00-1A-2B-01-02-03|" + Infra + "|WlanAuthAlgoWPAPSK|WlanCipherAlgoCCMP|attic-secret|40",
                "network|Corp|no|F0-9F-C2-11-22-33|" + Infra + "|WlanAuthAlgo8021X|WlanCipherAlgoCCMP||65",
                "network|Share|no|12-34-56-AB-CD-EF|WlanInterfaceAdhoc|WlanAuthAlgoOpen|WlanCipherAlgoWEP|abcde|30",
                "profile|Home|Home|" + Infra + "|WlanAuthAlgoWPAPSK|WlanCipherAlgoCCMP|home-secret|WlanAutoconnectModeAuto|no",
                "profile|Policy|Guest|" + Infra + "|WlanAuthAlgoWPAPSK|WlanCipherAlgoCCMP|guest-secret|WlanAutoconnectModeAuto|yes",
                "profile|Corp|Corp|" + Infra + "|WlanAuthAlgo8021X|WlanCipherAlgoCCMP||WlanAutoconnectModeAuto|no",
                "profile|Away|Away|" + Infra + "|WlanAuthAlgoOpen|WlanCipherAlgoNone||WlanAutoconnectModeManual|no",
            });
            Environment.SetEnvironmentVariable("WIFI_STUB_DATA", dataFile);
        }

        public void Dispose()
        {
            // Clearing the variable sends later reads back to the default wlan.txt beside
            // WiFiCore.dll.
            Environment.SetEnvironmentVariable("WIFI_STUB_DATA", null);
            File.Delete(dataFile);
        }

        private static Favorite GetFavorite(string name)
        {
            // Single throws when the name is missing or appears twice, which fails the test.
            return new Favorite(Favorite.GetList().Single(f => f.name == name));
        }

        private static string ConnectedProfile()
        {
            WiFiConnect.WiFi_GetConnectionInformationEx(out WiFiConnectionState state, out _, out _, out string profile, out _, out _, out _, out _);
            // Gives null rather than the empty name that the call returns when nothing is
            // connected.
            return state == WiFiConnectionState.CONNECTED ? profile : null;
        }

        /// <summary>
        /// Traced cases: abcdef has 6 characters, which is neither a WEP text length nor a hex
        /// length. 012345678g has 10 and fails the hex check on g. eight ch passes because a space
        /// is printable. The café key fails because é lies above ~. The 64-character key ending in
        /// g fails the hex check.
        /// </summary>
        [Theory]
        [InlineData(WiFiSecurity.SecurityWEPOpen, "abcde", true)]
        [InlineData(WiFiSecurity.SecurityWEPShared, "0123456789abcdef0123456789", true)]
        [InlineData(WiFiSecurity.SecurityWEPOpen, "012345678g", false)]
        [InlineData(WiFiSecurity.SecurityWEPOpen, "abcdef", false)]
        [InlineData(WiFiSecurity.SecurityWPA2_AES, "eight ch", true)]
        [InlineData(WiFiSecurity.SecurityWPA_TKIP, "seven c", false)]
        [InlineData(WiFiSecurity.SecurityWPA2_TKIP, "caf\u00e9-secret", false)]
        [InlineData(WiFiSecurity.SecurityWPA_AES, "0123456789abcdef0123456789abcdef0123456789abcdef0123456789abcdef", true)]
        [InlineData(WiFiSecurity.SecurityWPA_AES, "0123456789abcdef0123456789abcdef0123456789abcdef0123456789abcdeg", false)]
        [InlineData(WiFiSecurity.SecurityWPA2_AES, "", false)]
        [InlineData(WiFiSecurity.SecurityWEPOpen, "", false)]
        public void Validatekey_AcceptsOnlyKeysThatFitTheSecurity(WiFiSecurity security, string key, bool valid)
        {
            Assert.Equal(valid, WiFiCommon.Validatekey(security, key));
        }

        [Fact]
        public void PickingByAddress_ValidatesTheHalfAndTellsEnterpriseNetworksApart()
        {
            // Hex digits match in either case; 001A2G fails on G, and 001A2 fails on its length of
            // five.
            Assert.True(WiFiCommon.ValidateMac(6, "001a2B"));
            Assert.False(WiFiCommon.ValidateMac(6, "001A2G"));
            Assert.False(WiFiCommon.ValidateMac(6, "001A2"));

            Assert.Equal(0, WiFiConnect.WiFi_ScanForAvailableNetworks());
            Network[] found = WiFiConnect.WiFi_GetNetworkList();
            Assert.Equal(new[] { "Corp" }, found.Where(WiFiCommon.isNetworkEnterprise).Select(n => n.SSID));
            // The hidden Attic network is found by its address, because its scanned SSID is empty.
            Assert.Equal("", found.Single(n => n.MAC == "00-1A-2B-01-02-03").SSID);
            // WPA2-PSK authentication with the CCMP cipher gives this text.
            Assert.Equal("WPA2-PSK (AES)", found.Single(n => n.SSID == "Home").Security);
        }

        [Fact]
        public void FavoritesList_IsTheStoredProfilesInOrderWithTheirFlags()
        {
            Favorite[] favorites = Favorite.GetList().Select(f => new Favorite(f)).ToArray();

            Assert.Equal(new[] { "Home", "Policy", "Corp", "Away" }, favorites.Select(f => f.Name));
            // Positions are the profiles' indices in file order.
            Assert.Equal(new[] { 0, 1, 2, 3 }, favorites.Select(f => f.WiFiPosition));
            Assert.Equal(new[] { false, true, false, false }, favorites.Select(f => f.IsGroupPolicy));
            Assert.Equal(new[] { false, false, true, false }, favorites.Select(f => f.IsEnterprise));
        }

        [Fact]
        public void ModifyingAClone_SavesTheChangeAndAnEmptyKeyKeepsTheStoredKey()
        {
            Favorite listed = GetFavorite("Home");
            // The clone is edited so that the listed favorite can be checked as unchanged
            // afterwards.
            Favorite copy = (Favorite)listed.Clone();
            copy.SSID = "Home5G";
            // An empty key tells WiFi_ModifyProfile to keep home-secret.
            copy.Key = "";
            copy.WiFiAutoConnect = WiFiConnectionMode.WlanAutoconnectModeManual;

            Assert.Equal("Home", listed.SSID);
            Assert.Equal(0, WiFiConnect.WiFi_ModifyProfile(copy.GetStructure(), copy.Name));

            Favorite saved = GetFavorite("Home");
            Assert.Equal("Home5G", saved.SSID);
            // Manual auto-connect shows as No.
            Assert.Equal("No", saved.AutoConnect);
            Assert.Equal("home-secret", saved.Key);
            Assert.Equal("Home", listed.SSID);
        }

        [Fact]
        public void ConnectingAFavorite_ConnectsOnlyWhenTheNetworkIsInRange()
        {
            // With networkExists false, Connect returns before any wireless call, so nothing
            // connects.
            WiFiCommon.Connect(GetFavorite("Home"), false, false);
            Assert.Null(ConnectedProfile());

            WiFiCommon.Connect(GetFavorite("Home"), false, true);
            Assert.Equal("Home", ConnectedProfile());
        }

        [Fact]
        public void Connect_KeepsAnEqualConnectionUnlessAskedToReconnect()
        {
            WiFiCommon.Connect(GetFavorite("Home"), false, true);
            Favorite wrongKey = GetFavorite("Home");
            wrongKey.Key = "wrong-secret";

            // Home is already connected and reconnect is false, so Connect returns early and the
            // wrong key is never tried.
            WiFiCommon.Connect(wrongKey, false, true);
            Assert.Equal("Home", ConnectedProfile());

            // Reconnecting stores the non-empty wrong key in the Home profile. That key then fails
            // to match the network's key, leaving no connection.
            WiFiCommon.Connect(wrongKey, true, true);
            Assert.Null(ConnectedProfile());
        }

        [Fact]
        public void ConnectToNetwork_NeedsTheRightKeyAndTheHiddenNetworksName()
        {
            // BSSIDINFRASTRUCTURE has the same value as WlanInterfaceInfrastructure, so it matches
            // the networks listed as infrastructure.
            WiFiType infra = WiFiType.BSSIDINFRASTRUCTURE;
            WiFiAuthentication wpa2 = WiFiAuthentication.WlanAuthAlgoWPAPSK;
            WiFiEncryption aes = WiFiEncryption.WlanCipherAlgoCCMP;

            // The connection call knows Attic by its real name, so the empty scanned SSID finds no
            // network.
            Assert.NotEqual(0, WiFiConnect.WiFi_ConnectToNetworkAsync("", infra, WiFiConnectionMode.TEMPORARY_PROFILE, wpa2, aes, "attic-secret", ""));
            Assert.NotEqual(0, WiFiConnect.WiFi_ConnectToNetworkAsync("Attic", infra, WiFiConnectionMode.TEMPORARY_PROFILE, wpa2, aes, "wrong-secret", "Attic"));
            Assert.Null(ConnectedProfile());

            // PROFILE adds an Attic profile with this key before connecting.
            Assert.Equal(0, WiFiConnect.WiFi_ConnectToNetworkAsync("Attic", infra, WiFiConnectionMode.PROFILE, wpa2, aes, "attic-secret", "Attic"));
            Assert.Equal("Attic", ConnectedProfile());
            Assert.Equal("attic-secret", GetFavorite("Attic").Key);

            Assert.Equal(0, WiFiConnect.WiFi_ConnectToNetworkAsync("Share", WiFiType.WlanInterfaceAdhoc, WiFiConnectionMode.TEMPORARY_PROFILE,
                WiFiAuthentication.WlanAuthAlgoOpen, WiFiEncryption.WlanCipherAlgoWEP, "abcde", "Share"));
            Assert.Equal("Share", ConnectedProfile());
            // TEMPORARY_PROFILE connected without storing a Share profile.
            Assert.DoesNotContain(Favorite.GetList(), f => f.name == "Share");
        }

        [Fact]
        public void ProfileChanges_MoveAndDeleteUserProfilesAndRefuseGroupPolicyOrUnknownOnes()
        {
            Assert.Equal(0, WiFiConnect.WiFi_SetProfilePosition("Home", 2));
            // Home is removed, leaving Policy, Corp and Away, and is then inserted at index 2.
            Assert.Equal(new[] { "Policy", "Corp", "Home", "Away" }, Favorite.GetList().Select(f => f.name));
            Assert.Equal(2, GetFavorite("Home").WiFiPosition);

            Assert.Equal(0, WiFiConnect.WiFi_DeleteProfile("Corp"));
            Assert.NotEqual(0, WiFiConnect.WiFi_DeleteProfile("Policy"));
            Assert.NotEqual(0, WiFiConnect.WiFi_SetProfilePosition("Policy", 2));
            Assert.NotEqual(0, WiFiConnect.WiFi_ModifyProfile(GetFavorite("Policy").GetStructure(), "Policy"));
            Assert.NotEqual(0, WiFiConnect.WiFi_DeleteProfile("Nowhere"));
            // Only the Corp deletion took effect; the four refusals changed nothing.
            Assert.Equal(new[] { "Policy", "Home", "Away" }, Favorite.GetList().Select(f => f.name));
        }
    }
}
