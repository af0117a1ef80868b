/*
 * Holds a browser view's sort columns, tree row filter and grid row filter as three lists,
 * implementing IBidBrowserSort. The backing lists start empty, so callers can Clear or Add
 * straight away. The setters accept any list, including null.
 */
using System;
using System.Collections.Generic;
using NordeMex.ElementExtentions.StorageClasses;

namespace FenveRex.Extentions.Common.Controls.Modify3.Controllers
{
    public class SortEPP : Interfaces.IBidBrowserSort
    {
        public List<String> Sort
        {
            get
            {
                return sort;
            }
            set
            {
                sort = value;
            }
        }

        public List<KeyValue> RowFilter
        {
            get
            {
                return rowFilter;
            }
            set
            {
                rowFilter = value;
            }
        }


        public List<KeyValue> RowFilterGrid
        {
            get
            {
                return rowFilterGrid;
            }
            set
            {
                rowFilterGrid = value;
            }
        }

        

        List<String> sort = new List<String>();
        List<KeyValue> rowFilter = new List<KeyValue>();
        List<KeyValue> rowFilterGrid = new List<KeyValue>();
        
    }
}
