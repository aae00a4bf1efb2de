using System.Windows.Forms;

namespace BatchSignTool
{
    /// <summary>
    /// 测试窗体: SealBox's owner when no MainForm exists. Nothing opens it, so Instance stays null.
    /// </summary>
    public class TestForm : Form
    {
        public static TestForm Instance;

        /// <summary>
        /// 清除印章
        /// </summary>
        public void ClearSealBox()
        {
            ParamInfo.selectStamp = null;
        }

        /// <summary>
        /// 印章位置 (left and bottom edge)
        /// </summary>
        public void RefreshStampLocation(int left, int bottom)
        {
            ParamInfo.X = left;
            ParamInfo.Y = bottom;
        }
    }
}
