/*
 * Builds fixed lists of ParameterInfo entries for the standard element property columns used in
 * grouping and column selection. Each entry pairs a name constant with a storage type and a
 * localization key for its caption, and most also set a Revit BuiltInParameter through which the
 * value can be read. Three builders return a new list on each call: common properties, mechanical
 * properties (system, space, zone), and a combined list that always holds Type and Mark and adds
 * the full grouping set only when its flag is true. A fourth method appends plain column names to
 * a list the caller owns. The order within each list is the order of the Add calls.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using NordeMex.ElementExtentions;
using NordeMex.Global;
using NordeMex.GlobalConstants;

namespace FenveRex.Extentions.BIDGUI.BidDataTableBuilder
{
    /// <summary>
    /// Standard element property columns offered for grouping and column selection in the quantity
    /// table.
    /// </summary>
    public class BidDataBidGroupingConstants
    {
        //===================================================================
        public static List<ParameterInfo> GetBidGroupingCommonParameterInfos()
        {
            // A new list is created on every call, so a caller that adds or removes entries does
            // not change what later calls return.
            List<ParameterInfo> parameterInfos = new List<ParameterInfo>();
            // Mark comes from a ParameterInfo factory method, as Type does below, so its name,
            // storage type and built-in parameter are set there and not in this class.
            parameterInfos.Add(ParameterInfo.GetMarkParameterInfo());
            ParameterInfo pi = new ParameterInfo(GlobalConstantsBid.ParameterName_Type_Mark, StorageType.String, "globalCaptionTypeMark");
            // BuiltinParam is assigned after construction; an entry that skips this step has no
            // built-in parameter to read its value through.
            pi.BuiltinParam = BuiltInParameter.ALL_MODEL_TYPE_MARK;
            parameterInfos.Add(pi);

            // Document has no built-in parameter and has no BuiltinParam set, so its value cannot
            // be read through one.
            parameterInfos.Add(new ParameterInfo(GlobalConstantsBid.ParameterName_Document, StorageType.String, "globalCaptionDocument"));
            // Id is created with Integer storage, unlike the text columns around it, and reads the
            // element id through ID_PARAM.
            pi = new ParameterInfo(GlobalConstantsBid.ParameterName_Id, StorageType.Integer, "globalCaptionId");
            pi.BuiltinParam = BuiltInParameter.ID_PARAM;
            parameterInfos.Add(pi);

            // Category is read as text through ELEM_CATEGORY_PARAM.
            pi = new ParameterInfo(GlobalConstantsBid.ParameterName_Category, StorageType.String, "globalCaptionCategory");
            pi.BuiltinParam = BuiltInParameter.ELEM_CATEGORY_PARAM;
            parameterInfos.Add(pi);

            // Phase is stored as an element id, not text, so consumers must resolve it to a name.
            pi = new ParameterInfo(GlobalConstantsBid.ParameterName_Phase, StorageType.ElementId, "globalCaptionPhase");
            // PHASE_CREATED gives the phase in which the element was created.
            pi.BuiltinParam = BuiltInParameter.PHASE_CREATED;
            parameterInfos.Add(pi);

            // Family is read as text through ELEM_FAMILY_PARAM.
            pi = new ParameterInfo(GlobalConstantsBid.ParameterName_Family, StorageType.String, "globalCaptionFamily");
            pi.BuiltinParam = BuiltInParameter.ELEM_FAMILY_PARAM;
            parameterInfos.Add(pi);

            // Type is added right after Family, so the two appear together in the list.
            parameterInfos.Add(ParameterInfo.GetTypeParameterInfo());

            // Level maps to the free-host parameter rather than a level id, so the value is read
            // as a string.
            pi = new ParameterInfo(GlobalConstantsBid.ParameterName_Level, StorageType.String, "globalCaptionLevel");
            pi.BuiltinParam = BuiltInParameter.INSTANCE_FREE_HOST_PARAM;
            parameterInfos.Add(pi);

            // The list holds nine entries in this order: Mark, Type Mark, Document, Id, Category,
            // Phase, Family, Type, Level.
            return parameterInfos;
        }   
        //===================================================================
        public static List<ParameterInfo> GetBidGroupingMechanicalParameterInfos()
        {
            // Each of the five entries added here is String storage and sets a built-in parameter.
            List<ParameterInfo> parameterInfos = new List<ParameterInfo>();

            // System Name is read through RBS_SYSTEM_NAME_PARAM.
            ParameterInfo pi = new ParameterInfo(GlobalConstantsBid.ParameterName_System_Name, StorageType.String, "globalCaptionSystemName");
            pi.BuiltinParam = BuiltInParameter.RBS_SYSTEM_NAME_PARAM;
            parameterInfos.Add(pi);

            // The System Type column reads RBS_SYSTEM_CLASSIFICATION_PARAM, so its value is the
            // system classification.
            pi = new ParameterInfo(GlobalConstantsBid.ParameterName_System_Type, StorageType.String, "globalCaptionSystemType");
            pi.BuiltinParam = BuiltInParameter.RBS_SYSTEM_CLASSIFICATION_PARAM;
            parameterInfos.Add(pi);

            // Space Name and Space Number use ROOM_NAME and ROOM_NUMBER, the same built-in
            // parameters as the room columns in the grouping list.
            pi = new ParameterInfo(GlobalConstantsBid.ParameterName_Space_Name, StorageType.String, "globalCaptionSpaceName");
            pi.BuiltinParam = BuiltInParameter.ROOM_NAME;
            parameterInfos.Add(pi);

            pi = new ParameterInfo(GlobalConstantsBid.ParameterName_Space_Number, StorageType.String, "globalCaptionSpaceNumber");
            pi.BuiltinParam = BuiltInParameter.ROOM_NUMBER;
            parameterInfos.Add(pi);

            // Zone Name takes its name from GlobalConstants, while every other entry in this
            // method uses GlobalConstantsBid.
            pi = new ParameterInfo(GlobalConstants.ParameterName_Zone_Name, StorageType.String, "globalCaptionZoneName");
            pi.BuiltinParam = BuiltInParameter.AREA_ZONE_NAME;
            parameterInfos.Add(pi);

            // Five entries are returned in this order: System Name, System Type, Space Name, Space
            // Number, Zone Name.
            return parameterInfos;
        }

        //===================================================================
        public static List<ParameterInfo> GetBidGroupingParameterInfos(bool addBidGouping)
        {
            // Both branches start from the same two entries; the flag only decides whether the
            // long grouping set is appended after them.
            List<ParameterInfo> parameterInfos = new List<ParameterInfo>();
            // Type comes first here, whereas the common list starts with Mark and puts Type near
            // the end.
            parameterInfos.Add(ParameterInfo.GetTypeParameterInfo());
            // pi is declared without a value because it is only used inside the flag branch.
            ParameterInfo pi;           

            parameterInfos.Add(ParameterInfo.GetMarkParameterInfo());

            // With the flag false, the method returns just Type and Mark; with it true, 39 more
            // entries follow, for 41 in all.
            if (addBidGouping)
            {
                // As in the common list, Document is added without a built-in parameter.
                parameterInfos.Add(new ParameterInfo(GlobalConstantsBid.ParameterName_Document, StorageType.String, "globalCaptionDocument"));

                // Id, Category, Phase, Family and Level use the same names, storage types and
                // built-in parameters as in the common list.
                pi = new ParameterInfo(GlobalConstantsBid.ParameterName_Id, StorageType.Integer, "globalCaptionId");
                pi.BuiltinParam = BuiltInParameter.ID_PARAM;
                parameterInfos.Add(pi);

                pi = new ParameterInfo(GlobalConstantsBid.ParameterName_Category, StorageType.String, "globalCaptionCategory");
                pi.BuiltinParam = BuiltInParameter.ELEM_CATEGORY_PARAM;
                parameterInfos.Add(pi);

                pi = new ParameterInfo(GlobalConstantsBid.ParameterName_Phase, StorageType.ElementId, "globalCaptionPhase");
                pi.BuiltinParam = BuiltInParameter.PHASE_CREATED;
                parameterInfos.Add(pi);

                pi = new ParameterInfo(GlobalConstantsBid.ParameterName_Family, StorageType.String, "globalCaptionFamily");
                pi.BuiltinParam = BuiltInParameter.ELEM_FAMILY_PARAM;
                parameterInfos.Add(pi);

                pi = new ParameterInfo(GlobalConstantsBid.ParameterName_Level, StorageType.String, "globalCaptionLevel");
                pi.BuiltinParam = BuiltInParameter.INSTANCE_FREE_HOST_PARAM;
                parameterInfos.Add(pi);

                //column order is set in BidDataTableBuilder.BidDataBidGroupingConstants.GetBidGroupingParameterInfos(bool addBidGouping)

                pi = new ParameterInfo(GlobalConstantsBid.ParameterName_Department, StorageType.String, "globalCaptionDepartment");
                // Department is read through ROOM_DEPARTMENT.
                pi.BuiltinParam = BuiltInParameter.ROOM_DEPARTMENT;
                parameterInfos.Add(pi);

                pi = new ParameterInfo(GlobalConstantsBid.ParameterName_Room_Name, StorageType.String, "globalCaptionRoomName");
                // Rooms and spaces share ROOM_NAME and ROOM_NUMBER and differ only by column name,
                // so both pairs resolve to the same built-in parameters.
                pi.BuiltinParam = BuiltInParameter.ROOM_NAME;
                parameterInfos.Add(pi);

                pi = new ParameterInfo(GlobalConstantsBid.ParameterName_Room_Number, StorageType.String, "globalCaptionRoomNumber");
                pi.BuiltinParam = BuiltInParameter.ROOM_NUMBER;
                parameterInfos.Add(pi);

                pi = new ParameterInfo(GlobalConstantsBid.ParameterName_Space_Name, StorageType.String, "globalCaptionSpaceName");
                pi.BuiltinParam = BuiltInParameter.ROOM_NAME;
                parameterInfos.Add(pi);

                pi = new ParameterInfo(GlobalConstantsBid.ParameterName_Space_Number, StorageType.String, "globalCaptionSpaceNumber");
                pi.BuiltinParam = BuiltInParameter.ROOM_NUMBER;
                parameterInfos.Add(pi);

                // Zone Name again uses GlobalConstants and not GlobalConstantsBid.
                pi = new ParameterInfo(GlobalConstants.ParameterName_Zone_Name, StorageType.String, "globalCaptionZoneName");
                pi.BuiltinParam = BuiltInParameter.AREA_ZONE_NAME;
                parameterInfos.Add(pi);

                // System Name and System Type use the same built-in parameters as the mechanical
                // list.
                pi = new ParameterInfo(GlobalConstantsBid.ParameterName_System_Name, StorageType.String, "globalCaptionSystemName");
                pi.BuiltinParam = BuiltInParameter.RBS_SYSTEM_NAME_PARAM;
                parameterInfos.Add(pi);

                pi = new ParameterInfo(GlobalConstantsBid.ParameterName_System_Type, StorageType.String, "globalCaptionSystemType");
                pi.BuiltinParam = BuiltInParameter.RBS_SYSTEM_CLASSIFICATION_PARAM;
                parameterInfos.Add(pi);

                // Type Mark comes after the system columns here, while in the common list it is
                // the second entry.
                pi = new ParameterInfo(GlobalConstantsBid.ParameterName_Type_Mark, StorageType.String, "globalCaptionTypeMark");
                pi.BuiltinParam = BuiltInParameter.ALL_MODEL_TYPE_MARK;
                parameterInfos.Add(pi);

                // Host ID reads HOST_ID_PARAM but is created with String storage, unlike the
                // Integer Id column above.
                pi = new ParameterInfo(GlobalConstantsBid.ParameterName_Host_ID, StorageType.String, "globalCaptionHostID");
                pi.BuiltinParam = BuiltInParameter.HOST_ID_PARAM;
                parameterInfos.Add(pi);

                // From here on, host, assembly and group columns have no built-in parameter and
                // are filled in by name only.
                parameterInfos.Add(new ParameterInfo(GlobalConstantsBid.ParameterName_Functionality, StorageType.String, "globalCaptionFunctionality"));
                parameterInfos.Add(new ParameterInfo(GlobalConstantsBid.ParameterName_Host_Category, StorageType.String, "globalCaptionHostCategory"));
                parameterInfos.Add(new ParameterInfo(GlobalConstantsBid.ParameterName_Host_Family, StorageType.String, "globalCaptionHostFamily"));
                parameterInfos.Add(new ParameterInfo(GlobalConstantsBid.ParameterName_Host_Type, StorageType.String, "globalCaptionHostType"));
                parameterInfos.Add(new ParameterInfo(GlobalConstantsBid.ParameterName_Host_Mark, StorageType.String, "globalCaptionHostMark"));
                parameterInfos.Add(new ParameterInfo(GlobalConstantsBid.ParameterName_Host_Comments, StorageType.String, "globalCaptionHostComments"));
                parameterInfos.Add(new ParameterInfo(GlobalConstantsBid.ParameterName_Host_Keynote, StorageType.String, "globalCaptionHostKeynote"));
                parameterInfos.Add(new ParameterInfo(GlobalConstantsBid.ParameterName_Host_Type_Mark, StorageType.String, "globalCaptionHostTypeMark"));
                // The host type description, fire rating, assembly code, assembly description and
                // manufacturer entries take their names from ColumnName_ constants instead of
                // ParameterName_ ones.
                parameterInfos.Add(new ParameterInfo(GlobalConstantsBid.ColumnName_Host_Type_Description, StorageType.String, "globalCaptionHostTypeDescription"));
                parameterInfos.Add(new ParameterInfo(GlobalConstantsBid.ColumnName_Host_Type_FireRating, StorageType.String, "globalCaptionHostTypeFireRating"));
                parameterInfos.Add(new ParameterInfo(GlobalConstantsBid.ColumnName_Host_Type_AssemblyCode, StorageType.String, "globalCaptionHostTypeAssemblyCode"));
                parameterInfos.Add(new ParameterInfo(GlobalConstantsBid.ColumnName_Host_Type_AssemblyDescription, StorageType.String, "globalCaptionAssemblyDescription"));
                parameterInfos.Add(new ParameterInfo(GlobalConstantsBid.ColumnName_Host_Type_Manufacturer, StorageType.String, "globalCaptionHostTypeManufacturer"));
                // Nest Level is the only Integer entry in this branch without a built-in
                // parameter.
                parameterInfos.Add(new ParameterInfo(GlobalConstantsBid.ParameterName_NestLevel, StorageType.Integer, "globalCaptionNestLevel"));
                parameterInfos.Add(new ParameterInfo(GlobalConstantsBid.ParameterName_Assembly_Category, StorageType.String, "globalCaptionAssemblyCategory"));
                parameterInfos.Add(new ParameterInfo(GlobalConstantsBid.ParameterName_Assembly_Family, StorageType.String, "globalCaptionAssemblyFamily"));
                parameterInfos.Add(new ParameterInfo(GlobalConstantsBid.ParameterName_Assembly_Type, StorageType.String, "globalCaptionAssemblyType"));
                parameterInfos.Add(new ParameterInfo(GlobalConstantsBid.ParameterName_Assembly_Mark, StorageType.String, "globalCaptionAssemblyMark"));
                // Assembly ID and Group ID are String storage, unlike the Integer Id column.
                parameterInfos.Add(new ParameterInfo(GlobalConstantsBid.ParameterName_Assembly_ID, StorageType.String, "globalCaptionAssemblyID"));
                parameterInfos.Add(new ParameterInfo(GlobalConstantsBid.ParameterName_Group_Name, StorageType.String, "globalCaptionGroupName"));
                parameterInfos.Add(new ParameterInfo(GlobalConstantsBid.ParameterName_Group_ID, StorageType.String, "globalCaptionGroupID"));

                // These two columns use literal parameter names instead of shared constants, so
                // renaming the constants does not affect them.
                parameterInfos.Add(new ParameterInfo("BID_Phase", StorageType.String, "globalCaptionBID_Phase"));
                parameterInfos.Add(new ParameterInfo("BID_Keynote", StorageType.String, "globalCaptionBID_Keynote"));
            }

            // With the flag true, the returned list holds 41 entries: Type, Mark, then the 39
            // grouping columns in the order they were added.
            return parameterInfos;
        }
        //===================================================================
        //columns seelction settings
        public static void AddCurentElementParameters(List<string> currentElementParameters)
        {
            // Mark is not in this list, and Type uses the general constant rather than the bid
            // one.
            currentElementParameters.Add(GlobalConstants.ParameterName_Type);
            // Names are appended to the caller's list without clearing it or checking for
            // duplicates, so calling this twice on the same list adds every name twice; a null
            // list throws on the first Add.
            currentElementParameters.Add(GlobalConstantsBid.ParameterName_Document);
            currentElementParameters.Add(GlobalConstantsBid.ParameterName_Id);
            currentElementParameters.Add(GlobalConstantsBid.ParameterName_Category);
            currentElementParameters.Add(GlobalConstantsBid.ParameterName_Phase);
            currentElementParameters.Add(GlobalConstantsBid.ParameterName_Family);
            currentElementParameters.Add(GlobalConstantsBid.ParameterName_Type_Mark);
            currentElementParameters.Add(GlobalConstantsBid.ParameterName_Level);
            // Room Name and Room Number are listed, but Department is not, and neither are the
            // system, host category, assembly or group columns from the grouping list.
            currentElementParameters.Add(GlobalConstantsBid.ParameterName_Room_Name);
            currentElementParameters.Add(GlobalConstantsBid.ParameterName_Room_Number);
            currentElementParameters.Add(GlobalConstantsBid.ParameterName_Functionality);
            currentElementParameters.Add(GlobalConstantsBid.ParameterName_Host_Family);
            currentElementParameters.Add(GlobalConstantsBid.ParameterName_Host_Type);
            currentElementParameters.Add(GlobalConstantsBid.ParameterName_Host_Mark);
            currentElementParameters.Add(GlobalConstantsBid.ParameterName_Host_Type_Mark);
            // The host type columns use the same ColumnName_ constants as the grouping list.
            currentElementParameters.Add(GlobalConstantsBid.ColumnName_Host_Type_Description);
            currentElementParameters.Add(GlobalConstantsBid.ColumnName_Host_Type_FireRating);
            currentElementParameters.Add(GlobalConstantsBid.ColumnName_Host_Type_AssemblyCode);
            currentElementParameters.Add(GlobalConstantsBid.ColumnName_Host_Type_AssemblyDescription);
            currentElementParameters.Add(GlobalConstantsBid.ColumnName_Host_Type_Manufacturer);
            currentElementParameters.Add(GlobalConstantsBid.ParameterName_Host_Keynote);
            currentElementParameters.Add(GlobalConstantsBid.ParameterName_Host_Comments);
            currentElementParameters.Add(GlobalConstantsBid.ParameterName_Host_ID);
            // Space Name, Space Number and Zone Name are listed even though the mechanical list
            // also covers them.
            currentElementParameters.Add(GlobalConstantsBid.ParameterName_Space_Name);
            currentElementParameters.Add(GlobalConstantsBid.ParameterName_Space_Number);
            currentElementParameters.Add(GlobalConstants.ParameterName_Zone_Name);
            // Nest Level is the last of the 27 names this method appends.
            currentElementParameters.Add(GlobalConstantsBid.ParameterName_NestLevel);
        }
        //===================================================================
        //===================================================================
    }
}
