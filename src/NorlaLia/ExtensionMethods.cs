using System;
using System.Windows;
using System.Windows.Threading;

namespace NorlaLia
{
    public static class ExtensionMethods
    {

        // We need an empty delegate to call with the Dispatcher. This is a double negative and means
        // "Do Nothing"
        private static Action EmptyDelegate = delegate() { };

        /// <summary>
        /// Invoking an empty delegate at Render priority makes the dispatcher finish pending work
        /// at that priority or higher, so the element redraws during a long operation on the UI
        /// thread.
        /// </summary>
        public static void Refresh(this UIElement uiElement)
        {
            uiElement.Dispatcher.Invoke(DispatcherPriority.Render, EmptyDelegate);
        }
    }
}
