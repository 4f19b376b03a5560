using System.Collections.Generic;
using System.Windows;

namespace EVBEVEL
{
    /// <summary>
    /// Shows collections as "key:value" lines in a single results box with the copy button visible.
    /// </summary>
    public static class UIDictionary
    {
        /// <summary>
        /// An empty dictionary gives an empty message box.
        /// </summary>
        public static void DisplayDictionaryStringString(Window owner, Dictionary<string, string> dictionary)
        {
            string selecteded_keys = string.Empty;
            foreach (KeyValuePair<string, string> kvp in dictionary)
            {
                selecteded_keys += kvp.Key + ":" + kvp.Value + System.Environment.NewLine;
            }
            UINotification.ShowMessageBox(owner, selecteded_keys, "Results", MessageBoxButton.OK, MessageBoxImage.Asterisk, "OK", "", "", "", true);
        }

        public static void DisplayListSystemPreference(Window owner, List<POSSPRO_Models.SystemPreference> list)
        {
            string selecteded_keys = string.Empty;
            foreach (var kvp in list)
            {
                selecteded_keys += kvp.preferenceDescription + ":" + kvp.preferenceValue + System.Environment.NewLine;
            }
            UINotification.ShowMessageBox(owner, selecteded_keys, "Results", MessageBoxButton.OK, MessageBoxImage.Asterisk, "OK", "", "", "", true);
        }
    }
}
