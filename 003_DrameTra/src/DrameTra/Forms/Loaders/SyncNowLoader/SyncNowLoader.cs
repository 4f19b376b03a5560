/*
 * Shows the progress of a data sync across six stages: send data, basic information, clients,
 * items, item images and company logo. It takes updates from two sources: progress events raised
 * by ZALTEVIK.SyncAPI and run on the UI thread, and a one-second DispatcherTimer that polls
 * LorroNia session flash variables with the same key names. Both sources store each stage's latest
 * status in infoDictionary and draw it through UpdateLine, which picks the icon and colour and
 * copies failing statuses to the syncErrorM2 flash variable. HandleSyncCompletion runs when an
 * event reports 100% or when the timer has seen all six flash values. It then shows a close button
 * with an error count or closes the window, depending on the SyncLoaderAutoClose preferences.
 * Window_Loaded can instead switch to a paused or no-connection display, and Window_Closing
 * refuses to close while the dialogue flag is set.
 */
namespace DrameTra.Forms.Loaders.SyncNowLoader
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Threading;

    /// <summary>
    /// Interaction logic for SyncNowLoader.xaml
    /// </summary>
    public partial class SyncNowLoader : Window
    {
        #region Variables and Initialization

        /// <summary>
        /// Set once at construction, not in Window_Loaded, so the time-remaining estimate also
        /// counts the time between building the window and showing it.
        /// </summary>
        private DateTime syncStartTime;

        /// <summary>
        /// While this flag is true, Window_Closing cancels every close request, so any code path
        /// that closes the window must clear it first, as Close_btn_Click and the auto-close in
        /// HandleSyncCompletion do.
        /// </summary>
        public void SetDialogue(bool d)
        {
            this.dialogue = d;
        }

        /// <summary>
        /// Initalize Variables and Components.
        /// </summary>
        public SyncNowLoader()
        {
            try
            {
                // InitializeComponent must run before ResetVariablesAndElements, because the reset
                // writes to the named XAML controls such as close_btn and sync_progress_bar.
                InitializeComponent();

                this.ResetVariablesAndElements();

                // Load configuration settings
                try
                {
                    // Both preferences are optional. A missing key, an unparsable delay or an
                    // exception from the lookup leaves the field initialisers (1500 ms, enabled)
                    // in place.
                    var settings = POSSPRO_Models.SystemPreferences.LoadRecordsByDescription(
                        new List<string>() { "SyncLoaderAutoCloseDelay", "SyncLoaderAutoCloseEnabled" });
                    
                    if (settings.ContainsKey("SyncLoaderAutoCloseDelay"))
                    {
                        // A non-numeric value such as "abc" fails TryParse and keeps the previous
                        // delay. A negative number is accepted as it stands.
                        if (int.TryParse(settings["SyncLoaderAutoCloseDelay"].preferenceValue, out int delay))
                        {
                            this.autoCloseDelayMs = delay;
                        }
                    }
                    
                    if (settings.ContainsKey("SyncLoaderAutoCloseEnabled"))
                    {
                        // The comparison ignores case, so "Yes", "TRUE" and "true" all enable
                        // auto-close. Any other text, including "1" or an empty value, disables
                        // it.
                        this.autoCloseEnabled = (settings["SyncLoaderAutoCloseEnabled"].preferenceValue.ToLower() == "yes" || 
                                                  settings["SyncLoaderAutoCloseEnabled"].preferenceValue.ToLower() == "true");
                    }
                }
                catch
                {
                    // If settings don't exist, use defaults (already set)
                }

                // Subscribe to sync progress events
                ZALTEVIK.SyncAPI.SyncProgressChanged += OnSyncProgressChanged;

                // Record sync start time
                this.syncStartTime = DateTime.Now;
            }
            catch (Exception ex)
            {
                // This catch covers the whole constructor, so a failure before the subscription
                // below leaves the window with no progress events and only the timer fallback.
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name,
                                    MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Handles real-time sync progress updates.
        /// </summary>
        private void OnSyncProgressChanged(object sender, ZALTEVIK.Events.SyncProgressEventArgs e)
        {
            // The subscription is to a static event, so the event source keeps this window
            // reachable and keeps calling this handler until Window_Closing unsubscribes it.
            try
            {
                // The event may be raised off the UI thread, so all control updates are marshalled
                // through the application dispatcher. Invoke waits until the lambda has finished
                // on the UI thread.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    // Update progress bar and percentage
                    this.sync_progress_bar.Value = e.PercentComplete;
                    
                    // Every occurrence is replaced, so "GetClients" becomes "Getting Clients" and
                    // "SendDataToServer" becomes "Sending DataToServer".
                    string friendlyOperationName = e.OperationName.Replace("Get", "Getting ").Replace("Send", "Sending ");
                    // Only retry statuses are added to the operation text, so the line shows the
                    // retry without the stage being recorded as finished.
                    if (e.Status.Contains("Retrying"))
                    {
                        friendlyOperationName = friendlyOperationName + " " + e.Status;
                    }

                    this.current_operation_txtblck.Text = friendlyOperationName;

                    // Calculate and display estimated time
                    TimeSpan elapsed = DateTime.Now - this.syncStartTime;
                    // Skips the estimate at 0% to avoid dividing by zero, which would give an
                    // infinite TimeSpan.
                    if (e.PercentComplete > 0)
                    {
                        // Estimate total time based on current progress
                        TimeSpan estimatedTotal = TimeSpan.FromSeconds(elapsed.TotalSeconds / e.PercentComplete * (100 - e.PercentComplete));
                        
                        // Values under a minute show whole seconds. Longer ones show whole minutes
                        // plus the seconds part, so 90 s is shown as "1m 30s remaining".
                        string timeRemaining = estimatedTotal.TotalSeconds < 60 
                            ? $"{(int)estimatedTotal.TotalSeconds}s remaining"
                            : $"{(int)estimatedTotal.TotalMinutes}m {estimatedTotal.Seconds}s remaining";
                        
                        this.progress_details_txtblck.Text = $"{e.PercentComplete}% complete - {timeRemaining}";
                    }
                    else
                    {
                        this.progress_details_txtblck.Text = $"{e.PercentComplete}% complete";
                    }

                    // Update UI elements based on operation
                    bool isError = e.Status == "Success" || e.Status == "No New Data" || e.Status == "No Logo for Current Company" || e.Status.Contains("Error") || e.Status.Contains("Failed");
                    
                    // Each branch maps an operation name to its infoDictionary key. An operation
                    // name not listed here has its final status ignored.
                    if (isError)
                    {
                        // The indexer adds the key if Window_Loaded has not seeded it, so later
                        // loops over the dictionary still include the stage.
                        if (e.OperationName == "SendDataToServer")
                        {
                            this.infoDictionary["sendDataToServerInfo"] = e.Status;
                            // Only a non-empty ErrorMessage adds to allErrors. A failing status
                            // with no message is counted later by HandleSyncCompletion through
                            // IsErrorStatus instead.
                            if (!string.IsNullOrEmpty(e.ErrorMessage))
                            {
                                this.allErrors.Add($"Send Data: {e.ErrorMessage}");
                            }
                        }
                        else if (e.OperationName == "GetBasicInformation")
                        {
                            this.infoDictionary["basicInformationSyncInfo"] = e.Status;
                            if (!string.IsNullOrEmpty(e.ErrorMessage))
                            {
                                this.allErrors.Add($"Basic Information: {e.ErrorMessage}");
                            }
                        }
                        else if (e.OperationName == "GetClients")
                        {
                            this.infoDictionary["clientsSyncInfo"] = e.Status;
                            if (!string.IsNullOrEmpty(e.ErrorMessage))
                            {
                                this.allErrors.Add($"Clients: {e.ErrorMessage}");
                            }
                        }
                        else if (e.OperationName == "GetItems")
                        {
                            this.infoDictionary["itemsSyncInfo"] = e.Status;
                            if (!string.IsNullOrEmpty(e.ErrorMessage))
                            {
                                this.allErrors.Add($"Items: {e.ErrorMessage}");
                            }
                        }
                        else if (e.OperationName == "GetItemsImages")
                        {
                            this.infoDictionary["itemImagesSyncInfo"] = e.Status;
                            if (!string.IsNullOrEmpty(e.ErrorMessage))
                            {
                                this.allErrors.Add($"Item Images: {e.ErrorMessage}");
                            }
                        }
                        else if (e.OperationName == "GetCompanyLogo")
                        {
                            this.infoDictionary["companyLogoSyncInfo"] = e.Status;
                            if (!string.IsNullOrEmpty(e.ErrorMessage))
                            {
                                this.allErrors.Add($"Company Logo: {e.ErrorMessage}");
                            }
                        }
                    }

                    // Refresh the lines for all known statuses
                    foreach (string key in this.infoDictionary.Keys)
                    {
                        // Every stage that already has a status is redrawn on every event, not
                        // only the one in this event. For each failing stage UpdateLine rewrites
                        // syncErrorM2, so the stage drawn last sets its value.
                        if (!string.IsNullOrEmpty(this.infoDictionary[key]))
                        {
                            this.UpdateLine(key, this.infoDictionary[key]);
                        }
                    }

                    // Check if all operations are complete
                    if (e.PercentComplete >= 100)
                    {
                        // Runs inside the dispatcher lambda, so completion handling is on the UI
                        // thread. The timer can also reach it once all six flash variables arrive.
                        this.HandleSyncCompletion();
                    }
                });
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
            }
        }

        /// <summary>
        /// LostFocus Event. Focuses current window when loses focus.
        /// </summary>
        private void Window_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // Returns focus to this window whenever it loses focus, so the user cannot work in
                // other windows of the application during the sync.
                this.Focus();
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name,
                                    MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Any status outside the list that doesn't contain "Retrying" counts as an error.
        /// </summary>
        private static bool IsErrorStatus(string value)
        {
            // Statuses are matched exactly and with case. For example, "success" in lower case is
            // not in the list and so counts as an error.
            List<string> successStatuses = new List<string>() { "Success", "No New Data", "No Logo for Current Company", "Starting", "Processing", "Fetching Data", "Downloading", "Completed Successfully" };
            // A null value throws here on Contains. Callers avoid this by checking IsNullOrEmpty
            // first or by passing fixed text.
            return !successStatuses.Contains(value) && !value.Contains("Retrying");
        }

        /// <summary>
        /// Update Line based on Passed Variables Called from Connector Method. Also checks for errors.
        /// </summary>
        /// <param name="key">Received String Key</param>
        /// <param name="value">Received String Value</param>
        private void UpdateLine(string key, string value)
        {
            try
            {
                // That includes "No Connection to Server" and "Sync Paused", so those lines get
                // the red cross and are written to syncErrorM2.
                bool isErrorStatus = IsErrorStatus(value);

                // Defaults to a grey clock, so any status that is neither a success nor an error,
                // such as "Processing" or one containing "Retrying", is drawn as still waiting.
                FontAwesome.WPF.FontAwesomeIcon stageIcon = FontAwesome.WPF.FontAwesomeIcon.ClockOutline;
                Brush stageColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF9E9E9E"));

                // These three values are checked before the error branch. They are also in
                // IsErrorStatus's success list, so both branches can never apply at once.
                if (value == "Success" || value == "No New Data" || value == "No Logo for Current Company")
                {
                    stageIcon = FontAwesome.WPF.FontAwesomeIcon.Check;
                    stageColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF4CAF50"));
                }
                else if (isErrorStatus)
                {
                    stageIcon = FontAwesome.WPF.FontAwesomeIcon.Times;
                    stageColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFF44336"));
                }

                // The key selects exactly one line. An unknown key computes the icon and colour
                // but changes no control and sets no flash variable.
                if (key == "sendDataToServerInfo")
                {
                    this.send_data_txtblck.Text = "Send Data To Server: " + value;
                    // syncErrorM2 is shared by all six stages, so it holds only the most recent
                    // failing status written by any of them.
                    if (isErrorStatus) LorroNia.Session.SetFlashVariable("syncErrorM2", value);
                    this.send_data_image.Icon = stageIcon;
                    this.send_data_image.Foreground = stageColor;
                }

                if (key == "basicInformationSyncInfo")
                {
                    this.basic_information_txtblck.Text = "Basic Information Data: " + value;
                    if (isErrorStatus) LorroNia.Session.SetFlashVariable("syncErrorM2", value);
                    this.basic_information_image.Icon = stageIcon;
                    this.basic_information_image.Foreground = stageColor;
                }

                if (key == "clientsSyncInfo")
                {
                    this.clients_txtblck.Text = "Clients Data: " + value;
                    if (isErrorStatus) LorroNia.Session.SetFlashVariable("syncErrorM2", value);
                    this.clients_image.Icon = stageIcon;
                    this.clients_image.Foreground = stageColor;
                }

                if (key == "itemsSyncInfo")
                {
                    this.items_txtblck.Text = "Items Data: " + value;
                    if (isErrorStatus) LorroNia.Session.SetFlashVariable("syncErrorM2", value);
                    this.items_image.Icon = stageIcon;
                    this.items_image.Foreground = stageColor;
                }

                if (key == "itemImagesSyncInfo")
                {
                    this.items_images_txtblck.Text = "Items Images Data: " + value;
                    if (isErrorStatus) LorroNia.Session.SetFlashVariable("syncErrorM2", value);
                    this.items_images_image.Icon = stageIcon;
                    this.items_images_image.Foreground = stageColor;
                }

                if (key == "companyLogoSyncInfo")
                {
                    this.company_logo_txtblck.Text = "Company Logo Data: " + value;
                    if (isErrorStatus) LorroNia.Session.SetFlashVariable("syncErrorM2", value);
                    this.company_logo_image.Icon = stageIcon;
                    this.company_logo_image.Foreground = stageColor;
                }
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name,
                                    MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Resets all the icons and data in the UI.
        /// </summary>
        private void ResetVariablesAndElements()
        {
            try
            {
                // Creates a new timer on every call. This method runs from both the constructor
                // and Window_Loaded, so the timer that Window_Loaded starts is the second one, and
                // Window_Closing detaches the handler from that same instance.
                this.dispatcherTimer = new DispatcherTimer();

                this.basicInformationDataReceived = false;
                this.clientsDataReceived = false;
                this.itemsDataReceived = false;
                this.itemImagesDataReceived = false;
                this.companyLogoDataReceived = false;
                // These six flags are set only by the timer's flash-variable fallback, never by
                // progress events, and completion through the timer needs all of them.
                this.sendDataToServerReceived = false;

                // Hide close button until sync completes
                this.close_btn.Visibility = Visibility.Collapsed;

                // Resetting the counter restarts the 30-tick window after which
                // DispatcherTimer_Tick shows the close button.
                this.timerTickCounter = 0;
                // allErrors is cleared here but infoDictionary is not. Window_Loaded clears and
                // reseeds it only on the normal sync path.
                this.allErrors.Clear();

                // UI Updates
                this.header_lbl.Content = "Synchronizing Data...";
                this.status_info_txtblck.Text = "Please wait while data is being synchronized...";

                // Initial status messages
                this.send_data_txtblck.Text = "Send Data: Initializing...";
                this.basic_information_txtblck.Text = "Basic Information Data: Initializing...";
                this.clients_txtblck.Text = "Clients Data: Initializing...";
                this.items_txtblck.Text = "Items Data: Initializing...";

                // Reset icons to waiting state
                Brush waitingBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF9E9E9E"));
                this.send_data_image.Icon = FontAwesome.WPF.FontAwesomeIcon.ClockOutline;
                this.send_data_image.Foreground = waitingBrush;
                this.basic_information_image.Icon = FontAwesome.WPF.FontAwesomeIcon.ClockOutline;
                this.basic_information_image.Foreground = waitingBrush;
                this.clients_image.Icon = FontAwesome.WPF.FontAwesomeIcon.ClockOutline;
                this.clients_image.Foreground = waitingBrush;
                this.items_image.Icon = FontAwesome.WPF.FontAwesomeIcon.ClockOutline;
                this.items_image.Foreground = waitingBrush;
                this.items_images_image.Icon = FontAwesome.WPF.FontAwesomeIcon.ClockOutline;
                this.items_images_image.Foreground = waitingBrush;
                this.company_logo_image.Icon = FontAwesome.WPF.FontAwesomeIcon.ClockOutline;
                this.company_logo_image.Foreground = waitingBrush;

                this.items_images_txtblck.Text = "Items Images Data: Initializing...";
                this.company_logo_txtblck.Text = "Company Logo Data: Initializing...";

                // Initialize progress bar and labels
                this.sync_progress_bar.Value = 0;
                // These defaults stay on screen until the first progress event or until a paused
                // or no-connection display replaces them.
                this.current_operation_txtblck.Text = "Preparing...";
                this.progress_details_txtblck.Text = "0% complete";
                this.progress_details_txtblck.Foreground = new SolidColorBrush(Colors.Gray);
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name,
                                    MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Handles completion of all sync operations.
        /// </summary>
        private async void HandleSyncCompletion()
        {
            // Declared async void so it can wait for the auto-close countdown on the UI thread.
            // The outer try/catch is the only thing that stops an exception here from reaching the
            // dispatcher unhandled.
            try
            {
                // Stop timer
                if (this.dispatcherTimer != null && this.dispatcherTimer.IsEnabled)
                {
                    // Stopping the timer ends the flash-variable polling, so this method is not
                    // reached again from the tick after the first completion.
                    this.dispatcherTimer.Stop();
                }

                // Only ErrorMessage values from progress events land in allErrors, so failure
                // statuses held in infoDictionary, such as "No Connection to Server" read from a
                // flash variable, are counted as well, by IsErrorStatus.
                int failedStatuses = 0;
                // Empty entries are skipped, so the seeded keys of stages that never reported are
                // not counted as failures.
                foreach (var status in this.infoDictionary.Values)
                {
                    if (!string.IsNullOrEmpty(status) && IsErrorStatus(status))
                    {
                        failedStatuses++;
                    }
                }
                // A stage can appear in both counts when its failing status came with an
                // ErrorMessage, which is why the displayed count below takes the larger of the two
                // rather than their sum.
                bool hasErrors = this.allErrors.Count > 0 || failedStatuses > 0;

                // On any error the window stays open whatever autoCloseEnabled says, so the user
                // must close it with close_btn.
                if (hasErrors)
                {
                    // Show close button - DON'T auto-close on errors
                    this.close_btn.Visibility = Visibility.Visible;
                    this.close_btn.Focus();
                    
                    // Log all errors
                    foreach (string error in this.allErrors)
                    {
                        LorroNia.Log.LogWarning("Sync Error: " + error);
                    }
                    
                    // Update UI to show errors
                    this.progress_details_txtblck.Text = $"Completed with {Math.Max(this.allErrors.Count, failedStatuses)} error(s) - Click Close to continue";
                    this.progress_details_txtblck.Foreground = new SolidColorBrush(Colors.Red);
                }
                else
                {
                    // All successful - auto close with optional countdown
                    this.progress_details_txtblck.Text = $"100% complete - Sync successful!";
                    this.progress_details_txtblck.Foreground = new SolidColorBrush(Colors.Green);
                    this.current_operation_txtblck.Text = "Completed Successfully";
                    
                    // Configurable auto-close delay
                    if (this.autoCloseEnabled)
                    {
                        // Show a countdown if delay is configured > 1 second
                        if (this.autoCloseDelayMs > 1000)
                        {
                            // Integer division drops the remainder, so 1500 ms gives 1 and 3500 ms
                            // gives 3 iterations. Each iteration waits 250 ms while the text
                            // counts down in whole seconds.
                            int remainingSeconds = this.autoCloseDelayMs / 1000;
                            // The countdown runs only when the delay is above 1000 ms. With the
                            // default 1500 ms it shows "Closing in 1s..." once, for 250 ms.
                            for (int i = remainingSeconds; i > 0; i--)
                            {
                                this.progress_details_txtblck.Text = $"100% complete - Closing in {i}s...";
                                await Task.Delay(250);
                            }
                        }
                        
                        // The flag must be cleared before Close, or Window_Closing would cancel
                        // the close.
                        SetDialogue(false);
                        // Waits only the remainder of the delay modulo 250 ms. For example, 1500 %
                        // 250 = 0 and 1600 % 250 = 100, so the total wait is the countdown steps
                        // plus this remainder.
                        await Task.Delay(this.autoCloseDelayMs % 250);
                        this.Close();
                    }
                    else
                    {
                        // Show close button for manual close
                        this.close_btn.Visibility = Visibility.Visible;
                        this.close_btn.Focus();
                        // With auto-close disabled, the window waits for the user, and closing
                        // goes through Close_btn_Click, which also refreshes the owner's
                        // permissions.
                        this.progress_details_txtblck.Text = $"100% complete - Click Close to continue";
                    }
                }
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
            }
        }

        #endregion Variables and Initialization

        #region Events

        /// <summary>
        /// Loaded event
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs after the constructor has already reset the controls. The second reset also
            // replaces the timer that this method then starts.
            try
            {
                // Reset all variables and UI elements
                this.ResetVariablesAndElements();

                // Check if sync is paused
                POSSPRO_Models.SystemPreference syncPausedPreference = POSSPRO_Models.SystemPreferences.LoadRecordByDescription("SyncPaused");
                // Only the exact lower-case text "yes" counts as paused. The paused check comes
                // before the connection check, so a paused sync never tests the connection.
                if (syncPausedPreference != null && syncPausedPreference.preferenceValue == "yes")
                {
                    // Both early returns skip clearing the flash variables and starting the timer,
                    // so only the display set by these handlers is shown and no completion
                    // handling follows.
                    this.HandleSyncPausedScenario();
                    return;
                }

                // Check Internet and Server Connection
                if (!LorroNia.Internet.IsConnectionToServerAvailable())
                {
                    this.HandleNoConnectionScenario();
                    return;
                }

                // Clear Session Variables
                LorroNia.Session.SetFlashVariable("syncErrorM", "");
                LorroNia.Session.SetFlashVariable("syncErrorM2", "");

                // Reset Session Variables
                LorroNia.Session.SetFlashVariable("sendDataToServerInfo", "");
                LorroNia.Session.SetFlashVariable("basicInformationSyncInfo", "");
                LorroNia.Session.SetFlashVariable("clientsSyncInfo", "");
                LorroNia.Session.SetFlashVariable("itemsSyncInfo", "");
                LorroNia.Session.SetFlashVariable("itemImagesSyncInfo", "");
                LorroNia.Session.SetFlashVariable("companyLogoSyncInfo", "");

                // Reset Session Dictionary
                this.infoDictionary.Clear();
                this.infoDictionary.Add("basicInformationSyncInfo", "");
                this.infoDictionary.Add("sendDataToServerInfo", "");
                this.infoDictionary.Add("clientsSyncInfo", "");
                this.infoDictionary.Add("itemsSyncInfo", "");
                this.infoDictionary.Add("itemImagesSyncInfo", "");
                this.infoDictionary.Add("companyLogoSyncInfo", "");

                // Keep DispatcherTimer as fallback
                this.dispatcherTimer.Tick += new EventHandler(DispatcherTimer_Tick);
                // A one-second interval makes timerTickCounter roughly a count of seconds since
                // the timer started.
                this.dispatcherTimer.Interval = new TimeSpan(0, 0, 0, 1);
                this.dispatcherTimer.Start();
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name,
                                    MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Timer Tick - now acts as fallback checker for missed progress events
        /// </summary>
        private void DispatcherTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                // The counter is a long and only ever increases, so the 30-tick check below stays
                // true from the 31st tick onward.
                this.timerTickCounter++;

                // Check for any missed session flash variables as fallback
                if (!this.sendDataToServerReceived)
                {
                    string sendDataToServerInfo = LorroNia.Session.GetFlashVariable("sendDataToServerInfo");
                    if (!string.IsNullOrEmpty(sendDataToServerInfo))
                    {
                        // The value is stored in infoDictionary as well as drawn, so
                        // HandleSyncCompletion counts failures that arrived only through flash
                        // variables.
                        this.infoDictionary["sendDataToServerInfo"] = sendDataToServerInfo;
                        this.UpdateLine("sendDataToServerInfo", sendDataToServerInfo);
                        this.sendDataToServerReceived = true;
                    }
                }

                if (!this.basicInformationDataReceived)
                {
                    string basicInformationSyncInfo = LorroNia.Session.GetFlashVariable("basicInformationSyncInfo");
                    if (!string.IsNullOrEmpty(basicInformationSyncInfo))
                    {
                        this.infoDictionary["basicInformationSyncInfo"] = basicInformationSyncInfo;
                        this.UpdateLine("basicInformationSyncInfo", basicInformationSyncInfo);
                        this.basicInformationDataReceived = true;
                    }
                }

                if (!this.clientsDataReceived)
                {
                    string clientsSyncInfo = LorroNia.Session.GetFlashVariable("clientsSyncInfo");
                    if (!string.IsNullOrEmpty(clientsSyncInfo))
                    {
                        this.infoDictionary["clientsSyncInfo"] = clientsSyncInfo;
                        this.UpdateLine("clientsSyncInfo", clientsSyncInfo);
                        this.clientsDataReceived = true;
                    }
                }

                if (!this.itemsDataReceived)
                {
                    string itemsSyncInfo = LorroNia.Session.GetFlashVariable("itemsSyncInfo");
                    if (!string.IsNullOrEmpty(itemsSyncInfo))
                    {
                        this.infoDictionary["itemsSyncInfo"] = itemsSyncInfo;
                        this.UpdateLine("itemsSyncInfo", itemsSyncInfo);
                        this.itemsDataReceived = true;
                    }
                }

                if (!this.itemImagesDataReceived)
                {
                    string itemImagesSyncInfo = LorroNia.Session.GetFlashVariable("itemImagesSyncInfo");
                    if (!string.IsNullOrEmpty(itemImagesSyncInfo))
                    {
                        this.infoDictionary["itemImagesSyncInfo"] = itemImagesSyncInfo;
                        this.UpdateLine("itemImagesSyncInfo", itemImagesSyncInfo);
                        this.itemImagesDataReceived = true;
                    }
                }

                if (!this.companyLogoDataReceived)
                {
                    string companyLogoSyncInfo = LorroNia.Session.GetFlashVariable("companyLogoSyncInfo");
                    if (!string.IsNullOrEmpty(companyLogoSyncInfo))
                    {
                        this.infoDictionary["companyLogoSyncInfo"] = companyLogoSyncInfo;
                        this.UpdateLine("companyLogoSyncInfo", companyLogoSyncInfo);
                        this.companyLogoDataReceived = true;
                    }
                }

                // Show close button after 30 seconds as safety
                if (this.timerTickCounter > 30)
                {
                    this.close_btn.Visibility = Visibility.Visible;
                    this.progress_details_txtblck.Text = "Sync taking longer than expected. Please be Patient!";
                }

                // Check if all done
                if (this.sendDataToServerReceived && this.basicInformationDataReceived && this.clientsDataReceived && 
                    this.itemsDataReceived && this.itemImagesDataReceived && this.companyLogoDataReceived)
                {
                    this.HandleSyncCompletion();
                }
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name,
                                    MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// For Closing the Window
        /// </summary>
        private void Close_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The flag is cleared before Close so that Window_Closing lets the close go ahead.
                SetDialogue(false);
                this.Close();

                // Owner stays readable after Close, so the owning window is refreshed after this
                // one has closed. The cast to object makes the null test a reference comparison,
                // bypassing any == operator defined on MainMenu.
                MainMenu parent = Owner as MainMenu;
                if ((object)parent != null) parent.RefreshPermissions();
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name,
                                    MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// MouseDown Event for dragging Window to another location.
        /// </summary>
        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // DragMove throws InvalidOperationException unless the left mouse button is down,
                // which the catch reports.
                this.DragMove();
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name,
                                    MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Handles scenario when there is no server connection.
        /// </summary>
        private void HandleNoConnectionScenario()
        {
            // This text and the paused text are not in IsErrorStatus's success list, so UpdateLine
            // draws every stage with the red cross and writes the text to syncErrorM2.
            // infoDictionary is left as it is.
            try
            {
                // Update all UI elements to show no connection
                this.UpdateLine("sendDataToServerInfo", "No Connection to Server");
                this.UpdateLine("basicInformationSyncInfo", "No Connection to Server");
                this.UpdateLine("clientsSyncInfo", "No Connection to Server");
                this.UpdateLine("itemsSyncInfo", "No Connection to Server");
                this.UpdateLine("itemImagesSyncInfo", "No Connection to Server");
                this.UpdateLine("companyLogoSyncInfo", "No Connection to Server");

                // Update header and status messages
                this.header_lbl.Content = "Sync Failed - No Server Connection";
                this.status_info_txtblck.Text = "Unable to synchronize data. Please check your internet connection and try again.";

                // Show close button immediately
                this.close_btn.Visibility = Visibility.Visible;
                this.close_btn.Focus();

                // Update progress indicators
                this.sync_progress_bar.Value = 0;
                this.current_operation_txtblck.Text = "Connection Failed";
                this.progress_details_txtblck.Text = "No server connection available";
                this.progress_details_txtblck.Foreground = new SolidColorBrush(Colors.Red);
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name,
                                    MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Handles scenario when sync is paused.
        /// </summary>
        private void HandleSyncPausedScenario()
        {
            try
            {
                // Update all UI elements to show paused state
                this.UpdateLine("sendDataToServerInfo", "Sync Paused");
                this.UpdateLine("basicInformationSyncInfo", "Sync Paused");
                this.UpdateLine("clientsSyncInfo", "Sync Paused");
                this.UpdateLine("itemsSyncInfo", "Sync Paused");
                this.UpdateLine("itemImagesSyncInfo", "Sync Paused");
                this.UpdateLine("companyLogoSyncInfo", "Sync Paused");

                // Update header and status messages
                this.header_lbl.Content = "Sync Paused";
                this.status_info_txtblck.Text = "Synchronization is currently paused. Please resume sync or contact your administrator.";

                // Show close button immediately
                this.close_btn.Visibility = Visibility.Visible;
                this.close_btn.Focus();

                // Update progress indicators
                this.sync_progress_bar.Value = 0;
                this.current_operation_txtblck.Text = "Sync Paused";
                this.progress_details_txtblck.Text = "Synchronization is paused";
                this.progress_details_txtblck.Foreground = new SolidColorBrush(Colors.Orange);

                // Auto close after 5 seconds
                DispatcherTimer autoCloseTimer = new DispatcherTimer();
                // Closes the window five seconds after the paused display appears. The close goes
                // through Window_Closing, so it is cancelled while the dialogue flag is true.
                autoCloseTimer.Interval = TimeSpan.FromSeconds(5);
                autoCloseTimer.Tick += (s, args) =>
                {
                    // The timer is stopped before closing so the tick does not repeat. The lambda
                    // captures the local timer, which keeps it reachable until it is stopped.
                    autoCloseTimer.Stop();
                    this.Close();
                };
                autoCloseTimer.Start();
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name,
                                    MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Stays false until SetDialogue sets it. While true, every close request is cancelled in
        /// Window_Closing.
        /// </summary>
        private bool dialogue = false;
        /// <summary>
        /// Maps stage keys to their latest final status. The keys match the flash variable names
        /// and the keys that UpdateLine recognises, and an empty value means the stage has not
        /// reported.
        /// </summary>
        private System.Collections.Generic.Dictionary<string, string> infoDictionary = new System.Collections.Generic.Dictionary<string, string>();

        /// <summary>
        /// These six flags are raised only by the timer fallback when a stage's flash variable
        /// becomes non-empty. Together they make the timer-driven completion condition.
        /// </summary>
        private bool basicInformationDataReceived = false;
        private bool clientsDataReceived = false;
        private bool itemsDataReceived = false;
        private bool itemImagesDataReceived = false;
        private bool companyLogoDataReceived = false;
        private bool sendDataToServerReceived = false;
        /// <summary>
        /// Replaced by each call to ResetVariablesAndElements and stopped by HandleSyncCompletion.
        /// Window_Closing assumes it is not null.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer dispatcherTimer = null;

        /// <summary>
        /// Counts one-second ticks since Window_Loaded started the timer. It is used only for the
        /// 30-tick check that shows the close button.
        /// </summary>
        private long timerTickCounter = 0;
        /// <summary>
        /// Holds error messages from progress events, each prefixed with its stage label.
        /// HandleSyncCompletion logs them as warnings and uses their count in the error total.
        /// </summary>
        private System.Collections.Generic.List<string> allErrors = new System.Collections.Generic.List<string>();

        // Configurable auto-close delay in milliseconds (default 1500ms = 1.5 seconds)
        private int autoCloseDelayMs = 1500;
        
        // Whether to auto-close after successful completion
        private bool autoCloseEnabled = true;

        /// <summary>
        /// Cancelling while dialogue is true blocks every close, including the paused auto-close
        /// timer. A permitted close unsubscribes the static sync event so it stops calling a closed
        /// window, and detaches the tick handler.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                // When the close is cancelled, the event subscription and timer handler stay in
                // place, so progress updates keep reaching the window.
                if (this.dialogue)
                {
                    e.Cancel = true;
                }
                else
                {
                    // Unsubscribe from sync progress events
                    ZALTEVIK.SyncAPI.SyncProgressChanged -= OnSyncProgressChanged;

                    // Detach the timer tick handler
                    this.dispatcherTimer.Tick -= DispatcherTimer_Tick;

                    // Focus Parent
                    this.Owner?.Focus();
                }
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name,
                                    MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        #endregion Events
    }
}
