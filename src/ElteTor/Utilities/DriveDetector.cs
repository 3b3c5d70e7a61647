using System.Windows.Forms;
using System.Management;

namespace ElteTor.Utilities
{
    /// <summary>
    /// Callback signature for drive changes, e.g. removable drives attached or removed.
    /// </summary>
    public delegate void DriveDetectorEventHandler(object sender, DriveDetectorEventArgs e);
}
