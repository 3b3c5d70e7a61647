using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using BRIVERIA.Cloud.Utilities;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ElteTor.Tests
{
    /// <summary>
    /// Starts stubs/download-server.py once and points the user's proxy setting at it.
    /// </summary>
    static class Stub
    {
        /// <summary>
        /// Must stay above server. Static fields initialise in textual order, and Start reads Port.
        /// </summary>
        public static readonly int Port = FreePort();
        static readonly Process server = Start();

        /// <summary>
        /// Binding port 0 lets the OS choose a port, which is then released. Another process could
        /// take it before it is reused.
        /// </summary>
        public static int FreePort()
        {
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        static Process Start()
        {
            Process p = Process.Start(new ProcessStartInfo("python3", "\"" + StubFile("download-server.py") + "\" " + Port) { UseShellExecute = false });
            // Kill the server when the test domain unloads so it does not outlive the run.
            AppDomain.CurrentDomain.DomainUnload += (s, e) => p.Kill();
            // Waits up to about ten seconds for the server to accept connections. It carries on
            // even if the server never does.
            for (int i = 0; i < 100; i++)
            {
                try { new TcpClient("127.0.0.1", Port).Close(); break; }
                catch (SocketException) { Thread.Sleep(100); }
            }
            return p;
        }

        /// <summary>Sets the proxy as a user does; Windows hands the same one to WebRequest.DefaultWebProxy.</summary>
        public static void UseProxy(int port)
        {
            SetProxy(1, "127.0.0.1:" + port);
            // From here on, requests for any host, including downloads.example, go to this port.
            WebRequest.DefaultWebProxy = new WebProxy(SimpleReg.getHttpProxy());
        }

        public static void UseStub()
        {
            UseProxy(Port);
        }

        public static void SetProxy(int enable, string server)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\Windows\CurrentVersion\Internet Settings"))
            {
                key.SetValue("ProxyEnable", enable, RegistryValueKind.DWord);
                key.SetValue("ProxyServer", server);
            }
        }

        public static RegistryKey AwsKey()
        {
            return Registry.CurrentUser.CreateSubKey(@"Software\BRIVERIACloud\WebStorage");
        }

        public static string StubFile(string rel)
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            // Walks up from the build output to the first stubs folder holding the file. At the
            // root GetDirectoryName returns null, so a missing file ends in an exception.
            while (!File.Exists(Path.Combine(dir, "stubs", rel)))
                dir = Path.GetDirectoryName(dir);
            return Path.Combine(dir, "stubs", rel);
        }
    }
}
