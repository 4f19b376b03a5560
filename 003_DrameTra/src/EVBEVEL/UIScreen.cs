/*
 * Moves a window onto the working area of a numbered monitor and sizes it to fill that area,
 * converting the screen's device pixels to WPF device-independent units.
 */
using System.Windows;
using System.Windows.Media;

namespace EVBEVEL
{
    public class UIScreen
    {
        public static void ShowOnMonitor(int monitor, Window window)
        {
            System.Windows.Forms.Screen screen = UIScreenHandler.GetScreen(monitor);
            System.Windows.Forms.Screen curr = UIScreenHandler.GetCurrentScreen(window);
            window.WindowState = WindowState.Normal;
            PresentationSource source = PresentationSource.FromVisual(window);
            // Fallback scale, used when the window has no presentation source yet. At 150% scaling
            // a 1920-pixel primary screen reports 1280 units, so s is about 0.667 and a left edge
            // at pixel 1920 becomes 1280.
            double s = SystemParameters.PrimaryScreenWidth / System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width;
            Matrix toDip = source != null && source.CompositionTarget != null
                ? source.CompositionTarget.TransformFromDevice
                : new Matrix(s, 0, 0, s, 0, 0);
            Point topLeft = toDip.Transform(new Point(screen.WorkingArea.Left, screen.WorkingArea.Top));
            Vector size = toDip.Transform(new Vector(screen.WorkingArea.Width, screen.WorkingArea.Height));
            window.Left = topLeft.X;
            window.Top = topLeft.Y;
            window.Width = size.X;
            window.Height = size.Y;
        }
    }
}
