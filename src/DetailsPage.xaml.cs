/*
 * Shows one tale's text bound to the shared view model's current content item and plays its audio
 * through a MediaElement whose address is built from the navigation query. A half-second timer,
 * started when media opens or play is pressed, copies the playback position onto a slider scaled 0
 * to 10, and moving that slider seeks back through the same scale using the duration captured when
 * media opened. State changes swap the play/pause icon, and buffering updates a percentage label.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;

 using SmartMad.Ads.WindowsPhone7.WPF;
using System.Windows.Navigation;
using System.IO.IsolatedStorage;
using Microsoft.Phone.Shell;
using System.Windows.Threading;


using Microsoft.Xna.Framework.GamerServices;

namespace AndersonTale
{
    public partial class DetailsPage : PhoneApplicationPage
    {
        private const string _FontsKey = "FontsKey";
        private const string _BackColorsKey = "BackColorsKey";
        private const string _ForeColorsKey = "ForeColorsKey";
        /// <summary>
        /// Set in MediaOpened; both slider conversions scale by it, so positions only mean
        /// something once media has opened.
        /// </summary>
        private TimeSpan duration;//视频总时间
        private DispatcherTimer timer;
        public DetailsPage()
        {
            InitializeComponent();

            SupportedOrientations = SupportedPageOrientation.Portrait;
            //内容文字大小
            ContentText.FontSize = (double)Application.Current.Resources["PhoneFontSizeMediumLarge"];
            var fontBrush = new SolidColorBrush(Colors.White);
            PageTitle.Foreground = fontBrush;
            ListTitle.Foreground = new SolidColorBrush(Colors.Yellow);
            ContentText.Foreground = fontBrush;

            this.meVideo.BufferingProgressChanged += new RoutedEventHandler(meVideo_BufferingProgressChanged);
            this.meVideo.CurrentStateChanged += new RoutedEventHandler(meVideo_CurrentStateChanged);
            this.meVideo.MediaOpened += new RoutedEventHandler(meVideo_MediaOpened);
            this.meVideo.MediaEnded += new RoutedEventHandler(meVideo_MediaEnded);
            //  获取 应用程序栏按钮
            this.btnPlay = this.ApplicationBar.Buttons[0] as ApplicationBarIconButton;

            //  构造一个 DispatcherTimer 对象
            this.timer = new DispatcherTimer();
            //  指定用于 Tick 事件的回调函数
            this.timer.Tick += new EventHandler(timer_Tick);
            //  指定计时器触发的时间间隔
            this.timer.Interval = TimeSpan.FromMilliseconds(500);

            this.sPosition.Value = 0;

            this.tb_Duration.Text = "未能连接Server...";
            PhoneApplicationService.Current.ApplicationIdleDetectionMode = IdleDetectionMode.Disabled;//设置为下载时 在电机锁定时应用继续运行

        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            string resourceCatelog = "";

            // The page sets its data context and audio source only when a ResourceCatelog value is
            // in the query; without it the text and audio stay unset.
            if (this.NavigationContext.QueryString.TryGetValue("ResourceCatelog", out resourceCatelog))
            {

                this.DataContext = App.ViewModel.ContentItems;

                this.meVideo.Source = new Uri(App.SourcePath + resourceCatelog + "/mp3/" + App.ViewModel.ContentItems.LineOne + ".mp3", UriKind.Absolute);
            }
        }

        //  返回离开页面时停止计时器，不再留住此页面
        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            if (e.NavigationMode == NavigationMode.Back)
            {
                this.timer.Stop();
            }
        }


        #region MediaElement Events

        private void timer_Tick(object sender, EventArgs e)
        {
            if (this.meVideo.CurrentState == MediaElementState.Playing)
            {
                // The handler is detached while the timer moves the slider, otherwise setting
                // Value would raise ValueChanged and seek the media to the position it was just
                // read from.
                this.sPosition.ValueChanged -= new RoutedPropertyChangedEventHandler<double>(this.sPosition_ValueChanged);
                double offsetMillseconds = this.meVideo.Position.TotalMilliseconds;
                // Maps position onto a 0 to 10 scale: 90 s into a 300 s tale gives 90000 * 10 /
                // 300000 = 3.
                double sliderValue = offsetMillseconds * 10 / duration.TotalMilliseconds;
                this.sPosition.Value = sliderValue;
                this.sPosition.ValueChanged += new RoutedPropertyChangedEventHandler<double>(this.sPosition_ValueChanged);
            }
        }

        //  媒体结束
        private void meVideo_MediaEnded(object sender, RoutedEventArgs e)
        {
            this.meVideo.Position = TimeSpan.Zero;//设置为时间轴起始点
            // Resetting the slider to 0 raises ValueChanged, which also seeks to zero when the
            // stream can seek.
            this.sPosition.Value = 0;
            this.btnPlay.IconUri = new Uri("/images/appbar.transport.play.rest.png", UriKind.Relative);
        }
        //  媒体加载完成
        private void meVideo_MediaOpened(object sender, RoutedEventArgs e)
        {
            //  获取或设置文件的总时间
            this.duration = this.meVideo.NaturalDuration.TimeSpan;
            if (this.duration.TotalMilliseconds == 0)
            {
                // When no length is reported the duration falls back to five minutes, so the
                // slider scale still works but no longer matches the real length.
                this.duration = new TimeSpan(0, 5, 0);
            }
            this.tb_Duration.Text = duration.ToString("g");

            this.timer.Start();
        }

        //  媒体每改变一个状态后发生
        private void meVideo_CurrentStateChanged(object sender, RoutedEventArgs e)
        {
            if (this.meVideo.CurrentState == MediaElementState.Playing)
            {
                this.btnPlay.IconUri = new Uri("/images/appbar.transport.pause.rest.png", UriKind.Relative);
            }
            else
            {//暂停(MediaElementState.Paused)停止   (MediaElementState.Stopped)时，点播放后 变为播放状态
                this.btnPlay.IconUri = new Uri("/images/appbar.transport.play.rest.png", UriKind.Relative);
            }
        }

        //  媒体缓冲状态发生改变时，显示缓冲进度
        private void meVideo_BufferingProgressChanged(object sender, RoutedEventArgs e)
        {
            // BufferingProgress runs from 0 to 1 and the P format multiplies by 100, so 0.5
            // appears as 50.00 % in the current culture's style.
            tbBuffering.Text = String.Format("缓冲中...{0:P}", this.meVideo.BufferingProgress);    //这儿格式化为百分数
        }

        #endregion

        #region Buttons Actions
        //  被选中，播放或暂停
        private void btnPlay_Click(object sender, EventArgs e)
        {

            // Any state other than Playing, including Stopped, Paused, Opening or Buffering,
            // counts as a request to play; the timer is started first so the slider follows from
            // the first tick.
            if (this.meVideo.CurrentState != MediaElementState.Playing)
            {
                this.timer.Start();
                this.meVideo.Play();
            }
            else
            {
                this.meVideo.Pause();
                this.timer.Stop();
            }
        }

        //  被选中，停止播放
        private void btnStop_Click(object sender, EventArgs e)
        {
            // The timer is left running, but its tick only acts while Playing, so the slider
            // simply stops moving.
            this.meVideo.Stop();
        }

        #endregion

        #region Sliders Actions

        private void sPosition_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (this.meVideo.CanSeek)
            {
                // Inverse of the tick mapping: slider value 3 on a 300 s duration seeks to 300 * 3
                // / 10 = 90 s.
                this.meVideo.Position = TimeSpan.FromSeconds(duration.TotalSeconds * e.NewValue / 10);//设置视频播放的播放位置
            }
        }

        #endregion

        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {


            if (!App.IsTrialMode)
            {
                adView1.Visibility = Visibility.Collapsed;
            }
        }

      
    }
}
