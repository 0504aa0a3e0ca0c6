// Stand-in for the phone itself: it starts the app as the phone does (App, Launching, the manifest's
// first page), shows the current page as text and takes the user's taps, typing, Back key and
// waiting. PhoneHost's loop and the tests both go through this class.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Xml.Linq;
using Coding4Fun.Phone.Controls;
using MasterDrummer;
using Microsoft.Advertising.Mobile.UI;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Microsoft.Xna.Framework.Audio;

namespace PhoneHost
{
    public static class Phone
    {
        static App app;

        public static bool Closed { get; private set; }
        public static long SpeakerBytes { get { return Speaker.BytesPlayed; } }
        public static int SpeakerPeak { get { return Speaker.Peak; } }
        public static PhoneApplicationPage Page { get { return (PhoneApplicationPage)app.RootFrame.Content; } }

        public static void Start()
        {
            DispatcherTimer.Running.Clear();
            DynamicSoundEffectInstance.Playing.Clear();
            Popup.Open.Clear();
            Screen.Messages.Clear();
            Speaker.BytesPlayed = 0;
            Speaker.Peak = 0;
            Closed = false;

            app = new App();
            PhoneApplicationService.Current.RaiseLaunching();
            XElement task = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "Properties", "WMAppManifest.xml"))
                .Descendants().First(e => e.Name.LocalName == "DefaultTask");
            app.RootFrame.Navigate(new Uri("/" + (string)task.Attribute("NavigationPage"), UriKind.Relative));
        }

        public static void Fail(Exception exception)
        {
            if (app != null)
                app.RaiseUnhandledException(exception);
        }

        public static string Show()
        {
            var lines = Screen.Messages.Select(m => "message: " + m).ToList();
            Screen.Messages.Clear();
            Render(lines, new List<object>());
            return string.Join(Environment.NewLine, lines);
        }

        // The element numbered n on the screen, or null.
        static object Element(int n)
        {
            var elements = new List<object>();
            Render(new List<string>(), elements);
            return n >= 1 && n <= elements.Count ? elements[n - 1] : null;
        }

        public static bool Tap(int n)
        {
            object element = Element(n);
            if (element is Button)
                ((Button)element).OnClick();
            else if (element is ApplicationBarIconButton)
                ((ApplicationBarIconButton)element).RaiseClick();
            else if (element is UIElement)
                ((UIElement)element).RaiseTap();
            return element != null;
        }

        public static bool Set(int n, string text)
        {
            object element = Element(n);
            if (element is TextBox)
                ((TextBox)element).SetByUser("Text", text);
            else if (element is Slider)
                ((Slider)element).SetByUser("Value", double.Parse(text, CultureInfo.InvariantCulture));
            else
                return false;
            return true;
        }

        public static void Back()
        {
            Closed = !app.RootFrame.GoBack();
        }

        /// <summary>
        /// Time passes for the app's timers only inside this call, unlike on a running phone. A
        /// timer that fell due between commands ticks once when the next wait starts, then runs on
        /// from that moment.
        /// </summary>
        public static void Wait(int milliseconds)
        {
            DispatcherTimer.Run(TimeSpan.FromMilliseconds(milliseconds));
        }

        static void Render(List<string> lines, List<object> elements)
        {
            foreach (Popup popup in Popup.Open)
            {
                lines.Add("== popup ==");
                Walk(popup.Child, "  ", lines, elements);
            }
            // An open popup takes the taps: the page shows under it without numbers.
            if (Popup.Open.Count > 0)
                elements = null;
            lines.Add("== " + Page.GetType().Name + " ==");
            Walk(Page.Content, "  ", lines, elements);
            if (Page.ApplicationBar != null && Page.ApplicationBar.IsVisible)
                lines.Add("app bar: " + string.Join(" ", Page.ApplicationBar.Buttons.Cast<ApplicationBarIconButton>()
                    .Select(b => Number(b, "{" + b.Text + "}", elements))));
            lines.Add(string.Format("speaker: {0} bytes played, loudest sample {1}", Speaker.BytesPlayed, Speaker.Peak));
        }

        static List<FrameworkElement> Children(object element)
        {
            if (element is Panel)
                return ((Panel)element).Children.OfType<FrameworkElement>().ToList();
            if (element is ItemsControl)
                return ((ItemsControl)element).Items;
            if (element is ContentControl && ((ContentControl)element).Content is FrameworkElement)
                return new List<FrameworkElement> { (FrameworkElement)((ContentControl)element).Content };
            return new List<FrameworkElement>();
        }

        // A grid of leaves prints one line per row; other elements one line each.
        static void Walk(object element, string indent, List<string> lines, List<object> elements)
        {
            List<FrameworkElement> children = Children(element);
            if (children.Count == 0)
                lines.Add(indent + Token(element, elements));
            else if (element is Grid && children.All(c => Children(c).Count == 0))
                foreach (var row in children.GroupBy(Grid.GetRow).OrderBy(r => r.Key))
                    lines.Add(indent + string.Join(" ", row.OrderBy(Grid.GetColumn).Select(c => Token(c, elements))));
            else
                foreach (FrameworkElement child in children)
                    Walk(child, indent + "  ", lines, elements);
        }

        static string Token(object element, List<object> elements)
        {
            string text = element.GetType().Name;
            if (element is Canvas)
                text = Glyph((Canvas)element).ToString();
            else if (element is TextBlock)
                text = ((TextBlock)element).Text;
            else if (element is RoundButton)
                text = "(" + Icon(((RoundButton)element).ImageSource) + ")";
            else if (element is RoundToggleButton)
                text = "(" + Icon(((RoundToggleButton)element).ImageSource) + (((RoundToggleButton)element).IsChecked == true ? " on)" : " off)");
            else if (element is Button)
                text = "[" + ((Button)element).Content + "]";
            else if (element is TextBox)
                text = "[text: " + ((TextBox)element).Text + "]";
            else if (element is Slider)
                text = string.Format(CultureInfo.InvariantCulture, "<{0} in {1}..{2}>", ((Slider)element).Value, ((Slider)element).Minimum, ((Slider)element).Maximum);
            else if (element is AdControl)
                text = "[ad " + ((AdControl)element).AdUnitId + "]";
            if (element is Control && !((Control)element).IsEnabled)
                text += "(disabled)";
            bool tappable = element is Button || element is TextBox || element is Slider || ((UIElement)element).CanTap;
            return tappable ? Number(element, text, elements) : text;
        }

        static string Number(object element, string text, List<object> elements)
        {
            if (elements == null)
                return text;
            elements.Add(element);
            return elements.Count + ":" + text;
        }

        static string Icon(System.Windows.Media.ImageSource source)
        {
            return Path.GetFileNameWithoutExtension(((BitmapImage)source).UriSource.OriginalString);
        }

        // A square: # on, . off, = and - on and off in a muted row, @ and o on and off when highlighted.
        static char Glyph(Canvas square)
        {
            bool highlighted = square.Background != Application.Current.Resources["PhoneAccentBrush"];
            if (square.Opacity >= 0.5)
                return highlighted ? '@' : '#';
            if (square.Opacity >= 0.2)
                return highlighted ? 'o' : '.';
            return square.Opacity >= 0.05 ? '=' : '-';
        }
    }
}
