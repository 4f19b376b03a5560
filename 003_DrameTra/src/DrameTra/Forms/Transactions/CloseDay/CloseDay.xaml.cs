/*
 * Runs the day-closing step for the current company, POS and register. On open it shows the
 * current date and time and runs two validators, which return an empty string to allow closing or
 * message text to block it; any text disables the close button and appears in the notice label. A
 * click confirms, rechecks, stamps every shift still awaiting day close with one shared closing
 * time and user, and saves each one. Unless sync is paused, it then syncs through the owning
 * MainMenu behind a modal loader. Finally it passes the shifts to the Z-reading form through
 * session flash values and closes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using DrameTra.Forms.Loaders;
using LorroNia;
using POSSPRO_Models;
using POSSPRO_Notifications;
using EVBEVEL;

namespace DrameTra.Forms.Transactions.CloseDay
{
    /// <summary>
    /// Interaction logic for CloseDay.xaml
    /// </summary>
    public partial class CloseDay : Window
    {
        /// <summary>
        /// The steps run in order: controls must exist before they are filled, and the notice is
        /// hidden first so that EnableDisableCloseDayButton alone decides whether it is shown.
        /// </summary>
        public CloseDay()
        {
            try
            {
                InitializeComponent();
                FillDefaultValues();
                notice_lbl.Visibility = Visibility.Hidden;
                EnableDisableCloseDayButton();
            }
            catch (Exception err)
            {
                Log.LogError(err);
                POSSPRO_Notifications.Message.Show(this, err.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }
        #region Functions

        /// <summary>
        /// Both validators run with toasts off, so they only return text. A non-empty result from
        /// either one disables the button. For example, an open shift plus no shifts awaiting day
        /// close shows both messages, separated by a blank line.
        /// </summary>
        private void EnableDisableCloseDayButton()
        {
            try
            {
                string openShiftExists = OpenShiftExists(false);
                string dayClosingRequired = DayClosingRequired(false);
                if (openShiftExists != string.Empty || dayClosingRequired != string.Empty)
                {
                    notice_lbl.Visibility = Visibility.Visible;
                    if (string.IsNullOrEmpty(notice_lbl.Text))
                    {
                        if (dayClosingRequired == string.Empty)
                        {
                            notice_lbl.Text = openShiftExists;
                        }
                        else if (openShiftExists == string.Empty)
                        {
                            notice_lbl.Text = dayClosingRequired;
                        }
                        else
                        {
                            notice_lbl.Text = openShiftExists + Environment.NewLine + Environment.NewLine + dayClosingRequired;
                        }
                    }
                    else
                    {
                        notice_lbl.Text += Environment.NewLine + Environment.NewLine + openShiftExists;
                    }

                    // The click handler also checks IsEnabled, so a disabled button turns a click
                    // into a no-op.
                    close_day_btn.IsEnabled = false;
                }
                else
                {
                    close_day_btn.IsEnabled = true;
                }
            }
            catch (Exception err)
            {
                Log.LogError(err);
                POSSPRO_Notifications.Message.Show(this, err.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void FillDefaultValues()
        {
            try
            {
                date_txt.Text = UIDateTime.FormatDateAsString(DateTime.Now);
                time_txt.Text = UIDateTime.FormatTimeAsString(DateTime.Now);
            }
            catch (Exception err)
            {
                Log.LogError(err);
                POSSPRO_Notifications.Message.Show(this, err.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        #endregion

        #region Validators

        /// <summary>
        /// Returns the blocking message, or an empty string when the register has no unclosed
        /// shift. If loading throws, the error is shown and an empty string is returned, so the
        /// check then counts as passed.
        /// </summary>
        private string OpenShiftExists(bool ShowWarningMessage)
        {
            try
            {
                string innerException = string.Empty;
                PosShift ourShift = PosShifts.LoadUnclosedShiftForCurrentPOSandRegister(Session.company.id, Session.settings.pos_id, Session.settings.register_number);
                // The loader returns a shift with id 0 when no unclosed shift exists.
                if (ourShift.id != 0)
                {
                    innerException = "An unclosed shift with " + Environment.NewLine + "Date " + UIDateTime.FormatStringDashSeperatedAsDateString(ourShift.openedOnDate, "yyyy-MM-dd") + " Time " + UIDateTime.FormatStringAsTimeString(ourShift.openedOnTime) + " Number: " + ourShift.shiftNumber + " is not yet Closed" + Environment.NewLine + "Please close the above shift before closing day";
                    if (ShowWarningMessage)
                    {
                        Message.Notify(innerException, "Error", ToastNotificationType.Error);
                    }
                }

                return innerException;
            }
            catch (Exception err)
            {
                Log.LogError(err);
                POSSPRO_Notifications.Message.Show(this, err.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                return string.Empty;
            }
        }

        /// <summary>
        /// The reverse of OpenShiftExists: an empty list of shifts awaiting day close is the
        /// blocking case, because there is nothing to close. Exceptions return an empty string,
        /// which lets the close go ahead.
        /// </summary>
        private string DayClosingRequired(bool ShowWarningMessage)
        {
            try
            {
                string innerException = string.Empty;
                List<POSSPRO_Models.PosShift> shifts = PosShifts.LoadUnclosedDayShiftsForCurrentPOSandRegister(Session.company.id, Session.settings.pos_id, Session.settings.register_number);
                if (shifts.Count <= 0)
                {
                    innerException = "Cannot find any shifts requiring close day";
                    if (ShowWarningMessage)
                    {
                        Message.Notify(innerException, "Error", ToastNotificationType.Error);
                    }
                }

                return innerException;
            }
            catch (Exception err)
            {
                Log.LogError(err);
                POSSPRO_Notifications.Message.Show(this, err.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                return string.Empty;
            }
        }

        #endregion

        #region Button Events

        /// <summary>
        /// Close raises Window_Closing, which already re-enables the owner. This handler also makes
        /// the owner focusable, shows it and focuses it.
        /// </summary>
        private void back_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Close();
                if (this.Owner != null)
                {
                    this.Owner.IsEnabled = true;
                    this.Owner.Focusable = true;
                    this.Owner.Show();
                    this.Owner.Focus();
                }
            }
            catch (Exception err)
            {
                Log.LogError(err);
                POSSPRO_Notifications.Message.Show(this, err.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// async void, so exceptions after the await surface only through this method's own catch.
        /// Each early exit re-enables the button and closes the loader so the window can be used
        /// again.
        /// </summary>
        private async void close_day_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (close_day_btn.IsEnabled)
                {
                    // Disabling the button right after the check stops a second click from
                    // starting another close while this one is still running.
                    close_day_btn.IsEnabled = false;
                    Loader loader = UILoader.OpenLoader(this, "Validating Data ...");
                    // Message.Show returns the label of the chosen button. Only "No" cancels, and
                    // any other result continues.
                    string messageResult = Message.Show(this, "Are you sure you want to Close Day?", "Confirm Action", MessageBoxButton.YesNo, MessageBoxImage.Question, "", "", "Yes", "No", false);
                    if (messageResult == "No")
                    {
                        close_day_btn.IsEnabled = true;
                        UILoader.CloseLoader(this, loader);
                        return;
                    }

                    // A salesman id of 0 means the logged-in user has no linked salesperson.
                    if (Session.user_salesman.id == 0)
                    {
                        Message.Notify("User not linked to salesperson", "Error", ToastNotificationType.Error);
                        close_day_btn.IsEnabled = true;
                        UILoader.CloseLoader(this, loader);
                        return;
                    }

                    // Rechecks with toasts on, because shifts may have changed since the window
                    // opened.
                    if (DayClosingRequired(true) != string.Empty)
                    {
                        close_day_btn.IsEnabled = true;
                        UILoader.CloseLoader(this, loader);
                        return;
                    }

                    // Reloaded because the validator returns only text. This list is the one that
                    // gets stamped and handed to the Z-reading.
                    List<POSSPRO_Models.PosShift> shifts = PosShifts.LoadUnclosedDayShiftsForCurrentPOSandRegister(Session.company.id, Session.settings.pos_id, Session.settings.register_number);
                    if (shifts.Count <= 0)
                    {
                        Message.Notify("Cannot find any shifts requiring close day", "Error", ToastNotificationType.Error);
                        close_day_btn.IsEnabled = true;
                        UILoader.CloseLoader(this, loader);
                        return;
                    }

                    // Captured once so that every shift gets an identical closing date and time.
                    // For example, three shifts all receive the same date and the same HH:mm:ss
                    // value.
                    DateTime closingDayTime = DateTime.Now;
                    foreach (POSSPRO_Models.PosShift shiftToClose in shifts)
                    {
                        shiftToClose.dayClosedOnDate = ToDBDateTime.FormatDateAsString(closingDayTime);
                        shiftToClose.dayClosedOnTime = ToDBDateTime.FormatTimeAsString(closingDayTime, "HH:mm:ss");
                        shiftToClose.user_day_c_id = Session.user_profile.user_id;
                        // Each shift is saved by its own call, one record at a time.
                        PosShifts.UpdateRecord(shiftToClose.id, shiftToClose);
                    }

                    Message.Notify("Day Closed!", "Success", ToastNotificationType.Success);
                    // Sync is skipped only when the preference value is exactly "yes".
                    if (SystemPreferences.LoadRecordByDescription("SyncPaused").preferenceValue != "yes")
                    {
                        Loaders.SyncNowLoader.SyncNowLoader syncNowloader = new Loaders.SyncNowLoader.SyncNowLoader();
                        // Owning the loader to this window keeps the modal sync loader tied to
                        // CloseDay.
                        syncNowloader.Owner = this;
                        // The owner is copied into a local for use in the pool-thread lambda and
                        // is cast to MainMenu there. The code therefore requires that this window
                        // be opened by a MainMenu.
                        Window owner = this.Owner;
                        Dispatcher.BeginInvoke(new Action(() => Task.Run(() =>
                        {
                            MainMenu tmpOwner = (MainMenu)owner;
                            tmpOwner.Sync_data();
                        })), System.Windows.Threading.DispatcherPriority.ApplicationIdle);
                        // ShowDialog blocks this handler until the sync loader is closed, while
                        // Sync_data runs on a pool thread alongside it, started once the loader
                        // has opened and listens for its steps.
                        syncNowloader.ShowDialog();
                    }
                    else
                        Message.Notify("Sync with Server was Paused!", "Warning", ToastNotificationType.Warning);

                    // The same loader from the start of the click is reused, with only its text
                    // changed.
                    loader.SetDescription("Generating Z-Reading View ...");
                    // ShowZReading runs on a pool thread, so it marshals all window work back to
                    // the dispatcher itself.
                    await Task.Run(() => ShowZReading(shifts, loader));
                    // Runs after ShowZReading has already closed this window on success.
                    close_day_btn.IsEnabled = true;
                }
            }
            catch (Exception err)
            {
                Log.LogError(err);
                POSSPRO_Notifications.Message.Show(this, err.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                close_day_btn.IsEnabled = true;
            }
        }

        /// <summary>
        /// Passes the shifts to the Z-reading form through a session flash object, with "0" as the
        /// detailed flag, so the form reads them rather than receiving parameters.
        /// </summary>
        private void ShowZReading(List<POSSPRO_Models.PosShift> z_reading_shifts, Loader loader)
        {
            try
            {
                Session.SetFlashObject("zReadingShifts", z_reading_shifts);
                Session.SetFlashVariable("detailedZReading", "0");
                // Invoke is needed because this method runs on a pool thread, and windows may only
                // be touched on the UI thread.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    Window Owner = this;
                    UILoader.CloseLoader(Owner, loader);
                    // The Z-reading form is opened with this window as its owner before this
                    // window closes.
                    UIFormsHelper.OpenForm("DrameTra.Forms.Transactions.CloseDay.ZReading.ZReading", this, false, true);
                    Close();
                    if (this.Owner != null)
                    {
                        this.Owner.IsEnabled = true;
                        this.Owner.Focusable = true;
                        this.Owner.Show();
                        this.Owner.Focus();
                    }
                });
            }
            catch (Exception err)
            {
                Log.LogError(err);
                // On failure, any open Loader window found by its type name is closed on the UI
                // thread, so the busy indicator does not stay on screen.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    if (UIFormsHelper.GetOpenWindowInstance("DrameTra.Forms.Loaders.Loader") != null)
                    {
                        UIFormsHelper.GetOpenWindowInstance("DrameTra.Forms.Loaders.Loader").Close();
                    }
                });
                Message.Show(this, err.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        #endregion

        #region Window Events

        /// <summary>
        /// Re-enables the owner whenever this window closes, whether through Back, after the
        /// Z-reading opens, or from the title bar. The cast assumes the owner is a MainMenu. A null
        /// or different owner throws, and the error is logged and shown.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            try
            {
                MainMenu mainWindow = (MainMenu)this.Owner;
                mainWindow.IsEnabled = true;
            }
            catch (Exception err)
            {
                Log.LogError(err);
                POSSPRO_Notifications.Message.Show(this, err.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }
        #endregion
    }
}
