using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace FenveRex.Extentions.Common.Controls.SortGrids
{
    /// <summary>
    /// Renames grids in order: the grids are split by direction (those parallel to the first grid,
    /// and the others), each set is ordered across its direction (left to right, bottom to top), and
    /// one set is named with numbers 1, 2, 3..., the other with letters A, B, C... (AA, AB... after
    /// the last letter; the alphabet of the first letter, Latin or Cyrillic).
    /// </summary>
    public class SortGrids
    {
        /// <param name="lettersOnHorizontalGrids">The grids that run along X get the letters (else those along Y).</param>
        /// <param name="firstLetter">The letter to start from; null for the alphabet's first.</param>
        public static bool Sort(Document document, bool lettersOnHorizontalGrids, string firstLetter, List<Element> grids)
        {
            List<Grid> lines = grids.OfType<Grid>().Where(g => g.Curve is Line).ToList();
            if (lines.Count == 0)
                return false;
            XYZ first = Flat(((Line)lines[0].Curve).Direction);
            List<Grid> parallel = lines.Where(g => Math.Abs(Flat(((Line)g.Curve).Direction).CrossProduct(first).Z) < 1e-6).ToList();
            List<Grid> others = lines.Except(parallel).ToList();
            bool firstIsHorizontal = Math.Abs(first.X) >= Math.Abs(first.Y);
            List<Grid> horizontal = firstIsHorizontal ? parallel : others;
            List<Grid> vertical = firstIsHorizontal ? others : parallel;
            // Horizontal grids are ordered bottom to top, vertical ones left to right.
            horizontal = horizontal.OrderBy(g => ((Line)g.Curve).GetEndPoint(0).Y).ToList();
            vertical = vertical.OrderBy(g => ((Line)g.Curve).GetEndPoint(0).X).ToList();
            List<Grid> lettered = lettersOnHorizontalGrids ? horizontal : vertical;
            List<Grid> numbered = lettersOnHorizontalGrids ? vertical : horizontal;

            AlphabetInfo alphabet = AlphabetInfo.GetAlphabetInfoFromCharacter(firstLetter);
            int start = string.IsNullOrEmpty(firstLetter) ? 0 : char.ToUpper(firstLetter[0]) - alphabet.LettersStartingIndexUpper;
            Dictionary<Grid, string> names = new Dictionary<Grid, string>();
            for (int i = 0; i < numbered.Count; i++)
                names[numbered[i]] = (i + 1).ToString();
            for (int i = 0; i < lettered.Count; i++)
                names[lettered[i]] = GetLetters(Math.Max(start, 0) + i, alphabet);

            // Grid names are unique in a document: temporary names first, so that no new name is
            // still held by another grid.
            foreach (Grid grid in names.Keys)
                grid.Name = "~" + grid.Id.IntegerValue;
            foreach (KeyValuePair<Grid, string> name in names)
                name.Key.Name = name.Value;
            return true;
        }

        /// <summary>
        /// 0 gives A, 25 gives Z, 26 gives AA (in a 26-letter alphabet).
        /// </summary>
        public static string GetLetters(int index, AlphabetInfo alphabet)
        {
            string letters = string.Empty;
            index++;
            while (index > 0)
            {
                int remainder = (index - 1) % alphabet.NumberOfLetters;
                letters = (char)(alphabet.LettersStartingIndexUpper + remainder) + letters;
                index = (index - 1) / alphabet.NumberOfLetters;
            }
            return letters;
        }

        private static XYZ Flat(XYZ vector)
        {
            return new XYZ(vector.X, vector.Y, 0).Normalize();
        }
    }
}
