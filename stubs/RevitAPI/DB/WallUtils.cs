// Stand-in for the host's Autodesk.Revit.DB.WallUtils (Revit): whether a wall may join other walls
// at each end of its location line (0 the start, 1 the end).
using System;

namespace Autodesk.Revit.DB
{
    public static class WallUtils
    {
        public static void AllowWallJoinAtEnd(Wall wall, int end) { SetJoinAllowed(wall, end, true); }

        public static void DisallowWallJoinAtEnd(Wall wall, int end) { SetJoinAllowed(wall, end, false); }

        public static bool IsWallJoinAllowedAtEnd(Wall wall, int end) { return wall.JoinAllowedAtEnd[CheckEnd(end)]; }

        private static void SetJoinAllowed(Wall wall, int end, bool allowed)
        {
            if (wall.Document != null)
                wall.Document.EnsureModifiable();
            wall.JoinAllowedAtEnd[CheckEnd(end)] = allowed;
        }

        private static int CheckEnd(int end)
        {
            if (end != 0 && end != 1)
                throw new ArgumentOutOfRangeException("end", "The end of a wall is 0 or 1.");
            return end;
        }
    }
}
