using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using NordeMex.DebugUtilities;
using NordeMex.ElementExtentions;
using NordeMex.ElementUtils;
using static NordeMex.ElementUtils.SelectionFilter;
using NordeMex.ElementUtils.StorageClasses;
using NordeMex.ElementUtils.GeometryUtils;
using NordeMex.Geometry;
using NordeMex.MepUtils;
using Tallenex.Gui.Forms;
using FenveRex.Extentions.BID;
using FenveRex.Extentions.Common.Serializations.RuleParameters;
using FenveRex.Extentions.Common.StorageClasses;
using FenveRex.Extentions.InsertElements.ByCategory;
using FenveRex.Extentions.InsertElements.ByCategory.RulesConfiguration;
using FenveRex.Extentions.InsertElements.InsertElements;
using FenveRex.Extentions.MEP.Common.Peristance;
using FenveRex.Extentions.Resources.ML;
using FenveRex.Extentions.Utilities;
using FenveRex.Extentions.IFC;
using HangersManagerStrings = FenveRex.Extentions.Resources.ML.HangersManager;

namespace FenveRex.Extentions.MEP.Common
{
    public class HangersManager
    {
        public static string Host_Category = "Host Category";
        public static string SubCategory = "Subcategory";
        public static string IntersectionMaxDistance_RuleParameterName = "IntersectionMaxDistance";
        public static string ConnectionDirection_RuleParameterName = "ConnectionDirection";
        public static string Connect2Category_RuleParameterName = "Connect2Category";
        public static string ConnectionType_RuleParameterName = "ConnectionType";
        public static readonly string ConnectionType_V_RuleParameterName = "V";
        public static readonly string ConnectionType_H_RuleParameterName = "H";

        public static string DistanceTo_ParameterName = "Distance To";
        public static string DistanceToWall_ParameterName = "Distance to Wall";
        public static string DistanceToDeck_ParameterName = "Distance to Deck";
        public static string DeckSlope_ParameterName = "Deck Slope";
        public static string Angle_ParameterName = "Angle";
        public static string ConnectionRotated_ParameterName = "Connection Rotated";
        public static string FamilyRotated_ParameterName = "Family Rotated";
        public static string FlipWorkPlaneParameterName = "Flip Work Plane";

        private string _transactionName;
        private UIApplication _uiApp;
        private Document _document;
        private void RotateRound(Wall wall, Element mepCurve, List<FamilyInstance> hangers, XYZ pickedPoint)
        {
            Curve curve = mepCurve.GetLocationCurveCurveRecalculated();
            if (curve == null)
            {
                foreach (FamilyInstance hanger in hangers)
                {
                    ProceedHorizontal(hanger, wall);
                }
                
                _document.RegenerateDocument();
                return;
            }

            XYZ lcVector = curve.GetVectorOfCurve();
            if (XYZ.BasisZ.AngleTo(lcVector) < 0.5 * Math.PI)
            {
                lcVector = lcVector * -1;
            }

            XYZ wallOrientaton = wall.Orientation;
            XYZ controlPoint = null;
            ConnectorProfileType shape = GetShape(mepCurve);
            if ((shape != ConnectorProfileType.Round && shape != ConnectorProfileType.Rectangular) ||
                (shape == ConnectorProfileType.Rectangular && lcVector.IsVertical()))
            {
                return;
            }
            foreach (FamilyInstance fi in hangers)
            { 
                AddNewAttachment(fi, wall, "H");

                RotatedFamilyAndConnection rotatedFamiyAndConnection = new RotatedFamilyAndConnection(fi);

                SubTransaction subTransaction = SubTransactionUtilities.Start(_document);
                double angleOld = 2 * 3 * Math.PI;
                try
                {
                    int safet = 0;
                    while (true)
                    {
                        safet = safet + 1;
                        XYZ lp = fi.GetLocationPointPoint();
                        XYZ pointOnLocationLine = curve.GetPointProjected(lp);
                        if (controlPoint == null)
                        {
                            Line test = LineUtils.NewLineUnbound(lp, wallOrientaton);
                            List<Face> faces = null;
                            List<XYZ> intersections = test.GetIntersections(wall, out faces);
                            XYZ nearestPoint = intersections.Select(item => new { item, dist = lp.DistanceTo(item) })
                                .OrderBy(a => a.dist).Select(a => a.item)
                                .FirstOrDefault();
                            controlPoint = lp.GetVector(nearestPoint);
                        }

                        if (!lcVector.IsVertical())
                        {
                            if (ProceedHorizontal(fi, wall))
                            {
                                SubTransactionUtilities.Commit(subTransaction);
                            }
                            else
                            {
                                SubTransactionUtilities.RollBack(subTransaction);
                            }

                            break;
                        }

                        XYZ connectionOrientationI = rotatedFamiyAndConnection.GetConnectionOrientation();
                        if (connectionOrientationI == null)
                        {
                            SubTransactionUtilities.RollBack(subTransaction);
                            break;
                        }

                        double angle1 = controlPoint.AngleOnPlaneTo(connectionOrientationI,
                            lcVector);
                        if (shape == ConnectorProfileType.Round && 
                            Math.Abs(Math.PI - angle1) < 0.0001 && 
                            safet <= 20)
                        {
                            angle1 = 0.5 * Math.PI;
                        }

                        if (Math.Abs(angleOld - angle1) < 0.0001)
                        {
                            SetDistanceTo(wall, wallOrientaton, fi, pointOnLocationLine);
                            _document.RegenerateDocument();
                            SubTransactionUtilities.Commit(subTransaction);
                            break;
                        }

                        angleOld = angle1;
                        XYZ point = null;
                        switch (shape)
                        {
                            case ConnectorProfileType.Round:

                                point = lp.GetPointRotated(pointOnLocationLine, XYZ.BasisZ, angle1);
                                break;
                            case ConnectorProfileType.Rectangular:

                                ChangeMode cm = ChangeMode.First;
                                FamilyInstance newfi = MoveHanger(mepCurve, wall, fi, pointOnLocationLine,
                                    lcVector, pickedPoint, ref cm);
                                if (newfi != null)
                                {
                                    SetWidthHeigth(mepCurve, pointOnLocationLine, newfi);
                                    _document.RegenerateDocument();
                                    if (cm == ChangeMode.NewInstance)
                                    {
                                        cm = ChangeMode.Second;
                                        newfi = MoveHanger(mepCurve, wall, newfi, pointOnLocationLine,
                                            lcVector, pickedPoint, ref cm);
                                    }

                                    SubTransactionUtilities.Commit(subTransaction);
                                }
                                else
                                {
                                    SubTransactionUtilities.RollBack(subTransaction);
                                }

                                break;
                        }

                        if (shape == ConnectorProfileType.Rectangular)
                        {
                            break;
                        }

                        XYZ translation1 = point - lp;
                        fi.MoveElement(translation1);
                    }
                }
                catch
                {
                    SubTransactionUtilities.RollBack(subTransaction);
                }
            }
        }

