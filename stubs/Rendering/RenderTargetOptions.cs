// Stand-in for the vendor's render target options (NationalInstruments.Controls.Rendering): the
// options that say how a renderer's figures are drawn. The render target reads the stroke and fill
// properties and the mouse event handlers from them; settings are kept and not read.
using System;
using System.Linq;
using System.Windows;

namespace NationalInstruments.Controls.Rendering
{
    /// <summary>
    /// Drawing properties.
    /// </summary>
    public enum RenderTargetOptionsProperty
    {
        /// <summary>The brush of areas and shapes.</summary>
        Brush,

        /// <summary>The size of lines and shapes.</summary>
        Size,

        /// <summary>The colour of lines.</summary>
        LineColor,

        /// <summary>A solid brush.</summary>
        SolidColorBrush,

        /// <summary>The line width.</summary>
        Width,

        /// <summary>The fill.</summary>
        Fill,

        /// <summary>The stroke.</summary>
        Stroke,

        /// <summary>The dash pattern of the stroke.</summary>
        StrokeDashArray,

        /// <summary>Whether the stroke keeps its width when scaled.</summary>
        ConsistentStrokeWidth,

        /// <summary>Whether to draw at high quality.</summary>
        HighQuality,
    }

    /// <summary>
    /// Drawing settings.
    /// </summary>
    public enum RenderTargetOptionsSetting
    {
        /// <summary>The fill rule of areas.</summary>
        FillRule,
    }

    /// <summary>
    /// Events of drawn figures.
    /// </summary>
    public enum RenderTargetOptionsEvent
    {
        /// <summary>The mouse moves over a figure.</summary>
        MouseMove,

        /// <summary>The mouse leaves a figure.</summary>
        MouseLeave,
    }

    /// <summary>
    /// One drawing option: a property, setting or event and what it is given.
    /// </summary>
    public sealed class RenderTargetOption
    {
        private RenderTargetOption(object key, object value, bool isBinding = false)
        {
            this.Key = key;
            this.Value = value;
            this.IsBinding = isBinding;
        }

        internal object Key { get; }

        internal object Value { get; }

        /// <summary>Gets whether <see cref="Value"/> is a dependency property of the options' owner.</summary>
        internal bool IsBinding { get; }

        /// <summary>Creates an option whose value follows <paramref name="source"/> on the options' owner.</summary>
        public static RenderTargetOption CreateBinding(RenderTargetOptionsProperty property, DependencyProperty source)
        {
            return new RenderTargetOption(property, source, true);
        }

        /// <summary>Creates an option of a fixed value.</summary>
        public static RenderTargetOption CreateValue(RenderTargetOptionsProperty property, object value)
        {
            return new RenderTargetOption(property, value);
        }

        /// <summary>Creates a setting.</summary>
        public static RenderTargetOption CreateSetting(RenderTargetOptionsSetting setting, object value)
        {
            return new RenderTargetOption(setting, value);
        }

        /// <summary>Creates an event handler of drawn figures.</summary>
        public static RenderTargetOption CreateEvent(RenderTargetOptionsEvent renderEvent, EventHandler handler)
        {
            return new RenderTargetOption(renderEvent, handler);
        }
    }

    /// <summary>
    /// The options of a renderer's figures. Options are not changed in place: <see cref="Update"/>
    /// gives new options.
    /// </summary>
    public sealed class RenderTargetOptions
    {
        private readonly RenderTargetOption[] options;

        /// <summary>Initializes the options of <paramref name="owner"/>.</summary>
        public RenderTargetOptions(object owner, params RenderTargetOption[] options)
        {
            this.Owner = owner;
            this.options = options;
        }

        /// <summary>Gets the object whose figures these options are for.</summary>
        public object Owner { get; }

        /// <summary>Gets options in which <paramref name="option"/> replaces the option of the same property, setting or event.</summary>
        public RenderTargetOptions Update(RenderTargetOption option)
        {
            var kept = this.options.Where(existing => !existing.Key.Equals(option.Key));
            return new RenderTargetOptions(this.Owner, kept.Concat(new[] { option }).ToArray());
        }

        /// <summary>
        /// Gets the value of <paramref name="property"/>, or null when it is not given: a bound
        /// option's value is read now from the owner, which must then be a DependencyObject.
        /// </summary>
        internal object GetValue(RenderTargetOptionsProperty property)
        {
            var option = this.options.LastOrDefault(existing => existing.Key.Equals(property));
            if (option == null)
            {
                return null;
            }

            return option.IsBinding ? ((DependencyObject)this.Owner).GetValue((DependencyProperty)option.Value) : option.Value;
        }

        /// <summary>Gets the handler of <paramref name="renderEvent"/>, or null when it is not given.</summary>
        internal EventHandler GetHandler(RenderTargetOptionsEvent renderEvent)
        {
            return (EventHandler)this.options.LastOrDefault(existing => existing.Key.Equals(renderEvent))?.Value;
        }
    }
}
