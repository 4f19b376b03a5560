/*
 * Static helpers that restyle, lock or unlock a WPF ComboBox and read one column of its selected
 * DataRowView. Each method runs inside a try block. On an exception it logs the error, shows a
 * modal error dialog whose title ends with the current method's name, and does not rethrow.
 * ChangeComboStyle and RemoveComboStyle are a pair that thicken and then restore the bottom
 * border. EnableComboBox and DisableComboBox are a pair that switch focus, read-only state,
 * enabled state and background together.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using LorroNia;
using POSSPRO_Notifications;

namespace EVBEVEL
{
    public class UIComboBoxHelper
    {
        public static void ChangeComboStyle(ComboBox cmb)
        {
            try
            {
                // A bottom border of 6 against 1 on the other three sides marks the combo box, and
                // RemoveComboStyle sets it back to a uniform 1.
                cmb.BorderThickness = new Thickness(1, 1, 1, 6);
            }
            catch (Exception exc)
            {
                // The error is logged first and then shown to the user; GetCurrentMethod().Name
                // adds the method name to the title, for example ChangeComboStyle.
                Log.LogError(exc);
                POSSPRO_Notifications.Message.Show(null, exc.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        public static void RemoveComboStyle(ComboBox cmb)
        {
            try
            {
                cmb.BorderThickness = new Thickness(1, 1, 1, 1);
            }
            catch (Exception exc)
            {
                Log.LogError(exc);
                POSSPRO_Notifications.Message.Show(null, exc.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        public static void EnableComboBox(ComboBox cb)
        {
            try
            {
                cb.Focusable = true;
                cb.IsReadOnly = false;
                cb.IsEnabled = true;
                // ClearValue drops the local background so the style or theme value applies again,
                // which undoes the gray brush that DisableComboBox sets.
                cb.ClearValue(ComboBox.BackgroundProperty);
            }
            catch (Exception exc)
            {
                Log.LogError(exc);
                POSSPRO_Notifications.Message.Show(null, exc.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        public static void DisableComboBox(ComboBox cb)
        {
            try
            {
                cb.Focusable = false;
                cb.IsReadOnly = true;
                cb.IsEnabled = false;
                // Opaque light gray (alpha 255, RGB 240,240,240), the same shade DisableTextBox
                // uses, shows that the box is locked.
                cb.Background = new SolidColorBrush(Color.FromArgb(255, 240, 240, 240));
            }
            catch (Exception exc)
            {
                Log.LogError(exc);
                POSSPRO_Notifications.Message.Show(null, exc.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Works when the selected item is a DataRowView.
        /// For any other item the error is shown and an empty string is returned.
        /// </summary>
        /// <param name="cb"></param>
        /// <param name="fieldName"></param>
        /// <returns></returns>
        public static string GetComboBoxValue(ComboBox cb, string fieldName)
        {
            try
            {
                // An item that is not a DataRowView throws InvalidCastException. A null
                // SelectedItem casts to null and then throws NullReferenceException on .Row. Both
                // cases end in the catch below.
                System.Data.DataRow dr = ((DataRowView)cb.SelectedItem).Row;
                // An unknown fieldName throws from the DataRow indexer. A DBNull value becomes an
                // empty string through ToString.
                return dr[fieldName].ToString();
            }
            catch (Exception exc)
            {
                Log.LogError(exc);
                POSSPRO_Notifications.Message.Show(null, exc.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error, "OK", "", "", "", true);
                // A field that exists but is empty also gives an empty string, so the result alone
                // does not tell a failure from an empty value.
                return string.Empty;
            }
        }
    }
}
