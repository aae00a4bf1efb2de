using System.Collections.Generic;

namespace QUANETIX.BT.Common.mobileAuth.response
{
    /// <summary>A phone service's answer: success, its message, and its result.</summary>
    public class BaseResponse<T>
    {
        public bool success { get; set; }
        public string message { get; set; }
        public T result { get; set; }
    }

    public class CreateEncryptTaskResponse : BaseResponse<model.EncryptTaskData> { }

    public class QueryEncryptTaskResponse : BaseResponse<EncryptResult> { }

    /// <summary>What the phone encrypted: the texts (SM2, Base64) and the certificate they are encrypted to.</summary>
    public class EncryptResult
    {
        public List<string> cipher { get; set; }
        public string encCert { get; set; }
    }
}

namespace QUANETIX.BT.Common.mobileAuth.model
{
    /// <summary>An e签盾 login task: its QR code (data URI), scan mode and id.</summary>
    public class TaskData
    {
        public string base64 { get; set; }
        public string scanMode { get; set; }
        public string taskId { get; set; }
    }

    /// <summary>An 安签宝 login task: its QR code (data URI), scan mode and id.</summary>
    public class CreateLoginData
    {
        public string image { get; set; }
        public string scanMode { get; set; }
        public string qcid { get; set; }
    }

    /// <summary>A phone encryption task: its QR code (data URI), scan mode and id.</summary>
    public class EncryptTaskData
    {
        public string id { get; set; }
        public string image { get; set; }
        public string scanMode { get; set; }
    }

    /// <summary>A 数信签 login task: its QR code (data URI), scan mode and id.</summary>
    public class TaskData4Sasd
    {
        public string base64 { get; set; }
        public string scanMode { get; set; }
        public string obvavanUuid { get; set; }
    }
}

namespace QUANETIX.BT.Common.mobileAuth.response.axb
{
    public class CreateLoginTaskResponse : BaseResponse<model.CreateLoginData> { }

    public class QueryLoginTaskResponse : BaseResponse<QueryLoginData> { }

    public class QueryImgCertResponse : BaseResponse<QueryImgCertData> { }

    /// <summary>An 安签宝 login's seals and signing certificate (Base64).</summary>
    public class QueryImgCertData
    {
        public List<Seal> seals { get; set; }
        public string signCert { get; set; }
    }

    /// <summary>A seal: its name and image (its format and Base64 data).</summary>
    public class Seal
    {
        public string sealName { get; set; }
        public string imgFormat { get; set; }
        public string sealData { get; set; }
    }

    public class CreateSignQrcodeTaskResponse : BaseResponse<CreateSignQrcodeData> { }

    /// <summary>An 安签宝 signing task: its QR code (data URI), scan mode and id; signb when it is signed without a scan.</summary>
    public class CreateSignQrcodeData
    {
        public bool signb { get; set; }
        public string qcid { get; set; }
        public string image { get; set; }
        public string scanMode { get; set; }
    }

    public class QuerySignQrcodeTaskResponse : BaseResponse<SignQrcodeData> { }

    /// <summary>The phone's signature (Base64) and the certificate it verifies against (Base64).</summary>
    public class SignQrcodeData
    {
        public string signCert { get; set; }
        public string signData { get; set; }
    }

    /// <summary>An 安签宝 login: the account, the company's code and name, the session token.</summary>
    public class QueryLoginData
    {
        public string ouid { get; set; }
        public string szhyh { get; set; }
        public string entName { get; set; }
        public string token { get; set; }
    }
}

namespace QUANETIX.BT.Common.mobileAuth.response.eqianbao
{
    public class CreateLoginTaskResponse : BaseResponse<model.TaskData> { }

    public class QueryLoginTaskResponse : BaseResponse<EqbLoginData> { }

    /// <summary>An e签盾 login: the company's certificate number and name, the account.</summary>
    public class EqbLoginData
    {
        public string orgCertNo { get; set; }
        public string orgName { get; set; }
        public string ouid { get; set; }
    }
}

namespace QUANETIX.BT.Common.mobileAuth.response.sasd
{
    public class CreateLoginTaskResponse : BaseResponse<model.TaskData4Sasd> { }

    public class QueryTaskResponse : BaseResponse<SasdLoginData> { }

    /// <summary>A 数信签 task's state ("2" approved) and its login: the account, the company's code and name.</summary>
    public class SasdLoginData
    {
        public string taskStatus { get; set; }
        public string accountId { get; set; }
        public string companyCode { get; set; }
        public string companyName { get; set; }
    }
}
