namespace NationalInstruments.SoftFrontPanel.Controls
{
    #region using directives

    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Threading;
    using NationalInstruments.Controls;

    #endregion

    /// <summary>
    /// Creates a handle which can be dragged around the display
    /// </summary>
    ///
    [TemplatePart(Name = PartLayoutPanel, Type = typeof (System.Windows.Controls.Panel))]
    public class Handle : ButtonBase
    {
        #region Fields 

        /// <summary>
        /// Property of the value text
        /// </summary>
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register(
                nameof(Text),
                typeof(string),
                typeof(Handle),
                new UIPropertyMetadata(string.Empty));

        /// <summary>
        /// Property of filling brush
        /// </summary>
        public static readonly DependencyProperty FillProperty =
            DependencyProperty.Register(
                nameof(Fill),
                typeof(Brush),
                typeof(Handle),
                new UIPropertyMetadata(Brushes.Black));

        /// <summary>
        /// Property of the position of the handle
        /// </summary>
        public static readonly DependencyProperty PositionProperty =
            DependencyProperty.Register(
                nameof(Position),
                typeof(double),
                typeof(Handle),
                new UIPropertyMetadata(0.0, OnPositionChanged));

        /// <summary>
        /// Property indicating if the beginning and end of the range are locked
        /// </summary>
        public static readonly DependencyProperty LockRangeEndsProperty =
            DependencyProperty.Register(
                nameof(LockRangeEnds),
                typeof(bool),
                typeof(Handle), 
                new UIPropertyMetadata(false));

        /// <summary>
        /// Property Arrow Direction
        /// </summary>
        public static readonly DependencyProperty ArrowDirectionProperty =
            DependencyProperty.Register(
                nameof(ArrowDirection),
                typeof (ArrowDirection),
                typeof (Handle),
                new UIPropertyMetadata(ArrowDirection.Right, OnArrowDirectionChanged));

        /// <summary>
        /// Position Mode
        /// </summary>
        public static readonly DependencyProperty PositionModeProperty =
            DependencyProperty.Register(
                nameof(PositionMode),
                typeof (HandlePositionMode),
                typeof (Handle),
                new UIPropertyMetadata(HandlePositionMode.Percentage, OnPositionModeChanged));

        /// <summary>
        /// Reverse Direction
        /// </summary>
        public static readonly DependencyProperty ReverseDirectionProperty =
            DependencyProperty.Register(
                nameof(ReverseDirection),
                typeof (bool),
                typeof (Handle),
                new UIPropertyMetadata(false, OnReverseDirectionChanged));

        /// <summary>
        /// Property for Value Text
        /// </summary>
        public static readonly DependencyProperty ValueTextProperty =
            DependencyProperty.Register(
                nameof(ValueText),
                typeof(string),
                typeof(Handle),
                new PropertyMetadata(null));

        /// <summary>
        /// Property for Value Text Visibility
        /// </summary>
        public static readonly DependencyProperty ValueTextVisibilityProperty =
            DependencyProperty.Register(
                nameof(ValueTextVisibility),
                typeof(Visibility),
                typeof(Handle),
                new PropertyMetadata(Visibility.Collapsed));

        /// <summary>
        /// Property for Offset from the point. 
        /// </summary>
        public static readonly DependencyProperty OffsetProperty =
            DependencyProperty.Register(
                nameof(Offset),
                typeof(double),
                typeof(Handle),
                new PropertyMetadata(0.0, OnOffsetChanged));

        /// <summary>
        /// Property for Handle Tooltip Title
        /// </summary>
        public static readonly DependencyProperty HandleTooltipTitleProperty =
            DependencyProperty.Register(
                nameof(HandleTooltipTitle),
                typeof(string),
                typeof(Handle),
                new PropertyMetadata(null));

        /// <summary>
        /// Property for off screen visibility of handle
        /// </summary>
        public static readonly DependencyProperty OffScreenProperty =
            DependencyProperty.Register(
                nameof(OffScreen),
                typeof(HandleOffScreenVisibility),
                typeof(Handle),
                new PropertyMetadata(HandleOffScreenVisibility.On, OnOffScreenChanged));

        /// <summary>
        /// Property for drag cursor type
        /// </summary>
        public static readonly DependencyProperty DragCursorProperty =
            DependencyProperty.Register(
                nameof(DragCursor),
                typeof(Cursor),
                typeof(Handle),
                new PropertyMetadata(null));

        /// <summary>
        /// Name of the layout panel template part
        /// </summary>
        private const string PartLayoutPanel = "PART_LayoutPanel";

        /// <summary>
        /// Constant for Movement interval
        /// </summary>
        private const int MovementWaitInMilliseconds = 20;

        /// <summary>
        /// Place where Handle will lock if LockRangeEnds property is true
        /// </summary>
        private const double PercentAtEdgeOfScreen = 0.5;

        /// <summary>
        /// Minimum acceptable percent of the handle that must be on the screen
        /// </summary>
        private const double HandleOnScreenMargin = 2;

        /// <summary>
        /// The maximum percent of the handle that can be off screen.  This number must be greater than the HandleOnScreenMargin
        /// </summary>
        private const double HandleOffScreenMargin = 40;

        /// <summary>
        /// the previous position
        /// </summary>
        private Point previousMousePosition;

        /// <summary>
        /// the previous position compared to the grid
        /// </summary>
        private Point previousMousePositionRelativeToGrid;

        /// <summary>
        /// The current placement strategy being used by the chart handle.
        /// </summary>
        private IPlacementStrategy placementHelper;

        /// <summary>
        /// The main information about the moving handle
        /// </summary>
        private IDivisionInformation divisionInformation;

        /// <summary>
        /// TranslateTransform of the Main Layout Panel
        /// </summary>
        private TranslateTransform translateTransform;

        /// <summary>
        /// Panel that holds the arrow and the text in the handle
        /// </summary>
        private Panel layoutPanel;

        /// <summary>
        /// DispatcherTimer to be used when mouse is down
        /// </summary>
        private DispatcherTimer movementTimer;

