using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Xna.Framework;
using System.Windows.Threading;

namespace AndersonTale
{
    public class XNADispatcherService : IApplicationService
    {
        DispatcherTimer frameworkDispatcherTimer;

        // Make sure that we call FrameworkDispatcher.Update to get
        // events fired and other goodness.
        void frameworkDispatcherTimer_Tick(object sender, EventArgs e)
        {
            FrameworkDispatcher.Update();
        }

        // Start the service.
        public void StartService(ApplicationServiceContext context)
        {
            this.frameworkDispatcherTimer.Start();
        }

        // Stop the service.
        public void StopService()
        {
            this.frameworkDispatcherTimer.Stop();
        }

        // The constructor just creates a timer that ticks at 30Hz.
        public XNADispatcherService()
        {
            frameworkDispatcherTimer = new DispatcherTimer();

            // 333333 ticks == 333333 x 100 nanoseconds == 1/30 seconds
            frameworkDispatcherTimer.Interval = TimeSpan.FromTicks(333333);
            frameworkDispatcherTimer.Tick += frameworkDispatcherTimer_Tick;
            FrameworkDispatcher.Update();
        }
    }
}
