using System;

namespace NordeMex.Global
{
    /// <summary>
    /// Each group is its own bit so groups can be combined with |, for example Common | Host is 9.
    /// </summary>
    [Flags]
    public enum ElementFieldGroups
    {
        /// <summary>
        /// None is 0 and must stay the empty set for flag tests.
        /// </summary>
        None = 0,
        Common = 1 << 0,
        Architectural = 1 << 1,
        Mechanical = 1 << 2,
        Host = 1 << 3,
        Cost = 1 << 4,
        Assembly = 1 << 5,
    }
}