        public static ConnectorProfileType GetShape(Element mepCurve)
        {
            ConnectorProfileType shape = ConnectorProfileType.Invalid;
            if (mepCurve is MEPCurve)
            {
                shape = ConnectorUtils.GetShape(mepCurve as MEPCurve);
            }
            else if (mepCurve.IsMepInstance())
            {
                shape = ConnectorUtils.GetShape(mepCurve as FamilyInstance);
            }
            else
            {
                BuiltInCategory bic = (BuiltInCategory)mepCurve.Category.Id.IntegerValue;
                InsertElementData ied = IfcGeometry.GetInsertElementData(mepCurve, bic, false);
                if (ied != null)
                {
                    shape = IfcGeometry.GetConnectorProfileTypeByIFCShape(ied.Shape);
                }
            }

            return shape;
        }
        private BuiltInCategory catStructConnections = BuiltInCategory.OST_StructConnections;

        public HangersManager(UIApplication uiApp, string transactionName)
        {
            _transactionName = transactionName;
            _uiApp = uiApp;
            _document = _uiApp.ActiveUIDocument.Document;
        }

        public Result ProceedBatch(List<Element> els)
        {
            try
            {
                Wall wall = null;
                List<MEPCurve> mepCurves = new List<MEPCurve>();
                List<Element> intModels = new List<Element>();
                List<FamilyInstance> mepHangers = new List<FamilyInstance>();
                List<FamilyInstance> modelHangers = new List<FamilyInstance>();

                bool wallFoundFirst = false;
                foreach (Element e in els)
                {
                    if (e is Wall curW && !wallFoundFirst)
                    {
                        if (wall == null) wall = curW;
                        else
                        {
                            wall = null;
                            wallFoundFirst = true;
                        }
                    }

                    if (e is MEPCurve mepCurve)
                    {
                        mepCurves.Add(mepCurve);
                    }

                    if (e is FamilyInstance fi)
                    {
                        if (fi.Category.Id.IntegerValue == (int)BuiltInCategory.OST_GenericModel)
                        {
                            intModels.Add(fi);
                        }
                        else
                        {
                            Element host = fi.GetHost();
                            if (host != null)
                            {
                                if (host is MEPCurve)
                                {
                                    mepHangers.Add(fi);
                                }
                                else if (host.Category.Id.IntegerValue == (int)BuiltInCategory.OST_GenericModel)
                                {
                                    modelHangers.Add(fi);
                                }
                            }
                            else
                            {
                                mepHangers.Add(fi);
                            }
                        }
                    }
                }

                if (mepCurves.Count == 0)
                {
                    GetMepCurves(ref mepCurves, mepHangers);
                }

                if (mepHangers.Count == 0)
                {
                    foreach (MEPCurve mepCurve in mepCurves)
                    {
                        GetHangers(ref mepHangers, mepCurve);
                    }
                }

                ISelectionFilter selFilter = new NordeMex.ElementUtils.SelectionFilter.ElementCategoryFilter(
                    new BuiltInCategory[] { BuiltInCategory.OST_Walls }, false);

                string mess = ML.GetString(HangersManagerStrings.messageSelectWall) + ". " + ML.GetString(HangersManagerStrings.messageESC2Finish) + ".";
                XYZ point = null;
                Element element = _uiApp.ActiveUIDocument.PromptUserToSelectInModel(
                  ObjectType.Element, selFilter, mess, out point);

                if (element==null)
                {
                    return Result.Succeeded;
                }
                wall = element as Wall;
                if (wall == null)
                {
                    return Result.Cancelled;
                }

                ProgressUtilities.ShowByCode("messgeUpdatingProject");

                int curveCount = mepCurves.Count;
                string curveCountText = curveCount.ToString();
                int i = 0;
                Progress.ProgressInit(curveCount);
                if ((mepCurves == null || mepCurves.Count <= 0))
                {
                    foreach (Element model in intModels)
                    {
                        List<FamilyInstance> modelfis = new List<FamilyInstance>();
                        GetHangers(ref modelfis, model);
                        RotateRound(wall, model, modelfis, point);
                    }

                    foreach (FamilyInstance mepHanger in modelHangers)
                    {
                        Element model = mepHanger.GetHost();
                        RotateRound(wall, model, new List<FamilyInstance> {mepHanger}, point);
                    }
                }

                foreach (MEPCurve mepCurve in mepCurves)
                {
                    i = i + 1;
                    Progress.ProgressNext();
                    Progress.SetComment(i.ToString() + " / " + curveCountText);
                    string uid = mepCurve.UniqueId;
                    List<FamilyInstance> fis = mepHangers.Select(item => new {item, host = item.GetHost()})
                        .Select(a => new {a, id = a.host==null ? "" : a.host.UniqueId})
                        .Where(aa => aa.id == uid).Select(b => b.a.item).ToList();
                    RotateRound(wall, mepCurve, fis, point);
                }

                Progress.SetComment("");
                Progress.ProgressMargue();
            }
            catch { }

            return Result.Succeeded;
        }
        void SetDistanceTo(Element wall, XYZ vector, FamilyInstance hanger, XYZ pointOnLocationLine)
        {
            try
            {
                _document.RegenerateDocument();
                Line l = LineUtils.NewLineUnbound(pointOnLocationLine, vector);
                List<Face> faces = null;
                List<XYZ> intersections = l.GetIntersections(wall, out faces);
                XYZ npoint = intersections.Select(item => new { item, dist = pointOnLocationLine.DistanceTo(item) })
                    .OrderBy(a => a.dist).Select(a => a.item)
                    .FirstOrDefault();
                if (npoint != null)
                {
                    double dist = pointOnLocationLine.DistanceTo(npoint);
                    hanger.SetParameterValue(DistanceToWall_ParameterName,
                        dist);
                }
            }
            catch { }

            _document.RegenerateDocument();
        }

