/*
 * Shows the disclaimer once: if the agreement key is already stored it moves straight on to the
 * main page, and otherwise the button records agreement only when the checkbox is ticked, then
 * navigates there anyway.
 */
using System;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;

namespace AndersonTale
{
    public partial class Page1 : PhoneApplicationPage
    {
        // Constructor
        public Page1()
        {
            InitializeComponent();
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            // Only the key's presence is tested, not its stored value.
            if (IsolatedStorageSettings.ApplicationSettings.Contains(App._Key_Agree))
            {
                NavigationService.Navigate(new Uri("/MainPage.xaml", UriKind.Relative));
            }
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            if (cb_agree.IsChecked.Value) {
                IsolatedStorageSettings.ApplicationSettings[App._Key_Agree] = "已认可免责条款";
            }
            NavigationService.Navigate(new Uri("/MainPage.xaml", UriKind.Relative));
        }

    }
}
