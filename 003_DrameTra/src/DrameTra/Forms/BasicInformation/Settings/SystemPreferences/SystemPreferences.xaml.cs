/*
 * A WPF window that lists system preference records in a data grid, filters them with category
 * buttons and a search box, and opens the selected record in a separate editor form. The
 * constructor builds one "All" button plus one button per distinct category, and Window_Loaded
 * then fills the grid with no filter. A category click stores the button's tag in selected_tab and
 * refills the grid; pressing Return in the search box refills it with that stored tab and the
 * typed text, so the two filters combine. Each refill rebuilds the grid source from a query with
 * parameters, adjusts columns by position, updates the record count label and highlights the
 * button whose tag matches the category. A double-click or the edit button passes the chosen
 * record to the editor through a session flash object.
 */
using LorroNia;
using EVBEVEL;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Media;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using POSSPRO_Models;
using POSSPRO_Notifications;

namespace DrameTra.Forms.BasicInformation.Settings.SystemPreferences
{
    /// <summary>
    /// Interaction logic for SystemPreferences.xaml
    /// </summary>
    public partial class SystemPreferences : System.Windows.Window
    {
        public static long sales_payment_client_id = 0;
        public static long sales_number = 0;
        public static string sales_date = "";
        public static string sales_time = "";
        public static string sales_payment_client_name = "";
        public static double sales_payment_total = 0;
        public static double sales_payment_discount = 0;
        public static double sales_payment_tips1 = 0;
        public static double sales_payment_total_after_discount = 0;
        public static double sales_payment_tax = 0;
        public static double sales_payment_general_total = 0;
        public static long header_id = 0;
        /// <summary>
        /// Tag of the last clicked category button. It starts empty, which equals the "All"
        /// button's tag, so a search run before any click covers every category.
        /// </summary>
        public string selected_tab = string.Empty;
        public SystemPreferences()
        {
            try
            {
                InitializeComponent();
                // Runs after InitializeComponent because the buttons are added to categories_grid,
                // which only exists once the XAML is loaded.
                DrawCategoriesButtons();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                // The exception is logged and its full text is shown; the window is still
                // constructed, possibly with fewer or no category buttons.
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        /// <summary>
        /// Changes only the text shown on a button, never its Tag, so queries and highlighting
        /// still use the raw category name. Null or empty input gives "All". Example: " (1) General
        /// " trims to "(1) General", ") " is found at index 2, and the substring from index 4 gives
        /// "General". Text without a "(" prefix followed by ") " is returned trimmed.
        /// </summary>
        private string CleanCategoryDisplayName(string category)
        {
            if (string.IsNullOrEmpty(category)) return "All";
            
            // Remove number prefix like " (1) "
            string cleanedCategory = category.Trim();
            if (cleanedCategory.StartsWith("(") && cleanedCategory.Contains(") "))
            {
                int prefixEnd = cleanedCategory.IndexOf(") ");
                // Because the string starts with "(", ") " can never be at index 0, so this check
                // only guards against the -1 "not found" result.
                if (prefixEnd > 0)
                {
                    cleanedCategory = cleanedCategory.Substring(prefixEnd + 2).Trim();
                }
            }
            
            // Falls back to the untrimmed input when trimming leaves nothing, for example a
            // category made only of spaces.
            return string.IsNullOrEmpty(cleanedCategory) ? category : cleanedCategory;
        }

        public void DrawCategoriesButtons()
        {
            try
            {
                List<string> categoryList = POSSPRO_Models.SystemPreferences.LoadDistinctCategories();
                
                // Add "All" button
                Button allButton = new Button() { Tag = string.Empty };
                // The empty-string Tag equals FillDataGrid's default category, so the first load
                // finds and highlights this button.
                allButton.Click += category_button_Click;
                allButton.Height = 40;
                allButton.Width = 80;
                // Red is the "selected" colour that FillDataGrid also applies, and blue is the
                // "unselected" colour, so this button appears selected before the grid is first
                // filled.
                allButton.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 174, 63, 63));
                allButton.Margin = new System.Windows.Thickness(0, 0, 5, 1);
                allButton.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 255, 255, 255));
                
