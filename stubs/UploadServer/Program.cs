// Stand-in for the upload server, which can't be had here. It answers api/login, the TabularData
// SOAP service and the public service's SOAP calls on 127.0.0.1, so that SoldeTro and BrareRex can
// run against it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;

namespace UploadServer
{
    class Program
    {
        private static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";

        private static string username;
        private static string password;
        private static string uploadFolder;
        private static int serviceVersion;
        private static readonly List<KeyValuePair<Guid, string>> uploadList = new List<KeyValuePair<Guid, string>>();
        private static readonly HashSet<string> sessions = new HashSet<string>();

        static int Main(string[] args)
        {
            if (args.Length < 5)
            {
                Console.Error.WriteLine("Usage: UploadServer.exe PORT USERNAME PASSWORD UPLOAD_FOLDER SERVICE_VERSION [TEMPLATE_IDENTIFIER=LOCAL_FILE_PATH ...]");
                return 2;
            }
            username = args[1];
            password = args[2];
            uploadFolder = Directory.CreateDirectory(args[3]).FullName;
            serviceVersion = int.Parse(args[4]);
            foreach (var pair in args.Skip(5))
            {
                var separator = pair.IndexOf('=');
                uploadList.Add(new KeyValuePair<Guid, string>(Guid.Parse(pair.Substring(0, separator)), pair.Substring(separator + 1)));
            }

            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + args[0] + "/");
            listener.Start();
            Console.WriteLine("Listening on http://127.0.0.1:" + args[0] + "/");
            while (true)
            {
                var context = listener.GetContext();
                try
                {
                    Handle(context);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("  failed: " + ex.Message);
                    context.Response.StatusCode = 500;
                }
                context.Response.Close();
            }
        }

        private static void Handle(HttpListenerContext context)
        {
            var request = context.Request;
            string body;
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
            {
                body = reader.ReadToEnd();
            }
            var action = (request.Headers["SOAPAction"] ?? "").Trim('"');
            Console.WriteLine(request.HttpMethod + " " + request.Url.AbsolutePath + " " + action);

            if (request.Url.AbsolutePath.EndsWith("/api/login"))
            {
                var login = JObject.Parse(body);
                if ((string)login["username"] == username && (string)login["password"] == password)
                {
                    var session = Guid.NewGuid().ToString("N");
                    sessions.Add(session);
                    context.Response.Headers.Add("Set-Cookie", "session=" + session + "; Path=/");
                    Write(context, 200, "application/json", "{}");
                }
                else
                {
                    Write(context, 401, "application/json", "{}");
                }
                return;
            }

            var call = XDocument.Parse(body).Root.Element(Soap + "Body").Elements().First();
            var ns = call.Name.Namespace;
            var operation = action.Substring(action.LastIndexOf('/') + 1);
            var cookie = request.Cookies["session"];
            var loggedIn = cookie != null && sessions.Contains(cookie.Value);
            object result;
            switch (operation)
            {
                case "GetSessionChallenge":
                    result = Guid.NewGuid().ToString("N");
                    break;
                case "LoginUserPassword":
                    result = (string)call.Element(ns + "username") == username && (string)call.Element(ns + "passwordHash") == password ? 1 : 0;
                    break;
                case "GetServiceVersion":
                case "GetUploadToolConfiguration":
                case "AddTabularDataImportFile":
                    if (!loggedIn)
                    {
                        Fault(context, "Not logged in");
                        return;
                    }
                    if (operation == "GetServiceVersion")
                    {
                        result = serviceVersion;
                    }
                    else if (operation == "GetUploadToolConfiguration")
                    {
                        result = uploadList.Select(item => new XElement(ns + "UploadConfiguration",
                            new XElement(ns + "LocalFilePath", item.Value),
                            new XElement(ns + "TemplateIdentifier", item.Key)));
                    }
                    else
                    {
                        var templateIdentifier = Guid.Parse((string)call.Element(ns + "templateIdentifier"));
                        if (!uploadList.Any(item => item.Key == templateIdentifier))
                        {
                            Fault(context, "Unknown template '" + templateIdentifier + "'");
                            return;
                        }
                        var identifier = Guid.NewGuid();
                        var filename = Path.GetFileName((string)call.Element(ns + "filename"));
                        File.WriteAllBytes(Path.Combine(uploadFolder, identifier + "_" + filename),
                            Convert.FromBase64String((string)call.Element(ns + "binaryTabularData")));
                        result = identifier;
                    }
                    break;
                default:
                    Fault(context, "Unknown SOAPAction '" + action + "'");
                    return;
            }
            WriteEnvelope(context, 200, new XElement(ns + (operation + "Response"), new XElement(ns + (operation + "Result"), result)));
        }

        private static void Fault(HttpListenerContext context, string message)
        {
            Console.WriteLine("  fault: " + message);
            WriteEnvelope(context, 500, new XElement(Soap + "Fault",
                new XElement("faultcode", "soap:Client"),
                new XElement("faultstring", message)));
        }

        private static void WriteEnvelope(HttpListenerContext context, int statusCode, XElement content)
        {
            var envelope = new XElement(Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", Soap), new XElement(Soap + "Body", content));
            Write(context, statusCode, "text/xml; charset=utf-8", envelope.ToString(SaveOptions.DisableFormatting));
        }

        private static void Write(HttpListenerContext context, int statusCode, string contentType, string text)
        {
            var bytes = Encoding.UTF8.GetBytes(text);
            context.Response.StatusCode = statusCode;
            context.Response.ContentType = contentType;
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
        }
    }
}
