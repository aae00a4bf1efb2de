using QUANETIX.BT.Common;
using System.Windows.Forms;
using QUANETIX.BT.Framework;
using QUANETIX.UI;
using QUANETIX.BT.App.forms.cashare;

namespace QUANETIX.BT.App.ExpandablePanel
{
    #region 委托事件

    /// <summary>
    /// 事件类型
    /// </summary>
    public enum EventTypeEnum
    {
        /// <summary>
        /// 预览
        /// </summary>
        Preview,

        /// <summary>
        /// 单个保存
        /// </summary>
        Save,
        /// <summary>
        /// 选中框选中改变事件
        /// </summary>
        PageIndexCheckedChanged,

        /// <summary>
        /// 文本框改变事件
        /// </summary>
        PageTextChanged
    }

    #endregion
}
