using System;
using System.IO;
using System.Net;
using System.Xml;
using BRIVERIA.Cloud.Utilities;
using BRIVERIA.Cloud.Entity;


namespace BRIVERIA.Cloud.Helper
{
    public class HttpHelper
    {
        private const string DL_SVR = "http://content.cloudfiles.example/downloads/";
        private const string SYNC_WIN = "BRIVERIAWebStorageSyncWin.xml";
        private const string SYNC_MAC = "BRIVERIAWebStorageOSX.xml";
        private const string AWS_WIN = "BRIVERIAWebStorage3.xml";

        public bool isAbort = false;

        public event EventHandler ProgressChanged;
        public event EventHandler DownloadCompleted;

        public long fileSize = 0;

        public static long totalSize = 0;
        public static long processedSize = 0;
        public static string downloadingStr = "";

        public long downloadFile(String remoteurl, String localFilename)
        {
            long readBytes = 0;
            fileSize = 0;

            long iExistLen = 0;

            Stream sockStream = null;
            FileStream fStream = null;
            WebResponse webRes = null;
            try
            {

                HttpWebRequest webReq = (HttpWebRequest)WebRequest.Create(remoteurl);
                if (webReq != null)
                {
                    webReq.Proxy = getProxy();
                    webReq.UserAgent = "Mozilla 5.0";

                    //向服务器请求,获得服务器的回应数据流
                    webRes = webReq.GetResponse();

                    try
                    {
                        fileSize = Convert.ToInt64(webRes.Headers.Get("Content-Length"));
                    }
                    catch { }

                    if (webRes != null)
                    {
                        sockStream = webRes.GetResponseStream();
                        sockStream.ReadTimeout = 10000;

                        //创建本地文件写入流
                        if (iExistLen == 0)
                            fStream = File.Create(localFilename);
                        else
                            fStream = new FileStream(localFilename, FileMode.Append);


                        const int ReadLengthFromRemote = 1024;

                        byte[] ReadBuffer = new byte[ReadLengthFromRemote];
                        int lengthOfRead = 0;
                        do
                        {
                            lengthOfRead = sockStream.Read(ReadBuffer, 0, ReadBuffer.Length);
                            fStream.Write(ReadBuffer, 0, lengthOfRead);
                            readBytes += lengthOfRead;

                            ProgressChanged.Invoke(this, new ProgressEventArgs(readBytes));

                        } while (lengthOfRead > 0 && !isAbort);

                        if (lengthOfRead == 0)
                        {
                            fStream.Close();
                            DownloadCompleted.Invoke(this, new ProgressEventArgs(""));
                        }
                        else
                        {
                            throw new Exception("User Canceled!!");
                        }
                    }
                }

                if (webRes != null)
                    webRes.Close();
                if (sockStream != null)
                    sockStream.Close();
                if (fStream != null)
                    fStream.Close();

                return readBytes;
            }
            catch (WebException wextex)
            {
                Log.Debug("ERROR", "downloadFileFromWeb web error, message = " + wextex.Message + ", stack trace = " + wextex.StackTrace);
                DownloadCompleted.Invoke(this, new ProgressEventArgs(wextex.Message));
                return -888;
            }
            catch (Exception ex)
            {
                Log.Debug("ERROR", "downloadFileFromWeb error, message = " + ex.Message + ", stack trace = " + ex.StackTrace);
                DownloadCompleted.Invoke(this, new ProgressEventArgs(ex.Message));
            }
            finally
            {
                if (webRes != null)
                    webRes.Close();
                if (sockStream != null)
                    sockStream.Close();
                if (fStream != null)
                    fStream.Close();
            }

            return -999;
        }

