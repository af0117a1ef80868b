using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using NordeMex.DebugUtilities;
using NordeMex.ElementExtentions;
using NordeMex.ElementUtils;
using FenveRex.Extentions.Common.Serializations.RuleParameters;
using FenveRex.Extentions.InsertElements.ByCategory.Interfaces;
using FenveRex.Extentions.InsertElements.ByCategory.RulesConfiguration;
using FenveRex.Extentions.InsertElements.InsertElements;
using FenveRex.Extentions.Utilities;

namespace FenveRex.Extentions.InsertElements.ByCategory
{
    /// <summary>
    /// Inserts one family type of the insertion browser by the rule selected for it
    /// (FamilySymbolController.SelectedConfigurationRule_ParameterName) at the related elements.
    /// The rule is the class of ByCategory.Rules named as the item's RuleType (UnderWindowsPower).
    /// </summary>
    public class RulesMain
    {
        /// <summary>
        /// Rule parameter: the radiator's elevation above the window's level (internal units).
        /// </summary>
        public static string Elevation_RuleParameterName = "Elevation";

        private readonly ElementInfoCS _elementInfo4Symbol;
        private readonly List<ElementInfoCS> _relatedElements;

        public RulesMain(ElementInfoCS elementInfo4Symbol, List<ElementInfoCS> relatedElements)
        {
            _elementInfo4Symbol = elementInfo4Symbol;
            _relatedElements = relatedElements;
        }

        /// <summary>
        /// The rule that the type's selected item names, started on the type and the related
        /// elements; null where there is no item, no such rule or the rule can't start.
        /// </summary>
        public IRule GetRule()
        {
            RulesConfigurationItem item = _elementInfo4Symbol.AdditionalProperties.GetValue(FamilySymbolController.SelectedConfigurationRule_ParameterName) as RulesConfigurationItem;
            if (item == null)
                return null;
            Type ruleType = typeof(RulesMain).Assembly.GetType(typeof(RulesMain).Namespace + ".Rules." + item.RuleType);
            if (ruleType == null || !typeof(IRule).IsAssignableFrom(ruleType))
                return null;
            IRule rule = Activator.CreateInstance(ruleType) as IRule;
            return rule.Init(_elementInfo4Symbol, _relatedElements);
        }

        /// <summary>
        /// Runs the rule in a transaction step (GlobalTransaction): committed where it inserted,
        /// rolled back where it did not. False where there is no rule to run.
        /// </summary>
        public bool InsertElements()
        {
            IRule rule = GetRule();
            if (rule == null)
            {
                MessageBoxUtilities.ShowMessage("messageNoRules", System.Windows.Forms.MessageBoxIcon.Warning);
                return false;
            }
            bool result = false;
            GlobalTransaction.StartTransaction();
            try
            {
                result = rule.Execute();
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" RulesMain.InsertElements()  ", ex);
            }
            if (result)
                GlobalTransaction.CommitTransaction();
            else
            {
                GlobalTransaction.RollBackTransaction();
                GlobalTransaction.StartTransaction();
            }
            return result;
        }

        /// <summary>
        /// Places the wall-hosted type on the window's wall, below the window at the rule's
        /// Elevation above the window's level, facing the room or space the window opens to; the
        /// instance, or null where the window has no wall or level, in newInstance.
        /// </summary>
        public static void InsetUnderWindow2SpatialElement(FamilySymbol familySymbol, FamilyInstance window, RuleParameterSet parameterValues, ref FamilyInstance newInstance)
        {
            try
            {
                Wall wall = window.Host as Wall;
                Level level = window.Document.GetElement(window.LevelId) as Level ?? LevelUtils.GetLevel(window);
                LocationPoint location = window.Location as LocationPoint;
                if (wall == null || level == null || location == null)
                    return;
                double elevation = parameterValues == null ? 0 : parameterValues.GetValueDouble(Elevation_RuleParameterName, 0);
                XYZ point = new XYZ(location.Point.X, location.Point.Y, level.Elevation + elevation);
                newInstance = window.Document.Create.NewFamilyInstance(point, familySymbol, wall, level, StructuralType.NonStructural);

                SpatialElement room = window.GetSpatialElement(true);
                BoundingBoxXYZ bb = room == null ? null : room.get_BoundingBox(null);
                if (bb != null && newInstance.CanFlipFacing)
                {
                    XYZ toRoom = (bb.Min + bb.Max) / 2 - point;
                    if (newInstance.FacingOrientation.DotProduct(new XYZ(toRoom.X, toRoom.Y, 0)) < 0)
                        newInstance.flipFacing();
                }
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" InsetUnderWindow2SpatialElement()  ", ex);
            }
        }
    }
}
