/*
 * The contract for a controller that handles named configurations. It exposes a default
 * configuration handler, a rename that returns success, the library location and the serialization
 * name.
 */
namespace FenveRex.Extentions.Common.Interfaces
{
    public interface IMulticonfigurationController
    {
        IDefaultConfigurationControler DefaultConfiguration { get; set; }
        bool ChangeConfigurationName(string newName);
        string GetConfigurationName();
        string GetLibraryLocation();
        string GetSerializationName();
    }
}
