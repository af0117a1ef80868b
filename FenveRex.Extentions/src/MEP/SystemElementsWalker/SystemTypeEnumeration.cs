/*
 * Holds two enums, one for a connector's flow direction and one for the kind of system.
 */
namespace FenveRex.Extentions.MEP.SystemElementsWalker
{
    public class SystemTypeEnumeration
    {
        public enum ConnectorFlowDirection
        {
            IN = 0,
            OUT = 1,
            NONE = 2
        }

        public enum SystemType
        {
            Ducts = 0,
            Pipes = 1,
            Other = 2
        }
    }
}
