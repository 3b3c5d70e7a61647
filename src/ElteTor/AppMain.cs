using System;
using System.Windows;
using System.Threading;
using System.Diagnostics;
using ElteTor.Helper;
using System.Globalization;

using BRIVERIA.Cloud.Helper;
using BRIVERIA.Cloud.Utilities;

namespace ElteTor
{
    public class AppMain
    {
        [STAThread]
        public static void Main(string[] args)
        {
            if (PrevInstance())
            {
                return;
            }

            SplashScreen splashScreen = new SplashScreen("images/splash.png");
            splashScreen.Show(true);

            if (args.Length > 0)
            {
                Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo(args[0]);
            }

            App app = new App();
            app.InitializeComponent();
            app.Run();

        }

        private static bool PrevInstance()
        {
            Process curr = Process.GetCurrentProcess();
            Process[] procs = Process.GetProcessesByName(curr.ProcessName);
            foreach (Process p in procs)
            {
                if (p.Id != curr.Id)
                    return true;
            }
            return false;
        }
    }    
}
