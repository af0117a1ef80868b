// Stand-in for the software information web service that part 007's update check calls: answers
// the SOAP 1.1 operation GetLatestBuildVersion(packageName) on 127.0.0.1 with the version that a
// data file holds for the package (lines package=version; # starts a comment), or an empty
// string for a package the file does not name.
using System;
using System.IO;
using System.Xml;
using SoapService;

namespace VersionService
{
    public sealed class VersionServer : SoapServer
    {
        private const string ServiceNamespace = "http://tempuri.org/";

        private readonly string versionsFile;

        public VersionServer(int port, string versionsFile)
            : base(port, "/WebServices/SoftwareInformation.asmx")
        {
            this.versionsFile = versionsFile;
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

        protected override string Reply(XmlDocument request, XmlNamespaceManager ns)
        {
            ns.AddNamespace("s", ServiceNamespace);
            XmlNode package = request.SelectSingleNode("/soap:Envelope/soap:Body/s:GetLatestBuildVersion/s:packageName", ns);
            if (package == null)
            {
                throw new InvalidOperationException("The request holds no GetLatestBuildVersion packageName.");
            }
            return "<GetLatestBuildVersionResponse xmlns=\"" + ServiceNamespace + "\"><GetLatestBuildVersionResult>"
                + System.Security.SecurityElement.Escape(this.LatestBuildVersion(package.InnerText))
                + "</GetLatestBuildVersionResult></GetLatestBuildVersionResponse>";
        }
    }
}
