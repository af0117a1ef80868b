// Shared by the local stand-ins of the web services (stubs/ReviewService, stubs/VersionService), each of
// which links this file: an HTTP listener on 127.0.0.1 that answers every SOAP 1.1 request with the body
// its service gives, or with a SOAP fault when the service can't answer it.
using System;
using System.Net;
using System.Text;
using System.Xml;

namespace SoapService
{
    public abstract class SoapServer : IDisposable
    {
        protected const string SoapNamespace = "http://schemas.xmlsoap.org/soap/envelope/";

        private readonly HttpListener listener = new HttpListener();

        protected SoapServer(int port, string path)
        {
            this.Url = "http://127.0.0.1:" + port + path;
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

        /// <summary>The response body for the request (its "soap" prefix bound); throws when it can't answer.</summary>
        protected abstract string Reply(XmlDocument request, XmlNamespaceManager ns);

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
                body = this.Reply(request, ns);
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
