using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using ElteTor.Helper;
using ElteTor.Utilities;
using Microsoft.Win32;
using Xunit;

namespace ElteTor.Tests
{
    public class ProgramTests
    {
        /// <summary>
        /// Writes size, device type, a zero field and the drive unit mask at offsets 0, 4, 8 and
        /// 12. The memory is freed only after WndProc returns.
        /// </summary>
        static void SendDeviceChange(DriveDetector dd, int evt, int deviceType, int unitMask)
        {
            IntPtr vol = Marshal.AllocHGlobal(16);
            Marshal.WriteInt32(vol, 0, 16);
            Marshal.WriteInt32(vol, 4, deviceType);
            Marshal.WriteInt32(vol, 8, 0);
            Marshal.WriteInt32(vol, 12, unitMask);
            object[] args = { Message.Create(dd.Handle, 0x0219, (IntPtr)evt, vol) };
            // WndProc is non-public, so it is invoked through reflection.
            typeof(DriveDetector).GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(dd, args);
            Marshal.FreeHGlobal(vol);
        }

        [Fact]
        public void DriveDetectorRaisesVolumeArrivalAndRemoval()
        {
            DriveDetector dd = new DriveDetector();
            List<string> events = new List<string>();
            dd.DeviceArrived += (s, e) => events.Add("+" + e.Drive);
            dd.DeviceRemoved += (s, e) => events.Add("-" + e.Drive);

            // Mask bit n stands for drive letter A+n, so bits 4 and 6 give E: and G:.
            SendDeviceChange(dd, 0x8000, 2, (1 << 4) | (1 << 6));
            SendDeviceChange(dd, 0x8004, 2, 1 << 4);
            // An arrival with device type 5 for bit 7 must raise nothing.
            SendDeviceChange(dd, 0x8000, 5, 1 << 7);

            Assert.Equal(new[] { @"+E:\", @"+G:\", @"-E:\" }, events);
        }

        static string Script(string dir, string name, string body)
        {
            string path = Path.Combine(dir, name);
            File.WriteAllText(path, "#!/bin/sh\n" + body + "\n");
            // The tests run shell scripts named .exe, which need the execute bit to start.
            Process.Start("chmod", "+x \"" + path + "\"").WaitForExit();
            return path;
        }

        static string TempDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            return dir;
        }

        [Fact]
        public void InstallRunsInstallerAndReportsCompletion()
        {
            string dir = TempDir();
            // The script writes its arguments only after a one-second pause. Finding them right
            // after install returns shows install waited for the process to exit.
            string installer = Script(dir, "setup.exe", "sleep 1; echo \"$@\" > \"" + dir + "/args\"");
            InstallHelper ih = new InstallHelper();
            List<EventArgs> completed = new List<EventArgs>();
            ih.InstallCompleted += (s, e) => completed.Add(e);

            ih.install(installer, " /S");

            Assert.Equal("/S", File.ReadAllText(Path.Combine(dir, "args")).Trim());
            // Success raises InstallCompleted exactly once, with null EventArgs.
            Assert.Equal(new EventArgs[] { null }, completed);
        }

        [Fact]
        public void InstallReportsInstallerThatCannotRun()
        {
            string installer = Path.Combine(TempDir(), "broken.exe");
            File.WriteAllText(installer, "not a program");
            InstallHelper ih = new InstallHelper();
            InstallEventArgs result = null;
            ih.InstallCompleted += (s, e) => result = (InstallEventArgs)e;

            ih.install(installer, " /S");

            // A file that cannot be started still raises InstallCompleted, with a non-empty
            // message.
            Assert.False(string.IsNullOrEmpty(result.messgae));
        }

        [Fact]
        public void StartAWSStartsPanelFromInstallPath()
        {
            string dir = TempDir();
            string marker = Path.Combine(dir, "started");
            Script(dir, "BriveriaWSPanel.exe", "touch \"" + marker + "\"");
            using (RegistryKey key = Stub.AwsKey())
                key.SetValue("InstallPath", dir);

            InstallHelper.StartAWS();
            // StartAWS does not wait for the panel, so poll for up to about five seconds.
            for (int i = 0; i < 50 && !File.Exists(marker); i++) Thread.Sleep(100);
            Assert.True(File.Exists(marker));

            File.Delete(marker);
            // Without the install-path value, StartAWS starts nothing and does not throw.
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\BRIVERIACloud\WebStorage", false);
            InstallHelper.StartAWS();
            Thread.Sleep(500);
            Assert.False(File.Exists(marker));
        }
    }
}
