/*
 * The start: points App.SourcePath at the audio address given as the first argument, if any, and hands
 * a new App to the phone's stand-in.
 */
using AndersonTale;
using Microsoft.Phone;

namespace Example
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            if (args.Length > 0)
            {
                App.SourcePath = args[0];
            }
            Phone.Run(new App());
        }
    }
}
