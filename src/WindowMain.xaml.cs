/*
 * Runs the main window. It scans when loaded and on request, and keeps the results in one
 * collection that the network list shows. It also opens the connection assistant and favorites
 * windows as modal children.
 */
using System.Windows;
using WiFiCore;

namespace WiFi
{
    /// <summary>
    /// Interaction logic for WindowMain.xaml
    /// </summary>
    public partial class WindowMain : MainCoreWindow
    {
        /// <summary>
        /// The same instance is bound to the list view and handed to the connection assistant.
        /// </summary>
        private NetworksCollection m_networks = new NetworksCollection();

        public WindowMain()
        {
            InitializeComponent();
            ListViewNetworks.ItemsSource = m_networks;
            // Runs after InitializeComponent, because it needs the window's content to exist.
            ScaleIfResolutionIsLow();
        }

        /// <summary>
        /// WindowRadar scans before it shows; the list is then refilled from what the scan found.
        /// </summary>
        private void Scan()
        {
            WindowRadar radar = new WindowRadar();
            radar.Owner = this;
            // ShowDialog blocks until the scan window closes, so the list is refilled only after
            // its scan.
            radar.ShowDialog();

            // Clearing first drops networks that the new scan no longer reports.
            m_networks.Clear();
            foreach (Network network in WiFiConnect.WiFi_GetNetworkList())
            {
                m_networks.Add(network);
            }
        }

        /// <summary>
        /// True when a network of the last scan has this SSID, type, authentication and encryption.
        /// </summary>
        public bool networkExists(string ssid, WiFiType type, WiFiAuthentication authentication, WiFiEncryption encryption)
        {
            // A hidden network is stored with an empty SSID, so it matches only an empty ssid.
            foreach (Network network in m_networks)
            {
                if (network.SSID == ssid && network.TypeAsEnum == type &&
                    network.Authentication == authentication && network.Encryption == encryption)
                    return true;
            }
            return false;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            Scan();
        }

        private void OnClickScan(object sender, RoutedEventArgs e)
        {
            Scan();
        }

        private void OnClickAssistant(object sender, RoutedEventArgs e)
        {
            WindowConnectionAssistant assistant = new WindowConnectionAssistant(m_networks);
            assistant.Owner = this;
            assistant.ShowDialog();
        }

        private void OnClickFavorites(object sender, RoutedEventArgs e)
        {
            WindowFavoritesView favorites = new WindowFavoritesView();
            favorites.Owner = this;
            favorites.ShowDialog();
        }
    }
}
