/*
 * Main window that tracks two install targets: the desktop program on this PC and an app on
 * attached Android storage. The constructor starts a background check of the installed version
 * against the download info, which picks the PC grid to show. Until that check finishes, ImgPC
 * keeps a Wait cursor and clicks on it are ignored. Drive detector events treat a new drive that
 * has a LOST.DIR folder as an Android device and check it for the app folder. Clicking the PC
 * image launches the program once isUpdated is set; otherwise it opens InstallProgressDialog.
 * Closing hides the window and shows a Notification unless isAllowClose is set.
 */
using System;
using System.Linq;
using System.Windows;
using ElteTor.Res;

namespace ElteTor
{
    /// <summary>
    /// Interaction logic for PanelWindow.xaml
    /// </summary>
    public partial class PanelWindow : Window
    {
        const string ICON_INSTALL = "/ElteTor;component/Images/icon_install.png";
        const string ICON_CHECK = "/ElteTor;component/Images/icon_check.png";
        const string ICON_NEW = "/ElteTor;component/Images/icon_new.png";
        public const string MKTURL = "https://market.android.com/details?id=com.obsaza.asuswebstorage&feature=search_result";
        /// <summary>
        /// A folder with this name at a drive's root is what IsAndroid takes as the sign of an
        /// Android device.
        /// </summary>
        const string LOSTDIR = "LOST.DIR";
        /// <summary>
        /// Relative to the drive root; if it exists, the app is taken to be present on the device.
        /// </summary>
        const string AWS = @"Android\data\com.obsaza.asuswebstorage";

        Utilities.DriveDetector driveDetector;
        private delegate void SetAnCheckdVisibilityCallback(bool v);
        private delegate void SetPCCheckdVisibilityCallback(bool v);
        private delegate void SetPCGridVisibilityCallback(System.Windows.Controls.Grid grid);
        /// <summary>
        /// While false, a close request hides the window instead of closing it.
        /// </summary>
        public bool isAllowClose = false;
        /// <summary>
        /// Root of the last detected Android drive, compared in DeviceRemoved and cleared there.
        /// </summary>
        String androidDrive;
        /// <summary>
        /// True once the PC program is known to be current or has just been installed; it switches
        /// ImgPC clicks to launching.
        /// </summary>
        Boolean isUpdated = false;
        /// <summary>
        /// Wait counter for IsAndroid, reset to 0 on every return path.
        /// </summary>
        int retryCnts;

        /// <summary>
        /// 開始安裝視窗
        /// </summary>
        public PanelWindow()
        {
            InitializeComponent();
            
            label1.Content = ElteTor.Res.Strings.install_welcome;

            driveDetector = new Utilities.DriveDetector();
            driveDetector.DeviceArrived += new ElteTor.Utilities.DriveDetectorEventHandler(driveDetector_DeviceArrived);
            driveDetector.DeviceRemoved += new ElteTor.Utilities.DriveDetectorEventHandler(driveDetector_DeviceRemoved);
            ImgGoMarket.MouseDown += new System.Windows.Input.MouseButtonEventHandler(ImgGoMarket_MouseDown);
            ImgPC.MouseDown += new System.Windows.Input.MouseButtonEventHandler(ImgPC_MouseDown);
            ImgGoMarket.Cursor = System.Windows.Input.Cursors.Hand;
            // The Wait cursor also works as a flag: ImgPC_MouseDown acts only once a setter has
            // changed it to Hand.
            ImgPC.Cursor = System.Windows.Input.Cursors.Wait;


            // The overlay grids forward clicks to the same handler as ImgPC.
            pc_new.MouseDown += new System.Windows.Input.MouseButtonEventHandler(ImgPC_MouseDown);
            pc_download.MouseDown += new System.Windows.Input.MouseButtonEventHandler(ImgPC_MouseDown);

            // Runs the version and download-info lookups off the UI thread so the window stays
            // responsive.
            System.Threading.Thread getPCStatus = new System.Threading.Thread(new System.Threading.ThreadStart(ThreadGetPCStatus));
            getPCStatus.Start();
        }


        private void PanelWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if( !isAllowClose )
            {
                (new Notification() { pw=this }).Show();

                this.Hide();
                
                // Cancelling keeps the window alive, so it can be shown again later.
                e.Cancel = true;
            }
        }

        void driveDetector_DeviceRemoved(object sender, Utilities.DriveDetectorEventArgs e)
        {
            // Only removal of the tracked drive hides the Android indicators; other drives are
            // ignored.
            if (e.Drive.Equals(androidDrive)) {
                androidDrive = null;
                android_download.Visibility = Visibility.Hidden;
                an_check.Visibility = Visibility.Hidden;
            }
        }

        void driveDetector_DeviceArrived(object sender, Utilities.DriveDetectorEventArgs e)
        {
            // IsAndroid may block this handler for up to 30 seconds while waiting for the drive to
            // become ready.
            if (IsAndroid(e.Drive))
            {
                androidDrive = e.Drive;//以後移出顯示安卓裝置時使用 
                if (!IsAndroidAwsExisted(e.Drive))
                {
                    android_download.Visibility = Visibility.Visible;
                }
                else {
                    SetAnCheckdVisibility(true);
                }
            }
        }