        private FamilyInstance MoveHanger(Element mepCurve, 
            Wall wall, 
            FamilyInstance familyInstance,
            XYZ pointOnLocationLine, 
            XYZ lcVector,
            XYZ pickedPoint,
            ref ChangeMode changeMode)
        {
            try
            {
                XYZ lp = familyInstance.GetLocationPointPoint();
                List<Face> faces = mepCurve.GetFacesAll();

                double z = pointOnLocationLine.Z;
                Curve lc = mepCurve.GetLocationCurveCurveRecalculated();

                var planarFacesV = faces.Select(face => new { face, pFace = face as PlanarFace })
                    .Select(a => new { a, lines = NordeMex.Geometry.FaceUtils.GetLinesTessellated(_document.Application, a.face) })
                    .SelectMany(a => a.lines, (a, lin) => new { a, lin })
                    .Select(a => new { a, coll = a.lin.IsCollinearCurves(lc) })
                    .Select(a => new { a, len = Math.Round(a.a.lin.Length, 5) })
                    .Select(a => new { a, vectCol = a.a.a.a.a.pFace == null || lcVector.IsCollinearVectors(a.a.a.a.a.pFace.Normal, 0.001) })
                    .Select(a => new { a, faceNormal = a.a.a.a.a.a.pFace == null ? null : a.a.a.a.a.a.pFace.Normal })
                    .OrderBy(a => a.a.a.len)
                    .Where(item => !item.a.a.a.coll && item.a.a.a.a.a.a.pFace != null && !item.a.vectCol)
                    .Select(item => new 
                    { 
                        leng = item.a.a.len
                        , vectLen = item.a.a.a.a.lin.Length
                        , lin = item.a.a.a.a.lin
                        , face = item.a.a.a.a.a.a.face
                        , p0 = NordeMex.Geometry.CurveUtils.GetEndPoint(item.a.a.a.a.lin, 0)
                        , p1 = NordeMex.Geometry.CurveUtils.GetEndPoint(item.a.a.a.a.lin, 1)
                        , faceNormal = item.faceNormal
                    })
                    .ToList();

                PlanarFace hostFace = NordeMex.Geometry.GeometryObjectUtils.GetGeometryObjectFromFamilyInstanceHostFace(familyInstance) as PlanarFace;
                if (hostFace == null)
                {
                    return null;
                }

                XYZ faceVector = hostFace.Normal;
                Dictionary<Line, PlanarFace> testLins = new Dictionary<Line, PlanarFace>();
                foreach (var lin in planarFacesV)
                {
                    XYZ p0_z = new XYZ(lin.p0.X, lin.p0.Y, z);
                    XYZ p1_z = new XYZ(lin.p1.X, lin.p1.Y, z);
                    XYZ pMiddle = p0_z.GetMiddlePoint(p1_z);
                    XYZ vector = lin.p0.GetVector(lin.p1);
                    Line test = LineUtils.NewLineUnbound(pMiddle, vector);
                    XYZ point1 = test.GetPointProjected(p0_z);
                    XYZ point0 = test.GetPointProjected(p1_z);
                    Line ll = LineUtils.NewLineBound(point1, point0);
                    bool newLine = false;
                    foreach (KeyValuePair<Line, PlanarFace> lin0 in testLins)
                    {
                        if (ll.IsOnCurve(lin0.Key))
                        {
                            newLine = true;
                            break;
                        }
                    }

                    if (!newLine)
                    {
                        if (lin.face is PlanarFace pface)
                        {
                            testLins.Add(ll, pface);
                        }
                    }
                }

                var pointsData = testLins.Select(item => new { item, normal = item.Value.Normal })
                    .Select(a => new { a, lin = LineUtils.NewLineUnbound(pointOnLocationLine, a.normal) })
                    .Select(a => new { a, pointsInt = a.lin.GetIntersections(a.a.item.Value) })
                    .Select(a => new { a, mp = a.pointsInt != null && a.pointsInt.Count == 1 ? a.pointsInt[0] : null })
                    .Select(a => new { a, dist = a.mp != null ? lp.DistanceTo(a.mp) : -100 })
                    .Where(a => a.a.mp != null && a.dist > -0.001)
                    .OrderBy(a => a.dist)
                    .Select(a => new { dist = a.dist, normal = a.a.a.a.a.normal, mp = a.a.mp, item = a.a.a.a.a.item })
                    .ToList();

                XYZ movePoint = pointsData.First().mp;
                if (lp.DistanceTo(movePoint) > 0.01)
                {
                    var sameDirection = pointsData.Select(item => new { item, angleq = faceVector.AngleTo(item.normal) })
                        .Where(a => a.angleq < 0.001)
                        .Select(a => new { angleq = a.angleq, item = a.item })
                        .ToList();
                    if (sameDirection.Count != 0)
                    {
                        movePoint = sameDirection[0].item.mp;
                    }

                    familyInstance.MoveElement(movePoint - lp);
                    _document.RegenerateDocument();
                    lp = familyInstance.GetLocationPointPoint();
                }

                Dictionary<XYZ, PlanarFace> faceNormals = new Dictionary<XYZ, PlanarFace>();
                foreach (KeyValuePair<Line, PlanarFace> testLin in testLins)
                {
                    bool found = false;
                    foreach (KeyValuePair<XYZ, PlanarFace> faceNormal in faceNormals)
                    {
                        if (testLin.Value.Normal.IsCollinearVectors(faceNormal.Key, 0.001))
                        {
                            found = true;
                            break;
                        }
                    }

                    if (!found)
                    {
                        faceNormals.Add(testLin.Value.Normal, testLin.Value);
                    }
                }

                if (faceNormals.Count != 2)
                {
                    return null;
                }

                Line line0 = LineUtils.NewLineUnbound(pointOnLocationLine, faceNormals.ElementAt(0).Value.Normal);
                Line line1 = LineUtils.NewLineUnbound(pointOnLocationLine, faceNormals.ElementAt(1).Value.Normal);
                List<PointAndFace> points0 = PointAndFace.GetIntersections(line0, wall);
                List<PointAndFace> points1 = PointAndFace.GetIntersections(line1, wall);
                List<PointAndFace> nearestPoints = new List<PointAndFace>();
                AddNearest(ref nearestPoints, points0, pointOnLocationLine);
                AddNearest(ref nearestPoints, points1, pointOnLocationLine);

                PointAndFace nearest = nearestPoints
                    .OrderBy(item => pickedPoint.DistanceTo(item.Point))
                    .FirstOrDefault();
                
                if (nearest != null)
                {
                    XYZ vector = pointOnLocationLine.GetVector(nearest.Point);
                    double dist = pointOnLocationLine.DistanceTo(nearest.Point);
                    double angle = vector.AngleOnPlaneTo(familyInstance.FacingOrientation, lcVector);
                    if (angle.IsAngle0())
                    {
                        SetDistance2WallData(wall, familyInstance, mepCurve, dist);
                        return familyInstance;
                    }

                    if (Math.Abs(0.5 * Math.PI - angle) < 0.001 || Math.Abs(Math.PI - angle) < 0.001 ||
                        Math.Abs(1.5 * Math.PI - angle) < 0.001)
                    {
                        XYZ rotatedPoint0 = lp.GetPointRotated(pointOnLocationLine, lcVector, angle);
                        XYZ vectorl = pointOnLocationLine.GetVector(rotatedPoint0);
                        Line l = LineUtils.NewLineBound(pointOnLocationLine, vectorl * 3000);

                        List<Face> intFaces = null;
                        List<XYZ> intersections = l.GetIntersections(mepCurve, out intFaces);
                        
                        if (intersections.Count == 1 && intFaces.Count == 1)
                        {
                            FamilyInstance fi = _document.Create.NewFamilyInstance(intFaces[0],
                                intersections[0],
                                new XYZ(),
                                familyInstance.Symbol
                                );

                            _document.RegenerateDocument();
                            familyInstance.CopyAllInstanceParameters(fi);
                            familyInstance.DeleteElement();
                            _document.RegenerateDocument();
                            SetDistance2WallData(wall, fi, mepCurve, dist);
                            changeMode = ChangeMode.NewInstance; 
                            return fi;
                        }
                    }
                }

            }
            catch(Exception ee)
            {
                DebugUtils.WriteLine(" MoveHanger(MEPCurve mepCurve, Wall wall, FamilyInstance familyInstance  ", ee);
            }
            return null;
        }

