/*
 * Builds a detached, XML-serializable record of a Revit parameter, or a record made by name for
 * columns such as Name, Mark, Quantity, Type, Symbol or Zone Name. Static helpers search lists of
 * these records, turn a record back into a live parameter on an element or its type, and turn
 * selected field names into ElementId lists. The main constructor reads each attribute from the
 * Revit Parameter inside its own try block, so an attribute the API refuses to give keeps its
 * default while the rest are still filled. The live Parameter is kept in P, which XmlIgnore leaves
 * out of serialization, so a deserialized record holds only the copied values.
 */
namespace NordeMex.ElementExtentions
{
    using NordeMex.ElementExtentions.StorageClasses;
    using NordeMex.ElementUtils;
    using NordeMex.ElementUtils.StorageClasses;
    using NordeMex.Global;
    using NordeMex.Utilities;
    using FenveRex;
    using Autodesk.Revit.DB;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Reflection;
    using System.Xml.Serialization;

    /// <summary>
    /// Name, BuiltinParam, ParameterGroup, ParameterType, Instance, SharedGUID, ParameterId,
    /// _parameterId, mlCode, IsBuiltinParameter and FindParameter are inherited from
    /// ParameterInfoBase; this class only fills and compares them.
    /// </summary>
    public class ParameterInfo : ParameterInfoBase
    {
        private bool _virtual;
        private string _group;
        private StorageType _storageType;
        /// <summary>
        /// These two are public fields as well as being wrapped by properties. They stay undefined
        /// unless a Revit parameter supplies them, and ClonePi writes _displayUnitType directly.
        /// </summary>
        public DisplayUnitType _displayUnitType = DisplayUnitType.DUT_UNDEFINED;
        public UnitType _unitType = UnitType.UT_Undefined;
        private bool _isReadOnly;
        private bool _isDeterminedByFormula;
        private string _formula;
        private bool _isShared;
        /// <summary>
        /// Defaults to true, so records built by name, which never read a parameter, count as
        /// having a value.
        /// </summary>
        private bool _hasValue = true;
        /// <summary>
        /// _value and _apiValue come from the same ParameterUtils.GetParameterValueString call,
        /// with the flag false and true respectively.
        /// </summary>
        private string _value;
        private string _apiValue;
        private double _apiValueDouble;
        private List<KeyValue> _keyValueList;
        /// <summary>
        /// The live parameter is set only by the Parameter constructors or through P. It is null
        /// for records built by name and for deserialized records.
        /// </summary>
        private Autodesk.Revit.DB.Parameter p;

        public bool Virtual
        {
            get { return this._virtual; }
            set { this._virtual = value; }
        }

        public string Group
        {
            get { return this._group; }
            set { this._group = value; }
        }

        public StorageType StorageType
        {
            get { return this._storageType; }
            set { this._storageType = value; }
        }

        public DisplayUnitType DisplayUnitType
        {
            get { return this._displayUnitType; }
            set { this._displayUnitType = value; }
        }

        public UnitType UnitType
        {
            get { return this._unitType; }
            set { this._unitType = value; }
        }

        public bool IsReadOnly
        {
            get { return this._isReadOnly; }
            set { this._isReadOnly = value; }
        }

        public bool IsDeterminedByFormula
        {
            get { return this._isDeterminedByFormula; }
            set { this._isDeterminedByFormula = value; }
        }

        public string Formula
        {
            get { return this._formula; }
            set { this._formula = value; }
        }

        public bool IsShared
        {
            get { return this._isShared; }
            set { this._isShared = value; }
        }

        public bool HasValue
        {
            get { return this._hasValue; }
            set { this._hasValue = value; }
        }

        public string Value
        {
            get { return this._value; }
            set { this._value = value; }
        }

        public string ApiValue
        {
            get { return this._apiValue; }
            set { this._apiValue = value; }
        }

        public double ApiValueDouble
        {
            get { return this._apiValueDouble; }
            set { this._apiValueDouble = value; }
        }

        public List<KeyValue> KeyValueList
        {
            get { return this._keyValueList; }
            set { this._keyValueList = value; }
        }

