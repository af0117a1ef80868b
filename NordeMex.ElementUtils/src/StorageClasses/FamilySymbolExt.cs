/*
 * Wraps a family symbol so that its string form is the family and type name, and converts whole
 * lists of symbols into such wrappers.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Autodesk.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using NordeMex.DebugUtilities;
using NordeMex.Global;

namespace NordeMex.ElementUtils.StorageClasses
{
    public class FamilySymbolExt
    {
        public FamilySymbol Symbol { get; set; }

        public FamilySymbolExt()
        { }
        public FamilySymbolExt(FamilySymbol symbol)
        {
            Symbol = symbol;
        }
        /// <summary>
        /// The text comes from ElementInfoUtils.GetFamilyAndTypeName for the wrapped symbol.
        /// </summary>
        public override string ToString()
        {
            return ElementInfoUtils.GetFamilyAndTypeName(Symbol);
        }

        /// <summary>
        /// Convert from list.
        /// </summary>
        /// <param name="familySymbols">The list of family symbols to convert.</param>
        /// <returns>Return the list of extended family symbols.</returns>
        public static List<FamilySymbolExt> ConvertFromList(List<FamilySymbol> familySymbols)
        {
            List<FamilySymbolExt> familySymbolsExt = new List<FamilySymbolExt>();
            try
            {
                // Order is kept and null entries are wrapped as they are; a null input list throws
                // inside the try and yields an empty list.
                familySymbols.ForEach(x => { familySymbolsExt.Add(new FamilySymbolExt(x)); });
            }
            catch
            {
            }
            return familySymbolsExt;
        }
    }
}
