/*
 * A WPF dialog that adds one miscellaneous line, with an amount the user types, to the sales
 * window that owns it. The constructor loads two preferences that hold the SKUs of the taxable and
 * non-taxable miscellaneous items, plus the user's sales permissions, and enables each type button
 * only if it is permitted. Picking a type sets selectionType, restyles the two buttons, and has
 * ShowItem load the matching item by SKU. Save checks the type, the item, its active flag and the
 * amount, then passes the item and amount to the owning Sales window and closes. Most methods
 * catch exceptions, log them and show the full exception text in an error box.
 */
using FontAwesome.WPF;
using LorroNia;
using POSSPRO_Models;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using POSSPRO_Notifications;
using SolleRia;


namespace DrameTra.Forms.Transactions.MiscellaneousSales
{
    /// <summary>
    /// Interaction logic for MiscellaneousSales.xaml
    /// </summary>
    public partial class MiscellaneousSales : Window
    {

        #region Variables

        /// <summary>
        /// 0 means no type chosen yet, 1 taxable, 2 non-taxable. Save refuses 0, and ShowItem does
        /// nothing for it.
        /// </summary>
        int selectionType = 0;
        /// <summary>
        /// The same brush fills the selected button and colours the border and text of the
        /// unselected one in SelectButton.
        /// </summary>
        readonly SolidColorBrush blue = (SolidColorBrush)new BrushConverter().ConvertFromString("#FF45859B");

        /// <summary>
        /// ShowItem replaces this when a type is chosen. Save rejects it while its id is 0 or its
        /// isActive value is not "1".
        /// </summary>
        Item item = new Item();
        /// <summary>
        /// Keyed by preference description. ShowItem indexes it with the two names loaded in the
        /// constructor, so if one is absent the indexer throws and ShowItem's catch reports it.
        /// </summary>
        private Dictionary<string, SystemPreference> preferences = new Dictionary<string, SystemPreference>();

        /// <summary>
        /// Set once in the constructor. The click handlers check them again as well as the buttons'
        /// IsEnabled state.
        /// </summary>
        private bool taxableAllowed = false;
        private bool nonTaxableAllowed = false;
        List<POSSPRO_Models.UserPermission> permissions = new List<POSSPRO_Models.UserPermission>();

        #endregion


