using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Microsoft.Windows;

namespace DragDropManagerWithSample
{
    /// <summary>
    /// Coordinates drag and drop through attached advisor properties. All state is static, so only
    /// one press-and-drag gesture is tracked at a time across every element that uses it.
    /// </summary>
    public class DragDropManager
    {
        #region LocalMembers
        /// <summary>
        /// Measured against the top container so it can be compared with positions read in
        /// DragSource_MouseMove.
        /// </summary>
        private static Point startPoint = new Point();
        private static FrameworkElement startDragFromElement = null;
        private static bool isMouseDown = false;
        private static bool isDragging = false;
        private static Popup dragdropWindow = null;
        /// <summary>
        /// Set on each press from the pressed element. StartDrag, CreateDragDropWindow and
        /// DropTarget_Drop all use this stored source advisor.
        /// </summary>
        private static IDragSourceInterface dragAdvisor;
        private static IDropTargetInterface dropAdvisor;
        private static FrameworkElement draggedElement = null;
        #endregion //LocalMembers

        #region DragDrop Attached Properties
        /// <summary>
        /// Below is the attached property for the Drag.Attached dependency property
        /// </summary>
        public static readonly DependencyProperty DragSourceAdvisorProperty =
            DependencyProperty.RegisterAttached("DragSourceAdvisor",
                                                typeof(IDragSourceInterface),
                                                typeof(DragDropManager), new PropertyMetadata(OnDragSourceAdvisorChanged));

        public static void SetDragSourceAdvisor(DependencyObject depObj, IDragSourceInterface advisor)
        {
            depObj.SetValue(DragSourceAdvisorProperty, advisor);
        }

        public static readonly DependencyProperty DropTargetAdvisorProperty =
           DependencyProperty.RegisterAttached("DropTargetAdvisor",
                                               typeof(IDropTargetInterface),
                                               typeof(DragDropManager), new PropertyMetadata(OnDropTargetAdvisorChanged));

        public static void SetDropTargetAdvisor(DependencyObject depObj, IDropTargetInterface advisor)
        {
            depObj.SetValue(DropTargetAdvisorProperty, advisor);
        }

        public static IDragSourceInterface GetDragSourceInterface(DependencyObject depObj)
        {
            return (depObj.GetValue(DragSourceAdvisorProperty) as IDragSourceInterface);
        }

        public static IDropTargetInterface GetDropTargetInterface(DependencyObject depObj)
        {
            return (depObj.GetValue(DropTargetAdvisorProperty) as IDropTargetInterface);
        }
        #endregion //DragDrop Attached Properties

        #region OnPropertyChanged Methods

        /// <summary>
        /// Method to wireup event handlers when the Attached property is set in XAML, now based on the new value assigned for the attached DP we either wire or unwire event handlers.
        /// </summary>
        /// <param name="depObj">Instance of the dependency object on which the DP is attached</param>
        /// <param name="args">Event argument that represents the new value that was set on the property</param>
        private static void OnDragSourceAdvisorChanged(DependencyObject depObj, DependencyPropertyChangedEventArgs args)
        {
            UIElement uiElement = depObj as UIElement;
            // Handlers are wired only when the value goes from null to non-null. Replacing one
            // advisor with another leaves the handlers in place, and the new advisor is used
            // because it is read when each event fires.
            if (args.NewValue != null && args.OldValue == null)
            {
                // handledEventsToo is true, so the press still arrives when a child control has
                // already marked it handled.
                uiElement.AddHandler(UIElement.MouseLeftButtonDownEvent, new MouseButtonEventHandler(DragSource_MouseLeftButtonDown), true);
                uiElement.AddHandler(UIElement.MouseLeftButtonUpEvent, new MouseButtonEventHandler(DragSource_MouseLeftButtonUp), true);
                uiElement.MouseMove += new MouseEventHandler(DragSource_MouseMove);
                uiElement.AddHandler(DragDrop.GiveFeedbackEvent, new GiveFeedbackEventHandler(DragSource_GiveFeedback));
                uiElement.AddHandler(DragDrop.QueryContinueDragEvent, new QueryContinueDragEventHandler(DragSource_QueryContinueDrag));
                // DragDropCompleted is static, so every element that gets an advisor adds one more
                // subscription. The completion handler therefore runs once per attached source and
                // has to tolerate repeats.
                DragDrop.DragDropCompleted += new EventHandler<DragDropCompletedEventArgs>(DragDrop_DragDropCompleted);
            }
            else if (args.NewValue == null && args.OldValue != null)
            {
                uiElement.RemoveHandler(UIElement.MouseLeftButtonDownEvent, new MouseButtonEventHandler(DragSource_MouseLeftButtonDown));
                uiElement.RemoveHandler(UIElement.MouseLeftButtonUpEvent, new MouseButtonEventHandler(DragSource_MouseLeftButtonUp));
                uiElement.MouseMove -= new MouseEventHandler(DragSource_MouseMove);
                uiElement.RemoveHandler(DragDrop.GiveFeedbackEvent, new GiveFeedbackEventHandler(DragSource_GiveFeedback));
                DragDrop.DragDropCompleted -= new EventHandler<DragDropCompletedEventArgs>(DragDrop_DragDropCompleted);
            }
        }

