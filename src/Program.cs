using System;
using RegCClient.RegistrationManagerService;
using System.IO;
using System.Net;
using System.Xml;
using System.Xml.Serialization;

namespace RegCClient
{
    public class Program
    {        
        /// <summary>
        /// This the main entry point
        /// This method will check the command line parameter and then call the appropriate method.
        /// 
        /// Command line parameter
        /// RegCClient MFD Admin Password Operation {path/filename}
        /// </summary>
        /// <param name="args"></param>
        public static void Main(string[] args)
        {
            const int NUM_ARGS_MIN = 4;
            const int NUM_ARGS_ADD_DELETE = 5;
            if (ShowUsage(args))
            {
                ShowCmdLineArugments();
                return;
            }
            // At least host, user, password and operation are needed. Add and delete additionally
            // need a filename, which is checked in their cases.
            if (args.Length < NUM_ARGS_MIN)
            {
                Console.WriteLine("Error: Please supply the required command line arguments\n");
                ShowCmdLineArugments();
                return;
            }
            // Get the path to the executable
            // This path is used when loading .cs files on MFD 
            // or when reading a registration file.
            string path = System.IO.Directory.GetCurrentDirectory();

            // checking whether application is in net or on device
            if (path.IndexOf(@"\bin\Debug")>0)
            {
             // Relative filenames resolve against the current directory with "\bin\Debug" and
             // everything after it cut off, so "C:\work\RegCClient\bin\Debug" becomes
             // "C:\work\RegCClient". A match at index 0 is not counted, because IndexOf must be
             // greater than zero.
             path = path.Substring(0, path.IndexOf(@"\bin\Debug"));   
            }
         // checking whether application is in net or on device
            else if (path.IndexOf(@"\bin\Release")>0)
            {
             path = path.Substring(0, path.IndexOf(@"\bin\Release"));   
            }
            // SSLCheck refuses a certificate that this machine does not trust
            // So a self-signed certificate of the MFD must be added to the trusted ones first
            ServicePointManager.ServerCertificateValidationCallback += SSLCheck;

            RegistrationHelper regServiceClient = new RegistrationHelper(args[0], 
                                                                         args[1], 
                                                                         args[2],
                                                                         true);
            
            // Get the interface version of the MFP
            try
            {
                // The version query doubles as a reachability probe. Any exception, including a
                // refused certificate, ends the program before the operation is looked at.
                InterfaceVersion ver = regServiceClient.GetInterfaceVersion();
                Console.Write("Info: Registration Web Service Version is:" +
                                                                ver.MajorVersion + "." +
                                                                ver.MinorVersion + "." +
                                                                ver.Revision + "\n");
            }
            catch
            {
                Console.WriteLine("Error: MFD is not reachable. Check whether EIP is enabled");
                // Main is void, so returning here still gives exit code 0. Callers can only tell a
                // failure from the console text.
                Console.WriteLine("Error: Program will now exit");
                return;
            }

             RegistrationSettings Settings = new RegistrationSettings();
             
             string RegistrationFile = "";
             // The filename is resolved whenever a fifth argument exists, even for list, where it
             // is then ignored.
             if (args.Length >= NUM_ARGS_ADD_DELETE)
             {
                 // A path counts as absolute when its second character is ':' (such as
                 // "C:\regs\app.xml") or it starts with a backslash (such as
                 // "\\server\share\app.xml"). The length checks keep the index reads in range for
                 // one-character or empty arguments. Forward-slash paths are treated as relative.
                 if ((args[4].Length > 1 && args[4][1] == ':') || (args[4].Length > 0 && args[4][0] == '\\'))
                 {
                     RegistrationFile = args[4];        //Use absolute path
                 }
                 else
                 {
                     RegistrationFile = path + "\\" + args[4];  //Assume path relative to .exe folder
                 }
             }
            
            // The operation name is compared in lower case, so "ADD" and "Add" also work.
            switch (args[3].ToLower())
            {
                case "add":
                    if (args.Length < NUM_ARGS_ADD_DELETE)
                    {
                        Console.WriteLine("Info: Please supply a filename for an add operation");
                        return;
                    }

                    // The file content is parsed before PutRegistration is called. A parse failure
                    // is reported as a read error and nothing is sent.
                    if(File.Exists(RegistrationFile))
                    {
                        try
                        {
                            ReadRegistrationFile(getFile(RegistrationFile), out Settings);
                            
                                try
                                {
                                    regServiceClient.PutRegistration(Settings);
                           
                                  
                                }
                                catch (Exception ex)
                                {
                                    Console.Write("Error: Add registration failed, the exception is: \n" + ex.Message);
                                } 
                        }
                        catch (Exception ex)
                        {
                            Console.Write("Error: Read Registration  String Failed, the exception is: \n" + ex.Message);
                        }
                    }
                    else
                    {
                        Console.WriteLine("Info: File " + RegistrationFile + " Not Found!");
                        return;
                    }
                    break;

                case "delete":
                    if (args.Length < NUM_ARGS_ADD_DELETE)
                    {
                        Console.WriteLine("Info: Please supply a filename for a delete operation");
                        return;
                    }

                    // Unlike add, delete does not check File.Exists. A missing file makes getFile
                    // throw, and that is reported by the outer catch as a failed read.
                    try
                    {
                        ReadRegistrationFile(getFile(RegistrationFile), out Settings);
                        GetRegistrationResponse regResponse;
                       
                        try
                        {
                            // The checksum returned for the registration is passed to
                            // DeleteRegistration, so the lookup must come first. Only Name is
                            // taken from the file. If the file could not be parsed at all,
                            // Settings is null and the NullReferenceException is reported as a
                            // failed get.
                            regResponse = regServiceClient.GetRegistration(Settings.RegistrationItem.Name);
                            // delete registration
                            try
                            {
                                regServiceClient.DeleteRegistration(Settings.RegistrationItem.Name, regResponse.checksum);
                              
                            }
                            catch (Exception ex)
                            {
                                Console.Write("Error: Delete Registration Failed, the exception is: \n" + ex.Message);
                            }
                         }
                        catch (Exception ex)
                        {
                            Console.Write("Error: Get Registration Failed, the exception is: \n" + ex.Message);
                        }
                    }
                    catch (Exception ex)
                    {
                        Console.Write("Error: Read Registration  String Failed, the exception is: \n" + ex.Message);
                    }
                    break;
                case "list":
                    try
                    {
                        ListRegistrationsResponseElement[] items = regServiceClient.ListRegistrations();                            
                        Console.WriteLine("-----------------------------------");
                        Console.WriteLine("The following are the Registered applications");
                        if (items == null)
                        {
                            // Throwing here routes a null list into the same error output as a
                            // failed call. An empty array prints only the header.
                            throw new Exception("Error: Null registration list returned!");
                        }
                        foreach (ListRegistrationsResponseElement item in items)
                        {
                            Console.WriteLine(item.name);
                        }
                    }
                    catch (Exception ex)
                    {
                        Console.Write("Error: List Registration Failed, the exception is: \n" + ex.Message);
                    }
                    break;

                // An unknown operation is only reported after the device has already been
                // contacted by the version query.
                default:
                    Console.WriteLine("Warning: Operation is not successful. \n" +
                                              "Please ensure only add, delete, or list are used.");
                    break;
            }      
        }
        /// <summary>
        /// This method will read the registration file.
        /// It will first attempt to read a 'Device Application Settings (Rev 4.2)' registration file.
        /// If the registration file is formatted for the 'Electronic Imaging Panel (Rev 4.1 or prior)' it will read that format.
        /// </summary>
        /// <param name="RegistrationData"></param>
        /// <param name="Settings"></param>
        private static void ReadRegistrationFile(string RegistrationData, out RegistrationSettings Settings)
        {
            Settings = null;
            // see whether this is the old registration file format
            bool IsSuccessful = ReadOldRegistration(RegistrationData, ref Settings);
            // The old format is tried first. A file in the current format fails the Eip_Reg
            // deserialization and falls through to the element-by-element reader. If both readers
            // fail, Settings stays null.
            if (IsSuccessful == false)
            {  // This is a not an old format. Continue reading it as the CURRENT REGISTRATION FILE FORMAT
                ReadCurrentRegistration(RegistrationData, ref Settings);  
            }  

        }
        /// <summary>
        ///  This method will read the registration file of the CURRENT registration file format (device application settings (rev 4.2) )
        /// </summary> 
        /// <param name="RegistrationData"></param>
        /// <param name="Settings"></param>
        private static void ReadCurrentRegistration(string RegistrationData, ref RegistrationSettings Settings)
        {
            XmlDocument xmlDoc = new XmlDocument();
            try
            {
                xmlDoc.LoadXml(RegistrationData);
                Settings = new RegistrationSettings();

                XmlNodeList nodeList = xmlDoc.GetElementsByTagName("Registration");
                if (nodeList != null)
                {
                    // Only the first Registration element is read. Its children are matched by
                    // exact, case-sensitive name, unknown children are skipped, and a repeated
                    // child overwrites the earlier value. With no Registration element,
                    // nodeList[0] is null and the loop throws. The catch then leaves Settings as
                    // the empty object created above.
                    foreach (XmlNode node in nodeList[0])
                    {
                        if (node.Name == "Name")
                        {
                            Settings.RegistrationItem.Name = node.InnerText;
                        }
                        else if (node.Name == "Url")
                        {
                            Settings.RegistrationItem.Url = node.InnerText;
                        }
                        else if (node.Name == "VendorName")
                        {
                            Settings.RegistrationItem.VendorName = node.InnerText;
                        }
                        else if (node.Name == "ToolsIconUrl")
                        {
                            Settings.RegistrationItem.ToolsIconUrl = node.InnerText;
                        }
                        else if (node.Name == "SmallIconUrl")
                        {
                            Settings.RegistrationItem.SmallIconUrl = node.InnerText;
                        }
                        else if (node.Name == "DescriptionUrl")
                        {
                            Settings.RegistrationItem.DescriptionUrl = node.InnerText;
                        }
                        else if (node.Name == "Description")
                        {
                            Settings.RegistrationItem.Description = node.InnerText;
                        }
                    }
                }


                // Read the Browser Type. 
                // The Browser Type section is identified independently of the rest of the Registration
                // because in the future other settings may be added and will need to be read too.
                {
                    // BrowserType is searched across the whole document, not only under
                    // Registration, and the first match wins. It is read after the Registration
                    // fields, so when it is absent the throw lands in the catch with those fields
                    // already kept.
                    XmlNodeList nodeListBrowserType = xmlDoc.GetElementsByTagName("BrowserType");
                    if (nodeListBrowserType != null)
                    {                                               
                        Settings.BrowserType = nodeListBrowserType[0].InnerText; 
                    }
                }

            }
            catch
            {
                // The file is not suppose to have the current registration format.
            }
        }
        /// <summary>
        /// This method will read the registration file of the OLD registration file format (Electronic Imaging Panel (Rev 4.1 or prior))
        /// </summary>
        /// <param name="RegistrationData"></param>
        /// <returns></returns>
        private static bool ReadOldRegistration(string RegistrationData, ref RegistrationSettings Settings)
        {

            bool IsSuccessful = false;
            Eip_Reg regFile = null;

            try
            {
                XmlSerializer ser = new XmlSerializer(typeof(Eip_Reg));

                // deserialize the Eip_Reg structure & store the structure
                TextReader reader = new StringReader(RegistrationData);
                regFile = (Eip_Reg)ser.Deserialize(reader);
                IsSuccessful = true;

                // fill out the RegistrationItem struct
                Settings = new RegistrationSettings();

                Settings.RegistrationItem.Name = regFile.ApplicationName;
                Settings.RegistrationItem.Url = regFile.Urls.ApplicationUrl;
                // The old format has no disabled flag, so it is always registered as enabled. The
                // current-format reader never sets IsDisabled.
                Settings.RegistrationItem.IsDisabled = false;
                Settings.RegistrationItem.VendorName = regFile.VendorName;
                Settings.RegistrationItem.SmallIconUrl = regFile.Urls.SmallIconUrl;
                Settings.RegistrationItem.DescriptionUrl = regFile.Urls.DescriptionUrl;
                Settings.RegistrationItem.ToolsIconUrl = regFile.Urls.ToolsIconUrl;
                Settings.RegistrationItem.Description = regFile.Description;
            }
            catch
            {}

            return IsSuccessful;
             
        }        
        /// <summary>
        /// This function will read the content of a file
        /// </summary>
        /// <param name="filename">filename</param>
        /// <returns>file content</returns>
        public static string getFile(string filename)
        {
            try
            {

                string output = "";
                // With this constructor StreamReader still honours a byte order mark. A file
                // without one is decoded with the system default code page.
                StreamReader file = new StreamReader(filename, System.Text.Encoding.Default);
                if (file != null)
                {
                    output = file.ReadToEnd();
                    file.Close();
                }
                return output;
            }
            catch (Exception)
            {
                // any problem reading the file
                // is passed on to the caller
                throw;
            }

        }