                StackPanel allStackPanel = new StackPanel();
                allStackPanel.Orientation = System.Windows.Controls.Orientation.Horizontal;
                Label allLabel = new Label();
                allLabel.Content = "All";
                allLabel.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 255, 255, 255));
                allLabel.FontSize = 12;
                allLabel.Margin = new System.Windows.Thickness(0, 0, 0, 0);
                allStackPanel.Children.Add(allLabel);
                allButton.Content = allStackPanel;
                
                this.categories_grid.Children.Add(allButton);

                foreach (var item in categoryList)
                {
                    // The Tag keeps the raw category name. FillDataGrid passes it to the query and
                    // compares it when choosing which button to highlight.
                    Button category = new Button() { Tag = item };
                    category.Click += category_button_Click;
                    category.Height = 40;
                    category.Width = 120;
                    category.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 66, 143, 195));
                    category.Margin = new System.Windows.Thickness(0, 0, 5, 1);
                    category.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 255, 255, 255));

                    StackPanel StackPanel = new StackPanel();
                    StackPanel.Orientation = System.Windows.Controls.Orientation.Horizontal;

                    System.Windows.Controls.TextBlock TextBlock = new System.Windows.Controls.TextBlock();
                    // Use the cleaned display name instead of raw category name
                    TextBlock.Text = CleanCategoryDisplayName(item);
                    TextBlock.Foreground = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 255, 255, 255));
                    TextBlock.FontSize = 12;
                    TextBlock.Margin = new System.Windows.Thickness(0, 0, 0, 0);
                    TextBlock.TextWrapping = TextWrapping.Wrap;
                    StackPanel.Children.Add(TextBlock);
                    category.Content = StackPanel;

                    this.categories_grid.Children.Add(category);
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }

        }
        private void category_button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // For the "All" button this is the empty string, which FillDataGrid treats as its
                // default, unfiltered category.
                String tag_name = (sender as Button).Tag.ToString();
                selected_tab = tag_name;
                // Passes the current search text, so changing category keeps any search already
                // typed.
                FillDataGrid(tag_name, search_txt.Text, true);
                search_txt.Focus();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }
        public void FillDataGrid(string category = "", string searchString = "", bool createItems = true)
        {
            try
            {
                // GetDataGridSQL returns the SQL text and fills parameters through its out
                // argument, and both go to GenerateDataGridSource. A null search string is
                // replaced with "" before the query is built.
                this.DataGrid.ItemsSource = DBConnect.GenerateDataGridSource(POSSPRO_Models.SystemPreferences.GetDataGridSQL(category, searchString != null ? searchString : "", out var parameters), true, true, "Description", parameters);
                // The connection is closed as soon as the source is built, so each refill opens
                // and closes its own connection.
                DBConnect.CloseDBConnection();
                // Runs after ItemsSource is replaced, so the position-based column settings apply
                // to the columns generated for the new result set.
                SetDataGridHeaders(this.DataGrid);
                // The label shows the number of rows now in the grid, for example "System
                // Preferences - 12 Record(s)" when 12 rows match.
                this.main_lbl.Content = "System Preferences - " +Convert.ToString(DataGrid.Items.Count) + " Record(s)";
                if (createItems)
                {
                    // Every category button is first reset to the unselected blue, so only the one
                    // matching button shows red afterwards.
                    foreach (Button category_btn in this.categories_grid.Children.OfType<Button>())
                    {
                        category_btn.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 66, 143, 195));
                    }

                    // Finds the button by exact string equality between its Tag and the category
                    // passed in. An empty category matches the "All" button.
                    Button selected_category_btn = this.categories_grid.Children.OfType<Button>().Where(x => x.Tag.ToString() == category).FirstOrDefault<Button>();
                    selected_category_btn.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(255, 174, 63, 63));
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }

        }
        public void OpenPreference()
        {
            try
            {
                if (DataGrid.SelectedItem == null)
                {
                    return;
                }
                // Uses the first selected row. The grid is bound to database rows, so each item is
                // a DataRowView whose "ID" column is converted to Int64 for the lookup.
                System.Data.DataRowView dr = (System.Data.DataRowView)DataGrid.SelectedItems[0];
                string id = dr["ID"].ToString();
                POSSPRO_Models.SystemPreference record = POSSPRO_Models.SystemPreferences.LoadRecordByID(System.Convert.ToInt64(id));

                // The loaded record is stored under the key "preference" before the editor form is
                // opened by its full type name.
                LorroNia.Session.SetFlashObject("preference", record);
                UIFormsHelper.OpenForm("DrameTra.Forms.BasicInformation.Settings.SystemPreference.SystemPreference", this, false, false);

            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }

        }

        private void SetDataGridHeaders(System.Windows.Controls.DataGrid dg)
        {
            try
            {
                // Columns are addressed by position, so this relies on the query returning at
                // least six columns in a fixed order. Column 0 is left as generated, column 1 is
                // hidden, column 2 is shown, and columns 3 to 5 get fixed widths.
                dg.Columns[1].Visibility = Visibility.Collapsed;
                dg.Columns[2].Visibility = Visibility.Visible;
                // These widths are set after AutoGeneratingColumn has run, so they replace the 400
                // width it gives to any column at these positions.
                dg.Columns[3].Width = 300;
                dg.Columns[4].Width = 200;
                dg.Columns[5].Width = 400;
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void back_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The window closes first, and then the owner is enabled, made focusable, shown
                // and focused so the user returns to it.
                this.Close();
                if (this.Owner != null)
                {
                    this.Owner.IsEnabled = true;
                    this.Owner.Focusable = true;
                    this.Owner.Show();
                    this.Owner.Focus();
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The defaults mean: empty category, empty search, and highlighting turned on, so
                // all records are listed and the "All" button is highlighted.
                FillDataGrid();
                search_txt.Focus();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void edit_btn_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Does nothing when no row is selected, because OpenPreference returns early in
                // that case.
                OpenPreference();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void DataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Uses the same path as the edit button, so a double-click with no row selected
                // also does nothing.
                OpenPreference();
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }

        private void DataGrid_AutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            try
            {
                // Only bound columns are restyled. Any other generated column type fails the cast
                // and is left as generated.
                DataGridBoundColumn Column = e.Column as DataGridBoundColumn;
                if (Column != null)
                {
                    // Binds the column to the data field whose name matches the generated property
                    // name.
                    Column.Binding = new Binding(e.PropertyName);
                    // The columns "Value", "Description" and "Notes" each get width 400 and
                    // wrapped, padded text in their own colour, given as a hex string and parsed
                    // by ColorConverter.
                    if (e.PropertyName == "Value")
                    {
                        e.Column.Width = 400;
                        Style style = new Style(typeof(TextBlock));
                        style.Setters.Add(new Setter(TextBlock.ForegroundProperty, new SolidColorBrush((Color)ColorConverter.ConvertFromString("#3B8F40"))));
                        style.Setters.Add(new Setter(TextBlock.TextWrappingProperty, TextWrapping.Wrap));
                        style.Setters.Add(new Setter(TextBlock.PaddingProperty, new Thickness(10, 0, 0, 0)));
                        Column.ElementStyle = style;
                    }
                    else if (e.PropertyName == "Description")
                    {
                        e.Column.Width = 400;
                        Style style = new Style(typeof(TextBlock));
                        style.Setters.Add(new Setter(TextBlock.ForegroundProperty, new SolidColorBrush((Color)ColorConverter.ConvertFromString("#ac2422"))));
                        style.Setters.Add(new Setter(TextBlock.TextWrappingProperty, TextWrapping.Wrap));
                        style.Setters.Add(new Setter(TextBlock.PaddingProperty, new Thickness(10, 0, 0, 0)));
                        Column.ElementStyle = style;
                    }
                    else if (e.PropertyName == "Notes")
                    {
                        e.Column.Width = 400;
                        Style style = new Style(typeof(TextBlock));
                        style.Setters.Add(new Setter(TextBlock.ForegroundProperty, new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FF878787"))));
                        style.Setters.Add(new Setter(TextBlock.TextWrappingProperty, TextWrapping.Wrap));
                        style.Setters.Add(new Setter(TextBlock.PaddingProperty, new Thickness(10, 0, 0, 0)));
                        Column.ElementStyle = style;
                    }
                    else
                    {
                        // Every other bound column keeps its default width and colour and only
                        // gets wrapping and left padding.
                        Style style = new Style(typeof(TextBlock));
                        style.Setters.Add(new Setter(TextBlock.TextWrappingProperty, TextWrapping.Wrap));
                        style.Setters.Add(new Setter(TextBlock.PaddingProperty, new Thickness(10, 0, 0, 0)));
                        Column.ElementStyle = style;
                    }

                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }


        private void search_txt_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            try
            {
                // Only the Return key runs a search. Typing alone does not refresh the grid, and
                // the search stays within the category stored in selected_tab.
                if (e.Key == Key.Return)
                {
                    FillDataGrid(selected_tab, search_txt.Text, true);
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex);
                POSSPRO_Notifications.Message.Show(this, ex.ToString(), "POSSPRO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, MessageBoxButton.OK, MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }
    }
}
