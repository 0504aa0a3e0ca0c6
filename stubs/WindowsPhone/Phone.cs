// Stand-in for the Windows Phone 8 shell (Microsoft.Phone.Controls, Microsoft.Phone.Shell,
// Microsoft.Phone.Tasks, System.Windows.Navigation, System.Windows.Threading.DispatcherTimer):
// the frame that navigates between pages with a query string and a back stack, the pages and their
// app bar, the application service's lifetime events, timers that tick on the host's loop, and the
// store's review task, which opens nothing and only says so on the screen.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Xml.Linq;
using Microsoft.Phone.Shell;

namespace Microsoft.Phone.Controls
{
    /// <summary>
    /// Only Portrait is defined in this stub; the real enums also have landscape values.
    /// </summary>
    public enum SupportedPageOrientation { Portrait }

    public enum PageOrientation { Portrait }

    public class PhoneApplicationPage : ContentControl
    {
        public NavigationService NavigationService { get; internal set; }
        public NavigationContext NavigationContext { get; internal set; }
        public ApplicationBar ApplicationBar { get; set; }
        public SupportedPageOrientation SupportedOrientations { get; set; }
        public PageOrientation Orientation { get; set; }

        protected virtual void OnNavigatedTo(NavigationEventArgs e)
        {
        }

        protected virtual void OnNavigatedFrom(NavigationEventArgs e)
        {
        }

        internal void NavigatedTo(NavigationEventArgs e) { OnNavigatedTo(e); }
        internal void NavigatedFrom(NavigationEventArgs e) { OnNavigatedFrom(e); }
    }

    public class PhoneApplicationFrame : ContentControl
    {
        internal readonly List<PhoneApplicationPage> Pages = new List<PhoneApplicationPage>();

        public event EventHandler<NavigationEventArgs> Navigated;
        public event EventHandler<NavigationFailedEventArgs> NavigationFailed;

        // The page is the x:Class of the XAML embedded under the URI's path in the application's assembly.
        public bool Navigate(Uri source)
        {
            // Navigation here finishes inside the call, and a page that cannot be loaded throws.
            // The real frame navigates asynchronously and reports failure through
            // NavigationFailed, which this stub never raises.
            string[] parts = source.OriginalString.Split('?');
            Assembly assembly = Application.Current.GetType().Assembly;
            XElement xaml = XDocument.Load(assembly.GetManifestResourceStream(parts[0].TrimStart('/'))).Root;
            string className = (string)xaml.Attribute(XName.Get("Class", "http://schemas.microsoft.com/winfx/2006/xaml"));
            var page = (PhoneApplicationPage)Activator.CreateInstance(assembly.GetType(className));

            var query = new Dictionary<string, string>();
            foreach (string pair in parts.Skip(1).SelectMany(q => q.Split('&')))
                query[Uri.UnescapeDataString(pair.Split('=')[0])] = Uri.UnescapeDataString(pair.Split('=')[1]);
            page.NavigationContext = new NavigationContext(query);
            page.NavigationService = new NavigationService(this);

            var e = new NavigationEventArgs();
            if (Pages.Count > 0)
                Pages.Last().NavigatedFrom(e);
            Pages.Add(page);
            Content = page;
            page.NavigatedTo(e);
            if (Navigated != null)
                Navigated(this, e);
            return true;
        }

        // The Back key: the page below gets OnNavigatedTo again; on the first page the app closes.
        internal bool GoBack()
        {
            PhoneApplicationPage top = Pages.Last();
            Pages.Remove(top);
            var e = new NavigationEventArgs();
            top.NavigatedFrom(e);
            if (Pages.Count == 0)
            {
                PhoneApplicationService.Current.RaiseClosing();
                return false;
            }
            Content = Pages.Last();
            Pages.Last().NavigatedTo(e);
            return true;
        }
    }
}

namespace Microsoft.Phone.Shell
{
    public enum IdleDetectionMode { Enabled, Disabled }

    public class LaunchingEventArgs : EventArgs { }
    public class ActivatedEventArgs : EventArgs { }
    public class DeactivatedEventArgs : EventArgs { }
    public class ClosingEventArgs : EventArgs { }

    public class PhoneApplicationService
    {
        public PhoneApplicationService()
        {
            Current = this;
        }

