using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using NordeMex.DebugUtilities;
using NordeMex.ElementUtils;
using FenveRex.Extentions.InsertElements.Grouping;
using FenveRex.Extentions.InsertElements.HiddenGroup;
using FenveRex.Extentions.InsertElements.VirtualGrid.Binding;
using FenveRex.Extentions.InsertElements.VirtualGrid.Elements;
using FenveRex.Extentions.InsertElements.VirtualGrid.Schemas;
using Serializer = NordeMex.Utilities.SerializationUtils.Serializer;

namespace FenveRex.Extentions.InsertElements.VirtualGrid
{
    /// <summary>
    /// One virtual grid, read from one of its elements: its grid info, group id, binding and lock
    /// stored on the element (the virtual grid schema, or the grouping schema of an element bound to
    /// a grid), its room, and its members. Recalculates the grid's points, adds, removes and moves
    /// the members to match them, and brings the group bound to it along. Changes need an open
    /// transaction (GlobalTransaction).
    /// </summary>
    public class VirtualGridManager : IVirtualGridManager
    {
        private List<InsertedElement> _vgElements;

        public Document Doc { get; private set; }
        public SpatialElement Space { get; private set; }
        public VirtualGrid VGrid { get; private set; }
        public VirtualGridInfo GridInfo { get; private set; }
        public LockedGroupExtendInfo ExtendedInfo { get; private set; }
        public string VGridID { get; private set; }
        public GroupToGroupBinding Binding { get; private set; }
        public IElementInsertion InsertManager { get; set; }
        public FamilyInstance VgSubComponent { get; private set; }
        public FamilySymbol GridFs { get; private set; }

        /// <summary>
        /// A manager to be read later (InintAndUpdateRefreshBeforeModifying); placeholder as in the
        /// other constructor.
        /// </summary>
        public VirtualGridManager(bool placeholder)
        {
        }

        /// <summary>
        /// The grid that fi belongs to, in space (fi's room or space where null). placeholder: fi is a
        /// grid placeholder that other elements are inserted on; the grid is read the same way.
        /// GridInfo stays null where fi carries no grid.
        /// </summary>
        public VirtualGridManager(FamilyInstance fi, IElementInsertion insertManager, SpatialElement space, bool placeholder = false)
        {
            InsertManager = insertManager;
            Init(fi, space);
        }

