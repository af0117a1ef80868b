/*
 * Maps a door or window family instance to a left or right mark string from the configuration.
 * GetMark calls GetSwingDirection, which reads a string parameter from the instance's type and
 * maps it through GetSwingDirectionFromIfcOperation. GetSwingDirection then reverses the side when
 * the instance is mirrored in exactly one axis, and GetMark may reverse it again when the
 * configuration asks. GetFlip is a separate path that picks the mark from the two flip flags
 * alone, without reading any parameter.
 */
using Autodesk.Revit.DB;
using FenveRex.Extentions.Common.Controls.SwingDirection.Config;
using NordeMex.ElementUtils;
using BuiltInParameter = Autodesk.Revit.DB.BuiltInParameter;
using Parameter = Autodesk.Revit.DB.Parameter;

namespace FenveRex.Extentions.Common.Controls.SwingDirection.Controllers
{
    /// <summary>
    /// Stateless helper: every method is static and works only on the element and configuration
    /// passed in.
    /// </summary>
    class SwingDirectionAnalizer
    {
        /// <summary>
        /// Result holder for one element; a fresh instance is created per call, so GetMark can
        /// change IsLeft without affecting other callers.
        /// </summary>
        public class SwingDirection
        {
            /// <summary>
            /// Starts true, so any operation value that does not set it (the folding values,
            /// unmatched strings, or a missing parameter) still counts as having a side.
            /// </summary>
            public bool HasSwingDirection = true;
            /// <summary>
            /// Starts true, so a missing parameter or an unmatched value resolves to left before
            /// the flip correction is applied.
            /// </summary>
            public bool IsLeft = true;
            /// <summary>
            /// Set true by the double-door operation values and false by the single ones; stays
            /// false for unmatched values.
            /// </summary>
            public bool IsDoubleDoor;
        }

        /// <summary>
        /// Returns null, not an empty string, when the element has no swing direction, so callers
        /// can tell "no mark" from a configured empty mark.
        /// </summary>
        public static string GetMark(FamilyInstance element, SDConfig config)
        {
            string result = null;
            SwingDirection swingDirection = GetSwingDirection(element);

            // The configured inversion is applied after the mirror correction in
            // GetSwingDirection. Example: "SingleSwingRight" gives IsLeft true, one flip flag set
            // makes it false, and InversedSwingDirection makes it true again, so MarkLeft is
            // returned.
            if (swingDirection.HasSwingDirection && config.InversedSwingDirection)
            {
                swingDirection.IsLeft = !swingDirection.IsLeft;
            }

            if (swingDirection.HasSwingDirection)
            {
                if (swingDirection.IsLeft)
                {
                    result = config.MarkLeft;
                }
                else
                {
                    result = config.MarkRight;
                }
            }

            return result;
        }

        /// <summary>
        /// Ignores the type parameter: when both flip flags are equal the result is MarkLeft, and
        /// when exactly one is set it is MarkRight. A null element gives an empty string.
        /// </summary>
        public static string GetFlip(FamilyInstance element, SDConfig config)
        {
            if(element == null)
                return "";
            string result = "";
            if (element.HandFlipped && element.FacingFlipped)
            {
                result = config.MarkLeft;
            }
            else if (!element.HandFlipped && !element.FacingFlipped)
            {
                result = config.MarkLeft;
            }
            else if (!element.HandFlipped && element.FacingFlipped)
            {
                result = config.MarkRight;
            }
            else if (element.HandFlipped && !element.FacingFlipped)
            {
                result = config.MarkRight;
            }

            return result;
        }

        /// <summary>
        /// When the parameter is absent, the default result is kept (has a side, left), so the
        /// mirror check below still runs and can still yield a mark.
        /// </summary>
        public static SwingDirection GetSwingDirection(FamilyInstance element)
        {
            SwingDirection result = new SwingDirection();

            Parameter parameter = ParameterUtils.GetParameter(element.Symbol, (BuiltInParameter) (-1001211));
            if (parameter != null)
            {
                var value = parameter.AsString();
                result = GetSwingDirectionFromIfcOperation(value);
            }

            // Mirroring in both hand and facing cancels out, so the side is reversed only when
            // exactly one flag is set. For example, HandFlipped true and FacingFlipped false
            // reverses left to right.
            if (result.HasSwingDirection && (element.HandFlipped ^ element.FacingFlipped))
            {
                result.IsLeft = !result.IsLeft;
            }
            
            return result;
        }

