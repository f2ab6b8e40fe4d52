/*
 * Holds the program's user-visible texts and turns the two-character \n escape in them into real
 * line breaks. The public fields serve XAML bindings and GetString serves code by key. The two
 * ConvertTextBlockNewLines overloads rewrite a text block's text or a column's header in place.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace WiFiCore
{
    /// <summary>
    /// The program's texts: the static ones that the XAML binds, and the ones that the code asks
    /// for by key. The two characters \n in a text stand for a line break.
    /// </summary>
    public static class StringTable
    {
        public static readonly string WindowFavoritesView = "Favorites";
        public static readonly string ButtonUp = "Up";
        public static readonly string ButtonDown = "Down";
        public static readonly string ButtonLocation = "Location";
        public static readonly string ButtonDeleteFavorite = "Delete";
        public static readonly string ButtonFavoriteProperties = "Properties";
        public static readonly string ButtonConnect = "Connect";
        public static readonly string ButtonClose = "Close";
        public static readonly string ColumnFavoriteName = "Favorite name";
        public static readonly string ColumnNetworkName = "Network name";
        public static readonly string ColumnNetworkType = "Network type";
        public static readonly string ColumnAutoConnect = "Auto-connect";

        /// <summary>
        /// Keys are matched case-sensitively by the default string comparer, so "retry" does not
        /// find "Retry".
        /// </summary>
        private static readonly Dictionary<string, string> strings = new Dictionary<string, string>
        {
            { "ApplicationName", "WiFi" },
            { "Retry", "Retry" },
            { "Asistent_step1", "Several access points start with this address. Enter the last six characters of the access point address." },
            { "AlreadyConnectedSimilarNetwork", "You are already connected to this network." },
            { "SSIDEmpty", "Enter a valid network name (SSID)." },
            { "ErrorFavoriteModify", "The favorite could not be changed." },
            { "Shared", "Shared" },
            { "FirstSelectNetwork", "First select a network." },
            { "NoWritePermission", "This favorite is set by group policy and cannot be changed." },
            { "NoChangePermission", "This favorite is set by group policy and cannot be moved." },
            { "ConfirmDeleteFavorite", "Do you want to delete the selected favorite?" },
            { "DeleteFavorite", "Delete favorite" }
        };

        public static string GetString(string key)
        {
            // The indexer throws KeyNotFoundException for a key that is not in the table, rather
            // than returning null.
            return strings[key];
        }

        public static void ConvertTextBlockNewLines(TextBlock textBlock)
        {
            // The pattern is a backslash followed by n, so a text like Line\nTwo becomes two
            // lines; a text with no such pair is set back unchanged.
            textBlock.Text = textBlock.Text.Replace("\\n", "\n");
        }

        public static void ConvertTextBlockNewLines(GridViewColumn column)
        {
            // A header that is not a string, such as an element, gives null here and is left
            // untouched.
            string header = column.Header as string;
            if (header != null)
                column.Header = header.Replace("\\n", "\n");
        }
    }
}
