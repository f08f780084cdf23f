using System.Windows.Input;

namespace NationalInstruments.SoftFrontPanel.Controls
{
	/// <summary>
	/// Commands commonly used across the platform.
	/// </summary>
	public static class SoftFrontPanelCommands
	{
		/// <summary>
		/// Triggered when remove device configuration using SFP GUI is clicked.
		/// </summary>
		public static RoutedCommand RemoveDeviceConfiguration
		{
			// One shared instance, so every command binding refers to the same command.
			get { return removeDeviceConfiguration; }
		}

		/// <summary>
		/// This can be used for the commands to make them enabled always
		/// </summary>
		/// <param name="sender">The sender of the event</param>
		/// <param name="e">The event's parameter.</param>
		public static void CommandCanAlwaysExecute(object sender, CanExecuteRoutedEventArgs e)
		{
			// Use as the CanExecute handler of a CommandBinding to keep the command always
			// enabled.
			e.CanExecute = true;
		}

		private static RoutedCommand removeDeviceConfiguration = new RoutedCommand();
	}
}
