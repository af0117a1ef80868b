/*
 * Adapts the shared grid-to-Revit element manager for quantity analysis. It uses the panel-hosted
 * base constructor, and it offers a way to mark the manager as loaded without building the
 * checkbox, the context menu or the event hooks that the base class sets up.
 */
using System;
using System.Windows.Forms;

using FenveRex.Extentions.Common.Controls;

using Autodesk.Revit.UI;

namespace FenveRex.Extentions.BID.AnalyzeQuantities
{
    class BidBrowserElementManagerAQ1 : BidBrowserElementManager
    {
        public BidBrowserElementManagerAQ1(
                                        BidBrowser formBidBrowser,
                                        String elementObjectColumnName,
                                        UIApplication uiApp,
                                        Panel panel
                                        )
            : base(formBidBrowser, elementObjectColumnName, uiApp, panel)
        {
        }

        private void miShowElementById_Click(object sender, EventArgs e)
        {
            //nothing
        }

        /// <summary>
        /// marca el gestor como cargado sin generar los controles visuales
        /// </summary>
        public void GenerateMenuDl()
        {
            // Only the flag is set. No handlers are attached, so grid selection, tree selection
            // and form closing do not reach the Revit document through this path.
            _isLoaded = true;
        }
    }
}
