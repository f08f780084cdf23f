/*
 * A WPF base window that, once loaded, applies the application's shared window style and builds
 * its own minimize, maximize, restore and close buttons. The Loaded handler creates the
 * SystemButtons instance, publishes it through a dependency property so the style can bind to it,
 * and wires each click to a WindowState change. StateChanged then swaps the maximize and restore
 * buttons. Closing through the button also shuts down the whole application.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace NationalInstruments.SoftFrontPanel.Controls
{
    public abstract class ApplicationWindow : Window
    {
        public static readonly DependencyProperty ApplicationBarProperty =
            DependencyProperty.Register("ApplicationBar", typeof(Panel), typeof(ApplicationWindow), new PropertyMetadata(null));

        public static readonly DependencyProperty SystemButtonsProperty =
            DependencyProperty.Register("SystemButtons", typeof(SystemButtons), typeof(ApplicationWindow), new PropertyMetadata(null));

        public Panel ApplicationBar
        {
            get { return (Panel)GetValue(ApplicationBarProperty); }
            set { SetValue(ApplicationBarProperty, value); }
        }

        public SystemButtons SystemButtons
        {
            get { return (SystemButtons)GetValue(SystemButtonsProperty); }
            set { SetValue(SystemButtonsProperty, value); }
        }

        public ApplicationWindow()
        {
            // Styling and button creation wait until Loaded, so SystemButtons is null before the
            // window loads.
            Loaded += OnWindowLoaded;
        }

        public static void ShutdownApp()
        {
            // Application.Current is null when no WPF Application object hosts the window, so
            // shutdown is skipped then.
            if (Application.Current != null)
            {
                Application.Current.Shutdown();
            }
        }

        private void OnWindowLoaded(object sender, RoutedEventArgs e)
        {
            SetWindowStyling();
        }

        private void SetWindowStyling()
        {
            // FindResource throws if no resource named "ApplicationWindowStyle" can be found.
            Style = (Style)Application.Current.FindResource("ApplicationWindowStyle");

            var systemButtons = new SystemButtons();

            systemButtons.ClickMinimize += OnClickMinimize;
            systemButtons.ClickMaximize += OnClickMaximize;
            systemButtons.ClickRestore += OnClickRestore;
            systemButtons.ClickClose += OnClickClose;

            SystemButtons = systemButtons;

            // StateChanged is subscribed only after SystemButtons is assigned, so OnStateChanged
            // can use it without a null check.
            StateChanged += OnStateChanged;
        }

        private void OnStateChanged(object sender, EventArgs e)
        {
            // Both Normal and Minimized take the else branch, which shows Maximize and hides
            // Restore.
            if (WindowState == WindowState.Maximized)
            {
                SystemButtons.MaximizeVisibility = Visibility.Collapsed;
                SystemButtons.RestoreVisibility = Visibility.Visible;
            }
            else 
            {
                SystemButtons.MaximizeVisibility = Visibility.Visible;
                SystemButtons.RestoreVisibility = Visibility.Collapsed;
            }
        }

        private void OnClickClose(object sender, RoutedEventArgs e)
        {
            Close();
            // Closing through the button ends the application, not just this window.
            ShutdownApp();
        }

        private void OnClickRestore(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Normal;
        }

        private void OnClickMaximize(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Maximized;
        }

        private void OnClickMinimize(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }
    }
}
