using System.Collections.Generic;
using FenveRex.Extentions.Common.Controls.Modify2.Controllers;
using NordeMex.ElementExtentions;
using NordeMex.GlobalConstants;

namespace FenveRex.Extentions.MappingUtilities.Controllers
{
    /// <summary>
    /// The controller of the mapping dialog (MappingManager): the element browser's common grid
    /// commands, with the columns and grouping fields the caller gives as the browser's defaults.
    /// </summary>
    public class CommonCommandsController : Modify2CommonCommandsCntroller
    {
        // The selected-parameters file's name without its extension.
        public string ParametersFileName { get; set; }

        public CommonCommandsController(List<ParameterInfo> defaultParameterColumns, List<string> defaultGroupingFields)
        {
            FormDefaultParameters = defaultParameterColumns;
            if (defaultGroupingFields != null)
            {
                FormDefaultGrouping = new Dictionary<string, List<string>> { { GlobalConstantsBid.GroupingCategory_Common, defaultGroupingFields } };
            }
        }
    }
}