        /// <summary>
        /// Enum.IsDefined throws when the value is null or its type does not fit the enum, and
        /// every such exception becomes false here. Callers use this as a guard before copying
        /// Revit enum values, so a value outside the enum, for example (StorageType)99, is never
        /// stored.
        /// </summary>
        public static bool IsEnumDefined(Type enumType, object value)
        {
            try
            {
                return Enum.IsDefined(enumType, value);
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// The name under which the browsers select this parameter: the name its grid column is
        /// created with.
        /// </summary>
        [XmlIgnore]
        public string ParameterName
        {
            get { return this.Name; }
        }

        /// <summary>
        /// ParameterName, FullName and GetSelectString all return Name unchanged, with no group or
        /// instance/type qualifier added.
        /// </summary>
        [XmlIgnore]
        public string FullName
        {
            get { return this.Name; }
        }

        public string GetSelectString()
        {
            return this.Name;
        }

        /// <summary>
        /// Identity of this description, kept in the saved selection, so that one entry is not
        /// listed twice.
        /// </summary>
        public Guid Guid { get; set; } = Guid.NewGuid();

        /// <summary>
        /// Replacing P does not refresh any of the values copied from the old parameter.
        /// </summary>
        [XmlIgnore]
        public Autodesk.Revit.DB.Parameter P
        {
            get
            {
                return this.p;
            }
            set
            {
                this.p = value;
            }
        }

        /// <summary>
        /// A null parameter throws at the Name line, because that line is outside every try block.
        /// Each later read that fails leaves only its own field at its default.
        /// </summary>
        public ParameterInfo(Autodesk.Revit.DB.Parameter parameter, bool instance)
        {
            this.p = parameter;
            this.Name = parameter.Definition.Name;
            try
            {
                // For a definition that is not an InternalDefinition, the 'as' cast gives null.
                // The next line then throws, the exception is caught, and BuiltinParam keeps its
                // inherited default.
                InternalDefinition internalDefinition = parameter.Definition as InternalDefinition;
                if (IsEnumDefined(typeof(BuiltInParameter), internalDefinition.BuiltInParameter))
                {
                    this.BuiltinParam = internalDefinition.BuiltInParameter;
                }
            }
            catch
            {
            }
            try
            {
                // The group enum and its label are read separately, so one of them can be filled
                // while the other fails.
                if (IsEnumDefined(typeof(BuiltInParameterGroup), parameter.Definition.ParameterGroup))
                {
                    this.ParameterGroup = parameter.Definition.ParameterGroup;
                }
            }
            catch
            {
            }
            try
            {
                this._group = LabelUtils.GetLabelFor(parameter.Definition.ParameterGroup);
            }
            catch
            {
            }
            try
            {
                if (IsEnumDefined(typeof(ParameterType), parameter.Definition.ParameterType))
                {
                    this.ParameterType = parameter.Definition.ParameterType;
                }
            }
            catch
            {
            }
            try
            {
                if (IsEnumDefined(typeof(StorageType), parameter.StorageType))
                {
                    this._storageType = parameter.StorageType;
                }
            }
            catch
            {
            }
            try
            {
                // Display units are read only through InitDisplayUnitType, which skips parameters
                // that ParameterUtils reports as having none.
                this.InitDisplayUnitType(parameter);
            }
            catch
            {
            }
            try
            {
                this._unitType = parameter.Definition.UnitType;
            }
            catch
            {
            }
            // The instance flag comes from the caller, not from the parameter, so the same
            // Parameter can be recorded as either an instance or a type record.
            this.Instance = instance;
            this._isShared = parameter.IsShared;
            // If reading the GUID of a shared parameter throws, the record is demoted to
            // non-shared with an empty SharedGUID. The shared-id matching in GetFieldsParametrIds
            // then skips it.
            if (this._isShared)
            {
                try
                {
                    this.SharedGUID = parameter.GUID.ToString();
                }
                catch
                {
                    this.SharedGUID = "";
                    this._isShared = false;
                }
            }
            try
            {
                this._isReadOnly = parameter.IsReadOnly;
            }
            catch
            {
            }
            try
            {
                // This writes the inherited field directly. For built-in parameters, Revit's
                // parameter id equals the BuiltInParameter value, and GetFromList by
                // BuiltInParameter relies on that.
                this._parameterId = parameter.Id.IntegerValue;
            }
            catch
            {
            }
            try
            {
                // If HasValue cannot be read, the field keeps its default of true.
                this._hasValue = parameter.HasValue;
            }
            catch
            {
            }
            try
            {
                this._value = ParameterUtils.GetParameterValueString(parameter, false);
            }
            catch
            {
            }
            try
            {
                this._apiValue = ParameterUtils.GetParameterValueString(parameter, true);
            }
            catch
            {
            }
        }

        /// <summary>
        /// A type parameter (the browsers read an element type's parameters with it).
        /// </summary>
        public ParameterInfo(Autodesk.Revit.DB.Parameter parameter) : this(parameter, false)
        {
        }

        /// <summary>
        /// The main constructor has already tried InitDisplayUnitType. When the flag is set it is
        /// tried again, and any exception is swallowed.
        /// </summary>
        public ParameterInfo(Autodesk.Revit.DB.Parameter parameter, bool instance, bool initDisplayUnitType) : this(parameter, instance)
        {
            try
            {
                if (initDisplayUnitType)
                {
                    this.InitDisplayUnitType(parameter);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// The record has no Revit parameter, so P stays null and the unit fields stay undefined.
        /// It is marked as instance and placed under the GroupName_BID_Grouping group.
        /// </summary>
        public ParameterInfo(string name, StorageType storageType)
        {
            this.Name = name;
            this.Instance = true;
            this._group = GlobalConstants.GroupName_BID_Grouping;
            this._storageType = storageType;
        }

        public ParameterInfo(string name, StorageType storageType, string mlCode) : this(name, storageType)
        {
            this.mlCode = mlCode;
        }

        /// <summary>
        /// StorageType, ParameterType and the other enum fields stay at their defaults, because no
        /// parameter is read.
        /// </summary>
        public ParameterInfo(string name, bool instance, string group)
        {
            this.Name = name;
            this.Instance = instance;
            this._group = group;
        }

        public ParameterInfo(string name, bool instance, string group, string mlCode)
        {
            this.Name = name;
            this.Instance = instance;
            this._group = group;
            this.mlCode = mlCode;
        }

        /// <summary>
        /// XmlSerializer needs a parameterless constructor. GetSharedParametersAsParameterInfo also
        /// uses it and fills fields by hand.
        /// </summary>
        public ParameterInfo()
        {
        }

        /// <summary>
        /// With no display units, the field stays at DUT_UNDEFINED. Otherwise a unitless Number
        /// parameter gets a fixed value, and any other parameter gets its own DisplayUnitType when
        /// that value lies inside the enum.
        /// </summary>
        private void InitDisplayUnitType(Autodesk.Revit.DB.Parameter parameter)
        {
            if (!ParameterUtils.HasDisplayUnitType(parameter))
            {
                return;
            }
            if (parameter.Definition.UnitType == UnitType.UT_Number)
            {
                this._displayUnitType = (DisplayUnitType)182;
            }
            else if (IsEnumDefined(typeof(DisplayUnitType), parameter.DisplayUnitType))
            {
                this._displayUnitType = parameter.DisplayUnitType;
            }
        }

        /// <summary>
        /// Returns the first item whose Name matches exactly and case-sensitively. A null list, or
        /// a null item reached before a match, throws inside the try and gives null.
        /// </summary>
        public static ParameterInfo GetFromList(List<ParameterInfo> list, string name)
        {
            try
            {
                foreach (ParameterInfo item in list)
                {
                    if (item.Name == name)
                    {
                        return item;
                    }
                }
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// Matches on ParameterId, relying on a built-in parameter's id being equal to its enum
        /// value. Records built by name match only if their ParameterId was set to that value.
        /// </summary>
        public static ParameterInfo GetFromList(List<ParameterInfo> list, BuiltInParameter parameter)
        {
            try
            {
                int parameterId = (int)parameter;
                foreach (ParameterInfo item in list)
                {
                    if (item.ParameterId == parameterId)
                    {
                        return item;
                    }
                }
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// Two rules are tried for each item in list order, and the first item that meets either
        /// wins. The first rule is the same valid built-in id, when pi is built-in. The second is
        /// equal storage type, parameter type and name. Each item is checked in its own try, so a
        /// faulty item is skipped rather than ending the search. Example: if the list is [A, B], A
        /// has pi's name and types, and B has pi's built-in id, then A is returned.
        /// </summary>
        public static ParameterInfo GetFromList(List<ParameterInfo> list, ParameterInfo pi)
        {
            try
            {
                foreach (ParameterInfo item in list)
                {
                    try
                    {
                        if (pi.IsBuiltinParameter && pi.BuiltinParam != BuiltInParameter.INVALID && item.BuiltinParam == pi.BuiltinParam)
                        {
                            return item;
                        }
                        if (item.StorageType == pi.StorageType && item.ParameterType == pi.ParameterType && item.Name == pi.Name)
                        {
                            return item;
                        }
                    }
                    catch
                    {
                    }
                }
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// Copies this record onto piClone. Each enum value is copied only when it is defined, so
        /// otherwise the target keeps its own. KeyValueList is assigned by reference, so both
        /// records share one list. Formula, IsDeterminedByFormula, ApiValue, ApiValueDouble,
        /// Virtual, UnitType, Guid and P are not copied.
        /// </summary>
        public void ClonePi(ParameterInfo piClone)
        {
            if (piClone == null)
            {
                return;
            }
            if (IsEnumDefined(typeof(BuiltInParameter), this.BuiltinParam))
            {
                piClone.BuiltinParam = this.BuiltinParam;
            }
            if (IsEnumDefined(typeof(DisplayUnitType), this.DisplayUnitType))
            {
                piClone._displayUnitType = this.DisplayUnitType;
            }
            piClone.Group = this.Group;
            piClone.HasValue = this.HasValue;
            piClone.Instance = this.Instance;
            piClone.IsReadOnly = this.IsReadOnly;
            piClone.IsShared = this.IsShared;
            piClone.KeyValueList = this.KeyValueList;
            piClone.Name = this.Name;
            if (IsEnumDefined(typeof(BuiltInParameterGroup), this.ParameterGroup))
            {
                piClone.ParameterGroup = this.ParameterGroup;
            }
            piClone.ParameterId = this.ParameterId;
            if (IsEnumDefined(typeof(ParameterType), this.ParameterType))
            {
                piClone.ParameterType = this.ParameterType;
            }
            piClone.SharedGUID = this.SharedGUID;
            if (IsEnumDefined(typeof(StorageType), this.StorageType))
            {
                piClone._storageType = this.StorageType;
            }
            piClone.Value = this.Value;
            piClone.mlCode = this.mlCode;
        }

        /// <summary>
        /// Records must agree on instance flag, storage type, group and built-in status. Names are
        /// compared only when both built-in ids are INVALID, and built-in ids only when both are
        /// valid. ParameterType is never compared. Example: two instance String records in the same
        /// group, both INVALID, are equal exactly when their names match. A null argument throws
        /// inside the try, which gives false.
        /// </summary>
        public bool IsEqual(ParameterInfo parameterInfo)
        {
            try
            {
                if (this.Instance != parameterInfo.Instance)
                {
                    return false;
                }
                if (this.StorageType != parameterInfo.StorageType)
                {
                    return false;
                }
                if (this.ParameterGroup != parameterInfo.ParameterGroup)
                {
                    return false;
                }
                if (this.IsBuiltinParameter != parameterInfo.IsBuiltinParameter)
                {
                    return false;
                }
                if (this.BuiltinParam == BuiltInParameter.INVALID && parameterInfo.BuiltinParam == BuiltInParameter.INVALID && this.Name != parameterInfo.Name)
                {
                    return false;
                }
                if (this.BuiltinParam != BuiltInParameter.INVALID && parameterInfo.BuiltinParam != BuiltInParameter.INVALID && this.BuiltinParam != parameterInfo.BuiltinParam)
                {
                    return false;
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Searches the element first for instance records and the element's type first for type
        /// records, then falls back to the other side. The ref flag is changed only when the
        /// fallback finds the parameter, so callers must set it before calling. Example: with
        /// Instance true, a parameter found only on the type is returned and sets instance to
        /// false. A thrown exception returns whatever has been found so far.
        /// </summary>
        public static Autodesk.Revit.DB.Parameter GetParameterInstanceOrType(Element element, ParameterInfo parameterInfo, ref bool instance)
        {
            Autodesk.Revit.DB.Parameter parameter = null;
            try
            {
                if (parameterInfo.Instance)
                {
                    parameter = FindParameter(element, parameterInfo);
                    if (parameter == null)
                    {
                        Element typeElement = ElementInfoUtils.GetObjectTypeAsElement(element, null);
                        if (typeElement != null)
                        {
                            parameter = FindParameter(typeElement, parameterInfo);
                            if (parameter != null)
                            {
                                instance = false;
                            }
                        }
                    }
                }
                else
                {
                    Element typeElement = ElementInfoUtils.GetObjectTypeAsElement(element, null);
                    if (typeElement != null)
                    {
                        parameter = FindParameter(typeElement, parameterInfo);
                    }
                    if (parameter == null)
                    {
                        parameter = FindParameter(element, parameterInfo);
                        if (parameter != null)
                        {
                            instance = true;
                        }
                    }
                }
            }
            catch
            {
            }
            return parameter;
        }

        /// <summary>
        /// Returns an empty table in which only the Element column is typed, holding ParameterInfo
        /// objects. The columns added without a type default to string.
        /// </summary>
        public static DataTable GetElementsDataStructure4ParameterInfo()
        {
            DataTable table = new DataTable();
            table.Columns.Add("Index");
            table.Columns.Add("Element", typeof(ParameterInfo));
            table.Columns.Add("FamilyName");
            table.Columns.Add("TypeName");
            table.Columns.Add("FamilyTypeName");
            return table;
        }

        /// <summary>
        /// Gives the name to show for a record. Name is assigned first, so a null record gives an
        /// empty string and a failed label lookup keeps Name. Both label branches look the label up
        /// from ParameterId. The second branch applies when BuiltinParam is INVALID but ParameterId
        /// is itself a defined BuiltInParameter value other than -1.
        /// </summary>
        public static string GetParameterInfoName(ParameterInfo pi)
        {
            string name = "";
            try
            {
                if (pi != null)
                {
                    name = pi.Name;
                    if (pi.BuiltinParam != BuiltInParameter.INVALID)
                    {
                        name = LabelUtils.GetLabelFor((BuiltInParameter)pi.ParameterId);
                    }
                    else if (Enum.IsDefined(typeof(BuiltInParameter), pi.ParameterId) && pi.ParameterId != -1)
                    {
                        name = LabelUtils.GetLabelFor((BuiltInParameter)pi.ParameterId);
                    }
                }
            }
            catch
            {
            }
            return name;
        }

        /// <summary>
        /// A shared definition is returned when its parameter type matches and one of its
        /// categories has the given category id. Asking for instance excludes type definitions,
        /// while asking for type accepts both. Only Instance, Name, ParameterGroup and
        /// ParameterType are filled on each result.
        /// </summary>
        public static List<ParameterInfo> GetSharedParametersAsParameterInfo(Document doc, int categoryId, ParameterType parameterType, bool instance)
        {
            List<ParameterInfo> result = new List<ParameterInfo>();
            List<SharedParameterInfo> definitions = SharedParameterInfo.GetSharedParameterInfoDefinitions(doc, true);
            if (definitions != null && definitions.Count > 0)
            {
                foreach (SharedParameterInfo definition in definitions)
                {
                    try
                    {
                        if (definition == null)
                        {
                            continue;
                        }
                        if (instance && !definition.isInstance)
                        {
                            continue;
                        }
                        if (definition.ParameterDefinition.ParameterType != parameterType)
                        {
                            continue;
                        }
                        // Definitions with a null category list are skipped, not matched.
                        if (definition.Categories != null && definition.Categories.Any(x => x.Id.IntegerValue == categoryId))
                        {
                            ParameterInfo pi = new ParameterInfo();
                            pi.Instance = definition.isInstance;
                            pi.Name = definition.ParameterDefinition.Name;
                            pi.ParameterGroup = definition.ParameterDefinition.ParameterGroup;
                            pi.ParameterType = definition.ParameterDefinition.ParameterType;
                            result.Add(pi);
                        }
                    }
                    catch
                    {
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the storage type of the first element on which GetParameter finds the parameter.
        /// If no element has it, or the list is null, the result is None.
        /// </summary>
        public static StorageType GetStorageType(List<ElementInfoCS> elements, ParameterInfo pI)
        {
            StorageType storageType = StorageType.None;
            try
            {
                foreach (ElementInfoCS elementInfo in elements)
                {
                    if (elementInfo != null && elementInfo.Element != null)
                    {
                        Autodesk.Revit.DB.Parameter parameter = GetParameter(elementInfo.Element, pI);
                        if (parameter != null)
                        {
                            storageType = parameter.StorageType;
                            break;
                        }
                    }
                }
            }
            catch
            {
            }
            return storageType;
        }

        /// <summary>
        /// Builds ordered ids in two passes. In pass one, each entry of groupFields is looked up
        /// first among the grouping values by Name, then among the selected records by display
        /// name; these ids are added without a duplicate check. In pass two, each selected record's
        /// id is appended unless it is already present. Example: groupFields ["Level"], grouping
        /// Level with id 501, and selected Level 501 and Mark 502 give [501, 502]. A field that
        /// matches nothing adds nothing.
        /// </summary>
        public static List<ElementId> GetFieldsParametrIds(List<string> groupFields, Dictionary<string, ParameterInfo> groupingParameters, List<ParameterInfo> selectedParameters, Dictionary<string, ParameterInfo> allParametersDic)
        {
            List<ParameterInfo> allParameters = null;
            try
            {
                // Without the dictionary, allParameters stays null and no shared-id substitution
                // takes place.
                if (allParametersDic != null)
                {
                    allParameters = allParametersDic.Values.ToList();
                }
            }
            catch
            {
            }
            List<ElementId> ids = new List<ElementId>();
            try
            {
                foreach (string field in groupFields)
                {
                    try
                    {
                        bool found = false;
                        foreach (KeyValuePair<string, ParameterInfo> pair in groupingParameters)
                        {
                            if (pair.Value.Name == field)
                            {
                                ids.Add(new ElementId(pair.Value.ParameterId));
                                found = true;
                                break;
                            }
                        }
                        if (found)
                        {
                            continue;
                        }
                        foreach (ParameterInfo parInfo in selectedParameters)
                        {
                            if (GetParameterInfoName(parInfo) == field)
                            {
                                ElementId id = new ElementId(parInfo.ParameterId);
                                if (allParameters != null)
                                {
                                    try
                                    {
                                        // A selected shared record's id is replaced by that of a
                                        // shared record in allParameters with the same GUID, whose
                                        // display name equals the selected record's raw Name,
                                        // unless that id is -1.
                                        ParameterInfo shared = allParameters.Find(x => GetParameterInfoName(x) == parInfo.Name && x.IsShared && parInfo.IsShared && x.SharedGUID == parInfo.SharedGUID);
                                        if (shared != null && shared.ParameterId != -1)
                                        {
                                            id = new ElementId(shared.ParameterId);
                                        }
                                    }
                                    catch
                                    {
                                    }
                                }
                                ids.Add(id);
                                break;
                            }
                        }
                    }
                    catch
                    {
                    }
                }
            }
            catch
            {
            }
            try
            {
                foreach (ParameterInfo parInfo in selectedParameters)
                {
                    ElementId id = new ElementId(parInfo.ParameterId);
                    if (allParameters != null)
                    {
                        try
                        {
                            // In the second pass, the shared substitution matches on name and
                            // shared flags only, without comparing SharedGUID.
                            ParameterInfo shared = allParameters.Find(x => GetParameterInfoName(x) == parInfo.Name && x.IsShared && parInfo.IsShared);
                            if (shared != null && shared.ParameterId != -1)
                            {
                                id = new ElementId(shared.ParameterId);
                            }
                        }
                        catch
                        {
                        }
                    }
                    if (!ids.Contains(id))
                    {
                        ids.Add(id);
                    }
                }
            }
            catch
            {
            }
            return ids;
        }

        /// <summary>
        /// Same as the dictionary overload, except that in pass one grouping and selected records
        /// whose id equals the invalid id's integer are skipped. Pass two does not skip them.
        /// </summary>
        public static List<ElementId> GetFieldsParametrIds(List<string> groupFields, List<ParameterInfo> groupingParameters, List<ParameterInfo> selectedParameters, List<ParameterInfo> allParameters)
        {
            int invalidId = ElementId.InvalidElementId.IntegerValue;
            List<ElementId> ids = new List<ElementId>();
            try
            {
                foreach (string field in groupFields)
                {
                    try
                    {
                        bool found = false;
                        foreach (ParameterInfo grouping in groupingParameters)
                        {
                            if (grouping.ParameterId != invalidId && grouping.Name == field)
                            {
                                ids.Add(new ElementId(grouping.ParameterId));
                                found = true;
                                break;
                            }
                        }
                        if (found)
                        {
                            continue;
                        }
                        foreach (ParameterInfo parInfo in selectedParameters)
                        {
                            if (parInfo.ParameterId != invalidId && GetParameterInfoName(parInfo) == field)
                            {
                                ElementId id = new ElementId(parInfo.ParameterId);
                                if (allParameters != null)
                                {
                                    try
                                    {
                                        ParameterInfo shared = allParameters.Find(x => GetParameterInfoName(x) == parInfo.Name && x.IsShared && parInfo.IsShared && x.SharedGUID == parInfo.SharedGUID);
                                        if (shared != null && shared.ParameterId != invalidId)
                                        {
                                            id = new ElementId(shared.ParameterId);
                                        }
                                    }
                                    catch
                                    {
                                    }
                                }
                                ids.Add(id);
                                break;
                            }
                        }
                    }
                    catch
                    {
                    }
                }
            }
            catch
            {
            }
            try
            {
                foreach (ParameterInfo parInfo in selectedParameters)
                {
                    ElementId id = new ElementId(parInfo.ParameterId);
                    if (allParameters != null)
                    {
                        try
                        {
                            ParameterInfo shared = allParameters.Find(x => GetParameterInfoName(x) == parInfo.Name && x.IsShared && parInfo.IsShared);
                            if (shared != null && shared.ParameterId != invalidId)
                            {
                                id = new ElementId(shared.ParameterId);
                            }
                        }
                        catch
                        {
                        }
                    }
                    if (!ids.Contains(id))
                    {
                        ids.Add(id);
                    }
                }
            }
            catch
            {
            }
            return ids;
        }

        public static ParameterInfo GetNameParameterInfo()
        {
            // The Name column record uses the identity data group label and a built-in value given
            // only as a fixed number.
            ParameterInfo pi = new ParameterInfo(GlobalConstants.ParameterName_Name, StorageType.String, "globalCaptionName");
            pi.Group = LabelUtils.GetLabelFor(BuiltInParameterGroup.PG_IDENTITY_DATA);
            pi.BuiltinParam = unchecked((BuiltInParameter)(-1006900));
            return pi;
        }

        public static ParameterInfo GetMarkParameterInfo()
        {
            ParameterInfo pi = new ParameterInfo(GlobalConstants.ParameterName_Mark, StorageType.String, "globalCaptionMark");
            pi.Group = LabelUtils.GetLabelFor(BuiltInParameterGroup.PG_IDENTITY_DATA);
            pi.BuiltinParam = BuiltInParameter.ALL_MODEL_MARK;
            return pi;
        }

        public static ParameterInfo GetQuantityParameterInfo()
        {
            ParameterInfo pi = new ParameterInfo(GlobalConstants.ParameterName_res_Quantity, StorageType.Integer, "globalCaptionQuantity");
            // Quantity is not read from a document. It keeps the constructor's grouping group, and
            // its ParameterId is fixed by hand.
            pi.ParameterId = -181818;
            return pi;
        }

        public static ParameterInfo GetTypeParameterInfo()
        {
            // The Type column is a type-level record tied to ELEM_TYPE_PARAM.
            ParameterInfo pi = new ParameterInfo(GlobalConstants.ParameterName_Type, StorageType.String, "globalCaptionType");
            pi.BuiltinParam = BuiltInParameter.ELEM_TYPE_PARAM;
            pi.Group = LabelUtils.GetLabelFor(BuiltInParameterGroup.PG_IDENTITY_DATA);
            pi.Instance = false;
            return pi;
        }

        /// <summary>
        /// Name is replaced by Revit's label for the fixed built-in value when that label is not
        /// blank. If the lookup fails, the GlobalConstants name is kept. The group label lookup is
        /// outside the try, so a failure there escapes to the caller.
        /// </summary>
        public static ParameterInfo GetSymbolParameterInfo()
        {
            BuiltInParameter symbolParameter = unchecked((BuiltInParameter)(-1006700));
            ParameterInfo pi = new ParameterInfo(GlobalConstants.ParameterName_Symbol, StorageType.ElementId, "");
            try
            {
                string label = LabelUtils.GetLabelFor(symbolParameter);
                if (!string.IsNullOrWhiteSpace(label))
                {
                    pi.Name = label;
                }
            }
            catch
            {
            }
            pi.BuiltinParam = symbolParameter;
            pi.Group = LabelUtils.GetLabelFor(unchecked((BuiltInParameterGroup)(-5000104)));
            pi.Instance = false;
            return pi;
        }

        public static ParameterInfo GetZoneNameParameterInfo()
        {
            // Zone Name is read-only and instance-level, and it keeps the constructor's grouping
            // group.
            ParameterInfo pi = new ParameterInfo(GlobalConstants.ParameterName_Zone_Name, StorageType.String, "globalCaptionZoneName");
            pi.BuiltinParam = unchecked((BuiltInParameter)(-1114384));
            pi.IsReadOnly = true;
            pi.Instance = true;
            return pi;
        }
    }
}
