/*
 * Formats a string dictionary, or a list of system preferences, as one "key:value" line per entry
 * and shows the text in an information message box with a copy button.
 */
using System.Collections.Generic;
using System.Windows;

namespace EVBEVEL
{
    public static class UIDictionary
    {
        public static void DisplayDictionaryStringString(Window owner, Dictionary<string, string> dictionary)
        {
            string message = string.Empty;
            // Entries appear in enumeration order. An empty collection still shows a box, with no
            // text in it.
            foreach (KeyValuePair<string, string> kvp in dictionary)
            {
                message += kvp.Key + ":" + kvp.Value + System.Environment.NewLine;
            }
            UINotification.ShowMessageBox(owner, message, "Results", MessageBoxButton.OK, MessageBoxImage.Asterisk, "OK", "", "", "", true);
        }

        public static void DisplayListSystemPreference(Window owner, List<POSSPRO_Models.SystemPreference> list)
        {
            string message = string.Empty;
            foreach (var preference in list)
            {
                message += preference.preferenceDescription + ":" + preference.preferenceValue + System.Environment.NewLine;
            }
            UINotification.ShowMessageBox(owner, message, "Results", MessageBoxButton.OK, MessageBoxImage.Asterisk, "OK", "", "", "", true);
        }
    }
}
