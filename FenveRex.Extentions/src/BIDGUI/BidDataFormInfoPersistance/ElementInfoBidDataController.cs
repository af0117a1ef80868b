/*
 * Builds the catalog of groups and fields for a bid-data grouping form and keeps the two XML
 * settings files behind it: one lists user-chosen parameters, the other holds the chosen groups
 * and fields. GetFilter is the hub. It assembles a fixed set of groups and built-in fields, adds
 * one field per parameter read from selectedParametersFileName, then loads the saved selection
 * through a filter named after groupingFileName, writing defaults when none is found. Init or the
 * constructor sets both file names, so it has to run before GetFilter when files other than the
 * defaults are wanted. The other public methods call GetFilter and then cache its output in
 * _filter and _filterSelected, derive a group bit mask, list selected fields to remove, or open
 * the grouping dialog.
 */
using Autodesk.Revit.DB;
using NordeMex.GlobalConstants;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Structure;
using NordeMex.ElementExtentions;
using NordeMex.ElementUtils;
using NordeMex.Geometry;
using NordeMex.MepUtils;
using NordeMex.Global;
using FenveRex.Extentions;
using FenveRex.Extentions.BIDGUI;
using FenveRex.Extentions.BIDGUI.Forms;
using FenveRex.Extentions.Utilities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using Autodesk.Revit.DB.Electrical;
using System.Xml.Serialization;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using NordeMex.DebugUtilities;
using FenveRex.UnitUtilities;
using Autodesk.Revit.DB.Architecture;
using System.ServiceModel.Channels;
using NordeMex.Utilities;
using Tallenex.Products;
using Tallenex.Mui;



namespace FenveRex.Extentions.BIDGUI.BidDataFormInfoPersistance
{
    /// <summary>
    /// Формирует класс для ElementFilter.
    /// </summary>
    public class ElementInfoBidDataController : ElementInfoController
    {
        /// <summary>
        /// When set, SetDefaultSelectedParameters and SetDefaultFilterSelected hand the whole job
        /// to this object and skip their own default logic.
        /// </summary>
        public DefaultConfigurationController DefaultConfiguration = null;

        /// <summary>
        /// Имя файла, который содержит описание формы сбора данных для определенного MEP-типа системы  
        /// </summary>
        public string groupingFileName = GlobalConstantsBid.File_grouping_Default;
    

        public string LibraryLocation;

        /// <summary>
        /// список дефолтных параметров, которые будут отождествляться для выбранных элементов 
        /// </summary>
        public List<ParameterInfo> FormDefaultParameters = null;
        
        /// <summary>
        /// SelectionGroupingData
        /// </summary>
        public Dictionary<string, List<string>> FormDefaultGrouping = null;

        /// <summary>
        /// Имя файла, который содержит описание выбранных для сбора данных параметров и всех параметров,ыначально предлшагаемых к выбору для параметров формы
        /// </summary>
        public string selectedParametersFileName = GlobalConstantsBid.File_sp_Default;

        /// <summary>
        /// фильтр для построения диалоговой формы
        /// </summary>
        public ElementFilter _filter = null;


        /// <summary>
        /// набор параметров для сбора данных
        /// </summary>
        public ElementFilterSelected _filterSelected = null;

        /// <summary>
        /// Leaves both file names at the GlobalConstantsBid defaults; call Init to point the
        /// controller at category-specific files.
        /// </summary>
        public ElementInfoBidDataController()
        {

        }

        /// <summary>
        /// Sets both file names through Init, so a null or empty name keeps its default.
        /// </summary>
        public ElementInfoBidDataController(string serializationName, string selectedParametersFileName, List<NordeMex.ElementExtentions.ParameterInfo> defaultParameters = null)
        {
            Init(serializationName, selectedParametersFileName);
        }

        /// <summary>
        /// A null or empty argument leaves the current value in place, so a later call can change
        /// just one name; for example, Init(null, "sp_Walls.xml") keeps the grouping file name and
        /// replaces only the parameters file name.
        /// </summary>
        public void Init(string serializationName, string selectedParametersFileName)
        {
            if (!string.IsNullOrEmpty(serializationName))
            {
                groupingFileName = serializationName;
            }
            if (!string.IsNullOrEmpty(selectedParametersFileName))
            {
                this.selectedParametersFileName = selectedParametersFileName;
            }
        }

        /// <summary>
        /// Rebuilds the cached _filter and _filterSelected from the current file names.
        /// InvokeGroupingSelection reuses these caches instead of rebuilding them.
        /// </summary>
        public void InitializeFilters()
        {
            GetFilter(out _filter, out _filterSelected);
        }

        /// <summary>
        /// Refreshes the caches, then reads the saved selection again from the filter instead of
        /// using _filterSelected.
        /// </summary>
        public List<string> GetSelectedGroupFields()
        {
            try
            {
                GetFilter(out _filter, out _filterSelected);
                // If GetFilter failed and left _filter null, this throws, the empty catch swallows
                // it, and the method returns an empty list.
                return _filter.DeserializeSelected().Fields;
            }
            catch
            {
            }
            return new List<string>();
        }
         

