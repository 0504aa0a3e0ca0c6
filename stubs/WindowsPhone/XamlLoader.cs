// Stand-in for Silverlight's XAML parser and data binding (what Application.LoadComponent and
// System.Windows.Data.Binding do on the phone): builds the objects that a XAML file names on the
// component passed in, sets properties, wires events to the component's methods, resolves
// {StaticResource K} and keeps {Binding Path} / {Binding Path, Mode=TwoWay} up to date.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml.Linq;

namespace System.Windows
{
    internal static class XamlLoader
    {
        static readonly XNamespace Presentation = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
        static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2006/xaml";
        static readonly string[] DefaultNamespaces =
        {
            "System.Windows", "System.Windows.Controls", "System.Windows.Controls.Primitives",
            "System.Windows.Media", "System.Windows.Media.Animation", "System.Windows.Media.Imaging"
        };

        class Context
        {
            public object Component;
            public List<Binding> Bindings = new List<Binding>();
        }

        internal static void Load(object component, Stream stream)
        {
            var context = new Context { Component = component };
            Fill(component, XDocument.Load(stream).Root, component as FrameworkElement, context);
            context.Bindings.ForEach(b => b.Activate());
        }

        internal static object LoadTemplate(DataTemplate template, object dataContext)
        {
            var context = new Context { Component = template.Component };
            var element = (FrameworkElement)Create(template.Content, null, context);
            element.DataContext = dataContext;
            context.Bindings.ForEach(b => b.Activate());
            return element;
        }

        static object Create(XElement xml, FrameworkElement scope, Context context)
        {
            object obj = Activator.CreateInstance(ResolveType(xml.Name));
            if (obj is DataTemplate)
            {
                ((DataTemplate)obj).Content = xml.Elements().First();
                ((DataTemplate)obj).Component = context.Component;
                return obj;
            }
            if (obj is FrameworkElement)
            {
                ((FrameworkElement)obj).Parent = scope;
                scope = (FrameworkElement)obj;
            }
            Fill(obj, xml, scope, context);
            return obj;
        }

        static void Fill(object obj, XElement xml, FrameworkElement scope, Context context)
        {
            foreach (XAttribute attribute in xml.Attributes())
                SetAttribute(obj, attribute, scope, context);

            foreach (XElement child in xml.Elements())
            {
                string[] dotted = child.Name.LocalName.Split('.');
                if (dotted.Length == 2)
                {
                    PropertyInfo property = obj.GetType().GetProperty(dotted[1]);
                    object current = property.GetValue(obj);
                    foreach (XElement item in child.Elements())
                    {
                        object value = Create(item, scope, context);
                        if (current is ResourceDictionary)
                            ((ResourceDictionary)current).Add((string)item.Attribute(X + "Key"), value);
                        else if (current is IList)
                            ((IList)current).Add(value);
                        else
                            property.SetValue(obj, value);
                    }
                }
                else
                {
                    object value = Create(child, scope, context);
                    // Children, Buttons and Content are tried in that order, while Silverlight
                    // reads the type's ContentProperty attribute.
                    PropertyInfo content = new[] { "Children", "Buttons", "Content" }
                        .Select(n => obj.GetType().GetProperty(n)).First(p => p != null);
                    if (content.GetValue(obj) is IList)
                        ((IList)content.GetValue(obj)).Add(value);
                    else
                        content.SetValue(obj, value);
                }
            }
        }

        static void SetAttribute(object obj, XAttribute attribute, FrameworkElement scope, Context context)
        {
            string name = attribute.Name.LocalName, text = attribute.Value;
            if (attribute.IsNamespaceDeclaration || attribute.Name == X + "Class" || attribute.Name == X + "Key")
                return;
            if (attribute.Name == X + "Name")
            {
                ((FrameworkElement)obj).Name = text;
                ((FrameworkElement)context.Component).Names[text] = obj;
                return;
            }
            if (name.Contains('.'))
            {
                // An attached property: Grid.Row="1", shell:SystemTray.IsVisible="True".
                XNamespace ns = attribute.Name.Namespace == XNamespace.None ? Presentation : attribute.Name.Namespace;
                MethodInfo setter = ResolveType(ns + name.Split('.')[0]).GetMethod("Set" + name.Split('.')[1]);
                setter.Invoke(null, new[] { obj, ConvertValue(text, setter.GetParameters()[1].ParameterType) });
                return;
            }
            EventInfo eventInfo = obj.GetType().GetEvent(name);
            if (eventInfo != null)
            {
                MethodInfo handler = context.Component.GetType().GetMethod(text,
                    BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                eventInfo.AddEventHandler(obj, Delegate.CreateDelegate(eventInfo.EventHandlerType, context.Component, handler));
                return;
            }
            PropertyInfo property = obj.GetType().GetProperty(name);
            if (text.StartsWith("{StaticResource "))
            {
                string key = text.Substring(16).TrimEnd('}').Trim();
                property.SetValue(obj, ConvertValue(FindResource(key, scope), property.PropertyType));
            }
            else if (text.StartsWith("{Binding"))
            {
                // Only the path and Mode=TwoWay are read; Converter, ElementName, Source and other
                // binding options are ignored here, unlike Silverlight.
                string[] parts = text.Substring(8).TrimEnd('}').Split(',').Select(p => p.Trim()).ToArray();
                var binding = new Binding((FrameworkElement)obj, property, parts[0].Replace("Path=", ""), parts.Contains("Mode=TwoWay"));
                ((FrameworkElement)obj).Bindings.Add(binding);
                context.Bindings.Add(binding);
            }
            else
            {
                property.SetValue(obj, ConvertValue(text, property.PropertyType));
            }
        }

        // Element, then its ancestors (the page), then the application with the phone theme.
        static object FindResource(string key, FrameworkElement scope)
        {
            for (FrameworkElement element = scope; element != null; element = element.Parent)
                if (element.Resources.Contains(key))
                    return element.Resources[key];
            // A key found nowhere gives null here, through the stub indexer, while the Silverlight
            // XAML parser fails on an unresolved StaticResource.
            return Application.Current.Resources[key];
        }

        static Type ResolveType(XName name)
        {
            string ns = name.NamespaceName;
            IEnumerable<string> fullNames = ns.StartsWith("clr-namespace:")
                ? new[] { ns.Substring(14).Split(';')[0] + "." + name.LocalName }
                : DefaultNamespaces.Select(n => n + "." + name.LocalName);
            return fullNames.SelectMany(n => AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(n)))
                .First(t => t != null);
        }

