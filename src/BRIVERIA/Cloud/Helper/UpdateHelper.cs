using System;
using BRIVERIA.Cloud.Entity;
using BRIVERIA.Cloud.Utilities;

namespace BRIVERIA.Cloud.Helper
{
    public static class UpdateHelper
    {
        public static DownloadInfo getDownloadInfo()
        {
            return HttpHelper.getLatestDownloadInfo(DownloadInfo.clientType.CT_AWS_WIN);
        }

        public static bool isNeedUpdate(DownloadInfo di)
        {
            // Compared as System.Version, so 3.10.0 is newer than 3.9.0. It throws when the
            // installed version is null (no registry key) or either string is malformed.
            return new Version(di.v) > new Version(SimpleReg.getWinAwsVersion());
        }
    }
}
