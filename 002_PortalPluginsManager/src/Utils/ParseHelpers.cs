using System;
using System.Web.Script.Serialization;

namespace PortalPluginsManager.Utils
{
    public static class ParseHelpers
    {
        private static JavaScriptSerializer json;

        /// <summary>
        /// The serializer is created on first use and then reused.
        /// </summary>
        private static JavaScriptSerializer JSON { get { return json ?? (json = new JavaScriptSerializer()); } }

        /// <summary>
        /// Surrounding whitespace is removed before parsing. A null input throws at Trim.
        /// </summary>
        public static T ParseSingleJSON<T>(String text) where T : class
        {
            return JSON.Deserialize<T>(text.Trim());
        }
    }
}
