using System.Windows;

namespace PelveNex
{
    /// <summary>
    /// Switches a window between its normal state and borderless fullscreen.
    /// </summary>
    public class WinState
    {
        public bool isMaximized;
        private WindowStyle _style;
        private WindowState _state;

        public void Maximize(Window window)
        {
            _style = window.WindowStyle;
            _state = window.WindowState;
            // Leaving Maximized first lets the borderless window cover the taskbar too.
            window.WindowState = WindowState.Normal;
            window.WindowStyle = WindowStyle.None;
            window.WindowState = WindowState.Maximized;
            isMaximized = true;
        }

        public void Restore(Window window)
        {
            window.WindowStyle = _style;
            window.WindowState = _state;
            isMaximized = false;
        }
    }
}
