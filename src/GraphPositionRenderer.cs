/*
 * Draws a dashed horizontal line, a dashed vertical line, or both across a graph's render target,
 * at positions given as fractions of the target's width and height. Property setters and
 * dependency-property callbacks store the new value and raise Invalidated so the host graph
 * redraws. On each render, IRenderable.Render checks Visible, the Orientation flags and whether
 * the relative position lies in 0..1, then calls the static DrawDashedLine. That method fills
 * pooled x and y buffers with one relative point per dash and draws every dash as a rectangle in a
 * single DrawShapes call.
 */
using System;
using System.Windows;
using System.Windows.Media;
using NationalInstruments.Controls;
using NationalInstruments.Controls.Primitives;
using NationalInstruments.Controls.Rendering;
using NationalInstruments.DataInfrastructure;

namespace NationalInstruments.SoftFrontPanel.Controls
{
    /// <summary>
    /// Renders a cross marker to indicate a given x or y valid value of the <see cref="NationalInstruments.Controls.Primitives.LayeredGraph"/>'s.
    /// Call sites are responsible to provide the correct scaling in the value. 
    /// </summary>
    public sealed class GraphPositionRenderer : FrameworkContentElement, IRenderable
    {
        /// <summary>
        /// Identifies the <see cref="Orientation"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register("Orientation",
                                                                                                    typeof (
                                                                                                        LineRendererOrientation),
                                                                                                    typeof (
                                                                                                        GraphPositionRenderer
                                                                                                        ),
                                                                                                    new PropertyMetadata(
                                                                                                        LineRendererOrientation
                                                                                                            .Both,
                                                                                                        OnOrientationChanged
                                                                                                        ));