        public MiscellaneousSales()
        {
            try
            {
                InitializeComponent();

                // Both SKU preferences are loaded up front, so choosing a type later needs only
                // the item lookup.
                preferences = SystemPreferences.LoadRecordsByDescription(new List<string>() { "TaxableMiscellaneousItemSku", "NonTaxableMiscellaneousItemSku" });

                permissions = UserPermissions.LoadRecordsByUserIdandAction("sales", 0);
                taxableAllowed = SolleRia.permissions.SearchForPermission(permissions, "sales", "miscellaneous_sales_taxable_allowed");
                nonTaxableAllowed = SolleRia.permissions.SearchForPermission(permissions, "sales", "miscellaneous_sales_non_taxable_allowed");

                // A button stays disabled when the user lacks its permission.
                taxable_btn.IsEnabled = taxableAllowed;
                non_taxable_btn.IsEnabled = nonTaxableAllowed;

                amount_txt.Focus();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                // The caption names the method that failed, here the constructor.
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }


        /// <summary>
        /// Loads the item whose SKU matches the chosen type's preference and shows its name. For
        /// selectionType 0 it leaves item and the text unchanged.
        /// </summary>
        public void ShowItem()
        {
            try
            {
                if (selectionType == 1)
                {
                    item = POSSPRO_Models.Items.LoadRecordBySKU(preferences["TaxableMiscellaneousItemSku"].preferenceValue);
                    item_txt.Text = item.name;
                }
                else if (selectionType == 2)
                {
                    item = POSSPRO_Models.Items.LoadRecordBySKU(preferences["NonTaxableMiscellaneousItemSku"].preferenceValue);
                    item_txt.Text = item.name;
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        #region Events

        private void Back_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Close();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// The Add button saves directly, and Save keeps the dialog open on any failed check.
        /// </summary>
        private void Add_btn_Click(object sender, RoutedEventArgs e)
        {
            Save();
        }

        /// <summary>
        /// Checks run in a fixed order and stop at the first failure, each showing its own toast:
        /// type chosen, item found (id not 0), item active, amount filled, amount numeric and
        /// larger than zero. For example, with the taxable type chosen, an active item and "12.50"
        /// typed, all checks pass and 12.5 is sent to the owner.
        /// </summary>
        void Save()
        {
            try
            {
                if (selectionType == 0)
                {
                    POSSPRO_Notifications.Message.Notify("Type Not Defined", "Error", ToastNotificationType.Error);
                    return;
                }
                else if (item.id == 0)
                {
                    amount_txt.Focus();
                    POSSPRO_Notifications.Message.Notify("Miscellaneous Sales Item Not Defined", "Error", ToastNotificationType.Error);
                    return;
                }
                else if (item.id != 0 && item.isActive != "1")
                {
                    amount_txt.Focus();
                    POSSPRO_Notifications.Message.Notify("Miscellaneous Sales Item Not Active", "Error", ToastNotificationType.Error);
                    return;
                }
                else if (amount_txt.Text.Length <= 0)
                {
                    amount_txt.Focus();
                    POSSPRO_Notifications.Message.Notify("Fill Miscellaneous Sales Amount", "Warning", ToastNotificationType.Warning);
                    return;
                }
                else if (Validation.StringIsNumeric(amount_txt.Text) == false || Validation.StringIsNumericAndLargerThanZero(amount_txt.Text) == false)
                {
                    amount_txt.Focus();
                    POSSPRO_Notifications.Message.Notify("Miscellaneous Sales Amount Invalid", "Warning", ToastNotificationType.Warning);
                    return;
                }

                ((DrameTra.Forms.Transactions.Sales.Sales)Owner).AddItemWithAmountToSalesLines(item, Convert.ToDouble(amount_txt.Text));

                // Reached only after the owner call returns. If the cast of Owner or the owner
                // call throws, the catch runs instead and the dialog stays open.
                Close();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }


        /// <summary>
        /// Hands focus back to the owning Sales window. If Owner is not a Sales window, the cast
        /// fails and the error is logged and shown.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            try
            {
                ((DrameTra.Forms.Transactions.Sales.Sales)Owner).Focus();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Draws b and l as selected (fill c, white text) or unselected (white fill, blue border
        /// and text).
        /// </summary>
        void SelectButton(System.Windows.Controls.Button b, System.Windows.Controls.TextBlock l, bool select, SolidColorBrush c)
        {
            b.Background = select ? c : Brushes.White;
            b.BorderBrush = select ? c : blue;
            l.Foreground = select ? Brushes.White : blue;
        }


        /// <summary>
        /// Selecting taxable also deselects the non-taxable button, so only one type appears
        /// active, then loads the taxable item.
        /// </summary>
        private void Taxable_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (taxableAllowed == true)
                {
                    selectionType = 1;
                    SelectButton(taxable_btn, taxable_lbl, true, blue);
                    SelectButton(non_taxable_btn, non_taxable_lbl, false, blue);

                    ShowItem();
                }
                else
                {
                    // Shown only if the click gets through even though the permission flag is
                    // false.
                    POSSPRO_Notifications.Message.Notify("Current User does not have permission to use the Taxable Miscellaneaous Item", "Permission Denined", POSSPRO_Notifications.ToastNotificationType.Error);
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Mirrors the taxable handler with type 2 and the non-taxable SKU preference.
        /// </summary>
        private void Non_taxable_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (nonTaxableAllowed == true)
                {
                    selectionType = 2;
                    SelectButton(non_taxable_btn, non_taxable_lbl, true, blue);
                    SelectButton(taxable_btn, taxable_lbl, false, blue);
                    ShowItem();
                }
                else
                {
                    POSSPRO_Notifications.Message.Notify("Current User does not have permission to use the Non Taxable Miscellaneaous Item", "Permission Denined", POSSPRO_Notifications.ToastNotificationType.Error);
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }
        #endregion
    }
}
