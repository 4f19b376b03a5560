/*
 * Shows the company name and logo on a second monitor for customers. The constructor sets the
 * title from Session.company and loads the logo. On load, the window moves itself to the first
 * non-primary screen and maximizes there, or closes at once when only one screen is present. A
 * state handler keeps it maximized unless it is minimized.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using Image = System.Windows.Controls.Image;
using Rectangle = System.Windows.Shapes.Rectangle;
using EVBEVEL;
using POSSPRO_Models;
using LorroNia;
using SolleRia;
using DrameTra.Forms.Transactions.Sales;
using System.Reflection;
using System.Windows.Threading;
using POSSPRO_Notifications;
using Message = POSSPRO_Notifications.Message;

namespace DrameTra.Forms.Menus.CustomerDisplayBanner
{
    /// <summary>
    /// Interaction logic for CustomerDisplayBanner.xaml
    /// </summary>
    public partial class CustomerDisplayBanner : Window
    {
        public CustomerDisplayBanner()
        {
            try
            {
                InitializeComponent();
                SetTitleAndLogo();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), String.Concat("POSSPRO ERROR - ", MethodBase.GetCurrentMethod().Name), MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "");
            }
        }

        #region method

        public void SetTitleAndLogo()
        {
            try
            {
                Title = Session.company.name;
                SetLogo();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), String.Concat("POSSPRO ERROR - ", MethodBase.GetCurrentMethod().Name), MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "");
            }

        }

        public void SetLogo()
        {
            // Dispatcher.Invoke runs the logo change synchronously on the application's UI thread,
            // so SetLogo and RemoveLogo can be called from background threads.
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                UIImageHelper.SetLogo(company_logo);
            });
        }

        public void RemoveLogo()
        {
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                UIImageHelper.RemoveLogo(company_logo);
            });
        }
        #endregion method

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                var window = sender as Window;
                
                // With one monitor the banner would cover the only screen, so it closes itself
                // instead.
                if (UIScreenHandler.ScreenCount() > 1)
                {
                    UIScreenHelper.ShowOnMonitor(UIScreenHandler.GetFirstNonPrimaryScreen(), this);
                    // Maximizing after the move makes the window fill the customer monitor rather
                    // than the one it first opened on.
                    window.WindowState = WindowState.Maximized;
                }
                else
                {
                    Close();
                }

            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), String.Concat("POSSPRO ERROR - ", MethodBase.GetCurrentMethod().Name), MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "");
            }
        }

        private void Window_StateChanged(object sender, EventArgs e)
        {
            // Any normal or restored state snaps back to Maximized. Minimized is left alone, so
            // the window can still be minimized.
            if (WindowState != WindowState.Minimized)
                WindowState = WindowState.Maximized;
                        
        }
    }
}
