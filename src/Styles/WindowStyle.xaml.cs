/*
 * Code-behind for a shared window style. Its minimize, maximize/restore and close buttons find
 * their window through the button's TemplatedParent, so they work only when placed directly in a
 * Window's control template. The StateChanged handler re-applies visibility after each state
 * change. Closing the window named "mainPage" shuts down the whole application, while any other
 * window closes alone.
 */
using PelviRen.UI.Prototype;
using System;
using System.Windows;
using System.Windows.Controls;

namespace PelviRen.Styles
{
    public partial class WindowStyle : ResourceDictionary
    {
        public WindowStyle()
        {
            InitializeComponent();
        }

        private void OnMinimizeButtonClick(object sender, RoutedEventArgs e)
        {
            var button = (Button)sender;
            // If the button's templated parent is not a Window, this cast throws
            // InvalidCastException; a null parent instead leads to a NullReferenceException on the
            // next line.
            var window = (Window)button.TemplatedParent;
            window.WindowState = WindowState.Minimized;

        }

        private void OnMaximizeRestoreButtonClick(object sender, RoutedEventArgs e)
        {
            var button = (Button)sender;
            var window = (Window)button.TemplatedParent;
            if (window.WindowState == WindowState.Maximized)
            {
                window.WindowState = WindowState.Normal;
            }
            else
            {
                window.WindowState = WindowState.Maximized;
            }
        }

        private void OnCloseButtonClick(object sender, RoutedEventArgs e)
        {
            var button = (Button)sender;
            var window = (Window)button.TemplatedParent;

            // The name test is an exact, case-sensitive match, so any other window, including an
            // unnamed one, only closes itself.
            if (window.Name == "mainPage")
            { Application.Current.Shutdown(); }
            else
            { window.Close(); }

        }

        /// <summary>
        /// Collapsing then showing again forces a visibility change in both directions; the final
        /// state is always Visible, so a restored or minimized window stays on screen and taskbar.
        /// </summary>
        private void Window_StateChanged(object sender, EventArgs e)
        {
            var window = (Window)sender;

            if (window.WindowState == WindowState.Maximized)
            {
                window.Visibility = Visibility.Collapsed;
                window.Visibility = Visibility.Visible;
            }
            else
            {
                window.Visibility = Visibility.Collapsed;
                window.Visibility = Visibility.Visible;
            }
        }
    }
}
