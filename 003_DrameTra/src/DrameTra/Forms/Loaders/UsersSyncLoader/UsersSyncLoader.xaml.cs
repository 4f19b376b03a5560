/*
 * A WPF window that reports a three-part user sync (users, user profiles, user permissions), with
 * one status line, icon and colour per part plus a shared progress bar. Status arrives by two
 * routes: progress events from ZALTEVIK.UsersAPI, and session flash variables that a
 * DispatcherTimer polls once a second. Both routes write into infoDictionary under the keys
 * usersSyncInfo, usersProfilesSyncInfo and usersPermissionsSyncInfo and draw through UpdateLine,
 * which uses IsFailure to pick the icon and colour. Completion comes from an event at 100 percent
 * or from the timer once all three flash variables are filled, and HandleSyncCompletion then
 * closes the window itself or shows the close button with an error count. The close button is
 * hidden until completion ends with errors or no server connection is found.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace DrameTra.Forms.Loaders.UsersSyncLoader
{
    public partial class UsersSyncLoader : Window
    {
        /// <summary>
        /// Set once in the constructor, not on Loaded, and used only to project the time remaining
        /// from elapsed time per percent.
        /// </summary>
        DateTime syncStartTime;
        /// <summary>
        /// Holds the latest status per section, where an empty string means nothing received yet.
        /// Window_Loaded seeds all three keys, and the indexer writes in the event handler also add
        /// a key if it is missing.
        /// </summary>
        Dictionary<string, string> infoDictionary = new Dictionary<string, string>();
        /// <summary>
        /// This flag and the next two are set the first time the matching flash variable is
        /// non-empty, so each flash value is shown once and later changes to it are not read again.
        /// </summary>
        bool usersDataReceived = false;
        bool usersProfilesDataReceived = false;
        bool usersPermissionsDataReceived = false;
        /// <summary>
        /// Replaced with a new, unstarted timer by every ResetVariablesAndElements call;
        /// Window_Loaded subscribes and starts the instance its own reset call created.
        /// </summary>
        System.Windows.Threading.DispatcherTimer dispatcherTimer = null;
        /// <summary>
        /// While true, Window_Closing cancels every close; both close paths set it to false before
        /// closing.
        /// </summary>
        bool dialogue = false;
        /// <summary>
        /// Collects ErrorMessage texts from progress events, each prefixed with its section name;
        /// HandleSyncCompletion logs them and counts them.
        /// </summary>
        List<string> allErrors = new List<string>();

        public UsersSyncLoader()
        {
            try
            {
                InitializeComponent();
                // Resetting before the event subscription below puts the default texts and icons
                // in place before any progress event can arrive.
                ResetVariablesAndElements();
                
                // Subscribe to user sync progress events
                ZALTEVIK.UsersAPI.UserSyncProgressChanged += OnUserSyncProgressChanged;
                // The handler is attached to a static event, so the API keeps this window
                // reachable until Window_Closing detaches it.
                syncStartTime = DateTime.Now;
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                // Construction errors are logged and shown to the user, with the failing method's
                // name in the title; the other handlers below follow the same pattern.
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), $"TELBEVIO ERROR - {System.Reflection.MethodBase.GetCurrentMethod()?.Name}", MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Handles user sync progress updates to mirror actual API progress
        /// </summary>
        private void OnUserSyncProgressChanged(object sender, ZALTEVIK.Events.SyncProgressEventArgs e)
        {
            try
            {
                // Invoke runs the body on the application's dispatcher thread and blocks the
                // raising thread until it finishes, so the controls are touched only from that
                // thread.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    // Update progress bar and UI with actual progress from API
                    sync_progress_bar.Value = e.PercentComplete;
                    // Replace is ordinal and case-sensitive, and the two calls run in order, so
                    // "GetUsersProfiles" becomes "GetUserProfiles" and then "Getting
                    // UserProfiles".
                    var displayOperationName = e.OperationName
                        .Replace("Users", "User")  // Singular form for user interface
                        .Replace("Get", "Getting ");  // Add "ing" for progressive tense
                    
                    // If operation is retrying, show the retry status in the operation name
                    if (e.Status.Contains("Retrying"))
                    {
                        // The whole status text is appended to the operation name, so the retry
                        // state shows on the current operation line.
                        displayOperationName = $"{displayOperationName} {e.Status}";
                    }
                    
                    current_operation_txtblck.Text = $"{displayOperationName}";
                    
                    // Update progress details with estimated time remaining
                    var elapsed = DateTime.Now - syncStartTime;
                    // Zero is excluded to avoid dividing by it, and 100 is excluded because no
                    // time remains.
                    if (e.PercentComplete > 0 && e.PercentComplete < 100)
                    {
                        // The value is the projected remaining time: seconds per percent so far,
                        // times the percent left. For example, 30 s elapsed at 25 percent gives 30
                        // / 25 * 75 = 90 s, and the branch below then prints "1m 30s remaining".
                        var estimatedTotal = TimeSpan.FromSeconds(elapsed.TotalSeconds / e.PercentComplete * (100 - e.PercentComplete));
                        var remainingStr = estimatedTotal.TotalSeconds < 60 
                            ? $"{(int)estimatedTotal.TotalSeconds}s remaining" 
                            : $"{(int)estimatedTotal.TotalMinutes}m {estimatedTotal.Seconds}s remaining";
                        progress_details_txtblck.Text = $"{e.PercentComplete}% complete - {remainingStr}";
                    }
                    else
                    {
                        progress_details_txtblck.Text = $"{e.PercentComplete}% complete";
                    }
                    
                    // Update sync info in real-time as API sends status updates
                    // Track all meaningful status changes
                    bool shouldUpdateStatus = e.Status == "Success" || 
                                            e.Status.Contains("Error") || 
                                            e.Status.Contains("Failed") || 
                                            e.Status.Contains("Not Contained") || 
                                            e.Status.Contains("No Connection") ||
                                            e.Status.Contains("No Data Received");
                    
                    // Only final or failure statuses reach the dictionary; "Starting",
                    // "Processing" and similar interim statuses change only the progress text
                    // above.
                    if (shouldUpdateStatus)
                    {
                        // The users branch must exclude Profile and Permission names, because
                        // those names can also contain "GetUsers". A name that matches none of the
                        // three branches updates no entry, but the loop below still redraws.
                        if (e.OperationName.Contains("GetUsers") && 
                            !e.OperationName.Contains("Profile") && 
                            !e.OperationName.Contains("Permission"))
                        {
                            infoDictionary["usersSyncInfo"] = e.Status;
                            if (!string.IsNullOrEmpty(e.ErrorMessage))
                            {
                                allErrors.Add($"Users: {e.ErrorMessage}");
                            }
                        }
                        else if (e.OperationName.Contains("Profile"))
                        {
                            infoDictionary["usersProfilesSyncInfo"] = e.Status;
                            if (!string.IsNullOrEmpty(e.ErrorMessage))
                            {
                                allErrors.Add($"User Profiles: {e.ErrorMessage}");
                            }
                        }
                        else if (e.OperationName.Contains("Permission"))
                        {
                            infoDictionary["usersPermissionsSyncInfo"] = e.Status;
                            if (!string.IsNullOrEmpty(e.ErrorMessage))
                            {
                                allErrors.Add($"User Permissions: {e.ErrorMessage}");
                            }
                        }
                        
                        // Update UI with new status info immediately
                        foreach (var key in infoDictionary.Keys)
                        {
                            // Empty entries are skipped, so a section with no status yet keeps its
                            // "Initializing..." text.
                            if (!string.IsNullOrEmpty(infoDictionary[key]))
                            {
                                UpdateLine(key, infoDictionary[key]);
                            }
                        }
                    }
                    
                    // Handle completion
                    if (e.PercentComplete >= 100)
                    {
                        // This call runs inside the Invoke on the UI thread; the completion's
                        // delay and close continue after Invoke has returned.
                        HandleSyncCompletion();
                    }
                });
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
            }
        }

        void Window_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // Focus is taken back whenever the window loses it, so it stays focused while it
                // is open.
                this.Focus();
            }
            catch (Exception ex)
            {

                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), $"TELBEVIO ERROR - {System.Reflection.MethodBase.GetCurrentMethod()?.Name}", MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }

        }

        /// <summary>
        /// Any value outside the four pass messages that does not contain "Retrying" counts as a
        /// failure. "No Data Received" returns true, while "Success" and "Retrying 1" return false.
        /// A null value throws at Contains, which the completion count avoids by skipping empty
        /// values first.
        /// </summary>
        static bool IsFailure(string value)
        {
            var pass_messages = new List<string> { "Success", "Starting", "Processing", "Fetching Data" };
            return !pass_messages.Contains(value) && !value.Contains("Retrying");
        }

        /// <summary>
        /// Draws one section line in one of three states: green check for "Success", red cross for
        /// a failure, and otherwise a grey arrow for interim statuses. A key that is not one of the
        /// three known keys changes nothing.
        /// </summary>
        void UpdateLine(string key, string value)
        {
            try
            {
                bool fail_messages = IsFailure(value);
                
                FontAwesome.WPF.FontAwesomeIcon icon = FontAwesome.WPF.FontAwesomeIcon.ArrowCircleRight;
                // The grey default matches the initial colour set in ResetVariablesAndElements, so
                // interim statuses look the same as not started.
                Brush satus_color = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF9E9E9E"));
                
                if (value == "Success")
                {
                    icon = FontAwesome.WPF.FontAwesomeIcon.CheckCircle;
                    satus_color = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF4CAF50"));
                }
                else if (fail_messages)
                {
                    icon = FontAwesome.WPF.FontAwesomeIcon.Times;
                    satus_color = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFF44336"));
                }
                
                if (key == "usersSyncInfo")
                {
                    user_txtblck.Text = "Users Data: " + value;
                    user_image.Icon = icon;
                    user_image.Foreground = satus_color;
                }
                
                if (key == "usersProfilesSyncInfo")
                {
                    user_profiles_txtblck.Text = "Users Profiles Data: " + value;
                    user_profiles_image.Icon = icon;
                    user_profiles_image.Foreground = satus_color;
                }
                
                if (key == "usersPermissionsSyncInfo")
                {
                    user_permissions_txtblck.Text = "Users Permissions Data: " + value;
                    user_permissions_image.Icon = icon;
                    user_permissions_image.Foreground = satus_color;
                }
            }
            catch (Exception ex)
            {

                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), $"TELBEVIO ERROR - {System.Reflection.MethodBase.GetCurrentMethod()?.Name}", MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }

        }

        /// <summary>
        /// Called from the constructor and again from Window_Loaded. It empties the dictionary and
        /// error list and restores every control to its pre-sync state.
        /// </summary>
        void ResetVariablesAndElements()
        {
            try
            {
                infoDictionary.Clear();
                dispatcherTimer = new System.Windows.Threading.DispatcherTimer();
                usersDataReceived = false;
                usersProfilesDataReceived = false;
                usersPermissionsDataReceived = false;
                // The button stays hidden during the sync; only HandleSyncCompletion's error path
                // or HandleNoConnectionScenario shows it again.
                close_btn.Visibility = Visibility.Hidden;
                allErrors.Clear();
                
                // Update title and description
                header_lbl.Content = "Synchronizing User Data...";
                status_info_txtblck.Text = "Please wait while user data is being synchronized...";
                
                // Update initial text
                user_txtblck.Text = "Users Data: Initializing...";
                user_profiles_txtblck.Text = "User Profiles Data: Initializing...";
                user_permissions_txtblck.Text = "User Permissions Data: Initializing...";
                
                // Reset status icons to initial state (gray)
                var initialColor = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF9E9E9E"));
                user_image.Icon = FontAwesome.WPF.FontAwesomeIcon.ArrowCircleRight;
                user_image.Foreground = initialColor;
                user_profiles_image.Icon = FontAwesome.WPF.FontAwesomeIcon.ArrowCircleRight;
                user_profiles_image.Foreground = initialColor;
                user_permissions_image.Icon = FontAwesome.WPF.FontAwesomeIcon.ArrowCircleRight;
                user_permissions_image.Foreground = initialColor;
                
                // Reset progress bar and status
                sync_progress_bar.Value = 0;
                current_operation_txtblck.Text = "Preparing...";
                progress_details_txtblck.Text = "0% complete";
                progress_details_txtblck.Foreground = new SolidColorBrush(Colors.Gray);
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), $"TELBEVIO ERROR - {System.Reflection.MethodBase.GetCurrentMethod()?.Name}", MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Reachable from both the event path and the timer path. It is async void, so its caller
        /// does not wait for the delay and close.
        /// </summary>
        async void HandleSyncCompletion()
        {
            try
            {
                // Stop the dispatcher timer so completion is not handled again
                if (dispatcherTimer != null && dispatcherTimer.IsEnabled)
                {
                    // Stopping the timer keeps the tick from calling this again once all three
                    // flags are set. A repeated event at 100 percent can still call it again.
                    dispatcherTimer.Stop();
                }
                
                // Only ErrorMessage values from progress events land in allErrors, so failure
                // statuses held in infoDictionary are counted as well, by IsFailure.
                int failedStatuses = 0;
                // For example, a section holding "No Data Received" adds one here even if its
                // event carried no ErrorMessage.
                foreach (var status in infoDictionary.Values)
                {
                    if (!string.IsNullOrEmpty(status) && IsFailure(status))
                    {
                        failedStatuses++;
                    }
                }
                // Either source is enough to stop the window from closing itself.
                bool hasErrors = allErrors.Count > 0 || failedStatuses > 0;
                
                if (hasErrors)
                {
                    close_btn.Visibility = Visibility.Visible;
                    // Focus goes to the close button so the user can dismiss the window from the
                    // keyboard.
                    close_btn.Focus();
                    
                    // Log all errors to the log file
                    foreach (var error in allErrors)
                    {
                        LorroNia.Log.LogWarning($"User Sync Error: {error}");
                    }
                    
                    // Update UI with error count
                    progress_details_txtblck.Text = $"Completed with {Math.Max(allErrors.Count, failedStatuses)} error(s) - Click Close to continue";
                    progress_details_txtblck.Foreground = new SolidColorBrush(Colors.Red);
                }
                else
                {
                    // Success - auto-close after showing completion
                    progress_details_txtblck.Text = "100% complete - Sync successful!";
                    progress_details_txtblck.Foreground = new SolidColorBrush(Colors.Green);
                    current_operation_txtblck.Text = "Completed Successfully";
                    
                    // Clearing the flag first keeps Window_Closing from cancelling the close
                    // below.
                    SetDialogue(false);
                    // The 250 ms pause leaves the success text on screen briefly. An exception
                    // after the await is still caught by this method's catch.
                    await Task.Delay(250);
                    this.Close();
                }
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
            }
        }

        void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // This second reset replaces the constructor's timer and clears any statuses that
                // events stored before the window loaded.
                ResetVariablesAndElements();
                
                // When no connection is available, the method returns before the timer is
                // subscribed or started, so flash variables are never polled in that case.
                if (!LorroNia.Internet.IsConnectionToServerAvailable())
                {
                    HandleNoConnectionScenario();
                    return;
                }

                // Clear flash variables
                LorroNia.Session.SetFlashVariable("usersSyncInfo", "");
                LorroNia.Session.SetFlashVariable("usersProfilesSyncInfo", "");
                LorroNia.Session.SetFlashVariable("usersPermissionsSyncInfo", "");
                
                infoDictionary.Clear();
                // Add throws on a duplicate key, so the Clear above is needed. Seeding all three
                // keys lets the redraw and failure-count loops see every section.
                infoDictionary.Add("usersSyncInfo", "");
                infoDictionary.Add("usersProfilesSyncInfo", "");
                infoDictionary.Add("usersPermissionsSyncInfo", "");

                // Initialize progress tracking
                dispatcherTimer.Tick += DispatcherTimer_Tick;
                // One-second polling interval.
                dispatcherTimer.Interval = new TimeSpan(0, 0, 1);
                dispatcherTimer.Start();
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), $"TELBEVIO ERROR - {System.Reflection.MethodBase.GetCurrentMethod()?.Name}", MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Polls each flash variable until it first holds a value, stores it, and draws that
        /// section's line. Once all three are in, completion runs, whether or not the values are
        /// failures.
        /// </summary>
        void DispatcherTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                if (!usersDataReceived)
                {
                    var data = LorroNia.Session.GetFlashVariable("usersSyncInfo");
                    if (!string.IsNullOrEmpty(data))
                    {
                        infoDictionary["usersSyncInfo"] = data;
                        UpdateLine("usersSyncInfo", data);
                        usersDataReceived = true;
                    }
                }

                if (!usersProfilesDataReceived)
                {
                    var data = LorroNia.Session.GetFlashVariable("usersProfilesSyncInfo");
                    if (!string.IsNullOrEmpty(data))
                    {
                        infoDictionary["usersProfilesSyncInfo"] = data;
                        UpdateLine("usersProfilesSyncInfo", data);
                        usersProfilesDataReceived = true;
                    }
                }

                if (!usersPermissionsDataReceived)
                {
                    var data = LorroNia.Session.GetFlashVariable("usersPermissionsSyncInfo");
                    if (!string.IsNullOrEmpty(data))
                    {
                        infoDictionary["usersPermissionsSyncInfo"] = data;
                        UpdateLine("usersPermissionsSyncInfo", data);
                        usersPermissionsDataReceived = true;
                    }
                }

                // Complete when all data received (error or not)
                if (usersDataReceived && usersProfilesDataReceived && usersPermissionsDataReceived)
                {
                    // HandleSyncCompletion stops this timer, so completion is triggered from here
                    // only once.
                    HandleSyncCompletion();
                }
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), $"TELBEVIO ERROR - {System.Reflection.MethodBase.GetCurrentMethod()?.Name}", MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void Close_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Clearing the dialogue flag first makes sure the Close call below is not
                // cancelled.
                SetDialogue(false);
                Close();
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), $"TELBEVIO ERROR - {System.Reflection.MethodBase.GetCurrentMethod()?.Name}", MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// While the flag is true, every attempt to close the window is cancelled in
        /// Window_Closing.
        /// </summary>
        public void SetDialogue(bool d)
        {
            dialogue = d;
        }

        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Pressing on the grid drags the window. DragMove throws if the left button is no
                // longer down, and the catch handles that case.
                DragMove();
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), $"TELBEVIO ERROR - {System.Reflection.MethodBase.GetCurrentMethod()?.Name}", MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Marks all three sections as failed without writing infoDictionary; IsFailure treats "No
        /// Connection to Server" as a failure, so every line turns red.
        /// </summary>
        void HandleNoConnectionScenario()
        {
            try
            {
                // Handle no connection gracefully
                UpdateLine("usersSyncInfo", "No Connection to Server");
                UpdateLine("usersProfilesSyncInfo", "No Connection to Server");
                UpdateLine("usersPermissionsSyncInfo", "No Connection to Server");
                
                // Update header and description for no connection
                header_lbl.Content = "User Sync Failed - No Server Connection";
                status_info_txtblck.Text = "Unable to synchronize user data. Please check your internet connection and try again.";
                
                close_btn.Visibility = Visibility.Visible;
                // With no timer running, the close button is the only way shown here to leave this
                // state.
                close_btn.Focus();
                
                // Reset progress bar and status for error display
                sync_progress_bar.Value = 0;
                current_operation_txtblck.Text = "Connection Failed";
                progress_details_txtblck.Text = "No server connection available";
                progress_details_txtblck.Foreground = new SolidColorBrush(Colors.Red);
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), $"TELBEVIO ERROR - {System.Reflection.MethodBase.GetCurrentMethod()?.Name}", MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Unless the dialogue flag is set, closing detaches the static API event and the timer's
        /// tick handler and returns focus to the owner window, if there is one.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            try
            {
                // The null check guards against a direct call without event arguments, which would
                // then skip to the cleanup branch.
                if (dialogue && e != null)
                {
                    e.Cancel = true;
                }
                else
                {
                    // Unsubscribe from events to prevent memory leaks
                    ZALTEVIK.UsersAPI.UserSyncProgressChanged -= OnUserSyncProgressChanged;
                    // The handler is removed from the timer created by the last reset, which is
                    // the one Window_Loaded subscribed to.
                    dispatcherTimer.Tick -= DispatcherTimer_Tick;
                    Owner?.Focus();
                }
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), $"TELBEVIO ERROR - {System.Reflection.MethodBase.GetCurrentMethod()?.Name}", MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }
    }
}
