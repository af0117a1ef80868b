/*
 * Turns a selected tree node into the browser's row filter, and saves, loads, renames and deletes
 * sort-and-filter settings as XML under a per-application folder. The filter is built from the
 * TreeViewTag of every node between the selection and the root, so choosing the root clears it.
 * Saved settings hold Sort, RowFilter and RowFilterGrid together, and loading assigns all three to
 * the browser before CollectUiData and SetUiData run. File errors are logged through DebugUtils
 * rather than thrown.
 */
using FenveRex.Extentions.Common.Controls.Modify3.Controllers;
using FenveRex.Extentions.Common.EventHandlers;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using FenveRex.Extentions.Utilities;
using NordeMex.DebugUtilities;
using FenveRex.Extentions.Common.Controls.Modify3.Classes;


namespace FenveRex.Extentions.Common.Controls.Modify2.Controllers
{
    public class SortFilterController2
    {

        public bool FromSelection;
        /// <summary>
        /// Folder under the application data where the settings files live; the constructor
        /// replaces this default.
        /// </summary>
        string _appSubFolder =  "SFS";
        public SortFilterController2(string appSubFolder)
        {
            _appSubFolder = appSubFolder;
        }
        /// <summary>
        /// Same as the three-argument overload with clearSelect true, so the sort is cleared as
        /// well.
        /// </summary>
        public void SetRowFilter(BidBrowserModify2 bidBrowser, TreeNode node)
        {
            SetRowFilter(bidBrowser, node, true);

        }
        /// <summary>
        /// Selecting a tagged node filters the browser to rows matching the tags on its path; the
        /// root, or any failure, clears RowFilter instead. When clearSelect is true, Sort is
        /// cleared in each of these outcomes.
        /// </summary>
        public void SetRowFilter(BidBrowserModify2 bidBrowser, TreeNode node, bool clearSelect)
        {
            try
            {
                List<TreeViewTag> tags = new List<TreeViewTag>();
                SetRowFilter(node, ref tags);
                 if (tags.Count > 0) {
                    bidBrowser.RowFilter = FenveRex.Extentions.Utilities.DataSetUtilities.GetKeyValueList4RowFilter(tags);

                     if (clearSelect)
                     {
                         bidBrowser.Sort.Clear();
                     }
                 }
                 else
                 {
                     bidBrowser.RowFilter.Clear();
                     if (clearSelect)
                     {
                         bidBrowser.Sort.Clear();
                     }
                 }
            }
            catch
            {
                bidBrowser.RowFilter.Clear();
                if (clearSelect)
                {
                    bidBrowser.Sort.Clear();
                }
            }
        }

        /// <summary>
        /// Collects tags from the node up to, but not including, the root, which is the one node
        /// with no parent, nearest first. A node without a TreeViewTag adds a null entry. Example:
        /// selecting Level L1 &gt; Mark W1 gives [W1 tag, L1 tag].
        /// </summary>
        private void SetRowFilter(TreeNode node, ref List<TreeViewTag> fields)
        {

            if (node.Parent == null)
                return;

            fields.Add(node.Tag as TreeViewTag);
            SetRowFilter(node.Parent, ref fields);
        }

        public void Serialize(string categoryName, string serializationName, BidBrowserModify2 bidBrowser)
        {
            SortFilterSerialization2 s = new SortFilterSerialization2();
            s.Sort = bidBrowser.Sort;
            s.RowFilter = bidBrowser.RowFilter;
            s.RowFilterGrid = bidBrowser.RowFilterGrid;

            // The path is appSubFolder, then category, then the name used exactly as given.
            string path = System.IO.Path.Combine(_appSubFolder, categoryName, serializationName);

            ApplicationData.SerializeXml(s, path);

        }

        /// <summary>
        /// Returns null when reading fails or the file holds another type; failures are logged.
        /// </summary>
        public SortFilterSerialization2 Deserialize(string categoryName, string serializationName)
        {
            try
            {
                System.Type type = typeof(SortFilterSerialization2);
                string path = System.IO.Path.Combine(_appSubFolder, categoryName, serializationName);



                return ApplicationData.DeserializeXml(type, path) as SortFilterSerialization2;
            }
            catch (System.Exception ex)
            {
                DebugUtils.WriteLine(" aaaa  ", ex);
            }
            return null;
        }


        /// <summary>
        /// Acts only when exactly one category name is given; an empty or multi-item set leaves the
        /// browser untouched.
        /// </summary>
        public void SetSortAndFilter_scrap(ref BidBrowserModify2 bidBrowser, HashSet<string> categoryNames, string serializationName)
        {
            try
            {
                if (categoryNames.Count == 1)
                {

                    string categoryName = categoryNames.FirstOrDefault();
                    SetSortAndFilter(ref bidBrowser, categoryName, serializationName);
                }
            }
            catch (System.Exception ex)
            {
                DebugUtils.WriteLine(" SetSortAndFilter(ref BidBrowserModify2 bidBrowser, HashSet<string> categoryNames, string serializationName)  ", ex);
            }

        }
        public void SetSortAndFilter(ref BidBrowserModify2 bidBrowser, string categoryName, string serializationName)
        {
            try
            {
                SortFilterSerialization2 settings = Deserialize(categoryName, serializationName);


                // Missing settings leave the browser's current sort and filters in place.
                if (settings != null)
                {
                    bidBrowser.Sort = settings.Sort;
                    bidBrowser.RowFilter = settings.RowFilter;
                    bidBrowser.RowFilterGrid = settings.RowFilterGrid;

                    bidBrowser.CollectUiData();
                    bidBrowser.SetUiData();
                }
            }
            catch (System.Exception ex)
            {
                DebugUtils.WriteLine(" SetSortAndFilter(ref BidBrowserModify2 bidBrowser, string categoryName, string serializationName)  ", ex);
            }
        }

        /// <summary>
        /// Event-handler form: the sender must be the browser, and the first object in the event
        /// args must be the selected node.
        /// </summary>
        public void SetRowFilter(object sender, ListOfObjectsEventArgs e)
        {

            BidBrowserModify2 bidBrowser = sender as BidBrowserModify2;
            TreeNode node = e.Objects[0] as TreeNode;

            SetRowFilter(bidBrowser, node);

        }


        public void Rename(string categoryName, string oldConfigName, string configurationName)
        {
            try
            {

                // Rename and Delete add ".xml" to the configuration names themselves.
                string pathOld = System.IO.Path.Combine(_appSubFolder, categoryName, oldConfigName + ".xml");
                string pathNew = System.IO.Path.Combine(_appSubFolder, categoryName, configurationName + ".xml");
                ApplicationData.RenameFile(pathOld, pathNew);
            }
            catch (System.Exception ex)
            {
                DebugUtils.WriteLine(" aaaa  ", ex);
            }


        }

        public void Delete(string categoryName, string configurationName)
        {
            try
            {

                string pathOld = System.IO.Path.Combine(_appSubFolder, categoryName, configurationName + ".xml");
                ApplicationData.GetFileName(pathOld, true);
            }
            catch (System.Exception ex)
            {
                DebugUtils.WriteLine(" aaaa  ", ex);
            }
        }
    }
}
