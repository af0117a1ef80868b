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

        /// <summary>
        /// The Costs group holds the BID fields (BID_Phase, BID_Keynote), so BID is that group's
        /// bit.
        /// </summary>
        BID = Cost,

        /// <summary>
        /// Other names the browsers use for the same groups. Each takes the value of its group,
        /// because ElementInfoCS fills fields only for the six group bits above.
        /// </summary>
        cNone = None,
        cCommon = Common,
        cArchitectural = Architectural,
        cMechanical = Mechanical,
        cHost = Host,
        cCost = Cost,
        Costs = Cost,
        QuantitiesAndCosts = Cost,
        BasicInfo = Common,
        AdditionalInfo = Architectural,
        MPTInfo = Mechanical,
        FamilyInfo = Host,
        CostsInfo = Cost,
        AssemblyInfo = Assembly,
        CommonBid = Common,
        ArchitecturalBid = Architectural,
        MechanicalBid = Mechanical,
        HostBid = Host,
        CostsBid = Cost,
        AssemblyL = Assembly,
    }
}
