using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BRIVERIA.Cloud.Entity;
using BRIVERIA.Cloud.Helper;
using BRIVERIA.Cloud.Utilities;
using Microsoft.Win32;
using Xunit;

namespace ElteTor.Tests
{
    /// <summary>
    /// These tests share the stub server and HKCU keys, so Stub.cs disables parallel runs.
    /// </summary>
    public class LibraryTests
    {
        /// <summary>
        /// Requests go through the proxy to the stub, so this host is never resolved locally.
        /// </summary>
        const string INSTALLER = "http://downloads.example/storage/BRIVERIAWebStorageSetup.exe";

        [Fact]
        public void LatestDownloadInfoReadsEachClientsFile()
        {
            Stub.UseStub();
            DownloadInfo aws = HttpHelper.getLatestDownloadInfo(DownloadInfo.clientType.CT_AWS_WIN);
            Assert.Equal(new[] { "3.2.1", "BRIVERIAWebStorageSetup.exe", "2026-11-30" }, new[] { aws.v, aws.n, aws.d });
            Assert.Equal("2.4.0", HttpHelper.getLatestDownloadInfo(DownloadInfo.clientType.CT_SYNC_WIN).v);
            Assert.Equal("2.3.5", HttpHelper.getLatestDownloadInfo(DownloadInfo.clientType.CT_SYNC_MAC).v);
        }

        [Fact]
        public void LatestDownloadInfoIsNullWhenServerUnreachable()
        {
            // A port just freed has no listener. The failed request must give null, not an
            // exception.
            Stub.UseProxy(Stub.FreePort());
            Assert.Null(HttpHelper.getLatestDownloadInfo(DownloadInfo.clientType.CT_AWS_WIN));
        }

        [Fact]
        public void DownloadFileWritesFileWithProgress()
        {
            Stub.UseStub();
            string local = Path.GetTempFileName();
            HttpHelper hh = new HttpHelper();
            List<long> progress = new List<long>();
            string message = null;
            byte[] written = null;
            // Handlers receive plain EventArgs and must cast to ProgressEventArgs.
            hh.ProgressChanged += (s, e) => progress.Add(((ProgressEventArgs)e).readBytes);
            hh.DownloadCompleted += (s, e) => { message = ((ProgressEventArgs)e).messgae; written = File.ReadAllBytes(local); };

            byte[] expected = File.ReadAllBytes(Stub.StubFile(Path.Combine("storage", "BRIVERIAWebStorageSetup.exe")));
            Assert.Equal(expected.Length, hh.downloadFile(INSTALLER, local));
            Assert.Equal(expected, written);
            Assert.Equal(expected.Length, hh.fileSize);
            // Progress fires more than twice and never decreases, and the last value equals the
            // full size.
            Assert.True(progress.Count > 2 && progress.SequenceEqual(progress.OrderBy(x => x)));
            Assert.Equal(expected.Length, progress.Last());
            // A successful download completes with an empty message.
            Assert.Equal("", message);
        }

        [Fact]
        public void DownloadFileReportsHttpErrorAndAbort()
        {
            Stub.UseStub();
            string local = Path.GetTempFileName();
            HttpHelper hh = new HttpHelper();
            string message = null;
            hh.DownloadCompleted += (s, e) => message = ((ProgressEventArgs)e).messgae;
            // Every progress event sets isAbort, so any download that reports progress is
            // cancelled.
            hh.ProgressChanged += (s, e) => hh.isAbort = true;

            // downloadFile returns -888 on an HTTP error, and the completion message carries the
            // status code.
            Assert.Equal(-888, hh.downloadFile("http://downloads.example/storage/missing.exe", local));
            Assert.Contains("404", message);

            // Cancelling is reported through DownloadCompleted, not by an exception.
            hh.downloadFile(INSTALLER, local);
            Assert.Equal("User Canceled!!", message);
        }

        [Fact]
        public void DownloadFileSizeFromWebGivesContentLength()
        {
            Stub.UseStub();
            Assert.Equal(new FileInfo(Stub.StubFile(Path.Combine("storage", "BRIVERIAWebStorageSetup.exe"))).Length,
                HttpHelper.DownloadFileSizeFromWeb(INSTALLER));
        }

        [Fact]
        public void HttpProxyFollowsInternetSettings()
        {
            Stub.SetProxy(1, "http=127.0.0.1:3128;https=127.0.0.1:3129");
            Assert.Equal("127.0.0.1:3128", SimpleReg.getHttpProxy());
            Stub.SetProxy(1, "127.0.0.1:8080");
            Assert.Equal("127.0.0.1:8080", SimpleReg.getHttpProxy());
            Stub.SetProxy(0, "127.0.0.1:8080");
            Assert.Null(SimpleReg.getHttpProxy());
        }

        [Fact]
        public void InstalledVersionAndPathComeFromRegistry()
        {
            // Removes the key without throwing if it is absent, giving the state where both values
            // are null.
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\BRIVERIACloud\WebStorage", false);
            Assert.Null(SimpleReg.getWinAwsVersion());
            Assert.Null(SimpleReg.getWinAwsInstallPath());
            using (RegistryKey key = Stub.AwsKey())
            {
                key.SetValue("Version", "3.0.0");
                key.SetValue("InstallPath", "/opt/webstorage");
            }
            Assert.Equal("3.0.0", SimpleReg.getWinAwsVersion());
            Assert.Equal("/opt/webstorage" + Path.DirectorySeparatorChar, SimpleReg.getWinAwsInstallPath());
        }

        [Fact]
        public void SetAwsConnectRunWritesRunValue()
        {
            SimpleReg.setAwsConnectRun("/opt/connect/BriveriaWSConnect.exe");
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run"))
                Assert.Equal("\"/opt/connect/BriveriaWSConnect.exe\"", key.GetValue("BriveriaWSConnect"));
        }

        [Fact]
        public void UpdateCheckComparesServerWithInstalledVersion()
        {
            Stub.UseStub();
            DownloadInfo di = UpdateHelper.getDownloadInfo();
            Assert.Equal("3.2.1", di.v);
            using (RegistryKey key = Stub.AwsKey())
                key.SetValue("Version", "3.0.0");
            Assert.True(UpdateHelper.isNeedUpdate(di));
            using (RegistryKey key = Stub.AwsKey())
                key.SetValue("Version", "3.2.1");
            Assert.False(UpdateHelper.isNeedUpdate(di));
        }

        [Fact]
        public void LocaleComesFromAcceptLanguage()
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\Internet Explorer\International"))
                key.SetValue("AcceptLanguage", "zh-TW,en-US;q=0.5");
            // Takes the first AcceptLanguage tag, with '-' turned into '_'.
            Assert.Equal("zh_TW", Localization.Locale);
        }

        [Fact]
        public void Base64RoundTripAndBadInput()
        {
            string text = "網路硬碟 WebStorage";
            Assert.Equal(text, SimpleBase64.Decode(SimpleBase64.Encode(text)));
            // Undecodable input yields an empty string rather than an exception.
            Assert.Equal("", SimpleBase64.Decode("not base64!"));
        }
    }
}
