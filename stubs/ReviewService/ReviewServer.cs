// Stand-in for the review web service (WebServiceMail) that part 004 calls: answers the SOAP 1.1
// operation SendReview(message) on 127.0.0.1 and appends each review it receives to a file.
using System;
using System.IO;
using System.Threading;
using System.Xml;
using SoapService;

namespace ReviewService
{
    public sealed class ReviewServer : SoapServer
    {
        private const string ServiceNamespace = "http://internal.reviews.example/";

        private readonly string reviewsFile;
        private int received;

        public ReviewServer(int port, string reviewsFile)
            : base(port, "/WebServiceMail.asmx")
        {
            this.reviewsFile = reviewsFile;
        }

        protected override string Reply(XmlDocument request, XmlNamespaceManager ns)
        {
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
            return "<SendReviewResponse xmlns=\"" + ServiceNamespace + "\"><SendReviewResult>Review "
                + number + " received</SendReviewResult></SendReviewResponse>";
        }
    }
}