        /// <summary>
        /// Returns true for an empty argument list as well as for a help switch. The switches are
        /// matched exactly, so "-H" or "/h" are not recognized.
        /// </summary>
        public static bool ShowUsage(string[] args)
        {
            if (args.Length != 0)
            {           
                //command-line switch to show how to use RegC
                if(!(args.Length > 0 && (
                    args[0] == "/?" || 
                    args[0] == "-?" || 
                    args[0] == "/help" || 
                    args[0] == "-help" ||
                    args[0] == "-h" ||
                    args[0] == "-Help" ||
                    args[0] == "/Help")))
                {
                    return false;
                }
            }
            return true;
        }


        /// <summary>
        /// Show all command line arguments
        /// </summary>

        public static void ShowCmdLineArugments()
        {
            string usage = "Usage:";
            string commandline = "RegCClient Host-Address Username Password Operation {path/filename}";
            string options = "Options:";
            string hostname = "Host-Address";
            string hostnameDesc = "hostname or IP address";
            string operation = "Operation";
            string operationDesc = "type of operation like:";
            string operationExampleAdd = "add";
            string operationExampleDelete = "delete";
            string operationExampleList = "list";
           
            string pathFilename = "path/filename";
            string pathFilename2 = "required for add, delete operation.";
            string pathFilenameDescAdd = "for add  - XML registration file path / filename";
            string pathFilenameDescDelete = "for delete  - file to be deleted";          

            Console.WriteLine("\n{0} \t {1} \n", usage, commandline);
            Console.WriteLine(options); 
            Console.WriteLine("\t{0} \t  {1}", hostname , hostnameDesc);
            Console.WriteLine("\t{0}\t  {1}", operation, operationDesc);
            Console.WriteLine("\t\t \t    {0}", operationExampleAdd);
            Console.WriteLine("\t\t \t    {0}", operationExampleDelete); 
            Console.WriteLine("\t\t \t    {0}", operationExampleList); 
            Console.WriteLine("\t{0}\t  {1}", pathFilename, pathFilename2);
            Console.WriteLine("\t\t \t  {0}", pathFilenameDescAdd);
            Console.WriteLine("\t\t \t  {0}", pathFilenameDescDelete);  
        }

