// Stand-in for the vendor's render target (NationalInstruments.Controls.Rendering): the surface that
// MixedGraph hands its renderers in each render pass. It draws what they ask for on a WPF
// DrawingContext with the stroke and fill of the options given, at once, and records the MouseMove and
// MouseLeave handlers of those options for the graph to call: no hit testing, no caching or batching.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using NationalInstruments.DataInfrastructure;

namespace NationalInstruments.Controls.Rendering
{
    /// <summary>
    /// Draws on a <see cref="DrawingContext"/> of <see cref="Size"/> pixels. Relative positions
    /// run from 0 to 1 across the target, y from the bottom; the offset and area of a value are
    /// relative too. Lines and shape outlines take the Stroke or LineColor brush, Width or Size
    /// thick (1 when neither is given), dashed by StrokeDashArray; areas and shapes are filled with
    /// Fill, Brush or SolidColorBrush. A figure that has no brush for a part leaves that part out.
    /// </summary>
    internal sealed class DrawingContextRenderTarget : IRenderTarget
    {
        // The indices where Display.DrawFigures (src/) starts each new figure of a buffer.
        private const string FigureStarts = "Remove Locations";

        private readonly DrawingContext context;
        private readonly double pixelsPerDip;
        private readonly Brush foreground;

        public DrawingContextRenderTarget(DrawingContext context, Size size, double pixelsPerDip, Brush foreground)
        {
            this.context = context;
            this.Size = size;
            this.pixelsPerDip = pixelsPerDip;
            this.foreground = foreground;
        }

        public Size Size { get; }

        /// <summary>Gets the MouseMove and MouseLeave handlers of the options drawn with so far, each once.</summary>
        internal HashSet<(RenderTargetOptionsEvent Event, EventHandler Handler)> MouseHandlers { get; } = new HashSet<(RenderTargetOptionsEvent, EventHandler)>();

        public void DrawLines(RenderTargetOptions options, Buffer<double> x, Buffer<double> y)
        {
            this.RecordMouseHandlers(options);
            this.context.DrawGeometry(null, GetPen(options), this.MakeFigures(x, y, false));
        }

        public void DrawArea(RenderTargetOptions options, Buffer<double> x, Buffer<double> y)
        {
            this.RecordMouseHandlers(options);
            this.context.DrawGeometry(GetFill(options), null, this.MakeFigures(x, y, true));
        }

        public void DrawShapes(RenderTargetOptions options, Buffer<double> x, Buffer<double> y, PointShape shape, Size size)
        {
            for (var i = 0; i < Math.Min(x.Size, y.Size); i++)
            {
                this.DrawShape(options, new Point(x[i], y[i]), shape, size);
            }
        }

        public void DrawShape(RenderTargetOptions options, Point position, PointShape shape, Size size)
        {
            this.RecordMouseHandlers(options);
            var center = this.ToPixels(position);
            if (shape == PointShape.Ellipse)
            {
                this.context.DrawEllipse(GetFill(options), GetPen(options), center, size.Width / 2, size.Height / 2);
            }
            else
            {
                var corner = new Point(center.X - (size.Width / 2), center.Y - (size.Height / 2));
                this.context.DrawRectangle(GetFill(options), GetPen(options), new Rect(corner, size));
            }
        }

        public void DrawLine(RenderTargetOptions options, Point start, Point end)
        {
            this.RecordMouseHandlers(options);
            var pen = GetPen(options);
            if (pen != null)
            {
                this.context.DrawLine(pen, this.ToPixels(start), this.ToPixels(end));
            }
        }

