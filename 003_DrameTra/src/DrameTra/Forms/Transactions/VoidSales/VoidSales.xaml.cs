/*
 * Marks a sale as voided by its sales number. The void button asks for confirmation, checks that
 * the input is numeric and that the session has an open shift, then loads an unvoided header
 * matching the company, point of sale, register and number. A sale whose shift is already closed
 * is refused. Otherwise the void fields are set, including the voiding user and the current shift,
 * and the record is saved, with each outcome reported by a toast. Every handler logs exceptions
 * and shows them in an error box.
 */
using System;

namespace DrameTra.Forms.Transactions.VoidSales {
    
    public partial class VoidSales : System.Windows.Window {
        
        public VoidSales() {
			try {
				this.InitializeComponent();
				// Puts the cursor in the sales number box so the number can be typed at once.
				sales_number_txt.Focus();
			}
			catch (Exception ex) {
				LorroNia.Log.LogError(ex);
				POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error, "OK", "", "", "", true);
			}
        }
        private void back_btn_Click(object sender, System.Windows.RoutedEventArgs e) {
			try {
                this.Close();
            }
            catch (Exception ex) {
				LorroNia.Log.LogError(ex);
				POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error, "OK", "", "", "", true);
			}
        }

        private void void_btn_Click(object sender, System.Windows.RoutedEventArgs e) {
			try {
				// Only an exact "No" answer stops here; any other response goes on to the void.
				string response = POSSPRO_Notifications.Message.Show(this, "Are you sure you want to void the filled sales number?", "Confirm Action", System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Question, "", "", "Yes", "No", false);

				if (response == "No") {
					return;
				}

				// The numeric check runs before Convert.ToInt64 below, so non-numeric text is
				// turned away with a warning instead of an exception.
				if (!LorroNia.Validation.StringIsNumeric(sales_number_txt.Text)) {
					POSSPRO_Notifications.Message.Notify("Please Fill a valid sales number", "Warning", POSSPRO_Notifications.ToastNotificationType.Warning);
					return;
				}

				// An id of 0 means the session has no open shift to record the void against.
				if (LorroNia.Session.current_shift.id == 0) {
					POSSPRO_Notifications.Message.Notify("Cannot find an open shift", "Error", POSSPRO_Notifications.ToastNotificationType.Error);
					return;
				}

				//Step 1. get sales header record
				POSSPRO_Models.SalesHeader sales_header = POSSPRO_Models.SalesHeaders.LoadUnVoidedRecordBySalesNumber(LorroNia.Session.company.id, LorroNia.Session.settings.pos_id, LorroNia.Session.settings.register_number, Convert.ToInt64(sales_number_txt.Text));

				// An id of 0 means no unvoided sale with this number exists for this company,
				// point of sale and register.
				if (sales_header.id == 0) {
					POSSPRO_Notifications.Message.Notify("Sales number does not exist in local records or is already void", "Error", POSSPRO_Notifications.ToastNotificationType.Error);
					return;
				}

				//Step 2. Perform Operations on sales header record
				POSSPRO_Models.PosShift openShift = POSSPRO_Models.PosShifts.LoadRecordByID(sales_header.shift_id);

				// A non-empty closing date means the sale's shift is closed, and the void is
				// refused after showing that shift's open and close times.
				if (!string.IsNullOrEmpty(openShift.closedOnDate) || !string.IsNullOrWhiteSpace(openShift.closedOnDate)) {
					string message =
						"Sales Belongs to an already closed shift with the following details:" + Environment.NewLine + Environment.NewLine +
						"Shift Open On: " + LorroNia.UIDateTime.FormatStringDashSeperatedAsDateString(openShift.openedOnDate, "yyyy-MM-dd") + " - " + LorroNia.UIDateTime.FormatStringAsTimeString(openShift.openedOnTime) + Environment.NewLine +
						"Shift Closed On: " + LorroNia.UIDateTime.FormatStringDashSeperatedAsDateString(openShift.closedOnDate, "yyyy-MM-dd") + " - " + LorroNia.UIDateTime.FormatStringAsTimeString(openShift.closedOnTime) + Environment.NewLine + Environment.NewLine + 
						"Cannot Void Sales";

					POSSPRO_Notifications.Message.Show(this, message, "Cannot Void Sales", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information, "OK", "", "Yes", "No", true);
					POSSPRO_Notifications.Message.Notify("Cannot Void Sales", "Error", POSSPRO_Notifications.ToastNotificationType.Error);
					return;
				}

				// The void is stamped with the current shift, which can differ from the shift the
				// sale was made in.
				sales_header.voided = true;
				sales_header.voided_by_salesman_id = LorroNia.Session.user_salesman.id;
				sales_header.voided_on_date = LorroNia.UIDateTime.FormatDateAsString(DateTime.Now);
				sales_header.voided_shift_id = LorroNia.Session.current_shift.id;

				//Step 3. Save Changes
				if(POSSPRO_Models.SalesHeaders.UpdateRecord(sales_header)["number_of_affected_rows"] > 0) {
					// Success is judged only by the update reporting more than zero affected rows.
					POSSPRO_Notifications.Message.Notify("Sales Voided!", "Success", POSSPRO_Notifications.ToastNotificationType.Success);
				} else {
					POSSPRO_Notifications.Message.Notify("Edit Operation Failed", "Error", POSSPRO_Notifications.ToastNotificationType.Error);
				}

			}
            catch (Exception ex) {
				LorroNia.Log.LogError(ex);
				POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error, "OK", "", "", "", true);
			}
        }
    }
}
