/*
 * Provides a text box that opens a popup numeric keypad below itself when pressed, for touch entry
 * of numbers. The first qualifying press builds a 6-column grid with a display line, digit keys,
 * ".", CLR, ← and OK. Later presses reuse that popup and toggle it open or closed. Keys append to
 * a private buffer that is echoed in the display, or "0.00" while the buffer is empty. OK copies
 * the buffer into Text and then calls an overridable hook.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace UITouchBox
{
    public class TouchNumericBox : TextBox
    {
        
        /// <summary>
        /// Once built, popKpd and kpd are kept for the life of the control; their being non-null is
        /// what switches later presses to the reuse path.
        /// </summary>
        Popup popKpd;
        Grid kpd;
        String filledText;

        public TouchNumericBox() : base()
        {
            try
            {
            }
            catch
            {

            }

        }

        /// <summary>
        /// The keyboard is enabled only when the preference value is exactly "yes", and the
        /// preference is read only while user_id is 0.
        /// </summary>
        private void LoadSessionPreferences()
        {
            if (LorroNia.Session.user_profile.user_id == 0)
            {
                var load_preferences = POSSPRO_Models.SystemPreferences.LoadRecordsByDescription(new List<string>()
                { 
                    "TouchScreenKeyboardsVisible"
                });

                LorroNia.Session.isTouchScreenKeyboardEnabled = (load_preferences["TouchScreenKeyboardsVisible"].preferenceValue == "yes");

            }
        }


      

        protected override void OnMouseDown(MouseButtonEventArgs e)
        {
            LoadSessionPreferences();
            EVBEVEL.UIHelper.ClearAllPopups();

            // Any failed condition lets the press act like a normal text box.
            if (!this.Focusable || this.IsReadOnly || !this.IsEnabled || !LorroNia.Session.isTouchScreenKeyboardEnabled)
            {
                base.OnMouseDown(e);
                return;
            }



            // Later presses only toggle the existing popup, so a second press closes an open
            // keypad. They also clear the buffer and display, so an unconfirmed entry is dropped.
            if (popKpd != null)
            {
                popKpd.IsOpen = !popKpd.IsOpen;
                EVBEVEL.UIHelper.FindChild<TextBlock>(kpd, "filledtxt").Text = "0.00";
                filledText = "";
                base.OnMouseDown(e);
                return;
            }

            filledText = "";
            popKpd = new Popup()
            {
                Tag = "TOUCHSCREENPOPUP"
            };
            popKpd.AllowsTransparency = true;
            popKpd.Placement = PlacementMode.Bottom;
            popKpd.PopupAnimation = PopupAnimation.Scroll;

            kpd = new Grid();

            // Six columns and six rows hold the display in row 0 and keys in rows 1 to 5.
            for (int grd = 0; grd < 6; grd++)
            {
                kpd.ColumnDefinitions.Add(new ColumnDefinition { });
                kpd.RowDefinitions.Add(new RowDefinition { });
            }

            populateTextInput(0, 0, "0.00", 3);

            int number = 1;

            // Rows are filled from the bottom up, so row 3 gets 1 2 3, row 2 gets 4 5 6 and row 1
            // gets 7 8 9, giving a calculator layout.
            for (int row = 3; row >= 1; row--)
            {
                for (int col = 0; col < 3; col++)
                    populateGridPos(row, col, Convert.ToString(number++), 1);
            }

            populateGridPos(4, 0, "0", 1);
            populateGridPos(4, 1, ".", 1);
            populateGridPos(4, 2, "CLR", 1);


            populateGridPos(5, 0, "←", 1);
            populateGridPos(5, 1, "OK", 2);


            popKpd.Child = kpd;
            popKpd.IsOpen = false;
            popKpd.PlacementTarget = this;
            popKpd.Placement = PlacementMode.Bottom;
            popKpd.HorizontalOffset = 0;
            popKpd.IsOpen = true;

            base.OnMouseDown(e);
        }

        /// <summary>
        /// Keys are 70 wide per spanned column; OK spans two columns, so it is 140 wide.
        /// </summary>
        private void populateGridPos(int row, int col, String btn, int noPos = 1)
        {
            Button b = new Button();
            b.Style = (Style)FindResource("TouchKey");

            b.Content = btn;

            b.Width = 70 * noPos;

            b.Click += this.button_Click;

            b.Tag = "TOUCHSCREENBUTTON";
            b.Opacity = 0.9;

            Grid.SetRow(b, row);
            Grid.SetColumn(b, col);
            Grid.SetColumnSpan(b, noPos);
            kpd.Children.Add(b);


        }

        private void populateTextInput(int row, int col, String btn, int noPos = 1)
        {
            TextBlock b = new TextBlock();

            b.FontSize = 25;

            b.Foreground = Brushes.DarkBlue;
            b.Background = Brushes.LightGray;
            b.TextAlignment = TextAlignment.Center;

            b.Text = btn;
            // The name "filledtxt" lets the reuse path and button_Click find this display element.
            b.Name = "filledtxt";
            b.Width = 70 * noPos;
            b.Opacity = 0.9;

            Grid.SetRow(b, row);
            Grid.SetColumn(b, col);
            Grid.SetColumnSpan(b, noPos);
            kpd.Children.Add(b);
        }

        /// <summary>
        /// Runs after OK on the keypad has written the entry into the box.
        /// </summary>
        protected virtual void OnKeypadConfirmed()
        {
        }

        /// <summary>
        /// Acts on the clicked key's label and then refreshes the display, which shows "0.00" in
        /// place of an empty buffer.
        /// </summary>
        private void button_Click(object sender, RoutedEventArgs e)
        {
            if (IsReadOnly)
                return;


            Button b = (Button)e.OriginalSource;
            String cnt = b.Content.ToString();

            if (cnt == "CLR")
            {
                filledText = "";
                 this.Text = "0.00";
                this.Focus();
            }
            else if (cnt == "←")
            {
                filledText = LorroNia.StringManipulation.TrimLastCharacter(filledText);
            }
            else if (cnt == @"OK")
            {
                popKpd.IsOpen = !popKpd.IsOpen;
                // An empty buffer writes "0.00", so Text is never left empty by OK. The hook runs
                // only after Text and focus are set.
                this.Text = (String.IsNullOrEmpty(filledText) ? "0.00" : filledText); // assign back on textbox
                this.Focus();
                OnKeypadConfirmed();
            }
            else
            {
                // Digit and "." labels are appended as they are; for example, 1, then ".", then 5
                // gives "1.5".
                filledText += cnt;
            }
            EVBEVEL.UIHelper.FindChild<TextBlock>(kpd, "filledtxt").Text = (String.IsNullOrEmpty(filledText) ? "0.00": filledText);
        }


    }
}
