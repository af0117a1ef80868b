// Stand-in for the review web service (WebServiceMail) that part 004 calls: answers the SOAP 1.1
// operation SendReview(message) on 127.0.0.1 and appends each review it receives to a file.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml;

namespace ReviewService
{
    public sealed class ReviewServer : IDisposable
    {
        private const string ServiceNamespace = "http://internal.reviews.example/";
        private const string SoapNamespace = "http://schemas.xmlsoap.org/soap/envelope/";

        private readonly HttpListener listener = new HttpListener();
        private readonly string reviewsFile;
        private Thread thread;
        private int received;

        public ReviewServer(int port, string reviewsFile)
        {
            this.reviewsFile = reviewsFile;
            this.Url = "http://127.0.0.1:" + port + "/WebServiceMail.asmx";
            this.listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        }

        public string Url { get; private set; }

        public void Start()
        {
            this.listener.Start();
            this.thread = new Thread(this.Serve) { IsBackground = true };
            this.thread.Start();
        }

        private void Serve()
        {
            while (this.listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = this.listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                this.Answer(context);
            }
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
                ns.AddNamespace("r", ServiceNamespace);
                XmlNode message = request.SelectSingleNode("/soap:Envelope/soap:Body/r:SendReview/r:message", ns);
                if (message == null)
                {
                    throw new InvalidOperationException("The request holds no SendReview message.");
                }
                int number = Interlocked.Increment(ref this.received);
                File.AppendAllText(this.reviewsFile,
                    "--- review " + number + ", " + DateTime.UtcNow.ToString("u") + Environment.NewLine
                    + message.InnerText + Environment.NewLine);
                body = "<SendReviewResponse xmlns=\"" + ServiceNamespace + "\"><SendReviewResult>Review "
                    + number + " received</SendReviewResult></SendReviewResponse>";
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
