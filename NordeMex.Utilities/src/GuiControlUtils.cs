/*
 * Helpers for Windows Forms UI work: finding a control by name through nested containers, enabling
 * or disabling whole control trees, showing, enabling and finding menu items, sizing text widths,
 * and hiding separators that have nothing to separate in a ToolStripItemCollection. Most methods
 * catch every exception and either log it through DebugUtils.WriteLine or drop it, then return a
 * fallback such as null, 0 or the width floor. The three separator-cleanup methods depend on
 * GetFirstMenuSeparatorIndex and GetLastMenuSeparatorIndex, and they test Available rather than
 * visibility, so items hidden earlier count as absent. The width helpers all go through
 * GetWidthForText, which measures text with a Graphics and adds a margin.
 */
using NordeMex.DebugUtilities;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows;
using System.Windows.Forms;
using Grid = System.Windows.Controls.Grid;

namespace NordeMex.Utilities
{
    /// <summary>
    /// Holds no fields and every member is static, so no state carries over between calls.
    /// </summary>
    public class GuiControlUtils
    {
        /// <summary>
        /// Depth-first: checks direct children by name before going into each child in turn.
        /// </summary>
        public static System.Windows.Forms.Control GetControlByName(System.Windows.Forms.Control control, string controlName)
        {
            // A null control throws on the first member access; the catch logs it and the method
            // returns null.
            try
            {
                if (control.Controls != null)
                {
                    // The string indexer yields null when no direct child has that name, so the
                    // search falls through to the recursive loop below.
                    Control cInner = control.Controls[controlName];
                    if(cInner != null)
                    {
                        return cInner;
                    }
                    // The first match in child order wins. For example, a match two levels under
                    // the first child is returned before a direct grandchild under the second
                    // child is ever checked.
                    foreach(Control c in control.Controls)
                    {
                        cInner = GetControlByName(c, controlName);
                        if(cInner != null)
                        {
                            return cInner;
                        }
                    }
                }
            }catch(Exception ex)
            {
                DebugUtils.WriteLine(" GetControlByName(Control.ControlCollection controlCollection, string controlName)  ", ex);
            }
            return null;
        }
        /// <summary>
        /// Looks only at this one collection with no recursion. A null collection throws, is
        /// logged, and the method returns null.
        /// </summary>
        public static System.Windows.Forms.Control GetControlByName(System.Windows.Forms.Control.ControlCollection controlCollection, string controlName)
        {
            try
            {
                return controlCollection[controlName];
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" GetControlByName(Control.ControlCollection controlCollection, string controlName)  ", ex);
            }
            return null;
        }

        #region Controls
        public static void EnableControlsInsideGivenControl(System.Windows.Forms.Control control, bool status)
        {
            if (control != null)
            {
                // Only descendants change; the control passed in keeps its own Enabled value.
                foreach (System.Windows.Forms.Control childControl in control.Controls)
                {
                    // Each child has its own try, so a child that throws is skipped while its
                    // siblings are still set.
                    try
                    {
                        childControl.Enabled = status;
                        if ((childControl.Controls != null) && (childControl.Controls.Count > 0))
                        {
                            EnableControlsInsideGivenControl(childControl, status);
                        }
                    }
                    catch { }
                }
            }
        }
        #endregion
        #region Menu

        /// <summary>
        /// The ref parameter is never reassigned; only the item's Visible property changes, so
        /// passing by value would act the same.
        /// </summary>
        public static void SetMenuItemVisible(ref ToolStripMenuItem menuItem, bool visible)
        {
            try
            {
                if(menuItem != null)
                {
                    menuItem.Visible = visible;
                }
            }
            catch(Exception ex)
            {
                DebugUtils.WriteLine(" aaaa  ", ex);
            }
        }

