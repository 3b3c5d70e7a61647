using System;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Interop;
using System.Windows.Threading;

namespace ElteTor.Utilities
{
    /// <summary>
    /// Arguments for DeviceArrived and DeviceRemoved Events
    /// </summary>
    public class DriveDetectorEventArgs : EventArgs
    {
        public bool Cancel; //set to true to stop processing of Event
        public string Drive; //drive letter that the device corresponds to: "D:\"
        public bool HookQueryRemove; //should QUERYREMOVE messages be processed, must be set in DeviceArrived event.
        /// <summary>
        /// Defaults let processing continue with QUERYREMOVE unhooked. Drive starts as an empty
        /// string, not null, until set.
        /// </summary>
        public DriveDetectorEventArgs()
        {
            Cancel = false;
            Drive = "";
            HookQueryRemove = false;
        }
    }
}