        private void Init(FamilyInstance fi, SpatialElement space)
        {
            if (fi == null)
                return;
            Doc = fi.Document;
            VgSubComponent = fi;
            GridFs = fi.Symbol;
            Space = space ?? fi.GetSpatialElement(false);
            _vgElements = null;
            try
            {
                Schema vgSchema = VGridSchema.GetSchema();
                Entity entity = vgSchema == null ? null : fi.GetEntity(vgSchema);
                if (entity != null && entity.IsValid() && !string.IsNullOrEmpty(entity.Get<string>(VGridSchema.groupID)))
                {
                    VGridID = entity.Get<string>(VGridSchema.groupID);
                    GridInfo = Serializer.DeserializeXml(entity.Get<string>(VGridSchema.gridInfo), typeof(VirtualGridInfo)) as VirtualGridInfo;
                    MepSchemaSubclass elementInfo = Serializer.DeserializeXml(entity.Get<string>(VGridSchema.elementInfo), typeof(MepSchemaSubclass)) as MepSchemaSubclass;
                    if (elementInfo != null)
                        Binding = elementInfo.binding;
                    string extendXml = entity.Get<string>(VGridSchema.extendInfo);
                    if (!string.IsNullOrEmpty(extendXml))
                        ExtendedInfo = Serializer.DeserializeXml(extendXml, typeof(LockedGroupExtendInfo)) as LockedGroupExtendInfo;
                }
                else
                {
                    Schema groupingSchema = GroupingSchema.GetSchema();
                    entity = groupingSchema == null ? null : fi.GetEntity(groupingSchema);
                    if (entity != null && entity.IsValid())
                    {
                        VGridID = entity.Get<string>(GroupingSchema.groupName);
                        MepSchemaSubclass typeInfo = Serializer.DeserializeXml(entity.Get<string>(GroupingSchema.typeName), typeof(MepSchemaSubclass)) as MepSchemaSubclass;
                        if (typeInfo != null)
                        {
                            GridInfo = typeInfo.GridInfo;
                            Binding = typeInfo.binding;
                            ExtendedInfo = typeInfo.ExtendInfo;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" VirtualGridManager.Init()  ", ex);
                GridInfo = null;
            }
            if (ExtendedInfo == null)
                ExtendedInfo = new LockedGroupExtendInfo();
            if (GridInfo != null)
            {
                Wall wall = GridInfo.WallId == -1 ? null : Doc.GetElement(new ElementId(GridInfo.WallId)) as Wall;
                VGrid = new VirtualGrid(Doc, Space, wall, GridFs);
                VGrid.SetInfo(GridInfo);
                // A row along a wall puts its members back on that wall.
                if (GridInfo.WallBased && InsertManager is DiffuserInsertManager)
                {
                    InsertManager.WallBased = true;
                    InsertManager.Host = wall;
                }
            }
        }

        /// <summary>
        /// The grid's members in its room, with their grid indexes.
        /// </summary>
        public List<InsertedElement> VgElements
        {
            get
            {
                if (_vgElements == null)
                {
                    List<FamilyInstance> members = RvtGroup.GetGroupElementsVG(Space, VGridID);
                    _vgElements = members.Count > 0 ? GetGroupElementsXY(members)
                        : RvtGroup.GetGroupElementsXY(RvtGroup.GetGroupElements(Space, VGridID));
                }
                return _vgElements;
            }
        }

        /// <summary>
        /// How many points the grid has now (its cells inside the room).
        /// </summary>
        public int RealSubComponentCount
        {
            get { return VGrid == null ? 0 : PlacementGridUtilities.GetValidCoordinatesCount(GetCoords()); }
        }

        /// <summary>
        /// The elevation can be set for free types and for face-based ones put on a temporary floor;
        /// hosted types take their host's.
        /// </summary>
        public bool CanChangeElementElevation
        {
            get
            {
                FamilyHostingBehavior hosting = GridFs == null ? FamilyHostingBehavior.None : HostUtils.GetFamilyHostingBehavior(GridFs);
                return hosting == FamilyHostingBehavior.None
                    || (hosting == FamilyHostingBehavior.Face && GridInfo != null && GridInfo.FaceBasedReplaceWithFloor);
            }
        }

        public XYZ[,] GetCoords()
        {
            return VGrid.CalculateCoordinates();
        }

        public List<InsertedElement> GetGroupElementsXY(List<FamilyInstance> groupElements)
        {
            return RvtGroup.GetGroupElementsXY_VGGrid(groupElements);
        }

        public void RecalculateDiffuserElevation(XYZ point)
        {
            if (VGrid != null)
                VGrid.RecalculateDiffuserElevation(point);
        }

        /// <summary>
        /// Whether a value of the settings dialog may stand: counts from one up to the grid's
        /// maximum, distances above zero, the distance from the walls not below zero.
        /// </summary>
        public bool CheckRule(string parameterName, double value)
        {
            switch (parameterName)
            {
                case "Number_X":
                    return value >= 1 && (GridInfo == null || value <= GridInfo.MaximumCountX);
                case "Number_Y":
                    return value >= 1 && (GridInfo == null || value <= GridInfo.MaximumCountY);
                case "Distance_X":
                case "Distance_Y":
                    return value > 0;
                case "Min_Distance_From_Wall":
                case "Distances_Round_To":
                    return value >= 0;
            }
            return true;
        }

        /// <summary>
        /// Recalculates the grid from gridInfo and brings its members to its points: members are
        /// added where a point has none, removed where a point has gone, moved onto their points and
        /// given the new grid info; then, with checkBinding, the bound group follows.
        /// </summary>
        public void UpdateVirtualGridProxy(VirtualGridInfo gridInfo, string vGridID, GroupToGroupBinding binding, bool checkBinding)
        {
            GridInfo = gridInfo;
            VGrid.SetInfo(gridInfo);
            VGridID = vGridID;
            Binding = binding;
            XYZ[,] coords = GetCoords();
            List<InsertedElement> members = VgElements;
            if (members.Count == 0)
                return;
            FamilyInstance fi = VgSubComponent;
            if (!members.Exists(x => x.Fi.Id == fi.Id))
                fi = members[0].Fi;
            Level level = LevelUtils.GetLevel(Space);
            members = RvtGroup.UpdateGroupElementsXYAuto(InsertManager, ref fi, members, PlacementGridUtilities.GetValidCoordinatesCount(coords),
                coords, Doc, binding == null ? null : binding.BindsToGroup, level, false, false, false, this, true);
            PlacementGridUtilities.MoveXYElementsToPoints(members, coords);
            VgSubComponent = fi;
            _vgElements = members;
            if (checkBinding)
                CheckBinding(binding);
        }

        /// <summary>
        /// Brings the group that the binding names along with the grid: the elements bound to this
        /// grid (placeholder to object) or the grid this group is bound to (object to placeholder).
        /// </summary>
        public void CheckBinding(GroupToGroupBinding binding)
        {
            if (binding == null || string.IsNullOrEmpty(binding.BindsToGroup))
                return;
            IVirtualGridBindingController controller = binding.BindingType == GroupToGroupBindingType.PlaceHolderToObject
                ? (IVirtualGridBindingController)new DefaultBindingController()
                : new InversedBindingController();
            controller.CheckBinding(this);
        }

        /// <summary>
        /// Binds the grid to the group groupId (the elements inserted on it), stored on every member.
        /// </summary>
        public void BindToGroup(string groupId)
        {
            Binding = new GroupToGroupBinding(GroupToGroupBindingType.PlaceHolderToObject, groupId);
            RvtGroup.MakeGroupSubcomponents(VgElements, VGridID, GridInfo, Space, Binding, ExtendedInfo);
        }

        /// <summary>
        /// Reads the grid of fi and brings its members to the grid's points (the room's shape may have
        /// changed since).
        /// </summary>
        public void InintAndUpdateRefreshBeforeModifying(Document doc, FamilyInstance fi)
        {
            if (InsertManager == null)
                InsertManager = new DiffuserInsertManager();
            Init(fi, null);
            if (GridInfo == null || VGrid == null)
                return;
            GlobalTransaction.StartTransaction();
            try
            {
                UpdateVirtualGridProxy(GridInfo, VGridID, Binding, false);
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" InintAndUpdateRefreshBeforeModifying()  ", ex);
            }
            GlobalTransaction.CommitTransaction();
        }

        /// <summary>
        /// Where the grid's element now stands in another room or space than the one stored with it,
        /// lays the grid out in the new one and brings the members there; with checkBinding the bound
        /// group follows. Gives a member of the grid that still stands.
        /// </summary>
        public FamilyInstance RefreshVGridIfSpaceChanged(Document doc, IVirtualGridManager vgManager, bool checkBinding)
        {
            if (VgSubComponent == null || GridInfo == null)
                return VgSubComponent;
            GlobalTransaction.StartTransaction();
            try
            {
                SpatialElement current = VgSubComponent.GetSpatialElement(false);
                if (current != null && current.UniqueId != InsertMehods.GetOriginalSpaceUID(VgSubComponent))
                {
                    Space = current;
                    VirtualGrid grid = new VirtualGrid(doc, current, VGrid.Wall, GridFs);
                    grid.wallEnd = GridInfo.WallEnd;
                    grid.WallBased = GridInfo.WallBased;
                    if (GridInfo.WallBased)
                        grid.CalculateBoundingRectangleWall(doc, GridInfo);
                    else
                        grid.CalculateBoundingRectangle(doc, GridInfo);
                    grid.SetInfo(GridInfo);
                    VGrid = grid;
                    _vgElements = null;
                    UpdateVirtualGridProxy(GridInfo, VGridID, Binding, false);
                    // The members now belong to the new room.
                    RvtGroup.MakeGroupSubcomponents(VgElements, VGridID, GridInfo, Space, Binding, ExtendedInfo);
                }
                if (checkBinding)
                    CheckBinding(Binding);
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" RefreshVGridIfSpaceChanged()  ", ex);
            }
            GlobalTransaction.CommitTransaction();
            return VgSubComponent;
        }

        /// <summary>
        /// Opens the grid's settings dialog; where the values changed, the grid and its bound group
        /// are updated. The temporary floor of a face-based grid is removed afterwards. Cancelling
        /// the dialog changes nothing and keeps the group as it stands (Succeeded).
        /// </summary>
        public Result ShowChangeParametersForm(string formCaption)
        {
            bool cancel;
            bool changed = GridInfo.PromptUserToUpdateParameters(Doc, this, out cancel, formCaption);
            if (changed)
            {
                GlobalTransaction.StartTransaction();
                try
                {
                    UpdateVirtualGridProxy(GridInfo, VGridID, Binding, true);
                }
                catch (Exception ex)
                {
                    DebugUtils.WriteLine(" ShowChangeParametersForm()  ", ex);
                }
                GlobalTransaction.CommitTransaction();
            }
            if (InsertManager != null && InsertManager.TmpFloor != null)
            {
                GlobalTransaction.StartTransaction();
                DocumentUtils.DeleteElement(InsertManager.TmpFloor);
                InsertManager.TmpFloor = null;
                GlobalTransaction.CommitTransaction();
            }
            return Result.Succeeded;
        }
    }
}
