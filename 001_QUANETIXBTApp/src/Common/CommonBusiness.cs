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

        /// <summary>
        /// Checks a scoring point's page range against the bid document's page count: unless it
        /// has no page index, both pages are whole numbers and 1 ≤ start ≤ end ≤ pageCount. Item2
        /// tells what is wrong.
        /// </summary>
        public static Tuple<bool, string> CheckPageIndex(bool noPageIndex, string startPage, string endPage, int pageCount)
        {
            if (noPageIndex)
                return Tuple.Create(true, string.Empty);
            if (string.IsNullOrWhiteSpace(startPage) || string.IsNullOrWhiteSpace(endPage))
                return Tuple.Create(false, "请填写起始页码和结束页码，或选择“无”");
            if (!int.TryParse(startPage, out int start) || !int.TryParse(endPage, out int end))
                return Tuple.Create(false, "页码只能是数字");
            if (start < 1 || start > end)
                return Tuple.Create(false, "起始页码不能小于1或大于结束页码");
            if (end > pageCount)
                return Tuple.Create(false, $"结束页码不能大于投标文件总页数（{pageCount}页）");
            return Tuple.Create(true, string.Empty);
        }
    }
}
