/*
 * Stores on a placed hanger what it was attached to and the host size it was placed against, and
 * re-applies that later. InsertedElementInfo is serialized to XML and written into a string map on
 * the element, through an extensible-storage schema kept by InsertedElementDataPersistance;
 * GetPersisted reads it back. Update copies host data onto the hanger and re-attaches it
 * vertically, then horizontally. InsertedElementHostInfo compares the stored length, width and
 * shape with the host's current values to decide whether a reinsert is needed. The helper classes
 * group hangers first by host and then by rule instance, so each group can delete its hangers.
 */
using NordeMex.DebugUtilities;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using System;
using System.Collections.Generic;

namespace FenveRex.Extentions.MEP.Common.Peristance
{
    /// <summary>
    /// Describes one attachment target: its unique id, its category, whether it lives in a linked
    /// document, and the connection type used. Bic stays INVALID until NewAttachment fills it from
    /// a real element.
    /// </summary>
    public class AttachedToInfo
    {
        BuiltInCategory _bic = BuiltInCategory.INVALID;

        public AttachedToInfo()
        {
        }
        public BuiltInCategory Bic
        {
            get { return _bic; }
            set { _bic = value; }
        }
        public string ConnectionType { get; set; } //V - Vertical, H - Horizontal
        public string UID { get; set; }
        public bool InLinkedDocuments { get; set; }
    }

    /// <summary>
    /// Owns the schema that stores InsertedElementInfo on elements. It has one map field, and the
    /// serialized info sits in that map under a key equal to the field name itself.
    /// </summary>
    public static class InsertedElementDataPersistance
    {
        private static Guid _schemaGuid = new Guid("D43525CF-670E-4F88-87F5-EC4AC506DAA6");
        private static string _schemaName = "tools4Revit_InsertedElementInfo";
        private static string _documentation = "Schema for SmartHangers/InsertElements Information.";
        private static string _fieldName = "InsertedElementData";

        public static string FieldName { get { return _fieldName; } }

        private static Schema CreateSchema()
        {
            SchemaBuilder schemabuilder = new SchemaBuilder(_schemaGuid);
            schemabuilder.SetReadAccessLevel(AccessLevel.Public);
            schemabuilder.SetWriteAccessLevel(AccessLevel.Public);
            schemabuilder.SetVendorId("NORSATIA");
            schemabuilder.SetSchemaName(_schemaName);
            if (_documentation != null)
            {
                schemabuilder.SetDocumentation(_documentation);
            }

            // Because the field is a map, PersistOn can keep any other keys an element already
            // holds and replace only its own entry.
            FieldBuilder fieldGroup = schemabuilder.AddMapField(_fieldName, typeof(string), typeof(string));
            fieldGroup.SetDocumentation(_documentation);

            // Finish registers the schema for the session, so later Schema.Lookup calls with the
            // same GUID find it instead of building it again.
            Schema schema = schemabuilder.Finish();
            return schema;
        }

