/*
 * Shows the application's version and build time and lets the user check for updates. The update
 * button first asks whether a required update exists. If one is reported, it is shown and the user
 * is logged out through the owning MainMenu with LoginIsInUpdateMode set to "yes". Only when no
 * update is required does it ask about an optional one, which the user can accept the same way or
 * decline, which cancels it. The result dictionaries are read by fixed keys, and a flag counts as
 * set only when its value is exactly "true".
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using LorroNia;
using SolleRia;
using POSSPRO_Models;
using System.Reflection;
using System.Windows.Media.Animation;
using POSSPRO_Notifications;
using DrameTra.Forms.Menus;

namespace DrameTra.Forms.Menus
{
    /// <summary>
    /// Interaction logic for AboutPage.xaml
    /// </summary>
    public partial class AboutPage : Window
    {
        public AboutPage()
        {
            try
            {
                InitializeComponent();
                FillData();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), String.Concat("POSSPRO ERROR - " , MethodBase.GetCurrentMethod().Name), MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "");
            }
        }
        private void FillData()
        {
            try
            {
                version_lbl.Content = LorroNia.Version.GetVersionNumber();
                // The release date shown is the linker time of the executing assembly, not a
                // stored setting.
                release_date.Content = LorroNia.Version.GetLinkerTime(Assembly.GetExecutingAssembly());

            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), String.Concat("POSSPRO ERROR - " , MethodBase.GetCurrentMethod().Name), MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "");
            }
        }
        private void About_back_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The window closes first. Then the owner, if there is one, is re-enabled, shown
                // and focused, so a caller that disabled or hid it gets it back.
                this.Close();
                if (this.Owner != null)
                {
                    this.Owner.IsEnabled = true;
                    this.Owner.Focusable = true;
                    this.Owner.Show();
                    this.Owner.Focus();
                }

            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), String.Concat("POSSPRO ERROR - " , MethodBase.GetCurrentMethod().Name), MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "");
            }
        }

        /// <summary>
        /// The handler is async void, so both update checks run without blocking the window, and
        /// the toast appears before the first await.
        /// </summary>
        private async void About_check_for_updates_Click(object sender, RoutedEventArgs e)
        {
            // Show immediate feedback
            Message.Notify("Checking for updates...", "Update Check", ToastNotificationType.Information);

            // Check for required updates first
            var requiredUpdateInfo = await LorroNia.Version.CheckRequiredUpdate();

            if (requiredUpdateInfo["RequiredUpdate"] == "true")
            {
                // Required update found - logout and force update
                string message = requiredUpdateInfo["Message"] + Environment.NewLine + Environment.NewLine +
                               "Current Version: " + requiredUpdateInfo["CurrentVersion"] + Environment.NewLine +
                               "Required Version: " + requiredUpdateInfo["RequiredVersion"] + Environment.NewLine + Environment.NewLine +
                               "You must update the application before you can continue.";

                // This dialog offers a single button, and the code goes on to the logout step
                // whatever the user does.
                Message.Show(this, message, "Required Update Available", MessageBoxButton.OK, MessageBoxImage.Warning, "Update Now", "", "", "");

                // Force logout and update
                var mainMenu = this.Owner as MainMenu;
                // If Owner is not a MainMenu, the as cast yields null and the method returns
                // without logging out.
                if (mainMenu != null)
                {
                    Session.SetSessionVariable("LoginIsInUpdateMode", "yes");
                    mainMenu.Logout();
                }
                return;
            }

            // Check for optional updates
            var updateInformation = await LorroNia.Version.IsUpdateAvailable();

            if (updateInformation["UpdateAvailable"] == "true")
            {
                // Only a "Yes" reply takes the logout path; any other reply cancels the pending
                // update through CancelUpdate.
                string messageResult = Message.Show(this, updateInformation["Message"] + Environment.NewLine + "Do you want to Update and Restart the Application?", "Update Available", MessageBoxButton.YesNo, MessageBoxImage.Question, "OK", "Cancel", "Yes", "No", false);
                if (messageResult == "Yes")
                {

                    var mainMenu = this.Owner as MainMenu;
                    if (mainMenu != null)
                    {
                        Session.SetSessionVariable("LoginIsInUpdateMode", "yes");
                        mainMenu.Logout();
                    }
                }
                else
                {
                    LorroNia.Version.CancelUpdate();
                }
            }
            else
            {
                // When no update is available, the reply's Message text is shown as a warning
                // toast.
                Message.Notify(updateInformation["Message"], "No Updates Available", ToastNotificationType.Warning);
            }
        }
    }
}
