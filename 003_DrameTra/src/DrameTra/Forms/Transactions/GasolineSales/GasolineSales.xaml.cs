/*
 * Runs a WPF dialog that turns a money amount for fuel into a sale line and passes it to the
 * window that owns it, either a Sales or an Order window. The constructor draws one button per
 * gasoline item of the company. Picking an item redraws the pump buttons for that item at this
 * POS. Choosing a pump, cash or credit, self served or served, or typing an amount each call
 * GetQTYandUP, which picks one of four unit prices and derives the quantity as amount divided by
 * price. The selection lives in static fields, so it is shared by every instance of the window,
 * and the constructor and Window_Loaded reset it through SetDefaultValues. The add button checks
 * the input, may ask for a reason when the quantity is negative, hands the line to the owner and
 * closes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using LorroNia;
using POSSPRO_Models;
using POSSPRO_Notifications;
using EVBEVEL;
using DrameTra.Forms.Transactions.CashReceivingVisual;
using DrameTra.Forms.Transactions.Sales;
using DrameTra.Forms.Transactions.Order;
using DrameTra.Forms.DescriptionInputBox;

namespace DrameTra.Forms.Transactions.GasolineSales
{
    public partial class GasolineSales : Window
    {
        /// <summary>
        /// Starts empty; it is filled from the description box only when the quantity is negative,
        /// and cleared again once the quantity is positive.
        /// </summary>
        private string NegativeQtyReason = "";
        /// <summary>
        /// True when the "GasolineItemInOrder" flash variable was "true". It decides whether Owner
        /// is cast to Order or to Sales on add and on close.
        /// </summary>
        private bool GasolineItemInOrder = false;

        /// <summary>
        /// Static, so these values belong to the class, not to one window. They keep their values
        /// between openings until SetDefaultValues runs, and other code can read them.
        /// </summary>
        public static long selectedItemId = 0;
        public static long selectedPumpId = 0;
        public static GasolineItem selectedGasolineItem = new GasolineItem();
        public static Item selectedItem = new Item();
        public static GasolinePump selectedPump = new GasolinePump();
        /// <summary>
        /// 1 means cash and 2 means credit, as set by cash_rdo_Click and credit_rdo_Click.
        /// </summary>
        public static long selectedCashCredit = 1;
        /// <summary>
        /// 1 means self served and 2 means served, as set by the two service radio handlers.
        /// </summary>
        public static long selectedServedNotServed = 1;
        /// <summary>
        /// Last amount that passed validation in amount_txt_TextChanged, so invalid typing leaves
        /// the previous value in place.
        /// </summary>
        public static double amountPaid = 0;
        /// <summary>
        /// Unit price chosen by GetQTYandUP for the current item and price mode; QTY below is
        /// always recomputed from it.
        /// </summary>
        public static double UP = 0;
        public static double QTY = 0;

        /// <summary>
        /// InitializeComponent must come first, because every later step touches controls declared
        /// in the XAML.
        /// </summary>
        public GasolineSales()
        {
            try
            {
                InitializeComponent();

                this.amount_txt.Focus();

                DrawGasolineItemButtons();

                SetDefaultValues();

                // Only the exact text "true" sets the flag. A missing or different value leaves it
                // false, and the owner is then treated as a Sales window.
                GasolineItemInOrder = (Session.GetFlashVariable("GasolineItemInOrder")) == "true" ? true : false;
            }
            catch (System.Exception ex)
            {
                LorroNia.Log.LogError(ex);
                // Every method in this window uses this pattern: the exception is logged, then
                // shown in full in a message box titled with the failing method's name, and the
                // method returns without rethrowing.
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Asks for a reason only when QTY is below zero and no reason has been given yet. It reads
        /// the answer from the "FilledDescription" flash variable after OpenForm returns. For
        /// example, an amount of -20 at a price of 4 gives QTY -5 and opens the prompt. A QTY of
        /// exactly zero enters neither branch, so any earlier reason is kept.
        /// </summary>
        private void RequireReasonForNegativeQty()
        {
            try
            {
                if (Convert.ToDouble(QTY) < 0 && string.IsNullOrEmpty(NegativeQtyReason))
                {
                    // The two labels are passed through flash variables, so they must be set
                    // before the description box is opened.
                    Session.SetFlashVariable("InputDescriptionLabel", "Fill your Reason Below for Negative Qty");
                    Session.SetFlashVariable("InputDescriptionMainLabel", "Fill Negative Quantity Reason");
                    UIFormsHelper.OpenForm("DrameTra.Forms.DescriptionInputBox.DescriptionInputBox", this, false, true);
                    NegativeQtyReason = Session.GetFlashVariable("FilledDescription");
                }
                else if (Convert.ToDouble(QTY) > 0)
                {
                    NegativeQtyReason = string.Empty;
                }
            }
            catch (System.Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Puts the item and pump ids back to 0 and the price mode back to cash and self served,
        /// which matches the 1 values GetQTYandUP tests first. It also zeroes the amount, price and
        /// quantity.
        /// </summary>
        private void SetDefaultValues()
        {
            try
            {
                selectedItemId = 0;
                selectedPumpId = 0;
                selectedGasolineItem = new GasolineItem();
                selectedItem = new Item();
                selectedCashCredit = 1;
                selectedServedNotServed = 1;
                amountPaid = 0;
                UP = 0;
                QTY = 0;

                selection_lbl.Content = "---";
            }
            catch (System.Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Builds one button per gasoline item. The item id is stored in Tag, and the click handler
        /// and the highlighting method read the id back from there.
        /// </summary>
        private void DrawGasolineItemButtons()
        {
            try
            {
                List<Item> gasolineItems = GasolineItems.LoadAllGasolineItems(Session.company.id);

                foreach (Item gasolineItem in gasolineItems)
                {
                    Button btn = new Button
                    {
                        Tag = gasolineItem.id
                    };
                    btn.Click += gasoline_button_Click;
                    btn.Height = 50;
                    // This blue must match the colour that ChangeGasolineButtonsColors restores
                    // for buttons that are not selected.
                    btn.Background = new SolidColorBrush(Color.FromArgb(255, 69, 133, 155));
                    btn.Margin = new Thickness(0, 0, 10, 10);
                    btn.Foreground = new SolidColorBrush(Color.FromArgb(255, 255, 255, 255));

                    StackPanel sp = new StackPanel();
                    sp.Orientation = Orientation.Horizontal;

                    Label inside_label = new Label
                    {
                        Content = gasolineItem.name,
                        Foreground = new SolidColorBrush(Color.FromArgb(255, 255, 255, 255)),
                        FontSize = 12,
                        Margin = new Thickness(0, 5, 0, 0)
                    };

                    BitmapImage bitmap = new BitmapImage(new Uri("/DrameTra;component/Public/Images/1_Colored/Gasoline.png", UriKind.Relative));
                    Image img = new Image
                    {
                        Source = bitmap,
                        Stretch = System.Windows.Media.Stretch.Uniform,
                        Width = 35,
                        Height = 35,
                        Margin = new Thickness(0, 0, 10, 0)
                    };

                    sp.Children.Add(img);
                    sp.Children.Add(inside_label);

                    btn.Content = sp;

                    gasoline_items_grid.Children.Add(btn);
                }

                // Sets the grid's rows after every button has been added, based on the button
                // count.
                UIUniformGridHelper.DynamicallySetNumberOfRows(gasolineItems.Count, 4, gasoline_items_grid);
            }
            catch (System.Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Clears the previous item's pumps first, so switching items does not pile up buttons,
        /// then loads the pumps tied to this POS and item.
        /// </summary>
        private void DrawGasolinePumps(long item_id)
        {
            try
            {
                gasoline_pumps_grid.Children.Clear();
                gasoline_pumps_grid.UpdateLayout();

                List<GasolinePump> gasolinePumps = GasolinePumps.LoadAllGasolinePumpsByItem(Session.settings.pos_id, item_id);

                foreach (GasolinePump gasolinePump in gasolinePumps)
                {
                    // The Content given here is replaced by the icon and label panel further down.
                    Button btn = new Button
                    {
                        Content = gasolinePump.description,
                        Tag = gasolinePump.id
                    };
                    btn.Click += pump_button_Click;
                    btn.Height = 50;
                    btn.MinWidth = 150;
                    // This green must match the colour that ChangePumpsButtonsColors restores for
                    // pumps that are not selected.
                    btn.Background = new SolidColorBrush(Color.FromArgb(255, 59, 157, 125));
                    btn.Margin = new Thickness(0, 0, 5, 5);
                    btn.Foreground = new SolidColorBrush(Color.FromArgb(255, 255, 255, 255));
                    btn.Padding = new Thickness(0, 0, 0, 0);

                    StackPanel sp = new StackPanel();
                    sp.Orientation = Orientation.Horizontal;

                    Label inside_label = new Label
                    {
                        Content = gasolinePump.description,
                        Foreground = new SolidColorBrush(Color.FromArgb(255, 255, 255, 255)),
                        FontSize = 17,
                        Margin = new Thickness(0, 5, 0, 0)
                    };

                    BitmapImage bitmap = new BitmapImage(new Uri("/DrameTra;component/Public/Images/1_Colored/Pump.png", UriKind.Relative));
                    Image img = new Image
                    {
                        Source = bitmap,
                        Stretch = System.Windows.Media.Stretch.Uniform,
                        Width = 48,
                        Height = 48,
                        Margin = new Thickness(0, 0, 10, 0)
                    };

                    sp.Children.Add(img);
                    sp.Children.Add(inside_label);

                    btn.Content = sp;

                    gasoline_pumps_grid.Children.Add(btn);

                    // With exactly one pump, that pump is selected, highlighted and priced at
                    // once, so the user does not have to click it. With no pumps, selectedPumpId
                    // stays 0 and the add button refuses the sale.
                    if (gasolinePumps.Count == 1)
                    {
                        selectedPumpId = gasolinePump.id;

                        ChangePumpsButtonsColors(btn);

                        GetQTYandUP();
                    }
                }

                UIUniformGridHelper.DynamicallySetNumberOfRows(gasolinePumps.Count, 5, gasoline_pumps_grid);
            }
            catch (System.Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Resets the pump before redrawing, so a pump from the previously chosen item cannot carry
        /// over. DrawGasolinePumps may then select the pump again if the item has only one.
        /// GetQTYandUP runs last, so the label and price reflect the final pump.
        /// </summary>
        private void gasoline_button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                selectedItemId = Convert.ToInt64((sender as Button).Tag);
                selectedPumpId = 0;
                selectedPump = new GasolinePump();

                DrawGasolinePumps(selectedItemId);

                ChangeGasolineButtonsColors(sender);

                GetQTYandUP();
            }
            catch (System.Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Compares each button's Tag id with the clicked one. The match gets the purple highlight
        /// and every other button gets the default blue. The grid must hold only Buttons, or the
        /// foreach cast throws.
        /// </summary>
        private void ChangeGasolineButtonsColors(object sender)
        {
            try
            {
                foreach (Button btn in gasoline_items_grid.Children)
                {
                    if (Convert.ToInt64(btn.Tag) != Convert.ToInt64((sender as Button).Tag))
                    {
                        btn.Background = new SolidColorBrush(Color.FromArgb(255, 69, 133, 155));
                    }
                    else
                    {
                        btn.Background = new SolidColorBrush(Color.FromArgb(255, 141, 108, 159));
                    }
                }
            }
            catch (System.Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Works the same way as ChangeGasolineButtonsColors, but for the pump grid and its green
        /// default colour.
        /// </summary>
        private void ChangePumpsButtonsColors(Object sender)
        {
            try
            {
                foreach (Button btn in gasoline_pumps_grid.Children)
                {
                    if (Convert.ToInt64(btn.Tag) != Convert.ToInt64((sender as Button).Tag))
                    {
                        btn.Background = new SolidColorBrush(Color.FromArgb(255, 59, 157, 125));
                    }
                    else
                    {
                        btn.Background = new SolidColorBrush(Color.FromArgb(255, 141, 108, 159));
                    }
                }
            }
            catch (System.Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// The pump id comes from the Tag set in DrawGasolinePumps.
        /// </summary>
        private void pump_button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                selectedPumpId = Convert.ToInt64((sender as Button).Tag);

                ChangePumpsButtonsColors(sender);

                GetQTYandUP();
            }
            catch (System.Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Finds the GasolineItem record by looking up the id whose "item_id" field equals
        /// selectedItemId, then loads the Item and the pump. It builds the label step by step while
        /// choosing the price. For example, credit and served use serverCreditPrice, and cash and
        /// self served use cashPrice.
        /// </summary>
        private void GetQTYandUP()
        {
            try
            {
                selectedGasolineItem = GasolineItems.LoadRecordById(GasolineItems.GetIdByFieldValue(Session.company.id, "item_id", selectedItemId.ToString()));
                selectedItem = Items.LoadRecordByID(selectedItemId);
                selectedPump = GasolinePumps.LoadRecordById(selectedPumpId);

                selection_lbl.Content = selectedItem.name;
                selection_lbl.Content += " [" + selectedItem.barCode + "] ";

                if (selectedCashCredit == 1)
                {
                    if (selectedServedNotServed == 1)
                    {
                        UP = (!String.IsNullOrEmpty(selectedGasolineItem.cashPrice.ToString())) ? selectedGasolineItem.cashPrice : 0;
                        selection_lbl.Content += ", Cash, Self Served";
                    }
                    else
                    {
                        UP = (!String.IsNullOrEmpty(selectedGasolineItem.servedCashPrice.ToString())) ? selectedGasolineItem.servedCashPrice : 0;
                        selection_lbl.Content += ", Cash, Served";
                    }
                }
                else
                {
                    if (selectedServedNotServed == 1)
                    {
                        UP = (!String.IsNullOrEmpty(selectedGasolineItem.creditPrice.ToString())) ? selectedGasolineItem.creditPrice : 0;
                        selection_lbl.Content += ", Credit, Self Served";
                    }
                    else
                    {

                        UP = (!String.IsNullOrEmpty(selectedGasolineItem.serverCreditPrice.ToString())) ? selectedGasolineItem.serverCreditPrice : 0;
                        selection_lbl.Content += ", Credit, Served";
                    }
                }

                // Guards the division. A price of zero gives a quantity of 0. Otherwise, 40.00 at
                // 3.2500 gives QTY 12.3077 (rounded).
                if (UP != 0)
                {
                    QTY = amountPaid / UP;
                }
                else
                {
                    QTY = 0;
                }

                // With no item selected, the text built above is replaced entirely.
                if (selectedItemId == 0)
                {
                    selection_lbl.Content = "No Selection Made";
                }
                else
                {
                    // Shows the raw text of the amount box, which can differ from amountPaid while
                    // invalid text is being typed.
                    selection_lbl.Content += ", Total: " + this.amount_txt.Text;
                    selection_lbl.Content += ", Price Per Galon: " + UP.ToString("N4");
                    selection_lbl.Content += " >> Pump: " + selectedPump.description + " << ";
                }
            }
            catch (System.Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Leaves without adding a line; Window_Closed still runs and gives focus back to the
        /// owner.
        /// </summary>
        private void back_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.Close();
            }
            catch (System.Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// The checks run in this order: amount, amount against the negative-sales preference,
        /// item, then pump. Each failure shows a warning and returns before anything is sent to the
        /// owner.
        /// </summary>
        private void add_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Rejects the literal texts "0.00" and "0", empty text, and anything that is not
                // numeric.
                if (this.amount_txt.Text == "0.00" || this.amount_txt.Text == "0" || !LorroNia.Validation.StringIsNumeric(this.amount_txt.Text) || this.amount_txt.Text.Length == 0)
                {
                    this.amount_txt.Focus();

                    Message.Notify("Fill Sales Amount", "Warning", ToastNotificationType.Warning);
                    return;
                }

                // Only the exact preference value "yes" allows negative amounts; any other value
                // requires an amount greater than zero.
                if (SystemPreferences.LoadRecordByDescription("NegativeSalesAllowed").preferenceValue == "yes")
                {
                    if (!LorroNia.Validation.StringIsNumeric(this.amount_txt.Text))
                    {
                        this.amount_txt.Focus();

                        Message.Notify("Sales Amount is Not Valid", "Warning", ToastNotificationType.Warning);
                        return;
                    }
                }
                else
                {
                    if (!LorroNia.Validation.StringIsNumericAndLargerThanZero(this.amount_txt.Text))
                    {
                        this.amount_txt.Focus();

                        Message.Notify("Sales Amount is Not Valid", "Warning", ToastNotificationType.Warning);
                        return;
                    }
                }

                if (selectedItemId == 0)
                {
                    Message.Notify("Gasoline Item was not selected", "Warning", ToastNotificationType.Warning);
                    return;
                }

                if (selectedPumpId == 0)
                {
                    Message.Notify("Pump was not selected", "Warning", ToastNotificationType.Warning);
                    return;
                }

                // Disabled before the hand-off, so a second click cannot add the same line twice
                // while this one is processed.
                this.add_btn.IsEnabled = false;

                // Runs before the hand-off, so a negative quantity reaches the owner together with
                // its reason.
                RequireReasonForNegativeQty();
                // The owner type follows GasolineItemInOrder. If the actual Owner is the other
                // window type, the cast throws and the catch below reports it. The warehouse
                // always comes from the gasoline_warehouse_id setting, and the zone comes from the
                // chosen pump.
                if (GasolineItemInOrder)
                {
                    ((DrameTra.Forms.Transactions.Order.Order)Owner).AddGasolineItemToGrid(Items.LoadRecordByID(selectedGasolineItem.item_id), UP, QTY, selectedPump.zone_id, Convert.ToInt64(Session.settings.gasoline_warehouse_id), selectedPump.id, NegativeQtyReason);
                }
                else
                {
                    ((DrameTra.Forms.Transactions.Sales.Sales)Owner).AddGasolineItemToGrid(Items.LoadRecordByID(selectedGasolineItem.item_id), UP, QTY, selectedPump.zone_id, Convert.ToInt64(Session.settings.gasoline_warehouse_id), selectedPump.id, NegativeQtyReason);
                }

                // Closing raises Window_Closed, which refocuses the owner's barcode box.
                Close();

            }
            catch (System.Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Reads the negative-sales preference on every change. amountPaid is updated and the price
        /// is recomputed only when the text passes the same rule the add button uses. Typing "4"
        /// and then "4a" therefore leaves amountPaid at 4.
        /// </summary>
        private void amount_txt_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (SystemPreferences.LoadRecordByDescription("NegativeSalesAllowed").preferenceValue == "yes")
                {
                    if (LorroNia.Validation.StringIsNumeric(this.amount_txt.Text.ToString()))
                    {
                        amountPaid = Convert.ToDouble(this.amount_txt.Text);
                        GetQTYandUP();
                    }
                }
                else
                {
                    if (LorroNia.Validation.StringIsNumericAndLargerThanZero(this.amount_txt.Text.ToString()))
                    {
                        amountPaid = Convert.ToDouble(this.amount_txt.Text);
                        GetQTYandUP();
                    }
                }
            }
            catch (System.Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Rewrites the box from amountPaid with two decimals, so invalid text falls back to the
        /// last valid amount. The rewrite raises TextChanged again.
        /// </summary>
        private void amount_txt_LostFocus(object sender, RoutedEventArgs e)
        {
            try
            {
                amount_txt.Text = amountPaid.ToString("N2");
            }
            catch (System.Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Each radio handler only sets its mode value, then calls GetQTYandUP so the price,
        /// quantity and label follow at once.
        /// </summary>
        private void cash_rdo_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                selectedCashCredit = 1;
                GetQTYandUP();
            }
            catch (System.Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void credit_rdo_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                selectedCashCredit = 2;
                GetQTYandUP();
            }
            catch (System.Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void self_served_rdo_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                selectedServedNotServed = 1;
                GetQTYandUP();
            }
            catch (System.Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void served_rdo_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                selectedServedNotServed = 2;
                GetQTYandUP();
            }
            catch (System.Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Resets the selection again once the window is shown. With no item chosen, GetQTYandUP
        /// then shows "No Selection Made".
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                SetDefaultValues();
                GetQTYandUP();
            }
            catch (System.Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Opens the cash entry window modally, owned by this window and with fill_visual set to
        /// "gasoline".
        /// </summary>
        private void visual_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                DrameTra.Forms.Transactions.CashReceivingVisual.CashReceivingVisual fm = new DrameTra.Forms.Transactions.CashReceivingVisual.CashReceivingVisual();
                fm.Owner = this;
                fm.fill_visual = "gasoline";
                fm.ShowDialog();
            }
            catch (System.Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Writing the text raises TextChanged, so an amount set here goes through the same
        /// validation and recalculation as typed input.
        /// </summary>
        public void UpdateAmount(double amount)
        {
            try
            {
                this.amount_txt.Text = amount.ToString("N2");
            }
            catch (System.Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Runs on every close, whether from back, add or the window frame. It returns focus to the
        /// owner's upc_txt box, using the same owner cast as the add button.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            try
            {
                if (GasolineItemInOrder)
                {
                    ((DrameTra.Forms.Transactions.Order.Order)this.Owner).Focus();
                    ((DrameTra.Forms.Transactions.Order.Order)this.Owner).upc_txt.Focus();
                }
                else
                {
                    ((DrameTra.Forms.Transactions.Sales.Sales)this.Owner).Focus();
                    ((DrameTra.Forms.Transactions.Sales.Sales)this.Owner).upc_txt.Focus();
                }
            }
            catch (System.Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }
    }
}
