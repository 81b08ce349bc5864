/*
 * Declares the callbacks the drag-drop manager calls. A source supplies the element, preview
 * image, data and allowed effects, and removes its item after a move. A target checks the data,
 * shows or clears hover feedback and accepts the drop.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Windows;

namespace DragDropManagerWithSample
{
    public interface IDragSourceInterface
    {
        FrameworkElement GetElementToDragFrom();
        Image GetVisualBrushToShow(MouseEventArgs e);
        Dictionary<string, object> GetDataToDrag(Dictionary<string, object> dataDraggedDictionary, MouseEventArgs e);
        FrameworkElement GetElementToDrag();
        DragDropEffects GetDragDropEffects();
        void RemoveDraggedElement(FrameworkElement feBeingDragged, object sender, Microsoft.Windows.DragEventArgs e);
    }

    public interface IDropTargetInterface
    {
        bool CanDrop(object draggedData);
        /// <summary>
        /// When this returns true and the drop effect is Move, the manager then calls
        /// RemoveDraggedElement on the source.
        /// </summary>
        bool ElementDropped(FrameworkElement dropTarget, Microsoft.Windows.DragEventArgs e);
        void GiveFeedBackOnDragOver(FrameworkElement dropTarget, FrameworkElement draggedElement, object data, DragDropEffects effects);
        void ClearFeedBack();
    }
}
