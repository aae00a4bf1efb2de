using System.Collections.Generic;
using System.Linq;

namespace QUANETIX.BT.Framework
{
    /// <summary>The bid file's information (TbFile.xml): one token and value a line.</summary>
    public class Signs
    {
        public List<Sign> SignList { get; set; } = new List<Sign>();

        public override string ToString() => string.Join(";", SignList.Select(s => s.Token + "=" + s.Value));
    }

    public class Sign
    {
        public string Token { get; set; }
        public string Value { get; set; }
    }
}
