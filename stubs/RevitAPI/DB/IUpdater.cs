// Stand-in for the host's Autodesk.Revit.DB.IUpdater (Revit): an add-in's updater, run by the host
// on the changes that its triggers name.
namespace Autodesk.Revit.DB
{
    public interface IUpdater
    {
        void Execute(UpdaterData data);
        string GetAdditionalInformation();
        ChangePriority GetChangePriority();
        UpdaterId GetUpdaterId();
        string GetUpdaterName();
    }
}
