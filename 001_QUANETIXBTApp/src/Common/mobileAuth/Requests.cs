using System;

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
        private readonly string _obvavanUuid;

        public QueryTask(string obvavanUuid) : base("SasdUrl", "queryLoginTask")
        {
            _obvavanUuid = obvavanUuid;
        }

        protected override object Body => new { id = _obvavanUuid };
    }
}
