/*
 * Dialog for adding a miscellaneous sale line to the owning SalesSnackRestaurant window. At
 * startup it loads the SKUs for the taxable and non-taxable miscellaneous items from system
 * preferences. Clicking one of the two type buttons highlights that button, records the choice and
 * loads the matching item by SKU. Save checks the type, the item, the description and the amount,
 * in that order. Only when all pass does it call the owner to add the item with the typed amount
 * and description, then closes. On close, focus goes back to the owner.
 */
using SolleRia;
using LorroNia;
using POSSPRO_Models;
using POSSPRO_Notifications;
using EVBEVEL;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace DrameTra.Forms.Transactions.MiscSales
{
    /// <summary>
    /// Interaction logic for MiscSales.xaml
    /// </summary>
    public partial class MiscSales : Window
    {
        /// <summary>
        /// 0 until a type button is clicked, 1 for taxable and 2 for non-taxable; Save refuses to
        /// go on while it is 0.
        /// </summary>
        private int selectionType = 0;
        /// <summary>
        /// The highlight colour, used for the selected button's fill and for unselected borders and
        /// labels.
        /// </summary>
        SolidColorBrush blue = (SolidColorBrush)new BrushConverter().ConvertFromString("#FF45859B");
        /// <summary>
        /// Holds a blank Item until ShowItem loads one by SKU; Save checks its id and active flag.
        /// </summary>
        Item item = new Item();
        /// <summary>
        /// Filled in the constructor, keyed by preference description; looking up a key that was
        /// not loaded throws, and ShowItem's catch reports it.
        /// </summary>
        Dictionary<string, SystemPreference> preferences = new Dictionary<string, SystemPreference>();

        public MiscSales()
        {
            try
            {
                InitializeComponent();

                //Load Items/SKUs as Preferences
                preferences = SystemPreferences.LoadRecordsByDescription(new List<string>()
                {
                    "TaxableMiscellaneousItemSku"
                    , "NonTaxableMiscellaneousItemSku"
                });

                description_txt.Focus();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, BTN1TXT: "OK"); return;
            }
        }

        public void ShowItem()
        {
            try
            {
                // Picks the SKU preference that matches the type and replaces item with the record
                // loaded for it; for any other type value, item and the text box stay as they are.
                if (selectionType == 1)
                {
                    //Load Item for Taxable
                    item = POSSPRO_Models.Items.LoadRecordBySKU(preferences["TaxableMiscellaneousItemSku"].preferenceValue);
                    item_txt.Text = item.name;
                }
                else if (selectionType == 2)
                {
                    //Load Item for Non-Taxable
                    item = POSSPRO_Models.Items.LoadRecordBySKU(preferences["NonTaxableMiscellaneousItemSku"].preferenceValue);
                    item_txt.Text = item.name;
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, BTN1TXT: "OK"); return;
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
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, BTN1TXT: "OK"); return;
            }
        }

        private void add_btn_Click(object sender, RoutedEventArgs e)
        {
            Save();
        }

        private void Save()
        {
            try
            {
                // The checks run in this order, and each failure shows a toast, focuses the field
                // where relevant and returns before the owner is called.
                if (selectionType == 0)
                {
                    Message.Notify("Type Not Defined", "Error", ToastNotificationType.Error);
                    return;
                }

                // An id of 0 means no item was loaded for the chosen type; focus moves to the
                // amount box even though the problem is the item.
                if (item.id == 0)
                {
                    amount_txt.Focus();
                    Message.Notify("Miscellaneous Sales Item Not Defined", "Error", ToastNotificationType.Error);
                    return;
                }

                // Only an isActive value of exactly "1" passes.
                if (item.id != 0 && item.isActive != "1")
                {
                    amount_txt.Focus();
                    Message.Notify("Miscellaneous Sales Item Not Active", "Error", ToastNotificationType.Error);
                    return;
                }

                // Only an empty box fails; text made only of spaces counts as a description.
                if (description_txt.Text.Length <= 0)
                {
                    description_txt.Focus();
                    Message.Notify("Fill Miscellaneous Description", "Warning", ToastNotificationType.Warning);
                    return;
                }

                if (amount_txt.Text.Length <= 0)
                {
                    amount_txt.Focus();
                    Message.Notify("Fill Miscellaneous Sales Amount", "Warning", ToastNotificationType.Warning);
                    return;
                }
                else
                {
                    if (!LorroNia.Validation.StringIsNumeric(amount_txt.Text) || !LorroNia.Validation.StringIsNumericAndLargerThanZero(amount_txt.Text))
                    {
                        amount_txt.Focus();
                        Message.Notify("Miscellaneous Sales Amount Invalid", "Warning", ToastNotificationType.Warning);
                        return;
                    }
                }

                ((DrameTra.Forms.Transactions.SalesSnackRestaurant.SalesSnackRestaurant)(this.Owner)).AddItemWithAmountAndDescriptionToSalesLines(item,
                    Convert.ToDouble(amount_txt.Text), description_txt.Text);
                // Closes only after the owner has taken the line; any exception before this point
                // leaves the dialog open.
                this.Close();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, BTN1TXT: "OK"); return;
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Casts the owner to SalesSnackRestaurant to refocus it; a missing owner or one of
            // another type throws, and the catch handles it.
            try
            {
                ((DrameTra.Forms.Transactions.SalesSnackRestaurant.SalesSnackRestaurant)(this.Owner)).Focus();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, BTN1TXT: "OK"); return;
            }
        }

        private void SelectButton(Button b, TextBlock l, bool select, SolidColorBrush c)
        {
            // Selected gives fill c, border c and a white label; unselected gives a white fill,
            // the blue border and a blue label.
            b.Background = select ? c : Brushes.White;
            b.BorderBrush = select ? c : blue;
            l.Foreground = select ? Brushes.White : blue;
        }

        private void taxable_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The type is set before ShowItem runs, since ShowItem chooses the SKU from
                // selectionType; the other button is drawn as unselected.
                selectionType = 1;
                SelectButton(taxable_btn, taxable_lbl, true, blue);
                SelectButton(non_taxable_btn, non_taxable_lbl, false, blue);
                ShowItem();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, BTN1TXT: "OK"); return;
            }
        }

        private void non_taxable_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Same steps as the taxable handler, with the roles of the two buttons swapped.
                selectionType = 2;
                SelectButton(non_taxable_btn, non_taxable_lbl, true, blue);
                SelectButton(taxable_btn, taxable_lbl, false, blue);
                ShowItem();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, BTN1TXT: "OK"); return;
            }
        }
    }
}
