/*
 * Holds the constants and small factory methods for the opening tools: table column keys, family
 * and form names, menu command ids, localized tree-view captions and built-in parameter ids. The
 * column, grouping, parameter and shape methods build a new collection on each call, so callers
 * can add to the result without changing later results. The two command-order methods put
 * opening-specific commands in front of the shared BIDGUI order.
 * GetElementCategoryEnumByPelreLiaCutElement classifies a cutting element, using
 * GetElementCategoryEnumByPipingSystemType for pipes, and GetAvailableShapesForElementCategory
 * turns that category into the allowed opening shapes.
 */
using Autodesk.Revit.DB;
using NordeMex.GlobalConstants;
using System.Collections.Generic;

namespace FenveRex.Extentions.CutOpening
{
    /// <summary>
    /// Represents the main class which contains all program constants
    /// </summary>
    public class Constants
    {
        /// <summary>
        /// Keys of the extra opening table columns. Only these const fields are compile-time
        /// constants; every other field in the class is a public, writable static.
        /// </summary>
        public const string ColumnName_CutOffset = "globalCaptionCutOffset";
        public const string ColumnName_AdditionalTopCutOffset = "globalCaptionAdditionalTopCutOffset";
        public const string ColumnName_AdditionalBottomCutOffset = "globalCaptionAdditionalBottomCutOffset";
        public const string ColumnName_Marking = "globalCaptionMarking";
        /// <summary>
        /// ColumnName_ElevationCalculationSystem and ColumnName_ElevationCalculationPosition are in
        /// both the editable HTML column list and the read-only model column list below.
        /// </summary>
        public const string ColumnName_ElevationCalculationSystem = "globalElevationCalculationType";
        public const string ColumnName_ElevationCalculationPosition = "globalElevationCalculationPosition";
        /// <summary>
        /// Only AdditionalModelOpeningColumns adds this key, so it appears for model openings and
        /// not for HTML openings.
        /// </summary>
        public const string ColumnName_CalculatedElevation = "globalCalculatedElevation";
        public const string ColumnName_OpeningShape = "globalCaptionOpeningShape";


        /// <summary>
        /// Writable static, so a change made anywhere applies to every later reader for the rest of
        /// the process.
        /// </summary>
        public static bool ShowOpeninghostByDefault = true;

        /// <summary>
        /// Family name strings. The I_ variants below carry their own unit notes.
        /// </summary>
        public static string M_Rectangular_Face_Opening_RFA = "M_Rectangular Face Opening";
        public static string M_Round_Face_Opening_RFA = "M_Round Face Opening";

        /// <summary>
        /// Inches only
        /// </summary>
        public static string I_Rectangular_Face_Opening_RFA = "I_Rectangular Face Opening";

        /// <summary>
        /// Inches only
        /// </summary>
        public static string I_Round_Face_Opening_RFA = "I_Round Face Opening";
        /// <summary>
        /// Inches & metrc
        /// </summary>
        public static string Rectangular_Face_Opening = "Rectangular Face Opening";

        /// <summary>
        /// Inches & metrc
        /// </summary>
        public static string Round_Face_Opening = "Round Face Opening";

        /// <summary>
        /// Defines form name for opening class
        /// </summary>
        public static string FormName_ReadElementsModless = "FormHtmlReader";

        /// <summary>
        /// Defines the name of the class to find in a list of open forms
        /// </summary>
        public static string FormName_InsertModifyOpenings = "FormInsertModifyOpenings";

        /// <summary>
        /// Structural counterpart of FormName_InsertModifyOpenings, used as a form name in the same
        /// way.
        /// </summary>
        public static string FormName_InsertModifyStructuralOpenings = "FormInsertModifyStructuralOpenings";

        /// <summary>
        /// Get the file name for page source of FormHtml-reader
        /// </summary>
        public static string File_sp_StructuralOpenings = "sp_StructuralOpenings.xml";

        /// <summary>
        /// Get the file name for element grouping of FormHtml-reader
        /// </summary>
        public static string File_grouping_StructuralOpenings = "grouping_StructuralOpenings.xml";

