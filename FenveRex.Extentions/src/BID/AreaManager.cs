/*
 * Turns selected model or detail lines into area boundary lines while an area plan is the active
 * view. DrawAreaBoundaryCurves first checks the whole selection and cancels with a warning on the
 * first failure. The selection must be non-empty and all of one kind matching the first element,
 * and model lines must sit on the area plan's level. Only after every element passes are boundary
 * curves drawn from copies of the source geometry and the source lines deleted, so a cancelled
 * call leaves the document untouched. The number of lines created is reported at the end.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using NordeMex.ElementExtentions;
using NordeMex.Geometry;
using NordeMex.ElementUtils;
using Tallenex.Mui;
using FenveRex.Extentions.Utilities;

namespace FenveRex.Extentions.BID
{
    public class AreaManager
    {
        /// <summary>
        /// Document that receives the new boundary lines and from which the source lines are
        /// deleted.
        /// </summary>
        private Document _document;

        public AreaManager(Document document)
        {
            _document = document;
        }

        public Autodesk.Revit.UI.Result DrawAreaBoundaryCurves(List<Element> els)
        {
            if (els == null || els.Count == 0)
            {
                MessageBoxUtilities.ShowMessage1(Localization.GetString("messageNoLinesSelected", "No lines selected."),
                    MessageBoxIcon.Warning, true);
                return Autodesk.Revit.UI.Result.Cancelled;
            }
            // The first element sets the mode: every other element must be the same kind, model
            // curve or detail curve.
            Element style = els[0];

            string areaPlanLevel = null;
            ViewPlan vp = _document.ActiveView as ViewPlan;
            if (vp == null || vp.ViewType != ViewType.AreaPlan)
            {
                MessageBoxUtilities.ShowMessage1(Localization.GetString("messageAreaPlanMustBeSelected", 
                    "Area Plan must be selected for Model Curves."), MessageBoxIcon.Warning, true);
                return Autodesk.Revit.UI.Result.Cancelled;
            }
            ElementInfoCS info;
            // Only model lines are compared with the area plan's level. For detail lines
            // areaPlanLevel stays null, and the level check below is skipped because mc is null.
            if (style is ModelCurve)
            {
                info = new ElementInfoCS(vp, true);
                areaPlanLevel = info.Level;
            }

            List<ElementInfoCS> edges = new List<ElementInfoCS>();
            foreach (Element e in els)
            {
                if (!(e is ModelCurve || e is DetailCurve))
                {
                    MessageBoxUtilities.ShowMessage1(Localization.GetString("messageSelectedElementsMustBeModelCurveOrDetailCurve", 
                        "Selected elements must be Model Curve or Detail Curve."), MessageBoxIcon.Warning, true);
                    return Autodesk.Revit.UI.Result.Cancelled;
                }
                if (style is ModelCurve && !(e is ModelCurve))
                {
                    MessageBoxUtilities.ShowMessage1(Localization.GetString("messageAllLinesMustBeSameType", "All lines must be same type"), 
                        MessageBoxIcon.Warning, true);
                    return Autodesk.Revit.UI.Result.Cancelled;
                }
                if (style is DetailCurve && !(e is DetailCurve))
                {
                    MessageBoxUtilities.ShowMessage1(Localization.GetString("messageAllLinesMustBeSameType", "All lines must be same type"), 
                        MessageBoxIcon.Warning, true);
                    return Autodesk.Revit.UI.Result.Cancelled;
                }

                info = new ElementInfoCS(e, true);
                if (info != null)
                {
                    ModelCurve mc = info.Element as ModelCurve;
                    if (mc != null && info.Level != areaPlanLevel)
                    {
                        MessageBoxUtilities.ShowMessage1(Localization.GetString("messageModelCurvesMustBeInTheSameLevelAsAreaPlan", 
                            "Model Curves must be in the same level as Area Plan."), MessageBoxIcon.Warning, true);
                        return Autodesk.Revit.UI.Result.Cancelled;
                    }

                    edges.Add(info);
                }
            }

            List<ModelCurve> lines = new List<ModelCurve>();
            // A detail line is redrawn in its own owner view, not the active one, and only when
            // that view is a plan with an area scheme. Otherwise the line is left in place and
            // nothing is drawn for it.
            if (style is DetailCurve)
            {
                foreach (ElementInfoCS eInfo in edges)
                {
                    Curve c = eInfo.Element.LocationCurveCurve().Clone();
                    vp = CollectorUtils.GetElement(eInfo.Element.Document, eInfo.Element.OwnerViewId) as ViewPlan;
                    if (vp != null && vp.AreaScheme != null)
                    {
                        ModelCurve mc = _document.DrawAreaBoundaryCurve(c, vp);
                        if (mc != null)
                        {
                            lines.Add(mc);
                        }
                        // The source line is deleted even when DrawAreaBoundaryCurve returned
                        // null.
                        _document.DeleteElement(eInfo.Element);
                    }
                }
            }
            else if (style is ModelCurve)
            {
                foreach (ElementInfoCS eInfo in edges)
                {
                    Curve c = eInfo.Element.LocationCurveCurve().Clone();
                    // All model lines are redrawn in the active area plan, whose level they were
                    // checked against.
                    ModelCurve mc = _document.DrawAreaBoundaryCurve(c, vp);
                    if (mc != null)
                    {
                        lines.Add(mc);
                    }
                    _document.DeleteElement(eInfo.Element);
                }
            }

            // Only curves that were actually drawn are counted. With three detail lines of which
            // two sit in area plan views, the message reads "2 area boundary lines have been
            // added."
            if (lines != null && lines.Count > 0)
            {
                string msg = Localization.GetString("messageAreaBoundaryLinesHaveBeenAdded.", "{0} area boundary lines have been added.");
                string count = lines.Count.ToString();
                MessageBoxUtilities.ShowMessage1(string.Format(msg, count), MessageBoxIcon.Information, true);
            }

            // Succeeded is returned even when no line was drawn.
            return Autodesk.Revit.UI.Result.Succeeded;
        }
    }
}
