using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace FenveRex.Extentions.Common.Controls
{
    /// <summary>
    /// The family search of the family type browser (MCategoryBrowserForm): the search of FamilySearchControl1 whose
    /// callback also gets whether a search without hits is to be told (false for the browser's own reset search),
    /// and which knows the document the browser shows.
    /// </summary>
    public class MFamilySearchControl1 : FamilySearchControl1
    {
        private Delegate _foundFamilies;
        private bool _showMessage = true;
        private Document _document;

        public void SetDocument(Document document)
        {
            _document = document;
        }

        public new void SetSearchCallback(Delegate d)
        {
            _foundFamilies = d;
            base.SetSearchCallback(new Action<HashSet<ElementId>, SearchRequestManager>(FoundFamilies));
        }

        private void FoundFamilies(HashSet<ElementId> families, SearchRequestManager searchRequest)
        {
            _foundFamilies.DynamicInvoke(families, searchRequest, _showMessage);
        }

        public void SearchBySearchRequest(SearchRequestManager searchRequest, bool showMessage)
        {
            _showMessage = showMessage;
            try
            {
                SearchBySearchRequest(searchRequest);
            }
            finally
            {
                _showMessage = true;
            }
        }
    }
}