        /// <summary>
        /// Flag to raise started event on first mouse move.
        /// </summary>
        private bool notifyStartedEvent;

        #endregion Fields 

        #region Constructors 
        /// <summary>
        /// Initializes a new instance of the Handle class.
        /// </summary>
        /// 
        public Handle()
        {
            ClipToBounds = true;
            // A strategy is set at construction from the property defaults (percentage, pointing
            // right), so placementHelper is set before any position math.
            UpdatePlacementHelper();
        }
        #endregion Constructors 

        #region Events 
        /// <summary>
        /// Delegate event for DoubleClick
        /// </summary>
        public event EventHandler<MouseButtonEventArgs> DoubleClick;

        /// <summary>
        /// Event to track position changes.
        /// </summary>
        public event EventHandler<ValueChangedEventArgs<double>> PositionChanged;
        
        /// <summary>
        /// Event to track when the position change starts.
        /// </summary>
        public event EventHandler PositionChangeStarted;
        
        /// <summary>
        /// Event to track when the position change completes.
        /// </summary>
        public event EventHandler PositionChangeCompleted;

        /// <summary>
        /// Event to track changes to the off screen property.
        /// </summary>
        public event EventHandler OffScreenChanged;
        #endregion Events 

        #region Properties 

        /// <summary>
        /// Value Text
        /// </summary>
        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        /// <summary>
        /// Gets and sets the fill brush.
        /// </summary>
        public Brush Fill
        {
            get
            {
                return (Brush)GetValue(FillProperty);
            }

            set
            {
                SetValue(FillProperty, value);
            }
        }

        /// <summary>
        /// Gets and sets the position. In percentage mode this value goes from -0.5 to +0.5.
        /// </summary>
        public double Position
        {
            get
            {
                return (double)GetValue(PositionProperty);
            }

            set
            {
                SetValue(PositionProperty, value);
            }
        }

        /// <summary>
        /// Gets and sets the relative position
        /// </summary>
        public double RelativePosition
        {
            get
            {
                // This maps the on-screen range onto 0 to 1. For example, in percentage mode -0.5
                // maps to 0, 0 to 0.5 and 0.5 to 1. In pixel mode with an ActualWidth of 0 the
                // divisor is zero, and the result is NaN or infinity.
                return (Position - placementHelper.MinimumOnScreenPosition) / (placementHelper.MaximumOnScreenPosition - placementHelper.MinimumOnScreenPosition);
            }

            set
            {
                // This is the inverse of the getter. For example, in pixel mode with a width of
                // 300 the range is -150 to 150, so 0.25 sets Position to -75.
                Position = (value * (placementHelper.MaximumOnScreenPosition - placementHelper.MinimumOnScreenPosition)) + placementHelper.MinimumOnScreenPosition;
            }
        }

        /// <summary>
        /// Gets and Sets if the Range ends should be locked
        /// </summary>
        public bool LockRangeEnds
        {
            get
            {
                return (bool)this.GetValue(LockRangeEndsProperty);
            }

            set
            {
                this.SetValue(LockRangeEndsProperty, value);
            }
        }

        /// <summary>
        /// Arrow Direction
        /// </summary>
        public ArrowDirection ArrowDirection
        {
            get
            {
                return (ArrowDirection)GetValue(ArrowDirectionProperty);
            }

            set
            {
                SetValue(ArrowDirectionProperty, value);
            }
        }

        /// <summary>
        /// Position Mode
        /// </summary>
        public HandlePositionMode PositionMode
        {
            get
            {
                return (HandlePositionMode)GetValue(PositionModeProperty);
            }

            set
            {
                SetValue(PositionModeProperty, value);
            }
        }

        /// <summary>
        /// reverse Direction
        /// </summary>
        public bool ReverseDirection
        {
            get
            {
                return (bool)GetValue(ReverseDirectionProperty);
            }

            set
            {
                SetValue(ReverseDirectionProperty, value);
            }
        }

        /// <summary>
        /// Value Text Visibility
        /// </summary>
        public Visibility ValueTextVisibility
        {
            get
            {
                return (Visibility)GetValue(ValueTextVisibilityProperty);
            }

            set
            {
                SetValue(ValueTextVisibilityProperty, value);
            }
        }

        /// <summary>
        /// Value Text
        /// </summary>
        public string ValueText
        {
            get
            {
                return (string)GetValue(ValueTextProperty);
            }

            set
            {
                SetValue(ValueTextProperty, value);
            }
        }

        /// <summary>
        /// Gets and sets the divisioninformation.,
        /// </summary>
        public IDivisionInformation DivisionInformation
        {
            get
            {
                return divisionInformation;
            }

            set
            {
                divisionInformation = value;
                // Setting division information rebuilds the strategy, so division mode can take
                // effect once the information is available.
                UpdatePlacementHelper();
            }
        }

        /// <summary>
        /// Handle Tooltip Title
        /// </summary>
        public string HandleTooltipTitle
        {
            get
            {
                return (string)GetValue(HandleTooltipTitleProperty);
            }

            set
            {
                SetValue(HandleTooltipTitleProperty, value);
            }
        }

