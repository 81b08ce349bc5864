// Plain stand-in for the Silverlight runtime's controls (System.Windows.Controls): only what the project's code
// and XAML call, with the stand-in's plain layout: a Grid splits its width evenly between its columns and a
// StackPanel stacks its children in 20 px rows. It is not Silverlight.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace System.Windows.Controls
{
    public class Control : FrameworkElement
    {
    }

    public class UserControl : Control
    {
        private UIElement content;

        public UIElement Content
        {
            get { return content; }
            set
            {
                Adopt(content, value);
                content = value;
            }
        }

        internal override IEnumerable<UIElement> VisualChildren
        {
            get { return new[] { content }.Where(child => child != null); }
        }
    }

    public class ContentControl : Control
    {
        private object content;

        public object Content
        {
            get { return content; }
            set
            {
                Adopt(content as UIElement, value as UIElement);
                content = value;
            }
        }

        internal override IEnumerable<UIElement> VisualChildren
        {
            // Content that is not a UIElement, such as a string, gets no child element here, where
            // Silverlight shows it through a generated presenter.
            get { return new[] { content }.OfType<UIElement>(); }
        }
    }

    public sealed class UIElementCollection : Collection<UIElement>
    {
        private readonly UIElement owner;

        internal UIElementCollection(UIElement owner)
        {
            this.owner = owner;
        }

        protected override void InsertItem(int index, UIElement item)
        {
            base.InsertItem(index, item);
            // An element that already has a parent is simply moved here, where Silverlight throws
            // when an element is added while it is the child of another.
            owner.Adopt(null, item);
        }

        protected override void RemoveItem(int index)
        {
            owner.Adopt(this[index], null);
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            foreach (UIElement item in this)
            {
                owner.Adopt(item, null);
            }
            base.ClearItems();
        }
    }

    public abstract class Panel : FrameworkElement
    {
        protected Panel()
        {
            Children = new UIElementCollection(this);
        }

        public UIElementCollection Children { get; private set; }
        public Brush Background { get; set; }

        internal override IEnumerable<UIElement> VisualChildren
        {
            get { return Children; }
        }
    }

    public sealed class ColumnDefinition : DependencyObject
    {
    }

    public sealed class ColumnDefinitionCollection : Collection<ColumnDefinition>
    {
    }

    public class Grid : Panel
    {
        public static readonly DependencyProperty ColumnProperty =
            DependencyProperty.RegisterAttached("Column", typeof(int), typeof(Grid), new PropertyMetadata(0));

        public ColumnDefinitionCollection ColumnDefinitions { get; } = new ColumnDefinitionCollection();

        public static void SetColumn(FrameworkElement element, int value)
        {
            element.SetValue(ColumnProperty, value);
        }

        internal override void ArrangeChildren()
        {
            double columnWidth = RenderWidth / Math.Max(1, ColumnDefinitions.Count);
            foreach (UIElement child in Children)
            {
                // A column index past the last definition places the child beyond the grid here,
                // where Silverlight puts it in the last column.
                child.Arrange(Origin.X + (int)child.GetValue(ColumnProperty) * columnWidth, Origin.Y, columnWidth, RenderHeight);
            }
        }
    }

    public class StackPanel : Panel
    {
        internal override void ArrangeChildren()
        {
            for (int i = 0; i < Children.Count; i++)
            {
                Children[i].Arrange(Origin.X, Origin.Y + i * 20, RenderWidth, 20);
            }
        }
    }

    public sealed class ItemCollection : ObservableCollection<object>
    {
    }

    /// <summary>
    /// Shows its Items (a copy of ItemsSource, when that is set, following its changes) one container an item, in order, in its items host.
    /// </summary>
    public class ItemsControl : Control
    {
        private IEnumerable itemsSource;
        private bool copyingItemsSource;
        internal readonly Panel ItemsHost = new StackPanel();

        public ItemsControl()
        {
            Adopt(null, ItemsHost);
            Items = new ItemCollection();
            Items.CollectionChanged += delegate
            {
                if (!copyingItemsSource)
                {
                    GenerateContainers();
                }
            };
        }

        public ItemCollection Items { get; private set; }

        public IEnumerable ItemsSource
        {
            get { return itemsSource; }
            set
            {
                if (itemsSource is INotifyCollectionChanged oldSource)
                {
                    oldSource.CollectionChanged -= ItemsSource_CollectionChanged;
                }
                itemsSource = value;
                if (itemsSource is INotifyCollectionChanged newSource)
                {
                    newSource.CollectionChanged += ItemsSource_CollectionChanged;
                }
                ItemsSource_CollectionChanged(this, null);
            }
        }

        private void ItemsSource_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            copyingItemsSource = true;
            Items.Clear();
            foreach (object item in itemsSource ?? new object[0])
            {
                Items.Add(item);
            }
            copyingItemsSource = false;
            GenerateContainers();
        }

        internal virtual UIElement GetContainerForItem(object item)
        {
            return item as UIElement ?? new ContentControl { Content = item };
        }

        private void GenerateContainers()
        {
            ItemsHost.Children.Clear();
            foreach (object item in Items)
            {
                UIElement container = GetContainerForItem(item);
                ItemsHost.Children.Add(container);
                if (container == item)
                {
                    // an element put in Items is its own container, and its parent is the ItemsControl
                    Adopt(null, container);
                }
            }
        }

        internal override IEnumerable<UIElement> VisualChildren
        {
            get { yield return ItemsHost; }
        }
    }

    public class ListBox : Selector
    {
        internal override UIElement GetContainerForItem(object item)
        {
            return item as ListBoxItem ?? new ListBoxItem { Content = item };
        }
    }

    public class ListBoxItem : ContentControl
    {
    }

    public sealed class Image : FrameworkElement
    {
        public ImageSource Source { get; set; }
    }
}

namespace System.Windows.Controls.Primitives
{
    public abstract class Selector : ItemsControl
    {
        /// <summary>
        /// SelectedItem is only stored: setting it raises no SelectionChanged, and a click on an
        /// item does not set it, unlike Silverlight's Selector.
        /// </summary>
        public object SelectedItem { get; set; }
    }

    /// <summary>
    /// A popup is shown above the page while it is open; the stand-in keeps the open ones for the host's page.
    /// </summary>
    public sealed class Popup : FrameworkElement
    {
        internal static readonly List<Popup> Opened = new List<Popup>();
        private bool isOpen;

        public UIElement Child { get; set; }
        public double HorizontalOffset { get; set; }
        public double VerticalOffset { get; set; }

        public bool IsOpen
        {
            get { return isOpen; }
            set
            {
                isOpen = value;
                Opened.Remove(this);
                if (value)
                {
                    Opened.Add(this);
                }
            }
        }
    }
}
