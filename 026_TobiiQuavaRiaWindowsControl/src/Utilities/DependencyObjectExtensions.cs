/*
 * Walks up WPF element trees. GetParent finds one node's parent by using the tree that suits the
 * node's kind. FindAncestorOrSelf repeats that step until it reaches the nearest object of the
 * requested type.
 */
using System.Windows;
using System.Windows.Media;

namespace Tobii.QuavaRia.WindowsControl.Utilities
{
    public static class DependencyObjectExtensions
    {
        public static DependencyObject GetParent(this DependencyObject instance)
        {
            if (instance == null)
            {
                return null;
            }

            // Content elements are not visuals, so they are resolved through the content tree
            // rather than VisualTreeHelper.
            ContentElement element = instance as ContentElement;
            if (element != null)
            {
                // Leverage the usage of ContentOperations to find the parent for a ContentElement
                DependencyObject obj2 = ContentOperations.GetParent(element);
                if (obj2 != null)
                {
                    return obj2;
                }

                // When content operations report no parent, the code falls back to the logical
                // parent. If the element is not a framework content element, the result is null.
                FrameworkContentElement element2 = element as FrameworkContentElement;
                return element2 != null ? element2.Parent : null;
            }

            // Use visual tree helper to find parent for all other dependency object types
            return VisualTreeHelper.GetParent(instance);
        }

        public static T FindAncestorOrSelf<T>(this DependencyObject instance) where T : DependencyObject
        {
            // The search starts at instance itself, so an instance that is already a T is returned
            // directly. A null instance, or reaching the root without a match, gives null.
            var currentItem = instance;
            while (currentItem != null)
            {
                var result = currentItem as T;
                if (result != null)
                {
                    return result;
                }

                currentItem = currentItem.GetParent();
            }

            return null;
        }
    }
}
