// Stand-in for Silverlight's Application on Windows Phone 8 (System.Windows.Application, MessageBox,
// System.Windows.Resources.StreamResourceInfo, System.Windows.Interop.SilverlightHost): the current
// application, its resources with the phone theme keys that the app's files use, its XAML and
// resource streams read from the assemblies' embedded resources, and its unhandled exceptions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Resources;

namespace System.Windows
{
    public class Application
    {
        // The phone's theme, the same objects for every start.
        static readonly Dictionary<string, object> Theme = new Dictionary<string, object>
        {
            { "PhoneAccentBrush", new SolidColorBrush { Color = Color.FromArgb(255, 27, 161, 226) } },
            { "PhoneForegroundBrush", new SolidColorBrush { Color = Color.FromArgb(255, 255, 255, 255) } },
            { "PhoneFontFamilyNormal", new FontFamily("Segoe WP") },
            { "PhoneFontSizeNormal", 20.0 },
            { "PhoneTextTitle1Style", new Style { TargetType = typeof(TextBlock) } },
        };

        public Application()
        {
            Current = this;
            Resources = new ResourceDictionary();
            foreach (var entry in Theme)
                Resources.Add(entry.Key, entry.Value);
            ApplicationLifetimeObjects = new List<object>();
            Host = new SilverlightHost();
        }

        public static Application Current { get; private set; }

        public ResourceDictionary Resources { get; set; }
        public IList ApplicationLifetimeObjects { get; private set; }
        public UIElement RootVisual { get; set; }
        public SilverlightHost Host { get; private set; }

        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        internal void RaiseUnhandledException(Exception exception)
        {
            if (UnhandledException != null)
                UnhandledException(this, new ApplicationUnhandledExceptionEventArgs(exception));
        }

        public static void LoadComponent(object component, Uri resourceLocator)
        {
            XamlLoader.Load(component, GetResourceStream(resourceLocator).Stream);
        }

        // "/Assembly;component/path" names the resource "path" embedded in that assembly.
        public static StreamResourceInfo GetResourceStream(Uri uriResource)
        {
            string[] parts = uriResource.OriginalString.TrimStart('/').Split(new[] { ";component/" }, StringSplitOptions.None);
            Assembly assembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == parts[0])
                ?? Assembly.Load(parts[0]);
            Stream stream = assembly.GetManifestResourceStream(parts[1]);
            return stream == null ? null : new StreamResourceInfo(stream, null);
        }
    }

    /// <summary>
    /// Unlike Silverlight's class, these args have no Handled property, so a handler cannot mark
    /// the exception handled.
    /// </summary>
    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        public ApplicationUnhandledExceptionEventArgs(Exception exception)
        {
            ExceptionObject = exception;
        }

        public Exception ExceptionObject { get; private set; }
    }

    public static class MessageBox
    {
        /// <summary>
        /// Silverlight shows a modal dialog and returns a MessageBoxResult; this stub returns
        /// nothing and only adds the text to Screen.Messages.
        /// </summary>
        public static void Show(string messageBoxText)
        {
            Screen.Messages.Add(messageBoxText);
        }
    }

    // The lines that message boxes and tasks put on the screen, until PhoneHost prints them.
    internal static class Screen
    {
        internal static readonly List<string> Messages = new List<string>();
    }
}

namespace System.Windows.Resources
{
    public class StreamResourceInfo
    {
        /// <summary>
        /// The content type is dropped here, while Silverlight's StreamResourceInfo keeps it in
        /// ContentType.
        /// </summary>
        public StreamResourceInfo(Stream stream, string contentType)
        {
            Stream = stream;
        }

        public Stream Stream { get; private set; }
    }
}

namespace System.Windows.Interop
{
    public class SilverlightHost
    {
        public Settings Settings { get; } = new Settings();
    }

    public class Settings
    {
        public bool EnableFrameRateCounter { get; set; }
    }
}
