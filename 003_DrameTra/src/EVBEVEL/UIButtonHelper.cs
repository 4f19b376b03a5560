/*
 * Shows or hides every button in a given list of WPF buttons by setting each one's Visibility in
 * place.
 */
using System.Collections.Generic;
using System.Windows.Controls;

namespace EVBEVEL
{
    public class UIButtonHelper
    {
        public static void ShowButtons(List<Button> l)
        {
            foreach (Button b in l)
            {
                b.Visibility = System.Windows.Visibility.Visible;
            }
        }
        public static void HideButtons(List<Button> l)
        {
            foreach (Button b in l)
            {
                // Hidden, unlike Collapsed, keeps each button's layout space, so nearby controls
                // stay where they are.
                b.Visibility = System.Windows.Visibility.Hidden;
            }
        }
    }
}
