// Stand-in for the vendor's graph layers (NationalInstruments.Controls.Primitives): the layer that a
// renderer asks to be drawn in, kept as an attached property. The stand-in graph does not read it:
// it draws its renderables in the order they were added, over the digital plots.
using System.Windows;

namespace NationalInstruments.Controls.Primitives
{
    /// <summary>
    /// A layer of a graph.
    /// </summary>
    public enum GraphLayerPosition
    {
        /// <summary>Above everything else.</summary>
        Top,

        /// <summary>In front of the plots.</summary>
        ForegroundLayer,
    }

    /// <summary>
    /// Holds the layer that an element is drawn in.
    /// </summary>
    public static class LayeredGraph
    {
        private static readonly DependencyProperty PositionProperty =
            DependencyProperty.RegisterAttached("Position", typeof(GraphLayerPosition), typeof(LayeredGraph));

        /// <summary>Sets the layer that <paramref name="element"/> is drawn in.</summary>
        public static void SetPosition(DependencyObject element, GraphLayerPosition position)
        {
            element.SetValue(PositionProperty, position);
        }
    }
}
