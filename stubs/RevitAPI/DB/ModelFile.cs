// Stand-in only (no such type in the host, Revit): reads and writes the stand-in Document's model
// file, the small XML format below, in place of the host's .rvt files.
//
//   <model title="Sample">                                 title: Document.Title (else the file name);
//                                                         activeView="ID" optional: Document.ActiveView (a
//                                                         project the host opens without one: see
//                                                         UIApplication.OpenAndActivateDocument)
//     <category id="-2000011" name="Walls" />              optional: names a category, or adds one
//     <element id="10" class="ElementType" category="OST_Walls" name="Generic 200" type="-1"
//              uniqueId="..." ownerView="-1">              class: the element's class in the stand-in
//                                                         (Element when left out); category: a
//                                                         BuiltInCategory name or number; type: the
//                                                         element's type id; other attributes optional
//       <param name="Width" storage="Double" value="0.656" bip="WALL_ATTR_WIDTH_PARAM"
//              readonly="true" guid="..." type="Length" /> storage: StorageType (Double, Integer,
//                                                         String, ElementId); value: invariant culture,
//                                                         an element id for ElementId; bip: the
//                                                         BuiltInParameter member name, if built in;
//                                                         type: the ParameterType member name
//       <location point="1 2 0" rotation="0" />           optional: a LocationPoint (rotation in
//       <location start="0 0 0" end="5 0 0" />            radians about Z), or a LocationCurve (a line;
//                                                         a model or detail line's geometry curve likewise)
//       <box min="0 0 0" max="2 1 3" />                   optional, repeatable: a box solid; for a
//                                                         FamilyInstance the family's own geometry
//                                                         (about its origin), placed by its transform;
//                                                         for a FamilySymbol that of the instances placed
//                                                         of it (material="ID": the material of its faces)
//       <layer width="0.35" function="Structure" material="700" />  optional, repeatable, for a wall,
//     </element>                                          floor or roof type: its compound structure
//                                                         from the exterior inwards (function: a
//                                                         MaterialFunctionAssignment member name)
//       <connector flow="In" to="21:0" />                optional, repeatable: a connector (MEP). On a pipe or
//                                                         duct, its end connectors in order (start, end), then
//                                                         its taps (at point="X Y Z" facing direction="X Y Z"); on
//                                                         a family instance a new one at point="X Y Z" facing
//                                                         direction="X Y Z" (out of the element, model
//                                                         coordinates), round with radius="R" or rectangular
//                                                         with width="W" height="H". flow: its Direction (a
//                                                         FlowDirectionType member name, Bidirectional when
//                                                         left out); to="ID:INDEX": the connector it is
//                                                         connected to (INDEX counts that element's connectors
//                                                         from 0, in the same order); system="ID": the
//                                                         MEPSystem element that holds it; domain: its Domain
//                                                         (a member name) where the owner's category doesn't
//                                                         tell it (equipment)
//     (an element may also carry level="ID", its LevelId; a family instance with connectors
//      partType="Elbow", the PartType of its MEP model (a fitting's); a Level elevation="Z", its Elevation;
//      a View viewType="AreaPlan", its ViewType; a ViewPlan areaScheme="ID", its area scheme)
//     (a WallType kind="Curtain": its Kind, a WallKind member name, Basic when left out)
//      corners in order, the outer loop first; and limitOffset="H", its top above its level, 8 when left out)
//     <Units system="metric">...</Units>                  optional, see Units for its format
//     <projectPosition eastWest="0" ... />                optional, see ProjectLocation
//   (family="31" on a FamilySymbol element names its Family, by id; host="ID" on a FamilyInstance its Host;
//    facingFlipped="true", handFlipped="true" on a FamilyInstance: its flips)
//   (instance="true" on a FamilySymbol's <param>: an instance parameter that its family declares, with its
//    default: the type has none such, each instance placed of it gets one)
//   (<model family="true">: a family document with <familyParameter> and <familyType> elements, see ReadFamily)
//   (a Room or Space element: <boundary>, repeatable, a boundary loop (the outer one first) of
//    <segment start="X Y Z" end="X Y Z" element="ID" /> lines, element: the wall bounding it there;
//    joined="ID ID" on an element: the elements whose geometry is joined to it)
//     <link file="linked.xml" />                          optional, repeatable: a model that this one links
//                                                         (path relative to this file); the application opens it
//                                                         with this one. A link is placed by an element
//                                                         class="Instance" category="OST_RvtLinks" whose type (an
//                                                         ElementType, category OST_RvtLinks) is named as the
//                                                         linked model's title; its location point and rotation
//                                                         give the link's transform.
//     <schema guid="..." name="WallJoins" vendor="AGAC"   optional, repeatable: an extensible-storage schema,
//             documentation="..." writeAccess="Vendor">    registered unless the session has its guid already
//       <field name="WallEnds" type="String" />           (readAccess, writeAccess: AccessLevel member names,
//     </schema>                                           Public when left out), and its fields; type: the value's
//                                                         type name (Boolean, Byte, Int16, Int32, Single, Double,
//                                                         ElementId, Guid, String, XYZ, UV); key="String": a map
//                                                         field, its keys of that type
//     <binding name="Mass" type="Number" kind="Type"      optional, repeatable: a parameter binding to the
//              categories="OST_Walls OST_Floors" guid="..." />  categories (kind: Instance when left out; guid:
//                                                         a shared parameter's)
//   (on an element, repeatable: <entity schema="GUID"><value field="WallEnds" value="..." /></entity>, the entity
//    it holds of that schema (a map's value: <item key="..." value="..." /> items); a DataStorage element holds
//    entities only)
//   (a ViewSchedule scheduleCategory="OST_Walls": its definition's category, with <field parameter="ID"
//    fieldType="Instance" heading="..." totals="true" />, repeatable: its fields in order; a TextNote text="...")
//   (group="ID" on an element: the Group it is a member of (its GroupId); a Group's place is its <location point>,
//    its view its ownerView)
//   </model>
//
// Lengths, areas and the like are in the host's internal units (feet, square feet, radians).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace Autodesk.Revit.DB
{
    public static class ModelFile
    {
        public static Document Read(string path)
        {
            var root = XDocument.Load(path).Root;
            var document = new Document
            {
                Title = (string)root.Attribute("title") ?? Path.GetFileNameWithoutExtension(path),
                PathName = Path.GetFullPath(path)
            };
            document.UnitSettings = Units.FromXml(root.Element("Units"));
            document.ActiveProjectLocation.FromXml(root.Element("projectPosition"));
            foreach (var c in root.Elements("category"))
                document.Settings.Categories.Define(ParseCategory((string)c.Attribute("id")), (string)c.Attribute("name"));
            foreach (var s in root.Elements("schema"))
                ReadSchema(s);
            var connections = new List<Tuple<Connector, XElement>>();
            // An element that the file gives no unique id gets the same one on every load, as a Revit element keeps its
            // own: a GUID made from the file's path, then its id.
            string episode = new Guid(System.Security.Cryptography.MD5.Create().ComputeHash(System.Text.Encoding.UTF8.GetBytes(document.PathName))).ToString();
            foreach (var e in root.Elements("element"))
            {
                var element = CreateElement((string)e.Attribute("class") ?? "Element");
                element.Id = new ElementId((int)e.Attribute("id"));
                element.Name = (string)e.Attribute("name");
                element.UniqueId = (string)e.Attribute("uniqueId") ?? episode + "-" + element.Id.IntegerValue.ToString("x8");
                if (e.Attribute("category") != null)
                {
                    int categoryId = ParseCategory((string)e.Attribute("category"));
                    if (document.Settings.Categories.Find(categoryId) == null)
                        document.Settings.Categories.Define(categoryId, categoryId.ToString(CultureInfo.InvariantCulture));
                    element.CategoryId = new ElementId(categoryId);
                }
                if (e.Attribute("type") != null) element.SetTypeId(new ElementId((int)e.Attribute("type")));
                if (e.Attribute("ownerView") != null) element.OwnerViewId = new ElementId((int)e.Attribute("ownerView"));
                if (e.Attribute("level") != null) element.LevelId = new ElementId((int)e.Attribute("level"));
                if (e.Attribute("group") != null) element.GroupId = new ElementId((int)e.Attribute("group"));
                if (e.Attribute("elevation") != null && element is Level) ((Level)element).Elevation = (double)e.Attribute("elevation");
                if (e.Attribute("limitOffset") != null && element is SpatialElement) ((SpatialElement)element).LimitOffsetValue = (double)e.Attribute("limitOffset");
                if (e.Attribute("viewType") != null && element is View) ((View)element).ViewType = (ViewType)Enum.Parse(typeof(ViewType), (string)e.Attribute("viewType"));
                if (e.Attribute("kind") != null && element is WallType) ((WallType)element).Kind = (WallKind)Enum.Parse(typeof(WallKind), (string)e.Attribute("kind"));
                if (element is FamilyInstance)
                {
                    ((FamilyInstance)element).FacingFlipped = (bool?)e.Attribute("facingFlipped") ?? false;
                    ((FamilyInstance)element).HandFlipped = (bool?)e.Attribute("handFlipped") ?? false;
                }
                if (e.Attribute("areaScheme") != null && element is ViewPlan) ((ViewPlan)element).AreaSchemeId = new ElementId((int)e.Attribute("areaScheme"));
                foreach (var p in e.Elements("param"))
                {
                    var storage = (StorageType)Enum.Parse(typeof(StorageType), (string)p.Attribute("storage") ?? "String");
                    var bip = p.Attribute("bip") == null ? BuiltInParameter.INVALID
                        : (BuiltInParameter)Enum.Parse(typeof(BuiltInParameter), (string)p.Attribute("bip"));
                    var parameter = element.AddParameter((string)p.Attribute("name") ?? bip.ToString(), storage,
                        ParseValue(storage, (string)p.Attribute("value")), bip, (bool?)p.Attribute("readonly") ?? false);
                    if (p.Attribute("guid") != null) parameter.GUID = new Guid((string)p.Attribute("guid"));
                    if (p.Attribute("type") != null)
                        parameter.Definition.ParameterType = (ParameterType)Enum.Parse(typeof(ParameterType), (string)p.Attribute("type"));
                    if ((bool?)p.Attribute("instance") == true && element is FamilySymbol)
                    {
                        element.ParameterList.Remove(parameter);
                        ((FamilySymbol)element).InstanceParameters.Add(parameter);
                    }
                }
                ReadGeometry(e, element);
                ReadStorage(e, element);
                document.AddElement(element);
                ReadConnectors(e, element, connections);
            }
            foreach (var connection in connections)
                Connect(document, connection.Item1, connection.Item2);
            foreach (var b in root.Elements("binding"))
                ReadBinding(b, document);
            // A family type names its family: <element class="FamilySymbol" family="31" ...>.
            foreach (var e in root.Elements("element").Where(x => x.Attribute("family") != null))
                ((FamilySymbol)document.GetElement(new ElementId((int)e.Attribute("id")))).Family =
                    (Family)document.GetElement(new ElementId((int)e.Attribute("family")));
            // A family instance names its host: <element class="FamilyInstance" host="12" ...>.
            foreach (var e in root.Elements("element").Where(x => x.Attribute("host") != null))
                ((FamilyInstance)document.GetElement(new ElementId((int)e.Attribute("id")))).Host =
                    document.GetElement(new ElementId((int)e.Attribute("host")));
            // A group's members name it: <element ... group="40">.
            foreach (var member in document.Elements.Where(x => x.GroupId.IntegerValue != -1).ToList())
                ((Group)document.GetElement(member.GroupId)).MemberIds.Add(member.Id);
            foreach (var link in root.Elements("link"))
                document.LinkFiles.Add(Path.GetFullPath(Path.Combine(Path.GetDirectoryName(document.PathName), (string)link.Attribute("file"))));
            if (root.Attribute("activeView") != null)
                document.ActiveView = document.GetElement(new ElementId((int)root.Attribute("activeView"))) as View;
            if ((bool?)root.Attribute("family") == true)
                ReadFamily(root, document);
            return document;
        }

        // A family document (<model family="true">): its parameters, <familyParameter name="Duct Width" type="Length"
        // instance="false" />, and its types, <familyType name="DN200"><value parameter="Duct Width" value="0.656" /></familyType>
        // (values of double parameters; formula="..." on a familyParameter: its formula).
        private static void ReadFamily(XElement root, Document document)
        {
            document.IsFamilyDocument = true;
            var transaction = new Transaction(document, "Read family");
            transaction.Start();
            FamilyManager manager = document.FamilyManager;
            foreach (var p in root.Elements("familyParameter"))
            {
                FamilyParameter parameter = manager.AddParameter((string)p.Attribute("name"), BuiltInParameterGroup.INVALID,
                    (ParameterType)Enum.Parse(typeof(ParameterType), (string)p.Attribute("type") ?? "Number"), (bool?)p.Attribute("instance") ?? false);
                parameter.Formula = (string)p.Attribute("formula");
            }
            foreach (var t in root.Elements("familyType"))
            {
                manager.NewType((string)t.Attribute("name"));
                foreach (var v in t.Elements("value"))
                    manager.Set(manager.get_Parameter((string)v.Attribute("parameter")), double.Parse((string)v.Attribute("value"), CultureInfo.InvariantCulture));
            }
            transaction.Commit();
        }

        private static void WriteFamily(Document document, XElement root)
        {
            root.Add(new XAttribute("family", true));
            FamilyManager manager = document.FamilyManager;
            foreach (FamilyParameter p in manager.Parameters)
            {
                var e = new XElement("familyParameter", new XAttribute("name", p.Definition.Name), new XAttribute("type", p.Definition.ParameterType), new XAttribute("instance", p.IsInstance));
                if (p.Formula != null) e.Add(new XAttribute("formula", p.Formula));
                root.Add(e);
            }
            foreach (FamilyType type in manager.Types)
                root.Add(new XElement("familyType", new XAttribute("name", type.Name), manager.Parameters.Cast<FamilyParameter>()
                    .Where(p => type.AsDouble(p) != null).Select(p => new XElement("value", new XAttribute("parameter", p.Definition.Name), new XAttribute("value", FormatValue(type.AsDouble(p).Value))))));
        }

        public static void Write(Document document, string path)
        {
            var root = new XElement("model", new XAttribute("title", document.Title ?? string.Empty));
            if (document.IsFamilyDocument) WriteFamily(document, root);
            if (document.ActiveView != null) root.Add(new XAttribute("activeView", document.ActiveView.Id.IntegerValue));
            root.Add(document.UnitSettings.ToXml());
            root.Add(document.ActiveProjectLocation.ToXml());
            foreach (var category in document.Settings.Categories.Where(c => !Enum.IsDefined(typeof(BuiltInCategory), c.Id.IntegerValue)))
                root.Add(new XElement("category", new XAttribute("id", category.Id.IntegerValue), new XAttribute("name", category.Name)));
            foreach (var link in document.LinkFiles)
                root.Add(new XElement("link", new XAttribute("file", link)));
            foreach (var schema in Schema.ListSchemas().Where(s => document.Elements.Any(x => x.GetEntity(s).IsValid())))
                root.Add(new XElement("schema", new XAttribute("guid", schema.GUID), new XAttribute("name", schema.SchemaName),
                    schema.VendorId == null ? null : new XAttribute("vendor", schema.VendorId),
                    schema.Documentation == null ? null : new XAttribute("documentation", schema.Documentation),
                    new XAttribute("readAccess", schema.ReadAccessLevel), new XAttribute("writeAccess", schema.WriteAccessLevel),
                    schema.Fields.Select(f => new XElement("field", new XAttribute("name", f.FieldName), f.ValueType.IsGenericType
                        ? new[] { new XAttribute("type", f.ValueType.GetGenericArguments()[1].Name), new XAttribute("key", f.ValueType.GetGenericArguments()[0].Name) }
                        : new[] { new XAttribute("type", f.ValueType.Name) }))));
            DefinitionBindingMapIterator bindings = document.ParameterBindings.ForwardIterator();
            while (bindings.MoveNext())
                root.Add(new XElement("binding", new XAttribute("name", bindings.Key.Name), new XAttribute("type", bindings.Key.ParameterType),
                    new XAttribute("kind", bindings.Current is TypeBinding ? "Type" : "Instance"),
                    new XAttribute("categories", string.Join(" ", ((ElementBinding)bindings.Current).Categories.Cast<Category>().Select(c => FormatCategory(c.Id)))),
                    bindings.Key is ExternalDefinition ? new XAttribute("guid", ((ExternalDefinition)bindings.Key).GUID) : null));
            foreach (var element in document.Elements)
            {
                var e = new XElement("element", new XAttribute("id", element.Id.IntegerValue));
                if (element.GetType() != typeof(Element)) e.Add(new XAttribute("class", element.GetType().Name));
                if (element.CategoryId.IntegerValue != -1)
                    e.Add(new XAttribute("category", FormatCategory(element.CategoryId)));
                if (element.Name != null) e.Add(new XAttribute("name", element.Name));
                if (element.GetTypeId().IntegerValue != -1) e.Add(new XAttribute("type", element.GetTypeId().IntegerValue));
                if (element.OwnerViewId.IntegerValue != -1) e.Add(new XAttribute("ownerView", element.OwnerViewId.IntegerValue));
                var symbol = element as FamilySymbol;
                if (symbol != null && symbol.Family != null) e.Add(new XAttribute("family", symbol.Family.Id.IntegerValue));
                var instance = element as FamilyInstance;
                if (instance != null && instance.Host != null) e.Add(new XAttribute("host", instance.Host.Id.IntegerValue));
                if (instance != null && instance.FacingFlipped) e.Add(new XAttribute("facingFlipped", true));
                if (instance != null && instance.HandFlipped) e.Add(new XAttribute("handFlipped", true));
                if (element.LevelId.IntegerValue != -1) e.Add(new XAttribute("level", element.LevelId.IntegerValue));
                if (element.GroupId.IntegerValue != -1) e.Add(new XAttribute("group", element.GroupId.IntegerValue));
                if (element is Level) e.Add(new XAttribute("elevation", ((Level)element).Elevation));
                if (element is SpatialElement) e.Add(new XAttribute("limitOffset", ((SpatialElement)element).LimitOffsetValue));
                if (element is View && ((View)element).ViewType != ViewType.Undefined) e.Add(new XAttribute("viewType", ((View)element).ViewType));
                if (element is WallType && ((WallType)element).Kind != WallKind.Basic) e.Add(new XAttribute("kind", ((WallType)element).Kind));
                if (element is ViewPlan && ((ViewPlan)element).AreaSchemeId.IntegerValue != -1) e.Add(new XAttribute("areaScheme", ((ViewPlan)element).AreaSchemeId.IntegerValue));
                e.Add(new XAttribute("uniqueId", element.UniqueId));
                foreach (var parameter in element.ParameterList.Concat(symbol != null ? symbol.InstanceParameters : new List<Parameter>()))
                {
                    var p = new XElement("param", new XAttribute("name", parameter.Definition.Name),
                        new XAttribute("storage", parameter.StorageType));
                    if (parameter.HasValue) p.Add(new XAttribute("value", FormatValue(parameter.RawValue)));
                    var bip = ((InternalDefinition)parameter.Definition).BuiltInParameter;
                    if (bip != BuiltInParameter.INVALID) p.Add(new XAttribute("bip", bip));
                    if (parameter.IsReadOnly) p.Add(new XAttribute("readonly", true));
                    if (parameter.IsShared) p.Add(new XAttribute("guid", parameter.GUID));
                    if (parameter.Definition.ParameterType != ParameterType.Invalid) p.Add(new XAttribute("type", parameter.Definition.ParameterType));
                    if (symbol != null && symbol.InstanceParameters.Contains(parameter)) p.Add(new XAttribute("instance", true));
                    e.Add(p);
                }
                WriteGeometry(element, e);
                WriteStorage(element, e);
                WriteConnectors(document, element, e);
                root.Add(e);
            }
            new XDocument(root).Save(path);
        }

        private static void ReadGeometry(XElement e, Element element)
        {
            var location = e.Element("location");
            if (location != null && location.Attribute("point") != null)
                element.Location = new LocationPoint(ParseXYZ((string)location.Attribute("point")), (double?)location.Attribute("rotation") ?? 0);
            else if (location != null)
                element.Location = new LocationCurve(Line.CreateBound(ParseXYZ((string)location.Attribute("start")), ParseXYZ((string)location.Attribute("end"))));
            // A room's or space's boundary loops: <boundary><segment start="X Y Z" end="X Y Z" element="ID" />...</boundary>.
            foreach (var loop in e.Elements("boundary").Where(b => element is SpatialElement))
                ((SpatialElement)element).AddBoundaryLoop(loop.Elements("segment").Select(s => new BoundarySegment(
                    Line.CreateBound(ParseXYZ((string)s.Attribute("start")), ParseXYZ((string)s.Attribute("end"))), new ElementId((int?)s.Attribute("element") ?? -1))));
            // The elements whose geometry is joined to this one: joined="ID ID".
            foreach (var id in ((string)e.Attribute("joined") ?? "").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                element.JoinedElementIds.Add(new ElementId(int.Parse(id, CultureInfo.InvariantCulture)));
            var boxes = e.Elements("box").Select(b => (GeometryObject)WithMaterial(GeometryCreationUtilities.CreateBox(
                ParseXYZ((string)b.Attribute("min")), ParseXYZ((string)b.Attribute("max"))), (int?)b.Attribute("material"))).ToList();
            if (boxes.Count > 0 && element is Instance)
                element.GeometryObjects.Add(new GeometryInstance(new GeometryElement(boxes), ((Instance)element).GetTransform()));
            else
                foreach (var box in boxes) element.GeometryObjects.Add(box);
            var layers = e.Elements("layer").Select(l => new CompoundStructureLayer((double)l.Attribute("width"),
                (MaterialFunctionAssignment)Enum.Parse(typeof(MaterialFunctionAssignment), (string)l.Attribute("function") ?? "None"),
                new ElementId((int?)l.Attribute("material") ?? -1))).ToList();
            if (layers.Count > 0 && element is HostObjAttributes)
                ((HostObjAttributes)element).SetCompoundStructure(CompoundStructure.CreateSimpleCompoundStructure(layers));
        }

        // The material of every face of a box solid (<box ... material="ID" />).
        private static Solid WithMaterial(Solid solid, int? materialId)
        {
            if (materialId != null)
                foreach (Face face in solid.Faces)
                    face.MaterialElementId = new ElementId(materialId.Value);
            return solid;
        }

        private static void WriteGeometry(Element element, XElement e)
        {
            var point = element.Location as LocationPoint;
            var curve = element is CurveElement && ((CurveElement)element).GeometryCurve != null
                ? new LocationCurve(((CurveElement)element).GeometryCurve) : element.Location as LocationCurve;
            if (point != null)
                e.Add(new XElement("location", new XAttribute("point", FormatXYZ(point.Point)), new XAttribute("rotation", FormatValue(point.Rotation))));
            else if (curve != null && curve.Curve is Line && curve.Curve.IsBound)
                e.Add(new XElement("location", new XAttribute("start", FormatXYZ(curve.Curve.GetEndPoint(0))), new XAttribute("end", FormatXYZ(curve.Curve.GetEndPoint(1)))));
            var spatial = element as SpatialElement;
            if (spatial != null)
                foreach (var loop in spatial.Boundary)
                    e.Add(new XElement("boundary", loop.Select(s => new XElement("segment", new XAttribute("start", FormatXYZ(s.Curve.GetEndPoint(0))),
                        new XAttribute("end", FormatXYZ(s.Curve.GetEndPoint(1))), new XAttribute("element", s.ElementId.IntegerValue)))));
            if (element.JoinedElementIds.Count > 0)
                e.Add(new XAttribute("joined", string.Join(" ", element.JoinedElementIds.Select(i => i.IntegerValue))));
            var structure = element is HostObjAttributes ? ((HostObjAttributes)element).GetCompoundStructure() : null;
            if (structure != null)
                foreach (var layer in structure.GetLayers())
                    e.Add(new XElement("layer", new XAttribute("width", FormatValue(layer.Width)),
                        new XAttribute("function", layer.Function), new XAttribute("material", layer.MaterialId.IntegerValue)));
            var objects = element.GeometryObjects.SelectMany(o => o is GeometryInstance ? ((GeometryInstance)o).GetSymbolGeometry() : (IEnumerable<GeometryObject>)new[] { o });
            foreach (var solid in objects.OfType<Solid>().Where(s => s.BoxMin != null))
            {
                var box = new XElement("box", new XAttribute("min", FormatXYZ(solid.BoxMin)), new XAttribute("max", FormatXYZ(solid.BoxMax)));
                Face face = solid.Faces.Cast<Face>().FirstOrDefault();
                if (face != null && face.MaterialElementId.IntegerValue != -1) box.Add(new XAttribute("material", face.MaterialElementId.IntegerValue));
                e.Add(box);
            }
        }

        // An extensible-storage schema (<schema guid=".." name=".."><field name=".." type="String" /></schema>), unless
        // the session has it already.
        private static void ReadSchema(XElement s)
        {
            var guid = new Guid((string)s.Attribute("guid"));
            if (Schema.Lookup(guid) != null) return;
            SchemaBuilder builder = new SchemaBuilder(guid).SetSchemaName((string)s.Attribute("name"))
                .SetVendorId((string)s.Attribute("vendor")).SetDocumentation((string)s.Attribute("documentation"))
                .SetReadAccessLevel((AccessLevel)Enum.Parse(typeof(AccessLevel), (string)s.Attribute("readAccess") ?? "Public"))
                .SetWriteAccessLevel((AccessLevel)Enum.Parse(typeof(AccessLevel), (string)s.Attribute("writeAccess") ?? "Public"));
            foreach (var f in s.Elements("field"))
            {
                if (f.Attribute("key") != null) builder.AddMapField((string)f.Attribute("name"), FieldType((string)f.Attribute("key")), FieldType((string)f.Attribute("type")));
                else builder.AddSimpleField((string)f.Attribute("name"), FieldType((string)f.Attribute("type")));
            }
            builder.Finish();
        }

        private static Type FieldType(string name)
        {
            return SchemaBuilder.SimpleTypes.First(t => t.Name == name);
        }

        private static void ReadBinding(XElement b, Document document)
        {
            string name = (string)b.Attribute("name");
            Definition definition = b.Attribute("guid") == null ? (Definition)new InternalDefinition(name)
                : new ExternalDefinition(new Guid((string)b.Attribute("guid")), name, null, null, true);
            definition.ParameterType = (ParameterType)Enum.Parse(typeof(ParameterType), (string)b.Attribute("type") ?? "Text");
            var categories = new CategorySet();
            foreach (var c in ((string)b.Attribute("categories") ?? "").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                categories.Insert(document.Settings.Categories.Find(ParseCategory(c)));
            document.ParameterBindings.Insert(definition, (string)b.Attribute("kind") == "Type" ? (Binding)new TypeBinding(categories) : new InstanceBinding(categories));
        }

        // What an element keeps besides its parameters and geometry: its entities, a schedule's fields, a text note's text.
        private static void ReadStorage(XElement e, Element element)
        {
            foreach (var en in e.Elements("entity"))
            {
                Schema schema = Schema.Lookup(new Guid((string)en.Attribute("schema")));
                if (schema == null)
                    throw new InvalidDataException("The model file names a schema that it lacks: " + (string)en.Attribute("schema"));
                var entity = new Entity(schema);
                foreach (var v in en.Elements("value"))
                {
                    Type type = schema.GetField((string)v.Attribute("field")).ValueType;
                    if (!type.IsGenericType)
                        entity.Values[(string)v.Attribute("field")] = ParseField(type, (string)v.Attribute("value"));
                    else
                    {
                        Type[] types = type.GetGenericArguments();
                        var map = (IDictionary)Activator.CreateInstance(typeof(Dictionary<,>).MakeGenericType(types));
                        foreach (var item in v.Elements("item"))
                            map.Add(ParseField(types[0], (string)item.Attribute("key")), ParseField(types[1], (string)item.Attribute("value")));
                        entity.Values[(string)v.Attribute("field")] = map;
                    }
                }
                element.SetEntity(entity);
            }
            var schedule = element as ViewSchedule;
            if (schedule != null && e.Attribute("scheduleCategory") != null)
                schedule.Definition.CategoryId = new ElementId(ParseCategory((string)e.Attribute("scheduleCategory")));
            foreach (var f in e.Elements("field").Where(x => schedule != null))
            {
                ScheduleField field = schedule.Definition.AddField(new SchedulableField(
                    (ScheduleFieldType)Enum.Parse(typeof(ScheduleFieldType), (string)f.Attribute("fieldType") ?? "Instance"), new ElementId((int)f.Attribute("parameter"))));
                field.ColumnHeading = (string)f.Attribute("heading");
                field.HasTotals = (bool?)f.Attribute("totals") ?? false;
            }
            var note = element as TextNote;
            if (note != null)
            {
                note.Text = (string)e.Attribute("text");
            }
        }

        private static void WriteStorage(Element element, XElement e)
        {
            foreach (var schema in Schema.ListSchemas())
            {
                Entity entity = element.GetEntity(schema);
                if (entity.IsValid())
                    e.Add(new XElement("entity", new XAttribute("schema", schema.GUID), entity.Values.Select(v => new XElement("value", new XAttribute("field", v.Key),
                        v.Value is IDictionary ? ((IDictionary)v.Value).Keys.Cast<object>().Select(k => new XElement("item",
                            new XAttribute("key", FormatField(k)), new XAttribute("value", FormatField(((IDictionary)v.Value)[k])))) : (object)new XAttribute("value", FormatField(v.Value))))));
            }
            var schedule = element as ViewSchedule;
            if (schedule != null)
            {
                e.Add(new XAttribute("scheduleCategory", FormatCategory(schedule.Definition.CategoryId)));
                for (int i = 0; i < schedule.Definition.GetFieldCount(); i++)
                {
                    ScheduleField field = schedule.Definition.GetField(i);
                    e.Add(new XElement("field", new XAttribute("parameter", field.ParameterId.IntegerValue), new XAttribute("fieldType", field.FieldType),
                        field.ColumnHeading == null ? null : new XAttribute("heading", field.ColumnHeading), new XAttribute("totals", field.HasTotals)));
                }
            }
            if (element is TextNote && ((TextNote)element).Text != null)
                e.Add(new XAttribute("text", ((TextNote)element).Text));
        }

        private static object ParseField(Type type, string text)
        {
            if (type == typeof(ElementId)) return new ElementId(int.Parse(text, CultureInfo.InvariantCulture));
            if (type == typeof(XYZ)) return ParseXYZ(text);
            if (type == typeof(UV)) return new UV(ParseXYZ(text + " 0").X, ParseXYZ(text + " 0").Y);
            if (type == typeof(Guid)) return new Guid(text);
            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }

        private static string FormatField(object value)
        {
            if (value is XYZ) return FormatXYZ((XYZ)value);
            if (value is UV) return FormatValue(((UV)value).U) + " " + FormatValue(((UV)value).V);
            return FormatValue(value);
        }

        // The connectors of an element: a curve's own ends, or a family instance's from the file.
        private static List<Connector> ConnectorsOf(Element element)
        {
            ConnectorManager manager = element is MEPCurve ? ((MEPCurve)element).ConnectorManager
                : element is FamilyInstance && ((FamilyInstance)element).MEPModel != null ? ((FamilyInstance)element).MEPModel.ConnectorManager
                : null;
            return manager == null ? new List<Connector>() : manager.Connectors.Cast<Connector>().ToList();
        }

        private static void ReadConnectors(XElement e, Element element, List<Tuple<Connector, XElement>> connections)
        {
            var instance = element as FamilyInstance;
            int index = 0;
            foreach (var c in e.Elements("connector"))
            {
                Connector connector;
                if (instance != null)
                {
                    if (instance.MEPModel == null)
                        instance.MEPModel = e.Attribute("partType") == null ? new MEPModel(instance)
                            : new Mechanical.MechanicalFitting(instance, (PartType)Enum.Parse(typeof(PartType), (string)e.Attribute("partType")));
                    bool round = c.Attribute("width") == null;
                    connector = new Connector(instance, ParseXYZ((string)c.Attribute("point")), ParseXYZ((string)c.Attribute("direction")),
                        round ? ConnectorProfileType.Round : ConnectorProfileType.Rectangular);
                    instance.MEPModel.ConnectorManager.Add(connector);
                    if (round) connector.Radius = (double?)c.Attribute("radius") ?? 0;
                    else
                    {
                        connector.Width = (double)c.Attribute("width");
                        connector.Height = (double?)c.Attribute("height") ?? 0;
                    }
                }
                else
                {
                    List<Connector> own = ConnectorsOf(element);
                    if (index >= own.Count && element is MEPCurve && c.Attribute("point") != null)
                        own.Add(((MEPCurve)element).AddTap(ParseXYZ((string)c.Attribute("point")), ParseXYZ((string)c.Attribute("direction"))));
                    if (index >= own.Count)
                        throw new InvalidDataException("The model file gives element " + element.Id.IntegerValue + " more connectors than it has.");
                    connector = own[index];
                }
                index++;
                if (c.Attribute("domain") != null)
                    connector.OwnDomain = (Domain)Enum.Parse(typeof(Domain), (string)c.Attribute("domain"));
                if (c.Attribute("flow") != null)
                    connector.Direction = (FlowDirectionType)Enum.Parse(typeof(FlowDirectionType), (string)c.Attribute("flow"));
                connections.Add(Tuple.Create(connector, c));
            }
        }

        private static void Connect(Document document, Connector connector, XElement c)
        {
            if (c.Attribute("system") != null)
            {
                var system = document.GetElement(new ElementId((int)c.Attribute("system"))) as MEPSystem;
                if (system == null)
                    throw new InvalidDataException("The model file names a system that it lacks: " + (string)c.Attribute("system"));
                system.AddConnector(connector);
            }
            if (c.Attribute("to") == null) return;
            string[] target = ((string)c.Attribute("to")).Split(':');
            Element other = document.GetElement(new ElementId(int.Parse(target[0], CultureInfo.InvariantCulture)));
            List<Connector> others = other == null ? new List<Connector>() : ConnectorsOf(other);
            int index = target.Length > 1 ? int.Parse(target[1], CultureInfo.InvariantCulture) : 0;
            if (index >= others.Count)
                throw new InvalidDataException("The model file connects to a connector that it lacks: " + (string)c.Attribute("to"));
            // Each connection is written on both sides; it is made once.
            if (!connector.AllRefs.Cast<Connector>().Contains(others[index]))
                connector.ConnectWith(others[index]);
        }

        private static void WriteConnectors(Document document, Element element, XElement e)
        {
            List<Connector> connectors = ConnectorsOf(element);
            var instance = element as FamilyInstance;
            if (instance != null && instance.MEPModel is Mechanical.MechanicalFitting && connectors.Count > 0)
                e.Add(new XAttribute("partType", ((Mechanical.MechanicalFitting)instance.MEPModel).PartType));
            foreach (Connector connector in connectors)
            {
                var c = new XElement("connector");
                if (instance == null && connectors.IndexOf(connector) >= 2)
                    c.Add(new XAttribute("point", FormatXYZ(connector.Origin)), new XAttribute("direction", FormatXYZ(connector.CoordinateSystem.BasisZ)));
                if (instance != null)
                {
                    c.Add(new XAttribute("point", FormatXYZ(connector.Origin)), new XAttribute("direction", FormatXYZ(connector.CoordinateSystem.BasisZ)));
                    if (connector.Shape == ConnectorProfileType.Round) c.Add(new XAttribute("radius", FormatValue(connector.Radius)));
                    else if (connector.Shape == ConnectorProfileType.Rectangular)
                        c.Add(new XAttribute("width", FormatValue(connector.Width)), new XAttribute("height", FormatValue(connector.Height)));
                }
                if (connector.OwnDomain != Domain.DomainUndefined) c.Add(new XAttribute("domain", connector.OwnDomain));
                if (connector.Direction != FlowDirectionType.Bidirectional) c.Add(new XAttribute("flow", connector.Direction));
                Connector other = connector.AllRefs.Cast<Connector>().FirstOrDefault();
                if (other != null)
                    c.Add(new XAttribute("to", other.Owner.Id.IntegerValue + ":" + ConnectorsOf(other.Owner).IndexOf(other)));
                MEPSystem system = connector.MEPSystem;
                if (system != null) c.Add(new XAttribute("system", system.Id.IntegerValue));
                e.Add(c);
            }
        }

        private static XYZ ParseXYZ(string text)
        {
            var v = text.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(t => double.Parse(t, CultureInfo.InvariantCulture)).ToArray();
            return new XYZ(v[0], v[1], v[2]);
        }

        private static string FormatXYZ(XYZ p)
        {
            return string.Join(" ", new[] { p.X, p.Y, p.Z }.Select(v => FormatValue(v)));
        }

        private static Element CreateElement(string className)
        {
            var type = typeof(Element).Assembly.GetTypes()
                .FirstOrDefault(t => t.Name == className && typeof(Element).IsAssignableFrom(t) && !t.IsAbstract);
            if (type == null)
                throw new InvalidDataException("The model file names an element class that the stand-in lacks: " + className);
            return (Element)Activator.CreateInstance(type, true);
        }

        private static string FormatCategory(ElementId id)
        {
            return Enum.IsDefined(typeof(BuiltInCategory), id.IntegerValue) ? ((BuiltInCategory)id.IntegerValue).ToString()
                : id.IntegerValue.ToString(CultureInfo.InvariantCulture);
        }

        private static int ParseCategory(string text)
        {
            int id;
            if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out id)) return id;
            return (int)(BuiltInCategory)Enum.Parse(typeof(BuiltInCategory), text);
        }

        private static object ParseValue(StorageType storage, string text)
        {
            if (text == null) return null;
            switch (storage)
            {
                case StorageType.Double: return double.Parse(text, CultureInfo.InvariantCulture);
                case StorageType.Integer: return int.Parse(text, CultureInfo.InvariantCulture);
                case StorageType.ElementId: return new ElementId(int.Parse(text, CultureInfo.InvariantCulture));
                default: return text;
            }
        }

        private static string FormatValue(object value)
        {
            if (value is double) return ((double)value).ToString("R", CultureInfo.InvariantCulture);
            if (value is ElementId) return ((ElementId)value).IntegerValue.ToString(CultureInfo.InvariantCulture);
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }
}
