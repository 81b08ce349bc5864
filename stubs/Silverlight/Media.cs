// Plain stand-in for the Silverlight runtime's media types (System.Windows.Media and the namespaces beside it):
// only what the project's code and XAML call. Nothing is drawn: a bitmap only remembers the element it shows.
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;

namespace System.Windows.Media
{
    public static class VisualTreeHelper
    {
        public static DependencyObject GetParent(DependencyObject reference)
        {
            return ((UIElement)reference).VisualParent;
        }

        /// <summary>
        /// The elements of the subtree whose bounds hold the point (page coordinates), the top-most first.
        /// </summary>
        public static IEnumerable<UIElement> FindElementsInHostCoordinates(Point intersectingPoint, UIElement subtree)
        {
            List<UIElement> found = subtree.VisualChildren.Reverse().SelectMany(child => FindElementsInHostCoordinates(intersectingPoint, child)).ToList();
            if (subtree.Contains(intersectingPoint))
            {
                found.Add(subtree);
            }
            return found;
        }
    }

    [TypeConverter(typeof(BrushConverter))]
    public class Brush : DependencyObject
    {
        internal string Color;
    }

    internal sealed class BrushConverter : TypeConverter
    {
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            return new Brush { Color = (string)value };
        }
    }

    public abstract class Transform : DependencyObject
    {
    }

    public abstract class ImageSource : DependencyObject
    {
    }
}

namespace System.Windows.Media.Imaging
{
    public abstract class BitmapSource : ImageSource
    {
    }

    public sealed class WriteableBitmap : BitmapSource
    {
        internal readonly UIElement Element;

        public WriteableBitmap(UIElement element, Transform transform)
        {
            Element = element;
        }
    }
}

namespace System.Windows.Media.Animation
{
    // MainPage and AdvisorListBox import this namespace and use none of its types; this one makes it exist.
    public sealed class Storyboard
    {
    }
}

namespace System.Windows.Ink
{
    // MainPage imports this namespace and uses none of its types; this one makes it exist.
    public sealed class StrokeCollection
    {
    }
}
