/*
 * Sums, for each given element, the areas of the energy-analysis openings hosted by that element.
 * Each overload builds a Revit EnergyAnalysisDetailModel of the document captured at construction
 * and reads its analytical openings once. It then matches each opening to its host element by
 * UniqueId. One overload writes each sum into a named parameter and regenerates the document. The
 * other returns element/sum pairs. Only the UIApplication constructor sets the document, and in
 * both overloads the model is disposed and a garbage collection forced whether or not the work
 * failed.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Analysis;
using Autodesk.Revit.UI;
using System.Linq;
using NordeMex.DebugUtilities;
using NordeMex.ElementUtils;
using NordeMex.ElementUtils.StorageClasses;

namespace FenveRex.Extentions.LORRIREX.ModifyElementsMenuItems
{
    public class CalculateAreas
    {
        private UIApplication _uiApp;
        private Document _document;

        /// <summary>
        /// Leaves both fields null, so a Calculate call on this instance reaches the catch block
        /// instead of producing sums.
        /// </summary>
        public CalculateAreas()
        {

        }

        public CalculateAreas(UIApplication uiApp)
        {
            _uiApp = uiApp;
            // The document is taken once here, so later calls keep using it even if another
            // document becomes active.
            _document = uiApp.ActiveUIDocument.Document;
        }

        public void Calculate(List<Element> elements, string parameterName)
        {
            EnergyAnalysisDetailModel model = null;
            try
            {
                // Both overloads build the model with identical options, so a written sum and a
                // returned sum agree for the same element.
                var options = new EnergyAnalysisDetailModelOptions();
                options.SimplifyCurtainSystems = true;
                options.IncludeShadingSurfaces = false;
                model = EnergyAnalysisDetailModel.Create(_document, options);

                // Materialized once, so the openings are not rebuilt for each element of the outer
                // loop.
                List<EnergyAnalysisOpening> analyticalOpenings = model.GetAnalyticalOpenings().ToList();

                foreach (Element element in elements)
                {
                    // Each opening's host is resolved through OriginatingElementId.HostElementId,
                    // and openings whose host resolves to null are dropped. Example: a wall
                    // hosting openings of 12.0 and 8.5 sums to 20.5, in the model's internal area
                    // units.
                    var openingElements = analyticalOpenings
                        .Select(item => new { item, elem = CollectorUtils.GetElement(_document, item.OriginatingElementId.HostElementId) })
                        .Select(a => new { item = a, area = a.item.GetPolyloop().ComputeArea() })
                        .Where(a => a.item.elem != null && element.UniqueId == a.item.elem.UniqueId)
                        .Select(a => new { obj = a.item.item, area = a.area });

                    // An element with no matching opening keeps 0.0, so its parameter is still
                    // written, as zero.
                    var sum = 0.0;
                    foreach (var openingElement in openingElements)
                        sum += openingElement.area;

                    // Written per element, so an exception part-way leaves earlier elements
                    // updated and later ones unchanged.
                    ParameterUtils.SetParameterValue(element, parameterName, sum);
                }

                // One regeneration after all parameter writes rather than one per element.
                DocumentRefreshUtils.RegenerateDocument(_document);
            }
            catch (Exception ex)
            {
                // The exception is only logged, so callers cannot tell a failed run from a
                // successful one.
                DebugUtils.WriteLine(" Calculate(List<Element> elements, string parameterName)  ", ex);
            }
            finally
            {

                // The inner try keeps a failure while disposing from leaving the finally block.
                try
                {
                    if (model != null)
                        model.Dispose();

                    System.GC.Collect();
                }
                catch { }
            }

        }

        /// <summary>
        /// Calculates the area of the openings hosted by each element.
        /// Returns elements with elementAndObject class.
        /// </summary>
        /// <param name="elements"></param>
        /// <returns></returns>
        public List<ElementAndObject> Calculate(List<Element> elements)
        {
            // Return List of ElementAndObject
            List<ElementAndObject> elementAndObjectList = new List<ElementAndObject>();
            EnergyAnalysisDetailModel model = null;
            try
            {
                var options = new EnergyAnalysisDetailModelOptions();
                options.SimplifyCurtainSystems = true;
                options.IncludeShadingSurfaces = false;
                model = EnergyAnalysisDetailModel.Create(_document, options);

                List<EnergyAnalysisOpening> analyticalOpenings = model.GetAnalyticalOpenings().ToList();

                foreach (Element element in elements)
                {
                    var openingElements = analyticalOpenings.Select(item => new { item, elem = CollectorUtils.GetElement(_document, item.OriginatingElementId.HostElementId) })
                        .Select(a => new { item = a, area = a.item.GetPolyloop().ComputeArea() })
                        .Where(a => a.item.elem != null && element.UniqueId == a.item.elem.UniqueId)
                        .Select(a => new { obj = a.item.item, area = a.area });

                    var sum = 0.0;
                    foreach (var openingElement in openingElements)
                        sum += openingElement.area;

                    // One entry per input element, in input order, including zero sums.
                    elementAndObjectList.Add(new ElementAndObject(element, sum));
                }
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" Calculate(List<Element> elements, string parameterName)  ", ex);
            }
            finally
            {

                try
                {
                    if (model != null)
                        model.Dispose();

                    System.GC.Collect();
                }
                catch { }
            }
            // After an exception this is the partial list built before it.
            return elementAndObjectList;
        }
    }
}
