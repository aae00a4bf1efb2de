using Newtonsoft.Json;

namespace QUANETIX.BT.Common
{
    public static class JSONHelper
    {
        /// <summary>The object as JSON, its members under their own names; null members are left out.</summary>
        public static string EntityToJSON(object obj) => JsonConvert.SerializeObject(obj, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
    }
}
