/*
 * Regenerates Revit documents and refreshes the active view, accepting a Document, UIDocument or
 * UIApplication and funnelling each into Document.Regenerate and UIDocument.RefreshActiveView.
 * Failures are logged through DebugUtils or swallowed, so callers see no exception from the
 * guarded paths.
 */
using System;
using NordeMex.DebugUtilities;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace NordeMex.ElementUtils
{
    public static class DocumentRefreshUtils
    {

        public static void RegenerateDocument(this Document document)
        {
            try
            {
                if (document != null)
                    document.Regenerate();
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" RegenerateDocument(Document document)  ", ex);
            }
        }
        /// <summary>
        /// Not guarded: a missing active UI document throws here, before the inner null check is
        /// reached.
        /// </summary>
        public static void RegenerateDocument(Autodesk.Revit.UI.UIApplication uiApp)
        {
            RegenerateDocument(uiApp.ActiveUIDocument.Document);
        }
        /// <summary>
        /// need to refresh it with an additional UIDocument
        /// </summary>
        public static void RegenerateWithRefreshActiveView(Autodesk.Revit.UI.UIDocument document)
        {
            try
            {
                // Regeneration comes first so the refresh draws the updated model.
                RegenerateDocument(document.Document);
                document.RefreshActiveView();
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" RegenerateWithRefreshActiveView(UIDocument document)  ", ex);
            }
        }
        /// <summary>
        /// need to refresh it with an additional UIDocument
        /// </summary>
        public static void RegenerateWithRefreshActiveView(Autodesk.Revit.UI.UIApplication uiApp)
        {
            UIDocument uidoc = uiApp.ActiveUIDocument;
            RegenerateWithRefreshActiveView(uidoc);
        }
        public static void RegenerateWithRefreshActiveView(Document document)
        {
            try
            {
                // Wraps the plain document in a UIDocument only to reach RefreshActiveView.
                UIDocument UiDoc = new UIDocument(document);
                RegenerateWithRefreshActiveView(UiDoc);
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" RegenerateWithRefreshActiveView(Document _document)  ", ex);
            }
        }

        /// <summary>
        /// Only redraws the view; unlike the methods above, it does not regenerate.
        /// </summary>
        public static void RefreshActiveView(UIDocument uIDocument)
        {
            try
            {
                if (uIDocument != null)
                {
                    uIDocument.RefreshActiveView();
                }
            }
            catch { }
        }
    }
}