        /// <summary>
        /// Command ids placed into the order lists built by GetInsertModifyOpeningCommandOrder and
        /// GetInsertModifyStructuralOpeningCommandOrder.
        /// </summary>
        public static string menuItemJoinOpenings = "commandJoinOpenings";
        public static string menuItemUnjoinOpenings = "commandUnjoinOpenings";
        public static string menuItemInsertUpdate = "menuItemInsertUpdate";
        public static string menuItemRecheckChanges = "menuItemRecheckChanges";
        /// <summary>
        /// Column key kept as a writable static string, unlike the const column keys above.
        /// </summary>
        public static string ColumnName_PairGuid = "columnPairGuid";
        /// <summary>
        /// These captions are resolved through Mui.Localization once, when the class is first used.
        /// A later change of UI language does not update them unless they are reassigned.
        /// </summary>
        public static string TreeViewElement_Opening = Mui.Localization.GetString("treeViewElementOpening");
        public static string TreeViewElement_New_Opening = Mui.Localization.GetString("treeViewElementNewOpening");
        public static string TreeViewElement_New_Window_Opening = Mui.Localization.GetString("treeViewElementNewWindowOpening");
        public static string TreeViewElement_Damper = Mui.Localization.GetString("treeViewElementDamper");
        public static string TreeViewElement_New_Damper = Mui.Localization.GetString("treeViewElementNewDamper");

        /// <summary>
        /// A shared, writable list, so changes made through it are seen by every caller. After
        /// ALL_MODEL_MARK, the entries are built by casting raw integers to BuiltInParameter. Two
        /// of those values, -1150431 and -1150430, are the same ids that
        /// DefaultInitialOpeningsParameters uses.
        /// </summary>
        public static List<BuiltInParameter> ReadElementsPredefinedParameters = new List<BuiltInParameter>(){ BuiltInParameter.ALL_MODEL_MARK,
                                                                                                                 (BuiltInParameter)(-1114240),
                                                                                                                 (BuiltInParameter)(-1140325),
                                                                                                                 (BuiltInParameter)(-1140324),
                                                                                                                 (BuiltInParameter)(-1140333),
                                                                                                                 (BuiltInParameter)(-1001405),
                                                                                                                 (BuiltInParameter)(-1002107),
                                                                                                                 (BuiltInParameter)(-1150431),
                                                                                                                 (BuiltInParameter)(-1150430),
                                                                                                                 (BuiltInParameter)(-1012100)
                                                                                                            };

        /// <summary>
        /// Parameter names are plain strings, so they are matched by name and not by built-in id.
        /// </summary>
        public static string ParameterName_Slope = "Slope";
        public static string ParameterName_Rotate = "Rotate";

        /// <summary>
        /// Sets the necessary order for the commands at the main page
        /// </summary>
        /// <returns></returns>
        public static List<string> GetMainElementCommandsOrderWithElementViewControl()
        {
            // The shared order can come back null. In that case only the opening commands are
            // returned.
            List<string> list = FenveRex.Extentions.BIDGUI.GlobalConstants.GetMainElementCommandsOrderWithElementViewControl();
            if (list == null)
            {
                list = new List<string>();
            }
            // Inserting at index 0 puts the opening block first. For example, a shared order [A,
            // B] becomes [AgreeWithChanges, UndoChanges, Separator, Join, Unjoin, Separator, A,
            // B].
            list.InsertRange(0, GetInsertModifyOpeningCommandOrder());
            return list;
        }

        /// <summary>
        /// Sets the necessary order for the commands at the main page
        /// </summary>
        /// <returns></returns>
        public static List<string> GetMainElementCommandsOrderForStructuralOpeningsWithElementViewControl()
        {
            // Same null handling as the method above. Only the prepended block differs:
            // insert/update and recheck instead of agree/undo and join/unjoin.
            List<string> list = FenveRex.Extentions.BIDGUI.GlobalConstants.GetMainElementCommandsOrderWithElementViewControl();
            if (list == null)
            {
                list = new List<string>();
            }
            // Result for a shared order [A]: [InsertUpdate, Separator, RecheckChanges, Separator,
            // A].
            list.InsertRange(0, GetInsertModifyStructuralOpeningCommandOrder());
            return list;
        }

        /// <summary>
        /// The block ends with a separator so it stays visually apart from the shared commands that
        /// are appended after it.
        /// </summary>
        public static List<string> GetInsertModifyStructuralOpeningCommandOrder()
        {
            List<string> order = new List<string>();

            order.Add(menuItemInsertUpdate);
            order.Add(FenveRex.Extentions.BIDGUI.GlobalConstants.menuItem_Separator);
            order.Add(menuItemRecheckChanges);
            order.Add(FenveRex.Extentions.BIDGUI.GlobalConstants.menuItem_Separator);
            return order;
        }

