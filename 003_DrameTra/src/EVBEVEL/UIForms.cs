/*
 * Finds, opens, focuses and closes WPF windows by their full type name, matching against
 * Application.Current.Windows through GetOpenWindowInstance, which the other methods share.
 * OpenForm reuses an open window of that type or creates a new one through reflection.
 * CloseAllOpenForms closes every window except listed types. The remaining methods link a customer
 * display banner to the company logo file: the banner's image must release the file before a
 * synced logo replaces or deletes it.
 */
using System;
using System.Windows;

namespace EVBEVEL
{
    public class UIForms
    {
        /// <summary>
        /// Returns the open or newly created window, or logs and returns null on any failure,
        /// including a name that resolves to no type.
        /// </summary>
        public static object OpenForm(string formName, object formOwner, bool Maximize, bool ShowDialog = false)
        {
            try
            {
                Window win;
                win = GetOpenWindowInstance(formName);
                if (win != null)
                {
                    // A window cannot own itself, so when the caller passes the found window as
                    // owner, that window keeps its current owner.
                    win.Owner = (Window)((win == formOwner) ? ((Window)formOwner).Owner : formOwner);
                    win.Activate();
                    win.Focus();

                    if (Maximize)
                    {
                        win.WindowState = WindowState.Maximized;
                    }
                    else
                    {
                        win.WindowState = WindowState.Normal;
                    }

                    return win;
                }
                else
                {
                    // Type.GetType needs an assembly-qualified name unless the type lives in the
                    // calling assembly or the core library; otherwise it returns null and the
                    // invalid-name exception below is thrown.
                    Type t = Type.GetType(formName);
                    if (t != null)
                    {
                        object obj = Activator.CreateInstance(t);

                        if (formOwner != null)
                        {
                            // Owner is set through reflection because obj is typed as object; a
                            // null formOwner leaves the new window without an owner.
                            dynamic owner = t.GetProperty("Owner");
                            owner.SetValue(obj, formOwner, null);
                        }
                        if (ShowDialog)
                        {
                            // ShowDialog blocks until the dialog closes, so the window is
                            // maximized before it is shown.
                            if (Maximize)
                            {
                                t.GetProperty("WindowState").SetValue(obj, WindowState.Maximized);
                            }
                            // ShowDialog blocks until the dialog is closed, so the Focus call and
                            // everything after it run only then.
                            t.GetMethod("ShowDialog").Invoke(obj, null);
                            t.GetMethod("Focus").Invoke(obj, null);
                        }
                        else
                        {
                            t.GetMethod("Show").Invoke(obj, null);
                            t.GetMethod("Focus").Invoke(obj, null);
                        }
                        if (Maximize)
                        {
                            t.GetProperty("WindowState").SetValue(obj, WindowState.Maximized);
                        }
                        return obj;
                    }
                    else
                    {
                        throw new Exception("Invalid Form Name " + formName + Environment.NewLine);
                    }
                }
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                return null;
            }
        }

        /// <summary>
        /// Unlike the other lookups, this throws instead of logging when no window of the type is
        /// open, so callers must handle that case.
        /// </summary>
        public static void FocusOnForm(string formName)
        {
            Window win = GetOpenWindowInstance(formName);
            if (win != null)
            {
                win.Activate();
            }
            else
            {
                throw new Exception("Invalid Form Name " + formName + Environment.NewLine);
            }
        }

