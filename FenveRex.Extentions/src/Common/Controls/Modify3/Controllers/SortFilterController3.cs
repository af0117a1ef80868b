/*
 * Turns a selected tree node into a row filter on an IBidBrowserSort. It also stores, renames and
 * deletes named sort and filter configurations as XML, using paths built from a sub-folder and a
 * category and handled by ApplicationData. The filter is built from the tags of the node and its
 * ancestors. When nothing can be built it falls back to an empty filter. The event overload lets
 * the same logic be attached to an event that carries the node.
 */
using System;
using System.Collections.Generic;
using NordeMex.ElementExtentions.StorageClasses;
using FenveRex.Extentions.Common.Controls.Modify2.Controllers;
using System.IO;
using FenveRex.Extentions.Common.EventHandlers;
using FenveRex.Extentions.Common.Controls.Modify3.Interfaces;
using FenveRex.Extentions.Utilities;

namespace FenveRex.Extentions.Common.Controls.Modify3.Controllers
{
    public class SortFilterController3
    {
        private string _appSubFolder = "SFS";

        public bool FromSelection = false;

        public SortFilterController3(string appSubFolder)
        {
            this._appSubFolder = appSubFolder;
        }

        public void SetRowFilter(IBidBrowserSort bidBrowserSort, System.Windows.Forms.TreeNode node)
        {
            SetRowFilter(bidBrowserSort, node, true);
        }

        /// <summary>
        /// When clearSelect is true the sort list is cleared both when a filter is set and when it
        /// falls back to none. A root node, a null node or any exception during the build leaves
        /// RowFilter cleared.
        /// </summary>
        public void SetRowFilter(IBidBrowserSort bidBrowserSort, System.Windows.Forms.TreeNode node, bool clearSelect)
        {
            try
            {
                List<BidBrowserTreeViewTag> fields = new List<BidBrowserTreeViewTag>();

                SetRowFilter(node, ref fields);

                if (fields.Count != 0)
                {
                    bidBrowserSort.RowFilter = DataSetUtilities.GetKeyValueList4RowFilter(fields);

                    if (clearSelect)
                    {
                        bidBrowserSort.Sort.Clear();
                    }

                    return;
                }
            }
            catch
            {
            }
            // если ничего не подходит, то
            bidBrowserSort.RowFilter.Clear();

            if (clearSelect)
            {
                bidBrowserSort.Sort.Clear();
            }
        }

        /// <summary>
        /// Walks upward, adding each node's tag but stopping before the root, whose tag is never
        /// included. Example: with root &gt; A &gt; B, selecting B yields [B, A] and selecting the
        /// root yields an empty list. Tags that are not BidBrowserTreeViewTag are added as null.
        /// </summary>
        private void SetRowFilter(System.Windows.Forms.TreeNode node, ref List<BidBrowserTreeViewTag> fields)
        {

            if (node.Parent == null)
            {
                return;
            }

            fields.Add(node.Tag as BidBrowserTreeViewTag);

            SetRowFilter(node.Parent, ref fields);
        }

        /// <summary>
        /// Builds the relative path sub-folder/category/name. The name is used as given, whereas
        /// Rename and Delete append ".xml" themselves.
        /// </summary>
        public void Serialize(string categoryName, string serializationName, IBidBrowserSort bidBrowserSort)
        {
            var f = new SortFilterSerialization2();

            f.Sort = bidBrowserSort.Sort;
            f.RowFilter = bidBrowserSort.RowFilter;
            f.RowFilterGrid = bidBrowserSort.RowFilterGrid;

            string fspeFile = Path.Combine(_appSubFolder, categoryName, serializationName);

            ApplicationData.SerializeXml(f, fspeFile);
        }

        /// <summary>
        /// Expects the sender to implement IBidBrowserSort and the first event object to be the
        /// tree node. An empty object list throws here, before the guarded method runs.
        /// </summary>
        public void SetRowFilter(object sender, ListOfObjectsEventArgs e)
        {
            IBidBrowserSort sortObject = sender as IBidBrowserSort;
            
            System.Windows.Forms.TreeNode node = e.Objects[0] as System.Windows.Forms.TreeNode;
            SetRowFilter(sortObject, node);
        }

        /// <summary>
        /// ".xml" is appended to both names. Failures are only written to the debug log.
        /// </summary>
        public void Rename(string categoryName, string oldConfigName, string configurationName)
        {

            try
            {
                string oFile = Path.Combine(_appSubFolder, categoryName, oldConfigName + ".xml");

                string file = Path.Combine(_appSubFolder, categoryName, configurationName + ".xml");

                ApplicationData.RenameFile(oFile, file);
            }
            catch (Exception e)
            {
                NordeMex.DebugUtilities.DebugUtils.WriteLine(" aaaa  ", e);
            }
            
        }

        /// <summary>
        /// Builds the same ".xml" path and passes it to ApplicationData.GetFileName with true.
        /// Errors go only to the debug log.
        /// </summary>
        public void Delete(string categoryName, string configurationName)
        {
            try
            {
                string oFile = Path.Combine(_appSubFolder, categoryName, configurationName + ".xml");

                ApplicationData.GetFileName(oFile, true);
            }
            catch (Exception e)
            {
                NordeMex.DebugUtilities.DebugUtils.WriteLine(" aaaa  ", e);
            }
            
        }
    }
}
