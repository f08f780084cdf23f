/*
 * Shows a settings view either in a popup placed below (or, failing that, above) this control, or
 * in a separate owned SettingsWindow that the user pops out with a button or by dragging the
 * popup's drag area. The single SettingsView element is moved between the popup's content
 * presenter and the window's content, and while it moves the popup shows a VisualBrush snapshot
 * until the window first renders. Together, settingsPopup.IsOpen and a non-null settingsWindow
 * define the open state, and the toggle button mirrors that state through UpdateToggleState.
 * OnApplyTemplate has to run before the public methods, because they use the template parts it
 * looks up. The views close on Escape in the parent window (popup only), when Tag becomes false,
 * and, if CloseOnEnterMonitorMode is set, when the monitor mode changes to anything other than
 * Control.
 */
using NationalInstruments.SoftFrontPanel.Controls;
using NationalInstruments.SoftFrontPanel.Model;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Runtime.InteropServices;
using AncoreControls = NationalInstruments.Controls;

namespace NationalInstruments.SoftFrontPanel.Controls
{
    /// <summary>
    /// OnApplyTemplate uses every part except the decorator without a null check, so a template
    /// missing one of them fails there; the decorator is only used when the popped-out window
    /// closes.
    /// </summary>
    [TemplatePart(Name = settingsPopupTemplatePartName, Type = typeof(Popup))]
    [TemplatePart(Name = popoutSettingsButtonTemplatePartName, Type = typeof(ButtonBase))]
    [TemplatePart(Name = popupContentPresenterPartName, Type = typeof(ContentPresenter))]
    [TemplatePart(Name = settingsButtonTemplatePartName, Type = typeof(ToggleButton))]
    [TemplatePart(Name = settingsButtonDecoratorTemplatePartName, Type = typeof(Decorator))]
    [TemplatePart(Name = dragAreaTemplatePartName, Type = typeof(FrameworkElement))]
    [TemplatePart(Name = closeSettingsButtonTemplatePartName, Type = typeof(ButtonBase))]
    public class SettingsAreaControl : ContentControl
    {
        /// <summary>
        /// Identifies the <see cref="SettingsButtonVisibility"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SettingsButtonVisibilityProperty =
            DependencyProperty.Register(nameof(SettingsButtonVisibility), typeof(Visibility),
                typeof(SettingsAreaControl), new PropertyMetadata(Visibility.Visible));

        /// <summary>
        /// Identifies the <see cref="SettingsTitle"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SettingsTitleProperty =
            DependencyProperty.Register(nameof(SettingsTitle), typeof(string), typeof(SettingsAreaControl),
                new PropertyMetadata(null));

        /// <summary>
        /// Identifies the <see cref="SettingsView"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SettingsViewProperty =
            DependencyProperty.Register(nameof(SettingsView), typeof(Control), typeof(SettingsAreaControl),
                new PropertyMetadata(null));

        /// <summary>
        /// These names must match the TemplatePart attributes and the names used in the control
        /// template.
        /// </summary>
        private const string settingsPopupTemplatePartName = "PART_SettingsPopup";
        private const string popoutSettingsButtonTemplatePartName = "PART_PopoutSettingsButton";
        private const string popupContentPresenterPartName = "PART_PopupContentPresenter";
        private const string settingsButtonTemplatePartName = "PART_SettingsButton";
        private const string settingsButtonDecoratorTemplatePartName = "PART_SettingsButtonDecorator";
        private const string dragAreaTemplatePartName = "PART_DragArea";
        private const string closeSettingsButtonTemplatePartName = "PART_CloseSettingsButton";

        private ToggleButton settingsButton;
        private Popup settingsPopup;
        private ButtonBase popoutSettingsWindowButton;
        private ButtonBase closeSettingsWindowButton;
        private ContentPresenter popupContentPresenter;
        /// <summary>
        /// Non-null only from the popout click until OnSettingsWindowClosed, and every open/close
        /// decision checks it.
        /// </summary>
        private SettingsWindow settingsWindow;
        /// <summary>
        /// Found again on every template application; it becomes the popped-out window's owner and
        /// supplies the Escape key handling.
        /// </summary>
        private Window parentWindow;
        private Decorator settingsButtonDecorator;
        private FrameworkElement dragArea;
        /// <summary>
        /// Last mouse position in this control's coordinates, so each move adds only the change
        /// since the previous event.
        /// </summary>
        private Point currentDragPoint;
        /// <summary>
        /// Set by a press on the drag area and cleared on mouse up; mouse moves do nothing while it
        /// is false.
        /// </summary>
        private bool mouseDownOverPopup;
        /// <summary>
        /// Lets a repeated template application detach handlers from the previous parent window and
        /// popout button.
        /// </summary>
        private bool controlHasBeenInitialized;

