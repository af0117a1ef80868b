namespace FenveRex.Extentions.InsertElements.InsertElements
{
    /// <summary>
    /// The kinds of insertion rule (RulesList.xml of the library, FamilySymbolsData, the rules file's items).
    /// </summary>
    public enum ElementInserRulesType
    {
        /// <summary>Radiators under the related windows, with flow and pressure drop (ByCategory.Rules.UnderWindowsPower).</summary>
        UnderWindowsPower,
        /// <summary>Hangers on the related MEP curves, attached to the hosts around them (MEP.Common.HangersManager).</summary>
        Hangers
    }
}
