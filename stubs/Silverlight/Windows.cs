// Plain stand-in for the Silverlight runtime (System.Windows and the namespaces beside it): only the types
// and members that the project's code and XAML call, enough for that code to run. It is not Silverlight.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace System.Windows
{
    public delegate void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e);

    public class PropertyMetadata
    {
        internal readonly object DefaultValue;
        internal readonly PropertyChangedCallback Changed;

        public PropertyMetadata(object defaultValue)
        {
            DefaultValue = defaultValue;
        }

        public PropertyMetadata(PropertyChangedCallback propertyChangedCallback)
        {
            Changed = propertyChangedCallback;
        }
    }

    public sealed class DependencyPropertyChangedEventArgs
    {
        internal DependencyPropertyChangedEventArgs(object oldValue, object newValue)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public object OldValue { get; private set; }
        public object NewValue { get; private set; }
    }

    public class DependencyProperty
    {
        internal readonly PropertyMetadata Metadata;

        private DependencyProperty(PropertyMetadata metadata)
        {
            Metadata = metadata;
        }

        public static DependencyProperty Register(string name, Type propertyType, Type ownerType, PropertyMetadata typeMetadata)
        {
            // Name, type and owner are ignored, so SetValue here takes a value of any type, where
            // Silverlight throws for one that does not fit the registered type.
            return new DependencyProperty(typeMetadata);
        }

        public static DependencyProperty RegisterAttached(string name, Type propertyType, Type ownerType, PropertyMetadata defaultMetadata)
        {
            return new DependencyProperty(defaultMetadata);
        }
    }

    public class DependencyObject
    {
        private readonly Dictionary<DependencyProperty, object> values = new Dictionary<DependencyProperty, object>();

        public object GetValue(DependencyProperty dp)
        {
            object value;
            return values.TryGetValue(dp, out value) ? value : dp.Metadata.DefaultValue;
        }

        public void SetValue(DependencyProperty dp, object value)
        {
            object oldValue = GetValue(dp);
            values[dp] = value;
            if (!Equals(oldValue, value) && dp.Metadata.Changed != null)
            {
                dp.Metadata.Changed(this, new DependencyPropertyChangedEventArgs(oldValue, value));
            }
        }
    }

    public sealed class RoutedEvent
    {
        internal RoutedEvent()
        {
        }
    }

    public class RoutedEventArgs : EventArgs
    {
        public object OriginalSource { get; internal set; }
        public bool Handled { get; set; }
    }

    public struct Point
    {
        public Point(double x, double y) : this()
        {
            X = x;
            Y = y;
        }

        public double X { get; set; }
        public double Y { get; set; }
    }

    public enum Visibility
    {
        Visible,
        Collapsed
    }

    public class UIElement : DependencyObject
    {
        public static readonly RoutedEvent MouseLeftButtonDownEvent = new RoutedEvent();
        public static readonly RoutedEvent MouseLeftButtonUpEvent = new RoutedEvent();
        public static readonly RoutedEvent MouseMoveEvent = new RoutedEvent();

        private readonly List<(RoutedEvent Event, Delegate Handler, bool HandledEventsToo)> handlers = new List<(RoutedEvent, Delegate, bool)>();
        internal UIElement VisualParent;
        internal Point Origin;
        internal double RenderWidth;
        internal double RenderHeight;

        public bool AllowDrop { get; set; }
        public bool IsHitTestVisible { get; set; }
        /// <summary>
        /// Collapsed elements are still laid out and hit tested here, where Silverlight leaves them
        /// out of both.
        /// </summary>
        public Visibility Visibility { get; set; }
        public Transform RenderTransform { get; set; }

        public event MouseEventHandler MouseMove
        {
            add { AddHandler(MouseMoveEvent, value); }
            remove { RemoveHandler(MouseMoveEvent, value); }
        }

        public event MouseButtonEventHandler MouseLeftButtonUp
        {
            add { AddHandler(MouseLeftButtonUpEvent, value); }
            remove { RemoveHandler(MouseLeftButtonUpEvent, value); }
        }

        public void AddHandler(RoutedEvent routedEvent, Delegate handler, bool handledEventsToo = false)
        {
            handlers.Add((routedEvent, handler, handledEventsToo));
        }

        public void RemoveHandler(RoutedEvent routedEvent, Delegate handler)
        {
            int index = handlers.FindLastIndex(h => h.Event == routedEvent && h.Handler.Equals(handler));
            if (index >= 0)
            {
                handlers.RemoveAt(index);
            }
        }

        public void ReleaseMouseCapture()
        {
            // The stand-in never captures the mouse, so there is nothing to release.
        }

        /// <summary>
        /// Raises the event on this element and bubbles it through its parents; each handler gets the element it is attached to as sender.
        /// </summary>
        internal void RaiseEvent(RoutedEvent routedEvent, RoutedEventArgs e)
        {
            e.OriginalSource = this;
            for (UIElement element = this; element != null; element = element.VisualParent)
            {
                foreach (var h in element.handlers.Where(h => h.Event == routedEvent).ToList())
                {
                    if (!e.Handled || h.HandledEventsToo)
                    {
                        try
                        {
                            h.Handler.DynamicInvoke(element, e);
                        }
                        catch (TargetInvocationException ex)
                        {
                            ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                        }
                    }
                }
            }
        }

        internal virtual IEnumerable<UIElement> VisualChildren
        {
            get { return Enumerable.Empty<UIElement>(); }
        }

        internal void Adopt(UIElement oldChild, UIElement newChild)
        {
            if (oldChild != null)
            {
                oldChild.VisualParent = null;
            }
            if (newChild != null)
            {
                newChild.VisualParent = this;
            }
        }

        /// <summary>
        /// The element takes the whole slot it is given: Width, Height and MinWidth are not
        /// consulted, unlike Silverlight's layout.
        /// </summary>
        internal void Arrange(double x, double y, double width, double height)
        {
            Origin = new Point(x, y);
            RenderWidth = width;
            RenderHeight = height;
            ArrangeChildren();
        }

        internal virtual void ArrangeChildren()
        {
            foreach (UIElement child in VisualChildren)
            {
                child.Arrange(Origin.X, Origin.Y, RenderWidth, RenderHeight);
            }
        }

        internal bool Contains(Point point)
        {
            return point.X >= Origin.X && point.X < Origin.X + RenderWidth && point.Y >= Origin.Y && point.Y < Origin.Y + RenderHeight;
        }
    }

    public class FrameworkElement : UIElement
    {
        private object dataContext;
        internal readonly Dictionary<string, string> Bindings = new Dictionary<string, string>();

        public string Name { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public double MinWidth { get; set; }
        public double MinHeight { get; set; }
        public Cursor Cursor { get; set; }

        public double ActualWidth
        {
            get { return RenderWidth; }
        }

        public double ActualHeight
        {
            get { return RenderHeight; }
        }

        /// <summary>
        /// The element's own data context, else its parent's; setting it refreshes the bindings below.
        /// </summary>
        public object DataContext
        {
            get { return dataContext ?? (VisualParent is FrameworkElement parent ? parent.DataContext : null); }
            set
            {
                dataContext = value;
                UpdateBindings();
            }
        }

        public object FindName(string name)
        {
            return Name == name ? this : VisualChildren.OfType<FrameworkElement>().Select(child => child.FindName(name)).FirstOrDefault(found => found != null);
        }

        internal void UpdateBindings()
        {
            object source = DataContext;
            foreach (KeyValuePair<string, string> binding in Bindings)
            {
                // Bindings are refreshed only when a DataContext is set, not on the source's own
                // change notices, and a property name that does not resolve throws a
                // NullReferenceException, where a Silverlight binding fails without an exception.
                GetType().GetProperty(binding.Key).SetValue(this, source == null ? null : source.GetType().GetProperty(binding.Value).GetValue(source));
            }
            foreach (FrameworkElement child in VisualChildren.OfType<FrameworkElement>())
            {
                child.UpdateBindings();
            }
        }
    }

    public sealed class StartupEventArgs : EventArgs
    {
    }

    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        internal ApplicationUnhandledExceptionEventArgs(Exception exceptionObject)
        {
            ExceptionObject = exceptionObject;
        }

        public Exception ExceptionObject { get; private set; }
        public bool Handled { get; set; }
    }

    public sealed class ResourceDictionary : Dictionary<object, object>
    {
    }

    public class Application
    {
        public Application()
        {
            Current = this;
        }

        public static Application Current { get; private set; }
        public UIElement RootVisual { get; set; }
        public ResourceDictionary Resources { get; } = new ResourceDictionary();

        public event EventHandler<StartupEventArgs> Startup;
        public event EventHandler Exit;
        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        public static void LoadComponent(object component, Uri resourceLocator)
        {
            XamlLoader.Load(component, resourceLocator);
        }

        internal void OnStartup()
        {
            Startup?.Invoke(this, new StartupEventArgs());
        }

        internal void OnExit()
        {
            Exit?.Invoke(this, EventArgs.Empty);
        }

        internal void OnUnhandledException(ApplicationUnhandledExceptionEventArgs e)
        {
            UnhandledException?.Invoke(this, e);
        }
    }

    public sealed class Deployment : DependencyObject
    {
        public static Deployment Current { get; } = new Deployment();
        public Dispatcher Dispatcher { get; } = new Dispatcher();
    }
}

