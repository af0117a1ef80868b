/*
 * Wraps Revit's ElementTransformUtils and LinearArray calls for rotating, moving, copying and
 * arraying elements. Most methods catch exceptions, log them through DebugUtils.WriteLine with a
 * label, and return false, null or nothing, so failures show up only in the log. The
 * ArrayWithoutAssociate overloads taking an Element or an ElementSet first do not catch. Several
 * methods take a regenerate flag that calls DocumentRefreshUtils.RegenerateDocument after the
 * change. The two RotateFamilyInstance methods derive an angle from a line's horizontal direction
 * and hand it to RotateElement. The array wrappers turn returned ids into an ElementSet through
 * CollectorUtils.GetElement. Model changes need the caller's open transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using NordeMex.Geometry;
using NordeMex.DebugUtilities;

namespace NordeMex.ElementUtils
{
    public static class TransformationUtils
    {
        /// <summary>
        ///     This method is used to rotate an element an angle about an axis
        /// </summary>
        /// <param name="document">The document containing the element to be rotated</param>
        /// <param name="elementToRotate">The element to be rotated</param>
        /// <param name="axis">A line defining the axis about which the rotation 
        /// will occur</param>
        /// <param name="angle">The angle in radians by which the item will be rotated</param>
        public static void RotateElement(Document document, ElementId elementToRotate, Line axis, double angle, Boolean regenerate)
        {
            try
            {
                // If the rotation throws, the regeneration is skipped and the error is only
                // logged. The caller gets no return value to detect the failure.
                ElementTransformUtils.RotateElement(document, elementToRotate, axis, angle);
                if (regenerate == true)
                {
                    DocumentRefreshUtils.RegenerateDocument(document);
                }
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" RotateElement(Document document, ElementId elementToRotate, Line axis, double angle)  ", ex);
            }
            return;
        }
        public static void RotateElement(Element elementToRotate, Line axis, double angle, Boolean regenerate)
        {
            try
            {
                // The document comes from the element itself, so no separate document can
                // mismatch. A null element throws here and is caught and logged.
                Document document = elementToRotate.Document;
                ElementTransformUtils.RotateElement(document, elementToRotate.Id, axis, angle);
                if (regenerate == true)
                {
                    DocumentRefreshUtils.RegenerateDocument(document);
                }
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" RotateElement(Document document, ElementId elementToRotate, Line axis, double angle)  ", ex);
            }
        }
        /// <summary>
        ///     This method is to move element to a new location
        /// </summary>
        /// <param name="elements">The list of elements to be moved</param>
        /// <param name="translation">The translation vector to move the element</param>
        public static void MoveElements(List<Element> elements, XYZ translation, Boolean regenerate)
        {
            try
            {
                // The first element's document is used for every id, so all elements must belong
                // to it. An empty list throws on index 0 and is only logged.
                var doc = elements[0].Document;
                List<ElementId> eids = new List<ElementId>();
                foreach (Element el in elements)
                {
                    eids.Add(el.Id);
                }
                // All ids move together in a single call by the same vector, followed by at most
                // one regeneration.
                ElementTransformUtils.MoveElements(doc, eids, translation);
                if (regenerate == true)
                {
                    DocumentRefreshUtils.RegenerateDocument(doc);
                }
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" MoveElement(Element element, XYZ translation)  ", ex);
            }
        }

        /// <summary>
        /// Moves element1 so that its bounding box centre lands on element2's. For example, centres
        /// (0,0,0) and (2,1,0) give a translation of (2,1,0). A null view uses the model bounding
        /// boxes. If either element has no box, the null access is caught and logged, and nothing
        /// moves.
        /// </summary>
        public static void MoveElement2BoundigBoxMiddlePoint(Element element1, Element element2, bool regenerate, View view = null)
        {
            try
            {
                BoundingBoxXYZ bb1 = element1.get_BoundingBox(view);
                BoundingBoxXYZ bb2 = element2.get_BoundingBox(view);

                XYZ mp1 = PointUtils.GetMiddlePoint(bb1.Min, bb1.Max);
                XYZ mp2 = PointUtils.GetMiddlePoint(bb2.Min, bb2.Max);

                XYZ tran = mp2 - mp1;

                // Delegates to the MoveElement extension below, which applies the regenerate flag
                // and logs its own failures.
                MoveElement(element1, tran, regenerate);
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" MoveElement(Element element, XYZ translation)  ", ex);
            }
        }
        /// <summary>
        ///     This method is to move element to a new location
        /// </summary>
        /// <param name="elementToMove">The elementToMove to be moved</param>
        /// <param name="translation">The translation vector to move the element</param>
        /// <returns>True for valid move and false otherwise</returns>
        public static Boolean Move(Document document,
                                   Element elementToMove,
                                   XYZ translation)
        {
            try
            {
                // Unlike MoveElement, this never regenerates, and the caller supplies the
                // document, which must be the element's own. The result is true only when the move
                // call returns without throwing.
                ElementTransformUtils.MoveElement(document, elementToMove.Id, translation);
                return true;
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" Move(Document document, Element elementToMove, XYZ translation)  ", ex);
            }
            return false;
        }
        public static void MoveElementToRefresh(Element element)
        {
            try
            {
                Document document = element.Document;
                // A zero translation leaves the element where it is while still sending it through
                // MoveElement. No regeneration follows.
                ElementTransformUtils.MoveElement(document, element.Id, XYZ.Zero);
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" MoveElement(Element element, XYZ translation)  ", ex);
            }
        }
        /// <summary>
        /// This is an extension method that regenerates by default. It returns true only when the
        /// move and any requested regeneration both finish without throwing.
        /// </summary>
        public static Boolean MoveElement(this Element element, XYZ translation, bool regenerate = true)
        {
            try
            {
                Document document = element.Document;
                ElementTransformUtils.MoveElement(document, element.Id, translation);

                if (regenerate == true)
                {
                    DocumentRefreshUtils.RegenerateDocument(document);
                }
                return true;
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" MoveElement(Element element, XYZ translation)  ", ex);
            }
            return false;
        }

        public static void RotateFamilyInstanceAlongLocationLine(UIApplication uiApp, Element relatedElement, FamilyInstance familyInstance)
        {
            try
            {
                // The as-cast yields null for a location curve that is not a Line, such as an arc,
                // and the method then does nothing.
                Line relatedCurve = LocationUtils.GetLocationCurveCurve(relatedElement) as Line;
                if (relatedCurve != null)
                {
                    XYZ point = LocationUtils.GetLocationPointPoint(familyInstance);

                    Line horizontalNormalized = LineUtils.GetHorizontalLineFromStartPoint(relatedCurve);
                    XYZ vectorOfRelatedCurve = VectorUtils.GetVectorOfCurve(horizontalNormalized);
                    XYZ dirVector = VectorUtils.GetFamilyInstanceCrossProduct(familyInstance);
                    // AngleOnPlaneTo gives the counterclockwise angle about dirVector from the
                    // horizontal line direction to FacingOrientation, in the range 0 to 2π.
                    Double angle = vectorOfRelatedCurve.AngleOnPlaneTo(familyInstance.FacingOrientation, dirVector);
                    try
                    {
                        if (Math.Abs(angle) > 0.001)
                        {
                            // The axis passes through the instance's location point along the
                            // reversed dirVector, so turning by angle about it cancels that angle
                            // and leaves the facing on the line direction. Angles up to 0.001 rad
                            // count as already aligned and cause no rotation.
                            Line axis = LineUtils.NewLineUnbound(point, dirVector * -1);
                            // The rotation is applied in the active UI document's document, not
                            // familyInstance.Document, and regenerates afterwards.
                            RotateElement(uiApp.ActiveUIDocument.Document, familyInstance.Id, axis, angle, true);
                        }

                    }
                    catch
                    {
                    }

                }
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" aaaa  ", ex);
            }
        }
        public static void RotateFamilyInstanceAlongLocationLineAndHandOrientation(UIApplication uiApp, Curve curve, FamilyInstance familyInstance, double angle)
        {
            try
            {
                // The curve is reduced to a bound line between its two endpoints, so an arc is
                // treated as its chord.
                Line relatedCurve = LineUtils.NewLineBound(CurveUtils.GetEndPoint(curve, 0), CurveUtils.GetEndPoint(curve, 1));
                if (relatedCurve != null)
                {
                    XYZ point = LocationUtils.GetLocationPointPoint(familyInstance);

                    Line horizontalNormalized = LineUtils.GetHorizontalLineFromStartPoint(relatedCurve);
                    XYZ vectorOfRelatedCurve = VectorUtils.GetVectorOfCurve(horizontalNormalized);
                    XYZ dirVector = VectorUtils.GetFamilyInstanceCrossProduct(familyInstance);
                    Double handAngle = vectorOfRelatedCurve.AngleOnPlaneTo(familyInstance.HandOrientation, dirVector);
                    // Rotating by handAngle − angle about the reversed axis leaves HandOrientation
                    // at angle from the line direction. For example, handAngle π/2 and angle 0
                    // give a π/2 turn that aligns the hand with the line.
                    Double rotationAngle = handAngle - angle;
                    try
                    {
                        if (Math.Abs(rotationAngle) > 0.001)
                        {
                            Line axis = LineUtils.NewLineUnbound(point, dirVector * -1);
                            RotateElement(uiApp.ActiveUIDocument.Document, familyInstance.Id, axis, rotationAngle, true);
                        }

                    }
                    catch
                    {
                    }

                }
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" RotateFamilyInstanceAlongLocationLineAndHandOrientation  ", ex);
            }
        }
        public static Element CopyElement(Element element, XYZ translation)
        {
            Document doc = element.Document;

            // The copy runs in a SubTransaction, which needs an enclosing open Transaction. It is
            // committed only when exactly one id comes back and that id resolves to an element.
            SubTransaction st = new SubTransaction(doc);
            st.Start();
            try
            {
                List<ElementId> ids = ElementTransformUtils.CopyElement(doc, element.Id, translation).ToList();
                if (ids.Count == 1)
                {
                    // Regenerates and refreshes the active view before the new element is looked
                    // up by id.
                    DocumentRefreshUtils.RegenerateWithRefreshActiveView(doc);

                    var copy = CollectorUtils.GetElement(doc, ids[0]);
                    if (copy != null)
                    {
                        st.Commit();
                        return copy;
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" MoveElement(Element element, XYZ translation)  ", ex);
            }
            // This point is reached on an exception, on zero or several new ids, or when the id
            // does not resolve. The rollback discards whatever was copied, and null is returned.
            st.RollBack();
            return null;
        }

        public static ElementSet ArrayWithoutAssociate(Document document, ElementSet elements, int number, bool moveToLast, XYZ moveVec, View view)
        {
            try
            {
                // The Document and View entry overloads only reorder their arguments into the
                // ElementSet overload and turn its exceptions into a logged null.
                return ArrayWithoutAssociate(elements, document, view, moveToLast, moveVec, number);
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" ArrayWithoutAssociate(Document document, ElementSet elements, int number, bool moveToLast, XYZ moveVec, View view)  ", ex);
            }
            return null;
        }

        public static ElementSet ArrayWithoutAssociate(View view, ElementSet elements, int number, bool moveToLast, XYZ moveVec)
        {
            try
            {
                return ArrayWithoutAssociate(elements, view.Document, view, moveToLast, moveVec, number);
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" ArrayWithoutAssociate(View view, ElementSet elements, int number, bool moveToLast, XYZ moveVec)  ", ex);
            }
            return null;
        }
        public static ElementSet ArrayWithoutAssociate(Element element, Document document, View view, bool moveToLast, XYZ moveVector, int number)
        {
            ElementSet newList = new ElementSet();
            List<ElementId> list = new List<ElementId>();
            // moveToLast only chooses which ArrayAnchorMember goes to LinearArray, while count and
            // vector pass through unchanged. There is no exception handling here, so failures
            // reach the caller.
            if (moveToLast)
            {
                list = LinearArray.ArrayElementWithoutAssociation(document, view, element.Id, number, moveVector, ArrayAnchorMember.Last).ToList();
            }
            else
            {
                list = LinearArray.ArrayElementWithoutAssociation(document, view, element.Id, number, moveVector, ArrayAnchorMember.First).ToList();
            }
            // Ids that CollectorUtils.GetElement cannot resolve are dropped, so the set may hold
            // fewer elements than the ids returned.
            foreach (ElementId id in list)
            {
                Element elem = CollectorUtils.GetElement(document, id);
                if (elem != null)
                {
                    newList.Insert(elem);
                }
            }

            return newList;
        }
        public static ElementSet ArrayWithoutAssociate(ElementSet elementSet, Document document, View view, bool moveToLast, XYZ moveVector, int number)
        {
            ElementSet newList = new ElementSet();
            List<ElementId> list = new List<ElementId>();
            foreach (Element element in elementSet)
            {
                if (element.Id != null)
                {
                    list.Add(element.Id);
                }
            }
            // An empty input set skips the array call and returns an empty ElementSet rather than
            // null.
            if (list != null && list.Count > 0)
            {
                List<ElementId> ids = new List<ElementId>();
                if (moveToLast)
                {
                    ids = LinearArray.ArrayElementsWithoutAssociation(document, view, list, number, moveVector, ArrayAnchorMember.Last).ToList();
                }
                else
                {
                    ids = LinearArray.ArrayElementsWithoutAssociation(document, view, list, number, moveVector, ArrayAnchorMember.First).ToList();
                }
                foreach (ElementId id in ids)
                {
                    Element elem = CollectorUtils.GetElement(document, id);
                    if (elem != null)
                    {
                        newList.Insert(elem);
                    }
                }
            }
            return newList;
        }

        /// <summary>
        /// Always anchors on First. Null entries are skipped, and a failing lookup drops only that
        /// one element. A null return means the array call itself failed, while an empty set means
        /// nothing resolved.
        /// </summary>
        public static ElementSet ArrayElementsWithoutAssociation(View view, ElementSet selElementSet, int count, XYZ translationToAnchorMember)
        {
            try
            {
                ElementSet newList = new ElementSet();
                Document document = view.Document;
                List<ElementId> elementsIdsToCopy = new List<ElementId>();
                foreach (Element el in selElementSet)
                {
                    try
                    {
                        if (el != null)
                        {
                            elementsIdsToCopy.Add(el.Id);
                        }
                    }
                    catch
                    {

                    }
                }

                ICollection<ElementId> writtenElementsIds = LinearArray.ArrayElementsWithoutAssociation(document, view, elementsIdsToCopy, count, translationToAnchorMember, ArrayAnchorMember.First);

                foreach (ElementId id in writtenElementsIds)
                {
                    try
                    {
                        Element elem = CollectorUtils.GetElement(document, id);
                        if (elem != null)
                        {
                            newList.Insert(elem);
                        }
                    }
                    catch
                    {
                    }
                }
                return newList;
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" aaaa  ", ex);
            }
            return null;
        }
        /// <summary>
        /// Single-element variant in which the caller picks the anchor member. It returns null on
        /// failure and otherwise only the copies whose ids resolve.
        /// </summary>
        public static ElementSet ArrayElementWithoutAssociation(View view, ElementId id, int count, XYZ translationToAnchorMember, ArrayAnchorMember arrayAnchorMember)
        {
            try
            {
                ElementSet newList = new ElementSet();
                Document document = view.Document;
                ICollection<ElementId> writtenElementsIds = LinearArray.ArrayElementWithoutAssociation(document, view, id, count, translationToAnchorMember, arrayAnchorMember);

                foreach (ElementId writtenId in writtenElementsIds)
                {
                    try
                    {
                        Element elem = CollectorUtils.GetElement(document, writtenId);
                        if (elem != null)
                        {
                            newList.Insert(elem);
                        }
                    }
                    catch
                    {
                    }
                }
                return newList;
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" aaaa  ", ex);
            }
            return null;
        }

    }
}
