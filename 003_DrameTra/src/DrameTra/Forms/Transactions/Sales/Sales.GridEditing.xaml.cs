/*
 * Handles editing of the sale lines in SalesDataGrid and of the order-level discount and tip boxes
 * in the sales window. Grid edit events decide which cells may change, based on permission, UPC
 * and item type. An on-screen numpad collects keys in the filledDiscountText and filledQtyText
 * buffers and writes Discount or QTY into the line held in popupSalesLine. Commit and key handlers
 * turn the QTY and Discount strings into two-decimal text, and buttons add, subtract or delete
 * lines, removing linked bundle lines too. Changes are followed by CalculateTotals(false), and
 * several handlers then push the nine total texts or the row selection to customerDisplay when it
 * exists and return focus to upc_txt.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using LorroNia;
using POSSPRO_Models;
using SolleRia;
using DrameTra.Forms.Transactions.SalesCustomerDisplay;
using EVBEVEL;
using FontAwesome.WPF;
using POSSPRO_Notifications;
using Validation = LorroNia.Validation;

namespace DrameTra.Forms.Transactions.Sales
{
    public partial class Sales : System.Windows.Window
    {
        /// <summary>
        /// Returns the literal "Allowed" when a line of this item type may be edited, otherwise a
        /// two-line message saying why not and what to do instead. Callers compare the result
        /// against "Allowed" and show any other value as a toast. Only a null or empty type counts
        /// as editable, so every named type, including types this chain does not list, gets a
        /// refusal.
        /// </summary>
        private string IsItemEditAllowed(string ItemType)
        {
            try
            {
                string permissionObtained = "";
                if (string.IsNullOrEmpty(ItemType) || ItemType == "")
                {
                    permissionObtained = "Allowed";
                }
                else if (ItemType == "Weighed" && !string.IsNullOrEmpty(preferences["ScaleModel"].preferenceValue.Trim()))
                {
                    // Weighed items get this message only when the ScaleModel preference is
                    // non-blank. With no scale configured the condition fails and a weighed line
                    // falls through to the generic refusal in the final else.
                    permissionObtained = "Weighed Items are not Editable" + Environment.NewLine + "Use the Weight Confirmation Form";
                }
                else if (ItemType == "DeliItem")
                {
                    permissionObtained = "Scanned Deli Items are not Editable" + Environment.NewLine + "Delete the Current Line and add Another Item";
                }
                else if (ItemType == "BundledItem")
                {
                    permissionObtained = "Bundled Items are not Editable" + Environment.NewLine + "Delete the Bundle add Another One";
                }
                else if (ItemType == "GiftCard")
                {
                    permissionObtained = "Gift Card Items are not Editable" + Environment.NewLine + "Delete the Current Line and add Another Gift Card";
                }
                else if (ItemType == "Gasoline")
                {
                    permissionObtained = "Gasoline Items are not Editable" + Environment.NewLine + "Delete the Current Line and add Another Gasoline Item";
                }
                else if (ItemType == "Lottery")
                {
                    permissionObtained = "Lottery Items are not Editable" + Environment.NewLine + "Delete the Current Line and add Another Lottery Item";
                }
                else if (ItemType == "LotteryPayout")
                {
                    permissionObtained = "Lottery Payouts are not Editable" + Environment.NewLine + "Delete the Current Line and add Another Lottery Payout";
                }
                else if (ItemType == "ScratchTicketPayout")
                {
                    permissionObtained = "Scratch Ticket Payouts are not Editable" + Environment.NewLine + "Delete the Current Line and add Another Scratch Ticket Payout";
                }
                else if (ItemType == "NonScannableItem")
                {
                    permissionObtained = "Non Scannable Items are not Editable" + Environment.NewLine + "Delete the Current Line and add Another Non Scannable Item";
                }
                else if (ItemType == "CorrectionItem")
                {
                    permissionObtained = "Correction Items are not Editable" + Environment.NewLine + "Delete the Current Line and add Another Item";
                }
                else if (ItemType == "StoreCreditReceiptItem")
                {
                    permissionObtained = "Store Credit Receipt Items are not Editable" + Environment.NewLine + "Delete the Current Line and add Another Item";
                }
                else
                {
                    // Any non-empty type not matched above lands here and is refused with the
                    // generic text.
                    permissionObtained = "The Current Item is not Editable" + Environment.NewLine + "Delete the Current Line and add Another One for Changes";
                }
                return permissionObtained;
            }
            catch (Exception ex)
            {
                // Errors are logged and shown in a dialog whose title carries the method name. The
                // empty return is not "Allowed", so callers treat a failure as a refusal.
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                return "";
            }
        }

        /// <summary>
        /// Builds and opens the touch numpad for a Discount or QTY cell. Both entry buffers are
        /// cleared before the touchscreen check, so even when the on-screen keyboard is disabled
        /// the next numpad starts empty, and the cell is left to ordinary typing.
        /// </summary>
        private void CreatePopupNumpad(string columnName)
        {
            UIHelper.ClearAllPopups();
            this.filledDiscountText = string.Empty;
            this.filledQtyText = string.Empty;

            if (!Session.isTouchScreenKeyboardEnabled)
                return;

            // The Bottom placement set here is replaced by Center further down, and the popup is
            // opened only after its PlacementTarget is set.
            this.popKpd = new Popup
            {
                AllowsTransparency = true,
                Placement = PlacementMode.Bottom,
                PopupAnimation = PopupAnimation.Scroll,
                Tag = "TOUCHSCREENPOPUP"
            };

            // A fresh Grid is built on each call and kept in kpd, where the click handlers later
            // look up the display TextBlock by name.
            this.kpd = new Grid();

            // 6 definitions to set up grid, row/column definition required to position each <Button> inside grid
            for (int i = 0; i < 6; i++)
            {
                // Six columns are defined, although the buttons use only columns 0 to 2. Row 0
                // holds the display, rows 1 to 3 the digits, row 4 the 0, dot and CLR keys, and
                // row 5 the back and OK keys.
                this.kpd.ColumnDefinitions.Add(new ColumnDefinition());
                this.kpd.RowDefinitions.Add(new RowDefinition());
            }
            // The display spans three columns in row 0 and starts by showing 0.00.
            PopulateTextInput(0, 0, "0.00", 3);

            // cnt runs from 1 to 9 while row counts down from 3, so 1 2 3 land on row 3, 4 5 6 on
            // row 2 and 7 8 9 on row 1. This gives the calculator layout with 7 8 9 on top.
            int cnt = 1;
            for (int row = 3; row >= 1; row--)
            {
                for (int col = 0; col < 3; col++)
                    PopulateGridPos(row: row, col: col, btn: Convert.ToString(cnt++), columnName: columnName);
            }
            PopulateGridPos(row: 4, col: 0, btn: "0", columnName: columnName);
            PopulateGridPos(row: 4, col: 1, btn: ".", columnName: columnName);
            PopulateGridPos(row: 4, col: 2, btn: "CLR", columnName: columnName);

            PopulateGridPos(row: 5, col: 0, btn: "←", columnName: columnName);
            // OK spans two columns, so its button is 140 wide.
            PopulateGridPos(row: 5, col: 1, btn: "OK", columnName: columnName, noPos: 2);

            this.popKpd.Child = kpd;
            this.popKpd.IsOpen = false;
            this.popKpd.PlacementTarget = SalesDataGrid;
            // The popup is centred on SalesDataGrid and shifted 20 units to the left.
            this.popKpd.Placement = PlacementMode.Center;
            this.popKpd.HorizontalOffset = -20;
            this.popKpd.IsOpen = true;
        }
        /// <summary>
        /// Adds one key button at the given cell. noPos is the column span and also sets the width
        /// at 70 per spanned column.
        /// </summary>
        private void PopulateGridPos(int row, int col, string btn, string columnName, int noPos = 1)
        {
            Button B = new Button()
            {
                Style = (Style)FindResource("TouchKey"),
                Content = btn,
                Width = 70 * noPos,
                Tag = "TOUCHSCREENBUTTON",
                Opacity = 0.9
            };
            
            // The column name picks the handler: "QTY" goes to QTY_button_Click, and every other
            // name goes to Button_Click, which is Discount when called from PreparingCellForEdit.
            B.Click += columnName == "QTY" ? new RoutedEventHandler(this.QTY_button_Click) : new RoutedEventHandler(this.Button_Click);

            Grid.SetRow(B, row);
            Grid.SetColumn(B, col);
            Grid.SetColumnSpan(B, noPos);

            this.kpd.Children.Add(B);
        }
        /// <summary>
        /// Adds the display TextBlock. Its Name "filledtxt" is what both click handlers pass to
        /// UIHelper.FindChild to refresh the shown value.
        /// </summary>
        private void PopulateTextInput(int row, int col, string btn, int noPos = 1)
        {
            TextBlock T = new TextBlock()
            {
                FontSize = 25,
                Foreground = Brushes.DarkBlue,
                Background = Brushes.LightGray,
                TextAlignment = TextAlignment.Center,
                Text = btn,
                Name = "filledtxt",
                Width = 70 * noPos,
                Opacity = 0.9
            };
            
            Grid.SetRow(T, row);
            Grid.SetColumn(T, col);
            Grid.SetColumnSpan(T, noPos);

            this.kpd.Children.Add(T);
        }

        /// <summary>
        /// Click handler for the discount keys. Digits and the dot are appended to
        /// filledDiscountText, CLR empties it, the back arrow drops the last character, and OK
        /// applies the value to popupSalesLine.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            string pressed = ((Button)e.OriginalSource).Content.ToString();

            if (pressed == "CLR")
            {
                this.filledDiscountText = "";
            }
            else if (pressed == "←")
            {
                this.filledDiscountText = StringManipulation.TrimLastCharacter(this.filledDiscountText);
            } 
            else if (pressed == "OK")
            {
                // Toggling IsOpen closes the popup that was open when OK was pressed.
                popKpd.IsOpen = !popKpd.IsOpen;

                this.Focus();

                // An empty or non-numeric buffer is treated as 0.00 rather than rejected.
                if (string.IsNullOrEmpty(this.filledDiscountText) || !Validation.StringIsNumeric(this.filledDiscountText))
                {
                    this.filledDiscountText = "0.00";
                }

                double convertedLocalValue = Convert.ToDouble(this.filledDiscountText);
                // Discount is bounded to the range 0 to 100. For example, a buffer of 150 shows
                // the toast and stores 0.00, while 12.5 is stored as 12.50.
                if (convertedLocalValue < 0 || convertedLocalValue > 100)
                {
                    Message.Notify("Discount Not Allowed", "Error", ToastNotificationType.Error);
                    this.popupSalesLine.Discount = "0.00";
                }
                else
                {
                    this.popupSalesLine.Discount = Convert.ToDouble(convertedLocalValue).ToString("N2");
                }

                this.CalculateTotals(false);

                upc_txt.Focus();
            }
            else
            {
                // Keys are appended as typed, and validity is checked only when OK is pressed.
                this.filledDiscountText = this.filledDiscountText + pressed;
            }

            // Runs after every key, OK included, and an empty buffer shows as 0.00.
            UIHelper.FindChild<TextBlock>(this.kpd, "filledtxt").Text = string.IsNullOrEmpty(this.filledDiscountText) ? "0.00" : this.filledDiscountText;
        }
        /// <summary>
        /// Same key handling as Button_Click, but working on filledQtyText and popupSalesLine.QTY.
        /// </summary>
        private void QTY_button_Click(object sender, RoutedEventArgs e)
        {
            string pressed = ((Button)e.OriginalSource).Content.ToString();

            if (pressed == "CLR")
            {
                this.filledQtyText = "";
            }
            else if (pressed == "←")
            {
                this.filledQtyText = StringManipulation.TrimLastCharacter(this.filledQtyText);
            }
            else if (pressed == "OK")
            {
                popKpd.IsOpen = !popKpd.IsOpen;

                this.Focus();

                if (string.IsNullOrEmpty(this.filledQtyText) || !Validation.StringIsNumeric(this.filledQtyText))
                {
                    this.filledQtyText = "0.00";
                }

                double convertedLocalValue = Convert.ToDouble(this.filledQtyText);
                // Only negative quantities are refused here, and there is no upper limit. A 0 is
                // accepted and stored as 0.00, whereas the CellEditEnding path replaces anything
                // under 0.01 outside return mode.
                if (convertedLocalValue < 0)
                {
                    Message.Notify("Qty Not Allowed", "Error", ToastNotificationType.Error);
                    this.popupSalesLine.QTY = "0.00";
                }
                else
                {
                    // N2 rounds to two decimals and adds group separators, so 1234.567 becomes
                    // 1,234.57 under a culture such as en-US.
                    this.popupSalesLine.QTY = Convert.ToDouble(convertedLocalValue).ToString("N2");
                }

                this.CalculateTotals(false);

                upc_txt.Focus();
            }
            else
            {
                // Keys are appended as typed, and the number is parsed only when OK is pressed.
                this.filledQtyText = this.filledQtyText + pressed;
            }

            UIHelper.FindChild<TextBlock>(this.kpd, "filledtxt").Text = string.IsNullOrEmpty(this.filledQtyText) ? "0.00" : this.filledQtyText;
        }
        /// <summary>
        /// Returns the grid's selected SalesLine, or null when there is no current item, when the
        /// current item is not found among the grid items, or when the selection is not a
        /// SalesLine. The position check uses CurrentItem, while the value returned is
        /// SelectedItem.
        /// </summary>
        private SalesLine GetDatagridSelectedLine()
        {
            try
            {
                int SelectedIndex = 0;
                if (SalesDataGrid.CurrentItem == null) return null;
                SelectedIndex = SalesDataGrid.Items.IndexOf(SalesDataGrid.CurrentItem);
                if (SelectedIndex < 0) return null;
                if (SalesDataGrid.SelectedItem as SalesLine == null) return null;
                return (SalesLine)SalesDataGrid.SelectedItem;
            }
            catch (NullReferenceException)
            {
                // A NullReferenceException yields null without logging or a dialog.
                return null;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                return null;
            }
        }
        /// <summary>
        /// Runs before a cell enters edit mode and blocks the edit by setting e.Cancel. The checks
        /// run in order: column permission, then the line's UPC, then its item type.
        /// </summary>
        private void SalesDataGrid_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            try
            {
                if (this.SalesDataGrid.CurrentColumn == null) return;
                string ColumnName = string.Empty;
                // The header text is read through UIDatagridHelper from the column header's
                // content. Null content gives an empty name, which matches none of the checks
                // below.
                ColumnName = UIDatagridHelper.GetColumnHeaderFromColumn(this.SalesDataGrid.CurrentColumn, this.SalesDataGrid).Content?.ToString() ?? "";
                // Users without the sales/apply_line_discount permission cannot edit Discount,
                // which shows a toast, or Description and Total, which are blocked silently. Users
                // with the permission pass this step for all three columns.
                bool CanApplyDiscount = SolleRia.permissions.SearchForPermission(permissions, "sales", "apply_line_discount");
                if (CanApplyDiscount == false)
                {
                    if (ColumnName == "Discount")
                    {
                        Message.Notify("Changing Discount not Allowed", "Error", ToastNotificationType.Error);
                        e.Cancel = true;
                        upc_txt.Focus();
                        return;
                    }

                    if (ColumnName == "Description" || ColumnName == "Total")
                    {
                        e.Cancel = true;
                        return;
                    }
                }

                // With no selected line, the edit is allowed to begin.
                var selected_line = GetDatagridSelectedLine();
                if (selected_line == null) return;
                // A line without a UPC is cancelled, but the checks continue, so an uneditable
                // type can still add its toast.
                if (string.IsNullOrEmpty(selected_line.UPC))
                {
                    e.Cancel = true;
                }

                // These two types are cancelled silently, before IsItemEditAllowed would produce
                // its toast for them.
                if (selected_line.ITEMTYPE == "StoreCreditReceiptItem" || selected_line.ITEMTYPE == "CorrectionItem")
                {
                    e.Cancel = true;
                    return;
                }

                if (IsItemEditAllowed(selected_line.ITEMTYPE) != "Allowed")
                {
                    // When the session variable MergingEBTAndNONEBTItems is exactly "yes", refused
                    // item types may still enter edit mode. Otherwise the refusal message is shown
                    // and the edit is cancelled.
                    bool MergingEBTAndNONEBTItems = "yes" == Session.GetSessionVariable("MergingEBTAndNONEBTItems");
                    if (!MergingEBTAndNONEBTItems)
                    {
                        Message.Notify(IsItemEditAllowed(selected_line.ITEMTYPE), "Operation Not Allowed", ToastNotificationType.Error);
                        e.Cancel = true;
                        return;
                    }
                }
            }
            catch (NullReferenceException)
            {
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }
        /// <summary>
        /// Opens the numpad when a Discount or QTY cell enters edit mode. Here the header is read
        /// directly from column.Header as a string, unlike in BeginningEdit, so a column whose
        /// header is not a string skips the numpad.
        /// </summary>
        private void SalesDataGrid_PreparingCellForEdit(object sender, DataGridPreparingCellForEditEventArgs e)
        {
            try
            {
                object item = e.Row.Item;
                DataGridColumn column = e.Column;

                string header = column.Header as string;

                if (item != null && (header == "Discount" || header == "QTY"))
                {
                    UIHelper.ClearAllPopups();
                    // popupSalesLine is the line the numpad's OK writes to. It is taken from
                    // SelectedItem at this point and is null when the selection is not a
                    // SalesLine.
                    this.popupSalesLine = this.SalesDataGrid.SelectedItem as SalesLine;

                    CreatePopupNumpad(header);
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }
        /// <summary>
        /// Checks a finished cell edit in two stages: first the editor text of a QTY or Discount
        /// cell, then the QTY and Discount strings stored on the selected SalesLine. It then
        /// recalculates totals and mirrors them to the customer display.
        /// </summary>
        private void SalesDataGrid_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            try
            {
                TextBox editedTextBox = e.EditingElement as TextBox;
                DataGridColumn column = e.Column;

                // Convert column.Header to string and check which column is being edited
                string columnHeader = column?.Header?.ToString() ?? string.Empty;

                // The text-box stage is skipped in return mode, so negative quantities typed there
                // are not reset at this stage.
                if (!isReturnMode && editedTextBox != null && column != null && (columnHeader == "QTY" || columnHeader == "Discount"))
                {
                    // The fallback text is 0 for Discount and 1 for QTY, and empty, non-numeric
                    // and sub-0.01 input all fall back to it.
                    string textVal = columnHeader == "Discount" ? "0" : "1";
                    if (string.IsNullOrEmpty(editedTextBox.Text))
                    {
                        editedTextBox.Text = textVal;
                    }

                    editedTextBox.Text = Validation.SanitizeString(editedTextBox.Text);
                    if (!Validation.StringIsNumeric(editedTextBox.Text))
                    {
                        editedTextBox.Text = textVal;
                    }

                    // A Discount of 0 is below 0.01 and is replaced by the fallback 0, so it stays
                    // zero, while a QTY of 0 becomes 1.
                    if ((Convert.ToDouble(editedTextBox.Text) < 0.01))
                    {
                        editedTextBox.Text = textVal;
                    }

                    // For example, a Discount of 150 shows the toast, becomes 0, and then 0.00
                    // after formatting.
                    if (columnHeader == "Discount" && Convert.ToDouble(editedTextBox.Text) > 100)
                    {
                        Message.Notify("Discount Not Allowed", "Error", ToastNotificationType.Error);
                        editedTextBox.Text = textVal;
                    }

                    editedTextBox.Text = Convert.ToDouble(editedTextBox.Text).ToString("N2");
                }

                var _selected_line = GetDatagridSelectedLine();
                if (_selected_line == null) return;

                if (string.IsNullOrEmpty(_selected_line.UPC))
                {
                    _selected_line.UPC = "";
                }

                var _UPC = _selected_line.UPC;
                _UPC = Validation.SanitizeString(_UPC);

                // The line's stored Discount is checked against the same 0 to 100 range. An
                // out-of-range value cancels the edit, resets the line to 0.00 and returns before
                // totals are recalculated.
                if (string.IsNullOrEmpty(_selected_line.Discount) || !Validation.StringIsNumeric(_selected_line.Discount))
                {
                    _selected_line.Discount = "0.00";
                }

                double _discountVal = Convert.ToDouble(_selected_line.Discount);
                if (_discountVal < 0 || _discountVal > 100)
                {
                    e.Cancel = true;
                    Message.Notify("Discount Not Allowed", "Error", ToastNotificationType.Error);
                    _selected_line.Discount = "0.00";
                    return;
                }

                // QTY defaults to 1 when it is empty, or when it is non-numeric after sanitizing.
                if (string.IsNullOrEmpty(_selected_line.QTY))
                {
                    _selected_line.QTY = "1";
                }
                _selected_line.QTY = Validation.SanitizeString(_selected_line.QTY);
                if (!Validation.StringIsNumeric(_selected_line.QTY))
                {
                    _selected_line.QTY = "1";
                }

                _selected_line.Discount = Validation.SanitizeString(_selected_line.Discount);
                if (!Validation.StringIsNumeric(_selected_line.Discount))
                {
                    _selected_line.Discount = "0";
                }

                // Outside return mode, a quantity under 0.01, such as 0 or -2, becomes 1. In
                // return mode negative quantities are kept.
                if (!isReturnMode && (Convert.ToDouble(_selected_line.QTY)) < 0.01)
                { 
                    _selected_line.QTY = "1";
                }

                // Both values are stored back as two-decimal text, so a QTY of 3 becomes 3.00.
                _selected_line.QTY = Convert.ToDouble(_selected_line.QTY).ToString("N2");
                _selected_line.Discount = Convert.ToDouble(_selected_line.Discount).ToString("N2");

                this.CalculateTotals(false);

                // The customer display receives the nine total texts as they stand after
                // CalculateTotals, and the null-conditional skips this when no customer display is
                // open.
                customerDisplay?.CalculateTotals(
                    this.total_txt.Text, this.discount_txt.Text, this.tips1_txt.Text,
                    this.total_after_discount_txt.Text, this.tax_txt.Text,
                    this.general_total_txt.Text, this.credit_card_general_total_txt.Text,
                    this.total_items_txt.Text, this.total_qty_txt.Text);

                upc_txt.Focus();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }
        /// <summary>
        /// Adds one to the selected line's QTY. Refused item types show the IsItemEditAllowed
        /// message and stop.
        /// </summary>
        private void add_qty_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var _selected_line = GetDatagridSelectedLine();
                if (_selected_line == null) return;

                if (IsItemEditAllowed(_selected_line.ITEMTYPE) != "Allowed")
                {
                    Message.Notify(IsItemEditAllowed(_selected_line.ITEMTYPE), "Operation Not Allowed", ToastNotificationType.Error);
                    return;
                }

                // In return mode the quantity is negative, and adding is allowed only below -1. So
                // -3.00 becomes -2.00, but -1.00 cannot reach 0. Outside return mode adding is
                // always allowed.
                var _enabled = isReturnMode ? Convert.ToDouble(_selected_line.QTY) < -1 : true;
                if (_enabled)
                {
                    _selected_line.QTY = (Convert.ToDouble(_selected_line.QTY) + 1).ToString("N2");
                }else
                {
                    Message.Notify("Cannot Add QTY", "Add QTY Not allowed", ToastNotificationType.Error);
                }

                // Totals are recalculated even when the increase was refused.
                this.CalculateTotals(false);

                upc_txt.Focus();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Makes a negative-quantity line carry a reason. When QTY is below 0 and no reason is
        /// stored, it sets two flash labels, opens the DescriptionInputBox form, and stores the
        /// FilledDescription flash value it reads back.
        /// </summary>
        private SalesLine RequireReasonForNegativeQty(SalesLine selected_line)
        {
            try
            {
                if ((Convert.ToDouble(selected_line.QTY)) < 0 && string.IsNullOrEmpty(selected_line.NegativeQtyReason))
                {
                    Session.SetFlashVariable("InputDescriptionLabel", "Fill your Reason Below for Negative Qty");
                    Session.SetFlashVariable("InputDescriptionMainLabel", "Fill Negative Quantity Reason");
                    UIFormsHelper.OpenForm("DrameTra.Forms.DescriptionInputBox.DescriptionInputBox", this, false, true);
                    selected_line.NegativeQtyReason = Session.GetFlashVariable("FilledDescription");
                }
                else if ((Convert.ToDouble(selected_line.QTY)) > 0)
                {
                    // A positive quantity clears any stored reason, and a quantity of exactly 0
                    // leaves it unchanged.
                    selected_line.NegativeQtyReason = string.Empty;
                }
                return selected_line;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
                // On failure a new empty SalesLine is returned instead of the one passed in.
                return new SalesLine();
            }
        }

        /// <summary>
        /// Subtracts one from the selected line's QTY, using the same item-type check as
        /// add_qty_Click.
        /// </summary>
        private void remove_qty_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var _selected_line = GetDatagridSelectedLine();
                if (_selected_line == null) return;

                if (IsItemEditAllowed(_selected_line.ITEMTYPE) != "Allowed")
                {
                    Message.Notify(IsItemEditAllowed(_selected_line.ITEMTYPE), "Operation Not Allowed", ToastNotificationType.Error);
                    return;
                }

                // Only quantities above 1 can decrease. So 2.00 becomes 1.00 and 1.50 becomes
                // 0.50, while 1.00 and any negative return quantity are refused with a toast.
                if (Convert.ToDouble(_selected_line.QTY) > 1)
                {
                    _selected_line.QTY = (Convert.ToDouble(_selected_line.QTY) - 1).ToString("N2");
                }
                else
                {
                    Message.Notify("Cannot Subtract QTY", "Subtract QTY Not allowed", ToastNotificationType.Error);
                }

                this.CalculateTotals(false);

                upc_txt.Focus();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }
        /// <summary>
        /// Deletes the selected line from saleslines together with the lines that share its bundle
        /// number, and drops its entry from nonScannableItemLines.
        /// </summary>
        private void delete_line_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var selected_line = GetDatagridSelectedLine();
                if (selected_line == null) return;

                saleslines.Remove(selected_line);

                // Only a BundleNumber above 0 links lines together.
                if(selected_line.BundleNumber > 0)
                {
                    // The selected line has already been removed, so this list holds only the
                    // other members. ToList copies them so that saleslines can be changed inside
                    // the loop.
                    var bundledItems = saleslines.Where(line => line.BundleNumber == selected_line.BundleNumber).ToList();

                    foreach (var bundledItem in bundledItems)
                        saleslines.Remove(bundledItem);
                    // The toast appears only when at least two other lines were removed along with
                    // the selected one.
                    if (bundledItems.Count > 1)
                        Message.Notify("All Linked Bundled Items Removed", "Bundled Items", ToastNotificationType.Information);
                }

                if(selected_line.MainLineNbr != null)
                {
                    // The nonScannableItemLines entry is matched by converting the line's
                    // MainLineNbr to Int64.
                    var _NonScannableALine = nonScannableItemLines.Find(x => x.mainLineNbr == Convert.ToInt64(selected_line.MainLineNbr));
                    nonScannableItemLines.Remove(_NonScannableALine);
                    
                }

                this.CalculateTotals(false);

                upc_txt.Focus();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }
        /// <summary>
        /// Clears popups through UIHelper.ClearAllPopups whenever the selection moves. When a
        /// customer display exists, it also selects the row at the same index in that display's
        /// grid.
        /// </summary>
        private void SalesDataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                UIHelper.ClearAllPopups();

                if (!(customerDisplay is null))
                {
                    int SelectedIndex = 0;
                    if (SalesDataGrid.CurrentItem == null) return;
                    SelectedIndex = SalesDataGrid.Items.IndexOf(SalesDataGrid.CurrentItem);
                    if (SelectedIndex < 0) return;
                    // Rows are matched by index, so this relies on the customer display grid
                    // listing the lines in the same order.
                    UIDatagridHelper.SelectRowByIndex(customerDisplay.SalesDataGrid, SelectedIndex);
                    // Focus goes to upc_txt and then back to SalesDataGrid, so the grid ends up
                    // with focus.
                    upc_txt.Focus();
                    SalesDataGrid.Focus();
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }
        /// <summary>
        /// Recalculates totals whenever the sale-line collection raises CollectionChanged, then
        /// mirrors them to the customer display. SalesDataGrid_Loaded attaches this handler.
        /// </summary>
        private void DataGrid_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            try
            {
                this.CalculateTotals(false);
                customerDisplay?.CalculateTotals(
                    this.total_txt.Text, this.discount_txt.Text, this.tips1_txt.Text,
                    this.total_after_discount_txt.Text, this.tax_txt.Text,
                    this.general_total_txt.Text, this.credit_card_general_total_txt.Text,
                    this.total_items_txt.Text, this.total_qty_txt.Text);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }
        /// <summary>
        /// Intercepts Enter and Delete on a selected row that is not in edit mode.
        /// </summary>
        private void SalesDataGrid_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                if (sender is DataGrid dataGrid && dataGrid.SelectedIndex != -1)
                {
                    DataGridRow row = (DataGridRow)dataGrid.ItemContainerGenerator.ContainerFromIndex(dataGrid.SelectedIndex);
                    SalesLine selectedItem = dataGrid.SelectedItem as SalesLine;

                    // Enter rewrites the row's QTY and Discount as two-decimal text, using 1 and 0
                    // as fallbacks for non-numeric text, then moves focus to upc_txt.
                    if (e.Key == Key.Return && !row.IsEditing && selectedItem != null)
                    {
                        if (!Validation.StringIsNumeric(selectedItem.QTY))
                        {
                            selectedItem.QTY = "1";
                        }

                        if (!Validation.StringIsNumeric(selectedItem.Discount))
                        {
                            selectedItem.Discount = "0";
                        }

                        selectedItem.QTY = Convert.ToDouble(Validation.SanitizeString(selectedItem.QTY)).ToString("N2");
                        selectedItem.Discount = Convert.ToDouble(Validation.SanitizeString(selectedItem.Discount)).ToString("N2");
                        upc_txt.Focus();
                    }

                    // Delete asks for confirmation. Answering No marks the key as handled, so it
                    // does not reach the DataGrid's own Delete handling, while Yes leaves it
                    // unhandled.
                    if (e.Key == Key.Delete && !row.IsEditing && selectedItem != null)
                    {
                        string Resp = Message.Show(this, "Are you sure you want to Delete?", "Confirm Action", MessageBoxButton.YesNo, MessageBoxImage.Question, "", "", "Yes", "No", false);
                        e.Handled = Resp == "No" ? true : false;
                    }
                }

            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }
        /// <summary>
        /// Attaches DataGrid_CollectionChanged to the grid's ItemsSource when that source is an
        /// ObservableCollection&lt;SalesLine&gt;. Any other or missing source leaves totals without
        /// this hook, and the handler is tied to the collection present when the grid loads.
        /// </summary>
        private void SalesDataGrid_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                DataGrid dataGrid = (DataGrid)sender;

                if (dataGrid == null || dataGrid.ItemsSource == null) return;

                var salesLines = dataGrid.ItemsSource as ObservableCollection<SalesLine>;
                if (salesLines == null) return;

                salesLines.CollectionChanged += DataGrid_CollectionChanged;

            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }
        /// <summary>
        /// Tidies the order discount box when it loses focus. Text that is not a number above zero
        /// becomes 0.00, and a value above sales_total is reset to 0. For example, with sales_total
        /// at 50, typing 60 ends as 0.00 while 20 ends as 20.00. The result is copied to the
        /// customer display's discount box.
        /// </summary>
        private void discount_txt_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!Validation.StringIsNumericAndLargerThanZero(this.discount_txt.Text)) 
                    this.discount_txt.Text = "0.00";

                double _disRate = 0.00;

                _disRate = Convert.ToDouble(this.discount_txt.Text);
                if (_disRate > Convert.ToDouble(sales_total))
                    _disRate = 0;

                this.discount_txt.Text = _disRate.ToString("N2");
                if (!(customerDisplay is null)) customerDisplay.discount_txt.Text = _disRate.ToString("N2");
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }
        /// <summary>
        /// Tidies the tip box the same way, but with no upper limit.
        /// </summary>
        private void tips1_txt_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!Validation.StringIsNumericAndLargerThanZero(this.tips1_txt.Text)) 
                    this.tips1_txt.Text = "0.00";

                double _disRate = 0.00;
                _disRate = Convert.ToDouble(this.tips1_txt.Text);

                this.tips1_txt.Text = _disRate.ToString("N2");
                if (!(customerDisplay is null)) customerDisplay.tips1_txt.Text = _disRate.ToString("N2");
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }
        private void discount_txt_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            try
            {
                CalculateTotals(false);
                if (!(customerDisplay is null))
                {
                    double _disRate = 0.00;
                    _disRate = Convert.ToDouble(this.discount_txt.Text);
                    customerDisplay.discount_txt.Text = _disRate.ToString("N2");
                    customerDisplay.CalculateTotals(
                        this.total_txt.Text, this.discount_txt.Text, this.tips1_txt.Text,
                        this.total_after_discount_txt.Text, this.tax_txt.Text,
                        this.general_total_txt.Text, this.credit_card_general_total_txt.Text,
                        this.total_items_txt.Text, this.total_qty_txt.Text);
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }
        /// <summary>
        /// Same flow as discount_txt_TextChanged, applied to the tip box and the display's tip
        /// field.
        /// </summary>
        private void tips1_txt_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            try
            {
                CalculateTotals(false);
                if (!(customerDisplay is null))
                {
                    double _disRate = 0.00;
                    _disRate = Convert.ToDouble(this.tips1_txt.Text);
                    customerDisplay.tips1_txt.Text = _disRate.ToString("N2");
                    customerDisplay.CalculateTotals(
                        this.total_txt.Text, this.discount_txt.Text, this.tips1_txt.Text,
                        this.total_after_discount_txt.Text, this.tax_txt.Text,
                        this.general_total_txt.Text, this.credit_card_general_total_txt.Text,
                        this.total_items_txt.Text, this.total_qty_txt.Text);
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }
    }
}
