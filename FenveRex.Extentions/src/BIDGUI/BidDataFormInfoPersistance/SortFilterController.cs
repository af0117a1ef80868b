/*
 * Keeps the row filter and sort of a UcBidData's FilterAndSortControl in step with a tree
 * selection, and saves and restores those settings as XML through ApplicationData. The tree-node
 * overloads of SetRowFilter walk from the chosen node toward the root, gather each node's tag, and
 * turn the tags into a key-value row filter. Serialize copies Sort, RowFilter and RowFilterGrid
 * into a SortFilterSerialization and writes it. SetSortAndFilter reads one back and pushes it into
 * the control. Stored paths are built under _appSubFolder, then a category folder, then a
 * configuration name.
 */
using FenveRex.Extentions.BIDGUI.UserControls;
using FenveRex.Extentions.Common.Controls;
using FenveRex.Extentions.Common.EventHandlers;
using FenveRex.Extentions.Utilities;
using NordeMex.DebugUtilities;
using NordeMex.ElementExtentions;
using NordeMex.Global;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
namespace FenveRex.Extentions.BIDGUI.BidDataFormInfoPersistance
{
    /// <summary>
    ///  Uses:
    ///  Registers and loads configurationFilter info.
    ///  Fills RowFilter (and Sort) with configuration data.
    /// </summary>
    public class SortFilterController
    {
        #region     class properties

        public bool FromSelection = false;
        public string AppSubFolder
        {
            get
            {
                return _appSubFolder;
            }

            set
            {
                _appSubFolder = value;
            }
        }
        /// <summary>
        /// The constructor always overwrites this initial value, so every instance starts with
        /// whatever folder its creator passes in.
        /// </summary>
        private string _appSubFolder = GlobalConstants.Folder_SortingFilters;
        #endregion

        // Construct
        public SortFilterController(string appSubFolder)
        {
            _appSubFolder = appSubFolder;
        }

        /// <summary>
        /// Convenience overload: a new tree selection also clears any existing sort.
        /// </summary>
        public void SetRowFilter(UcBidData bidData, TreeNode node)
        {
            SetRowFilter(bidData, node, true);
        }

        /// <summary>
        /// Collects all fields up to the root
        /// </summary>
        /// <param name="bidData"></param>
        /// <param name="node"></param>
        public void SetRowFilter(UcBidData bidData, TreeNode node, bool clearSelect)
        {
            try
            {
                // The list is filled starting at the selected node and moving upward, so the
                // closest node comes first.
                List<BidBrowserTreeViewTag> tvTags = new List<BidBrowserTreeViewTag>();
                SetRowFilter(node, ref tvTags);

                // An empty list means the selected node was the root itself. In that case the
                // filter is cleared instead of replaced.
                if (tvTags.Count > 0)
                {
                    if (bidData.FilterAndSortControl != null)
                    {
                        // RowFilter is the list of KeyValues that is used for filtering the record hashSet.
                        bidData.FilterAndSortControl.RowFilter = DataSetUtilities.GetKeyValueList4RowFilter(tvTags);
                        // When clearSelect is false, the current sort order survives a change of
                        // row filter.
                        if (clearSelect)
                        {
                            bidData.FilterAndSortControl.Sort.Clear();
                        }
                    }
                }
                else
                {
                    // With nothing to filter on, the existing lists are cleared in place rather
                    // than set to null, so later readers of RowFilter and Sort still see a list.
                    if (bidData.FilterAndSortControl != null && bidData.FilterAndSortControl.RowFilter != null)
                    {
                        bidData.FilterAndSortControl.RowFilter.Clear();
                    }
                    if (clearSelect && bidData.FilterAndSortControl != null && bidData.FilterAndSortControl.Sort != null)
                    {
                        bidData.FilterAndSortControl.Sort.Clear();
                    }
                }
            }
            catch
            {
                // Any failure while building the filter falls back to the same cleared state as a
                // root selection. The rest of the grid code then runs unfiltered rather than with
                // a half-built filter.
                if (bidData.FilterAndSortControl != null && bidData.FilterAndSortControl.RowFilter != null)
                {
                    bidData.FilterAndSortControl.RowFilter.Clear();
                }
                if (clearSelect && bidData.FilterAndSortControl != null && bidData.FilterAndSortControl.Sort != null)
                {
                    bidData.FilterAndSortControl.Sort.Clear();
                }
            }
        }

