namespace NationalInstruments.SoftFrontPanel.Controls
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Forms;

    using NationalInstruments.Controls.Rendering;
    using NationalInstruments.DataInfrastructure;

    /// <summary>
    /// Static class of DPI related functions.
    /// </summary>
    public static class Display
    {
        /// <summary>
        /// 100% DPI size.
        /// </summary>
        public const double Windows100PercentDPI = 96;

        /// <summary>
        /// Gets the X DPI factor.
        /// </summary>
        /// <returns>X DPI factor.</returns>
        public static double GetXDpiFactor()
        {
            using (var form = new Form())
            using (System.Drawing.Graphics g = form.CreateGraphics())
            {
                return g.DpiX / Windows100PercentDPI;
            }
        }

        /// <summary>
        /// Gets the Y DPI factor.
        /// </summary>
        /// <returns>Y DPI factor.</returns>
        public static double GetYDpiFactor()
        {
            using (var form = new Form())
            using (System.Drawing.Graphics g = form.CreateGraphics())
            {
                return g.DpiY / Windows100PercentDPI;
            }
        }

        /// <summary>
        /// Draw the figures as a single data set.
        /// </summary>
        /// <param name="render">Render to target.</param>
        /// <param name="options">Render target options.</param>
        /// <param name="timeArray">Time array.</param>
        /// <param name="dataArray">Data array.</param>
        /// <param name="figureSize">Figure Size.</param>
        public static void DrawFigures(Action<RenderTargetOptions, Buffer<double>, Buffer<double>> render, RenderTargetOptions options, ICollection<double> timeArray, ICollection<double> dataArray, int? figureSize)
        {
            if (timeArray.Count == 0)
            {
                return;
            }

            int[] removeIndicies = null;
            if (figureSize != null)
            {
                removeIndicies = new int[timeArray.Count / figureSize.Value];
                for (int i = 1; i < removeIndicies.Length; i++)
                {
                    removeIndicies[i] = removeIndicies[i - 1] + figureSize.Value;
                }
            }

            using (var timeBuffer = BufferPool.Default.GetBuffer(timeArray, Unit.None))
            using (var dataBuffer = BufferPool.Default.GetBuffer(dataArray, Unit.None))
            {
                if (figureSize != null)
                {
                    timeBuffer.Traits.Add(new NamedIndicesTrait(new TraitScope(0, timeBuffer.Size), "Remove Locations", removeIndicies));
                    dataBuffer.Traits.Add(new NamedIndicesTrait(new TraitScope(0, dataBuffer.Size), "Remove Locations", removeIndicies));
                }

                render(options, timeBuffer, dataBuffer);
            }

            timeArray.Clear();
            dataArray.Clear();
        }
    }
}
