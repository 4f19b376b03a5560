/*
 * Provides a text box that, when pressed, opens a popup on-screen keyboard below itself, so text
 * can be entered by touch. Each qualifying mouse press reloads the keyboard preference, then
 * builds a fresh 12-column grid of key buttons topped by a display line, and opens it in a popup
 * anchored to the box. Every key routes to one shared click handler. That handler edits a private
 * buffer, mirrors it in the display line, and copies it into Text only when OK is pressed. A caps
 * flag shared between the builder, the caps toggle and the handler decides whether letters appear
 * and are typed in uppercase.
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
    public class TouchAlphaNumericBox : TextBox
    {

        /// <summary>
        /// popKpd and kpd hold the keypad from the latest qualifying press. button_Click and
        /// toggleKeyboardCAP read them, so a keypad must have been built before any key can be
        /// handled.
        /// </summary>
        Popup popKpd;
        Grid kpd;
        /// <summary>
        /// Keypad input collects here and reaches Text only on OK. It is reset to empty on every
        /// opening, so the keypad never starts from the box's current Text.
        /// </summary>
        String filledText;
        /// <summary>
        /// Caps state. It is not reset when a keypad is rebuilt, so leaving CAP on makes the next
        /// keypad show uppercase letters from the start.
        /// </summary>
        Boolean spPressed = false;

        public TouchAlphaNumericBox() : base()
        {
            try
            {
            }
            catch
            {

            }

        }

        /// <summary>
        /// The preference is read only while LorroNia.Session.user_profile.user_id is 0; otherwise
        /// the flag already in the session is kept. The flag becomes true only for the exact value
        /// "yes", so "Yes" or an empty value leaves the keyboard off.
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
        
            // If the box can't take focus, is read-only or disabled, or the keyboard is turned
            // off, the press behaves like a plain text box and no keypad is built.
            if (!this.Focusable  || this.IsReadOnly || !this.IsEnabled || !LorroNia.Session.isTouchScreenKeyboardEnabled)
            {
                base.OnMouseDown(e);
                return;
            }

            // Every qualifying press builds a new popup and grid, replacing the ones held in
            // popKpd and kpd.
            filledText = "";
            popKpd = new Popup()
            {
                Tag = "TOUCHSCREENPOPUP"
            };
            popKpd.AllowsTransparency = true;
            popKpd.Placement = PlacementMode.Bottom;
            popKpd.PopupAnimation = PopupAnimation.Slide;

            kpd = new Grid();

            // Twelve columns and twelve rows are defined, but only rows 0 to 6 receive elements:
            // the display line in row 0 and keys in rows 1 to 6.
            for (int grd = 0; grd < 12; grd++)
            {
                kpd.ColumnDefinitions.Add(new ColumnDefinition { });
                kpd.RowDefinitions.Add(new RowDefinition { });
            }


            //define buttons and render


            populateTextInput(0, 0, "", 12);
            // Each key row fills all twelve columns; the last argument is the column span and the
            // flag says whether CAP changes the label.
            populateGridPos(1, 0, "!", 1, false);
            populateGridPos(1, 1, "@", 1,false);
            populateGridPos(1, 2, "#", 1, false);
            populateGridPos(1, 3, "$", 1, false);
            populateGridPos(1, 4, "%", 1, false);
            populateGridPos(1, 5, "^", 1, false);
            populateGridPos(1, 6, "&", 1, false);
            populateGridPos(1, 7, "*", 1, false);
            populateGridPos(1, 8, "(", 1, false);
            populateGridPos(1, 9, ")", 1, false);
            populateGridPos(1, 10, "<", 1, false);
            populateGridPos(1, 11, ">", 1, false);


            populateGridPos(2, 0, "1", 1,false);
            populateGridPos(2, 1, "2", 1, false);
            populateGridPos(2, 2, "3", 1, false);
            populateGridPos(2, 3, "4", 1, false);
            populateGridPos(2, 4, "5", 1, false);
            populateGridPos(2, 5, "6", 1, false);
            populateGridPos(2, 6, "7", 1, false);
            populateGridPos(2, 7, "8", 1, false);
            populateGridPos(2, 8, "9", 1, false);
            populateGridPos(2, 9, "0", 1, false);
            populateGridPos(2, 10, "-", 1, false);
            populateGridPos(2, 11, "+", 1, false);

            // Only the letter keys pass true, so symbols keep their label when the keypad is built
            // with caps on.
            populateGridPos(3, 0, "q", 1,true);
            populateGridPos(3, 1, "w", 1, true);
            populateGridPos(3, 2, "e", 1, true);
            populateGridPos(3, 3, "r", 1, true);
            populateGridPos(3, 4, "t", 1, true);
            populateGridPos(3, 5, "y", 1, true);
            populateGridPos(3, 6, "u", 1, true);
            populateGridPos(3, 7, "i", 1, true);
            populateGridPos(3, 8, "o", 1, true);
            populateGridPos(3, 9, "p", 1, true);
            populateGridPos(3, 10, "[", 1, false);
            populateGridPos(3, 11, "]", 1, false);

            populateGridPos(4, 0, "a", 1, true);
            populateGridPos(4, 1, "s", 1, true);
            populateGridPos(4, 2, "d", 1, true);
            populateGridPos(4, 3, "f", 1, true);
            populateGridPos(4, 4, "g", 1, true);
            populateGridPos(4, 5, "h", 1, true);
            populateGridPos(4, 6, "j", 1, true);
            populateGridPos(4, 7, "k", 1, true);
            populateGridPos(4, 8, "l", 1, true);
            populateGridPos(4, 9, ":", 1, false);
            populateGridPos(4, 10, ";", 1, false);
            populateGridPos(4, 11, @"\", 1, false);

            populateGridPos(5, 0, "z",1, true);
            populateGridPos(5, 1, "x", 1, true);
            populateGridPos(5, 2, "c", 1, true);
            populateGridPos(5, 3, "v", 1, true);
            populateGridPos(5, 4, "b", 1, true);
            populateGridPos(5, 5, "n", 1, true);
            populateGridPos(5, 6, "m", 1, true);
            populateGridPos(5, 7, ",", 1, false);
            populateGridPos(5, 8, ".", 1, false);
            populateGridPos(5, 9, "/", 1, false);
            populateGridPos(5, 10, "?", 1, false);
            populateGridPos(5, 11, "=", 1, false);

            populateGridPos(6, 0, "_", 1, false);
            populateGridPos(6, 1, "'", 1, false);
            populateGridPos(6, 2, "\"", 1, false);
            populateGridPos(6, 3, "|", 1, false);
            populateGridPos(6, 4, @"CAP", 1, false);
            populateGridPos(6, 5, "CLR", 1, false);
            // SPACE spans columns 6 and 7, which is why ← sits at column 8 and OK spans the
            // remaining columns 9 to 11.
            populateGridPos(6, 6, @"SPACE", 2, false);
            populateGridPos(6, 8, "←", 1, false);
            populateGridPos(6, 9, "OK", 3, false);


            popKpd.Child = kpd;
            // The popup is closed, pointed at this box, and then opened, so it appears directly
            // below the box with no horizontal shift.
            popKpd.IsOpen = false;
            popKpd.PlacementTarget = this;
            popKpd.Placement = PlacementMode.Bottom;
            popKpd.HorizontalOffset = 0;
            popKpd.IsOpen = true;

            // The base handler runs on both the keypad and the non-keypad path.
            base.OnMouseDown(e);
        }
        
        /// <summary>
        /// Creates one key in the "TouchKey" style, places it at row and col spanning noPos
        /// columns, and adds it to kpd, so kpd must already exist. FindResource throws if that
        /// style key can't be found.
        /// </summary>
        private void populateGridPos( int row, int col, String btn,int noPos, Boolean affectedByCapsLock = false)
        {
            Button b = new Button();
            b.Style =(Style)FindResource("TouchKey");
            
            // When caps is on at build time, only keys flagged as caps-affected get an uppercase
            // label; for example "q" is shown as "Q".
            if (affectedByCapsLock && spPressed)
            {
                b.Content = btn.ToUpper();
            }
            else
            {
                b.Content = btn;

                
            }

            // The width grows with the span: a one-column key is 60 wide and OK, spanning three
            // columns, is 180.
            b.Width = 60 * noPos;

            b.Click += this.button_Click;

            b.Tag = "TOUCHSCREENBUTTON";
            b.Opacity = 0.9;

            Grid.SetRow(b, row);
            Grid.SetColumn(b, col);
            Grid.SetColumnSpan(b, noPos);
            kpd.Children.Add(b);
            

        }

        /// <summary>
        /// Adds the display line that echoes filledText. It spans all twelve columns, so it is 720
        /// wide.
        /// </summary>
        private void populateTextInput(int row, int col, String btn, int noPos = 1)
        {
            TextBlock b = new TextBlock();
            
            b.FontSize = 25;

            b.Foreground = Brushes.DarkBlue;
            b.Background = Brushes.LightGray;
            b.TextAlignment = TextAlignment.Center;

            b.Text = btn;
            // button_Click finds this element again by the name "filledtxt" to refresh what has
            // been typed.
            b.Name = "filledtxt";
            b.Width = 60 * noPos;
            b.Opacity = 0.9;

            Grid.SetRow(b, row);
            Grid.SetColumn(b, col);
            Grid.SetColumnSpan(b, noPos);
            kpd.Children.Add(b);
        }

        /// <summary>
        /// Relabels every button except CAP, CLR, SPACE and OK to match spPressed, so it must run
        /// after spPressed has been flipped. Symbol labels pass through ToUpper and ToLower
        /// unchanged.
        /// </summary>
        private void toggleKeyboardCAP()
        {
            foreach (var child in kpd.Children)
            {
                if (child is Button)
                {
                    String btncnt = (child as Button).Content.ToString();

                    if (spPressed)
                    {
                        //turn on uppercase
                        if (btncnt != "CAP" && btncnt != "CLR" && btncnt != "SPACE" && btncnt != "OK")
                        {
                            (child as Button).Content = (btncnt as String).ToUpper();
                        }
                    }
                    else
                    {
                        //turn off uppercase
                        if (btncnt != "CAP" && btncnt != "CLR" && btncnt != "SPACE" && btncnt != "OK")
                        {
                            (child as Button).Content = (btncnt as String).ToLower();
                        }
                    }


                }


            }
        }
        /// <summary>
        /// Dispatches on the clicked button's label, so the labels set by populateGridPos and
        /// toggleKeyboardCAP also act as the key identities. Every branch ends by refreshing the
        /// display line from filledText.
        /// </summary>
        private void button_Click(object sender, RoutedEventArgs e)
        {
            if (IsReadOnly)
                return;


            // The label, not the sender, decides the action; this relies on the original source
            // being the key button itself.
            Button b = (Button)e.OriginalSource;
            String cnt = b.Content.ToString();

            if (cnt == "SPACE")
                filledText += " ";
            else if (cnt == "CAP")
            {
                spPressed = !spPressed;
                toggleKeyboardCAP();
            }
            else if (cnt == "CLR")
            {
                filledText = "";
                this.Text = "";
                this.Focus();
            }
            else if (cnt == "OK")
            {
                // OK flips the popup's open state, which closes an open keypad. It then replaces
                // Text with the buffer rather than appending to it.
                popKpd.IsOpen = !popKpd.IsOpen;
                this.Text = filledText; // assign back on textbox
            }
            else if (cnt == "←")
            {
                filledText = LorroNia.StringManipulation.TrimLastCharacter(filledText);
            }
            else
            {
                // Case is applied again as the character is appended, so the typed character
                // follows spPressed. For example, with CAP on, pressing the "Q" key appends "Q".
                if (spPressed)
                {
                    filledText += cnt.ToUpper();
                }
                else
                {
                    filledText += cnt.ToLower();
                }
               

            }
            // The display line shows the raw buffer, so it is empty after CLR.
            EVBEVEL.UIHelper.FindChild<TextBlock>(kpd, "filledtxt").Text = filledText;
        }

      



    }
}
