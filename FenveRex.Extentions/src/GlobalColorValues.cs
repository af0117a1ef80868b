using System.Drawing;

namespace FenveRex.Extentions
{
    /// <summary>
    /// Background colours of the element browsers' grid cells and grouping rows.
    /// </summary>
    public class GlobalColorValues
    {
        /// <summary>
        /// A row that is unchanged.
        /// </summary>
        public static Color ResultColor = Color.White;
        /// <summary>
        /// A row added by the tool that is not yet in the model.
        /// </summary>
        public static Color VirtualRowColor = Color.LightGreen;
        public static Color Red = Color.Red;
        /// <summary>
        /// A moved element: the orange the openings grid gives a geometry-modified row.
        /// </summary>
        public static Color Changed = Color.FromArgb(255, 243, 170, 11);
        public static Color SoftBlue = Color.LightBlue;
        /// <summary>
        /// A cell that cannot be edited (read-only or a type parameter).
        /// </summary>
        public static Color ReadOnlyAndType = Color.LightGray;
        /// <summary>
        /// A field that a schedule lists but cannot filter by.
        /// </summary>
        public static Color NotFilterableSchedulaleFieldColor = Color.LightYellow;

        /// <summary>
        /// A field that a schedule cannot list.
        /// </summary>
        public static Color GetNotSchedulableFieldColor()
        {
            return Color.LightPink;
        }
    }
}
