/*
 * The constructor takes the preference from the session flash store and shows one input control
 * for its type. save_btn_Click later reads the value back from that same control, chosen by a
 * second switch on preferenceType, so the two switches must keep matching cases. Combobox options
 * come from the private parameterless Load methods below, found by reflection; each returns id and
 * text pairs. A successful save writes the value by description, also writes table_id for a
 * combobox, refreshes the owning list and closes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows;
using LorroNia;
using POSSPRO_Models;
using POSSPRO_Notifications;

namespace DrameTra.Forms.BasicInformation.Settings.SystemPreference
{
    /// <summary>
    /// Edits the one preference handed over in flash object "preference", with the input its
    /// preferenceType asks for, and refreshes the preferences list that opened it. A Combobox
    /// preference is filled by the method of this window that its functionName names.
    /// </summary>
    public partial class SystemPreference : Window
    {
        /// <summary>
        /// Shared by the constructor and the save handler; saving changes its fields and then
        /// writes them to the database.
        /// </summary>
        private POSSPRO_Models.SystemPreference preference;
        /// <summary>
        /// Full path of a newly picked footer image. It stays empty until a file is picked, and
        /// while it is empty a save leaves both the footer file and the stored value unchanged.
        /// </summary>
        private string selectedImagePath = "";

        public SystemPreference()
        {
            try
            {
                InitializeComponent();
                // If no preference was stored, the cast gives null and the next line throws into
                // the catch below.
                preference = (POSSPRO_Models.SystemPreference)Session.GetFlashObject("preference");
                description_lbl.Content = StringManipulation.AddSpacesBeforeCapitals(preference.preferenceDescription);
                notes_txtblck.Text = preference.notes;
                switch (preference.preferenceType)
                {
                    case "YesNo":
                        yes_no_sp.Visibility = Visibility.Visible;
                        // The comparison is case-sensitive, so any value other than exactly "yes"
                        // (for example "Yes" or "") selects No.
                        yes_radio.IsChecked = preference.preferenceValue == "yes";
                        no_radio.IsChecked = preference.preferenceValue != "yes";
                        break;
                    case "Numeric":
                        numeric_txt.Visibility = Visibility.Visible;
                        numeric_txt.Text = preference.preferenceValue;
                        break;
                    case "Combobox":
                        value_cmb.Visibility = Visibility.Visible;
                        // Only non-public instance methods are searched, so functionName must
                        // match one of the Load methods of this window. An unknown name gives
                        // null, and the Invoke call then throws into the catch.
                        List<KeyValuePair<long, string>> options = (List<KeyValuePair<long, string>>)GetType().GetMethod(preference.functionName, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(this, null);
                        // The blank first entry, with key 0, lets the user clear the value; saving
                        // it stores "" and table_id 0.
                        options.Insert(0, new KeyValuePair<long, string>(0, ""));
                        value_cmb.ItemsSource = options;
                        // FindIndex gives -1 when the stored value is not among the options, and
                        // Math.Max turns that into 0, the blank entry. For example, a stored port
                        // that no longer exists ends up showing as blank.
                        value_cmb.SelectedIndex = Math.Max(0, options.FindIndex(x => x.Value == preference.preferenceValue));
                        break;
                    case "UploadFooterImage":
                        footer_image_dp.Visibility = Visibility.Visible;
                        image_txt.Text = preference.preferenceValue;
                        break;
                    default:
                        free_text_txt.Visibility = Visibility.Visible;
                        free_text_txt.Text = preference.preferenceValue;
                        break;
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Column 0 of each row becomes the key and column 1 the text. The connection is closed
        /// even when reading throws, and the exception then goes to the caller.
        /// </summary>
        private List<KeyValuePair<long, string>> LoadFromQuery(string sql, Dictionary<string, string> parameters = null)
        {
            List<KeyValuePair<long, string>> options = new List<KeyValuePair<long, string>>();
            try
            {
                using (System.Data.SQLite.SQLiteDataReader reader = DBConnect.GetDatareaderFromQueryString(sql, parameters))
                {
                    while (reader.Read())
                    {
                        options.Add(new KeyValuePair<long, string>(Convert.ToInt64(reader.GetValue(0)), Convert.ToString(reader.GetValue(1))));
                    }
                }
            }
            finally
            {
                DBConnect.CloseDBConnection();
            }
            return options;
        }

        private List<KeyValuePair<long, string>> LoadItemGroups()
        {
            // Only groups of the session's company are listed, sorted by name.
            return LoadFromQuery("SELECT id, name FROM groups WHERE company_id = @company_id ORDER BY name", new Dictionary<string, string> { { "@company_id", Session.company.id.ToString() } });
        }

        private List<KeyValuePair<long, string>> LoadCreditCardAccountsOptions()
        {
            // COALESCE makes a NULL provider count as empty, so accounts without a provider are
            // the ones listed.
            return LoadFromQuery("SELECT id, cardType FROM pos_credit_card_accounts WHERE COALESCE(provider,'') = '' ORDER BY cardType");
        }

        private List<KeyValuePair<long, string>> LoadOtherPaymentOptions()
        {
            return LoadFromQuery("SELECT id, description FROM pos_other_payment_options ORDER BY description");
        }

        /// <summary>
        /// The scale models the sales screen knows how to read.
        /// </summary>
        private List<KeyValuePair<long, string>> LoadScalesOptions()
        {
            // Both keys are 0 because an entry is matched and saved by its text, so table_id is
            // saved as 0 for these.
            return new List<KeyValuePair<long, string>> { new KeyValuePair<long, string>(0, "ACS-15-JZ"), new KeyValuePair<long, string>(0, "Zebra-MP7000") };
        }

        private List<KeyValuePair<long, string>> LoadScalesSerialPorts()
        {
            List<KeyValuePair<long, string>> options = new List<KeyValuePair<long, string>>();
            // Lists the ports present when the window opens.
            foreach (string port in System.IO.Ports.SerialPort.GetPortNames())
            {
                options.Add(new KeyValuePair<long, string>(0, port));
            }
            return options;
        }

        private void select_image_btn_Click(object sender, RoutedEventArgs e)
        {
            // An empty result means no file was chosen, and the earlier choice is kept.
            string selected = FilesAndFolders.SelectFile(".png", "Images (*.png;*.jpg;*.bmp)|*.png;*.jpg;*.bmp", "Select Footer Image");
            if (!string.IsNullOrEmpty(selected))
            {
                selectedImagePath = selected;
                // Only the file name is shown, and that name is what gets saved as the value; the
                // full path is kept for copying.
                image_txt.Text = Path.GetFileName(selected);
            }
        }

        private void save_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                switch (preference.preferenceType)
                {
                    case "YesNo":
                        // IsChecked is a nullable bool, so an unset state counts as "no".
                        preference.preferenceValue = yes_radio.IsChecked == true ? "yes" : "no";
                        break;
                    case "Numeric":
                        // On invalid input the window stays open and nothing is written.
                        if (!Validation.StringIsNumeric(numeric_txt.Text))
                        {
                            Message.Notify("Please Fill a Number", "Warning", ToastNotificationType.Warning);
                            return;
                        }
                        preference.preferenceValue = numeric_txt.Text;
                        break;
                    case "Combobox":
                        // Value becomes the stored text and Key becomes table_id; the blank and
                        // static entries carry key 0.
                        KeyValuePair<long, string> option = (KeyValuePair<long, string>)value_cmb.SelectedItem;
                        preference.preferenceValue = option.Value;
                        preference.table_id = option.Key;
                        break;
                    case "UploadFooterImage":
                        if (selectedImagePath != "")
                        {
                            // The image is copied over the single footer file, overwriting it. The
                            // copy happens before the database update, so a failed update still
                            // leaves the new file in place.
                            File.Copy(selectedImagePath, FilesAndFolders.GetReceiptFooterImageFilePath(), true);
                            preference.preferenceValue = image_txt.Text;
                        }
                        break;
                    default:
                        preference.preferenceValue = free_text_txt.Text;
                        break;
                }

                // A count of 0 affected rows is treated as failure, and the window stays open.
                if (POSSPRO_Models.SystemPreferences.UpdateRecordByDescription(preference)["number_of_affected_rows"] > 0)
                {
                    if (preference.preferenceType == "Combobox")
                    {
                        // The chosen row's id goes with the value (StoreCreditOtherPaymentMethod's
                        // payment method, for one).
                        DBConnect.ExecuteQuery("UPDATE pos_system_preferences SET table_id = @table_id WHERE id = @id",
                            new Dictionary<string, string> { { "@table_id", preference.table_id.ToString() }, { "@id", preference.id.ToString() } });
                    }
                    Message.Notify("Saved", "Success", ToastNotificationType.Success);
                    // Only the preferences list is refreshed, using its current tab and search
                    // text so it stays where the user left it.
                    if (Owner is SystemPreferences.SystemPreferences list) list.FillDataGrid(list.selected_tab, list.search_txt.Text, false);
                    Close();
                }
                else
                {
                    Message.Notify("Update Operation Failed", "Error", ToastNotificationType.Error);
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void back_btn_Click(object sender, RoutedEventArgs e)
        {
            // Closes without saving; the preference object is only changed by the save handler.
            Close();
        }
    }
}
