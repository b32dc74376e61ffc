using System.Net;
using RegCClient.RegistrationManagerService;

namespace RegCClient
{
    /// <summary>
    /// Talks to the registration web service of the MFD at a host address (which may carry a :port).
    /// The username and password go with each request as HTTP Basic credentials.
    /// </summary>
    public class RegistrationHelper
    {
        private readonly RegistrationManager service = new RegistrationManager();

        public RegistrationHelper(string hostAddress, string username, string password, bool useSsl)
        {
            service.Url = (useSsl ? "https://" : "http://") + hostAddress + "/RegistrationManagerService";
            service.Credentials = new NetworkCredential(username, password);
            service.PreAuthenticate = true;
        }

        public InterfaceVersion GetInterfaceVersion()
        {
            return service.GetInterfaceVersion();
        }

        public void PutRegistration(RegistrationSettings settings)
        {
            service.PutRegistration(settings.RegistrationItem, settings.BrowserType);
        }

        public GetRegistrationResponse GetRegistration(string name)
        {
            return service.GetRegistration(name);
        }

        public void DeleteRegistration(string name, string checksum)
        {
            service.DeleteRegistration(name, checksum);
        }

        public ListRegistrationsResponseElement[] ListRegistrations()
        {
            return service.ListRegistrations();
        }
    }
}
