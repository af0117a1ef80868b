using System;
using System.Linq;
using System.Reflection;

namespace FenveRex.Extentions.ElementsFilter
{
    /// <summary>
    /// One node of the element filter tree: the values an element must have, one property per
    /// grouping level (ElementFilter.FormFilterTree sets them). A property left null matches any
    /// value. A filter equals another that has each value the other sets, so filters saved with the
    /// settings, the default one and the preselection's (which set no Document) find their nodes.
    /// </summary>
    public class ElementFilterInfo
    {
        public string Id { get; set; }
        public string Document { get; set; }
        public string Phase { get; set; }
        public string Level { get; set; }
        public string Department { get; set; }
        public string RoomName { get; set; }
        public string RoomNumber { get; set; }
        public string SpaceName { get; set; }
        public string SpaceNumber { get; set; }
        public string ZoneName { get; set; }
        public string Category { get; set; }
        public string Family { get; set; }
        public string Type { get; set; }
        public string Functionality { get; set; }
        public string SystemName { get; set; }
        public string SystemType { get; set; }
        public string HostID { get; set; }
        public string HostFamily { get; set; }
        public string HostType { get; set; }
        public string HostMark { get; set; }
        public string Mark { get; set; }
        public string BID_Keynote { get; set; }
        public string BID_Phase { get; set; }

        public ElementFilterInfo Clone()
        {
            return (ElementFilterInfo)MemberwiseClone();
        }

        public override bool Equals(object obj)
        {
            ElementFilterInfo other = obj as ElementFilterInfo;
            return other != null && GetType().GetProperties().All(p => p.GetValue(other) == null || Equals(p.GetValue(this), p.GetValue(other)));
        }

        public override int GetHashCode()
        {
            int hash = 17;
            foreach (PropertyInfo p in GetType().GetProperties())
            {
                object v = p.GetValue(this);
                hash = hash * 31 + (v == null ? 0 : v.GetHashCode());
            }
            return hash;
        }
    }
}
