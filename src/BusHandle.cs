using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;

namespace NationalInstruments.SoftFrontPanel.Controls
{
    /// <summary>
    /// Represents a bus handle marker.
    /// </summary>
    public sealed class BusHandle : Handle
    {
        #region IsExpanded
        /// <summary>
        /// Identifies the IsExpanded dependency property.
        /// </summary>
        public static readonly DependencyProperty IsExpandedProperty =
           DependencyProperty.Register("IsExpanded", typeof(bool), typeof(BusHandle), new PropertyMetadata(false));

        /// <summary>
        /// Gets or sets the IsExpanded.
        /// </summary>
        /// <value>
        /// <v>The IsExpanded.</v>
        /// </value>
        public bool IsExpanded
        {
            // Defaults to false; the value lives in the dependency property store so it can be
            // bound and styled.
            get { return (bool)GetValue(IsExpandedProperty); }
            set { SetValue(IsExpandedProperty, value); }
        }

        /// <summary>
        /// Identifies the Lines dependency property.
        /// </summary>
        public static readonly DependencyProperty LinesProperty =
           DependencyProperty.Register("Lines", typeof(IEnumerable<string>), typeof(BusHandle), new PropertyMetadata(null));

        /// <summary>
        /// Gets or sets the Lines.
        /// </summary>
        /// <value>
        /// <v>The Lines.</v>
        /// </value>
        public IEnumerable<string> Lines
        {
            // Defaults to null, so template bindings that enumerate the lines must tolerate no
            // list being set.
            get { return (IEnumerable<string>)GetValue(LinesProperty); }
            set { SetValue(LinesProperty, value); }
        }

        /// <summary>
        /// Identifies the SignalHeight dependency property.
        /// </summary>
        public static readonly DependencyProperty SignalHeightProperty =
           DependencyProperty.Register("SignalHeight", typeof(double), typeof(BusHandle), new PropertyMetadata(0.0));

        /// <summary>
        /// Gets or sets the SignalHeight.
        /// </summary>
        /// <value>
        /// <v>The SignalHeight.</v>
        /// </value>
        public double SignalHeight
        {
            // SignalHeight, LineHeight and LinePadding all default to 0.0, so layout that uses
            // them collapses to nothing until they are set.
            get { return (double)GetValue(SignalHeightProperty); }
            set { SetValue(SignalHeightProperty, value); }
        }

        /// <summary>
        /// Identifies the LineHeight dependency property.
        /// </summary>
        public static readonly DependencyProperty LineHeightProperty =
           DependencyProperty.Register("LineHeight", typeof(double), typeof(BusHandle), new PropertyMetadata(0.0));

        /// <summary>
        /// Gets or sets the LineHeight.
        /// </summary>
        /// <value>
        /// <v>The LineHeight.</v>
        /// </value>
        public double LineHeight
        {
            get { return (double)GetValue(LineHeightProperty); }
            set { SetValue(LineHeightProperty, value); }
        }

        /// <summary>
        /// Identifies the LinePadding dependency property.
        /// </summary>
        public static readonly DependencyProperty LinePaddingProperty =
           DependencyProperty.Register("LinePadding", typeof(double), typeof(BusHandle), new PropertyMetadata(0.0));

        /// <summary>
        /// Gets or sets the LinePadding.
        /// </summary>
        /// <value>
        /// <v>The LinePadding.</v>
        /// </value>
        public double LinePadding
        {
            get { return (double)GetValue(LinePaddingProperty); }
            set { SetValue(LinePaddingProperty, value); }
        }
        #endregion

        #region Overrides

        /// <summary>
        /// This method is invoked when the <see cref="T:System.Windows.Controls.Control"/>
        /// internal process calls <see cref="M:System.Windows.Controls.Control.ApplyTemplate()"/>.
        /// In simplest terms, this means the method is called just before a UI element displays
        /// in an application. For more information, see Remarks.
        /// </summary>
        public override void OnApplyTemplate()
        {
            // A throwaway DependencyObject is enough to ask whether the designer is hosting the
            // control, so the check does not depend on this instance being in a tree yet.
            var isDesigner = DesignerProperties.GetIsInDesignMode(new DependencyObject());
            // In the designer the base template step is skipped entirely, so template parts are
            // never wired up there; any logic added below this check will also not run at design
            // time.
            if (isDesigner)
            {
                return;
            }
            // Outside the designer the base Handle applies the template as usual.
            base.OnApplyTemplate();
        }
        #endregion
    }
}
