/*
 * Holds two observable string lists as dependency properties and fills them with sample items. It
 * inserts or removes a string in one list, chosen by index 0 or 1. Adding reads the string from
 * the dictionary entry keyed "ListItemData", while removing takes the string directly. Any other
 * index, or a value that is not a string, leaves both lists unchanged.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace DragDropManagerWithSample
{
    public class MainPageViewModel : DependencyObject
    {
        public static readonly DependencyProperty Lbx1ItemsProperty = DependencyProperty.Register("Lbx1Items", typeof(ObservableCollection<string>), typeof(MainPageViewModel), new PropertyMetadata(null));
        public static readonly DependencyProperty Lbx2ItemsProperty = DependencyProperty.Register("Lbx2Items", typeof(ObservableCollection<string>), typeof(MainPageViewModel), new PropertyMetadata(null));

        public ObservableCollection<string> Lbx1Items
        {
            get { return (ObservableCollection<string>)GetValue(Lbx1ItemsProperty); }
            set { SetValue(Lbx1ItemsProperty, value); }
        }

        public ObservableCollection<string> Lbx2Items
        {
            get { return (ObservableCollection<string>)GetValue(Lbx2ItemsProperty); }
            set { SetValue(Lbx2ItemsProperty, value); }
        }

        public MainPageViewModel()
        {
            Lbx1Items = new ObservableCollection<string>();
            Lbx2Items = new ObservableCollection<string>();
            Lbx1Items.Add("Item 1");
            Lbx1Items.Add("Item 2");
            Lbx1Items.Add("Item 3");
            Lbx1Items.Add("Item 4");
            Lbx1Items.Add("Item 5");
            Lbx2Items.Add("Item 6");
            Lbx2Items.Add("Item 7");
            Lbx2Items.Add("Item 8");
            Lbx2Items.Add("Item 9");
        }

        /// <summary>
        /// The string goes in at e.Index, which must lie between 0 and the chosen list's count. For
        /// example, with five items in Lbx1Items, index 5 appends and index 6 throws.
        /// </summary>
        internal void AddNewItem(int listIndex, AddObjectItemArgs e)
        {
            Dictionary<string, object> data = e.ItemToAdd;
            object obj = null;
            // A missing key leaves obj null, which fails the string test below, so nothing is
            // added.
            if (data.ContainsKey("ListItemData"))
            {
                obj = data["ListItemData"];
            }

            if (obj is string)
            {
                switch (listIndex)
                {
                    case 0:
                        Lbx1Items.Insert(e.Index, obj as string);
                        break;
                    case 1:
                        Lbx2Items.Insert(e.Index, obj as string);
                        break;
                    default:
                        break;
                }
            }
        }

        internal void RemoveItem(int listIndex, RemoveObjectItemArgs e)
        {
            if (e.ItemToRemove is string)
            {
                switch (listIndex)
                {
                    case 0:
                        // Remove drops only the first matching string, so if the list holds "Item
                        // 1" twice, one copy stays. A string that is not in the list is ignored.
                        Lbx1Items.Remove(e.ItemToRemove as string);
                        break;
                    case 1:
                        Lbx2Items.Remove(e.ItemToRemove as string);
                        break;
                    default:
                        break;
                }
            }
        }
    }
}
