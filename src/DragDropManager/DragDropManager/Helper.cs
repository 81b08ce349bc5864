/*
 * Holds one lazily created shared helper that other code reaches through Instance. It finds a
 * public property by name through reflection, detaches an element from its visual parent, and
 * returns the application's root visual as the top container.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Controls;
using System.Reflection;
using System.Windows.Media;

namespace DragDropManagerWithSample
{
    public sealed class Helper
    {
        private static Helper instance = null;
        private static readonly object padlock = new object();
        public static Helper Instance
        {
            get
            {
                // The lock stops two threads that read Instance at the same time from each
                // creating a separate helper.
                lock (padlock)
                {
                    if (instance == null)
                    {
                        instance = new Helper();
                    }
                    return instance;
                }
            }
        }

        public PropertyInfo FindPropertyInfo(object objectInstance, string propertyName)
        {
            try
            {
                PropertyInfo[] objectInstanceProperties = objectInstance.GetType().GetProperties();
                // First throws when no property has the name, and a null object throws too; the
                // catch turns either case into null.
                return (from s in objectInstanceProperties where s.Name == propertyName select s).First<PropertyInfo>();
            }
            catch (Exception)
            {
                return null;
            }
        }

        public void SeperateFromParenUI(UIElement draggedElement)
        {
            //Get the parent
            DependencyObject parent = VisualTreeHelper.GetParent(draggedElement);
            // A parent that is none of these three types is left as it is, and the element stays
            // attached.
            if (parent is ContentControl)
                (parent as ContentControl).Content = null;

            if (parent is ItemsControl)
                (parent as ItemsControl).Items.Remove(draggedElement);

            if (parent is Panel)
                (parent as Panel).Children.Remove(draggedElement);
        }

        public FrameworkElement GetTopContainer()
        {
            // This returns null until Startup sets RootVisual, or if the root visual is not a
            // FrameworkElement.
            return Application.Current.RootVisual as FrameworkElement;
        }
    }
}
