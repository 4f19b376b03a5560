/*
 * Adds one preconfigured online-sales item to the owning snack restaurant sales window, at an
 * amount and tax typed by the user. The constructor loads the system preference that holds the
 * item's SKU, and ShowItem looks the item up by that SKU and shows its name. Saving checks that
 * the item exists and is active and that both amount and tax are numbers above zero. It then turns
 * tax into a VAT percentage of the amount, passes the item and amount to the owner, and closes.
 * Save and Window_Closed both cast Owner to SalesSnackRestaurant, so this window only works when
 * opened with that owner.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;

namespace DrameTra.Forms.Transactions.OnlineSales
{
    public partial class OnlineSales : Window
    {
        /// <summary>
        /// ShowItem replaces this with the record found by SKU, and Save and UpdateItemTaxRate then
        /// check and change that same instance.
        /// </summary>
        POSSPRO_Models.Item item = new POSSPRO_Models.Item();
        Dictionary<string, POSSPRO_Models.SystemPreference> preferences = new Dictionary<string, POSSPRO_Models.SystemPreference>();

        public OnlineSales()
        {
            try
            {
                InitializeComponent();

                // Only this one preference is requested. If it is absent, ShowItem's dictionary
                // lookup throws KeyNotFoundException, and that is caught and shown there.
                preferences = POSSPRO_Models.SystemPreferences.LoadRecordsByDescription(new List<string>() { "SnackRestaurantOnlineSalesItemSku" });

                amount_txt.Focus();

                // Must run after preferences is filled, because ShowItem reads the SKU from it.
                ShowItem();
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }

        }
        public void ShowItem()
        {
            try
            {
                // If the lookup throws, item keeps its previous value and the name box is not
                // updated.
                item = POSSPRO_Models.Items.LoadRecordBySKU(preferences["SnackRestaurantOnlineSalesItemSku"].preferenceValue);
                item_txt.Text = item.name;
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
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
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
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
                // An id of 0 is treated as no configured item being found.
                if (item.id == 0)
                {
                    amount_txt.Focus();
                    POSSPRO_Notifications.Message.Notify("Online Sales Item Not Defined", "Error", POSSPRO_Notifications.ToastNotificationType.Error);
                    return;
                }

                // isActive is a string, and any value other than "1" blocks the sale.
                if (item.id != 0 && item.isActive != "1")
                {
                    amount_txt.Focus();
                    POSSPRO_Notifications.Message.Notify("Online Sales Item Not Active", "Error", POSSPRO_Notifications.ToastNotificationType.Error);
                    return;
                }

                if (amount_txt.Text.Length <= 0)
                {
                    amount_txt.Focus();
                    POSSPRO_Notifications.Message.Notify("Fill Online Sales Amount", "Warning", POSSPRO_Notifications.ToastNotificationType.Warning);
                    return;
                }

                if (tax_txt.Text.Length <= 0)
                {
                    tax_txt.Focus();
                    POSSPRO_Notifications.Message.Notify("Fill Online Tax Amount", "Warning", POSSPRO_Notifications.ToastNotificationType.Warning);
                    return;
                }

                // Zero and negative amounts are rejected here. This also keeps UpdateItemTaxRate
                // from dividing by zero.
                if (!LorroNia.Validation.StringIsNumeric(amount_txt.Text) || !LorroNia.Validation.StringIsNumericAndLargerThanZero(amount_txt.Text))
                {
                    amount_txt.Focus();
                    POSSPRO_Notifications.Message.Notify("Online Sales Amount Invalid", "Warning", POSSPRO_Notifications.ToastNotificationType.Warning);
                    return;
                }

                if (!LorroNia.Validation.StringIsNumeric(tax_txt.Text) || !LorroNia.Validation.StringIsNumericAndLargerThanZero(tax_txt.Text))
                {
                    tax_txt.Focus();
                    POSSPRO_Notifications.Message.Notify("Online Tax Amount Invalid", "Warning", POSSPRO_Notifications.ToastNotificationType.Warning);
                    return;
                }

                // Runs before the hand-off, so the owner receives the item with its VAT fields
                // already set from this entry.
                UpdateItemTaxRate();

                ((DrameTra.Forms.Transactions.SalesSnackRestaurant.SalesSnackRestaurant)this.Owner).AddItemWithAmountToSalesLines(item, Convert.ToDouble(amount_txt.Text));
                // Reached only if the owner accepted the line. If the cast or the add throws, the
                // dialog stays open and shows the error.
                Close();

            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void UpdateItemTaxRate()
        {
            try
            {
                // Tax is expressed as a percentage of the amount: amount 50 and tax 5 give 100 × 5
                // / 50 = 10.
                double taxRate = (100 * Convert.ToDouble(tax_txt.Text)) / Convert.ToDouble(amount_txt.Text);
                // When the rate is not positive, the item's loaded VAT settings are left
                // unchanged.
                if (taxRate > 0)
                {
                    item.vat = "yes";
                    item.vatRate = taxRate;
                }
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }

        }

        /// <summary>
        /// Runs after every Close, from both Back and Save, and hands focus back to the owning
        /// sales window.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            try
            {
                ((DrameTra.Forms.Transactions.SalesSnackRestaurant.SalesSnackRestaurant)this.Owner).Focus();
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "TELBEVIO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }
    }

}
