/*
 * Reads identifying and descriptive data from Revit elements: family and type names, type marks,
 * ids, category, volume, area, layer and face materials, system type names, copings and family
 * symbols. It also checks whether a type change is possible and performs it. Most type lookups
 * follow one path. A FamilyInstance gets its type through GetObjectTypeAsElement; any other
 * element has the id in ELEM_TYPE_PARAM fetched from its own document, with the element's own
 * parameters as the fallback when no type element is found. Many methods catch exceptions, log
 * some through DebugUtils, and return a neutral value such as an empty string, null, -1 or 0
 * instead of throwing. The class keeps no fields, so calls share no state and need no order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using NordeMex.Geometry;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Structure;
namespace NordeMex.ElementUtils
{
    public static class ElementInfoUtils
    {
        /// <summary>
        /// Returns only the combined family-and-type text from GetFamilyAndTypeInfo and discards
        /// the separate names and the space. An empty string comes back when that text cannot be
        /// built, or after an exception has been logged.
        /// </summary>
        public static string GetFamilyAndTypeName(Element element)
        {
            string familyName = string.Empty;
            string typeName = string.Empty;
            string familyTypeName = string.Empty;
            Space space = null;
            try
            {
                GetFamilyAndTypeInfo(element, ref familyName, ref typeName, ref familyTypeName, ref space);
            }
            catch (Exception ex)
            {
                DebugUtilities.DebugUtils.WriteLine(" GetFamilyAndTypeName(Autodesk.Revit.DB.Element element)  ", ex);
            }
            return familyTypeName;
        }

        /// <summary>
        /// Joins the family name and symbol name with a spaced colon, e.g. family "Desk" and symbol
        /// "1500x750" give "Desk : 1500x750". Any exception, such as one from a null symbol, is
        /// logged and "Unknown type" is returned.
        /// </summary>
        public static string GetFamilyAndTypeName(FamilySymbol familySymbol)
        {
            try
            {
                string family = familySymbol.Family.Name;
                string type = familySymbol.Name;
                return family + " : " + type;
            }
            catch (Exception ex)
            {
                DebugUtilities.DebugUtils.WriteLine(" GetFamilyAndTypeName(Autodesk.Revit.DB.Element element)  ", ex);
            }
            return "Unknown type";
        }

        /// <summary>
        /// Reads the family-name built-in parameter of the type as text. If that read throws, the
        /// exception is logged and an empty string is returned instead.
        /// </summary>
        public static string GetFamilyName(ElementType elementType)
        {
            try
            {
                return ParameterUtils.GetParameter(elementType, BuiltInParameter.SYMBOL_FAMILY_NAME_PARAM).AsString();
            }
            catch (Exception ex)
            {
                DebugUtilities.DebugUtils.WriteLine(" GetFamilyName(Autodesk.Revit.DB.ElementType elementType)  ", ex);
            }
            return "";
        }

        /// <summary>
        /// Fills the two ref strings and leaves either one as passed in when its source is not
        /// found. Family instances take the family from their symbol and the type name from the
        /// resolved type element, which must not be null here, or the Name read throws to the
        /// caller. Other elements read both names from the type referenced by ELEM_TYPE_PARAM.
        /// Elements without that parameter leave both values untouched.
        /// </summary>
        public static void GetFamilyAndTypeName(Element element, ref string familyName, ref string typeName)
        {
            if (element is FamilyInstance)
            {
                FamilyInstance familyInstance = element as FamilyInstance;
                Element type = GetObjectTypeAsElement(familyInstance);
                familyName = familyInstance.Symbol.Family.Name;
                typeName = type.Name;
            }
            else
            {
                Parameter parameter = ParameterUtils.GetParameter(element, BuiltInParameter.ELEM_TYPE_PARAM);
                if (parameter != null)
                {
                    Parameter nameParameter = null;
                    ElementId typeId = parameter.AsElementId();
                    // When this type lookup returns nothing, the names are read from the element
                    // itself instead.
                    Element type = CollectorUtils.GetElement(element.Document, typeId);
                    if (type != null)
                    {
                        nameParameter = ParameterUtils.GetParameter(type, BuiltInParameter.SYMBOL_FAMILY_NAME_PARAM);
                        if (nameParameter != null)
                        {
                            familyName = nameParameter.AsString();
                        }
                        nameParameter = ParameterUtils.GetParameter(type, BuiltInParameter.SYMBOL_NAME_PARAM);
                        if (nameParameter != null)
                        {
                            typeName = nameParameter.AsString();
                        }
                    }
                    else
                    {
                        // Each fallback read has its own try, so a failure on the family name
                        // still lets the type name be read.
                        try
                        {
                            nameParameter = ParameterUtils.GetParameter(element, BuiltInParameter.SYMBOL_FAMILY_NAME_PARAM);
                            if (nameParameter != null)
                            {
                                familyName = nameParameter.AsString();
                            }
                        }
                        catch { }

                        try
                        {
                            nameParameter = ParameterUtils.GetParameter(element, BuiltInParameter.SYMBOL_NAME_PARAM);
                            if (nameParameter != null)
                            {
                                typeName = nameParameter.AsString();                               
                            }
                        }
                        catch { }
                    }
                }
            }
        }

        /// <summary>
        /// Resolves names the same way as the two-name overload, plus the combined family-and-type
        /// text and, for family instances, the Space the instance reports. For instances the
        /// combined text is read from the type's SYMBOL_FAMILY_AND_TYPE_NAMES_PARAM. For other
        /// elements it is built only when both names are non-empty. Any output not found keeps the
        /// value passed in, so space stays as given for non-instances.
        /// </summary>
        public static void GetFamilyAndTypeInfo(Element element, ref string familyName, ref string typeName, ref string familyTypeName, ref Space space)
        {
            if (element is FamilyInstance)
            {
                FamilyInstance familyInstance = element as FamilyInstance;
                Element type = GetObjectTypeAsElement(familyInstance);
                familyName = familyInstance.Symbol.Family.Name;
                typeName = type.Name;
                Parameter parameter = ParameterUtils.GetParameter(type, BuiltInParameter.SYMBOL_FAMILY_AND_TYPE_NAMES_PARAM);
                if (parameter != null)
                {
                    familyTypeName = parameter.AsString();
                }
                // A failure reading Space is logged and ignored, so the method still returns
                // normally with the names already set.
                try
                {
                    if (familyInstance.Space != null)
                    {
                        space = familyInstance.Space;
                    }
                }
                catch (Exception ex)
                {
                    DebugUtilities.DebugUtils.WriteLine(" aaaa  ", ex);
                }
            }
            else
            {
                Parameter parameter = ParameterUtils.GetParameter(element, BuiltInParameter.ELEM_TYPE_PARAM);
                if (parameter != null)
                {
                    Parameter nameParameter = null;
                    ElementId typeId = parameter.AsElementId();
                    Element type = CollectorUtils.GetElement(element.Document, typeId);
                    if (type != null)
                    {
                        nameParameter = ParameterUtils.GetParameter(type, BuiltInParameter.SYMBOL_FAMILY_NAME_PARAM);
                        if (nameParameter != null)
                        {
                            familyName = nameParameter.AsString();
                        }
                        nameParameter = ParameterUtils.GetParameter(type, BuiltInParameter.SYMBOL_NAME_PARAM);
                        if (nameParameter != null)
                        {
                            typeName = nameParameter.AsString();
                        }
                        // Example: family "Basic Wall" with type "Generic 200" gives "Basic Wall :
                        // Generic 200". If either part is empty, familyTypeName keeps its incoming
                        // value.
                        if(!string.IsNullOrEmpty(typeName) && !string.IsNullOrEmpty(familyName))
                        {
                            familyTypeName = familyName + " : " + typeName;
                        }
                    }
                    else
                    {
                        try
                        {
                            nameParameter = ParameterUtils.GetParameter(element, BuiltInParameter.SYMBOL_FAMILY_NAME_PARAM);
                            if (nameParameter != null)
                            {
                                familyName = nameParameter.AsString();
                            }
                        }
                        catch { }

                        try
                        {
                            nameParameter = ParameterUtils.GetParameter(element, BuiltInParameter.SYMBOL_NAME_PARAM);
                            if (nameParameter != null)
                            {
                                typeName = nameParameter.AsString();
                            }
                        }
                        catch { }
                        // Same rule as the typed branch: both names must be non-empty before the
                        // combined text is written.
                        try
                        {
                            if (!string.IsNullOrEmpty(typeName) && !string.IsNullOrEmpty(familyName))
                            {
                                familyTypeName = familyName + " : " + typeName;
                            }
                        }
                        catch
                        { }
                    }
                }
            }
        }

        /// <summary>
        /// Joins the integer element id and the document's PathName with a hyphen, e.g. id 312456
        /// and path P give "312456-P". If reading either part throws, it is logged and null is
        /// returned.
        /// </summary>
        public static string GetFullId(Element element)
        {
            try
            {
                return element.Id.IntegerValue.ToString() + "-" + element.Document.PathName;
            }
            catch (Exception ex)
            {
                DebugUtilities.DebugUtils.WriteLine(" aaaa  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Builds a key by concatenating, with no separator, four parts: the type id (or the
        /// element's own id when it has no valid type), the assembly instance id, the group id from
        /// GroupUtils and the size of the parameter set. Example: type 200, assembly 300, group 400
        /// and 45 parameters give "20030040045".
        /// </summary>
        public static string GetElementUniqueSpecificId(Element element)
        {
            ElementId elementTypeId = element.GetTypeId();
            if (elementTypeId == ElementId.InvalidElementId)
            {
                // Elements without a type fall back to their own id, so the key always starts with
                // some id.
                elementTypeId = element.Id;
            }
            string uniqueId = elementTypeId.IntegerValue.ToString() + element.AssemblyInstanceId.IntegerValue.ToString() + GroupUtils.GetGroupID(element).IntegerValue.ToString();
            try
            {
                // The parameter count is optional; if ParametersSet throws, the key is returned
                // without it.
                uniqueId+=ParameterUtils.ParametersSet(element).Size.ToString();
            }
            catch
            {
            }
            return uniqueId;
        }

        /// <summary>
        /// Returns the Type Mark as text via ParameterUtils, or an empty string when that read
        /// throws.
        /// </summary>
        public static string GetTypeMark(Element elType)
        {
            try
            {
                return ParameterUtils.GetParameterValueString(elType, BuiltInParameter.ALL_MODEL_TYPE_MARK);
            }
            catch
            {
            }
            return "";
        }

        /// <summary>
        /// Resolves the type the same way as GetFamilyAndTypeName and reads its Type Mark. A
        /// non-instance element without ELEM_TYPE_PARAM gives an empty string. When the type id
        /// cannot be fetched, the element's own Type Mark is read instead.
        /// </summary>
        public static string GetTypeMarkInfo(Element element)
        {
            if (element is FamilyInstance)
            {
                FamilyInstance familyInstance = element as FamilyInstance;
                Element type = GetObjectTypeAsElement(familyInstance);

                return GetTypeMark(type);
            }
            else
            {
                Parameter parameter = ParameterUtils.GetParameter(element, BuiltInParameter.ELEM_TYPE_PARAM);
                if (parameter != null)
                {
                    ElementId typeId = parameter.AsElementId();
                    Element type = CollectorUtils.GetElement(element.Document, typeId);
                    if (type != null)
                    {
                        return GetTypeMark(type);
                    }
                    else
                    {
                        try
                        {
                         return   GetTypeMark(element);
                        }
                        catch
                        {
                        }
                    }
                }
            }
            return "";
        }

        /// <summary>
        /// Two nulls count as equal and exactly one null counts as unequal. Two elements are equal
        /// when their UniqueId strings match, e.g. (null, null) gives true and (a, null) gives
        /// false.
        /// </summary>
        public static bool Compare(Element oElement1, Element oElement2)
        {
            // XOR is true only when exactly one argument is null.
            if ((oElement1 == null) ^ (oElement2 == null))
            {
                return false;
            }
            if (oElement1 != null && oElement2 != null && oElement1.UniqueId != oElement2.UniqueId)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Extension method that looks up the element's GetTypeId in the element's own document. A
        /// null element, or any exception during the lookup, gives null.
        /// </summary>
        public static Element GetObjectTypeAsElement(this Element element, Document doc = null)
        {
            try
            {
                if (element != null)
                {
                    ElementId typeId = element.GetTypeId();
                    if (doc == null)
                    {
                        return CollectorUtils.GetElement(element.Document, typeId);
                    }
                    else
                    {
                        return CollectorUtils.GetElement(element.Document, typeId);
                    }
                }
            }
            catch { }
            return null;
        }

        /// <summary>
        /// Gives null both when no type resolves and when the resolved element is not an
        /// ElementType.
        /// </summary>
        public static ElementType GetObjectTypeAsElementType(this Element element)
        {
            return GetObjectTypeAsElement(element) as ElementType;
        }

        /// <summary>
        /// Returns the integer id of the category. When reading it throws, for example for an
        /// element with no category, the exception is logged and -1 is returned.
        /// </summary>
        public static int GetCategoryId(Element element)
        {
            try
            {
                return element.Category.Id.IntegerValue;
            }
            catch (Exception ex)
            {
                DebugUtilities.DebugUtils.WriteLine(" GetCategoryId(Element element)  ", ex);
            }
            return -1;
        }

        /// <summary>
        /// Prefers the computed host volume parameter and sums solid volumes from fine-detail
        /// geometry only when that parameter is absent. The result is in Revit internal units
        /// (cubic feet); with neither source available it is 0.
        /// </summary>
        public static double GetVolume(Element e)
        {
            double result = 0.0;
            Parameter parameter = ParameterUtils.GetParameter(e, BuiltInParameter.HOST_VOLUME_COMPUTED);
            // A parameter that exists wins even when its value is 0, so geometry is not consulted
            // in that case.
            if (parameter != null)
            {
                result = parameter.AsDouble();
            }
            else
            {
                GeometryElement geometryElement = GeometryObjectUtils.GetGeometryElement(e, null, true, false, ViewDetailLevel.Fine);
                if (geometryElement != null && geometryElement.Count<GeometryObject>() > 0)
                {
                    // First pass: solids placed directly at the top level of the geometry.
                    using (IEnumerator<GeometryObject> enumerator = geometryElement.GetEnumerator())
                    {
                        while (enumerator.MoveNext())
                        {
                            GeometryObject geometryObject = enumerator.Current;
                            Solid solid = geometryObject as Solid;
                            if (solid != null)
                            {
                                result += solid.Volume;
                            }
                        }
                    }
                    // Second pass: solids nested inside each GeometryInstance's symbol geometry.
                    // Together with the first pass, top-level and nested solids are both summed.
                    using (IEnumerator<GeometryObject> enumerator = geometryElement.GetEnumerator())
                    {
                        while (enumerator.MoveNext())
                        {
                            GeometryObject geometryObject = enumerator.Current;
                            GeometryInstance geometryInstance = geometryObject as GeometryInstance;
                            if (geometryInstance != null && geometryInstance.SymbolGeometry != null && geometryInstance.SymbolGeometry != null)
                            {
                                foreach (GeometryObject symbolObject in geometryInstance.SymbolGeometry)
                                {
                                    Solid symbolSolid = symbolObject as Solid;
                                    if (symbolSolid != null)
                                    {
                                        result += symbolSolid.Volume;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Returns 0 when no source applies; sources are tried in order: beam section, host area,
        /// top area, MEP surface area, then curve surface area on the element and then
        /// on its type.
        /// </summary>
        public static double CalculateArea(Element element)
        {
            // The type is resolved up front because the last fallback reads the curve surface area
            // from it.
            Element type = GetObjectTypeAsElement(element);
            double result = 0.0;
            // Door and window instances use width times height from the beam helper rather than a
            // stored area.
            if (element is FamilyInstance && element.Category != null && (element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Doors | element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Windows))
            {
                FamilyInstance familyInstance = element as FamilyInstance;
                double width = 0.0;
                double length = 0.0;
                BeamUtils.GetWidthAndHeight(familyInstance, ref width, ref length);
                // Example: width 3 and height 7 give 21 square feet in internal units.
                result = width * length;
            }
            else
            {
                Parameter parameter = ParameterUtils.GetParameter(element, BuiltInParameter.HOST_AREA_COMPUTED);
                if (parameter != null)
                {
                    result = parameter.AsDouble();
                }
                else
                {
                    parameter = ParameterUtils.GetParameter(element, BuiltInParameter.TOP_AREA_COMPUTED);
                    if (parameter != null)
                    {
                        result = parameter.AsDouble();
                    }
                    else
                    {
                        parameter = ParameterUtils.GetParameter(element, BuiltInParameter.RBS_CALCULATED_SURFACE_AREA);
                        if (parameter != null)
                        {
                            result = parameter.AsDouble();
                        }
                        else
                        {
                            Parameter surfaceAreaParameter = ParameterUtils.GetParameter(element, BuiltInParameter.RBS_CURVE_SURFACE_AREA);
                            Parameter lengthParameter = ParameterUtils.GetParameter(element, BuiltInParameter.RBS_CURVE_LENGTH_PARAM);
                            // Both curve parameters must exist for this branch, although only the
                            // surface area enters the result.
                            if (surfaceAreaParameter != null && lengthParameter != null)
                            {
                                // The surface parameter already holds the total outer area, so
                                // it is used as given.
                                result = surfaceAreaParameter.AsDouble();
                            }
                            else
                            {
                                // When the element lacks either curve parameter, the same pair is
                                // tried on its type. If that also fails, the result stays 0.
                                if (type != null)
                                {
                                    surfaceAreaParameter = ParameterUtils.GetParameter(type, BuiltInParameter.RBS_CURVE_SURFACE_AREA);
                                    lengthParameter = ParameterUtils.GetParameter(type, BuiltInParameter.RBS_CURVE_LENGTH_PARAM);
                                    if (surfaceAreaParameter != null && lengthParameter != null)
                                    {
                                        result = surfaceAreaParameter.AsDouble();
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Takes the compound structure from the roof, wall or floor type, or from another
        /// CeilingAndFloor whose resolved type is HostObjAttributes. Floor is tested before
        /// CeilingAndFloor, which it derives from. Other elements give null, and exceptions are
        /// logged and also give null.
        /// </summary>
        public static CompoundStructure GetCompoundStructure(Element element)
        {
            try
            {
                RoofBase roofBase = element as RoofBase;
                if (roofBase != null)
                {
                    return roofBase.RoofType.GetCompoundStructure();
                }
                Wall wall = element as Wall;
                if (wall != null)
                {
                    return wall.WallType.GetCompoundStructure();
                }
                Floor floor = element as Floor;
                if (floor != null)
                {
                    return floor.FloorType.GetCompoundStructure();
                }
                CeilingAndFloor ceilingAndFloor = element as CeilingAndFloor;
                if (ceilingAndFloor != null)
                {
                    HostObjAttributes hostObjAttributes = GetObjectTypeAsElementType(element) as HostObjAttributes;
                    if (hostObjAttributes != null)
                    {
                        return hostObjAttributes.GetCompoundStructure();
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.DebugUtils.WriteLine(" CompoundStructure GetCompoundStructure(Element element)  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Walks the layers in order and keeps the material of each layer whose MaterialId resolves
        /// to a Material. With first set to true it stops at the first such layer; otherwise the
        /// last one wins. E.g. layers A, none, B give A when first is true and B when it is false.
        /// </summary>
        public static Material GetMaterialFromCompoundStructure(Element element, bool first)
        {
            Material result = null;
            CompoundStructure compoundStructure = GetCompoundStructure(element);
            if (compoundStructure != null)
            {
                IList<CompoundStructureLayer> layers = compoundStructure.GetLayers();
                if (layers != null)
                {
                    foreach (CompoundStructureLayer layer in layers)
                    {
                        Element layerElement = CollectorUtils.GetElement(element.Document, layer.MaterialId.IntegerValue);
                        if (layerElement is Material)
                        {
                            result = (layerElement as Material);
                            if (first)
                            {
                                break;
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the name of the element the face's material id points to. When no element is
        /// found, or the lookup throws (which is logged), it returns an empty string.
        /// </summary>
        public static string GetFaceMaterialName(Document document, Face face)
        {
            try
            {
                Element element = CollectorUtils.GetElement(document, face.MaterialElementId);
                if (element == null)
                {
                    return "";
                }
                return element.Name;
            }
            catch (Exception ex)
            {
                DebugUtilities.DebugUtils.WriteLine(" aaaa  ", ex);
            }
            return "";
        }

        /// <summary>
        /// Returns the face's material only when the referenced element really is a Material.
        /// Anything else, or a logged exception, gives null.
        /// </summary>
        public static Material GetFaceMaterial(Document document, Face face)
        {
            try
            {
                Element element = CollectorUtils.GetElement(document, face.MaterialElementId);
                if (element != null && element is Material)
                {
                    return element as Material;
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.DebugUtils.WriteLine(" aaaa  ", ex);
            }
            return null;
        }

        /// <summary>
        /// True only when every element is a FamilyInstance that can take a new type. An empty list
        /// returns true.
        /// </summary>
        public static bool CheckIfChangeTypeIsAvailable(List<Element> selectedElements)
        {
            foreach (Element current in selectedElements)
            {
                if (!(current is FamilyInstance))
                {
                    return false;
                }
                FamilyInstance familyInstance = current as FamilyInstance;
                if (!familyInstance.CanHaveTypeAssigned())
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Adds the rule that all instances must share one family, reported through fam. An empty
        /// list gives true with fam null. On an early false return, fam keeps any family already
        /// recorded, and after an exception it is null.
        /// </summary>
        public static bool CheckIfChangeTypeIsAvailable(List<Element> selectedElements, out Family fam)
        {
            try
            {
                fam = null;
                using (List<Element>.Enumerator enumerator = selectedElements.GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        Element current = enumerator.Current;
                        if (!(current is FamilyInstance))
                        {
                            return false;
                        }
                        FamilyInstance familyInstance = current as FamilyInstance;
                        if (!familyInstance.CanHaveTypeAssigned())
                        {
                            return false;
                        }
                        if (fam == null)
                        {
                            fam = familyInstance.Symbol.Family;
                        }
                        else if (fam.Id != ((FamilyInstance)current).Symbol.Family.Id)
                        {
                            return false;
                        }
                    }
                }
                return true;
            }
            catch
            {
                fam = null;
                return false;
            }
        }

        /// <summary>
        /// Calls Element.ChangeTypeId and, when the returned id is not -1, replaces the caller's
        /// element reference with the element looked up by that returned id. Revit accepts this
        /// model change only inside an open transaction. If the call throws, the exception is
        /// logged and null is returned.
        /// </summary>
        public static ElementId ChangeTypeId(ref Element element, ElementId elementId)
        {
            try
            {
                Document document = element.Document;
                ElementId newTypeId = element.ChangeTypeId(elementId);
                if (newTypeId.IntegerValue != -1)
                {
                    element = CollectorUtils.GetElement(document, newTypeId);
                }
                return newTypeId;
            }
            catch (Exception ex)
            {
                DebugUtilities.DebugUtils.WriteLine(" ChangeTypeId(ref Element element, ElementId elementId)  ", ex);
            }
            return null;
        }

        /// <summary>
        /// Same steps as the two-argument overload, but also sets error to true when the call
        /// throws. It never resets error to false, so the caller decides its starting value.
        /// </summary>
        public static ElementId ChangeTypeId(ref Element element, ElementId elementId, ref bool error)
        {
            try
            {
                Document document = element.Document;
                ElementId newTypeId = element.ChangeTypeId(elementId);
                if (newTypeId.IntegerValue != -1)
                {
                    element = CollectorUtils.GetElement(document, newTypeId);
                }
                return newTypeId;
            }
            catch (Exception ex)
            {
                DebugUtilities.DebugUtils.WriteLine(" ChangeTypeId(ref Element element, ElementId elementId)  ", ex);
                error = true;
            }
            return null;
        }

        /// <summary>
        /// Returns the element's UniqueId, or null after logging when reading it throws, e.g. for a
        /// null element.
        /// </summary>
        public static string GetElementUniqueId(Element element)
        {
            try
            {
                return element.UniqueId;
            }
            catch (Exception ex)
            {
                DebugUtilities.DebugUtils.WriteLine(" aaaa  ", ex);
            }
            return null;
        }
        /// <summary>
        /// Reads CONNECTOR_MATERIAL_PARAM from the pipe type as an element id and returns the
        /// element only when it resolves to a Material. A null type, no id or any exception gives
        /// null.
        /// </summary>
        public static Material GetPipeTypeMaterial(PipeType pipeType)
        {
            Material result = null;
            try
            {
                if (pipeType != null)
                {
                    ElementId parameterValueAsElementId = ParameterUtils.GetParameterValueAsElementId(pipeType, BuiltInParameter.CONNECTOR_MATERIAL_PARAM);
                    if (parameterValueAsElementId != null)
                    {
                        result = (CollectorUtils.GetElement(pipeType.Document, parameterValueAsElementId) as Material);
                    }
                }
            }
            catch
            {
            }
            return result;
        }
        /// <summary>
        /// Collects the elements for the instance's coping ids into an ElementSet. The set is
        /// created only once an id resolves, so an instance with no copings gives null, not an
        /// empty set. An exception is swallowed, and whatever was gathered so far is returned.
        /// </summary>
        public static ElementSet GetCopings(FamilyInstance familyInstance)
        {
            ElementSet result = null;
            try
            {
                if (familyInstance != null)
                {
                    ICollection<ElementId> copingIds = familyInstance.GetCopingIds();
                    if (copingIds != null && copingIds.Count > 0)
                    {
                        foreach (ElementId current in copingIds)
                        {
                            if (current != null)
                            {
                                Element element = CollectorUtils.GetElement(familyInstance.Document, current);
                                if (element != null)
                                {
                                    if (result == null)
                                    {
                                        result = new ElementSet();
                                    }
                                    result.Insert(element);
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
            }
            return result;
        }
        /// <summary>
        /// Tries RBS_SYSTEM_NAME_PARAM, then the duct system type, then the piping system type,
        /// stopping at the first value that is an ElementId. It returns the name of the element
        /// that id refers to. If no parameter yields an id, or anything throws, the result is an
        /// empty string.
        /// </summary>
        public static string GetSystemTypeName(Element element)
        {
            string result = string.Empty;
            try
            {
                if (element != null)
                {
                    object parameterValue = ParameterUtils.GetParameterValue(element, BuiltInParameter.RBS_SYSTEM_NAME_PARAM);
                    if (!(parameterValue is ElementId))
                    {
                        parameterValue = ParameterUtils.GetParameterValue(element, BuiltInParameter.RBS_DUCT_SYSTEM_TYPE_PARAM);
                    }
                    if (!(parameterValue is ElementId))
                    {
                        parameterValue = ParameterUtils.GetParameterValue(element, BuiltInParameter.RBS_PIPING_SYSTEM_TYPE_PARAM);
                    }
                    if (parameterValue != null && parameterValue is ElementId)
                    {
                        try
                        {
                            Element systemType = CollectorUtils.GetElement(element.Document, parameterValue as ElementId);
                            if (systemType != null)
                            {
                                result = systemType.Name;
                            }
                        }
                        catch
                        {
                        }
                    }
                }
            }
            catch
            {
            }
            return result;
        }

        /// <summary>
        /// Returns the first symbol whose name matches exactly, with case counting, or null when
        /// none matches.
        /// </summary>
        public static FamilySymbol GetSymbol(Family family, string symbolName)
        {
            foreach (FamilySymbol familySymbol in family.Symbols)
            {
                if (familySymbol.Name == symbolName)
                {
                    return familySymbol;
                }
            }
            return null;
        }
    }
}
