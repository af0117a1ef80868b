using System.Collections.Generic;
using NordeMex.ElementExtentions;

namespace FenveRex.Extentions.CalculateValue
{
    /// <summary>
    /// The formulas used to calculate one parameter's values, the latest last. The parameter is known
    /// by its name and whether it is an instance parameter.
    /// </summary>
    public class ParameterFormulas
    {
        public string ParameterName;
        public bool Instance;
        public List<string> Formulas = new List<string>();

        public ParameterFormulas()
        {
        }

        public ParameterFormulas(ParameterInfo parameter)
        {
            ParameterName = parameter.Name;
            Instance = parameter.Instance;
        }

        public bool IsFor(ParameterInfo parameter)
        {
            return ParameterName == parameter.Name && Instance == parameter.Instance;
        }
    }
}
