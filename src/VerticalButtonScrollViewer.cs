using System.Windows;
using System.Windows.Controls;

namespace NationalInstruments.SoftFrontPanel.Controls
{
    /// <summary>
    /// ScrollViewer with buttons to indicate more content up or down.
    /// </summary>
    public class VerticalButtonScrollViewer : ScrollViewer
    {
        /// <summary>
        /// Backing property for ScrollUpVisibility.
        /// </summary>
        public static readonly DependencyProperty ScrollUpVisibilityProperty = DependencyProperty.Register("ScrollUpVisibility", typeof(Visibility), typeof(VerticalButtonScrollViewer),
            new PropertyMetadata(Visibility.Collapsed));

        /// <summary>
        /// Backing property for ScrollDownVisibility.
        /// </summary>
        public static readonly DependencyProperty ScrollDownVisibilityProperty = DependencyProperty.Register("ScrollDownVisibility", typeof(Visibility), typeof(VerticalButtonScrollViewer),
            new PropertyMetadata(Visibility.Collapsed));

        /// <summary>
        /// Backing property for UpButtonMargin.
        /// </summary>
        public static readonly DependencyProperty UpButtonMarginProperty = DependencyProperty.Register(
            "UpButtonMargin", typeof(Thickness), typeof(VerticalButtonScrollViewer), new PropertyMetadata(new Thickness(0)));

        /// <summary>
        /// Backing property for DownButtonMargin.
        /// </summary>
        public static readonly DependencyProperty DownButtonMarginProperty = DependencyProperty.Register(
            "DownButtonMargin", typeof(Thickness), typeof(VerticalButtonScrollViewer), new PropertyMetadata(new Thickness(0)));

        /// <summary>
        /// Visibility of the up scroll button.
        /// </summary>
        public Visibility ScrollUpVisibility
        {
            // Both visibilities default to Collapsed, so the buttons stay hidden until the first
            // scroll change sets them.
            get { return (Visibility) GetValue(ScrollUpVisibilityProperty); }
            set { SetValue(ScrollUpVisibilityProperty, value); }
        }

        /// <summary>
        /// Visibility fo the down scroll button.
        /// </summary>
        public Visibility ScrollDownVisibility
        {
            get { return (Visibility) GetValue(ScrollDownVisibilityProperty); }
            set { SetValue(ScrollDownVisibilityProperty, value); }
        }

        /// <summary>
        /// Margin of the scroll up button.
        /// </summary>
        public Thickness UpButtonMargin
        {
            // The margins default to zero thickness.
            get { return (Thickness) GetValue(UpButtonMarginProperty); }
            set { SetValue(UpButtonMarginProperty, value); }
        }

        /// <summary>
        /// Margin of the scroll down button.
        /// </summary>
        public Thickness DownButtonMargin
        {
            get { return (Thickness) GetValue(DownButtonMarginProperty); }
            set { SetValue(DownButtonMarginProperty, value); }
        }

        /// <summary>
        /// Update scroll buttons based on new scroll values.
        /// </summary>
        /// <param name="e">scroll changed event arguments.</param>
        protected override void OnScrollChanged(ScrollChangedEventArgs e)
        {
            // The up button shows only once the content has moved away from the top, because an
            // offset of zero means nothing is hidden above.
            ScrollUpVisibility = e.VerticalOffset > 0 ? Visibility.Visible : Visibility.Collapsed;

            // The down button shows while the bottom of the viewport is above the end of the
            // content. For example, with viewport height 200, offset 50 and extent 300 the visible
            // area ends at 250, so the button stays visible.
            ScrollDownVisibility = e.ViewportHeight + e.VerticalOffset < e.ExtentHeight ? Visibility.Visible : Visibility.Collapsed;

            // The base handler runs after both visibilities are set, so anything it raises already
            // sees the updated button state.
            base.OnScrollChanged(e);
        }
    }
}
