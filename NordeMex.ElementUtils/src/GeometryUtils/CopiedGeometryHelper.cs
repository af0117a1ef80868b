/*
 * Collects the faces of an element's solid geometry, along with a stable reference string for each
 * face, and can later swap in fresh faces that match those strings. The constructor extracts faces
 * at once, in one of two modes: every solid with positive volume, including solids inside instance
 * symbol geometry, or only the single solid with the largest volume. The Faces getter regenerates
 * the document and probes the first cached face. If that probe throws, it pulls geometry again and
 * replaces each cached face whose reference string it finds. Faces and References are parallel
 * lists that share indexes, and the refresh depends on that pairing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace NordeMex.ElementUtils.GeometryUtils
{
    public class CopiedGeometryHelper : IDisposable
    {
        /// <summary>
        /// Shared by every instance and read on each extraction: when true, geometry is taken for
        /// view V itself; otherwise only V's detail level is applied. Exactly one of the two
        /// options is set.
        /// </summary>
        public static bool SM_USE_VIEW_Geometry;
        /// <summary>
        /// Fixed by the constructor; it picks the extraction mode in both GetFacesAll and
        /// RefreshByReferences, so the same solids are walked again when refreshing.
        /// </summary>
        public bool USE_SINGLE_SOLID_WITH_MAX_VOLUME;
        private bool _getLines;
        /// <summary>
        /// Must be non-null whenever geometry is extracted, because both options branches read from
        /// it.
        /// </summary>
        public View V;
        /// <summary>
        /// Index i holds the face whose stable reference string is References[i];
        /// RefreshByReferences overwrites entries in place by that index.
        /// </summary>
        public List<Face> _Faces;
        /// <summary>
        /// Unlike _Faces and References, this array is appended to and never reset, so calling
        /// GetFacesAll again adds faces a second time.
        /// </summary>
        public FaceArray aFaces = new FaceArray();
        public SolidArray aSolids = new SolidArray();
        public Element oElement;
        public GeometryElement oGeometry;
        public GeometryElement oGeometryElement;
        /// <summary>
        /// Also only ever appended to; each solid that contributed faces is added once per
        /// extraction.
        /// </summary>
        private List<GeometryObject> gObjects = new List<GeometryObject>();

        /// <summary>
        /// Reset to null at the start of each extraction. It stays null when every face comes from
        /// top-level solids; otherwise it holds the transform of the solid or instance that
        /// supplied the faces.
        /// </summary>
        public Transform T = null;
        /// <summary>
        /// Filled only when the constructor was given getLines = true, and only from top-level Line
        /// objects; never cleared.
        /// </summary>
        public List<Line> Lines = new List<Line>();

        /// <summary>
        /// Runs the extraction immediately, so the element must have a document and v must be
        /// non-null when the object is built.
        /// </summary>
        public CopiedGeometryHelper(Element oElement, View v, bool getLines = false, bool useSingleSolid = false)
        {
            USE_SINGLE_SOLID_WITH_MAX_VOLUME = useSingleSolid;
            V = v;
            _getLines = getLines;
            this.oElement = oElement;
            GetFacesAll();
        }

        /// <summary>
        /// Every read regenerates the document first, which can be costly inside loops; assigning a
        /// list here replaces the cache without touching References.
        /// </summary>
        public List<Face> Faces
        {
            get
            {
                // Refresh swallows its own exceptions, so a failed refresh still returns the
                // cached list.
                Refresh();
                return _Faces;
            }
            set { _Faces = value; }
        }

        public List<string> References { get; set; }

        public void GetFacesAll()
        {
           
            if (!USE_SINGLE_SOLID_WITH_MAX_VOLUME)
            {
                GetFacesAllSolids();
            }
            else
            {
                GetMaxSolid();

            }
        }

        /// <summary>
        /// Uses the recursive solid collector, so the largest solid may come from a nested
        /// subcomponent; its transform is kept in T.
        /// </summary>
        public void GetMaxSolid()
        {
            _Faces = new List<Face>();
            References = new List<string>();
            T = null;

            var oGeometryOptions = oElement.Document.Application.Create.NewGeometryOptions();
            oGeometryOptions.ComputeReferences = true;
            if (!SM_USE_VIEW_Geometry)
            {
                oGeometryOptions.DetailLevel = V.DetailLevel;
            }
            else { oGeometryOptions.View = V; }
            List<Tuple<Transform, Solid>> solids = new List<Tuple<Transform, Solid>>();

            oElement.GetSolidsAndTransforms(ref solids, true, oGeometryOptions);
            // Orders by descending volume and takes the first. An element with no solids gives
            // null, which leaves _Faces and References empty; with volumes 2.0 and 5.0 the 5.0
            // solid wins.
            var imax = solids.OrderByDescending(x => x.Item2.Volume).FirstOrDefault();
            if (imax != null)
            {
                T = imax.Item1;
                if (imax.Item2.Faces != null)
                {
                    gObjects.Add(imax.Item2);
                    aSolids.Append(imax.Item2);
                    FaceArrayIterator oSolidIterator = imax.Item2.Faces.ForwardIterator();
                    while (oSolidIterator.MoveNext())
                    {
                        if (oSolidIterator.Current is Face)
                        {
                            var element = (Face) oSolidIterator.Current;
                            _Faces.Add(element);
                            aFaces.Append(element);
                            // Added in the same step as the face, which keeps the index pairing
                            // that RefreshByReferences relies on.
                            References.Add(element.Reference.ConvertToStableRepresentation(oElement.Document));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Walks the top-level geometry once. Solids contribute their faces directly, and each
        /// GeometryInstance contributes the solids of its symbol geometry.
        /// </summary>
        public void GetFacesAllSolids()
        {
            _Faces = new List<Face>();
            References = new List<string>();
            T = null;

            // ComputeReferences is required; without it face.Reference would be unavailable and
            // the stable strings could not be built.
            var oGeometryOptions = oElement.Document.Application.Create.NewGeometryOptions();
            oGeometryOptions.ComputeReferences = true;
            if (!SM_USE_VIEW_Geometry)
            {
                oGeometryOptions.DetailLevel = V.DetailLevel;
            }
            else { oGeometryOptions.View = V; }

            oGeometry = oElement.get_Geometry(oGeometryOptions);
            if (oGeometry != null)
            {
                GC.SuppressFinalize(oGeometry);
            }
            if (oGeometry != null)
            {
                foreach (GeometryObject oGeometryObject in oGeometry)
                {
                    if (oGeometryObject is Solid)
                    {
                        var c = (Solid)oGeometryObject;

                        // Solids with zero volume are skipped, so empty or placeholder solids add
                        // no faces.
                        if (c.Faces != null && c.Volume > 0.0)
                        {
                            gObjects.Add(c);
                            aSolids.Append(c);
                            FaceArrayIterator oSolidIterator = c.Faces.ForwardIterator();

                            while (oSolidIterator.MoveNext())
                            {
                                if (oSolidIterator.Current is Face)
                                {
                                    var element = (Face)oSolidIterator.Current;
                                    _Faces.Add(element);
                                    aFaces.Append(element);
                                    References.Add(element.Reference.ConvertToStableRepresentation(oElement.Document));


                                }
                            }
                        }
                    }

                    // Collected only on request; lines nested inside instance geometry are not
                    // gathered here.
                    if (oGeometryObject is Line && _getLines)
                    {
                        Lines.Add(oGeometryObject as Line);
                    }

                    if (oGeometryObject is GeometryInstance)
                    {
                        var oGeometryInstance = (GeometryInstance) oGeometryObject;
                        // Symbol geometry is in the symbol's own coordinates, which is why the
                        // instance transform is recorded in T alongside its faces.
                        oGeometryElement = oGeometryInstance.GetSymbolGeometry();
                        if (oGeometryElement != null)
                        {
                            foreach (GeometryObject oInstanceGeometryObject in oGeometryElement)
                            {
                                if (oInstanceGeometryObject is Solid)
                                {
                                    var c = (Solid)oInstanceGeometryObject;

                                    if (c.Faces != null & c.Volume > 0.0 )
                                    {
                                        gObjects.Add(c);
                                        aSolids.Append(c);
                                        FaceArrayIterator oSolidIterator = c.Faces.ForwardIterator();

                                        while (oSolidIterator.MoveNext())
                                        {
                                            if (oSolidIterator.Current is Face)
                                            {
                                                var element = (Face)oSolidIterator.Current;
                                                _Faces.Add(element);
                                                aFaces.Append(element);
                                                References.Add(element.Reference.ConvertToStableRepresentation(oElement.Document));
                                                // Reassigned for each face, so with several
                                                // instances T ends as the transform of the last
                                                // instance that supplied a face.
                                                T = oGeometryInstance.Transform;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }


        public void Dispose()
        {
        }

        /// <summary>
        /// Regenerating first means face objects the regeneration invalidated fail the probe in
        /// IsRefreshNeeded. Every exception, including one from regeneration, is discarded.
        /// </summary>
        public void Refresh()
        {
            try
            {
                DocumentRefreshUtils.RegenerateDocument(oElement.Document);
                if (IsRefreshNeeded())
                {
                    RefreshByReferences();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Pulls geometry again in the same mode as the original extraction, then matches entries
        /// by reference string. Example: References ["a","b"] and a fresh list holding only "b"
        /// replace _Faces[1] and leave the old face at index 0.
        /// </summary>
        private void RefreshByReferences()
        {
            try
            {
                List<Tuple<string, Face>> list = new List<Tuple<string, Face>>();
                if (!USE_SINGLE_SOLID_WITH_MAX_VOLUME)
                {
                    // This collector does not filter by volume, so it can return extra faces; any
                    // that no stored reference matches are simply ignored.
                    list = GetFacesReferenceAllFaces(oElement, V);
                }
                else
                {
                    list = GetFacesReferenceMaxSolid(oElement, V);

                }
                for (int i = 0; i < References.Count; i++)
                {
                    var reference = References[i];
                    try
                    {
                        // With duplicate reference strings in the fresh list, Find returns the
                        // first match.
                        var item = list.Find(x => x.Item1 == reference);
                        if (item != null)
                        {
                            _Faces[i] = item.Item2;
                        }
                    }
                    catch
                    {
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Uses only the first face as a probe and assumes the others are invalid whenever it is.
        /// An empty list also reports true, but then References is empty and the refresh changes
        /// nothing.
        /// </summary>
        private bool IsRefreshNeeded()
        {
            try
            {
                if (_Faces.Count > 0)
                {
                    var f = _Faces[0].EdgeLoops.Size; // test if memory was cleared
                    return false;
                }
            }
            catch
            {
            }
            return true;
        }

        /// <summary>
        /// Returns (stable reference, face) pairs from top-level solids and from instance symbol
        /// solids. It mirrors GetFacesAllSolids but applies no volume check, records no transform
        /// and has no side effects.
        /// </summary>
        public static List<Tuple<string, Face>> GetFacesReferenceAllFaces(Element oElement, View V)
        {
            List<Tuple<string, Face>> list = new List<Tuple<string, Face>>();

            var oGeometryOptions = oElement.Document.Application.Create.NewGeometryOptions();
            oGeometryOptions.ComputeReferences = true;
            if (!SM_USE_VIEW_Geometry)
            {
                oGeometryOptions.DetailLevel = V.DetailLevel;
            }
            else { oGeometryOptions.View = V; }
            var oGeometry = oElement.get_Geometry(oGeometryOptions);
            if (oGeometry != null)
            {
                foreach (GeometryObject oGeometryObject in oGeometry)
                {
                    if (oGeometryObject is Solid)
                    {
                        var c = (Solid)oGeometryObject;

                        if (c.Faces != null)
                        {
                            FaceArrayIterator oSolidIterator = c.Faces.ForwardIterator();
                            while (oSolidIterator.MoveNext())
                            {
                                if (oSolidIterator.Current is Face)
                                {
                                    var element = (Face)oSolidIterator.Current;
                                    list.Add(new Tuple<string, Face>(element.Reference.ConvertToStableRepresentation(oElement.Document), element));
                                }
                            }
                        }
                    }

                    if (oGeometryObject is GeometryInstance)
                    {
                        var oGeometryInstance = (GeometryInstance)oGeometryObject;
                        var oGeometryElement = oGeometryInstance.GetSymbolGeometry();
                        if (oGeometryElement != null)
                        {
                            foreach (GeometryObject oInstanceGeometryObject in oGeometryElement)
                            {
                                if (oInstanceGeometryObject is Solid)
                                {
                                    var c = (Solid)oInstanceGeometryObject;
                                    if (c.Faces != null)
                                    {
                                        FaceArrayIterator oSolidIterator = c.Faces.ForwardIterator();
                                        while (oSolidIterator.MoveNext())
                                        {
                                            if (oSolidIterator.Current is Face)
                                            {
                                                var element = (Face)oSolidIterator.Current;
                                                list.Add(new Tuple<string, Face>(element.Reference.ConvertToStableRepresentation(oElement.Document), element));
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }


                }
            }

            return list;
        }

        /// <summary>
        /// Mirrors GetMaxSolid without changing any state. It returns an empty list when the
        /// element yields no solids, so a refresh then keeps the old faces.
        /// </summary>
        public static List<Tuple<string, Face>> GetFacesReferenceMaxSolid(Element oElement, View V)
        {
            List<Tuple<string, Face>> list = new List<Tuple<string, Face>>();

            var oGeometryOptions = oElement.Document.Application.Create.NewGeometryOptions();
            oGeometryOptions.ComputeReferences = true;
            if (!SM_USE_VIEW_Geometry)
            {
                oGeometryOptions.DetailLevel = V.DetailLevel;
            }
            else { oGeometryOptions.View = V; }
            List<Tuple<Transform, Solid>> solids = new List<Tuple<Transform, Solid>>();
            
            oElement.GetSolidsAndTransforms(ref solids, true, oGeometryOptions);
            var imax = solids.OrderByDescending(x => x.Item2.Volume).FirstOrDefault();
            if (imax != null)
            {
                var geom = imax.Item2;

                if (geom != null && geom.Faces != null)
                {
                    FaceArrayIterator oSolidIterator = geom.Faces.ForwardIterator();
                    while (oSolidIterator.MoveNext())
                    {
                        if (oSolidIterator.Current is Face)
                        {
                            var element = (Face)oSolidIterator.Current;
                            list.Add(new Tuple<string, Face>(element.Reference.ConvertToStableRepresentation(oElement.Document), element));
                        }
                    }
                }
            }

            return list;
        }
    }
}
