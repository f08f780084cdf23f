namespace NationalInstruments.SoftFrontPanel.Controls
{
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    /// <summary>
    /// Cloned from Visualizer.cs from SFP.
    /// Modified to not use resources.
    /// Defines attached properties used to customize looks of the items (icon, description). Also defines some custom resource keys.
    /// </summary>
    public class Visuals : DependencyObject
    {
        /// <summary>
        /// Defines the Icon attached property.
        /// </summary>
        public static readonly DependencyProperty IconProperty = DependencyProperty.Register("Icon", typeof(ControlTemplate), typeof(Visuals), new PropertyMetadata(null));

        /// <summary>
        /// Defines the Description attached property.
        /// </summary>
        public static readonly DependencyProperty DescriptionProperty = DependencyProperty.Register("Description", typeof(string), typeof(Visuals), new PropertyMetadata(null));

        /// <summary>
        /// Defines the CustomThickness attached property.
        /// </summary>
        public static readonly DependencyProperty CustomThicknessProperty = DependencyProperty.Register("CustomThickness", typeof(Thickness), typeof(Visuals), new PropertyMetadata(default(Thickness)));

        /// <summary>
        /// Defines the CustomBrush attached property.
        /// </summary>
        public static readonly DependencyProperty CustomBrushProperty = DependencyProperty.Register("CustomBrush", typeof(Brush), typeof(Visuals), new PropertyMetadata(null));

        /// <summary>
        /// Sets the value of the Icon attached property of a given element.
        /// </summary>
        /// <param name="element">The element to set the value of the Icon attached property to.</param>
        /// <param name="value">The value of the Icon attached property of the given element.</param>
        public static void SetIcon(UIElement element, ControlTemplate value)
        {
            element.SetValue(IconProperty, value);
        }

        /// <summary>
        /// Gets the value of the Icon attached property of a given element.
        /// </summary>
        /// <param name="element">The element to get the value of the Icon attached property from.</param>
        /// <returns>The value of the Icon attached property of the given element.</returns>
        public static ControlTemplate GetIcon(UIElement element)
        {
            return (ControlTemplate)element.GetValue(IconProperty);
        }

        /// <summary>
        /// Sets the value of the Description attached property of a given element.
        /// </summary>
        /// <param name="element">The element to set the value of the Description attached property to.</param>
        /// <param name="value">The value of the Description attached property of the given element.</param>
        public static void SetDescription(UIElement element, string value)
        {
            element.SetValue(DescriptionProperty, value);
        }

        /// <summary>
        /// Gets the value of the Description attached property of a given element.
        /// </summary>
        /// <param name="element">The element to get the value of the Description attached property from.</param>
        /// <returns>The value of the Description attached property of the given element.</returns>
        public static string GetDescription(UIElement element)
        {
            return (string)element.GetValue(DescriptionProperty);
        }

        /// <summary>
        /// Sets the CustomThickness value on the given element; element must not be null.
        /// </summary>
        public static void SetCustomThickness(UIElement element, Thickness value)
        {
            element.SetValue(CustomThicknessProperty, value);
        }

        /// <summary>
        /// Gets the CustomThickness value from the given element, unboxed as a Thickness.
        /// </summary>
        public static Thickness GetCustomThickness(UIElement element)
        {
            return (Thickness)element.GetValue(CustomThicknessProperty);
        }

        /// <summary>
        /// Sets the value of the CustomBrush attached property of a given element.
        /// </summary>
        /// <param name="element">The element to set the value of the CustomBrush attached property to.</param>
        /// <param name="value">The value of the CustomBrush attached property of the given element.</param>
        public static void SetCustomBrush(UIElement element, Brush value)
        {
            element.SetValue(CustomBrushProperty, value);
        }

        /// <summary>
        /// Gets the value of the CustomBrush attached property of a given element.
        /// </summary>
        /// <param name="element">The element to get the value of the CustomBrush attached property from.</param>
        /// <returns>The value of the CustomBrush attached property of the given element.</returns>
        public static Brush GetCustomBrush(UIElement element)
        {
            return (Brush)element.GetValue(CustomBrushProperty);
        }
    }
}