        /// <summary>
        /// Method to wireup event handlers when the Attached property is set in XAML, now based on the new value assigned for the attached DP we either wire or unwire event handlers.
        /// </summary>
        /// <param name="depObj">Instance of the dependency object on which the DP is attached</param>
        /// <param name="args">Event argument that represents the new value that was set on the property</param>
        private static void OnDropTargetAdvisorChanged(DependencyObject depObj, DependencyPropertyChangedEventArgs args)
        {
            UIElement uiElement = depObj as UIElement;
            if (args.NewValue != null && args.OldValue == null)
            {
                uiElement.AddHandler(DragDrop.DragEnterEvent, new Microsoft.Windows.DragEventHandler(DropTarget_DragEnter));
                uiElement.AddHandler(DragDrop.DragOverEvent, new Microsoft.Windows.DragEventHandler(DropTarget_DragOver));
                uiElement.AddHandler(DragDrop.DragLeaveEvent, new Microsoft.Windows.DragEventHandler(DropTarget_DragLeave));
                uiElement.AddHandler(DragDrop.DropEvent, new Microsoft.Windows.DragEventHandler(DropTarget_Drop));
                // Without AllowDrop the element receives none of the drag events wired above.
                uiElement.AllowDrop = true;
            }
            else if (args.NewValue == null && args.OldValue != null)
            {
                uiElement.RemoveHandler(DragDrop.DragEnterEvent, new Microsoft.Windows.DragEventHandler(DropTarget_DragEnter));
                uiElement.RemoveHandler(DragDrop.DragOverEvent, new Microsoft.Windows.DragEventHandler(DropTarget_DragOver));
                uiElement.RemoveHandler(DragDrop.DragLeaveEvent, new Microsoft.Windows.DragEventHandler(DropTarget_DragLeave));
                uiElement.RemoveHandler(DragDrop.DropEvent, new Microsoft.Windows.DragEventHandler(DropTarget_Drop));
                uiElement.AllowDrop = false;
            }
        }
        #endregion //OnPropertyChanged Methods
        #region DragSource Helpers

        /// <summary>
        /// This is the method that initiates the drag action. it is called from the MouseLeftButtonDown event.
        /// </summary>
        /// <param name="sender">Represents a reference to the element that raised the event</param>
        /// <param name="e">Represents the event argument</param>
        private static void PreStartDrag(object sender, MouseButtonEventArgs e)
        {
            startPoint = e.GetPosition(Helper.Instance.GetTopContainer());
            isMouseDown = true;
            // The advisor comes from the pressed element. Drops on any target later ask this
            // advisor to remove the dragged element.
            dragAdvisor = GetDragSourceInterface(sender as DependencyObject);
            startDragFromElement = dragAdvisor.GetElementToDragFrom();
        }
        /// <summary>
        /// Method that creates contents of the dataobject and sets up everything before we fire off dr actions
        /// </summary>
        /// <param name="e">The value of this field is initialized by arguments being passed to the event handler. Can be null.</param> 
        /// <param name="draggedElement">Reference to the element on to which the mouse was clicked</param>
        public static void StartDrag(MouseEventArgs e, FrameworkElement draggedElement)
        {
            //Drag can be already in progress either in this manager or maybe some other object is being dragged
            if (dragAdvisor == null || isDragging || Microsoft.Windows.DragDrop.IsDragInProgress)
            {
                return;
            }
            else if((startPoint.X != 0 || startPoint.Y != 0) && dragAdvisor != null)
            {
                // This is set before DoDragDrop so that mouse moves raised during the drag cannot
                // start a second one.
                isDragging = true;
                // This must be assigned before CreateDragDropWindow, which reads the static field
                // rather than its parameter.
                DragDropManager.draggedElement = draggedElement;
                try
                {
                    CreateDragDropWindow(e, draggedElement);
                    Helper.Instance.GetTopContainer().Cursor = Cursors.Hand;
                    // These let the floating image follow the pointer over the whole container.
                    // DestroyDragDropWindow removes them again.
                    Helper.Instance.GetTopContainer().MouseMove += new MouseEventHandler(TopContainer_MouseMove);
                    Helper.Instance.GetTopContainer().MouseLeftButtonUp += new MouseButtonEventHandler(TopContainer_MouseLeftButtonUp);

                    Dictionary<string, object> dataDraggedDictionary = new Dictionary<string, object>();
                    // When the advisor returns null, the payload is a dictionary with the single
                    // key "DataContext" holding the element's DataContext.
                    object myData = (dragAdvisor.GetDataToDrag(dataDraggedDictionary, e) ??
                                     new Dictionary<string, object>() { { "DataContext", draggedElement.DataContext } });
                    // If the advisor gives no element, the element under the pointer is used.
                    FrameworkElement elementToDrag = dragAdvisor.GetElementToDrag() ?? draggedElement;
                    DragDropEffects allowedEffects = dragAdvisor.GetDragDropEffects();
                    DragDrop.DoDragDrop(elementToDrag, myData, allowedEffects, DragDropKeyStates.LeftMouseButton);
                }
                catch (Exception ex)
                {
                    throw;
                }
                finally
                {

                }
            }
        }
        #endregion //DragSource Helpers
        #region DragSource Event Handlers

