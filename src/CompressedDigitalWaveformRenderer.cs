using System.Collections.Generic;
using System.Linq;
using NationalInstruments.Controls;
using NationalInstruments.Controls.Rendering;
using NationalInstruments.DataInfrastructure;
using NationalInstruments.SoftFrontPanel.Model;

namespace NationalInstruments.SoftFrontPanel.Controls
{
    /// <summary>
    /// Maintains an <see cref="IPrimitiveRenderTarget"/> for rendering the digital plot.
    /// </summary>
    public class CompressedDigitalWaveformRenderer : DigitalPlotRenderer
    {
        /// <summary>
        /// Stroke thickness for CompressedDigitalWaveform with the Standard interpolation.
        /// Empirically determined to look nice.
        /// </summary>
        public const double PlotStrokeThickness = 1.0;

        private readonly RenderTargetOptions options;

        private readonly List<double> lineTimeArray = new List<double>();
        private readonly List<double> lineDataArray = new List<double>();
        private readonly List<double> areaTimeArray = new List<double>();
        private readonly List<double> areaDataArray = new List<double>();

        /// <summary>
        /// Constructor.
        /// </summary>
        public CompressedDigitalWaveformRenderer()
        {
            // Must be set before the options are built, since the Size option is bound to
            // StrokeThicknessProperty.
            this.StrokeThickness = PlotStrokeThickness;
            // Both the brush and the line color follow the Stroke property, so lines and filled
            // areas share one color.
            this.options = new RenderTargetOptions(
                    this,
                    RenderTargetOption.CreateBinding(
                            RenderTargetOptionsProperty.Brush,
                            StrokeProperty),
                    RenderTargetOption.CreateBinding(
                            RenderTargetOptionsProperty.Size,
                            StrokeThicknessProperty),
                    RenderTargetOption.CreateBinding(
                            RenderTargetOptionsProperty.LineColor,
                            StrokeProperty));
        }

        /// <summary>
        /// Gets the supported render modes for this renderer.
        /// </summary>
        public override SupportedRenderModes SupportedRenderModes
        {
            get
            {
                return SupportedRenderModes.BatchedRenderModes;
            }
        }

        /// <summary>
        /// Whether a line is visible for the given start and end times.
        /// </summary>
        /// <param name="startTime">Start time.</param>
        /// <param name="endTime">End time.</param>
        /// <returns>True if the line will be visible.</returns>
        protected static bool IsLineVisible(
            double startTime,
            double endTime)
        {
            // Times here are relative, with the visible span being 0 to 1 inclusive.
            if (IsTimeVisible(startTime) || IsTimeVisible(endTime))
            {
                // some part of this line is visible.
                return true;
            }

            // if we are crossing the visible area then we are visible
            return startTime < 0.0 && endTime > 1.0;
        }

