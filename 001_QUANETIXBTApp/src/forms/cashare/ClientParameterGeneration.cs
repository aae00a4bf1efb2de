/*
 * Builds the JSON request strings for the CA share client, one kind for sealing documents and one
 * for encrypting files. Each builder wraps caller data, a fixed component config and a per-call
 * callback URL into a message model, then serializes it with JSONHelper.EntityToJSON. The
 * CAShareUseScene code on the message is what tells the two request kinds apart. The parameterless
 * overload feeds a fixed sample document into the seal builder.
 */
using QUANETIX.BT.Common;

namespace QUANETIX.BT.App.forms.cashare
{
    /// <summary>
    /// Stateless: every call builds fresh objects, so calls do not affect each other.
    /// </summary>
    public static class ClientParameterGeneration
    {
        /// <summary>
        /// Builds one fixed sample Document and passes it, with a fixed callback URL, to the
        /// two-argument overload.
        /// </summary>
        public static string CAShareSignatureClientParameter()
        {
            var document = new Document()
            {
                awaitingSignatureFilePath = "D:/1.pdf",
                awaitingSignatureFileName = "1.pdf",
                signatureFileSavePath = "D://",
                signatureFileName = "2.pdf",
                awaitingSignatureFileType = "pdf"
            };
            return CAShareSignatureClientParameter(document, "http://localhost:3000");
        }

        /// <summary>
        /// CA认签
        /// </summary>
        /// <returns></returns>
        public static string CAShareSignatureClientParameter(Document document, string callbackRequestUrl)
        {
            // Only the callback URL varies per call; every other config value is fixed.
            var tradingSystemConfig = new TradingSystemConfig()
            {
                callbackRequestUrl = callbackRequestUrl
            };
            // Seal requests set the address in serviceUrl, while the encrypt builder sets
            // caShareComponentServiceUrl instead; whichever is not set stays null.
            var config = new CaShareComponentConfig()
            {
                tradingSystemCode = "TRADING_SYSTEM_CODE",
                serviceUrl = "http://203.0.113.10:8992",
                clientId = "CLIENT_ID",
                clientSecret = "CLIENT_SECRET",
                signatureSecret = "SIGNATURE_SECRET",
            };



            // The one document is wrapped in a one-element array; a null document still gives an
            // array of length one holding null.
            var keyParameter = new SignatureSealComponentConfig()
            {
                document = new Document[] { document },//用此方法只存入路径
                tradingSystemConfig = tradingSystemConfig,
                caShareComponentConfig = config
            };

            // Scene code "00" marks a seal request; the encrypt builder uses "01".
            var messageModel = new MessageModel4Seal()
            {
                CAShareUseScene = "00",//签章请求参数
                keyParameter = keyParameter
            };
            return JSONHelper.EntityToJSON(messageModel);//参数封装成json
        }


        /// <summary>
        /// CA加密
        /// </summary>
        /// <param name="encryptComponentConfig">待加密的文件、加密后压缩文件名称及保存路径</param>
        /// <param name="callbackRequestUrl">回调地址</param>
        /// <returns></returns>
        public static string CAShareEncryptedClientParameter(EncryptComponentConfig encryptComponentConfig, string callbackRequestUrl)
        {

            var tradingSystemConfig = new TradingSystemConfig()
            {
                callbackRequestUrl = callbackRequestUrl
            };
            var config = new CaShareComponentConfig()
            {
                tradingSystemCode = "TRADING_SYSTEM_CODE",
                caShareComponentServiceUrl = "http://203.0.113.10:8992", //加密无sign  认差接口
                clientId = "CLIENT_ID",
                clientSecret = "CLIENT_SECRET",
                signatureSecret = "SIGNATURE_SECRET",
            };


            // Only the three file fields are copied from the argument into a new object. The
            // caller's own caShareComponentConfig and tradingSystemConfig are dropped and replaced
            // by the ones built here, and the argument is not modified. A null argument throws
            // NullReferenceException at this step.
            var keyParameter = new EncryptComponentConfig()
            {
                awaitingEncryptionFileList = encryptComponentConfig.awaitingEncryptionFileList,
                encryptedFileZipName = encryptComponentConfig.encryptedFileZipName,
                encryptedFileExportPath = encryptComponentConfig.encryptedFileExportPath,//加密后压缩文件保存路径。

                caShareComponentConfig = config,
                tradingSystemConfig = tradingSystemConfig
            };

            var messageModel = new MessageModel4Encrypt()
            {
                CAShareUseScene = "01",
                keyParameter = keyParameter,
            };
            return JSONHelper.EntityToJSON(messageModel);
        }
    }

