/*
 * Shows the inventory audit lines of a chosen shift in a grid and saves the counts typed into it.
 * FillShiftsCombo fills the shift list and picks an entry, and GetDataForSelectedShift then reads
 * that entry's shift_id into ShiftId and loads its lines. The save paths read ShiftId later. A
 * committed count cell is checked and sent through SaveLocalPosShiftInventory, which returns a
 * QOH. The line is then updated locally with that QOH and the time and user of the count. An empty
 * count skips the remote call and only updates the local record.
 */
using DrameTra.Forms.Loaders;
using LorroNia;
using POSSPRO_Models;
using POSSPRO_Notifications;

using EVBEVEL;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Reflection;
using System.Windows;

using System.Windows.Controls;
using System.Windows.Data;
using static ZALTEVIK.RequestController;
using Validation = LorroNia.Validation;

namespace DrameTra.Forms.Transactions.InventoryAudit
{
    /// <summary>
    /// Interaction logic for InventoryAudit.xaml
    /// </summary>
    public partial class InventoryAudit : Window
    {
        /// <summary>
        /// Shared by every instance of this window, because it is static. Each load assigns a new
        /// collection rather than changing the old one, and the grid is then pointed at that new
        /// collection.
        /// </summary>
        public static ObservableCollection<InventoryAuditLine> InventoryAuditLines = null ;
        /// <summary>
        /// Stays 0 until a shift row has been read. SaveAllRecords uses it to reload the grid, and
        /// the cell edit handler uses it to load the shift record.
        /// </summary>
        private long ShiftId = 0;

