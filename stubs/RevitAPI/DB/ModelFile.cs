// Stand-in only (no such type in the host, Revit): reads and writes the stand-in Document's model
// file, the small XML format below, in place of the host's .rvt files.
//
//   <model title="Sample">                                 title: Document.Title (else the file name);
//                                                         activeView="ID" optional: Document.ActiveView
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
//       <location start="0 0 0" end="5 0 0" />            radians about Z), or a LocationCurve (a line)
//       <box min="0 0 0" max="2 1 3" />                   optional, repeatable: a box solid; for a
//                                                         FamilyInstance the family's own geometry
//                                                         (about its origin), placed by its transform
//       <layer width="0.35" function="Structure" material="700" />  optional, repeatable, for a wall,
//     </element>                                          floor or roof type: its compound structure
//                                                         from the exterior inwards (function: a
//                                                         MaterialFunctionAssignment member name)
//     (an element may also carry level="ID", its LevelId; a Level elevation="Z", its Elevation;
//      a View viewType="AreaPlan", its ViewType; a ViewPlan areaScheme="ID", its area scheme)
//     <Units system="metric">...</Units>                  optional, see Units for its format
//   (family="31" on a FamilySymbol element names its Family, by id)
//   </model>
//
// Lengths, areas and the like are in the host's internal units (feet, square feet, radians).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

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
            foreach (var c in root.Elements("category"))
                document.Settings.Categories.Define(ParseCategory((string)c.Attribute("id")), (string)c.Attribute("name"));
            foreach (var e in root.Elements("element"))
            {
                var element = CreateElement((string)e.Attribute("class") ?? "Element");
                element.Id = new ElementId((int)e.Attribute("id"));
                element.Name = (string)e.Attribute("name");
                element.UniqueId = (string)e.Attribute("uniqueId");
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
                if (e.Attribute("elevation") != null && element is Level) ((Level)element).Elevation = (double)e.Attribute("elevation");
                if (e.Attribute("viewType") != null && element is View) ((View)element).ViewType = (ViewType)Enum.Parse(typeof(ViewType), (string)e.Attribute("viewType"));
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
                }
                ReadGeometry(e, element);
                document.AddElement(element);
            }
            // A family type names its family: <element class="FamilySymbol" family="31" ...>.
            foreach (var e in root.Elements("element").Where(x => x.Attribute("family") != null))
                ((FamilySymbol)document.GetElement(new ElementId((int)e.Attribute("id")))).Family =
                    (Family)document.GetElement(new ElementId((int)e.Attribute("family")));
            if (root.Attribute("activeView") != null)
                document.ActiveView = document.GetElement(new ElementId((int)root.Attribute("activeView"))) as View;
            return document;
        }

        public static void Write(Document document, string path)
        {
            var root = new XElement("model", new XAttribute("title", document.Title ?? string.Empty));
            if (document.ActiveView != null) root.Add(new XAttribute("activeView", document.ActiveView.Id.IntegerValue));
            root.Add(document.UnitSettings.ToXml());
            foreach (var category in document.Settings.Categories.Where(c => !Enum.IsDefined(typeof(BuiltInCategory), c.Id.IntegerValue)))
                root.Add(new XElement("category", new XAttribute("id", category.Id.IntegerValue), new XAttribute("name", category.Name)));
            foreach (var element in document.Elements)
            {
                var e = new XElement("element", new XAttribute("id", element.Id.IntegerValue));
                if (element.GetType() != typeof(Element)) e.Add(new XAttribute("class", element.GetType().Name));
                if (element.CategoryId.IntegerValue != -1)
                    e.Add(new XAttribute("category", Enum.IsDefined(typeof(BuiltInCategory), element.CategoryId.IntegerValue)
                        ? ((BuiltInCategory)element.CategoryId.IntegerValue).ToString()
                        : element.CategoryId.IntegerValue.ToString(CultureInfo.InvariantCulture)));
                if (element.Name != null) e.Add(new XAttribute("name", element.Name));
                if (element.GetTypeId().IntegerValue != -1) e.Add(new XAttribute("type", element.GetTypeId().IntegerValue));
                if (element.OwnerViewId.IntegerValue != -1) e.Add(new XAttribute("ownerView", element.OwnerViewId.IntegerValue));
                var symbol = element as FamilySymbol;
                if (symbol != null && symbol.Family != null) e.Add(new XAttribute("family", symbol.Family.Id.IntegerValue));
                if (element.LevelId.IntegerValue != -1) e.Add(new XAttribute("level", element.LevelId.IntegerValue));
                if (element is Level) e.Add(new XAttribute("elevation", ((Level)element).Elevation));
                if (element is View && ((View)element).ViewType != ViewType.Undefined) e.Add(new XAttribute("viewType", ((View)element).ViewType));
                if (element is ViewPlan && ((ViewPlan)element).AreaSchemeId.IntegerValue != -1) e.Add(new XAttribute("areaScheme", ((ViewPlan)element).AreaSchemeId.IntegerValue));
                e.Add(new XAttribute("uniqueId", element.UniqueId));
                foreach (var parameter in element.ParameterList)
                {
                    var p = new XElement("param", new XAttribute("name", parameter.Definition.Name),
                        new XAttribute("storage", parameter.StorageType));
                    if (parameter.HasValue) p.Add(new XAttribute("value", FormatValue(parameter.RawValue)));
                    var bip = ((InternalDefinition)parameter.Definition).BuiltInParameter;
                    if (bip != BuiltInParameter.INVALID) p.Add(new XAttribute("bip", bip));
                    if (parameter.IsReadOnly) p.Add(new XAttribute("readonly", true));
                    if (parameter.IsShared) p.Add(new XAttribute("guid", parameter.GUID));
                    if (parameter.Definition.ParameterType != ParameterType.Invalid) p.Add(new XAttribute("type", parameter.Definition.ParameterType));
                    e.Add(p);
                }
                WriteGeometry(element, e);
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
            var boxes = e.Elements("box").Select(b => (GeometryObject)GeometryCreationUtilities.CreateBox(
                ParseXYZ((string)b.Attribute("min")), ParseXYZ((string)b.Attribute("max")))).ToList();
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

        private static void WriteGeometry(Element element, XElement e)
        {
            var point = element.Location as LocationPoint;
            var curve = element.Location as LocationCurve;
            if (point != null)
                e.Add(new XElement("location", new XAttribute("point", FormatXYZ(point.Point)), new XAttribute("rotation", FormatValue(point.Rotation))));
            else if (curve != null && curve.Curve is Line && curve.Curve.IsBound)
                e.Add(new XElement("location", new XAttribute("start", FormatXYZ(curve.Curve.GetEndPoint(0))), new XAttribute("end", FormatXYZ(curve.Curve.GetEndPoint(1)))));
            var structure = element is HostObjAttributes ? ((HostObjAttributes)element).GetCompoundStructure() : null;
            if (structure != null)
                foreach (var layer in structure.GetLayers())
                    e.Add(new XElement("layer", new XAttribute("width", FormatValue(layer.Width)),
                        new XAttribute("function", layer.Function), new XAttribute("material", layer.MaterialId.IntegerValue)));
            var objects = element.GeometryObjects.SelectMany(o => o is GeometryInstance ? ((GeometryInstance)o).GetSymbolGeometry() : (IEnumerable<GeometryObject>)new[] { o });
            foreach (var solid in objects.OfType<Solid>().Where(s => s.BoxMin != null))
                e.Add(new XElement("box", new XAttribute("min", FormatXYZ(solid.BoxMin)), new XAttribute("max", FormatXYZ(solid.BoxMax))));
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