        /// <summary>
        /// Gets whether the handle is offscreen.
        /// </summary>
        public HandleOffScreenVisibility OffScreen
        {
            get
            {
                return (HandleOffScreenVisibility)GetValue(OffScreenProperty);
            }

            set
            {
                SetValue(OffScreenProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the Offset property
        /// </summary>
        public double Offset
        {
            get
            {
                return (double)this.GetValue(OffsetProperty);
            }

            set
            {
                this.SetValue(OffsetProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the drag cursor type
        /// </summary>
        public Cursor DragCursor
        {
            get
            {
                return (Cursor)GetValue(DragCursorProperty);
            }

            set
            {
                SetValue(DragCursorProperty, value);
            }
        }
        #endregion Properties 

        #region Interface overrides
        /// <summary>
        /// Called when template part is applied
        /// </summary>
        public override void OnApplyTemplate()
        {
            // In the designer no template part is wired, so the handle stays static and no mouse
            // logic runs.
            var isDesignTime = DesignerProperties.GetIsInDesignMode(new DependencyObject());
            if (isDesignTime)
            {
                return;
            }

            // unhook current event binding for layout panel and Handle 
            if (layoutPanel != null)
            {
                // The old panel's handlers are removed before the template part is looked up
                // again. This prevents double subscriptions when the template is applied more than
                // once.
                layoutPanel.SizeChanged -= OnSizeChanged;
                SizeChanged -= OnSizeChanged;
                layoutPanel.MouseLeftButtonDown -= OnMouseLeftButtonDown;
                MouseDoubleClick -= OnMouseDoubleClick;

                layoutPanel.MouseUp -= OnMouseUp;
                layoutPanel.MouseMove -= OnMouseMove;
                layoutPanel.IsVisibleChanged -= OnVisibilityChanged;
            }

            // hook to the new layout panel and Handle 
            translateTransform = new TranslateTransform();
            layoutPanel = GetTemplateChild(PartLayoutPanel) as Panel;
            if (layoutPanel != null)
            {
                // The drag moves the panel through its RenderTransform, not through layout, so it
                // triggers no remeasure.
                layoutPanel.RenderTransform = translateTransform;
                layoutPanel.SizeChanged += OnSizeChanged;
                SizeChanged += OnSizeChanged;
                layoutPanel.MouseLeftButtonDown += OnMouseLeftButtonDown;
                MouseDoubleClick += OnMouseDoubleClick;

                layoutPanel.MouseUp += OnMouseUp;
                layoutPanel.MouseMove += OnMouseMove;
                layoutPanel.IsVisibleChanged += OnVisibilityChanged;
            }
        }
        #endregion Interface overrides

        #region Public and internal API used by LineGraph FP and Chart FP 

        /// <summary>
        /// Method to Update TranslateTransform of the MainLayoutPanel
        /// </summary>
        public void UpdateTranslateTransform()
        {
            if (translateTransform != null)
            {
                // the values are flipped from what is expected, this is because below in OnMouseMove
                // we are translating the chart handle to minus (-) the pixel change.
                translateTransform.X = placementHelper.TranslationX(this.Position, this.Offset);
                translateTransform.Y = placementHelper.TranslationY(this.Position, this.Offset);
            }

            // The off-screen state depends on the new translation, so it is recomputed each time
            // the transform is updated.
            UpdateHandleOpacity();
        }

        /// <summary>
        /// Begins the mouse interaction for this cursor.  This is used to allow the anchor finger to drag the handle.
        /// </summary>
        /// <param name="e">The mouse args.</param>
        public void StartDragging(MouseEventArgs e)
        {
            // The chart handle implementation relies on mouse events, but we want to be able to drag a handle without an actual mouse event.
            // In those cases the anchor finger drag will call this function to start the event handling.
            previousMousePosition = new Point(layoutPanel.ActualWidth / 2, layoutPanel.ActualHeight / 2);
            previousMousePositionRelativeToGrid = e.GetPosition(this);
            // StartMouseInteraction dereferences layoutPanel, so this method needs the template to
            // be applied first.
            StartMouseInteraction(e);
        }
        #endregion Public API

        #region Protected API
        /// <summary>
        /// Called when left mouse button is up
        /// </summary>
        /// <param name="e">Provides data for mouse event</param>
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            // we are overriding this for button base which changes the IsPressed property to false
            // In chart handle we don't want the IsPressed state behavior, hence we want to end up
            // with IsPressed false always.
            IsPressed = false;

            // still call the base behavior, we want clicked to be raised.
            base.OnMouseLeftButtonUp(e);
        }

        #endregion Protected API

        #region Private
        /// <summary>
        /// Event handler for the OffScreen property changed event.
        /// </summary>
        /// <param name="dependencyObject">the underying dependency object.</param>
        /// <param name="dependencyPropertyChangedEventArgs">the dependency property change event args.</param>
        private static void OnOffScreenChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            var handle = (Handle)dependencyObject;
            // The cast fails with an exception for a non-Handle object before the null check, so
            // the check guards only against null.
            if (handle?.OffScreenChanged != null)
            {
                handle.OffScreenChanged(handle, new EventArgs());
            }
        }

        /// <summary>
        /// Event handler for OnArrowDirection Changed Event
        /// </summary>
        /// <param name="dependencyObject">dependencyObject</param>
        /// <param name="dependencyPropertyChangedEventArgs">dependencyPropertyChangedEventArgs</param>
        private static void OnArrowDirectionChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            var ui = (Handle)dependencyObject;
            // The arrow direction selects a horizontal or vertical strategy, so a change rebuilds
            // it. The transform is not recomputed until the next update.
            ui.UpdatePlacementHelper();
        }

        /// <summary>
        /// OnPositionModeChanged Event Handler
        /// </summary>
        /// <param name="dependencyObject">dependencyObject</param>
        /// <param name="dependencyPropertyChangedEventArgs">dependencyPropertyChangedEventArgs</param>
        private static void OnPositionModeChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            var ui = (Handle)dependencyObject;
            ui.UpdatePlacementHelper();
        }

        /// <summary>
        /// Event handler for the ReversPosition property.
        /// </summary>
        /// <param name="dependencyObject">dependencyObject</param>
        /// <param name="dependencyPropertyChangedEventArgs">dependencyPropertyChangedEventArgs</param>
        private static void OnReverseDirectionChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            var ui = (Handle)dependencyObject;
            ui.UpdatePlacementHelper();
        }

        /// <summary>
        /// Event handler on Handle position change event
        /// </summary>
        /// <param name="o">Handle</param>
        /// <param name="e">Event Arguments</param>
        private static void OnPositionChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var ui = (Handle)o;

            // update transforms and text positions
            ui.UpdateTranslateTransform();

            // raise position changed event
            if (ui.PositionChanged != null)
            {
                // The event always reports Code as the source, even when a drag caused the change,
                // and the new value is read back from Position.
                ValueChangedEventArgs<double> valueChangedEventArgs = new ValueChangedEventArgs<double>((double)e.OldValue, ui.Position, PropertyChangeSource.Code);
                ui.PositionChanged(ui, valueChangedEventArgs); 
            }
        }

