/*
 * Collects a free-text description in a dialog and hands it back through the session's flash
 * variables. The constructor reads the label, default text, main caption and the
 * allowCloseWithoutDescription switch from flash variables, so the caller must set them before
 * creating the window. The submit button and the window's Closing event apply the same rule. An
 * empty box blocks closing unless the switch was "yes"; otherwise the text is written to
 * FilledDescription for the caller to read once the window has closed.
 */
using LorroNia;
using POSSPRO_Models;
using POSSPRO_Notifications;
using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using Message = POSSPRO_Notifications.Message;

namespace DrameTra.Forms.DescriptionInputBox
{
    /// <summary>
    /// Interaction logic for DescriptionInputBox.xaml
    /// </summary>
    public partial class DescriptionInputBox : Window
    {
        /// <summary>
        /// Used as both the window title and the caption, and reused as the toast text when the
        /// user tries to leave without a description.
        /// </summary>
        String mainLabelDescription = "";
        bool allowCloseWithoutDescription = false;

        public DescriptionInputBox()
        {
            try
            {
                InitializeComponent();
                description_lbl.Text = Session.GetFlashVariable("InputDescriptionLabel");
                description_txt.Text = Session.GetFlashVariable("InputDescriptionTextBoxDefaultValue");
                mainLabelDescription = Session.GetFlashVariable("InputDescriptionMainLabel");
                // Only the exact string "yes" enables closing with an empty box; any other value,
                // including a missing one, keeps the requirement.
                allowCloseWithoutDescription = Session.GetFlashVariable("allowCloseWithoutDescription") == "yes" ? true : false;
                description_main_lbl.Content = mainLabelDescription;
                Title = mainLabelDescription;
                description_txt.Focus();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), String.Concat("POSSPRO ERROR - ", MethodBase.GetCurrentMethod().Name), MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "");
            }
        }

        private void submit_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Empty means null or zero-length only, so a description made of spaces passes
                // this check.
                if (string.IsNullOrEmpty(description_txt.Text) && !allowCloseWithoutDescription)
                {
                    Message.Notify(mainLabelDescription, "Information", ToastNotificationType.Information);
                    description_txt.Focus();
                    return;
                }
                
                // Close below raises Window_Closing, which runs the same check and writes
                // FilledDescription again with the same text.
                Session.SetFlashVariable("FilledDescription", description_txt.Text);

                Close();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), String.Concat("POSSPRO ERROR - ", MethodBase.GetCurrentMethod().Name), MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "");
            }
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                // This also covers the title-bar close button. Setting e.Cancel keeps the window
                // open, so without the switch the user can only leave by entering some text.
                if (string.IsNullOrEmpty(description_txt.Text) && !allowCloseWithoutDescription)
                {
                    Message.Notify(mainLabelDescription, "Information", ToastNotificationType.Information);
                    description_txt.Focus();
                    e.Cancel = true;
                    return;
                }

                Session.SetFlashVariable("FilledDescription", description_txt.Text);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(this, ex.ToString(), String.Concat("POSSPRO ERROR - ", MethodBase.GetCurrentMethod().Name), MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "");
            }
        }
    }
}
