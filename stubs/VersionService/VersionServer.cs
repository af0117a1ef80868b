// Stand-in for the software information web service that part 007's update check calls: answers
// the SOAP 1.1 operation GetLatestBuildVersion(packageName) on 127.0.0.1 with the version that a
// data file holds for the package (lines package=version; # starts a comment), or an empty
// string for a package the file does not name.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;

namespace VersionService
{
    public sealed class VersionServer : IDisposable
    {
        private const string ServiceNamespace = "http://tempuri.org/";
        private const string SoapNamespace = "http://schemas.xmlsoap.org/soap/envelope/";

        private readonly HttpListener listener = new HttpListener();
        private readonly string versionsFile;

        public VersionServer(int port, string versionsFile)
        {
            this.versionsFile = versionsFile;
            this.Url = "http://127.0.0.1:" + port + "/WebServices/SoftwareInformation.asmx";
            this.listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        }

        public string Url { get; private set; }

        public void Start()
        {
            this.listener.Start();
            this.listener.BeginGetContext(this.Serve, null);
        }

        private void Serve(IAsyncResult result)
        {
            HttpListenerContext context;
            try
            {
                context = this.listener.EndGetContext(result);
                this.listener.BeginGetContext(this.Serve, null);
            }
            catch (Exception)
            {
                return;
            }
            this.Answer(context);
        }

        /// <summary>The version the data file holds for the package; empty when it names none.</summary>
        public string LatestBuildVersion(string packageName)
        {
            foreach (string line in File.ReadAllLines(this.versionsFile))
            {
                int equals = line.IndexOf('=');
                if (line.TrimStart().StartsWith("#") || equals < 0)
                {
                    continue;
                }
                if (line.Substring(0, equals).Trim() == packageName)
                {
                    return line.Substring(equals + 1).Trim();
                }
            }
            return string.Empty;
        }

        private void Answer(HttpListenerContext context)
        {
            string body;
            int status = 200;
            try
            {
                XmlDocument request = new XmlDocument();
                request.Load(context.Request.InputStream);
                XmlNamespaceManager ns = new XmlNamespaceManager(request.NameTable);
                ns.AddNamespace("soap", SoapNamespace);
                ns.AddNamespace("s", ServiceNamespace);
                XmlNode package = request.SelectSingleNode("/soap:Envelope/soap:Body/s:GetLatestBuildVersion/s:packageName", ns);
                if (package == null)
                {
                    throw new InvalidOperationException("The request holds no GetLatestBuildVersion packageName.");
                }
                body = "<GetLatestBuildVersionResponse xmlns=\"" + ServiceNamespace + "\"><GetLatestBuildVersionResult>"
                    + System.Security.SecurityElement.Escape(this.LatestBuildVersion(package.InnerText))
                    + "</GetLatestBuildVersionResult></GetLatestBuildVersionResponse>";
            }
            catch (Exception ex)
            {
                status = 500;
                body = "<soap:Fault><faultcode>soap:Client</faultcode><faultstring>"
                    + System.Security.SecurityElement.Escape(ex.Message) + "</faultstring></soap:Fault>";
            }
            string envelope = "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\""
                + SoapNamespace + "\"><soap:Body>" + body + "</soap:Body></soap:Envelope>";
            byte[] bytes = Encoding.UTF8.GetBytes(envelope);
            context.Response.StatusCode = status;
            context.Response.ContentType = "text/xml; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        public void Dispose()
        {
            if (this.listener.IsListening)
            {
                this.listener.Stop();
            }
            this.listener.Close();
        }
    }
}
