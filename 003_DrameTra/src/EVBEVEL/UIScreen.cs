using System.Windows;

namespace EVBEVEL
{
    public class UIScreen
    {
        /// <summary>
        /// Places the window over the working area of the given monitor; the window must be in
        /// Normal state, or Left and Top are ignored.
        /// </summary>
        public static void ShowOnMonitor(int monitor, Window window)
        {
            System.Windows.Forms.Screen screen = UIScreenHandler.GetScreen(monitor);
            System.Windows.Forms.Screen curr = UIScreenHandler.GetCurrentScreen(window);
            window.WindowState = WindowState.Normal;
            window.Left = screen.WorkingArea.Left;
            window.Top = screen.WorkingArea.Top;
            window.Width = screen.WorkingArea.Width;
            window.Height = screen.WorkingArea.Height;
        }
    }
}
