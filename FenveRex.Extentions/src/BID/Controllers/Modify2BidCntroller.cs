/*
 * Adds two commands to the grid's context menu in an element browser and shows each one only when
 * the whole selection suits it. Initialization keeps the application and document, hooks the grid
 * menu's Opening event, runs the base setup and then builds the two menu items. On each opening,
 * the categories of the selected elements decide which items are visible. Each click handler works
 * on the current selection and closes the hosting form when it is a MODIFY2_TEST and the action
 * went through.
 */
using FenveRex.Extentions.Common.Controls;
using FenveRex.Extentions.Common.Controls.DefineConnections;
using FenveRex.Extentions.Common.Controls.Modify2.Controllers;
using FenveRex.Extentions.Common.Interfaces;
using Autodesk.Revit.DB;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace FenveRex.Extentions.BID.Controllers
{
    public class Modify2BidCntroller : Modify2CommonCommandsCntroller, IModifyElementsController2
    {
        Autodesk.Revit.UI.UIApplication _uiApp;
        Autodesk.Revit.DB.Document _document;

        protected ToolStripMenuItem menuItemDefineConnections;
        protected ToolStripMenuItem menuItemDrawAreaBoundaries;
        /// <summary>
        /// The Opening handler is attached before the menu items exist, so InitalizeMenu must
        /// finish before the menu is first opened, because Grid_Opening sets properties on both
        /// item fields.
        /// </summary>
        void IModifyElementsController2.InitController(ref ElementBrowserModify2 elementBrowser)
        {
            _elementBrowser = elementBrowser;
            _uiApp = _elementBrowser.uiApp;
            _document = _elementBrowser.uiApp.ActiveUIDocument.Document;
            GridContextMenu = elementBrowser.bidBrowser.GridContextMenu;
            GridContextMenu.Opening += new CancelEventHandler(Grid_Opening);
            createClassificationMenu = false;
            base.InitController(ref elementBrowser);
            InitalizeMenu();
        }

        /// <summary>
        /// Each flag starts true and is cleared by any selected element outside its category, so an
        /// item shows only if every element matches. A null element or category clears both flags.
        /// For a beam plus a model line, both flags end false and neither item shows. An empty
        /// selection leaves both flags true, so both items show.
        /// </summary>
        private void Grid_Opening(object sender, System.EventArgs e)
        {
            const int FramingCategoryId = (int)Autodesk.Revit.DB.BuiltInCategory.OST_StructuralFraming;
            const int LinesCategoryId = (int)Autodesk.Revit.DB.BuiltInCategory.OST_Lines;
            bool enableFramingMenu = true;
            bool enableAreaBoundariesMenu = true;
            menuItemDefineConnections.Visible = false;
            List<Element> selectedElements = _elementBrowser.GetSelectedElements();
            foreach (Element element in selectedElements)
            {
                if (element == null || element.Category == null)
                {
                    enableFramingMenu = false;
                    enableAreaBoundariesMenu = false;
                    continue;
                }
                if (element.Category.Id.IntegerValue != FramingCategoryId)
                {
                    enableFramingMenu = false;
                }

                if (element.Category.Id.IntegerValue != LinesCategoryId)
                {
                    enableAreaBoundariesMenu = false;
                }
            }

            menuItemDefineConnections.Visible = enableFramingMenu;
            menuItemDrawAreaBoundaries.Visible = enableAreaBoundariesMenu;
        }

        void InitalizeMenu()
        {

            menuItemDefineConnections = new ToolStripMenuItem();
            menuItemDefineConnections.Name = "menuItemDefineConnections";
            menuItemDefineConnections.Size = new System.Drawing.Size(203, 22);
            menuItemDefineConnections.Text = Mui.Localization.GetString("DefineConnectionsForm");
            menuItemDefineConnections.Click +=
                new System.EventHandler(DefineConnections_Click);

            menuItemDrawAreaBoundaries = new ToolStripMenuItem();
            menuItemDrawAreaBoundaries.Name = "menuItemDrawAreaBoundaries";
            menuItemDrawAreaBoundaries.Size = new System.Drawing.Size(203, 22);
            menuItemDrawAreaBoundaries.Text = Mui.Localization.GetString("menuItemDrawAreaBoundaries");
            menuItemDrawAreaBoundaries.Click +=
                new System.EventHandler(DrawAreaBoundaries_Click);

            // Both items go in at the same index, and the second insert pushes the first one down.
            // The menu then reads DefineConnections, DrawAreaBoundaries,
            // menuItemSetFramingLocationMark. If no item has that name, neither new item is added
            // to the menu.
            for (int i = 0; i < GridContextMenu.Items.Count; i++)
            {
                if (GridContextMenu.Items[i].Name == "menuItemSetFramingLocationMark")
                {
                    GridContextMenu.Items.Insert(i, menuItemDrawAreaBoundaries);
                    GridContextMenu.Items.Insert(i, menuItemDefineConnections);
                    break;
                }

            }
            return;
        }

        private void DrawAreaBoundaries_Click(object sender, System.EventArgs e)
        {
            // A Revit SubTransaction can only start inside an already open Transaction on the
            // document.
            SubTransaction st = new SubTransaction(_document);
            st.Start();
            try
            {
                AreaManager areaMan = new AreaManager(_document);

                List<Element> selectedElements = _elementBrowser.GetSelectedElements();

                Autodesk.Revit.UI.Result result = areaMan.DrawAreaBoundaryCurves(selectedElements);

                // Only a Succeeded result commits and returns early. Any other result, or an
                // exception, reaches the rollback below.
                if (result == Autodesk.Revit.UI.Result.Succeeded)
                {
                    st.Commit();
                   
                    var f = _elementBrowser.FindForm() as MODIFY2_TEST;
                    if (f != null)
                    {
                        // DialogResult is set before Close so that the code that opened the form
                        // with ShowDialog sees OK.
                        f.DialogResult = DialogResult.OK; 
                        f.Close(); ;
                    }
                    return;
                }

            }
            catch (System.Exception ex)
            {

                // The exception is logged and swallowed, and control falls through to the
                // rollback.
                NordeMex.DebugUtilities.DebugUtils.WriteLine(" aaaaaa  ", ex, this);
            }
            st.RollBack();

        }

        private void DefineConnections_Click(object sender, System.EventArgs e)
        {
            DefineConnectionsForm defConnForm = new DefineConnectionsForm(Mui.Localization.GetString("DefineConnectionsForm"));
            // ShowDialog blocks until the dialog closes, and loads are applied only when it closes
            // with OK.
            defConnForm.ShowDialog();
            if (defConnForm.DialogResult == System.Windows.Forms.DialogResult.OK)
            {
                SetLoad setLoad = new SetLoad(_uiApp);
                var selectedElements = _elementBrowser.GetSelectedElementInfoCSs();
                // The selected rule from cbAccordingTo is passed as a string, along with the
                // good-cooperation checkbox state.
                setLoad.SetLoads(selectedElements, defConnForm.cbAccordingTo.SelectedValue.ToString(), defConnForm.checkBoxGoodCooperation.Checked);

               var f = _elementBrowser.FindForm() as MODIFY2_TEST;
                if (f != null)
                {
                    // The active view is regenerated and refreshed before the form closes. This
                    // handler reports success through ExitCode, whereas the area-boundary handler
                    // sets DialogResult.
                    NordeMex.ElementUtils.DocumentRefreshUtils.RegenerateWithRefreshActiveView(_uiApp.ActiveUIDocument);
                    f.ExitCode = NordeMex.Global.FormExitCodes.OK_Exit;
                    f.Close();
                }

            }

            return;

        }
   

    }
}
