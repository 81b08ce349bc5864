/*
 * Each test starts the sample app inside PluginHost, drives it with pointer commands and then
 * checks the page text and the items of the two list boxes. xUnit creates a new class instance per
 * test, so the field initializer gives every test a freshly started app. Page and Items reach that
 * app through Application.Current, and the drag itself lives in DragDrop's static fields. Tests
 * share that state, which is why the assembly attribute turns off parallel runs. Coordinates
 * follow the first test's layout: the left list covers x 0 to 200 and the right list x 200 to 400,
 * with rows 20 high from y 0.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Windows;
using SilverlightHost;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DragDropManagerWithSample.Tests
{
    /// <summary>
    /// Each test starts the sample in the plug-in host's stand-in and drives it with the pointer, as a user does.
    /// </summary>
    public class SampleTests
    {
        private static readonly string[] LeftAtStart = { "Item 1", "Item 2", "Item 3", "Item 4", "Item 5" };
        private static readonly string[] RightAtStart = { "Item 6", "Item 7", "Item 8", "Item 9" };
        /// <summary>
        /// PluginHost's constructor creates the App and runs its startup, so every test begins from
        /// the start page.
        /// </summary>
        private readonly PluginHost host = new PluginHost(typeof(App).Assembly);

        private static FrameworkElement Page
        {
            get { return (FrameworkElement)Application.Current.RootVisual; }
        }

        private static string[] Items(string listName)
        {
            // The cast expects every item to be a string; any other item makes this throw
            // InvalidCastException.
            return ((ListBox)Page.FindName(listName)).Items.Cast<string>().ToArray();
        }

        /// <summary>
        /// The pointer first moves 6 below the press, which stays inside the pressed 20-high row
        /// (30 to 36 stays in row 20 to 40). Only then does it go to the target, as the second test
        /// does step by step.
        /// </summary>
        private void Drag(double fromX, double fromY, double toX, double toY)
        {
            host.Down(fromX, fromY);
            host.Move(fromX, fromY + 6);
            host.Move(toX, toY);
            host.Up(toX, toY);
        }

        [Fact]
        public void StartShowsTheViewModelsItemsInBothLists()
        {
            // The joined lines end with "" so that the expected text ends in a newline, as each
            // AppendLine does. Each row is 20 high, so Item n of the left list sits at y = 20 * (n
            // - 1).
            Assert.Equal(string.Join(Environment.NewLine,
                "MainPage 0,0 400x300",
                "  Grid LayoutRoot 0,0 400x300",
                "    ListBox uiLbx1 0,0 200x300",
                "      StackPanel 0,0 200x300",
                "        ListBoxItem 0,0 200x20 Item 1",
                "        ListBoxItem 0,20 200x20 Item 2",
                "        ListBoxItem 0,40 200x20 Item 3",
                "        ListBoxItem 0,60 200x20 Item 4",
                "        ListBoxItem 0,80 200x20 Item 5",
                "    ListBox uiLbx2 200,0 200x300",
                "      StackPanel 200,0 200x300",
                "        ListBoxItem 200,0 200x20 Item 6",
                "        ListBoxItem 200,20 200x20 Item 7",
                "        ListBoxItem 200,40 200x20 Item 8",
                "        ListBoxItem 200,60 200x20 Item 9",
                "cursor: Arrow",
                ""), host.Page());
        }

        [Fact]
        public void DraggingAnItemOntoAnItemCopiesItBeforeThatItem()
        {
            host.Down(50, 30);
            host.Move(50, 36);
            host.Move(250, 30);
            // The page is captured before the release so that the drag's cursor and popup are
            // still shown.
            string whileDragging = host.Page();
            host.Up(250, 30);

            // The popup shows a picture of the pressed row, Item 2 at 0,20, placed at 260,40,
            // which is 10 right of and 10 below the pointer at 250,30.
            Assert.EndsWith("cursor: Hand" + Environment.NewLine + "popup: Image 260,40 200x20 of ListBoxItem 0,20 200x20 Item 2" + Environment.NewLine, whileDragging);
            // The drop at y 30 falls on row 20 to 40 of the right list, which holds Item 7, so
            // Item 2 goes in just before it. The left list is unchanged, so the drop was a copy.
            Assert.Equal(new[] { "Item 6", "Item 2", "Item 7", "Item 8", "Item 9" }, Items("uiLbx2"));
            Assert.Equal(LeftAtStart, Items("uiLbx1"));
            // The text ends with the cursor line, so no popup is left open after the release.
            Assert.EndsWith("cursor: Arrow" + Environment.NewLine, host.Page());
        }

        [Fact]
        public void DroppingOnAListsEmptyAreaAddsTheCopyAtItsEnd()
        {
            // The right list's 4 rows end at y 80, so y 200 lands on empty list area. The second
            // drag copies Item 3 (y 50 is row 40 to 60) within the left list, whose 5 rows end at
            // 100.
            Drag(50, 10, 250, 200);
            Drag(50, 50, 50, 200);

            Assert.Equal(RightAtStart.Concat(new[] { "Item 1" }), Items("uiLbx2"));
            Assert.Equal(LeftAtStart.Concat(new[] { "Item 3" }), Items("uiLbx1"));
        }

        [Fact]
        public void MistakesAddNothingAndLeaveNoDragBehind()
        {
            // The press falls on empty left-list area with no item under it, so nothing should be
            // dragged.
            Drag(50, 200, 250, 30);
            // The drop at x 450 lies outside the 400-wide page, over neither list.
            Drag(50, 30, 450, 30);
            Assert.False(DragDrop.IsDragInProgress);
            // A press and release with no move between them, followed by a move with the button
            // up, must not start a drag.
            host.Down(250, 30);
            host.Up(250, 30);
            host.Move(250, 60);

            Assert.EndsWith("cursor: Arrow" + Environment.NewLine, host.Page());
            Assert.Equal(LeftAtStart, Items("uiLbx1"));
            Assert.Equal(RightAtStart, Items("uiLbx2"));
            // After all of the mistakes, a normal drag still copies an item.
            Drag(50, 30, 250, 30);
            Assert.Equal(new[] { "Item 6", "Item 2", "Item 7", "Item 8", "Item 9" }, Items("uiLbx2"));
        }

        [Fact]
        public void AnUnhandledErrorIsReportedToThePageAndTheAppGoesOn()
        {
            ((UIElement)Page.FindName("uiLbx1")).AddHandler(UIElement.MouseLeftButtonDownEvent,
                new MouseButtonEventHandler(delegate { throw new InvalidOperationException("Boom"); }));
            // Standard error is captured so that the app's report can be read; the finally block
            // restores it even when a step throws.
            TextWriter standardError = Console.Error;
            StringWriter error = new StringWriter();
            Console.SetError(error);
            try
            {
                // PluginHost.Run hands the exception to the app's UnhandledException handling and
                // throws it on if that leaves it unhandled. This test passes only if the app
                // handles it and writes the report seen below.
                host.Down(50, 30);
                host.Up(50, 30);
            }
            finally
            {
                Console.SetError(standardError);
            }
            // Dragging Item 7 (right list, y 30) to the left list's empty area shows that the app
            // still works after the error.
            Drag(250, 30, 50, 200);

            Assert.StartsWith("throw new Error(\"Unhandled Error in Silverlight Application Boom", error.ToString());
            Assert.Equal(LeftAtStart.Concat(new[] { "Item 7" }), Items("uiLbx1"));
        }

        [Fact]
        public void AnAdvisorSetBackToNullUnwiresItsElement()
        {
            UIElement left = (UIElement)Page.FindName("uiLbx1");
            UIElement right = (UIElement)Page.FindName("uiLbx2");
            // The right list's advisor is kept so that it can be set back later in the test.
            IDropTargetInterface rightAdvisor = DragDropManager.GetDropTargetInterface(right);
            DragDropManager.SetDragSourceAdvisor(left, null);
            DragDropManager.SetDropTargetAdvisor(right, null);

            // The left list has no source advisor and the right list has no target advisor, so
            // neither drag may change either list.
            Drag(50, 30, 50, 200);
            Drag(250, 30, 250, 200);
            Assert.Null(DragDropManager.GetDragSourceInterface(left));
            Assert.Equal(LeftAtStart, Items("uiLbx1"));
            Assert.Equal(RightAtStart, Items("uiLbx2"));

            // Setting the saved advisor again must wire the list up again. Item 7 dragged to the
            // list's own empty area is then appended.
            DragDropManager.SetDropTargetAdvisor(right, rightAdvisor);
            Drag(250, 30, 250, 200);
            Assert.Same(rightAdvisor, DragDropManager.GetDropTargetInterface(right));
            Assert.Equal(RightAtStart.Concat(new[] { "Item 7" }), Items("uiLbx2"));
        }

        [Fact]
        public void ATargetThatCanDropGetsFeedbackAndAMoveItTookRemovesTheItemFromItsSource()
        {
            UIElement left = (UIElement)Page.FindName("uiLbx1");
            UIElement right = (UIElement)Page.FindName("uiLbx2");
            // The wrapper reports Move, where the wrapped advisor is left to decide everything
            // else.
            DragDropManager.SetDragSourceAdvisor(left, new MovingAdvisor(DragDropManager.GetDragSourceInterface(left)));
            FeedbackAdvisor feedback = new FeedbackAdvisor(DragDropManager.GetDropTargetInterface(right));
            // Passing through null first means the feedback advisor is attached to an element that
            // was just unwired.
            DragDropManager.SetDropTargetAdvisor(right, null);
            DragDropManager.SetDropTargetAdvisor(right, feedback);

            Drag(50, 30, 250, 30);

            // The element given for feedback is the right ListBox itself, not the row under the
            // pointer.
            Assert.Same(right, feedback.DropTarget);
            // Because the effect was Move, Item 2 leaves the left list, while the right list gets
            // it just as in a copy.
            Assert.Equal(new[] { "Item 1", "Item 3", "Item 4", "Item 5" }, Items("uiLbx1"));
            Assert.Equal(new[] { "Item 6", "Item 2", "Item 7", "Item 8", "Item 9" }, Items("uiLbx2"));
        }

        [Fact]
        public void HelperFindsPropertiesAndTheRootAndSeparatesAnElementFromItsParent()
        {
            Helper helper = Helper.Instance;
            // The property is looked up by name on the page's DataContext, and an unknown name
            // gives null.
            Assert.Equal("Lbx1Items", helper.FindPropertyInfo(Page.DataContext, "Lbx1Items").Name);
            Assert.Null(helper.FindPropertyInfo(Page.DataContext, "NoSuchProperty"));
            Assert.Same(Page, helper.GetTopContainer());

            // Removing uiLbx2 from its parent takes it out of the page tree, so the page text no
            // longer names it.
            helper.SeperateFromParenUI((UIElement)Page.FindName("uiLbx2"));
            Assert.DoesNotContain("uiLbx2", host.Page());
            Image image = new Image();
            ContentControl contentControl = new ContentControl { Content = image };
            helper.SeperateFromParenUI(image);
            // For a ContentControl parent, separation clears Content.
            Assert.Null(contentControl.Content);
            ItemsControl itemsControl = new ItemsControl();
            itemsControl.Items.Add(image);
            helper.SeperateFromParenUI(image);
            // For an ItemsControl parent, separation removes the element from Items.
            Assert.Empty(itemsControl.Items);
        }

        /// <summary>
        /// A library caller's advisor that offers Move and hands the rest to the sample's advisor.
        /// </summary>
        private sealed class MovingAdvisor : IDragSourceInterface
        {
            private readonly IDragSourceInterface advisor;

            public MovingAdvisor(IDragSourceInterface advisor)
            {
                this.advisor = advisor;
            }

            public FrameworkElement GetElementToDragFrom()
            {
                return advisor.GetElementToDragFrom();
            }

            public Image GetVisualBrushToShow(MouseEventArgs e)
            {
                return advisor.GetVisualBrushToShow(e);
            }

            public Dictionary<string, object> GetDataToDrag(Dictionary<string, object> dataDraggedDictionary, MouseEventArgs e)
            {
                return advisor.GetDataToDrag(dataDraggedDictionary, e);
            }

            public FrameworkElement GetElementToDrag()
            {
                return advisor.GetElementToDrag();
            }

            public DragDropEffects GetDragDropEffects()
            {
                // Move is always returned rather than the wrapped advisor's effects. That is what
                // makes the source remove the dropped item.
                return DragDropEffects.Move;
            }

            public void RemoveDraggedElement(FrameworkElement feBeingDragged, object sender, Microsoft.Windows.DragEventArgs e)
            {
                advisor.RemoveDraggedElement(feBeingDragged, sender, e);
            }
        }

        /// <summary>
        /// A library caller's drop advisor that notes where it was given feedback and hands the rest to the sample's advisor.
        /// </summary>
        private sealed class FeedbackAdvisor : IDropTargetInterface
        {
            private readonly IDropTargetInterface advisor;

            public FeedbackAdvisor(IDropTargetInterface advisor)
            {
                this.advisor = advisor;
            }

            public FrameworkElement DropTarget { get; private set; }

            public bool CanDrop(object draggedData)
            {
                return advisor.CanDrop(draggedData);
            }

            public bool ElementDropped(FrameworkElement dropTarget, Microsoft.Windows.DragEventArgs e)
            {
                return advisor.ElementDropped(dropTarget, e);
            }

            public void GiveFeedBackOnDragOver(FrameworkElement dropTarget, FrameworkElement draggedElement, object data, DragDropEffects effects)
            {
                // The target is only recorded and not passed on, so the sample's own feedback is
                // never given while this advisor is set.
                DropTarget = dropTarget;
            }

            public void ClearFeedBack()
            {
                advisor.ClearFeedBack();
            }
        }
    }
}