        /// <summary>
        /// Collects all fields up to the root
        /// </summary>
        /// <param name="node"></param>
        void SetRowFilter(TreeNode node, ref List<BidBrowserTreeViewTag> fields)
        {
            // The root's own tag is never added. For a tree Root > A > B, selecting B yields
            // [B.Tag, A.Tag], while selecting Root yields an empty list.
            if (node.Parent == null)
            {
                // We are at the root
                return;
            }
            // Add the tag to build fields
            fields.Add(node.Tag as BidBrowserTreeViewTag);
            // The `as` cast adds null for any tag that is not a BidBrowserTreeViewTag, so the list
            // can hold null entries.
            SetRowFilter(node.Parent, ref fields);
        }

        /// <summary>
        /// Unlike SetRowFilter, this overload does not check FilterAndSortControl for null and does
        /// not catch errors. Any failure while writing reaches the caller.
        /// </summary>
        public void Serialize(string categoryName, string serializationName, UcBidData bidData)
        {
            SortFilterSerialization sortingFilterProperties = new SortFilterSerialization();
            sortingFilterProperties.Sort = bidData.FilterAndSortControl.Sort;
            sortingFilterProperties.RowFilter = bidData.FilterAndSortControl.RowFilter;
            sortingFilterProperties.RowFilterGrid = bidData.FilterAndSortControl.RowFilterGrid;
            // For example, category "Walls" and name "Default" give _appSubFolder\Walls\Default,
            // which ApplicationData resolves.
            string appSubPath = Path.Combine(_appSubFolder, categoryName, serializationName);
            ApplicationData.SerializeXml(sortingFilterProperties, appSubPath);
        }

        /// <summary>
        /// Same contents as the overload above, but written to an explicit path instead of one
        /// built under _appSubFolder.
        /// </summary>
        public void Serialize(string fullPath, UcBidData bidData)
        {
            SortFilterSerialization sortingFilterProperties = new SortFilterSerialization();
            sortingFilterProperties.Sort = bidData.FilterAndSortControl.Sort;
            sortingFilterProperties.RowFilter = bidData.FilterAndSortControl.RowFilter;
            sortingFilterProperties.RowFilterGrid = bidData.FilterAndSortControl.RowFilterGrid;
            ApplicationData.SerializeXmlWithPath(sortingFilterProperties, fullPath);
        }

        /// <summary>
        /// Returns null when the read fails or the stored object is not a SortFilterSerialization,
        /// so callers must check for null.
        /// </summary>
        public SortFilterSerialization Deserialize(string categoryName, string serializationName)
        {
            try
            {
                string appSubPath = Path.Combine(_appSubFolder, categoryName, serializationName);
                return ApplicationData.DeserializeXml(typeof(SortFilterSerialization), appSubPath) as SortFilterSerialization;
            }
            catch (Exception e)
            {
                // The exception is only logged; the null returned below is the only failure
                // signal.
                DebugUtils.WriteLine(" aaaa  ", e);
            }
            return null;
        }

        public SortFilterSerialization Deserialize(string sfsPath)
        {
            try
            {
                return ApplicationData.DeserializeXml(typeof(SortFilterSerialization), sfsPath) as SortFilterSerialization;
            }
            catch (Exception e)
            {
                DebugUtils.WriteLine(" aaaa  ", e);
            }
            return null;
        }

