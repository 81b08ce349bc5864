using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace DragDropManagerWithSample
{
    public partial class MainPage : UserControl
    {
        public MainPage()
        {
            InitializeComponent();

            //Attach the ViewModel
            this.DataContext = new MainPageViewModel();

            // DataContext must be set before this, because the handlers cast it to
            // MainPageViewModel.
            HookUpDragDrop();
        }
        //This is the basic implementation for drag-drop. The primary part of the implementation that you need to worry aboiut
        //is creating AdvisorListBox which implements IDragSource and IDropTarget. The Add and Remove event handlers are also
        //important. Rest is the same always.
        private void HookUpDragDrop()
        {
            //Each advisor is both drag source and drop target for its listbox so lets create it only once and add it twice.
            AdvisorListBox listbox1Advisor = new AdvisorListBox(uiLbx1, uiLbx1);
            // Source and destination are the same list because each advisor serves both roles for
            // one list. In a drag between lists, the source advisor raises RemoveItem and the
            // target advisor raises AddNewItem.
            AdvisorListBox listbox2Advisor = new AdvisorListBox(uiLbx2, uiLbx2);

            DragDropManager.SetDragSourceAdvisor(uiLbx1, listbox1Advisor);
            DragDropManager.SetDragSourceAdvisor(uiLbx2, listbox2Advisor);
            DragDropManager.SetDropTargetAdvisor(uiLbx1, listbox1Advisor);
            DragDropManager.SetDropTargetAdvisor(uiLbx2, listbox2Advisor);

            listbox1Advisor.RemoveItem += new EventHandler<RemoveObjectItemArgs>(listbox1advisor_RemoveItem);
            listbox2Advisor.RemoveItem += new EventHandler<RemoveObjectItemArgs>(listbox2advisor_RemoveItem);

            listbox1Advisor.AddNewItem += new EventHandler<AddObjectItemArgs>(listbox1advisor_AddNewItem);
            listbox2Advisor.AddNewItem += new EventHandler<AddObjectItemArgs>(listbox2advisor_AddNewItem);
        }

        /// <summary>
        /// View model list index 0 means uiLbx1 and 1 means uiLbx2; these must match the mapping in
        /// AddNewItem below.
        /// </summary>
        void listbox1advisor_RemoveItem(object sender, RemoveObjectItemArgs e)
        {
            (this.DataContext as MainPageViewModel).RemoveItem(0, e);
        }

        void listbox2advisor_RemoveItem(object sender, RemoveObjectItemArgs e)
        {
            (this.DataContext as MainPageViewModel).RemoveItem(1, e);            
        }

        void listbox1advisor_AddNewItem(object sender, AddObjectItemArgs e)
        {
            AddNewItem(uiLbx1, e);
        }

        void listbox2advisor_AddNewItem(object sender, AddObjectItemArgs e)
        {
            AddNewItem(uiLbx2, e);
        }

        /// <summary>
        /// A drop target that is neither list adds nothing.
        /// </summary>
        void AddNewItem(FrameworkElement dropTarget, AddObjectItemArgs e)
        {
            if (dropTarget == uiLbx1)
            {
                (this.DataContext as MainPageViewModel).AddNewItem(0, e);
            }
            if (dropTarget == uiLbx2)
            {
                (this.DataContext as MainPageViewModel).AddNewItem(1, e);
            }
        }
    }
}
