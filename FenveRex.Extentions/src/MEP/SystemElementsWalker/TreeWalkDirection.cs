/*
 * Wraps a walk direction and maps it to Revit connector flow directions and direction strings. A
 * supply walk goes in through In connectors and out through Out connectors. Any other value,
 * including Bidirectional, takes the return mapping.
 */
using Autodesk.Revit.DB;

namespace FenveRex.Extentions.MEP.SystemElementsWalker
{
    public class TreeWalkDirection
    {
        private Direction direction;

        public Direction WalkDirection
        {
            get { return direction; }
        }

        // The walk direction that keeps the connector it follows as the element's inlet (supply; a
        // return walk keeps it as the outlet).
        public static readonly Direction ConnectorIn = Direction.Supply;

        public TreeWalkDirection(Direction direction)
        {
            this.direction = direction;
        }

        /// <summary>
        /// Return and Bidirectional both give the return string.
        /// </summary>
        public string GetDirection()
        {
            if (this.direction == Direction.Supply)
            {
                return SystemGlobalParameters.supplyDirection;
            }
            return SystemGlobalParameters.returnDirection;
        }

        /// <summary>
        /// For example, a Return walk leaves through In connectors.
        /// </summary>
        public FlowDirectionType GetFlowOut()
        {
            if (this.direction == Direction.Supply)
            {
                return FlowDirectionType.Out;
            }
            return FlowDirectionType.In;
        }

        public FlowDirectionType GetFlowIn()
        {
            if (this.direction == Direction.Supply)
            {
                return FlowDirectionType.In;
            }
            return FlowDirectionType.Out;
        }

        public enum Direction
        {
            Supply = 0,
            Return = 1,
            Bidirectional = 2
        }
    }
}