        /// <summary>
        /// This method will check for untrusted certificates.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="certificate"></param>
        /// <param name="chain"></param>
        /// <param name="sslPolicyErrors"></param>
        /// <returns></returns>
        private static bool SSLCheck(object sender,
                                     System.Security.Cryptography.X509Certificates.X509Certificate certificate,
                                     System.Security.Cryptography.X509Certificates.X509Chain chain,
                                     System.Net.Security.SslPolicyErrors sslPolicyErrors)
        {
             
            // The target is a device with a self-signed certificate: that certificate must be
            // added to this machine's trusted ones, and any certificate problem refuses the
            // connection, so that no other host is sent the credentials.

            //Refuse the self cert problem
            if ((sslPolicyErrors & System.Net.Security.SslPolicyErrors.RemoteCertificateChainErrors) == System.Net.Security.SslPolicyErrors.RemoteCertificateChainErrors)
            {
                // return false will refuse an untrusted (e.g. self-signed) certificate
                Console.WriteLine("Info: Untrusted Certificate Authority refused\n");
                Console.WriteLine("Un-trusted Certificate Authority refused\n");
                return false;
            }
            else if ((sslPolicyErrors & System.Net.Security.SslPolicyErrors.RemoteCertificateNameMismatch) == System.Net.Security.SslPolicyErrors.RemoteCertificateNameMismatch)
            {
                // return false will refuse Name errors with certificate
                Console.WriteLine("Info: Certificate Name error refused\n");
                return false;
            }
            else if ((sslPolicyErrors & System.Net.Security.SslPolicyErrors.RemoteCertificateNotAvailable) == System.Net.Security.SslPolicyErrors.RemoteCertificateNotAvailable)
            {
                // return false will refuse a not available certificate         
                Console.WriteLine("Info: Expired Certificate refused\n");
                return false;
            }

            return true;
        }

       
    }
}
