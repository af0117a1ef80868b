namespace FenveRex.Extentions.Common.FormulaCalculator
{
    /// <summary>
    /// Norm value populate methods
    /// </summary>
    public enum NormativeDataItemSource
    {
        /// <summary>
        /// No source assigned yet.
        /// </summary>
        Undefined = 0,

        /// <summary>
        /// Direct shared or project parameter value.
        /// </summary>
        Project = 1,

        /// <summary>
        /// Value populated in form event handler - pipes, circular and rectangular elements.
        /// </summary>
        Element = 2,

        /// <summary>
        /// Value calculated in table script variables.
        /// </summary>
        Calculated = 3,

        /// <summary>
        /// Value calculated in table scriptsets (calculation normative).
        /// </summary>
        Normative = 4,

        /// <summary>
        /// Constant value inserted in nomative calculation table.
        /// </summary>
        Constant = 5
    }
}
