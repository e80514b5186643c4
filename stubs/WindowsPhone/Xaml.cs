/*
 * Stands in for Silverlight's XAML reader: builds what a page's or the application's markup describes,
 * hooks the events it names to the component's methods, registers x:Name for FindName, and keeps
 * {Binding P} and {StaticResource K}. Attributes that name no property here are passed over.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace System.Windows
{
    internal static class Xaml
    {
        internal static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2006/xaml";
        private static readonly string[] Defaults = { "System.Windows.Controls", "System.Windows", "System.Windows.Media" };

        // The locator is "/Assembly;component/Path.xaml"; the markup is embedded under its path.
        internal static void Load(object component, Uri resourceLocator)
        {
            string path = resourceLocator.OriginalString;
            var scope = new Scope(component);
            using (var stream = component.GetType().Assembly.GetManifestResourceStream(path.Substring(path.IndexOf(";component/") + 11)))
            {
                Fill(component, XElement.Load(stream), scope);
            }
            if (component is FrameworkElement element)
            {
                element.Names = scope.Names;
            }
        }

        internal static object Build(XElement markup, Scope scope)
        {
            string space = markup.Name.NamespaceName;
            string[] spaces = space.StartsWith("clr-namespace:") ? new[] { space.Substring(14).Split(';')[0] } : Defaults;
            Type type = spaces.SelectMany(s => AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(s + "." + markup.Name.LocalName)))
                .First(t => t != null);
            object built = Activator.CreateInstance(type);
            Fill(built, markup, scope);
            return built;
        }

        private static void Fill(object target, XElement markup, Scope scope)
        {
            Type type = target.GetType();
            if (target is DataTemplate template)
            {
                template.Markup = markup.Elements().First();
                template.Scope = scope;
                return;
            }
            foreach (XAttribute attribute in markup.Attributes())
            {
                string name = attribute.Name.LocalName;
                string value = attribute.Value;
                if (attribute.Name == X + "Name")
                {
                    scope.Names[value] = target;
                    if (target is FrameworkElement element)
                    {
                        element.Name = value;
                    }
                }
                else if (attribute.IsNamespaceDeclaration || attribute.Name.Namespace == X || name.Contains('.'))
                {
                }
                else if (type.GetEvent(name) is EventInfo handled)
                {
                    MethodInfo handler = scope.Component.GetType().GetMethod(value, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                    handled.AddEventHandler(target, Delegate.CreateDelegate(handled.EventHandlerType, scope.Component, handler));
                }
                else if (type.GetProperty(name) is PropertyInfo property && property.CanWrite)
                {
                    if (value.StartsWith("{Binding "))
                    {
                        ((FrameworkElement)target).Bind(property, value.Substring(9).TrimEnd('}').Trim());
                    }
                    else if (value.StartsWith("{StaticResource "))
                    {
                        property.SetValue(target, scope.Resource(value.Substring(16).TrimEnd('}').Trim()));
                    }
                    else
                    {
                        // Text goes through Convert, which handles only enums, Uri, object and
                        // types that Convert.ChangeType accepts. Silverlight's XAML parser also
                        // applies type converters, so it turns text such as "Red" into a brush or
                        // "12,0" into a Thickness. This stub does not convert such values.
                        property.SetValue(target, Convert(value, property.PropertyType));
                    }
                }
            }
            foreach (XElement child in markup.Elements())
            {
                int dot = child.Name.LocalName.IndexOf('.');
                if (dot < 0)
                {
                    Add(target, Build(child, scope));
                    continue;
                }
                // A property element: its children fill the property's collection, or one is its value.
                PropertyInfo property = type.GetProperty(child.Name.LocalName.Substring(dot + 1));
                object current = property.GetValue(target);
                foreach (XElement item in child.Elements())
                {
                    object value = Build(item, scope);
                    if (current is IDictionary dictionary)
                    {
                        dictionary[(string)item.Attribute(X + "Key")] = value;
                    }
                    else if (current is IList list)
                    {
                        list.Add(value);
                    }
                    else
                    {
                        property.SetValue(target, value);
                    }
                }
            }
        }

        private static void Add(object parent, object child)
        {
            if (child is FrameworkElement element)
            {
                element.Parent = parent as FrameworkElement;
            }
            foreach (string name in new[] { "Children", "Items", "Buttons" })
            {
                if (parent.GetType().GetProperty(name)?.GetValue(parent) is IList list)
                {
                    list.Add(child);
                    return;
                }
            }
            parent.GetType().GetProperty("Content").SetValue(parent, child);
        }

        private static object Convert(string value, Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type.IsEnum)
            {
                return Enum.Parse(type, value);
            }
            if (type == typeof(Uri))
            {
                return new Uri(value, UriKind.RelativeOrAbsolute);
            }
            return type == typeof(object) ? value : System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
    }

    // What one markup file shares: the component that receives its events and names, and its resources.
    internal class Scope
    {
        internal Scope(object component)
        {
            this.Component = component;
        }

        internal object Component { get; private set; }

        internal Dictionary<string, object> Names { get; } = new Dictionary<string, object>();

        /// <summary>
        /// Only the markup root's own Resources are searched, then the application's. In
        /// Silverlight a StaticResource also looks in the resources of the elements that enclose
        /// the reference.
        /// </summary>
        internal object Resource(string key)
        {
            return this.Component is FrameworkElement element && element.Resources.TryGetValue(key, out object value)
                ? value : Application.Current.Resources[key];
        }
    }
}
