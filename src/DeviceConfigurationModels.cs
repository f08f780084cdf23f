using System.Windows.Controls;
using System.Windows;
using NationalInstruments.SoftFrontPanel.Model;
using System.Globalization;

namespace NationalInstruments.SoftFrontPanel.Controls
{
    /// <summary>
    /// Plain old wrapper for the original name.
    /// </summary>
    public sealed class DeviceConfigurationOriginalName
    {
        /// <summary>
        /// Gets or sets the original name.
        /// </summary>
        /// <value>
        /// The original name.
        /// </value>
        public string OriginalName
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Validates a name against the given configuration storage.
    /// </summary>
    public sealed class DeviceConfigurationValidationRule : ValidationRule
    {
        /// <summary>
        /// Gets or sets the configuration storage.
        /// </summary>
        /// <value>
        /// The configuration storage.
        /// </value>
        public IConfigurationStorage ConfigurationStorage
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the helper.
        /// </summary>
        /// <value>
        /// The helper.
        /// </value>
        public DeviceConfigurationValidationRuleHelper Helper
        {
            get;
            set;
        }

        /// <summary>
        /// When overridden in a derived class, performs validation checks on a value.
        /// </summary>
        /// <param name="value">The value from the binding target to check.</param>
        /// <param name="cultureInfo">The culture to use in this rule.</param>
        /// <returns>
        /// A <see cref="T:System.Windows.Controls.ValidationResult"></see> object.
        /// </returns>
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            // A non-string value throws an invalid cast; null passes through to the storage.
            string nameToValidate = (string)value;
            // Both ConfigurationStorage and Helper must be set before validation runs, or this
            // throws.
            IValidationResult result = ConfigurationStorage.ValidateName(nameToValidate, Helper.OriginalNameString);
            // The storage decides validity; passing the original name lets it treat that name
            // differently from other names.
            return new ValidationResult(result.IsValid, result.ErrorMessage);
        }
    }

    /// <summary>
    /// Pierces a dereference for the original name.
    /// </summary>
    public sealed class DeviceConfigurationValidationRuleHelper : DependencyObject
    {
        /// <summary>
        /// Held on a DependencyObject so the original name can be supplied by binding, which a
        /// plain ValidationRule property cannot receive.
        /// </summary>
        private static readonly DependencyProperty OriginalNameProperty =
           DependencyProperty.Register("OriginalName", typeof(DeviceConfigurationOriginalName),
                            typeof(DeviceConfigurationValidationRuleHelper), new UIPropertyMetadata(null));

        /// <summary>
        /// Gets the original name string.
        /// </summary>
        /// <value>
        /// The original name string.
        /// </value>
        public string OriginalNameString
        {
            // Throws when OriginalName has not been set.
            get { return OriginalName.OriginalName; }
        }

        /// <summary>
        /// Gets or sets the original name.
        /// </summary>
        /// <value>
        /// The original name.
        /// </value>
        public DeviceConfigurationOriginalName OriginalName
        {
            get
            {
                return (DeviceConfigurationOriginalName)GetValue(OriginalNameProperty);
            }

            set
            {
                SetValue(OriginalNameProperty, value);
            }
        }
    }

    /// <summary>
    /// Validation rule for the current device name.
    /// </summary>
    public class DeviceNameValidationRule : ValidationRule
    {
        /// <summary>
        /// When overridden in a derived class, performs validation checks on a value.
        /// </summary>
        /// <param name="value">The value from the binding target to check.</param>
        /// <param name="cultureInfo">The culture to use in this rule.</param>
        /// <returns>
        /// A <see cref="T:System.Windows.Controls.ValidationResult"></see> object.
        /// </returns>
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            // No error message is given, so a failure shows without text.
            return new ValidationResult(TextValidationHelper.DeviceNameIsValid((string)value), null);
        }
    }
}
