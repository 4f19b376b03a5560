/*
 * Sets up application-wide behaviour at startup by registering class handlers on Button, TextBox,
 * PasswordBox, ScrollViewer and Window, so every instance gets it without per-window code. Button
 * clicks and left clicks on windows or scroll viewers close popups. The first click into a text or
 * password box only focuses it, and gaining focus selects all content. Ctrl+W closes a window, and
 * closing a window reactivates its owner. Startup also sets the thread's short date pattern and
 * cancels a pending network-deployment update, and exit disposes the database connection.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using LorroNia;
using EVBEVEL;

namespace DrameTra
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            // Class handlers apply to every instance of the type, including windows created later,
            // and they are registered once per application domain.
            EventManager.RegisterClassHandler(typeof(Button), Button.ClickEvent, new RoutedEventHandler(ClearPopups));
            // The tunnelling preview event runs before the TextBox places the caret. Example:
            // clicking an unfocused box holding "123" marks the click handled, so focus moves and
            // GotKeyboardFocus selects "123". A second click finds focus already within the box
            // and places the caret normally.
            EventManager.RegisterClassHandler(typeof(TextBox), UIElement.PreviewMouseLeftButtonDownEvent, new MouseButtonEventHandler(TextboxSelectivelyIgnoreMouseButton));
            EventManager.RegisterClassHandler(typeof(TextBox), UIElement.GotKeyboardFocusEvent, new RoutedEventHandler(TextboxSelectAllText));
            EventManager.RegisterClassHandler(typeof(TextBox), TextBox.MouseDoubleClickEvent, new RoutedEventHandler(TextboxSelectAllText));

            // This mirrors the TextBox handlers: the first click focuses the PasswordBox and
            // selects its whole content.
            EventManager.RegisterClassHandler(typeof(PasswordBox), UIElement.PreviewMouseLeftButtonDownEvent, new MouseButtonEventHandler(PasswordBoxSelectivelyIgnoreMouseButton));
            EventManager.RegisterClassHandler(typeof(PasswordBox), UIElement.GotKeyboardFocusEvent, new RoutedEventHandler(PasswordBoxSelectAllText));
            EventManager.RegisterClassHandler(typeof(PasswordBox), Control.MouseDoubleClickEvent, new RoutedEventHandler(PasswordBoxSelectAllText));

            // Handle KeyUp Event
            EventManager.RegisterClassHandler(typeof(Window), UIElement.KeyUpEvent, new KeyEventHandler(WindowsKeyupCustomHandler));
            // Using the preview event on ScrollViewer closes popups before a child inside the
            // scroll area can handle the click.
            EventManager.RegisterClassHandler(typeof(Window), UIElement.MouseLeftButtonDownEvent, new MouseButtonEventHandler(ClearPopups));
            EventManager.RegisterClassHandler(typeof(ScrollViewer), UIElement.PreviewMouseLeftButtonDownEvent, new MouseButtonEventHandler(ClearPopups));
            EventManager.RegisterClassHandler(typeof(Window), FrameworkElement.LoadedEvent, new RoutedEventHandler(OnWindowLoaded));

            SetDateCulture();

            // When network deployed, a pending asynchronous update is cancelled. Any exception is
            // swallowed so startup always continues.
            try
            {
                if (System.Deployment.Application.ApplicationDeployment.IsNetworkDeployed)
                    System.Deployment.Application.ApplicationDeployment.CurrentDeployment.UpdateAsyncCancel();
            }
            catch (System.Deployment.Application.InvalidDeploymentException)
            {
            }
            catch
            {
            }

            // The handler is attached before base.OnStartup raises the Startup event.
            this.Exit += new ExitEventHandler(OnApplicationExit);

            base.OnStartup(e);
        }

        protected void OnApplicationExit(object sender, ExitEventArgs e)
        {
            try
            {
                // Errors while disposing are ignored so they cannot interrupt shutdown.
                DBConnect.DisposeConnection();
            }
            catch { }
        }


        /// <summary>
        /// Because the handler is registered on Window, every window that raises Loaded gets the
        /// Closed handler attached.
        /// </summary>
        private void OnWindowLoaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (sender is Window window)
                {
                    // Remove existing handler to prevent duplicate subscriptions
                    window.Closed -= OnWindowClosed;
                    window.Closed += OnWindowClosed;
                }
            }
            catch { }
        }

        private void OnWindowClosed(object sender, EventArgs e)
        {
            // The skip test compares the sender's ToString text, not its type.
            try
            {
                // Skip processing for toast and loader windows
                if (sender.ToString() == "POSSPRO_Notifications.ToastNotificationWindow" ||
                    sender.ToString() == "DrameTra.Forms.Loaders.Loader")
                {
                    return;
                }
                
                // Handle owner window reactivation
                if (sender is Window closedWindow && closedWindow.Owner != null)
                {
                    Window ownerWindow = closedWindow.Owner;
                    
                    // Use Dispatcher to ensure UI thread execution
                    ownerWindow.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        try
                        {
                            // Ensure owner window is visible and enabled
                            if (!ownerWindow.IsVisible)
                            {
                                ownerWindow.Show();
                            }
                            
                            if (ownerWindow.WindowState == WindowState.Minimized)
                            {
                                ownerWindow.WindowState = WindowState.Normal;
                            }
                            
                            ownerWindow.IsEnabled = true;
                            ownerWindow.Focusable = true;
                            
                            ownerWindow.Activate();
                            ownerWindow.Focus();
                            
                            // Temporarily set to top-most then revert to force top-level display
                            ownerWindow.Topmost = true;
                            ownerWindow.Topmost = false;
                        }
                        catch { }
                    }), System.Windows.Threading.DispatcherPriority.Background);
                }
            }
            catch { }
        }

        /// <summary>
        /// CreateSpecificCulture builds a separate, writable culture from the current name, so the
        /// pattern can be changed. Only the calling thread's CurrentCulture is replaced;
        /// CurrentUICulture and other threads keep the system format.
        /// </summary>
        private static void SetDateCulture()
        {
            // Explicitly override system short date format
            var culture = System.Globalization.CultureInfo.CreateSpecificCulture(
                System.Globalization.CultureInfo.CurrentCulture.Name);

            culture.DateTimeFormat.ShortDatePattern = UIDateTime.DateFormat;
            System.Threading.Thread.CurrentThread.CurrentCulture = culture;
        }

        /// <summary>
        /// Runs on key release. The modifiers must equal Control exactly, so Ctrl+Shift+W does
        /// nothing.
        /// </summary>
        private void WindowsKeyupCustomHandler(object sender, KeyEventArgs e)
        {
            if (e.KeyboardDevice.Modifiers == ModifierKeys.Control)
            {
                if (e.Key == Key.W)
                {
                    (sender as Window).Close();
                    if ((sender as Window).Owner != null)
                    {
                        (sender as Window).Owner.Show();
                        (sender as Window).Owner.Focus();
                    }
                }
            }
        }

        /// <summary>
        /// Handles Button.Click. A button whose Tag text is "TOUCHSCREENBUTTON" leaves popups open.
        /// Any other button, including one with no Tag (which gives an empty string), clears them.
        /// </summary>
        private static void ClearPopups(object sender, RoutedEventArgs e)
        {
            try
            {
                var buttonClick = (sender as Button)?.Tag?.ToString() ?? "";
                if (buttonClick != "TOUCHSCREENBUTTON")
                {
                    UIHelper.ClearAllPopups();
                }
            }
            catch { }
        }

        /// <summary>
        /// This overload is picked by the MouseButtonEventHandler delegate for the window and
        /// scroll viewer registrations. It clears popups unconditionally.
        /// </summary>
        private static void ClearPopups(object sender, MouseButtonEventArgs e)
        {
            try
            {
                UIHelper.ClearAllPopups();
            }
            catch { }
        }

        /// <summary>
        /// The click may land on an inner element of the template, so the code walks up the visual
        /// tree from OriginalSource to find the owning TextBox.
        /// </summary>
        private static void TextboxSelectivelyIgnoreMouseButton(object sender, MouseButtonEventArgs e)
        {
            DependencyObject parent = e.OriginalSource as UIElement;
            while (parent != null && !(parent is TextBox))
                parent = VisualTreeHelper.GetParent(parent);

            if (parent != null)
            {
                var textBox = (TextBox)parent;
                if (!textBox.IsKeyboardFocusWithin)
                {
                    textBox.Focus();
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Shared by the focus and double-click registrations. It acts only when OriginalSource is
        /// the TextBox itself; for any other source the cast yields null and nothing is selected.
        /// </summary>
        private static void TextboxSelectAllText(object sender, RoutedEventArgs e)
        {
            var textBox = e.OriginalSource as TextBox;
            textBox?.SelectAll();
        }

        /// <summary>
        /// This matches the TextBox version: it walks up to the owning PasswordBox and consumes
        /// only the click that gives it focus.
        /// </summary>
        private static void PasswordBoxSelectivelyIgnoreMouseButton(object sender, MouseButtonEventArgs e)
        {
            DependencyObject parent = e.OriginalSource as UIElement;
            while (parent != null && !(parent is PasswordBox))
                parent = VisualTreeHelper.GetParent(parent);

            if (parent != null)
            {
                var passwordBox = (PasswordBox)parent;
                if (!passwordBox.IsKeyboardFocusWithin)
                {
                    passwordBox.Focus();
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// As with text boxes, selection happens only when the PasswordBox is the original source
        /// of the event.
        /// </summary>
        private static void PasswordBoxSelectAllText(object sender, RoutedEventArgs e)
        {
            var passwordBox = e.OriginalSource as PasswordBox;
            passwordBox?.SelectAll();
        }
    }
}
