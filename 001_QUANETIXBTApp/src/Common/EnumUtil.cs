using System;
using System.ComponentModel;

namespace QUANETIX.BT.Common
{
    public static class EnumUtil
    {
        /// <summary>The member's [Description]; without one, its name when nameWhenNone, else "".</summary>
        public static string GetDescription(Enum value, bool nameWhenNone)
        {
            var attribute = Attribute.GetCustomAttribute(value.GetType().GetField(value.ToString()), typeof(DescriptionAttribute)) as DescriptionAttribute;
            return attribute?.Description ?? (nameWhenNone ? value.ToString() : string.Empty);
        }
    }
}