        /// <summary>
        /// Identifies the <see cref="DashColor"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty DashColorProperty = DependencyProperty.Register("DashColor",
                                                                                                  typeof (Brush),
                                                                                                  typeof (
                                                                                                      GraphPositionRenderer
                                                                                                      ),
                                                                                                  new PropertyMetadata(
                                                                                                      null,
                                                                                                      OnDashColorChanged
                                                                                                      ));

        /// <summary>
        /// Identifies the <see cref="DashArray"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty DashArrayProperty = DependencyProperty.Register("DashArray",
                                                                                                  typeof (
                                                                                                      DoubleCollection),
                                                                                                  typeof (
                                                                                                      GraphPositionRenderer
                                                                                                      ),
                                                                                                  new PropertyMetadata(
                                                                                                      null,
                                                                                                      OnDashArrayChanged
                                                                                                      ));
        /// <summary>
        /// Starts false, so nothing is drawn until Visible is set to true.
        /// </summary>
        private bool visible;

        /// <summary>
        /// With these defaults a dash plus its gap spans 10 + 5 = 15 pixels along the line.
        /// </summary>
        private int dashThickness = 1;
        private int dashLength = 10;
        private int gapLength = 5;
        /// <summary>
        /// 0.5 places each line in the middle of the target.
        /// </summary>
        private double relativeX = 0.5;
        private double relativeY = 0.5;

        /// <summary>
        /// Built in the constructor and rebuilt only when DashThickness changes; passed to every
        /// DrawShapes call.
        /// </summary>
        private RenderTargetOptions renderOptions;

        /// <summary>
        /// Initializes a new instance of the <see cref="GraphPositionRenderer"/> class.
        /// </summary>
        public GraphPositionRenderer()
        {
            // Puts this renderer on the top layer of the LayeredGraph.
            LayeredGraph.SetPosition(this, GraphLayerPosition.Top);
            // Runs in the constructor so renderOptions is set before the first render.
            UpdateRenderTargetOptions();
        }

        /// <summary>
        /// Occurs when the renderer is invalidated.
        /// </summary>
        public event EventHandler<RenderInvalidatedEventArgs> Invalidated;

        /// <summary>
        /// Gets or sets a flag indicating if this element's rendered content should be visible.
        /// </summary>
        public bool Visible
        {
            get { return visible; }
            set
            {
                // Invalidated is raised only when the value actually changes, so assigning the
                // same value causes no redraw.
                if (visible != value)
                {
                    visible = value;
                    OnInvalidated();
                }
            }
        }

        /// <summary>
        /// Gets or sets the orientation of this <see cref="GraphPositionRenderer"/>.
        /// </summary>
        public LineRendererOrientation Orientation
        {
            get { return (LineRendererOrientation) GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        /// <summary>
        /// Gets or sets the color of the dashes.
        /// </summary>
        public Brush DashColor
        {
            get { return (Brush) GetValue(DashColorProperty); }
            set { SetValue(DashColorProperty, value); }
        }

        /// <summary>
        /// Gets or sets the thickness of the dashes in pixels.
        /// </summary>
        public int DashThickness
        {
            get { return dashThickness; }
            set
            {
                if (dashThickness != value)
                {
                    dashThickness = value;
                    // The options hold the width as a fixed value taken from DashThickness, so
                    // they are rebuilt before invalidating; without this the next render would
                    // still draw the old thickness.
                    UpdateRenderTargetOptions();
                    OnInvalidated();
                }
            }
        }

        /// <summary>
        /// Gets or sets the length of the dashes in pixels.
        /// </summary>
        public int DashLength
        {
            get { return dashLength; }
            set
            {
                if (dashLength != value)
                {
                    // Dash length is read at render time, so unlike DashThickness the render
                    // options need no rebuild.
                    dashLength = value;
                    OnInvalidated();
                }
            }
        }

        /// <summary>
        /// Gets or sets the length of the gaps in pixels.
        /// </summary>
        public int GapLength
        {
            get { return gapLength; }
            set
            {
                if (gapLength != value)
                {
                    gapLength = value;
                    OnInvalidated();
                }
            }
        }

        /// <summary>
        /// Gets or sets the relative offset from this <see cref="GraphPositionRenderer"/>'s origin to its actual X
        /// position. Should be a value between 0 or 1.
        /// </summary>
        public double RelativeX
        {
            get { return relativeX; }
            set
            {
                // The value is not clamped; outside 0..1 it is stored, but Render then skips the
                // vertical line.
                if (relativeX != value)
                {
                    relativeX = value;
                    OnInvalidated();
                }
            }
        }

        /// <summary>
        /// Gets or sets the relative offset from this <see cref="GraphPositionRenderer"/>'s origin to its actual Y
        /// position.
        /// </summary>
        public double RelativeY
        {
            get { return relativeY; }
            set
            {
                // The value is not clamped; outside 0..1 it is stored, but Render then skips the
                // horizontal line.
                if (relativeY != value)
                {
                    relativeY = value;
                    OnInvalidated();
                }
            }
        }

        /// <summary>
        /// Gets or sets the array containing dash lengths for dashes and gaps.
        /// </summary>
        /// <remarks>
        /// The first element is the dash length.
        /// The second element is gap length.
        /// </remarks>
        public DoubleCollection DashArray
        {
            get { return (DoubleCollection) GetValue(DashArrayProperty); }
            set { SetValue(DashArrayProperty, value); }
        }

        SupportedRenderModes IRenderable.SupportedRenderModes
        {
            get { return SupportedRenderModes.All; }
        }

        void IRenderable.Render(RenderArgs renderArgs)
        {
            // A hidden renderer draws nothing, whatever the other properties are.
            if (!visible)
            {
                return;
            }

            // The horizontal line is placed by relativeY and the vertical one by relativeX. Each
            // call passes a single flag, so with Both the two lines are drawn by separate calls.
            if (Orientation.HasFlag(LineRendererOrientation.Horizontal) && IsOnScreen(relativeY))
            {
                DrawDashedLine(renderArgs, LineRendererOrientation.Horizontal);
            }
            if (Orientation.HasFlag(LineRendererOrientation.Vertical) && IsOnScreen(relativeX))
            {
                DrawDashedLine(renderArgs, LineRendererOrientation.Vertical);
            }
        }

        internal static void DrawDashedLine(IRenderTarget renderTarget,
                                            RenderTargetOptions renderOptions,
                                            LineRendererOrientation orientation,
                                            double relativeX,
                                            double relativeY,
                                            int dashLength,
                                            int dashThickness,
                                            int gapLength)
        {
            // Dash positions are later divided by these sizes, so every coordinate given to
            // DrawShapes is relative to the target, not in pixels.
            Size targetSize = TargetSize(renderTarget);

            double width = targetSize.Width;
            double height = targetSize.Height;

            // Stays 0 when the orientation has neither flag or the length along the line is 0,
            // which the check below turns into an early return.
            int dashes = 0;
            // The distance from the start of one dash to the start of the next.
            int stride = dashLength + gapLength;
            Size dashSize = NewSize();
            double originX = 0;
            double originY = 0;

            // Vertical is tested first, so if Both is passed only the vertical line is drawn.
            if (orientation.HasFlag(LineRendererOrientation.Vertical))
            {
                // Rounds up so the dashes cover the whole height; for a height of 100 and a stride
                // of 15, Ceiling(6.67) gives 7 dashes, the last reaching past the edge.
                dashes = (int) Math.Ceiling(height / stride);
                dashSize.Width = dashThickness;
                dashSize.Height = dashLength;
                // Every dash of a vertical line shares this x, so it is computed once; only y
                // changes per dash.
                originX = CenterRelativeOffsetOnPixel(relativeX, width);
            }
            else if (orientation.HasFlag(LineRendererOrientation.Horizontal))
            {
                dashes = (int) Math.Ceiling(width / stride);
                dashSize.Width = dashLength;
                dashSize.Height = dashThickness;
                // Every dash of a horizontal line shares this y; only x changes per dash.
                originY = CenterRelativeOffsetOnPixel(relativeY, height);
            }
            if ( dashes == 0)
            {
                return;
            }

            // Buffers come from the shared pool, sized to the dash count, and the using blocks
            // release them after drawing.
            using ( WritableBuffer<double> xBuffer = BufferPool.Default.GetWritableBuffer<double>(dashes, Unit.None) )
            using ( WritableBuffer<double> yBuffer = BufferPool.Default.GetWritableBuffer<double>(dashes, Unit.None) )
            {
                WritableBuffer<double>.ArrayDataStoreIndexer xArr = xBuffer.TryGetArrayIndexer().Value;
                WritableBuffer<double>.ArrayDataStoreIndexer yArr = yBuffer.TryGetArrayIndexer().Value;

                for ( int i = 0; i < dashes; i++ )
                {
                    if ( orientation.HasFlag(LineRendererOrientation.Vertical) )
                    {
                        // The dash start plus half a dash gives its midpoint in pixels, made
                        // relative by dividing by the height. With stride 15, dash length 10 and
                        // height 100, dash 2 is at (30 + 5) / 100 = 0.35. dashLength / 2 is
                        // integer division, so an 11-pixel dash adds 5.
                        originY = ((i * stride) + (dashLength / 2)) / height;
                    }
                    else if ( orientation.HasFlag( LineRendererOrientation.Horizontal ) )
                    {
                        // Same midpoint as for the vertical case, made relative to the width.
                        originX = ((i * stride) + (dashLength / 2)) / width;
                    }

                    xArr[i] = originX;
                    yArr[i] = originY;
                }
                
                using ( var xRead = xBuffer.MakeReadable() )
                using ( var yRead = yBuffer.MakeReadable() )
                {
                    // One call draws all dashes, each a rectangle of dashSize, using the color and
                    // width in renderOptions.
                    renderTarget.DrawShapes(renderOptions, xRead, yRead, PointShape.Rectangle, dashSize);
                }
            }
        }

        /// <summary>
        /// Snaps a relative position to the middle of the pixel it falls in, so the line sits on a
        /// whole pixel.
        /// </summary>
        private static double CenterRelativeOffsetOnPixel(double relativeOffset, double targetSize)
        {
            // For 0.5 of 200 pixels: Floor(100) + 0.5 = 100.5, and 100.5 / 200 = 0.5025, the
            // center of pixel 100.
            return (Math.Floor(relativeOffset * targetSize) + 0.5) / targetSize;
        }

        private static bool IsOnScreen(double relativeValue)
        {
            // Both ends are inclusive, so a line exactly on the edge at 0 or 1 is still drawn.
            return relativeValue >= 0 && relativeValue <= 1;
        }

        private void OnInvalidated()
        {
            if (Invalidated != null)
            {
                // VisualChange asks the host graph to redraw this renderer.
                Invalidated(this, RenderInvalidatedEventArgs.VisualChange);
            }
        }

        private void DrawDashedLine(RenderArgs renderArgs, LineRendererOrientation orientation)
        {
            // Passes the current field values, so a render always uses the latest settings.
            DrawDashedLine(renderArgs.RenderTarget, renderOptions, orientation, relativeX, relativeY, dashLength, dashThickness, gapLength);
        }

        private static void OnOrientationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GraphPositionRenderer renderer = (GraphPositionRenderer) d;
            // Orientation is read again on each render, so only a redraw is needed.
            renderer.OnInvalidated();
        }

        private static void OnDashColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GraphPositionRenderer renderer = (GraphPositionRenderer) d;
            // renderOptions binds to DashColorProperty rather than copying the brush, so a new
            // color only needs a redraw.
            renderer.OnInvalidated();
        }

        private static void OnDashArrayChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GraphPositionRenderer renderer = (GraphPositionRenderer) d;
            DoubleCollection newValues = (DoubleCollection) e.NewValue;
            // The first two values are the dash then the gap; fractional values are truncated to
            // whole pixels. A null DashArray, or one with fewer than two values, leaves the lengths
            // as they are. DashLength and GapLength changed directly do not update DashArray.
            if (newValues != null && newValues.Count >= 2)
            {
                renderer.dashLength = (int) newValues[0];
                renderer.gapLength = (int) newValues[1];
            }

            // A redraw is requested even when the new DashArray was ignored.
            renderer.OnInvalidated();
        }

        private static Size NewSize()
        {
            return new Size();
        }

        private static Size TargetSize(IRenderTarget renderTarget)
        {
            return renderTarget.Size;
        }

        private void UpdateRenderTargetOptions()
        {
            // Combines a solid-color brush bound to DashColor with a width fixed to DashThickness
            // converted to double.
            renderOptions = new RenderTargetOptions(this,
                                                    RenderTargetOption.CreateBinding(
                                                        RenderTargetOptionsProperty.SolidColorBrush,
                                                        DashColorProperty),
                                                    RenderTargetOption.CreateValue(
                                                        RenderTargetOptionsProperty.Width, (double) DashThickness));
        }
    }
}
