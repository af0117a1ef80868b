using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using FenveRex.Extentions.Forms;
using FenveRex.UnitUtilities;
using NordeMex.ElementExtentions;
using NordeMex.ElementUtils;
using NordeMex.Utilities;
using NordeMex.Geometry;

namespace FenveRex.Extentions.Common.Openings
{
    /// <summary>
    /// What the window openings and the cut openings share: the size of a window, door or opening (width and
    /// height in the document's display units), the opening types of that size, the walls a window sits in
    /// (own model or linked model) and whether a fitting opening is there already.
    /// </summary>
    public static class CommonOpening
    {
        // The width and height parameters of windows, doors and openings, read in this order.
        private static readonly BuiltInParameter[] WidthParameters =
            { BuiltInParameter.WINDOW_WIDTH, BuiltInParameter.DOOR_WIDTH, BuiltInParameter.FAMILY_WIDTH_PARAM };
        private static readonly BuiltInParameter[] HeightParameters =
            { BuiltInParameter.WINDOW_HEIGHT, BuiltInParameter.DOOR_HEIGHT, BuiltInParameter.FAMILY_HEIGHT_PARAM };

        // Positions and sizes closer than this (feet) count as equal.
        private const double Tolerance = 0.001;

        #region dimensions
        private static Parameter FindParameter(Element element, BuiltInParameter[] parameters)
        {
            if (element == null)
                return null;
            foreach (BuiltInParameter bip in parameters)
            {
                Parameter p = element.get_Parameter(bip);
                if (p != null && p.StorageType == StorageType.Double)
                    return p;
            }
            return null;
        }

        /// <summary>
        /// The width or height parameter of the element itself, else of its type.
        /// </summary>
        private static Parameter FindSizeParameter(Element element, BuiltInParameter[] parameters)
        {
            Parameter p = FindParameter(element, parameters);
            if (p == null && element is FamilyInstance)
                p = FindParameter(((FamilyInstance)element).Symbol, parameters);
            return p;
        }

        /// <summary>
        /// Width and height of a window, door or opening (instance, else type parameters) in the document's
        /// display units; a size that can't be read leaves the given value.
        /// </summary>
        public static void GetDimensions(Element element, ref double width, ref double heigth, Document document)
        {
            Parameter w = FindSizeParameter(element, WidthParameters);
            Parameter h = FindSizeParameter(element, HeightParameters);
            if (w != null)
                width = MyUnit.CovertFromAPI(document, UnitType.UT_Length, w.AsDouble());
            if (h != null)
                heigth = MyUnit.CovertFromAPI(document, UnitType.UT_Length, h.AsDouble());
        }

        /// <summary>
        /// Sets width and height (display units) on the opening's instance parameters; an opening sized by its type
        /// keeps its type (FixDimension changes types).
        /// </summary>
        public static void SetDimensions(Element opening, double width, double heigth)
        {
            Parameter w = FindParameter(opening, WidthParameters);
            Parameter h = FindParameter(opening, HeightParameters);
            if (w != null && !w.IsReadOnly)
                w.Set(MyUnit.CovertToAPI(width, opening.Document, UnitType.UT_Length));
            if (h != null && !h.IsReadOnly)
                h.Set(MyUnit.CovertToAPI(heigth, opening.Document, UnitType.UT_Length));
        }

        /// <summary>
        /// True when the element has a width and a height, both above zero.
        /// </summary>
        public static bool HasValidBuiltinWidthAndHeigthParameters(Element element)
        {
            Parameter w = FindSizeParameter(element, WidthParameters);
            Parameter h = FindSizeParameter(element, HeightParameters);
            return w != null && h != null && w.AsDouble() > 0 && h.AsDouble() > 0;
        }

        /// <summary>
        /// True when the family's size is set by its types (the type has width and height), so another size
        /// needs another type.
        /// </summary>
        public static bool IsDimensionsTypeParam(FamilySymbol familySymbol)
        {
            return FindParameter(familySymbol, WidthParameters) != null && FindParameter(familySymbol, HeightParameters) != null;
        }

        /// <summary>
        /// True when the type has the element's width and height.
        /// </summary>
        public static bool IsDimensionsEqual(FamilySymbol familySymbol, Element element)
        {
            if (familySymbol == null || element == null)
                return false;
            double w1 = 0, h1 = 0, w2 = -1, h2 = -1;
            GetDimensions(familySymbol, ref w1, ref h1, familySymbol.Document);
            GetDimensions(element, ref w2, ref h2, familySymbol.Document);
            return DoubleUtilities.IsDoublesEqual(w1, w2) && DoubleUtilities.IsDoublesEqual(h1, h2);
        }

