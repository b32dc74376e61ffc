using RegCClient.RegistrationManagerService;

namespace RegCClient
{
    /// <summary>
    /// The settings read from a registration file: the registration and the browser type it asks for.
    /// </summary>
    public class RegistrationSettings
    {
        public Registration RegistrationItem = new Registration();
        public string BrowserType;
    }
}