        /// <summary>
        /// Looks the schema up without creating it, so GetPersisted returns nothing rather than
        /// registering a schema when none exists yet. Failures are logged and give null.
        /// </summary>
        public static Schema GetSchema()
        {
            try
            {
                Schema schema = Schema.Lookup(_schemaGuid);
                return schema;
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine("  GetSchema()  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Used for writing: creates the schema on first use in the session. A failure is logged
        /// and gives null, and PersistOn then writes nothing.
        /// </summary>
        public static Schema GetOrCreateSchema()
        {
            try
            {
                Schema schema = Schema.Lookup(_schemaGuid);
                if (schema == null)
                {
                    schema = CreateSchema();
                }
                return schema;
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine("  GetOrCreateSchema()  ", ex);
            }
            return null;
        }
    }

    /// <summary>
    /// Record persisted on each inserted hanger. It holds the vertical and horizontal attachments,
    /// the rule and rule instance that placed the hanger, and a snapshot of the host.
    /// </summary>
    public class InsertedElementInfo
    {
        public InsertedElementInfo()
        {
        }

        public AttachedToInfo AttachedTo { get; set; }

        public AttachedToInfo AttachedToHorizontally { get; set; }


        public FenveRex.Extentions.InsertElements.ByCategory.RulesConfiguration.RulesConfigurationItem Rule { get; set; }
        public string RuleInsatnceGUID { get; set; }
        public InsertedElementHostInfo HostInfo { get; set; }

        /// <summary>
        /// Writes this object as XML into the element's storage. If the element already has a valid
        /// entity, its map is reused so other keys survive and only this key is overwritten;
        /// otherwise a fresh map is stored. SetEntity changes the document, so the call belongs
        /// inside an open transaction. Any failure returns without writing.
        /// </summary>
        public void PersistOn(Element element)
        {
            try
            {
                if (element != null)
                {
                    Schema schema = InsertedElementDataPersistance.GetOrCreateSchema();
                    if (schema != null)
                    {
                        Entity entity = new Entity(schema);
                        // GetEntity returns an invalid entity, not null, when nothing is stored;
                        // that is why IsValid is checked.
                        Entity oldEntity = element.GetEntity(schema);
                        IDictionary<string, string> values = new Dictionary<string, string>();
                        Field field = schema.GetField(InsertedElementDataPersistance.FieldName);
                        if (oldEntity.IsValid())
                        {
                            entity = oldEntity;
                            values = entity.Get<IDictionary<string, string>>(field);
                        }

                        if (values.ContainsKey(InsertedElementDataPersistance.FieldName))
                        {
                            values[InsertedElementDataPersistance.FieldName] = Extentions.Utilities.Serializer.SerializeXml(this);
                        }
                        else
                        {
                            values.Add(InsertedElementDataPersistance.FieldName, FenveRex.Extentions.Utilities.Serializer.SerializeXml(this));
                        }

                        entity.Set<IDictionary<string, string>>(field, values);
                        element.SetEntity(entity);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Reading never creates the schema. Returns null when the element is null, the schema is
        /// not registered, no valid entity exists, the key is missing, or the XML does not
        /// deserialize as InsertedElementInfo.
        /// </summary>
        public static InsertedElementInfo GetPersisted(Element element)
        {
            InsertedElementInfo ret = null;
            try
            {
                if (element != null)
                {
                    Schema schema = InsertedElementDataPersistance.GetSchema();
                    if (schema != null)
                    {
                        Entity entity = element.GetEntity(schema);
                        if (entity != null && entity.IsValid())
                        {
                            IDictionary<string, string> values = entity.Get<IDictionary<string, string>>(InsertedElementDataPersistance.FieldName);
                            try
                            {
                                ret = NordeMex.Utilities.SerializationUtils.Serializer.DeserializeXml(values[InsertedElementDataPersistance.FieldName], typeof(InsertedElementInfo)) as InsertedElementInfo;
                            }
                            catch { }
                        }
                    }
                }
            }
            catch (Exception) 
            {
            }
            return ret;
        }

        /// <summary>
        /// The given rule instance GUID is set only on a new object; an existing record keeps the
        /// GUID it was saved with.
        /// </summary>
        public static InsertedElementInfo GetPersistedOrNew(Element element, string ruleInstanceGUID)
        {
            InsertedElementInfo ie = GetPersisted(element);
            if (ie == null)
            {
                ie = new InsertedElementInfo();
                ie.RuleInsatnceGUID = ruleInstanceGUID;
            }
            return ie;
        }

        /// <summary>
        /// Refreshes a hanger after its host changed. It finds the host and its recalculated
        /// location curve, copies host parameters into the hanger's data group, then re-runs the
        /// vertical attachment and then the horizontal one. Nothing happens if the hanger, host or
        /// curve is missing, and an exception silently stops the remaining steps.
        /// </summary>
        public void Update(FamilyInstance hanger, HangersManager hangerManager)
        {
            try
            {
                if (hanger != null)
                {
                    Element host = NordeMex.ElementUtils.HostUtils.GetHost(hanger);
                    if (host != null)
                    {
                        Curve oCurve = NordeMex.ElementUtils.GeometryUtils.LocationExtensionUtils.GetLocationCurveCurveRecalculated(host);
                        if (oCurve != null)
                        {
                            FenveRex.Extentions.InsertElements.InsertElements.ElementInserRules.CopyParametersFromConnectsToInsertedElement(host, hanger, BuiltInParameterGroup.PG_DATA);

                            //UpdateAttachment vertical
                            UpdateAttachment(AttachedTo, hanger, hangerManager, host, oCurve);

                            //UpdateAttachment horisontal
                            UpdateAttachment(AttachedToHorizontally, hanger, hangerManager, host, oCurve);
                        }
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Skips attachments that are missing or have a blank UID. When the rule's connection-type
        /// parameter equals the attachment's type, intersections come from the rule; otherwise they
        /// come from the stored target and the host curve. Example: under a rule of type "V", a "V"
        /// attachment takes the rule path, while an "H" attachment takes the stored-target path.
        /// </summary>
        private void UpdateAttachment(AttachedToInfo attachment, FamilyInstance hanger, HangersManager hangerManager, Element host, Curve oCurve)
        {
            if (attachment != null && !string.IsNullOrWhiteSpace(attachment.UID))
            {
                Element connectTo; 
                bool sameTypeAsRule = false;
                try
                {
                    FenveRex.Extentions.Common.Serializations.RuleParameters.RuleParameter rpType = Rule.RuleParameters.GetRuleParameter(HangersManager.ConnectionType_RuleParameterName);
                    if (rpType.ValueString == attachment.ConnectionType)
                    {
                        sameTypeAsRule = true;
                    }
                }
                catch { }

                // If reading the rule parameter throws, for instance because Rule is null,
                // sameTypeAsRule stays false and the stored target is used.
                if (!sameTypeAsRule)
                {
                    var ints = hangerManager.GetIntersection(hanger, attachment, oCurve, out connectTo);
                    hangerManager.AttachHanger(hanger, host, attachment.ConnectionType, ints, true);
                }
                else
                {
                    var ints = hangerManager.GetIntersectionsByRule(hanger, Rule);
                    hangerManager.AttachHanger(hanger, host, attachment.ConnectionType, ints, true);
                }
            }
        }

        /// <summary>
        /// Replaces the vertical record only when the type is exactly "V"; any other string,
        /// including "v", replaces the horizontal one. With a null target only the connection type
        /// is kept and UID stays empty, so UpdateAttachment later skips that record.
        /// </summary>
        internal void NewAttachment(FamilyInstance hanger, Element connectTo, string connectionType)
        {
            try
            {
                if (connectionType == "V")
                {
                    AttachedTo = new AttachedToInfo();
                    if (connectTo != null)
                    {
                        AttachedTo.UID = connectTo.UniqueId;
                        AttachedTo.InLinkedDocuments = NordeMex.ElementUtils.DocumentUtils.IsElementLinked(connectTo, hanger.Document);
                        // The category is stored as the BuiltInCategory whose value equals the
                        // category's integer id.
                        AttachedTo.Bic = (BuiltInCategory)connectTo.Category.Id.IntegerValue;
                    }
                    AttachedTo.ConnectionType = connectionType;
                }
                else
                {
                    AttachedToHorizontally = new AttachedToInfo();
                    if (connectTo != null)
                    {
                        AttachedToHorizontally.UID = connectTo.UniqueId;
                        AttachedToHorizontally.InLinkedDocuments = NordeMex.ElementUtils.DocumentUtils.IsElementLinked(connectTo, hanger.Document);
                        AttachedToHorizontally.Bic = (BuiltInCategory)connectTo.Category.Id.IntegerValue;
                    }
                    AttachedToHorizontally.ConnectionType = connectionType;
                }
            }
            catch { }
        }

        internal bool IsReinsertNeeded(Element host)
        {
            bool shapeChanged = false;
            return IsReinsertNeeded(host, out shapeChanged);
        }

        /// <summary>
        /// Without a host snapshot there is nothing to compare, so false is returned and
        /// shapeChanged stays false.
        /// </summary>
        internal bool IsReinsertNeeded(Element host, out bool shapeChanged)
        {
            shapeChanged = false;
            if (HostInfo != null)
            {
                return HostInfo.IsReinsertNeeded(host, out shapeChanged);
            }
            return false;
        }
    }

    /// <summary>
    /// Snapshot of the host taken at insertion: location-curve length, width and connector profile
    /// shape. A Length of -1 marks a snapshot that was never filled and turns off the reinsert
    /// check.
    /// </summary>
    public class InsertedElementHostInfo
    {
        double _length = -1, _width = 0;
        ConnectorProfileType _shape = ConnectorProfileType.Invalid;

        public InsertedElementHostInfo()
        {
        }

        /// <summary>
        /// Values are filled in the order length, shape, width. If the length step throws, for
        /// example on a host with no curve, Length stays -1 and shape and width keep their
        /// defaults.
        /// </summary>
        public InsertedElementHostInfo(Element host)
        {
            try
            {
                Length = NordeMex.ElementUtils.GeometryUtils.LocationExtensionUtils.GetLocationCurveCurveRecalculated(host).Length;
                Shape = HangersManager.GetShape(host);
                Width = GetWidth(host);
            }
            catch { }
        }

        /// <summary>
        /// Tries the cable tray width parameter by its label, then a parameter named "Width"; if
        /// neither parses as a number, the result is 0. LabelUtils gives the label in the session's
        /// language.
        /// </summary>
        private double GetWidth(Element host)
        {
            double width = 0;
            try
            {
                object oWidth = NordeMex.ElementUtils.ParameterUtils.GetParameterValueInstaceOrType(host, LabelUtils.GetLabelFor(BuiltInParameter.RBS_CABLETRAY_WIDTH_PARAM));
                if (oWidth == null || !double.TryParse(oWidth.ToString(), out width))
                {
                    oWidth = NordeMex.ElementUtils.ParameterUtils.GetParameterValueInstaceOrType(host, "Width");
                    if (oWidth != null)
                    {
                        double.TryParse(oWidth.ToString(), out width);
                    }
                }
            }
            catch { }
            return width;
        }

        public double Length
        {
            get { return _length; }
            set { _length = value; }
        }

        public double Width
        {
            get { return _width; }
            set { _width = value; }
        }

        public ConnectorProfileType Shape
        {
            get { return _shape; }
            set { _shape = value; }
        }

        internal bool IsReinsertNeeded(Element host)
        {
            bool shapeChanded = false;
            return IsReinsertNeeded(host, out shapeChanded);
        }

        /// <summary>
        /// Returns true when the shape is unchanged but IsDoublesEqual finds that the length or the
        /// width differs. A changed shape returns false and sets shapeChanged, so callers must read
        /// the flag. Example: a stored length of 10 against a host length of 12, with the same
        /// shape, gives true. A stored Round shape against a Rectangular host gives false with
        /// shapeChanged true.
        /// </summary>
        internal bool IsReinsertNeeded(Element host, out bool shapeChanged)
        {
            shapeChanged = false;
            try
            {
                if (host != null)
                {
                    // A Length of -1 means no snapshot, so nothing is compared and false is
                    // returned.
                    if (Length != -1)
                    {
                        if (IsShapeUnChanged(host))
                        {
                            if (!NordeMex.Utilities.DoubleUtilities.IsDoublesEqual(Length, NordeMex.ElementUtils.GeometryUtils.LocationExtensionUtils.GetLocationCurveCurveRecalculated(host).Length))
                            {
                                return true;
                            }
                            if (!NordeMex.Utilities.DoubleUtilities.IsDoublesEqual(Width, GetWidth(host)))
                            {
                                return true;
                            }
                        }
                        else
                        {
                            shapeChanged = true;
                        }
                    }
                }
            }
            catch { }
            return false;
        }

        /// <summary>
        /// A recorded shape of Invalid counts as unchanged, so a snapshot whose shape could not be
        /// read never reports a shape change.
        /// </summary>
        private bool IsShapeUnChanged(Element host)
        {
            if (Shape != HangersManager.GetShape(host))
            {
                return Shape == ConnectorProfileType.Invalid;
            }
            return true;
        }
    }

    /// <summary>
    /// Collects hangers for a batch update, grouped by host and then, under each host, by rule
    /// instance. Update asks every rule group to delete its hangers.
    /// </summary>
    public class InsertedElementInfoUpdateHellper
    {
        public List<InsertedElementInfoHostUpdateHellper> HostRules { get; set; }

        public InsertedElementInfoUpdateHellper()
        {
            HostRules = new List<InsertedElementInfoHostUpdateHellper>();
        }
       
        /// <summary>
        /// Hangers whose host cannot be found are left out.
        /// </summary>
        public void Add(FamilyInstance hanger, InsertedElementInfo ie)
        {
            try
            {
                Element host = NordeMex.ElementUtils.HostUtils.GetHost(hanger);
                if (host != null)
                {
                    InsertedElementInfoHostUpdateHellper hostRule = FindOrCreateNew(host);
                    hostRule.Add(hanger, ie);
                }
            }
            catch { }
        }

        private InsertedElementInfoHostUpdateHellper FindOrCreateNew(Element host)
        {
            // Hosts are matched by UniqueId. An entry with a null Host never matches, so a host
            // not yet present gets a new group.
            InsertedElementInfoHostUpdateHellper ret = HostRules.Find(x =>  { if(x.Host != null) { return  x.Host.UniqueId == host.UniqueId; } return false; });
            if (ret == null)
            {
                ret = new InsertedElementInfoHostUpdateHellper();
                ret.Host = host;
                HostRules.Add(ret);
            }
            return ret;
        }

        public void Update(Document doc)
        {
            try
            {
                // The whole loop shares one try, so an exception from one group's DeleteHangers
                // skips every group after it.
                foreach (InsertedElementInfoHostUpdateHellper item in HostRules)
                {
                    foreach (InsertedElementInfoUpdateRuleHellper itemRule in item.UniqueRules)
                    {
                        itemRule.DeleteHangers(doc);
                    }
                }
            }
            catch { }
        }
    }

    /// <summary>
    /// Per-host group that splits its hangers further by the rule instance GUID carried in each
    /// InsertedElementInfo.
    /// </summary>
    public class InsertedElementInfoHostUpdateHellper
    {
        public List<InsertedElementInfoUpdateRuleHellper> UniqueRules { get; set; }

        public Element Host { get; set; }

        public InsertedElementInfoHostUpdateHellper()
        {
            UniqueRules = new List<InsertedElementInfoUpdateRuleHellper>();
        }

        internal void Add(FamilyInstance hanger, InsertedElementInfo ie)
        {
            try
            {
                InsertedElementInfoUpdateRuleHellper itemRule = FindOrCreateNew(ie);
                itemRule.Add(hanger, ie);
            }
            catch { }
        }

        private InsertedElementInfoUpdateRuleHellper FindOrCreateNew(InsertedElementInfo ie)
        {
            // Groups are matched on the rule instance GUID. A new group is added empty and
            // receives the hanger through its own Add.
            InsertedElementInfoUpdateRuleHellper itemRule = UniqueRules.Find(x => x.RuleInstanceGUID == ie.RuleInsatnceGUID);
            if (itemRule == null)
            {
                itemRule = new InsertedElementInfoUpdateRuleHellper();
                UniqueRules.Add(itemRule);
            }
            return itemRule;
        }
    }
}
