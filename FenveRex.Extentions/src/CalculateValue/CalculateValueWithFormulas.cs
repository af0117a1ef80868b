using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using NordeMex.ElementExtentions;

namespace FenveRex.Extentions.CalculateValue
{
    /// <summary>
    /// The calculate-value dialog over elements: the formula (over the given parameters, by name)
    /// is calculated once per element, and it starts from the latest formula kept for the target
    /// parameter. After OK, ElementsAfterCalculation pairs with SelectedCalculatedValues by index,
    /// and the formula used is added to FormulasForParameter (UpdateFormulas set).
    /// </summary>
    public class CalculateValueWithFormulas : CalculateValue
    {
        // The family that the host checks formulas with (kept for the caller; the add-in's own
        // calculator needs none).
        public string PathForFormulaCheckFamily;
        public List<Element> ElementsAfterCalculation;
        public ParameterFormulas FormulasForParameter;
        public bool UpdateFormulas;

        public CalculateValueWithFormulas(Document document, Dictionary<string, ParameterInfo> parameters, List<Element> elements,
            ParameterInfo parameter, ParameterFormulas formulasForParameter)
            : base(parameters.Select(item => new KeyValuePair<string, object>(item.Key, item.Value)),
                parameters.Keys.Select(name => elements.Select(element => element.GetParameterValue(name)).ToList()).ToList(),
                parameter.StorageType)
        {
            ElementsAfterCalculation = elements;
            FormulasForParameter = formulasForParameter ?? new ParameterFormulas(parameter);
            if (FormulasForParameter.Formulas.Count > 0)
                TextBoxParametersCalculateFormula.Text = FormulasForParameter.Formulas.Last();
            FormClosed += (sender, e) =>
            {
                string formula = TextBoxParametersCalculateFormula.Text;
                if (DialogResult == DialogResult.OK && !string.IsNullOrEmpty(formula))
                {
                    FormulasForParameter.Formulas.Remove(formula);
                    FormulasForParameter.Formulas.Add(formula);
                    UpdateFormulas = true;
                }
            };
        }
    }
}
