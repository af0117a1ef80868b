/*
 * Plain data holders: one model curve paired with a list of element records, each carrying an
 * element, a mark string and an id string.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace FenveRex.Extentions.Common.Controls.SortMark.Config
{
    public class SortCurvesData
    {
        public ModelCurve Curve;
        public List<ElementData> Elements;

        /// <summary>
        /// Elements is left null here, so callers must create the list before adding records.
        /// </summary>
        public SortCurvesData()
        {
            
        }
    }

    public class ElementData
    {
        public Element Element;
        public string SMmark;
        public string ElementUID;
    }
}
