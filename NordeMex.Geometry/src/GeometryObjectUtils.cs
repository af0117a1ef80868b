/*
 * Static helpers that get Revit geometry from elements and geometry instances, and most of them
 * turn exceptions into a null result. The element overloads build an Options object when none is
 * passed and call get_Geometry. The instance helpers cast a GeometryObject with as and return
 * symbol or instance geometry, and one pair also copies out the instance transform.
 * GetElementGeometryType reads geometry with default options and classifies the element by where
 * its faced solids sit. No state is kept between calls.
 */
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.Creation;
using NordeMex.DebugUtilities;

namespace NordeMex.Geometry
{
    public class GeometryObjectUtils
    {
        /// <summary>
        /// The computeReferences, includeNotVisible and viewDetailLevel flags only configure
        /// options created here; a caller-supplied opt is used unchanged. Any exception, including
        /// from get_Geometry, gives null.
        /// </summary>
        public static GeometryElement GetGeometryElement(Element element, Autodesk.Revit.Creation.Application appCreate, Options opt = null, bool computeReferences = true, bool includeNotVisible = false, ViewDetailLevel viewDetailLevel = ViewDetailLevel.Fine)
        {
            GeometryElement retv = null;
            try
            {
                if (opt == null)
                {
                    opt = appCreate.NewGeometryOptions();
                    opt.ComputeReferences = computeReferences;
                    opt.DetailLevel = viewDetailLevel;
                    opt.IncludeNonVisibleObjects = includeNotVisible;
                }
                retv = element.get_Geometry(opt);
            }
            catch
            {
                retv = null;
            }
            return retv;
        }

        public static GeometryElement GetGeometryElement(Element element, Options opt = null, bool computeReferences = true, bool includeNotVisible = false, ViewDetailLevel viewDetailLevel = ViewDetailLevel.Fine)
        {
            // element.Document is read outside any try, so a null element throws here instead of
            // returning null.
            return GetGeometryElement(element, element.Document.Application.Create, opt,computeReferences , includeNotVisible , viewDetailLevel );
        }

        /// <summary>
        /// Symbol geometry is in the family's own coordinate system, without the instance
        /// transform. Null input or a thrown exception gives null.
        /// </summary>
        public static GeometryElement GetSymbolGeometryElementFromGeometryInstance(GeometryInstance geometryInstance)
        {
            try
            {
                if (geometryInstance != null)
                {
                    return geometryInstance.GetSymbolGeometry();
                }
            }
            catch { }
            return null;
        }

        public static GeometryElement GetSymbolGeometryElementFromGeometryInstance(GeometryObject geometryObject)
        {
            // The as cast turns any non-instance object, such as a Solid or Curve, into null, so
            // those inputs return null.
            return GetSymbolGeometryElementFromGeometryInstance(geometryObject as GeometryInstance);
        }

        /// <summary>
        /// t is assigned before GetSymbolGeometry runs, so it is updated even if that call throws;
        /// on null input the caller's t is left unchanged.
        /// </summary>
        public static GeometryElement GetSymbolGeometryElementFromGeometryInstance(GeometryInstance geometryInstance, ref Transform t)
        {
            try
            {
                if (geometryInstance != null)
                {
                    t = geometryInstance.Transform;
                    return geometryInstance.GetSymbolGeometry();
                }
            }
            catch
            {

            }

            return null;
        }

        public static GeometryElement GetSymbolGeometryElementFromGeometryInstance(GeometryObject geometryObject, ref Transform t)
        {
            return GetSymbolGeometryElementFromGeometryInstance(geometryObject as GeometryInstance, ref t);

        }

        /// <summary>
        /// Instance geometry has the instance transform already applied, unlike the symbol
        /// overloads above.
        /// </summary>
        public static GeometryElement GetInstanceGeometryElementFromGeometryInstance(GeometryInstance geometryInstance)
        {
            try
            {
                if (geometryInstance != null)
                {
                    return geometryInstance.GetInstanceGeometry();
                }
            }
            catch { }
            return null;
        }
        public static GeometryElement GetInstanceGeometryElementFromGeometryInstance(GeometryObject geometryObject)
        {
            return GetInstanceGeometryElementFromGeometryInstance(geometryObject as GeometryInstance);
        }



        /// <summary>
        /// The HostFace reference is resolved against the host element. A null familyInstance or
        /// Host throws inside the try, is logged and yields null.
        /// </summary>
        public static GeometryObject GetGeometryObjectFromFamilyInstanceHostFace(FamilyInstance familyInstance)
        {
            try
            {
                return familyInstance.Host.GetGeometryObjectFromReference(familyInstance.HostFace);
            }
            catch (Exception error)
            {
                DebugUtils.WriteLine(" aaaa  ", error);
            }

            return null;
        }


        /// <summary>
        /// Returns Solid when only top-level solids have faces, Instance when only solids nested
        /// one level inside a GeometryInstance have faces, and Undefined when both or neither do.
        /// For example, an element whose geometry is one GeometryInstance holding a six-faced solid
        /// gives bIsInstance true and bIsSolid false, so Instance.
        /// </summary>
        public static ElementGeometryType GetElementGeometryType(Element oElement)
        {
            ElementGeometryType retv = ElementGeometryType.Undefined;

            bool bIsSolid = false;
            bool bIsInstance = false;

            // Defaults apply here: Fine detail, references computed, non-visible objects excluded.
            // A null result skips the scan and ends as Undefined.
            GeometryElement geometryElement = GetGeometryElement(oElement);
            if (geometryElement != null)
            {
                foreach (GeometryObject geometryObject in geometryElement)
                {
                    if (geometryObject is Solid)
                    {
                        Solid geomSolid = (Solid)geometryObject;

                        if (geomSolid.Faces != null)
                        {
                            FaceArrayIterator faceIter = geomSolid.Faces.ForwardIterator();

                            // The loop runs over every face even after the flag is set; a solid
                            // with no faces leaves the flag false.
                            while (faceIter.MoveNext())
                            {
                                Face face = faceIter.Current as Face;

                                if (face != null)
                                {
                                    bIsSolid = true;
                                }
                            }
                        }
                    }

                    if (geometryObject is GeometryInstance)
                    {
                        GeometryInstance geomInstance = (GeometryInstance)geometryObject;

                        // Only one level of nesting is inspected; instances inside this instance's
                        // geometry are not searched.
                        GeometryElement geometryInsElement = geomInstance.GetInstanceGeometry();
                        if (geometryInsElement != null)
                        {
                            foreach (GeometryObject geometryInsObject in geometryInsElement)
                            {
                                if (geometryInsObject is Solid)
                                {
                                    Solid geomSolid = (Solid)geometryInsObject;

                                    if (geomSolid.Faces != null)
                                    {
                                        FaceArrayIterator faceIter = geomSolid.Faces.ForwardIterator();

                                        while (faceIter.MoveNext())
                                        {
                                            Face face = faceIter.Current as Face;

                                            if (face != null)
                                            {
                                                bIsInstance = true;
                                            }
                                        }
                                    }
                                }

                            }
                        }
                    }
                }
            }

            // If both flags are true, neither branch matches and the result stays Undefined.
            if (bIsInstance && !bIsSolid)
            {
                retv = ElementGeometryType.Instance;
            }

            if (!bIsInstance && bIsSolid)
            {
                retv = ElementGeometryType.Solid;
            }

            return retv;

        }





    }
}
