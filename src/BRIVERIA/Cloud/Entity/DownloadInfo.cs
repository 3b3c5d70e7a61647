namespace BRIVERIA.Cloud.Entity
{
    /// <summary>
    /// 伺服器上版本檔的下載資訊
    /// </summary>
    public class DownloadInfo
    {
        /// <summary>
        /// Selects whose latest-version file HttpHelper.getLatestDownloadInfo reads.
        /// </summary>
        public enum clientType { CT_SYNC_WIN, CT_SYNC_MAC, CT_AWS_WIN }

        public string v; //version
        public string n; //installer path on the download server
        public string d;
    }
}
