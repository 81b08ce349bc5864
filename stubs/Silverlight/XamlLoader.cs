// Plain stand-in for the Silverlight runtime's XAML reader behind Application.LoadComponent: it reads the XAML
// that the build embedded in the app's assembly, creates the elements and sets their attributes, property
// elements and {Binding Path} values. It is not Silverlight.
using System.Collections;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;
using System.Xml.Linq;

namespace System.Windows
{
    internal static class XamlLoader
    {
        internal static void Load(object component, Uri resourceLocator)
        {
            const string marker = ";component/";
            string path = resourceLocator.OriginalString;
            using (Stream stream = component.GetType().Assembly.GetManifestResourceStream(path.Substring(path.IndexOf(marker) + marker.Length)))
            {
                Fill(component, XElement.Load(stream));
            }
        }

        private static void Fill(object target, XElement element)
        {
            foreach (XAttribute attribute in element.Attributes().Where(a => !a.IsNamespaceDeclaration && a.Name.LocalName != "Class"))
            {
                SetAttribute(target, attribute.Name.LocalName, attribute.Value);
            }
            foreach (XElement child in element.Elements())
            {
                string[] names = child.Name.LocalName.Split('.');
                if (names.Length == 2)
                {
                    object collection = target.GetType().GetProperty(names[1]).GetValue(target);
                    foreach (XElement item in child.Elements())
                    {
                        ((IList)collection).Add(Create(item));
                    }
                }
                else if (target is Panel)
                {
                    ((Panel)target).Children.Add((UIElement)Create(child));
                }
                else
                {
                    target.GetType().GetProperty("Content").SetValue(target, Create(child));
                }
            }
        }

        private static object Create(XElement element)
        {
            object created = Activator.CreateInstance(FindType(element.Name.LocalName));
            Fill(created, element);
            return created;
        }

        private static Type FindType(string name)
        {
            // Elements are matched by local name against this assembly's exported types only, with
            // the XML namespace ignored; Silverlight's XAML parser resolves each element through
            // its xmlns mapping, which can point to any referenced assembly.
            return typeof(XamlLoader).Assembly.GetExportedTypes().Single(type => type.Name == name);
        }

        private static void SetAttribute(object target, string name, string value)
        {
            // Only the Binding markup extension is read here, and only as the path text after
            // "{Binding ", which is applied at once; Silverlight's parser builds a Binding object
            // and reads other markup extensions too.
            if (value.StartsWith("{Binding "))
            {
                FrameworkElement element = (FrameworkElement)target;
                element.Bindings[name] = value.Substring(9).TrimEnd('}').Trim();
                element.UpdateBindings();
            }
            else if (name.Contains('.'))
            {
                string[] names = name.Split('.');
                MethodInfo setter = FindType(names[0]).GetMethod("Set" + names[1]);
                setter.Invoke(null, new[] { target, Convert(value, setter.GetParameters()[1].ParameterType) });
            }
            else
            {
                PropertyInfo property = target.GetType().GetProperty(name);
                property.SetValue(target, Convert(value, property.PropertyType));
            }
        }

        private static object Convert(string value, Type type)
        {
            return TypeDescriptor.GetConverter(type).ConvertFromInvariantString(value);
        }
    }
}
