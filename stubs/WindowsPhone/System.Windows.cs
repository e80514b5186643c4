/*
 * Stands in for Silverlight's System.Windows: the application with its resources and the phone's theme,
 * the element base classes with bindings and FindName, MessageBox (printed on the device, answered by
 * a line of standard input) and the small types the app names.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Resources;

namespace System.Windows
{
    public class Application
    {
        public Application()
        {
            Current = this;
            // The phone supplies its theme resources from the system, but this stub fixes only
            // these few, with empty styles; any other theme key gives null.
            this.Resources = new ResourceDictionary
            {
                { "PhoneFontSizeNormal", 20.0 },
                { "PhoneFontSizeMediumLarge", 25.333 },
                { "PhoneFontFamilyNormal", "Segoe WP" },
                { "PhoneForegroundBrush", new SolidColorBrush(Colors.White) },
                { "PhoneTextLargeStyle", new Style() },
                { "PhoneTextSubtleStyle", new Style() },
            };
        }

        public static Application Current { get; private set; }

        public ResourceDictionary Resources { get; private set; }

        public UIElement RootVisual { get; set; }

        public IList ApplicationLifetimeObjects { get; } = new List<object>();

        public SilverlightHost Host { get; } = new SilverlightHost();

        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        internal void OnUnhandledException(ApplicationUnhandledExceptionEventArgs e)
        {
            UnhandledException?.Invoke(this, e);
        }

        public static void LoadComponent(object component, Uri resourceLocator)
        {
            Xaml.Load(component, resourceLocator);
        }

        // The app's content files lie beside its assembly.
        public static StreamResourceInfo GetResourceStream(Uri uriResource)
        {
            string path = Path.Combine(AppContext.BaseDirectory, uriResource.OriginalString);
            return File.Exists(path) ? new StreamResourceInfo(File.OpenRead(path)) : null;
        }
    }

    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        public bool Handled { get; set; }
    }

    public interface IApplicationService
    {
        void StartService(ApplicationServiceContext context);

        void StopService();
    }

    public class ApplicationServiceContext
    {
    }

    // A key that it lacks gives null, as on the phone.
    public class ResourceDictionary : Dictionary<object, object>
    {
        public new object this[object key]
        {
            get { return TryGetValue(key, out object value) ? value : null; }
        }
    }

    public class Style
    {
    }

    public class DataTemplate
    {
        internal Xml.Linq.XElement Markup;
        internal Scope Scope;

        internal FrameworkElement LoadContent()
        {
            return (FrameworkElement)Xaml.Build(this.Markup, this.Scope);
        }
    }

    public enum Visibility
    {
        Visible,
        Collapsed,
    }

    public class UIElement
    {
        public Visibility Visibility { get; set; }
    }

    public class FrameworkElement : UIElement
    {
        private object dataContext;
        private List<KeyValuePair<PropertyInfo, string>> bindings;
        private INotifyPropertyChanged source;
        internal FrameworkElement Parent;
        internal Dictionary<string, object> Names;

        public string Name { get; set; }

        public Style Style { get; set; }

        public ResourceDictionary Resources { get; } = new ResourceDictionary();

        // Without a value of its own an element takes its parent's.
        public object DataContext
        {
            get { return this.dataContext ?? this.Parent?.DataContext; }
            set
            {
                this.dataContext = value;
                Refresh();
            }
        }

        public event RoutedEventHandler Loaded;

        public object FindName(string name)
        {
            return this.Names != null && this.Names.TryGetValue(name, out object found) ? found : null;
        }

        internal virtual IEnumerable<FrameworkElement> Kids
        {
            get { return Enumerable.Empty<FrameworkElement>(); }
        }

        internal void OnLoaded()
        {
            Loaded?.Invoke(this, new RoutedEventArgs());
        }

        internal void Bind(PropertyInfo property, string path)
        {
            (this.bindings ??= new List<KeyValuePair<PropertyInfo, string>>()).Add(new KeyValuePair<PropertyInfo, string>(property, path));
        }

        // Sets each bound property from the data context, here and below, and follows the context's changes.
        internal void Refresh()
        {
            if (this.bindings != null)
            {
                object context = this.DataContext;
                if (this.source != null)
                {
                    this.source.PropertyChanged -= Source_PropertyChanged;
                }
                this.source = context as INotifyPropertyChanged;
                if (this.source != null)
                {
                    this.source.PropertyChanged += Source_PropertyChanged;
                }
                foreach (var binding in this.bindings)
                {
                    // The path here is a single property name of the context. A name that the
                    // context lacks throws a NullReferenceException, whereas Silverlight leaves a
                    // failed binding unset without an exception.
                    binding.Key.SetValue(this, context?.GetType().GetProperty(binding.Value).GetValue(context));
                }
            }
            foreach (FrameworkElement kid in this.Kids)
            {
                kid.Refresh();
            }
        }

        private void Source_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            Refresh();
        }
    }

    public class RoutedEventArgs : EventArgs
    {
    }

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public class RoutedPropertyChangedEventArgs<T> : RoutedEventArgs
    {
        internal RoutedPropertyChangedEventArgs(T newValue)
        {
            this.NewValue = newValue;
        }

        public T NewValue { get; private set; }
    }

    public delegate void RoutedPropertyChangedEventHandler<T>(object sender, RoutedPropertyChangedEventArgs<T> e);

    public struct Duration
    {
        internal Duration(TimeSpan timeSpan)
        {
            this.TimeSpan = timeSpan;
        }

        public TimeSpan TimeSpan { get; private set; }
    }

    public enum MessageBoxButton
    {
        OK,
        OKCancel,
    }

    public enum MessageBoxResult
    {
        OK,
        Cancel,
    }

    public static class MessageBox
    {
        public static MessageBoxResult Show(string messageBoxText)
        {
            return Show(messageBoxText, "", MessageBoxButton.OK);
        }

        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            Console.WriteLine("[" + caption + "] " + messageBoxText + (button == MessageBoxButton.OK ? " (ok)" : " (ok / cancel)"));
            string answer = Console.ReadLine();
            return button == MessageBoxButton.OKCancel && answer?.Trim() != "ok" ? MessageBoxResult.Cancel : MessageBoxResult.OK;
        }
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

namespace System.Windows.Resources
{
    public class StreamResourceInfo
    {
        internal StreamResourceInfo(IO.Stream stream)
        {
            this.Stream = stream;
        }

        public IO.Stream Stream { get; private set; }
    }
}

namespace System.Windows.Ink
{
    // Imported by the app, nothing used from it.
    internal class Placeholder
    {
    }
}
