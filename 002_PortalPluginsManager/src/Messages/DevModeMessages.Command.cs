using System;

namespace PortalPluginsManager.Messages
{
    public partial class DevModeMessages
    {
        /// <summary>
        /// The development-mode answer to a command. Written by the start issue.
        /// </summary>
        public static string Command(string commandEnrollType, string parsed_msg)
        {
            throw new NotImplementedException();
        }
    }
}
