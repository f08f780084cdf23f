/*
 * Exposes a fixed set of routed commands for adding, removing and toggling MSO buses,
 * measurements, digital channels and glitch-trigger channels. Each is created once in a static
 * field and handed out through a read-only property, so every binding and every invoker shares the
 * same instance.
 */
using System.Windows.Input;

namespace NationalInstruments.SoftFrontPanel.Controls {
    public static class MsoCommands
    {
        /// <summary>
        /// RoutedCommand matching is by instance, so a CommandBinding only reacts when it holds the
        /// same object that the invoking control uses.
        /// </summary>
        private static RoutedCommand addMsoBus = new RoutedCommand();
        private static RoutedCommand addMsoMeasurement = new RoutedCommand();
        private static RoutedCommand enableDisableMsoBus = new RoutedCommand();
        private static RoutedCommand enableDisableMsoDigitalChannel = new RoutedCommand();
        private static RoutedCommand enableDisableGlitchTriggerChannel = new RoutedCommand();
        private static RoutedCommand removeMsoBus = new RoutedCommand();
        private static RoutedCommand removeMsoMeasurement = new RoutedCommand();

        public static RoutedCommand AddMsoBus
        {
            get { return addMsoBus; }
        }

        public static RoutedCommand AddMsoMeasurement
        {
            get { return addMsoMeasurement; }
        }

        public static RoutedCommand EnableDisableMsoBus
        {
            get { return enableDisableMsoBus; }
        }

        public static RoutedCommand EnableDisableMsoDigitalChannel
        {
            get { return enableDisableMsoDigitalChannel; }
        }

        public static RoutedCommand EnableDisableGlitchTriggerChannel
        {
            get { return enableDisableGlitchTriggerChannel; }
        }

        public static RoutedCommand RemoveMsoBus
        {
            get { return removeMsoBus; }
        }

        public static RoutedCommand RemoveMsoMeasurement
        {
            get { return removeMsoMeasurement; }
        }

        /// <summary>
        /// Usable as the CanExecute handler for any of these commands; it enables the command
        /// unconditionally and leaves Handled untouched.
        /// </summary>
        public static void CommandCanAlwaysExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
    }
}
