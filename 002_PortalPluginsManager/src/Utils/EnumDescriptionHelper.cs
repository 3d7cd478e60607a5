using System;
using System.ComponentModel;
using System.Linq;

namespace PortalPluginsManager.Utils
{
    public static class EnumDescriptionHelper
    {
        /// <summary>
        /// Returns the text of the member's [Description], or the member name when it has none.
        /// </summary>
        public static string GetDescriptionFromEnumValue(Enum value)
        {
            DescriptionAttribute attribute = value.GetType()
                .GetField(value.ToString())
                .GetCustomAttributes(typeof(DescriptionAttribute), false)
                .SingleOrDefault() as DescriptionAttribute;
            return attribute == null ? value.ToString() : attribute.Description;
        }
    }
}