        /// <summary>
        /// Every exception inside is swallowed, so callers must expect null outputs. Both are null
        /// if building the catalog fails, and filterSelected alone can be null if reading or
        /// defaulting the saved selection fails after filter has been assigned.
        /// </summary>
        public override void GetFilter(out ElementFilter filter, out ElementFilterSelected filterSelected)
        {
            // Assigned up front because the catch block returns without setting them, and C#
            // requires out parameters to be assigned on every path.
            filter = null;
            filterSelected = null;
            try
            {

                // A fresh catalog is built on each call; nothing from an earlier call is reused.
                ElementFilter elementFilterTemp = new ElementFilter();
                elementFilterTemp.Fields = new List<Field>();
                elementFilterTemp.Groups = new List<Group>();
                // The grouping file name is stored as the filter's SerializationName; the
                // saved-selection reads and writes later in this method all go through this filter
                // object.
                elementFilterTemp.SerializationName = groupingFileName;
                 

                // Groups are added in a fixed order: Architectural, Common, Mechanical, Costs,
                // Host, Selected parameters, Assembly, Group. Each Name comes from a
                // GlobalConstantsBid constant, and mlCode holds a caption key.
                Group groupArchitectural = new Group();
                {
                      
                    groupArchitectural.Name = GlobalConstantsBid.GroupingCategory_Architectural;
                    groupArchitectural.mlCode = "globalCaptionArchitectural";
                    elementFilterTemp.Groups.Add(groupArchitectural);

                }
                // Common receives the document, level, category, family, type, type mark, phase,
                // mark, id and nest level fields built below, and both default selections put
                // their fallback field in it.
                Group groupCommon = new Group();
                {
                    groupCommon.Name = GlobalConstantsBid.GroupingCategory_Common;
                    groupCommon.mlCode = "globalCaptionCommon";
                    elementFilterTemp.Groups.Add(groupCommon);
                }
                // Mechanical receives system type, system name, zone name, space name and space
                // number.
                Group groupMechanical = new Group();
                {
                    groupMechanical.Name = GlobalConstantsBid.GroupingCategory_Mechanical;
                    groupMechanical.mlCode = "globalCaptionMechanical";
                    elementFilterTemp.Groups.Add(groupMechanical);
                }

                Group groupCosts = new Group();
                {
                    groupCosts.Name = GlobalConstantsBid.GroupingCategory_Costs;
                    groupCosts.mlCode = "globalCaptionCosts";
                    elementFilterTemp.Groups.Add(groupCosts);
                }

                // Host receives thirteen fields describing the host element, from category to ID.
                Group groupHost = new Group();
                {
                    groupHost.Name = GlobalConstantsBid.GroupingCategory_Host;
                    groupHost.mlCode = "globalCaptionHost";
                    elementFilterTemp.Groups.Add(groupHost);
                }

                // The built-in code puts into this group only fields created from the parameters
                // file further down.
                Group groupSelectedParameters = new Group();
                {
                    groupSelectedParameters.Name = GlobalConstantsBid.GroupingCategory_Selected_Parameters;
                    groupSelectedParameters.mlCode = "globalCaptionSelectedParemeters";
                    elementFilterTemp.Groups.Add(groupSelectedParameters);
                }

                // Assembly receives five fields and Group receives two.
                Group groupAssembly = new Group();
                {
                    groupAssembly.Name = GlobalConstantsBid.GroupingCategory_Assembly;
                    groupAssembly.mlCode = "globalCaptionAssembly";
                    elementFilterTemp.Groups.Add(groupAssembly);
                }

                Group groupGroup = new Group();
                {
                    groupGroup.Name = GlobalConstantsBid.GroupingCategory_Group;
                    groupGroup.mlCode = "globalCaptionGroup";
                    elementFilterTemp.Groups.Add(groupGroup);
                }

                

                // Each field is tied to its group by putting that group's Name in GroupCollection;
                // the group objects themselves carry no field list.
                Field documentField = new Field();
                {
                    documentField.Name = GlobalConstantsBid.ParameterName_Document;;
                    documentField.mlCode = "globalCaptionDocument";
                    documentField.GroupCollection = new List<string> { groupCommon.Name };
                    // Only this field gets an explicit order entry, position 0 within Common; the
                    // other fields carry no FieldOrderParameter.
                    documentField.fieldOrderIndex = new List<FieldOrderParameter>
                    { new FieldOrderParameter(documentField.Name, groupCommon.Name, 0) };

                    elementFilterTemp.Fields.Add(documentField);
                }

                // Level is also the fallback field in both default selection paths, so changing
                // its constant changes those defaults too.
                Field levelField = new Field();
                {
                    levelField.Name = GlobalConstantsBid.ParameterName_Level;
                    levelField.mlCode = "globalCaptionLevel";
                    levelField.GroupCollection = new List<string> { groupCommon.Name };
                    
                    elementFilterTemp.Fields.Add(levelField);
                }

                Field categoryField = new Field();
                {
                    categoryField.Name = GlobalConstantsBid.ParameterName_Category;
                    categoryField.mlCode = "globalCaptionCategory";
                    categoryField.GroupCollection = new List<string> { groupCommon.Name };
                    elementFilterTemp.Fields.Add(categoryField);
                }

                Field familyField = new Field();
                {
                    familyField.Name = GlobalConstantsBid.ParameterName_Family;
                    familyField.mlCode = "globalCaptionFamily";
                    familyField.GroupCollection = new List<string> { groupCommon.Name };
                    elementFilterTemp.Fields.Add(familyField);
                }

                Field typeField = new Field();
                {
                    // Type, Mark and Zone name take their names from GlobalConstants, not
                    // GlobalConstantsBid.
                    typeField.Name = GlobalConstants.ParameterName_Type;
                    typeField.mlCode = "globalCaptionType";
                    typeField.GroupCollection = new List<string> { groupCommon.Name };
                    elementFilterTemp.Fields.Add(typeField);
                }
                Field typeMarkField = new Field();
                {
                    typeMarkField.Name = GlobalConstantsBid.ParameterName_Type_Mark;
                    typeMarkField.mlCode = "globalCaptionTypeMark";
                    typeMarkField.GroupCollection = new List<string> { groupCommon.Name };
                    elementFilterTemp.Fields.Add(typeMarkField);
                }
                Field phaseField = new Field();
                {
                    phaseField.Name = GlobalConstantsBid.ParameterName_Phase;
                    phaseField.mlCode = "globalCaptionPhase";
                    phaseField.GroupCollection = new List<string> { groupCommon.Name };
                    elementFilterTemp.Fields.Add(phaseField);
                }
                Field markField = new Field();
                {
                    markField.Name = GlobalConstants.ParameterName_Mark;
                    markField.mlCode = "globalCaptionMark";
                    markField.GroupCollection = new List<string> { groupCommon.Name };
                    elementFilterTemp.Fields.Add(markField);
                }
                Field idField = new Field();
                {
                    idField.Name = GlobalConstantsBid.ParameterName_Id;
                    idField.mlCode = "globalCaptionId";
                    idField.GroupCollection = new List<string> { groupCommon.Name };
                    elementFilterTemp.Fields.Add(idField);
                }

                Field nestLevelField = new Field();
                {
                    nestLevelField.Name = GlobalConstantsBid.ParameterName_NestLevel;
                    nestLevelField.mlCode = "globalCaptionNestLevel";
                    nestLevelField.GroupCollection = new List<string> { groupCommon.Name };
                    elementFilterTemp.Fields.Add(nestLevelField);
                }

                Field systemTypeField = new Field();
                {
                    systemTypeField.Name = GlobalConstantsBid.ParameterName_System_Type;
                    systemTypeField.mlCode = "globalCaptionSystemType";
                    systemTypeField.GroupCollection = new List<string> { groupMechanical.Name };
                    elementFilterTemp.Fields.Add(systemTypeField);
                }

                Field systemNameField = new Field();
                {
                    systemNameField.Name = GlobalConstantsBid.ParameterName_System_Name;
                    systemNameField.mlCode = "globalCaptionSystemName";
                    systemNameField.GroupCollection = new List<string> { groupMechanical.Name };
                    elementFilterTemp.Fields.Add(systemNameField);
                }
                
                Field zoneField = new Field();
                {
                    zoneField.Name = GlobalConstants.ParameterName_Zone_Name;
                    zoneField.mlCode = "globalCaptionZoneName";
                    zoneField.GroupCollection = new List<string> { groupMechanical.Name };
                    elementFilterTemp.Fields.Add(zoneField);
                }

                Field spaceNameField = new Field();
                {
                    spaceNameField.Name = GlobalConstantsBid.ParameterName_Space_Name;
                    spaceNameField.mlCode = "globalCaptionSpaceName";
                    spaceNameField.GroupCollection = new List<string> { groupMechanical.Name };
                    elementFilterTemp.Fields.Add(spaceNameField);
                }
                Field spaceNumberField = new Field();
                {
                    spaceNumberField.Name = GlobalConstantsBid.ParameterName_Space_Number;
                    spaceNumberField.mlCode = "globalCaptionSpaceNumber";
                    spaceNumberField.GroupCollection = new List<string> { groupMechanical.Name };
                    elementFilterTemp.Fields.Add(spaceNumberField);
                }
                // Architectural gets only department, room name and room number.
                Field departmentField = new Field();
                {
                    departmentField.Name = GlobalConstantsBid.ParameterName_Department;
                    departmentField.mlCode = "globalCaptionDepartment";
                    departmentField.GroupCollection = new List<string> { groupArchitectural.Name };
                    elementFilterTemp.Fields.Add(departmentField);
                }
                Field roomNameField = new Field();
                {
                    roomNameField.Name = GlobalConstantsBid.ParameterName_Room_Name;
                    roomNameField.mlCode = "globalCaptionRoomName";
                    roomNameField.GroupCollection = new List<string> { groupArchitectural.Name };
                    elementFilterTemp.Fields.Add(roomNameField);
                }
                Field roomNumberField = new Field();
                {
                    roomNumberField.Name = GlobalConstantsBid.ParameterName_Room_Number;
                    roomNumberField.mlCode = "globalCaptionRoomNumber";
                    roomNumberField.GroupCollection = new List<string> { groupArchitectural.Name };
                    elementFilterTemp.Fields.Add(roomNumberField);
                }

                #region  HOST
                Field hostCategoryField = new Field();
                {
                    hostCategoryField.Name = GlobalConstantsBid.ParameterName_Host_Category;
                    hostCategoryField.mlCode = "globalCaptionHostCategory";
                    hostCategoryField.GroupCollection = new List<string> { groupHost.Name };
                    elementFilterTemp.Fields.Add(hostCategoryField);
                }
                Field hostFamilyField = new Field();
                {
                    hostFamilyField.Name = GlobalConstantsBid.ParameterName_Host_Family;
                    hostFamilyField.mlCode = "globalCaptionHostFamily";
                    hostFamilyField.GroupCollection = new List<string> { groupHost.Name };
                    elementFilterTemp.Fields.Add(hostFamilyField);
                }

                Field hostTypeField = new Field();
                {
                    hostTypeField.Name = GlobalConstantsBid.ParameterName_Host_Type;
                    hostTypeField.mlCode = "globalCaptionHostType";
                    hostTypeField.GroupCollection = new List<string> { groupHost.Name };
                    elementFilterTemp.Fields.Add(hostTypeField);
                }

                Field hostMarkField = new Field();
                {
                    hostMarkField.Name = GlobalConstantsBid.ParameterName_Host_Mark;
                    hostMarkField.mlCode = "globalCaptionHostMark";
                    hostMarkField.GroupCollection = new List<string> { groupHost.Name };
                    elementFilterTemp.Fields.Add(hostMarkField);
                }

                Field hostKeynoteField = new Field();
                {
                    hostKeynoteField.Name = GlobalConstantsBid.ParameterName_Host_Keynote;
                    hostKeynoteField.mlCode = "globalCaptionHostKeynote";
                    hostKeynoteField.GroupCollection = new List<string> { groupHost.Name };
                    elementFilterTemp.Fields.Add(hostKeynoteField);
                }

                Field hostTypeMarkField = new Field();
                {
                    hostTypeMarkField.Name = GlobalConstantsBid.ParameterName_Host_Type_Mark;
                    hostTypeMarkField.mlCode = "globalCaptionHostTypeMark";
                    hostTypeMarkField.GroupCollection = new List<string> { groupHost.Name };
                    elementFilterTemp.Fields.Add(hostTypeMarkField);
                }

                Field hostTypeDescriptionField = new Field();
                {
                    hostTypeDescriptionField.Name = GlobalConstantsBid.ColumnName_Host_Type_Description;
                    hostTypeDescriptionField.mlCode = "globalCaptionHostTypeDescription";
                    hostTypeDescriptionField.GroupCollection = new List<string> { groupHost.Name };
                    elementFilterTemp.Fields.Add(hostTypeDescriptionField);
                }

                Field hostTypeFRField = new Field();
                {
                    hostTypeFRField.Name = GlobalConstantsBid.ColumnName_Host_Type_FireRating;
                    hostTypeFRField.mlCode = "globalCaptionHostTypeFireRating";
                    hostTypeFRField.GroupCollection = new List<string> { groupHost.Name };
                    elementFilterTemp.Fields.Add(hostTypeFRField);
                }

                Field hostTypeACField = new Field();
                {
                    hostTypeACField.Name = GlobalConstantsBid.ColumnName_Host_Type_AssemblyCode;
                    hostTypeACField.mlCode = "globalCaptionHostTypeAssemblyCode";
                    hostTypeACField.GroupCollection = new List<string> { groupHost.Name };
                    elementFilterTemp.Fields.Add(hostTypeACField);
                }

                Field hostTypeADField = new Field();
                {
                    hostTypeADField.Name = GlobalConstantsBid.ColumnName_Host_Type_AssemblyDescription;
                    hostTypeADField.mlCode = "globalCaptionAssemblyDescription";
                    hostTypeADField.GroupCollection = new List<string> { groupHost.Name };
                    elementFilterTemp.Fields.Add(hostTypeADField);
                }

                Field hostTypeManufacturerField = new Field();
                {
                    hostTypeManufacturerField.Name = GlobalConstantsBid.ColumnName_Host_Type_Manufacturer;
                    hostTypeManufacturerField.mlCode = "globalCaptionHostTypeManufacturer";
                    hostTypeManufacturerField.GroupCollection = new List<string> { groupHost.Name };
                    elementFilterTemp.Fields.Add(hostTypeManufacturerField);
                }

                Field hostCommentsField = new Field();
                {
                    hostCommentsField.Name = GlobalConstantsBid.ParameterName_Host_Comments;
                    hostCommentsField.mlCode = "globalCaptionHostComments";
                    hostCommentsField.GroupCollection = new List<string> { groupHost.Name };
                    elementFilterTemp.Fields.Add(hostCommentsField);
                }

                Field hostIDField = new Field();
                {
                    hostIDField.Name = GlobalConstantsBid.ParameterName_Host_ID;
                    hostIDField.mlCode = "globalCaptionHostID";
                    hostIDField.GroupCollection = new List<string> { groupHost.Name };
                    elementFilterTemp.Fields.Add(hostIDField);
                }
                #endregion
                #region Assembly-
                Field assemblyCategoryField = new Field();
                {
                    assemblyCategoryField.Name = GlobalConstantsBid.ParameterName_Assembly_Category;
                    assemblyCategoryField.mlCode = "globalCaptionAssemblyCategory";
                    assemblyCategoryField.GroupCollection = new List<string> { groupAssembly.Name };
                    elementFilterTemp.Fields.Add(assemblyCategoryField);
                }

                Field assemblyFamilyField = new Field();
                {
                    assemblyFamilyField.Name = GlobalConstantsBid.ParameterName_Assembly_Family;
                    assemblyFamilyField.mlCode = "globalCaptionAssemblyFamily";
                    assemblyFamilyField.GroupCollection = new List<string> { groupAssembly.Name };

                    elementFilterTemp.Fields.Add(assemblyFamilyField);
                }

                Field assemblyTypeField = new Field();
                {
                    assemblyTypeField.Name = GlobalConstantsBid.ParameterName_Assembly_Type;
                    assemblyTypeField.mlCode = "globalCaptionAssemblyType";
                    assemblyTypeField.GroupCollection = new List<string> { groupAssembly.Name };
                    elementFilterTemp.Fields.Add(assemblyTypeField);
                }

                Field assemblyMarkField = new Field();
                {
                    assemblyMarkField.Name = GlobalConstantsBid.ParameterName_Assembly_Mark;
                    assemblyMarkField.mlCode = "globalCaptionAssemblyMark";
                    assemblyMarkField.GroupCollection = new List<string> { groupAssembly.Name };
                    elementFilterTemp.Fields.Add(assemblyMarkField);
                }

                Field assemblyIDField = new Field();
                {
                    assemblyIDField.Name = GlobalConstantsBid.ParameterName_Assembly_ID;
                    assemblyIDField.mlCode = "globalCaptionAssemblyID";
                    assemblyIDField.GroupCollection = new List<string> { groupAssembly.Name };
                    elementFilterTemp.Fields.Add(assemblyIDField);
                }

                #endregion
                #region Group
                Field groupNameField = new Field();
                {
                    groupNameField.Name = GlobalConstantsBid.ParameterName_Group_Name;
                    groupNameField.mlCode = "globalCaptionGroupName";
                    groupNameField.GroupCollection = new List<string> { groupGroup.Name };
                    elementFilterTemp.Fields.Add(groupNameField);
                }

                Field groupIDField = new Field();
                {
                    groupIDField.Name = GlobalConstantsBid.ParameterName_Group_ID;
                    groupIDField.mlCode = "globalCaptionGroupID";
                    groupIDField.GroupCollection = new List<string> { groupGroup.Name };
                    elementFilterTemp.Fields.Add(groupIDField);
                }
                #endregion
                // An empty GroupCollection puts this field in no group's membership, though it is
                // still listed in Fields.
                Field Functionality = new Field();
                {
                    Functionality.Name = GlobalConstantsBid.ParameterName_Functionality;
                    Functionality.mlCode = "globalCaptionFunctionality";
                    Functionality.GroupCollection = new List<string> { };
                    elementFilterTemp.Fields.Add(Functionality);
                }

                // BidPhase and BidKeynote use literal names and the Costs constant directly.
                // groupCosts.Name was set from that same constant, so both land in Costs, its only
                // fields.
                Field BidPhase = new Field();
                {
                    BidPhase.Name = "BID_Phase";
                    BidPhase.mlCode = "globalCaptionBID_Phase";
                    BidPhase.GroupCollection = new List<string> { GlobalConstantsBid.GroupingCategory_Costs };
                    elementFilterTemp.Fields.Add(BidPhase);
                }

                Field BidKeynote = new Field();
                {
                    BidKeynote.Name = "BID_Keynote";
                    BidKeynote.mlCode = "globalCaptionBID_Keynote";
                    BidKeynote.GroupCollection = new List<string> { GlobalConstantsBid.GroupingCategory_Costs };
                    elementFilterTemp.Fields.Add(BidKeynote);

                }

                // A missing or unreadable parameters file is swallowed here and leaves
                // selfParameters null, which sends control to the default branch below.
                List<NordeMex.ElementExtentions.ParameterInfo> selfParameters = null;
                try
                {
                    selfParameters = (List<NordeMex.ElementExtentions.ParameterInfo>)ApplicationData.DeserializeXml(typeof(List<NordeMex.ElementExtentions.ParameterInfo>), selectedParametersFileName);
                }
                catch
                {

                }
                if (selfParameters != null)
                {
                    foreach (var p in selfParameters)
                    {
                        Field fieldSelfParameter = new Field();
                        {
                            // The field takes the parameter's Name, which is what
                            // CheckFilterSelected4Delete later matches selected fields against.
                            fieldSelfParameter.Name = p.Name;// Actual Name !!!!!
                            fieldSelfParameter.mlCode = p.mlCode;
                            fieldSelfParameter.GroupCollection = new List<string> { groupSelectedParameters.Name };
                            elementFilterTemp.Fields.Add(fieldSelfParameter);
                        }
                    }
                }
                else
                {
                    // On the built-in path, DefaultColumnsInitialization only writes the default
                    // list to the parameters file and adds nothing to elementFilterTemp, so those
                    // fields show up from the next GetFilter call. A DefaultConfiguration receives
                    // elementFilterTemp by ref instead.
                    SetDefaultSelectedParameters(groupSelectedParameters, ref elementFilterTemp);
                }

                // filter is assigned before the saved selection is read, so if the later steps
                // throw, the caller still gets the catalog with a null filterSelected.
                filter = elementFilterTemp;

                filterSelected = filter.DeserializeSelected();

                // No selection at all gets the configurable defaults, while a selection with no
                // fields is replaced by Level in Common and saved. Example: a FormDefaultGrouping
                // whose lists are all empty saves an empty selection, and the next call lands in
                // the second branch and turns it into Level/Common.
                if (filterSelected == null)
                {
                    SetDefaultFilterSelected(filter, ref filterSelected);

                }
                else if (filterSelected.Fields.Count == 0)
                {
                    // A new object is built instead of clearing the loaded one, and Fields ends up
                    // holding only Level.
                    filterSelected = new ElementFilterSelected();
                    filterSelected.Fields = new List<string>();
                    filterSelected.Groups = new List<string>();
                    filterSelected.Fields.Add(GlobalConstantsBid.ParameterName_Level);
                    if (!filterSelected.Groups.Any(x => x == GlobalConstantsBid.GroupingCategory_Common))
                    {
                        filterSelected.Groups.Add(GlobalConstantsBid.GroupingCategory_Common);
                    }
                    // Saving the reset means later loads see Level/Common instead of the empty
                    // selection.
                    filter.SerializeSelected(filterSelected);

                }

            }
            catch
            {
            }
        }

