/*
 * Styles, enables, disables and reads WPF combo boxes. Each helper wraps its work in a try block
 * that logs the exception through LorroNia.Log and shows an error message box titled with the
 * failing method's name, so callers never receive an exception. The enable and disable helpers
 * undo each other: disabling sets a local gray background, and enabling clears it.
 */
using System;
using System.Windows.Controls;

namespace EVBEVEL
{
    public   class UIComboBox
    {
        public static void ChangeComboStyle(ComboBox cmb)
        {
            try
            {
                // Only the bottom border is thickened, to 6; RemoveComboStyle sets all four sides
                // back to 1.
                cmb.BorderThickness = new System.Windows.Thickness(1, 1, 1, 6);
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                EVBEVEL.UINotification.ShowMessageBox(null, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        public static void RemoveComboStyle(ComboBox cmb)
        {
            try
            {
                cmb.BorderThickness = new System.Windows.Thickness(1, 1, 1, 1);
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                EVBEVEL.UINotification.ShowMessageBox(null, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        public static void EnableComboBox(ComboBox cb)
        {
            try
            {
                cb.Focusable = true;
                cb.IsReadOnly = false;
                cb.IsEnabled = true;
                // TextBox.BackgroundProperty is the same Background property that ComboBox
                // inherits from Control, so this removes the local gray brush set by
                // DisableComboBox and lets the style's background apply again.
                cb.ClearValue(TextBox.BackgroundProperty);
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                EVBEVEL.UINotification.ShowMessageBox(null, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        public static void DisableComboBox(ComboBox cb)
        {
            try
            {
                cb.Focusable = false;
                cb.IsReadOnly = true;
                cb.IsEnabled = false;
                // This local opaque gray brush is what EnableComboBox removes with ClearValue.
                cb.Background = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 240, 240, 240));
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                EVBEVEL.UINotification.ShowMessageBox(null, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        public static string GetComboBoxValue(ComboBox cb, string fieldName)
        {
            try
            {
                // This works only when the items are DataRowView objects, as with a DataTable or
                // DataView binding; if the selected row's fieldName column holds 12, it returns
                // "12". No selection, or any other item type, throws and lands in the catch.
                return ((System.Data.DataRowView)cb.SelectedItem).Row[fieldName].ToString();
            }
            catch (Exception ex)
            {
                LorroNia.Log.LogError(ex);
                EVBEVEL.UINotification.ShowMessageBox(null, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error, "OK", "", "", "", true);
                // After the error box closes, the caller gets an empty string rather than an
                // exception.
                return string.Empty;
            }
        }
    }
}