        public static PhoneApplicationService Current { get; private set; }

        public IdleDetectionMode UserIdleDetectionMode { get; set; }

        public event EventHandler<LaunchingEventArgs> Launching;
        /// <summary>
        /// Only Launching and Closing are ever raised here; the real service also raises Activated
        /// and Deactivated when the app is switched away and back.
        /// </summary>
        public event EventHandler<ActivatedEventArgs> Activated;
        public event EventHandler<DeactivatedEventArgs> Deactivated;
        public event EventHandler<ClosingEventArgs> Closing;

        internal void RaiseLaunching()
        {
            if (Launching != null)
                Launching(this, new LaunchingEventArgs());
        }

        internal void RaiseClosing()
        {
            if (Closing != null)
                Closing(this, new ClosingEventArgs());
        }
    }

    public class ApplicationBar
    {
        public bool IsVisible { get; set; } = true;
        public IList Buttons { get; } = new List<object>();
    }

    public class ApplicationBarIconButton
    {
        public Uri IconUri { get; set; }
        public string Text { get; set; }

        public event EventHandler Click;

        internal void RaiseClick()
        {
            if (Click != null)
                Click(this, EventArgs.Empty);
        }
    }

    public static class SystemTray
    {
        public static void SetIsVisible(DependencyObject element, bool isVisible) { element.Attached["SystemTray.IsVisible"] = isVisible; }
    }
}

namespace Microsoft.Phone.Tasks
{
    // The store stand-in: no store is here, so the review page is only announced on the screen.
    public class MarketplaceReviewTask
    {
        public void Show()
        {
            Screen.Messages.Add("store: the marketplace review page would open here (stand-in, nothing opened)");
        }
    }
}

namespace System.Windows.Navigation
{
    public class NavigationService
    {
        readonly Microsoft.Phone.Controls.PhoneApplicationFrame frame;

        internal NavigationService(Microsoft.Phone.Controls.PhoneApplicationFrame frame)
        {
            this.frame = frame;
        }

        public bool Navigate(Uri source)
        {
            return frame.Navigate(source);
        }
    }

    public class NavigationContext
    {
        internal NavigationContext(IDictionary<string, string> queryString)
        {
            QueryString = queryString;
        }

        public IDictionary<string, string> QueryString { get; private set; }
    }

    /// <summary>
    /// These arguments carry nothing, unlike the real ones, which give the target Uri and the
    /// navigation mode.
    /// </summary>
    public class NavigationEventArgs : EventArgs
    {
    }

    public class NavigationFailedEventArgs : EventArgs
    {
    }
}

namespace System.Windows.Threading
{
    // Ticks on the host's loop, by real time, while PhoneHost waits.
    public class DispatcherTimer
    {
        static readonly Stopwatch Clock = Stopwatch.StartNew();
        internal static readonly List<DispatcherTimer> Running = new List<DispatcherTimer>();
        TimeSpan interval, due;

        public event EventHandler Tick;

        public TimeSpan Interval
        {
            get { return interval; }
            set
            {
                if (value < TimeSpan.Zero)
                    throw new ArgumentOutOfRangeException("value");
                interval = value;
                due = Clock.Elapsed + value;
            }
        }

        public void Start()
        {
            Interval = interval;
            if (!Running.Contains(this))
                Running.Add(this);
        }

        public void Stop()
        {
            Running.Remove(this);
        }

        /// <summary>
        /// Timers tick only while this runs, sleeping until each due time in turn. A real
        /// DispatcherTimer ticks on the UI dispatcher without being driven.
        /// </summary>
        internal static void Run(TimeSpan span)
        {
            TimeSpan end = Clock.Elapsed + span;
            while (true)
            {
                DispatcherTimer next = Running.OrderBy(t => t.due).FirstOrDefault();
                bool tick = next != null && next.due <= end;
                TimeSpan sleep = (tick ? next.due : end) - Clock.Elapsed;
                if (sleep > TimeSpan.Zero)
                    Thread.Sleep(sleep);
                if (!tick)
                    return;
                next.Interval = next.interval;
                if (next.Tick != null)
                    next.Tick(next, EventArgs.Empty);
            }
        }
    }
}
