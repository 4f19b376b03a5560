/*
 * Masked password box with an on-screen keyboard: the real text lives in the Password dependency
 * property and the actualPassword field, while Text shows one bullet per character. Typing
 * straight into the box goes through TextBox_TextChanged, which uses ApplyTextChanges to edit the
 * plain password and then writes the bullets back. Pressing the box builds the same popup keyboard
 * as the enter box, but every key writes the pending entry straight through to Password and Text.
 * OnPasswordChanged keeps actualPassword and Text in step when Password is set, though Text is
 * updated only after OnApplyTemplate has set textBox.
 */
using LorroNia;
using POSSPRO_Models;
using EVBEVEL;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace UITouchBox
{
    /// <summary>
    /// Follow steps 1a or 1b and then 2 to use this custom control
    /// Step 1a) If using this control in a XAML file that exists in another assembly, add this XMLNS definition to the Window or UserControl (NOT NECESSARY)
    ///     xmlns:MyNamespace="clr-namespace:UITouchBox"
    ///
    /// Step 1b) If using this control in the same XAML file it is defined in, then you will need to add this XML to the Window or UserControl
    ///     xmlns:local="clr-namespace:UITouchBox"
    ///
    /// Step 2) Go ahead and use the control in XAML like this
    /// example : <MyNamespace:TouchAlphaNumericPassword/> or <local:TouchAlphaNumericPassword/>
    /// </summary>
    public class TouchAlphaNumericPassword : TextBox
    {
        /// <summary>
        /// Default is ""; every change, including the ones this class makes, runs
        /// OnPasswordChanged.
        /// </summary>
        public static readonly DependencyProperty PasswordProperty =
        DependencyProperty.Register("Password", typeof(string), typeof(TouchAlphaNumericPassword), new PropertyMetadata("", OnPasswordChanged));

        /// <summary>
        /// Stays null until OnApplyTemplate assigns this control itself, so Password changes before
        /// then update only actualPassword.
        /// </summary>
        private TextBox textBox;
        private Popup popKpd;
        private Grid kpd;
        /// <summary>
        /// Pending keyboard entry, emptied on each opening; since each key copies it into the
        /// password, the first key after reopening replaces the stored password with that one
        /// character.
        /// </summary>
        private string filledText;
        /// <summary>
        /// Plain password; it must equal Password and be what Text masks, which TextBox_TextChanged
        /// relies on to ignore its own writes.
        /// </summary>
        private string actualPassword = "";
        /// <summary>
        /// Caps state; kept across openings of the keyboard.
        /// </summary>
        private bool spPressed = false;


        public TouchAlphaNumericPassword()
        {
            try
            {

            }
            catch
            {

            }//ignore it
        }

        /// <summary>
        /// A null new value becomes "", so MaskPassword gets no null from here. Setting Text raises
        /// TextChanged, which returns at once because Text already equals the mask of
        /// actualPassword.
        /// </summary>
        private static void OnPasswordChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (TouchAlphaNumericPassword)d;
            control.actualPassword = e.NewValue?.ToString() ?? ""; // Ensure null safety

            if (control.textBox != null)
            {
                control.textBox.Text = control.MaskPassword(control.actualPassword);
                control.textBox.CaretIndex = control.textBox.Text.Length;
            }
        }

        public string Password
        {
            get => (string)GetValue(PasswordProperty);
            set => SetValue(PasswordProperty, value);
        }

        /// <summary>
        /// Sets textBox, focuses the box, shows the mask of the current Password and starts
        /// listening for typed changes; before this runs, typed edits are not tracked.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            textBox = this;
            if (textBox != null)
            {
                textBox.Focus();
                textBox.Text = MaskPassword(Password);
                textBox.TextChanged += TextBox_TextChanged;
            }
        }

        /// <summary>
        /// Text holds dots, so each change in e.Changes removes its removed length from the password
        /// at its offset and inserts the characters added there. Example: password
        /// "ab" and Text "••c" give "abc", and Text becomes "•••".
        /// </summary>
        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Any exception in the update is caught and dropped.
            try
            {
                if (textBox != null)
                {
                    if (textBox.Text == MaskPassword(actualPassword))
                    {
                        return;
                    }

                    // The plain password is rebuilt from the raw change before Text is touched,
                    // since Text now mixes bullets with the newly typed characters.
                    actualPassword = ApplyTextChanges(actualPassword, textBox.Text, e.Changes);

                    Password = actualPassword;
                    // Writing the dots back, here or through OnPasswordChanged, raises TextChanged
                    // again. That nested call finds Text already equal to the dots and returns,
                    // which ends the loop.
                    textBox.Text = MaskPassword(Password);
                    textBox.CaretIndex = textBox.Text.Length;
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Applies each change of a masked box to the plain password: the removed length goes at
        /// the change's offset and the characters added there are inserted.
        /// </summary>
        internal static string ApplyTextChanges(string password, string text, ICollection<TextChange> changes)
        {
            foreach (TextChange change in changes)
            {
                // Removal is clamped to the characters left after the offset and never goes below
                // 0. With password "ab", offset 1 and removed length 3, this gives min(3, max(0,
                // 1)) = 1, so only "b" goes.
                int removed = Math.Min(change.RemovedLength, Math.Max(0, password.Length - change.Offset));
                // Added characters are read from the new Text at the same offset; they are still
                // the real typed characters, because the bullets are written back only afterwards.
                string added = text.Substring(change.Offset, change.AddedLength);
                password = password.Remove(change.Offset, removed).Insert(change.Offset, added);
            }
            return password;
        }

        /// <summary>
        /// Only the length survives: "abc" gives "•••".
        /// </summary>
        private string MaskPassword(string password)
        {
            return new string('•', password.Length);
        }
        /// <summary>
        /// The keyboard flag is loaded from stored preferences only when user_id is 0, and it
        /// counts as on only for "yes"; other users keep the Session value.
        /// </summary>
        private void LoadSessionPreferences()
        {
            //load preferences and store into session
            if (Session.user_profile.user_id == 0)
            {
                var pref = SystemPreferences.LoadRecordsByDescription(new List<string> { "TouchScreenKeyboardsVisible" });

                Session.isTouchScreenKeyboardEnabled = pref["TouchScreenKeyboardsVisible"].preferenceValue == "yes" ? true : false;
            }
        }
        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            LoadSessionPreferences();

            UIHelper.ClearAllPopups();

            // IsReadOnly is not checked here, so a read-only box still opens the keyboard;
            // disabled or unfocusable boxes, or a switched-off preference, fall back to plain
            // TextBox handling.
            if (!Focusable || !IsEnabled || !Session.isTouchScreenKeyboardEnabled)
            {
                base.OnMouseDown(e);

                return;
            }

            //reset filled text
            this.filledText = "";

            popKpd = new Popup { Tag = "TOUCHSCREENPOPUP" };

            popKpd.AllowsTransparency = true;
            popKpd.Placement = PlacementMode.Bottom;
            popKpd.PopupAnimation = PopupAnimation.Slide;

            kpd = new Grid();

            for (int a = 0; a < 12; a++)
            {
                kpd.ColumnDefinitions.Add(new ColumnDefinition());

                kpd.RowDefinitions.Add(new RowDefinition());
            }

            // Preview line named "filledtxt"; button_Click shows the masked pending entry there.
            populateTextInput(0, 0, "", 12);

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


            populateGridPos(6, 0, "_", 1);
            populateGridPos(6, 1, "'", 1);
            populateGridPos(6, 2, "\"", 1);
            populateGridPos(6, 3, "|", 1);

            populateGridPos(6, 4, "CAP", 1);
            populateGridPos(6, 5, "CLR", 1);

            // SPACE covers columns 6–7, and OK below covers columns 9–11.
            populateGridPos(6, 6, "SPACE", 2);

            populateGridPos(6, 8, "←", 1);
            populateGridPos(6, 9, "OK", 3);

            popKpd.Child = kpd;

            // Closed, then reopened after PlacementTarget is set, so it shows under this box.
            popKpd.IsOpen = false;
            popKpd.PlacementTarget = this;
            popKpd.Placement = PlacementMode.Bottom;
            popKpd.HorizontalOffset = 0;
            popKpd.IsOpen = true;

            base.OnMouseDown(e);
        }

        /// <summary>
        /// Adds a key at row and col spanning noPos columns of 60 pixels each; keys passed true
        /// start upper-case when spPressed is already set. The "TouchKey" style must be findable
        /// from this control.
        /// </summary>
        private void populateGridPos(int row, int col, string btn, int noPos, bool affectedByCapsLock = false)
        {
            Button b = new Button();

            b.Style = (System.Windows.Style)this.FindResource("TouchKey");

            if (affectedByCapsLock && spPressed) { b.Content = btn.ToUpper(); }
            else { b.Content = btn; }

            b.Width = 60 * noPos;

            b.Click += new RoutedEventHandler(button_Click);
            b.Tag = "TOUCHSCREENBUTTON";

            b.Opacity = 0.9;

            Grid.SetRow(b, row);
            Grid.SetColumn(b, col);
            Grid.SetColumnSpan(b, noPos);

            kpd.Children.Add(b);
        }

        /// <summary>
        /// Preview block across the given columns; its name is what button_Click looks up.
        /// </summary>
        private void populateTextInput(int row, int col, string btn, int noPos = 1)
        {
            TextBlock b = new TextBlock();
            b.FontSize = 25;
            b.Foreground = System.Windows.Media.Brushes.DarkBlue;
            b.Background = System.Windows.Media.Brushes.LightGray;
            b.TextAlignment = TextAlignment.Center;
            b.Text = btn; // TEXT TO ENTERED WILL GO HERE FROM TOUCHBUTTON

            b.Name = "filledtxt";
            b.Width = 60 * noPos;

            b.Opacity = 0.9;

            Grid.SetRow(b, row);
            Grid.SetColumn(b, col);
            Grid.SetColumnSpan(b, noPos);

            kpd.Children.Add(b);
        }

        /// <summary>
        /// Relabels every button except CAP, CLR, SPACE and OK to the caps state; non-letter labels
        /// come out the same.
        /// </summary>
        private void toggleKeyboardCAP()
        {
            foreach (var child in kpd.Children)
            {
                if (child is Button)
                {
                    string keyC = (child as Button).Content.ToString();

                    //run if cap checked button is checked
                    if (spPressed)
                    {
                        if (keyC != "CAP" && keyC != "CLR" && keyC != "SPACE" && keyC != "OK")
                        {
                            (child as Button).Content = keyC.ToUpper();
                        }
                    }
                    else
                    {
                        if (keyC != "CAP" && keyC != "CLR" && keyC != "SPACE" && keyC != "OK")
                        {
                            (child as Button).Content = keyC.ToLower();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// No IsReadOnly check here. Every key ends in the shared tail below, which writes
        /// filledText through to Password and Text.
        /// </summary>
        private void button_Click(object sender, RoutedEventArgs e)
        {
            Button sender1 = (Button)e.OriginalSource;
            string content = sender1.Content.ToString();

            // A typed space becomes part of the password.
            if (content == "SPACE") { filledText += " "; }
            else if (content == "CAP")
            {
                spPressed = !spPressed;

                toggleKeyboardCAP();
            }
            else if (content == "CLR")
            {
                // CLR empties the entry, the password and Text; the tail below then sets them to
                // empty again.
                filledText = "";
                actualPassword = "";
                Password = "";
                Text = "";
                Focus();
            }
            else if (content == "OK")
            {
                // OK commits and closes the popup with IsOpen = false; unlike the enter box, no
                // Enter keystroke is sent.
                actualPassword = filledText;
                Password = actualPassword;
                Text = MaskPassword(Password);
                popKpd.IsOpen = false;
                Focus();
            }
            else if (content == "←")
            {
                // "←" drops the last pending character through
                // StringManipulation.TrimLastCharacter, and the tail then shortens the password to
                // match.
                filledText = StringManipulation.TrimLastCharacter(filledText);
            }
            else
            {
                if (spPressed) filledText += content.ToUpper();
                else filledText += content.ToLower();
            }

            // actualPassword is set first, so the TextChanged raised by the writes below returns
            // early. If the value differs, setting Password runs OnPasswordChanged, which also
            // writes the mask once textBox is set.
            actualPassword = filledText;
            Password = actualPassword;
            Text = MaskPassword(Password);
            // The preview shows bullets too: "ab1" shows "•••".
            UIHelper.FindChild<TextBlock>(kpd, "filledtxt").Text = MaskPassword(filledText);
        }
    }
}
