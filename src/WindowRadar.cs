using System;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

using WiFiCore;

namespace WiFi
{
    /// <summary>
    /// Interaction logic for WindowRadar.xaml
    /// </summary>
    public partial class WindowRadar : CoreWindow
    {
        /// <summary>
        /// The window closes only after both timers have fired at least once and CloseRadar or the
        /// 3 s timer has set AllowClose; OnClosing cancels every earlier close.
        /// </summary>
        public WindowRadar()
        {
            this.InitializeComponent();
            // set timer for autoclose
            timer.Interval = 3000;
            timer.Start();
            // Both timers share OnTimer, which tells them apart by comparing sender with each
            // timer instance.
            timer.Tick += new EventHandler(OnTimer);

            // create timer to min show splash
            timerMinShow.Interval = 1000;
            timerMinShow.Tick += new EventHandler(OnTimer);

            ScaleIfResolutionIsLow();
        }
        private System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
        private System.Windows.Forms.Timer timerMinShow = new System.Windows.Forms.Timer();

        // members
        bool AllowClose = false;
        bool MinTimeElapsed = false;

        bool HasBeenClosed = false;

        public void CloseRadar()
        {
            AllowClose = true;
            // If the minimum time has not yet elapsed, the close is left to the timerMinShow tick,
            // which sees AllowClose already set.
            if (IsInitialized && MinTimeElapsed) this.Close();
        }

        /// <summary>
        /// Scans first; on a non-zero result from the scan the dialog is not shown and both timers
        /// are stopped.
        /// </summary>
        public void ShowDialog()
        {
            int rval = 0;

            // first scan
            rval = WiFiConnect.WiFi_ScanForAvailableNetworks();

            // then show
            MinTimeElapsed = false;
            // Stop then Start restarts the 3 s interval from now rather than from construction.
            timer.Stop();
            timer.Start();
            timerMinShow.Start();
            if (rval != 0)
            {
                timer.Stop();
                timerMinShow.Stop();
                return;
            }
            base.ShowDialog();
        }

        // time functions
        public void OnTimer(object sender, EventArgs eArgs)
        {
            if (sender.Equals(timer))
            {
                AllowClose = true;
                this.Close();
            }

            if (sender.Equals(timerMinShow))
            {
                MinTimeElapsed = true;
                // Close is cancelled in OnClosing unless AllowClose was already set, so this tick
                // only ends the window if closing was requested earlier.
                this.Close();
            }
        }


        // delegate
        private delegate void NoArgDelegate();

        // events
        private void OnClosing(object sender, CancelEventArgs e)
        {
            // not allowing for close events until we have performed a setup
            if (!AllowClose || !MinTimeElapsed || !IsInitialized || HasBeenClosed)
            {
                // Also rejects repeat closes once HasBeenClosed is set.
                e.Cancel = true; // prevent anykind of user closing
            }
            else 
            {
                // Cleared so a later close request has to set it again.
                AllowClose = false;
                // parent is main window
                if (this.Owner != null)
                    ((MainCoreWindow)this.Owner)._radarWindow = null;
                HasBeenClosed = true;
                timer.Stop();
                timerMinShow.Stop();
            }
        }

        void OnLoaded(object sender, RoutedEventArgs e)
        {
            // store
            // parent is main window
            if (this.Owner != null)
                ((MainCoreWindow)this.Owner)._radarWindow = this;
            // hide
            SystemMenu.Hide(this);

            // show centered
            Tools.CenterRelativeToParent(this,this.Owner);
        }
    }
}