        /// <summary>
        /// GetFilter calls this when the parameters file yields no list. Without
        /// DefaultConfiguration it writes a default parameter list to disk and leaves elementFilter
        /// unchanged.
        /// </summary>
        public virtual void SetDefaultSelectedParameters(Group groupingSelectedParameters, ref ElementFilter elementFilter)
        {
            if (DefaultConfiguration != null)
            {
                DefaultConfiguration.SetDefaultSelectedParameters(groupingSelectedParameters, ref elementFilter);
                return;
            }
            DefaultColumnsInitialization();
        }

        /// <summary>
        /// Picks the defaults and writes them to selectedParametersFileName, replacing whatever
        /// that file held.
        /// </summary>
        public virtual void DefaultColumnsInitialization()
        {
            List<NordeMex.ElementExtentions.ParameterInfo> defaultParameters = new List<NordeMex.ElementExtentions.ParameterInfo>();
            if (FormDefaultParameters == null || FormDefaultParameters != null && FormDefaultParameters.Count == 0)
            {
                // File name tests ignore case and run in order. "sp_Rooms.xml" or "sp_MEP
                // Spaces.xml" gets the Name parameter, "sp_Grids.xml" gets the symbol parameter,
                // and any other name, such as "sp_Walls.xml", gets Mark. A name containing both
                // "space" and "grids" takes the first branch.
                if (selectedParametersFileName.ToLower().Contains("room") || selectedParametersFileName.ToLower().Contains("space"))
                {
                    defaultParameters.Add(ParameterInfo.GetNameParameterInfo());
                }
                else if (selectedParametersFileName.ToLower().Contains("grids"))
                {
                    defaultParameters.Add(ParameterInfo.GetSymbolParameterInfo());
                }
                else { defaultParameters.Add(ParameterInfo.GetMarkParameterInfo()); }
            }
            else
            {
                // A non-empty FormDefaultParameters list is written exactly as given, with no
                // filtering or additions.
                defaultParameters = FormDefaultParameters;
            }

            ApplicationData.SerializeXml(defaultParameters, selectedParametersFileName);
        }
        /// <summary>
        /// Creates and saves the selection used when none is stored; GetFilter passes in the filter
        /// it just built, so saving goes through that filter.
        /// </summary>
        public virtual void SetDefaultFilterSelected(ElementFilter filter, ref ElementFilterSelected filterSelected)
        {
            if (DefaultConfiguration != null)
            {
                DefaultConfiguration.SetDefaultFilterSelected( filter, ref filterSelected);
                return;
            }
            filterSelected = new ElementFilterSelected();
            filterSelected.Fields = new List<string>();
            filterSelected.Groups = new List<string>();

            // FormDefaultGrouping maps a group name to the field names selected in it, and only
            // entries with at least one name contribute. Example: {A: [x, y], B: []} gives Groups
            // [A] and Fields [x, y]. A name listed under two groups is added to Fields twice.
            if (FormDefaultGrouping != null)
            {
                foreach (var grp in FormDefaultGrouping)
                {
                    if (grp.Value != null && grp.Value.Count > 0)
                    {
                        filterSelected.Groups.Add(grp.Key);
                        foreach (var name in grp.Value)
                        {
                            filterSelected.Fields.Add(name);
                        }

                    }
                }
            }
            else
            {
                // Without FormDefaultGrouping, a grouping file name containing "grids" in any case
                // selects the Type field, and any other name selects Level; both go under Common.
                if (groupingFileName.ToLower().Contains("grids"))
                {
                    filterSelected.Fields.Add(GlobalConstants.ParameterName_Type);
                }
                else
                {
                    filterSelected.Fields.Add(GlobalConstantsBid.ParameterName_Level);
                }
                filterSelected.Groups.Add(GlobalConstantsBid.GroupingCategory_Common);
            }


            // Reached by both local branches; the DefaultConfiguration path returns before this
            // point.
            filter.SerializeSelected(filterSelected);
        }

