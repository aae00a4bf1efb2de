/*
 * An invisible window that receives device-change messages once USBNotification has registered its
 * handle. When a device removal completes, it reapplies the key configuration for its CertType and
 * rereads the certificate list. If no certificates remain or the read failed, it clears the stamp
 * slot cache. Arrivals are ignored, and errors are swallowed.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace USBListener
{
    public partial class MessageForm : Form
    {
        public MessageForm()
        {
            InitializeComponent();
        }

        private string CertType = "";

        public MessageForm(string certType)
        {
            InitializeComponent();
            CertType = certType;
        }

        //当USB设备插入时发出WM_DEVICECHANGE消息，并在WParam中返回"DBT_DEVICEARRIVAL"。
        protected override void WndProc(ref Message m)
        {
            try
            {
                if (m.Msg == USBNotification.WM_DEVICECHANGE)
                {

                    // WParam is an UInt32
                    UInt32 eventType = (UInt32)m.WParam.ToInt32();

                    switch (eventType)
                    {
                        case USBNotification.DBT_DEVICEARRIVAL:
                            break;
                        case USBNotification.DBT_DEVICEREMOVECOMPLETE:
                            // This return skips base.WndProc, so for CSPCert the removal message
                            // never reaches the default procedure.
                            if (CertType == "CSPCert") return;

                            // With the parameterless constructor CertType is empty, so
                            // SetUKeyConfig falls to its default branch and sends the bit-21 flag.
                            HttpUtil.SetUKeyConfig(CertType);
                            //读取证书列表
                            List<string> certList = HttpUtil.GetUserCertList();
                            if (certList == null || certList.Count == 0)
                            {
                                //清除盖章卡槽
                                HttpUtil.ClearStamp();
                            }
                            break;
                    }
                }
            }
            catch
            {
            }


            // Reached for every message except the CSPCert removal case above, including when
            // handling threw.
            base.WndProc(ref m);
        }
    }
}
