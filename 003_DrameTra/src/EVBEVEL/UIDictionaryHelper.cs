/*
 * Turns key/value data into one "key:value" line per entry and shows the text in a Message dialog
 * titled "Results" with an OK button.
 */
using POSSPRO_Models;
using POSSPRO_Notifications;
using System.Collections.Generic;
using System.Windows;

namespace EVBEVEL
{
    public static class UIDictionaryHelper
    {
        public static void DisplayDictionaryStringString(Window owner, Dictionary<string, string> dictionary)
        {
            string sb = string.Empty;
            foreach (KeyValuePair<string, string> entry in dictionary)
            {
                // Lines follow the dictionary's enumeration order, and an empty dictionary gives
                // an empty message.
                sb = sb + entry.Key + ":" + entry.Value + System.Environment.NewLine; ;
            }
            Message.Show(owner, sb, "Results", MessageBoxButton.OK, MessageBoxImage.Asterisk, "OK", "", "", "", true);
        }

        public static void DisplayListSystemPreference(Window owner, List<SystemPreference> list)
        {
            string sb = string.Empty;
            foreach (SystemPreference item in list)
            {
                // Each preference is labelled by its description, so description "Tax" with value
                // "8" yields the line "Tax:8".
                sb = sb + item.preferenceDescription + ":" + item.preferenceValue + System.Environment.NewLine;
            }
            Message.Show(owner, sb, "Results", MessageBoxButton.OK, MessageBoxImage.Asterisk, "OK", "", "", "", true);
        }
    }
}
