using System.Collections.Generic;

namespace FenveRex.Extentions.Common.Controls
{
    /// <summary>
    /// The parameter chooser of the calculate-value dialog (CalculateValue.SelectParameterListForm)
    /// with a caption: the browser asks with it which parameter of an element to use.
    /// </summary>
    public class SelectParameterListForm2 : FenveRex.Extentions.CalculateValue.SelectParameterListForm
    {
        public SelectParameterListForm2(List<string> items, string caption)
            : base(items)
        {
            Text = caption;
        }
    }
}
