// Stand-in for Notification.Wpf (toast notifications for WPF), which the NuGet mirror does not
// serve. A toast is a small plain borderless window with the icon, title and message, placed by
// NotificationConstants.MessagePosition and closed after its expiration time.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using Notification.Wpf.Constants;
using Notification.Wpf.Controls;

namespace Notification.Wpf
{
    public class NotificationManager
    {
        private const double ToastWidth = 350;
        private const double Gap = 8;

        /// <summary>
        /// Toasts still open, oldest first; they are stacked in this order from the screen edge.
        /// </summary>
        private static readonly List<Window> OpenToasts = new List<Window>();

        private readonly Dispatcher dispatcher;

        /// <summary>
        /// Toasts are shown on the given dispatcher's thread; null means the application's UI
        /// thread (or the calling thread when there is no Application).
        /// </summary>
        public NotificationManager(Dispatcher dispatcher = null)
        {
            this.dispatcher = dispatcher
                ?? (Application.Current != null ? Application.Current.Dispatcher : Dispatcher.CurrentDispatcher);
        }

        /// <summary>
        /// Shows the toast on the screen (areaName names an in-window notification area; there is
        /// none in this stand-in, so it is not used). onClick runs when the toast is clicked,
        /// onClose when it closes for any reason.
        /// </summary>
        public void Show(NotificationContent content, string areaName, TimeSpan expirationTime, Action onClick, Action onClose, bool CloseOnClick, bool ShowXbtn)
        {
            if (!dispatcher.CheckAccess())
            {
                dispatcher.BeginInvoke(new Action(() => Show(content, areaName, expirationTime, onClick, onClose, CloseOnClick, ShowXbtn)));
                return;
            }

            Window toast = new Window
            {
                WindowStyle = WindowStyle.None,
                ResizeMode = ResizeMode.NoResize,
                ShowInTaskbar = false,
                ShowActivated = false,
                Topmost = true,
                Width = ToastWidth,
                SizeToContent = SizeToContent.Height,
                WindowStartupLocation = WindowStartupLocation.Manual,
                Background = content.Background ?? Brushes.DimGray,
                Foreground = Brushes.White,
                Title = content.Title ?? ""
            };

            DockPanel panel = new DockPanel { Margin = new Thickness(10) };

            if (ShowXbtn)
            {
                Button closeButton = new Button
                {
                    Content = "\u2715",
                    Width = 24,
                    Height = 24,
                    Background = Brushes.Transparent,
                    Foreground = Brushes.White,
                    BorderThickness = new Thickness(0),
                    VerticalAlignment = VerticalAlignment.Top
                };
                closeButton.Click += (s, e) =>
                {
                    // The close button only closes; it is not a click on the toast.
                    e.Handled = true;
                    toast.Close();
                };
                DockPanel.SetDock(closeButton, Dock.Right);
                panel.Children.Add(closeButton);
            }

            if (content.Icon != null)
            {
                Image icon = new Image
                {
                    Source = content.Icon,
                    Width = 24,
                    Height = 24,
                    Margin = new Thickness(0, 0, 10, 0),
                    VerticalAlignment = VerticalAlignment.Top
                };
                DockPanel.SetDock(icon, Dock.Left);
                panel.Children.Add(icon);
            }

            StackPanel texts = new StackPanel();
            texts.Children.Add(new TextBlock { Text = content.Title ?? "", FontWeight = FontWeights.Bold, FontSize = 14, TextWrapping = TextWrapping.Wrap });
            texts.Children.Add(new TextBlock { Text = content.Message ?? "", TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 4, 0, 0) });
            panel.Children.Add(texts);

            toast.Content = panel;

            toast.MouseLeftButtonUp += (s, e) =>
            {
                onClick?.Invoke();
                if (CloseOnClick)
                {
                    toast.Close();
                }
            };

            DispatcherTimer timer = null;
            if (expirationTime > TimeSpan.Zero && expirationTime.TotalMilliseconds <= int.MaxValue)
            {
                timer = new DispatcherTimer(DispatcherPriority.Normal, dispatcher) { Interval = expirationTime };
                timer.Tick += (s, e) =>
                {
                    timer.Stop();
                    toast.Close();
                };
            }

            toast.SizeChanged += (s, e) => PlaceAll();
            toast.Closed += (s, e) =>
            {
                timer?.Stop();
                OpenToasts.Remove(toast);
                PlaceAll();
                onClose?.Invoke();
            };

            OpenToasts.Add(toast);
            toast.Show();
            timer?.Start();
        }

        /// <summary>
        /// Stacks the open toasts from the chosen edge of the work area, oldest nearest the edge.
        /// </summary>
        private static void PlaceAll()
        {
            Rect area = SystemParameters.WorkArea;
            double offset = Gap;

            foreach (Window toast in OpenToasts)
            {
                double height = toast.ActualHeight;
                if (NotificationConstants.MessagePosition == NotificationPosition.TopCenter)
                {
                    toast.Left = area.Left + (area.Width - toast.Width) / 2;
                    toast.Top = area.Top + offset;
                }
                else
                {
                    toast.Left = area.Right - toast.Width - Gap;
                    toast.Top = area.Bottom - offset - height;
                }
                offset += height + Gap;
            }
        }
    }
}
