// Stand-in for the software information web service that part 007's update check calls: runs
// VersionServer on 127.0.0.1 until the process is stopped.
using System;
using System.Threading;

namespace VersionService
{
    public static class Program
    {
        /// <summary>
        /// Arguments: [port] [versions file]; defaults 8733 and versions.txt, as in 007's setting
        /// SoftwareInformationService.
        /// </summary>
        public static int Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8733;
            string file = args.Length > 1 ? args[1] : "versions.txt";
            using (VersionServer server = new VersionServer(port, file))
            {
                server.Start();
                Console.WriteLine("Software information service on " + server.Url + ", versions read from " + file);
                Thread.Sleep(Timeout.Infinite);
            }
            return 0;
        }
    }
}
