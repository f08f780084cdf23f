// Stand-in for the product's analytics service, which cannot be had here: it only records each
// event by name through Trace and sends nothing anywhere.
using System.Diagnostics;

namespace NationalInstruments.SoftFrontPanel
{
    /// <summary>
    /// Records usage events.
    /// </summary>
    public sealed class SfpAnalytics
    {
        /// <summary>The shared instance.</summary>
        public static readonly SfpAnalytics Instance = new SfpAnalytics();

        private SfpAnalytics()
        {
        }

        /// <summary>Records that a settings window was popped out.</summary>
        public void PoppedOutSettingsWindow(string name)
        {
            Trace.WriteLine("Popped out settings window: " + name, "SfpAnalytics");
        }
    }
}
