/*
 * A subclass of the interference-check element manager that replaces only the tree-selection
 * handler. It runs the section-box update straight away on the calling thread, not through the
 * queued-task delegate, and opens no transaction of its own. Every constructor argument is passed
 * unchanged to the base.
 */
using Tallenex.Mui;
using Tallenex.Products;
using FenveRex.Extentions.Common.Controls;
using NordeMex.ElementExtentions;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Windows.Forms;
using Panel = System.Windows.Forms.Panel;

namespace FenveRex.Extentions.Utilities
{
    public class InterFerenceCheck_Bem : InterFerenceCheck_BidBrowserElementManager
    {
        public InterFerenceCheck_Bem(BidBrowserModify2 formBidBrowser, string elementObjectColumnName, UIApplication uiApp, Panel panel, string transactionName , Action<Action> enqueTasksModeless)
                : base(formBidBrowser,
                        elementObjectColumnName,
                        uiApp,
                        panel,
                        transactionName,
                        enqueTasksModeless)
        {

        }

        public override void _bidBrowser_TreeAfterSelect(object sender, EventArgs e)
        {
            try
            {
                // When the dynamic box is on, it is refit to the grid's elements without the base
                // class's check of _deleteCompleted.
                if (_dynamicSectionBoxStatus)
                {
                    _dynamicSectionBox.BoxLevelsWithSelectedElements(_bidBrowser.dataGridView, _objectColumnName, _document);
                }
                else
                {
                    // The reset runs only if a box object exists, so a box that was never created
                    // leaves the view untouched.
                    if (_dynamicSectionBox != null)
                    {
                        _dynamicSectionBox.ResetSectionBox();
                        _uidoc.RefreshActiveView();
                    }
                }
            }
            catch
            {

            }
        }
    }
}
