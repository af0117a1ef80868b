/*
 * Pairs a parameter Binding with its Definition so the two can be passed and stored together; both
 * are plain settable properties with no checks.
 */
using Autodesk.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using NordeMex.DebugUtilities;
using NordeMex.Global;

namespace NordeMex.ElementUtils.StorageClasses
{
    public class ParameterBindingInformation 
    {
        public Binding BindingType
        {
            get;set;
        }

        public Definition DefinitionInfo
        {
            get; set;
        }

        /// <summary>
        /// Leaves both properties null.
        /// </summary>
        public ParameterBindingInformation()
        {
        }
        public ParameterBindingInformation(Binding bindingType, Definition definitionInfo)
        {
            BindingType = bindingType;
            DefinitionInfo = definitionInfo;
        }
    }
}