        /// <summary>
        /// A type of the family with the given width and height (display units), or null.
        /// </summary>
        public static FamilySymbol FindFamilySymbolInFamily(Family family, double width, double heigth, Document document)
        {
            if (family == null)
                return null;
            foreach (FamilySymbol symbol in GetSymbols(family, document))
            {
                double w = -1, h = -1;
                GetDimensions(symbol, ref w, ref h, document);
                if (DoubleUtilities.IsDoublesEqual(w, width) && DoubleUtilities.IsDoublesEqual(h, heigth))
                    return symbol;
            }
            return null;
        }

        private static List<FamilySymbol> GetSymbols(Family family, Document document)
        {
            return new FilteredElementCollector(document).OfClass(typeof(FamilySymbol)).Cast<FamilySymbol>()
                .Where(x => x.Family != null && x.Family.Id == family.Id).ToList();
        }

        /// <summary>
        /// Makes a type of the family of familySymbol with the window's size (display units), named after the
        /// size ("W x H"); lastSymbol gets its name. typeNaming is the naming chosen in the type browser
        /// (it holds no choices yet, so the size names the type).
        /// </summary>
        public static void CreateNewType(Document document, FamilySymbol familySymbol, NewTypeNaming typeNaming, ref string lastSymbol,
            Element window, double width, double heigth, ref FamilySymbol newSymbol)
        {
            try
            {
                string name = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0} x {1}", Math.Round(width, 2), Math.Round(heigth, 2));
                FamilySymbol existing = GetSymbols(familySymbol.Family, document).FirstOrDefault(x => x.Name == name);
                newSymbol = existing ?? familySymbol.Duplicate(name) as FamilySymbol;
                if (newSymbol == null)
                    return;
                Parameter w = FindParameter(newSymbol, WidthParameters);
                Parameter h = FindParameter(newSymbol, HeightParameters);
                if (w != null)
                    w.Set(MyUnit.CovertToAPI(width, document, UnitType.UT_Length));
                if (h != null)
                    h.Set(MyUnit.CovertToAPI(heigth, document, UnitType.UT_Length));
                lastSymbol = newSymbol.Name;
            }
            catch (Exception ex)
            {
                NordeMex.DebugUtilities.DebugUtils.WriteLine(" CommonOpening.CreateNewType ", ex);
            }
        }

        /// <summary>
        /// Insulation thickness of a pipe or duct in internal units (0 without insulation).
        /// </summary>
        public static void GetInsullationThicknessApiUnits(Element element, out double thickness)
        {
            thickness = 0;
            Parameter p = element == null ? null : element.get_Parameter(BuiltInParameter.RBS_INSULATION_THICKNESS_FOR_PIPE);
            if (p != null && p.StorageType == StorageType.Double)
                thickness = p.AsDouble();
        }
        #endregion

        #region windows and walls
        /// <summary>
        /// Leaves out windows and doors nested in another family (they are cut with their parent).
        /// </summary>
        public static List<Element> FilterOutNestedWindows(List<Element> windows)
        {
            return windows.Where(x => !(x is FamilyInstance) || ((FamilyInstance)x).SuperComponent == null).ToList();
        }

        /// <summary>
        /// Leaves out the windows that stored openings are made for already.
        /// </summary>
        public static List<Element> FilterOutOpeningInfo(List<Element> windows, List<OpeningInfo> openings)
        {
            HashSet<string> used = new HashSet<string>(openings.Select(x => x.formOpeningFromUID));
            return windows.Where(x => !used.Contains(x.UniqueId)).ToList();
        }

        /// <summary>
        /// The windows and doors (not nested ones) of the linked models.
        /// </summary>
        public static List<Element> GetAllLinkedWindowsAndDoors(List<DocumentInfo> linkedDocuments)
        {
            List<Element> result = new List<Element>();
            foreach (Document document in linkedDocuments.Where(x => x.document != null).Select(x => x.document).Distinct())
            {
                List<Element> windows = new FilteredElementCollector(document)
                    .WherePasses(new ElementMulticategoryFilter(new List<BuiltInCategory> { BuiltInCategory.OST_Windows, BuiltInCategory.OST_Doors }))
                    .WhereElementIsNotElementType().ToList();
                result.AddRange(FilterOutNestedWindows(windows));
            }
            return result;
        }

        /// <summary>
        /// A wall takes an opening when it runs along a location line (not a curtain wall, which has no
        /// openings of its own).
        /// </summary>
        public static bool IsWallValid(Wall wall)
        {
            if (wall == null || !(wall.Location is LocationCurve))
                return false;
            return wall.CurtainGrid == null;
        }

