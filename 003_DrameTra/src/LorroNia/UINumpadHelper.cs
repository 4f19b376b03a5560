/*
 * Static helpers that let an on-screen numpad type into WPF and touch input controls. One sends
 * text as simulated keystrokes, one lists the descendants of a given type, and two read a
 * control's text length or set its caret position. The length and caret helpers test the element
 * against a fixed list of control types. For any other type the length is 0 and the caret call
 * does nothing. Both catch exceptions, log them and show an error dialog without rethrowing.
 */
using LorroNia;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Collections.Generic;
using UITouchBox;

namespace LorroNia
{
    public static class UINumpadHelper
    {
        public static void SendKey(string key)
        {
            // TextEntry sends the string as Unicode keyboard input to whatever currently holds
            // keyboard focus, so the target control must be focused before this call.
            var iSim = new WindowsInput.InputSimulator();
            iSim.Keyboard.TextEntry(key);
        }

        /// <summary>
        /// Lazily yields every descendant of type T in depth-first order, including matches nested
        /// inside other matches. A null root yields nothing.
        /// </summary>
        public static IEnumerable<T> FindVisualChildren<T>(DependencyObject depObj) where T : DependencyObject
        {
            if (depObj != null)
            {
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(depObj, i);
                    if (child != null && child is T)
                    {
                        yield return (T)child;
                    }

                    foreach (T childOfChild in FindVisualChildren<T>(child))
                    {
                        yield return childOfChild;
                    }
                }
            }
        }

        public static int getElementTextLength(UIElement element)
        {
            try
            {
                // The first matching type decides the result; for example, a TextBox holding
                // "12.5" gives 4.
                if (element is TextBox) return (element as TextBox)?.Text.Length ?? 0;
                if (element is TouchNumericBox) return (element as TouchNumericBox)?.Text.Length ?? 0;
                if (element is TouchAlphaNumericBox) return (element as TouchAlphaNumericBox)?.Text.Length ?? 0;
                if (element is TouchNumericBoxEnter) return (element as TouchNumericBoxEnter)?.Text.Length ?? 0;
                if (element is TouchAlphaNumericBoxEnter) return (element as TouchAlphaNumericBoxEnter)?.Text.Length ?? 0;
                // Password controls report the length of Password, because their characters are
                // not exposed through Text.
                if (element is TouchAlphaNumericPassword) return (element as TouchAlphaNumericPassword)?.Password.Length ?? 0;
                if (element is TouchAlphaNumericPasswordEnter) return (element as TouchAlphaNumericPasswordEnter)?.Password.Length ?? 0;
            }
            catch (Exception exc)
            {
                Log.LogError(exc);
                POSSPRO_Notifications.Message.Show(null, exc.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error, "OK", "", "", "", true);
            }

            // Reached for an element of none of the listed types, or after an exception has been
            // reported.
            return 0;
        }

        public static void setElementCaretIndex(UIElement element, int crtIdx)
        {
            try
            {
                // Each test is independent and none returns early, so every listed type that the
                // element matches gets the same caret index.
                if (element is TextBox) (element as TextBox).CaretIndex = crtIdx;
                if (element is TouchNumericBox) (element as TouchNumericBox).CaretIndex = crtIdx;
                if (element is TouchAlphaNumericBox) (element as TouchAlphaNumericBox).CaretIndex = crtIdx;
                if (element is TouchNumericBoxEnter) (element as TouchNumericBoxEnter).CaretIndex = crtIdx;
                if (element is TouchAlphaNumericBoxEnter) (element as TouchAlphaNumericBoxEnter).CaretIndex = crtIdx;
                if (element is TouchAlphaNumericPassword) (element as TouchAlphaNumericPassword).CaretIndex = crtIdx;
                if (element is TouchAlphaNumericPasswordEnter) (element as TouchAlphaNumericPasswordEnter).CaretIndex = crtIdx;
            }
            catch (Exception exc)
            {
                Log.LogError(exc);
                POSSPRO_Notifications.Message.Show(null, exc.ToString(), "TELBEVIO ERROR - " + System.Reflection.MethodBase.GetCurrentMethod().Name, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error, "OK", "", "", "", true);
            }
        }
    }
}
