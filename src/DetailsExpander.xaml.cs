using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace NationalInstruments.SoftFrontPanel.Controls
{
    /// <summary>
    /// Expander that lists a source list of deails information in key value pairs.
    /// </summary>
    public partial class DetailsExpander : UserControl
    {
        /// <summary>
        /// Identifies the Source dependency property.
        /// </summary>
        public static readonly DependencyProperty SourceProperty =
            DependencyProperty.Register(
            "Source",
            typeof(IList<DetailsExpanderSource>),
            typeof(DetailsExpander),
            new PropertyMetadata(null));

        /// <summary>
        /// Initializes a new instance of the <see cref="DetailsExpander" /> class.
        /// </summary>
        public DetailsExpander()
        {
            // The template binds to Source on this control, so the control is its own data
            // context; set before InitializeComponent so the bindings resolve at once.
            this.DataContext = this;
            this.InitializeComponent();
        }

        /// <summary>
        /// Gets or sets the source.
        /// </summary>
        /// <value>
        /// The source.
        /// </value>
        public IList<DetailsExpanderSource> Source
        {
            get { return (IList<DetailsExpanderSource>)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is expanded.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is expanded; otherwise, <c>false</c>.
        /// </value>
        public bool IsExpanded
        {
            get
            {
                // Passes straight through to the named Expander, so it is not a dependency
                // property and cannot be a binding target.
                return this.expander.IsExpanded;
            }

            set
            {
                this.expander.IsExpanded = value;
            }
        }
    }
}