        public static long DownloadFileSizeFromWeb(String remoteurl)
        {
            long fileSize = 0;

            Stream sockStream = null;
            FileStream fStream = null;
            WebResponse webRes = null;
            try
            {
                HttpWebRequest webReq = (HttpWebRequest)WebRequest.Create(remoteurl);
                if (webReq != null)
                {
                    webReq.Proxy = getProxy();
                    webReq.UserAgent = "Mozilla 5.0";

                    //向服务器请求,获得服务器的回应数据流
                    webRes = webReq.GetResponse();

                    try
                    {
                        fileSize = System.Convert.ToInt64(webRes.Headers.Get("Content-Length"));
                    }
                    catch {                        
                    }

                }

                if (webRes != null)
                    webRes.Close();
                if (sockStream != null)
                    sockStream.Close();
                if (fStream != null)
                    fStream.Close();

                return fileSize;
            }
            catch (WebException wextex)
            {
                Log.Debug("ERROR", "downloadFileSizeFromWeb web error :" + remoteurl + ", message = " + wextex.Message + ", stack trace = " + wextex.StackTrace);
                return -888;
            }
            catch (Exception ex)
            {
                Log.Debug("ERROR", "downloadFileSizeFromWeb error : " + remoteurl + ", message = " + ex.Message + ", stack trace = " + ex.StackTrace);
            }
            finally
            {
                if (webRes != null)
                    webRes.Close();
                if (sockStream != null)
                    sockStream.Close();
                if (fStream != null)
                    fStream.Close();
            }

            return -999;
        }




        public static DownloadInfo getLatestDownloadInfo(DownloadInfo.clientType ct)
        {
            string url = null;

            switch (ct)
            {
                case DownloadInfo.clientType.CT_SYNC_WIN:
                    url = DL_SVR + SYNC_WIN;
                    break;
                case DownloadInfo.clientType.CT_SYNC_MAC:
                    url = DL_SVR + SYNC_MAC;
                    break;
                case DownloadInfo.clientType.CT_AWS_WIN:
                    url = DL_SVR + AWS_WIN;
                    break;
            }

            DownloadInfo downloadInfo = null;

            if (url != null)
            {
                try
                {
                    downloadInfo = getDownloadInfo(url);
                }
                catch
                {
                }
            }

            return downloadInfo;

        }

        private static WebProxy getProxy()
        {
            string proxy_str = SimpleReg.getHttpProxy();

            if (proxy_str != null)
            {
                ServicePointManager.Expect100Continue = false;
                WebProxy proxy = new WebProxy(proxy_str);
                proxy.Credentials = CredentialCache.DefaultNetworkCredentials;
                return proxy;
            }
            return null;

        }

        private static DownloadInfo getDownloadInfo(string url)
        {
            string xmlText = "";

            DownloadInfo downloadInfo = new DownloadInfo();

            using (XmlTextReader textReader = new XmlTextReader(url))
            {
                textReader.DtdProcessing = DtdProcessing.Ignore;

                while (textReader.Read())
                {
                    switch (textReader.NodeType)
                    {
                        case XmlNodeType.Element: // The node is an element
                            Console.Write("<" + textReader.Name);
                            Console.WriteLine(">");
                            break;

                        case XmlNodeType.Text: // The node is text

                            xmlText = textReader.Value;
                            break;

                        case XmlNodeType.EndElement: // The node is an end element

                            switch (textReader.Name)
                            {
                                case "v":
                                    downloadInfo.v = xmlText;
                                    break;
                                case "n":
                                    downloadInfo.n = xmlText;
                                    break;
                                case "d":
                                    downloadInfo.d = xmlText;
                                    break;
                            }

                            break;

                        case XmlNodeType.Attribute: // The node is an attribute
                            break;
                    }
                }
            }

            return downloadInfo;
        }
    }

    public class ProgressEventArgs : EventArgs
    {
        public long readBytes;
        public string messgae;
        public ProgressEventArgs(long size)
        {
            this.readBytes = size;
        }

        public ProgressEventArgs(string msg)
        {
            this.messgae = msg;
        }
    }

}
