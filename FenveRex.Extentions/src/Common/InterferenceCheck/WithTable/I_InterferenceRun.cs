/*
 * The contract for finding intersecting elements for one element, with a variant for sprinklers
 * that takes a default radius. Results go into a list passed by ref. Lookups use maps from element
 * to space and from space to element ids.
 */
using System.Collections.Generic;

using Autodesk.Revit.DB;

namespace FenveRex.Extentions.Utilities.InterferenceCheckInterferenceRun
{
    public interface I_InterferenceRun
    {
        void RunInterferenceCheckForSelectedSprinkler(
            Element element,
            ref List<Element> intersectingElements,
            double defaultRadius,
            Dictionary<int, int> elementSpaceDictionary,
            Dictionary<int, List<ElementId>> spaceElementsDictionary);

        void RunInterferenceCheckForElement(
            Element element,
            ref List<Element> intersectingElements,
            Dictionary<int, int> elementSpaceDictionary,
            Dictionary<int, List<ElementId>> spaceElementsDictionary);
    }
}
