// Stand-in for Autodesk.Revit.Creation.ItemFactoryBase (Revit API): creates elements in a document
// (in an open transaction, as in the host).
using Autodesk.Revit.DB;

namespace Autodesk.Revit.Creation
{
    public class ItemFactoryBase
    {
        internal ItemFactoryBase(Autodesk.Revit.DB.Document document)
        {
            OwnerDocument = document;
        }

        internal Autodesk.Revit.DB.Document OwnerDocument { get; }

        /// <summary>A model line for a line, a model curve for any other curve, on the sketch plane.</summary>
        public ModelCurve NewModelCurve(Curve curve, SketchPlane sketchPlane)
        {
            OwnerDocument.EnsureModifiable();
            ModelCurve modelCurve = curve is Line ? new ModelLine() : new ModelCurve();
            modelCurve.GeometryCurve = curve;
            modelCurve.SketchPlane = sketchPlane;
            modelCurve.CategoryId = new ElementId(BuiltInCategory.OST_Lines);
            return OwnerDocument.AddElement(modelCurve);
        }

        /// <summary>A detail curve: the curve drawn in the view (its owner view).</summary>
        public DetailCurve NewDetailCurve(View view, Curve geometryCurve)
        {
            OwnerDocument.EnsureModifiable();
            var detailCurve = new DetailCurve { GeometryCurve = geometryCurve, OwnerViewId = view.Id };
            detailCurve.CategoryId = new ElementId(BuiltInCategory.OST_Lines);
            return OwnerDocument.AddElement(detailCurve);
        }

        /// <summary>A text note in the view at origin, with its horizontal alignment as a parameter.</summary>
        public TextNote NewTextNote(View view, XYZ origin, XYZ baseVec, XYZ upVec, double lineWidth, TextAlignFlags textAlign, string text)
        {
            OwnerDocument.EnsureModifiable();
            var note = new TextNote { Text = text, Coord = origin, Width = lineWidth, OwnerViewId = view.Id };
            note.CategoryId = new ElementId(BuiltInCategory.OST_TextNotes);
            note.AddParameter("Horizontal Align", StorageType.Integer, (int)textAlign, BuiltInParameter.TEXT_ALIGN_HORZ, false);
            return OwnerDocument.AddElement(note);
        }

        /// <summary>A reference plane through both ends; cutVec lies in it too.</summary>
        public ReferencePlane NewReferencePlane(XYZ bubbleEnd, XYZ freeEnd, XYZ cutVec, View pView)
        {
            OwnerDocument.EnsureModifiable();
            var plane = new ReferencePlane { BubbleEnd = bubbleEnd, FreeEnd = freeEnd, CutVector = cutVec, OwnerViewId = ElementId.InvalidElementId };
            plane.GetPlane();
            plane.CategoryId = new ElementId(BuiltInCategory.OST_CLines);
            return OwnerDocument.AddElement(plane);
        }

        // A view-specific instance (an annotation or detail item) at the point in the view.
        public FamilyInstance NewFamilyInstance(XYZ location, FamilySymbol symbol, View specView)
        {
            OwnerDocument.EnsureModifiable();
            FamilyInstance instance = symbol is AnnotationSymbolType ? new AnnotationSymbol() : new FamilyInstance();
            instance.OwnerViewId = specView.Id;
            return Place(instance, location, symbol, ElementId.InvalidElementId, Autodesk.Revit.DB.Structure.StructuralType.NonStructural);
        }

        // An instance hosted by host, at the point, on the host's level (the document's hosted placement).
        public FamilyInstance NewFamilyInstance(XYZ location, FamilySymbol symbol, Element host, Autodesk.Revit.DB.Structure.StructuralType structuralType)
        {
            return ((Document)this).NewFamilyInstance(location, symbol, host, host.Document.GetElement(host.LevelId) as Level, structuralType);
        }

        public FamilyInstance NewFamilyInstance(XYZ location, FamilySymbol symbol, Level level, Autodesk.Revit.DB.Structure.StructuralType structuralType)
        {
            OwnerDocument.EnsureModifiable();
            return Place(new FamilyInstance(), location, symbol, level.Id, structuralType);
        }

        public System.Collections.Generic.ICollection<ElementId> NewFamilyInstances2(System.Collections.Generic.List<FamilyInstanceCreationData> dataList)
        {
            var ids = new System.Collections.Generic.List<ElementId>();
            foreach (var data in dataList)
                ids.Add(NewFamilyInstance(data.Location, data.Symbol, data.Level, data.StructuralType).Id);
            return ids;
        }

        // A face-based instance on the face at the point, its hand along referenceDirection; hosted by the face's element.
        public FamilyInstance NewFamilyInstance(Face face, XYZ location, XYZ referenceDirection, FamilySymbol symbol)
        {
            return NewFamilyInstance(face.Reference, location, referenceDirection, symbol);
        }

        public FamilyInstance NewFamilyInstance(Reference reference, XYZ location, XYZ referenceDirection, FamilySymbol symbol)
        {
            OwnerDocument.EnsureModifiable();
            FamilyInstance instance = Place(new FamilyInstance(), location, symbol, ElementId.InvalidElementId, Autodesk.Revit.DB.Structure.StructuralType.NonStructural);
            if (reference != null)
            {
                instance.Host = OwnerDocument.GetElement(reference.ElementId);
                instance.HostFace = reference;
                if (instance.Host != null)
                {
                    instance.LevelId = instance.Host.LevelId;
                    instance.AddParameter("Host", StorageType.ElementId, instance.Host.Id, BuiltInParameter.INSTANCE_HOST_PARAM, true);
                }
            }
            return instance;
        }

        // Placed at the point (turned by rotation about Z) in the symbol's category, on the level, with its
        // family's geometry: the symbol's (a model file's <box> on the FamilySymbol, about the family's origin).
        internal FamilyInstance Place(FamilyInstance instance, XYZ location, FamilySymbol symbol, ElementId levelId, Autodesk.Revit.DB.Structure.StructuralType structuralType, double rotation = 0)
        {
            if (symbol == null || OwnerDocument.GetElement(symbol.Id) == null)
                throw new Autodesk.Revit.Exceptions.ArgumentException("The symbol is not in the document.");
            instance.Location = new LocationPoint(location, rotation);
            if (symbol.GeometryObjects.Count > 0)
                instance.GeometryObjects.Add(new GeometryInstance(new GeometryElement(symbol.GeometryObjects), instance.GetTransform()));
            instance.CategoryId = symbol.CategoryId;
            instance.LevelId = levelId;
            instance.StructuralType = structuralType;
            instance.Name = symbol.Name;
            instance.SetTypeId(symbol.Id);
            foreach (Parameter declared in symbol.InstanceParameters)
            {
                Parameter parameter = instance.AddParameter(declared.Definition.Name, declared.StorageType, declared.RawValue,
                    ((InternalDefinition)declared.Definition).BuiltInParameter, declared.IsReadOnly);
                parameter.Definition.ParameterType = declared.Definition.ParameterType;
                parameter.GUID = declared.GUID;
            }
            return OwnerDocument.AddElement(instance);
        }
    }
}