        private void SetDistance2WallData(Wall wall, FamilyInstance familyInstance, Element mepCurve, double dist2Wall)
        {
            _document.RegenerateDocument();
            familyInstance.SetParameterValue(DistanceTo_ParameterName, dist2Wall);
            XYZ wallOrientaton = wall.Orientation;
            if (0.5 * Math.PI - familyInstance.FacingOrientation.AngleTo(wallOrientaton) < 0.001)
            {
                wallOrientaton = wall.Orientation * -1;
            }
            Curve curve = mepCurve.GetLocationCurveCurve();
            XYZ lcVector = curve.GetVectorOfCurve() * -1;
            double angle = familyInstance.FacingOrientation.AngleOnPlaneTo(wallOrientaton, lcVector);
            familyInstance.SetParameterValue(Angle_ParameterName, angle);
            _document.RegenerateDocument();
        }

        private void AddNearest(ref List<PointAndFace> nearest, List<PointAndFace> pointsData, XYZ point)
        {
            try
            {
                PointAndFace pointAndFace = pointsData
                    .OrderBy(item => point.DistanceTo(item.Point))
                    .FirstOrDefault();
                if (pointAndFace != null)
                {
                    nearest.Add(pointAndFace);
                }
            }
            catch (Exception err)
            {
                DebugUtils.WriteLine(" AddNearest(ref List<PointAndFace> nearest, List<PointAndFace> pointsData, XYZ point)  ", err);
            }
        }

        private void SetWidthHeigth(Element mepCurve, XYZ pointOnLocationLine, FamilyInstance fi)
        {
            string wParamName = LabelUtils.GetLabelFor((BuiltInParameter)(-1114102));
            string hParamName = LabelUtils.GetLabelFor((BuiltInParameter)(-1114101));

            List<Face> faces = mepCurve.GetFacesAll();
            Curve lc = mepCurve.GetLocationCurveCurveRecalculated();
            var planarFacesV = faces.Select(face => new { face, lines = NordeMex.Geometry.FaceUtils.GetLinesTessellated(_document.Application, face) })
                .SelectMany(a => a.lines, (a, lin) => new { a, lin })
                .Select(a => new { a, coll = a.lin.IsCollinearCurves(lc) })
                .Select(a => new { a, leng = Math.Round(a.a.lin.Length, 5) })
                .OrderBy(a => a.leng)
                .Where(a => !a.a.coll)
                .Select(item => new
                {
                    leng = item.leng
                    ,vectLen = item.a.a.lin.Length
                    ,lin = item.a.a.lin
                    ,face = item.a.a.a.face
                })
                .ToList();
            
            List<double> leng2show = planarFacesV.Select(item=>item.leng).Distinct().ToList();
            if (leng2show.Count == 1)
            {
                double ld = mepCurve.GetParameterValueAsDoubleNotNullable((BuiltInParameter) (-1114102));
                fi.SetParameterValue(wParamName, ld);
                fi.SetParameterValue(hParamName, ld);
            }
            else if (leng2show.Count == 2)
            {
                try
                {
                    Line facingLine = LineUtils.NewLineBound(pointOnLocationLine, fi.FacingOrientation * 3000);
                    double curveWidth =  mepCurve.GetParameterValueAsDoubleNotNullable((BuiltInParameter) (-1114102));
                    double curveHeight =  mepCurve.GetParameterValueAsDoubleNotNullable((BuiltInParameter) (-1114101));
                    var crossedFaces = planarFacesV
                        .Select(item => new {item, points1 = facingLine.GetIntersections(item.face)})
                        .Where(a => a.points1 != null && a.points1.Count > 0)
                        .Select(a => new {len = a.item.leng, a})
                        .ToList();
                    
                    if (Math.Abs(crossedFaces.First().len - curveWidth) <0.001)
                    {
                        fi.SetParameterValue(wParamName, curveHeight);
                        fi.SetParameterValue(hParamName, curveWidth);
                    }
                    else
                    {
                        fi.SetParameterValue(wParamName, curveWidth);
                        fi.SetParameterValue(hParamName, curveHeight);
                    }
                }
                catch { }
            }
        }

        private void GetMepCurves(ref List<MEPCurve> mepCurves, List<FamilyInstance> fis)
        {
            try
            {
                if (mepCurves == null)
                {
                    mepCurves = new List<MEPCurve>();
                }

                List<string> listIds = fis.Select(item => new {item, host = item.GetHost()})
                    .Select(a => new {a, id = a.host == null ? null : a.host.UniqueId}).Where(a => a.id != null)
                    .Select(a => a.id).Distinct().ToList();

                foreach (string s in listIds)
                {
                    MEPCurve c = CollectorUtils.GetElement(_document, s) as MEPCurve;
                    if (c != null)
                    {
                        mepCurves.Add(c);
                    }
                }

            }
            catch (Exception err)
            {
                DebugUtils.WriteLine(" GetMepCurves(ref List<MEPCurve> mepCurves, List<FamilyInstance> fis)  ", err);
            }
        }

        public static void GetHangers(ref List<FamilyInstance> hangers, Element host)
        {
            try
            {
                if (hangers == null)
                {
                    hangers = new List<FamilyInstance>();
                }

                FilteredElementCollector fec = host.GetFilteredElementCollectorByBoundingBoxXYZ();
                fec.OfCategory(BuiltInCategory.OST_StructConnections);
                string id = host.UniqueId;
                foreach (Element selement in fec)
                {
                    FamilyInstance fi = selement as FamilyInstance;
                    if (fi != null && fi.Host != null
                                   && fi.Host.UniqueId == id
                                   && !hangers.Cast<Element>().ToList().ContainsElementByUniqueId(selement))
                    {
                        hangers.Add(fi);
                    }
                }
            }
            catch (Exception err)
            {
                DebugUtils.WriteLine(" GetHangers(ref List<FamilyInstance> hangers, MEPCurve mepCurve)  ", err);
            }
        }

        public Result AttachHangersVertically(UIDocument uiDoc)
        {
            try
            {
                List<FamilyInstance> hangers = GetSelectedHangers(uiDoc);
                if (hangers != null && hangers.Count > 0)
                {
                    List<BuiltInCategory> bics = PickCategories(uiDoc);
                    HangerAttachesToFilter hatFilter = new HangerAttachesToFilter();
                    foreach (FamilyInstance fi in hangers)
                    {
                        Element e = fi.GetHost();
                        if (e != null)
                        {
                            AttachHanger(fi, bics, e);
                        }
                    }
                }
            }
            catch { }

            return Result.Succeeded;
        }
        
