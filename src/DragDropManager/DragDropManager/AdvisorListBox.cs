using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Microsoft.Windows;
using System.Windows.Media.Imaging;

namespace DragDropManagerWithSample
{
    /// <summary>
    /// One instance acts as both drag source and drop target for its list. GetVisualBrushToShow
    /// records the dragged element and data, and GetDataToDrag and RemoveDraggedElement read them
    /// later, so it must run first in each drag.
    /// </summary>
    public class AdvisorListBox : IDragSourceInterface, IDropTargetInterface
    {
        ListBox sourceListBox;
        ListBox destinationListBox;
        public event EventHandler<AddObjectItemArgs> AddNewItem;
        public event EventHandler<RemoveObjectItemArgs> RemoveItem;

        //Locals to Help locate element being dragged and any data needed
        FrameworkElement feBeingDragged = null;
        /// <summary>
        /// This holds either the item under the pointer or, when no item was hit, the source list's
        /// DataContext.
        /// </summary>
        object dataBeingDragged = null;

        public AdvisorListBox(ListBox sourceListBox, ListBox destinationListBox)
        {
            this.sourceListBox = sourceListBox;
            this.destinationListBox = destinationListBox;
        }

        #region IDragSource Members

        //This implementation is primarily for the child-element to be dragged from the listbox instead of the listbox
        public FrameworkElement GetElementToDragFrom()
        {

            return null;            
        }

        public Image GetVisualBrushToShow(MouseEventArgs e)
        {
            // A null result means the drag shows no image.
            if (sourceListBox == null || sourceListBox.GetItemsHost() == null)
                return null;

            Image img = new Image();
            FrameworkElement elementToShow = null;
            // The position is taken relative to the root visual because IsMouseOver hit-tests in
            // that same container's coordinates.
            Point p = e.GetSafePosition(Helper.Instance.GetTopContainer());
            foreach (UIElement element in sourceListBox.GetItemsHost().Children)
            {
                if (IsMouseOver(p, element))
                {
                    elementToShow = element as FrameworkElement;
                    feBeingDragged = elementToShow;
                    // The panel child's index is used as the Items index, so the items host
                    // children must stay in the same order as Items.
                    dataBeingDragged = sourceListBox.Items[sourceListBox.GetItemsHost().Children.IndexOf(element)];
                    break;
                }
            }
            if (elementToShow != null)
            {
                // The snapshot is sized to the element's rendered size so the drag image matches
                // what was on screen.
                img.Source = new WriteableBitmap(elementToShow, null);
                img.Width = elementToShow.ActualWidth;
                img.Height = elementToShow.ActualHeight;
                return img;
            }
            else
            {
                // With no item under the pointer, the whole list's DataContext becomes the
                // payload.
                dataBeingDragged = sourceListBox.DataContext;
                return null;
            }
        }

