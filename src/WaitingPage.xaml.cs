/*
 * Shows an indeterminate progress bar while the selected tale is loaded, taking the item index
 * from the query string and, once the page has loaded and App.id is 1, loading that item's text
 * content and moving on to the details page.
 */
using System;
using System.IO.IsolatedStorage;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using System.Windows.Navigation;
using System.Windows.Threading;
using System.Runtime.Serialization.Json;

namespace AndersonTale
{
    public partial class WaitingPage : PhoneApplicationPage
    {
        public WaitingPage()
        {
            InitializeComponent();

            Style progressBarStyle = Application.Current.Resources["PerformanceProgressBar"] as Style;
            if (progressBarStyle == null)
            {
                // A missing style resource fails page construction rather than showing an unstyled
                // bar.
                throw new InvalidOperationException("The style was not found.");
            }

            ProgressBar progressBar = new ProgressBar()
            {
                IsIndeterminate = true,
                Style = progressBarStyle,

            };
            ContentPanel.Children.Add(progressBar);
        }

        /// <summary>
        /// Stays -1 when no SelectedItem value arrives, which makes Loaded skip loading; a
        /// non-numeric value makes int.Parse throw in OnNavigatedTo.
        /// </summary>
        private int index = -1;

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            string valueStr = "";

            if (this.NavigationContext.QueryString.TryGetValue("SelectedItem", out valueStr))
            {
                index = int.Parse(valueStr);
            }
        }

        //  页面被载入
        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            if (index >= 0 && App.id == 1)
            {
                App.ViewModel.LoadContent("txt", index);
                NavigationService.Navigate(new Uri("/DetailsPage.xaml?Channel=txt&selectedItem=" + index, UriKind.Relative));
                
                App.id = 0;
            }
        }
    }
}
