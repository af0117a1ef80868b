// Stand-in only (no such type in the host, Revit): reads and writes the stand-in Document's model
// file, the small XML format below, in place of the host's .rvt files.
//
//   <model title="Sample">                                 title: Document.Title (else the file name)
//     <category id="-2000011" name="Walls" />              optional: names a category, or adds one
//     <element id="10" class="ElementType" category="OST_Walls" name="Generic 200" type="-1"
//              uniqueId="..." ownerView="-1">              class: the element's class in the stand-in
//                                                         (Element when left out); category: a
//                                                         BuiltInCategory name or number; type: the
//                                                         element's type id; other attributes optional
//       <param name="Width" storage="Double" value="0.656" bip="WALL_ATTR_WIDTH_PARAM"
//              readonly="true" guid="..." />               storage: StorageType (Double, Integer,
//     </element>                                          String, ElementId); value: invariant culture,
//   </model>                                              an element id for ElementId; bip: the
//                                                         BuiltInParameter member name, if built in
//
// Lengths, areas and the like are in the host's internal units (feet, square feet, radians).
using System;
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
                foreach (var p in e.Elements("param"))
                {
                    var storage = (StorageType)Enum.Parse(typeof(StorageType), (string)p.Attribute("storage") ?? "String");
                    var bip = p.Attribute("bip") == null ? BuiltInParameter.INVALID
                        : (BuiltInParameter)Enum.Parse(typeof(BuiltInParameter), (string)p.Attribute("bip"));
                    var parameter = element.AddParameter((string)p.Attribute("name") ?? bip.ToString(), storage,
                        ParseValue(storage, (string)p.Attribute("value")), bip, (bool?)p.Attribute("readonly") ?? false);
                    if (p.Attribute("guid") != null) parameter.GUID = new Guid((string)p.Attribute("guid"));
                }
                document.AddElement(element);
            }
            return document;
        }

        public static void Write(Document document, string path)
        {
            var root = new XElement("model", new XAttribute("title", document.Title ?? string.Empty));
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
                    e.Add(p);
                }
                root.Add(e);
            }
            new XDocument(root).Save(path);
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
