using System.Windows;
using System.Windows.Controls;

namespace NationalInstruments.SoftFrontPanel.Controls
{
	/// <summary>
	/// Contains the buttons found in MAX to close,
	/// minimize, or maximize a top level window.
	/// </summary>
	public partial class SystemButtons : UserControl
	{
		/// <summary>
		/// Creates a new instance of <see cref="SystemButtons"/>.
		/// </summary>
		public SystemButtons()
		{
			InitializeComponent();
			// The buttons bind to this control's own visibility properties rather than to an
			// inherited DataContext.
			SystemButtonsStackPanel.DataContext = this;
		}

		/// <summary>
		/// Triggered when the close button is clicked.
		/// </summary>
		public event RoutedEventHandler ClickClose;

		/// <summary>
		/// Triggered when the maximize button is clicked.
		/// </summary>
		public event RoutedEventHandler ClickMaximize;

		/// <summary>
		/// Triggered when the minimize button is clicked.
		/// </summary>
		public event RoutedEventHandler ClickMinimize;

		/// <summary>
		/// Triggered when the restore button is clicked.
		/// </summary>
		public event RoutedEventHandler ClickRestore;

		/// <summary>
		/// Gets or sets the visibility of the maximize button.
		/// </summary>
		public Visibility MaximizeVisibility
		{
			get { return (Visibility)GetValue(MaximizeVisibilityProperty); }
			set { SetValue(MaximizeVisibilityProperty, value); }
		}

		/// <summary>
		/// Gets or sets the visibility of the restore button.
		/// </summary>
		public Visibility RestoreVisibility
		{
			get { return (Visibility)GetValue(RestoreVisibilityProperty); }
			set { SetValue(RestoreVisibilityProperty, value); }
		}

		/// <summary>
		/// This dependency property controls the visibility of the maximize button.
		/// </summary>
		public static readonly DependencyProperty MaximizeVisibilityProperty =
			DependencyProperty.Register("MaximizeVisibility", typeof(Visibility), typeof(SystemButtons),
			new PropertyMetadata(Visibility.Visible));

		/// <summary>
		/// This dependency property controls the visibility of the restore button.
		/// </summary>
		public static readonly DependencyProperty RestoreVisibilityProperty =
			DependencyProperty.Register("RestoreVisibility", typeof(Visibility), typeof(SystemButtons),
			new PropertyMetadata(Visibility.Collapsed));

		private void OnClickMinimize(object sender, RoutedEventArgs e)
		{
			// Clicks with no subscriber are ignored.
			if (ClickMinimize != null)
			{
				ClickMinimize(sender, e);
			}
		}

		private void OnClickMaximize(object sender, RoutedEventArgs e)
		{
			if (ClickMaximize != null)
			{
				ClickMaximize(sender, e);
			}
		}

		private void OnClickRestore(object sender, RoutedEventArgs e)
		{
			if (ClickRestore != null)
			{
				ClickRestore(sender, e);
			}
		}

		private void OnClickClose(object sender, RoutedEventArgs e)
		{
			if (ClickClose != null)
			{
				ClickClose(sender, e);
			}
		}
	}
}
