using System;
using System.IO;
using System.Net;
using QUANETIX.UI;

namespace QUANETIX.BT.Common
{
    public static class CommonBusiness
    {
        /// <summary>
        /// Asks the address under UpdateUrl in the program's App.config for the newest version
        /// (its answer is the version as text) and tells whether it is newer than this build.
        /// No answer, or an unreadable one, means no update. With showTip a tip says when the
        /// program is up to date.
        /// </summary>
        public static bool IsUpdate(bool showTip)
        {
            bool newer = false;
            try
            {
                string url = Util.GetAppSettingsValueByKey("UpdateUrl");
                var request = WebRequest.Create(url);
                request.Timeout = 3000;
                using (var response = request.GetResponse())
                using (var reader = new StreamReader(response.GetResponseStream()))
                    newer = Version.Parse(reader.ReadToEnd().Trim()) > typeof(CommonBusiness).Assembly.GetName().Version;
            }
            catch (Exception ex)
            {
                LogManager.Instance.Info("检测更新失败", ex.Message);
            }
            if (showTip && !newer)
                UIMessageTip.Show("已是最新版本");
            return newer;
        }
    }
}
