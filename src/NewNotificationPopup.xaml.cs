/*
 * Shows a notification whose title and description are held in two string dependency properties,
 * and collapses itself when an animation completes with its border nearly transparent.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace NationalInstruments.SoftFrontPanel.Controls
{
	/// <summary>
	/// Interaction logic for NewNotificationPopup.xaml
	/// </summary>
	public partial class NewNotificationPopup : UserControl
	{
        public static readonly DependencyProperty DescriptionProperty = DependencyProperty.Register("Description", typeof(string), typeof(NewNotificationPopup), new PropertyMetadata(null));
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(string), typeof(NewNotificationPopup), new PropertyMetadata(null));

        public NewNotificationPopup(string title, string description)
        {
            InitializeComponent();
            // Setting DataContext to the control itself lets bindings without an explicit source
            // resolve Title and Description on this instance.
            DataContext = this;
            Title = title;
            Description = description; 
        }

        public string Description
        {
            get { return (string)GetValue(DescriptionProperty); }
            set { SetValue(DescriptionProperty, value); }
        }

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        private void OnTimelineCompleted(object sender, EventArgs e)
        {
            // Only a timeline that ends with opacity below 0.2 collapses the control; one ending
            // at, say, 1.0 leaves it visible.
            if (NewNotificationPopupBorder.Opacity < 0.2)
            {
                Visibility = Visibility.Collapsed;
            }
        }
    }
}