        private static List<BuiltInCategory> PickCategories(UIDocument uiDoc)
        {
            List<BuiltInCategory> bics = new List<BuiltInCategory>();
            List<Category> categories = new List<Category>();
            HashSet<int> allowedCats = new HashSet<int>();
            HangerAttachesToFilter._allowedCategories.ToList().ForEach(x => { allowedCats.Add((int)x); });
            Dictionary<String, Category> allowedCat2Show = new Dictionary<string, Category>();
            foreach (BuiltInCategory bic in HangerAttachesToFilter._allowedCategories)
            {
                Category cat = uiDoc.Document.Settings.Categories.get_Item(bic);
                if (cat != null)
                {
                    allowedCat2Show.Add(cat.Name, cat);
                }
            }
            ModifyElementsCategories mecs = new ModifyElementsCategories(uiDoc.Document);
            mecs.multiSelect = true;
            if (mecs.PropmtToSelectCategory(allowedCat2Show))
            {
                categories = mecs.selectedCategories;
                if (categories != null && categories.Count > 0)
                {
                    foreach (Category category in categories)
                    {
                        if (category != null)
                        {
                            bics.Add((BuiltInCategory) category.Id.IntegerValue);
                        }
                    }
                }
            }

            return bics;
        }
        public void AttachHanger(
            FamilyInstance hanger, 
            List<BuiltInCategory> bics, 
            Element relatedElement, 
            string connectionType = "V")
        {
            try
            {
                List<PointAndElement> pointsData = GetIntersectionsWithCategory(hanger, bics, connectionType);
                AttachHanger(hanger, relatedElement, connectionType, pointsData);
            }
            catch { }
        }
        
        public void AttachHanger(
            FamilyInstance hanger,
            Element relatedElement, 
            string connectionType, List<PointAndElement> foundPoints, 
            bool update = false)
        {
            Curve oCurve = relatedElement.GetLocationCurveCurveRecalculated();
            XYZ lp = hanger.GetLocationPointPoint();

            bool hangerIsOnTopFace = IsHangerOnTopFace(oCurve, lp);
            
            if (update)
            {
                ElementInserRules.CopyParametersFromConnectsToInsertedElement(relatedElement, hanger,
                    (BuiltInParameterGroup) (-5000165));
            }

            ElementInserRules.CopySlopeFromHost(hanger, relatedElement, oCurve);
            
            if (foundPoints.Count != 0)
            {
                if (connectionType == ConnectionType_V_RuleParameterName)
                {
                    foundPoints = foundPoints
                        .FindAll(x => IsIntersectionDirectionValid(oCurve,
                        lp, x.Point, hangerIsOnTopFace));
                }

                PointAndElement peNearest = PointAndElement.GetNearestPoint(lp, foundPoints);
                ElementInserRules.CopyParametersFromConnectsToInsertedElement(peNearest.Element, hanger,
                    (BuiltInParameterGroup) (-5000112));
#if !Revit2023
                ElementInserRules.CutConnected(peNearest.Element, hanger);
#endif
                SetDistanceTo(hanger, connectionType, oCurve, peNearest);
                AddNewAttachment(hanger, peNearest, connectionType);
                if (connectionType == ConnectionType_H_RuleParameterName)
                {
                    ProceedHorizontal(hanger, peNearest.Element);
                }

                SetDeckSlope(hanger, connectionType, peNearest);
            }
        }

        private static void SetDeckSlope(FamilyInstance hanger, string connectionType, PointAndElement peNearest)
        {
            Parameter parDeckSlope = hanger.GetParameter(DeckSlope_ParameterName);
            try
            {
                if (parDeckSlope != null && connectionType != ConnectionType_H_RuleParameterName)
                {
                    RotatedFamilyAndConnection rfac = new RotatedFamilyAndConnection(hanger);
                    if (peNearest.AdditionalData is PlanarFace)
                    {
                        XYZ normal = peNearest.AdditionalDataNormal;
                        if (!XYZ.BasisZ.IsCollinearVectors(normal, 0.001))
                        {
                            double angle = XYZ.BasisZ.AngleOnPlaneTo(normal, rfac.GetConnectionOrientation().Negate()
                                .CrossProduct(XYZ.BasisZ));
                            if (Math.Abs(2 * Math.PI - angle) < 0.5 * Math.PI)
                            {
                                angle = angle - 2 * Math.PI;
                            }

                            parDeckSlope.Set(angle);
                        }
                        else
                        {
                            parDeckSlope.Set(0);
                        }
                    }
                    else if (peNearest.AdditionalData is Plane)
                    {
                        XYZ normal = peNearest.AdditionalDataNormal;
                        if (normal.Z < 0.001)
                        {
                            normal *= -1;
                        }

                        if (!XYZ.BasisZ.IsCollinearVectors(normal, 0.001))
                        {
                            double angle = XYZ.BasisZ.AngleOnPlaneTo(normal, rfac.GetConnectionOrientation().Negate()
                                .CrossProduct(XYZ.BasisZ));
                            if (Math.Abs(2 * Math.PI - angle) < 0.5 * Math.PI)
                            {
                                angle = angle - 2 * Math.PI;
                            }

                            parDeckSlope.Set(angle);
                        }
                        else
                        {
                            parDeckSlope.Set(0);
                        }
                    }
                    else
                    {
                        parDeckSlope.Set(0);
                    }
                }
            }
            catch { }
        }
        private static void SetDistanceTo(FamilyInstance hanger, string connectionType, Curve oCurve, PointAndElement peNearest)
        {
            try
            {
                Parameter parDistanceTo = GetDistanceToParameter(hanger, connectionType);
                if (parDistanceTo != null)
                {
                    XYZ pto = oCurve.GetPointProjected(peNearest.Point);
                    double dist = pto.DistanceTo(peNearest.Point);
                    parDistanceTo.Set(dist);
                }
            }
            catch { }
        }

        public static void AddRule(FamilyInstance hanger, Element host, RulesConfigurationItem rci, string ruleInstanceGUID)
        {
            try
            {
                InsertedElementInfo info = InsertedElementInfo.GetPersistedOrNew(hanger, ruleInstanceGUID);
                info.Rule = rci;
                info.HostInfo = new InsertedElementHostInfo(host);
                info.PersistOn(hanger);
            }
            catch { }
        }

        public static void AddNewAttachment(FamilyInstance hanger, PointAndElement peNearest, string connectionType)
        {
            try
            {
                AddNewAttachment(hanger, peNearest.Element, connectionType);
            }
            catch { }
        }
        public static void AddNewAttachment(FamilyInstance hanger, Element connectTo, string connectionType)
        {
            try
            {
                InsertedElementInfo info = InsertedElementInfo.GetPersistedOrNew(hanger, "-1");
                info.NewAttachment(hanger, connectTo, connectionType);
                info.PersistOn(hanger);
            }
            catch { }
        }

        private static bool IsIntersectionDirectionValid(Curve oCurve, XYZ lp, XYZ pp, bool hangerIsOnTopFace)
        {
            bool ret = false;
            if (hangerIsOnTopFace && pp.Z > lp.Z)
            {
                ret = true;
            }
            else if (!hangerIsOnTopFace && pp.Z < lp.Z)
            {
                ret = true;
            }
            else
            {
                ret = false;
            }
            
            return ret;
        }
        private static bool IsHangerOnTopFace(Curve oCurve, XYZ lp)
        {
            bool ret = false;
            
            XYZ pp = oCurve.GetPointProjected(lp);
            if (lp.Z > pp.Z)
            {
                ret = true;
            }

            return ret;
        }
        private static Parameter GetDistanceToParameter(FamilyInstance hanger, string connectionType)
        {
            if (connectionType == ConnectionType_H_RuleParameterName)
            {
                return hanger.GetParameter(DistanceToWall_ParameterName);
            }

            return hanger.GetParameter(DistanceToDeck_ParameterName);
        }

