/*
 * Maps WPF windows and screen indexes to Windows Forms Screen objects.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Forms;

namespace EVBEVEL
{
    public static class UIScreenHandler
    {
        public static Screen GetCurrentScreen(Window window)
        {
            System.Drawing.Rectangle rect = new System.Drawing.Rectangle((int)window.Left, (int)window.Top, (int)window.Width, (int)window.Height);
            // Screen.FromRectangle picks the screen that shares the most area with the window, or
            // the nearest one.
            return Screen.FromRectangle(rect);
        }

        public static Screen GetScreen(int requestedScreen)
        {
            Screen[] screens = Screen.AllScreens;
            // With a single screen the index is ignored, so -1 from GetFirstNonPrimaryScreen still
            // yields screen 0; with more screens an out-of-range index throws.
            if (screens.Length > 1)
                return screens[requestedScreen];
            else
                return screens[0];
        }

        public static int GetFirstNonPrimaryScreen()
        {
            Screen[] screens = Screen.AllScreens;
            Screen nonPrimaryScreen = screens.FirstOrDefault(screen => !screen.Primary);
            return nonPrimaryScreen != null ? Array.IndexOf(screens, nonPrimaryScreen) : -1;
        }

        public static long ScreenCount()
        {
            return Screen.AllScreens.Count();
        }
    }
}