    /// <summary>
    /// 签章参数实体
    /// </summary>
    public class MessageModel4Seal
    {
        /// <summary>
        /// Request kind code, set to "00" or "01" by the builders.
        /// </summary>
        public string CAShareUseScene { get; set; }

        /// <summary>
        /// Payload holding the documents, callback config and component config.
        /// </summary>
        public SignatureSealComponentConfig keyParameter { get; set; }
    }

    /// <summary>
    /// 加密参数实体
    /// </summary>
    public class MessageModel4Encrypt
    {
        public string CAShareUseScene { get; set; }

        public EncryptComponentConfig keyParameter { get; set; }
    }

    /// <summary>
    /// 签章参数的key
    /// </summary>
    public class SignatureSealComponentConfig
    {
        /// <summary>
        /// An array, though the seal builder always fills exactly one element.
        /// </summary>
        public Document[] document { get; set; }

        public TradingSystemConfig tradingSystemConfig { get; set; }

        public CaShareComponentConfig caShareComponentConfig { get; set; }
    }

    /// <summary>
    /// One file to sign: where the input lives, its name and type, and where and under what name
    /// the signed output goes.
    /// </summary>
    public class Document
    {
        /// <summary>
        /// 待签名/签章文件存放路径
        /// </summary>
        public string awaitingSignatureFilePath { get; set; }

        /// <summary>
        /// 待签名/签章文件名称
        /// </summary>
        public string awaitingSignatureFileName { get; set; }

        /// <summary>
        /// 待签名文件扩展名
        /// </summary>
        public string awaitingSignatureFileType { get; set; }


        public string signatureFileSavePath { get; set; }

        public string signatureFileName { get; set; }
    }

    public class TradingSystemConfig
    {
        public string callbackRequestUrl { get; set; }
    }

    /// <summary>
    /// Shared by both request kinds; each builder fills only one of the two URL properties.
    /// </summary>
    public class CaShareComponentConfig
    {
        public string tradingSystemCode { get; set; }

        public string serviceUrl { get; set; }

        public string clientId { get; set; }

        public string clientSecret { get; set; }

        public string signatureSecret { get; set; }

        public string caShareComponentServiceUrl { get; set; }
    }

    /// <summary>
    /// Used both as the caller's input to the encrypt builder and as the payload inside
    /// MessageModel4Encrypt.
    /// </summary>
    public class EncryptComponentConfig
    {
        /// <summary>
        /// Each entry gives the path and name of one file to encrypt.
        /// </summary>
        public AwaitingEncryptionFile[] awaitingEncryptionFileList { get; set; }

        /// <summary>
        /// 加密后压缩文件的名称
        /// </summary>
        public string encryptedFileZipName { get; set; }

        /// <summary>
        /// 加密后压缩文件保存路径
        /// </summary>
        public string encryptedFileExportPath { get; set; }

        public CaShareComponentConfig caShareComponentConfig { get; set; }

        public TradingSystemConfig tradingSystemConfig { get; set; }
    }

    /// <summary>
    /// awaitingEncryptionFile
    /// </summary>
    public class AwaitingEncryptionFile
    {
        /// <summary>
        /// 待加密文件路径
        /// </summary>
        public string awaitingEncryptionFilePath { get; set; }

        /// <summary>
        /// 待加密文件名称
        /// </summary>
        public string awaitingEncryptionFileName { get; set; }
    }

}