        public List<PointAndElement> GetIntersection(
            FamilyInstance hanger, 
            AttachedToInfo ati, 
            Curve oCurve,
            out Element attachTo)
        {
            attachTo = null;
            List<PointAndElement> pointsData = new List<PointAndElement>();
            try
            {
                XYZ direction = XYZ.BasisZ;
                if (ati.ConnectionType == ConnectionType_H_RuleParameterName)
                {
                    XYZ curveVector = NordeMex.Geometry.VectorUtils.GetVectorOfCurveByXY(oCurve);
                    direction = NordeMex.Geometry.VectorUtils.GetCrossProduct(curveVector, XYZ.BasisZ);
                }
                
                XYZ originInMainDoc = NordeMex.Geometry.LocationUtils.GetLocationPointPoint(hanger);

                DocumentContainer dc = new DocumentContainer(_uiApp, true);
                foreach (DocumentInfo di in dc.AllDocumentsInfo)
                {
                    Element docElement = NordeMex.ElementUtils.CollectorUtils.GetElement(di.document, ati.UID);
                    if (docElement != null)
                    {
                        attachTo = docElement;
                        if (attachTo is Wall)
                        {
                            direction = di.OfVectorInMainDocument((attachTo as Wall).Orientation);
                        }

                        XYZ origin = di.OfPointInInstance(originInMainDoc);
                        XYZ ConnectionOrientationAtInstance = di.OfVectorInInstance(direction);
                        List<PointAndElement> foundPoints = new List<PointAndElement>();
                        Line line = LineUtils.NewLineUnbound(origin, ConnectionOrientationAtInstance);
                        PointAndElement.FindIntersectionsMethod(line, attachTo, ref foundPoints, true);
                        if (foundPoints.Count == 0)
                        {
                            PointAndElement.FindIntersectionsMethod(line, attachTo, ref foundPoints, false);
                        }

                        if (attachTo is ReferencePlane rp)
                        {
                            line = LineUtils.NewLineBound(origin + ConnectionOrientationAtInstance * -1000,
                                origin + ConnectionOrientationAtInstance * 1000);
                            XYZ pointOnRP = rp.Plane.LinePlaneIntersection(line);
                            if (pointOnRP != null)
                            {
                                foundPoints.Add(new PointAndElement(pointOnRP, rp, rp.Plane));
                            }
                        }

                        foreach (PointAndElement foundPoint in foundPoints)
                        {
                            XYZ pointOnLine = line.GetPointProjectedPerpendicular(foundPoint.Point);
                            if (pointOnLine != null)
                            {
                                XYZ pinst2main = di.OfPointInMainDocument(foundPoint.Point);
                                pointsData.Add(new PointAndElement(pinst2main, foundPoint.Element, foundPoint.AdditionalData));
                            }
                        }
                    }
                }
            }
            catch{}

            return pointsData;
        }

        private List<PointAndElement> GetIntersectionsWithCategory(FamilyInstance hanger, 
            List<BuiltInCategory> bics, string connectionType)
        {
            double dst = 100;
            List<PointAndElement> pointsData = new List<PointAndElement>();
            try
            {
                XYZ direction = XYZ.BasisZ;
                if (connectionType == ConnectionType_H_RuleParameterName)
                {
                    XYZ curveVector = NordeMex.Geometry.VectorUtils.GetVectorOfCurveByXY(NordeMex.Geometry.LocationUtils.GetLocationCurveCurve(hanger.GetHost()));
                    direction = NordeMex.Geometry.VectorUtils.GetCrossProduct(curveVector, XYZ.BasisZ);
                }
                
                XYZ originInMainDoc = NordeMex.Geometry.LocationUtils.GetLocationPointPoint(hanger);

                DocumentContainer dc = new DocumentContainer(_uiApp, true);
                foreach (BuiltInCategory bic in bics)
                {
                    foreach (DocumentInfo di in dc.AllDocumentsInfo)
                    {
                        XYZ origin = di.OfPointInInstance(originInMainDoc);
                        XYZ ConnectionOrientationAtInstance = di.OfVectorInInstance(direction);
                        
                        FilteredElementCollector fec =
                            di.document.GetFilteredElementCollectorByOutlinePointsVertical(origin + ConnectionOrientationAtInstance * -dst,
                                origin + ConnectionOrientationAtInstance * dst);
                        fec.OfCategory(bic);
                        if (bic == BuiltInCategory.OST_CLines)
                        {
                            fec = NordeMex.ElementUtils.FilteredElementCollectorUtils.GetFilteredElementCollectorByClass(di.document, typeof(ReferencePlane));
                        }
                        
                        foreach (Element element in fec)
                        {
                            List<Element> allSuperComponents = new List<Element>();
                            element.GetAllSuperComponents(ref allSuperComponents);
                            if (allSuperComponents.Any(x => x.UniqueId == hanger.UniqueId)) continue;

                            List<PointAndElement> foundPoints = new List<PointAndElement>();
                            Line line = LineUtils.NewLineUnbound(origin, ConnectionOrientationAtInstance);
                            PointAndElement.FindIntersectionsMethod(line, element, ref foundPoints, true);
                            if (element is ReferencePlane rp)
                            {
                                line = LineUtils.NewLineBound(origin + ConnectionOrientationAtInstance * -1000,
                                        origin + ConnectionOrientationAtInstance * 1000);
                                XYZ pointOnRP = rp.Plane.LinePlaneIntersection(line);
                                if (pointOnRP != null)
                                {
                                    foundPoints.Add(new PointAndElement(pointOnRP, rp, rp.Plane));
                                }
                            }
                            foreach (PointAndElement foundPoint in foundPoints)
                            {
                                XYZ pointOnLine = line.GetPointProjectedPerpendicular(foundPoint.Point);
                                if (pointOnLine != null)
                                {
                                    XYZ pinst2main = di.OfPointInMainDocument(foundPoint.Point);
                                    pointsData.Add(new PointAndElement(pinst2main, foundPoint.Element, foundPoint.AdditionalData));
                                }
                            }
                        }
                    }
                }
            }
            catch{}

            return pointsData;
        }

