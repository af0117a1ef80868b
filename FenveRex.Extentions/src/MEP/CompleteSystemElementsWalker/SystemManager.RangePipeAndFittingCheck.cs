using System.Collections.Generic;
using System.ComponentModel;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using NordeMex.MepUtils.SelectionFilters;
using FenveRex.Extentions.MEP.SystemElementsWalker;

namespace FenveRex.Extentions.MEP.CompleteSystemElementsWalker
{
    public partial class SystemManager
    {
        // Handlers of ElementValidationHandler: asked before each element of the walk, they may cancel it.
        private CancelEventHandler elementValidation;

        /// <summary>
        /// A pipe marked as a sprinkler range pipe (part 010's rule); any other element is not.
        /// </summary>
        public static bool IsRangePipe(Element element)
        {
            Pipe pipe = element as Pipe;
            return pipe != null && SelectionFiletersMEP.RangePipeFilter.IsRangePipe(pipe);
        }

        /// <summary>
        /// The (equivalent) diameter of a connector, as the older walker computes it.
        /// </summary>
        private double GetDiameter(Connector c)
        {
            return SystemElementsWalker.SystemManager.GetDiameter(c);
        }

        /// <summary>
        /// Classifies a tee, cross or elbow from the pipes around it, as a junction.
        /// </summary>
        private static void FittingCheck(ref SystemTreeElement systemTreeElement, FamilyInstance familyInstance, ConnectorManager connectorManager,
            Dictionary<string, PipeFixtureInformation> elementsPipeFixtureInformation, ref SystemTreeSpecificElements systemTreeSpecificElements)
        {
            JunctionCheck(ref systemTreeElement, elementsPipeFixtureInformation);
        }
    }
}