        /// <summary>
        /// Event handler for the Offset property changed
        /// </summary>
        /// <param name="o">Handle control</param>
        /// <param name="e">Event Arguments</param>
        private static void OnOffsetChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var handle = (Handle)o;
            handle.UpdateTranslateTransform();
        }

        /// <summary>
        /// Starts the Mouse Interaction.  This is shared by OnMouseButtonDown and StartDragging from template for when
        /// the chart handle is being dragged and not by mouse action.
        /// </summary>
        /// <param name="e">The MouseEventArgs</param>
        private void StartMouseInteraction(MouseEventArgs e)
        {
            // create a dispatcher if one doesn't exist
            if (movementTimer == null)
            {
                // The timer uses Input priority on the control's dispatcher and is created once,
                // then reused for every drag.
                movementTimer = new DispatcherTimer(DispatcherPriority.Input, Dispatcher);
                movementTimer.Interval = TimeSpan.FromMilliseconds(MovementWaitInMilliseconds);
            }

            // remove old event binding and add a new
            movementTimer.Tick -= OnMouseMoveDispatch;
            movementTimer.Tick += OnMouseMoveDispatch;

            // set the capture for mouse input so the ui doesn't disturb it.
            layoutPanel.CaptureMouse();
            // PositionChangeStarted is deferred to the first tick, so a press and release with no
            // movement raises Click instead of started and completed.
            notifyStartedEvent = true;

            // we are starting to move, set the event to handled
            // Note: we must do this otherwise the indicators will be too confusing
            // when moving
            e.Handled = true;
        }

        /// <summary>
        /// OnMouseLeftButtonDown Event Handler
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">arguments</param>
        private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var layoutPanel = (FrameworkElement)sender;
            // Both reference points are recorded before the double-click check, so a later single
            // press always starts from fresh values.
            previousMousePosition = e.GetPosition(layoutPanel);
            previousMousePositionRelativeToGrid = e.GetPosition(this);

            // On the second click of a double click no drag begins. The capture is released so the
            // double click reaches the handle's MouseDoubleClick handling unhindered.
            if (e.ClickCount == 2)
            {
                // don't start moving, we want it to stop.
                // we want to release the mouse and
                // fall through to let the uncaptured
                // event bubble to the grid
                layoutPanel.ReleaseMouseCapture();
                return;
            }

