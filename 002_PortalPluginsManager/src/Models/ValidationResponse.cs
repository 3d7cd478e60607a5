/*
 * Validation result shapes, serialized to JSON by JavaScriptSerializer. validateResponse carries
 * one plugin's status; validateAllResponse groups several under one enrollType.
 */
namespace PortalPluginsManager.Models
{
    public class validateResponse
    {
        public string enrollType;         //Modalidad de enrolamiento
        public string validatePlugin;
        public string version;
    }

    public class validateAllResponse
    {
        public string enrollType;         //Modalidad de enrolamiento
        public validateResponse[] validatedPlugins;
        public string version;
    }
}