        public List<PointAndElement> GetIntersectionsByRule(FamilyInstance hanger, RulesConfigurationItem rule)
        {
            List<PointAndElement> pointsData = new List<PointAndElement>();
            try
            {
                RuleParameter rp = rule.RuleParameters.GetRuleParameter(ConnectionType_RuleParameterName);
                if (rp == null)
                {
                    return pointsData;
                }

                string connectionType = rp.ValueString;
                XYZ direction = XYZ.BasisZ;
                if (connectionType == ConnectionType_H_RuleParameterName)
                {
                    XYZ curveVector = NordeMex.Geometry.VectorUtils.GetVectorOfCurveByXY(NordeMex.Geometry.LocationUtils.GetLocationCurveCurve(hanger.GetHost()));
                    direction = NordeMex.Geometry.VectorUtils.GetCrossProduct(curveVector, XYZ.BasisZ);
                }

                double dst = GetMaxDistance(rule);
                string dstAxis = rule.RuleParameters.GetValueString(ConnectionDirection_RuleParameterName);
                if (dstAxis == "B" || dstAxis == "L")
                {
                    dst = dst * -1;
                }

                List<BuiltInCategory> attachToCategories = GetAttachToCategories(rule, connectionType);
                XYZ originInMainDoc = NordeMex.Geometry.LocationUtils.GetLocationPointPoint(hanger);

                DocumentContainer dc = new DocumentContainer(_uiApp, true);
                foreach (BuiltInCategory bic in attachToCategories)
                {
                    foreach (DocumentInfo di in dc.AllDocumentsInfo)
                    {
                        XYZ origin = di.OfPointInInstance(originInMainDoc);
                        XYZ ConnectionOrientationAtInstance = di.OfVectorInInstance(direction);
                        FilteredElementCollector fec = di.document.GetFilteredElementCollectorByOutlinePointsVertical(origin, origin + ConnectionOrientationAtInstance * dst);

                        Line line = LineUtils.NewLineUnbound(origin, ConnectionOrientationAtInstance);

                        Line line2check = LineUtils.NewLineBound(
                            origin, 
                            origin + ConnectionOrientationAtInstance * dst);
                        
                        if (dstAxis == "A" )
                        {
                            fec = di.document.GetFilteredElementCollectorByOutlinePointsVertical
                                (origin + ConnectionOrientationAtInstance * dst * -1, origin + ConnectionOrientationAtInstance * dst);
                            line2check = LineUtils.NewLineBound(
                                origin + ConnectionOrientationAtInstance * dst * -1,
                                origin + ConnectionOrientationAtInstance * dst);
                        }
                        

                        fec.OfCategory(bic);
                        if (bic == BuiltInCategory.OST_CLines)
                        {
                            fec = NordeMex.ElementUtils.FilteredElementCollectorUtils.GetFilteredElementCollectorByClass(di.document, typeof(ReferencePlane));
                        }
                        
                        foreach (Element element in fec)
                        {
                            List<Element> allSuperComponents = new List<Element>();
                            element.GetAllSuperComponents(ref allSuperComponents);
                            if (allSuperComponents.Any(x => x.UniqueId == hanger.UniqueId)) continue;

                            List<PointAndElement> foundPoints = new List<PointAndElement>();
                            PointAndElement.FindIntersectionsMethod(line, element, ref foundPoints, true);
                            if (foundPoints.Count == 0)
                            {
                                PointAndElement.FindIntersectionsMethod(line, element, ref foundPoints, false);
                            }

                            if (element is ReferencePlane referencePlane)
                            {
                                XYZ pointOnRP = referencePlane.Plane.LinePlaneIntersection(line2check);
                                if (pointOnRP != null)
                                {
                                    foundPoints.Add(new PointAndElement(pointOnRP, referencePlane, referencePlane.Plane));
                                }
                            }
                            foreach (PointAndElement foundPoint in foundPoints)
                            {
                                XYZ pointOnLine = line2check.GetPointProjectedPerpendicular(foundPoint.Point);
                                if (pointOnLine != null)
                                {
                                    XYZ pinst2main = di.OfPointInMainDocument(foundPoint.Point);
                                    pointsData.Add(new PointAndElement(pinst2main, foundPoint.Element, foundPoint.AdditionalData));
                                }
                            }
                        }
                    }
                }
            }
            catch{ }

            return pointsData;
        }

        private List<BuiltInCategory> GetAttachToCategories(RulesConfigurationItem rule, string connectionType)
        {
            List<BuiltInCategory> bics = new List<BuiltInCategory>();
            string valueString = rule.RuleParameters.GetValueString(Connect2Category_RuleParameterName);
            int bicInt = int.Parse(valueString);
            if (bicInt == -1)
            {
                DataTable dt = InsertElementsControler.GetConnect2CategoryData(_uiApp.ActiveUIDocument.Document, connectionType);
                foreach (DataRow row in dt.Rows)
                {
                    try
                    {
                        if (row["Id"].ToString() != "-1")
                        {
                            BuiltInCategory bic = (BuiltInCategory) int.Parse(row["Id"].ToString());
                            bics.Add(bic);
                        }
                    }
                    catch{}
                }
            }
            else
            {
                bics.Add((BuiltInCategory) bicInt);
            }

            return bics;
        }

        private double GetMaxDistance(RulesConfigurationItem rule)
        {
            double dst = 999*1000;
            try
            {
                double dist = rule.RuleParameters.GetValueDouble(IntersectionMaxDistance_RuleParameterName, 0);
                if (Math.Abs(dist) > 0.001)
                {
                    dst = FenveRex.UnitUtilities.MyUnit.CovertToAPI(dist, _uiApp.ActiveUIDocument.Document, UnitType.UT_Length);
                }
            }
            catch { }

            return dst;
        }

        public Result ProceedPick()
        {
            List<Element> els = NordeMex.ElementUtils.SelectionUtils.GetElementsSelected(_uiApp.ActiveUIDocument);
            if (els != null && els.Count > 0)
            {
                return ProceedBatch(els);
            }


            try
            {


                while (true)
                {
                    List<FamilyInstance> hangers = new List<FamilyInstance>();

                    Wall wall = null;
                    Element mepCurve = null;

                    ISelectionFilter selFilter = new ConnectionRotatedFilter(true);
                    string message = ML.GetString(HangersManagerStrings.message001) + ". " +
                        ML.GetString(HangersManagerStrings.messageESC2Finish) + ".";
                    Element element = NordeMex.ElementUtils.SelectionUtils.PromptUserToSelectInModel(
                        _uiApp.ActiveUIDocument, ObjectType.Element, selFilter, message);
                    if (element == null)
                    {
                        return Result.Succeeded;
                    }

                    FamilyInstance familyInstance = element as FamilyInstance;
                    if (familyInstance != null)
                    {
                        if (familyInstance.Category.Id.IntegerValue == (int) BuiltInCategory.OST_GenericModel)
                        {
                            mepCurve = familyInstance;
                            GetHangers(ref hangers, familyInstance);
                        }
                        else
                        {
                            hangers.Add(familyInstance);
                            List<MEPCurve> mepCurves = new List<MEPCurve>();
                            GetMepCurves(ref mepCurves, hangers);
                            if (mepCurves.Count == 1)
                            {
                                mepCurve = mepCurves[0];
                            }
                            else
                            {
                                Element host = familyInstance.GetHost();
                                if (host != null && host.Category.Id.IntegerValue == (int) BuiltInCategory.OST_GenericModel)
                                {
                                    mepCurve = host;
                                }
                            }
                        }
                    }


                    MEPCurve c = element as MEPCurve;
                    if (c != null)
                    {
                        mepCurve = c;
                        List<FamilyInstance> fis = new List<FamilyInstance>();
                        GetHangers(ref fis, c);
                        foreach (FamilyInstance fi in fis)
                        {
                            hangers.Add(fi);
                        }
                    }

                    ISelectionFilter selFilter2 = new NordeMex.ElementUtils.SelectionFilter.ElementCategoryFilter(
                        new BuiltInCategory[] { BuiltInCategory.OST_Walls }, false);
                    message = ML.GetString(HangersManagerStrings.messageSelectWall) + ". " +
                        ML.GetString(HangersManagerStrings.messageESC2Finish) + ".";
                    XYZ point = null;
                    element = _uiApp.ActiveUIDocument.PromptUserToSelectInModel(
                        ObjectType.Element, selFilter2, message, out point);
                    if (element == null)
                    {
                        return Result.Succeeded;
                    }

                    wall = element as Wall;

                    RotateRound(wall, mepCurve, hangers, point);
                    NordeMex.ElementUtils.DocumentRefreshUtils.RegenerateWithRefreshActiveView(_uiApp.ActiveUIDocument);
                }
            }
            catch (Exception e)
            {
                NordeMex.DebugUtilities.DebugUtils.WriteLine(" ProceedPick()  ", e);
            }

            return Result.Succeeded;
        }
        private XYZ GetOrientation(FamilyInstance familyInstance)
        {
            try
            {
                XYZ point = familyInstance.GetLocationPointPoint();
                if (point == null)
                {
                    return null;
                }

                XYZ point0 = PointUtils.CloneXYZ(point);

                Element host = familyInstance.Host;
                if (host == null)
                {
                    return null;
                }

                Curve curve = host.GetLocationCurveCurve();
                if (curve == null)
                {
                    return null;
                }

                XYZ pointOnCurve = curve.GetPointProjected(point);
                if (pointOnCurve == null)
                {
                    return null;
                }

                bool isFromType = false;
                Parameter para = familyInstance.GetParameter_InstanceOrType(ConnectionRotated_ParameterName,
                    ref isFromType);
                if (para != null && para.StorageType == StorageType.Double &&
                    para.Definition.ParameterType == ParameterType.Angle)
                {
                    double angle = para.AsDouble();

                    XYZ direction = curve.GetVectorOfCurve() * -1;
                    point0 = point.GetPointRotated(pointOnCurve, direction, angle);
                }

                return point0.GetVector(pointOnCurve);
            }
            catch (Exception e)
            {
                NordeMex.DebugUtilities.DebugUtils.WriteLine(" aaaa  ", e);
            }

            return null;
        }

