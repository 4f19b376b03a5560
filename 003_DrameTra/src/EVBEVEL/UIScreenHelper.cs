using System.Windows;

namespace EVBEVEL
{
    public class UIScreenHelper
    {
        public static void ShowOnMonitor(int monitor, Window window)
        {
            System.Windows.Forms.Screen currentScreen = UIScreenHandler.GetCurrentScreen(window);

            // UIScreen.ShowOnMonitor sets the bounds while the window is Normal and then it is
            // maximized, so it maximizes onto the target screen's working area.
            UIScreen.ShowOnMonitor(monitor, window);
            window.WindowState = WindowState.Maximized;
        }
    }
}
