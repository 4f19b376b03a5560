/*
 * Finds, opens, focuses and closes WPF windows by matching a full type name string against
 * Application.Current.Windows. GetOpenWindowInstance does this lookup for every other method here.
 * OpenForm reuses an open window of the named type or builds one by reflection, and the loaders
 * get their windows through it. The banner methods swap the logo file of an open customer display
 * banner after a sync, first making the banner let go of the file. All methods except FocusOnForm
 * catch their own errors, so callers get null, false or nothing instead of an exception.
 */
using DrameTra.Forms.Loaders;
using LorroNia;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Windows;

namespace EVBEVEL
{
    public class UIFormsHelper
    {
        /// <summary>
        /// Keeps at most one window per type name. An open window of that type is reused; otherwise
        /// a new one is built by reflection. Any failure is logged and returns null. The dynamic
        /// result is converted to the caller's concrete type at run time.
        /// show false and isDialog true open the window modally, as ShowDialog does; ownerInvisible
        /// hides the owner until the window closes; reload closes an open window of that type and
        /// builds a new one; a transient window stays out of the taskbar.
        /// </summary>
        public static dynamic OpenForm(string formName, dynamic formOwner = null, bool Maximize = false, bool ShowDialog = false, bool show = true, bool ownerInvisible = false, bool reload = false, bool isTransient = false, bool isDialog = false)
        {
            try
            {
                // Any one of the three flags makes a new window modal, so show false on its own is
                // enough to open it with ShowDialog.
                ShowDialog = ShowDialog || isDialog || !show;
                if (reload)
                {
                    // Closing first makes the lookup below miss, so a fresh instance is built;
                    // only the last matching window is closed.
                    CloseOpenWindowInstance(formName);
                }
                var checkWindow = GetOpenWindowInstance(formName);

                // On reuse, ShowDialog, ownerInvisible and isTransient have no effect; only owner,
                // activation and window state are applied.
                if (checkWindow != null)
                {
                    Window activeWindow = ((Window)checkWindow);
                    // When the passed owner is the window itself, its current owner is kept, since
                    // WPF refuses a window as its own owner; a null formOwner clears Owner.
                    activeWindow.Owner = checkWindow == formOwner ? formOwner.Owner : formOwner;
                    ((Window)checkWindow).Activate();
                    ((Window)checkWindow).Focus();

                    // Maximize false restores an already maximized window to Normal rather than
                    // leaving its state alone.
                    if (Maximize == true)
                    {
                        ((Window)checkWindow).WindowState = WindowState.Maximized;
                    }
                    else
                    {
                        ((Window)checkWindow).WindowState = WindowState.Normal;
                    }

                    return checkWindow;
                }
                else
                {
                    string FormName = formName;
                    // Without assembly qualification Type.GetType searches only the calling
                    // assembly and the core library; a miss gives null, which leads to the throw
                    // below, and the catch turns that into a logged null.
                    Type type = Type.GetType(FormName);

                    if (type != null)
                    {
                        // Needs a public parameterless constructor; the instance is then used as a
                        // Window through casts and reflection, so a type that is not a Window
                        // fails there and is logged.
                        object newinstance = Activator.CreateInstance(type);

                        if (formOwner != null)
                        {
                            PropertyInfo propInfo = type.GetProperty("Owner");
                            propInfo.SetValue(newinstance, formOwner, null);
                            // The owner becomes visible again only through the Closed handler, so
                            // it stays hidden for as long as the new window is open.
                            if (ownerInvisible)
                            {
                                Window owner = (Window)formOwner;
                                owner.Visibility = Visibility.Hidden;
                                ((Window)newinstance).Closed += (s, e) => owner.Visibility = Visibility.Visible;
                            }
                        }
                        if (isTransient)
                        {
                            ((Window)newinstance).ShowInTaskbar = false;
                        }

                        if (ShowDialog == true)
                        {
                            // ShowDialog blocks until the dialog closes, so the window is
                            // maximized before it is shown.
                            if (Maximize == true)
                            {
                                ((Window)newinstance).WindowState = WindowState.Maximized;
                            }

                            // The call returns only after the dialog closes, so this Focus call
                            // and the WindowState change below act on a window that is no longer
                            // shown.
                            MethodInfo method = type.GetMethod("ShowDialog");
                            method.Invoke(newinstance, null);

                            method = type.GetMethod("Focus");
                            method.Invoke(newinstance, null);
                        }
                        else
                        {
                            MethodInfo method = type.GetMethod("Show");
                            method.Invoke(newinstance, null);

                            method = type.GetMethod("Focus");
                            method.Invoke(newinstance, null);
                        }

                        // For a modeless window this maximizes it after Show; the modal case was
                        // already maximized before it was shown.
                        if (Maximize == true)
                        {
                            PropertyInfo pi = type.GetProperty("WindowState");
                            pi.SetValue(newinstance, WindowState.Maximized, null);
                        }

                        if (ShowDialog == false)
                        {
                            ((Window)newinstance).Activate();
                            ((Window)newinstance).Focus();
                        }

                        // A modal window is returned after it has closed; callers receive it as
                        // dynamic and convert it to their own type at run time.
                        return newinstance;
                    }
                    else
                    {
                        throw new Exception("Invalid Form Name " + formName + Environment.NewLine);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                return null;
            }
        }

        /// <summary>
        /// Unlike the other lookups this does not catch, so a type with no open window raises an
        /// exception to the caller.
        /// </summary>
        public static void FocusOnForm(string formName)
        {
            var checkWindow = GetOpenWindowInstance(formName);

            if (checkWindow != null)
            {
                ((Window)checkWindow).Activate();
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
                var checkWindow = GetOpenWindowInstance(formName);

                if (checkWindow != null)
                {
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
                POSSPRO_Notifications.Message.Show(null, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                return false;
            }
        }

        /// <summary>
        /// Windows whose full type name is in window_type_exceptions stay open; the two built-in
        /// names are appended to the caller's own list, so a list that is passed again keeps
        /// growing.
        /// </summary>
        public static void CloseAllOpenForms(bool show_information_for_each_form = false, List<string> window_type_exceptions = null)
        {
            try
            {
                if (window_type_exceptions == null)
                {
                    window_type_exceptions = new List<string>();
                }

                window_type_exceptions.Add("Microsoft.XamlDiagnostics.WpfTap.WpfVisualTreeService.Adorners.AdornerLayerWindow");
                window_type_exceptions.Add("Notifications.Wpf.NotificationsOverlayWindow");

                foreach (Window win in Application.Current.Windows)
                {
                    string inexceptions = window_type_exceptions != null && window_type_exceptions.Contains(win.GetType().ToString()) == true ? "YES" : "NO";

                    if (show_information_for_each_form == true)
                    {
                        string moreInfo = "Title: " + win.Title + Environment.NewLine +
                            "Name: " + win.Name + Environment.NewLine +
                            "Type: " + win.GetType().ToString() + Environment.NewLine +
                            "Found in Exceptions: " + inexceptions;

                        POSSPRO_Notifications.Message.Show(null, moreInfo);
                    }

                    if (window_type_exceptions == null || (window_type_exceptions != null && window_type_exceptions.Contains(win.GetType().ToString()) == false))
                    {
                        // An exception from any window ends the loop, leaving the remaining
                        // windows open, and is only logged.
                        win.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
            }
        }

        /// <summary>
        /// Compares GetType().ToString(), the namespace-qualified name, so windowType must be in
        /// that form, such as "DrameTra.Forms.Loaders.Loader".
        /// </summary>
        public static Window GetOpenWindowInstance(string windowType)
        {
            try
            {
                Window response = null;

                for (var i = 0; i < Application.Current.Windows.Count; i++)
                {
                    var win = Application.Current.Windows[i];

                    // The loop does not stop at a match, so with several windows of one type the
                    // last one in Application.Current.Windows is returned.
                    if (win.GetType().ToString() == windowType)
                    {
                        response = win;
                    }
                }

                return response;
            }
            catch (Exception ex)
            {
                // A missing Application.Current also ends here, because reading its Windows
                // throws, and the method then returns null.
                Log.LogError(ex);
                return null;
            }
        }

        public static void CloseOpenWindowInstance(string windowType)
        {
            try
            {
                Window tmpWindow = GetOpenWindowInstance(windowType);
                tmpWindow?.Close();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
            }
        }

        /// <summary>
        /// A downloaded file name in the session means the new logo replaces the current one;
        /// otherwise the value yes for noLogoFormCurrentCompany means the logo file is deleted and
        /// CopyCompanyLogoIfNotExists is called. If the banner is open, it is first made to release
        /// the file.
        /// </summary>
        public static void ReplaceBannerImageAfterSync()
        {
            // Every exception here is swallowed without a log, so a failed move or delete leaves
            // the old logo in place with no trace.
            try
            {
                string downloadedFileName = Session.GetFlashVariable("downloadedFileName");

                if (!string.IsNullOrEmpty(downloadedFileName))
                {
                    Window banner = GetOpenWindowInstance("DrameTra.Forms.Menus.CustomerDisplayBanner.CustomerDisplayBanner");

                    if (banner == null)
                    {
                        FilesAndFolders.MoveCompanyLogoFile(downloadedFileName);
                    }
                    else
                    {
                        bool forcedRemoveLogoSuccess = RemoveImageFromBanner(banner);

                        // If the file is still in use after all retries, the move is skipped, but
                        // SetLogo still reloads the banner from whatever file is there.
                        if (forcedRemoveLogoSuccess)
                        {
                            FilesAndFolders.MoveCompanyLogoFile(downloadedFileName);
                        }

                        ((DrameTra.Forms.Menus.CustomerDisplayBanner.CustomerDisplayBanner)banner).SetLogo();
                    }
                }
                else
                {
                    string noLogoFormCurrentCompany = Session.GetFlashVariable("noLogoFormCurrentCompany");

                    if (noLogoFormCurrentCompany == "yes")
                    {
                        Window banner = GetOpenWindowInstance("DrameTra.Forms.Menus.CustomerDisplayBanner.CustomerDisplayBanner");

                        if (banner == null)
                        {
                            System.IO.File.Delete(FilesAndFolders.GetLogoImageFilePath()); //might be in use
                            FilesAndFolders.CopyCompanyLogoIfNotExists();
                        }
                        else
                        {
                            bool forcedRemoveLogoSuccess = RemoveImageFromBanner(banner);
                            if (forcedRemoveLogoSuccess)
                            {
                                System.IO.File.Delete(FilesAndFolders.GetLogoImageFilePath()); //might be in use
                                FilesAndFolders.CopyCompanyLogoIfNotExists();
                            }

                            ((DrameTra.Forms.Menus.CustomerDisplayBanner.CustomerDisplayBanner)banner).SetLogo();
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Returns true when the logo file is found free, or when there is no banner; isDeleted
        /// only records that the file was free, and nothing is deleted here.
        /// </summary>
        public static bool RemoveImageFromBanner(Window banner)
        {
            try
            {
                if (banner == null)
                {
                    return true;
                }

                bool isDeleted = false;

                // Up to 10 checks, with a 500 ms wait after each busy one, so about five seconds
                // before returning false; the removal made on the tenth try is not checked again.
                for (int tryIndex = 0; tryIndex < 10; tryIndex++)
                {
                    if (FilesAndFolders.IsFileinUse(FilesAndFolders.GetLogoImageFilePath()))
                    {
                        ((DrameTra.Forms.Menus.CustomerDisplayBanner.CustomerDisplayBanner)banner).RemoveLogo();

                        // Pumps the dispatcher so the banner drops the image, then forces a
                        // collection and waits for finalizers, so image objects with no references
                        // left let go of the file before the next check.
                        UILoader.DoEvents();
                        GC.Collect();
                        GC.WaitForPendingFinalizers();
                        Thread.Sleep(500);
                    }
                    else
                    {
                        isDeleted = true;
                        break;
                    }
                }

                return isDeleted;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                return false;
            }
        }

        public static void ForceCloseVerifoneLoaderWindow()
        {
            try
            {
                // Looked up before the loader check; if the loader is open but this window is not,
                // setting IsEnabled below throws on null, and the exception is logged.
                Window salesPayment = GetOpenWindowInstance("DrameTra.Forms.Transactions.SalesPayment.SalesPayment");

                //verifone loader:
                Window verifoneLoader = GetOpenWindowInstance("DrameTra.Forms.Loaders.VerifoneLoader");

                // The payment window is re-enabled and focused, but its WindowStyle is left as it
                // is.
                if (verifoneLoader != null)
                {
                    ((VerifoneLoader)verifoneLoader).SetDialogue(false);
                    ((VerifoneLoader)verifoneLoader).Close();

                    ((DrameTra.Forms.Transactions.SalesPayment.SalesPayment)salesPayment).IsEnabled = true;
                    ((DrameTra.Forms.Transactions.SalesPayment.SalesPayment)salesPayment).Focusable = true;
                    ((DrameTra.Forms.Transactions.SalesPayment.SalesPayment)salesPayment).Focus();
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
            }
        }
    }
}