        /// <summary>
        /// Render the given waveform.
        /// </summary>
        /// <param name="renderArgs">
        /// Specifies the render target, the presentationSource used to convert to device
        /// independent pixels, and other details needed to do rendering.
        /// </param>
        protected override void RenderGraphCore(DigitalPlotRenderArgs renderArgs)
        {
            var renderTarget = renderArgs.RenderTarget;

            var index = renderArgs.DigitalPlot.Index;
            var digitalData = renderArgs.DigitalData;
            var relativeTimestamps = renderArgs.RelativeData[0];
            var digitalGraph = renderArgs.DigitalPlot.GraphParent;
            // The line count is taken from the first sample, so every sample is assumed to carry
            // at least that many states.
            var size = digitalData[0].Count;
            var mapper = digitalGraph.DigitalAxis.GetDataMapper();
            // All-zero and all-one states are mapped only to find the vertical positions of low
            // and high for this plot.
            var zeroState = Enumerable.Repeat(DigitalState.Zero, size).ToArray();
            var oneState = Enumerable.Repeat(DigitalState.One, size).ToArray();

            for (var i = 0; i < size; i++)
            {
                double forceDown;
                double forceUp;
                if (renderArgs.RenderGroup)
                {
                    // In group mode every line shares one pair of levels; otherwise each line i
                    // gets its own pair.
                    forceDown = mapper.Map(new DigitalSample(zeroState, index));
                    forceUp = mapper.Map(new DigitalSample(oneState, index));
                }
                else
                {
                    // if we're drawing a normal set of digital lines we want to draw a single
                    // hard stop line per state
                    forceDown = mapper.Map(new DigitalSample(zeroState, index, i));
                    forceUp = mapper.Map(new DigitalSample(oneState, index, i));
                }

                // don't draw at all if our top is above the graph or our bottom is below
                if (forceUp < 0.0 || forceDown > 1.0)
                {
                    continue;
                }

                // Each line restarts at the first timestamp and first state.
                var startTime = relativeTimestamps[0];
                var currentState = digitalData[0][i];

                if (currentState.IsEmpty())
                {
                    // to support generic sample point data, it might be that the first sample
                    // is not configured
                    continue;
                }

                // Starts at 1 because each step draws from the previous kept time to timestamp j;
                // with one timestamp nothing is drawn.
                for (var j = 1; j < relativeTimestamps.Size; j++)
                {
                    var last = j == relativeTimestamps.Size - 1;
                    var endTime = relativeTimestamps[j];
                    var nextState = digitalData[j][i];

                    if (TryAddVisualForState(
                            startTime,
                            endTime,
                            currentState,
                            nextState,
                            forceDown,
                            forceUp,
                            last))
                    {
                        // Only advances when something was drawn, so runs of equal states collapse
                        // into one horizontal segment ending at the change.
                        startTime = endTime;
                        currentState = nextState;
                    }
                }

                // draw the lines up to this point
                this.DrawLines(renderTarget);

                // draw the fill below the lines we just painted
                this.DrawArea(renderTarget, 5);
            }
        }

        /// <summary>
        /// Draw a line at a diagonal.
        /// </summary>
        /// <param name="startTime">Start time.</param>
        /// <param name="endTime">End time.</param>
        /// <param name="startData">Start data.</param>
        /// <param name="endData">End data.</param>
        protected void AddDiagonalLine(
            double startTime,
            double endTime,
            double startData,
            double endData)
        {
            // Both vertices are added together, so the line buffers always hold pairs.
            if (IsLineVisible(startTime, endTime))
            {
                this.AddLineVertex(startTime, startData);
                this.AddLineVertex(endTime, endData);
            }
        }

        /// <summary>
        /// Draw a horizontal line.
        /// </summary>
        /// <param name="startTime">Start time.</param>
        /// <param name="endTime">End time.</param>
        /// <param name="data">Data.</param>
        protected void AddHorizontalLine(
            double startTime,
            double endTime,
            double data)
        {
            if (IsLineVisible(startTime, endTime))
            {
                this.AddLineVertex(startTime, data);
                this.AddLineVertex(endTime, data);
            }
        }

        /// <summary>
        /// Add the given vertex to our list of area vertices.
        /// </summary>
        /// <param name="time">The x value</param>
        /// <param name="data">The y value</param>
        protected void AddAreaVertex(double time, double data)
        {
            this.areaTimeArray.Add(time);
            this.areaDataArray.Add(data);
        }

        /// <summary>
        /// Draws buffered lines up until the maximum line count per figure.
        /// </summary>
        /// <param name="renderTarget">The render target.</param>
        /// <param name="figureSize">size of figures to batch into one DrawFigures</param>
        protected void DrawLines(IRenderTarget renderTarget, int? figureSize = null)
        {
            Display.DrawFigures(
                renderTarget.DrawLines,
                this.options,
                this.lineTimeArray,
                this.lineDataArray,
                figureSize);
        }

