// Stand-in for the vendor's digital plot renderer base (NationalInstruments.Controls): its stroke
// properties, its render hook and the vertical positions of a plot, which come from the digital
// axis's mapper. MixedGraph's render pass calls the hook through RenderGraph for each shown digital
// plot that has this renderer.
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using NationalInstruments.Controls.Data;
using NationalInstruments.Controls.Rendering;
using NationalInstruments.DataInfrastructure;

namespace NationalInstruments.Controls
{
    /// <summary>
    /// Renders the digital plot of a <see cref="MixedGraph"/>.
    /// </summary>
    public abstract class DigitalPlotRenderer : DependencyObject
    {
        /// <summary>Identifies the <see cref="Stroke"/> property.</summary>
        public static readonly DependencyProperty StrokeProperty =
            DependencyProperty.Register("Stroke", typeof(Brush), typeof(DigitalPlotRenderer));

        /// <summary>Identifies the <see cref="StrokeThickness"/> property.</summary>
        public static readonly DependencyProperty StrokeThicknessProperty =
            DependencyProperty.Register("StrokeThickness", typeof(double), typeof(DigitalPlotRenderer));

        /// <summary>Gets or sets the brush of lines and areas.</summary>
        public Brush Stroke
        {
            get { return (Brush)this.GetValue(StrokeProperty); }
            set { this.SetValue(StrokeProperty, value); }
        }

        /// <summary>Gets or sets the width of lines.</summary>
        public double StrokeThickness
        {
            get { return (double)this.GetValue(StrokeThicknessProperty); }
            set { this.SetValue(StrokeThicknessProperty, value); }
        }

        /// <summary>Gets the ways of rendering supported.</summary>
        public abstract SupportedRenderModes SupportedRenderModes { get; }

        /// <summary>Renders one digital plot: calls <see cref="RenderGraphCore"/>.</summary>
        public void RenderGraph(DigitalPlotRenderArgs renderArgs)
        {
            this.RenderGraphCore(renderArgs);
        }

        /// <summary>Renders one digital plot.</summary>
        protected abstract void RenderGraphCore(DigitalPlotRenderArgs renderArgs);

        /// <summary>
        /// Gets the relative heights of the ForceUp, ForceDown and ForceOff levels of
        /// <paramref name="plot"/> as a whole, from its graph's digital axis mapper.
        /// </summary>
        protected IDictionary<DigitalState, double> GenerateVerticalPositionsTable(DigitalPlot plot)
        {
            var mapper = plot.GraphParent.DigitalAxis.GetDataMapper();
            var table = new Dictionary<DigitalState, double>();
            foreach (var state in new[] { DigitalState.ForceUp, DigitalState.ForceDown, DigitalState.ForceOff })
            {
                table[state] = mapper.Map(new DigitalSample(new[] { state }, plot.Index));
            }

            return table;
        }
    }

    /// <summary>
    /// The arguments of rendering one digital plot.
    /// </summary>
    public class DigitalPlotRenderArgs : RenderArgs
    {
        /// <summary>Initializes the arguments.</summary>
        public DigitalPlotRenderArgs(IRenderTarget renderTarget, DigitalPlot digitalPlot, Buffer<DigitalSample> digitalData, RelativeDataCollection relativeData, bool renderGroup)
            : base(renderTarget)
        {
            this.DigitalPlot = digitalPlot;
            this.DigitalData = digitalData;
            this.RelativeData = relativeData;
            this.RenderGroup = renderGroup;
        }

        /// <summary>Gets the plot rendered.</summary>
        public DigitalPlot DigitalPlot { get; }

        /// <summary>Gets the samples.</summary>
        public Buffer<DigitalSample> DigitalData { get; }

        /// <summary>Gets the mapped data; entry 0 holds the relative times of the samples.</summary>
        public RelativeDataCollection RelativeData { get; }

        /// <summary>Gets whether the lines are drawn together as one group.</summary>
        public bool RenderGroup { get; }
    }
}