        private bool IsMouseOver(Point p, UIElement element)
        {
            try
            {
                // NaN coordinates cannot be hit-tested, so they count as not over the element.
                if (!double.IsNaN(p.X) && !double.IsNaN(p.Y))
                {
                    FrameworkElement topMostContainer = Helper.Instance.GetTopContainer();
                    return VisualTreeHelper.FindElementsInHostCoordinates(p, topMostContainer).Contains(element);
                }

                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Dictionary.Add throws if a key already exists, so the dictionary passed in must not
        /// contain these keys. "ListParentData" is always added, even when it is null.
        /// </summary>
        public Dictionary<string, object> GetDataToDrag(Dictionary<string, object> dataDraggedDictionary, MouseEventArgs e)
        {
            if (feBeingDragged != null)
                dataDraggedDictionary.Add("ListBoxItem", feBeingDragged);
            if (dataBeingDragged != null)
                dataDraggedDictionary.Add("ListItemData", dataBeingDragged);
            dataDraggedDictionary.Add("ListParentData", sourceListBox.DataContext);
            
            return dataDraggedDictionary;
        }

        /// <summary>
        /// The 'as' cast yields null when SelectedItem is a data object rather than an element; the
        /// list itself is returned only when nothing is selected.
        /// </summary>
        public FrameworkElement GetElementToDrag()
        {
            if (sourceListBox.SelectedItem != null)
            {
                return sourceListBox.SelectedItem as FrameworkElement;
            }

            return sourceListBox;
        }

        public DragDropEffects GetDragDropEffects()
        {
            return DragDropEffects.Copy;
        }

        /// <summary>
        /// The parameter hides the field of the same name. The event carries the stored
        /// dataBeingDragged, not this argument, and passes null as sender.
        /// </summary>
        public void RemoveDraggedElement(FrameworkElement feBeingDragged, object sender, DragEventArgs e)
        {
            //This only handles MovingListBoxItems. There should be an additional parameter with whatever that contains
            //position of listboxitem, or it is null if the item being dragged is not a listboxitem
            //If you need to compute anything specific to the ListboxItem from either the ListBoxItem or ListBoxItem position
            //place that here
            if (RemoveItem != null)
            {
                RemoveItem(null, new RemoveObjectItemArgs(dataBeingDragged));
            }
        }
        #endregion

        #region IDropTarget Members
        /// <summary>
        /// Any payload is accepted; ElementDropped does the real filtering.
        /// </summary>
        public bool CanDrop(object draggedData)
        {
            return true;
        }

        public bool ElementDropped(FrameworkElement dropTarget, DragEventArgs e)
        {
            // Only a Dictionary<string, object> payload is used. Anything else is left unhandled
            // and returns false.
            Dictionary<string, object> dictionaryData = e.Data.GetData(typeof(Dictionary<string, object>)) as Dictionary<string, object>;
            if (dictionaryData == null)
            {
                e.Handled = false;
                return false;
            }

            bool handled = false; // needed to return back to the help, this lets us know if we used the data or not
            if (dictionaryData != null)
            {
                handled = true;
                // I need to get (if any) the element in the list this being dropped near
                FrameworkElement feToInsertNear = null;
                Point p = e.GetPosition(Helper.Instance.GetTopContainer());
                // This hit-tests the destination's items at drop time, against the root visual's
                // coordinates.
                feToInsertNear = GetItemWithMouseOver(p); //I need to get it at drop time instead of draggedEnter

                if (AddNewItem != null)
                {
                    // The insertion index is the hit item's position among the panel children.
                    // With no item hit, Items.Count appends at the end. The drop still reports
                    // handled when nobody subscribes to AddNewItem.
                    if (feToInsertNear != null)
                    {
                        AddNewItem(null, new AddObjectItemArgs(dictionaryData, destinationListBox.GetItemsHost().Children.IndexOf(feToInsertNear)));
                        // Index in the list box is where the child is parented under
                    }
                    else
                        AddNewItem(null, new AddObjectItemArgs(dictionaryData, destinationListBox.Items.Count));
                    // just add it to the end
                }
            }
            else
            {
                e.Handled = false;
            }
            return handled;
        }

        public void GiveFeedBackOnDragOver(FrameworkElement dropTarget, FrameworkElement draggedElement,
            object data, DragDropEffects effects)
        {
            // do nothing
        }

        public void ClearFeedBack()
        {
            // do nothing
        }

        /// <summary>
        /// This returns the first destination item under p, or null when none is hit.
        /// </summary>
        private FrameworkElement GetItemWithMouseOver(Point p)
        {
            FrameworkElement itemThatMouseIsOver = null;
            foreach (UIElement element in destinationListBox.GetItemsHost().Children)
            {
                if (IsMouseOver(p, element))
                {
                    itemThatMouseIsOver = element as FrameworkElement;
                    break;
                }
            }
            return itemThatMouseIsOver;
        }


        #endregion
    }

    public class AddObjectItemArgs : EventArgs
    {
        private Dictionary<string, object> _item;
        public Dictionary<string, object> ItemToAdd
        {
            get { return _item; }
            set { _item = value; }
        }

        private int _index;
        /// <summary>
        /// The value ranges from 0 up to the destination's item count, where the count means
        /// append.
        /// </summary>
        public int Index
        {
            get { return _index; }
            set { _index = value; }
        }

        public AddObjectItemArgs(Dictionary<string, object> item, int index)
        {
            this.ItemToAdd = item;
            this.Index = index;
        }
    }

    /// <summary>
    /// ItemToRemove can be the source list's DataContext when the drag began outside any item.
    /// </summary>
    public class RemoveObjectItemArgs : EventArgs
    {
        private object _item;
        public object ItemToRemove
        {
            get { return _item; }
            set { _item = value; }
        }

        public RemoveObjectItemArgs(object item)
        {
            this.ItemToRemove = item;
        }
    }
}
