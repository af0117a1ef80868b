/*
 * Holds the list of normative items a formula draws its named values from, with each item's value,
 * source, file, built-in parameter and unit settings.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;
using NordeMex.DebugUtilities;

namespace FenveRex.Extentions.Common.FormulaCalculator
{
  public class NormativeData
  {
    public List<NormativeDataItem> NormativeDataItems;
  }

  public class NormativeDataItem
  {
    public string Name;
    /// <summary>
    /// Nullable; Calculate passes it on as is, so a missing value reaches the formula as null.
    /// </summary>
    public double? Value;
    public NormativeDataItemSource Source;
    public string FileName;
    public BuiltInParameter? BuiltInParameter;
    public DisplayUnitType? CalculationDisplayUnitType;
    public string CalculationUnit;

    public NormativeDataItem()
    {
    }

    /// <summary>
    /// The copy constructor and Clone both copy all seven fields one by one;
    /// FormulaData.Clone(true) uses the constructor.
    /// </summary>
    public NormativeDataItem(NormativeDataItem item)
    {
      Name = item.Name;
      Value = item.Value;
      Source = item.Source;
      FileName = item.FileName;
      CalculationUnit = item.CalculationUnit;
      BuiltInParameter = item.BuiltInParameter;
      CalculationDisplayUnitType = item.CalculationDisplayUnitType;
    }

    public NormativeDataItem Clone()
    {
      NormativeDataItem item = new NormativeDataItem();
      item.Name = Name;
      item.Value = Value;
      item.Source = Source;
      item.FileName = FileName;
      item.CalculationUnit = CalculationUnit;
      item.BuiltInParameter = BuiltInParameter;
      item.CalculationDisplayUnitType = CalculationDisplayUnitType;
      return item;
    }
  }
}
