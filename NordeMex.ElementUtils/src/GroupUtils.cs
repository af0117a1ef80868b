using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace NordeMex.ElementUtils
{
    /// <summary>
    /// File common methods for perform various operations for Group elements
    /// </summary>
    public static class GroupUtils
    {
        /// <summary>
        /// This method returns Group from member element
        /// </summary>
        /// <param name="element">element that is member of group</param>
        /// <returns>Returns Group if given element is part of group otherwise it returns null</returns>
        public static Group GetGroup(this Element element)
        {
            // Null is the result for a null element, a missing document, a non-group lookup or any
            // exception, so callers must check it.
            Group retValue = null;
            try
            {
                if (element != null
                    && element.Document != null
                    && element.GroupId != null)
                {
                    // The "as" cast turns a non-group element (or nothing found) into null instead
                    // of throwing.
                    retValue = CollectorUtils.GetElement(element.Document, element.GroupId) as Group;
                }
            }
            catch { }
            return retValue;
        }

        /// <summary>
        /// This method returns group element id for given member element
        /// </summary>
        /// <param name="e">element that belongs to group</param>
        /// <returns>Returns ElementID for member group. This method works on element and not element types</returns>
        public static ElementId GetGroupID(Element e)
        {
            // Starting at InvalidElementId means a failed read still returns a usable id rather
            // than null.
            ElementId groupId = ElementId.InvalidElementId;
            try
            {
                // A null element throws here and lands in the catch, which returns
                // InvalidElementId.
                groupId = e.GroupId;
            }
            catch
            {
                groupId = ElementId.InvalidElementId;
            }
            return groupId;
        }

        /// <summary>
        /// This method creates a new Group based on given elementSet. ElementSet should have valid elements
        /// </summary>
        /// <param name="document">Revit Document</param>
        /// <param name="elementSet">Element Set Containing Revit Elements</param>
        /// <returns>Returns Newly created group</returns>
        public static Group NewGroup(Document document, ElementSet elementSet)
        {
            Group retGroup = null;
            try
            {
                // Any failure, including a null document or an empty set, is swallowed and the
                // method returns null.
                List<ElementId> eleIds = GeneralUtils.GetElementIds(elementSet);
                retGroup = document.Create.NewGroup(eleIds);
            }
            catch
            {

            }
            return retGroup;
        }

        /// <summary>
        /// This method returns all member element contained in this Group
        /// </summary>
        /// <param name="group">Group Element</param>
        /// <returns>Returns list of member elements</returns>
        public static List<Element> GetGroupElements(this Group group)
        {
            // The list is created lazily, so a group with no resolvable members gives null, never
            // an empty list.
            List<Element> retValue = null;
            try
            {
                if (group != null && group.Document != null)
                {
                    IList<ElementId> eleIds = group.GetMemberIds();
                    if (eleIds != null && eleIds.Count > 0)
                    {
                        for (int i = 0; i < eleIds.Count; i++)
                        {
                            // Ids that no longer resolve to an element are skipped, so the count
                            // can be below GetMemberIds().Count.
                            Element e = CollectorUtils.GetElement(group.Document, eleIds[i]);
                            if (e != null)
                            {
                                if (retValue == null)
                                {
                                    retValue = new List<Element>();
                                }
                                retValue.Add(e);
                            }
                        }
                    }
                }
            }
            catch
            {

            }
            return retValue;
        }

        /// <summary>
        /// This method return all elements in given group and nested group
        /// </summary>
        /// <param name="groupElement">Group that contains elements</param>
        /// <returns>Group Elements</returns>
        public static List<Element> GetAllGroupElements(this Group groupElement)
        {
            List<Element> allGroupElements = null;
            try
            {
                //get all elements
                List<Element> eleList = GetGroupElements(groupElement);

                // Members are copied from GetGroupElements, and a nested group adds its Group
                // element followed by that group's own members, gathered recursively.
                if (eleList != null && eleList.Count > 0)
                {
                    allGroupElements = new List<Element>();
                    foreach (Element e in eleList)
                    {
                        if (e != null)
                        {
                                allGroupElements.Add(e);
                                List<Element> nested = e is Group ? GetAllGroupElements((Group)e) : null;
                                if (nested != null)
                                {
                                    allGroupElements.AddRange(nested);
                                }
                        }
                    }
                }
            }
            catch
            {
                // Any exception discards partial results, so callers see either the full list or
                // null.
                allGroupElements = null;
            }
            return allGroupElements;
        }
    }
}
