/*
 * Re-validates a user at the till and applies that user's permissions to the sales window that
 * owns this dialog. The typed credentials are escaped for single quotes and passed to
 * users.ValidateLogin; only the exact reply "Login Accepted" counts as success. On success,
 * Session.isSnackRestaurantInstallation decides whether Owner is cast to the snack-restaurant or
 * the standard sales form, so the caller must set Owner to the matching form before showing this
 * window. Focus handlers walk the user from user name to password to the login button, and a label
 * warns while Caps Lock is on.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using LorroNia;
using SolleRia;
using POSSPRO_Notifications;
using POSSPRO_Models;
using System.Collections.Generic;
using Message = POSSPRO_Notifications.Message;

namespace DrameTra.Forms.ManagerLogin
{
    /// <summary>
    /// Interaction logic for ManagerLogin.xaml
    /// </summary>
    public partial class ManagerLogin : Window
    {
        public ManagerLogin()
        {
            try
            {
                InitializeComponent();
                // The label starts hidden; Window_Loaded then sets it from the real Caps Lock
                // state.
                caps_lbl.Visibility = Visibility.Hidden;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), String.Concat("POSSPRO ERROR - ", MethodBase.GetCurrentMethod().Name), MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "");
            }
        }

        private void close_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Close();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), String.Concat("POSSPRO ERROR - ", MethodBase.GetCurrentMethod().Name), MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "");
            }
        }

        /// <summary>
        /// Selecting all on focus lets a new entry overwrite the old user name instead of being
        /// appended to it.
        /// </summary>
        private void username_txt_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                username_txt.SelectAll();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), String.Concat("POSSPRO ERROR - ", MethodBase.GetCurrentMethod().Name), MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "");
            }
        }

        private void password_txt_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                password_txt.SelectAll();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), String.Concat("POSSPRO ERROR - ", MethodBase.GetCurrentMethod().Name), MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "");
            }
        }

        /// <summary>
        /// Leaving the user name field, by Tab or by click, always sends focus to the password box,
        /// which gives a fixed entry order.
        /// </summary>
        private void username_txt_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                password_txt.Focus();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), String.Concat("POSSPRO ERROR - ", MethodBase.GetCurrentMethod().Name), MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "");
            }
        }

        /// <summary>
        /// Moves focus on to the login button, completing the user name, password, button sequence.
        /// </summary>
        private void password_txt_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                login_btn.Focus();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), String.Concat("POSSPRO ERROR - ", MethodBase.GetCurrentMethod().Name), MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "");
            }
        }

        private void login_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The result string also serves as the error message. It is compared literally
                // against "Login Accepted" below; any other reply is shown to the user as an error
                // toast exactly as returned.
                String result = users.ValidateLogin(StringManipulation.EscapeSingleQuote(username_txt.Text.ToString()), StringManipulation.EscapeSingleQuote(password_txt.Password));
                if (result == "Login Accepted")
                {
                    if (Session.isSnackRestaurantInstallation)
                    {
                        // This is a direct cast, so an Owner of any other type throws here and is
                        // reported by the catch block. In that case no permissions are loaded and
                        // the window stays open.
                        var ownerForm = (DrameTra.Forms.Transactions.SalesSnackRestaurant.SalesSnackRestaurant)Owner;

                        // Permissions are looked up by the profile of the typed user name. This
                        // action list names snack_sales and leaves out order, unlike the list in
                        // the standard sales branch.
                        List<UserPermission> userPermissions = UserPermissions.LoadRecordsByUserIdandAction("snack_sales, pos_manager, sales_payment, reprint_sales", UserProfiles.GetUserProfile(username_txt.Text).user_id);
                        // In both branches SetPermissions is called before ApplyPermissions on the
                        // owner form, and both calls finish before this window closes.
                        ownerForm.SetPermissions(userPermissions);
                        ownerForm.ApplyPermissions();
                    }
                    else
                    {
                        var ownerForm = (DrameTra.Forms.Transactions.Sales.Sales)Owner;

                        List<UserPermission> userPermissions = UserPermissions.LoadRecordsByUserIdandAction("sales, pos_manager, order, sales_payment, reprint_sales", UserProfiles.GetUserProfile(username_txt.Text).user_id);
                        ownerForm.SetPermissions(userPermissions);
                        ownerForm.ApplyPermissions();
                    }

                    // The userChanged flag is set only on a successful login, just before the
                    // dialog closes.
                    Session.SetSessionVariable("userChanged", "true");
                    Close();

                }
                else
                {
                    Message.Notify(result, "Error", ToastNotificationType.Error);
                }

            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), String.Concat("POSSPRO ERROR - ", MethodBase.GetCurrentMethod().Name), MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "");
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                username_txt.Focus();
                ShowCapsInformation();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), String.Concat("POSSPRO ERROR - ", MethodBase.GetCurrentMethod().Name), MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "");
            }
        }

        /// <summary>
        /// Reads the toggle state of Caps Lock rather than whether the key is held down, so the
        /// result is the same whether it is called on load or after a key press.
        /// </summary>
        void ShowCapsInformation()
        {
            if (System.Windows.Input.Keyboard.IsKeyToggled(System.Windows.Input.Key.CapsLock))
            {
                caps_lbl.Visibility = Visibility.Visible;
            }
            else
            {
                caps_lbl.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Dragging the stack panel with the left mouse button moves the whole window.
        /// </summary>
        private void StackPanel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                DragMove();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), String.Concat("POSSPRO ERROR - ", MethodBase.GetCurrentMethod().Name), MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "");
            }
        }

        /// <summary>
        /// Rechecks the label on each Caps Lock press, so the warning follows changes made while
        /// the dialog is open.
        /// </summary>
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.Key == Key.CapsLock)
                {
                    ShowCapsInformation();
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), String.Concat("POSSPRO ERROR - ", MethodBase.GetCurrentMethod().Name), MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "");
            }
        }
    }
}
