// Small working replacement for the Silverlight Toolkit's drag and drop (namespace Microsoft.Windows), written from
// the project's calls and holding only the members that it calls. A drag hears the pointer through the root
// visual, as a page would; it is not the Toolkit.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Microsoft.Windows
{
    public enum DragDropEffects
    {
        None = 0,
        Copy = 1,
        Move = 2
    }

    public enum DragDropKeyStates
    {
        LeftMouseButton = 1
    }

    public delegate void DragEventHandler(object sender, DragEventArgs e);
    public delegate void GiveFeedbackEventHandler(object sender, GiveFeedbackEventArgs e);
    public delegate void QueryContinueDragEventHandler(object sender, QueryContinueDragEventArgs e);

    public interface IDataObject
    {
        object GetData(Type format);
    }

    internal sealed class DataObject : IDataObject
    {
        private readonly object data;

        internal DataObject(object data)
        {
            this.data = data;
        }

        public object GetData(Type format)
        {
            return format.IsInstanceOfType(data) ? data : null;
        }
    }

    public sealed class DragEventArgs : RoutedEventArgs
    {
        private readonly MouseEventArgs mouseEventArgs;

        internal DragEventArgs(IDataObject data, DragDropEffects effects, MouseEventArgs mouseEventArgs)
        {
            Data = data;
            Effects = effects;
            this.mouseEventArgs = mouseEventArgs;
        }

        public IDataObject Data { get; private set; }
        public DragDropEffects Effects { get; set; }

        public Point GetPosition(UIElement relativeTo)
        {
            return mouseEventArgs.GetPosition(relativeTo);
        }
    }

    public sealed class GiveFeedbackEventArgs : RoutedEventArgs
    {
    }

    public sealed class QueryContinueDragEventArgs : RoutedEventArgs
    {
    }

    public sealed class DragDropCompletedEventArgs : EventArgs
    {
        public DragDropEffects Effects { get; internal set; }
    }

    public static class DragDrop
    {
        public static readonly RoutedEvent DragEnterEvent = new RoutedEvent();
        public static readonly RoutedEvent DragOverEvent = new RoutedEvent();
        public static readonly RoutedEvent DragLeaveEvent = new RoutedEvent();
        public static readonly RoutedEvent DropEvent = new RoutedEvent();
        public static readonly RoutedEvent GiveFeedbackEvent = new RoutedEvent();
        public static readonly RoutedEvent QueryContinueDragEvent = new RoutedEvent();

        private static UIElement dragSource;
        private static IDataObject dataObject;
        private static DragDropEffects allowedEffects;
        private static UIElement dropTarget;

        public static event EventHandler<DragDropCompletedEventArgs> DragDropCompleted;

        public static bool IsDragInProgress { get; private set; }

        /// <summary>
        /// Starts a drag and returns at once; the drag goes on with the pointer's moves and ends when the button is released.
        /// </summary>
        public static void DoDragDrop(DependencyObject dragSource, object data, DragDropEffects allowedEffects, DragDropKeyStates initialKeyState)
        {
            IsDragInProgress = true;
            DragDrop.dragSource = (UIElement)dragSource;
            dataObject = new DataObject(data);
            DragDrop.allowedEffects = allowedEffects;
            dropTarget = null;
            Application.Current.RootVisual.AddHandler(UIElement.MouseMoveEvent, new MouseEventHandler(RootVisual_MouseMove), true);
            Application.Current.RootVisual.AddHandler(UIElement.MouseLeftButtonUpEvent, new MouseButtonEventHandler(RootVisual_MouseLeftButtonUp), true);
        }

        private static void RootVisual_MouseMove(object sender, MouseEventArgs e)
        {
            // The Toolkit's QueryContinueDragEventArgs carries key states and an Action that a
            // handler can set to cancel or drop the drag. These empty arguments carry nothing, so
            // handlers of these two events cannot steer or end the drag here.
            dragSource.RaiseEvent(QueryContinueDragEvent, new QueryContinueDragEventArgs());
            dragSource.RaiseEvent(GiveFeedbackEvent, new GiveFeedbackEventArgs());
            UIElement underPointer = (UIElement)e.OriginalSource;
            UIElement target = FindDropTarget(underPointer);
            if (target != dropTarget)
            {
                if (dropTarget != null)
                {
                    dropTarget.RaiseEvent(DragLeaveEvent, new DragEventArgs(dataObject, allowedEffects, e));
                }
                dropTarget = target;
                if (target != null)
                {
                    underPointer.RaiseEvent(DragEnterEvent, new DragEventArgs(dataObject, allowedEffects, e));
                }
            }
            if (target != null)
            {
                underPointer.RaiseEvent(DragOverEvent, new DragEventArgs(dataObject, allowedEffects, e));
            }
        }

        private static void RootVisual_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            UIElement underPointer = (UIElement)e.OriginalSource;
            DragDropEffects effects = DragDropEffects.None;
            if (FindDropTarget(underPointer) != null)
            {
                DragEventArgs args = new DragEventArgs(dataObject, allowedEffects, e);
                underPointer.RaiseEvent(DropEvent, args);
                effects = args.Handled ? args.Effects : DragDropEffects.None;
            }
            ((UIElement)sender).RemoveHandler(UIElement.MouseMoveEvent, new MouseEventHandler(RootVisual_MouseMove));
            ((UIElement)sender).RemoveHandler(UIElement.MouseLeftButtonUpEvent, new MouseButtonEventHandler(RootVisual_MouseLeftButtonUp));
            IsDragInProgress = false;
            DragDropCompleted?.Invoke(null, new DragDropCompletedEventArgs { Effects = effects });
        }

        /// <summary>
        /// The element under the pointer or its nearest ancestor that allows a drop; null when none does.
        /// </summary>
        private static UIElement FindDropTarget(UIElement element)
        {
            while (element != null && !element.AllowDrop)
            {
                element = (UIElement)VisualTreeHelper.GetParent(element);
            }
            return element;
        }
    }

    public static class ExtensionMethods
    {
        public static Panel GetItemsHost(this ItemsControl itemsControl)
        {
            return itemsControl.ItemsHost;
        }

        public static Point GetSafePosition(this MouseEventArgs e, UIElement relativeTo)
        {
            return e.GetPosition(relativeTo);
        }
    }
}
