/*
 * Shows a draggable wait window whose description callers can replace and whose title shows a
 * seconds count read from EVBEVEL.UILoader. Once the window loads, a 0.1-second DispatcherTimer
 * pumps UI events through EVBEVEL.UILoader.DoEvents and refreshes the title. If a caller sets the
 * dialogue flag, the window refuses to close. Otherwise closing detaches the timer handler and
 * gives focus back to the owner. Each event handler logs any exception through LorroNia.Log and
 * shows it in a POSSPRO_Notifications message box.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Reflection;
using Microsoft.Win32;
using System.IO.Ports;
using System.Windows.Threading;

namespace DrameTra.Forms.Loaders
{
    /// <summary>
    /// Interaction logic for Loader.xaml
    /// </summary>
    public partial class Loader : Window
    {
        /// <summary>
        /// Set to the moment the constructor runs.
        /// </summary>
        private DateTime _openTime = new DateTime();
        /// <summary>
        /// Drives the periodic title refresh; it is started in Window_Loaded, not in the
        /// constructor.
        /// </summary>
        private DispatcherTimer displayTimer = new DispatcherTimer();
        /// <summary>
        /// While true, Window_Closing cancels every close attempt.
        /// </summary>
        private Boolean dialogue = false;

        public Loader()
        {
            InitializeComponent();
            _openTime = DateTime.Now;
            description_lbl.Content = EVBEVEL.UILoader.loader_description;
        }

        /// <summary>
        /// DoEvents runs after the label is set so the new text can be drawn even while the caller
        /// keeps the UI thread busy.
        /// </summary>
        public void SetDescription(String text)
        {
            description_lbl.Content = text;
            EVBEVEL.UILoader.DoEvents();
        }

        /// <summary>
        /// Pass true to keep the window open against close requests, and false to let it close
        /// again.
        /// </summary>
        public void SetDialogue(Boolean d)
        {
            dialogue = d;
        }

        #region "MAIN WINDOW EVENTS"

        /// <summary>
        /// Asks for focus again whenever the window loses it.
        /// </summary>
        private void Window_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                this.Focus();
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Lets the user move the window by pressing the left button on the stack panel.
        /// </summary>
        private void StackPanel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                DragMove();
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                displayTimer.Interval = TimeSpan.FromSeconds(0.1);
                displayTimer.Tick += new EventHandler(this.displayTimer_Tick);
                displayTimer.Start();
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void displayTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                EVBEVEL.UILoader.DoEvents();
                // Only values strictly between 0 and 3600 change the title; 45 gives "Please Wait
                // ... 45 Seconds ...", while 0 or 3600 keep the previous text.
                if (EVBEVEL.UILoader.timeToShow > 0 && EVBEVEL.UILoader.timeToShow < 3600)
                {
                    title_lbl.Content = "Please Wait ... " + Convert.ToInt64(EVBEVEL.UILoader.timeToShow).ToString() + " Seconds ...";
                }
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                if (dialogue)
                {
                    e.Cancel = true;
                }
                else
                {
                    // A new delegate for the same method and instance compares equal, so this
                    // removes the handler added in Window_Loaded.
                    displayTimer.Tick -= new EventHandler(displayTimer_Tick);
                    // Owner is null when the window was shown without one.
                    if (Owner != null)
                    {
                        Owner.Focus();
                    }
                }
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        #endregion
    }

}
