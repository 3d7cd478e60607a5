namespace PortalPluginsManager.Models
{
    /// <summary>
    /// Generic reply that carries the enroll type and the captured data.
    /// </summary>
    public class response
    {
        public string enrollType;         //Modalidad de enrolamiento
        public string enrollData;         //Información de huellas
    }
}
