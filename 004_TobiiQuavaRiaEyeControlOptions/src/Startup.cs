/*
 * Entry point: names the STA thread, then runs App through SingleInstanceContext under the same
 * identifier that App's argument reader opens.
 */
using System.Windows;
using Tobii.QuavaRia.Common.SingleInstanceApplication;

namespace Tobii.QuavaRia.EyeControlOptions
{
    public static class Startup
    {
        [System.STAThread]
        public static void Main(string[] args)
        {
            System.Threading.Thread.CurrentThread.Name = "EyeControlOptions_STAThread";
            SingleInstanceContext si = new SingleInstanceContext();
            si.Run(new App(), args, "82F44B73-7D7A-4F78-9794-241447882456");
        }
    }
}
