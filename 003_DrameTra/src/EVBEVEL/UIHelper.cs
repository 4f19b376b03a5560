/*
 * Visual-tree helpers for WPF. FindChild searches a parent's visual descendants depth-first for an
 * element of a given type, and optionally a given name. When the session's touch-screen keyboard
 * flag is set, ClearAllPopups closes every open popup tagged "TOUCHSCREENPOPUP".
 */
using LorroNia;
using POSSPRO_Notifications;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace EVBEVEL
{
    public static class UIHelper
    {

        /// <summary>
        /// Returns the first match in depth-first order, or null when the parent is null or nothing
        /// matches; with an empty name the first element of type T wins.
        /// </summary>
        public static T FindChild<T>(this DependencyObject parent, string childName) where T : DependencyObject
        {
            if (parent == null)
                return null;

            T foundChild = null;

            int childrenCount = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < childrenCount; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);

                T childType = child as T;
                if (childType == null)
                {
                    // Only children that are not of type T are searched into, so a T whose name
                    // differs is skipped along with its whole subtree.
                    foundChild = FindChild<T>(child, childName);

                    if (foundChild != null)
                        break;
                }
                else if (!string.IsNullOrEmpty(childName))
                {
                    var frameworkElement = child as FrameworkElement;

                    if (frameworkElement != null && frameworkElement.Name == childName)
                    {
                        foundChild = (T)child;
                        break;
                    }

                }
                else
                {
                    foundChild = (T)child;
                    break;
                }
            }

            return foundChild;
        }
        public static void ClearAllPopups()
        {
            if (Session.isTouchScreenKeyboardEnabled)
            {
                // Invoke runs the closing synchronously on the UI thread, so this can be called
                // from other threads.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    // Open popups are reached as the parent of each window source's root visual;
                    // the matches are copied with ToList before being closed one by one.
                    PresentationSource.CurrentSources
                      .OfType<System.Windows.Interop.HwndSource>()
                      .Select(h => h.RootVisual).OfType<FrameworkElement>()
                      .Select(f => f.Parent)
                      .OfType<Popup>()
                      .Where(popup => popup.IsOpen && popup.Tag != null && popup.Tag.ToString() == "TOUCHSCREENPOPUP")
                      .ToList()
                      .ForEach(popup => popup.IsOpen = false);
                });
            }
        }
    }
}
