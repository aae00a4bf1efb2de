using System;
using System.Collections.Generic;

namespace QUANETIX.BT.Common.mobileAuth.request.axb
{
    /// <summary>Makes an 安签宝 login task for a new business id (ywUuid).</summary>
    public class CreateLoginTask : MobileRequest<response.axb.CreateLoginTaskResponse>
    {
        public CreateLoginTask() : base("AxbUrl", "createLoginTask") { }

        public string ywUuid { get; } = Guid.NewGuid().ToString("N");

        protected override object Body => new { ywUuid };
    }

    /// <summary>Asks whether the 安签宝 login task is confirmed, and for its login.</summary>
    public class QueryLoginTask : MobileRequest<response.axb.QueryLoginTaskResponse>
    {
        private readonly string _qcid;

        public QueryLoginTask(string qcid) : base("AxbUrl", "queryLoginTask")
        {
            _qcid = qcid;
        }

        protected override object Body => new { id = _qcid };
    }

    /// <summary>The seals and the signing certificate of the 安签宝 login with that token (of the seal type asked).</summary>
    public class QueryImgCert : MobileRequest<response.axb.QueryImgCertResponse>
    {
        private readonly string _token;
        private readonly string _type;

        public QueryImgCert(string token, string type) : base("AxbUrl", "queryImgCert")
        {
            _token = token;
            _type = type;
        }

        protected override object Body => new { token = _token, type = _type };
    }

    /// <summary>Makes an 安签宝 task in which the phone signs oriData for the login's business (ywUuid).</summary>
    public class CreateSignQrcodeTask : MobileRequest<response.axb.CreateSignQrcodeTaskResponse>
    {
        private readonly string _token;
        private readonly string _ywUuid;
        private readonly string _oriData;

        public CreateSignQrcodeTask(string token, string ywUuid, string oriData) : base("AxbUrl", "createSignQrcodeTask")
        {
            _token = token;
            _ywUuid = ywUuid;
            _oriData = oriData;
        }

        protected override object Body => new { token = _token, ywUuid = _ywUuid, oriData = _oriData };
    }

    /// <summary>Asks for the signature of the 安签宝 signing task, once the phone confirmed it.</summary>
    public class QuerySignQrcodeTask : MobileRequest<response.axb.QuerySignQrcodeTaskResponse>
    {
        private readonly string _qcid;

        public QuerySignQrcodeTask(string qcid) : base("AxbUrl", "querySignQrcodeTask")
        {
            _qcid = qcid;
        }

        protected override object Body => new { qcid = _qcid };
    }
}

namespace QUANETIX.BT.Common.mobileAuth.request
{
    /// <summary>Makes a task in which the phone of the service (its App.config key) encrypts the texts to its account.</summary>
    public class CreateEncryptTask : MobileRequest<response.CreateEncryptTaskResponse>
    {
        private readonly List<string> _data;

        public CreateEncryptTask(string serviceKey, List<string> data) : base(serviceKey, "createEncryptTask")
        {
            _data = data;
        }

        protected override object Body => new { data = _data };
    }

    /// <summary>Asks for the texts the phone encrypted, once it confirmed the task.</summary>
    public class QueryEncryptTask : MobileRequest<response.QueryEncryptTaskResponse>
    {
        private readonly string _id;

        public QueryEncryptTask(string serviceKey, string id) : base(serviceKey, "queryEncryptTask")
        {
            _id = id;
        }

        protected override object Body => new { id = _id };
    }
}

namespace QUANETIX.BT.Common.mobileAuth.request.eqianbao
{
    /// <summary>Makes an e签盾 login task of the login type with the application code.</summary>
    public class CreateLoginTask : MobileRequest<response.eqianbao.CreateLoginTaskResponse>
    {
        private readonly int _type;
        private readonly string _code;

        public CreateLoginTask(int type, string code) : base("EqianbaoUrl", "createLoginTask")
        {
            _type = type;
            _code = code;
        }

        protected override object Body => new { type = _type, code = _code };
    }

    /// <summary>Asks whether the e签盾 login task is confirmed, and for its login.</summary>
    public class QueryLoginTask : MobileRequest<response.eqianbao.QueryLoginTaskResponse>
    {
        private readonly string _taskId;

        public QueryLoginTask(string taskId) : base("EqianbaoUrl", "queryLoginTask")
        {
            _taskId = taskId;
        }

        protected override object Body => new { id = _taskId };
    }
}

namespace QUANETIX.BT.Common.mobileAuth.request.sasd
{
    /// <summary>Makes a 数信签 login task.</summary>
    public class CreateLoginTask : MobileRequest<response.sasd.CreateLoginTaskResponse>
    {
        public CreateLoginTask() : base("SasdUrl", "createLoginTask") { }

        protected override object Body => new { };
    }

    /// <summary>Asks for the 数信签 task's state, and its login once approved.</summary>
    public class QueryTask : MobileRequest<response.sasd.QueryTaskResponse>
    {
        private readonly string _taskId;

        public QueryTask(string taskId) : base("SasdUrl", "queryLoginTask")
        {
            _taskId = taskId;
        }

        protected override object Body => new { id = _taskId };
    }
}
