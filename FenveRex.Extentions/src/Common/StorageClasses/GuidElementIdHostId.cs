/*
 * A plain record that links a string Guid with two integer ids. The constructor stores its ductId
 * argument in ElementId.
 */
using System;

namespace FenveRex.Extentions.Common.StorageClasses
{
    public class GuidElementIdHostId
    {
        public string Guid;
        public int HostId;
        public int ElementId;

        public GuidElementIdHostId()
        {
        }
        public GuidElementIdHostId(string guid, int hostId, int ductId)
        {
            this.Guid = guid;
            this.HostId = hostId;
            this.ElementId = ductId;
        }
    }
}
