using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using FenveRex.Extentions.Common.Forms;
using NordeMex.ElementExtentions;
using NordeMex.GlobalConstants;

namespace FenveRex.Extentions.Common.Controls
{
    /// <summary>
    /// The older element browser (its designer names it "ElementBrowser"), as its hosts call it: built
    /// with its selected-parameters file, then filled with elements (or, with none given, with those
    /// of the categories the user picks) through ElementsToDataTable, shown in its BidBrowser.
    /// </summary>
    public partial class ElementBrowserCompact
    {
        // The caption suffix of the host form: " - Category" when all elements share one category.
        public string CategoryName = string.Empty;

        public ElementBrowserCompact(string specifiedParametersFileName) : this()
        {
            if (!DesignMode)
            {
                Init(specifiedParametersFileName);
            }
        }

        public virtual bool Init(UIApplication uiApp, List<Document> allDocuments, List<ElementInfoCS> elements, HashSet<ElementInfoCS> selectedElements)
        {
            return Init(uiApp, allDocuments, elements, selectedElements, null, this.controler, _bem != null, AddBidGoupingParameters);
        }

        public virtual bool Init(UIApplication uiApp, List<Document> allDocuments, List<ElementInfoCS> elements, HashSet<ElementInfoCS> selectedElements,
            SelectCategoryModify2 form, ElementInfoControler controler, bool includeElementManager, bool addBidGoupingParameters)
        {
            this.uiApp = uiApp;
            this._allDocuments = allDocuments;
            if (controler != null)
            {
                this.controler = controler;
            }
            AddBidGoupingParameters = addBidGoupingParameters;
            allParameters = new Dictionary<string, ParameterInfo>();
            hiddenColumns = new HashSet<string>();
            commonParameters = new Dictionary<string, ParameterInfo>(allParameters);

            // With no elements given the user picks categories; cancelling ends Init with false.
            if (elements.Count == 0)
            {
                if (form == null)
                {
                    form = new SelectCategoryModify2(uiApp);
                }
                if (form.ShowDialog() != DialogResult.OK)
                {
                    return false;
                }
                elements = form.CategoryElements;
                foreach (ElementInfoCS element in elements)
                {
                    selectedElements.Add(element);
                }
            }

            HashSet<string> categoryNames = new HashSet<string>(elements.Select(e => e.Category));
            CategoryName = categoryNames.Count == 1 ? " - " + categoryNames.First() : string.Empty;

            _dataTable = new ElementsToDataTable(false).BuildTable(elements, hiddenColumns, ref allParameters, ref commonParameters, allDocuments, AddBidGoupingParameters);
            if (_dataTable == null)
            {
                return false;
            }
            _allElements = elements.Select(e => e.Element).ToList();
            this.selectedElements = new HashSet<Element>(selectedElements.Select(e => e.Element));

            bidBrowser.Init(uiApp, _dataTable, selectedParameters, (BidBrowserControler)this.controler, elements, allDocuments);
            if (includeElementManager && _bem == null)
            {
                _bem = new BidBrowserElementManagerCompact(bidBrowser, GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid, uiApp);
                _bem.GenerateElementSelectionFunction();
            }
            return true;
        }

        // The element of a row: ElementsToDataTable keeps the ElementInfoCS, older tables the Element.
        private static Element ElementOf(object value)
        {
            return value as Element ?? (value as ElementInfoCS)?.Element;
        }
    }
}