        /// <summary>
        /// Initializes a new instance of the <see cref="SettingsAreaControl"/> class.
        /// </summary>
        public SettingsAreaControl()
        {
            // Tag has no change event of its own, so its property descriptor is used to observe
            // it.
            var descriptor = DependencyPropertyDescriptor.FromProperty(FrameworkElement.TagProperty, FrameworkElement.TagProperty.OwnerType);
            if (descriptor != null)
            {
                // The handler is added on each Loaded and removed on each Unloaded, so it is
                // attached only while the control is in a loaded tree.
                Loaded += (sender, e) => descriptor.AddValueChanged(this, OnTagChanged);
                Unloaded += (sender, e) => descriptor.RemoveValueChanged(this, OnTagChanged);
            }
        }

        /// <summary>
        /// Sets the keyboard focus to the specified window.
        /// </summary>
        /// <returns>The return value is the window handle that previously had the keyboard focus.</returns>
        [DllImport("User32.dll", EntryPoint = "SetFocus")]
        public static extern IntPtr SetFocus(IntPtr hWnd);

        /// <summary>
        /// Occurs when the settings views are closed.
        /// </summary>
        public event EventHandler SettingsClosed;

        /// <summary>
        /// Occurs when the settings views are opened.
        /// </summary>
        public event EventHandler SettingsOpened;