        /// <summary>
        /// Two groups, agree/undo and join/unjoin, each closed by a separator. The trailing
        /// separator divides this block from the shared order that follows.
        /// </summary>
        public static List<string> GetInsertModifyOpeningCommandOrder()
        {
            List<string> order = new List<string>();
            order.Add(FenveRex.Extentions.BIDGUI.GlobalConstants.menuItemAgreeWithChanges4TreeView);
            order.Add(FenveRex.Extentions.BIDGUI.GlobalConstants.menuItemUndoChanges4TreeView);
            order.Add(FenveRex.Extentions.BIDGUI.GlobalConstants.menuItem_Separator);
            order.Add(menuItemJoinOpenings);
            order.Add(menuItemUnjoinOpenings);
            order.Add(FenveRex.Extentions.BIDGUI.GlobalConstants.menuItem_Separator);
            return order;
        }

        /// <summary>
        /// List of additional html openings table column that shouldn't be read from Revit.
        /// They are handled separately
        /// </summary>
        /// <returns></returns>
        public static List<string> AdditionalHtmlOpeningColumns()
        {
            // Returns seven keys in a fixed order. The list is new on each call, which
            // AdditionalModelOpeningColumns depends on when it appends.
            List<string> additionalHtmlColumns = new List<string>();
            additionalHtmlColumns.Add(ColumnName_CutOffset);
            additionalHtmlColumns.Add(ColumnName_OpeningShape);
            additionalHtmlColumns.Add(ColumnName_AdditionalTopCutOffset);
            additionalHtmlColumns.Add(ColumnName_AdditionalBottomCutOffset);
            additionalHtmlColumns.Add(ColumnName_Marking);
            additionalHtmlColumns.Add(ColumnName_ElevationCalculationSystem);
            additionalHtmlColumns.Add(ColumnName_ElevationCalculationPosition);
            return additionalHtmlColumns;
        }

        /// <summary>
        /// List of additional model openings table column that shouldn't be read from Revit.
        /// They are handled separately
        /// </summary>
        /// <returns></returns>
        public static List<string> AdditionalModelOpeningColumns()
        {
            // Adds to a freshly built list, so the HTML column list returned by later calls keeps
            // its seven entries. This one has eight.
            List<string> additionalModelOpenningColumns = AdditionalHtmlOpeningColumns();
            additionalModelOpenningColumns.Add(ColumnName_CalculatedElevation);
            return additionalModelOpenningColumns;
        }

        /// <summary>
        /// List of the read only openings' Columns in the main TreeView
        /// </summary>
        /// <returns></returns>
        public static List<string> ReadOnlyModelOpeningColumns()
        {
            // Four keys. ColumnName_CutOffset, ColumnName_Marking and the top and bottom offset
            // columns are not included, so they stay editable in the tree view.
            List<string> readonlyColumns = new List<string>();
            readonlyColumns.Add(ColumnName_OpeningShape);
            readonlyColumns.Add(ColumnName_ElevationCalculationSystem);
            readonlyColumns.Add(ColumnName_ElevationCalculationPosition);
            readonlyColumns.Add(ColumnName_CalculatedElevation);
            return readonlyColumns;
        }

        /// <summary>
        /// Sets the initial grouping
        /// </summary>
        /// <returns></returns>
        public static Dictionary<string, List<string>> DefaultInitialGrouping()
        {
            // A single "Common" group whose order sets the nesting: Category, then Level, Family
            // and Type.
            Dictionary<string, List<string>> result = new Dictionary<string, List<string>>();
            result.Add(GlobalConstantsBid.GroupingCategory_Common, new List<string>());
            result[GlobalConstantsBid.GroupingCategory_Common].Add(GlobalConstantsBid.GroupingParameter_Category);
            result[GlobalConstantsBid.GroupingCategory_Common].Add(GlobalConstantsBid.GroupingParameter_Level);
            result[GlobalConstantsBid.GroupingCategory_Common].Add(GlobalConstantsBid.GroupingParameter_Family);
            result[GlobalConstantsBid.GroupingCategory_Common].Add(GlobalConstantsBid.GroupingParameter_Type);

            return result;
        }

        /// <summary>
        /// Sets the initial grouping for Structural openings
        /// </summary>
        /// <returns></returns>
        public static Dictionary<string, List<string>> DefaultInitialStructuralGrouping()
        {
            // Same keys as DefaultInitialGrouping, but Level comes before Category, so structural
            // openings nest by level first.
            Dictionary<string, List<string>> result = new Dictionary<string, List<string>>();
            result.Add(GlobalConstantsBid.GroupingCategory_Common, new List<string>());
            result[GlobalConstantsBid.GroupingCategory_Common].Add(GlobalConstantsBid.GroupingParameter_Level);
            result[GlobalConstantsBid.GroupingCategory_Common].Add(GlobalConstantsBid.GroupingParameter_Category);
            result[GlobalConstantsBid.GroupingCategory_Common].Add(GlobalConstantsBid.GroupingParameter_Family);
            result[GlobalConstantsBid.GroupingCategory_Common].Add(GlobalConstantsBid.GroupingParameter_Type);

            return result;
        }

