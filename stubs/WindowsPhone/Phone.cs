/*
 * Stands in for the phone itself: starts the application as the phone does, then reads one command a
 * line from standard input and prints the screen, RootVisual's page as text, after each. Commands,
 * timer ticks and media events run under one lock, as on the phone's one UI thread.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using SmartMad.Ads.WindowsPhone7.WPF;

namespace Microsoft.Phone
{
    public static class Phone
    {
        private static readonly object Ui = new object();

        public static void Run(Application app)
        {
            if (!Start(app))
            {
                return;
            }
            string line;
            while ((line = Console.ReadLine()) != null && Do(line))
            {
            }
        }

        // Starts the lifetime objects, raises Launching and navigates to the manifest's default page.
        public static bool Start(Application app)
        {
            return Act(() =>
            {
                foreach (IApplicationService service in app.ApplicationLifetimeObjects.OfType<IApplicationService>())
                {
                    service.StartService(new ApplicationServiceContext());
                }
                PhoneApplicationService.Current.OnLaunching();
                XElement task = XElement.Load(Path.Combine(AppContext.BaseDirectory, "Properties", "WMAppManifest.xml")).Descendants("DefaultTask").First();
                PhoneApplicationFrame.Root.NavigationService.Navigate(new Uri("/" + (string)task.Attribute("NavigationPage"), UriKind.Relative));
                return true;
            });
        }

        // Runs one command; false when the app has ended. A number closes tap, select, slide and wait.
        public static bool Do(string command)
        {
            string[] words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries).Concat(new[] { "", "" }).ToArray();
            double.TryParse(words.LastOrDefault(word => word != ""), NumberStyles.Float, CultureInfo.InvariantCulture, out double number);
            if (words[0] == "wait")
            {
                Thread.Sleep(TimeSpan.FromSeconds(Math.Max(0, number)));
            }
            return Act(() =>
            {
                var controls = new View(Application.Current.RootVisual as FrameworkElement).Controls;
                object control = controls.ContainsKey(words[0]) && int.TryParse(words[1], out int index) ? controls[words[0]].ElementAtOrDefault(index) : null;
                if (words[0] == "quit" || words[0] == "back" && !PhoneApplicationFrame.Root.NavigationService.CanGoBack)
                {
                    PhoneApplicationService.Current.OnClosing();
                    foreach (IApplicationService service in Application.Current.ApplicationLifetimeObjects.OfType<IApplicationService>())
                    {
                        service.StopService();
                    }
                    return false;
                }
                else if (words[0] == "back")
                {
                    PhoneApplicationFrame.Root.NavigationService.GoBack();
                }
                else if (words[0] == "start")
                {
                    // The stub only raises Deactivated, whereas the phone also calls the current
                    // page's OnNavigatedFrom here, and OnNavigatedTo when the app resumes; resume
                    // does neither in this stub.
                    PhoneApplicationService.Current.OnDeactivated();
                }
                else if (words[0] == "resume")
                {
                    PhoneApplicationService.Current.OnActivated();
                }
                else if (control is ListBox list)
                {
                    list.SelectedIndex = (int)number;
                }
                else if (control is Slider slider)
                {
                    slider.Value = number;
                }
                else if (control is CheckBox box)
                {
                    box.IsChecked = box.IsChecked != true;
                }
                else if (control is Button button)
                {
                    button.OnClick();
                }
                else if (control is ApplicationBarIconButton barButton)
                {
                    barButton.OnClick();
                }
                else if (words[0] != "wait")
                {
                    Console.WriteLine("commands: tap N, select N I, slide N V, back, start, resume, wait S, quit");
                }
                return true;
            });
        }

        public static string Screen()
        {
            lock (Ui)
            {
                return new View(Application.Current.RootVisual as FrameworkElement).Text.ToString();
            }
        }

        internal static void OnUi(Action action)
        {
            if (!Act(() => { action(); return null; }))
            {
                Environment.Exit(1);
            }
        }

        // An exception that the app leaves unhandled ends it, as on the phone.
        private static bool Act(Func<bool?> action)
        {
            lock (Ui)
            {
                bool? goesOn;
                try
                {
                    goesOn = action();
                }
                catch (Exception e)
                {
                    var args = new ApplicationUnhandledExceptionEventArgs();
                    Application.Current.OnUnhandledException(args);
                    if (!args.Handled)
                    {
                        Console.WriteLine("unhandled exception, the app ends: " + e);
                        return false;
                    }
                    goesOn = true;
                }
                if (goesOn == true)
                {
                    Console.WriteLine(new View(Application.Current.RootVisual as FrameworkElement).Text);
                }
                return goesOn != false;
            }
        }

        // The page as text, with the controls numbered in the order they are shown.
        private sealed class View
        {
            internal readonly StringBuilder Text = new StringBuilder();
            internal readonly Dictionary<string, List<object>> Controls = new Dictionary<string, List<object>>
            {
                { "tap", new List<object>() },
                { "select", new List<object>() },
                { "slide", new List<object>() },
            };

            internal View(FrameworkElement root)
            {
                if (root is PhoneApplicationFrame frame && frame.Content is PhoneApplicationPage page)
                {
                    this.Text.AppendLine("=== " + page.GetType().Name + " ===");
                    Walk(page);
                    foreach (ApplicationBarIconButton button in page.ApplicationBar?.Buttons ?? new object[0])
                    {
                        Add("tap", button, button.Text + " (" + Path.GetFileName(button.IconUri.OriginalString) + ")");
                    }
                }
            }

            private void Walk(FrameworkElement element)
            {
                if (element.Visibility == Visibility.Collapsed)
                {
                    return;
                }
                switch (element)
                {
                    case TextBlock text:
                        if (!string.IsNullOrEmpty(text.Text))
                        {
                            this.Text.AppendLine(text.Text);
                        }
                        break;
                    case CheckBox box:
                        Add("tap", box, (box.IsChecked == true ? "[x] " : "[ ] ") + box.Content);
                        return;
                    case Button button:
                        Add("tap", button, button.Content);
                        return;
                    case Slider slider:
                        Add("slide", slider, slider.Value.ToString("0.##", CultureInfo.InvariantCulture) + " / " + slider.Maximum);
                        break;
                    case ProgressBar _:
                        this.Text.AppendLine("(progress bar)");
                        break;
                    case AdView _:
                        this.Text.AppendLine("(ad)");
                        break;
                    case Pivot pivot:
                        this.Text.AppendLine(pivot.Title);
                        break;
                    case PivotItem item:
                        this.Text.AppendLine("-- " + item.Header + " --");
                        break;
                    case ListBox list:
                        Add("select", list, "");
                        int index = 0;
                        foreach (object entry in list.ItemsSource ?? list.Items)
                        {
                            var shown = entry as FrameworkElement ?? list.ItemTemplate.LoadContent();
                            if (shown != entry)
                            {
                                shown.DataContext = entry;
                            }
                            var view = new View(null);
                            view.Walk(shown);
                            this.Text.AppendLine("  " + index++ + ": " + view.Text.ToString().Trim().Replace(Environment.NewLine, " / "));
                            if (shown != entry)
                            {
                                shown.DataContext = null;
                            }
                        }
                        return;
                }
                foreach (FrameworkElement kid in element.Kids)
                {
                    Walk(kid);
                }
            }

            private void Add(string verb, object control, object label)
            {
                this.Controls[verb].Add(control);
                this.Text.AppendLine(("(" + verb + " " + (this.Controls[verb].Count - 1) + ") " + label).TrimEnd());
            }
        }
    }
}
