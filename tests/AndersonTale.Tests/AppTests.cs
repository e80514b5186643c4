/*
 * Drives the app as the phone does: a new App, the phone's start, then its commands. The tests share
 * the app's static state, so they run one after another, each from a phone the app was just put on.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Phone;
using Microsoft.Phone.Controls;
using Microsoft.Xna.Framework.GamerServices;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AndersonTale.Tests
{
    public class AppTests
    {
        /// <summary>
        /// Captures what the app and the phone write to the console, such as store requests and
        /// messages, so that tests can search it. The constructor makes it the console's output.
        /// </summary>
        private readonly StringWriter output = new StringWriter();

        public AppTests()
        {
            // Deleting the isolated store folder under the test binaries starts each test on a
            // fresh phone, so nothing an earlier test saved carries over.
            string store = Path.Combine(AppContext.BaseDirectory, "IsolatedStore");
            if (Directory.Exists(store))
            {
                Directory.Delete(store, true);
            }
            // App keeps its view model in a private static field. Clearing that field by
            // reflection keeps each test from seeing the lists an earlier test loaded.
            typeof(App).GetField("viewModel", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            // Every test starts in trial mode, and TheTrialAsksForTheStoreFromTheThirdTaleOn
            // switches to a full licence itself.
            SetTrial(true);
            // Nothing listens there: the audio fails unless a test serves it.
            App.SourcePath = "http://127.0.0.1:9/data/";
            Console.SetOut(this.output);
        }

        [Fact]
        public void StartShowsTheDisclaimerAndBackThereEndsTheApp()
        {
            // Start shows the disclaimer page in the frame that is also the root visual. From
            // there "back" returns false, which the test reads as the app ending.
            App app = Start();
            Assert.Same(app.RootFrame, app.RootVisual);
            Assert.IsType<Page1>(app.RootFrame.Content);
            Assert.Contains("(tap 0) [ ] 我已阅读并同意以上条款\n(tap 1) 进入", Phone.Screen());
            Assert.False(Phone.Do("back"));
        }

        [Fact]
        public void WaitingPageShowsTheStyledProgressBar()
        {
            // Navigating with a query string to the waiting page makes it the frame's content.
            App app = Start();
            ((Page1)app.RootFrame.Content).NavigationService.Navigate(new Uri("/WaitingPage.xaml?SelectedItem=0", UriKind.Relative));
            var page = Assert.IsType<WaitingPage>(app.RootFrame.Content);
            // ContentPanel must hold exactly one child. The bar's Style must be the very object in
            // the app's resources, so the StaticResource in the page markup has to resolve to the
            // application dictionary.
            var bar = (ProgressBar)((Grid)page.FindName("ContentPanel")).Children.Single();
            Assert.Same(app.Resources["PerformanceProgressBar"], bar.Style);
            Assert.True(bar.IsIndeterminate);
        }

        [Fact]
        public void ResumeLoadsTheListsWhenNoneAreLoaded()
        {
            Start();
            // A plain start leaves the lists unloaded. A resume then loads them, which shows up as
            // three entries in Part4Items.
            Phone.Do("start");
            Assert.False(App.ViewModel.IsDataLoaded);
            Phone.Do("resume");
            Assert.Equal(3, App.ViewModel.Part4Items.Count);
        }

        [Fact]
        public void AgreementSkipsTheDisclaimerFromTheNextStartOn()
        {
            // ToMainPage ticks and enters, which reaches MainPage. A second Start on the same
            // store then opens MainPage straight away, with no disclaimer.
            App app = ToMainPage();
            Assert.IsType<MainPage>(app.RootFrame.Content);
            Assert.False(Phone.Do("back"));
            Assert.IsType<MainPage>(Start().RootFrame.Content);
        }

        [Fact]
        public void WithoutTheTickTheDisclaimerComesAgain()
        {
            Start();
            // Entering without the tick still reaches MainPage, but nothing is kept, so the next
            // Start shows Page1 again.
            Phone.Do("tap 1");
            Assert.IsType<MainPage>(((App)Application.Current).RootFrame.Content);
            Assert.IsType<Page1>(Start().RootFrame.Content);
        }

        [Fact]
        public void MainPageListsTheShippedTales()
        {
            ToMainPage();
            string screen = Phone.Screen();
            // The screen lists a section heading, its select command and each entry as "index:
            // title / summary". Once the lists have loaded, the loading text must be gone.
            Assert.Contains("-- 王尔德童话 --\n(select 3)\n  0: 快乐王子 / 王子雕像和小燕子把宝石送给穷人\n", screen);
            Assert.DoesNotContain("正在加载...", screen);
            Assert.All(new[] { App.ViewModel.Part1Items, App.ViewModel.Part2Items, App.ViewModel.Part3Items }, items => Assert.Equal(3, items.Count));
        }

        [Fact]
        public void OpeningATaleShowsItsTextAndTheAd()
        {
            App app = ToMainPage();
            // "select 1 1" picks the second entry of the second list. As the query string shows,
            // that entry is 小红帽 of the 格林童话 section.
            Phone.Do("select 1 1");
            var page = Assert.IsType<DetailsPage>(app.RootFrame.Content);
            Assert.Equal("格林童话", page.NavigationContext.QueryString["ResourceCatelog"]);
            Assert.Equal("小红帽", App.ViewModel.ContentItems.LineOne);
            // With nothing listening on the source path, the page shows the connection failure
            // text and a slider at 0 of 10. It also shows the ad, which appears in trial mode and
            // not under a full licence.
            Assert.Contains("小红帽\n小女孩在去外婆家的路上遇见了狼\n未能连接Server...\n(slide 0) 0 / 10\n(ad)\n小红帽提着蛋糕", Phone.Screen());
        }

        [Fact]
        public void TheTrialAsksForTheStoreFromTheThirdTaleOn()
        {
            // These are the console answers for the two prompts. The first "select 0 2" is
            // answered ok and opens the store. The second is answered cancel, so the output holds
            // exactly one "store:" line, the selection is cleared to -1 and MainPage stays.
            App app = ToMainPage("ok\ncancel\n");
            var list = (ListBox)((MainPage)app.RootFrame.Content).FindName("lb_Part1");
            Phone.Do("select 0 2");
            Assert.Contains("store: opens the page of this app", this.output.ToString());
            Phone.Do("select 0 2");
            Assert.Single(this.output.ToString().Split("store:").Skip(1));
            Assert.Equal(-1, list.SelectedIndex);
            Assert.IsType<MainPage>(app.RootFrame.Content);

            // With a full licence and the earlier agreement still stored, the same third tale
            // opens directly and shows no ad.
            SetTrial(false);
            app = Start();
            Phone.Do("select 0 2");
            Assert.IsType<DetailsPage>(app.RootFrame.Content);
            Assert.Equal("皇帝的新装", App.ViewModel.ContentItems.LineOne);
            Assert.DoesNotContain("(ad)", Phone.Screen());
        }

        [Fact]
        public void AMissingTextSaysSoAndStays()
        {
            App app = ToMainPage("ok\n");
            // The inserted title has no shipped text and sits at the head of the second list, so
            // "select 1 0" picks it. The "ok" answer closes the "not found" message, and the app
            // stays on MainPage.
            App.ViewModel.Part2Items.Insert(0, new ItemViewModel { LineOne = "没有这篇" });
            Phone.Do("select 1 0");
            Assert.Contains("没有找到文件", this.output.ToString());
            Assert.IsType<MainPage>(app.RootFrame.Content);
        }

        [Fact]
        public void MoreAppsOpenTheirStorePages()
        {
            ToMainPage();
            // "select 4 3" picks entry 3 of list 4, and the output shows that another
            // application's store page was requested by its id.
            Phone.Do("select 4 3");
            Assert.Contains("store: opens the page of Applications 53ecb105-58c3-4c72-850d-771c5009e69b", this.output.ToString());
        }

        [Fact]
        public void ATalePlaysPausesSeeksAndEndsAtZero()
        {
            // Binding port 0 lets the system choose a free port. The listener is stopped at once
            // so that HttpListener can take that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var server = new HttpListener();
            server.Prefixes.Add("http://127.0.0.1:" + port + "/");
            server.Start();
            // A silent MP3 of 160 MPEG-1 layer III frames, 4.18 s, whatever tale is asked for.
            byte[] frame = new byte[104];
            // 160 frames of 104 bytes make 16,640 bytes, and the duration asserted below,
            // 0:00:04.1795918, matches the 4.18 s above.
            new byte[] { 0xFF, 0xFB, 0x10, 0xC0 }.CopyTo(frame, 0);
            byte[] mp3 = Enumerable.Repeat(frame, 160).SelectMany(b => b).ToArray();
            // The thread answers a single request and then ends, so only the first audio fetch is
            // served.
            new Thread(() =>
            {
                HttpListenerContext context = server.GetContext();
                context.Response.ContentLength64 = mp3.Length;
                context.Response.OutputStream.Write(mp3, 0, mp3.Length);
                context.Response.Close();
            }).Start();
            App.SourcePath = "http://127.0.0.1:" + port + "/data/";

            App app = ToMainPage();
            Phone.Do("select 0 0");
            var page = (DetailsPage)app.RootFrame.Content;
            var media = (MediaElement)page.FindName("meVideo");
            // This waits at most 50 × 100 ms = 5 s for playback to begin. The assertions then run
            // either way.
            for (int i = 0; i < 50 && media.CurrentState != MediaElementState.Playing; i++)
            {
                Thread.Sleep(100);
            }
            Assert.Contains("0:00:04.1795918\n缓冲中...100.00 %", Phone.Screen());
            Assert.Contains("播放 (appbar.transport.pause.rest.png)", Phone.Screen());
            // After a second of playing, the slider has left 0.
            Phone.Do("wait 1");
            Assert.DoesNotContain("(slide 0) 0 /", Phone.Screen());

            Phone.Do("tap 0");
            Assert.Equal(MediaElementState.Paused, media.CurrentState);
            Assert.Contains("播放 (appbar.transport.play.rest.png)", Phone.Screen());
            // Sliding to 5 of 10 seeks to half the length: 5 / 10 × 4.1795918 s ≈ 2.09 s, checked
            // to two decimals.
            Phone.Do("slide 0 5");
            Assert.Equal(2.09, media.Position.TotalSeconds, 2);

            // 9.9 of 10 is about 4.14 s. After tap 0 resumes, playback reaches the end within the
            // one-second wait, and the test expects the position back at zero and the slider at 0.
            Phone.Do("slide 0 9.9");
            Phone.Do("tap 0");
            Phone.Do("wait 1");
            Assert.Equal(TimeSpan.Zero, media.Position);
            Assert.Contains("(slide 0) 0 / 10", Phone.Screen());
            server.Stop();
        }

        [Fact]
        public void WithoutTheAudioServerTheTaleStillShows()
        {
            App app = ToMainPage();
            // "select 2 1" opens a tale from the third list. With nothing on port 9, the media
            // ends Closed while the title, summary and failure text still show.
            Phone.Do("select 2 1");
            Phone.Do("wait 1");
            var media = (MediaElement)((DetailsPage)app.RootFrame.Content).FindName("meVideo");
            Assert.Equal(MediaElementState.Closed, media.CurrentState);
            Assert.Contains("冷酷的心\n烧炭人用一颗石头心换来了财富\n未能连接Server...", Phone.Screen());
        }

        private static App Start(string answers = "")
        {
            // Each Start gets its own console input, so answers left over from an earlier start
            // are never read.
            Console.SetIn(new StringReader(answers));
            var app = new App();
            // Phone.Start must report success for the app to be usable.
            Assert.True(Phone.Start(app));
            return app;
        }

        private static App ToMainPage(string answers = "")
        {
            App app = Start(answers);
            // "tap 0" ticks the agreement box and "tap 1" enters: the two commands the disclaimer
            // screen offers.
            Phone.Do("tap 0");
            Phone.Do("tap 1");
            return app;
        }

        private static void SetTrial(bool trial)
        {
            // Guide keeps trial mode in the private static field isTrialMode, which is set here by
            // reflection.
            typeof(Guide).GetField("isTrialMode", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, trial);
        }
    }
}
