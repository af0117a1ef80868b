/*
 * Runs the insertion of air terminals or sprinklers onto a virtual grid and, when grouping, links
 * the new elements to that grid. Each entry method gets the grid from the selection or a prompt,
 * builds a VirtualGridManager around the grid's spatial element, asks for a family type, computes
 * the coordinate array and hands it to SpecialGrid.PlaceOnCoords with the matching insert manager.
 * A temporary floor at the grid's diffuser elevation is created before placement for face-based
 * families and deleted afterwards. Grouping writes id lists for the grid and for the new elements
 * through GroupProjectInfoPersistence before the grid is bound to the new group id.
 */
using System;
using FenveRex.Extentions.Utilities;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using FenveRex.Extentions.InsertElements.HiddenGroup;
using System.Collections.Generic;
using Autodesk.Revit.UI.Selection;
using FenveRex.Extentions.InsertElements.Diffusers;
using NordeMex.Geometry;
using NordeMex.ElementUtils;
using static NordeMex.ElementUtils.SelectionFilter;
using NordeMex.ElementExtentions;
using FenveRex.Extentions.InsertElements.VirtualGrid.Binding;
using FenveRex.Extentions.InsertElements.Sprinklers;
using FenveRex.Extentions.InsertElements.Grouping;

namespace FenveRex.Extentions.InsertElements.VirtualGrid
{
    /// <summary>
    /// Holds only the UI application; every other object is created per call, so one instance can
    /// serve repeated insertions.
    /// </summary>
    public class VGFamilyInstanceInsertionManager
    {
        /// <summary>
        /// Used only to show the family-type prompt; the Document comes in as a method argument
        /// instead.
        /// </summary>
        private Autodesk.Revit.UI.UIApplication _uiApp;
        public VGFamilyInstanceInsertionManager(Autodesk.Revit.UI.UIApplication uiApp)
        {
            this._uiApp = uiApp;
        }
        /// <summary>
        /// The three early exits (no grid, no spatial element, no GridInfo) and a cancelled type
        /// prompt all return without changing the document or showing a message.
        /// </summary>
        public void InsertToVirtualGrid(Document doc, bool groupInsertedElements, string formCaption)
        {
            List<ISelectionFilter> selectionFilters = new List<ISelectionFilter>();
            selectionFilters.Add(new Diffusers.DiffuserVirtualGridElementSelectionFilter());
            selectionFilters.Add(new HiddenGroupElementSelectionFilter());
            // The logical AND means a selected element must pass both the diffuser virtual-grid
            // filter and the hidden-group filter.
            LogicalAndSelectionFilter vgAndHgFilter = new LogicalAndSelectionFilter(
                selectionFilters);
            FamilyInstance vg = VirtualGridSubcomponent.GetVirtualGridFromSelectionOrPrompt(doc, vgAndHgFilter);

            if (vg == null) return;

            // The spatial element is needed both to build the grid manager and to create the
            // temporary floor.
            SpatialElement spatEl = vg.GetSpatialElement(false);
            if (spatEl != null)
            {
                DiffuserInsertManager manager = new DiffuserInsertManager();
                VirtualGridManager vg_man = new VirtualGridManager(vg, manager, spatEl, true);
                if (vg_man.GridInfo != null)
                {
                    // The prompt is restricted to the duct terminal category, so only air terminal
                    // types can be chosen here.
                    Autodesk.Revit.DB.FamilySymbol symbol =
                             FamilySymbolSelectionUtils.PromptUserToSelectFamilySymbol(_uiApp, BuiltInCategory.OST_DuctTerminal, formCaption);
                    if (symbol != null)
                    {
                        try
                        {
                            // An exception here is discarded, so the coordinates below are
                            // computed with whatever elevation GridInfo already held.
                            vg_man.RecalculateDiffuserElevation(
                                vg.GetLocationPointPoint());
                        }
                        catch (Exception) { }



                        // Coordinates are read after the elevation step, so moving this call above
                        // it would place elements at the old elevation.
                        XYZ[,] xyz_array = vg_man.GetCoords();
                        // The floor is created at Diffuser_Elevation, the same value the elevation
                        // step above may have just changed.
                        Floor tmpFloor
                            = InsertMehods.CreteTmpFloor(spatEl,vg_man.GridInfo.Diffuser_Elevation);

                        manager.TmpFloor = tmpFloor;// TmpFloor is for FaceBased

                        if (tmpFloor != null)
                        {
                            // The flag is set only when a floor was actually created; with a null
                            // floor GridInfo keeps its previous setting.
                            vg_man.GridInfo.FaceBasedReplaceWithFloor = true;
                        }

                        try
                        {
                            // The manager is assigned before placement so the grid manager and
                            // SpecialGrid work with the same insert manager and its TmpFloor.
                            vg_man.InsertManager = manager;
                            List<InsertedElement> elements =
                            SpecialGrid.PlaceOnCoords(
                            manager,
                            doc,
                            xyz_array,
                            symbol,
                            spatEl,
                            null);

                            // Without grouping the instances are only placed.
                            if (groupInsertedElements)
                            {
                                // make group of these :
                                GroupToGroupBinding binding_dummy
                                    = new GroupToGroupBinding(
                                        GroupToGroupBindingType.ObjectToPalceHolder,
                                        vg_man.VGridID);

                                // A fresh GUID per call, so each insertion gets its own key for
                                // the id list stored below and for the later binding.
                                string temp_id = Guid.NewGuid().ToString();

                                RvtGroup.MakeGroupXY(elements, spatEl, "--INVALID--", binding_dummy, temp_id,vg_man);

                                // add group ids to project GroupProjectInfoPersistence
                                var g2gInfoPersistence
                                    = GroupProjectInfoPersistence.Init(doc, true);
                                // The grid's own elements are stored under the grid id, and then
                                // the new elements under temp_id; each write has its own Init and
                                // Serialize.
                                g2gInfoPersistence.SetGroupIds
                                    (vg_man.VGridID, InsertedElement.ToElementIds(vg_man.VgElements));
                                g2gInfoPersistence.Serialize(false);

                                g2gInfoPersistence = GroupProjectInfoPersistence.Init(doc, true);
                                g2gInfoPersistence.SetGroupIds(temp_id,
                                    InsertedElement.ToElementIds(elements));
                                g2gInfoPersistence.Serialize(false);

                                // Binding comes last, after both id lists have been serialized
                                // under VGridID and temp_id.
                                vg_man.BindToGroup(temp_id);
                            }


                        }
                        catch (Exception ex)
                        {
                            // Any failure in placement, grouping or persistence is reported only
                            // as its message, and control continues to the floor cleanup.
                            TaskDialog.Show(formCaption, ex.Message);
                        }

                        // The temporary floor is deleted whether placement succeeded or not,
                        // because the catch above handles every failure and execution always
                        // reaches this point.
                        if (tmpFloor != null)
                        {
                            NordeMex.ElementUtils.DocumentUtils.DeleteElement(tmpFloor);
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Follows the same steps as InsertToVirtualGrid, but adjusts the grid origin instead of
        /// recalculating elevation, passes a Level to placement, and groups and binds the placed
        /// elements without testing groupInsertedElements.
        /// </summary>
        public void InsertToVirtualGridSprinkler(Document doc, bool groupInsertedElements, string caption)
        {
            // One combined filter takes the place of the two-filter AND used in the diffuser path.
            SprinklerMarkAndHiddenGroupSelectionFilter filter =
                new SprinklerMarkAndHiddenGroupSelectionFilter();

            FamilyInstance vg = VirtualGridSubcomponent.GetVirtualGridFromSelectionOrPrompt(doc, filter);

            if (vg == null) return;


            SpatialElement spatEl = vg.GetSpatialElement(false);

            if (spatEl != null)
            {
                // The sprinkler insert manager receives the temporary floor below, just as the
                // diffuser manager does.
                SprinklerInsertManager manager = new SprinklerInsertManager();
                VirtualGridManager vg_man = new VirtualGridManager
                    (vg, manager, spatEl, true);
                if (vg_man.GridInfo != null)
                {
                    Autodesk.Revit.DB.FamilySymbol symbol =
                        FamilySymbolSelectionUtils.PromptUserToSelectFamilySymbol(_uiApp, 
                            BuiltInCategory.OST_Sprinklers, caption);
                    if (symbol != null)
                    {
                        try
                        {
                            // Only Z is replaced: an origin of (10, 5, 0) with a grid location Z
                            // of 3 becomes (10, 5, 3). A failure leaves the origin as it was.
                            vg_man.GridInfo.Origin = new XYZ(
                                vg_man.GridInfo.Origin.X
                                , vg_man.GridInfo.Origin.Y
                                , vg.GetLocationPointPoint().Z);
                        }
                        catch (Exception) { }

                        // Coordinates are read after the origin change so they use the new Z.
                        XYZ[,] xyz_array = vg_man.GetCoords();
                        Floor tmpFloor
                            = InsertMehods.CreteTmpFloor(spatEl, vg_man.GridInfo.Diffuser_Elevation);

                        manager.TmpFloor = tmpFloor;// TmpFloor is for FaceBased

                        if (tmpFloor != null)
                        {
                            vg_man.GridInfo.FaceBasedReplaceWithFloor = true;
                        }
                         
                        try
                        {
                            // the level is looked up from the elevation of the
                            // virtual grid's location point
                            Level level = 
                                LevelUtils.GetLevelByElevation
                                (NordeMex.Geometry.LocationUtils.GetLocationPointPoint(vg).Z,
                                true, doc);

                            // Unlike the diffuser path, which passes null, a level found from the
                            // grid's elevation is given to placement.
                            System.Collections.Generic.List<InsertedElement> elements =
                                SpecialGrid.PlaceOnCoords(
                                manager,
                                doc,
                                xyz_array,
                                symbol,
                                spatEl,
                                level);

                            // make group of these :
                            GroupToGroupBinding binding_dummy
                                = new GroupToGroupBinding(
                                    GroupToGroupBindingType.ObjectToPalceHolder,
                                    vg_man.VGridID);

                            string temp_id = Guid.NewGuid().ToString();

                            // The group is made with the same "--INVALID--" argument and binding
                            // object as in the diffuser path.
                            RvtGroup.MakeGroupXY(elements, spatEl, "--INVALID--", binding_dummy, temp_id, vg_man);

                            // add group ids to project GroupProjectInfoPersistence
                            var g2gInfoPersistence
                                = GroupProjectInfoPersistence.Init(doc, true);
                            g2gInfoPersistence.SetGroupIds
                                (vg_man.VGridID, InsertedElement.ToElementIds(vg_man.VgElements));
                            g2gInfoPersistence.Serialize(false);

                            g2gInfoPersistence = GroupProjectInfoPersistence.Init(doc, true);
                            g2gInfoPersistence.SetGroupIds(temp_id,
                                InsertedElement.ToElementIds(elements));
                            g2gInfoPersistence.Serialize(false);

                            // The grid is bound to temp_id only after both id lists have been
                            // serialized.
                            vg_man.BindToGroup(temp_id);

                            

                        }
                        catch (Exception ex)
                        {
                            // As in the diffuser path, the error is shown by message only and the
                            // temporary floor is still deleted afterwards.
                            TaskDialog.Show(caption, ex.Message);
                        }

                        if (tmpFloor != null)
                        {
                            // Deletion runs after the catch, so the floor is removed whether
                            // placement succeeded or failed.
                            NordeMex.ElementUtils.DocumentUtils.DeleteElement(tmpFloor);
                        }
                    }

                }
            }
        }
    }
}
