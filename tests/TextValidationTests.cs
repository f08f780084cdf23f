/*
 * Runs table-driven checks of TextValidationHelper's network-setting validators; each case pairs
 * an input string with the expected verdict.
 */
using Xunit;

namespace NationalInstruments.SoftFrontPanel.Controls.Tests
{
    public class TextValidationTests
    {
        /// <summary>
        /// A host address needs four numeric octets of at most 255, and its last octet may be
        /// neither 0 nor 255.
        /// </summary>
        [Theory]
        [InlineData("192.168.1.254", true)]
        [InlineData("192.168.256.1", false)]
        [InlineData("192.168.1.255", false)]
        [InlineData("192.168.1.0", false)]
        [InlineData("192.168.1", false)]
        [InlineData("192.168.1.1a", false)]
        public void IPv4Address(string address, bool valid)
        {
            Assert.Equal(valid, TextValidationHelper.IPv4AddressIsValid(address));
        }

        /// <summary>
        /// Unlike a host address, a last octet of 0 passes here, while octets above 255 still fail.
        /// </summary>
        [Theory]
        [InlineData("192.168.1.0", true)]
        [InlineData("300.1.1.1", false)]
        public void DnsServerOrGateway(string address, bool valid)
        {
            Assert.Equal(valid, TextValidationHelper.DnsServerOrGatewayAddressIsValid(address));
        }

        [Theory]
        [InlineData("255.255.255.0", true)]
        [InlineData("0.0.0.0", false)]
        [InlineData("255.0.255.0", false)]
        [InlineData("255.255.253.0", false)]
        [InlineData("255.255", false)]
        public void SubnetMask(string mask, bool valid)
        {
            Assert.Equal(valid, TextValidationHelper.SubnetMaskIsValid(mask));
        }

        /// <summary>
        /// A name may use letters, digits and inner hyphens. It may not be all digits, start or end
        /// with a hyphen, contain an underscore, or be empty.
        /// </summary>
        [Theory]
        [InlineData("bench-1", true)]
        [InlineData("12345", false)]
        [InlineData("-bench", false)]
        [InlineData("bench-", false)]
        [InlineData("bench_1", false)]
        [InlineData("", false)]
        public void DeviceName(string name, bool valid)
        {
            Assert.Equal(valid, TextValidationHelper.DeviceNameIsValid(name));
        }
    }
}
