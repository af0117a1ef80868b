using System;
using System.Collections.Generic;

namespace FenveRex.Extentions.Common.EventHandlers
{
    /// <summary>
    /// Hands a list of objects to the subscribers, e.g. the tree node whose rows a browser filters.
    /// </summary>
    public class ListOfObjectsEventArgs : EventArgs
    {
        public ListOfObjectsEventArgs(List<object> objects)
        {
            Objects = objects;
        }

        public List<object> Objects { get; private set; }
    }
}
