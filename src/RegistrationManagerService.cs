// The client proxy of the MFD's registration SOAP web service (document/literal, SOAP 1.1),
// in the form that a web reference generates. Its XML names and namespace are the service's contract.
namespace RegCClient.RegistrationManagerService
{
    using System.Web.Services;
    using System.Web.Services.Description;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;

    [WebServiceBinding(Name = "RegistrationManagerSoap", Namespace = RegistrationManager.Namespace)]
    public partial class RegistrationManager : SoapHttpClientProtocol
    {
        /// <summary>
        /// Serves as the XML namespace of every request, response and data type here, and as the
        /// prefix of each SOAPAction, so GetInterfaceVersion is sent as
        /// urn:RegistrationManagerService/GetInterfaceVersion.
        /// </summary>
        public const string Namespace = "urn:RegistrationManagerService";

        /// <summary>
        /// Wrapped style puts the parameters as child elements of one GetInterfaceVersion element
        /// in Namespace, and reads the result from inside the response wrapper.
        /// </summary>
        [SoapDocumentMethod(Namespace + "/GetInterfaceVersion", RequestNamespace = Namespace, ResponseNamespace = Namespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("InterfaceVersion")]
        public InterfaceVersion GetInterfaceVersion()
        {
            // Invoke looks up the attributes of the method with this name and sends the array as
            // its parameters; an empty array gives an empty request element.
            object[] results = this.Invoke("GetInterfaceVersion", new object[0]);
            // The return value is the first entry of the results; a SOAP fault is thrown by Invoke
            // as SoapException before this cast is reached.
            return ((InterfaceVersion)(results[0]));
        }

        [SoapDocumentMethod(Namespace + "/PutRegistration", RequestNamespace = Namespace, ResponseNamespace = Namespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public void PutRegistration(Registration registration, string browserType)
        {
            // The array order must match the parameter list, since each object is written as the
            // parameter in the same position.
            this.Invoke("PutRegistration", new object[] { registration, browserType });
        }

        [SoapDocumentMethod(Namespace + "/GetRegistration", RequestNamespace = Namespace, ResponseNamespace = Namespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("GetRegistrationResult")]
        public GetRegistrationResponse GetRegistration(string name)
        {
            object[] results = this.Invoke("GetRegistration", new object[] { name });
            return ((GetRegistrationResponse)(results[0]));
        }

        [SoapDocumentMethod(Namespace + "/DeleteRegistration", RequestNamespace = Namespace, ResponseNamespace = Namespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public void DeleteRegistration(string name, string checksum)
        {
            this.Invoke("DeleteRegistration", new object[] { name, checksum });
        }

        /// <summary>
        /// Because XmlElement is applied to an array, each name arrives as a repeated child called
        /// element directly under the response wrapper, with no enclosing array element.
        /// </summary>
        [SoapDocumentMethod(Namespace + "/ListRegistrations", RequestNamespace = Namespace, ResponseNamespace = Namespace, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("element")]
        public ListRegistrationsResponseElement[] ListRegistrations()
        {
            object[] results = this.Invoke("ListRegistrations", new object[0]);
            return ((ListRegistrationsResponseElement[])(results[0]));
        }
    }

    [XmlType(Namespace = RegistrationManager.Namespace)]
    public partial class InterfaceVersion
    {
        public int MajorVersion;
        public int MinorVersion;
        public int Revision;
    }

    [XmlType(Namespace = RegistrationManager.Namespace)]
    public partial class Registration
    {
        public string Name;
        public string Url;
        public string VendorName;
        public string ToolsIconUrl;
        public string SmallIconUrl;
        public string DescriptionUrl;
        public string Description;
        /// <summary>
        /// Being a bool, this is always written, as true or false, even when never set.
        /// </summary>
        public bool IsDisabled;
    }

    [XmlType(Namespace = RegistrationManager.Namespace)]
    public partial class GetRegistrationResponse
    {
        /// <summary>
        /// Lowercase like the element it binds to, since XmlSerializer matches field names exactly;
        /// DeleteRegistration takes a checksum string alongside the name.
        /// </summary>
        public string checksum;
    }

    [XmlType(Namespace = RegistrationManager.Namespace)]
    public partial class ListRegistrationsResponseElement
    {
        public string name;
    }
}
