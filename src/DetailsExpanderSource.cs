using System.Windows;

namespace NationalInstruments.SoftFrontPanel.Controls
{
    /// <summary>
    /// Models a details expander
    /// </summary>
    public class DetailsExpanderSource : DependencyObject
    {
        /// <summary>
        /// Identifies the Title dependency property.
        /// </summary>
        public static readonly DependencyProperty TitleProperty =
           DependencyProperty.Register("Title", typeof(string), typeof(DetailsExpanderSource), new PropertyMetadata(string.Empty));

        /// <summary>
        /// Identifies the Value dependency property.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
           DependencyProperty.Register("Value", typeof(string), typeof(DetailsExpanderSource), new PropertyMetadata(string.Empty));

        /// <summary>
        /// Initializes a new instance of the <see cref="DetailsExpanderSource" /> class.
        /// </summary>
        /// <param name="title">The title.</param>
        /// <param name="value">The value.</param>
        public DetailsExpanderSource(string title, string value)
        {
            // Both strings are stored as given; a null replaces the empty-string default.
            this.Title = title;
            this.Value = value;
        }

        /// <summary>
        /// Gets or sets the title.
        /// </summary>
        /// <value>
        /// The title.
        /// </value>
        private string Title
        {
            // Private, but the template binds to Title and Value by name, which reads the
            // dependency properties rather than these wrappers.
            get { return (string)this.GetValue(TitleProperty); }
            set { this.SetValue(TitleProperty, value); }
        }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <value>
        /// The value.
        /// </value>
        private string Value
        {
            get { return (string)this.GetValue(ValueProperty); }
            set { this.SetValue(ValueProperty, value); }
        }
        /// <summary>
        /// Updates the title and value.
        /// </summary>
        /// <param name="title">The title.</param>
        /// <param name="value">The value.</param>
        public void UpdateTitleAndValue(string title, string value)
        {
            // The only way to change the shown text after construction.
            this.Title = title;
            this.Value = value;
        }
    }
}
