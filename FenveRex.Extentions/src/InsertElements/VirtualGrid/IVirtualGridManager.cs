/*
 * Declares what a virtual grid exposes to others: its document, space, grid data and id, the
 * binding to another group, and the insertion manager that places its elements.
 * IVirtualGridBindingController.CheckBinding takes an instance of it to bring the bound group into
 * line with the grid.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using FenveRex.Extentions.InsertElements.VirtualGrid.Binding;
using FenveRex.Extentions.InsertElements.VirtualGrid.Elements;
using FenveRex.Extentions.InsertElements.VirtualGrid.Schemas;

namespace FenveRex.Extentions.InsertElements.VirtualGrid
{
    /// <summary>
    /// A virtual grid as its settings dialog, its bindings and the group updates reach it.
    /// </summary>
    public interface IVirtualGridManager
    {
        Document Doc { get; }
        SpatialElement Space { get; }
        VirtualGrid VGrid { get; }
        VirtualGridInfo GridInfo { get; }
        LockedGroupExtendInfo ExtendedInfo { get; }
        string VGridID { get; }
        GroupToGroupBinding Binding { get; }
        IElementInsertion InsertManager { get; }
        FamilyInstance VgSubComponent { get; }
        FamilySymbol GridFs { get; }
        int RealSubComponentCount { get; }
        bool CanChangeElementElevation { get; }
        /// <summary>
        /// A coordinate array of the kind SpecialGrid.PlaceOnCoords takes, which skips null entries
        /// and numbers columns and rows from 1.
        /// </summary>
        XYZ[,] GetCoords();
        List<InsertedElement> GetGroupElementsXY(List<FamilyInstance> groupElements);
        bool CheckRule(string parameterName, double value);
        void UpdateVirtualGridProxy(VirtualGridInfo gridInfo, string vGridID, GroupToGroupBinding binding, bool checkBinding);
        void CheckBinding(GroupToGroupBinding binding);
    }
}
