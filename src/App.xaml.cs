/*
 * Holds process-wide state that the pages read directly: the audio base path, the agreement
 * settings key, the trial flag, the id flag that WaitingPage checks, and one lazily built
 * MainViewModel shared by every page. The constructor hooks the unhandled-exception handler first,
 * then creates the root frame, which becomes the visible root only after its first navigation
 * completes. On reactivation the shared view model is asked to load its data again if it reports
 * none loaded.
 */
using System.Diagnostics;
using System.Resources;
using System.Windows;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.IO.IsolatedStorage;

namespace AndersonTale
{
    public partial class App : Application
    {
        public const string _ResourceTag1 = "安徒生童话";
        public const string _ResourceTag2 = "格林童话";
        public const string _ResourceTag3 = "豪夫童话";
        public const string _ResourceTag4 = "王尔德童话";

        /// <summary>
        /// App资讯
        /// </summary>
        public static int id;

        private static MainViewModel viewModel = null;
        /// <summary>
        /// Base of every audio address: DetailsPage appends the catalog value, "/mp3/", the item's
        /// LineOne and ".mp3", so catalog "a" with LineOne "x" becomes SourcePath + "a/mp3/x.mp3",
        /// which is why the path must end with a slash.
        /// </summary>
        public static string SourcePath = "http://tales-data.example:2086/data/";
        /// <summary>
        /// Isolated-storage settings key; FirstPage only checks that it exists, so any stored value
        /// counts as agreement.
        /// </summary>
        public static string _Key_Agree = "Agreement";
        /// <summary>
        /// DetailsPage collapses its ad view whenever this is false, which is its starting value.
        /// </summary>
        public static bool IsTrialMode = false;

        /// <summary>
        /// 提供对电话应用程序的根框架的轻松访问。
        /// </summary>
        /// <returns>电话应用程序的根框架。</returns>
        public PhoneApplicationFrame RootFrame { get; private set; }
        /// <summary>
        /// 用于 MainPage.xaml 内容的 ViewModel。
        /// </summary>
        public static MainViewModel ViewModel
        {
            // The first caller, whichever page or handler it is, builds the one instance that all
            // later callers share.
            get
            {
                // 延迟创建 MainViewModel，直至需要时才创建
                if (viewModel == null)
                    viewModel = new MainViewModel();

                return viewModel;
            }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public App()
        {
            // 未捕获的异常的全局处理程序
            UnhandledException += Application_UnhandledException;

            // 标准 Silverlight 初始化
            InitializeComponent();

            // 特定于电话的初始化
            InitializePhoneApplication();

            // 在调试器中运行时显示图形分析信息。
            if (Debugger.IsAttached)
            {
                // 显示当前帧速率计数器。
                Application.Current.Host.Settings.EnableFrameRateCounter = true;
                // 禁用用于调试的应用程序空闲检测。
                //“警告: 仅对调试模式下运行的应用程序禁用
                // PhoneApplicationService.UserIdleDetectionMode 属性。
                // 用传感器禁用用户空闲检测的应用程序在 Marketplace 上将被拒绝。
                PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Disabled;
            }


        }

        // 启动应用程序(应用程序第一次启动时执行)时的代码
        private void Application_Launching(object sender, LaunchingEventArgs e)
        {
        }

        // 在应用程序激活(将应用程序恢复到前台)时要执行的代码
        // 此代码在应用程序首次启动时不会执行
        private void Application_Activated(object sender, ActivatedEventArgs e)
        {
            // 确保所需的应用程序数据已加载。
            if (!ViewModel.IsDataLoaded)
            {
                ViewModel.LoadData();
            }
        }

        // 在应用程序停用(发送到后台)时要执行的代码
        // 此代码在应用程序关闭时将不执行
        private void Application_Deactivated(object sender, DeactivatedEventArgs e)
        {
        }

        // 在应用程序关闭(如用户点击“返回”按钮)时要执行的代码
        // 此代码在应用程序停用时将不执行
        private void Application_Closing(object sender, ClosingEventArgs e)
        {
        }

        // 导航失败时要执行的代码
        private void RootFrame_NavigationFailed(object sender, NavigationFailedEventArgs e)
        {
            if (Debugger.IsAttached)
            {
                // 导航已失败；强制进入调试器
                Debugger.Break();
            }
        }

        // 出现未经处理的异常时要执行的代码
        private void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
        {
            if (Debugger.IsAttached)
            {
                // 出现未经处理的异常；强制进入调试器
                Debugger.Break();
            }
        }

        #region Phone application initialization

        // 避免双重初始化
        private bool phoneApplicationInitialized = false;

        // 请勿向此方法中添加任何其他代码
        private void InitializePhoneApplication()
        {
            // Guards against a second call creating another frame and subscribing its handlers
            // twice.
            if (phoneApplicationInitialized)
                return;

            // 创建框架但先不要将它设置为 RootVisual；这样，当启动
            // 画面保持活动时，应用程序将保持不可见状态。
            RootFrame = new PhoneApplicationFrame();
            // RootVisual is set only when this first Navigated fires, so the splash screen stays
            // up until the first page has been navigated to.
            RootFrame.Navigated += CompleteInitializePhoneApplication;

            // 处理导航故障
            RootFrame.NavigationFailed += RootFrame_NavigationFailed;

            // 确保我们不会再次初始化
            phoneApplicationInitialized = true;
        }

        // 请勿向此方法中添加任何其他代码
        private void CompleteInitializePhoneApplication(object sender, NavigationEventArgs e)
        {
            // 设置根视觉效果以允许应用程序呈现
            if (RootVisual != RootFrame)
                RootVisual = RootFrame;

            // 现在移除此处理程序，以使以后不会调用该处理程序
            RootFrame.Navigated -= CompleteInitializePhoneApplication;
        }

        #endregion
    }
}
