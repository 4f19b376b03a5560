using System.Windows;

namespace EVBEVEL
{
    public class UIScreenHelper
    {
        public static void ShowOnMonitor(int monitor, Window window)
        {
            System.Windows.Forms.Screen screen = UIScreenHandler.GetScreen(monitor);
            System.Windows.Forms.Screen currentScreen = UIScreenHandler.GetCurrentScreen(window);

            // Bounds are set while the window is Normal and then it is maximized, so it maximizes
            // onto the target screen's working area.
            window.WindowState = WindowState.Normal;
            window.Left = screen.WorkingArea.Left;
            window.Top = screen.WorkingArea.Top;
            window.Width = screen.WorkingArea.Width;
            window.Height = screen.WorkingArea.Height;
            window.WindowState = WindowState.Maximized;
        }
    }
}
