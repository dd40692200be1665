// Stand-in for the Service Center: the installer service's ServiceHost, the HTTP listener of scwebservices.asmx (SOAP 1.1
// envelopes written here, bodies by the web reference's XmlSerializer forms) and of the package files, and the state it keeps.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.ServiceModel;
using System.Text;
using System.Threading;
using System.Web.Services.Protocols;
using System.Xml;
using System.Xml.Serialization;
using LANRITOR.Business.Administration.Common.Install;
using LANRITOR.SetupWCFfProxy;
using MWInstallManager.WebReference.SCCommunication;

namespace ServiceCenter
{
    public class StandInServiceCenter
    {
        private const string SoapNs = "http://schemas.xmlsoap.org/soap/envelope/";
        private readonly HttpListener listener = new HttpListener();
        private readonly ServiceHost host;
        private readonly InstallerService installerService;
        private readonly ScWebServicesAsmx webServices;

        public StandInServiceCenter(int port, string packageFolder, IEnumerable<string> varDomainNames)
        {
            Port = port;
            PackageFolder = Path.GetFullPath(packageFolder);
            VarDomainNames = new HashSet<string>(varDomainNames, StringComparer.OrdinalIgnoreCase);
            installerService = new InstallerService(this);
            webServices = new ScWebServicesAsmx(this, installerService);
            // Mono's ServiceHost listens on every address of the port: the listener of the other paths shares it
            listener.Prefixes.Add("http://+:" + port + "/");
            host = new ServiceHost(installerService);
            host.AddServiceEndpoint(typeof(IOMInstallerServiceV8), new BasicHttpBinding(), "http://localhost:" + port + SetupAdminProxy.InstallerServicePath);
        }

        public int Port { get; private set; }
        public string PackageFolder { get; private set; }
        public HashSet<string> VarDomainNames { get; private set; }

        // what it was told: registered agents (DeviceManager or OnsiteManager) by GUID, uninstalls, reports, settings
        public Dictionary<Guid, object> Agents { get; } = new Dictionary<Guid, object>();
        public List<Guid> DeviceManagerUninstalls { get; } = new List<Guid>();
        public List<Guid> OnsiteManagerUninstalls { get; } = new List<Guid>();
        public List<DataSet> InstallReports { get; } = new List<DataSet>();
        public Dictionary<Guid, DataSet> SiteSettings { get; } = new Dictionary<Guid, DataSet>();
        public int ExpertSystemUninstallCalls { get; internal set; }

        public void Start()
        {
            listener.Start();
            host.Open();
            Thread thread = new Thread(Serve) { IsBackground = true, Name = "ServiceCenter" };
            thread.Start();
            Log("Service Center stand-in listening on http://localhost:{0}/ (packages in {1}; VAR domains {2}; sites {3})",
                Port, PackageFolder, string.Join(", ", VarDomainNames), string.Join(", ", Agents.Keys));
        }

        public void Stop()
        {
            host.Close();
            listener.Close();
        }

        public void StartExpertSystemRemote(int port)
        {
            ChannelServices.RegisterChannel(new TcpChannel(port), false);
            RemotingServices.Marshal(new ExpertSystemRemote(this), "ExpertSystemRemote");
            Log("Expert System remoting stand-in at tcp://localhost:{0}/ExpertSystemRemote", port);
        }

        internal void Log(string format, params object[] args)
        {
            Console.WriteLine(format, args);
        }

        internal bool IsKnownDomain(string domainName)
        {
            return domainName != null && VarDomainNames.Contains(domainName);
        }

        /// <returns>the package folder's file named after the package type (OM.7z, OML.zip, ...); null when none</returns>
        internal string FindPackage(string packageType)
        {
            return Directory.GetFiles(PackageFolder).FirstOrDefault(f =>
                string.Equals(Path.GetFileNameWithoutExtension(f), packageType, StringComparison.OrdinalIgnoreCase));
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                try
                {
                    if (context.Request.HttpMethod == "GET")
                    {
                        ServeFile(context);
                    }
                    else
                    {
                        ServeSoap(context);
                    }
                }
                catch (Exception ex)
                {
                    Log("{0} {1} failed: {2}", context.Request.HttpMethod, context.Request.Url, ex.Message);
                }
                finally
                {
                    context.Response.Close();
                }
            }
        }

