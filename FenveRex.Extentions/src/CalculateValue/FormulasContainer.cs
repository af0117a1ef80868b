using System.Collections.Generic;
using System.Linq;
using NordeMex.ElementExtentions;
using FenveRex.Extentions.Utilities;

namespace FenveRex.Extentions.CalculateValue
{
    /// <summary>
    /// The formulas kept with a browser's configuration (one ParameterFormulas per parameter), saved
    /// as XML beside its selected-parameters file (FormulasController).
    /// </summary>
    public class FormulasContainer
    {
        public List<ParameterFormulas> Formulas = new List<ParameterFormulas>();
        // Whether the browser recalculates the parameters by their formulas when it loads (its check box).
        public bool automaticRecalculateOnLoad;

        /// <summary>
        /// An empty container when the file is missing or unreadable.
        /// </summary>
        public static FormulasContainer OpenFormulas(string fullFileName)
        {
            FormulasContainer container = null;
            try
            {
                container = ApplicationData.DeserializeXmlFromPath(typeof(FormulasContainer), fullFileName) as FormulasContainer;
            }
            catch
            {
            }
            return container ?? new FormulasContainer();
        }

        public ParameterFormulas GetFormulasForParameter(ParameterInfo parameter)
        {
            return Formulas.FirstOrDefault(formulas => formulas.IsFor(parameter));
        }

        // Replaces the formulas kept for the same parameter.
        public void AddUpdateFormula(ParameterFormulas parameterFormulas)
        {
            if (parameterFormulas == null)
                return;
            Formulas.RemoveAll(formulas => formulas.ParameterName == parameterFormulas.ParameterName && formulas.Instance == parameterFormulas.Instance);
            Formulas.Add(parameterFormulas);
        }
    }
}
