namespace QUANETIX.BT.Common.mobileAuth.response
{
    /// <summary>A phone sign-in service's answer: success, its message, and its result.</summary>
    public class BaseResponse<T>
    {
        public bool success { get; set; }
        public string message { get; set; }
        public T result { get; set; }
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