        /// <summary>
        /// 設定PC上的Grid顯示
        /// </summary>
        /// <param name="grid">Grid.</param>
        private void SetPCGridVisibility(System.Windows.Controls.Grid grid)
        {
            // Called from another thread: marshal the call to the UI thread.
            if (pc_check.Dispatcher.Thread != System.Threading.Thread.CurrentThread)
            {
                // From another thread, it re-queues itself with the same grid on the UI
                // dispatcher.
                grid.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new SetPCGridVisibilityCallback(SetPCGridVisibility), grid);
            }
            else
            {
                // Hides all three PC state grids before showing the requested one; passing null
                // leaves all three hidden, as done after an install.
                pc_download.Visibility = Visibility.Hidden;
                pc_error.Visibility = Visibility.Hidden;
                pc_new.Visibility = Visibility.Hidden;

                if (grid != null)
                {
                    grid.Visibility = Visibility.Visible;
                }

                // Setting the cursor to Hand marks the status as known and enables clicks on
                // ImgPC.
                ImgPC.Cursor = System.Windows.Input.Cursors.Hand;
            }
        }

        /// <summary>
        /// 設定電腦上WebApp是否安裝
        /// </summary>
        /// <param name="v"></param>
        private void SetPCCheckdVisibility(bool v)
        {
            if (pc_check.Dispatcher.Thread != System.Threading.Thread.CurrentThread)
            {
                pc_check.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new SetPCCheckdVisibilityCallback(SetPCCheckdVisibility), v);
            }
            else
            {
                if (v)
                {
                    pc_check.Visibility = Visibility.Visible;
                }
                else
                {
                    pc_check.Visibility = Visibility.Hidden;
                }

                // Also enables ImgPC clicks, because the up-to-date path calls only this setter.
                ImgPC.Cursor = System.Windows.Input.Cursors.Hand;
            }
        }

        /// <summary>
        /// 設定手機上的WebApp是否安裝的狀態
        /// </summary>
        /// <param name="v"></param>
        private void SetAnCheckdVisibility(bool v)
        {
            if (an_check.Dispatcher.Thread != System.Threading.Thread.CurrentThread)
            {
                an_check.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new SetAnCheckdVisibilityCallback(SetAnCheckdVisibility), v);
            }
            else
            {
                if (v)
                {
                    an_check.Visibility = Visibility.Visible;
                }
                else
                {
                    an_check.Visibility = Visibility.Hidden;
                }
            }
        }

        private void ThreadGetPCStatus()
        {
            // A null version means the program is not installed. Otherwise the server info
            // decides: an update shows the new grid, no update shows the check mark, and a failed
            // lookup shows the error grid.
            if (BRIVERIA.Cloud.Utilities.SimpleReg.getWinAwsVersion() == null)
            {
                SetPCGridVisibility(pc_download);
            }
            else
            {
                BRIVERIA.Cloud.Entity.DownloadInfo di = BRIVERIA.Cloud.Helper.UpdateHelper.getDownloadInfo();
                if (di != null)
                {
                    if (BRIVERIA.Cloud.Helper.UpdateHelper.isNeedUpdate(di))
                    {
                        SetPCGridVisibility(pc_new);
                    }
                    else
                    {
                        SetPCCheckdVisibility(true);
                        // Set from the status thread; from then on, clicks launch instead of
                        // installing.
                        isUpdated = true;
                    }
                }
                else
                {
                    SetPCGridVisibility(pc_error);
                }
            }
        }

        private void ImgPC_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Clicks are ignored until ThreadGetPCStatus has finished and a setter has switched
            // the cursor.
            if (ImgPC.Cursor == System.Windows.Input.Cursors.Hand)
            {
                if (isUpdated)
                {
                    Helper.InstallHelper.StartAWS();
                }
                else
                {
                    Dialog.InstallProgressDialog d = new Dialog.InstallProgressDialog();
                    d.ShowDialog();

                    // True comes only from the dialog's launch button after a finished install;
                    // cancelling gives false, and a null result is also ignored.
                    if (d.DialogResult != null)
                    {
                        if (d.DialogResult.Value)
                        {
                            SetPCCheckdVisibility(true);
                            SetPCGridVisibility(null);
                            isUpdated = true;
                        }
                    }
                }
            }
        }

        void ImgGoMarket_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            AndroidMarket AM = new AndroidMarket();
            AM.ShowDialog();
        }

        /// <summary>
        /// Public entry point that opens the same market dialog as clicking ImgGoMarket.
        /// </summary>
        public void ShowAndroidMarketDialog() {
            AndroidMarket AM = new AndroidMarket();
            AM.ShowDialog();
        }

        private void image3_ImageFailed(object sender, System.Windows.ExceptionRoutedEventArgs e) {}

        private bool IsAndroid(string p)
        {
            System.IO.DriveInfo di = new System.IO.DriveInfo(p);
            // Waits up to 300 × 100 ms = 30 s for the drive to become ready before giving up.
            while (!di.IsReady && retryCnts < 300) { retryCnts++; System.Threading.Thread.Sleep(100); }
            if (di.IsReady)
            {
                try
                {
                    // Expects p to be a root such as "E:\", giving "E:\LOST.DIR".
                    if (!System.IO.Directory.Exists(p + LOSTDIR))
                    {
                        retryCnts = 0;
                        return false;
                    }
                    retryCnts = 0;
                    return true;
                }
                catch (System.IO.IOException)
                {
                    // An I/O error while probing counts as not Android.
                    retryCnts = 0;
                    return false;
                }
            }
            retryCnts = 0;
            return false;
        }

        private bool IsAndroidAwsExisted(string p)
        {
            // For example, "E:\" joined with AWS gives the app's data folder on the device.
            return System.IO.Directory.Exists(p + AWS);
        }

        private void ImgPC_ImageFailed(object sender, System.Windows.ExceptionRoutedEventArgs e)
        {

        }
        private void ImgGoMarket_ImageFailed(object sender, System.Windows.ExceptionRoutedEventArgs e)
        {

        }
    }
}
