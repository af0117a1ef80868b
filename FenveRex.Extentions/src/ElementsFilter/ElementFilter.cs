/*
 * Groups element records into a TreeView and tests elements against ElementFilterInfo filters.
 * FormFilterList turns an ordered list of property names into a chain of GroupingNodeInfo levels.
 * FormFilterTree walks each element down that chain and adds one child per distinct value, and
 * each node's Tag holds the filter built up to that level. MatchElement tests an element against
 * such filters, and GetElementFilterFromElementInfo builds one straight from an element.
 * ExtendFilters merges newly chosen filters with base filters property by property through
 * reflection. Missing values take the shared emptyDataString placeholder in tree keys and built
 * filters, and comparisons map a null value to the same placeholder.
 */
using NordeMex.ElementExtentions;
using NordeMex.GlobalConstants;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace FenveRex.Extentions.ElementsFilter
{
    public class ElementFilter
    {
        /// <summary>
        /// This is a public static field, so assigning it changes the placeholder for every later
        /// tree build and comparison. Keys and filters that already exist keep the old text.
        /// </summary>
        public static string emptyDataString = GlobalConstants.emptyDataString;

        #region Filter tree
        /// <summary>
        /// Rebuilds the tree from scratch; with a null filterNode the root is left empty.
        /// </summary>
        public static void FormFilterTree(TreeNode rootNode, GroupingNodeInfo filterNode,
            IEnumerable<ElementInfoCS> catalog, HashSet<ElementFilterInfo> baseFilters)
        {
            // Clearing first keeps nodes from an earlier build out of the new tree. The rootNode
            // object itself, and its Tag, are kept.
            rootNode.Nodes.Clear();
            if (filterNode != null)
            {
                // Catalog order sets the order of children, because a value's node is appended
                // when the value is first met. Example: elements with Level "L2", "L1", "L2" give
                // root children L2 then L1.
                foreach (var elementInfo in catalog)
                {
                    // The per-element overload never reassigns treeNode, so passing rootNode by
                    // ref leaves it pointing at the same node.
                    FormFilterTree(elementInfo, filterNode, ref rootNode, baseFilters);
                }                
            }
        }

        /// <summary>
        /// Places one element into the tree: at each grouping level it picks or creates the child
        /// named by the element's value for that property, then descends through NextLevelInfo.
        /// </summary>
        public static void FormFilterTree(ElementInfoCS elementInfo, GroupingNodeInfo nodeInfo, ref TreeNode treeNode, IEnumerable<ElementFilterInfo> baseFilters)
        {
            #region Look for filter level value
            ElementFilterInfo currentFilter = null;
            // The root has no Tag, so the chain starts from an empty filter with every property
            // unset.
            if (treeNode.Tag == null)
            {
                currentFilter = new ElementFilterInfo();                
            }
            else
            {
                currentFilter = treeNode.Tag as ElementFilterInfo;
            }
            

            Dictionary<string, ElementFilterInfo> filterData = new Dictionary<string, ElementFilterInfo>();
            string key = null;
            // Each level works on a clone so that setting this level's property never alters the
            // parent node's filter.
            ElementFilterInfo newFilter = currentFilter.Clone();

            // Each case writes the key and sets the property of the same name on the clone, so a
            // node's Tag carries its own level's value and every level above it. Example: chain
            // Level then Category, element Level "L1" and Category "Walls": node L1 gets Tag
            // {Level=L1} and its child Walls gets {Level=L1, Category=Walls}.
            switch (nodeInfo.filterTypeString)
            {
                case ("Document"):
                    {
                        // A missing value is stored as emptyDataString so elements without data
                        // group under one shared node instead of a null key.
                        if (!string.IsNullOrEmpty(elementInfo.Document))
                        { key = elementInfo.Document; }
                        else
                        { key = emptyDataString; }
                        newFilter.Document = key;
                        break;
                    }
                // Phase, and every string level after it, follows the Document pattern: the
                // element's value, or emptyDataString when the value is null or empty.
                case ("Phase"):
                    {
                        if (!string.IsNullOrEmpty(elementInfo.Phase))
                        { key = elementInfo.Phase; }
                        else
                        { key = emptyDataString; }
                        newFilter.Phase = key;
                        break;
                    }
                case ("Level"):
                    {
                        if (!string.IsNullOrEmpty(elementInfo.Level))
                        { key = elementInfo.Level; }
                        else
                        { key = emptyDataString; }
                        newFilter.Level = key;
                        break;
                    }
                case ("Department"):
                    {
                        if (!string.IsNullOrEmpty(elementInfo.Department))
                        { key = elementInfo.Department; }
                        else
                        { key = emptyDataString; }
                        newFilter.Department = key;
                        break;
                    }
                case ("RoomName"):
                    {
                        if (!string.IsNullOrEmpty(elementInfo.RoomName))
                        { key = elementInfo.RoomName; }
                        else
                        { key = emptyDataString; }
                        newFilter.RoomName = key;
                        break;
                    }
                case ("Category"):
                    {
                        if (!string.IsNullOrEmpty(elementInfo.Category))
                        { key = elementInfo.Category; }
                        else
                        { key = emptyDataString; }
                        newFilter.Category = key;
                        break;
                    }
                case ("Family"):
                    {
                        if (!string.IsNullOrEmpty(elementInfo.Family))
                        { key = elementInfo.Family; }
                        else
                        { key = emptyDataString; }
                        newFilter.Family = key;
                        break;
                    }
                case ("Type"):
                    {
                        if (!string.IsNullOrEmpty(elementInfo.Type))
                        { key = elementInfo.Type; }
                        else
                        { key = emptyDataString; }
                        newFilter.Type = key;
                        break;
                    }
                case ("SpaceName"):
                    {
                        if (!string.IsNullOrEmpty(elementInfo.SpaceName))
                        { key = elementInfo.SpaceName; }
                        else
                        { key = emptyDataString; }
                        newFilter.SpaceName = key;
                        break;
                    }
                case ("SpaceNumber"):
                    {
                        if (!string.IsNullOrEmpty(elementInfo.SpaceNumber))
                        { key = elementInfo.SpaceNumber; }
                        else
                        { key = emptyDataString; }
                        newFilter.SpaceNumber = key;
                        break;
                    }
                case ("RoomNumber"):
                    {
                        if (!string.IsNullOrEmpty(elementInfo.RoomNumber))
                        { key = elementInfo.RoomNumber; }
                        else
                        { key = emptyDataString; }
                        newFilter.RoomNumber = key;
                        break;
                    }
                case ("ZoneName"):
                    {
                        if (!string.IsNullOrEmpty(elementInfo.ZoneName))
                        { key = elementInfo.ZoneName; }
                        else
                        { key = emptyDataString; }
                        newFilter.ZoneName = key;
                        break;
                    }
                case ("Functionality"):
                    {
                        if (!string.IsNullOrEmpty(elementInfo.Functionality))
                        { key = elementInfo.Functionality; }
                        else
                        { key = emptyDataString; }
                        newFilter.Functionality = key;
                        break;
                    }
                case ("HostType"):
                    {
                        if (!string.IsNullOrEmpty(elementInfo.HostType))
                        { key = elementInfo.HostType; }
                        else
                        { key = emptyDataString; }
                        newFilter.HostType = key;
                        break;
                    }
                case ("HostFamily"):
                    {
                        if (!string.IsNullOrEmpty(elementInfo.HostFamily))
                        { key = elementInfo.HostFamily; }
                        else
                        { key = emptyDataString; }
                        newFilter.HostFamily = key;
                        break;
                    }
                case ("Mark"):
                    {
                        if (!string.IsNullOrEmpty(elementInfo.Mark))
                        { key = elementInfo.Mark; }
                        else
                        { key = emptyDataString; }
                        newFilter.Mark = key;
                        break;
                    }
                case ("SystemType"):
                    {
                        if (!string.IsNullOrEmpty(elementInfo.SystemType))
                        { key = elementInfo.SystemType; }
                        else
                        { key = emptyDataString; }
                        newFilter.SystemType = key;
                        break;
                    }
                case ("SystemName"):
                    {
                        if (!string.IsNullOrEmpty(elementInfo.SystemName))
                        { key = elementInfo.SystemName; }
                        else
                        { key = emptyDataString; }
                        newFilter.SystemName = key;
                        break;
                    }
                case ("HostID"):
                    {
                        if (!string.IsNullOrEmpty(elementInfo.HostID))
                        { key = elementInfo.HostID; }
                        else
                        { key = emptyDataString; }
                        newFilter.HostID = key;
                        break;
                    }
                case ("HostMark"):
                    {
                        if (!string.IsNullOrEmpty(elementInfo.HostMark))
                        { key = elementInfo.HostMark; }
                        else
                        { key = emptyDataString; }
                        newFilter.HostMark = key;
                        break;
                    }
                case ("BID_Keynote"):
                    {
                        if (!string.IsNullOrEmpty(elementInfo.BID_Keynote))
                        { key = elementInfo.BID_Keynote; }
                        else
                        { key = emptyDataString; }
                        newFilter.BID_Keynote = key;
                        break;
                    }
                case ("BID_Phase"):
                    {
                        if (!string.IsNullOrEmpty(elementInfo.BID_Phase))
                        { key = elementInfo.BID_Phase; }
                        else
                        { key = emptyDataString; }
                        newFilter.BID_Phase = key;
                        break;
                    }
                case ("Id"):
                    {
                        // Id is the only level that reads the Revit element directly and never
                        // uses emptyDataString.
                        key = elementInfo.Element.Id.IntegerValue.ToString();
                        newFilter.Id = key;
                        break;
                    }
            }

            // filterData only ever holds one key, so the loop below runs once per element. An
            // unknown filterTypeString leaves key null and Add throws ArgumentNullException.
            if (!filterData.ContainsKey(key)) { filterData.Add(key, newFilter); }
            
            #endregion

            foreach (var filterDatum in filterData.Keys)
            {
                TreeNode currentNode = null;
                
                //Look for filter chain                                
                if (!treeNode.ContainsChild(filterDatum))
                {
                    // The value becomes both the node's text and its Name. A later element with
                    // the same value then finds this node through the ContainsChild check above
                    // instead of adding a twin.
                    currentNode = new TreeNode(filterDatum);
                    currentNode.Name = filterDatum;
                    if (baseFilters != null && baseFilters.Count() > 0)
                    {
                        // The node's own filter is crossed with the base filters; where that yields
                        // zero or more than one filter, the node keeps its own filter, since the
                        // catalog already holds only elements that the base filters match.
                        var extendedFilters = ExtendFilters(new ElementFilterInfo[] { filterData[filterDatum] }
                            , baseFilters);
                        currentNode.Tag = extendedFilters.Count() == 1 ? extendedFilters.Single() : filterData[filterDatum];
                    }
                    else
                    {
                        currentNode.Tag = filterData[filterDatum];
                    }
                    
                    // New children are appended, so siblings keep the order in which their values
                    // first appeared in the catalog.
                    treeNode.Nodes.Add(currentNode);
                }
                else
                {
                    // The first existing child with this value is reused and its Tag is left as
                    // set when it was created. Only descendants can be added under it.
                    currentNode = treeNode.GetChildren(filterDatum).First();
                }

                // The recursion stops at the chain's last level, so a leaf sits as many levels
                // below the starting node as there are names in the chain.
                if (nodeInfo.NextLevelInfo != null)
                {
                    // The child becomes the parent for the next level. It is passed by ref but
                    // never reassigned, so currentNode keeps pointing at this child.
                    FormFilterTree(elementInfo, nodeInfo.NextLevelInfo, ref currentNode, baseFilters);
                }            
            }
        }
        #endregion

        #region Filter matching
        public static bool MatchElement(ElementInfoCS elementInfo, ElementFilterInfo filter)
        {
            // full is never changed. Reaching the end therefore means every set property passed
            // its check.
            var full = true;

            // Any exception raised inside, such as from a null filter or a null elementInfo, ends
            // in the catch below and gives false instead of throwing.
            try
            {
                // A filter with an Id matches only that element and all other properties are
                // ignored.
                if (!String.IsNullOrEmpty(filter.Id))
                {
                    // The element's Id is compared as text, so the filter must hold the same
                    // string form that GetElementFilterFromElementInfo writes. Example: filter Id
                    // "12345" passes only the element whose Id prints as "12345".
                    if (elementInfo.Id.ToString() != filter.Id)
                    {
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                }
                

                // Each check passes when the filter leaves the property empty, so an unset
                // property matches any value; all set properties must agree.
                if (!CompareValueWithFilter(elementInfo.Document, filter.Document))
                { return false; }

                // The order of the checks only decides which one stops first; the result is the
                // same in any order. Example: filter {Level="L1", Category="Doors"} on an element
                // with Level L1 and Category Walls passes Level and fails here at Category.
                if (!CompareValueWithFilter(elementInfo.Category, filter.Category))
                {
                    return false;
                }
                
                if (!CompareValueWithFilter(elementInfo.Department, filter.Department))
                {
                    return false;
                }
                
                if (!CompareValueWithFilter(elementInfo.Family, filter.Family))
                {
                    return false;
                }
                
                if (!CompareValueWithFilter(elementInfo.SpaceName, filter.SpaceName))
                {
                    return false;
                }
                
                if (!CompareValueWithFilter(elementInfo.SpaceNumber, filter.SpaceNumber))
                {
                    return false;
                }
                
                if (!CompareValueWithFilter(elementInfo.Type, filter.Type))
                {
                    return false;
                }
                
                if (!CompareValueWithFilter(elementInfo.Level, filter.Level))
                {
                    return false;
                }
                
                if (!CompareValueWithFilter(elementInfo.Phase, filter.Phase))
                {
                    return false;
                }
                
                if (!CompareValueWithFilter(elementInfo.RoomName, filter.RoomName))
                {
                    return false;
                }
                
                if (!CompareValueWithFilter(elementInfo.RoomNumber, filter.RoomNumber))
                {
                    return false;
                }
                
                if (!CompareValueWithFilter(elementInfo.ZoneName, filter.ZoneName))
                {
                    return false;
                }
                
                if (!CompareValueWithFilter(elementInfo.Functionality, filter.Functionality))
                {
                    return false;
                }
                
                if (!CompareValueWithFilter(elementInfo.HostFamily, filter.HostFamily))
                {
                    return false;
                }
                
                if (!CompareValueWithFilter(elementInfo.HostType, filter.HostType))
                {
                    return false;
                }

                if (!CompareValueWithFilter(elementInfo.Mark, filter.Mark))
                {
                    return false;
                }

                if (!CompareValueWithFilter(elementInfo.SystemType, filter.SystemType))
                {
                    return false;
                }

                if (!CompareValueWithFilter(elementInfo.SystemName, filter.SystemName))
                {
                    return false;
                }

                if (!CompareValueWithFilter(elementInfo.HostID, filter.HostID))
                {
                    return false;
                }

                if (!CompareValueWithFilter(elementInfo.HostMark, filter.HostMark))
                {
                    return false;
                }

                if (!CompareValueWithFilter(elementInfo.BID_Keynote, filter.BID_Keynote))
                {
                    return false;
                }

                if (!CompareValueWithFilter(elementInfo.BID_Phase, filter.BID_Phase))
                {
                    return false;
                }
            }
            catch 
            {
                // A failure during matching counts as no match, so in the list overload the
                // element is simply skipped for this filter.
                return false;
            }

            //return all elements
            return full;            
        }


        /// <summary>
        /// An element matches when any single filter matches it; a null list matches everything,
        /// while an empty list matches nothing.
        /// </summary>
        public static bool MatchElement(ElementInfoCS elementInfo
             , IEnumerable<ElementFilterInfo> filters)
        {
            bool isMatch = false;

            if (filters != null)
            {
                // The loop stops at the first matching filter. The order of the filters changes
                // only how many are tested, not the result.
                foreach (var f in filters)
                {
                    if (MatchElement(elementInfo, f))
                    {
                        isMatch = true;
                        break;
                    }
                }                
            }
            else
            {
                isMatch = true;
            }

            return isMatch;
        }


        /// <summary>
        /// Returns true whenever filter is null or empty. Otherwise the strings must be equal after
        /// a null value is replaced by emptyDataString. Example: value null with filter
        /// emptyDataString gives true; value null with filter "L1" gives false.
        /// </summary>
        static bool CompareValueWithFilter
            (string value, string filter)
        {
            // Null or empty filter values mean the property is not constrained.
            if (!String.IsNullOrEmpty(filter))
            {
                //If element data value is null it is converted into empty
                //and empty filter configures filter for corresponding empty values
                if (NullToEmptyDataString(value) != NullToEmptyDataString(filter))
                { return false; }
            }

            return true;
        }
        #endregion

        #region Filter conversion
        /// <summary>
        /// Turns an ordered list of property names into a linked chain of grouping levels, first
        /// name at the top; an empty list returns null.
        /// </summary>
        public static GroupingNodeInfo FormFilterList(IEnumerable<string> filterStrings)
        {
            // The head of the chain, which is returned. It stays null until the first name is
            // read.
            GroupingNodeInfo filterTree = null;
            // The tail of the chain, where the next level is attached.
            GroupingNodeInfo currentNode = null;

            // Names are neither checked nor deduplicated. A repeated name adds a second level on
            // the same property, and under each node its only child repeats the value. Example:
            // ["Level","Level"] gives L1 with a single child L1.
            foreach (var fs in filterStrings)
            {
                if (filterTree == null)
                {
                    GroupingNodeInfo groupingNode = new GroupingNodeInfo();

                    groupingNode.filterTypeString = fs;
                    filterTree = groupingNode;

                    currentNode = filterTree;
                }
                else
                {
                    // Appending at the tail keeps the levels in list order with no walk back from
                    // the head.
                    currentNode.NextLevelInfo = new GroupingNodeInfo();
                    currentNode.NextLevelInfo.filterTypeString = fs;
                    currentNode = currentNode.NextLevelInfo;
                }
            }
            
            return filterTree;
        }

        
        /// <summary>
        /// Builds a filter holding only the listed properties, with missing values stored as
        /// emptyDataString so it matches the node the tree would place the element under. Names
        /// outside the switch are ignored.
        /// </summary>
        public static ElementFilterInfo GetElementFilterFromElementInfo(ElementInfoCS element,
            IEnumerable<string> filterFields)
        {
            // Properties not named in filterFields stay unset, so MatchElement leaves them
            // unconstrained.
            var filter = new ElementFilterInfo();
            // Reused across iterations; every case overwrites it before it is stored.
            string filterData = null;

            // Example: fields ["Level","Category"] for an element with Level "L1" and Category
            // null give {Level="L1", Category=emptyDataString}. MatchElement then passes that
            // element, because its null Category is mapped to the same placeholder.
            foreach (var filterField in filterFields)
            {
                // A repeated field just sets the same property again with the same value.
                switch (filterField)
                {
                    case ("Document"):
                        {
                            if (!string.IsNullOrEmpty(element.Document))
                            { filterData = element.Document; }
                            else
                            { filterData = emptyDataString; }
                            filter.Document = filterData;
                            break;
                        }
                    case ("Phase"):
                        {
                            if (!string.IsNullOrEmpty(element.Phase))
                            { filterData = element.Phase; }
                            else
                            { filterData = emptyDataString; }
                            filter.Phase = filterData;
                            break;
                        }
                    case ("Level"):
                        {
                            if (!string.IsNullOrEmpty(element.Level))
                            { filterData = element.Level; }
                            else
                            { filterData = emptyDataString; }
                            filter.Level = filterData;
                            break;
                        }
                    case ("Department"):
                        {
                            if (!string.IsNullOrEmpty(element.Department))
                            { filterData = element.Department; }
                            else
                            { filterData = emptyDataString; }
                            filter.Department = filterData;
                            break;
                        }
                    case ("RoomName"):
                        {
                            if (!string.IsNullOrEmpty(element.RoomName))
                            { filterData = element.RoomName; }
                            else
                            { filterData = emptyDataString; }
                            filter.RoomName = filterData;
                            break;
                        }
                    case ("Category"):
                        {
                            if (!string.IsNullOrEmpty(element.Category))
                            { filterData = element.Category; }
                            else
                            { filterData = emptyDataString; }
                            filter.Category = filterData;
                            break;
                        }
                    case ("Family"):
                        {
                            if (!string.IsNullOrEmpty(element.Family))
                            { filterData = element.Family; }
                            else
                            { filterData = emptyDataString; }
                            filter.Family = filterData;
                            break;
                        }
                    case ("Type"):
                        {
                            if (!string.IsNullOrEmpty(element.Type))
                            { filterData = element.Type; }
                            else
                            { filterData = emptyDataString; }
                            filter.Type = filterData;
                            break;
                        }
                    case ("SpaceName"):
                        {
                            if (!string.IsNullOrEmpty(element.SpaceName))
                            { filterData = element.SpaceName; }
                            else
                            { filterData = emptyDataString; }
                            filter.SpaceName = filterData;
                            break;
                        }
                    case ("SpaceNumber"):
                        {
                            if (!string.IsNullOrEmpty(element.SpaceNumber))
                            { filterData = element.SpaceNumber; }
                            else
                            { filterData = emptyDataString; }
                            filter.SpaceNumber = filterData;
                            break;
                        }
                    case ("RoomNumber"):
                        {
                            if (!string.IsNullOrEmpty(element.RoomNumber))
                            { filterData = element.RoomNumber; }
                            else
                            { filterData = emptyDataString; }
                            filter.RoomNumber = filterData;
                            break;
                        }
                    case ("ZoneName"):
                        {
                            if (!string.IsNullOrEmpty(element.ZoneName))
                            { filterData = element.ZoneName; }
                            else
                            { filterData = emptyDataString; }
                            filter.ZoneName = filterData;
                            break;
                        }
                    case ("Functionality"):
                        {
                            if (!string.IsNullOrEmpty(element.Functionality))
                            { filterData = element.Functionality; }
                            else
                            { filterData = emptyDataString; }
                            filter.Functionality = filterData;
                            break;
                        }
                    case ("HostFamily"):
                        {
                            if (!string.IsNullOrEmpty(element.HostFamily))
                            { filterData = element.HostFamily; }
                            else
                            { filterData = emptyDataString; }
                            filter.HostFamily = filterData;
                            break;
                        }
                    case ("HostType"):
                        {
                            if (!string.IsNullOrEmpty(element.HostType))
                            { filterData = element.HostType; }
                            else
                            { filterData = emptyDataString; }
                            filter.HostType = filterData;
                            break;
                        }
                    case ("BID_Keynote"):
                        {
                            if (!string.IsNullOrEmpty(element.BID_Keynote))
                            { filterData = element.BID_Keynote; }
                            else
                            { filterData = emptyDataString; }
                            filter.BID_Keynote = filterData;
                            break;
                        }
                    case ("BID_Phase"):
                        {
                            if (!string.IsNullOrEmpty(element.BID_Phase))
                            { filterData = element.BID_Phase; }
                            else
                            { filterData = emptyDataString; }
                            filter.BID_Phase = filterData;
                            break;
                        }
                    case ("Mark"):
                        {
                            if (!string.IsNullOrEmpty(element.Mark))
                            { filterData = element.Mark; }
                            else
                            { filterData = emptyDataString; }
                            filter.Mark = filterData;
                            break;
                        }
                    case ("SystemType"):
                        {
                            if (!string.IsNullOrEmpty(element.SystemType))
                            { filterData = element.SystemType; }
                            else
                            { filterData = emptyDataString; }
                            filter.SystemType = filterData;
                            break;
                        }
                    case ("SystemName"):
                        {
                            if (!string.IsNullOrEmpty(element.SystemName))
                            { filterData = element.SystemName; }
                            else
                            { filterData = emptyDataString; }
                            filter.SystemName = filterData;
                            break;
                        }
                    case ("HostID"):
                        {
                            if (!string.IsNullOrEmpty(element.HostID))
                            { filterData = element.HostID; }
                            else
                            { filterData = emptyDataString; }
                            filter.HostID = filterData;
                            break;
                        }
                    case ("HostMark"):
                        {
                            if (!string.IsNullOrEmpty(element.HostMark))
                            { filterData = element.HostMark; }
                            else
                            { filterData = emptyDataString; }
                            filter.HostMark = filterData;
                            break;
                        }
                    case ("Id"):
                        {
                            // Uses the same string form that MatchElement compares, so a filter
                            // built with Id matches the element it came from.
                            filterData = element.Id.ToString();
                            filter.Id = filterData;
                            break;
                        }
                }                
            }

            return filter;
        }

        /// <summary>
        /// Only null is mapped; an empty string is returned unchanged.
        /// </summary>
        static string NullToEmptyDataString(string input)
        {
            // Empty and non-null strings pass through as they are.
            string res = input;

            if (input == null)
            {
                res = emptyDataString;
            }

            return res;
        }
        #endregion

        #region Filter extension
        public static IEnumerable<ElementFilterInfo> ExtendFilters
            (IEnumerable<ElementFilterInfo> newFilters
            , IEnumerable<ElementFilterInfo> currentFilters)
        {
            // By default conflicting values drop the pair instead of taking the current value.
            bool fillMissingValuesFromCurrent = false;
            return ExtendFilters(newFilters, currentFilters, fillMissingValuesFromCurrent);
        }

        /// <summary>
        /// Pairs each new filter with each current filter and builds one merged filter per pair
        /// through reflection over ElementFilterInfo's public properties. FormFilterTree uses the
        /// single result as a node's Tag when base filters are given.
        /// </summary>
        public static IEnumerable<ElementFilterInfo> ExtendFilters
            (IEnumerable<ElementFilterInfo> newFilters
            , IEnumerable<ElementFilterInfo> currentFilters
            , bool fillMissingValuesFromCurrent)
        {
            List<ElementFilterInfo> filters = new List<ElementFilterInfo>();
            
            // With no current filters the new filters pass through unchanged, so a first selection
            // is never narrowed or widened.
            if (currentFilters == null || currentFilters.Count() == 0)
            {
                // The pass-through is a new list holding the same filter objects, not copies of
                // them.
                filters = new List<ElementFilterInfo>(newFilters);
            }
            else
            {
                //Properties from class ElementFilterInfo to compare filters objects
                PropertyInfo[] props = typeof(ElementFilterInfo).GetProperties();


                //Levels which present in current filters
                var equalLevels 
                    = currentFilters.Select(f => GetFilterLevels(f, ref props)).SelectMany(e => e).Distinct();

                // equalLevels is a lazy query. The Union below and each Contains call read every
                // current filter's properties again through reflection, for every new filter and
                // every property.
                foreach (var newF in newFilters)
                {
                    //determine levels which exactly selected in newF filter
                    var newFilterLevels = GetFilterLevels(newF, ref props);

                    // The extended filter carries every property set in either the new filter or
                    // any current filter. Example: new sets Category, current sets Level and
                    // Document; the result sets all three.
                    var filterLevels = newFilterLevels.Union(equalLevels);

                    foreach (var prFilter in currentFilters)
                    {
                        // A fresh filter for each pair, so properties set in neither filter stay
                        // as ElementFilterInfo's constructor leaves them.
                        ElementFilterInfo exFilter = new ElementFilterInfo();
                        // Stays true unless a conflicting property below rules the pair out.
                        bool fillExtendedFilters = true;

                        // Each pair of new filter and current filter yields at most one extended
                        // filter, so the output can hold up to new count times current count
                        // entries before Distinct.
                        foreach (var lev in filterLevels)
                        {
                            object v = null;
                            // Single throws if a property name is not found exactly once; names
                            // come from the same props array, so they always match.
                            PropertyInfo p = props.Single(pr => pr.Name == lev);
                            // A property already used by the current filters takes the current
                            // filter's value, or the new filter's value when this current filter
                            // leaves it unset, so the base selection always keeps its own values.
                            if (equalLevels.Contains(lev))
                            {
                                // Example: new {Category="Doors"} with current {Level="L1"}. Level
                                // is in equalLevels, so v is L1; Category is not, so the else
                                // branch gives Doors. The result is {Level=L1, Category=Doors}.
                                // With current filters A {Level=L1} and B {Phase=P}, the pair with
                                // B gets Level from the new filter, or null when neither sets it.
                                v = p.GetValue(prFilter) ?? p.GetValue(newF);
                                // When both sides set the same property to different values, the
                                // pair describes no common elements and is dropped, unless
                                // fillMissingValuesFromCurrent asks to keep the current value
                                // instead.
                                if (newFilterLevels.Contains(lev) 
                                    && !Equals(v, p.GetValue(newF))
                                    && !fillMissingValuesFromCurrent)
                                {
                                    // Example: new {Level="L2"} with current {Level="L1"}. v is
                                    // L1, which differs from L2, so no filter comes from this
                                    // pair. With fillMissingValuesFromCurrent true the pair is
                                    // kept as {Level=L1}.
                                    fillExtendedFilters = false;
                                    break;
                                }
                            }
                            else
                            {
                                // A property set only in the new filter is copied from it.
                                v = p.GetValue(newF);
                            }

                            // Every level in filterLevels is written, including a null v, so the
                            // merged filter has exactly the values chosen above.
                            p.SetValue(exFilter, v);
                        }                        

                        if (fillExtendedFilters)
                        {
                            // Only pairs that passed every property check are added.
                            filters.Add(exFilter);
                        }                        
                    }
                }
            }

            // Distinct uses ElementFilterInfo's own equality; unless that type overrides
            // Equals/GetHashCode, identical extended filters built from different base filters are
            // all kept.
            return filters.Distinct();
        }
        #endregion

        /// <summary>
        /// Returns the names of the properties that are set on f. Example: a filter with only
        /// Category="Doors" gives ["Category"].
        /// </summary>
        static IEnumerable<string> GetFilterLevels(ElementFilterInfo f, ref PropertyInfo[] properties)
        {
            // props is passed by ref so a null array is filled once here and reused by later
            // calls.
            if (properties == null)
            {
                properties = f.GetType().GetProperties();                   
            }

            // A property counts as a level when its value is non-null; an Int32 property counts
            // only above Int32.MinValue, so that value marks it as unset.
            return properties.Where(
                p => 
                {
                    // Each property's value is read up to three times through reflection in this
                    // lambda, and again each time the lazy result is enumerated.
                    if (p.GetValue(f) != null)
                    {
                        if (p.GetValue(f) is Int32 )
                        {
                            return Convert.ToInt32(p.GetValue(f)) > Int32.MinValue;
                        }
                        else
                        {
                            return true;
                        }
                    }
                    else
                    {
                        return false;
                    }                    
                }).Select(p => p.Name);
        }
    }    
}
