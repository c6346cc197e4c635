/*
 * Layout helpers that walk up the visual tree, either summing child offsets into a parent's
 * coordinate space or finding the nearest ancestor of a given type.
 */
using Xamarin.Forms;

namespace BoardGames.UI
{
    public static class VisualElementExtensions
    {
        public static Point GetChildCoords(this VisualElement parent, VisualElement child)
        {
            Point result = new Point(0, 0);
            // Adds each element's position relative to its own parent, climbing until the given
            // parent is reached, so the child must lie within that parent's tree.
            while (child != parent)
            {
                result.X += child.X;
                result.Y += child.Y;
                var scrollView = child as ScrollView;
                if (scrollView != null)
                {
                    // The scroll offset, scaled by the scroll view's scale, is subtracted so the
                    // result reflects what is currently visible.
                    result.X -= scrollView.ScrollX * scrollView.ScaleX;
                    result.Y -= scrollView.ScrollY * scrollView.ScaleY;
                }

                child = (VisualElement)child.Parent;
            }
            return (result);
        }

        /// <summary>
        /// The search starts at the element's parent, so the element itself never matches, and it
        /// returns null when no ancestor has the type.
        /// </summary>
        public static Parent GetParent<Parent>(this VisualElement element)
            where Parent : class
        {
            var e = element.Parent;
            while ((e != null) && (!(e is Parent)))
            {
                e = e.Parent;
            }
            return (e as Parent);
        }
    }
}