        /// <summary>
        /// Returns the names in the current saved selection that match no given parameter's Name,
        /// using case-sensitive equality. Example: selection [Level, Mark, Width] with parameters
        /// named [Width] returns [Level, Mark]. Built-in fields such as Level come back unless a
        /// parameter carries the same name.
        /// </summary>
        public List<string> CheckFilterSelected4Delete(List<ParameterInfo> SelectedParameters)
        {
            List<string> Names = new List<string>();

            ElementFilter filter;
            ElementFilterSelected filterSelected;
            // The selection comes from a fresh GetFilter call, not from the cached
            // _filterSelected.
            GetFilter(out filter, out filterSelected);

            #region Reset Selection /Filter
            foreach (string n in filterSelected.Fields)
            {

                bool itHaveToBeDeleted = false;
                // Searches the parameter list once for each selected field; the flag is set on a
                // match, and matched names are left out of the result.
                foreach (ParameterInfo prm in SelectedParameters)
                {
                    if (prm.Name == n)
                    {
                        itHaveToBeDeleted = true;
                        break;
                    }

                }
                if (!itHaveToBeDeleted)
                {
                    Names.Add(n);
                }

            }
            #endregion
            return Names;
        }

        /// <summary>
        /// Exactly one non-null category gives per-category names built from its Name; for example,
        /// category "Walls" gives "sp_Walls" and "grouping_Walls", each followed by
        /// FileExtention_XML. Zero categories, several categories or a single null entry fall back
        /// to the default names. Both ref arguments are overwritten in every case.
        /// </summary>
        public virtual void GetCategorySelectedParameterXmlFile(List<Category> categories, ref string selectedParametersFileName,
    ref string selectedGroupingFileName)
        {
            if (categories != null && categories.Count == 1 && categories[0] != null)
            {
                selectedParametersFileName = "sp_" + categories[0].Name + GlobalConstants.FileExtention_XML;
                selectedGroupingFileName = "grouping_" + categories[0].Name + GlobalConstants.FileExtention_XML;

            }
            else
            {
                selectedParametersFileName = GlobalConstantsBid.File_sp_Default;
                selectedGroupingFileName = GlobalConstantsBid.File_grouping_Default;
            }

        }


