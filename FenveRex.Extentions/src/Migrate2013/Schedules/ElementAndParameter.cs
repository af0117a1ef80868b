/*
 * Holds a Revit element together with the id of one of its parameters and a flag, as a plain
 * mutable data holder with no logic of its own.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

namespace FenveRex.Extentions.Migrate2013.Schedules
{
    public class ElementAndParameter
    {
        #region Fields
        Element element;
        ElementId parameterId;
        bool isTotalParameter;
        #endregion

        #region Properties

        public bool IsTotalParameter
        {
            get { return isTotalParameter; 
            }
            set { isTotalParameter = value; }
        }
        public Element Element
        {
            get { return element; }
            set { element = value; }
        }
        public ElementId ParameterId
        {
            get { return parameterId; }
            set { parameterId = value; }
        }

        #endregion

        #region Constructors
        /// <summary>
        /// The flag defaults to false, so two-argument calls create a holder with IsTotalParameter
        /// off; no argument is checked for null.
        /// </summary>
        public ElementAndParameter(Element element, ElementId parameterId, bool isTotalParameter = false)
        {
            this.element = element;
            this.parameterId = parameterId;
            this.isTotalParameter = isTotalParameter;
        }
        #endregion

    }
}
