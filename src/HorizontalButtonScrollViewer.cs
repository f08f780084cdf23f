using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace NationalInstruments.SoftFrontPanel.Controls
{
    /// <summary>
    /// Encapsulates a scroll viewer which would like to take advantage of horizontal arrow buttons on the scroll lines,
    /// and only allow horizontal scrolling with touch and mouse.
    /// </summary>
    public class HorizontalButtonScrollViewer : ScrollViewer
    {
        /// <summary>
        /// Identifies the <see cref="ScrollLeftVisibility"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ScrollLeftVisibilityProperty = DependencyProperty.Register("ScrollLeftVisibility",
                                                                                                              typeof (
                                                                                                                  Visibility),
                                                                                                              typeof (
                                                                                                                  HorizontalButtonScrollViewer
                                                                                                                  ),
                                                                                                              new PropertyMetadata(
                                                                                                                  Visibility
                                                                                                                      .Collapsed
                                                                                                                  ));

        /// <summary>
        /// Identifies the <see cref="ScrollRightVisibility"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ScrollRightVisibilityProperty = DependencyProperty.Register("ScrollRightVisibility",
                                                                                                               typeof (
                                                                                                                   Visibility),
                                                                                                               typeof (
                                                                                                                   HorizontalButtonScrollViewer
                                                                                                                   ),
                                                                                                               new PropertyMetadata(
                                                                                                                   Visibility
                                                                                                                       .Collapsed
                                                                                                                   ));

        /// <summary>
        /// Identifies the <see cref="LeftButtonMargin"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty LeftButtonMarginProperty = DependencyProperty.Register("LeftButtonMargin",
                                                                                                         typeof (Thickness),
                                                                                                         typeof (
                                                                                                             HorizontalButtonScrollViewer
                                                                                                             ),
                                                                                                         new PropertyMetadata(
                                                                                                             new Thickness
                                                                                                             (0)));

        /// <summary>
        /// Identifies the <see cref="RightButtonMargin"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty RightButtonMarginProperty = DependencyProperty.Register("RightButtonMargin",
                                                                                                          typeof (
                                                                                                              Thickness
                                                                                                              ),
                                                                                                          typeof (
                                                                                                              HorizontalButtonScrollViewer
                                                                                                              ),
                                                                                                          new PropertyMetadata(
                                                                                                              new
                                                                                                                  Thickness
                                                                                                                  (0)));

        /// <summary>
        /// Identifies the <see cref="RightButtonOverlayMargin"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty RightButtonOverlayMarginProperty = DependencyProperty.Register("RightButtonOverlayMargin",
                                                                                                                  typeof (
                                                                                                                      Thickness
                                                                                                                      ),
                                                                                                                  typeof (
                                                                                                                      HorizontalButtonScrollViewer
                                                                                                                      ),
                                                                                                                  new PropertyMetadata
                                                                                                                      (
                                                                                                                      new Thickness
                                                                                                                      (0)));

        /// <summary>
        /// Identifies the <see cref="LeftButtonOverlayMargin"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty LeftButtonOverlayMarginProperty = DependencyProperty.Register("LeftButtonOverlayMargin",
                                                                                                                 typeof (
                                                                                                                     Thickness
                                                                                                                     ),
                                                                                                                 typeof (
                                                                                                                     HorizontalButtonScrollViewer
                                                                                                                     ),
                                                                                                                 new PropertyMetadata
                                                                                                                     (
                                                                                                                     new Thickness
                                                                                                                     (0)));

        /// <summary>
        /// Gets or sets the visibility of the scroll left button.
        /// When this visibility is set to <see cref="Visibility.Hidden"/>, its layout position is reserved, but it's not
        /// drawn and doesn't receive interactions.
        /// When its visibility is set to <see cref="Visibility.Collapsed"/>, its layout position is removed, the button
        /// isn't drawn, and it doesn't receive interactions.
        /// </summary>
        public Visibility ScrollLeftVisibility
        {
            get { return (Visibility) GetValue(ScrollLeftVisibilityProperty); }
            set { SetValue(ScrollLeftVisibilityProperty, value); }
        }

        /// <summary>
        /// Gets or sets the visibility of the scroll right button.
        /// When this visibility is set to <see cref="Visibility.Hidden"/>, its layout position is reserved, but it's not
        /// drawn and doesn't receive interactions.
        /// When its visibility is set to <see cref="Visibility.Collapsed"/>, its layout position is removed, the button
        /// isn't drawn, and it doesn't receive interactions.
        /// </summary>
        public Visibility ScrollRightVisibility
        {
            get { return (Visibility) GetValue(ScrollRightVisibilityProperty); }
            set { SetValue(ScrollRightVisibilityProperty, value); }
        }

        /// <summary>
        /// Gets or sets the margin to be applied to the scroll left button.
        /// The layout space is effectively doubled by the addition of these margins, since they're additive rather than
        /// overlapping the content.
        /// </summary>
        public Thickness LeftButtonMargin
        {
            get { return (Thickness) GetValue(LeftButtonMarginProperty); }
            set { SetValue(LeftButtonMarginProperty, value); }
        }

        /// <summary>
        /// Gets or sets the margin to be applied to the scroll right button.
        /// The layout space is effectively doubled by the addition of these margins, since they're additive rather than
        /// overlapping the content.
        /// </summary>
        public Thickness RightButtonMargin
        {
            get { return (Thickness) GetValue(RightButtonMarginProperty); }
            set { SetValue(RightButtonMarginProperty, value); }
        }

        /// <summary>
        /// Gets or sets the margin to be applied to the scroll right button.
        /// This is much like <see cref="RightButtonMargin"/>, but overlaps on top of the scroll content.
        /// </summary>
        public Thickness RightButtonOverlayMargin
        {
            get { return (Thickness) GetValue(RightButtonOverlayMarginProperty); }
            set { SetValue(RightButtonOverlayMarginProperty, value); }
        }

        /// <summary>
        /// Gets or sets the margin to be applied to the scroll left button.
        /// This is much like <see cref="LeftButtonMargin"/>, but overlaps on top of the scroll content.
        /// </summary>
        public Thickness LeftButtonOverlayMargin
        {
            get { return (Thickness) GetValue(LeftButtonOverlayMarginProperty); }
            set { SetValue(LeftButtonOverlayMarginProperty, value); }
        }

        /// <summary>
        /// Invoked when an unhandled <see cref="E:System.Windows.Controls.ScrollViewer.ScrollChanged" /> routed event occurs.
        /// </summary>
        /// <param name="e">The data for the event.</param>
        protected override void OnScrollChanged(ScrollChangedEventArgs e)
        {
            // The left button shows only once content has been scrolled away from its left edge.
            ScrollLeftVisibility = e.HorizontalOffset > 0 ? Visibility.Visible : Visibility.Collapsed;
            // The right button shows while the visible width plus the offset still falls short of
            // the content width, so it disappears when the right end is in view.
            ScrollRightVisibility = e.ViewportWidth + e.HorizontalOffset < e.ExtentWidth
                                        ? Visibility.Visible
                                        : Visibility.Collapsed;
            // Visibility is updated before the base call so handlers of ScrollChanged see buttons
            // that match the new offset.
            base.OnScrollChanged(e);
        }

        /// <summary>
        /// Invoked before an unhandled MouseWheel attached event reaches an element in its route that is derived from
        /// this class.
        /// Implement this method to add class handling for this event.
        /// </summary>
        /// <param name="e">Provides data about the event.</param>
        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            // A wheel event already handled by a child, such as a nested scroller, leaves this
            // viewer's position alone.
            if (e.Handled)
            {
                return;
            }

            // The wheel is turned into horizontal scrolling; wheel up moves left and wheel down
            // moves right, and a zero delta also scrolls right.
            if (e.Delta > 0)
            {
                // Two line steps per notch make each wheel click scroll farther than a single
                // arrow press.
                LineLeft();
                LineLeft();
            }
            else
            {
                LineRight();
                LineRight();
            }
            // The event is marked handled first, so the base handler leaves it alone and does not
            // also scroll vertically.
            e.Handled = true;
            base.OnMouseWheel(e);
        }
    }
}