        public bool ProceedHorizontal(FamilyInstance familyInstance, Element wall)
        {
            try
            {
                XYZ point = familyInstance.GetLocationPointPoint();
                if (point == null)
                {
                    return false;
                }

                XYZ point0 = PointUtils.CloneXYZ(point);

                Element host = familyInstance.Host;
                XYZ pp;
                if (host != null)
                {
                    Curve curve = host.GetLocationCurveCurveRecalculated();
                    if (curve == null)
                    {
                        return false;
                    }

                    pp = curve.GetPointProjected(point);
                }
                else
                {
                    pp = point0;
                }

                if (pp == null)
                {
                    return false;
                }

                RotatedFamilyAndConnection rotatedFamilyAndConnection = new RotatedFamilyAndConnection(familyInstance);
                Line pickedLine = LineUtils.NewLineUnbound(point, familyInstance.FacingOrientation);
                List<Face> faces = null;
                List<XYZ> intersections = pickedLine.GetIntersections(wall, out faces);
                XYZ nearestPoint = intersections.Select(item => new { item, dist = pp.DistanceTo(item) })
                    .OrderBy(a => a.dist).Select(a => a.item)
                    .FirstOrDefault();
                if (nearestPoint == null)
                {
                    return false;
                }

                XYZ wallDirection = point.GetVector(nearestPoint);
                wallDirection.AngleTo(familyInstance.FacingOrientation);
                bool isFromType = false;
                Parameter para = familyInstance.GetParameter_InstanceOrType(ConnectionRotated_ParameterName,
                    ref isFromType);
                if (para != null && para.StorageType == StorageType.Double &&
                    para.Definition.ParameterType == ParameterType.Angle)
                {
                    rotatedFamilyAndConnection.PointConnectorToDirection(wallDirection);
                }

                SetDistanceTo(wall, wallDirection, familyInstance, pp);
                AddNewAttachment(familyInstance, wall, ConnectionType_H_RuleParameterName);
                return true;
            }
            catch (Exception e)
            {
                NordeMex.DebugUtilities.DebugUtils.WriteLine(" aaaa  ", e);
            }

            return false;
        }


        public static List<FamilyInstance> GetSelectedHangers(UIDocument uiDoc, bool dontPrompt = false, bool takeAllFromHost = false)
        {
            List<FamilyInstance> hangers = new List<FamilyInstance>();
            try
            {
                bool allowHosts = false; 
                ISelectionFilter selFilter = new ConnectionRotatedFilter(allowHosts);
                List<Element> selectedElements = new List<Element>();
                if (!dontPrompt)
                {
                    selectedElements = NordeMex.ElementUtils.SelectionUtils.GetSelectedElementsOrPrompt(uiDoc,
                        selFilter,
                        ML.GetString(HangersManagerStrings.messageSelectHanger));
                }
                else
                {
                    selectedElements = NordeMex.ElementUtils.SelectionUtils.GetElementsFromSelection(uiDoc, selFilter);
                }
                
                if (selectedElements != null && selectedElements.Count > 0)
                {
                    List<Element> hosts = new List<Element>();
                    foreach (Element el in selectedElements)
                    {
                        if (!takeAllFromHost)
                        {
                            if (el.Category.Id.IntegerValue == (int)BuiltInCategory.OST_GenericModel || el is MEPCurve)
                            {
                                if (!hosts.Any(x => x.Id == el.Id))
                                {
                                    hosts.Add(el);
                                }
                            }
                            else if (el is FamilyInstance)
                            {
                                hangers.Add(el as FamilyInstance);
                            }
                        }
                        else
                        {
                            if (el.Category.Id.IntegerValue == (int)BuiltInCategory.OST_GenericModel || el is MEPCurve)
                            {
                                if (!hosts.Any(x => x.Id == el.Id))
                                {
                                    hosts.Add(el);
                                }
                            }
                            else if (el is FamilyInstance)
                            {
                                Element host = (el as FamilyInstance).GetHost();
                                if (host != null)
                                {
                                    if (host.Category.Id.IntegerValue == (int)BuiltInCategory.OST_GenericModel || host is MEPCurve)
                                    {
                                        if (!hosts.Any(x => x.Id == el.Id))
                                        {
                                            hosts.Add(host);
                                        }
                                    }
                                }
                            }
                        }
                    }

                    List<FamilyInstance> hangersAttachedToMepcurves = new List<FamilyInstance>();
                    if (hosts.Count > 0)
                    {
                        foreach (Element host in hosts)
                        {
                            GetHangers(ref hangersAttachedToMepcurves, host);
                        }
                    }
                    
                    hangers.AddRange(hangersAttachedToMepcurves);
                    hangers = hangers.Distinct(NordeMex.ElementUtils.ElementComparer<FamilyInstance>.Instance).ToList();
                }
            }
            catch { }

            return hangers;
        }

        public enum ChangeMode
        {
            Undefined
            , First
            , Second
            , NewInstance
        }
    }
}
