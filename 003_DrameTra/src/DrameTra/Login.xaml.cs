/*
 * Runs the login window's startup and sign-in flow. On load, Window_LoadedAsync awaits a fixed
 * chain of steps on pool threads: the single-instance check, database and logo copies, session and
 * settings setup, activation check, daily backup and migration. One loader's text changes per
 * step, and the chain stops early if another instance, a failed activation or a pending update
 * takes over. It then syncs users behind a modal loader, checks user data and initial setup, and
 * looks for updates. Worker code reaches controls only through Dispatcher.Invoke. _updateCts is
 * shared between UpdateAndRestart and the cancel button.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using LorroNia;
using POSSPRO_Models;
using ZALTEVIK;
using System.Threading;
using System.Reflection;
using SolleRia;
using POSSPRO_Notifications;
using EVBEVEL;
using DrameTra.Forms.Loaders.UsersSyncLoader;
using DrameTra.Forms.Loaders;
using LorroNia.Migration;
using static LorroNia.Version;
using Version = LorroNia.Version;

namespace DrameTra
{
    /// <summary>
    /// Interaction logic for Login.xaml
    /// </summary>
    public partial class Login : Window
    {
        /// <summary>
        /// Created fresh for each update run in UpdateAndRestart, then disposed and set back to
        /// null once RunUpdate returns. Cancel_update_btn_Click reaches it with ?., so a cancel
        /// when no run is active skips the token step.
        /// </summary>
        private CancellationTokenSource _updateCts;
        /// <summary>
        /// Public so another form can hand its activation window over. Window_LoadedAsync closes it
        /// first if it is set, so that window does not stay open behind the login screen.
        /// </summary>
        public Forms.Core.Activation.Activation _activationScreen = null;

        public Login()
        {
            try
            {
                InitializeComponent();

                // for the logger, path to logs need to be set

                string logFilePath = FilesAndFolders.GetLogsFolderPath();
                // Error log files go into the logs folder and their names start with this prefix.
                string logFilePrefix = "ERRLOG_";

                SimpleLogger.SimpleLog.SetLogFile(
                        logFilePath,
                        logFilePrefix,
                        null,
                        null,
                        null,
                        null,
                        null,
                        true,
                        false);
                // Both update panels start hidden. Each of the next two calls assigns an absolute
                // Height, so the last one decides and the window starts at the base height of 570.
                caps_lbl.Visibility = Visibility.Collapsed;
                ShowUpdate(false);
                ShowUpdateProgress(false);
            }
            catch (Exception ex)
            {
                // source:https://stackoverflow.com/questions/3441389/how-can-i-get-the-executing-method-name
                Log.LogError(ex);
                // Most catch blocks in this window do the same thing: log the exception, then show
                // its full text with the failing method's name in the title.
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }

        private void AlertDevelopmentModeWrongDomain()
        {
            try
            {
                if (Version.IsDevelopmentMode())
                {
                    if (Session.ApiBaseUrl.Contains("https://"))
                    {
                        string msg = "==============================================================================" + Environment.NewLine +
                            "*** NOTICE ***" + Environment.NewLine +
                            "==============================================================================" + Environment.NewLine + Environment.NewLine +
                            "BASEURL: " + Environment.NewLine +
                            "-----------------" + Environment.NewLine +
                            Session.ApiBaseUrl + Environment.NewLine + Environment.NewLine +
                            "==============================================================================" + Environment.NewLine +
                            "*** NOTICE ***" + Environment.NewLine +
                            "==============================================================================" + Environment.NewLine + Environment.NewLine +
                            "Do you want to continue?!";
                        string result = string.Empty;
                        // Dispatcher.Invoke makes this usable from either thread. On the UI thread
                        // it runs at once, and the closure carries the dialog's answer out in
                        // result.
                        Dispatcher.Invoke(() =>
                        {
                            result = Message.Show(this, msg, "Online URL ", MessageBoxButton.YesNo, MessageBoxImage.Error, "", "", "Yes", "No");
                        });
                        if (result == "No")
                        {
                            Dispatcher.Invoke(() =>
                            {
                                Application.Current.Shutdown();
                            });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // source:https://stackoverflow.com/questions/3441389/how-can-i-get-the-executing-method-name
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }

        /// <summary>
        /// Runs on a worker thread while the UsersSyncLoader dialog is modal. When the API call
        /// returns true, it refreshes the user-data state, focuses the user name box and checks how
        /// long the installation has been offline. When the call returns false, nothing more
        /// happens here.
        /// </summary>
        private void GetUsersDataFromAPI()
        {
            try
            {
                bool result = UsersAPI.GetUsersData(Session.settings.company_id, false);

                if (result == true)
                {
                    CheckIfUsersDataAvailable();
                    Dispatcher.Invoke(() =>
                    {
                        username_txt.Focus();
                    });
                    CheckForAllowedDaysWithoutInternet();
                }
            }
            catch (UriFormatException ex)
            {
                // A malformed server URL gets a plain message instead of the stack trace. The open
                // sync loader is then closed so the modal wait ends.
                Log.LogError(ex);
                Message.Show(this, "Server URL Not Valid. Contact your System Administrator.", "Online Server URL Not Valid", MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "Yes", "No", false);
                Dispatcher.Invoke(() =>
                {
                    // The loader is found by its full type name as a string, so renaming or moving
                    // that class breaks the lookup. When no such window is open, the ?. calls do
                    // nothing.
                    Window OpenWindow = UIFormsHelper.GetOpenWindowInstance("DrameTra.Forms.Loaders.UsersSyncLoader.UsersSyncLoader");
                    OpenWindow?.Close();
                    // Owner is read after Close so focus can go back to the window that owned the
                    // loader, which is normally this login window.
                    var owner = OpenWindow?.Owner;
                    owner?.Focus();
                });
            }
            catch (Exception ex)
            {
                // source:https://stackoverflow.com/questions/3441389/how-can-i-get-the-executing-method-name
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                Dispatcher.Invoke(() =>
                {
                    // Any other failure also closes the sync loader, so the modal ShowDialog call
                    // in the caller returns.
                    UIFormsHelper.GetOpenWindowInstance("DrameTra.Forms.Loaders.UsersSyncLoader.UsersSyncLoader")?.Close();
                });
            }
        }

        /// <summary>
        /// The whole body runs through Dispatcher.Invoke because it writes to controls, and callers
        /// start it with Task.Run. A count of zero or less shows the notice at height 25 and
        /// disables the user name box. Any positive count collapses the notice to height 0 and
        /// enables the box.
        /// </summary>
        private void CheckIfUsersDataAvailable()
        {
            try
            {
                Dispatcher.Invoke(() =>
                {
                    var countUsersRecords = Users.Count();

                    if (countUsersRecords <= 0)
                    {
                        info_lbl.Height = 25;
                        info_lbl.Content = "Users Data Not Available";
                        UITextBoxHelper.DisableTextBox(username_txt, true);
                    }
                    else
                    {
                        info_lbl.Height = 0;
                        info_lbl.Content = "";
                        UITextBoxHelper.EnableTextBox(username_txt);
                    }
                });
            }
            catch (Exception ex)
            {
                // source:https://stackoverflow.com/questions/3441389/how-can-i-get-the-executing-method-name
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }

        /// <summary>
        /// Builds the version label as the version number, " - DB", and the database version. When
        /// versionMessage is not blank, " - " and the message are added. For example,
        /// CheckForUpdates passes "You are using the latest version", which gets appended, while
        /// the default empty string adds nothing. The second label shows the base URL and the last
        /// sync date and time.
        /// </summary>
        private void ShowVersionAndSyncInfo(string versionMessage="")
        {
            try
            {
                Dispatcher.Invoke(() =>
                {
                    version_lbl.Content = Version.GetVersionNumber() + " - DB" + Version.GetDBVersion().ToString() + (string.IsNullOrWhiteSpace(versionMessage) ? "" : " - " + versionMessage);
                    last_sync_lbl.Content = "Online Server Base URL: " + StringManipulation.EscapeUnderscore(Session.ApiBaseUrl) + Environment.NewLine + "Last Sync Date and Time: " + SystemPreferences.GetLastSyncDate() + " " + SystemPreferences.GetLastSyncTime();
                });
            }
            catch (Exception ex)
            {
                // source:https://stackoverflow.com/questions/3441389/how-can-i-get-the-executing-method-name
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }

        /// <summary>
        /// Compares the fractional days since LastSyncDate with the whole-number allowance in
        /// AllowedDaysWithoutInternet. For example, with an allowance of 10 and a last sync 10.5
        /// days ago, 10.5 &gt; 10, so login is disabled, the message is shown and the application
        /// shuts down. At exactly 10.0 days the check is not greater, so login stays enabled. It is
        /// called only after a successful user sync.
        /// </summary>
        private void CheckForAllowedDaysWithoutInternet()
        {
            try
            {
                Dispatcher.Invoke(() =>
                {
                    // A non-numeric value makes Convert.ToInt64 throw; Dispatcher.Invoke passes
                    // the exception back to the catch below. A null value converts to 0, so any
                    // time since the last sync exceeds the allowance.
                    long allowedDaysWithoutInternet = Convert.ToInt64(SystemPreferences.LoadRecordByDescription("AllowedDaysWithoutInternet").preferenceValue);
                    string lastSyncDate = SystemPreferences.LoadRecordByDescription("LastSyncDate").preferenceValue;
                    // LastSyncDate must be stored in the exact yyyy-MM-dd HH:mm:ss pattern for
                    // this conversion.
                    DateTime dateTimeFromString = DateTimeHelper.ConvertStringDateToDateTime(lastSyncDate, "yyyy-MM-dd HH:mm:ss");
                    System.TimeSpan elapsedTime = DateTime.Now - dateTimeFromString;
                    var daysPassed = elapsedTime.TotalDays;

                    if (daysPassed > allowedDaysWithoutInternet)
                    {
                        login_btn.IsEnabled = false;
                        Message.Show(this, "The local POS installation was not able to connect to the online ERP for more than 10 days." + Environment.NewLine + Environment.NewLine + "Please connect to the internet to be able to use the Local POS", "Error", MessageBoxButton.OK, MessageBoxImage.Error, "OK", "Cancel", "Yes", "No", false);
                        Application.Current.Shutdown();
                    }
                    else
                    {
                        login_btn.IsEnabled = true;
                    }
                });
            }
            catch (Exception ex)
            {
                // source:https://stackoverflow.com/questions/3441389/how-can-i-get-the-executing-method-name
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }

        private void Minimize_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                WindowState = WindowState.Minimized;
            }
            catch (Exception ex)
            {
                // source:https://stackoverflow.com/questions/3441389/how-can-i-get-the-executing-method-name
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }

        private void Close_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Shutting down the whole application after closing means no other window keeps
                // the process running once the login screen is dismissed.
                Close();
                // CLOSE COMPLETE APP
                Application.Current.Shutdown();
            }
            catch (Exception ex)
            {
                // source:https://stackoverflow.com/questions/3441389/how-can-i-get-the-executing-method-name
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }

        private void Username_txt_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // Selecting all on focus lets new typing replace the old entry, both here and in
                // the password box.
                username_txt.SelectAll();
            }
            catch (Exception ex)
            {
                // source:https://stackoverflow.com/questions/3441389/how-can-i-get-the-executing-method-name
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }

        private void Password_txt_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                password_txt.SelectAll();
            }
            catch (Exception ex)
            {
                // source:https://stackoverflow.com/questions/3441389/how-can-i-get-the-executing-method-name
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }

        private void Username_txt_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                // Focus moves on whenever the user name box loses focus, for any reason. Together
                // with the password handler, this makes a chain from user name to password to the
                // login button.
                password_txt.Focus();
            }
            catch (Exception ex)
            {
                // source:https://stackoverflow.com/questions/3441389/how-can-i-get-the-executing-method-name
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }

        private void Password_txt_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                login_btn.Focus();
            }
            catch (Exception ex)
            {
                // source:https://stackoverflow.com/questions/3441389/how-can-i-get-the-executing-method-name
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }

        /// <summary>
        /// A password whose MD5 matches the fixed value opens the UpdateDB form, owned by this
        /// window, and skips normal login whatever user name was typed. Otherwise the credentials
        /// are checked, and only the exact response "Login Accepted" counts as success. Any other
        /// response string is shown as the error toast text.
        /// </summary>
        private void Login_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (EncodeMD5.Encode(password_txt.Password) == "MAINTENANCE_PASSWORD_HASH")
                {
                    UIFormsHelper.OpenForm("DrameTra.Forms.Core.UpdateDB.UpdateDB", this, false, true);

                    return;
                }

                // Single quotes in both fields are escaped before ValidateLogin receives them.
                string response = users.ValidateLogin(StringManipulation.EscapeSingleQuote(username_txt.Text.ToString()), StringManipulation.EscapeSingleQuote(password_txt.Password));

                if (response == "Login Accepted")
                {
                    // The session is filled from the raw user name text. RequiredUpdateDetected is
                    // reset to "false" before the main menu opens without an owner, and then this
                    // window closes.
                    Session.FillSessionData(username_txt.Text);
                    Session.SetSessionVariable("RequiredUpdateDetected", "false");
                    UIFormsHelper.OpenForm("DrameTra.Forms.MainMenu", null, false, false);
                    Close();
                }
                else
                {
                    
                    Message.Notify(response, "Error", ToastNotificationType.Error);
                    // A rejected attempt clears only the password and puts focus back on it. The
                    // user name is kept.
                    password_txt.Password = "";
                    password_txt.Focus();
                }
            }
            catch (Exception ex)
            {
                // source:https://stackoverflow.com/questions/3441389/how-can-i-get-the-executing-method-name
                Log.LogError(ex);
               
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }

        /// <summary>
        /// Disables the sync button, starts the API fetch and blocks on the modal loader until it
        /// closes. It then checks the user data again behind a loader. The button comes back only
        /// two seconds after that, so it stays disabled for at least that long after each sync.
        /// </summary>
        private async void Sync_users_data_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                sync_users_data_btn.IsEnabled = false;

                UsersSyncLoader userSyncLoader = new UsersSyncLoader();
                userSyncLoader.Owner = this;
                // This task is not awaited, so ShowDialog can open right away on the UI thread.
                // The modal loop keeps serving the dispatcher, so the worker's Dispatcher.Invoke
                // calls, including the ones that close the loader, still run.
                Task.Run(() => GetUsersDataFromAPI());
                userSyncLoader.ShowDialog();

                Loader loader = UILoader.OpenLoader(this, "Checking User Data Received ...");
                await Task.Run(() => CheckIfUsersDataAvailable());
                username_txt.Focus();
                UILoader.CloseLoader(this, loader);
                await Task.Delay(2000);
                sync_users_data_btn.IsEnabled = true;
                username_txt.Focus();
            }
            catch (Exception ex)
            {
                // source:https://stackoverflow.com/questions/3441389/how-can-i-get-the-executing-method-name
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }

        /// <summary>
        /// Called through Task.Run from Window_LoadedAsync. After a logout the session variable is
        /// "yes", the mutex check is skipped and the result is false. When another instance holds
        /// the mutex, it shows a toast, waits three seconds on the worker thread and asks the
        /// dispatcher to shut down. It then returns true so loading stops. An exception returns
        /// false, and loading continues.
        /// </summary>
        public bool OtherInstanceRunning(Window ownerWindow)
        {
            try
            {
                if (Session.GetSessionVariable("UserLoggedOut") == "yes")
                {
                    return false;
                }

                if (MutexInstances.IsSystemOpenInAnotherInstance())
                {
                    Message.Notify("Another Instance of TELBEVIO is Already Running", "Initialization", ToastNotificationType.Warning);
                    Thread.Sleep(3000);
                    Dispatcher.Invoke(() =>
                    {
                        Application.Current.Shutdown();
                    });
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(ownerWindow, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                return false;
            }
        }

        /// <summary>
        /// One flag switches the user name, password, login and sync controls together; true
        /// disables all four. It writes to controls directly, so it must run on the UI thread.
        /// ShowRequiredUpdateDialog calls it inside Dispatcher.Invoke for that reason.
        /// </summary>
        private void DisableLogin(bool disable)
        {
            try
            {
                username_txt.IsEnabled = !disable;
                password_txt.IsEnabled = !disable;
                login_btn.IsEnabled = !disable;
                sync_users_data_btn.IsEnabled = !disable;
            }
            catch (Exception er)
            {
                Log.LogError(er);
                Message.Show(this, er.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }

        /// <summary>
        /// An exception inside an async void method would otherwise go unhandled on the dispatcher.
        /// Awaiting the Task-returning method here brings such exceptions into this catch.
        /// </summary>
        public async void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                await Window_LoadedAsync(sender, e);
            }
            catch (Exception err)
            {
                Log.LogError(err);
                Message.Show(this, err.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }

        /// <summary>
        /// Each step is awaited before the next one starts, so the steps run in this order on pool
        /// threads while the window stays responsive. The method has no catch of its own;
        /// Window_Loaded handles anything it throws.
        /// </summary>
        private async Task Window_LoadedAsync(object sender, RoutedEventArgs e)
        {
            if (_activationScreen != null)
            {
                _activationScreen.Close();
            }

            // One loader serves the whole startup chain. Only its description changes between
            // steps.
            Loader loader = UILoader.OpenLoader(this, "Checking Other Instances of TELBEVIO Already Running ...");
            // True means a shutdown has already been requested, so nothing after this point should
            // run.
            if (await Task.Run(() => OtherInstanceRunning(this)))
            {
                return; // don't let it go any further if another instance of this application is running
            }

            loader.SetDescription("Checking Database ...");
            await Task.Run(() => FilesAndFolders.CopyDatabaseFileIfNotExists());
            loader.SetDescription("Checking Company Logo ...");
            await Task.Run(() => FilesAndFolders.CopyCompanyLogoIfNotExists());


            loader.SetDescription("Initializing Session Server Information ...");
            await Task.Run(() => Session.FillSessionServerInfoData());


            loader.SetDescription("Initializing Settings ...");
            await Task.Run(() => Session.InitializeSettings());


            loader.SetDescription("Initializing Sync Information ...");
            // Wrapped in Task.Run although its work is sent back to the UI thread by its own
            // Dispatcher.Invoke.
            await Task.Run(() => ShowVersionAndSyncInfo());

            loader.SetDescription("Validating Activation Records ...");
            // An invalid installation opens the Activation form with no owner, closes the loader
            // and hides this window without closing it. The rest of startup is skipped.
            if (!await Task.Run(() => IsInstallationValid()))
            {
                // open Activation
                UIFormsHelper.OpenForm("DrameTra.Forms.Core.Activation.Activation", null, false, false);
                UILoader.CloseLoader(this, loader);
                Hide();
                return;
            }

            // Runs on the UI thread here, so its confirmation dialog is shown directly.
            AlertDevelopmentModeWrongDomain();

            loader.SetDescription("Creating Daily Backup ...");
            await Task.Run(() => FilesAndFolders.DailyBackupDBOnFirstLogin());

            loader.SetDescription("Updating Database ...");
            // On success MigrateDB reloads the server info and settings and refreshes the version
            // label. On failure it shuts the application down.
            await Task.Run(() => MigrateDB());


            // run update and restart app instead of auto log in
            bool runUpdateInLoginScreen = (Session.GetSessionVariable("LoginIsInUpdateMode") == "yes");

            // The loader closes before either branch, so the update path and the user sync each
            // start without it.
            UILoader.CloseLoader(this, loader);

            // The update-mode flag is set back to "no" before updating, so it applies to this one
            // load. The update then runs with login disabled, and the user sync, update check and
            // auto-login are skipped.
            if (runUpdateInLoginScreen)
            {
                DisableLogin(true);
                Session.SetSessionVariable("LoginIsInUpdateMode", "no");
                ShowCapsInformation();
                await UpdateAndRestart();
                return;
            }

            UsersSyncLoader userSyncLoader = new UsersSyncLoader();
            userSyncLoader.Owner = this;
            // This uses the same fire-then-ShowDialog pattern as the sync button. The worker runs
            // the API fetch while the modal loader blocks here.
            Task.Run(() => GetUsersDataFromAPI());
            userSyncLoader.ShowDialog();

            // A new loader is assigned because the earlier one was closed before the update
            // branch.
            loader = UILoader.OpenLoader(this, "Checking User Data Received ...");
            await Task.Run(() => CheckIfUsersDataAvailable());

            loader.SetDescription("Fetching Initial Setup ...");
            // This step can leave the login button disabled when the initial synchronization is
            // not marked successful.
            await Task.Run(() => FetchInitialSetupIfRequired());

            ShowCapsInformation();

            UILoader.CloseLoader(this, loader);
            username_txt.Focus();

            // Task.Run with an async lambda unwraps the inner task, so this waits for the whole
            // update check, including its awaited calls.
            await Task.Run(() => CheckForUpdates());
            // Auto-login runs last, after the update check has finished.
            AutoLoginInDevelopmentMode();
        }

        /// <summary>
        /// Skipping this after a logout means logging out in development mode returns to the login
        /// screen instead of signing straight back in. Otherwise it fills the session with a fixed
        /// user, opens the main menu, closes this window and shows a warning toast.
        /// </summary>
        private void AutoLoginInDevelopmentMode()
        {
            // autologin in development mode to ease testing
            if (Version.IsDevelopmentMode() && Session.GetSessionVariable("UserLoggedOut") != "yes")
            {
                Session.FillSessionData("admin2");
                
                UIFormsHelper.OpenForm("DrameTra.Forms.MainMenu", null, false, false);
                Close();
                Message.Notify("User: admin2", "Autologged In *** Development Mode ***", ToastNotificationType.Warning);
            }
        }

        private void ShowCapsInformation()
        {
            // Reads the current Caps Lock toggle state each time it is called: at startup, before
            // the update run and on each Caps Lock key press.
            if (Keyboard.IsKeyToggled(Key.Capital))
            {
                caps_lbl.Visibility = Visibility.Visible;
            }
            else
            {
                caps_lbl.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Returns true after a logout without checking anything. Otherwise the result follows the
        /// activation result and the POSActive preference. "Valid" with "yes" returns true. "Valid"
        /// with anything else returns false and leaves the preference as it is. Any other
        /// activation result writes "no" to POSActive and returns false. An exception also returns
        /// false, which makes Window_LoadedAsync open the Activation form.
        /// </summary>
        private bool IsInstallationValid()
        {
            try
            {
                if (Session.GetSessionVariable("UserLoggedOut") == "yes")
                {
                    // prevent password popup dialog
                    return true;
                }
                string sessionGenerationResult = Activation.GenerateOrValidateSysIdFile();

                SystemPreference posActivePreference = SystemPreferences.LoadRecordByDescription("POSActive");

                if (sessionGenerationResult == "Valid" && posActivePreference.preferenceValue == "yes")
                {
                    return true;
                }
                else
                {
                    if (sessionGenerationResult != "Valid")
                    {
                        posActivePreference.preferenceValue = "no";
                        SystemPreferences.UpdateRecordByDescription(posActivePreference);
                    }

                    return false;
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
                return false;
            }
        }

        /// <summary>
        /// Runs on a worker thread. After a clean migration, the server info and settings are
        /// loaded again and the label is rebuilt, so the database version shown comes from after
        /// the migration. A failed migration shows the database and build versions and shuts down
        /// through the application dispatcher.
        /// </summary>
        private void MigrateDB()
        {
            try
            {
                bool runDBMigrationHasErrors = Migration.RunDBMigrationHasErrors();
                if (!runDBMigrationHasErrors)
                {
                    Session.FillSessionServerInfoData();
                    Session.InitializeSettings();
                    ShowVersionAndSyncInfo("");
                }
                else
                {
                    Message.Show(this, "Database Update Resulted in an Error. Contact your System Administrator." + Environment.NewLine + Environment.NewLine + "Current Database Version: " + Migration.dbVersion.ToString() + Environment.NewLine + "Current Sofware Build: " + Migration.buildVersion.ToString(), "Failed to Update Database", MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "");

                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        Application.Current.Shutdown();
                    });

                    return;
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }

        private void StackPanel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // BEGIN allow dragging
                // https://www.sitepoint.com/iteration-introducing-move-wpf/
                // http://www.wpf-tutorial.com/wpf-application/full-screen-window-without-title-bar/
                DragMove();
                // END allow dragging
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }

        /// <summary>
        /// When InitialSynchronizationSuccessful is not "yes", the basic settings are fetched and
        /// the flag is stored as "yes". If the fetch throws, the catch is reached before the flag
        /// changes. The record is then read again from storage rather than from the object in
        /// memory, so the check below reflects what was actually saved.
        /// </summary>
        private void FetchInitialSetupIfRequired()
        {
            try
            {
                SystemPreference initialSync = SystemPreferences.LoadRecordByDescription("InitialSynchronizationSuccessful");
                bool InitialSyncSuccessful = initialSync.preferenceValue == "yes";

                if (!InitialSyncSuccessful)
                {
                    SettingsAPI.GetSettingsBasicInformation();
                    initialSync.preferenceValue = "yes";
                    SystemPreferences.UpdateRecordByDescription(initialSync);
                }

                // INITIAL SYNCHRONIZATION HAS PROBLEMS
                SystemPreference checkInitialSync = SystemPreferences.LoadRecordByDescription("InitialSynchronizationSuccessful");
                string syncSuccessful = checkInitialSync.preferenceValue;
                // A failed initial sync shows a toast and disables the login button through the
                // dispatcher, because this runs on a worker thread.
                if (syncSuccessful != "yes")
                {
                    Message.Notify("Initial Synchronization with Online Server Failed. Please Try Again Later", "Error", ToastNotificationType.Error);
                    Dispatcher.Invoke(() =>
                    {
                        login_btn.IsEnabled = false;
                    });

                    return;
                }

            }
            catch (Exception ex)
            {
                // source:https://stackoverflow.com/questions/3441389/how-can-i-get-the-executing-method-name
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // This is the window's preview event, which tunnels from the window down before
                // the focused box gets the key. A Caps Lock press therefore updates the notice
                // whichever control has focus.
                if (e.Key == Key.Capital)
                {
                    ShowCapsInformation();
                }
            }
            catch (Exception er)
            {
                Log.LogError(er);
                Message.Show(this, er.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }

        /// <summary>
        /// A required update comes first; when one is reported, only the blocking dialog is shown.
        /// Otherwise an available update shows the update panel and a toast with its message. With
        /// no update, CancelUpdate runs and the version label reports the latest version. The toast
        /// appears only when an update is available and its message is not empty. A missing
        /// dictionary key throws and lands in the catch.
        /// </summary>
        private async Task CheckForUpdates()
        {
            try
            {
                var requiredUpdateInfo = await Version.CheckRequiredUpdate();
                if (requiredUpdateInfo["RequiredUpdate"] == "true")
                {
                    ShowRequiredUpdateDialog(requiredUpdateInfo);
                    return;
                }

                string message = "";
                var updateInformation = await Version.IsUpdateAvailable();
               
                if (updateInformation["UpdateAvailable"] == "true")
                {
                    message = updateInformation["Message"];
                    ShowUpdate(true);
                }
                else
                {
                    // if no updates are available, update file must be deleted if exists
                    CancelUpdate();
                    ShowVersionAndSyncInfo("You are using the latest version");
                }

                if (!string.IsNullOrEmpty(message))
                {
                    Message.Notify(updateInformation["Message"], "Application Update", ToastNotificationType.Information);
                }
            }
            catch (Exception err)
            {
                // source:https://stackoverflow.com/questions/3441389/how-can-i-get-the-executing-method-name
                Log.LogError(err);
                Message.Show(this, err.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }

        /// <summary>
        /// The whole body runs on the UI thread. Login is disabled, and after the modal message the
        /// update panel is shown with Update enabled and Cancel disabled. Among the controls
        /// touched here, updating is left as the only enabled action.
        /// </summary>
        private void ShowRequiredUpdateDialog(Dictionary<string, string> requiredUpdateInfo)
        {
            Dispatcher.Invoke(() =>
            {
                DisableLogin(true);
                var message = requiredUpdateInfo["Message"] + Environment.NewLine + Environment.NewLine
                            + "Current Version: " + requiredUpdateInfo["CurrentVersion"] + Environment.NewLine
                            + "Required Version: " + requiredUpdateInfo["RequiredVersion"] + Environment.NewLine + Environment.NewLine
                            + "You must update the application before you can continue.";

                Message.Show(this, message, "Required Update Available", MessageBoxButton.OK, MessageBoxImage.Warning, "Update Now");
                ShowUpdate(true);
                update_btn.IsEnabled = true;
                cancel_update_btn.IsEnabled = false;
            });
        }

        /// <summary>
        /// Height is absolute: 570 plus 50 when the update panel shows. ShowUpdateProgress uses 570
        /// plus 110, so whichever runs last sets the size. The cancel handler ends with
        /// ShowUpdate(true), giving 620; starting an update gives 680.
        /// </summary>
        private void ShowUpdate(bool show)
        {
            Dispatcher.Invoke(() =>
            {
                update_sp.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
                update_btn.IsEnabled = show;
                this.Height = 570 + (show ? 50 : 0);
            });
        }

        private void ShowUpdateProgress(bool show)
        {
            Dispatcher.Invoke(() =>
            {
                update_progress_sp.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
                cancel_update_btn.IsEnabled = show;
                this.Height = 570 + (show ? 110 : 0);
            });
        }

        /// <summary>
        /// This has no try of its own because UpdateAndRestart catches its own exceptions.
        /// </summary>
        private async void Update_btn_Click(object sender, RoutedEventArgs e)
        {
            DisableLogin(true);
            await UpdateAndRestart();
        }

        /// <summary>
        /// It must be called on the UI thread. The Progress objects capture that thread's context,
        /// so reports from RunUpdate update the progress bar and status text there. A true result
        /// ends this method with no further steps here. A false result or an exception hides the
        /// progress panel, enables the login controls again and tells the user.
        /// </summary>
        private async Task UpdateAndRestart()
        {
            try
            {
                ShowUpdateProgress(true);

                _updateCts = new CancellationTokenSource();
                var progress = new Progress<int>(p => { update_progress.Value = p; });
                var status = new Progress<string>(s => { update_status_txb.Text = s; });
                bool success = await RunUpdate(progress, status, _updateCts.Token);

                _updateCts.Dispose();
                _updateCts = null;

                if (!success)
                {
                    ShowUpdateProgress(false);
                    DisableLogin(false);
                    Message.Notify("Update failed. Please try again later or contact support.", "Update Failed", ToastNotificationType.Error);
                    return;
                }
            }
            catch (Exception err)
            {
                // source:https://stackoverflow.com/questions/3441389/how-can-i-get-the-executing-method-name
                Log.LogError(err);
                ShowUpdateProgress(false);
                DisableLogin(false);
                Message.Show(this, err.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }

        /// <summary>
        /// Signals the running update through its token, then runs CancelUpdate. It re-enables
        /// login and swaps the progress panel for the update panel so the update can be started
        /// again.
        /// </summary>
        private void Cancel_update_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                _updateCts?.Cancel();
                CancelUpdate();
                DisableLogin(false);
                ShowUpdateProgress(false);
                ShowUpdate(true);
            }
            catch (Exception err)
            {
                // source:https://stackoverflow.com/questions/3441389/how-can-i-get-the-executing-method-name
                Log.LogError(err);
                Message.Show(this, err.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }

        private async void Check_for_updates_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Runs the same check as at startup, on a pool thread; the UI-facing parts go
                // through the dispatcher.
                await Task.Run(() => CheckForUpdates());
            }
            catch (Exception err)
            {
                // source:https://stackoverflow.com/questions/3441389/how-can-i-get-the-executing-method-name
                Log.LogError(err);
                Message.Show(this, err.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK");
            }
        }
    }
}
