/*
 * Holds the persisted data for openings and the elements they relate to, and reads and writes that
 * data in a Revit document. DimensionsInfo, HostElement and CuttingElement are plain
 * XML-serializable records. ElementPairCollection stores its whole list of ElementPair as one XML
 * string in a single field of an extensible-storage entity on a DataStorage element. Reads find
 * the entity, deserialize it and return the list or null. SaveElementPairs reads the stored list,
 * merges the incoming pairs into it with UpdateElementPairEntries and writes the result back.
 * Writes create or modify document elements, so Revit requires them to run inside an open
 * transaction.
 */
using NordeMex.GlobalConstants;
using Autodesk.Revit.DB.ExtensibleStorage;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using NordeMex.ElementUtils.PersistanceUtils;
using FenveRex.Extentions.Common.Openings;
using FenveRex.Extentions.Common.StorageClasses;
using FenveRex.Extentions.BIDGUI.BidDataTableBuilder;
using FenveRex.Extentions.Utilities;
using NordeMex.ElementExtentions;
using NordeMex.ElementUtils.StorageClasses;
using NordeMex.Global;
using NordeMex.Utilities;
using NordeMex.Utilities.SerializationUtils;
using NordeMex.ElementUtils.ExtensibleStorageUtils;
using Autodesk.Revit.DB.Structure;
using System.Linq;
using System;
using System.Windows.Forms;
using FenveRex.Extentions.Common.Openings;
using FenveRex.Extentions.Common.StorageClasses;
using System.Xml.Serialization;
using FenveRex.Extentions.Common.Openings;

namespace FenveRex.Extentions.CutOpening.PersistenceData
{
  
    #region DimensionInfo

    /// <summary>
    /// Three dimension values that are serialized as XML. The XML tag names come from the
    /// attributes, so renaming the fields keeps stored data readable, but changing the attribute
    /// names would not.
    /// </summary>
    public class DimensionsInfo
    {
        /// <summary>
        /// Stored XML uses this tag, not the field name.
        /// </summary>
        [XmlElement("HeightOrOuterDiameter")]
        public double Dim1;

        [XmlElement("WidthOrInnerDiameter")]
        public double Dim2;

        /// <summary>
        /// InitDimentions always sets this to 0.
        /// </summary>
        public double Thickness;

        /// <summary>
        /// Constructor 
        /// </summary>
        public DimensionsInfo()
        {
        }

        /// <summary>
        /// Constructor 
        /// </summary>
        /// <param name="dim1">HeightOrOuterDiameter</param>
        /// <param name="dim2">WidthOrInnerDiameter</param>
        /// <param name="thickness">Thickness</param>
        public DimensionsInfo(double? dim1, double? dim2, double? thickness)
        {
            // Calling .Value on a null argument throws InvalidOperationException. InitDimentions
            // relies on catching that exception.
            this.Dim1 = dim1.Value;
            this.Dim2 = dim2.Value;
            this.Thickness = thickness.Value;
        }

        /// <summary>
        /// Initializes dimension info for providing to persistence operations and stored into element.
        /// </summary>
        /// <param name="insertElementData"></param>
        /// <returns></returns>
        public static DimensionsInfo InitDimentions(InsertElementData insertElementData)
        {
            // Any exception, including one from a null dimension, makes this method return null,
            // so callers must handle a null result.
            try
            {
                // Round shapes pass Dimention0 into Dim1 and Dimention1 into Dim2; every other
                // shape swaps them. For example, a non-round input with Dimention0 = 0.5 and
                // Dimention1 = 0.3 gives Dim1 = 0.3 and Dim2 = 0.5.
                if (insertElementData.Shape == Shape.Round)
                    return new DimensionsInfo(insertElementData.Dimention0, insertElementData.Dimention1, 0);
                else
                    return new DimensionsInfo(insertElementData.Dimention1, insertElementData.Dimention0, 0);
            }
            catch
            { return null; }
        }
    }
    #endregion DimensionInfo
    #region HostElement

    /// <summary>
    /// Identifies an element by its integer id and UniqueId. The public fields are serialized to
    /// XML, and the live element reference is kept out of it.
    /// </summary>
    public class HostElement
    {
        /// <summary>
        /// Taken from ElementId.IntegerValue when the object is built from an element.
        /// </summary>
        public int Id;
        public string GUID;

        //known issue: saving host info on cop removes original host id of it. in order to track cop becouse of host edit
        //we need it, so this new prop have been added for keeping original host id.
        public int OriginalHostId;

