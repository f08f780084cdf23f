/*
 * A user control whose content comes from its XAML markup.
 */
using System.Windows.Controls;

namespace NationalInstruments.SoftFrontPanel.Controls
{
	internal partial class MessageBoxContent : UserControl
	{
		public MessageBoxContent()
		{
			// Loads the markup; named elements stay null until this runs.
			InitializeComponent();
		}		
	}
}
