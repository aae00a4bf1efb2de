using System;

namespace QUANETIX.BT.Framework
{
    /// <summary>Checks a project configuration's XML text before it is kept.</summary>
    public static class XmlValidator
    {
        /// <summary>(true, "") when the text reads back as a Configuration; else false and why not.</summary>
        public static Tuple<bool, string> ValidateXml(string xml)
        {
            try
            {
                if (Common.XmlHelper.Deserialize<Configuration>(xml) is Configuration)
                    return Tuple.Create(true, string.Empty);
                return Tuple.Create(false, "配置为空");
            }
            catch (Exception ex)
            {
                return Tuple.Create(false, ex.InnerException?.Message ?? ex.Message);
            }
        }
    }
}