        internal static object ConvertValue(object value, Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (value == null || type.IsInstanceOfType(value))
                return value;
            string text = value as string;
            if (text == null)
                return Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
            if (type.IsEnum)
                return Enum.Parse(type, text, true);
            if (type == typeof(Uri))
                return new Uri(text, UriKind.RelativeOrAbsolute);
            if (type == typeof(Thickness))
            {
                double[] n = text.Split(',').Select(s => double.Parse(s, CultureInfo.InvariantCulture)).ToArray();
                return n.Length == 1 ? new Thickness(n[0]) : n.Length == 2 ? new Thickness(n[0], n[1], n[0], n[1]) : new Thickness(n[0], n[1], n[2], n[3]);
            }
            if (type == typeof(GridLength))
            {
                if (text == "Auto")
                    return new GridLength(1, GridUnitType.Auto);
                if (text.EndsWith("*"))
                    return new GridLength(text == "*" ? 1 : double.Parse(text.TrimEnd('*'), CultureInfo.InvariantCulture), GridUnitType.Star);
                return new GridLength(double.Parse(text, CultureInfo.InvariantCulture));
            }
            if (type == typeof(Color))
                return ParseColor(text);
            if (type == typeof(Brush))
                return new SolidColorBrush { Color = ParseColor(text) };
            if (type == typeof(ImageSource))
                return new BitmapImage(new Uri(text, UriKind.RelativeOrAbsolute));
            if (type == typeof(FontFamily))
                return new FontFamily(text);
            if (type == typeof(Type))
                return ResolveType(Presentation + text);
            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }

        static Color ParseColor(string text)
        {
            // Only "Transparent" is known by name; a name such as "White" makes the hex parse
            // throw, while Silverlight's parser accepts named colors.
            uint argb = text == "Transparent" ? 0x00FFFFFF : Convert.ToUInt32(text.TrimStart('#'), 16);
            if (text.Length == 7)
                argb |= 0xFF000000;
            return Color.FromArgb((byte)(argb >> 24), (byte)(argb >> 16), (byte)(argb >> 8), (byte)argb);
        }
    }

    // A {Binding} of an element's property to a property of its DataContext.
    internal class Binding
    {
        readonly FrameworkElement element;
        readonly string path;
        object source;

        internal Binding(FrameworkElement element, PropertyInfo target, string path, bool twoWay)
        {
            this.element = element;
            this.path = path;
            Target = target;
            TwoWay = twoWay;
        }

        internal PropertyInfo Target { get; private set; }
        internal bool TwoWay { get; private set; }

        internal void Activate()
        {
            // The source is taken once, so setting DataContext later does not rebind, unlike
            // Silverlight, which follows DataContext changes.
            source = element.DataContext;
            if (source is INotifyPropertyChanged)
                ((INotifyPropertyChanged)source).PropertyChanged += (o, e) =>
                {
                    // Only an exact property name updates the target; a null or empty
                    // PropertyName, which Silverlight takes as all properties changed, does
                    // nothing here.
                    if (e.PropertyName == path)
                        Update();
                };
            Update();
        }

        void Update()
        {
            if (source != null)
                Target.SetValue(element, XamlLoader.ConvertValue(source.GetType().GetProperty(path).GetValue(source), Target.PropertyType));
        }

        internal void WriteBack(object value)
        {
            PropertyInfo property = source.GetType().GetProperty(path);
            property.SetValue(source, XamlLoader.ConvertValue(value, property.PropertyType));
        }
    }
}
