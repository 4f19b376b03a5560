/*
 * Drives an autocomplete list for client search boxes, with one result row per matching client
 * inside a results panel that sits in a ScrollViewer inside a Border. Autocompletetxt runs on each
 * search change: it filters the client list and calls addItem for each match. addItem builds a
 * focusable row whose click or Enter writes the chosen client into the sender text box, hides the
 * Border, moves focus on and runs an optional callback. Showing the results means setting the
 * Border's height to 150 and making it visible; hiding them means height 0 and Hidden. Any
 * exception is logged and shown in an error dialog titled with the method name.
 */
using LorroNia;
using POSSPRO_Models;
using POSSPRO_Notifications;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace EVBEVEL
{
    public class UIAutocomplete
    {
        /// <summary>
        /// Empties the results panel and collapses its Border to hidden with height 0; the panel
        /// must be wrapped in a ScrollViewer inside a Border, otherwise the cast chain throws and
        /// the error is logged and shown.
        /// </summary>
        public static void HideAutocompleteResults(StackPanel restul_stack_panel)
        {
            try
            {
                var results_border = ((restul_stack_panel.Parent as ScrollViewer).Parent as Border);
                restul_stack_panel.Children.Clear();
                results_border.Visibility = Visibility.Hidden;
                results_border.Height = 0;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        public static void Autocompletetxt(object sender, string search_string, StackPanel restul_stack_panel,List<ClientCombo> data_list, ref long save_id_in,object next_focusable_uiobject, Func<bool,bool> run_function_after_selection = null)
        {
            try
            {
                // Clears the caller's stored id on every call, before the early return below.
                save_id_in = 0;
                var results_border = ((restul_stack_panel.Parent as ScrollViewer).Parent as Border);
                // The length is checked before trimming, so "  ab" (length 4) passes and is then
                // searched as "ab", while "ab" alone hides the results.
                if (search_string.Length < 3)
                {
                    restul_stack_panel.Children.Clear();
                    results_border.Visibility = Visibility.Hidden;
                    results_border.Height = 0;
                    return;
                }
                search_string = search_string.Trim();

                bool atLeastOne = false;
                List<ClientCombo> data = data_list;
                results_border.Height = 150;
                results_border.Visibility = Visibility.Visible;
                restul_stack_panel.Children.Clear();
                foreach (var datum in data)
                {
                    // Case-insensitive substring match against code, name, both phones and email,
                    // with null phones and email treated as empty; for example "555" matches a
                    // client whose phone2 is "555-1234".
                    if (datum.code.ToString().ToLower().Contains(search_string.ToLower())
                        || datum.name.ToString().ToLower().Contains(search_string.ToLower())
                        || (datum.phone1 ?? "").ToString().ToLower().Contains(search_string.ToLower())
                        || (datum.phone2 ?? "").ToString().ToLower().Contains(search_string.ToLower())
                        || (datum.email ?? "").ToString().ToLower().Contains(search_string.ToLower()))
                    {
                        // Both branches behave alike, since addItem's callback parameter defaults
                        // to null.
                        if (run_function_after_selection != null)
                        {
                            addItem(sender as TextBox, datum, restul_stack_panel, next_focusable_uiobject, run_function_after_selection);
                        }
                        else
                        {
                            addItem(sender as TextBox, datum, restul_stack_panel, next_focusable_uiobject);
                        }
                            atLeastOne = true;
                    }

                }
                // A placeholder row is added when nothing matched; it is a plain TextBlock with no
                // selection handlers.
                if (!atLeastOne)
                {
                    restul_stack_panel.Children.Add(new TextBlock() { Text = "No results found..." });
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }
        public static void addItem(TextBox txt_sender, ClientCombo text, StackPanel restul_stack_panel,object next_focusable_uiobject, Func<bool,bool> run_function_after_selection = null)
        {
            try
            {
                var results_border = ((restul_stack_panel.Parent as ScrollViewer).Parent as Border);

                // Each row is focusable so the keyboard can reach it and the KeyDown handler below
                // can fire.
                var rest = new TextBlock();
                rest.Focusable = true;

                string phone1 = !string.IsNullOrEmpty(text.phone1) ? " ● " + text.phone1 : "";
                string phone2 = !string.IsNullOrEmpty(text.phone2) ? " ● " + text.phone2 : "";
                string email = !string.IsNullOrEmpty(text.email) ? " ● " + text.email : "";

                // For code 12, name "Ann" and only phone1 "555", the row reads "12 ● Ann ● 555";
                // empty phones and email add nothing.
                rest.Text = text.code.ToString() + " ● " + text.name + phone1 + phone2 +email;
                rest.Margin = new Thickness(0, 0, 0, 0);
                rest.Cursor = Cursors.Hand;
                rest.MouseLeftButtonUp += (sender, e) =>
                {
                    // Focuses the first visual child of the Border's parent as a TextBox, then
                    // moves focus to the given next element.
                    var block = VisualTreeHelper.GetChild(results_border.Parent, 0);
                    (block as TextBox).Focus();
                    (next_focusable_uiobject as UIElement).Focus();


                    // Writes the client's id, not its code, between "►◄" markers, so id 7 and name
                    // "Ann" give "►◄7►◄Ann".
                    txt_sender.Text = "►◄" + text.id.ToString() + "►◄" + text.name;
                    results_border.Visibility = Visibility.Hidden;
                    results_border.Height = 0;

                    // The callback is always passed true.
                    if (run_function_after_selection != null)
                    {
                        run_function_after_selection(true);
                    }
                };

                // Pressing Enter on a focused row does the same as clicking it.
                rest.KeyDown += (sender, e) =>
                {
                    if (e.Key == Key.Enter)
                    {
                        var block = VisualTreeHelper.GetChild(results_border.Parent, 0);
                        (block as TextBox).Focus();
                        (next_focusable_uiobject as UIElement).Focus();


                        txt_sender.Text = "►◄" + text.id.ToString() + "►◄" + text.name;
                        results_border.Visibility = Visibility.Hidden;
                        results_border.Height = 0;

                        if (run_function_after_selection != null)
                        {
                            run_function_after_selection(true);
                        }
                    }
                };


                // Mouse hover and keyboard focus share one highlight; leaving by either route
                // resets the colours, even if the other still applies.
                rest.MouseEnter += (sender, e) =>
                {
                    var item_block = sender as TextBlock;
                    item_block.Background = Brushes.DodgerBlue;
                    item_block.Foreground = Brushes.White;
                };

                rest.GotFocus += (sender, e) =>
                {
                    var item_block = sender as TextBlock;
                    item_block.Background = Brushes.DodgerBlue;
                    item_block.Foreground = Brushes.White;
                };

                rest.MouseLeave += (sender, e) =>
                {
                    var item_block = sender as TextBlock;
                    item_block.Background = Brushes.Transparent;
                    item_block.Foreground = Brushes.Black;
                };

                rest.LostFocus += (sender, e) =>
                {
                    var item_block = sender as TextBlock;
                    item_block.Background = Brushes.Transparent;
                    item_block.Foreground = Brushes.Black;
                };

                restul_stack_panel.Children.Add(rest);
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                Message.Show(null, ex.ToString(), "POSSPRO ERROR - " + MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }


        }
    }

}