namespace System.Windows.Threading
{
    public sealed class Dispatcher
    {
        internal readonly Queue<Action> Queued = new Queue<Action>();

        public void BeginInvoke(Action a)
        {
            Queued.Enqueue(a);
        }
    }
}

namespace System.Windows.Browser
{
    public static class HtmlPage
    {
        public static HtmlWindow Window { get; } = new HtmlWindow();
    }

    public sealed class HtmlWindow
    {
        /// <summary>
        /// The page's stand-in: the script that the browser would run is written to standard error.
        /// </summary>
        public object Eval(string code)
        {
            Console.Error.WriteLine(code);
            return null;
        }
    }
}

namespace System.Windows.Input
{
    public delegate void MouseEventHandler(object sender, MouseEventArgs e);
    public delegate void MouseButtonEventHandler(object sender, MouseButtonEventArgs e);

    public class MouseEventArgs : RoutedEventArgs
    {
        private readonly Point position;

        internal MouseEventArgs(Point position)
        {
            this.position = position;
        }

        public Point GetPosition(UIElement relativeTo)
        {
            // Only the element's origin is subtracted; RenderTransform is not taken into account,
            // unlike Silverlight.
            return relativeTo == null ? position : new Point(position.X - relativeTo.Origin.X, position.Y - relativeTo.Origin.Y);
        }
    }

    public sealed class MouseButtonEventArgs : MouseEventArgs
    {
        internal MouseButtonEventArgs(Point position) : base(position)
        {
        }
    }

    public sealed class Cursor
    {
        private readonly string name;

        internal Cursor(string name)
        {
            this.name = name;
        }

        public override string ToString()
        {
            return name;
        }
    }

    public static class Cursors
    {
        public static readonly Cursor Arrow = new Cursor("Arrow");
        public static readonly Cursor Hand = new Cursor("Hand");
    }
}