        /// <summary>
        /// Returns a flag set of the field groups in a saved selection. The grouping file name is
        /// groupingPrefix joined to the given parameters file name; for example, "sp_Walls.xml"
        /// with the default prefix gives "grouping_sp_Walls.xml".
        /// </summary>
        public ElementFieldGroups GetAgregattedGroups(string categorySelectedParametersXmlFile, bool getAllGroups = false, ElementInfoBidDataController FormController = null, string groupingPrefix = "grouping_")
        {
            ElementInfoBidDataController ElementDataController = null;
            // With no FormController a new controller is created. With one, Init changes that
            // controller's file names, and the caller's object keeps those names afterwards.
            if (FormController == null)
            {
                ElementDataController = new ElementInfoBidDataController(groupingPrefix + categorySelectedParametersXmlFile,
                    categorySelectedParametersXmlFile);
            }
            else
            {
                ElementDataController = FormController;
                ElementDataController.Init(groupingPrefix + categorySelectedParametersXmlFile,
                    categorySelectedParametersXmlFile);
            }

            // Only FormDefaultParameters is passed on from this instance, not DefaultConfiguration
            // or FormDefaultGrouping, so a newly created controller falls back to its own built-in
            // defaults.
            if (FormDefaultParameters != null && FormDefaultParameters.Count > 0)
            {
                ElementDataController.FormDefaultParameters = FormDefaultParameters;
            }
            ElementFilter filter;
            ElementFilterSelected filterSelected;
            ElementDataController.GetFilter(out filter, out filterSelected);
            // CommonBid is set from the start, so a selection whose groups are all unrecognised
            // still returns CommonBid. Example: Groups [Host] gives CommonBid | HostBid.
            ElementFieldGroups res = ElementFieldGroups.CommonBid;
            try
            {
                if (filterSelected != null)
                {

                    // With getAllGroups true, the first group entry already sets Architectural,
                    // Host, Mechanical, Costs and AssemblyL. If Groups is empty the loop does not
                    // run, and getAllGroups has no effect. Selected parameters and Group have no
                    // flag here.
                    foreach (string groupName in filterSelected.Groups)
                    {
                        if (groupName == GlobalConstantsBid.GroupingCategory_Architectural || getAllGroups)
                        {
                            res |= ElementFieldGroups.ArchitecturalBid;
                        }
                        if (groupName == GlobalConstantsBid.GroupingCategory_Common)
                        {
                            res |= ElementFieldGroups.CommonBid;
                        }
                        if (groupName == GlobalConstantsBid.GroupingCategory_Host || getAllGroups)
                        {
                            res |= ElementFieldGroups.HostBid;
                        }
                        if (groupName == GlobalConstantsBid.GroupingCategory_Mechanical || getAllGroups)
                        {
                            res |= ElementFieldGroups.MechanicalBid;
                        }
                        if (groupName == GlobalConstantsBid.GroupingCategory_Costs || getAllGroups)
                        {
                            res |= ElementFieldGroups.CostsBid;
                        }
                        if (groupName == GlobalConstantsBid.GroupingCategory_Assembly || getAllGroups)
                        {
                            res |= ElementFieldGroups.AssemblyL;
                        }

                    }

                    // A selection with fields but no groups replaces the whole result, including
                    // the starting CommonBid, with the groups GroupUtils derives from those
                    // fields.
                    if (filterSelected.Groups.Count == 0 && filterSelected.Fields.Count != 0)
                    {
                        res = GroupUtils.GetAgregattedGroupsFromFields(filterSelected, filter);
                    }


                }

            }
            catch
            {
            }
            // Errors are swallowed, so the result is whatever was accumulated before the failure,
            // and a null filterSelected returns CommonBid alone.
            return res;
        }


