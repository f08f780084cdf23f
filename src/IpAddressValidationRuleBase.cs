using System.Globalization;
using System.Windows.Controls;

namespace NationalInstruments.SoftFrontPanel.Controls
{
    /// <summary>
    /// Encapsulates the default type of <see cref="ValidationRule"/> which can be used to validate an IP address.
    /// </summary>
    public abstract class IpAddressValidationRuleBase : ValidationRule
    {
        /// <summary>
        /// Called when validation against the property occurs.
        /// </summary>
        /// <param name="value">A string representation of the IP address entered into the DNS server portion</param>
        /// <returns>The result of whether validation occurred successfully.</returns>
        protected abstract bool Validate(string value);

        /// <summary>
        /// Creates the DNS validation rule.
        /// </summary>
        /// <returns>A class encapsulating this.</returns>
        public static IpAddressValidationRuleBase CreateDnsValidationRule()
        {
            return new DnsServerOrGatewayValidationRule();
        }

        /// <summary>
        /// Creates a validation rule for a gateway address.
        /// </summary>
        /// <returns>A class encapsulating this.</returns>
        public static IpAddressValidationRuleBase CreateGatewayValidationRule()
        {
            // Gateway addresses use the same rule class as DNS servers, since both call the
            // DNS-server-or-gateway check.
            return new DnsServerOrGatewayValidationRule();
        }

        /// <summary>
        /// Creates the IP Address validation rule.
        /// </summary>
        /// <returns>A class encapsulating this.</returns>
        public static IpAddressValidationRuleBase CreateIpAddressValidationRule()
        {
            return new IpAddressValidationRule();
        }

        /// <summary>
        /// Creates a validation rule for a subnet mask address.
        /// </summary>
        /// <returns>A class encapsulating this.</returns>
        public static IpAddressValidationRuleBase CreateSubnetValidationRule()
        {
            return new SubnetValidationRule();
        }

        /// <summary>
        /// When overridden in a derived class, performs validation checks on a value.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.Windows.Controls.ValidationResult"/> object.
        /// </returns>
        /// <param name="value">The value from the binding target to check.</param>
        /// <param name="cultureInfo">The culture to use in this rule.</param>
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            // The value is cast to string, so binding any other type throws; a failed check
            // returns an invalid result with no error message.
            bool isValid = Validate((string) value);
            return new ValidationResult(isValid, null);
        }

        /// <summary>
        /// Applies the DNS-server-or-gateway check, not the subnet mask check.
        /// </summary>
        private class DnsServerOrGatewayValidationRule : IpAddressValidationRuleBase
        {
            protected override bool Validate(string value)
            {
                return TextValidationHelper.DnsServerOrGatewayAddressIsValid(value);
            }
        }

        private class IpAddressValidationRule : IpAddressValidationRuleBase
        {
            protected override bool Validate(string value)
            {
                return TextValidationHelper.IPv4AddressIsValid(value);
            }
        }

        private class SubnetValidationRule : IpAddressValidationRuleBase
        {
            protected override bool Validate(string value)
            {
                return TextValidationHelper.SubnetMaskIsValid(value);
            }
        }
    }
}