        /// <summary>
        /// Sets the initial parameters to be shown
        /// </summary>
        /// <returns></returns>
        public static List<NordeMex.ElementExtentions.ParameterInfo> DefaultInitialOpeningsParameters()
        {
            List<NordeMex.ElementExtentions.ParameterInfo> defInitialOpenningParameters = new List<NordeMex.ElementExtentions.ParameterInfo>();
            // Label and StorageType.Double come from the built-in parameter cast from -1150431.
            // The same integer is also stored as ParameterId, so the raw id and the enum match.
            NordeMex.ElementExtentions.ParameterInfo parInfoCuttingElemId = new NordeMex.ElementExtentions.ParameterInfo(LabelUtils.GetLabelFor((BuiltInParameter)(-1150431)), StorageType.Double);
            parInfoCuttingElemId.ParameterId = -1150431;
            parInfoCuttingElemId.BuiltinParam = (BuiltInParameter)(-1150431);
            // Both entries use the parameter group cast from -5000188.
            parInfoCuttingElemId.ParameterGroup = (BuiltInParameterGroup)(-5000188);
            try
            {
                // If the group label lookup throws, the empty catch leaves Group at whatever
                // ParameterInfo sets by default, and the entry is still added. The GetLabelFor
                // call for the parameter itself is outside any try.
                parInfoCuttingElemId.Group = LabelUtils.GetLabelFor((BuiltInParameterGroup)(-5000188));
            }
            catch
            { }
            defInitialOpenningParameters.Add(parInfoCuttingElemId);

            // Built the same way as the previous entry, but from -1150430 with StorageType.String.
            NordeMex.ElementExtentions.ParameterInfo parInfoComments = new NordeMex.ElementExtentions.ParameterInfo(LabelUtils.GetLabelFor((BuiltInParameter)(-1150430)), StorageType.String);
            parInfoComments.ParameterId = -1150430;
            parInfoComments.BuiltinParam = (BuiltInParameter)(-1150430);
            parInfoComments.ParameterGroup = (BuiltInParameterGroup)(-5000188);
            try
            {
                parInfoComments.Group = LabelUtils.GetLabelFor((BuiltInParameterGroup)(-5000188));
            }
            catch
            { }
            defInitialOpenningParameters.Add(parInfoComments);

            // Two entries, in the order they were added.
            return defInitialOpenningParameters;
        }

        /// <summary>
        /// Sets the initial parameters to be shown
        /// for structural openings
        /// </summary>
        /// <returns></returns>
        public static List<NordeMex.ElementExtentions.ParameterInfo> DefaultInitialStructuralOpeningsParameters()
        {
            List<NordeMex.ElementExtentions.ParameterInfo> defInitialStructuralOpeningParameters = new List<NordeMex.ElementExtentions.ParameterInfo>();
            // Holds one entry, the Mark parameter info supplied by
            // ParameterInfo.GetMarkParameterInfo.
            defInitialStructuralOpeningParameters.Add(NordeMex.ElementExtentions.ParameterInfo.GetMarkParameterInfo());
            return defInitialStructuralOpeningParameters;
        }

        /// <summary>
        /// Gets an element category by the pipe system type
        /// </summary>
        /// <param name="pipeSystemType"></param>
        /// <returns></returns>
        public static ElementCategory GetElementCategoryEnumByPipingSystemType(Autodesk.Revit.DB.Plumbing.PipeSystemType pipeSystemType)
        {
            // Maps system types to categories in groups: two hydronic types to heating, sanitary
            // and vent to sanitary, domestic hot and cold water to plumbing, and four fire
            // protection types to fire protection.
            switch (pipeSystemType)
            {
                case Autodesk.Revit.DB.Plumbing.PipeSystemType.SupplyHydronic:
                case Autodesk.Revit.DB.Plumbing.PipeSystemType.ReturnHydronic:
                    return ElementCategory.PipesHeating;
                case Autodesk.Revit.DB.Plumbing.PipeSystemType.Sanitary:
                case Autodesk.Revit.DB.Plumbing.PipeSystemType.Vent:
                    return ElementCategory.PipesSanitary;
                case Autodesk.Revit.DB.Plumbing.PipeSystemType.DomesticHotWater:
                case Autodesk.Revit.DB.Plumbing.PipeSystemType.DomesticColdWater:
                    return ElementCategory.PipesPlumbing;
                case Autodesk.Revit.DB.Plumbing.PipeSystemType.FireProtectWet:
                case Autodesk.Revit.DB.Plumbing.PipeSystemType.FireProtectDry:
                case Autodesk.Revit.DB.Plumbing.PipeSystemType.FireProtectPreaction:
                case Autodesk.Revit.DB.Plumbing.PipeSystemType.FireProtectOther:
                    return ElementCategory.PipesFireProtection;

            }
            // Any system type not listed, including UndefinedSystemType, gives
            // ElementCategory.None.
            return ElementCategory.None;
        }

