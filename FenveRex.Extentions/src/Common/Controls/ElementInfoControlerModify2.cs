/*
 * Builds the list of groups and fields that an element-info form can show, loads or seeds the
 * user's chosen parameter columns from an XML file, and works out which groups and fields are
 * currently selected. GetFilter does the main work: it adds seven fixed groups and the built-in
 * fields, appends one field per entry in the selected-parameters file, then reads the stored
 * selection and writes a default one when it is missing or has no fields. Init sets the two file
 * names that GetFilter and DefaultColumnsInitialization use, so it has to run before them when
 * files are kept per category. GetAgregattedGroups and CheckFilterSelected4Delete both call
 * GetFilter first and then reduce its selection, the first to flag values and the second to a list
 * of field names. Defaults come from DefaultConfiguration when it is set, and otherwise from
 * FormDefaultParameters, FormDefaultGrouping and a fallback of Level in the Common group.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using NordeMex.Global;
using FenveRex.Extentions.Common.Controls.DataSerializations;
using NordeMex.ElementExtentions;
using FenveRex.Extentions.Utilities;
using FenveRex.Extentions.Common.Controls.Modify2.Controllers;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using ElementFilter = FenveRex.Extentions.Common.Controls.DataSerializations.ElementFilter;
using NordeMex.GlobalConstants;
using FieldOrderParameter = FenveRex.Extentions.BIDGUI.BidDataFormInfoPersistance.FieldOrderParameter;

namespace FenveRex.Extentions.Common.Controls
{
    /// <summary>
    /// Holds two file names (grouping and selected parameters) plus optional default sources. Every
    /// public operation here reads or writes through those names, so one instance with changed
    /// names now points at a different pair of files.
    /// </summary>
    public class ElementInfoControlerModify2 : ElementInfoControler
    {
        /// <summary>
        /// When non-null, both default paths (selected parameters and selected filter) are passed
        /// to this object and the local fallbacks below are not used.
        /// </summary>
        public DefaultConfigurationControler DefaultConfiguration;
        public string LibraryLocation;
        /// <summary>
        /// Parameter list written to the selected-parameters file when that file cannot be read. A
        /// null or empty list makes DefaultColumnsInitialization write a single mark parameter
        /// instead.
        /// </summary>
        public List<ParameterInfo> FormDefaultParameters;
        /// <summary>
        /// Maps a group name to the field names selected by default in it. SetDefaultFilterSelected
        /// skips entries whose list is null or empty, so such a group is not selected.
        /// </summary>
        public Dictionary<string, List<string>> FormDefaultGrouping;

        /// <summary>
        /// Start from the default file names. Init replaces each one only when given a non-empty
        /// string.
        /// </summary>
        public string groupingFileName = GlobalConstantsBid.File_grouping_Default;
        public string selectedParametersFileName = GlobalConstantsBid.File_sp_Default;

        /// <summary>
        /// Keeps both default file names, as no Init call happens here.
        /// </summary>
        public ElementInfoControlerModify2()
        {
        }

        /// <summary>
        /// Passes both names to Init, so a null or empty argument keeps the matching default file
        /// name.
        /// </summary>
        public ElementInfoControlerModify2(string serializationName, string selectedParametersFileName, List<ParameterInfo> defaultParameters = null)
        {
            Init(serializationName, selectedParametersFileName);
        }

        /// <summary>
        /// A null or empty argument leaves the current value as it is. On a reused instance that
        /// means the name from an earlier Init is kept, not the default.
        /// </summary>
        public void Init(string serializationName, string selectedParametersFileName)
        {
            if (!string.IsNullOrEmpty(serializationName))
            {
                this.groupingFileName = serializationName;
            }
            if (!string.IsNullOrEmpty(selectedParametersFileName))
            {
                this.selectedParametersFileName = selectedParametersFileName;
            }
        }

        /// <summary>
        /// Both outputs start as null and every exception is swallowed. If a failure happens after
        /// filter is assigned near the end, filter is returned while filterSelected may still be
        /// null, so callers must check each output on its own.
        /// </summary>
        public override void GetFilter(out ElementFilter filter, out ElementFilterSelected filterSelected)
        {
            filter = null;
            filterSelected = null;

            try
            {
                var elementFilter = new ElementFilter();
                elementFilter.Fields = new List<DataSerializations.Field>();
                elementFilter.Groups = new List<DataSerializations.Group>();
                // The grouping file name is put on the filter object before DeserializeSelected
                // and SerializeSelected are called on that same object at the end of this method.
                elementFilter.SerializationName = groupingFileName;

                #region Groups(GroupingCategory)
                // Seven groups are added in a fixed order. Each field below points to its group by
                // copying the group's Name into GroupCollection, so a field and its group match by
                // string.
                var gArchitectural = new DataSerializations.Group();
                gArchitectural.Name = GlobalConstantsBid.GroupingCategory_Architectural;
                gArchitectural.mlCode = "globalCaptionArchitectural";
                elementFilter.Groups.Add(gArchitectural);

                var gCommon = new DataSerializations.Group();
                gCommon.Name = GlobalConstantsBid.GroupingCategory_Common;
                gCommon.mlCode = "globalCaptionCommon";
                elementFilter.Groups.Add(gCommon);

                var gMechanical = new DataSerializations.Group();
                gMechanical.Name = GlobalConstantsBid.GroupingCategory_Mechanical;
                gMechanical.mlCode = "globalCaptionMechanical";
                elementFilter.Groups.Add(gMechanical);

                var gCosts = new DataSerializations.Group();
                gCosts.Name = GlobalConstantsBid.GroupingCategory_Costs;
                gCosts.mlCode = "globalCaptionCosts";
                elementFilter.Groups.Add(gCosts);

                var gHost = new DataSerializations.Group();
                gHost.Name = GlobalConstantsBid.GroupingCategory_Host;
                gHost.mlCode = "globalCaptionHost";
                elementFilter.Groups.Add(gHost);

                var gSelectedParameters = new DataSerializations.Group();
                // The fields in this group are not listed here. They come from the
                // selected-parameters file, or from the default path, in the region further down.
                gSelectedParameters.Name = GlobalConstantsBid.GroupingCategory_Selected_Parameters;//selected
                gSelectedParameters.mlCode = "globalCaptionSelectedParemeters";
                elementFilter.Groups.Add(gSelectedParameters);

                var gAssembly = new DataSerializations.Group();
                gAssembly.Name = GlobalConstantsBid.GroupingCategory_Assembly;
                gAssembly.mlCode = "globalCaptionAssembly";
                elementFilter.Groups.Add(gAssembly);
                #endregion Groups

                #region Fields

                #region gCommon
                // Document is the only built-in field that gets a fieldOrderIndex entry, at
                // position 0 within Common. All other fields leave fieldOrderIndex unset.
                var fieldDocument = new DataSerializations.Field();
                fieldDocument.Name = GlobalConstantsBid.ParameterName_Document;
                fieldDocument.mlCode = "globalCaptionDocument";
                fieldDocument.GroupCollection = new List<string>();
                fieldDocument.GroupCollection.Add(gCommon.Name);
                fieldDocument.fieldOrderIndex = new List<FieldOrderParameter>();
                var fieldDocumentFieldOrderParameter = new FieldOrderParameter(fieldDocument.Name, gCommon.Name, 0);
                fieldDocument.fieldOrderIndex.Add(fieldDocumentFieldOrderParameter);
                elementFilter.Fields.Add(fieldDocument);

                // Level is also the field used as the fallback selection whenever no stored or
                // configured selection is usable.
                var fieldLevel = new DataSerializations.Field();
                fieldLevel.Name = GlobalConstantsBid.ParameterName_Level;
                fieldLevel.mlCode = "globalCaptionLevel";
                fieldLevel.GroupCollection = new List<string>();
                fieldLevel.GroupCollection.Add(gCommon.Name);
                elementFilter.Fields.Add(fieldLevel);

                var fieldCategory = new DataSerializations.Field();
                fieldCategory.Name = GlobalConstantsBid.ParameterName_Category;
                fieldCategory.mlCode = "globalCaptionCategory";
                fieldCategory.GroupCollection = new List<string>();
                fieldCategory.GroupCollection.Add(gCommon.Name);
                elementFilter.Fields.Add(fieldCategory);

                var fieldFamily = new DataSerializations.Field();
                fieldFamily.Name = GlobalConstantsBid.ParameterName_Family;
                fieldFamily.mlCode = "globalCaptionFamily";
                fieldFamily.GroupCollection = new List<string>();
                fieldFamily.GroupCollection.Add(gCommon.Name);
                elementFilter.Fields.Add(fieldFamily);

                var fieldTypeName = new DataSerializations.Field();
                fieldTypeName.Name = GlobalConstants.ParameterName_Type;
                fieldTypeName.mlCode = "globalCaptionType";
                fieldTypeName.GroupCollection = new List<string>();
                fieldTypeName.GroupCollection.Add(gCommon.Name);
                elementFilter.Fields.Add(fieldTypeName);

                var fieldTypeMark = new DataSerializations.Field();
                fieldTypeMark.Name = GlobalConstantsBid.ParameterName_Type_Mark;
                fieldTypeMark.mlCode = "globalCaptionTypeMark";
                fieldTypeMark.GroupCollection = new List<string>();
                fieldTypeMark.GroupCollection.Add(gCommon.Name);
                elementFilter.Fields.Add(fieldTypeMark);

                var fieldPhase = new DataSerializations.Field();
                fieldPhase.Name = GlobalConstantsBid.ParameterName_Phase;
                fieldPhase.mlCode = "globalCaptionPhase";
                fieldPhase.GroupCollection = new List<string>();
                fieldPhase.GroupCollection.Add(gCommon.Name);
                elementFilter.Fields.Add(fieldPhase);

                var fieldMark = new DataSerializations.Field();
                fieldMark.Name = GlobalConstants.ParameterName_Mark;
                fieldMark.mlCode = "globalCaptionMark";
                fieldMark.GroupCollection = new List<string>();
                fieldMark.GroupCollection.Add(gCommon.Name);
                elementFilter.Fields.Add(fieldMark);

                var fieldId = new DataSerializations.Field();
                fieldId.Name = GlobalConstantsBid.ParameterName_Id;
                fieldId.mlCode = "globalCaptionId";
                fieldId.GroupCollection = new List<string>();
                fieldId.GroupCollection.Add(gCommon.Name);
                elementFilter.Fields.Add(fieldId);

                var fieldNestLevel = new DataSerializations.Field();
                fieldNestLevel.Name = GlobalConstantsBid.ParameterName_NestLevel;
                fieldNestLevel.mlCode = "globalCaptionNestLevel";
                fieldNestLevel.GroupCollection = new List<string>();
                fieldNestLevel.GroupCollection.Add(gCommon.Name);
                elementFilter.Fields.Add(fieldNestLevel);

                #endregion gCommon

                #region gMechanical
                // The Mechanical fields are system type, system name, zone name, space name and
                // space number, each a member of that single group.
                var fieldSystemType = new DataSerializations.Field();
                fieldSystemType.Name = GlobalConstantsBid.ParameterName_System_Type;
                fieldSystemType.mlCode = "globalCaptionSystemType";
                fieldSystemType.GroupCollection = new List<string>();
                fieldSystemType.GroupCollection.Add(gMechanical.Name);
                elementFilter.Fields.Add(fieldSystemType);

                var fieldSystemName = new DataSerializations.Field();
                fieldSystemName.Name = GlobalConstantsBid.ParameterName_System_Name;
                fieldSystemName.mlCode = "globalCaptionSystemName";
                fieldSystemName.GroupCollection = new List<string>();
                fieldSystemName.GroupCollection.Add(gMechanical.Name);
                elementFilter.Fields.Add(fieldSystemName);

                var fieldZoneName = new DataSerializations.Field();
                fieldZoneName.Name = GlobalConstants.ParameterName_Zone_Name;
                fieldZoneName.mlCode = "globalCaptionZoneName";
                fieldZoneName.GroupCollection = new List<string>();
                fieldZoneName.GroupCollection.Add(gMechanical.Name);
                elementFilter.Fields.Add(fieldZoneName);

                var fieldSpaceName = new DataSerializations.Field();
                fieldSpaceName.Name = GlobalConstantsBid.ParameterName_Space_Name;
                fieldSpaceName.mlCode = "globalCaptionSpaceName";
                fieldSpaceName.GroupCollection = new List<string>();
                fieldSpaceName.GroupCollection.Add(gMechanical.Name);
                elementFilter.Fields.Add(fieldSpaceName);

                var fieldSpaceNumber = new DataSerializations.Field();
                fieldSpaceNumber.Name = GlobalConstantsBid.ParameterName_Space_Number;
                fieldSpaceNumber.mlCode = "globalCaptionSpaceNumber";
                fieldSpaceNumber.GroupCollection = new List<string>();
                fieldSpaceNumber.GroupCollection.Add(gMechanical.Name);
                elementFilter.Fields.Add(fieldSpaceNumber);
                #endregion gMechanical

                #region gArchitectural
                // The Architectural group has three fields: department, room name and room number.
                var fieldDepartment = new DataSerializations.Field();
                fieldDepartment.Name = GlobalConstantsBid.ParameterName_Department;
                fieldDepartment.mlCode = "globalCaptionDepartment";
                fieldDepartment.GroupCollection = new List<string>();
                fieldDepartment.GroupCollection.Add(gArchitectural.Name);
                elementFilter.Fields.Add(fieldDepartment);

                var fieldRoomName = new DataSerializations.Field();
                fieldRoomName.Name = GlobalConstantsBid.ParameterName_Room_Name;
                fieldRoomName.mlCode = "globalCaptionRoomName";
                fieldRoomName.GroupCollection = new List<string>();
                fieldRoomName.GroupCollection.Add(gArchitectural.Name);
                elementFilter.Fields.Add(fieldRoomName);

                var fieldRoomNumber = new DataSerializations.Field();
                fieldRoomNumber.Name = GlobalConstantsBid.ParameterName_Room_Number;
                fieldRoomNumber.mlCode = "globalCaptionRoomNumber";
                fieldRoomNumber.GroupCollection = new List<string>();
                fieldRoomNumber.GroupCollection.Add(gArchitectural.Name);
                elementFilter.Fields.Add(fieldRoomNumber);
                #endregion gArchitectural

                #region gHost

                // Host fields describe the element's host. From type description to type
                // manufacturer the names come from ColumnName_ constants rather than
                // ParameterName_ ones.
                var fieldHostCategory = new DataSerializations.Field();
                fieldHostCategory.Name = GlobalConstantsBid.ParameterName_Host_Category;
                fieldHostCategory.mlCode = "globalCaptionHostCategory";
                fieldHostCategory.GroupCollection = new List<string>();
                fieldHostCategory.GroupCollection.Add(gHost.Name);
                elementFilter.Fields.Add(fieldHostCategory);

                var fieldHostFamily = new DataSerializations.Field();
                fieldHostFamily.Name = GlobalConstantsBid.ParameterName_Host_Family;
                fieldHostFamily.mlCode = "globalCaptionHostFamily";
                fieldHostFamily.GroupCollection = new List<string>();
                fieldHostFamily.GroupCollection.Add(gHost.Name);
                elementFilter.Fields.Add(fieldHostFamily);

                var fieldHostType = new DataSerializations.Field();
                fieldHostType.Name = GlobalConstantsBid.ParameterName_Host_Type;
                fieldHostType.mlCode = "globalCaptionHostType";
                fieldHostType.GroupCollection = new List<string>();
                fieldHostType.GroupCollection.Add(gHost.Name);
                elementFilter.Fields.Add(fieldHostType);

                var fieldHostMark = new DataSerializations.Field();
                fieldHostMark.Name = GlobalConstantsBid.ParameterName_Host_Mark;
                fieldHostMark.mlCode = "globalCaptionHostMark";
                fieldHostMark.GroupCollection = new List<string>();
                fieldHostMark.GroupCollection.Add(gHost.Name);
                elementFilter.Fields.Add(fieldHostMark);

                var fieldHostKeynote = new DataSerializations.Field();
                fieldHostKeynote.Name = GlobalConstantsBid.ParameterName_Host_Keynote;
                fieldHostKeynote.mlCode = "globalCaptionHostKeynote";
                fieldHostKeynote.GroupCollection = new List<string>();
                fieldHostKeynote.GroupCollection.Add(gHost.Name);
                elementFilter.Fields.Add(fieldHostKeynote);

                var fieldHostTypeMark = new DataSerializations.Field();
                fieldHostTypeMark.Name = GlobalConstantsBid.ParameterName_Host_Type_Mark;
                fieldHostTypeMark.mlCode = "globalCaptionHostTypeMark";
                fieldHostTypeMark.GroupCollection = new List<string>();
                fieldHostTypeMark.GroupCollection.Add(gHost.Name);
                elementFilter.Fields.Add(fieldHostTypeMark);

                var fieldHostTypeDescription = new DataSerializations.Field();
                fieldHostTypeDescription.Name = GlobalConstantsBid.ColumnName_Host_Type_Description;
                fieldHostTypeDescription.mlCode = "globalCaptionHostTypeDescription";
                fieldHostTypeDescription.GroupCollection = new List<string>();
                fieldHostTypeDescription.GroupCollection.Add(gHost.Name);
                elementFilter.Fields.Add(fieldHostTypeDescription);

                var fieldHostTypeFireRating = new DataSerializations.Field();
                fieldHostTypeFireRating.Name = GlobalConstantsBid.ColumnName_Host_Type_FireRating;
                fieldHostTypeFireRating.mlCode = "globalCaptionHostTypeFireRating";
                fieldHostTypeFireRating.GroupCollection = new List<string>();
                fieldHostTypeFireRating.GroupCollection.Add(gHost.Name);
                elementFilter.Fields.Add(fieldHostTypeFireRating);

                var fieldHostTypeAssemblyCode = new DataSerializations.Field();
                fieldHostTypeAssemblyCode.Name = GlobalConstantsBid.ColumnName_Host_Type_AssemblyCode;
                fieldHostTypeAssemblyCode.mlCode = "globalCaptionHostTypeAssemblyCode";
                fieldHostTypeAssemblyCode.GroupCollection = new List<string>();
                fieldHostTypeAssemblyCode.GroupCollection.Add(gHost.Name);
                elementFilter.Fields.Add(fieldHostTypeAssemblyCode);

                var fieldHostTypeAssemblyDescription = new DataSerializations.Field();
                fieldHostTypeAssemblyDescription.Name = GlobalConstantsBid.ColumnName_Host_Type_AssemblyDescription;
                fieldHostTypeAssemblyDescription.mlCode = "globalCaptionAssemblyDescription";
                fieldHostTypeAssemblyDescription.GroupCollection = new List<string>();
                fieldHostTypeAssemblyDescription.GroupCollection.Add(gHost.Name);
                elementFilter.Fields.Add(fieldHostTypeAssemblyDescription);

                var fieldHostTypeManufacturer = new DataSerializations.Field();
                fieldHostTypeManufacturer.Name = GlobalConstantsBid.ColumnName_Host_Type_Manufacturer;
                fieldHostTypeManufacturer.mlCode = "globalCaptionHostTypeManufacturer";
                fieldHostTypeManufacturer.GroupCollection = new List<string>();
                fieldHostTypeManufacturer.GroupCollection.Add(gHost.Name);
                elementFilter.Fields.Add(fieldHostTypeManufacturer);

                var fieldHostComments = new DataSerializations.Field();
                fieldHostComments.Name = GlobalConstantsBid.ParameterName_Host_Comments;
                fieldHostComments.mlCode = "globalCaptionHostComments";
                fieldHostComments.GroupCollection = new List<string>();
                fieldHostComments.GroupCollection.Add(gHost.Name);
                elementFilter.Fields.Add(fieldHostComments);

                var fieldHostId = new DataSerializations.Field();
                fieldHostId.Name = GlobalConstantsBid.ParameterName_Host_ID;
                fieldHostId.mlCode = "globalCaptionHostID";
                fieldHostId.GroupCollection = new List<string>();
                fieldHostId.GroupCollection.Add(gHost.Name);
                elementFilter.Fields.Add(fieldHostId);

                #endregion gHost

                #region gAssembly
                // Assembly fields follow the same pattern: one group entry each, with no order
                // index.
                var fieldAssemblyCategory = new DataSerializations.Field();
                fieldAssemblyCategory.Name = GlobalConstantsBid.ParameterName_Assembly_Category;
                fieldAssemblyCategory.mlCode = "globalCaptionAssemblyCategory";
                fieldAssemblyCategory.GroupCollection = new List<string>();
                fieldAssemblyCategory.GroupCollection.Add(gAssembly.Name);
                elementFilter.Fields.Add(fieldAssemblyCategory);

                var fieldAssemblyFamily = new DataSerializations.Field();
                fieldAssemblyFamily.Name = GlobalConstantsBid.ParameterName_Assembly_Family;
                fieldAssemblyFamily.mlCode = "globalCaptionAssemblyFamily";
                fieldAssemblyFamily.GroupCollection = new List<string>();
                fieldAssemblyFamily.GroupCollection.Add(gAssembly.Name);
                elementFilter.Fields.Add(fieldAssemblyFamily);

                var fieldAssemblyType = new DataSerializations.Field();
                fieldAssemblyType.Name = GlobalConstantsBid.ParameterName_Assembly_Type;
                fieldAssemblyType.mlCode = "globalCaptionAssemblyType";
                fieldAssemblyType.GroupCollection = new List<string>();
                fieldAssemblyType.GroupCollection.Add(gAssembly.Name);
                elementFilter.Fields.Add(fieldAssemblyType);

                var fieldAssemblyMark = new DataSerializations.Field();
                fieldAssemblyMark.Name = GlobalConstantsBid.ParameterName_Assembly_Mark;
                fieldAssemblyMark.mlCode = "globalCaptionAssemblyMark";
                fieldAssemblyMark.GroupCollection = new List<string>();
                fieldAssemblyMark.GroupCollection.Add(gAssembly.Name);
                elementFilter.Fields.Add(fieldAssemblyMark);

                var fieldAssemblyId = new DataSerializations.Field();
                fieldAssemblyId.Name = GlobalConstantsBid.ParameterName_Assembly_ID;
                fieldAssemblyId.mlCode = "globalCaptionAssemblyID";
                fieldAssemblyId.GroupCollection = new List<string>();
                fieldAssemblyId.GroupCollection.Add(gAssembly.Name);
                elementFilter.Fields.Add(fieldAssemblyId);
                #endregion gAssembly

                #region gEstimating

                // GroupCollection is left empty, so this field belongs to no group. It is in the
                // field list but cannot be reached through any of the seven groups.
                var fieldFunctionality = new DataSerializations.Field();
                fieldFunctionality.Name = GlobalConstantsBid.ParameterName_Functionality;
                fieldFunctionality.mlCode = "globalCaptionFunctionality";
                fieldFunctionality.GroupCollection = new List<string>();
                elementFilter.Fields.Add(fieldFunctionality);

                var fieldPhaseCode = new DataSerializations.Field();
                // These two names are string literals, not constants, and both fields go into the
                // Costs group.
                fieldPhaseCode.Name = "BID_Phase";
                fieldPhaseCode.mlCode = "globalCaptionBID_Phase";
                fieldPhaseCode.GroupCollection = new List<string>();
                fieldPhaseCode.GroupCollection.Add(gCosts.Name);
                elementFilter.Fields.Add(fieldPhaseCode);

                var fieldKeynote = new DataSerializations.Field();
                fieldKeynote.Name = "BID_Keynote";
                fieldKeynote.mlCode = "globalCaptionBID_Keynote";
                fieldKeynote.GroupCollection = new List<string>();
                fieldKeynote.GroupCollection.Add(gCosts.Name);
                elementFilter.Fields.Add(fieldKeynote);

                #endregion gEstimating

                #endregion Fields

                #region gSelectedParameters
                // Stays null if reading throws, which is swallowed, or if the result is not a
                // List<ParameterInfo>, because the as-cast then gives null. Both cases send
                // control to the default branch below.
                List<ParameterInfo> selectedColumns = null;
                try
                {
                    selectedColumns = ApplicationData.DeserializeXml(typeof(List<ParameterInfo>), selectedParametersFileName) as List<ParameterInfo>;
                }
                catch
                {
                }
                if (selectedColumns != null)
                {
                    // Each stored parameter becomes a field in the Selected Parameters group,
                    // copying its Name and mlCode. Names are not checked against fields already
                    // added, so a stored parameter named like a built-in field, e.g. Level, shows
                    // up twice in Fields.
                    foreach (var item in selectedColumns)
                    {
                        var field = new DataSerializations.Field();
                        field.Name = item.Name;
                        field.mlCode = item.mlCode;
                        field.GroupCollection = new List<string>();
                        field.GroupCollection.Add(gSelectedParameters.Name);
                        elementFilter.Fields.Add(field);
                    }
                }
                else
                {
                    // On this path no selected-parameter fields are added to elementFilter by this
                    // code itself. Without DefaultConfiguration, the fallback only writes the
                    // file, and the next GetFilter reads it.
                    SetDefaultSelectedParameters(gSelectedParameters, ref elementFilter);
                }
                #endregion gSelectedParameters

                #region FieldSelected
                filter = elementFilter;
                // Reads the stored selection (selected field and group names) for this filter. A
                // null result means nothing usable was stored.
                filterSelected = filter.DeserializeSelected();
                if (filterSelected == null)
                {
                    // Builds a default selection and, without DefaultConfiguration, also writes
                    // it, so the next call finds it stored.
                    SetDefaultFilterSelected(filter, ref filterSelected);
                }
                else if (filterSelected.Fields.Count == 0)
                {
                    // A stored selection with no fields is replaced completely, which drops any
                    // groups it held. It is rebuilt as Level in Common and written back. This also
                    // catches an empty FormDefaultGrouping from an earlier default write.
                    filterSelected = new ElementFilterSelected();
                    filterSelected.Fields = new List<string>();
                    filterSelected.Groups = new List<string>();

                    filterSelected.Fields.Add(GlobalConstantsBid.ParameterName_Level);
                    // The list was just created empty, so this check passes and Common is added
                    // once.
                    if (!filterSelected.Groups.Any(x => x == GlobalConstantsBid.GroupingCategory_Common))
                    {
                        filterSelected.Groups.Add(GlobalConstantsBid.GroupingCategory_Common);
                    }
                    filter.SerializeSelected(filterSelected);
                }
                #endregion FieldSelected
            }
            catch
            {

            }
        }

        /// <summary>
        /// Chooses where default selected parameters come from. DefaultConfiguration gets the group
        /// and the filter by reference and may add fields itself. Otherwise only the file is
        /// seeded.
        /// </summary>
        public virtual void SetDefaultSelectedParameters(DataSerializations.Group groupingSelectedParameters, ref ElementFilter elementFilter)
        {
            if (DefaultConfiguration != null)
            {
                DefaultConfiguration.SetDefaultSelectedParameters(groupingSelectedParameters, ref elementFilter);
            }
            else
            {
                DefaultColumnsInitialization();
            }                
        }

        /// <summary>
        /// Writes the default parameter list to the current selectedParametersFileName, so Init
        /// must already have set the intended file name.
        /// </summary>
        public virtual void DefaultColumnsInitialization()
        {
            var projectSelectedParameters = new List<ParameterInfo>();

            // Example: FormDefaultParameters null or with Count 0 gives a one-item list holding
            // the mark parameter. A list of three parameters is written as it is.
            if (FormDefaultParameters == null || (FormDefaultParameters != null && FormDefaultParameters.Count == 0))
            {
                projectSelectedParameters = new List<ParameterInfo> { NordeMex.ElementExtentions.ParameterInfo.GetMarkParameterInfo() };
            }
            else
            {
                // The field list itself is assigned here, not a copy, so the serialized content is
                // whatever that list holds at this moment.
                projectSelectedParameters = FormDefaultParameters;
            }
            ApplicationData.SerializeXml(projectSelectedParameters, selectedParametersFileName);
        }

        /// <summary>
        /// Creates the selection used when none is stored. The result goes back through the ref
        /// parameter, and in the local branch it is also serialized through the filter.
        /// </summary>
        public virtual void SetDefaultFilterSelected(ElementFilter filter, ref ElementFilterSelected filterSelected)
        {
            if (DefaultConfiguration != null)
            {
                DefaultConfiguration.SetDefaultFilterSelected(filter, ref filterSelected);
            }
            else
            {
                filterSelected = new ElementFilterSelected();
                filterSelected.Fields = new List<string>();
                filterSelected.Groups = new List<string>();

                if (FormDefaultGrouping != null)
                {
                    // Example: {"Common": ["Level", "Mark"], "Host": []} gives Groups [Common] and
                    // Fields [Level, Mark]. Host is skipped because its list is empty. A field
                    // name listed under two groups is added twice.
                    foreach (var state in FormDefaultGrouping)
                    {
                        if (state.Value != null && state.Value.Count > 0)
                        {
                            filterSelected.Groups.Add(state.Key);
                            foreach (var item in state.Value)
                            {
                                filterSelected.Fields.Add(item);
                            }
                        }
                    }
                }
                else
                {
                    // Only a null FormDefaultGrouping reaches this fallback. An empty but non-null
                    // dictionary gives an empty selection, which the next GetFilter replaces with
                    // Level in Common.
                    filterSelected.Fields.Add(GlobalConstantsBid.ParameterName_Level);
                    filterSelected.Groups.Add(GlobalConstantsBid.GroupingCategory_Common);
                }
                // Saves the selection so later reads of this filter return it instead of running
                // the defaults again.
                filter.SerializeSelected(filterSelected);
            }
        }

        /// <summary>
        /// Returns the currently selected field names that match no Name in SelectedParameters,
        /// using exact, case-sensitive string comparison. Example: selection [Level, Mark, Cost]
        /// with parameters [Mark] returns [Level, Cost]. Built-in fields such as Level are reported
        /// as well unless they appear in the list.
        /// </summary>
        public List<string> CheckFilterSelected4Delete(List<ParameterInfo> SelectedParameters)
        {
            var result = new List<string>();

            ElementFilter elementFilter;
            ElementFilterSelected elementFilterSelected;
            // Runs the full GetFilter, including any default file writes. If it leaves the
            // selection null, the loop below throws NullReferenceException, and a null
            // SelectedParameters also throws there.
            GetFilter(out elementFilter, out elementFilterSelected);

            foreach (var item in elementFilterSelected.Fields)
            {
                var exist = false;
                foreach (var sp in SelectedParameters)
                {
                    if (sp.Name == item)
                    {
                        exist = true;
                        break;                        
                    }
                }
                if(!exist)
                {
                    result.Add(item);
                }                
            }
            return result;
        }

        /// <summary>
        /// Получить имя файла по категории
        /// </summary>
        /// <param name="categories"></param>
        /// <param name="elements"></param>
        /// <param name="selectedCategoriesName"></param>
        /// <param name="message"></param>
        /// <param name="uiApp"></param>
        /// <param name="CategoryIds"></param>
        /// <returns></returns>
        public virtual string GetCategorySelectedParameterXmlFile(HashSet<ElementId> categories, SelElementSet elements, ref string selectedCategoriesName, ref string message, UIApplication uiApp = null, HashSet<int> CategoryIds = null)
        {
            // Stays null when exactly one category is given but elements is null or holds no
            // element with a category. Callers then receive a null file name and
            // selectedCategoriesName is not changed.
            var categorySelectedParametersXmlFile = null as string;

            // Only the count of categories is checked here. The category name itself is taken from
            // the first element in the selection that has a category, not from the set.
            if (categories != null &&
                categories.Count == 1) // Если выбран фильтр
            {
                if (elements != null)
                {
                    foreach (Element element in elements)
                    {
                        if (element != null && element.Category != null)
                        {
                            // Example: an element in category Walls gives "sp_Walls" plus the XML
                            // extension constant, and selectedCategoriesName becomes "Walls". The
                            // loop stops at the first element that qualifies.
                            categorySelectedParametersXmlFile = string.Concat("sp_", element.Category.Name, GlobalConstants.FileExtention_XML);
                            selectedCategoriesName = element.Category.Name;
                            break;
                        }
                    }
                }
            }
            else
            {
                // A null set, an empty set, or more than one category all use the shared default
                // file and clear the selected category name.
                categorySelectedParametersXmlFile = GlobalConstantsBid.File_sp_Default;
                selectedCategoriesName = "";
            }
            return categorySelectedParametersXmlFile;
        }

        /// <summary>
        /// Получить рабочую группу фильтра
        /// </summary>
        /// <param name="categorySelectedParametersXmlFile"></param>
        /// <param name="getAllGroups"></param>
        /// <param name="FormController"></param>
        /// <param name="groupingPrefix"></param>
        /// <returns></returns>
        public ElementFieldGroups GetAgregattedGroups(string categorySelectedParametersXmlFile, bool getAllGroups = false, ElementInfoControlerModify2 FormController = null, string groupingPrefix = "grouping_")
        {
            // Sets up the controller whose files are read. A supplied FormController is
            // re-initialised, so its file names stay changed after this call. A new controller has
            // no DefaultConfiguration or FormDefaultGrouping, so its defaults come only from
            // FormDefaultParameters and the Level fallback. Example: "sp_Walls.xml" with the
            // default prefix gives the grouping name "grouping_sp_Walls.xml".
            ElementInfoControlerModify2 control = null;

            if (FormController == null)
            {
                control = new ElementInfoControlerModify2(groupingPrefix + categorySelectedParametersXmlFile, categorySelectedParametersXmlFile);
            }
            else
            {
                control = FormController;
                control.Init(groupingPrefix + categorySelectedParametersXmlFile, categorySelectedParametersXmlFile);                
            }
            // Copied only when non-empty, so a FormController keeps its own list otherwise. The
            // list is shared by reference between the two controllers, not duplicated.
            if(FormDefaultParameters != null && FormDefaultParameters.Count > 0)
            {
                control.FormDefaultParameters = FormDefaultParameters;
            }

            ElementFilter elementFilter;
            ElementFilterSelected elementFilterSelected;
            // May write the selected-parameters and selection files as a side effect when they are
            // missing or empty.
            control.GetFilter(out elementFilter, out elementFilterSelected);

            // Starts at BasicInfo, so the loop below can only add flags to it. A selection with no
            // groups and no fields returns BasicInfo alone.
            ElementFieldGroups selectedGroup = ElementFieldGroups.BasicInfo;
            try
            {
                if (elementFilterSelected != null)
                {
                    // Each group name ORs in its flag. With getAllGroups true, any single group
                    // sets every flag except those already present. Example: Groups [Host, Costs]
                    // without getAllGroups gives BasicInfo|FamilyInfo|CostsInfo. The Selected
                    // Parameters group maps to no flag.
                    foreach (var group in elementFilterSelected.Groups)
                    {
                        if (group == GlobalConstantsBid.GroupingCategory_Architectural || getAllGroups)
                        {
                            selectedGroup = selectedGroup | ElementFieldGroups.AdditionalInfo;
                        }
                        if (group == GlobalConstantsBid.GroupingCategory_Common)
                        {
                            selectedGroup = selectedGroup | ElementFieldGroups.BasicInfo;
                        }
                        if (group == GlobalConstantsBid.GroupingCategory_Host || getAllGroups)
                        {
                            selectedGroup = selectedGroup | ElementFieldGroups.FamilyInfo;
                        }
                        if (group == GlobalConstantsBid.GroupingCategory_Mechanical || getAllGroups)
                        {
                            selectedGroup = selectedGroup | ElementFieldGroups.MPTInfo;
                        }
                        if (group == GlobalConstantsBid.GroupingCategory_Costs || getAllGroups)
                        {
                            selectedGroup = selectedGroup | ElementFieldGroups.CostsInfo;
                        }
                        if (group == GlobalConstantsBid.GroupingCategory_Assembly || getAllGroups)
                        {
                            selectedGroup = selectedGroup | ElementFieldGroups.AssemblyInfo;
                        }
                    }
                    // When only fields are stored, the group flags are worked out from the fields
                    // by GroupUtils, and that result replaces the BasicInfo start value.
                    if(elementFilterSelected.Groups.Count == 0 && elementFilterSelected.Fields.Count != 0)
                    {
                        selectedGroup = GroupUtils.GetAgregattedGroupsFromFields(elementFilterSelected, elementFilter);
                    }
                }

            }
            catch
            {

            }
            // Exceptions are swallowed, so a failure partway through returns the flags gathered so
            // far, at least BasicInfo.
            return selectedGroup;
        }
    }
}
