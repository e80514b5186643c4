/*
 * Stands in for Microsoft.Phone: the frame and its pages, the pivot, the application service with its
 * lifetime events, the application bar, and the store's detail task (printed on the device).
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

namespace Microsoft.Phone.Controls
{
    public class PhoneApplicationFrame : ContentControl
    {
        // The phone navigates the frame that the application made.
        internal static PhoneApplicationFrame Root;

        public PhoneApplicationFrame()
        {
            Root = this;
            this.NavigationService = new NavigationService(this);
        }

        internal NavigationService NavigationService { get; private set; }

        public event EventHandler<NavigationEventArgs> Navigated;

        public event EventHandler<NavigationFailedEventArgs> NavigationFailed;

        internal void OnNavigated(NavigationEventArgs e)
        {
            Navigated?.Invoke(this, e);
        }

        internal void OnNavigationFailed(NavigationFailedEventArgs e)
        {
            NavigationFailed?.Invoke(this, e);
        }
    }

    public class PhoneApplicationPage : ContentControl
    {
        public NavigationService NavigationService { get; internal set; }

        public NavigationContext NavigationContext { get; internal set; }

        public SupportedPageOrientation SupportedOrientations { get; set; }

        public ApplicationBar ApplicationBar { get; set; }

        protected internal virtual void OnNavigatedTo(NavigationEventArgs e)
        {
        }

        protected internal virtual void OnNavigatedFrom(NavigationEventArgs e)
        {
        }
    }

    public enum SupportedPageOrientation
    {
        Portrait,
    }

    public class Pivot : ItemsControl
    {
        public string Title { get; set; }
    }

    public class PivotItem : ContentControl
    {
        public object Header { get; set; }
    }
}

namespace Microsoft.Phone.Shell
{
    public class PhoneApplicationService
    {
        public PhoneApplicationService()
        {
            Current = this;
        }

        public static PhoneApplicationService Current { get; private set; }

        public IdleDetectionMode UserIdleDetectionMode { get; set; }

        /// <summary>
        /// The stub only stores this value, whereas on the phone Disabled keeps the app running
        /// under the lock screen and cannot be set back to Enabled in the same run.
        /// </summary>
        public IdleDetectionMode ApplicationIdleDetectionMode { get; set; }

        public event EventHandler<LaunchingEventArgs> Launching;

        public event EventHandler<ActivatedEventArgs> Activated;

        public event EventHandler<DeactivatedEventArgs> Deactivated;

        public event EventHandler<ClosingEventArgs> Closing;

        internal void OnLaunching()
        {
            Launching?.Invoke(this, new LaunchingEventArgs());
        }

        internal void OnActivated()
        {
            Activated?.Invoke(this, new ActivatedEventArgs());
        }

        internal void OnDeactivated()
        {
            Deactivated?.Invoke(this, new DeactivatedEventArgs());
        }

        internal void OnClosing()
        {
            Closing?.Invoke(this, new ClosingEventArgs());
        }
    }

    public class LaunchingEventArgs : EventArgs
    {
    }

    public class ActivatedEventArgs : EventArgs
    {
    }

    public class DeactivatedEventArgs : EventArgs
    {
    }

    public class ClosingEventArgs : EventArgs
    {
    }

    public enum IdleDetectionMode
    {
        Enabled,
        Disabled,
    }

    public class ApplicationBar
    {
        public IList Buttons { get; } = new List<object>();
    }

    public class ApplicationBarIconButton
    {
        public Uri IconUri { get; set; }

        public string Text { get; set; }

        public event EventHandler Click;

        internal void OnClick()
        {
            Click?.Invoke(this, EventArgs.Empty);
        }
    }
}

namespace Microsoft.Phone.Tasks
{
    public enum MarketplaceContentType
    {
        Applications,
    }

    public class MarketplaceDetailTask
    {
        public MarketplaceContentType ContentType { get; set; }

        public string ContentIdentifier { get; set; }

        public void Show()
        {
            Console.WriteLine("store: opens the page of " + this.ContentType + " " + this.ContentIdentifier);
        }
    }
}

namespace Microsoft.Phone.Marketplace
{
    // Imported by the app, nothing used from it.
    internal class Placeholder
    {
    }
}

namespace System.Windows.Navigation
{
    // Finds a page by its markup's x:Class; keeps the page instances that were left for GoBack.
    public sealed class NavigationService
    {
        private readonly PhoneApplicationFrame frame;
        private readonly Stack<PhoneApplicationPage> backStack = new Stack<PhoneApplicationPage>();
        private readonly Queue<Uri> pending = new Queue<Uri>();
        private bool navigating;

        internal NavigationService(PhoneApplicationFrame frame)
        {
            this.frame = frame;
        }

        public bool CanGoBack
        {
            get { return this.backStack.Count > 0; }
        }

        // Called during a navigation it waits for that one to end, as the phone navigates asynchronously.
        public bool Navigate(Uri source)
        {
            if (this.navigating)
            {
                this.pending.Enqueue(source);
                return true;
            }
            string[] parts = source.OriginalString.Split('?');
            var app = Application.Current.GetType().Assembly;
            var markup = app.GetManifestResourceStream(parts[0].TrimStart('/'));
            Type type = markup == null ? null : app.GetType((string)Xml.Linq.XElement.Load(markup).Attribute(Xaml.X + "Class"));
            if (type == null)
            {
                this.frame.OnNavigationFailed(new NavigationFailedEventArgs());
                return false;
            }
            var page = (PhoneApplicationPage)Activator.CreateInstance(type);
            page.NavigationContext = new NavigationContext(parts.Length < 2 ? new Dictionary<string, string>() : parts[1].Split('&')
                .Select(pair => pair.Split('='))
                .ToDictionary(pair => Uri.UnescapeDataString(pair[0]), pair => Uri.UnescapeDataString(pair.Length > 1 ? pair[1] : "")));
            if (this.frame.Content is PhoneApplicationPage left)
            {
                left.OnNavigatedFrom(new NavigationEventArgs { NavigationMode = NavigationMode.New });
                this.backStack.Push(left);
            }
            Show(page);
            return true;
        }

        public void GoBack()
        {
            ((PhoneApplicationPage)this.frame.Content).OnNavigatedFrom(new NavigationEventArgs { NavigationMode = NavigationMode.Back });
            Show(this.backStack.Pop());
        }

        /// <summary>
        /// The stub returns nothing, whereas the phone's RemoveBackEntry returns the JournalEntry
        /// it removed.
        /// </summary>
        public void RemoveBackEntry()
        {
            if (this.backStack.Count > 0)
            {
                this.backStack.Pop();
            }
        }

        private void Show(PhoneApplicationPage page)
        {
            this.navigating = true;
            try
            {
                page.NavigationService = this;
                this.frame.Content = page;
                // OnNavigatedTo always gets NavigationMode.New here, even after GoBack, where the
                // phone passes Back. The Navigated event args also carry no Uri or Content.
                page.OnNavigatedTo(new NavigationEventArgs());
                this.frame.OnNavigated(new NavigationEventArgs());
                page.OnLoaded();
            }
            finally
            {
                this.navigating = false;
            }
            if (this.pending.Count > 0)
            {
                Navigate(this.pending.Dequeue());
            }
        }
    }

    public sealed class NavigationContext
    {
        internal NavigationContext(IDictionary<string, string> queryString)
        {
            this.QueryString = queryString;
        }

        public IDictionary<string, string> QueryString { get; private set; }
    }

    public class NavigationEventArgs : EventArgs
    {
        public NavigationMode NavigationMode { get; internal set; }
    }

    public enum NavigationMode
    {
        New,
        Back,
    }

    public class NavigationFailedEventArgs : EventArgs
    {
    }
}
