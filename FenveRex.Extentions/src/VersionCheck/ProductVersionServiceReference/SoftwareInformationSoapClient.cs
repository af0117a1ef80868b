using System.ServiceModel;
using System.ServiceModel.Channels;

namespace FenveRex.Extentions.VersionCheck.ProductVersionServiceReference
{
    /// <summary>
    /// The SOAP 1.1 contract of the software information web service (SoftwareInformation.asmx),
    /// as VersionCheck calls it: the latest build version of a package, such as "0307_20112345".
    /// </summary>
    [ServiceContract(Namespace = SoftwareInformationSoapClient.ServiceNamespace,
        ConfigurationName = "ProductVersionServiceReference.SoftwareInformationSoap")]
    public interface SoftwareInformationSoap
    {
        [OperationContract(Action = SoftwareInformationSoapClient.ServiceNamespace + "GetLatestBuildVersion", ReplyAction = "*")]
        string GetLatestBuildVersion(string packageName);
    }

    /// <summary>
    /// Client of the software information web service, over the binding and address the caller
    /// gives.
    /// </summary>
    public class SoftwareInformationSoapClient : ClientBase<SoftwareInformationSoap>, SoftwareInformationSoap
    {
        public const string ServiceNamespace = "http://tempuri.org/";

        public SoftwareInformationSoapClient(Binding binding, EndpointAddress remoteAddress)
            : base(binding, remoteAddress)
        {
        }

        public string GetLatestBuildVersion(string packageName)
        {
            return Channel.GetLatestBuildVersion(packageName);
        }
    }
}
