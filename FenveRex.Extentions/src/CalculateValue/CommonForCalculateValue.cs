using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace FenveRex.Extentions.CalculateValue
{
    /// <summary>
    /// What the calculate-value dialog offers under its function button: for numbers the functions
    /// that JITCalculator knows (the dialog adds the opening bracket), for texts the pieces that
    /// join texts.
    /// </summary>
    public static class CommonForCalculateValue
    {
        public static List<string> GetAvailableMathFunctionNamesByStorageType(StorageType storageType)
        {
            if (storageType == StorageType.String)
                return new List<string> { " + ", "\" \"", "\"-\"", "\"/\"", "\"_\"" };
            return new List<string> { "Abs", "Sqrt", "Round", "Floor", "Ceiling", "Min", "Max", "Pow", "Sin", "Cos", "Tan", "Asin", "Acos", "Atan", "Log", "Log10", "Exp" };
        }
    }
}
