/*
 * Runs click-until-done sessions for wall ends. Each public Start method prompts the user to pick
 * a wall and splits the picked reference into the wall and the clicked global point. It then works
 * out which end of the wall was clicked and passes the wall to one WallJoinsManager operation:
 * shorten, lengthen, reverse or change gap. The gap distance comes from WallJoinsConfiguration,
 * read once before the loop. Prompting repeats until a pick yields no reference, no wall or no
 * point.
 */
using System.Collections.Generic;
using System.Linq;
using FenveRex.Extentions.BID.WallJoins.Configuration;
using static NordeMex.ElementUtils.SelectionFilter;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using NordeMex.ElementUtils;
using Tallenex.Mui;

namespace FenveRex.Extentions.BID.WallJoins.AutoClick
{
    public class AutoJoinUnjoinManager
    {
        #region Fields
        /// <summary>
        /// Source of the active document, used for element lookup, selection prompts and
        /// transactions.
        /// </summary>
        private readonly UIApplication _uiApp;

        private readonly List<Wall> _selectedWalls;
  
        #endregion

        #region Ctor
        public AutoJoinUnjoinManager(UIApplication uiApp, List<Wall> selectedWalls)
        {
            _uiApp = uiApp;
            this._selectedWalls = selectedWalls;
        } 
        #endregion

        #region Methods
        /// <summary>
        /// Start shorten operation using values from configuration
        /// </summary>
        public void StartShorten()
        {
            Wall wall;
            XYZ point;
            Reference r = null;
            // The first prompt happens before the loop, so if it yields no reference, no wall is
            // touched.
            r = GetWallEndFromSelection();

            // Loaded once per session; its GapDistanceInFeet is passed on every click.
            WallJoinsConfiguration cfg = WallJoinsConfiguration.GetConfiguration();

            Transaction t = new Transaction(_uiApp.ActiveUIDocument.Document, "aa");
            WallJoinsManager wjm = new WallJoinsManager(_uiApp);
            while (r != null)
            {
                this.GetWallAndPoint(r, out wall,out point);
                // Both this exit and the point check below end the whole session, not just the
                // current click.
                if (wall == null)
                {
                    break;
                }
                if (point == null)
                {
                    return;
                }

                // The end to act on is derived from where along the wall the user clicked; the
                // user never picks the end separately.
                Enums.WallEndType endType = WallUtilities.GetWallEndFromClickedPoint(wall, point);
                        
                wjm.ClickOnWallShorthen(wall, endType, cfg.GapDistanceInFeet);
                // Re-prompts at the bottom of the loop, so the session continues until a prompt
                // yields no reference.
                r = GetWallEndFromSelection();
            }
        }

        /// <summary>
        /// Start lentgen operation using value from configuration
        /// </summary>
        public void StartLengthen()
        {
            Wall wall;
            XYZ point;
            Reference r = null;
            r = GetWallEndFromSelection();

            WallJoinsConfiguration cfg = WallJoinsConfiguration.GetConfiguration();

            Transaction t = new Transaction(_uiApp.ActiveUIDocument.Document, "aa");
            WallJoinsManager wjm = new WallJoinsManager(_uiApp);
            while (r != null)
            {
                this.GetWallAndPoint(r, out wall, out point);
                if (wall == null)
                {
                    break;
                }
                if (point == null)
                {
                    return;
                }

                Enums.WallEndType endType = WallUtilities.GetWallEndFromClickedPoint(wall, point);

                // Same flow as shortening, but calls the lengthen operation with the configured
                // gap.
                wjm.ClickOnWallLengthen(wall, endType, cfg.GapDistanceInFeet);
                r = GetWallEndFromSelection();
            }
        }

        /// <summary>
        /// Start reverse operation.
        /// </summary>
        public void StartReverse()
        {
            Wall wall;
            XYZ point;
            Reference r = null;
            r = GetWallEndFromSelection();

            Transaction t = new Transaction(_uiApp.ActiveUIDocument.Document, "aa");
            WallJoinsManager wjm = new WallJoinsManager(_uiApp);
            while (r != null)
            {
                this.GetWallAndPoint(r, out wall, out point);
                if (wall == null)
                {
                    break;
                }
                if (point == null)
                {
                    return;
                }

                Enums.WallEndType endType = WallUtilities.GetWallEndFromClickedPoint(wall, point);

                // Reversing takes no gap distance, so this method reads no configuration.
                wjm.ClickOnWallReverse(wall, endType);
                r = GetWallEndFromSelection();
            }
        }

        /// <summary>
        /// Lets the user click walls one after another and applies the configured gap distance to
        /// each picked wall.
        /// </summary>
        public void StartChangeGap()
        {
            Wall wall;
            XYZ point;
            Reference r = null;
            r = GetWallEndFromSelection();

            WallJoinsConfiguration cfg = WallJoinsConfiguration.GetConfiguration();

            Transaction t = new Transaction(_uiApp.ActiveUIDocument.Document, "aa");
            WallJoinsManager wjm = new WallJoinsManager(_uiApp);
            while (r != null)
            {
                this.GetWallAndPoint(r, out wall, out point);
                if (wall == null)
                {
                    break;
                }
                if (point == null)
                {
                    return;
                }

                Enums.WallEndType endType = WallUtilities.GetWallEndFromClickedPoint(wall, point);

                // Start and Commit wrap only the gap change, so each click's change is committed
                // before the user is prompted again.
                t.Start();
                wjm.ChangeGapDistanceFromConfigClick(wall, cfg.GapDistanceInFeet);
                t.Commit();
                r = GetWallEndFromSelection();
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Sets wall only when the referenced element is a Wall, otherwise null. The point is
        /// always taken from the reference's GlobalPoint, the model-space location of the click,
        /// even when wall is null.
        /// </summary>
        private void GetWallAndPoint(Reference r, out Wall wall, out XYZ point)
        {
            wall = null;
            point = null;
            Element e = _uiApp.ActiveUIDocument.Document.GetElement(r);
            if (e != null && e is Wall )
            {
                wall = e as Wall;
            }

            point = r.GlobalPoint;
        }
        
        /// <summary>
        /// Asks for a single element pick, restricted to the walls category, with a localized
        /// message. The canceled flag is not passed back, so callers stop only on a null reference.
        /// </summary>
        private Reference GetWallEndFromSelection()
        {
            bool canceled = false;
            return NordeMex.ElementUtils.SelectionUtils.PromptUserToSelectInModelReference(
                _uiApp.ActiveUIDocument,
                ObjectType.Element,
                new NordeMex.ElementUtils.SelectionFilter.ElementCategoryFilter(new BuiltInCategory[] { BuiltInCategory.OST_Walls }, false),
                Localization.GetString("messageSelectWallEnd"), ref canceled);
        } 
        #endregion


    }
}