        //pair guid of host. pair guid for host is considered equal to host.uniqueid. this may cause problem in document sync.
        //because of changed ids reseted on new document when coping it. 
        //so any scenario where guids will change needs to be checked. fot now it is same as host.uniqueid.
        public string PairGuid;


        //for linked element this property is not being saved. because cop.doc is being saved. and cop is not updated
        //when link host is updated we recognise it with this guid. and update cop. so in link host it is no applicable.
        public string RvtFileName;
        public string LinkedDocInstancesGUID;

        //in order to perform nitification in model element manager.
        public string CutCategoryName;

        /// <summary>
        /// Not serialized, so this is null after deserialization until code assigns it again.
        /// </summary>
        [XmlIgnore]
        public Element oElement;

        /// <summary>
        /// XmlSerializer needs a parameterless constructor to rebuild this type.
        /// </summary>
        public HostElement()
        { }

        /// <summary>
        /// A null element leaves every field at its default (Id 0, GUID null). Exceptions are
        /// swallowed after the fields already assigned, so an object can be left partly filled.
        /// </summary>
        public HostElement(Element el)
        {
            // Skips all assignments for a null element instead of throwing.
            if (el != null)
            {
                try
                {
                    Id = el.Id.IntegerValue;
                    GUID = el.UniqueId;
                    oElement = el;
                }
                catch
                { }
            }
        }
    }

    #endregion HostElement
    #region CuttingElement

    /// <summary>
    /// Adds category, location geometry, insulation and parameter lists to the host identity. All
    /// of these are serialized along with the base fields.
    /// </summary>
    public class CuttingElement : HostElement
    {
        public CategoryInfo Category;
        /// <summary>
        /// These backing fields reach the XML through their public read/write properties below.
        /// </summary>
        private string _IFC_GUID;
        private bool _isIfcElement;
        private InsertElementData _iFCElementData;

        public LinePoints LocationLine;

        public HermiteSplineLine HermiteSpline; 

        public ElementCategory ElementCategory;

        /// <summary>
        /// Stays 0 unless it is set through the property.
        /// </summary>
        private double _insulationThickness = 0;

        /// <summary>
        /// Filled by CollectBidGroupingParameters and copied back out by
        /// AssignBidGroupingParametersForElementInfoCS.
        /// </summary>
        public List<ParameterInfo> BidGroupingParameters;

        public List<ParameterInfo> ExportParameters;

        public string InsulationType;

        public int ProfileShape;

        public string uId;

        public string IFC_GUID
        {
            get
            {
                return _IFC_GUID;
            }
            set
            {
                _IFC_GUID = value;
            }
        }

        public bool IsIFCElement
        {
            get
            {
                return _isIfcElement;
            }
            set
            {
                _isIfcElement = value;
            }
        }

        public InsertElementData IFCElementData
        {
            get
            {
                return _iFCElementData;
            }
            set
            {
                _iFCElementData = value;
            }
        }

        public double InsulationThickness
        {
            get
            {
                return _insulationThickness;
            }
            set
            {
                _insulationThickness = value;
            }
        }

        public CuttingElement() : base()
        { }


        /// <summary>
        /// Category is built only when an element is given. The parameterless path leaves it null.
        /// </summary>
        public CuttingElement(Element el) : base(el)
        {
            if (el != null)
            {
                // Builds category data from the live element at construction time.
                Category = new CategoryInfo(el);
            }
        }

