// Stand-in for the vendor's rendering surface (NationalInstruments.Controls.Rendering): the render
// target that renderers draw on, the render arguments, and the renderable contract. MixedGraph's
// render pass draws through DrawingContextRenderTarget.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using NationalInstruments.Controls;
using NationalInstruments.DataInfrastructure;

namespace NationalInstruments.Controls.Rendering
{
    /// <summary>
    /// The ways of rendering that a renderer supports.
    /// </summary>
    [Flags]
    public enum SupportedRenderModes
    {
        /// <summary>Drawing into a bitmap.</summary>
        Raster = 1,

        /// <summary>Drawing as vector figures.</summary>
        Vector = 2,

        /// <summary>Drawing through the graphics hardware.</summary>
        Hardware = 4,

        /// <summary>The modes that draw batched buffers: raster and hardware.</summary>
        BatchedRenderModes = Raster | Hardware,

        /// <summary>Every mode.</summary>
        All = Raster | Vector | Hardware,
    }

    /// <summary>
    /// Shapes drawn at points.
    /// </summary>
    public enum PointShape
    {
        /// <summary>A rectangle.</summary>
        Rectangle,

        /// <summary>An ellipse.</summary>
        Ellipse,
    }

    /// <summary>
    /// Where drawn text sits against its point.
    /// </summary>
    public enum PointAlignment
    {
        /// <summary>Centred on the point.</summary>
        MiddleCenter,

        /// <summary>Vertically centred, to the right of the point.</summary>
        MiddleRight,
    }

    /// <summary>
    /// A surface to draw on. Points and buffers hold relative positions (0 to 1 across the target,
    /// 0 at the bottom); sizes are in pixels.
    /// </summary>
    public interface IRenderTarget
    {
        /// <summary>Gets the size of the target in pixels.</summary>
        Size Size { get; }

        /// <summary>Draws lines through the points of <paramref name="x"/> and <paramref name="y"/>.</summary>
        void DrawLines(RenderTargetOptions options, Buffer<double> x, Buffer<double> y);

        /// <summary>Fills the area outlined by the points of <paramref name="x"/> and <paramref name="y"/>.</summary>
        void DrawArea(RenderTargetOptions options, Buffer<double> x, Buffer<double> y);

        /// <summary>Draws a shape of <paramref name="size"/> at each point.</summary>
        void DrawShapes(RenderTargetOptions options, Buffer<double> x, Buffer<double> y, PointShape shape, Size size);

        /// <summary>Draws a shape of <paramref name="size"/> at <paramref name="position"/>.</summary>
        void DrawShape(RenderTargetOptions options, Point position, PointShape shape, Size size);

        /// <summary>Draws a line.</summary>
        void DrawLine(RenderTargetOptions options, Point start, Point end);

        /// <summary>Draws a formatted value at <paramref name="position"/>, moved by <paramref name="offset"/>, within <paramref name="area"/>.</summary>
        void DrawValue(ValueFormatter formatter, ValuePresenterArgs args, string value, Point position, PointAlignment alignment, Vector offset, Size area);
    }

    /// <summary>
    /// The arguments of one render.
    /// </summary>
    public class RenderArgs
    {
        /// <summary>Initializes arguments that draw on <paramref name="renderTarget"/>.</summary>
        public RenderArgs(IRenderTarget renderTarget)
        {
            this.RenderTarget = renderTarget;
        }

        /// <summary>Gets the target to draw on.</summary>
        public IRenderTarget RenderTarget { get; }
    }

    /// <summary>
    /// Event data of a renderer asking to be drawn again.
    /// </summary>
    public sealed class RenderInvalidatedEventArgs : EventArgs
    {
        /// <summary>A change of what is shown.</summary>
        public static readonly RenderInvalidatedEventArgs VisualChange = new RenderInvalidatedEventArgs();

        private RenderInvalidatedEventArgs()
        {
        }
    }

    /// <summary>
    /// Something that a graph renders.
    /// </summary>
    public interface IRenderable
    {
        /// <summary>Gets the ways of rendering supported.</summary>
        SupportedRenderModes SupportedRenderModes { get; }

        /// <summary>Raised when what the renderable draws has changed.</summary>
        event EventHandler<RenderInvalidatedEventArgs> Invalidated;

        /// <summary>Renders.</summary>
        void Render(RenderArgs renderArgs);
    }

    /// <summary>
    /// How a drawn value is presented.
    /// </summary>
    public sealed class ValuePresenterArgs
    {
        /// <summary>Initializes the presentation of a value drawn in <paramref name="renderArgs"/>.</summary>
        public ValuePresenterArgs(RenderArgs renderArgs, CultureInfo culture, Brush foreground, double fontSize)
        {
            this.Culture = culture;
            this.Foreground = foreground;
            this.FontSize = fontSize;
        }

        internal CultureInfo Culture { get; }

        internal Brush Foreground { get; }

        internal double FontSize { get; }
    }
}
