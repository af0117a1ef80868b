/*
 * Orders Revit levels by ascending elevation, for sorts that take an IComparer<Level>.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Architecture;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.UI;
using NordeMex.DebugUtilities;
namespace NordeMex.ElementUtils
{
    public class LevelListSorter : IComparer<Level>{
        public int Compare(Level level1, Level level2)
        {
            // A null level throws when Elevation is read.
            return level1.Elevation.CompareTo(level2.Elevation);
        }
    }
}