        /// <summary>
        /// Builds the grouping list from the common and mechanical constant lists, then fills each
        /// entry's Value from elementInfo by matching its Name against the parameter-name
        /// constants. Entries whose name matches none of them keep whatever value the constant list
        /// gave them.
        /// </summary>
        public void CollectBidGroupingParameters(ElementInfoCS elementInfo)
        {
            // Assigning a new list discards any earlier one, so repeated calls do not pile up
            // entries.
            this.BidGroupingParameters =
                BidDataBidGroupingConstants.GetBidGroupingCommonParameterInfos();

            // Mechanical entries go after the common ones. When a name appears twice, both entries
            // receive the same value.
            BidGroupingParameters.AddRange(
                BidDataBidGroupingConstants.GetBidGroupingMechanicalParameterInfos());

            foreach (ParameterInfo iParameterInfo in BidGroupingParameters)
            {
                if (iParameterInfo.Name == GlobalConstants.ParameterName_Mark)
                {
                    iParameterInfo.Value = elementInfo.Mark;
                }
                else if (iParameterInfo.Name == GlobalConstantsBid.ParameterName_Type_Mark)
                {
                    iParameterInfo.Value = elementInfo.TypeMark;
                }
                else if (iParameterInfo.Name == GlobalConstantsBid.ParameterName_Document)
                {
                    iParameterInfo.Value = elementInfo.Document;
                }
                else if (iParameterInfo.Name == GlobalConstantsBid.ParameterName_Id)
                {
                    // The id is stored as text; AssignBidGroupingParametersForElementInfoCS parses
                    // it back.
                    iParameterInfo.Value = elementInfo.Id.ToString();
                }
                else if (iParameterInfo.Name == GlobalConstantsBid.ParameterName_Category)
                {
                    iParameterInfo.Value = elementInfo.Category;
                }
                else if (iParameterInfo.Name == GlobalConstantsBid.ParameterName_Phase)
                {
                    iParameterInfo.Value = elementInfo.Phase;
                }
                else if (iParameterInfo.Name == GlobalConstantsBid.ParameterName_Family)
                {
                    iParameterInfo.Value = elementInfo.Family;
                }
                else if (iParameterInfo.Name == GlobalConstants.ParameterName_Type)
                {
                    iParameterInfo.Value = elementInfo.Type;
                }
                else if (iParameterInfo.Name == GlobalConstantsBid.ParameterName_Level)
                {
                    iParameterInfo.Value = elementInfo.Level;
                }
                else if (iParameterInfo.Name == GlobalConstantsBid.ParameterName_System_Name)
                {
                    iParameterInfo.Value = elementInfo.SystemName;
                }
                else if (iParameterInfo.Name == GlobalConstantsBid.ParameterName_System_Type)
                {
                    iParameterInfo.Value = elementInfo.SystemType;
                }
                else if (iParameterInfo.Name == GlobalConstantsBid.ParameterName_Space_Name)
                {
                    iParameterInfo.Value = elementInfo.SystemName;
                }
                else if (iParameterInfo.Name == GlobalConstantsBid.ParameterName_Space_Number)
                {
                    iParameterInfo.Value = elementInfo.SpaceNumber;
                }
                else if (iParameterInfo.Name == GlobalConstants.ParameterName_Zone_Name)
                {
                    iParameterInfo.Value = elementInfo.ZoneName;
                }
            }
        }

        /// <summary>
        /// Does the reverse of CollectBidGroupingParameters and writes the stored values into
        /// elementInfo. A null or empty list leaves elementInfo unchanged. When a name appears
        /// twice, the later entry wins.
        /// </summary>
        public void AssignBidGroupingParametersForElementInfoCS(ElementInfoCS elementInfo)
        {
            if (!this.BidGroupingParameters.IsNullOrEmpty())
            {
                // Reused for every Id entry and reset to -1 before each parse.
                int parsedId;

                foreach (ParameterInfo iParameterInfo in BidGroupingParameters)
                {
                    if (iParameterInfo.Name == GlobalConstants.ParameterName_Mark)
                    {
                        elementInfo.Mark = iParameterInfo.Value;
                    }
                    else if (iParameterInfo.Name == GlobalConstantsBid.ParameterName_Type_Mark)
                    {
                        elementInfo.TypeMark = iParameterInfo.Value;
                    }
                    else if (iParameterInfo.Name == GlobalConstantsBid.ParameterName_Document)
                    {
                        elementInfo.Document = iParameterInfo.Value;
                    }
                    else if (iParameterInfo.Name == GlobalConstantsBid.ParameterName_Id)
                    {
                        // When the stored text does not parse, the id falls back to this element's
                        // own Id. For example, "123" gives 123, while "" or "abc" gives this.Id.
                        parsedId = -1;

                        if (int.TryParse(iParameterInfo.Value, out parsedId))
                        {
                            elementInfo.Id = parsedId;
                        }
                        else
                        {
                            elementInfo.Id = this.Id;
                        }
                    }
                    else if (iParameterInfo.Name == GlobalConstantsBid.ParameterName_Category)
                    {
                        elementInfo.Category = iParameterInfo.Value;
                    }
                    else if (iParameterInfo.Name == GlobalConstantsBid.ParameterName_Phase)
                    {
                        elementInfo.Phase = iParameterInfo.Value;
                    }
                    else if (iParameterInfo.Name == GlobalConstantsBid.ParameterName_Family)
                    {
                        elementInfo.Family = iParameterInfo.Value;
                    }
                    else if (iParameterInfo.Name == GlobalConstants.ParameterName_Type)
                    {
                        elementInfo.Type = iParameterInfo.Value;
                    }
                    else if (iParameterInfo.Name == GlobalConstantsBid.ParameterName_Level)
                    {
                        elementInfo.Level = iParameterInfo.Value;
                    }
                    else if (iParameterInfo.Name == GlobalConstantsBid.ParameterName_System_Name)
                    {
                        elementInfo.SystemName = iParameterInfo.Value;
                    }
                    else if (iParameterInfo.Name == GlobalConstantsBid.ParameterName_System_Type)
                    {
                        elementInfo.SystemType = iParameterInfo.Value;
                    }
                    else if (iParameterInfo.Name == GlobalConstantsBid.ParameterName_Space_Name)
                    {
                        elementInfo.SystemName = iParameterInfo.Value;
                    }
                    else if (iParameterInfo.Name == GlobalConstantsBid.ParameterName_Space_Number)
                    {
                        elementInfo.SpaceNumber = iParameterInfo.Value;
                    }
                    else if (iParameterInfo.Name == GlobalConstants.ParameterName_Zone_Name)
                    {
                        elementInfo.ZoneName = iParameterInfo.Value;
                    }
                }
            }
        }

