// Stand-in for Autodesk.Revit.DB.Plumbing.PipeSegment (Revit): a pipe segment of one schedule type and
// its sizes.
using System.Collections.Generic;

namespace Autodesk.Revit.DB.Plumbing
{
    public class PipeSegment : Segment
    {
        internal PipeSegment() { }

        public ElementId ScheduleTypeId { get; private set; }

        public static PipeSegment Create(Document document, ElementId materialId, ElementId scheduleId, IList<MEPSize> sizeSet)
        {
            document.EnsureModifiable();
            var segment = new PipeSegment { ScheduleTypeId = scheduleId ?? ElementId.InvalidElementId };
            foreach (MEPSize size in sizeSet)
                segment.AddSize(size);
            return document.AddElement(segment);
        }
    }
}
