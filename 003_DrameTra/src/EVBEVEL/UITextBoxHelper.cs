/*
 * Static helpers that switch TextBoxes and PasswordBoxes between an editable look and a locked
 * look, mark a TextBox as invalid, and reformat its numeric text in place. They act only on the
 * control passed in and keep no state of their own. None of them catches exceptions, so any error
 * reaches the caller.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using LorroNia;
using POSSPRO_Notifications;

namespace EVBEVEL
{
    public class UITextBoxHelper
    {
        // ------------------------------
        // Enable/Disable textbox
        // ------------------------------
        public static void EnableTextBox(TextBox tb)
        {
            tb.Focusable = true;
            tb.IsReadOnly = false;
            // White is set as a local value rather than cleared, so a background from a style does
            // not come back here.
            tb.Background = Brushes.White;
        }

        /// <summary>
        /// IsEnabled is left unchanged, so the box stays enabled but cannot take focus or edits.
        /// Passing remove_text as true also clears its contents.
        /// </summary>
        public static void DisableTextBox(TextBox tb, bool remove_text)
        {
            tb.Focusable = false;
            tb.IsReadOnly = true;
            tb.Background = new SolidColorBrush(Color.FromArgb(255, 240, 240, 240));
            if (remove_text)
            {
                tb.Text = "";
            }
        }


        /// <summary>
        /// PasswordBox has no IsReadOnly property, so it is locked through IsEnabled instead.
        /// </summary>
        public static void DisablePasswordBox(PasswordBox pb, bool remove_text)
        {
            pb.Focusable = false;
            pb.IsEnabled = false;
            pb.Background = Brushes.White;
            if (remove_text)
            {
                pb.Password = "";
            }

        }

        public static void EnablePasswordBox(PasswordBox pb)
        {
            pb.Focusable = true;
            pb.IsEnabled = true;
            pb.Background = new SolidColorBrush(Color.FromArgb(255, 240, 240, 240));
            // Enabling always empties the password, so any earlier entry must be read before this
            // call.
            pb.Password = "";
        }



        // ------------------------------
        // Highlight textbox / remove highlight
        // ------------------------------
        public static void ChangeTextBoxStyle(TextBox txtbx)
        {
            // A red border on a PapayaWhip background flags the field. RemoveTextBoxStyle clears
            // both local values so the style applies again.
            txtbx.BorderBrush = Brushes.Red;
            txtbx.Background = Brushes.PapayaWhip;
        }

        public static void RemoveTextBoxStyle(TextBox txtbx)
        {
            txtbx.ClearValue(TextBox.BorderBrushProperty);
            txtbx.ClearValue(TextBox.BackgroundProperty);
        }


        // ------------------------------
        // Format textfield
        // ------------------------------
        public static void FormatTextFieldAsNumber(TextBox tb)
        {
            string formatted_amount = Formatting.FormatNumber(tb.Text);

            // On CannotFormat the text is left as typed, so input that cannot be parsed is never
            // overwritten.
            if (formatted_amount != Formatting.CannotFormat)
            {
                tb.Text = formatted_amount;
            }
        }

        public static void FormatTextFieldAsNumber4Decimals(TextBox tb)
        {
            // Same flow as FormatTextFieldAsNumber, but through the four-decimal formatter.
            string formatted_amount = Formatting.FormatNumber4Decimals(tb.Text);

            if (formatted_amount != Formatting.CannotFormat)
            {
                tb.Text = formatted_amount;
            }
        }
    }
}
