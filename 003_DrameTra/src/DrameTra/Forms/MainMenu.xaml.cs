using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using EVBEVEL;
using LorroNia;
using POSSPRO_Models;
using POSSPRO_Notifications;
using ZALTEVIK;

namespace DrameTra.Forms
{
    /// <summary>
    /// The main menu opened after login: it shows the company, the user and the shift, opens
    /// every screen that has no other opener, runs the manual sync and logs the user out.
    /// </summary>
    public partial class MainMenu : Window
    {
        /// <summary>
        /// Set by code that closes the menu itself (logout, forced update), so closing does not
        /// ask the user whether to exit the application.
        /// </summary>
        public bool closeWithoutConfirmingAction = false;

        public MainMenu()
        {
            try
            {
                InitializeComponent();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                RefreshCompanyandUserandShiftDisplay();
                RefreshPermissions();
                SolleRia.PrintReports.PrintLoginSlip();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        public void RefreshCompanyandUserandShiftDisplay()
        {
            try
            {
                company_lbl.Content = Session.company.name;
                user_lbl.Content = "User: " + Session.user_profile.firstName + " " + Session.user_profile.lastName;
                shift_lbl.Content = Session.current_shift.id == 0
                    ? "No Open Shift"
                    : "Shift # " + Session.current_shift.shiftNumber.ToString() + " - Opened " + Session.current_shift.openedOnDate + " " + Session.current_shift.openedOnTime;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// A screen whose module has permissions opens only for a user who is allowed at least one
        /// of them; the other screens check their own permissions when they open.
        /// </summary>
        public void RefreshPermissions()
        {
            try
            {
                List<UserPermission> permissions = UserPermissions.LoadRecordsByUserIdandAction("sales, snack_sales, order, x_reading, items, clients, gasoline_items, gasoline_pumps_nozzles, sales_discounts, sales_types, printer_setup, items_and_categories");
                sales_btn.IsEnabled = !Session.isSnackRestaurantInstallation && IsAllowedAny(permissions, "sales");
                snack_sales_btn.IsEnabled = Session.isSnackRestaurantInstallation && IsAllowedAny(permissions, "snack_sales");
                order_btn.IsEnabled = IsAllowedAny(permissions, "order");
                x_reading_btn.IsEnabled = IsAllowedAny(permissions, "x_reading");
                items_btn.IsEnabled = IsAllowedAny(permissions, "items");
                clients_btn.IsEnabled = IsAllowedAny(permissions, "clients");
                gasoline_items_btn.IsEnabled = IsAllowedAny(permissions, "gasoline_items");
                gasoline_pumps_btn.IsEnabled = IsAllowedAny(permissions, "gasoline_pumps_nozzles");
                sales_discounts_btn.IsEnabled = IsAllowedAny(permissions, "sales_discounts");
                sales_types_btn.IsEnabled = IsAllowedAny(permissions, "sales_types");
                printer_setups_btn.IsEnabled = IsAllowedAny(permissions, "printer_setup");
                snack_item_categories_btn.IsEnabled = IsAllowedAny(permissions, "items_and_categories");
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private static bool IsAllowedAny(List<UserPermission> permissions, string action)
        {
            return permissions.Exists(x => x.action == action && x.allowed == "1");
        }

        /// <summary>
        /// Each menu button names in its Tag the window it opens, owned by the menu; the window
        /// itself decides whether it opens maximized.
        /// </summary>
        private void menu_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                UIFormsHelper.OpenForm(((Button)sender).Tag.ToString(), this, false);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// The settings screen closes the loader handed over in flash object "SettingsLoader" once
        /// it has loaded.
        /// </summary>
        private void pos_settings_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Session.SetFlashObject("SettingsLoader", UILoader.OpenLoader(this, "Loading Settings ..."));
                UIFormsHelper.OpenForm("DrameTra.Forms.BasicInformation.Settings.POSSettings.POSSettings", this, false);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void non_scannable_items_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Session.SetFlashVariable("NonScannableItemOpenFromMenu", "yes");
                Session.SetFlashVariable("NonScannableItemWithoutSales", "yes");
                UIFormsHelper.OpenForm("DrameTra.Forms.Transactions.NonScannableItems.NonScannableItems", this, false, true);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void sync_now_btn_Click(object sender, RoutedEventArgs e)
        {
            SyncNowIfSettingsDefined();
        }

        /// <summary>
        /// Syncs with the online ERP, with the progress window open, once this POS has its settings
        /// and unless the sync is paused.
        /// </summary>
        public void SyncNowIfSettingsDefined()
        {
            try
            {
                if (Session.settings.pos_id == 0)
                {
                    Message.Notify("Define the POS Settings before Synchronizing.", "Warning", ToastNotificationType.Warning);
                    return;
                }
                if (SystemPreferences.LoadRecordByDescription("SyncPaused").preferenceValue == "yes")
                {
                    Message.Notify("Sync with Server was Paused!", "Warning", ToastNotificationType.Warning);
                    return;
                }
                // The sync starts once the progress window has opened and listens for its steps.
                Dispatcher.BeginInvoke(new Action(() => Task.Run(() => Sync_data())), System.Windows.Threading.DispatcherPriority.ApplicationIdle);
                UILoader.OpenSyncNowLoader(this);
                RefreshCompanyandUserandShiftDisplay();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// The sync steps, in order: the local transactions go up first, then the basic
        /// information, clients, items, item images and logo come down. It runs on a pool thread;
        /// the SyncNowLoader shows its progress.
        /// </summary>
        public void Sync_data()
        {
            try
            {
                foreach (string part in new[] { "SendDataToServer", "GetBasicInformation", "GetClients", "GetItems", "GetItemsImages", "GetCompanyLogo" })
                {
                    RequestController.SyncNow(part);
                }
                // A downloaded logo is moved into place and shown on the window's thread.
                Dispatcher.Invoke(() => UIFormsHelper.ReplaceBannerImageAfterSync());
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Session.SetFlashVariable("syncErrorM", ex.Message);
            }
        }

        private void logout_btn_Click(object sender, RoutedEventArgs e)
        {
            if (Message.UserValidatedAction("Are you sure you want to Logout?", this, logout_btn))
            {
                Logout();
            }
        }

        /// <summary>
        /// Back to the Login window, with every other window closed.
        /// </summary>
        public void Logout()
        {
            try
            {
                Session.SetSessionVariable("UserLoggedOut", "yes");
                Session.RemoveSessionVariable("userChanged");
                Login login = new Login();
                login.Show();
                foreach (Window window in Application.Current.Windows)
                {
                    if (window != login)
                    {
                        if (window is MainMenu mainMenu)
                        {
                            mainMenu.closeWithoutConfirmingAction = true;
                        }
                        window.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Closing the menu by hand exits the application, after the user confirms it.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (closeWithoutConfirmingAction)
            {
                return;
            }
            if (!Message.UserValidatedAction("Are you sure you want to Exit the Application?", this))
            {
                e.Cancel = true;
                return;
            }
            Application.Current.Shutdown();
        }
    }
}
