/*
 * Implements a password text box that shows one dot per character and keeps the real text in the
 * Password dependency property and the actualPassword field. Keyboard edits reach
 * TextBox_TextChanged, which rebuilds the real text and writes the dots back. A Password set from
 * outside goes through OnPasswordChanged, which does the same masking once the template is
 * applied. When touch keyboards are enabled in Session, a mouse down builds a popup grid of keys.
 * Each key press edits filledText, which then replaces Password, the masked Text and the dots at
 * the top of the popup; OK closes the popup and sends an Enter keystroke.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using LorroNia;
using POSSPRO_Models;
using EVBEVEL;
using System.Collections.Generic;
using System.Windows.Threading;
using System.Threading.Tasks;


namespace UITouchBox
{
    public class TouchAlphaNumericPasswordEnter : TextBox
    {
        /// <summary>
        /// Refers to this control itself once OnApplyTemplate has run. Until then it is null, and
        /// OnPasswordChanged skips writing the dots.
        /// </summary>
        private TextBox textBox;
        /// <summary>
        /// The popup and its key grid are rebuilt on every qualifying mouse down, so these always
        /// refer to the latest keyboard.
        /// </summary>
        Popup popKpd;
        Grid kpd;
        /// <summary>
        /// Holds the text typed on the popup keyboard. It is reset to empty on each mouse down, so
        /// a new keyboard session starts from nothing rather than from the current Password.
        /// </summary>
        String filledText;
        private string actualPassword = "";
        /// <summary>
        /// Caps state. It is not reset when a popup is rebuilt, so letters on a new popup open in
        /// uppercase if CAP was left on.
        /// </summary>
        bool spPressed = false;

        /// <summary>
        /// Does no setup; masking is wired in OnApplyTemplate and the keyboard in OnMouseDown.
        /// </summary>
        public TouchAlphaNumericPasswordEnter()
        {
            try
            {

            }
            catch
            {
            }
        }

        /// <summary>
        /// The default is an empty string, and OnPasswordChanged keeps actualPassword and the dots
        /// in step with every change of value.
        /// </summary>
        public static readonly DependencyProperty PasswordProperty =
            DependencyProperty.Register("Password", typeof(string), typeof(TouchAlphaNumericPasswordEnter), new PropertyMetadata("", OnPasswordChanged));

        private static void OnPasswordChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var passwordControl = (TouchAlphaNumericPasswordEnter)d;
            // A null value is stored as an empty string, so MaskPassword never receives null from
            // here.
            passwordControl.actualPassword = e.NewValue?.ToString() ?? "";

            if (passwordControl.textBox != null)
            {
                passwordControl.textBox.Text = passwordControl.MaskPassword(passwordControl.actualPassword);
                // Keeps the caret after the last dot, as TextBox_TextChanged does.
                passwordControl.textBox.CaretIndex = passwordControl.textBox.Text.Length;
            }
        }

        /// <summary>
        /// Exposes the unmasked text; Text only ever carries the dots.
        /// </summary>
        public string Password
        {
            get { return (string)GetValue(PasswordProperty); }
            set { SetValue(PasswordProperty, value); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Masking writes to this control's own Text, so textBox is simply set to this.
            textBox = this;

            if (textBox != null)
            {
                textBox.Focus();
                // The dots are written before the handler is attached, so this first write does
                // not go through TextBox_TextChanged. A Password set before the template existed
                // is displayed here.
                textBox.Text = MaskPassword(Password ?? "");
                textBox.TextChanged += TextBox_TextChanged;
            }
        }

        /// <summary>
        /// Works out the real password from the masked text by applying each change at its offset,
        /// as TouchAlphaNumericPassword does; the caret is then put back at the end.
        /// </summary>
        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                if (textBox != null)
                {
                    // Writing the dots back below raises TextChanged again; that call finds Text
                    // already equal to the dots and returns.
                    if (textBox.Text == MaskPassword(actualPassword))
                    {
                        return;
                    }

                    // Example: actualPassword "abc" and Text "•x••" give "axbc".
                    actualPassword = TouchAlphaNumericPassword.ApplyTextChanges(actualPassword, textBox.Text, e.Changes);

                    // Update the actual password
                    Password = actualPassword;

                    // Update the masked text in the TextBox
                    textBox.Text = MaskPassword(Password);

                    // Ensure the caret remains at the end
                    textBox.CaretIndex = textBox.Text.Length;
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Gives one dot per character, so the masked length always equals the password length.
        /// </summary>
        private string MaskPassword(string password)
        {
            return new string('•', password.Length);
        }

        /// <summary>
        /// Only re-reads the setting while no user is logged in (user_id 0). Otherwise the value
        /// already in Session is kept.
        /// </summary>
        private void LoadSessionPreferences()
        {
            if (Session.user_profile.user_id == 0) //on login page
            {
                //load from db
                Dictionary<string, SystemPreference> prefValue = SystemPreferences.LoadRecordsByDescription(new List<string> { "TouchScreenKeyboardsVisible" });
                // Only the exact, case-sensitive value "yes" enables the keyboard. If the
                // dictionary lacks the key, its indexer throws KeyNotFoundException.
                Session.isTouchScreenKeyboardEnabled = prefValue["TouchScreenKeyboardsVisible"].preferenceValue == "yes" ? true : false;
            }
        }

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            LoadSessionPreferences();
            UIHelper.ClearAllPopups();
            // If the control is disabled, not focusable or touch keyboards are off, only the base
            // handling runs.
            if (this.Focusable && this.IsEnabled && Session.isTouchScreenKeyboardEnabled)
            {
                bool numpadRequired = false;
                filledText = "";
                popKpd = new Popup() { Tag= "TOUCHSCREENPOPUP" };
                popKpd.AllowsTransparency = true;
                popKpd.Placement = PlacementMode.Bottom;
                popKpd.PopupAnimation = PopupAnimation.Slide;

                kpd = new Grid();

                //setup button on Popup
                for (int i = 0; i < 12; i++)
                {
                    // Adds 12 columns and 12 rows, although the keys below use only rows 0 to 6.
                    kpd.ColumnDefinitions.Add(new ColumnDefinition());
                    kpd.RowDefinitions.Add(new RowDefinition());

                }

                // Row 0 spans all 12 columns (720 wide). It shows the masked filledText and is
                // found later by its name "filledtxt".
                populateTextInput(0, 0, "", 12);

                // Rows 1 to 5 each hold exactly twelve keys, one per column.
                populateGridPos(1, 0, "!", 1);
                populateGridPos(1, 1, "@", 1);
                populateGridPos(1, 2, "#", 1);
                populateGridPos(1, 3, "$", 1);
                populateGridPos(1, 4, "%", 1);
                populateGridPos(1, 5, "^", 1);
                populateGridPos(1, 6, "&", 1);
                populateGridPos(1, 7, "*", 1);
                populateGridPos(1, 8, "(", 1);
                populateGridPos(1, 9, ")", 1);
                populateGridPos(1, 10, "<", 1);
                populateGridPos(1, 11, ">", 1);

                populateGridPos(2, 0, "1", 1);
                populateGridPos(2, 1, "2", 1);
                populateGridPos(2, 2, "3", 1);
                populateGridPos(2, 3, "4", 1);
                populateGridPos(2, 4, "5", 1);
                populateGridPos(2, 5, "6", 1);
                populateGridPos(2, 6, "7", 1);
                populateGridPos(2, 7, "8", 1);
                populateGridPos(2, 8, "9", 1);
                populateGridPos(2, 9, "0", 1);
                populateGridPos(2, 10, "-", 1);
                populateGridPos(2, 11, "+", 1);

                // Only letters are flagged for caps, so they start uppercase when spPressed is
                // set. Brackets and punctuation are not flagged.
                populateGridPos(3, 0, "q", 1, true);
                populateGridPos(3, 1, "w", 1, true);
                populateGridPos(3, 2, "e", 1, true);
                populateGridPos(3, 3, "r", 1, true);
                populateGridPos(3, 4, "t", 1, true);
                populateGridPos(3, 5, "y", 1, true);
                populateGridPos(3, 6, "u", 1, true);
                populateGridPos(3, 7, "i", 1, true);
                populateGridPos(3, 8, "o", 1, true);
                populateGridPos(3, 9, "p", 1, true);
                populateGridPos(3, 10, "[", 1);
                populateGridPos(3, 11, "]", 1);


                populateGridPos(4, 0, "a", 1, true);
                populateGridPos(4, 1, "s", 1, true);
                populateGridPos(4, 2, "d", 1, true);
                populateGridPos(4, 3, "f", 1, true);
                populateGridPos(4, 4, "g", 1, true);
                populateGridPos(4, 5, "h", 1, true);
                populateGridPos(4, 6, "j", 1, true);
                populateGridPos(4, 7, "k", 1, true);
                populateGridPos(4, 8, "l", 1, true);
                populateGridPos(4, 9, ":", 1);
                populateGridPos(4, 10, ";", 1);
                populateGridPos(4, 11, @"\", 1);

                populateGridPos(5, 0, "z", 1, true);
                populateGridPos(5, 1, "x", 1, true);
                populateGridPos(5, 2, "c", 1, true);
                populateGridPos(5, 3, "v", 1, true);
                populateGridPos(5, 4, "b", 1, true);
                populateGridPos(5, 5, "n", 1, true);
                populateGridPos(5, 6, "m", 1, true);
                populateGridPos(5, 7, ",", 1);
                populateGridPos(5, 8, ".", 1);
                populateGridPos(5, 9, "/", 1);
                populateGridPos(5, 10, "?", 1);
                populateGridPos(5, 11, "=", 1);

                // Row 6 fills the 12 columns as 4 symbols, CAP, CLR, SPACE (2 columns), ← and OK
                // (3 columns): 4+1+1+2+1+3 = 12.
                populateGridPos(6, 0, "_", 1);
                populateGridPos(6, 1, "'", 1);
                populateGridPos(6, 2, "\"", 1);
                populateGridPos(6, 3, "|", 1);
                populateGridPos(6, 4, "CAP", 1);
                populateGridPos(6, 5, "CLR", 1);
                populateGridPos(6, 6, "SPACE", 2);
                populateGridPos(6, 8, "←", 1);
                populateGridPos(6, 9, "OK", 3);

                popKpd.Child = kpd;
                popKpd.IsOpen = false;



                popKpd.PlacementTarget = this;
                popKpd.Placement = PlacementMode.Bottom;
                popKpd.HorizontalOffset = 0;
                // The popup opens directly below this control, with no horizontal offset.
                popKpd.IsOpen = true;
                base.OnMouseDown(e);     
            }
            else
            {
                base.OnMouseDown(e);
            }

        }
        /// <summary>
        /// Creates one key with the TouchKey style, places it at row and column, and spans it over
        /// noPos columns. Every key shares button_Click.
        /// </summary>
        private void populateGridPos(int row, int col, String btn, int noPos, bool affectedByCapsLock = false)
        {
            Button btn0 = new Button();
            btn0.Style = (Style)FindResource("TouchKey");

            if (affectedByCapsLock == true && spPressed == true)
            {
                btn0.Content = btn.ToUpper();
            }
            else
            {
                btn0.Content = btn;
            }

            // Each spanned column adds 60, so SPACE is 120 wide and OK 180.
            btn0.Width = 60 * noPos;
            btn0.Click += new System.Windows.RoutedEventHandler(button_Click);
            btn0.Tag = "TOUCHSCREENBUTTON";
            btn0.Opacity = 0.9;

            Grid.SetRow(btn0, row);
            Grid.SetColumn(btn0, col);
            Grid.SetColumnSpan(btn0, noPos);
            kpd.Children.Add(btn0);
        }
        /// <summary>
        /// Creates the read-only display strip at the top of the keyboard.
        /// </summary>
        private void populateTextInput(int row, int col, String btn, int noPos = 1)
        {


            TextBlock txtBlock0 = new TextBlock();
            txtBlock0.FontSize = 25;
            txtBlock0.Foreground = Brushes.DarkBlue;
            txtBlock0.Background = Brushes.LightGray;
            txtBlock0.TextAlignment = TextAlignment.Center;
            txtBlock0.Text = btn;


            txtBlock0.Name = "filledtxt";
            txtBlock0.Width = 60 * noPos;
            txtBlock0.Opacity = 0.9;

            Grid.SetRow(txtBlock0, row);
            Grid.SetColumn(txtBlock0, col);
            Grid.SetColumnSpan(txtBlock0, noPos);
            kpd.Children.Add(txtBlock0);
        }

        /// <summary>
        /// Flips the case of every key's caption except CAP, CLR, SPACE and OK. Those four keep
        /// their exact text, so the string tests in button_Click still match. For symbols and ←,
        /// ToUpper and ToLower change nothing, so they are safe to pass through.
        /// </summary>
        private void toggleKeyboardCAP()
        {
            foreach (Object obj in kpd.Children)
            {
                if (obj is Button)
                {
                    String buttonVal = (obj as Button).Content.ToString();
                    if (spPressed)
                    {
                        if (buttonVal != "CAP" && buttonVal != "CLR" && buttonVal != "SPACE" && buttonVal != "OK")
                            (obj as Button).Content = buttonVal.ToUpper();
                    }
                    else
                    {
                        if (buttonVal != "CAP" && buttonVal != "CLR" && buttonVal != "SPACE" && buttonVal != "OK")
                            (obj as Button).Content = buttonVal.ToLower();
                    }
                }
            }
        }
        /// <summary>
        /// Applies the key to filledText, then the shared tail at the end pushes filledText into
        /// actualPassword, Password, Text and the display strip. This tail also runs for CAP, CLR
        /// and OK.
        /// </summary>
        private void button_Click(object sender, RoutedEventArgs e)
        {
            // Assumes the click came straight from one of the keys built by populateGridPos.
            Button buttonClicked = (Button)e.OriginalSource;

            string val = buttonClicked.Content.ToString();

            if (val == "SPACE")
            {
                filledText += " ";
            }
            else if (val == "CAP")
            {
                // Re-cases the captions at once, so the next key press reads a caption in the new
                // case.
                spPressed = !spPressed;
                toggleKeyboardCAP();
            }
            else if (val == "CLR")
            {
                // Empties both the typed text and the stored password, and keeps focus on this
                // control.
                filledText = "";
                actualPassword = "";
                Password = "";
                Text = "";
                this.Focus();
            }
            else if (val == "OK")
            {
                // Finalize input and close keyboard
                actualPassword = filledText;
                Password = actualPassword;
                Text = MaskPassword(Password);
                popKpd.IsOpen = false;
                this.Focus();

                
                // Waits about 100 ms on a thread-pool thread, then sends Enter to whichever window
                // is active. The click handler returns first, and the popup has been closed and
                // focus moved back by then.
                Task.Delay(100).ContinueWith(_ =>
                {
                    System.Windows.Forms.SendKeys.SendWait("{ENTER}");
                });

                
            }
            else if (val == "←")
            {
                filledText = StringManipulation.TrimLastCharacter(filledText);
            }
            else
            {
                // Forces the case to match spPressed whatever the caption shows; for example, "q"
                // with CAP on adds "Q".
                if (spPressed)
                    filledText += val.ToUpper();
                else
                    filledText += val.ToLower();
            }

            // Update the actual password without revealing characters
            actualPassword = filledText;
            // Replaces rather than appends to the earlier password. If Password was "abc" before
            // the popup opened, pressing "x" leaves Password as "x".
            Password = actualPassword;
            Text = MaskPassword(Password);
            // The strip shows the same dot count as Text, for example "•••" after three keys.
            UIHelper.FindChild<TextBlock>(kpd, "filledtxt").Text = MaskPassword(filledText);
        }
    }   
}
