/*
 * Stands in for Silverlight's controls: only the elements and members that the app's pages use. There
 * is no layout or drawing; the device prints them as text.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace System.Windows.Controls
{
    public class Panel : FrameworkElement
    {
        public List<UIElement> Children { get; } = new List<UIElement>();

        internal override IEnumerable<FrameworkElement> Kids
        {
            get { return this.Children.OfType<FrameworkElement>(); }
        }
    }

    public class Grid : Panel
    {
    }

    public class StackPanel : Panel
    {
    }

    public class ContentControl : FrameworkElement
    {
        public object Content { get; set; }

        internal override IEnumerable<FrameworkElement> Kids
        {
            get { return this.Content is FrameworkElement content ? new[] { content } : base.Kids; }
        }
    }

    public class ItemsControl : FrameworkElement
    {
        public List<object> Items { get; } = new List<object>();

        internal override IEnumerable<FrameworkElement> Kids
        {
            get { return this.Items.OfType<FrameworkElement>(); }
        }
    }

    public class TextBlock : FrameworkElement
    {
        public string Text { get; set; }

        public double FontSize { get; set; }

        public Media.SolidColorBrush Foreground { get; set; }
    }

    public class Button : ContentControl
    {
        public event RoutedEventHandler Click;

        internal void OnClick()
        {
            Click?.Invoke(this, new RoutedEventArgs());
        }
    }

    public class CheckBox : ContentControl
    {
        public bool? IsChecked { get; set; } = false;
    }

    public class ListBox : ItemsControl
    {
        private int selectedIndex = -1;

        public IEnumerable ItemsSource { get; set; }

        public DataTemplate ItemTemplate { get; set; }

        public int SelectedIndex
        {
            get { return this.selectedIndex; }
            set
            {
                if (this.selectedIndex != value)
                {
                    this.selectedIndex = value;
                    // The event args carry no AddedItems or RemovedItems, unlike Silverlight's,
                    // and the stub does no range check on the new index.
                    SelectionChanged?.Invoke(this, new SelectionChangedEventArgs());
                }
            }
        }

        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;
    }

    public class SelectionChangedEventArgs : RoutedEventArgs
    {
    }

    public class Slider : FrameworkElement
    {
        private double value;

        public double Maximum { get; set; }

        public double Value
        {
            get { return this.value; }
            set
            {
                if (this.value != value)
                {
                    // Silverlight's Slider keeps Value between Minimum and Maximum, but here any
                    // number is stored as given.
                    this.value = value;
                    // Only the new value is passed, whereas Silverlight's event args also carry
                    // OldValue.
                    ValueChanged?.Invoke(this, new RoutedPropertyChangedEventArgs<double>(value));
                }
            }
        }

        public event RoutedPropertyChangedEventHandler<double> ValueChanged;
    }

    public class ProgressBar : FrameworkElement
    {
        public bool IsIndeterminate { get; set; }
    }
}

namespace System.Windows.Media
{
    public struct Color
    {
        internal uint Argb;
    }

    public static class Colors
    {
        public static Color White
        {
            get { return new Color { Argb = 0xFFFFFFFF }; }
        }

        public static Color Yellow
        {
            get { return new Color { Argb = 0xFFFFFF00 }; }
        }
    }

    public class SolidColorBrush
    {
        internal Color Color;

        public SolidColorBrush(Color color)
        {
            this.Color = color;
        }
    }

    public enum MediaElementState
    {
        Closed,
        Opening,
        Playing,
        Paused,
        Stopped,
    }
}

namespace System.Windows.Media.Animation
{
    // Imported by the app, nothing used from it.
    internal class Placeholder
    {
    }
}

namespace System.Windows.Threading
{
    // Ticks on the device's UI lock, as the phone's dispatcher runs them on its one UI thread.
    public class DispatcherTimer
    {
        private System.Threading.Timer timer;

        public TimeSpan Interval { get; set; }

        public event EventHandler Tick;

        public void Start()
        {
            this.timer?.Dispose();
            this.timer = new System.Threading.Timer(_ => Microsoft.Phone.Phone.OnUi(() => Tick?.Invoke(this, EventArgs.Empty)), null, this.Interval, this.Interval);
        }

        public void Stop()
        {
            this.timer?.Dispose();
            this.timer = null;
        }
    }
}