            StartMouseInteraction(e);
        }

        /// <summary>
        /// Updates the handle opacity.
        /// </summary>
        private void UpdateHandleOpacity()
        {
            var offScreen = HandleOffScreenVisibility.On;
            var innerMargin = new Thickness(HandleOnScreenMargin);
            // Both are created in OnApplyTemplate. Before the template is applied, this method
            // returns without changing OffScreen or the margin.
            if (layoutPanel == null || translateTransform == null)
            {
                return;
            }

            // force a remeasure when the indicator may not be visible.
            if (ArrowDirection == ArrowDirection.Left
                || ArrowDirection == ArrowDirection.Right)
            {
                // vertical handle case
                var lineValue = translateTransform.Y + Offset;
                // The translation is measured from the centre, so the line leaves the visible area
                // once its distance from the centre is more than half the height. Offset is added
                // here in raw units, whatever the mode.
                if (Math.Abs(lineValue) > ActualHeight / 2)
                {
                    // Once the handle is off screen, the wide margins on the sides across the
                    // line's direction shrink the panel along that axis.
                    offScreen = lineValue < 0 ? HandleOffScreenVisibility.OffTop : HandleOffScreenVisibility.OffBottom;
                    innerMargin = new Thickness(
                        HandleOffScreenMargin,
                        HandleOnScreenMargin,
                        HandleOffScreenMargin,
                        HandleOnScreenMargin);
                }
            }
            else
            {
                // horizontal handle case
                var lineValue = translateTransform.X + Offset;
                if (Math.Abs(lineValue) > ActualWidth / 2)
                {
                    offScreen = lineValue < 0 ? HandleOffScreenVisibility.OffLeft : HandleOffScreenVisibility.OffRight;
                    innerMargin = new Thickness(
                        HandleOnScreenMargin,
                        HandleOffScreenMargin,
                        HandleOnScreenMargin,
                        HandleOffScreenMargin);
                }
            }

            // Setting OffScreen raises OffScreenChanged only when the value actually differs,
            // through the dependency property callback.
            OffScreen = offScreen;
            layoutPanel.Margin = innerMargin;
        }

        /// <summary>
        /// Double click event handler.
        /// </summary>
        /// <param name="sender">The sender object.</param>
        /// <param name="mouseButtonEventArgs">the arguments to the event.</param>
        private void OnMouseDoubleClick(object sender, MouseButtonEventArgs mouseButtonEventArgs)
        {
            // the layout panel is not disabled, and hit testingg is not explicitly disabled.
            if (layoutPanel != null && layoutPanel.IsHitTestVisible)
            {
                // Handle the double click.
                if (DoubleClick != null)
                {
                    DoubleClick(sender, mouseButtonEventArgs);
                }
            }
        }

        /// <summary>
        /// OnMouseMove Event Handler
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">arguments</param>
        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            var layoutPanel = (FrameworkElement)sender;

            // ignore mouse move events if we didn't capture the mouse
            if (!layoutPanel.IsMouseCaptured)
            {
                return;
            }

            // ignore mouse move events if nothing really changed
            if (!DidMouseMove(e))
            {
                return;
            }

            // The timer throttles position updates to at most one per 20 ms interval. Moves that
            // arrive while it runs only replace the stored point.
            movementTimer.Tag = e.GetPosition(layoutPanel);

            // enable the timer if it aint enabled already
            if (!movementTimer.IsEnabled)
            {
                // this call to movementTimer.Start will trigger an immediate tick event
                movementTimer.Start();
            }
        }

        /// <summary>
        /// Determine if the mouse moved to prevent processing extra mouse positions
        /// </summary>
        /// <param name="e">mouse event proovides the position</param>
        /// <returns>if the mouse moved or not</returns>
        private bool DidMouseMove(MouseEventArgs e)
        {
            var mousePosition = e.GetPosition(this);
            // This compares against the position at the press, not the last move. A drag that ends
            // exactly where it started is therefore treated as no movement.
            var vectorMovedPixels = previousMousePositionRelativeToGrid - mousePosition;
            if (vectorMovedPixels.X == 0 && vectorMovedPixels.Y == 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// OnMouseMoveDispatch Event Handler
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">arguments</param>
        private void OnMouseMoveDispatch(object sender, EventArgs e)
        {
            // stop any other handlers from running
            movementTimer.Stop();

            var layoutPanel = (FrameworkElement)this.layoutPanel;
            if (!layoutPanel.IsMouseCaptured)
            {
                return;
            }

            // raise started event on first mouse move.
            if (notifyStartedEvent)
            {
                if (DragCursor != null)
                {
                    this.Cursor = DragCursor;
                }

                if (PositionChangeStarted != null)
                {
                    PositionChangeStarted(this, e);
                }

                notifyStartedEvent = false;
            }

            // Tag holds only the most recent position stored by OnMouseMove, so moves that arrive
            // between ticks are merged into one position update.
            var mousePosition = (Point)movementTimer.Tag;
            // previousMousePosition is set only at the press, and the layout panel is moved by the
            // translation. The point under the cursor therefore stays fixed in panel coordinates,
            // and comparing against the press point gives only the change since the last tick.
            var pixelChange = previousMousePosition - mousePosition;
            // The pixel delta is the previous point minus the current point, so it has the
            // opposite sign to the mouse movement, and subtracting the strategy's delta turns it
            // back into a forward move. For example, in percentage mode with a 400-pixel-wide
            // handle, dragging 40 pixels to the right gives a change of -40 in X, a delta of -0.1,
            // and Position rises by 0.1.
            this.Position -= placementHelper.GetPositionDelta(pixelChange);
            if (LockRangeEnds)
            {
                // The clamp is a second Position write, so while LockRangeEnds is on,
                // PositionChanged can fire up to three times in one tick.
                this.Position = Math.Min(placementHelper.MaximumOnScreenPosition, this.Position);
                this.Position = Math.Max(placementHelper.MinimumOnScreenPosition, this.Position);
            }
        }

        /// <summary>
        /// OnVisibility Changed Event Handler
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">arguments</param>
        private void OnVisibilityChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // When the visibility of the layout panel changes we may need to adjust the handle opacity.
            this.UpdateTranslateTransform();
        }

        /// <summary>
        /// OnMouseUp Event Handler
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">arguments</param>
        private void OnMouseUp(object sender, MouseEventArgs e)
        {
            var layoutPanel = (FrameworkElement)sender;
            if (!layoutPanel.IsMouseCaptured)
            {
                return;
            }

            // stop the dispatch timer and release the tick bindings
            movementTimer.Stop();
            movementTimer.Tick -= OnMouseMoveDispatch;

            // release the capture of the mouse so we get normal events
            layoutPanel.ReleaseMouseCapture();
            
            // With no net movement since the press and no drag started, the release is reported
            // as a click and no PositionChangeCompleted is raised. A drag that ends back at the
            // press point is completed.
            if (!DidMouseMove(e) && notifyStartedEvent)
            {
                // the mouse didn't move so the position change events do not happen (no claim on capture)
                OnClick();
            }
            else
            {
                if (PositionChangeCompleted != null)
                {
                    PositionChangeCompleted(this, e);
                }                

                // clear the overridden cursor
                // reset back to the parent cursor
                if (DragCursor != null)
                {
                    // Setting the cursor to null lets the parent's cursor apply again.
                    this.Cursor = null; // clear the overriden cursor
                }
            }

            // The release is marked handled so that parent elements do not also act on the end of
            // the drag.
            e.Handled = true;
        }

        /// <summary>
        /// OnSizeChanged Event Handler
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">arguments</param>
        private void OnSizeChanged(object sender, EventArgs e)
        {
            UpdateTranslateTransform();
        }

        /// <summary>
        /// Based on the PositionMode and ArrowDirection a different placement strategy is used.
        /// </summary>
        private void UpdatePlacementHelper()
        {
            // In division mode with no division information set, no branch matches and the
            // previous strategy stays in use.
            if (this.PositionMode == HandlePositionMode.Pixel)
            {
                if (this.ArrowDirection == ArrowDirection.Down
                    || this.ArrowDirection == ArrowDirection.Up)
                {
                    placementHelper = new HorizontalPixelPlacement(this, this.ReverseDirection);
                }
                else
                {
                    placementHelper = new VerticalPixelPlacement(this, this.ReverseDirection);
                }
            }
            else if (this.PositionMode == HandlePositionMode.Division
                && this.divisionInformation != null)
            {
                if (this.ArrowDirection == ArrowDirection.Down
                    || this.ArrowDirection == ArrowDirection.Up)
                {
                    placementHelper = new HorizontalDivisionPlacement(this, this.DivisionInformation, this.ReverseDirection);
                }
                else
                {
                    placementHelper = new VerticalDivisionPlacement(this, this.DivisionInformation, this.ReverseDirection);
                }
            }
            else if (this.PositionMode == HandlePositionMode.Percentage)
            {
                if (this.ArrowDirection == ArrowDirection.Down
                    || this.ArrowDirection == ArrowDirection.Up)
                {
                    placementHelper = new HorizontalPercentagePlacement(this, this.ReverseDirection);
                }
                else
                {
                    placementHelper = new VerticalPercentagePlacement(this, this.ReverseDirection);
                }
            }
        }
        #endregion Private

        #region Private Classes

        /// <summary>
        /// Abstract class for placement strategy of the moving handle.
        /// </summary>
        private abstract class PlacementStrategy : IPlacementStrategy
        {
            /// <summary>
            /// The Handle associated with this placement delegate.
            /// </summary>
            private readonly FrameworkElement element;

            /// <summary>
            /// Initializes a new instance of the PlacementStrategy class.
            /// </summary>
            /// <param name="element">The element affected by placement.</param>
            /// <param name="reverseDirection">Whether the direction of the strategy is reversed.</param>
            protected PlacementStrategy(FrameworkElement element, bool reverseDirection)
            {
                this.element = element;
                // The same sign multiplies both the translation and the position delta, so a
                // reversed handle still follows the mouse: the two factors of -1 cancel.
                this.Direction = reverseDirection ? -1 : 1;
            }

            /// <summary>
            /// Gets or an internal determined direction which is potentially the negative of the users selected reverse direction property.
            /// </summary>
            protected double Direction
            {
                get;
                private set;
            }

            /// <summary>
            /// Gets the elements width.
            /// </summary>
            protected double Width
            {
                get
                {
                    return element.ActualWidth;
                }
            }

            /// <summary>
            /// Gets the elements height.
            /// </summary>
            protected double Height
            {
                get
                {
                    return element.ActualHeight;
                }
            }

            /// <summary>
            /// Gets the minimum on screen position.
            /// </summary>
            public abstract double MinimumOnScreenPosition { get; }

            /// <summary>
            /// Gets the maximum on screen position.
            /// </summary>
            public abstract double MaximumOnScreenPosition { get; }

            /// <summary>
            /// Translation transform in the x direction.
            /// </summary>
            /// <param name="position">The position.</param>
            /// <param name="offset">The pixel offset.</param>
            /// <returns>The Translation transform in the x direction.</returns>
            public abstract double TranslationX(double position, double offset);

            /// <summary>
            /// Translation transform in the y direction.
            /// </summary>
            /// <param name="position">The position.</param>
            /// <param name="offset">The pixel offset.</param>
            /// <returns>The Translation transform in the y direction.</returns>
            public abstract double TranslationY(double position, double offset);

            /// <summary>
            /// Shared code for GetPositionDelta
            /// </summary>
            /// <param name="pixelChange">The mouse delta in pixels.</param>
            /// <returns>gets the position delta.</returns>
            public abstract double GetPositionDelta(Vector pixelChange);
        }

        /// <summary>
        /// HorizontalPercentagePlacement placement strategy.
        /// </summary>
        private class HorizontalPercentagePlacement : PlacementStrategy
        {
            /// <summary>
            /// Initializes a new instance of the HorizontalPercentagePlacement class.
            /// </summary>
            /// <param name="element">The element causing arrange of this handle.</param>
            /// <param name="reverseDirection">Whether the direction of the handle movement is reversed.</param>
            public HorizontalPercentagePlacement(FrameworkElement element, bool reverseDirection)
                : base(element, reverseDirection)
            {
            }

            /// <summary>
            /// Gets the minimum position for PercentMode
            /// </summary>
            public override double MinimumOnScreenPosition
            {
                get
                {
                    // The percentage range is symmetric around the centre, from -0.5 to 0.5 of the
                    // width.
                    return -PercentAtEdgeOfScreen;
                }
            }

            /// <summary>
            /// Gets the maximum position for PercentMode
            /// </summary>
            public override double MaximumOnScreenPosition
            {
                get
                {
                    return PercentAtEdgeOfScreen;
                }
            }

            /// <summary>
            /// Translation transform in the x direction.
            /// </summary>
            /// <param name="position">The position.</param>
            /// <param name="offset">The pixel offset.</param>
            /// <returns>The Translation transform in the x direction.</returns>
            public override double TranslationX(double position, double offset)
            {
                // NOTE: (Direction*Direction) must equal 1  because there is a reverse mouse direction of -1
                // also in the GetPositionDelta
                return ((position + offset) * Width) * this.Direction;
            }

            /// <summary>
            /// Translation transform in the y direction.
            /// </summary>
            /// <param name="position">The position.</param>
            /// <param name="offset">The pixel offset.</param>
            /// <returns>The Translation transform in the y direction.</returns>
            public override double TranslationY(double position, double offset)
            {
                // Top and bottom handle's don't change the Y
                return 0;
            }

            /// <summary>
            /// Shared code for GetPositionDelta
            /// </summary>
            /// <param name="pixelChange">The mouse delta in pixels.</param>
            /// <returns>gets the position delta.</returns>
            public override double GetPositionDelta(Vector pixelChange)
            {
                // NOTE: (Direction*Direction) must equal 1 because there is a reverse mouse direction of -1
                // also in the TranslationX
                return (pixelChange.X / Width) * Direction;
            }
        }

        /// <summary>
        /// VerticalPercentagePlacement placement Strategy.
        /// </summary>
        private class VerticalPercentagePlacement : PlacementStrategy
        {
            /// <summary>
            /// Initializes a new instance of the VerticalPercentagePlacement class.
            /// </summary>
            /// <param name="element">The element causing arrange of this handle.</param>
            /// <param name="reverseDirection">Whether the direction of the handle movement is reversed.</param>
            public VerticalPercentagePlacement(FrameworkElement element, bool reverseDirection)
                : base(element, reverseDirection)
            {
            }

            /// <summary>
            /// Gets the minimum position for PercentMode
            /// </summary>
            public override double MinimumOnScreenPosition
            {
                get
                {
                    return -PercentAtEdgeOfScreen;
                }
            }

            /// <summary>
            /// Gets the maximum position for PercentMode
            /// </summary>
            public override double MaximumOnScreenPosition
            {
                get
                {
                    return PercentAtEdgeOfScreen;
                }
            }

            /// <summary>
            /// Translation transform in the x direction.
            /// </summary>
            /// <param name="position">The position.</param>
            /// <param name="offset">The pixel offset.</param>
            /// <returns>The Translation transform in the x direction.</returns>
            public override double TranslationX(double position, double offset)
            {
                // Left and right handle's don't change the X
                return 0;
            }

            /// <summary>
            /// Translation transform in the y direction.
            /// </summary>
            /// <param name="position">The position.</param>
            /// <param name="offset">The pixel offset.</param>
            /// <returns>The Translation transform in the y direction.</returns>
            public override double TranslationY(double position, double offset)
            {
                // NOTE: (Direction*Direction) must equal 1  because there is a reverse mouse direction of -1
                // also in the GetPositionDelta
                return ((-position + -offset) * Height) * Direction;
            }

            /// <summary>
            /// Shared code for GetPositionDelta
            /// </summary>
            /// <param name="pixelChange">The mouse delta in pixels.</param>
            /// <returns>gets the position delta.</returns>
            public override double GetPositionDelta(Vector pixelChange)
            {
                // NOTE: (Direction*Direction) must equal 1 because there is a reverse mouse direction of -1
                // also in the TranslationY
                return (-pixelChange.Y / Height) * Direction;
            }
        }

        /// <summary>
        /// HorizontalPixelPlacement placement strategy.
        /// </summary>
        private class HorizontalPixelPlacement : PlacementStrategy
        {
            /// <summary>
            /// Initializes a new instance of the HorizontalPixelPlacement class.
            /// </summary>
            /// <param name="element">The element causing arrange of this handle.</param>
            /// <param name="reverseDirection">Whether the direction of the handle movement is reversed.</param>
            public HorizontalPixelPlacement(FrameworkElement element, bool reverseDirection)
                : base(element, reverseDirection)
            {
            }

            /// <summary>
            /// Implementation of MinimumOnScreenPosition for HorizontalPixelPlacement.
            /// </summary>
            public override double MinimumOnScreenPosition
            {
                // In pixel mode the range is half the width either side. For example, a width of
                // 300 gives -150 to 150.
                get { return -PercentAtEdgeOfScreen * Width; }
            }

            /// <summary>
            /// Implementation of MaximumOnScreenPosition for HorizontalPixelPlacement.
            /// </summary>
            public override double MaximumOnScreenPosition
            {
                get { return PercentAtEdgeOfScreen * Width; }
            }

            /// <summary>
            /// Implementation of TranslationX for HorizontalPixelPlacement.
            /// </summary>
            /// <param name="position">The position of the chart.</param>
            /// <param name="offset">The offset in pixels.</param>
            /// <returns>The Translation X for this strategy.</returns>
            public override double TranslationX(double position, double offset)
            {
                // In pixel mode Position and Offset are both pixels and are used unchanged.
                return (position + offset) * this.Direction;
            }

            /// <summary>
            /// Implementation of TranslationY for the HorizontalPixelPlacement.
            /// </summary>
            /// <param name="position">The position of the chart.</param>
            /// <param name="offset">The offset in pixels.</param>
            /// <returns>The Translation Y for this strategy.</returns>
            public override double TranslationY(double position, double offset)
            {
                return 0;
            }

            /// <summary>
            /// Shared code for GetPositionDelta
            /// </summary>
            /// <param name="pixelChange">The mouse delta in pixels.</param>
            /// <returns>gets the position delta.</returns>
            public override double GetPositionDelta(Vector pixelChange)
            {
                // (Direction * Direction) must equal 1 because there is a reverse mouse direction of -1
                // also in the TranslationX
                return pixelChange.X * this.Direction;
            }
        }

        /// <summary>
        /// VerticalPixelPlacement Stragey implementation.
        /// </summary>
        private class VerticalPixelPlacement : PlacementStrategy
        {
            /// <summary>
            /// Initializes a new instance of the VerticalPixelPlacement class.
            /// </summary>
            /// <param name="element">The element causing arrange of this handle.</param>
            /// <param name="reverseDirection">Whether the direction of the handle movement is reversed.</param>
            public VerticalPixelPlacement(FrameworkElement element, bool reverseDirection)
                : base(element, reverseDirection)
            {
            }

            /// <summary>
            /// Implementation of MinimumOnScreenPosition for VerticalPixelPlacement.
            /// </summary>
            public override double MinimumOnScreenPosition
            {
                get { return -PercentAtEdgeOfScreen * Height; }
            }

            /// <summary>
            /// Implementation of MaximumOnScreenPosition for VerticalPixelPlacement.
            /// </summary>
            public override double MaximumOnScreenPosition
            {
                get { return PercentAtEdgeOfScreen * Height; }
            }

            /// <summary>
            /// Implementation of TranslationX for VerticalPixelPlacement.
            /// </summary>
            /// <param name="position">The position of the chart.</param>
            /// <param name="offset">The offset in pixels.</param>
            /// <returns>The Translation X for this strategy.</returns>
            public override double TranslationX(double position, double offset)
            {
                return 0;
            }

            /// <summary>
            /// Implementation of TranslationY for the VerticalPixelPlacement.
            /// </summary>
            /// <param name="position">The position of the chart.</param>
            /// <param name="offset">The offset in pixels.</param>
            /// <returns>The Translation Y for this strategy.</returns>
            public override double TranslationY(double position, double offset)
            {
                return -(position + offset) * this.Direction;
            }

            /// <summary>
            /// Shared code for GetPositionDelta
            /// </summary>
            /// <param name="pixelChange">The mouse delta in pixels.</param>
            /// <returns>gets the position delta.</returns>
            public override double GetPositionDelta(Vector pixelChange)
            {
                // (Direction * Direction) must equal 1 because there is a reverse mouse direction of -1
                // also in the TranslationY
                return -pixelChange.Y * Direction;
            }
        }

        /// <summary>
        /// The DivisionMode for Horizontal.
        /// </summary>
        private class HorizontalDivisionPlacement : PlacementStrategy
        {
            /// <summary>
            /// A set of functions which are specific only to a division mode placement strategy.
            /// </summary>
            private readonly IDivisionInformation divisionInformation;

            /// <summary>
            /// Initializes a new instance of the HorizontalDivisionPlacement class.
            /// </summary>
            /// <param name="element">The element causing an arrangement of the handle.</param>
            /// <param name="divisionHelper">The divisional information.</param>
            /// <param name="reverseDirection">Whether the direction of handle movement is reversed.</param>
            public HorizontalDivisionPlacement(
                FrameworkElement element,
                IDivisionInformation divisionHelper,
                bool reverseDirection)
                : base(element, reverseDirection)
            {
                this.divisionInformation = divisionHelper;
            }

            /// <summary>
            /// Implementation of MinimumOnScreenPosition for HorizontalDivisionPlacement.
            /// </summary>
            public override double MinimumOnScreenPosition
            {
                get
                {
                    // In division mode the range is half the divisions on screen either side. For
                    // example, 10 divisions give -5 to 5.
                    return -PercentAtEdgeOfScreen * this.divisionInformation.HorizontalDivisionsOnScreen;
                }
            }

            /// <summary>
            /// Implementation of MaximumOnScreenPosition for HorizontalDivisionPlacement.
            /// </summary>
            public override double MaximumOnScreenPosition
            {
                get
                {
                    return PercentAtEdgeOfScreen * this.divisionInformation.HorizontalDivisionsOnScreen;
                }
            }

            /// <summary>
            /// Implementation of TranslationX for HorizontalDivisionPlacement.
            /// </summary>
            /// <param name="position">The position of the chart.</param>
            /// <param name="offset">The offset in pixels.</param>
            /// <returns>The Translation X for this strategy.</returns>
            public override double TranslationX(double position, double offset)
            {
                // One division is Width divided by the divisions on screen. For example, with a
                // width of 500 and 10 divisions, a position of 2 moves 100 pixels.
                return (position + offset) * Width / divisionInformation.HorizontalDivisionsOnScreen * Direction;
            }

            /// <summary>
            /// Implementation of TranslationY for the HorizontalDivisionPlacement.
            /// </summary>
            /// <param name="position">The position of the chart.</param>
            /// <param name="offset">The offset in pixels.</param>
            /// <returns>The Translation Y for this strategy.</returns>
            public override double TranslationY(double position, double offset)
            {
                return 0;
            }

            /// <summary>
            /// Shared code for GetPositionDelta
            /// </summary>
            /// <param name="pixelChange">The mouse delta in pixels.</param>
            /// <returns>gets the position delta.</returns>
            public override double GetPositionDelta(Vector pixelChange)
            {
                // (Direction * Direction) must equal 1 because there is a reverse mouse direction of -1
                // also in the TranslationX
                return pixelChange.X / Width * divisionInformation.HorizontalDivisionsOnScreen * Direction;
            }
        }

        /// <summary>
        /// The DivisionMode for Vertical.
        /// </summary>
        private class VerticalDivisionPlacement : PlacementStrategy
        {
            /// <summary>
            /// A set of functions which are specific only to a division mode placement strategy.
            /// </summary>
            private readonly IDivisionInformation divisionInformation;

            /// <summary>
            /// Initializes a new instance of the VerticalDivisionPlacement class.
            /// </summary>
            /// <param name="element">The element causing an arrangement of the handle.</param>
            /// <param name="divisionHelper">The divisional information.</param>
            /// <param name="reverseDirection">Whether the direction of handle movement is reversed.</param>
            public VerticalDivisionPlacement(
                FrameworkElement element,
                IDivisionInformation divisionHelper,
                bool reverseDirection)
                : base(element, reverseDirection)
            {
                this.divisionInformation = divisionHelper;
            }

            /// <summary>
            /// Implementation of MinimumOnScreenPosition for VerticalDivisionPlacement.
            /// </summary>
            public override double MinimumOnScreenPosition
            {
                get
                {
                    return -PercentAtEdgeOfScreen * this.divisionInformation.VerticalDivisionsOnScreen;
                }
            }

            /// <summary>
            /// Implementation of MaximumOnScreenPosition for VerticalDivisionPlacement.
            /// </summary>
            public override double MaximumOnScreenPosition
            {
                get
                {
                    return PercentAtEdgeOfScreen * this.divisionInformation.VerticalDivisionsOnScreen;
                }
            }

            /// <summary>
            /// Implementation of TranslationX for VerticalDivisionPlacement.
            /// </summary>
            /// <param name="position">The position of the chart.</param>
            /// <param name="offset">The offset in pixels.</param>
            /// <returns>The Translation X for this strategy.</returns>
            public override double TranslationX(double position, double offset)
            {
                return 0;
            }

            /// <summary>
            /// Implementation of TranslationY for the VerticalDivisionPlacement.
            /// </summary>
            /// <param name="position">The position of the chart.</param>
            /// <param name="offset">The offset in pixels.</param>
            /// <returns>The Translation Y for this strategy.</returns>
            public override double TranslationY(double position, double offset)
            {
                // This is negated like the other vertical strategies, so a positive position moves
                // the handle upward.
                return -(position + offset) * Height * Direction / divisionInformation.VerticalDivisionsOnScreen;
            }

            /// <summary>
            /// Shared code for GetPositionDelta
            /// </summary>
            /// <param name="pixelChange">The mouse delta in pixels.</param>
            /// <returns>gets the position delta.</returns>
            public override double GetPositionDelta(Vector pixelChange)
            {
                // (Direction * Direction) must equal 1 because there is a reverse mouse direction of -1
                // also in the TranslationY
                return -pixelChange.Y / Height * divisionInformation.VerticalDivisionsOnScreen * Direction;
            }
        }

        /// <summary>
        /// Interface for a placement strategy.  Used in conjunction with the selected PositionMode to compute transforms.
        /// </summary>
        private interface IPlacementStrategy
        {
            /// <summary>
            /// Gets the minimum on screen position.
            /// </summary>
            double MinimumOnScreenPosition { get; }

            /// <summary>
            /// Gets the maximum on screen position.
            /// </summary>
            double MaximumOnScreenPosition { get; }

            /// <summary>
            /// Translation transform in the x direction.
            /// </summary>
            /// <param name="position">The position.</param>
            /// <param name="offset">The pixel offset.</param>
            /// <returns>The Translation transform in the x direction.</returns>
            double TranslationX(double position, double offset);

            /// <summary>
            /// Translation transform in the y direction.
            /// </summary>
            /// <param name="position">The position.</param>
            /// <param name="offset">The pixel offset.</param>
            /// <returns>The Translation transform in the y direction.</returns>
            double TranslationY(double position, double offset);

            /// <summary>
            /// Shared code for GetPositionDelta
            /// </summary>
            /// <param name="pixelChange">The mouse delta in pixels.</param>
            /// <returns>gets the position delta.</returns>
            double GetPositionDelta(Vector pixelChange);
        }

        #endregion
    }
}
