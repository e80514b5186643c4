/*
 * Drives the main page of a story reader. It binds the page to the shared App.ViewModel and loads
 * the four story indexes once, when the page first loads. A tap in one of four story lists asks to
 * stop any music the game does not control, and in trial mode it blocks items after the second and
 * offers the marketplace instead. Otherwise it loads that story's text and navigates to
 * DetailsPage, passing the category in the query string. A fifth list opens marketplace detail
 * pages for other applications.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.GamerServices;
using SmartMad.Ads.WindowsPhone7;
using Microsoft.Phone.Marketplace;
using Microsoft.Phone.Tasks;

namespace AndersonTale
{
    public partial class MainPage : PhoneApplicationPage
    {
        // 构造函数
        public MainPage()
        {
            InitializeComponent();

            // 将 ViewModel 设置为此页面的 DataContext，  
            // 以便此页面中的控件可将数据绑定到 ViewModel。  
            this.DataContext = App.ViewModel;

            // Data loading and back-stack cleanup wait for Loaded, so they run once the page and
            // its Loading element exist.
            this.Loaded += new RoutedEventHandler(MainPage_Loaded);
        }

        private void MainPage_Loaded(object sender, RoutedEventArgs e)
        {
            // 设置是否试用版
            App.IsTrialMode = Guide.IsTrialMode;
            // LoadData appends to the collections, so calling it again would duplicate every
            // story; this flag keeps it to one call per app run.
            if (!App.ViewModel.IsDataLoaded)
            {
                App.ViewModel.LoadData();
            }
            // The indexes are read synchronously above, so the indicator can be hidden as soon as
            // LoadData returns.
            this.Loading.Visibility = System.Windows.Visibility.Collapsed;
            // Removes one entry from the back stack, so Back from this page does not return to the
            // page that navigated here.
            if (NavigationService.CanGoBack)
                NavigationService.RemoveBackEntry();
        }

        private void lb_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListBox lb = sender as ListBox;
            // Setting SelectedIndex to -1 later in this handler raises SelectionChanged again;
            // this return ends that second call.
            if (lb.SelectedIndex == -1) return;
            // GameHasControl is false while media from outside the app is playing. The user must
            // agree to stop it; otherwise the tap is undone.
            if (!Microsoft.Xna.Framework.Media.MediaPlayer.GameHasControl)
            {
                if (MessageBox.Show("是否关闭当前的媒体播放？", "当前有媒体正在播放", MessageBoxButton.OKCancel) != MessageBoxResult.OK)
                {
                    lb.SelectedIndex = -1;
                    return;
                }
                else
                {
                    Microsoft.Xna.Framework.Media.MediaPlayer.Stop();
                }
            }

            // Indexes 0 and 1 of each list are free in trial mode. A tap on the third story (index
            // 2) or any later one shows the prompt, and the list is cleared whatever the answer.
            if (App.IsTrialMode && lb.SelectedIndex > 1)
            {
                if (MessageBox.Show("现在是试用版，只需要$0.99元就可以听到更多精彩的童话故事，去应用商店看一下吧？", "提示", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                {
                    Guide.ShowMarketplace(PlayerIndex.One);
                }
                lb.SelectedIndex = -1;
                return;
            }

            // LoadContent reads the file before returning. The indicator is hidden again only when
            // it fails, because on success the page navigates away.
            this.Loading.Visibility = System.Windows.Visibility.Visible;
            // The list name picks the category string. It must match a case in
            // MainViewModel.LoadContent and a folder under Resources, and the same string goes to
            // DetailsPage as ResourceCatelog.
            switch (lb.Name)
            {
                case "lb_Part1":
                    if (App.ViewModel.LoadContent("安徒生童话", lb.SelectedIndex))
                        NavigationService.Navigate(new Uri("/DetailsPage.xaml?ResourceCatelog=安徒生童话", UriKind.Relative));
                    else
                        this.Loading.Visibility = System.Windows.Visibility.Collapsed;
                    break;

                case "lb_Part2":
                    if (App.ViewModel.LoadContent("格林童话", lb.SelectedIndex))
                        NavigationService.Navigate(new Uri("/DetailsPage.xaml?ResourceCatelog=格林童话", UriKind.Relative));
                    else
                        this.Loading.Visibility = System.Windows.Visibility.Collapsed;
                    break;

                case "lb_Part3":
                    if (App.ViewModel.LoadContent("豪夫童话", lb.SelectedIndex))
                        NavigationService.Navigate(new Uri("/DetailsPage.xaml?ResourceCatelog=豪夫童话", UriKind.Relative));
                    else
                        this.Loading.Visibility = System.Windows.Visibility.Collapsed;
                    break;

                case "lb_Part4":
                    if (App.ViewModel.LoadContent("王尔德童话", lb.SelectedIndex))
                        NavigationService.Navigate(new Uri("/DetailsPage.xaml?ResourceCatelog=王尔德童话", UriKind.Relative));
                    else
                        this.Loading.Visibility = System.Windows.Visibility.Collapsed;
                    break;
            }
            // Clearing the selection lets the same story be tapped again after returning from
            // DetailsPage.
            lb.SelectedIndex = -1;
        }

        private void lb_others_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListBox lb = sender as ListBox;
            MarketplaceDetailTask marketplaceDetailTask = new MarketplaceDetailTask();
            marketplaceDetailTask.ContentType = MarketplaceContentType.Applications;
            // Indexes 0 to 3 each map to a fixed application identifier, and the task then opens
            // that application's marketplace page.
            switch (lb.SelectedIndex)
            {
                case 0: marketplaceDetailTask.ContentIdentifier = "f6ecdf18-0102-46c1-a196-94cb0d64a585"; break;
                case 1: marketplaceDetailTask.ContentIdentifier = "1b20d2b0-ead9-4ea5-85dd-730f9a59cfec"; break;
                case 2: marketplaceDetailTask.ContentIdentifier = "07b317de-0a1e-47af-bd6f-e0d347760c30"; break;
                case 3: marketplaceDetailTask.ContentIdentifier = "53ecb105-58c3-4c72-850d-771c5009e69b"; break;
            }
            marketplaceDetailTask.Show();
        }
    }
}
