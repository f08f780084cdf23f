using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Input;
using System.Collections.Generic;
using System.Globalization;
using NationalInstruments.Controls;
using NationalInstruments.Controls.Primitives;
using NationalInstruments.Controls.Rendering;
using NationalInstruments.DataInfrastructure;
using NationalInstruments.SoftFrontPanel.Model;

namespace NationalInstruments.SoftFrontPanel.Controls
{
	/// <summary>
	/// Measurement indicator renderer
	/// </summary>
	public sealed class MeasurementIndicatorRenderer : FrameworkContentElement,
		IRenderable
	{
		// Default static colors
		private static readonly Color DefaultColor = Colors.MediumPurple;

		// Other constants
		private const byte FillColorAlpha = 33;
		/// <summary>
		/// Voltages are relative, with 0.0 at the bottom and 1.0 at the top of the plot. An area
		/// with a NaN voltage bound falls back to one of these ends, and a vertical line spans from
		/// one to the other.
		/// </summary>
		private const double RelativeVoltageIndicatorStart = 0.0;
		private const double RelativeVoltageIndicatorEnd = 1.0;
		/// <summary>
		/// The same value is used for dash and gap, so each dashed line alternates 10-unit dashes
		/// and 10-unit gaps.
		/// </summary>
		private const double ShapeDash = 10.0;

		// The point indicators renderer
		private readonly IPointIndicatorsRenderer pointIndicatorsRenderer;

		// Local variables for channel rendering info
		private bool visible;
		/// <summary>
		/// Starts at 0.0 and the right limit at 1.0, so until UpdateMeasurementLimits is called the
		/// horizontal lines and NaN area bounds span the full width.
		/// </summary>
		private double relativeLimitLeft;
		private double relativeLimitRight = RelativeVoltageIndicatorEnd;

		// RenderTargetOptions are used for faster rendering, since they describe what is to be drawn
		private RenderTargetOptions highlightRenderOptions;
		/// <summary>
		/// RenderTargetOptions is replaced through Update rather than changed in place, so these
		/// fields must be reassigned whenever the channel colour changes.
		/// </summary>
		private RenderTargetOptions dashedLineRenderOptions;

		// Local variables for all the indicators of various types
		private readonly IList<MsoMeasurementAreaIndicator> areaIndicators =
			new List<MsoMeasurementAreaIndicator>();
		private readonly IList<MsoMeasurementHorizontalLineIndicator> horizontalLineIndicators =
			new List<MsoMeasurementHorizontalLineIndicator>();
		private readonly IList<MsoMeasurementVerticalLineIndicator> verticalLineIndicators =
			new List<MsoMeasurementVerticalLineIndicator>();

		// The channel that is being rendered
		private IChannelRenderInformation activeChannelRenderInformation;

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the MeasurementIndicatorRenderer class.
		/// </summary>
		public MeasurementIndicatorRenderer()
		{
			// Init this renderable's graph layer
			LayeredGraph.SetPosition(this, GraphLayerPosition.ForegroundLayer);

			// Init render options
			dashedLineRenderOptions = CreateDashedLineRendererOptionsInternal();
			// Both option sets are built without a colour here; UpdateRenderOptionsInternal adds
			// the fill and stroke afterwards, which is why it runs last.
			highlightRenderOptions = CreateHighlightRendererOptionsInternal();

			// Init the point indicators renderer
			pointIndicatorsRenderer = CreatePointIndicatorsRendererInternal();

			// Always allocate a channel render information
			activeChannelRenderInformation = CreateDefaultChannelRenderInformationInternal();

			// Need to do this last since it may invalidate all the renderOptions
			UpdateRenderOptionsInternal();
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// Event to specify when the renderer has something new to render
		/// </summary>
		public event EventHandler<RenderInvalidatedEventArgs> Invalidated;

		/// <summary>
		/// Gets or sets Visible
		/// </summary>
		/// <value>The visible state</value>
		public bool Visible
		{
			get { return visible; }
			set
			{
				if (visible == value)
					return;

				visible = value;

				// Something changed
				OnInvalidated();
			}
		}

		/// <summary>
		/// Advertises raster, vector and hardware modes, so every drawing call below has to work in
		/// all three.
		/// </summary>
		SupportedRenderModes IRenderable.SupportedRenderModes
		{
			get { return SupportedRenderModes.Raster | SupportedRenderModes.Vector | SupportedRenderModes.Hardware; }
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Adds measurement indicators to be shown
		/// </summary>
		/// <param name="measurementIndicators">The indicators to add</param>
		public void AddMeasurementIndicators(IEnumerable<IMsoMeasurementIndicator> measurementIndicators)
		{
			// Figure out the indicator type (we put up with the laborious ifthen,else if here for simplicity)
			// And add them to their respective collections
			foreach (var indicator in measurementIndicators)
			{
				// Determine if any indicators need to be rendered
				var areaIndicator = indicator as MsoMeasurementAreaIndicator;
				// The casts are tested in the order area, horizontal, point, vertical, so an
				// indicator that matches more than one type goes only to the first match. Any
				// other type is dropped without notice.
				var horizontalLineIndicator = indicator as MsoMeasurementHorizontalLineIndicator;
				var pointIndicator = indicator as MsoMeasurementPointIndicator;
				var verticalLineIndicator = indicator as MsoMeasurementVerticalLineIndicator;

				if (areaIndicator != null)
					areaIndicators.Add(areaIndicator);
				else if (horizontalLineIndicator != null)
					horizontalLineIndicators.Add(horizontalLineIndicator);
				else if (pointIndicator != null)
				{
					// Point indicators are kept by the nested renderer, not by a list here, so
					// ClearIndicators and DrawIndicators pass them on to it.
					if (pointIndicatorsRenderer != null)
						pointIndicatorsRenderer.AddPointIndicator(pointIndicator);
				}
				else if (verticalLineIndicator != null)
					verticalLineIndicators.Add(verticalLineIndicator);
			}

			OnInvalidated();
		}

		/// <summary>
		/// Clears the measurement indicators from the renderer indicator list.
		/// </summary>
		public void ClearIndicators()
		{
			areaIndicators.Clear();
			horizontalLineIndicators.Clear();
			verticalLineIndicators.Clear();
			if (pointIndicatorsRenderer != null)
				pointIndicatorsRenderer.ClearIndicators();
			
			OnInvalidated();
		}

		/// <summary>
		/// Updates the horizontal measurement limits used when drawing the indicators
		/// </summary>
		/// <param name="relativeLimitLeft">The left horizontal limit as a relative time finder</param>
		/// <param name="relativeLimitRight">The right horizontal limit as a relative time finder</param>
		public void UpdateMeasurementLimits(double relativeLimitLeft, double relativeLimitRight)
		{
			this.relativeLimitLeft = relativeLimitLeft;
			// The limits are stored as given, with no check that left is less than right or that
			// they lie between 0 and 1. DrawAreaIndicator uses absolute differences, so swapped
			// values still give a positive width.
			this.relativeLimitRight = relativeLimitRight;
			OnInvalidated();
		}

		/// <inheritdoc />
		void IRenderable.Render(RenderArgs renderArgs)
		{
			// We don't render unless visible
			if (!visible)
				return;

			// Draw the indicators
			DrawIndicators(renderArgs);
		}

		/// <summary>
		/// Updates the renderer to show channel specific information.
		/// </summary>
		/// <param name="analogChannelName">The name of the channel.</param>
		/// <param name="channelColorKey">The channel color key.</param>
		public void UpdateRendererChannel(AnalogChannelName analogChannelName, string channelColorKey)
		{
			// Analog colours are looked up under the key plus the "Color" suffix, while digital
			// keys are used as they are. The unboxing cast throws if the resource is missing or is
			// not a Color.
			var color = (Color)Application.Current.Resources[channelColorKey + "Color"];

			activeChannelRenderInformation = new ChannelRenderInformation(analogChannelName, null, color);
			// Unlike the other setters this does not raise Invalidated, so the new colour shows
			// only at the next redraw.
			UpdateRenderOptionsInternal();
		}

		/// <summary>
		/// Updates the renderer to show channel specific information.
		/// </summary>
		/// <param name="digitalChannelName">The name of the channel.</param>
		/// <param name="channelColorKey">The channel color key.</param>
		public void UpdateRendererChannel(DigitalChannelName digitalChannelName, string channelColorKey)
		{
			var color = (Color)Application.Current.Resources[channelColorKey];

			activeChannelRenderInformation = new ChannelRenderInformation(null, digitalChannelName, color);
			UpdateRenderOptionsInternal();
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Only NaN is replaced. Infinities and values outside 0..1 are passed through unchanged.
		/// </summary>
		private static double CoerceToValidValue(double desiredValue, double defaultValue)
		{
			if (double.IsNaN(desiredValue))
				return defaultValue;

			return desiredValue;
		}

		// Creates the default channel render info
		private static IChannelRenderInformation CreateDefaultChannelRenderInformationInternal()
		{
			// The default points at Ch1 with the default colour, so the colour cast in
			// UpdateRenderOptionsInternal always has a ChannelRenderInformation to work with.
			return new ChannelRenderInformation(AnalogChannelName.Ch1, null, DefaultColor);
		}

		// Draw the indicators
		private void DrawIndicators(RenderArgs renderArgs)
		{
			var renderTarget = renderArgs.RenderTarget;

			// Now draw each indicator, starting with the area indicators
			foreach (var areaIndicator in areaIndicators)
				DrawAreaIndicator(areaIndicator, renderTarget);

			// Now the horizontal line indicators
			foreach (var horizontalLineIndicator in horizontalLineIndicators)
				DrawHorizontalLineIndicatorInternal(horizontalLineIndicator, renderTarget);

			// Now the vertical line indicators
			foreach (var verticalLineIndicator in verticalLineIndicators)
				DrawVerticalLineIndicatorInternal(verticalLineIndicator, renderTarget);

			// Now draw the point indicators
			if (pointIndicatorsRenderer != null)
				pointIndicatorsRenderer.DrawIndicators(renderArgs, relativeLimitLeft, relativeLimitRight);
		}

		// Draws one area indicator
		private void DrawAreaIndicator(MsoMeasurementAreaIndicator areaIndicator, IRenderTarget renderTarget)
		{
			// Setup a few shortcuts for plot width and height of the quadrant
			var quadrantSize = TargetSize(renderTarget);
			var plotWidth = quadrantSize.Width;
			var plotHeight = quadrantSize.Height;

			// Setup convenience variables
			var relativeTimeOne = CoerceToValidValue(
				areaIndicator.RelativeTimeOne, relativeLimitLeft);
			var relativeTimeTwo = CoerceToValidValue(
				areaIndicator.RelativeTimeTwo, relativeLimitRight);
			var relativeVoltageOne = CoerceToValidValue(
				areaIndicator.RelativeVoltageOne, RelativeVoltageIndicatorStart);
			var relativeVoltageTwo = CoerceToValidValue(
				areaIndicator.RelativeVoltageTwo, RelativeVoltageIndicatorEnd);

			var rectWidth = Math.Abs(relativeTimeTwo - relativeTimeOne) * plotWidth;
			var rectHeight = Math.Abs(relativeVoltageTwo - relativeVoltageOne) * plotHeight;
			// Written as a negated "greater than" so that a NaN width or height also skips
			// drawing. An area with zero width or zero height is not drawn.
			if (!(rectWidth > 0.0 && rectHeight > 0.0))
				return;

			// Draw the area indicator
			var positionOffset = NewPoint(
				(relativeTimeOne + relativeTimeTwo) / 2.0,
				(relativeVoltageTwo + relativeVoltageOne) / 2.0);
			// The position is relative, at the centre of the rectangle, but the size is in pixels.
			// For example, times 0.2 and 0.6 on a 500-wide plot give a 200-pixel-wide rectangle
			// centred at x = 0.4.
			renderTarget.DrawShape(
				highlightRenderOptions, positionOffset,
				PointShape.Rectangle, NewSize(rectWidth, rectHeight));
		}

		// Draws one horizontal line indicator
		private void DrawHorizontalLineIndicatorInternal(
			MsoMeasurementHorizontalLineIndicator horizontalLineIndicator, IRenderTarget renderTarget)
		{
			// The line spans only the current measurement limits, not the whole plot.
			renderTarget.DrawLine(
				dashedLineRenderOptions,
				NewPoint(relativeLimitLeft, horizontalLineIndicator.RelativeVoltage),
				NewPoint(relativeLimitRight, horizontalLineIndicator.RelativeVoltage));
		}

		// Draws one vertical line indicator
		private void DrawVerticalLineIndicatorInternal(
			MsoMeasurementVerticalLineIndicator verticalLineIndicator, IRenderTarget renderTarget)
		{
			renderTarget.DrawLine(
				dashedLineRenderOptions,
				NewPoint(verticalLineIndicator.RelativeTime, RelativeVoltageIndicatorStart),
				NewPoint(verticalLineIndicator.RelativeTime, RelativeVoltageIndicatorEnd));
		}

		private void OnInvalidated()
		{
			if (Invalidated != null)
				Invalidated(this, RenderInvalidatedEventArgs.VisualChange);
		}

		// Update the render target options to reflect this channel
		private void UpdateRenderOptionsInternal()
		{
			// Setup the render options for everything that uses it
			var color = ((ChannelRenderInformation)activeChannelRenderInformation).Color;

			var fillColor = RenderTargetOption.CreateValue(
				RenderTargetOptionsProperty.Fill,
				new SolidColorBrush(Color.FromArgb(FillColorAlpha, color.R, color.G, color.B)));
			// The fill is the channel colour with alpha 33 out of 255, which is about 13% opacity.
			// The outlines and the dashed lines use the opaque colour.
			highlightRenderOptions = highlightRenderOptions.Update(fillColor);
			if (pointIndicatorsRenderer != null)
				pointIndicatorsRenderer.UpdateRenderer(activeChannelRenderInformation);

			// Setup the stroke color
			var strokeColor = RenderTargetOption.CreateValue(
				RenderTargetOptionsProperty.Stroke,
				new SolidColorBrush(color));
			dashedLineRenderOptions = dashedLineRenderOptions.Update(strokeColor);
		}

		// Creates the render options for the dashed lines indicators
		private RenderTargetOptions CreateDashedLineRendererOptionsInternal()
		{
			return new RenderTargetOptions(
				this,
				RenderTargetOption.CreateValue(
					RenderTargetOptionsProperty.StrokeDashArray,
					new DoubleCollection(new[] { ShapeDash, ShapeDash })),
				RenderTargetOption.CreateValue(RenderTargetOptionsProperty.ConsistentStrokeWidth, true),
				RenderTargetOption.CreateValue(RenderTargetOptionsProperty.HighQuality, false));
		}

		// Creates the render options to highlight indicators of various kinds
		private RenderTargetOptions CreateHighlightRendererOptionsInternal()
		{
			return new RenderTargetOptions(this,
				RenderTargetOption.CreateValue(RenderTargetOptionsProperty.HighQuality, false));
		}

		// Creates the indicator renderer
		private IPointIndicatorsRenderer CreatePointIndicatorsRendererInternal()
		{
			return new PointIndicatorsRenderer(this);
		}

		// Shortcut for Size
		private static Size NewSize(double width, double height)
		{
			return new Size(width, height);
		}

		// Shortcut to get target size
		private static Size TargetSize(IRenderTarget renderTarget)
		{
			return renderTarget.Size;
		}

		// Shortcut for Point
		private static Point NewPoint(double x, double y)
		{
			return new Point(x, y);
		}

		// Encapsulates channel render information
		private interface IChannelRenderInformation
		{
			AnalogChannelName? AnalogChannelName { get; }
			DigitalChannelName? DigitalChannelName { get; }
		}

		// The base channel render information
		private abstract class BaseChannelRenderInformation : IChannelRenderInformation
		{
			protected BaseChannelRenderInformation(AnalogChannelName? analogChannelName, DigitalChannelName? digitalChannelName)
			{
				this.analogChannelName = analogChannelName;
				this.digitalChannelName = digitalChannelName;
			}

			private readonly AnalogChannelName? analogChannelName;
			private readonly DigitalChannelName? digitalChannelName;

			AnalogChannelName? IChannelRenderInformation.AnalogChannelName
			{
				get { return analogChannelName; }
			}

			DigitalChannelName? IChannelRenderInformation.DigitalChannelName
			{
				get { return digitalChannelName; }
			}
		}

		// The channel render information
		private sealed class ChannelRenderInformation : BaseChannelRenderInformation
		{
			internal ChannelRenderInformation(
				AnalogChannelName? analogChannelName, DigitalChannelName? digitalChannelName, Color color)
				: base(analogChannelName, digitalChannelName)
			{
				Color = color;
			}

			internal Color Color { get; private set; }
		}

		#endregion

		#region Indicator Renderer

		// An interface to throw off the rendering of individual indicators
		private interface IPointIndicatorsRenderer
		{
			void AddPointIndicator(MsoMeasurementPointIndicator measurementPointIndicator);
			void ClearIndicators();
			void DrawIndicators(RenderArgs renderArgs, double limitLeft, double limitRight);
			void UpdateRenderer(IChannelRenderInformation channelRenderInformation);
		}

		// Private container class for a point indicator
		private sealed class PointIndicator
		{
			internal PointIndicator(MsoMeasurementPointIndicator indicator)
			{
				this.indicator = indicator;

				// Calculate later
				DistanceFromMouseSquared = double.NaN;

				// Not under the mouse until a mouse move says so
				IsMouseOver = false;
			}

			internal MsoMeasurementPointIndicator Indicator
			{
				get { return indicator; }
			}

			internal double DistanceFromMouseSquared { get; set; }

			internal bool IsMouseOver { get; set; }

			private readonly MsoMeasurementPointIndicator indicator;
		}

		// The points indicator class that handles rendering.
		private sealed class PointIndicatorsRenderer : IPointIndicatorsRenderer
		{
			// Constants for the point indicators
			private static readonly PointShape PointIndicatorShape = PointShape.Ellipse;
			/// <summary>
			/// The drawn dot is 10 pixels across, while the invisible hit target is 50 pixels so
			/// the mouse does not need to land exactly on the dot.
			/// </summary>
			private static readonly Size PointIndicatorSize = new Size(10, 10);

			// Constants for the invisible indicators
			private static readonly Size InvisibleIndicatorSize = new Size(50, 50);

			// Constants for text rendering on the mouse over events
			private static readonly double DistanceToShowDisplayTextSquared =
				Math.Pow((InvisibleIndicatorSize.Width - DistanceToShowDisplayMargin) / 2.0, 2);
			private const double DisplayTextFontSize = 12;
			private const double DistanceToShowDisplayMargin = 2.0;

			// Render options for the mouse over state
			private readonly RenderTargetOptions invisibleMouseoverRenderOptions;

			// The ordered list of point indicators ready to be rendered
			private readonly IList<PointIndicator> pointIndicators;

			// The display text formatter
			private readonly GeneralValueFormatter displateTextFormatter;

			// RenderTargetOptions are used for faster rendering, since they describe what is to be drawn
			// This is used for point indicators
			private RenderTargetOptions renderOptions;

			#region Constructors

			// Initializes a new instance of the PointIndicatorsRenderer class
			internal PointIndicatorsRenderer(object renderOwner)
			{
				// Setup collection
				pointIndicators = new List<PointIndicator>();
				displateTextFormatter = new GeneralValueFormatter
				{
					FontFamily = new FontFamily("Arial")
				};

				renderOptions = new RenderTargetOptions(
					renderOwner,
					RenderTargetOption.CreateValue(RenderTargetOptionsProperty.Stroke, new SolidColorBrush(DefaultColor)),
					RenderTargetOption.CreateValue(RenderTargetOptionsProperty.HighQuality, false));

				// The shapes are transparent but filled, so they still receive mouse events.
				// MouseLeave is sent to the same handler and recomputes the distances from the
				// leave position.
				invisibleMouseoverRenderOptions = new RenderTargetOptions(
					renderOptions.Owner,
					RenderTargetOption.CreateSetting(
						RenderTargetOptionsSetting.FillRule, FillRule.Nonzero),
					RenderTargetOption.CreateValue(
						RenderTargetOptionsProperty.Fill, Brushes.Transparent),
					RenderTargetOption.CreateEvent(
						RenderTargetOptionsEvent.MouseMove, OnMouseMove),
					RenderTargetOption.CreateEvent(
						RenderTargetOptionsEvent.MouseLeave, OnMouseMove));
			}

			#endregion

			#region IPointIndicatorsRenderer implementation

			void IPointIndicatorsRenderer.AddPointIndicator(MsoMeasurementPointIndicator measurementPointIndicator)
			{
				pointIndicators.Add(new PointIndicator(measurementPointIndicator));
			}

			void IPointIndicatorsRenderer.ClearIndicators()
			{
				pointIndicators.Clear();
			}

			void IPointIndicatorsRenderer.DrawIndicators(RenderArgs renderArgs, double limitLeft, double limitRight)
			{
				var pointIndicatorCount = pointIndicators.Count;

				// Don't do anything if the point indicator count is empty
				if (pointIndicatorCount == 0)
					return;

				var unit = Unit.None;
				using (var xArray = BufferPool.Default.GetWritableBuffer<double>(pointIndicatorCount, unit))
				using (var yArray = BufferPool.Default.GetWritableBuffer<double>(pointIndicatorCount, unit))
				{
					var xArrayIndexer = xArray.TryGetArrayIndexer();
					var yArrayIndexer = yArray.TryGetArrayIndexer();
					if (xArrayIndexer.HasValue && yArrayIndexer.HasValue)
					{
						var xIndexer = xArrayIndexer.Value;
						var yIndexer = yArrayIndexer.Value;

						// Populate the array
						EnumerableHelper.ForEach(pointIndicators, (pointIndicator, i) =>
						{
							// Setup the indicator
							var indicator = pointIndicator.Indicator;
							xIndexer[i] = indicator.RelativeTime;
							yIndexer[i] = indicator.RelativeVoltage;
						});

						using (var x = xArray.MakeReadable())
						using (var y = yArray.MakeReadable())
						{
							// Draw the large point indicators
							renderArgs.RenderTarget.DrawShapes(
								renderOptions, x, y,
								PointIndicatorShape, PointIndicatorSize);

							// Handles the mouse over stuff
							var mouseOveredIndicators =
								from textIndicator in pointIndicators
								where textIndicator.IsMouseOver && !string.IsNullOrEmpty(textIndicator.Indicator.DisplayText)
								select textIndicator;
							// The hover flags are only refreshed by OnMouseMove, so this uses the
							// state from the last mouse event.
							if (mouseOveredIndicators.Any())
							{
								// There could be multiple indicators that are overlapping each other;
								// We only pick the frontmost one.
								var topZOrderIndicator = mouseOveredIndicators.Aggregate((a, b) =>
									a.DistanceFromMouseSquared < b.DistanceFromMouseSquared ? a : b);
								if (topZOrderIndicator != null)
								{
									var renderTarget = renderArgs.RenderTarget;
									var graphSize = TargetSize(renderTarget);
									var presenterArgs = new ValuePresenterArgs(
										renderArgs, CultureInfo.CurrentCulture, null, DisplayTextFontSize);
									var displayText = topZOrderIndicator.Indicator.DisplayText;
									var relativePosition = new Point(
										topZOrderIndicator.Indicator.RelativeTime,
										topZOrderIndicator.Indicator.RelativeVoltage);
									var alignment = PointAlignment.MiddleRight;
									var offset = new Vector(0, 0);

									// Render the text
									renderTarget.DrawValue(displateTextFormatter, presenterArgs,
										displayText, relativePosition,
										alignment, offset, graphSize);
								}
							}

							// Draw the invisible indicators
							renderArgs.RenderTarget.DrawShapes(
								invisibleMouseoverRenderOptions, x, y,
								PointIndicatorShape, InvisibleIndicatorSize);
						}
					}
				}
			}

			void IPointIndicatorsRenderer.UpdateRenderer(IChannelRenderInformation channelRenderInformation)
			{
				// Setup the render options for everything that uses it
				var color = ((ChannelRenderInformation)channelRenderInformation).Color;

				var strokeColor = RenderTargetOption.CreateValue(
					RenderTargetOptionsProperty.Stroke,
					new SolidColorBrush(color));
				renderOptions = renderOptions.Update(strokeColor);
			}

			#endregion

			#region Private Methods

			// Helper function to calculate the distance to a given horizontal and vertical measurement position
			private static double DistanceToLocationSquared(
				MsoMeasurementPointIndicator pointIndicator, Point location, FrameworkElement sender)
			{
				var pointX = pointIndicator.RelativeTime * sender.ActualWidth;
				// The voltage is flipped because relative voltage 0 is at the bottom, while pixel
				// Y increases downward.
				var pointY = (1.0 - pointIndicator.RelativeVoltage) * sender.ActualHeight;
				var distanceSquared = Math.Pow(location.X - pointX, 2) + Math.Pow(location.Y - pointY, 2);

				// No need to get square root
				return distanceSquared;
			}

			// Helper function used to respond to mouse over events
			private void OnMouseMove(object sender, EventArgs eventArgs)
			{
				var element = (FrameworkElement)sender;
				var mouseArgs = (MouseEventArgs)eventArgs;
				var location = mouseArgs.GetPosition(element);

				// Do this for each indicator
				foreach (var pointIndicator in pointIndicators)
				{
					// Update all the distances ready for the draw method
					pointIndicator.DistanceFromMouseSquared =
						DistanceToLocationSquared(pointIndicator.Indicator, location, element);
					pointIndicator.IsMouseOver = pointIndicator.DistanceFromMouseSquared <= DistanceToShowDisplayTextSquared;
				}

				// Now just invalidate the whole thing
				((MeasurementIndicatorRenderer)renderOptions.Owner).OnInvalidated();
			}

			#endregion
		}

		#endregion
	}
}