        /// <summary>
        /// Unmatched strings, including null, match no case and return the defaults: has a side,
        /// left, not double. Values ending in "Left" for swinging doors map to IsLeft false, while
        /// "SlidingToLeft" and "FoldingToLeft" map to IsLeft true.
        /// </summary>
        private static SwingDirection GetSwingDirectionFromIfcOperation(string operation)
        {
            SwingDirection result = new SwingDirection();
            switch (operation)
            {
                case "SingleSwingLeft":
                {
                    result.HasSwingDirection = true;
                    result.IsLeft = false;
                    result.IsDoubleDoor = false;
                    break;
                }
                case "SingleSwingRight":
                {
                    result.HasSwingDirection = true;
                    result.IsLeft = true;
                    result.IsDoubleDoor = false;
                    break;
                }
                case "DoubleDoorSingleSwing":
                {
                    result.HasSwingDirection = false;
                    result.IsDoubleDoor = true;
                    break;
                }
                case "DoubleSwingLeft":
                {
                    result.HasSwingDirection = true;
                    result.IsLeft = false;
                    result.IsDoubleDoor = true;
                    break;
                }
                case "DoubleSwingRight":
                {
                    result.HasSwingDirection = true;
                    result.IsLeft = true;
                    result.IsDoubleDoor = true;
                    break;
                }
                case "DoubleDoorDoubleSwing":
                {
                    result.HasSwingDirection = false;
                    result.IsDoubleDoor = true;
                    break;
                }
                case "DoubleDoorSingleSwingOppositeLeft":
                {
                    result.HasSwingDirection = true;
                    result.IsLeft = false;
                    result.IsDoubleDoor = true;
                    break;
                }
                case "DoubleDoorSingleSwingOppositeRight":
                {
                    result.HasSwingDirection = true;
                    result.IsLeft = true;
                    result.IsDoubleDoor = true;
                    break;
                }
                case "SlidingToLeft":
                {
                    result.HasSwingDirection = true;
                    result.IsLeft = true;
                    result.IsDoubleDoor = false;
                    break;
                }
                case "SlidingToRight":
                {
                    result.HasSwingDirection = true;
                    result.IsLeft = false;
                    result.IsDoubleDoor = false;
                    break;
                }                
                case "DoubleDoorSliding":
                {
                    result.HasSwingDirection = false;
                    result.IsDoubleDoor = true;
                    break;
                }
                // HasSwingDirection is not assigned here or for "FoldingToRight", so both folding
                // values keep the default true and produce a mark.
                case "FoldingToLeft":
                {
                    result.IsLeft = true;
                    result.IsDoubleDoor = false;
                    break;
                }
                case "FoldingToRight":
                {
                    result.IsLeft = false;
                    result.IsDoubleDoor = false;
                    break;
                }
                case "DoubleDoorFolding":
                {
                    result.HasSwingDirection = false;
                    result.IsDoubleDoor = true;
                    break;
                }                
                // Revolving, rolling, user-defined and undefined operations have no side, so
                // GetMark returns null for them whatever the flip flags are.
                case "Revolving":
                {
                    result.HasSwingDirection = false;
                    result.IsDoubleDoor = false;
                    break;
                }
                case "RollingUp":
                {
                    result.HasSwingDirection = false;
                    result.IsDoubleDoor = false;
                    break;
                }
                case "UserDefined":
                {
                    result.HasSwingDirection = false;
                    result.IsDoubleDoor = false;
                    break;
                }
                case "NotDefined":
                {
                    result.HasSwingDirection = false;
                    result.IsDoubleDoor = false;
                    break;
                }
                // These two values map the same way as the "DoubleDoorSingleSwingOpposite" pair:
                // double door, with "Left" giving IsLeft false.
                case "DoubleDoorSingleSwingLeft":
                {
                    result.HasSwingDirection = true;
                    result.IsLeft = false;
                    result.IsDoubleDoor = true;
                    break;
                }
                case "DoubleDoorSingleSwingRight":
                {
                    result.HasSwingDirection = true;
                    result.IsLeft = true;
                    result.IsDoubleDoor = true;
                    break;
                }
            }
            return result;
        }
    }
}