        /// <summary>
        /// Acts only when exactly one category is given. With zero or several categories, nothing
        /// is loaded and nothing changes.
        /// </summary>
        public void SetSortAndFilter_scrap(ref UcBidData bidData, HashSet<string> categoryNames, string serializationName)
        {
            try
            {
                if (categoryNames.Count == 1)
                {
                    string categoryName = categoryNames.FirstOrDefault<string>();
                    SetSortAndFilter(ref bidData, categoryName, serializationName);
                }
            }
            catch (Exception e)
            {
                DebugUtils.WriteLine(" SetSortAndFilter(ref BidBrowserModify2 bidBrowser, HashSet<string> categoryNames, string serializationName)  ", e);
            }
        }

        /// <summary>
        /// Virtual, so a subclass can replace how a stored configuration is applied. Read and apply
        /// errors are logged and leave the control as it was.
        /// </summary>
        public virtual void SetSortAndFilter(ref UcBidData bidData, string categoryName, string serializationName)
        {
            try
            {
                SortFilterSerialization sortingFilterProperties = Deserialize(categoryName, serializationName);

                // A missing or unreadable file, or a control without a FilterAndSortControl,
                // leaves the current settings untouched.
                if (sortingFilterProperties != null && bidData.FilterAndSortControl != null)
                {
                    bidData.FilterAndSortControl.Sort = sortingFilterProperties.Sort;
                    bidData.FilterAndSortControl.RowFilter = sortingFilterProperties.RowFilter;
                    bidData.FilterAndSortControl.RowFilterGrid = sortingFilterProperties.RowFilterGrid;
                    // CollectUiData and then SetUiData run only after all three properties are
                    // assigned, so both work on the newly loaded values.
                    bidData.FilterAndSortControl.CollectUiData();
                    bidData.FilterAndSortControl.SetUiData();
                }
            }
            catch (Exception e)
            {
                DebugUtils.WriteLine(" SetSortAndFilter(ref BidBrowserModify2 bidBrowser, string categoryName, string serializationName)  ", e);
            }
        }

        /// <summary>
        /// Event-handler form: the sender must be the UcBidData, and the first entry of e.Objects
        /// must be the selected TreeNode. Any further entries are ignored.
        /// </summary>
        public void SetRowFilter(object sender, ListOfObjectsEventArgs e)
        {
            UcBidData bidData = sender as UcBidData;
            // With an empty Objects list, the indexer throws before any filter work starts.
            TreeNode treeNode = e.Objects[0] as TreeNode;
            SetRowFilter(bidData, treeNode);
        }

        /// <summary>
        /// Renames a configuration .xml data
        /// </summary>
        /// <param name="categoryName"></param>
        /// <param name="oldConfigName"></param>
        /// <param name="configurationName"></param>
        public void Rename(string categoryName, string oldConfigName, string configurationName)
        {
            try
            {
                // Here ".xml" is added to both names, whereas Serialize and Deserialize pass the
                // configuration name through unchanged.
                string oldName = Path.Combine(_appSubFolder, categoryName, oldConfigName + ".xml");
                string newName = Path.Combine(_appSubFolder, categoryName, configurationName + ".xml");
                ApplicationData.RenameFile(oldName, newName);
            }
            catch (Exception e)
            {
                DebugUtils.WriteLine(" aaaa  ", e);
            }
        }

        /// <summary>
        /// Looks up the file name of a configuration .xml data
        /// </summary>
        /// <param name="categoryName"></param>
        /// <param name="configurationName"></param>
        public void Delete(string categoryName, string configurationName)
        {
            try
            {
                // Builds the same category-relative .xml path as Rename and passes it to
                // ApplicationData.GetFileName with true. Errors are only logged.
                string oldName = Path.Combine(_appSubFolder, categoryName, configurationName + ".xml");
                ApplicationData.GetFileName(oldName, true);
            }
            catch (Exception e)
            {
                DebugUtils.WriteLine(" aaaa  ", e);
            }
        }
    }
}
