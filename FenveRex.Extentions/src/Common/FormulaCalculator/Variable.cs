/*
 * Declares Variable, a class with no members that FormulaData keeps lists of.
 */
namespace FenveRex.Extentions.Common.FormulaCalculator
{
  public class Variable
  {
  }
}