        /// <summary>
        /// Gets or sets the visibility of the settings button.
        /// </summary>
        public Visibility SettingsButtonVisibility
        {
            get
            {
                return (Visibility)GetValue(SettingsButtonVisibilityProperty);
            }

            set
            {
                SetValue(SettingsButtonVisibilityProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the settings view.
        /// </summary>
        public Control SettingsView
        {
            get
            {
                return (Control)GetValue(SettingsViewProperty);
            }

            set
            {
                SetValue(SettingsViewProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the Settings title.
        /// </summary>
        public string SettingsTitle
        {
            get
            {
                return (string)GetValue(SettingsTitleProperty);
            }

            set
            {
                SetValue(SettingsTitleProperty, value);
            }
        }

        /// <summary>
        /// Gets a value indicating whether the settings view is open.
        /// </summary>
        public bool SettingsAreOpen
        {
            get
            {
                // Depends on the popup part, so it can be read only after OnApplyTemplate has run.
                return settingsPopup.IsOpen || settingsWindow != null;
            }
        }

        /// <summary>
        /// Gets or sets the name for analytics.
        /// </summary>
        public string NameForAnalytics { get; set; }

        /// <summary>
        /// Read only by MonitorModeChanged, which closes both views when this is true and the mode
        /// is not Control.
        /// </summary>
        public bool CloseOnEnterMonitorMode { get; set; }

        /// <summary>
        /// Divides each coordinate by the factor Display returns for that axis; with a factor of
        /// 1.5, the screen point (300, 150) becomes (200, 100).
        /// </summary>
        public static Point ConvertScreenPointToWpfPoint(Point screenPoint)
        {
            var xFactor = Display.GetXDpiFactor();
            var yFactor = Display.GetYDpiFactor();
            var wpfPoint = new Point(screenPoint.X / xFactor, screenPoint.Y / yFactor);
            return wpfPoint;
        }

        /// <summary>
        ///     Invoked whenever application code or internal processes
        ///     (such as a rebuilding layout pass) call <see cref="FrameworkElement.ApplyTemplate"/>.
        ///     In simplest terms, this means the method is called just
        ///     before a UI element displays in an application.
        /// </summary>
        public override void OnApplyTemplate()
        {
            // At design time no parts are looked up and no handlers are attached.
            var inDesignMode = DesignerProperties.GetIsInDesignMode(new DependencyObject());
            if (inDesignMode)
            {
                return;
            }

            // On a re-application, detach from the old popout button and parent window and close
            // any popped-out window before the new parts replace them.
            if (controlHasBeenInitialized)
            {
                popoutSettingsWindowButton.Click -= OnPopoutSettingsWindowButtonClick;
                parentWindow.PreviewKeyDown -= OnParentWindowPreviewKeyDown;
                if (settingsWindow != null)
                {
                    settingsWindow.Close();
                }
            }

            parentWindow = this.GetParentWindow();

            settingsButtonDecorator = GetTemplateChild(settingsButtonDecoratorTemplatePartName) as Decorator;

            settingsButton = GetTemplateChild(settingsButtonTemplatePartName) as ToggleButton;
            settingsPopup = GetTemplateChild(settingsPopupTemplatePartName) as Popup;
            dragArea = GetTemplateChild(dragAreaTemplatePartName) as FrameworkElement;
            popoutSettingsWindowButton = GetTemplateChild(popoutSettingsButtonTemplatePartName) as ButtonBase;
            closeSettingsWindowButton = GetTemplateChild(closeSettingsButtonTemplatePartName) as ButtonBase;
            popupContentPresenter = GetTemplateChild(popupContentPresenterPartName) as ContentPresenter;

            settingsButton.Click += OnSettingsButtonClicked;
            settingsPopup.Opened += OnSettingsPopupOpened;
            settingsPopup.Closed += OnSettingsPopupClosed;
            // Custom placement lets PlacePopup pick below or above this control.
            settingsPopup.Placement = PlacementMode.Custom;
            settingsPopup.CustomPopupPlacementCallback = PlacePopup;
            // A second Closed handler resets StaysOpen, which the drag sets to true while popping
            // out.
            settingsPopup.Closed += UpdatePopupStaysOpenToFalse;
            // A press starts a drag only on the drag area, but move and release are handled on the
            // whole control, where the mouse is captured once the window pops out.
            dragArea.MouseLeftButtonDown += OnPopupMouseDown;
            MouseMove += OnPopupMouseMove;
            MouseLeftButtonUp += OnPopupMouseUp;
            popoutSettingsWindowButton.Click += OnPopoutSettingsWindowButtonClick;
            closeSettingsWindowButton.Click += OnCloseSettingsWindowButtonClick;
            parentWindow.PreviewKeyDown += OnParentWindowPreviewKeyDown;

            // Moves SettingsView into the popup presenter, where it stays until a popout.
            SetPopupContent();

            controlHasBeenInitialized = true;
        }

        /// <summary>
        /// Sets the window size for the settings view.
        /// </summary>
        /// <param name="height">The height.</param>
        /// <param name="width">The width.</param>
        public void SetWindowSize(double height, double width)
        {
            // Ignored unless a popped-out window exists and a view is set.
            if (settingsWindow != null && SettingsView != null)
            {
                settingsWindow.Height = height;
                settingsWindow.Width = width;
            }
        }

        /// <summary>
        /// Show the settings views.
        /// </summary>
        public void ShowSettings()
        {
            // If the view is already popped out, bring that window forward instead of also opening
            // the popup.
            if (settingsWindow != null)
            {
                settingsWindow.Activate();
                return;
            }

            if (!settingsPopup.IsOpen)
            {
                settingsPopup.IsOpen = true;
                // Gives the popup's own native window keyboard focus, so keys reach the settings
                // view rather than the parent window.
                SetFocusToPopup();
            }
        }

        /// <summary>
        /// Closes the window.
        /// </summary>
        public void CloseWindow()
        {
            if (settingsWindow != null)
            {
                settingsWindow.Close();
            }
        }

        /// <summary>
        /// Close the settings views.
        /// </summary>
        public void CloseSettingsViews()
        {
            // Closes the popup, then closes the window through OnCloseButtonClick, so a
            // SettingsWindow OnCloseOverride handler runs instead of Close when one is set.
            settingsPopup.IsOpen = false;
            if (settingsWindow != null)
            {
                settingsWindow.OnCloseButtonClick(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Called only right after IsOpen is set to true, when the popup child is hosted in its own
        /// HwndSource whose handle can receive native focus.
        /// </summary>
        private static IntPtr GetWindowHandle(Popup popup)
        {
            var source = (HwndSource)PresentationSource.FromVisual(popup.Child);
            return source.Handle;
        }

        private void UpdatePopupStaysOpenToFalse(object sender, EventArgs e)
        {
            // With StaysOpen back to false, the next popup closes on a click outside it.
            settingsPopup.StaysOpen = false;
        }

        private void OnPopupMouseDown(object sender, MouseButtonEventArgs e)
        {
            mouseDownOverPopup = true;
            // The press position is stored relative to this control, the same frame the move
            // handler measures in.
            currentDragPoint = e.GetPosition(this);
        }

        /// <summary>
        /// A drag first pops the view out, then moves the new window. Once the popup is open, a
        /// move of more than 4 units creates the window and falls through to move it by the same
        /// delta. While the popup is still open after that, StaysOpen is true and the else branch
        /// returns, so the window follows the mouse only after OnSettingsWindowContentRendered has
        /// closed the popup.
        /// </summary>
        private void OnPopupMouseMove(object sender, MouseEventArgs e)
        {
            if (mouseDownOverPopup == false)
            {
                return;
            }

            var point = e.GetPosition(this);
            var deltaVector = point - currentDragPoint;

            if (settingsPopup.IsOpen)
            {
                // Example: a delta of (3, 3) has length about 4.24 and pops out; (2, 2) has length
                // about 2.83 and does not.
                if (deltaVector.Length > 4.0 && !settingsPopup.StaysOpen)
                {
                    // A popup button can only capture the mouse when it is created with StaysOpen = true as otherwise it
                    // automatically releases the MouseCapture at the close of the popup control
                    mouseDownOverPopup = false;
                    settingsPopup.StaysOpen = true;
                    // Capture on this control keeps move and release events arriving while the
                    // pointer is over the new window.
                    CaptureMouse();
                    OnPopoutSettingsWindowButtonClick(sender, e);
                }
                else
                {
                    return;
                }
            }

            if (settingsWindow == null)
            {
                return;
            }

            // The window moves by the delta while this control stays put, so resetting
            // currentDragPoint afterwards keeps every delta incremental.
            settingsWindow.Left += deltaVector.X;
            settingsWindow.Top += deltaVector.Y;
            // Re-arms the drag that the popout step cleared, so later moves keep dragging the
            // window.
            mouseDownOverPopup = true;
            currentDragPoint = point;
        }

        private void OnPopupMouseUp(object sender, MouseButtonEventArgs e)
        {
            // The handler is attached to this control, so sender is this control and the capture
            // taken during the drag is released here.
            settingsPopup.StaysOpen = false;
            mouseDownOverPopup = false;
            FrameworkElement popup = sender as FrameworkElement;
            if (popup.IsMouseCaptured)
            {
                popup.ReleaseMouseCapture();
            }
        }

        private void UpdateToggleState()
        {
            // Checked while either view is open, whatever the button's own click did to IsChecked.
            settingsButton.IsChecked = settingsWindow != null || settingsPopup.IsOpen;
        }

        /// <summary>
        /// A click while the window is open closes it and is marked handled. Otherwise the popup
        /// opens only if the click checked the toggle. The button is not hit-testable while the
        /// popup is open, so an uncheck is corrected by UpdateToggleState from the actual state.
        /// </summary>
        private void OnSettingsButtonClicked(object sender, RoutedEventArgs e)
        {
            if (settingsWindow != null)
            {
                settingsWindow.Close();
                e.Handled = true;
                return;
            }

            if (settingsButton.IsChecked == true)
            {
                settingsPopup.IsOpen = true;
                SetFocusToPopup();
            }
        }

        private void SetFocusToPopup()
        {
            var popupHandle = GetWindowHandle(settingsPopup);
            SetFocus(popupHandle);
        }

        private CustomPopupPlacement[] PlacePopup(Size popupSize, Size targetSize, Point offset)
        {
            // WPF tries these in order: first below the target at an offset of its height, then
            // above it at minus the popup's height; a target 30 tall and a popup 200 tall give (0,
            // 30) and (0, -200).
            return new[]
            {
                new CustomPopupPlacement(
                    new Point(0, targetSize.Height),
                    PopupPrimaryAxis.Vertical),

                new CustomPopupPlacement(
                    new Point(0, -popupSize.Height),
                    PopupPrimaryAxis.Vertical)
            };
        }

        private void OnSettingsPopupClosed(object sender, EventArgs e)
        {
            // Pairs with the registration in OnSettingsPopupOpened on the same popup object.
            UnregisterMonitorModeChangedObserver(settingsPopup);
            // When the popup closes because of a popout, the window is already set, so
            // SettingsClosed is not raised for that handover.
            if (settingsWindow == null && SettingsClosed != null)
            {
                SettingsClosed(this, EventArgs.Empty);
            }

            // Hit testing on the button resumes here after being turned off while the popup was
            // open.
            settingsButton.IsHitTestVisible = true;
            UpdateToggleState();
        }

        private void OnSettingsPopupOpened(object sender, EventArgs e)
        {
            // Each popup opening starts the view's scroll viewers back at their start.
            ScrollChildrenScrollViewersToHome();
            RegisterMonitorModeChangedObserver(settingsPopup);

            if (SettingsOpened != null)
            {
                SettingsOpened(this, EventArgs.Empty);
            }

            // While the popup is open the button ignores the mouse, so a click on it counts as
            // outside the popup and closes it rather than toggling it again.
            settingsButton.IsHitTestVisible = false;
            UpdateToggleState();
        }

        private void OnParentWindowPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Escape closes only the popup; a popped-out window is left open.
            if (e.Key == Key.Escape && settingsPopup.IsOpen)
            {
                settingsPopup.IsOpen = false;
            }
        }

        private void OnPopoutSettingsWindowButtonClick(object sender, RoutedEventArgs routedEventArgs)
        {
            SfpAnalytics.Instance.PoppedOutSettingsWindow(NameForAnalytics);
            // The window binds its monitor mode to this control, so the observer registered next
            // sees this control's mode changes.
            settingsWindow = new SettingsWindow(this);
            RegisterMonitorModeChangedObserver(settingsWindow);
            var settingsViewCanvas = settingsPopup.Child as FrameworkElement;
            // The popup child's top-left corner on screen becomes the window's start position
            // after the DPI conversion, so the window appears where the popup content was.
            var pointInScreenAndXaml = settingsViewCanvas.PointToScreen(new Point(0, 0));
            var wpfPoint = ConvertScreenPointToWpfPoint(pointInScreenAndXaml);

            //when the system theme is windows aero the sliders have a transparent background
            //and the watermark blocks visibility of the slider beneath the popup. 
            //contentrendered handler detects if the popup changes. Video capture shows us that moving the 
            //settings window container from the child canvas to a window results in a few frames of transparency 
            //so we note the popup's animation state, set the initial render without animation, and restore the 
            //original animation state.            
            if (SettingsView.Background == null)
            {
                SettingsView.Background = Brushes.Transparent;
            }

            // SettingsView can have only one parent, so replacing the presenter content with a
            // VisualBrush snapshot releases it before it becomes the window content, and the popup
            // keeps the same picture and size until it closes.
            popupContentPresenter.Content = new Rectangle
            {
                Fill = new VisualBrush
                {
                    Visual = SettingsView,
                    Stretch = Stretch.None,
                },
                MinWidth = SettingsView.ActualWidth,
                MinHeight = SettingsView.ActualHeight
            };
            settingsWindow.Content = SettingsView;

            // Manual startup is needed for Left and Top to be used.
            settingsWindow.WindowStartupLocation = WindowStartupLocation.Manual;
            settingsWindow.Left = wpfPoint.X;
            settingsWindow.Top = wpfPoint.Y;
            if (SettingsTitle != null)
            {
                settingsWindow.Title = SettingsTitle;
            }

            // The popup is closed only after the window has first rendered; see
            // OnSettingsWindowContentRendered.
            settingsWindow.ContentRendered += OnSettingsWindowContentRendered;
            settingsWindow.Closed += OnSettingsWindowClosed;
            settingsWindow.SizeToContent = SizeToContent.WidthAndHeight;
            // Owned by the parent window, so it stays in front of it.
            settingsWindow.Owner = parentWindow;
            settingsWindow.Show();
        }

        private void OnCloseSettingsWindowButtonClick(object sender, RoutedEventArgs e)
        {
            // The template close button hides only the popup.
            settingsPopup.IsOpen = false;
        }

        private void OnSettingsWindowContentRendered(object sender, EventArgs e)
        {
            // A one-shot handler: it detaches itself so later renders do not touch the popup.
            settingsWindow.ContentRendered -= OnSettingsWindowContentRendered;
            if (settingsPopup.IsOpen)
            {
                var previousPopupAnimation = settingsPopup.PopupAnimation;
                // Closing without animation removes the popup at once, and the saved animation is
                // then restored for later openings.
                settingsPopup.PopupAnimation = PopupAnimation.None;
                settingsPopup.IsOpen = false;
                settingsPopup.PopupAnimation = previousPopupAnimation;
            }
        }

        private void OnSettingsWindowClosed(object sender, EventArgs e)
        {
            // Pairs with the registration made when the window was created.
            UnregisterMonitorModeChangedObserver(settingsWindow);
            // Releases SettingsView from the window, and the field is cleared before
            // SetPopupContent so the view returns to the popup presenter.
            settingsWindow.Content = null;
            settingsWindow = null;
            SetPopupContent();

            settingsButtonDecorator.Visibility = Visibility.Visible;
            // Raised even though the popup is closed, because the popup's own Closed handler
            // skipped it while the window existed.
            if (SettingsClosed != null)
            {
                SettingsClosed(this, EventArgs.Empty);
            }

            UpdateToggleState();
        }

        private void SetPopupContent()
        {
            // A view placed in a Panel is removed from it first, because an element cannot be
            // added under a second parent.
            if (SettingsView != null && SettingsView.Parent is Panel)
            {
                var settingsViewParentPanel = (Panel)SettingsView.Parent;
                settingsViewParentPanel.Children.Remove(SettingsView);
            }

            if (settingsWindow != null)
            {
                settingsWindow.Content = null;
            }

            // With no view set, the presenter keeps its current content.
            if (SettingsView != null)
            {
                popupContentPresenter.Content = SettingsView;
                // Grid.Row 1 takes effect only where SettingsView is laid out as a direct child of
                // a Grid.
                Grid.SetRow(SettingsView, 1);
            }
        }

        private void ScrollChildrenScrollViewersToHome()
        {
            // Every ScrollViewer found below SettingsView is scrolled to its start.
            var scrollViewers = SettingsView.FindAllChildrenOfType<ScrollViewer>();
            foreach (var scrollViewer in scrollViewers)
            {
                scrollViewer.ScrollToHome();
            }
        }

        private void RegisterMonitorModeChangedObserver(object observer)
        {
            // The attached MonitorMode property is looked up for the Window type, and the observer
            // may be the popup or the window; the same observer and handler must be passed to the
            // unregister call.
            var monitorModeDescriptor = DependencyPropertyDescriptor.FromProperty(InstrumentModeBehavior.MonitorModeProperty, typeof(Window));
            monitorModeDescriptor.AddValueChanged(observer, MonitorModeChanged);
        }

        private void UnregisterMonitorModeChangedObserver(object observer)
        {
            var monitorModeDescriptor = DependencyPropertyDescriptor.FromProperty(InstrumentModeBehavior.MonitorModeProperty, typeof(Window));
            monitorModeDescriptor.RemoveValueChanged(observer, MonitorModeChanged);
        }

        private void MonitorModeChanged(object sender, EventArgs e)
        {
            // Reads this control's own mode rather than the sender's, and closes only when the
            // option is on and the mode is not Control.
            if (CloseOnEnterMonitorMode == false || InstrumentModeBehavior.GetMonitorMode(this) == MonitorMode.Control)
            {
                return;
            }

            CloseSettingsViews();
        }

        private void OnTagChanged(object sender, EventArgs e)
        {
            // Only a boxed false closes the views; null, true and non-Boolean tags are ignored.
            if (this.Tag is Boolean && (Boolean)this.Tag == false)
            {
                CloseSettingsViews();
            }
        }
    }
}
