using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace WiFiCore
{
    /// <summary>
    /// Base of the program's windows.
    /// </summary>
    public class CoreWindow : Window
    {
        /// <summary>
        /// Scales the content down until the window fits the screen's work area; a window that
        /// fits is left alone. A window sized to its content is measured first.
        /// </summary>
        public void ScaleIfResolutionIsLow()
        {
            FrameworkElement content = Content as FrameworkElement;
            if (content == null)
                return;

            Size size = new Size(Width, Height);
            if (Double.IsNaN(Width) || Double.IsNaN(Height))
            {
                content.Measure(new Size(Double.PositiveInfinity, Double.PositiveInfinity));
                size = content.DesiredSize;
            }
            Rect workArea = SystemParameters.WorkArea;
            double scale = Math.Min(workArea.Width / size.Width, workArea.Height / size.Height);
            if (scale >= 1)
                return;

            content.LayoutTransform = new ScaleTransform(scale, scale);
            if (!Double.IsNaN(Width))
                Width = Width * scale;
            if (!Double.IsNaN(Height))
                Height = Height * scale;
        }
    }

    /// <summary>
    /// Base of the main window; _radarWindow holds the scan window while it is shown.
    /// </summary>
    public class MainCoreWindow : CoreWindow
    {
        public Window _radarWindow;
    }

    public class FocusTextBox : TextBox
    {
    }

    public class CoreCheckBox : CheckBox
    {
    }
}