        /// <summary>
        /// Returns false when there is no live element, as after deserialization before oElement is
        /// reassigned.
        /// </summary>
        public bool HasWHParams()
        {
            bool res = false;
            if (oElement != null)
            {
                // Checks the live element's built-in width and height parameters.
                res = CommonOpening.HasValidBuiltinWidthAndHeigthParameters(oElement);
            }
            return res;
        }
    }

    #endregion CuttingElement

    /// <summary>
    /// Root object whose XML form is kept in the document's extensible storage. The static members
    /// are not part of that XML.
    /// </summary>
    public class ElementPairCollection
    {
        /// <summary>
        /// Name, field, documentation and GUID feed GetOrCreateSchema. The schema and its stored
        /// data are found by GUID, so changing Schema_GUID makes data already saved under the old
        /// GUID unreachable by this code.
        /// </summary>
        [XmlIgnore]
        public static string Schema_Name = "CutOpeningOpeningsDataSchema";
        [XmlIgnore]
        public static string FieldName = "CutOpeningOpeningsDataField";
        [XmlIgnore]
        public static string Schema_Documentation = "Schema for Openings and accosiated Element Support";
        [XmlIgnore]
        public static string Schema_GUID = "15EBBD59-67F6-4AA6-8A95-44DC0188ADCD";

        /// <summary>
        /// Created lazily by the getter, so ElementPairs never returns null, even after null has
        /// been assigned.
        /// </summary>
        private List<ElementPair> _elementPairs;

        public List<ElementPair> ElementPairs
        {
            get
            {
                if (_elementPairs == null)
                {
                    _elementPairs = new List<ElementPair>();
                }

                return _elementPairs;
            }
            set { _elementPairs = value; }
        }

        public ElementPairCollection()
        {
        }

        /// <summary>
        /// Passing null is allowed, because the getter later yields an empty list. This is how the
        /// readers turn "nothing stored" into an empty collection.
        /// </summary>
        public ElementPairCollection(List<ElementPair> elementPairs)
        {
            this.ElementPairs = elementPairs;
        }

        /// <summary>
        /// The collection stored in the active document (empty when none is stored).
        /// </summary>
        public static ElementPairCollection DeserializeSchema(Autodesk.Revit.UI.UIApplication uiApp)
        {
            // ReadElementPairCollectionForDocument returns null when nothing is stored; the
            // constructor and lazy getter turn that into an empty list.
            return new ElementPairCollection(ReadElementPairCollectionForDocument(uiApp.ActiveUIDocument.Document));
        }

        /// <summary>
        /// The collection stored in the active document or, when it stores none, in the first linked
        /// document that does; isLinked tells which of the two it came from.
        /// </summary>
        public static ElementPairCollection DeserializeSchemaLocalOrLinked(Autodesk.Revit.UI.UIApplication uiApp, ref bool isLinked)
        {
            // isLinked is overwritten by the out argument, so the value the caller passed in is
            // ignored.
            Document doc = GetDocumentLocalOrLinked(uiApp.ActiveUIDocument.Document, out isLinked);
            return new ElementPairCollection(ReadElementPairCollectionForDocument(doc));
        }

