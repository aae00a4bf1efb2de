/*
 * Wraps the NetCACom signing service for two pipe commands: reading seal data and signing a hash.
 * Both entry points rely on the shared static ca instance, which InitYSTService creates.
 * InitYSTService checks that the driver is installed and the service is started, and shows a
 * message box and throws if not. GetYSTStamp reinitializes on every call, while GetSignValue
 * reuses an existing instance. Both turn any failure into the -101 error JSON instead of throwing.
 */
using System;
using System.Collections.Generic;
using NetCALib;
using System.Windows.Forms;

namespace USBListener
{
    class YSTSigner
    {

        static string logFile = "YST.log";
        static NetCACom ca = null;
        /// <summary>
        /// 初始化服务
        /// </summary>
        /// <returns></returns>
        static int InitYSTService()
        {
            try
            {
                string msg = "";
                //初始化
                ca = new NetCACom();

                if (!ca.IsNetCAInstall())
                {
                    msg = "粤商通驱动未安装";
                    MessageBox.Show(msg);
                    throw new Exception(msg);
                }

                if (!ca.StartYSTSerice())
                {
                    msg = "粤商通服务未启动";
                    MessageBox.Show(msg);
                    throw new Exception(msg);
                }
                return 0;
            }
            catch (Exception)
            {
                // Because ca is left null, GetSignValue's null check makes the next call attempt
                // initialization again.
                ca = null; //未就绪的服务不留用
                throw;
            }
        }

        /// <summary>
        /// 获取粤商通印章
        /// </summary>
        /// <returns></returns>
        static string GetYSTSeal()
        {
            try
            {
                // Certificates are mounted before SelectCert. The one chosen certificate is used
                // for both seal queries: STAFF fills personSeal, and the organization query fills
                // unitSeal.
                ca.MountAllYSTCerts();

                var certInstance = ca.SelectCert();
                var sealDataList = ca.GetSealData(certInstance, "STAFF");
                var unitSealDataList = ca.GetSealData(certInstance, "ORGANIZATION||ARTIFIFCIAL");
                // Binary data is returned as base64: the certificate's raw DER bytes and each
                // seal's bytes, in list order.
                string certBase64 = Convert.ToBase64String(certInstance.RawData);
                List<string> personSealList = new List<string>();
                List<string> unitSealList = new List<string>();
                foreach (var item in sealDataList)
                {
                    string personSeal = Convert.ToBase64String(item);
                    personSealList.Add(personSeal);
                }
                foreach (var item in unitSealDataList)
                {
                    string unitSeal = Convert.ToBase64String(item);
                    unitSealList.Add(unitSeal);
                }

                var o = new { code = 0, message = "success", Cert = certBase64, personSeal = personSealList, unitSeal = unitSealList };
                return HttpUtil.SerializeObject(o);
            }
            catch (Exception ex)
            {
                return HttpUtil.GetErrorString(ex);
            }
        }

        //接口：获取印章信息
        public static string GetYSTStamp()
        {
            try
            {
                InitYSTService();
                return GetYSTSeal();
            }
            catch (Exception ex)
            {
                return HttpUtil.GetErrorString(ex);
            }
        }

        /// <summary>
        /// 获取hash和证书的base64签名值
        /// </summary>
        /// <param name="hashBase64"></param>
        /// <param name="certBase64"></param>
        /// <returns></returns>
        public static string GetSignValue(string hashBase64, string certBase64)
        {
            try
            {
                // Both inputs must be valid base64; a malformed one throws FormatException, which
                // comes back as error JSON with code -101.
                byte[] hash = Convert.FromBase64String(hashBase64);
                byte[] certBytes = Convert.FromBase64String(certBase64);
                System.Security.Cryptography.X509Certificates.X509Certificate2 cert = new System.Security.Cryptography.X509Certificates.X509Certificate2(certBytes);
                if (ca == null)
                {
                    InitYSTService();
                }
                string signValueBase64 = ca.GetSignValue(cert, hash);
                // An empty signature is turned into an exception so its text is returned in the
                // error JSON.
                if (string.IsNullOrEmpty(signValueBase64))
                {
                    throw new Exception("请在手机端粤商通APP中保持连接状态，或者退出签章重新登录");
                }
                return signValueBase64;
            }
            catch (Exception ex)
            {
                return HttpUtil.GetErrorString(ex);
            }
        }
    }
}
