/*
 * Defines a formula record and moves it between XML and Revit element parameters. The record names
 * a target parameter, the parameter that holds its own serialized copy, a formula string and a
 * list of normative items. Definitions are read from an XML file under program data and filtered
 * by target parameter name. Calculate uses the one matching definition only to learn which
 * parameter holds per-element data. It then deserializes each element's own copy, feeds that
 * copy's item names and values to CalculateValue, and writes a single result back to the element.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FenveRex.Extentions.CalculateValue;
using Autodesk.Revit.DB;
using NordeMex.DebugUtilities;
using NordeMex.ElementUtils;
using NordeMex.Utilities.SerializationUtils;


namespace FenveRex.Extentions.Common.FormulaCalculator
{
  public class FormulaData
  {
    /// <summary>
    /// Name of the element parameter that receives the calculated double; GetFormulaData also
    /// filters definitions on this name.
    /// </summary>
    public string ParameterName;
    /// <summary>
    /// Name of the element parameter that stores this object as XML; Serialize writes there and
    /// Calculate reads there.
    /// </summary>
    public string FormulaDataParameterName;
    public string Formula;
    public List<Variable> Variables;
    public NormativeData NormativeData;

    /// <summary>
    /// Copies the three strings into a new object. Variables always starts as a new empty list
    /// rather than a copy. NormativeData stays null unless includeNormativeData is true, in which
    /// case each item is copied through the NormativeDataItem copy constructor, so the source's
    /// NormativeData and its item list must then be non-null.
    /// </summary>
    public FormulaData Clone(bool includeNormativeData)
    {
      FormulaData formulaData = new FormulaData();
      formulaData.ParameterName = ParameterName;
      formulaData.FormulaDataParameterName = FormulaDataParameterName;
      formulaData.Formula = Formula;
      formulaData.Variables = new List<Variable>();
      if (includeNormativeData)
      {
        formulaData.NormativeData = new NormativeData();
        formulaData.NormativeData.NormativeDataItems = new List<NormativeDataItem>();
        foreach (NormativeDataItem item in NormativeData.NormativeDataItems)
        {
          formulaData.NormativeData.NormativeDataItems.Add(new NormativeDataItem(item));
        }
      }
      return formulaData;
    }

    /// <summary>
    /// Writes the whole object as XML into the element's FormulaDataParameterName parameter and
    /// returns the setter's result; any exception is logged and reported as false.
    /// </summary>
    public bool Serialize(Element element)
    {
      try
      {
        return ParameterUtils.SetParameterValue(element, FormulaDataParameterName, Utilities.Serializer.SerializeXml(this));
      }
      catch (Exception exc)
      {
        DebugUtils.WriteLine(" Serialize(Autodesk.Revit.DB.Element element)  ", exc);
      }
      return false;
    }

    /// <summary>
    /// Returns null when the parameter is missing or empty, when parsing fails (logged), or when
    /// the XML does not yield a FormulaData.
    /// </summary>
    public static FormulaData Deserialize(Element element, string parameterName)
    {
      try
      {
        string parameterValueString = ParameterUtils.GetParameterValueString(element, parameterName);
        if (!string.IsNullOrEmpty(parameterValueString))
        {
          return Serializer.DeserializeXml(parameterValueString, typeof (FormulaData)) as FormulaData;
        }
      }
      catch (Exception exc)
      {
        DebugUtils.WriteLine(" Deserialize(Autodesk.Revit.DB.Element element, string parameterName)  ", exc);
      }
      return null;
    }

    /// <summary>
    /// Resolves FileName to a full path, deserializes it as a FormulaCalculator and keeps
    /// definitions whose ParameterName matches exactly. There is no catch here, so a file that does
    /// not deserialize makes the Where call throw.
    /// </summary>
    public static List<FormulaData> GetFormulaData(System.Reflection.Assembly assembly, Document document, string FileName, string parameterName)
    {
      string fullPath = Utilities.ProgramData.GetFullPath(assembly, document, FileName);
      FormulaCalculator formulaCalculator = Serializer.DeserializeXml(typeof (FormulaCalculator), fullPath, false) as FormulaCalculator;
      return formulaCalculator.FormulaDataList.Where(env => env.ParameterName == parameterName).ToList();
    }

    public static void Calculate(System.Reflection.Assembly assembly, Document document, string FileName, string parameterName, List<Element> elements)
    {
      List<FormulaData> formulaData = GetFormulaData(assembly,document,FileName,parameterName);
      // Zero matches and duplicate definitions for the same parameter both stop the whole
      // calculation without touching any element.
      if (formulaData.Count != 1)
      {
        return;
      }
      FormulaData definition = formulaData[0];
      string formulaDataParameterName = definition.FormulaDataParameterName;
      foreach (Element element in elements)
      {
        string parameterValueString = ParameterUtils.GetParameterValueString(element, formulaDataParameterName);
        if (!string.IsNullOrEmpty(parameterValueString))
        {
          FormulaData elementFormulaData = Serializer.DeserializeXml(parameterValueString, typeof (FormulaData)) as FormulaData;
          if (elementFormulaData != null)
          {
            Dictionary<string, object> dictionary = new Dictionary<string, object>();
            List<List<object>> values = new List<List<object>>();
            // Each item becomes a dictionary key with a null value plus a one-element row holding
            // its possibly null Value, in the same order. For items A=2 and B=3 this gives keys A
            // and B with values [[2],[3]]. Two items with the same Name make Dictionary.Add throw,
            // and this method has no catch.
            foreach (NormativeDataItem item in elementFormulaData.NormativeData.NormativeDataItems)
            {
              dictionary.Add(item.Name, null);
              List<object> list = new List<object>();
              list.Add(item.Value);
              values.Add(list);
            }
            var calculateValue = new CalculateValue.CalculateValue(dictionary, values, StorageType.Double);
            calculateValue.TextBoxParametersCalculateFormula.Text = elementFormulaData.Formula;
            calculateValue.Calculate();
            List<object> selectedCalculatedValues = calculateValue.SelectedCalculatedValues;
            // Only a single result is written, converted to double, to the element's own
            // ParameterName; otherwise the element is left unchanged.
            if (selectedCalculatedValues.Count == 1)
            {
              ParameterUtils.SetParameterValue(element, elementFormulaData.ParameterName, System.Convert.ToDouble(selectedCalculatedValues[0]));
            }
          }
        }
      }
    }

    /// <summary>
    /// Linear search that returns the first item whose Name matches exactly, or null when none
    /// does; a null NormativeData or item list is caught, logged and also yields null.
    /// </summary>
    public NormativeDataItem GetItem(string name)
    {
      try
      {
        foreach (var item in NormativeData.NormativeDataItems)
        {
          if (item.Name == name)
          {
            return item;
          }
        }
      }
      catch (Exception exc)
      {
        DebugUtils.WriteLine(" aaaa  ", exc);
      }
      return null;
    }
  }
}