        public InventoryAudit()
        {
            try
            {
                InitializeComponent();
                
                // The combo must be filled and given a selection first, because
                // GetDataForSelectedShift reads the selected combo row.
                FillShiftsCombo();
                GetDataForSelectedShift();
                
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }
        private void GetDataForSelectedShift()
        {
            try
            {
                // If nothing is selected, the cast gives null and reading Row throws. The catch
                // below reports this, and the grid keeps its earlier lines.
                DataRow row = ((DataRowView)shift_cmb.SelectedItem).Row;
                ShiftId = Convert.ToInt64(row["shift_id"]);

                // ShiftId is already updated at this point, so if loading throws, ShiftId and the
                // grid's lines no longer belong to the same shift.
                InventoryAuditLines = InventoryAudits.LoadRecordsForShift(ShiftId);

                DataGrid.ItemsSource = InventoryAuditLines;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }
        private void FillShiftsCombo()
        {
            try
            {
                string SQL = InventoryAudits.GetInventoryAuditComboSQL();
                // The dataset carries a "Shift" column for display and a shift_id column. The "---
                // Select Shift ---" text is passed in as well.
                using (DataSet ds = DBConnect.GenerateComboDataset(SQL, "Shift", "--- Select Shift ---", true, "shift_id"))
                {
                    shift_cmb.ItemsSource = ds.Tables[0].DefaultView;

                    shift_cmb.DisplayMemberPath = ds.Tables[0].Columns["Shift"].ToString();

                    // With two or more rows the second row is selected, so five rows give index 1.
                    // With fewer rows, index 0 is selected.
                    if (ds.Tables[0].Rows.Count >= 2)
                    {
                        shift_cmb.SelectedIndex = 1;
                    }
                    else
                    {
                        shift_cmb.SelectedIndex = 0;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
            finally
            {
                // Runs whether filling succeeded or threw, so the connection is closed in both
                // cases.
                DBConnect.CloseDBConnection();
            }
        }

        private void back_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Close();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Converts every line and saves them in one batch, then reloads from storage whatever the
        /// batch's outcome, so the grid shows what was actually stored. A line that does not
        /// convert stops the save before anything is stored.
        /// </summary>
        private void SaveAllRecords()
        {
            Loader loader = null;
            try
            {
                loader = UILoader.OpenLoader(this, "Saving Data ...");

                List<POSSPRO_Models.InventoryAudit> inventoryAuditList = new List<POSSPRO_Models.InventoryAudit>();
                // A line that fails to convert rethrows out of this loop into the catch below, so
                // UpdateBatch is not called for any line.
                foreach (InventoryAuditLine line in InventoryAuditLines)
                {
                    inventoryAuditList.Add(ConvertInventoryAuditLinetoInventoryAuditRecord(line));
                }

                if (!InventoryAudits.UpdateBatch(inventoryAuditList))
                {
                    Message.Notify("Update Operation for Audit Inventory Failed", "Error", ToastNotificationType.Error);
                }
                else
                {
                    Message.Notify("Inventory Audit Saved!", "Success", ToastNotificationType.Success);
                }

                // The reload runs after both a failed and a successful batch.
                InventoryAuditLines = InventoryAudits.LoadRecordsForShift(ShiftId);
                DataGrid.ItemsSource = InventoryAuditLines;

                UILoader.CloseLoader(this, loader);

            }
            catch (Exception ex)
            {
                // loader is still null if OpenLoader itself threw.
                if (loader != null)
                {
                    UILoader.CloseLoader(this, loader);
                }
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private POSSPRO_Models.InventoryAudit ConvertInventoryAuditLinetoInventoryAuditRecord(InventoryAuditLine line)
        {
            try
            {
                // An empty or null text becomes null, not 0, so a blank field is stored as "no
                // value". For example, "12.5" becomes 12.5 and "" becomes null.
                double? qtySold = null;
                if (!Validation.StringIsEmptyOrNull(line.QTYSold))
                {
                    qtySold = Convert.ToDouble(line.QTYSold);
                }

                double? QOH = null;
                if (!Validation.StringIsEmptyOrNull(line.QOH))
                {
                    QOH = Convert.ToDouble(line.QOH);
                }

                double? QTYCounted = null;
                if (!Validation.StringIsEmptyOrNull(line.QTYCounted))
                {
                    QTYCounted = Convert.ToDouble(line.QTYCounted);
                }

                // The company, warehouse and register come from Session. The id, item, shift and
                // user come from the line's text fields. Convert.ToInt64 turns a null string into
                // 0 but throws on an empty or non-numeric string.
                POSSPRO_Models.InventoryAudit inventoryAudit = new POSSPRO_Models.InventoryAudit()
                {

                    company_id = Session.company.id,
                    id = Convert.ToInt64(line.ID),
                    item_id = Convert.ToInt64(line.ItemID),
                    posWarehouse_id = Convert.ToInt64(Session.settings.pos_id),
                    qoh = QOH,
                    qohDateTime = ToDBDateTime.FormatStringDateTimeAsDateTimeString(line.DATETIMECounted, "MM/dd/yyyy hh:mm:ss tt"),
                    qtyCounted = QTYCounted,
                    qtySold = qtySold,
                    register = Convert.ToInt64(Session.settings.register_number),
                    shiftNumber = Convert.ToInt64(line.ShiftNumber),
                    shift_id = Convert.ToInt64(line.ShiftId),
                    user_id = Convert.ToInt64(line.UserId),

                };

                return inventoryAudit;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                // The error is shown here and then rethrown, so the caller's own catch logs it and
                // shows it again.
                throw;
            }
        }

        private void DataGrid_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            try
            {
                
                // An edit with no current item is ignored.
                if (DataGrid.CurrentItem == null)
                {
                    return;
                }
                int rowIndex = DataGrid.Items.IndexOf(DataGrid.CurrentItem);
                if (rowIndex < 0)
                {
                    return;
                }

                // If the selection is not an audit line, the first row is selected.
                if ((DataGrid.SelectedItem as InventoryAuditLine) == null)
                {
                    UIDatagridHelper.SelectRowByIndex(DataGrid, 0);
                }
                // Only edits on rows bound to an InventoryAuditLine continue.
                if (!(e.Row.Item is InventoryAuditLine selected_line))
                {
                    return;
                }

                // CellEditEnding is raised before the edited text is pushed into the bound line,
                // so a committed count is read from the cell's editor.
                if (e.EditAction == DataGridEditAction.Commit && e.EditingElement is TextBox editedTextBox && e.Column.Header.ToString() == "QTYCounted")
                {
                    selected_line.QTYCounted = editedTextBox.Text;
                }
                // An empty count skips the numeric check and goes on to be saved as an empty
                // count.
                if (!string.IsNullOrEmpty(selected_line.QTYCounted))
                {
                    if (!Validation.StringIsNumeric(selected_line.QTYCounted))
                    {
                        Message.Notify("Physical QTY Should be Numeric", "Warning", ToastNotificationType.Warning);
                        // A non-numeric count is neither sent nor saved.
                        return;
                    }
                }

                // The shift record supplies the warehouse, register, opening user and opening date
                // and time used to build the remote key.
                PosShift shift = PosShifts.LoadRecordByID(ShiftId);
                FetchQOHFromERPAndSave(shift, selected_line);
                    
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void FetchQOHFromERPAndSave(PosShift shift, InventoryAuditLine selected_line)
        {
            Loader loader = null;
            try
            {
                
                // A cleared count makes no remote call. It stamps the current time and user and
                // updates the local record, and QOH keeps its old value.
                if (string.IsNullOrEmpty(selected_line.QTYCounted))
                {
                    
                    selected_line.DATETIMECounted = UIDateTime.FormatDateAndTimeAsString(DateTime.Now);
                    selected_line.UserId = Session.user_profile.id.ToString();
                    selected_line.UserName = Session.user_profile.firstName + " " + Session.user_profile.lastName;

                    // A result of 0 or fewer affected rows counts as a failed update.
                    int number_of_affected_rows = Convert.ToInt32(InventoryAudits.UpdateRecord(Convert.ToInt64(selected_line.ID), ConvertInventoryAuditLinetoInventoryAuditRecord(selected_line))["number_of_affected_rows"]);
                    if (number_of_affected_rows <= 0)
                    {
                        Message.Notify("Update Operation Failed", "Error", ToastNotificationType.Error);
                    }
                    else
                    {
                        Message.Notify("Saved!", "Success", ToastNotificationType.Success);
                    }
                    
                }
                else
                {
                    
                    // The loader is opened only on this path. In the empty-count path loader stays
                    // null, so the catch does not close it.
                    loader = UILoader.OpenLoader(this, "Reteiving Actual QOH From ERP ...");

                    // The warehouse, register padded to three digits, opening user, and opening
                    // date and time are joined with dashes. For example, warehouse 5, register 7
                    // and user 12 give "5-007-12-" followed by the opening date, a space and the
                    // opening time. A register of 1234 is not cut to three digits.
                    string uniqueKey = shift.warehouse_id.ToString()+"-"+shift.registerNumber.ToString().PadLeft(3,'0') + "-" + shift.user_o_id.ToString()+"-" + shift.openedOnDate+" " + shift.openedOnTime;
                    var result = ZALTEVIK.RequestController.SaveLocalPosShiftInventory(Session.settings.warehouse_id, Convert.ToInt64(selected_line.ItemID), Convert.ToDouble(selected_line.QTYCounted),uniqueKey);
                    // The result carries a shiftInventorySaved flag and, when saving succeeded,
                    // the qoh to store on the line.
                    if (Convert.ToBoolean(result["shiftInventorySaved"]))
                    {

                        
                        selected_line.DATETIMECounted = UIDateTime.FormatDateAndTimeAsString(DateTime.Now);
                        selected_line.UserId = Session.user_profile.id.ToString();
                        selected_line.UserName = Session.user_profile.firstName + " " + Session.user_profile.lastName;
                        // The line's QOH is replaced by the value returned from the remote call
                        // before the line is converted and saved.
                        selected_line.QOH = Convert.ToString(result["qoh"]);

                        int number_of_affected_rows = Convert.ToInt32(InventoryAudits.UpdateRecord(Convert.ToInt64(selected_line.ID), ConvertInventoryAuditLinetoInventoryAuditRecord(selected_line))["number_of_affected_rows"]);
                        if (number_of_affected_rows <= 0)
                        {
                            Message.Notify("Update Operation Failed", "Error", ToastNotificationType.Error);
                        }
                        else
                        {
                            Message.Notify("Saved!", "Success", ToastNotificationType.Success);
                        }
                    }
                    else
                    {
                        // When the remote save fails, the typed count is cleared and nothing is
                        // updated locally. No message is shown.
                        selected_line.QTYCounted = String.Empty;
                    }

                    // This is reached only when no exception was thrown. On an exception, the
                    // catch closes the loader instead.
                    UILoader.CloseLoader(this, loader);
                }
                
            }
            catch (Exception ex)
            {
                if (loader != null)
                {
                    UILoader.CloseLoader(this, loader);
                }
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            try
            {
                // Committing the edit in progress raises CellEditEnding, so a count still being
                // typed is handled before the window closes.
                DataGrid.CommitEdit();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void shift_cmb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Each change of shift reloads ShiftId and replaces the grid's lines.
                GetDataForSelectedShift();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void DataGrid_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            if (e.Column is DataGridTextColumn dgCol
                && e.PropertyType == typeof(double))
            {
                dgCol.Binding = new Binding(e.PropertyName) { StringFormat = "N2" };
            }
        }
    }
}
