/*
 * Keeps the connection settings for a tabular-data upload service, saves and loads them as XML
 * encrypted with Windows DPAPI, and builds the clients that talk to the service. Url must be set
 * before anything that reads it, because the binding, the endpoint addresses, Dns and the login
 * client all derive from it. LoginUserPassword posts credentials through an HttpClient whose
 * cookies go into the container held by CookieManagerMessageInspector.Instance. The lazily built
 * SOAP client points that same inspector at Url, so login cookies are kept where the inspector
 * looks them up. Dispose closes the SOAP client.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.ServiceModel;
using System.Xml.Serialization;
using System.Net.Http;
using System.Net;
using Newtonsoft.Json;
using System.Net.Http.Headers;

namespace BrareRex
{
    public class ConnectionConfiguration : IDisposable
    {
        #region Fields
        /// <summary>
        /// 128 * 1024 * 1024 = 134,217,728 bytes; it is copied into the binding's
        /// MaxReceivedMessageSize, the largest SOAP reply accepted.
        /// </summary>
        private const long DEFAULT_MAX_RECEIVED_MESSAGE_SIZE = 128 * 1024 * 1024;
        /// <summary>
        /// In seconds; the binding turns it into a SendTimeout of three minutes.
        /// </summary>
        private const int DEFAULT_REQUEST_TIMEOUT = 180;

        private long maxReceivedMessageSize = DEFAULT_MAX_RECEIVED_MESSAGE_SIZE;
        private int requestTimeout = DEFAULT_REQUEST_TIMEOUT;
        private string password;
        private string url;
        private string username;
        private BasicHttpBinding basicHttpBinding;
        private CookieManagerEndpointBehavior cookieManagerEndpointBehavior;
        /// <summary>
        /// Created on the first read of TabularDataServiceClient and reused until Dispose closes
        /// it.
        /// </summary>
        private TabularDataServiceSoapClient tabularDataServiceClient;
        #endregion


        /// <summary>
        /// XmlSerializer needs a public parameterless constructor to create the instance in
        /// Deserialize; fields keep their initializer values unless the XML sets them.
        /// </summary>
        public ConnectionConfiguration()
        { }

        #region Private Methods

        /// <summary>
        /// Copies the string's UTF-16 code units byte for byte, two bytes per char in the machine's
        /// byte order, with no encoding step; GetString is the exact inverse, so Serialize and
        /// Deserialize must both use this pair.
        /// </summary>
        private static byte[] GetBytes(string str)
        {
            byte[] bytes = new byte[str.Length * sizeof(char)];
            System.Buffer.BlockCopy(str.ToCharArray(), 0, bytes, 0, bytes.Length);
            return bytes;
        }

        private static string GetString(byte[] bytes)
        {
            char[] chars = new char[bytes.Length / sizeof(char)];
            System.Buffer.BlockCopy(bytes, 0, chars, 0, bytes.Length);
            return new string(chars);
        }

        /// <summary>
        /// Null means ProtectedData adds no extra entropy, so decrypting needs only the same
        /// machine.
        /// </summary>
        private static byte[] OptionalEntropy
        {
            get { return null; }
        }

        #endregion


        /// <summary>
        /// XmlSerializer writes the public read/write properties (size, timeout, password, URL and
        /// user name); Dns is ignored and the get-only client is skipped. The XML is then encrypted
        /// for the local machine and written as raw bytes, so the file cannot be decrypted on
        /// another machine. Reading Url here stores its trailing slash in the saved value.
        /// </summary>
        public void Serialize(FileInfo configFile)
        {
            var serializer = new XmlSerializer(this.GetType());
            StringBuilder configContents = new StringBuilder();
            using (var stringWriter = new StringWriter(configContents))
            {
                serializer.Serialize(stringWriter, this);
            }
            byte[] encryptedContents = ProtectedData.Protect(GetBytes(configContents.ToString()), OptionalEntropy, DataProtectionScope.LocalMachine);
            // FileMode.Create replaces any existing file, so earlier settings are overwritten, not
            // appended to.
            using (FileStream fileStream = configFile.Open(FileMode.Create))
            {
                fileStream.Write(encryptedContents, 0, encryptedContents.Length);
            }
        }

        /// <summary>
        /// Reverses Serialize: reads all bytes, decrypts them with the local machine's key and
        /// parses the XML into a new instance. A missing file raises ApplicationException; a file
        /// written on another machine or altered fails in ProtectedData.Unprotect with a
        /// CryptographicException.
        /// </summary>
        public static ConnectionConfiguration Deserialize(FileInfo configFile)
        {
            if (!configFile.Exists)
            {
                throw new ApplicationException("Configuration file '" + configFile.FullName + "' not found");
            }

            // read encrypted contents from file
            byte[] encryptedContents;
            using (FileStream fileStream = configFile.OpenRead())
            {
                encryptedContents = new byte[fileStream.Length];
                fileStream.Read(encryptedContents, 0, encryptedContents.Length);
            }

            // decrypt contents
            byte[] contents = ProtectedData.Unprotect(encryptedContents, OptionalEntropy, DataProtectionScope.LocalMachine);

            // deserialize the decrypted contents
            var serializer = new XmlSerializer(typeof(ConnectionConfiguration));
            ConnectionConfiguration configuration = null;
            using (var reader = new StringReader(GetString(contents)))
            {
                // Properties absent from the XML keep the field initializer defaults, e.g.
                // RequestTimeout stays 180.
                configuration = (ConnectionConfiguration)serializer.Deserialize(reader);
            }

            return configuration;
        }


        #region Properties

        public long MaxReceivedMessageSize
        {
            get
            {
                return maxReceivedMessageSize;
            }
            set
            {
                maxReceivedMessageSize = value;
            }
        }

        public int RequestTimeout
        {
            get
            {
                return requestTimeout;
            }
            set
            {
                requestTimeout = value;
            }
        }

        public string Password
        {
            get
            {
                return password;
            }
            set
            {
                password = value;
            }
        }

        public string Url
        {
            get
            {
                if (!url.Contains("?") && !url.EndsWith("/"))
                {
                    url += "/";
                }
                return url;
            }
            set
            {
                url = value;
            }
        }

        public string Username
        {
            get
            {
                return username;
            }
            set
            {
                username = value;
            }
        }

        /// <summary>
        /// Built once from Url, MaxReceivedMessageSize and RequestTimeout, so changing those
        /// afterwards does not affect an existing binding.
        /// </summary>
        private BasicHttpBinding BasicHttpBinding
        {
            get
            {
                // Sets TLS 1.2 for the whole process through ServicePointManager, on every read,
                // before any client opens a connection.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                if (basicHttpBinding == null)
                {
                    if (Url.StartsWith("https://"))
                    {
                        basicHttpBinding = new BasicHttpBinding(BasicHttpSecurityMode.Transport);
                    }
                    else
                    {
                        basicHttpBinding = new BasicHttpBinding(BasicHttpSecurityMode.None);
                    }
                    basicHttpBinding.MaxReceivedMessageSize = this.MaxReceivedMessageSize;
                    // Only the send timeout is set, with RequestTimeout read as whole seconds.
                    basicHttpBinding.SendTimeout = new TimeSpan(0, 0, this.RequestTimeout);
                }
                return basicHttpBinding;
            }
        }

        [XmlIgnoreAttribute]
        public string Dns
        {
            get
            {
                if (Url.Contains("?dns="))
                {
                    return Url.Substring(Url.IndexOf("?dns=") + 5);
                }
                return null;
            }
        }

        private CookieManagerEndpointBehavior CookieManagerEndpointBehavior
        {
            get
            {
                if (cookieManagerEndpointBehavior == null)
                {
                    cookieManagerEndpointBehavior = new CookieManagerEndpointBehavior();
                }
                return cookieManagerEndpointBehavior;
            }
        }

        private EndpointAddress GetEndPointAddress(string relativeEndPointAddress)
        {
            string baseUrl = this.Url;
            if (baseUrl.Contains("?"))
            {
                baseUrl = baseUrl.Substring(0, baseUrl.IndexOf("?"));
            }
            if (!baseUrl.EndsWith("/"))
            {
                baseUrl += "/";
            }
            baseUrl += relativeEndPointAddress;
            return new EndpointAddress(baseUrl);
        }

        private HttpClient GetClient()
        {
            // The handler shares the inspector's cookie container, so cookies set by the login
            // response stay in it after this client is disposed.
            HttpClientHandler handler = new HttpClientHandler()
            {
                CookieContainer = CookieManagerMessageInspector.Instance.SharedCookieContainer
            };
            var client = new HttpClient(handler);
            // The base is the URL without its query string and ending in "/", as for the SOAP
            // endpoints, so that relative "api/login" is added to its path.
            client.BaseAddress = GetEndPointAddress(string.Empty).Uri;
            client.DefaultRequestHeaders.Accept.Clear();
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            return client;
        }

        /// <summary>
        /// Created on first read; it reuses the cached binding and the single cookie endpoint
        /// behavior instance.
        /// </summary>
        public TabularDataServiceSoapClient TabularDataServiceClient
        {
            get
            {
                if (tabularDataServiceClient == null)
                {
                    // Set before the client exists so the inspector's cookie lookup has an
                    // address; the inspector is a singleton, so the last configuration to create
                    // its client decides that address.
                    CookieManagerMessageInspector.Instance.BaseUrl = Url;
                    tabularDataServiceClient = new TabularDataServiceSoapClient(BasicHttpBinding, GetEndPointAddress("Integration/TabularData/TabularDataService.asmx"));
                    tabularDataServiceClient.Endpoint.Behaviors.Add(CookieManagerEndpointBehavior);
                }
                return tabularDataServiceClient;
            }
        }

        #endregion

        /// <summary>
        /// Use Insight login page
        /// </summary>
        /// <returns>1 on success, 0 if fail</returns>
        public int LoginUserPassword()
        {
            // A new HttpClient is built per call and disposed afterwards; .Result blocks until the
            // reply arrives and wraps failures such as an unreachable server in
            // AggregateException.
            using (var client = GetClient())
            using (var result = client.PostAsync("api/login",
                new StringContent(JsonConvert.SerializeObject(new { username = Username, password = Password, dns = Dns }),
                System.Text.Encoding.UTF8, "application/json")).Result)
            {
                // Any 2xx status counts as a successful login; the response body is not read.
                if (result.IsSuccessStatusCode)
                {
                    return ValvovoStatus.Success;
                }
            }
            // Every non-success status, including 401, returns 0.
            return 0;
        }

        /// <summary>
        /// Loads the whole file into memory and sends only its name without the directory, e.g.
        /// "C:\data\a.csv" is sent as "a.csv".
        /// </summary>
        public Guid AddTabularDataImportFile(Guid templateIdentifier, FileInfo tabularDataFile)
        {
            byte[] fileContent = File.ReadAllBytes(tabularDataFile.FullName);
            return AddTabularDataImportFile(templateIdentifier, tabularDataFile.Name, fileContent);
        }

        public Guid AddTabularDataImportFile(Guid templateIdentifier, string filename, byte[] binaryTabularData)
        {
            return this.TabularDataServiceClient.AddTabularDataImportFile(templateIdentifier, filename, binaryTabularData);
        }

        /// <summary>
        /// Check service version compatibility. 
        /// </summary>
        public void CheckVersion()
        {
            // Sent to GetServiceVersion, which answers with the service's own version number.
            const int UPLOAD_TOOL_VERSION = 1;
            int serviceVersion = this.TabularDataServiceClient.GetServiceVersion(UPLOAD_TOOL_VERSION);
            // Any other reply throws, whether the service number is higher or lower.
            if (serviceVersion != UPLOAD_TOOL_VERSION)
            {
                throw new OutdatedVersionException();
            }
        }

        public UploadConfiguration[] GetUploadToolConfiguration()
        {
            return this.TabularDataServiceClient.GetUploadToolConfiguration();
        }

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// With disposing false nothing is released; only Dispose() passes true.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.tabularDataServiceClient != null)
                {
                    // Close throws on a faulted channel, which can only be aborted.
                    if (this.tabularDataServiceClient.State == CommunicationState.Faulted)
                    {
                        this.tabularDataServiceClient.Abort();
                    }
                    else
                    {
                        this.tabularDataServiceClient.Close();
                    }
                }
            }
        }

        #endregion
    }
}
