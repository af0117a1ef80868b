// Stand-in for the review web service (WebServiceMail) that part 004 calls: runs ReviewServer
// on 127.0.0.1 until the process is stopped.
using System;
using System.Threading;

namespace ReviewService
{
    public static class Program
    {
        /// <summary>
        /// Arguments: [port] [reviews file]; defaults 8731 and reviews.txt, as in the setting
        /// Ac_Revit_RatingControl_RaldeRaReviewSender_WebServiceMail.
        /// </summary>
        public static int Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8731;
            string file = args.Length > 1 ? args[1] : "reviews.txt";
            using (ReviewServer server = new ReviewServer(port, file))
            {
                server.Start();
                Console.WriteLine("Review service on " + server.Url + ", reviews kept in " + file);
                Thread.Sleep(Timeout.Infinite);
            }
            return 0;
        }
    }
}