        public static bool IsFormOpen(string formName)
        {
            try
            {
                if (GetOpenWindowInstance(formName) != null)
                {
                    return true;
                }
                else
                    return false;
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                EVBEVEL.UINotification.ShowMessageBox(null, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                return false;
            }
        }

        /// <summary>
        /// Exception names are compared with each window's full type name. A null list is replaced
        /// by an empty one, and the two names added below keep the diagnostic and notification
        /// overlay windows open. These names are added to whatever list the caller passed in.
        /// </summary>
        public static void CloseAllOpenForms(bool show_information_for_each_form = false, System.Collections.Generic.List<string> window_type_exceptions = null)
        {
            try
            {
                if (window_type_exceptions == null)
                {
                    window_type_exceptions = new System.Collections.Generic.List<string>();
                }
                window_type_exceptions.Add("Microsoft.XamlDiagnostics.WpfTap.WpfVisualTreeService.Adorners.AdornerLayerWindow");
                window_type_exceptions.Add("Notifications.Wpf.NotificationsOverlayWindow");

                foreach (var window in Application.Current.Windows)
                {
                    string found_in_exceptions = (window_type_exceptions != null && window_type_exceptions.Contains(window.GetType().ToString())) ? "YES" : "NO";

                    if (show_information_for_each_form)
                    {
                        // Each window shows its own box, and the loop waits for that box to be
                        // dismissed before it closes the window.
                        string information = "Title: " + ((Window)window).Title + System.Environment.NewLine + "Name: " + ((Window)window).Name + System.Environment.NewLine + "Type: " + window.GetType().ToString() + System.Environment.NewLine + "Found in Exceptions: " + found_in_exceptions;
                        UINotification.ShowMessageBox(null, information, "Information", MessageBoxButton.OK, MessageBoxImage.Information, "OK", "", "Yes", "No", true);
                    }

                    if (window_type_exceptions != null)
                    {
                        if (!window_type_exceptions.Contains(window.GetType().ToString()))
                        {
                            ((Window)window).Close();
                        }
                    }
                    else
                    {
                        ((Window)window).Close();
                    }
                }

                
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
            }
        }

        /// <summary>
        /// Compares the full type name, such as Namespace.ClassName. When several open windows
        /// share that type, the last one in Application.Current.Windows wins; no match, or an
        /// error, gives null.
        /// </summary>
        public static Window GetOpenWindowInstance(string windowType)
        {
            try
            {
                Window returnWindow = null;
                foreach (Window window in Application.Current.Windows)
                {
                    if (window.GetType().ToString() == windowType)
                    {
                        returnWindow = window;
                    }
                }

                return returnWindow;
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                return null;
            }
        }

        /// <summary>
        /// Applies logo changes recorded in session flash variables after a sync. A downloaded file
        /// name means a new logo. It is moved into place at once when no banner is open, or only
        /// after the open banner has released the current file. A "yes" in noLogoFormCurrentCompany
        /// means the logo was dropped: the current file is deleted and the default is copied in,
        /// under the same release rule. In both branches an open banner then reloads its logo, even
        /// if the file was not released. All exceptions are swallowed.
        /// </summary>
        public static void ReplaceBannerImageAfterSync()
        {
            try
            {
                string new_logo_file = LorroNia.Session.GetFlashVariable("downloadedFileName");
                if (!string.IsNullOrEmpty(new_logo_file))
                {
                    Window banner = GetOpenWindowInstance("DrameTra.Forms.Menus.CustomerDisplayBanner.CustomerDisplayBanner");
                    if (banner == null)
                    {
                        LorroNia.FilesAndFolders.MoveCompanyLogoFile(new_logo_file);
                    }
                    else
                    {
                        // The new file can only be moved into place once the banner's image has
                        // released the current one.
                        if (RemoveImageFromBanner(banner))
                        {
                            LorroNia.FilesAndFolders.MoveCompanyLogoFile(new_logo_file);
                        }
                        ((DrameTra.Forms.Menus.CustomerDisplayBanner.CustomerDisplayBanner)banner).SetLogo();
                    }
                }
                else if (LorroNia.Session.GetFlashVariable("noLogoFormCurrentCompany") == "yes")
                {
                    //-- Removed Logo from Server
                    Window banner = GetOpenWindowInstance("DrameTra.Forms.Menus.CustomerDisplayBanner.CustomerDisplayBanner");
                    if (banner == null)
                    {
                        //-- Remove current logo
                        System.IO.File.Delete(LorroNia.FilesAndFolders.GetLogoImageFilePath());

                        //-- Copy default logo and use
                        LorroNia.FilesAndFolders.CopyCompanyLogoIfNotExists();
                    }
                    else
                    {
                        if (RemoveImageFromBanner(banner))
                        {
                            //-- Remove current logo
                            System.IO.File.Delete(LorroNia.FilesAndFolders.GetLogoImageFilePath());

                            //-- Copy default logo and use
                            LorroNia.FilesAndFolders.CopyCompanyLogoIfNotExists();
                        }
                        ((DrameTra.Forms.Menus.CustomerDisplayBanner.CustomerDisplayBanner)banner).SetLogo();
                    }
                }
            }
            catch (Exception)
            {
                /* YOU SHOULD NEVER HAVE EXCEPTIONS IN HERE */
            }
        }

        /// <summary>
        /// Returns true when no banner is open or the logo file stops being in use. Returns false
        /// when the file is still in use after every try, or when an exception occurs.
        /// </summary>
        public static bool RemoveImageFromBanner(Window banner)
        {
            try
            {
                //-- Banner Is Not Open, Return True
                if(banner == null)
                {
                    return true;
                }

                //-- Banner Is Open, Return True If File Uses Goes Away
                bool file_uses_goes_away = false;
                // Up to 10 tries with a 500 ms pause after each, so a file that stays locked holds
                // the UI thread for about 5 seconds before false is returned.
                for (int i = 0; i < 10; i++)
                {
                    if (LorroNia.FilesAndFolders.IsFileinUse(LorroNia.FilesAndFolders.GetLogoImageFilePath()))
                    {
                        ((DrameTra.Forms.Menus.CustomerDisplayBanner.CustomerDisplayBanner)banner).RemoveLogo();
                        // Pumps pending dispatcher work so the banner's image change is processed.
                        // It then forces a collection and waits for finalizers, so objects no
                        // longer referenced can let go of the file before the next check.
                        EVBEVEL.UILoader.DoEvents();
                        GC.Collect();
                        GC.WaitForPendingFinalizers();
                        System.Threading.Thread.Sleep(500);
                    }
                    else
                    {
                        file_uses_goes_away = true;
                        break;
                    }
                }

                return file_uses_goes_away;
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                return false;
            }
        }

        /// <summary>
        /// If the loader window is open, calls SetDialogue(false) on it, closes it, then re-enables
        /// and focuses the sales payment window. When no loader is open, nothing happens; errors
        /// are logged.
        /// </summary>
        public static void ForceCloseVerifoneLoaderWindow()
        {
            try
            {
                Window salesPayment = GetOpenWindowInstance("DrameTra.Forms.Transactions.SalesPayment.SalesPayment");
                Window verifoneLoader = GetOpenWindowInstance("DrameTra.Forms.Loaders.VerifoneLoader");
                if (verifoneLoader != null)
                {
                    ((DrameTra.Forms.Loaders.VerifoneLoader)verifoneLoader).SetDialogue(false);
                    ((DrameTra.Forms.Loaders.VerifoneLoader)verifoneLoader).Close();
                    ((DrameTra.Forms.Transactions.SalesPayment.SalesPayment)salesPayment).IsEnabled = true;
                    ((DrameTra.Forms.Transactions.SalesPayment.SalesPayment)salesPayment).Focusable = true;
                    ((DrameTra.Forms.Transactions.SalesPayment.SalesPayment)salesPayment).Focus();
                }
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
            }
        }
    }
}
