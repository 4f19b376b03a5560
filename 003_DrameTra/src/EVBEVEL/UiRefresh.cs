/*
 * Extension method that blocks until the element's dispatcher has processed queued work at Render
 * priority and above.
 */
using System;
using System.Windows;
using System.Windows.Threading;

namespace EVBEVEL
{
    public static class UiRefresh
    {
        private static readonly Action EmptyDelegate = delegate { };

        public static void Refresh(this UIElement uiElement)
        {
            uiElement.Dispatcher.Invoke(DispatcherPriority.Render, EmptyDelegate);
        }
    }
}
