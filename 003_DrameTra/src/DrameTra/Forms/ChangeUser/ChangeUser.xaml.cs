/*
 * Window for signing a different user in. Username and password are checked by
 * `users.ValidateLogin`, and only the exact reply "Login Accepted" goes on. On that reply the new
 * user's permissions are stored on the Sales type, a session flag is set and the window closes.
 * Any other reply is shown as an error notification. Focus moves from username to password to the
 * login button as each field loses focus, and a caps-lock label follows the key state. Each event
 * handler and the constructor log any exception, then show it in a message box owned by this
 * window.
 */
using SolleRia;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Reflection;

namespace DrameTra.Forms.ChangeUser
{
    public partial class ChangeUser : Window
    {
        /// <summary>
        /// The caps label always starts hidden here; Window_Loaded then sets it from the real key
        /// state, because the constructor does not check the keyboard.
        /// </summary>
        public ChangeUser()
        {
            try
            {
                InitializeComponent();
                this.caps_lbl.Visibility = Visibility.Hidden;
            }
            catch (System.Exception err)
            {
                LorroNia.Log.LogError(err);
                // The title adds the name of the method where the error was caught, so a failure
                // in InitializeComponent is titled "POSSPRO ERROR - .ctor".
                EVBEVEL.UINotification.ShowMessageBox(
                                                          this
                                                          , err.ToString()
                                                          , "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name
                                                          , MessageBoxButton.OK
                                                          , MessageBoxImage.Error
                                                          , "OK"
                                                          );
            }

        }

