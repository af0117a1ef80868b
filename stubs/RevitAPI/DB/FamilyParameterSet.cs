// Stand-in for Autodesk.Revit.DB.FamilyParameterSet: the parameters of a family document.
using System.Collections;
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public class FamilyParameterSet : IEnumerable
    {
        private readonly List<FamilyParameter> parameters;

        internal FamilyParameterSet(IEnumerable<FamilyParameter> parameters)
        {
            this.parameters = new List<FamilyParameter>(parameters);
        }

        public int Size
        {
            get { return parameters.Count; }
        }

        public IEnumerator GetEnumerator()
        {
            return parameters.GetEnumerator();
        }
    }
}