        private void ServeFile(HttpListenerContext context)
        {
            string name = Uri.UnescapeDataString(context.Request.Url.Segments.Last());
            string path = Path.Combine(PackageFolder, name);
            if (name.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 || !File.Exists(path))
            {
                Log("GET {0}: not found", context.Request.Url.AbsolutePath);
                context.Response.StatusCode = 404;
                return;
            }
            byte[] content = File.ReadAllBytes(path);
            Log("GET {0}: {1} bytes", context.Request.Url.AbsolutePath, content.Length);
            context.Response.ContentType = "application/octet-stream";
            context.Response.ContentLength64 = content.Length;
            context.Response.OutputStream.Write(content, 0, content.Length);
        }

        private void ServeSoap(HttpListenerContext context)
        {
            XmlDocument request = new XmlDocument();
            request.Load(context.Request.InputStream);
            XmlElement call = request.DocumentElement["Body", SoapNs].ChildNodes.OfType<XmlElement>().First();
            byte[] reply;
            try
            {
                reply = InvokeAsmx(call);
            }
            catch (Exception ex)
            {
                Exception inner = ex is TargetInvocationException ? ex.InnerException : ex;
                Log("{0}: fault {1}", call.LocalName, inner.Message);
                context.Response.StatusCode = 500;
                reply = Envelope(w =>
                {
                    w.WriteStartElement("s", "Fault", SoapNs);
                    w.WriteElementString("faultcode", "s:Server");
                    w.WriteElementString("faultstring", inner.Message);
                    w.WriteEndElement();
                });
            }
            context.Response.ContentType = "text/xml; charset=utf-8";
            context.Response.ContentLength64 = reply.Length;
            context.Response.OutputStream.Write(reply, 0, reply.Length);
        }

        // scwebservices.asmx: the operation of the web reference's proxy named by the body, parameters and answers in its
        // XmlSerializer (document/literal, wrapped) form, answered by ScWebServicesAsmx's method of the same signature
        private byte[] InvokeAsmx(XmlElement call)
        {
            MethodInfo proxyMethod = typeof(ScWebServicesWse).GetMethods().FirstOrDefault(m =>
            {
                SoapDocumentMethodAttribute soap = m.GetCustomAttribute<SoapDocumentMethodAttribute>();
                return soap != null && (string.IsNullOrEmpty(soap.RequestElementName) ? m.Name : soap.RequestElementName) == call.LocalName;
            });
            MethodInfo method = proxyMethod == null || call.NamespaceURI != ScWebServicesAsmx.Namespace ? null
                : typeof(ScWebServicesAsmx).GetMethod(proxyMethod.Name, proxyMethod.GetParameters().Select(p => p.ParameterType).ToArray());
            if (method == null)
            {
                throw new InvalidOperationException("The Service Center stand-in does not answer " + call.LocalName);
            }

            string ns = ScWebServicesAsmx.Namespace;
            ParameterInfo[] parameters = method.GetParameters();
            object[] args = new object[parameters.Length];
            for (int i = 0; i < parameters.Length; i++)
            {
                XmlElement element = call[parameters[i].Name, ns];
                if (!parameters[i].IsOut && element != null)
                {
                    args[i] = new XmlSerializer(parameters[i].ParameterType, new XmlRootAttribute(element.LocalName) { Namespace = ns }).Deserialize(new XmlNodeReader(element));
                }
            }
            object result = method.Invoke(webServices, args);
            return Envelope(w =>
            {
                w.WriteStartElement(method.Name + "Response", ns);
                if (method.ReturnType != typeof(void))
                {
                    new XmlSerializer(method.ReturnType, new XmlRootAttribute(method.Name + "Result") { Namespace = ns }).Serialize(w, result);
                }
                foreach (ParameterInfo parameter in parameters.Where(p => p.IsOut))
                {
                    new XmlSerializer(parameter.ParameterType.GetElementType(), new XmlRootAttribute(parameter.Name) { Namespace = ns }).Serialize(w, args[parameter.Position]);
                }
                w.WriteEndElement();
            });
        }

        private static byte[] Envelope(Action<XmlWriter> writeBody)
        {
            MemoryStream stream = new MemoryStream();
            using (XmlWriter w = XmlWriter.Create(stream, new XmlWriterSettings { Encoding = new UTF8Encoding(false) }))
            {
                w.WriteStartElement("s", "Envelope", SoapNs);
                w.WriteStartElement("s", "Body", SoapNs);
                writeBody(w);
                w.WriteEndElement();
                w.WriteEndElement();
            }
            return stream.ToArray();
        }
    }
}