        /// <summary>
        /// Always writes into the active document, wherever the data was read from.
        /// </summary>
        public void SerializeShema(Autodesk.Revit.UI.UIApplication uiApp)
        {
            WriteElementPairCollectionForDocument(uiApp.ActiveUIDocument.Document);
        }

        /// <summary>
        /// Writes the collection back where DeserializeSchemaLocalOrLinked read it: into doc, or, when
        /// isLinked, into the linked document that stores it.
        /// </summary>
        public void SerializeShemaLocalOrLinked(Document doc, bool isLinked)
        {
            // The linked flag is discarded. The lookup runs again, so the write goes to the first
            // linked document that currently holds the entity, or to doc when none does.
            bool linked = false;
            WriteElementPairCollectionForDocument(isLinked ? GetDocumentLocalOrLinked(doc, out linked) : doc);
        }

        /// <summary>
        /// The local document wins whenever it holds the entity. Only when it holds none are the
        /// documents from GetAllDocuments scanned. Null entries and doc itself are skipped, and the
        /// first document holding the entity is returned, in the order that utility gives.
        /// </summary>
        private static Document GetDocumentLocalOrLinked(Document doc, out bool isLinked)
        {
            isLinked = false;
            if (GetSchemaEntity(doc) == null)
            {
                foreach (Document linkedDoc in NordeMex.ElementUtils.DocumentUtils.GetAllDocuments(doc, true))
                {
                    if (linkedDoc != null && linkedDoc != doc && GetSchemaEntity(linkedDoc) != null)
                    {
                        isLinked = true;
                        return linkedDoc;
                    }
                }
            }
            return doc;
        }

        /// <summary>
        /// Reads the stored list, merges the given pairs into it and writes the whole result back,
        /// replacing the previous XML.
        /// </summary>
        public static void SaveElementPairs(Document doc,
            List<ElementPair> elementPairs)
        {
            List<ElementPair> existingPairs
                = ReadElementPairCollectionForDocument(doc);

            // Passed by ref because the merge replaces a null stored list with the incoming list.
            UpdateElementPairEntries(elementPairs, ref existingPairs);

            // When the merged list is null nothing is written; an empty list is still written,
            // so deleting the last stored pair replaces the old XML in the storage.
            if (existingPairs != null)
            {
                ElementPairCollection elementPairCollection
                    = new ElementPairCollection(existingPairs);

                elementPairCollection.WriteElementPairCollectionForDocument(doc);
            }
        }

