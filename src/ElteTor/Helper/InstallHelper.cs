using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using BRIVERIA.Cloud.Utilities;


namespace ElteTor.Helper
{
    class InstallHelper
    {

        public event EventHandler InstallCompleted;
        private static string applicationFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + Path.DirectorySeparatorChar + "BRIVERIACloud" + Path.DirectorySeparatorChar + "WebStorageConnect" + Path.DirectorySeparatorChar;

        public bool isAbort = false;

        public void install(string filepath, string arg)
        {
            if (File.Exists(filepath))
            {
                try
                {
                    Process p = new Process();
                    p.StartInfo.Arguments = arg;
                    p.StartInfo.FileName = filepath;
                    p.StartInfo.CreateNoWindow = true;
                    p.Start();
                    while (!p.HasExited)
                    {
                        if (isAbort)
                        {
                            p.Kill();
                        }
                        else
                        {
                            Thread.Sleep(100);
                        }
                    };
                    p.Close();
                    InstallCompleted(this, null);
                }
                catch (Exception e)
                {
                    InstallCompleted(this, new InstallEventArgs(e.Message));
                }
            }
        }

        public static void StartAWS()
        {
            string awsinstallpath = SimpleReg.getWinAwsInstallPath();

            if (awsinstallpath != null)
            {
                awsinstallpath = awsinstallpath + "BriveriaWSPanel.exe";

                if (File.Exists(awsinstallpath))
                {
                    Process newprocess = new Process();
                    newprocess.StartInfo.FileName = awsinstallpath;
                    newprocess.Start();
                    newprocess.Close();
                }
            }
        }

        public static void StartRestartExplorer()
        {
            string awsinstallpath = SimpleReg.getWinAwsInstallPath();
            if (awsinstallpath != null)
            {
                awsinstallpath = awsinstallpath + "RestartExplorer.exe";
                if (File.Exists(awsinstallpath))
                {
                    try
                    {
                        Process newprocess = new Process();
                        newprocess.StartInfo.FileName = awsinstallpath;
                        newprocess.Start();
                        newprocess.Close();
                    }
                    catch
                    {
                    }
                }
            }
        }


        public static void InstallMe()
        {
            string source = System.Environment.GetCommandLineArgs()[0];
            string directory = InstallHelper.applicationFolder;
            string dest = InstallHelper.applicationFolder + "BriveriaWSConnect.exe";

            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }

            File.Copy(source, dest, true);

            SimpleReg.setAwsConnectRun(dest);
        }
    }

    public class InstallEventArgs : EventArgs
    {
        public string messgae;
        public InstallEventArgs(string msg)
        {
            this.messgae = msg;
        }
    }
}
