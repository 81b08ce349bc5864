// Plain stand-in for the Silverlight plug-in host: it starts an app's Application on a 400x300 page, hands it
// the left button's pointer input, runs the dispatcher's queue after each input and shows the page as text
// (the renderer's stand-in). It is not the browser plug-in.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace SilverlightHost
{
    public sealed class PluginHost
    {
        public const double PageWidth = 400;
        public const double PageHeight = 300;
        private readonly Application application;

        public PluginHost(Assembly appAssembly)
        {
            application = (Application)Activator.CreateInstance(appAssembly.GetTypes().Single(type => type.IsSubclassOf(typeof(Application))));
            Run(application.OnStartup);
        }

        public void Down(double x, double y)
        {
            Pointer(UIElement.MouseLeftButtonDownEvent, new MouseButtonEventArgs(new Point(x, y)));
        }

        public void Move(double x, double y)
        {
            Pointer(UIElement.MouseMoveEvent, new MouseEventArgs(new Point(x, y)));
        }

        public void Up(double x, double y)
        {
            Pointer(UIElement.MouseLeftButtonUpEvent, new MouseButtonEventArgs(new Point(x, y)));
        }

        public void Stop()
        {
            Run(application.OnExit);
        }

        /// <summary>
        /// The page as text: one line an element, indented by depth, then the root's cursor and each open popup.
        /// </summary>
        public string Page()
        {
            StringBuilder page = new StringBuilder();
            Describe(LayOut(), "", page);
            page.AppendLine("cursor: " + (((FrameworkElement)application.RootVisual).Cursor ?? Cursors.Arrow));
            foreach (Popup popup in Popup.Opened)
            {
                FrameworkElement child = (FrameworkElement)popup.Child;
                child.Arrange(popup.HorizontalOffset, popup.VerticalOffset, child.Width, child.Height);
                page.AppendLine("popup: " + Describe(child));
            }
            return page.ToString();
        }

        private UIElement LayOut()
        {
            application.RootVisual.Arrange(0, 0, PageWidth, PageHeight);
            return application.RootVisual;
        }

        private void Pointer(RoutedEvent routedEvent, MouseEventArgs e)
        {
            Run(delegate
            {
                UIElement root = LayOut();
                UIElement underPointer = VisualTreeHelper.FindElementsInHostCoordinates(e.GetPosition(null), root).FirstOrDefault() ?? root;
                underPointer.RaiseEvent(routedEvent, e);
            });
        }

        /// <summary>
        /// Runs the action, then what the dispatcher has queued; an exception that escapes goes to the Application's UnhandledException and is thrown on when that leaves it unhandled.
        /// </summary>
        private void Run(Action action)
        {
            Queue<Action> queued = Deployment.Current.Dispatcher.Queued;
            for (; action != null; action = queued.Count > 0 ? queued.Dequeue() : null)
            {
                try
                {
                    action();
                }
                catch (Exception ex)
                {
                    ApplicationUnhandledExceptionEventArgs args = new ApplicationUnhandledExceptionEventArgs(ex);
                    application.OnUnhandledException(args);
                    if (!args.Handled)
                    {
                        throw;
                    }
                }
            }
        }

        private static void Describe(UIElement element, string indent, StringBuilder page)
        {
            page.AppendLine(indent + Describe(element));
            foreach (UIElement child in element.VisualChildren)
            {
                Describe(child, indent + "  ", page);
            }
        }

        private static string Describe(UIElement element)
        {
            string name = ((FrameworkElement)element).Name;
            string text = string.Format(CultureInfo.InvariantCulture, "{0}{1} {2},{3} {4}x{5}", element.GetType().Name, name == null ? "" : " " + name,
                element.Origin.X, element.Origin.Y, element.RenderWidth, element.RenderHeight);
            if (element is ContentControl && ((ContentControl)element).Content is string)
            {
                text += " " + ((ContentControl)element).Content;
            }
            if (element is Image && ((Image)element).Source is WriteableBitmap)
            {
                text += " of " + Describe(((WriteableBitmap)((Image)element).Source).Element);
            }
            return text;
        }
    }
}