        /// <summary>
        /// Загружает XML файл с выбранными параметрами, которые были сохранены пользователем при прежних сеансах работы.
        /// </summary>
        /// <returns>Возвращает параметры для отождествления в форме выбранных элементов</returns>
        public List<NordeMex.ElementExtentions.ParameterInfo> LoadSelectedParameters()
        {
            // Unlike GetFilter, there is no exception handling here, so any exception from
            // DeserializeXml reaches the caller.
            return (List<ParameterInfo>)ApplicationData.DeserializeXml(typeof(List<ParameterInfo>), selectedParametersFileName);
        }

        /// <summary>
        /// Сохраняет ввыбранные параметры в XML файл
        /// </summary>
        /// <param name="selectedParameters">Параметры для сериализации</param>
        public void SaveSelectedParameters(List<ParameterInfo> selectedParameters)  
        {
            // Replaces the parameters file, which GetFilter reads on its next call to build the
            // Selected parameters group; the cached _filter is not refreshed here.
            ApplicationData.SerializeXml(selectedParameters, selectedParametersFileName);
        }

        /// <summary>
        /// Вывод формы с настройками выбора групп полей
        /// </summary>
        /// <returns></returns>
        public bool InvokeGroupingSelection(string formCaption)
        {
            // Builds the caches only when one is missing. A cached filter stays in use after Init
            // or SaveSelectedParameters until InitializeFilters or GetSelectedGroupFields rebuilds
            // it.
            if (_filter == null || _filterSelected == null)
            {
                GetFilter(out _filter, out _filterSelected);
            }
            // The dialog receives the cached filter and selection objects themselves, not copies.
            FormConfgirueGrouping frm = new FormConfgirueGrouping(_filter, _filterSelected, formCaption);
            frm.ShowDialog();

            // Any close other than OK, such as Cancel or closing the window, returns false.
            if (frm.DialogResult == System.Windows.Forms.DialogResult.OK)
                return true;
            else
                return false;
        }
    }
}
