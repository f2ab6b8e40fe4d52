/*
 * Shows a warning window. It passes its message text block through
 * StringTable.ConvertTextBlockNewLines, scales for low resolutions and centers on its owner when
 * loaded.
 */
using System.Windows;
using WiFiCore;

namespace WiFi {

    public partial class WindowWarning : CoreWindow {

        public WindowWarning() {
            InitializeComponent();
            InitializeStrings();
            ScaleIfResolutionIsLow();
        }

        private void InitializeStrings() {
            StringTable.ConvertTextBlockNewLines(TextBlockNetworkSecuredWith);
        }

        private void OnLoaded(object sender, RoutedEventArgs e) {
            Tools.CenterRelativeToParent(this, this.Owner); 
        }

    }

}