        /// <summary>
        /// Called when the user clicks on the element that is wire enable for drag and drop, this is most likely called for all the elements that are laid out on the screen regardless of number of drag drop managers used on the screen
        /// </summary>
        /// <param name="sender">Represents a reference to the element that raised the event</param>
        /// <param name="e">Represents the event argument</param>
        private static void DragSource_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            PreStartDrag(sender, e);
        }

        /// <summary>
        /// Called when the user stops clicking on the screen, this is most likely called for all the elements that are laid out on the screen regardless of number of drag drop managers used on the screen
        /// </summary>
        /// <param name="sender">Represents a reference to the element that raised the event</param>
        /// <param name="e">Represents the event argument</param>
        private static void DragSource_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            DestroyDragDropWindow();
        }

        private static void DragSource_MouseMove(object sender, MouseEventArgs e)
        {
            if (isMouseDown && !isDragging)
            {
                FrameworkElement sourceElement = sender as FrameworkElement;

                if (null == sourceElement)
                    throw new InvalidCastException("Unable to cast sender to FrameworkElement.");

                Point mousePos = e.GetPosition(Helper.Instance.GetTopContainer());

                // The drag starts only once the pointer has moved more than 4 px on either axis.
                // For example, a press at (100,100) and a move to (103,105) starts it, because the
                // Y change is 5.
                if (Math.Abs(mousePos.X - startPoint.X) > 4 || Math.Abs(mousePos.Y - startPoint.Y) > 4)
                {
                    StartDrag(e, sourceElement);
                    // This is cleared even when StartDrag returned early, so later moves do not
                    // retry until the next press.
                    isMouseDown = false;
                }
            }
        }

        private static void DragSource_GiveFeedback(object sender, GiveFeedbackEventArgs e)
        {
        }

        private static void DragSource_QueryContinueDrag(object sender, QueryContinueDragEventArgs e)
        {
        }

        private static void DragDrop_DragDropCompleted(object sender, DragDropCompletedEventArgs e)
        {
            // This can run once per attached source. DestroyDragDropWindow checks for null, so
            // repeated calls leave nothing to undo.
            isDragging = false;
            isMouseDown = false;
            DestroyDragDropWindow();
        }
        #endregion //DragSource Event Handlers

        #region DropTarget Event Handlers
        private static void DropTarget_DragEnter(object sender, Microsoft.Windows.DragEventArgs e)
        {
        }

        private static void DropTarget_DragLeave(object sender, Microsoft.Windows.DragEventArgs e)
        {
            // Drop handlers exist only while a drop advisor is set, so the lookup is expected to
            // find one.
            IDropTargetInterface dropTargetAdvisor = GetDropTargetInterface(sender as DependencyObject);
            dropTargetAdvisor.ClearFeedBack();
        }

        private static void DropTarget_DragOver(object sender, Microsoft.Windows.DragEventArgs e)
        {
            IDropTargetInterface dropTargetAdvisor = GetDropTargetInterface(sender as DependencyObject);
            // Feedback is shown only for data the target accepts.
            if (dropTargetAdvisor.CanDrop(e.Data))
                dropTargetAdvisor.GiveFeedBackOnDragOver(sender as FrameworkElement, draggedElement, e.Data, e.Effects);
        }

        private static void DropTarget_Drop(object sender, Microsoft.Windows.DragEventArgs e)
        {
            // Marking the drop handled stops it reaching an ancestor that also has a drop advisor.
            e.Handled = true;
            //at this point let us try to move the element from the source to destination
            if (GetDropTargetInterface(sender as DependencyObject).ElementDropped(sender as FrameworkElement, e))
            {
                // The source loses the element only if the target accepted the drop and the effect
                // is exactly Move. Copy, or Move combined with other flags, leaves the source as
                // it was.
                if (e.Effects == DragDropEffects.Move)
                {
                    dragAdvisor.RemoveDraggedElement(draggedElement, sender, e);
                }
            }
        }
        #endregion //DropTarget Event Handlers

        #region Drag-Drop Window
        private static void dragdropWindow_MouseMove(object sender, MouseEventArgs e)
        {
            Point mousePos = e.GetPosition(sender as UIElement);
            if (dragdropWindow != null && dragdropWindow.IsOpen)
            {
                dragdropWindow.VerticalOffset += mousePos.Y + 10;
                dragdropWindow.HorizontalOffset += mousePos.X + 10;
            }
        }
        private static void TopContainer_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            DestroyDragDropWindow();
        }

        private static void TopContainer_MouseMove(object sender, MouseEventArgs e)
        {
            if (isDragging)
            {
                Point mousePos = e.GetPosition(Helper.Instance.GetTopContainer());

                if (dragdropWindow != null && dragdropWindow.IsOpen)
                {
                    // Keeps the image 10 px right of and below the pointer. For example, a pointer
                    // at (200,50) gives offsets (210,60).
                    dragdropWindow.VerticalOffset = mousePos.Y + 10;
                    dragdropWindow.HorizontalOffset = mousePos.X + 10;
                }
            }
        }

        /// <summary>
        /// Method that kills the floating brush wherever required
        /// </summary>
        private static void DestroyDragDropWindow()
        {
            // Both mouse up and drag completion call this, so it must work when the window and
            // element are already gone.
            isMouseDown = false;
            isDragging = false;
            Helper.Instance.GetTopContainer().Cursor = Cursors.Arrow;
            // Removing handlers that were never added has no effect, so this is fine after a press
            // that never became a drag.
            Helper.Instance.GetTopContainer().MouseMove -= new MouseEventHandler(TopContainer_MouseMove);
            Helper.Instance.GetTopContainer().MouseLeftButtonUp -= new MouseButtonEventHandler(TopContainer_MouseLeftButtonUp);

            if (dragdropWindow != null)
            {
                dragdropWindow.IsOpen = false;
                dragdropWindow = null;
            }
            if (draggedElement != null)
            {
                // Capture is released so that later input is not held by the element that was
                // dragged.
                draggedElement.ReleaseMouseCapture();
                draggedElement = null;
            }
        }
        /// <summary>
        /// Method to create the brush that floats on top
        /// </summary>
        /// <param name="e">The value of this field is initialized by arguments being passed to the event handler. Can be null.</param>
        /// <param name="elementBeingDragged">Object representing the element on which mouse down was raised and subsequantly mouse was moved</param>
        private static void CreateDragDropWindow(MouseEventArgs e, FrameworkElement elementBeingDragged)
        {
            // At most one popup exists at a time. It is built only after StartDrag has stored the
            // dragged element.
            if (dragdropWindow == null && draggedElement != null)
            {
                dragdropWindow = new Popup();
                dragdropWindow.Height = draggedElement.ActualHeight;
                dragdropWindow.Width = draggedElement.ActualWidth;
                // Even a small element gets a popup of at least 100 × 100.
                dragdropWindow.MinHeight = 100;
                dragdropWindow.MinWidth = 100;
                dragdropWindow.AllowDrop = false;
                dragdropWindow.IsHitTestVisible = true;
                // If the advisor supplies no image, a bitmap snapshot of the element, including
                // its RenderTransform, is shown instead.
                Image image = dragAdvisor.GetVisualBrushToShow(e);
                if (null == image)
                {
                    image = new Image()
                    {
                        Source = new WriteableBitmap(draggedElement, draggedElement.RenderTransform),
                        Width = draggedElement.ActualWidth,
                        Height = draggedElement.ActualHeight
                    };
                    dragdropWindow.Child = image;
                }
                else
                {
                    dragdropWindow.Child = image;
                }
                // The handler is removed before it is added so that it is never attached twice to
                // the same child.
                dragdropWindow.Child.MouseMove -= new MouseEventHandler(dragdropWindow_MouseMove);
                dragdropWindow.Child.MouseMove += new MouseEventHandler(dragdropWindow_MouseMove);
                dragdropWindow.IsOpen = true;
                dragdropWindow.Visibility = Visibility.Visible;
                // These offsets hold until the first move over the top container repositions the
                // popup.
                dragdropWindow.VerticalOffset = 10;
                dragdropWindow.HorizontalOffset = 10;
            }
        }
        #endregion //Drag-Drop Window
    }
}