        /// <summary>
        /// Gets the category enum of the cutting element
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        public static ElementCategory GetElementCategoryEnumByPelreLiaCutElement(PersistenceData.ElementPair element)
        {
            // A null oElement skips every type test and returns None. The element and its
            // CuttingElement must themselves be non-null.
            if (element.CuttingElement.oElement != null)
            {
                if (element.CuttingElement.oElement is Autodesk.Revit.DB.Plumbing.Pipe)
                {
                    Autodesk.Revit.DB.Plumbing.PipeSystemType pipeSystemType = NordeMex.MepUtils.MepSystemUtils.GetPipeSystemType(element.CuttingElement.oElement);
                    // For an undefined pipe system, the method does not return here and falls
                    // through to None.
                    if (pipeSystemType != Autodesk.Revit.DB.Plumbing.PipeSystemType.UndefinedSystemType)
                    {
                        return GetElementCategoryEnumByPipingSystemType(pipeSystemType);
                    }
                }
                else
                    if (element.CuttingElement.oElement is Autodesk.Revit.DB.Mechanical.Duct)
                {
                    // Only OpeningShape.Rectangle gives RectangularDuct. Any other ElementForm
                    // value is treated as a round duct.
                    if (element.ElementForm == OpeningShape.Rectangle)
                    {
                        return ElementCategory.RectangularDuct;
                    }
                    else
                    {
                        return ElementCategory.RoundDuct;
                    }
                }
                else
                    if (element.CuttingElement.oElement is Autodesk.Revit.DB.Electrical.CableTray)
                {
                    return ElementCategory.CableTrays;
                }
                else
                    if (element.CuttingElement.oElement is Autodesk.Revit.DB.Electrical.Conduit)
                {
                    return ElementCategory.Conduits;
                }
            }
            // Reached for a null element, a pipe with an undefined system, or any type other than
            // Pipe, Duct, CableTray or Conduit.
            return ElementCategory.None;
        }

        /// <summary>
        /// Gets the opening shapes available for the element category
        /// </summary>
        /// <param name="category"></param>
        /// <returns></returns>
        public static List<OpeningShape> GetAvailableShapesForElementCategory(ElementCategory category)
        {
            try
            {
                // Each case builds its own list, so a caller can change the result without
                // affecting later calls.
                switch (category)
                {
                    // Cable trays and sanitary pipes are limited to a rectangle. For example, a
                    // Vent pipe maps to PipesSanitary and so gets [Rectangle].
                    case ElementCategory.CableTrays:
                    case ElementCategory.PipesSanitary:
                        {
                            List<OpeningShape> result = new List<OpeningShape>();
                            result.Add(OpeningShape.Rectangle);
                            return result;
                        }
                    // These six categories allow both shapes, with Round listed first. A duct with
                    // ElementForm Rectangle maps to RectangularDuct and still gets [Round,
                    // Rectangle].
                    case ElementCategory.PipesFireProtection:
                    case ElementCategory.Conduits:
                    case ElementCategory.RectangularDuct:
                    case ElementCategory.PipesHeating:
                    case ElementCategory.PipesPlumbing:
                    case ElementCategory.RoundDuct:
                        {
                            List<OpeningShape> result = new List<OpeningShape>();
                            result.Add(OpeningShape.Round);
                            result.Add(OpeningShape.Rectangle);
                            return result;
                        }
                    // Covers ElementCategory.None and any other category, which get Rectangle
                    // only.
                    default:
                        {
                            List<OpeningShape> result = new List<OpeningShape>();
                            result.Add(OpeningShape.Rectangle);
                            return result;
                        }

                }

            }
            catch
            {

            }
            // Used if anything inside the try throws. It returns the same single-rectangle list as
            // the default case.
            List<OpeningShape> result1 = new List<OpeningShape>();
            result1.Add(OpeningShape.Rectangle);
            return result1;
        }
    }
}