        /// <summary>
        /// Closing here skips the permission load and the "userChanged" session flag, which only an
        /// accepted login sets.
        /// </summary>
        private void close_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Close();
            }
            catch (System.Exception err)
            {
                LorroNia.Log.LogError(err);
                EVBEVEL.UINotification.ShowMessageBox(
                                                          this
                                                          , err.ToString()
                                                          , "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name
                                                          , MessageBoxButton.OK
                                                          , MessageBoxImage.Error
                                                          , "OK"
                                                          );
            }
        }

        /// <summary>
        /// Selecting all on focus lets new typing replace the old username instead of adding to it.
        /// </summary>
        private void username_txt_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                this.username_txt.SelectAll();
            }
            catch (System.Exception err)
            {
                LorroNia.Log.LogError(err);
                EVBEVEL.UINotification.ShowMessageBox(
                                                          this
                                                          , err.ToString()
                                                          , "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name
                                                          , MessageBoxButton.OK
                                                          , MessageBoxImage.Error
                                                          , "OK"
                                                          );
            }
        }

        /// <summary>
        /// As with the username box, the selected password is replaced by whatever is typed next.
        /// </summary>
        private void password_txt_GotFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                this.password_txt.SelectAll();
            }
            catch (System.Exception err)
            {
                LorroNia.Log.LogError(err);
                EVBEVEL.UINotification.ShowMessageBox(
                                                          this
                                                          , err.ToString()
                                                          , "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name
                                                          , MessageBoxButton.OK
                                                          , MessageBoxImage.Error
                                                          , "OK"
                                                          );
            }
        }
        
        /// <summary>
        /// This runs on any loss of focus, not only Tab, so focus is pulled to the password box
        /// whenever it leaves the username box.
        /// </summary>
        private void username_txt_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                password_txt.Focus();
            }
            catch (System.Exception err)
            {
                LorroNia.Log.LogError(err);
                EVBEVEL.UINotification.ShowMessageBox(
                                                          this
                                                          , err.ToString()
                                                          , "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name
                                                          , MessageBoxButton.OK
                                                          , MessageBoxImage.Error
                                                          , "OK"
                                                          );
            }
        }

        /// <summary>
        /// Last step of the focus chain: leaving the password box moves focus to the login button.
        /// </summary>
        private void password_txt_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                login_btn.Focus();
            }
            catch (System.Exception err)
            {
                LorroNia.Log.LogError(err);
                EVBEVEL.UINotification.ShowMessageBox(
                                                          this
                                                          , err.ToString()
                                                          , "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name
                                                          , MessageBoxButton.OK
                                                          , MessageBoxImage.Error
                                                          , "OK"
                                                          );
            }
        }

        /// <summary>
        /// Both the username and password pass through EscapeSingleQuote before validation. The
        /// profile lookup below uses the raw username text.
        /// </summary>
        private void login_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var result = users.ValidateLogin(LorroNia.StringManipulation.EscapeSingleQuote(this.username_txt.Text.ToString()), LorroNia.StringManipulation.EscapeSingleQuote(this.password_txt.Password));
                // The match is exact, so a reply that differs only in case or spacing counts as a
                // failure and its text is shown to the user.
                if (result == "Login Accepted")
                {
                    // The user id comes from the profile lookup and the company from the current
                    // session. The comma-separated action list limits which permissions are
                    // loaded. The result is assigned through the Sales type, so it replaces the
                    // permissions the previous user left there.
                    Transactions.Sales.Sales.permissions = POSSPRO_Models.UserPermissions.LoadRecordsByUserIdandAction(POSSPRO_Models.UserProfiles.GetUserProfile(this.username_txt.Text).user_id, LorroNia.Session.company.id, "sales, pos_manager, order, sales_payment, reprint_sales");
                    // The flag is the string "true", not a bool. It is set only after the
                    // permissions are stored, and the window closes right after.
                    LorroNia.Session.SetSessionVariable("userChanged", "true");
                    this.Close();
                }
                else
                {
                    // The validation reply is shown as the message. The last argument, 5, is
                    // passed through to the notification.
                    EVBEVEL.UINotification.ShowNotification(
                                                               "Error"
                                                               , result
                                                               , Notification.Wpf.NotificationType.Error
                                                               , 5
                                                               );
                }
            }
            catch (System.Exception err)
            {
                LorroNia.Log.LogError(err);
                EVBEVEL.UINotification.ShowMessageBox(
                                                          this
                                                          , err.ToString()
                                                          , "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name
                                                          , MessageBoxButton.OK
                                                          , MessageBoxImage.Error
                                                          , "OK"
                                                          );
            }
        }

        /// <summary>
        /// Giving the username box focus also fires its GotFocus handler, which selects any text
        /// already there. The caps check runs here because the constructor only hid the label.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                this.username_txt.Focus();
                this.ShowCapsInformation();
            }
            catch (System.Exception err)
            {
                LorroNia.Log.LogError(err);
                EVBEVEL.UINotification.ShowMessageBox(
                                                          this
                                                          , err.ToString()
                                                          , "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name
                                                          , MessageBoxButton.OK
                                                          , MessageBoxImage.Error
                                                          , "OK"
                                                          );
            }
        }

        /// <summary>
        /// Reads the current Caps Lock toggle state and shows or hides the label to match. It has
        /// no try/catch of its own; exceptions reach the calling handler's catch.
        /// </summary>
        private void ShowCapsInformation()
        {
            if (Keyboard.IsKeyToggled(Key.CapsLock))
            {
                this.caps_lbl.Visibility = Visibility.Visible;
            }
            else
            {
                this.caps_lbl.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// DragMove lets the window be moved by dragging this panel. WPF's DragMove throws when the
        /// left button is not down, and that case lands in the catch below.
        /// </summary>
        private void StackPanel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                DragMove();
            }
            catch (System.Exception err)
            {
                LorroNia.Log.LogError(err);
                EVBEVEL.UINotification.ShowMessageBox(
                                                          this
                                                          , err.ToString()
                                                          , "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name
                                                          , MessageBoxButton.OK
                                                          , MessageBoxImage.Error
                                                          , "OK"
                                                          );
            }
        }

        /// <summary>
        /// As a Preview event on the window, this sees key presses before the focused text or
        /// password box does. Only the Caps Lock key triggers a new label check.
        /// </summary>
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (e.Key == Key.CapsLock)
                {
                    this.ShowCapsInformation();
                }
            }
            catch (System.Exception err)
            {
                LorroNia.Log.LogError(err);
                EVBEVEL.UINotification.ShowMessageBox(
                                                          this
                                                          , err.ToString()
                                                          , "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name
                                                          , MessageBoxButton.OK
                                                          , MessageBoxImage.Error
                                                          , "OK"
                                                          );
            }
        }
    }
}