        /// <summary>
        /// Draws <paramref name="value"/> in the formatter's font (when it is a
        /// <see cref="GeneralValueFormatter"/> with one), on one line cut to the area, which is
        /// taken no larger than the target, in the foreground of the args or else of the graph.
        /// </summary>
        public void DrawValue(ValueFormatter formatter, ValuePresenterArgs args, string value, Point position, PointAlignment alignment, Vector offset, Size area)
        {
            var family = (formatter as GeneralValueFormatter)?.FontFamily ?? SystemFonts.MessageFontFamily;
            var text = new FormattedText(
                value,
                args.Culture,
                FlowDirection.LeftToRight,
                new Typeface(family, FontStyles.Normal, FontWeights.Normal, FontStretches.Normal),
                args.FontSize,
                args.Foreground ?? this.foreground,
                this.pixelsPerDip);
            text.MaxLineCount = 1;
            text.Trimming = TextTrimming.CharacterEllipsis;
            text.MaxTextWidth = Math.Min(Math.Max(area.Width, 0), 1) * this.Size.Width;
            text.MaxTextHeight = Math.Max(Math.Min(area.Height, 1) * this.Size.Height, 1);

            var anchor = this.ToPixels(position + offset);
            var left = alignment == PointAlignment.MiddleCenter ? anchor.X - (text.Width / 2) : anchor.X;
            this.context.DrawText(text, new Point(left, anchor.Y - (text.Height / 2)));
        }

        private void RecordMouseHandlers(RenderTargetOptions options)
        {
            foreach (var renderEvent in new[] { RenderTargetOptionsEvent.MouseMove, RenderTargetOptionsEvent.MouseLeave })
            {
                var handler = options.GetHandler(renderEvent);
                if (handler != null)
                {
                    this.MouseHandlers.Add((renderEvent, handler));
                }
            }
        }

        private static Pen GetPen(RenderTargetOptions options)
        {
            var brush = (options.GetValue(RenderTargetOptionsProperty.Stroke) ?? options.GetValue(RenderTargetOptionsProperty.LineColor)) as Brush;
            if (brush == null)
            {
                return null;
            }

            var width = options.GetValue(RenderTargetOptionsProperty.Width) ?? options.GetValue(RenderTargetOptionsProperty.Size) ?? 1.0;
            var pen = new Pen(brush, Convert.ToDouble(width));
            if (options.GetValue(RenderTargetOptionsProperty.StrokeDashArray) is IEnumerable<double> dashes)
            {
                pen.DashStyle = new DashStyle(dashes, 0);
            }

            return pen;
        }

        private static Brush GetFill(RenderTargetOptions options)
        {
            return (options.GetValue(RenderTargetOptionsProperty.Fill)
                ?? options.GetValue(RenderTargetOptionsProperty.Brush)
                ?? options.GetValue(RenderTargetOptionsProperty.SolidColorBrush)) as Brush;
        }

        private Point ToPixels(Point relative)
        {
            return new Point(relative.X * this.Size.Width, (1 - relative.Y) * this.Size.Height);
        }

        /// <summary>
        /// Makes one figure of the points of <paramref name="x"/> and <paramref name="y"/>, or one
        /// per run that the buffer's figure-start indices mark; closed and filled for an area.
        /// </summary>
        private StreamGeometry MakeFigures(Buffer<double> x, Buffer<double> y, bool area)
        {
            var count = Math.Min(x.Size, y.Size);
            var starts = NamedIndicesTrait.GetAllIndices(x.Traits, FigureStarts)
                .Where(index => index > 0 && index < count)
                .Concat(new[] { 0, count })
                .Distinct()
                .OrderBy(index => index)
                .ToList();

            var geometry = new StreamGeometry();
            using (var figures = geometry.Open())
            {
                for (var f = 0; f + 1 < starts.Count; f++)
                {
                    figures.BeginFigure(this.ToPixels(new Point(x[starts[f]], y[starts[f]])), area, area);
                    for (var i = starts[f] + 1; i < starts[f + 1]; i++)
                    {
                        figures.LineTo(this.ToPixels(new Point(x[i], y[i])), true, false);
                    }
                }
            }

            return geometry;
        }
    }
}
