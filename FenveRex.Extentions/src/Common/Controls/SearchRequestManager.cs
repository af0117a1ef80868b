/*
 * Plain holder for one search: type, condition and text for the first criterion, plus And variants
 * that stay null unless a caller sets them.
 */
using System;

namespace FenveRex.Extentions.Common.Controls
{
    public class SearchRequestManager
    {
        public String SearchText { get; set; }

        public String SearchType { get; set; }

        public String SearchCondition { get; set; }

        public String SearchTextAnd { get; set; }

        public String SearchTypeAnd { get; set; }

        public String SearchConditionAnd { get; set; }

        public SearchRequestManager() { }
    }
}
