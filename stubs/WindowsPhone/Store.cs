/*
 * Stands in for the phone's store and ad service: XNA's Guide answers that the app is a trial (unpaid)
 * and prints what the store would open; the ad control is a plain element that the device prints.
 */
using System;
using System.Windows;

namespace Microsoft.Xna.Framework.GamerServices
{
    public static class Guide
    {
        private static bool isTrialMode = true;

        public static bool IsTrialMode
        {
            get { return isTrialMode; }
        }

        public static void ShowMarketplace(PlayerIndex player)
        {
            Console.WriteLine("store: opens the page of this app");
        }
    }
}

namespace SmartMad.Ads.WindowsPhone7.WPF
{
    public class AdView : FrameworkElement
    {
    }
}

namespace SmartMad.Ads.WindowsPhone7
{
    // Imported by the app, nothing used from it.
    internal class Placeholder
    {
    }
}
