#pragma warning disable 618
using LorroNia;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace DrameTra.Forms.Loaders.SyncAfterTransactionsLoader
{
    public partial class SyncAfterTransactionsLoader : Window
    {
        /// <summary>
        /// Holds the latest non-empty status per key, so each tick can redraw every line even
        /// though a flash value is only available once.
        /// </summary>
        Dictionary<string, string> infoDictionary = new Dictionary<string, string>();
        /// <summary>
        /// A key's flag is set once it has any non-empty status; after that the key is never read
        /// again, so its first status is final.
        /// </summary>
        private bool clientsDataReceived = false;
        private bool itemsDataReceived = false;
        private bool itemImagesDataReceived = false;
        private bool sendDataToServerReceived = false;
        /// <summary>
        /// Replaced by every ResetVariablesAndElements call, so the Tick handler has to be attached
        /// after the reset in Window_Loaded.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer dispatcherTimer = null;

        public SyncAfterTransactionsLoader()
        {
            try
            {
                InitializeComponent();

                // Puts the window in its initial gray state before it is shown; Window_Loaded
                // resets it again.
                ResetVariablesAndElements();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void Window_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // Pulls keyboard focus back to this window whenever it loses it.
                this.Focus();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Maps a status string to icon, color and text on one line. "Success" or "No New Data"
        /// give a green check, any other non-empty text a red cross, and null or empty a gray
        /// clock. A success also sets the overall bar to that key's fixed step, 1 to 4, so the bar
        /// shows a step number, not a count: items succeeding while clients fails still shows 3.
        /// </summary>
        private void UpdateLine(string key, string value)
        {
            try
            {
                bool isSuccess = (value == "Success" || value == "No New Data");
                bool isFailure = (!isSuccess && !string.IsNullOrEmpty(value));

                Brush brush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF9E9E9E"));
                FontAwesome.WPF.FontAwesomeIcon icon = FontAwesome.WPF.FontAwesomeIcon.ClockOutline;

                if (isSuccess)
                {
                    icon = FontAwesome.WPF.FontAwesomeIcon.Check;
                    brush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF4CAF50"));
                }
                else if (isFailure)
                {
                    icon = FontAwesome.WPF.FontAwesomeIcon.Close;
                    brush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFF44336"));
                }

                // Keys other than these four leave the display unchanged.
                if (key == "sendDataToServerInfo")
                {
                    send_data_txtblck.Text = $"Send Data: {value}";
                    send_data_image.Icon = icon;
                    send_data_image.Foreground = brush;
                    if (isSuccess) overall_progress_bar.Value = 1;
                }

                if (key == "clientsSyncInfo")
                {
                    clients_txtblck.Text = $"Clients Data: {value}";
                    clients_image.Icon = icon;
                    clients_image.Foreground = brush;
                    if (isSuccess) overall_progress_bar.Value = 2;
                }

                if (key == "itemsSyncInfo")
                {
                    items_txtblck.Text = $"Items Data: {value}";
                    items_image.Icon = icon;
                    items_image.Foreground = brush;
                    if (isSuccess) overall_progress_bar.Value = 3;
                }

                if (key == "itemImagesSyncInfo")
                {
                    items_images_txtblck.Text = $"Items Images Data: {value}";
                    items_images_image.Icon = icon;
                    items_images_image.Foreground = brush;
                    // Only this line's success shows the completion text and close button,
                    // whatever the other three lines show.
                    if (isSuccess)
                    {
                        overall_progress_bar.Value = 4;
                        status_info_txtblck.Text = "Synchronization completed successfully!";
                        header_lbl.Content = "Sync Complete";
                        close_btn.Visibility = Visibility.Visible;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void ResetVariablesAndElements()
        {
            try
            {
                // A new timer is created on each reset, so any handler attached to the previous
                // one is no longer reachable through this field.
                dispatcherTimer = new System.Windows.Threading.DispatcherTimer();
                clientsDataReceived = false;
                itemsDataReceived = false;
                itemImagesDataReceived = false;
                sendDataToServerReceived = false;

                // Returns the window to its starting state: close button hidden, bar at 0, all
                // four lines gray clocks reading "Initializing...".
                close_btn.Visibility = Visibility.Collapsed;
                overall_progress_bar.Value = 0;
                header_lbl.Content = "Synchronizing Data...";
                status_info_txtblck.Text = "Please wait while data is being synchronized...";

                send_data_txtblck.Text = "Send Data: Initializing...";
                clients_txtblck.Text = "Clients Data: Initializing...";
                items_txtblck.Text = "Items Data: Initializing...";
                items_images_txtblck.Text = "Items Images Data: Initializing...";

                var grayBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF9E9E9E"));
                send_data_image.Icon = FontAwesome.WPF.FontAwesomeIcon.ClockOutline;
                send_data_image.Foreground = grayBrush;
                clients_image.Icon = FontAwesome.WPF.FontAwesomeIcon.ClockOutline;
                clients_image.Foreground = grayBrush;
                items_image.Icon = FontAwesome.WPF.FontAwesomeIcon.ClockOutline;
                items_image.Foreground = grayBrush;
                items_images_image.Icon = FontAwesome.WPF.FontAwesomeIcon.ClockOutline;
                items_images_image.Foreground = grayBrush;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                ResetVariablesAndElements();
                
                // With no connection nothing is polled; the lines are marked failed and the window
                // stays open until the user closes it.
                if (!Internet.IsConnectionToServerAvailable())
                {
                    HandleNoConnectionScenario();
                    return;
                }

                // Cleared first because Add throws on a key that is already present if Loaded runs
                // again.
                infoDictionary.Clear();
                // Any status the sync wrote before this window loaded is captured here; a null or
                // empty value is stored but skipped by the tick until ReadNewInfo replaces it.
                infoDictionary.Add("sendDataToServerInfo", Session.GetFlashVariable("sendDataToServerInfo"));
                infoDictionary.Add("clientsSyncInfo", Session.GetFlashVariable("clientsSyncInfo"));
                infoDictionary.Add("itemsSyncInfo", Session.GetFlashVariable("itemsSyncInfo"));
                infoDictionary.Add("itemImagesSyncInfo", Session.GetFlashVariable("itemImagesSyncInfo"));

                dispatcherTimer.Tick += new EventHandler(dispatcherTimer_Tick);
                // 500 ms: the arguments are days, hours, minutes, seconds and milliseconds.
                dispatcherTimer.Interval = new TimeSpan(0, 0, 0, 0, 500);
                dispatcherTimer.Start();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Each tick reads the pending keys, redraws, then closes the window once all four have a
        /// status.
        /// </summary>
        private async void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                // A flash is read once, so only a new, non-empty value replaces the one kept.
                void ReadNewInfo(string key)
                {
                    string value = Session.GetFlashVariable(key);
                    if (!string.IsNullOrEmpty(value)) infoDictionary[key] = value;
                }

                // Received keys are skipped, so a status already shown is never replaced by a
                // later value.
                if (!sendDataToServerReceived)
                {
                    ReadNewInfo("sendDataToServerInfo");
                }

                if (!clientsDataReceived)
                {
                    ReadNewInfo("clientsSyncInfo");
                }
                if (!itemsDataReceived)
                {
                    ReadNewInfo("itemsSyncInfo");
                }
                if (!itemImagesDataReceived)
                {
                    ReadNewInfo("itemImagesSyncInfo");
                }

                // Every non-empty entry is redrawn on each tick, including ones already received,
                // and any non-empty status, success or failure, marks its key received.
                foreach (var line in infoDictionary)
                {
                    if (!string.IsNullOrEmpty(line.Value))
                    {
                        UpdateLine(line.Key, line.Value);

                        if (line.Key == "sendDataToServerInfo")
                        {
                            sendDataToServerReceived = true;
                        }
                        else if (line.Key == "clientsSyncInfo")
                        {
                            clientsDataReceived = true;
                        }
                        else if (line.Key == "itemsSyncInfo")
                        {
                            itemsDataReceived = true;
                        }
                        else if (line.Key == "itemImagesSyncInfo")
                        {
                            itemImagesDataReceived = true;
                        }
                    }
                }

                // All four received, whatever their outcome: the timer stops first so no tick runs
                // during the delay, and the final state stays on screen for 250 ms before the
                // close.
                if (sendDataToServerReceived && clientsDataReceived && itemsDataReceived && itemImagesDataReceived)
                {
                    dispatcherTimer.Stop();
                    await Task.Delay(250);
                    this.Close();
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void close_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Closes the window whether the sync finished or failed.
                this.Close();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Marks all four lines as red failures through UpdateLine, which never moves the bar for a
        /// failure, so the bar is zeroed here explicitly. Focus goes to the now visible close
        /// button, since no timer is started on this path and nothing else closes the window.
        /// </summary>
        private void HandleNoConnectionScenario()
        {
            try
            {
                UpdateLine("sendDataToServerInfo", "No Connection to Server");
                UpdateLine("clientsSyncInfo", "No Connection to Server");
                UpdateLine("itemsSyncInfo", "No Connection to Server");
                UpdateLine("itemImagesSyncInfo", "No Connection to Server");

                header_lbl.Content = "Sync Failed - No Server Connection";
                status_info_txtblck.Text = "Unable to synchronize data. Please check your internet connection and try again.";

                close_btn.Visibility = Visibility.Visible;
                close_btn.Focus();

                overall_progress_bar.Value = 0;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Lets the user drag the window by this grid; DragMove throws if the left button
                // is no longer down, which the catch reports.
                DragMove();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }
    }
}
