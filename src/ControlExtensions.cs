using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;


namespace NationalInstruments.SoftFrontPanel.Controls
{
    /// <summary>
    /// Provides informational extension methods related to the Controls.
    /// </summary>
    public static class ControlExtensions
    {
        /// <summary>
        /// Returns the first parent on an element that is of type <c>Window</c>.
        /// </summary>
        /// <param name="child">The dependency object child to find the parent of.</param>
        /// <returns>An object of type <c>Window</c>.</returns>
        public static Window GetParentWindow(this DependencyObject child)
        {
            // Walks visual parents only; an element reached only through logical parents returns
            // null.
            DependencyObject parent = VisualTreeHelper.GetParent(child);
            if (parent == null)
            {
                return null;
            }

            Window window = parent as Window;
            if (window != null)
            {
                return window;
            }

            // Recurses once per ancestor, so depth grows with the tree.
            return GetParentWindow(parent);
        }

        /// <summary>
        /// Returns the children of a specific object type in the visual tree
        /// </summary>
        /// <typeparam name="ObjectType">The type of the object you would like children of.</typeparam>
        /// <param name="dependencyObject">The dependencyobject to start searching at.</param>
        /// <returns>A list of children that are of the given type.</returns>
        public static List<ObjectType> FindAllChildrenOfType<ObjectType>(this DependencyObject dependencyObject) where ObjectType : DependencyObject
        {
            List<ObjectType> objects = new List<ObjectType>();

            // A null start yields an empty list rather than throwing.
            if (dependencyObject != null)
            {
                int count = VisualTreeHelper.GetChildrenCount(dependencyObject);
                for (int i = 0; i < count; i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(dependencyObject, i);
                    // Matches are added before their own descendants, giving a depth-first,
                    // pre-order list.
                    if (child != null && child is ObjectType)
                    {
                        objects.Add((ObjectType)child);
                    }

                    // Search continues below a match, so nested elements of the type are all
                    // returned.
                    objects.AddRange(FindAllChildrenOfType<ObjectType>(child));
                }
            }

            return objects;
        }
    }
}
