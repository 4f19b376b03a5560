/*
 * Asks for a password and returns it through the session's InputPassword flash variable once the
 * user submits a non-empty value. Focus is placed on the password box in the constructor and again
 * after the window has loaded.
 */
using LorroNia;
using POSSPRO_Notifications;
using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using Message = POSSPRO_Notifications.Message;

namespace DrameTra.Forms.PasswordInputBox
{
    /// <summary>
    /// Interaction logic for PasswordInputBox.xaml
    /// </summary>
    public partial class PasswordInputBox : Window
    {

        public PasswordInputBox()
        {
            try
            {
                InitializeComponent();
                password_cpb.Focus();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), String.Concat("POSSPRO ERROR - ", MethodBase.GetCurrentMethod().Name), MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "");
            }
        }

        private void Submit_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // An empty password is refused with a warning toast, focus goes back to the box,
                // and nothing is stored.
                if (string.IsNullOrEmpty(password_cpb.Password))
                {
                    Message.Notify("Please Fill Your Password", "Warning", ToastNotificationType.Warning);
                    password_cpb.Focus();
                    return;
                }
                
                Session.SetFlashVariable("InputPassword", password_cpb.Password);
                
                Close();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), String.Concat("POSSPRO ERROR - ", MethodBase.GetCurrentMethod().Name), MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "");
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Focus set in the constructor can come before the window is shown, so it is set again
            // once the window has loaded.
            password_cpb.Focus();
        }
    }
}