        /// <summary>
        /// The walls of a window of the current model: those parallel to the window (its facing is the wall's
        /// normal) whose location line the window's point projects onto.
        /// </summary>
        public static List<Wall> GetValidWallsForLocalWindow(IList<Wall> walls, Element window)
        {
            return GetValidWalls(walls, window, Transform.Identity);
        }

        /// <summary>
        /// As GetValidWallsForLocalWindow, for a window of a linked model placed by the link instance.
        /// </summary>
        public static List<Wall> GetValidWallsForLinkedWindow(IList<Wall> walls, Instance linkInstance, Element window)
        {
            return GetValidWalls(walls, window, linkInstance != null ? linkInstance.GetTransform() : Transform.Identity);
        }

        private static List<Wall> GetValidWalls(IList<Wall> walls, Element window, Transform transform)
        {
            List<Wall> result = new List<Wall>();
            FamilyInstance instance = window as FamilyInstance;
            if (walls == null || instance == null)
                return result;
            XYZ point = transform.OfPoint(LocationUtils.GetLocationPointPoint(window));
            XYZ facing = transform.OfVector(instance.FacingOrientation);
            foreach (Wall wall in walls)
            {
                if (!IsWallValid(wall))
                    continue;
                Curve curve = ((LocationCurve)wall.Location).Curve;
                XYZ direction = (curve.GetEndPoint(1) - curve.GetEndPoint(0)).Normalize();
                if (Math.Abs(direction.DotProduct(facing)) > 0.01)
                    continue;
                XYZ flat = new XYZ(point.X, point.Y, curve.GetEndPoint(0).Z);
                IntersectionResult projection = curve.Project(flat);
                if (projection == null || projection.XYZPoint == null)
                    continue;
                if (projection.XYZPoint.DistanceTo(flat) > wall.Width / 2 + 1)
                    continue;
                result.Add(wall);
            }
            return result;
        }

        /// <summary>
        /// True when one of the openings has the window's size (any host, any place).
        /// </summary>
        public static bool CheckIfExistsGoodOpening(Element window, List<Element> openings)
        {
            double w = 0, h = 0;
            GetDimensions(window, ref w, ref h, window.Document);
            foreach (Element opening in openings)
            {
                if (opening == null)
                    continue;
                double ow = -1, oh = -1;
                GetDimensions(opening, ref ow, ref oh, window.Document);
                if (DoubleUtilities.IsDoublesEqual(w, ow) && DoubleUtilities.IsDoublesEqual(h, oh))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// True when one of the openings is hosted by the wall, sits at the window's place on the wall (its point
        /// within the window's width of the window's point projected on the wall line) and has the window's size.
        /// </summary>
        public static bool CheckIfExistsGoodOpening(Element window, Wall wall, IList<Element> openings)
        {
            if (window == null || wall == null || openings == null)
                return false;
            Transform transform = Transform.Identity;
            if (window.Document != wall.Document)
            {
                Instance linkInstance = DocumentInfo.GetDocumentInstance(wall.Document, window.Document);
                if (linkInstance != null)
                    transform = linkInstance.GetTransform();
            }
            XYZ point = transform.OfPoint(LocationUtils.GetLocationPointPoint(window));
            double w = 0, h = 0;
            GetDimensions(window, ref w, ref h, wall.Document);
            double halfWidth = MyUnit.CovertToAPI(w, wall.Document, UnitType.UT_Length) / 2;
            List<Element> onWall = new List<Element>();
            foreach (Element opening in openings)
            {
                FamilyInstance instance = opening as FamilyInstance;
                if (instance == null || instance.Host == null || instance.Host.Id != wall.Id)
                    continue;
                XYZ openingPoint = LocationUtils.GetLocationPointPoint(opening);
                if (openingPoint == null || new XYZ(openingPoint.X - point.X, openingPoint.Y - point.Y, 0).GetLength() > halfWidth + Tolerance)
                    continue;
                onWall.Add(opening);
            }
            return onWall.Count > 0 && CheckIfExistsGoodOpening(window, onWall);
        }

        /// <summary>
        /// Turns the opening so that it faces as the wall does.
        /// </summary>
        public static void FlipFacingIfNeeded(FamilyInstance opening, Wall wall)
        {
            if (opening == null || wall == null)
                return;
            if (opening.FacingOrientation.DotProduct(wall.Orientation) < 0)
                opening.flipFacing();
        }
        #endregion
    }
}
