using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using LorroNia;
using POSSPRO_Models;
using POSSPRO_Notifications;
using ZALTEVIK;

namespace DrameTra.Forms.Core.Activation
{
    /// <summary>
    /// Activates this installation with the online ERP. Login opens it, hidden behind it, when the
    /// system-id file or the POSActive preference does not pass; only a server that accepts the
    /// activation sets POSActive, after which Login starts again.
    /// </summary>
    public partial class Activation : Window
    {
        private bool activated = false;

        public Activation()
        {
            try
            {
                InitializeComponent();
                url_txt.Text = Session.ApiBaseUrl;
                remarks_txt.Text = SystemPreferences.LoadRecordByDescription("ActivationRemarks").preferenceValue;
                username_txt.Text = SystemPreferences.LoadRecordByDescription("ActivationUsername").preferenceValue;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// A filled pass key is sent to the pass_key endpoint, otherwise the user and password to
        /// the index endpoint.
        /// </summary>
        private void activate_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                activate_btn.IsEnabled = false;
                string url = url_txt.Text.Trim();
                if (url != "" && !url.EndsWith("/"))
                {
                    url += "/";
                }
                SavePreference("ApiBaseUrl", url);
                Session.FillSessionServerInfoData();

                string endPoint = pass_key_txt.Text.Trim() == "" ? "index" : "pass_key";
                if (!RequestController.Activate(url, username_txt.Text, password_txt.Password, remarks_txt.Text, pass_key_txt.Text.Trim(), Session.settings, endPoint))
                {
                    activate_btn.IsEnabled = true;
                    return;
                }

                // The system-id file is made for this machine if Login's check found none.
                LorroNia.Activation.GenerateOrValidateSysIdFile();
                SavePreference("ActivationUsername", username_txt.Text);
                SavePreference("ActivationRemarks", remarks_txt.Text);
                SavePreference("POSActive", "yes");
                Session.InitializeSettings();
                Message.Notify("Installation Activated", "Success", ToastNotificationType.Success);

                // Login starts again from the beginning and closes this window once it has loaded.
                activated = true;
                foreach (Login hiddenLogin in Application.Current.Windows.OfType<Login>().ToList())
                {
                    hiddenLogin.Close();
                }
                Login login = new Login();
                login._activationScreen = this;
                login.Show();
                Hide();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                activate_btn.IsEnabled = true;
            }
        }

        private static void SavePreference(string description, string value)
        {
            SystemPreference preference = SystemPreferences.LoadRecordByDescription(description);
            preference.preferenceValue = value;
            SystemPreferences.UpdateRecordByDescription(preference);
        }

        private void exit_btn_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Without an activation the program cannot be used, so closing this window ends it.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            if (!activated)
            {
                Application.Current.Shutdown();
            }
        }
    }
}
