// Stand-in for the host's Autodesk.Revit.UI.UIApplication (Revit): the running host, with its
// active document, and the Idling event that it raises while it waits for the user.
using System;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Events;

namespace Autodesk.Revit.UI
{
    public class UIApplication
    {
        public UIApplication(Autodesk.Revit.ApplicationServices.Application application)
        {
            Application = application;
            Running = this;
        }

        // Stand-in only: the host has one running application, which its documents' UIDocuments give.
        internal static UIApplication Running { get; private set; }

        public Autodesk.Revit.ApplicationServices.Application Application { get; private set; }
        // The host (and the stand-in's users) set it; the host's own is read-only.
        public UIDocument ActiveUIDocument { get; set; }

        public AddInId ActiveAddInId { get { return Application.ActiveAddInId; } }

        public event EventHandler<IdlingEventArgs> Idling;

        // Raised before the host shows a dialog; a handler may answer it (the openings' modeless form does).
        public event EventHandler<DialogBoxShowingEventArgs> DialogBoxShowing;

        // Stand-in only: the host raises Idling (the example does so from its message loop while a
        // modeless form is open).
        public void RaiseIdling()
        {
            var args = new IdlingEventArgs();
            var handler = Idling;
            // As the host does, an exception that an add-in's handler throws is reported and the host goes on.
            if (handler != null)
            {
                try { handler(this, args); }
                catch (Exception ex) { Console.WriteLine("Idling: " + ex.GetType().Name + ": " + ex.Message); }
            }
        }

        // Stand-in only: whether an add-in waits on Idling.
        public bool HasIdlingHandlers { get { return Idling != null; } }

        // The project opens in a view: the model's active one, else its first view, else a floor plan of its lowest level.
        public UIDocument OpenAndActivateDocument(string fileName)
        {
            Document document = Application.OpenDocumentFile(fileName);
            if (document.ActiveView == null && !document.IsFamilyDocument)
            {
                Level level = document.Elements.OfType<Level>().OrderBy(l => l.Elevation).FirstOrDefault();
                document.ActiveView = document.Elements.OfType<View>().FirstOrDefault(v => !v.IsTemplate) ?? document.AddElement(new ViewPlan
                {
                    Name = level == null ? "Level 1" : level.Name, ViewType = ViewType.FloorPlan, CategoryId = new ElementId(BuiltInCategory.OST_Views),
                    LevelId = level == null ? ElementId.InvalidElementId : level.Id, Origin = new XYZ(0, 0, level == null ? 0 : level.Elevation)
                });
            }
            ActiveUIDocument = new UIDocument(document);
            return ActiveUIDocument;
        }
    }
}
