// Stand-in for Autodesk.Revit.DB.ViewPlan (Revit API): a plan view.
namespace Autodesk.Revit.DB
{
    public class ViewPlan : View
    {
        public Level GenLevel { get { return Document.GetElement(LevelId) as Level; } }

        // The area scheme of an area plan; null for other plans.
        public AreaScheme AreaScheme { get { return Document.GetElement(AreaSchemeId) as AreaScheme; } }

        // Stand-in only: the id of the area scheme (a model file gives it as areaScheme="ID").
        public ElementId AreaSchemeId { get; set; } = ElementId.InvalidElementId;

        public static ViewPlan Create(Document document, ElementId viewFamilyTypeId, ElementId levelId)
        {
            document.EnsureModifiable();
            var type = document.GetElement(viewFamilyTypeId) as ViewFamilyType;
            var level = document.GetElement(levelId) as Level;
            if (type == null || level == null)
                throw new Autodesk.Revit.Exceptions.ArgumentException("A plan needs a view family type and a level.");
            ViewType viewType;
            switch (type.ViewFamily)
            {
                case ViewFamily.FloorPlan: viewType = ViewType.FloorPlan; break;
                case ViewFamily.CeilingPlan: viewType = ViewType.CeilingPlan; break;
                case ViewFamily.StructuralPlan: viewType = ViewType.EngineeringPlan; break;
                default: throw new Autodesk.Revit.Exceptions.ArgumentException("The view family type is not a plan type.");
            }
            var plan = new ViewPlan { Name = level.Name, ViewType = viewType, LevelId = levelId, Origin = new XYZ(0, 0, level.Elevation) };
            plan.SetTypeId(viewFamilyTypeId);
            return document.AddElement(plan);
        }
    }
}
