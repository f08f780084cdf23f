/*
 * Relays clicks from notification action buttons: it first raises ActionButtonClick, then runs the
 * Action stored in the clicked element's Tag.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace NationalInstruments.SoftFrontPanel.Controls
{
    /// <summary>
    /// Interaction logic for NotificationsPopupContent.xaml
    /// </summary>
    public sealed partial class NotificationsPopupContent : UserControl
    {
        public NotificationsPopupContent()
        {
            InitializeComponent();
        }

        public event EventHandler<RoutedEventArgs> ActionButtonClick;

        private void OnNotificationActionButtonClick(object sender, RoutedEventArgs e)
        {
            ActionButtonClick.Invoke(sender, e);

            var button = (FrameworkElement)sender;
            // Each clicking element must carry an Action in Tag; any other value fails this cast.
            var clickAction = (Action)button.Tag;
            clickAction.Invoke();
        }
    }
}