        public static void SetMenuItemEnabled(ref ToolStripMenuItem menuItem, bool enabled)
        {
            try
            {
                if (menuItem != null)
                {
                    menuItem.Enabled = enabled;
                }
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" aaaa  ", ex);
            }
        }

        /// <summary>
        /// Searches only the top-level items of the collection, not their DropDownItems. Returns
        /// the first item whose Name matches exactly (case-sensitive). If that item is not a
        /// ToolStripMenuItem the result is null and the search stops there.
        /// </summary>
        public static ToolStripMenuItem GetToolStripMenuItemByName(ToolStripItemCollection toolStripItemCollection, string name)
        {
            ToolStripMenuItem result = null;
            try
            {
                for (int i = 0; i < toolStripItemCollection.Count; i++)
                {
                    // An item whose Name is null throws here; the catch resets result to null, so
                    // any later matching item is never reached.
                    if (toolStripItemCollection[i].Name.Equals(name))
                    {
                        result = toolStripItemCollection[i] as ToolStripMenuItem;
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                result = null;
                DebugUtils.WriteLine(" GetFirstMenuSeparatorIndex(ToolStripItemCollection toolStripItemCollection)  ", ex);
            }
            return result;
        }

        /// <summary>
        /// Returns 0 when there is no separator, the same as a separator at index 0.
        /// </summary>
        public static int GetFirstMenuSeparatorIndex(ToolStripItemCollection toolStripItemCollection)
        {
            try
            {
                for (int i = 0; i < toolStripItemCollection.Count; i++)
                {
                    if (toolStripItemCollection[i] is ToolStripSeparator)
                    {
                        return i;                        
                    }
                }
            }
            catch(Exception ex)
            {
                DebugUtils.WriteLine(" GetFirstMenuSeparatorIndex(ToolStripItemCollection toolStripItemCollection)  ", ex);
            }
            return 0;
        }
        /// <summary>
        /// Returns 0 when there is no separator.
        /// </summary>
        public static int GetLastMenuSeparatorIndex(ToolStripItemCollection toolStripItemCollection)
        {
            int result = 0;
            try
            {
                // Keeps scanning after a hit, so the index that remains is the highest one.
                for (int i = 0; i < toolStripItemCollection.Count; i++)
                {
                    if (toolStripItemCollection[i] is ToolStripSeparator)
                    {
                        result = i;
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" GetFirstMenuSeparatorIndex(ToolStripItemCollection toolStripItemCollection)  ", ex);
            }
            return result;
        }
        #endregion
        #region UI

        /// <summary>
        /// The floor is 100: no result is narrower, even for short or missing texts.
        /// </summary>
        public static int GetBiggestWidthFromList(List<string> texts, Graphics gr,System.Drawing.Font font)
        {
            int maxWidth = 100;
            try
            {
                if (texts != null)
                {
                    if (texts.Count > 0)
                    {
                        // The running maximum is passed as defaultWidth, so each call returns
                        // either that maximum or a larger measured width.
                        for (int i = 0; i < texts.Count; i++)
                        {
                            // Each measurement is compared with the widest so far, so the result
                            // can only grow.
                            int currentWidth = GetWidthForText(texts[i], font, gr, maxWidth);
                            if (currentWidth > maxWidth)
                            {
                                maxWidth = currentWidth;
                            }
                        }
                    }
                }
            }
            catch { }
            return maxWidth;
        }
        public static void SetDropDownWidthByLongestText(ref ComboBox comboBox)
        {
            try
            {
                if (comboBox != null)
                {
                    if (comboBox.Items != null)
                    {
                        if (comboBox.Items.Count > 0)
                        {
                            // Measures with the combo box's own Font, using each item's ToString
                            // text as it would be displayed.
                            Graphics gr = comboBox.CreateGraphics();
                            // Starts from the current drop-down width, so the list only ever
                            // widens, never shrinks.
                            int maxWidth = comboBox.DropDownWidth;
                            for (int i = 0; i < comboBox.Items.Count; i++)
                            {
                                // An item whose ToString throws ends the whole loop through the
                                // outer catch, and DropDownWidth is left unchanged.
                                int currentWidth = GetWidthForText(comboBox.Items[i].ToString(), comboBox.Font, gr, maxWidth);
                                if (currentWidth > maxWidth)
                                {
                                    maxWidth = currentWidth;
                                }
                            }
                            // Written once, after every item has been measured.
                            comboBox.DropDownWidth = maxWidth;
                        }
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Measured width plus the margin, truncated to int; e.g. 87.6+10 gives 97. Returns
        /// defaultWidth when that is not larger or measuring fails.
        /// </summary>
        public static int GetWidthForText(string text,System.Drawing.Font font, Graphics gr, int defaultWidth, int addition =10)
        {
            try
            {
                // Worked case: a width of 85.0 plus the default 10 gives 95, which is not above a
                // defaultWidth of 100, so 100 is returned.
                double res = Convert.ToDouble(gr.MeasureString(text, font).Width) + addition;
                if(res > defaultWidth)
                {
                    return (int)res;
                }
            }
            catch {
                // Covers failures such as a null Graphics, so callers still get their current
                // width back.
                return defaultWidth;
            }
            return defaultWidth;
        }

        public static void UnhideSeparators(ToolStripItemCollection toolStripItemCollection)
        {
            try
            {
                // Stops one short of the end, so a separator in the last slot is never unhidden.
                for (int i = 0; i < toolStripItemCollection.Count - 1; i++)
                {
                    // Only separators that are not visible are touched; items of any other type
                    // stay as they are.
                    if ((toolStripItemCollection[i] is ToolStripSeparator) && (!toolStripItemCollection[i].Visible))
                    {
                        toolStripItemCollection[i].Visible = true;
                    }
                }
            } catch { }
        }

        /// <summary>
        /// Order matters: leading separators first, then runs, then the trailing one, which depends
        /// on the other two having hidden theirs.
        /// </summary>
        public static void ClearOutMenuStripFromRedundantToolStripSeparators(ToolStripItemCollection toolStripItemCollection)
        {            
            RemoveFirstRedundantSeparator(toolStripItemCollection);
            RemoveDoubleSeparators(toolStripItemCollection);
            RemoveLastRedundantSeparator(toolStripItemCollection);
        }
        public static void RemoveFirstRedundantSeparator(ToolStripItemCollection toolStripItemCollection)
        {
            try
            {
                // An empty collection throws here and is ignored.
                if (toolStripItemCollection[0] is ToolStripSeparator)
                {
                    // For [Sep, Sep, Item], this hides index 0. The else branch is then skipped,
                    // and the separator at index 1 is left for RemoveDoubleSeparators, which hides
                    // it because index 0 is still a separator by type.
                    toolStripItemCollection[0].Visible = false;
                }
                else
                {
                   
                    bool allNotAvailable = true;
                    // Reaching this point means index 0 is not a separator, so a result of 0 can
                    // only mean the collection has no separator at all.
                    int firstSeparator = GetFirstMenuSeparatorIndex(toolStripItemCollection);
                    // Looks back from the first separator; if nothing before it is Available, that
                    // separator has nothing to split and is hidden.
                    for (int i = firstSeparator - 1; i >= 0; i--)
                    {
                        if (toolStripItemCollection[i].Available)
                        {
                            allNotAvailable = false;
                            break;
                        }
                    }
                    // The type check keeps index 0, returned when there is no separator, from
                    // hiding a normal item.
                    if (allNotAvailable && toolStripItemCollection[firstSeparator] is ToolStripSeparator)
                    {
                        toolStripItemCollection[firstSeparator].Visible = false;
                    }
                }
            } catch { }
        }

        public static void RemoveLastRedundantSeparator(ToolStripItemCollection toolStripItemCollection)
        {
            try
            {
                // An empty collection gives index -1, which throws; the catch ignores it.
                if (toolStripItemCollection[toolStripItemCollection.Count - 1] is ToolStripSeparator)
                {
                    toolStripItemCollection[toolStripItemCollection.Count - 1].Visible = false;
                }
                else
                {
                    bool allNotAvailable = true;
                    // Returns 0 both when there is no separator and when the only one sits at
                    // index 0. In the second case the loop below looks at every item after it.
                    int lastSeparator = GetLastMenuSeparatorIndex(toolStripItemCollection);
                    // Mirrors the leading case: with nothing Available after the last separator,
                    // it is hidden.
                    for (int i = lastSeparator + 1; i < toolStripItemCollection.Count; i++)
                    {
                        if (toolStripItemCollection[i].Available)
                        {
                            allNotAvailable = false;
                            break;
                        }
                    }
                    // The type check guards the index 0 returned when there is no separator.
                    if (allNotAvailable && toolStripItemCollection[lastSeparator] is ToolStripSeparator)
                    {
                        toolStripItemCollection[lastSeparator].Visible = false;
                    }
                }
            }catch {}
        }

        public static void RemoveDoubleSeparators(ToolStripItemCollection toolStripItemCollection)
        {
            try
            {
                // Each visible run of separators keeps only the first; later ones up to the next
                // Available item are hidden.
                for (int i = 0; i < toolStripItemCollection.Count - 1; i++)
                {
                    // Anchors on the item's type, not its visibility, so a separator already
                    // hidden by RemoveFirstRedundantSeparator still starts a run. Worked case: for
                    // [A, Sep, hidden B, Sep, C], the separator at index 3 is hidden and index 1
                    // is kept.
                    if (toolStripItemCollection[i] is ToolStripSeparator)
                    {
                        // The inner loop runs from each separator to the end. Separators hidden by
                        // an earlier run are checked again, but hiding them a second time changes
                        // nothing.
                        for (int j = i + 1; j < toolStripItemCollection.Count; j++)
                        {
                            if (!(toolStripItemCollection[j] is ToolStripSeparator))
                            {
                                // Hidden items do not end a run, so separators around hidden items
                                // also count as adjacent.
                                if (toolStripItemCollection[j].Available)
                                {
                                    break;
                                }
                            }
                            else
                            {
                                if (toolStripItemCollection[j] is ToolStripSeparator)
                                {
                                    // Setting Visible to false also makes Available false, so
                                    // RemoveLastRedundantSeparator, which runs next, treats these
                                    // separators as absent.
                                    toolStripItemCollection[j].Visible = false;
                                }
                            }
                        }
                    }
                }
            }catch{ }
        }

        #endregion
    }
}
