/*
 * Turns device-change broadcasts into per-drive events by way of a hidden top-level native window.
 * WndProc picks the arrival or removal event from the message and raises it once for each drive
 * letter set in the volume's unit mask, passing a root path such as "E:\". Handlers must be
 * attached before drives change, or those notices are lost.
 */
using System.Windows.Forms;
using System.Management;
using System;
using System.Runtime.InteropServices;

namespace ElteTor.Utilities
{
    public delegate void DriveDetectorEventHandler(object sender, DriveDetectorEventArgs e);

    /// <summary>
    /// 以隱藏的視窗接收 WM_DEVICECHANGE，通知磁碟機的插入與移除
    /// </summary>
    public class DriveDetector : NativeWindow
    {
        const int WM_DEVICECHANGE = 0x0219;
        const int DBT_DEVICEARRIVAL = 0x8000;
        const int DBT_DEVICEREMOVECOMPLETE = 0x8004;
        const int DBT_DEVTYP_VOLUME = 0x00000002;

        public event DriveDetectorEventHandler DeviceArrived;
        public event DriveDetectorEventHandler DeviceRemoved;

        [StructLayout(LayoutKind.Sequential)]
        struct DEV_BROADCAST_VOLUME
        {
            public int dbcv_size;
            public int dbcv_devicetype;
            public int dbcv_reserved;
            /// <summary>
            /// Bit 0 stands for drive A, bit 1 for B, and so on up to bit 25 for Z.
            /// </summary>
            public int dbcv_unitmask;
        }

        public DriveDetector()
        {
            // top-level (not message-only) so that it gets the broadcasts
            CreateHandle(new CreateParams() { Caption = "DriveDetector" });
        }

        protected override void WndProc(ref Message m)
        {
            long evt = m.WParam.ToInt64();
            if (m.Msg == WM_DEVICECHANGE && (evt == DBT_DEVICEARRIVAL || evt == DBT_DEVICEREMOVECOMPLETE))
            {
                // The first three fields match the common broadcast header, so the device type can
                // be read before the layout is confirmed.
                DEV_BROADCAST_VOLUME vol = (DEV_BROADCAST_VOLUME)Marshal.PtrToStructure(m.LParam, typeof(DEV_BROADCAST_VOLUME));
                DriveDetectorEventHandler handler = evt == DBT_DEVICEARRIVAL ? DeviceArrived : DeviceRemoved;
                if (vol.dbcv_devicetype == DBT_DEVTYP_VOLUME && handler != null)
                {
                    // A mask of 0x14 sets bits 2 and 4, so it raises events for "C:\" and then
                    // "E:\".
                    for (int i = 0; i < 26; i++)
                    {
                        if ((vol.dbcv_unitmask & (1 << i)) != 0)
                            handler(this, new DriveDetectorEventArgs() { Drive = (char)('A' + i) + @":\" });
                    }
                }
            }
            // Every message, handled or not, still reaches default processing.
            base.WndProc(ref m);
        }
    }
}
