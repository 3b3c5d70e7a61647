/*
 * Downloads an installer on a background thread and then runs it silently on a second thread,
 * showing each phase in one progress bar and label. The constructor subscribes to the HttpHelper
 * events and starts the download at once. Progress events update the bar. A completion event with
 * an empty message starts the install thread. An install completion without an InstallEventArgs
 * switches the single button from cancelling to launching via StartAWS. The download info in di is
 * filled in by the download thread and read later by LocalInstallerPath and SetDownloading, so
 * every later step depends on that lookup having succeeded.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using ElteTor.Res;
using BRIVERIA.Cloud.Entity;
using BRIVERIA.Cloud.Helper;
using BRIVERIA.Cloud.Utilities;
using ElteTor.Helper;

namespace ElteTor.Dialog
{
    /// <summary>
    /// Interaction logic for InstallProgressDialog.xaml
    /// </summary>
    public partial class InstallProgressDialog : Window
    {
        const string DL_SVR = "http://downloads.example/storage/"; 
        /// <summary>
        /// Base folder for the installer; LocalInstallerPath places the downloaded file in its
        /// WebStorage subfolder.
        /// </summary>
        static String applicationFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData)
            + Path.DirectorySeparatorChar + "BRIVERIACloud" + Path.DirectorySeparatorChar + "WebStorageConnect" + Path.DirectorySeparatorChar;
        HttpHelper hh = new HttpHelper();
        InstallHelper ih = new InstallHelper();
        /// <summary>
        /// Stays null until ThreadDownload's lookup returns; LocalInstallerPath and SetDownloading
        /// dereference it.
        /// </summary>
        DownloadInfo di = null;
        /// <summary>
        /// Holds the download thread first and is then reassigned to the install thread, so
        /// button1_Click waits on whichever one is current.
        /// </summary>
        Thread dlThread = null;

        /// <summary>
        /// Each setter passes its own delegate to the dispatcher so it can re-run itself on the UI
        /// thread.
        /// </summary>
        private delegate void SetConnectingCallback();
        private delegate void SetDownloadingCallback(long value);
        private delegate void SetInstallingCallback();
        private delegate void SetInstalledCallback();

        public InstallProgressDialog()
        {
            InitializeComponent();
            button1.Click += new RoutedEventHandler(button1_Click);
            hh.ProgressChanged += new System.EventHandler(hh_ProgressChanged);
            hh.DownloadCompleted += new System.EventHandler(hh_DownloadCompleted); 
            // The download begins during construction, before the dialog is shown.
            dlThread = new Thread(new ThreadStart(ThreadDownload));            
            dlThread.Start();
        }

        void button1_Click(object sender, RoutedEventArgs e)
        {
            // Sets the helper's isAbort flag, then polls every 200 ms until dlThread leaves
            // Running before closing with DialogResult false.
            this.hh.isAbort = true;
            while (dlThread.ThreadState == ThreadState.Running)
            {
                Console.WriteLine(dlThread.ThreadState);
                Thread.Sleep(200);
            }
            this.DialogResult = false;
            this.Close();
        }

        void StartAWS_Click(object sender, RoutedEventArgs e)
        {
            // Handler attached only by SetInstalled; a true DialogResult tells PanelWindow the
            // install finished.
            InstallHelper.StartAWS();
            this.DialogResult = true;
            this.Close();
        }

        private void ThreadDownload()
        {
            // When the lookup returns null, the thread ends without updating the UI.
            di = UpdateHelper.getDownloadInfo();
            if (di != null)
            {
                SetConnecting();

                // 安裝前建立資料夾
                System.IO.Directory.CreateDirectory(applicationFolder + @"\WebStorage\");
                // Remote URL is DL_SVR plus di.n; the local name is di.n's last path segment, e.g.
                // "win/setup.exe" is saved as "setup.exe".
                hh.downloadFile(DL_SVR + di.n, LocalInstallerPath());
            }
        }

        private string LocalInstallerPath()
        {
            return applicationFolder + @"\WebStorage\" + Path.GetFileName(di.n);
        }

        private void ThreadInstall()
        {
            ih.InstallCompleted += new System.EventHandler(ih_InstallCompleted);
            // Runs the installer with the " /S" argument string; completion is reported through
            // ih_InstallCompleted.
            ih.install(LocalInstallerPath(), @" /S");
        }


        void hh_ProgressChanged(object sender, System.EventArgs e)
        {
            ProgressEventArgs de = (ProgressEventArgs)e;
            SetDownloading(de.readBytes);
        }

        void hh_DownloadCompleted(object sender, System.EventArgs e)
        {
            ProgressEventArgs de = (ProgressEventArgs)e;
            // An empty message means success; any other text is an error, and the "User
            // Canceled!!" text is replaced by the localized cancel message.
            if (de.messgae.Length == 0)
            {
                SetInstalling();
                dlThread = new Thread(new ThreadStart(ThreadInstall));
                dlThread.Start();
            }
            else
            {
                if (de.messgae == "User Canceled!!") { 
                    MessageBox.Show(Res.Strings.install_cancel_msg); 
                }
                else
                {
                    MessageBox.Show(de.messgae);
                }
            }
        }

        void ih_InstallCompleted(object sender, System.EventArgs e)
        {
            // Success is signalled by arguments that are not InstallEventArgs; an InstallEventArgs
            // carries an error message to show.
            InstallEventArgs ie = e as InstallEventArgs;
            if (ie == null)
            {
                SetInstalled();
            }
            else
            {
                MessageBox.Show(ie.messgae);
            }
        }

        private void SetConnecting()
        {
            // Called from a worker thread, it queues itself on the UI dispatcher and returns; the
            // else branch runs only on the UI thread.
            if (progressBar1.Dispatcher.Thread != System.Threading.Thread.CurrentThread)
            {
                progressBar1.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new SetConnectingCallback(SetConnecting));
            }
            else
            {
                progressBar1.IsIndeterminate = true;
                label1.Content = ElteTor.Res.Strings.connect_server;
            }
        }

        private void SetDownloading(long value)
        {
            if (progressBar1.Dispatcher.Thread != System.Threading.Thread.CurrentThread)
            {
                progressBar1.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new SetDownloadingCallback(SetDownloading), value);
            }
            else
            {
                // A fileSize of 0 skips the division, so the bar stays indeterminate; 5,242,880 of
                // 20,971,520 bytes gives 25.
                if (hh.fileSize > 0)
                {
                    progressBar1.IsIndeterminate = false;
                    progressBar1.Value = value * 100 / hh.fileSize;
                }
                if (progressBar1.Visibility == Visibility.Hidden)
                {
                    progressBar1.Visibility = Visibility.Visible;
                }
                // Version text from di.v followed by sizes, e.g. "5MB/20MB".
                label1.Content =
                    string.Format(ElteTor.Res.Strings.download_bar_msg, di.v) + dispSize(value) + "/" + dispSize(hh.fileSize) ;
            }
        }

        private void SetInstalling()
        {
            if (progressBar1.Dispatcher.Thread != System.Threading.Thread.CurrentThread)
            {
                progressBar1.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new SetInstallingCallback(SetInstalling));
            }
            else
            {
                // Disabling the button keeps the cancel path from running while the installer is
                // active.
                this.button1.IsEnabled = false;
                progressBar1.IsIndeterminate = true;
                label1.Content = ElteTor.Res.Strings.install_bar_msg2;
            }
        }

        private void SetInstalled()
        {
            if (progressBar1.Dispatcher.Thread != System.Threading.Thread.CurrentThread)
            {
                progressBar1.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new SetInstalledCallback(SetInstalled));
            }
            else
            {
                progressBar1.Visibility = Visibility.Hidden;
                label1.Content = ElteTor.Res.Strings.install_complete_msg;
                // Swaps the button's handler so the same button now launches the installed
                // program.
                this.button1.Click -= new RoutedEventHandler(button1_Click);
                this.button1.Click += new RoutedEventHandler(StartAWS_Click);
                this.button1.IsEnabled = true;
                this.button1.Content = ElteTor.Res.Strings.start_btn;
            }
        }

        static long GB = 1024 * 1024 * 1024, MB = 1024 * 1024, KB = 1024;

        /// <summary>
        /// Uses truncating integer division with strict comparisons: 1536 gives "1KB", 1024 gives
        /// "1024B".
        /// </summary>
        string dispSize(long size)
        {
            if (size > GB)
                return (size / GB) + "GB";
            else if (size > MB)
                return (size / MB) + "MB";
            else if (size > KB)
                return (size / KB) + "KB";
            else return size + "B";
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

        }

        private void button1_Click_1(object sender, RoutedEventArgs e)
        {

        }
    }
}
