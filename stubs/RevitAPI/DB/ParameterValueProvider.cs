// Stand-in for Autodesk.Revit.DB.ParameterValueProvider: reads one parameter (by its id) of an element.
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class ParameterValueProvider
    {
        public ParameterValueProvider(ElementId parameter)
        {
            Parameter = parameter;
        }

        public ElementId Parameter { get; }

        internal Parameter Find(Element element)
        {
            return element.ParameterList.FirstOrDefault(p => p.Id == Parameter);
        }
    }
}