        /// <summary>
        /// Merges incoming pairs into existingPairs by PairGuid, ignoring case. A Delete pair
        /// removes every match. Any other pair replaces the first match or is appended, and then
        /// stored pairs equal to any of its SubElementPairs (by ElementPair.IsEqual) are removed.
        /// For example, stored [A, B] with incoming [B' modified, C delete] gives [A, B']. A null
        /// or empty incoming list changes nothing.
        /// </summary>
        public static void UpdateElementPairEntries(
            List<ElementPair> elementPairs, ref List<ElementPair> existingPairs)
        {
            if (!elementPairs.IsNullOrEmpty())
            {
                if (existingPairs == null)
                {
                    // When nothing is stored, the incoming list is taken as-is, including any
                    // pairs marked Delete, and with no sub-pair pruning.
                    existingPairs = elementPairs;
                }
                else
                {
                    int foundIndex = -1;

                    foreach (ElementPair pair in elementPairs)
                    {
                        if (pair.PairStateType == ElementChangeType.Delete)
                        {
                            existingPairs.RemoveAll(x => x.PairGuid.ToLower() == pair.PairGuid.ToLower());
                        }
                        else
                        {
                            foundIndex = existingPairs.FindIndex(
                                x => x.PairGuid.ToLower() == pair.PairGuid.ToLower());

                            if (foundIndex > -1)
                            {
                                existingPairs[foundIndex] = pair;
                            }
                            else
                            {
                                existingPairs.Add(pair);
                            }

                            //remove clash with link cop s cluster
                            if (!pair.SubElementPairs.IsNullOrEmpty())
                            {
                                // Runs after the pair is placed, so this removal applies to the
                                // list that already contains it.
                                existingPairs.RemoveAll(
                                    x => pair.SubElementPairs.Any(subP => ElementPair.IsEqual(x, subP)));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Filters pairs after a commit. It keeps pairs marked Delete and pairs whose live element
        /// is set with a valid id. Null pairs and pairs that throw while being checked are dropped.
        /// The result is never null.
        /// </summary>
        public static List<ElementPair> CheckPairsForInvalidAfterTransactionCommit(
            List<ElementPair> elementPairsForCheck)
        {
            List<ElementPair> checkedElementPairs = new List<ElementPair>();

            if (!elementPairsForCheck.IsNullOrEmptyIList())
            {
                foreach (ElementPair pair in elementPairsForCheck)
                {
                    try
                    {
                        if (pair != null)
                        {
                            // && binds tighter than ||, so a pair passes if it is marked Delete or
                            // if it has a live element with a valid id.
                            if (pair.PairStateType == ElementChangeType.Delete
                                || pair.oElement != null && pair.oElement.Id != ElementId.InvalidElementId)
                            {
                                checkedElementPairs.Add(pair);
                            }
                        }
                    }
                    catch
                    { }
                }
            }

            return checkedElementPairs;
        }

        /// <summary>
        /// Returns the stored list, or null when there is no entity, the entity is invalid,
        /// deserialization yields nothing or any exception occurs. Callers cannot tell these cases
        /// apart.
        /// </summary>
        public static List<ElementPair> ReadElementPairCollectionForDocument(Document doc)
        {
            try
            {
                Entity schemaEntity = GetSchemaEntity(doc);

                if (schemaEntity != null && schemaEntity.IsValid())
                {
                    // The field holds the XML of the whole collection. It is read with the
                    // NordeMex serializer while writing uses the FenveRex one, so both must agree
                    // on the XML form.
                    ElementPairCollection elementEntitydData
                        = NordeMex.Utilities.SerializationUtils.Serializer.DeserializeXml(schemaEntity.Get<string>(FieldName).
                            ToString(), typeof(ElementPairCollection)) as ElementPairCollection;

                    if (elementEntitydData != null)
                    {
                        return elementEntitydData.ElementPairs;
                    }
                }
            }
            catch
            { }
            return null;

        }

        #region Read/Write
        /// <summary>
        /// Looks up the schema by GUID, or creates it, with a single string field.
        /// </summary>
        public static Schema GetOrCreateSchema()
        {
            return SchemaUtils.GetOrCreateSchema(Schema_Name, new Guid(Schema_GUID),
                FieldName, Schema_Documentation);
        }

        /// <summary>
        /// Reuses the DataStorage that already carries this schema, or creates a new one. SetEntity
        /// replaces that schema's entity, so the whole stored collection is overwritten, not
        /// appended to.
        /// </summary>
        public void WriteElementPairCollectionForDocument(Document doc)
        {
            DataStorage dataStorage = GetSettingsDataStorage(doc);

            if (dataStorage == null)
            {
                dataStorage = DataStorage.Create(doc);
            }

            // A fresh entity holding this object's full XML.
            Entity entity = new Entity(GetOrCreateSchema());
            entity.Set<string>(FieldName,
                FenveRex.Extentions.Utilities.Serializer.SerializeXml(this));

            dataStorage.SetEntity(entity);
        }

        /// <summary>
        /// Scans every DataStorage element and returns the first one that carries a valid entity of
        /// this schema, or null.
        /// </summary>
        private DataStorage GetSettingsDataStorage(Document doc)
        {
            FilteredElementCollector fec = new FilteredElementCollector(doc);
            FilteredElementCollector fecOfClass =
              fec.OfClass(typeof(DataStorage));

            foreach (DataStorage dataStorage in fecOfClass)
            {
                // Revit returns an invalid, empty entity when an element has none for the schema,
                // which is why validity is checked below.
                Entity entity = dataStorage.GetEntity(GetOrCreateSchema());

                if (entity != null)
                {
                    if (entity == null || entity.IsValid())
                    {
                        if (entity.SchemaGUID.ToString().ToLower() == Schema_GUID.ToLower())
                        {
                            return dataStorage;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// GetOrCreateSchema may create the schema, so this returns null only when no schema comes
        /// back. Otherwise the entity lookup is left to DataStorageUtils.
        /// </summary>
        public static Entity GetSchemaEntity(Document doc)
        {
            Schema schema = GetOrCreateSchema();
            if (schema != null)
            {
                return DataStorageUtils.GetSchemaEntity(doc, schema);
            }
            else
            {
                return null;
            }
        }
        #endregion
    }
}
