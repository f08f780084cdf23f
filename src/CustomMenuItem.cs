using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;

namespace NationalInstruments.SoftFrontPanel.Controls
{
    /// <summary>
    /// Ignores whether a menu item is checked. Used for managing exclusive items where we don't want
    /// the native exclusive behavior - namely FixedRange on MSO.
    /// </summary>
    public class CustomMenuItem : MenuItem
    {
        /// <summary>
        /// Turns off IsChecked behavior
        /// </summary>
        [SuppressMessage(
            "Microsoft.Usage",
            "CA2214",
            Justification = "Base implementation is consistent with runtime type and is not a security concern.")]
        protected override void OnClick()
        {
            // Cleared before the base click so the item never stays checked; exclusivity must be
            // handled by the caller.
            IsChecked = false;
            base.OnClick();
        }
    }
}
