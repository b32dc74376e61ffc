namespace RegCClient
{
    /// <summary>
    /// The old registration file format (Electronic Imaging Panel, Rev 4.1 or prior), read by XmlSerializer.
    /// </summary>
    public class Eip_Reg
    {
        public string ApplicationName;
        public string VendorName;
        public string Description;
        public Eip_RegUrls Urls;
    }

    public class Eip_RegUrls
    {
        public string ApplicationUrl;
        public string SmallIconUrl;
        public string DescriptionUrl;
        public string ToolsIconUrl;
    }
}
