using System;
using System.IO;


namespace BRIVERIA.Cloud.Utilities
{
    public class Log
    {
        private static string applicationFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + Path.DirectorySeparatorChar + "obsaZa" + Path.DirectorySeparatorChar + "InstallExpress" + Path.DirectorySeparatorChar;

        public static void Debug(string type, string log)
        {
            try
            {
                StreamWriter logFile = new StreamWriter(applicationFolder + "log.txt", true);
                logFile.WriteLine(DateTime.Now.ToString("HH:mm:ss:fff") + "," + AppDomain.GetCurrentThreadId() + "," + type + "," + log);
                logFile.Close();
            }
            catch 
            { 

            }
        }

    }
}
