using System.Collections.Generic;
using System.Windows;

namespace NationalInstruments.SoftFrontPanel.Controls
{
    /// <summary>
    /// Keeps the record of the windows that are open as grayspace (settings and message windows
    /// shown over the application). A window stays registered until it is unregistered.
    /// </summary>
    public sealed class GrayspaceHelper
    {
        private static readonly GrayspaceHelper instance = new GrayspaceHelper();

        private readonly HashSet<Window> grayspaceWindows = new HashSet<Window>();

        private GrayspaceHelper()
        {
        }

        /// <summary>
        /// Gets the one instance.
        /// </summary>
        public static GrayspaceHelper Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Registers a window; registering it again has no further effect.
        /// </summary>
        /// <param name="window">The window.</param>
        public void RegisterGrayspace(Window window)
        {
            grayspaceWindows.Add(window);
        }

        /// <summary>
        /// Unregisters a window; a window that is not registered is ignored.
        /// </summary>
        /// <param name="window">The window.</param>
        public void UnregisterGrayspace(Window window)
        {
            grayspaceWindows.Remove(window);
        }
    }
}
