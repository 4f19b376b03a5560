/*
 * Counts down about ten seconds, then, unless cancelled, checks connectivity and the application
 * version before handing off to a sync progress window. Window_Loaded sets the one-second interval
 * and attaches idleTimer_Tick, which lowers totalSeconds and redraws the header, countdown and
 * progress bar on each tick. When the count reaches zero the tick stops the timer and runs, in
 * order, a connection check, a cached and then a server-side required-update check, an
 * optional-update notice, and finally a background sync. The sync reports its results to
 * SyncAfterTransactionsLoader through session flash variables. A required update goes to
 * HandleRequiredUpdate instead, which logs the user out.
 */
using System;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace DrameTra.Forms.Loaders.IdleSyncLoader
{
    public partial class IdleSyncLoader : Window
    {
        private System.Windows.Threading.DispatcherTimer timer = new System.Windows.Threading.DispatcherTimer();

        /// <summary>
        /// Starts one above maxSeconds because each tick decrements before drawing, so the first
        /// tick redraws the same 10 the constructor shows, and the eleventh tick reaches 0 and
        /// starts the sync.
        /// </summary>
        private int totalSeconds = 11;
        /// <summary>
        /// Also used as the progress bar's Maximum; progress is maxSeconds minus the seconds left.
        /// </summary>
        private int maxSeconds = 10;

        public IdleSyncLoader()
        {
             InitializeComponent();

            // Setting IsEnabled starts the timer here, but its one-second interval and Tick
            // handler are only set in Window_Loaded.
            timer.IsEnabled = true;

            header_lbl.Content = "Syncing in 10 seconds...";
            countdown_lbl.Content = "10";
            progress_bar.Maximum = maxSeconds;
            progress_bar.Value = 0;

            // Keyboard focus starts on the cancel button, so a key press acts on cancel rather
            // than on anything else in the window.
            cancel_btn.Focus();
        }

        /// <summary>
        /// Runs once a second on the UI thread; it is async so it can await the version checks, and
        /// exceptions thrown after an await still land in this method's catch.
        /// </summary>
        private async void idleTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                totalSeconds--;
                int remaining = totalSeconds;

                // Pluralises the label: remaining 1 gives "Syncing in 1 second...", remaining 3
                // gives "Syncing in 3 seconds...".
                header_lbl.Content = $"Syncing in {remaining} second{(remaining != 1 ? "s" : "")}...";
                countdown_lbl.Content = remaining.ToString();
                // Progress grows as time runs out: remaining 4 gives 10 - 4 = 6 of 10.
                progress_bar.Value = maxSeconds - remaining;

                if (totalSeconds <= 0)
                {
                    // Stopping the timer before any await means no later tick can start a second
                    // sync while this one is still checking versions.
                    timer.Stop();

                    // Without a server connection nothing else runs: the window shows a failed
                    // state, raises an error toast and closes itself after five seconds.
                    if (!LorroNia.Internet.IsConnectionToServerAvailable())
                    {
                        header_lbl.Content = "No Internet Connection";
                        countdown_lbl.Content = "!";
                        progress_bar.Value = maxSeconds;

                        POSSPRO_Notifications.Message.Notify(
                            "No internet connection available. Sync cannot proceed.",
                            "Sync Cancelled",
                            POSSPRO_Notifications.ToastNotificationType.Error
                        );

                        // A separate one-shot timer does the delayed close; stopping it inside its
                        // own Tick keeps it from firing again.
                        System.Windows.Threading.DispatcherTimer autoCloseTimer = new System.Windows.Threading.DispatcherTimer();
                        autoCloseTimer.Interval = System.TimeSpan.FromSeconds(5);

                        autoCloseTimer.Tick += (s, args) =>
                        {
                            autoCloseTimer.Stop();
                            this.Close();
                        };

                        autoCloseTimer.Start();

                        return;
                    }

                    // A required update already flagged in this session is acted on without asking
                    // the server again.
                    if (LorroNia.Session.GetSessionVariable("RequiredUpdateDetected") == "true")
                    {
                        string message = "A required update is available. You must update the application before you can continue." + Environment.NewLine + Environment.NewLine +
                                       "Please update the application to continue using the system.";

                        POSSPRO_Notifications.Message.Show(this, message, "Required Update Available", MessageBoxButton.OK, MessageBoxImage.Exclamation, "Update Now", "", "", "", true);

                        HandleRequiredUpdate();
                        return;
                    }


                    // The result is read by the key RequiredUpdate, and when that is "true" also
                    // by Message, CurrentVersion and RequiredVersion.
                    var requiredUpdateInfo = await LorroNia.Version.CheckRequiredUpdate();

                    if (requiredUpdateInfo["RequiredUpdate"] == "true")
                    {
                        // Caching the flag makes the session check above take over on any later
                        // countdown in this session.
                        LorroNia.Session.SetSessionVariable("RequiredUpdateDetected", "true");

                        string message = requiredUpdateInfo["Message"] + Environment.NewLine + Environment.NewLine +
                                       "Current Version: " + requiredUpdateInfo["CurrentVersion"] + Environment.NewLine +
                                       "Required Version: " + requiredUpdateInfo["RequiredVersion"] + Environment.NewLine + Environment.NewLine +
                                       "You must update the application before you can continue.";

                        POSSPRO_Notifications.Message.Show(this, message, "Required Update Available", MessageBoxButton.OK, MessageBoxImage.Exclamation, "Update Now", "", "", "", true);

                        HandleRequiredUpdate();
                        return;
                    }

                    // An optional update only produces an information toast; the sync still goes
                    // ahead.
                    var updateInformation = await LorroNia.Version.IsUpdateAvailable();

                    if (updateInformation["UpdateAvailable"] == "true")
                    {
                        POSSPRO_Notifications.Message.Notify("Update Available: " + updateInformation["Message"],
                            "Update Available", POSSPRO_Notifications.ToastNotificationType.Information);
                    }

                    Forms.Loaders.SyncAfterTransactionsLoader.SyncAfterTransactionsLoader loader = new Loaders.SyncAfterTransactionsLoader.SyncAfterTransactionsLoader();
                    // The loader takes this window's owner rather than this window, since this
                    // window is closed before the loader is shown.
                    loader.Owner = this.Owner;
                    
                    // The sync runs off the UI thread and is not awaited; the loader follows its
                    // progress only by polling session flash variables.
                    Task.Run(() =>
                    {
                        // Connectivity is checked again on the worker thread, since the earlier
                        // check came before the version queries; the four requests then run in
                        // this fixed order.
                        if (LorroNia.Internet.IsConnectionToServerAvailable())
                        {
                            ZALTEVIK.RequestController.SyncAfterTransactions("SendDataToServer", 0, true);
                            EVBEVEL.UILoader.DoEvents();
                            ZALTEVIK.RequestController.SyncAfterTransactions("GetClients", 0, true);
                            EVBEVEL.UILoader.DoEvents();
                            ZALTEVIK.RequestController.SyncAfterTransactions("GetItems", 0, true);
                            EVBEVEL.UILoader.DoEvents();
                            ZALTEVIK.RequestController.SyncAfterTransactions("itemImagesSyncInfo", 0, true);
                            EVBEVEL.UILoader.DoEvents();
                        }
                        else
                        {
                            // On failure each status key gets the same text; the loader polls four
                            // of these keys and shows each as a red failure line.
                            LorroNia.Session.SetFlashVariable("basicInformationSyncInfo", "No Connection to Server");
                            LorroNia.Session.SetFlashVariable("clientsSyncInfo", "No Connection to Server");
                            LorroNia.Session.SetFlashVariable("itemsSyncInfo", "No Connection to Server");
                            LorroNia.Session.SetFlashVariable("itemImagesSyncInfo", "No Connection to Server");
                            LorroNia.Session.SetFlashVariable("sendDataToServerInfo", "No Connection to Server");
                        }
                    });

                    
                    // ShowDialog blocks this handler until the loader closes; the countdown timer
                    // is already stopped, so no tick runs meanwhile.
                    this.Close();                   
                    loader.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true); ;
            }
        }

        private void Window_LostFocus(object sender, RoutedEventArgs e)
        {
            // Pulls keyboard focus back to this window whenever it loses it.
            this.Focus();
        }

        private void StackPanel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Lets the user drag the window by this panel; DragMove throws if the left button
                // is no longer down, which the catch reports.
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
                // Until these run, the timer started in the constructor has no handler, so no
                // countdown happens before the window is loaded.
                timer.Interval = TimeSpan.FromSeconds(1);
                timer.Tick += new EventHandler(idleTimer_Tick);
                timer.Start();
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void Close_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Stopping the timer means no further tick can reach the sync after the user
                // cancels.
                timer.Stop();
                this.Close();
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Runs on every close path, including the auto-close and HandleRequiredUpdate; Owner
            // must be set, because its type name is used to refocus the owning form.
            timer.Tick -= new EventHandler(idleTimer_Tick);
            EVBEVEL.UIFormsHelper.FocusOnForm(Owner.GetType().ToString());
        }

        /// <summary>
        /// Forces a logout for a required update; the two session flags are set before any window
        /// is closed or opened.
        /// </summary>
        private void HandleRequiredUpdate()
        {
            try
            {
                LorroNia.Session.SetSessionVariable("LoginIsInUpdateMode", "yes");

                LorroNia.Session.SetSessionVariable("UserLoggedOut", "yes");

                Window ownerWindow = this.Owner;
                if (ownerWindow is MainMenu ownerMainMenu)
                {
                    // With a MainMenu owner, that window's own Logout does the work, invoked
                    // through the application dispatcher.
                    System.Windows.Application.Current.Dispatcher.Invoke(() => ownerMainMenu.Logout());
                }
                else
                {
                    // Otherwise a fresh Login is opened first, then every window except this one
                    // and any Login is closed; MainMenu windows are flagged to close without their
                    // confirmation step.
                    Login loginForm = new Login();
                    loginForm.Show();

                    foreach (Window window in System.Windows.Application.Current.Windows)
                    {
                        if (window != this && window != loginForm && !(window is Login))
                        {
                            if (window is MainMenu mainMenu)
                            {
                                mainMenu.closeWithoutConfirmingAction = true;
                            }
                            window.Close();
                        }
                    }
                }

                // This window closes last, which runs Window_Closing and refocuses the owner.
                this.Close();
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }
    }
}
