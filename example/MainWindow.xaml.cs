using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using NationalInstruments.Controls;
using NationalInstruments.SoftFrontPanel.Controls;

namespace Example
{
    /// <summary>
    /// The example's window: one of each control, set up in code where a property takes a Range or a rule.
    /// </summary>
    public partial class MainWindow : ApplicationWindow
    {
        /// <summary>
        /// Creates the window and gives the controls their ranges, values and the IP address rule.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();

            Frequency.Range = new Range<double>(0, 1000);
            Frequency.UpdateSupportedMetricPrefixes(new[] { MetricPrefix.None, MetricPrefix.Kilo }, MetricPrefix.None);
            Frequency.Value = 440;

            // FullRange first: Amplitude and Offset are coerced into it.
            AmplitudeOffset.FullRange = new Range<double>(-5, 5);
            AmplitudeOffset.Amplitude = 4;
            AmplitudeOffset.Offset = 0;

            var binding = new Binding(nameof(IpAddress)) { Source = this, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged };
            binding.ValidationRules.Add(IpAddressValidationRuleBase.CreateIpAddressValidationRule());
            IpAddressBox.SetBinding(TextBox.TextProperty, binding);
        }

        /// <summary>
        /// Gets or sets the address typed into the IP address box.
        /// </summary>
        public string IpAddress { get; set; } = "192.168.0.10";

        private void OnShowMessage(object sender, RoutedEventArgs e)
        {
            SkinnedMessageBox.Show(this, "This is a SkinnedMessageBox.", "Example", MessageBoxButton.OKCancel);
        }
    }
}