        /// <summary>
        /// Draws buffered area. This will draw buffered lines if we exceed our figure count or mismatch brushes.
        /// </summary>
        /// <param name="renderTarget">The render target.</param>
        /// <param name="figureSize">size of figures to batch into one DrawFigures</param>
        protected void DrawArea(IRenderTarget renderTarget, int figureSize)
        {
            Display.DrawFigures(
                renderTarget.DrawArea,
                this.options,
                this.areaTimeArray,
                this.areaDataArray,
                figureSize);
        }

        /// <summary>
        /// Whether a time value is visible, i.e. between 0 and 1.
        /// </summary>
        /// <param name="time">A time value</param>
        /// <returns>True if the given time is visible</returns>
        private static bool IsTimeVisible(double time)
        {
            return time >= 0.0 && time <= 1.0;
        }

        /// <summary>
        /// Based on the current state, next state and whether we are the last time index, update
        /// our lines and areas.
        /// </summary>
        /// <param name="startTime">The start time of the line</param>
        /// <param name="endTime">The end time of the line</param>
        /// <param name="currentState">The current state</param>
        /// <param name="nextState">The next state</param>
        /// <param name="forceDown">What does "down" mean for this data type?</param>
        /// <param name="forceUp">What does "up" mean for this data type?</param>
        /// <param name="lastTimeIndex">Whether we are the last time index</param>
        /// <returns>Whether verticies were added</returns>
        private bool TryAddVisualForState(
            double startTime,
            double endTime,
            DigitalState currentState,
            DigitalState nextState,
            double forceDown,
            double forceUp,
            bool lastTimeIndex)
        {
            if (!currentState.IsIndeterminate())
            {
                // Equal determinate states are merged until the last timestamp, where the pending
                // run must be flushed.
                if (currentState == nextState && !lastTimeIndex)
                {
                    // no need to draw lines for equal states that aren't the last
                    return false;
                }

                // Any determinate state other than Zero is drawn at the high level.
                var levelForState = currentState == DigitalState.Zero ? forceDown : forceUp;
                this.AddHorizontalLine(startTime, endTime, levelForState);

                // draw a line to represent the change in value, but don't count it as a point or
                // it will mess up the decimation
                if (currentState != nextState && !nextState.IsIndeterminate())
                {
                    var nextLevelForState = nextState == DigitalState.Zero ? forceDown : forceUp;
                    this.AddVerticalLine(
                            endTime,
                            levelForState,
                            nextLevelForState);
                }
            }
            else
            {
                // Consecutive indeterminate samples are merged into a single box.
                if (nextState.IsIndeterminate() && !lastTimeIndex)
                {
                    // no need to draw an indeterminate if we are also indeterminate. just buffer
                    // up until we are determinate
                    return false;
                }

                // Five vertices close the rectangle by returning to the first corner.
                this.AddAreaVertex(startTime, forceUp);
                this.AddAreaVertex(startTime, forceDown);
                this.AddAreaVertex(endTime, forceDown);
                this.AddAreaVertex(endTime, forceUp);
                this.AddAreaVertex(startTime, forceUp);
            }

            return true;
        }

        /// <summary>
        /// Add a CompressedDigitalPlot-specific line vertex
        /// </summary>
        /// <param name="time">The time axis value</param>
        /// <param name="data">The data axis value</param>
        private void AddLineVertex(double time, double data)
        {
            this.lineTimeArray.Add(time);
            this.lineDataArray.Add(data);
        }

        /// <summary>
        /// Add a vertical line with the given perpindicular 
        /// </summary>
        /// <param name="time">
        /// The static time value
        /// </param>
        /// <param name="startData">The data value to start the line at</param>
        /// <param name="endData">The data value to end the line at</param>
        private void AddVerticalLine(double time, double startData, double endData)
        {
            // Only the time is tested, so edges exactly at 0 or 1 still draw.
            if (IsTimeVisible(time))
            {
                this.AddLineVertex(time, startData);
                this.AddLineVertex(time, endData);
            }
        }
    }
}
