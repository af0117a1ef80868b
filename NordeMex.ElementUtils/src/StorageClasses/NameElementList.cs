using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using NordeMex.DebugUtilities;

using NordeMex.Global;

namespace NordeMex.ElementUtils.StorageClasses
{
    /// <summary>
    /// Contains the name and the list of elements.
    /// </summary>
    public class NameElementList
    {
        public string Name { get; set; }
        public List<Element> Elements { get; set; }

        public NameElementList()
        { }

        public NameElementList(string name, List<Element> elements)
        {
            Name = name;
            Elements = elements;
        }

        /// <summary>
        /// Get the unique names.
        /// </summary>
        /// <param name="forAssembly">An input list.</param>
        /// <returns>Return a list of unique name element sets.</returns>
        public static List<NameElementList> GetUniqueNames(List<NameElementList> forAssembly)
        {
            List<NameElementList> uniqueList = new List<NameElementList>();
            try
            {
                foreach (NameElementList name in forAssembly)
                {
                    if (name != null)
                    {
                        // Names are compared exactly, so case and spacing differences count as
                        // different names.
                        if (!uniqueList.Any(x => x.Name == name.Name))
                        {
                            uniqueList.Add(name);
                        }
                    }
                }
            }
            catch
            {
            }
            return uniqueList;
        }
    }
}
