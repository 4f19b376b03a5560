/*
 * Shows or hides every button in a list, using Hidden rather than Collapsed so that hidden buttons
 * keep their space in the layout.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows;

namespace EVBEVEL
{
    public class UIButton
    {
        public static void ShowButtons(List<Button> l)
        {
            foreach (Button uiElement in l)
            {
                uiElement.Visibility = Visibility.Visible;
            }
        }

        public static void HideButtons(List<Button> l)
        {
            foreach (Button uiElement in l)
            {
                uiElement.Visibility = Visibility.Hidden;
            }
        }
    }
}
