// Stand-in of the Windows Phone platform: builds a page's element tree from its XAML, embedded in
// the app's assembly, as Application.LoadComponent does on the phone.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace System.Windows
{
    internal static class XamlLoader
    {
        static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2006/xaml";
        static readonly string[] DefaultNamespaces = { "System.Windows", "System.Windows.Controls", "System.Windows.Media", "System.Windows.Media.Imaging" };
        static readonly string[] ContentProperties = { "Children", "Items", "Buttons", "Content" };

        /// <summary>Reads "/Assembly;component/X.xaml" into the component.</summary>
        public static void Load(object component, Uri resourceLocator)
        {
            string path = resourceLocator.OriginalString;
            XElement root = Read(component.GetType().Assembly, path.Substring(path.IndexOf("component/") + "component/".Length));
            var names = new Dictionary<string, object>();
            if (component is UIElement element)
                element.NameScope = names;
            Fill(component, root, component, names);
            (component as UIElement)?.ApplyBindings();
        }

        /// <summary>The x:Class of the app's page whose XAML is "/X.xaml".</summary>
        public static Type PageType(string path)
        {
            Assembly app = Application.Current.GetType().Assembly;
            return app.GetType((string)Read(app, path.TrimStart('/')).Attribute(X + "Class"), true);
        }

        static XElement Read(Assembly assembly, string resource)
        {
            using (var stream = assembly.GetManifestResourceStream(resource) ?? throw new ArgumentException("No XAML named " + resource))
                return XElement.Load(stream);
        }

        /// <summary>Sets the attributes that the target models, hooks its events and builds its children.</summary>
        static void Fill(object target, XElement xml, object component, Dictionary<string, object> names)
        {
            Type type = target.GetType();
            foreach (XAttribute attribute in xml.Attributes().Where(a => !a.IsNamespaceDeclaration))
            {
                string name = attribute.Name.LocalName, value = attribute.Value;
                if (name == "Name")
                {
                    names[value] = target;
                    if (target is UIElement named)
                        named.Name = value;
                }
                // Attached properties such as Grid.Row, and every attribute in another namespace
                // apart from x:Name above, set nothing here, unlike the phone's XAML parser.
                if (attribute.Name.Namespace != XNamespace.None || name.Contains('.'))
                    continue;
                EventInfo ev = type.GetEvent(name);
                PropertyInfo property = type.GetProperty(name);
                // Only the form {Binding Path} is read: all text after "{Binding " is taken as one
                // property name, so a text with options such as Mode=TwoWay names no property and
                // the target gets null.
                if (ev != null)
                {
                    MethodInfo handler = component.GetType().GetMethod(value, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                    ev.AddEventHandler(target, Delegate.CreateDelegate(ev.EventHandlerType, component, handler));
                }
                else if (property != null && value.StartsWith("{Binding "))
                    ((UIElement)target).Bindings.Add(new KeyValuePair<PropertyInfo, string>(property, value.Substring(9).TrimEnd('}').Trim()));
                else if (property != null && property.CanWrite && !value.StartsWith("{"))
                {
                    object converted = Convert(value, property.PropertyType);
                    if (converted != null)
                        property.SetValue(target, converted);
                }
            }
            foreach (XElement child in xml.Elements())
            {
                int dot = child.Name.LocalName.IndexOf('.');
                PropertyInfo property = dot < 0
                    ? ContentProperties.Select(p => type.GetProperty(p)).FirstOrDefault(p => p != null)
                    : type.GetProperty(child.Name.LocalName.Substring(dot + 1));
                if (property == null)
                    continue;
                foreach (XElement item in dot < 0 ? new[] { child } : child.Elements())
                {
                    Type itemType = Resolve(item.Name, component.GetType().Assembly);
                    // An element whose type is not found is skipped silently, where the phone
                    // fails the load.
                    if (itemType == null)
                        continue;
                    object created = Activator.CreateInstance(itemType);
                    Fill(created, item, component, names);
                    Attach(target, property, created);
                }
            }
        }

        static void Attach(object parent, PropertyInfo property, object child)
        {
            if (property.CanWrite && property.PropertyType.IsInstanceOfType(child))
                property.SetValue(parent, child);
            else
            {
                object collection = property.GetValue(parent);
                collection.GetType().GetMethod("Add").Invoke(collection, new[] { child });
            }
            if (parent is UIElement parentElement && child is UIElement childElement)
            {
                childElement.Parent = parentElement;
                parentElement.LogicalChildren.Add(childElement);
            }
        }

        static Type Resolve(XName name, Assembly app)
        {
            Assembly platform = typeof(XamlLoader).Assembly;
            string ns = name.NamespaceName;
            if (ns.StartsWith("clr-namespace:"))
            {
                string full = ns.Substring("clr-namespace:".Length).Split(';')[0] + "." + name.LocalName;
                return platform.GetType(full) ?? app.GetType(full);
            }
            return DefaultNamespaces.Select(n => platform.GetType(n + "." + name.LocalName)).FirstOrDefault(t => t != null && t.IsPublic);
        }

        static object Convert(string value, Type type)
        {
            if (type == typeof(string))
                return value;
            if (type.IsEnum)
                return Enum.Parse(type, value);
            if (type == typeof(Uri))
                return new Uri(value, UriKind.RelativeOrAbsolute);
            // Other types give null, so attributes such as numbers, colours or booleans are
            // dropped here.
            if (type != typeof(Thickness))
                return null;
            // Exactly four comma-separated sides are read; one or two values throw here, though
            // the phone accepts them.
            double[] sides = value.Split(',').Select(s => double.Parse(s, Globalization.CultureInfo.InvariantCulture)).ToArray();
            return new Thickness { Left = sides[0], Top = sides[1], Right = sides[2], Bottom = sides[3] };
        }
    }
}
