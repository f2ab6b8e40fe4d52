using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;

namespace WiFiCore
{
    public static class Tools
    {
        /// <summary>
        /// Centres the window over its owner, or on the screen's work area when it has none.
        /// </summary>
        public static void CenterRelativeToParent(Window window, Window owner)
        {
            Rect area = owner == null
                ? SystemParameters.WorkArea
                : new Rect(owner.Left, owner.Top, owner.ActualWidth, owner.ActualHeight);
            window.Left = area.Left + (area.Width - window.ActualWidth) / 2;
            window.Top = area.Top + (area.Height - window.ActualHeight) / 2;
        }

        /// <summary>
        /// Lets the dispatcher run its pending render work, so that the visual is painted now.
        /// </summary>
        public static void RefreshVisual(Visual visual)
        {
            if (visual == null)
                return;
            visual.Dispatcher.Invoke(DispatcherPriority.Render, new Action(delegate { }));
        }
    }

    public static class SystemMenu
    {
        private const int GWL_STYLE = -16;
        private const int WS_SYSMENU = 0x80000;

        [DllImport("user32.dll")]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        /// <summary>
        /// Removes the window's system menu: its title-bar icon and close box.
        /// </summary>
        public static void Hide(Window window)
        {
            IntPtr hwnd = new WindowInteropHelper(window).Handle;
            SetWindowLong(hwnd, GWL_STYLE, GetWindowLong(hwnd, GWL_STYLE) & ~WS_SYSMENU);
        }
    }

    public static class MessageBoxEx
    {
        /// <summary>
        /// Shows a message box over the active window.
        /// </summary>
        public static MessageBoxResult Show(string text, string caption,
            MessageBoxButton buttons = MessageBoxButton.OK, MessageBoxImage image = MessageBoxImage.None)
        {
            foreach (Window window in Application.Current.Windows)
            {
                if (window.IsActive)
                    return MessageBox.Show(window, text, caption, buttons, image);
            }
            return MessageBox.Show(text, caption, buttons, image);
        }
    }
}
