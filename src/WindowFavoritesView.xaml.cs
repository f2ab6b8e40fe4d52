/*
 * Shows the stored Wi-Fi favorites in a list and lets the user reorder, modify, delete or connect
 * to them, or run an external location tool for one. Favorite.GetList supplies the entries, and
 * UpdateFavoritesList copies them into the FavoritesCollection behind ListViewFavorites. Each
 * change is written through WiFiConnect or a child dialog, after which the list is reloaded and
 * the selection is restored by favorite name, falling back to the old index. Group-policy entries
 * are refused for every change, and enterprise entries are also refused for modify and connect.
 * Button enabled states follow the item count and the selected index, and focus goes to Close
 * whenever the list is empty.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WiFiCore;

namespace WiFi
{
    /// <summary>
    /// Interaction logic for WindowFavoritesView.xaml
    /// </summary>
    public partial class WindowFavoritesView : CoreWindow
    {
        /// <summary>
        /// Row index where the last left press on a list item landed, or -1 before any press;
        /// OnMouseEnter restores the selection to it while the button is held.
        /// </summary>
        private int DragOriginItem = -1;
        public WindowFavoritesView()
            : base()
        {
            InitializeComponent();
            InitializeStrings();
            // Later code casts ListViewFavorites.ItemsSource to FavoritesCollection, so the list
            // must take its items from this collection before UpdateFavoritesList fills it on the
            // next line.
            DataContext = new FavoritesCollection();
            UpdateFavoritesList();
            // With favorites present the first row is selected; with none, the action buttons are
            // disabled and focus goes to Close, matching the empty branch of UpdateFavoritesList.
            if (ListViewFavorites.Items.Count > 0)
            {
                ListViewFavorites.SelectedIndex = 0;
            }
            else
            {
                ButtonLocation.IsEnabled = false;
                ButtonDelete.IsEnabled = false;
                ButtonModify.IsEnabled = false;
                ButtonConnect.IsEnabled = false;
                ButtonClose.Focus();
            }
            ScaleIfResolutionIsLow();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Selects the first row if nothing is selected, then sets the arrow and action buttons
            // for that row.
            UpdateButtonsStates();
            Tools.CenterRelativeToParent(this, Owner);
        }

        private void InitializeStrings()
        {
            StringTable.ConvertTextBlockNewLines(GridViewColumnHeaderFavoriteName);
            StringTable.ConvertTextBlockNewLines(GridViewColumnHeaderNetworkName);
            StringTable.ConvertTextBlockNewLines(GridViewColumnHeaderNetworkType);
            StringTable.ConvertTextBlockNewLines(GridViewColumnHeaderAutoConnect);
        }

        #region event handlers
        private void OnClickClose(object sender, RoutedEventArgs e)
        {
            // The window is hidden and repainted before Close is called.
            Visibility = System.Windows.Visibility.Hidden;
            Tools.RefreshVisual(this);
            Close();
        }

        private void OnClickModify(object sender, RoutedEventArgs e)
        {
            if (ListViewFavorites.SelectedIndex < 0)
            {
                MessageBoxEx.Show(StringTable.GetString("FirstSelectNetwork"), StringTable.GetString("ApplicationName"), MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            else
            {
                Favorite favorite = (Favorite)ListViewFavorites.SelectedItem;
                // Group-policy and enterprise favorites stop here with a message or warning
                // window, and no dialog is opened for them.
                if (PrepareModifyFavorite(favorite))
                {
                    Favorite favoriteCopy = (Favorite)favorite.Clone();
                    // The dialog receives the clone rather than the object shown in the row.
                    WindowFavoriteModify windowModifyFavorite = new WindowFavoriteModify(favoriteCopy);
                    windowModifyFavorite.Owner = this;
                    windowModifyFavorite.ShowDialog();
                    // The list is reloaded from the stored favorites after the dialog closes,
                    // whatever the dialog did, so the rows show any saved change.
                    UpdateFavoritesList();
                    Tools.RefreshVisual(this);
                    Tools.RefreshVisual(Owner);
                }
            }
        }

        /// <summary>
        /// Returns true only when the favorite may be edited or used to connect: group-policy
        /// entries get a no-permission message and enterprise entries get a warning window, and
        /// both return false. OnClickModify and OnClickConnect both gate on this result.
        /// </summary>
        private bool PrepareModifyFavorite(Favorite favorite)
        {
            if (favorite.IsGroupPolicy)
            {
                MessageBoxEx.Show(StringTable.GetString("NoWritePermission"), StringTable.GetString("ApplicationName"));
                return false;
            }
            else
            {
                if (favorite.IsEnterprise)
                {
                    WindowWarning windowWarning = new WindowWarning();
                    windowWarning.Owner = this;
                    windowWarning.ShowDialog();
                    Tools.RefreshVisual(this);
                    return false;
                }
                return true;
            }
        }

        private void OnSelectionChangedFavorites(object sender, SelectionChangedEventArgs e)
        {
            // Focus moves rightwards from an arrow button that is being disabled, so focus is not
            // left on a disabled button.
            TraversalRequest tRequest = new TraversalRequest(FocusNavigationDirection.Right);
            int indexListView = ListViewFavorites.SelectedIndex;
            int countListView = ListViewFavorites.Items.Count - 1;
            // With five rows, index 4 gives countListView 4, so Down is disabled and Up enabled;
            // index 0 disables Up; index -1 disables both without moving focus.
            if (indexListView < countListView && indexListView != -1)
            {
                ButtonArrowDown.IsEnabled = true;
            }
            else
            {
                ButtonArrowDown.IsEnabled = false;
                if (indexListView != -1)
                {
                    ButtonArrowDown.MoveFocus(tRequest);
                }
            }
            if (indexListView > 0)
            {
                ButtonArrowUp.IsEnabled = true;
            }
            else
            {
                ButtonArrowUp.IsEnabled = false;
                if (indexListView != -1)
                {
                    ButtonArrowUp.MoveFocus(tRequest);
                }
            }

            if (ListViewFavorites.SelectedItem != null)
            {
                ListViewFavorites.ScrollIntoView(ListViewFavorites.SelectedItem);
            }
        }

        /// <summary>
        /// Shared by both arrow buttons; the sender tells the direction. The selected favorite
        /// swaps positions with its neighbour in that direction.
        /// </summary>
        private void OnClickArrow(object sender, RoutedEventArgs e)
        {
            if (ListViewFavorites.SelectedItem == null)
            {
                return;
            }
            // Group-policy favorites cannot be moved, so the click only shows a message.
            if (((Favorite)ListViewFavorites.SelectedItem).IsGroupPolicy)
            {
                MessageBoxEx.Show(StringTable.GetString("NoChangePermission"), StringTable.GetString("ApplicationName"));
                return;
            }
            string favoriteName = ((Favorite)ListViewFavorites.SelectedItem).Name;
            Favorite otherFavorite = null;
            try
            {
                if ((Button)sender == ButtonArrowDown)
                {
                    // Down does nothing on the last row: with three rows, index 2 is greater than
                    // 1 and the handler returns.
                    if (ListViewFavorites.SelectedIndex > ListViewFavorites.Items.Count - 2)
                    {
                        return;
                    }
                    otherFavorite = ((FavoritesCollection)ListViewFavorites.ItemsSource)[ListViewFavorites.SelectedIndex + 1];
                }
                else // ButtonArrowUp
                {
                    // Up does nothing on the first row.
                    if (ListViewFavorites.SelectedIndex < 1)
                    {
                        return;
                    }
                    otherFavorite = ((FavoritesCollection)ListViewFavorites.ItemsSource)[ListViewFavorites.SelectedIndex - 1];
                }



            }
            catch (ArgumentOutOfRangeException)
            {
                // An index outside the collection ends the handler without any change.
                return;
            }

            // The move is done by giving the selected profile the neighbour's stored position, and
            // the list is rebuilt in the new order. Selection is then found again
            // by name rather than by adding or subtracting one, because the index of the moved
            // item changes. A nonzero result leaves the selection where it was.
            int result = WiFiConnect.WiFi_SetProfilePosition(favoriteName, otherFavorite.WiFiPosition);
            if (result == 0)
            {
                UpdateFavoritesList();
                ListViewFavorites.SelectedIndex = GetIndexOf(favoriteName);
            }
        }

        private void OnClickDelete(object sender, RoutedEventArgs e)
        {
            int nListView = ListViewFavorites.SelectedIndex;
            if (nListView < 0)
            {
                MessageBoxEx.Show(StringTable.GetString("FirstSelectNetwork"), StringTable.GetString("ApplicationName"), MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            else
            {
                // Deletion happens only after the user answers Yes; any other answer leaves the
                // list untouched.
                MessageBoxResult Result = MessageBoxEx.Show(StringTable.GetString("ConfirmDeleteFavorite"), StringTable.GetString("DeleteFavorite"), MessageBoxButton.YesNo);
                Tools.RefreshVisual(this);

                if (Result == MessageBoxResult.Yes)
                {
                    // The profile is deleted by the name of the selected row, read from the
                    // collection before it is rebuilt.
                    WiFiConnect.WiFi_DeleteProfile(GetNameAt(nListView));
                    // Deleting the last row moves the selection back one row. If the list becomes
                    // empty, the index becomes -1 and nothing is selected. The count is read before
                    // the list is rebuilt, which then keeps the selection at that index.
                    if (nListView >= ListViewFavorites.Items.Count - 1)
                    {
                        nListView--;
                    }
                    // With three rows, deleting row 2 selects row 1, which keeps its name after
                    // the rebuild. Deleting row 0 keeps index 0; the deleted name is then not
                    // found, so UpdateFavoritesList falls back to index 0, which now holds the
                    // former row 1.
                    ListViewFavorites.SelectedIndex = nListView;
                    UpdateFavoritesList();
                    ButtonDelete.Focus();

                    // An empty list leaves nothing to act on, so the action buttons are disabled
                    // and focus goes to Close.
                    if (ListViewFavorites.Items.Count == 0)
                    {
                        ButtonDelete.IsEnabled = false;
                        ButtonModify.IsEnabled = false;
                        ButtonLocation.IsEnabled = false;
                        ButtonConnect.IsEnabled = false;
                        ButtonClose.Focus();
                    }
                }
            }
        }

        private void OnClickConnect(object sender, RoutedEventArgs e)
        {
            int index = ListViewFavorites.SelectedIndex;
            if (index < 0)
            {
                MessageBoxEx.Show(StringTable.GetString("FirstSelectNetwork"), StringTable.GetString("ApplicationName"), MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            else
            {
                // The favorite is read from the bound collection at the selected index.
                Favorite favorite = ((FavoritesCollection)ListViewFavorites.ItemsSource)[index];
                if (PrepareModifyFavorite(favorite))
                {
                    // Owner must be a WindowMain, as the cast here requires; its networkExists
                    // answer for this SSID, network type, authentication and encryption is passed
                    // to WiFiCommon.Connect.
                    bool networkExists = ((WindowMain)Owner).networkExists(favorite.SSID, favorite.WiFiNetworkType, favorite.WiFiAuthentication, favorite.WiFiEncryption);
                    WiFiCommon.Connect(favorite, false, networkExists);
                    // The window closes after the connect request is made.
                    Close();
                }
            }
        }
        #endregion event handlers
        #region methods
        /// <summary>
        /// Sets every button from the current list: with rows present, it selects row 0 if nothing
        /// is selected and sets the arrows as OnSelectionChangedFavorites does; with no rows, all
        /// action and arrow buttons are disabled and focus goes to Close.
        /// </summary>
        public void UpdateButtonsStates()
        {
            TraversalRequest tRequest = new TraversalRequest(FocusNavigationDirection.Right);
            if (ListViewFavorites.Items.Count > 0)
            {
                int nListView = ListViewFavorites.SelectedIndex;
                if (nListView < 0)
                {
                    nListView = 0;
                    ListViewFavorites.SelectedIndex = 0;
                }
                int countListView = ListViewFavorites.Items.Count - 1;

                if (nListView < countListView)
                {
                    ButtonArrowDown.IsEnabled = true;
                }
                else
                {
                    ButtonArrowDown.IsEnabled = false;
                    if (nListView != -1)
                    {
                        ButtonArrowDown.MoveFocus(tRequest);
                    }
                }
                if (nListView > 0)
                {
                    ButtonArrowUp.IsEnabled = true;
                }
                else
                {
                    ButtonArrowUp.IsEnabled = false;
                    if (nListView != -1)
                    {
                        ButtonArrowUp.MoveFocus(tRequest);
                    }
                }


                ButtonConnect.IsEnabled = true;
                ButtonDelete.IsEnabled = true;
                ButtonModify.IsEnabled = true;
                ButtonLocation.IsEnabled = true;
            }
            else
            {
                ButtonArrowDown.IsEnabled = false;
                ButtonArrowUp.IsEnabled = false;
                ButtonDelete.IsEnabled = false;
                ButtonModify.IsEnabled = false;
                ButtonLocation.IsEnabled = false;
                ButtonConnect.IsEnabled = false;
                ButtonClose.Focus();
            }
        }


        /// <summary>
        /// Returns the name at the given row, or an empty string when the collection is empty or
        /// the index is past its end.
        /// </summary>
        private string GetNameAt(int favoriteIndex)
        {
            FavoritesCollection collection = (FavoritesCollection)ListViewFavorites.ItemsSource;
            if ((collection.Count == 0) || (favoriteIndex > collection.Count - 1))
            {
                return "";
            }
            else
            {
                return collection[favoriteIndex].Name;
            }
        }

        /// <summary>
        /// Linear search returning the first row whose name matches, or -1 when none does; callers
        /// use it to find a favorite again after the list is rebuilt.
        /// </summary>
        private int GetIndexOf(string favoriteName)
        {

            FavoritesCollection cFavorites = (FavoritesCollection)ListViewFavorites.ItemsSource;
            for (int index = 0; index < cFavorites.Count; index++)
            {
                if (cFavorites[index].Name == favoriteName)
                {
                    return index;
                }
            }
            return -1;
        }

        private void OnClickLocation(object sender, RoutedEventArgs e)
        {
            if (ListViewFavorites.SelectedIndex < 0)
            {
                MessageBoxEx.Show(StringTable.GetString("FirstSelectNetwork"), StringTable.GetString("ApplicationName"), MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            else
            {
                Favorite favorite = (Favorite)ListViewFavorites.SelectedItem;
                // The SSID is quoted so that an SSID with spaces, quotes or backslashes reaches
                // the program as one argument.
                Execute("WiFiLocation", QuoteArgument(favorite.SSID));
            }
        }

        /// <summary>
        /// Wraps a value in quotes so that it is passed to an external program as a single argument.
        /// </summary>
        /// <param name="argument">The value to be passed.</param>
        /// <returns>The quoted value, or null if the value is null.</returns>
        private static string QuoteArgument(string argument)
        {
            if (argument == null)
            {
                return null;
            }
            // Backslashes are counted rather than copied straight away, because how many to write
            // depends on the character that follows them.
            StringBuilder quoted = new StringBuilder("\"");
            int backslashes = 0;
            foreach (char character in argument)
            {
                if (character == '\\')
                {
                    backslashes++;
                    continue;
                }
                // Backslashes before a quote are doubled and one more escapes the quote; before
                // any other character they are written unchanged. For a\"b the output is quote, a,
                // three backslashes, quote, b, quote.
                quoted.Append('\\', character == '"' ? backslashes * 2 + 1 : backslashes);
                quoted.Append(character);
                backslashes = 0;
            }
            // Trailing backslashes are doubled so that the closing quote is not escaped: ab\
            // becomes "ab\\".
            quoted.Append('\\', backslashes * 2);
            return quoted.Append('"').ToString();
        }

        /// <summary>
        /// Executes an external program with the specified arguments. Be sure to escape the arg with quotes if it consists of more than one word.
        /// </summary>
        /// <param name="exeName">Name of the external program</param>
        /// <param name="args">Arguments to be passed to the program.</param>
        /// <returns>The return code from the external application.</returns>
        /// 
        private int Execute(string exeName, string args)
        {
            // Stays -1 when the process cannot be started or any step throws, because the catch
            // below swallows the exception.
            int ReturnCode = -1;
            try
            {
                using (Process process = new Process())  // create the process object
                {
                    process.StartInfo = new ProcessStartInfo(exeName, args); // create the start info
                    process.StartInfo.WorkingDirectory = Path.GetDirectoryName(exeName);
                    process.StartInfo.ErrorDialog = false;
                    process.StartInfo.UseShellExecute = true;
                    process.StartInfo.CreateNoWindow = true;     // no need to create a window
                    process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;           // and make it hidden
                    process.Start();                             // start the process
                    // The call blocks until the external program exits, so the exit code can be
                    // read.
                    process.WaitForExit();                       // wait for it to finish
                    ReturnCode = process.ExitCode;               // and retreive the return code
                }
            }
            catch (Exception)
            {
                // Most probably the External Program is Not found
            }
            return ReturnCode;
        }

        /// <summary>
        /// Reloads all favorites into the bound collection, restores the selection and scroll
        /// position, and sets the action buttons by whether any favorites exist.
        /// </summary>
        public void UpdateFavoritesList()
        {
            // The selected name and index are saved before the collection is cleared, because
            // clearing loses the selection.
            string favoriteName = "";
            if (ListViewFavorites.SelectedIndex >= 0)
            {
                favoriteName = ((Favorite)ListViewFavorites.SelectedItem).Name;
            }
            int lastSelectedIndex = ListViewFavorites.SelectedIndex;

            FavoriteStructure[] lFavorites = Favorite.GetList();
            ((FavoritesCollection)ListViewFavorites.ItemsSource).Clear();
            foreach (FavoriteStructure favorite in lFavorites)
            {
                ((FavoritesCollection)ListViewFavorites.ItemsSource).Add(new Favorite(favorite));
            }

            // The favorite is found again by name first, so a moved entry stays selected at its
            // new position.
            ListViewFavorites.SelectedIndex = GetIndexOf(favoriteName);
            if (ListViewFavorites.SelectedIndex < 0)
            {
                //might happen when a favorite was deleted but not saved , thus the selected favorite is no longer in the list
                ListViewFavorites.SelectedIndex = lastSelectedIndex;
            }
            int nSelectedIndex = ListViewFavorites.SelectedIndex;
            if (ListViewFavorites.Items.Count > 0)
            {
                int ndx = 0;
                if ((ListViewFavorites.SelectedIndex >= 0) && (ListViewFavorites.SelectedIndex < ListViewFavorites.Items.Count))
                {
                    ndx = ListViewFavorites.SelectedIndex;
                }
                // A selection within the last ten rows scrolls the row ten from the end into view,
                // or row 0 for shorter lists, then reasserts the selection. With 25 rows, index 20
                // exceeds 14 and row 15 is scrolled to; index 5 scrolls to row 5; with 8 rows,
                // Max(-2, 0) gives row 0.
                if (ndx > ListViewFavorites.Items.Count - 1 - 10)
                {
                    ListViewFavorites.ScrollIntoView(ListViewFavorites.Items.GetItemAt(Math.Max(ListViewFavorites.Items.Count - 10, 0)));
                    ListViewFavorites.SelectedIndex = nSelectedIndex;
                }
                else
                {
                    ListViewFavorites.ScrollIntoView(ListViewFavorites.Items.GetItemAt(ndx));
                }
                ButtonLocation.IsEnabled = true;
                ButtonModify.IsEnabled = true;
                ButtonDelete.IsEnabled = true;
                ButtonConnect.IsEnabled = true;
            }
            else
            {
                ButtonLocation.IsEnabled = false;
                ButtonModify.IsEnabled = false;
                ButtonDelete.IsEnabled = false;
                ButtonConnect.IsEnabled = false;
                ButtonClose.Focus();
            }
            // A final scroll makes sure the selected row itself is visible after the positioning
            // above.
            if (ListViewFavorites.SelectedItem != null)
            {
                ListViewFavorites.ScrollIntoView(ListViewFavorites.SelectedItem);
            }

        }
        /// <summary>
        /// A left double-click on a row behaves like the Modify button.
        /// </summary>
        private void OnDoubleClickListViewItem(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                this.OnClickModify(sender, e);
            }
        }
        /// <summary>
        /// Finds the pressed row by comparing the sender with each row's container, selects it and
        /// records it as the drag origin. If no container matches, the loop ends with the index
        /// equal to the item count.
        /// </summary>
        private void OnPreviewMouseDownListViewItem(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                int i = 0;//determine the clicked index
                for (; i < ListViewFavorites.Items.Count; i++)
                {
                    if ((ListViewItem)sender == (ListViewItem)(ListViewFavorites.ItemContainerGenerator.ContainerFromIndex(i)))
                    {
                        break;
                    }
                }

                ListViewFavorites.SelectedIndex = i;
                DragOriginItem = ListViewFavorites.SelectedIndex;
            }
        }

        /// <summary>
        /// While the left button stays down, entering another element puts the selection back on
        /// the row where the press began, so dragging does not change the selection. Before any
        /// press, DragOriginItem is -1 and this clears the selection.
        /// </summary>
        private void OnMouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
            {
                ListViewFavorites.SelectedIndex = DragOriginItem;
            }
        }
        #endregion methods
        /// <summary>
        /// Returns the first stored favorite whose SSID, network type, authentication and
        /// encryption all equal the given network's, or null when none matches.
        /// </summary>
        public static FavoriteStructure FavoriteExistsForNetwork(Network network)
        {
            String ssid;
            String bssid = "";
            byte phyType;
            WiFiConnectionState state;
            IntPtr pHandle;
            WiFiType netType;
            WiFiAuthentication auth;
            WiFiEncryption enc;
            WiFiConnect.WiFi_GetConnectionInformationEx(out state, out ssid, out phyType, out bssid, out pHandle, out netType, out auth, out enc);

            FavoriteStructure[] favorites = Favorite.GetList();

            foreach (FavoriteStructure favorite in favorites)
            {
                if ((favorite.ssid == network.SSID)
                    && (favorite.networkType == network.TypeAsEnum)
                    && (favorite.authentication == network.Authentication)
                    && (favorite.encryption == network.Encryption))
                {
                    return favorite;
                }
            }
            return null;
        }
    }
}
