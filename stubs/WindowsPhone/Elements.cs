// Stand-in for Silverlight's element tree on Windows Phone 8 (System.Windows, System.Windows.Controls,
// System.Windows.Media, System.Windows.Input): plain objects with the properties and events that the
// app's code and XAML use. Nothing is drawn; PhoneHost prints the tree as text.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using System.Windows.Media;

namespace System.Windows
{
    public class DependencyObject
    {
        internal readonly Dictionary<string, object> Attached = new Dictionary<string, object>();

        internal T GetAttached<T>(string name)
        {
            object value;
            return Attached.TryGetValue(name, out value) ? (T)value : default(T);
        }
    }

    public class UIElement : DependencyObject
    {
        public double Opacity { get; set; } = 1;

        public event EventHandler<GestureEventArgs> Tap;

        internal bool CanTap { get { return Tap != null; } }

        internal void RaiseTap()
        {
            if (Tap != null)
                Tap(this, new GestureEventArgs());
        }
    }

    public class FrameworkElement : UIElement
    {
        object dataContext;
        internal FrameworkElement Parent;
        internal readonly List<Binding> Bindings = new List<Binding>();
        internal readonly Dictionary<string, object> Names = new Dictionary<string, object>();

        public string Name { get; set; }
        /// <summary>
        /// Width and Height start at 0 in this stub; in Silverlight they start at NaN, which means
        /// the size comes from layout.
        /// </summary>
        public double Width { get; set; }
        public double Height { get; set; }
        public Thickness Margin { get; set; }
        public HorizontalAlignment HorizontalAlignment { get; set; }
        public VerticalAlignment VerticalAlignment { get; set; }
        public Style Style { get; set; }
        public ResourceDictionary Resources { get; set; } = new ResourceDictionary();

        public object DataContext
        {
            get { return dataContext ?? (Parent == null ? null : Parent.DataContext); }
            set { dataContext = value; }
        }

        public object FindName(string name)
        {
            object found;
            if (Names.TryGetValue(name, out found))
                return found;
            return Parent == null ? null : Parent.FindName(name);
        }

        // What a user's typing or sliding does: the property changes and TwoWay bindings write it back.
        internal void SetByUser(string property, object value)
        {
            GetType().GetProperty(property).SetValue(this, value);
            foreach (Binding binding in Bindings)
                if (binding.TwoWay && binding.Target.Name == property)
                    binding.WriteBack(value);
        }
    }

    public struct Thickness
    {
        public Thickness(double uniform) : this(uniform, uniform, uniform, uniform) { }

        public Thickness(double left, double top, double right, double bottom) : this()
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public double Left { get; set; }
        public double Top { get; set; }
        public double Right { get; set; }
        public double Bottom { get; set; }
    }

    public enum GridUnitType { Auto, Pixel, Star }

    public struct GridLength
    {
        public GridLength(double value) : this(value, GridUnitType.Pixel) { }

        public GridLength(double value, GridUnitType type) : this()
        {
            Value = value;
            GridUnitType = type;
        }

        public double Value { get; private set; }
        public GridUnitType GridUnitType { get; private set; }
    }

    /// <summary>
    /// Only Left and Right exist here, while Silverlight also has Center and Stretch, and
    /// VerticalAlignment also has Bottom and Stretch, so XAML that names one of those fails in
    /// Enum.Parse.
    /// </summary>
    public enum HorizontalAlignment { Left, Right }

    public enum VerticalAlignment { Top, Center }

    /// <summary>
    /// Only TargetType is kept; Silverlight's Style also holds Setters and BasedOn, and here
    /// nothing reads a style to apply it to an element.
    /// </summary>
    public class Style
    {
        public Type TargetType { get; set; }
    }

    public class DataTemplate
    {
        internal System.Xml.Linq.XElement Content;
        internal object Component;

        internal FrameworkElement LoadContent(object dataContext)
        {
            return (FrameworkElement)XamlLoader.LoadTemplate(this, dataContext);
        }
    }

    public class RoutedEventArgs : EventArgs
    {
    }

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public class ResourceDictionary
    {
        readonly Dictionary<object, object> entries = new Dictionary<object, object>();

        public object this[object key]
        {
            get { object value; return entries.TryGetValue(key, out value) ? value : null; }
            set { entries[key] = value; }
        }

        public void Add(object key, object value)
        {
            entries.Add(key, value);
        }

        public bool Contains(object key)
        {
            return entries.ContainsKey(key);
        }
    }
}

namespace System.Windows.Input
{
    public class GestureEventArgs : RoutedEventArgs
    {
    }
}

namespace System.Windows.Media
{
    public struct Color
    {
        public byte A { get; set; }
        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }

        public static Color FromArgb(byte a, byte r, byte g, byte b)
        {
            return new Color { A = a, R = r, G = g, B = b };
        }
    }

    public class Brush
    {
    }

    public class SolidColorBrush : Brush
    {
        public Color Color { get; set; }
    }

    public class FontFamily
    {
        public FontFamily(string familyName)
        {
            Source = familyName;
        }

        public string Source { get; private set; }
    }

    public class ImageSource
    {
    }
}

namespace System.Windows.Media.Imaging
{
    public class BitmapImage : ImageSource
    {
        public BitmapImage(Uri uriSource)
        {
            UriSource = uriSource;
        }

        public Uri UriSource { get; set; }
    }
}

namespace System.Windows.Media.Animation
{
    // The animations are not run: Begin only starts nothing.
    public class Storyboard
    {
        public void Begin()
        {
        }
    }
}

namespace System.Windows.Controls
{
    public class UIElementCollection : Collection<UIElement>
    {
        readonly FrameworkElement owner;

        internal UIElementCollection(FrameworkElement owner)
        {
            this.owner = owner;
        }

        protected override void InsertItem(int index, UIElement item)
        {
            if (item is FrameworkElement)
                ((FrameworkElement)item).Parent = owner;
            base.InsertItem(index, item);
        }
    }

    public class Panel : FrameworkElement
    {
        public Panel()
        {
            Children = new UIElementCollection(this);
        }

        public UIElementCollection Children { get; private set; }
        public Brush Background { get; set; }
    }

    public class StackPanel : Panel
    {
    }

    public class Canvas : Panel
    {
    }

    public class RowDefinition
    {
        public GridLength Height { get; set; }
    }

    public class ColumnDefinition
    {
        public GridLength Width { get; set; }
    }

    public class Grid : Panel
    {
        public List<RowDefinition> RowDefinitions { get; } = new List<RowDefinition>();
        public List<ColumnDefinition> ColumnDefinitions { get; } = new List<ColumnDefinition>();

        public static int GetRow(FrameworkElement element) { return element.GetAttached<int>("Grid.Row"); }
        public static void SetRow(FrameworkElement element, int value) { element.Attached["Grid.Row"] = value; }
        public static int GetColumn(FrameworkElement element) { return element.GetAttached<int>("Grid.Column"); }
        public static void SetColumn(FrameworkElement element, int value) { element.Attached["Grid.Column"] = value; }
    }

    public class Control : FrameworkElement
    {
        public bool IsEnabled { get; set; } = true;
        public Brush Foreground { get; set; }
        public FontFamily FontFamily { get; set; }
        public double FontSize { get; set; }
    }

    public class ContentControl : Control
    {
        object content;

        public object Content
        {
            get { return content; }
            set
            {
                content = value;
                if (value is FrameworkElement)
                    ((FrameworkElement)value).Parent = this;
            }
        }
    }

    public class ScrollViewer : ContentControl
    {
    }

    public class TextBlock : FrameworkElement
    {
        public string Text { get; set; }
    }

    public class TextBox : Control
    {
        public string Text { get; set; }
    }

    public class Slider : Control
    {
        public double Minimum { get; set; }
        public double Maximum { get; set; }
        public double Value { get; set; }
    }

    public class Button : ContentControl
    {
        public event RoutedEventHandler Click;

        // A tap on an enabled button.
        internal virtual void OnClick()
        {
            if (IsEnabled && Click != null)
                Click(this, new RoutedEventArgs());
        }
    }

    public class ItemsControl : Control
    {
        IEnumerable itemsSource;
        internal readonly List<FrameworkElement> Items = new List<FrameworkElement>();

        public DataTemplate ItemTemplate { get; set; }

        /// <summary>
        /// Items are built once, when the source is set, and only if ItemTemplate was set first;
        /// Silverlight also follows INotifyCollectionChanged sources and shows items that have no
        /// template.
        /// </summary>
        public IEnumerable ItemsSource
        {
            get { return itemsSource; }
            set
            {
                itemsSource = value;
                Items.Clear();
                if (value != null && ItemTemplate != null)
                    foreach (object item in value)
                    {
                        FrameworkElement element = ItemTemplate.LoadContent(item);
                        element.Parent = this;
                        Items.Add(element);
                    }
            }
        }
    }
}

namespace System.Windows.Controls.Primitives
{
    public class ToggleButton : Button
    {
        public bool? IsChecked { get; set; }

        internal override void OnClick()
        {
            if (IsEnabled)
                IsChecked = IsChecked != true;
            base.OnClick();
        }
    }

    public class Popup : FrameworkElement
    {
        internal static readonly List<Popup> Open = new List<Popup>();
        bool isOpen;

        public UIElement Child { get; set; }

        public bool IsOpen
        {
            get { return isOpen; }
            set
            {
                isOpen = value;
                Open.Remove(this);
                if (value)
                    Open.Add(this);
            }
        }
    }
}
