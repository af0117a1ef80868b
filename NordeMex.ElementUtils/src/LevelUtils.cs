/*
 * Resolves Revit Level elements from model elements, level names, elevations or points. Two
 * resolution chains, GetLevelAndLevelName and the shorter GetLevelOrLevelName, try the element's
 * LevelId and then a series of built-in parameters in a fixed order. If no level is found, they
 * fall back to a level name taken from the instance comments text, which GetLevel then turns back
 * into a Level through a name filter. The document-wide helpers collect the Level objects of the
 * Levels category, mostly sorted by ascending elevation, and the elevation lookups match within a
 * small tolerance with optional nearest or below-point fallbacks. Most methods swallow exceptions
 * and return null rather than throwing.
 */
namespace NordeMex.ElementUtils
{
    using FenveRex.UnitUtilities;
    using NordeMex.DebugUtilities;
    using NordeMex.Utilities;
    using Autodesk.Revit.DB;
    using Autodesk.Revit.DB.Architecture;
    using Autodesk.Revit.DB.Structure;
    using Autodesk.Revit.UI;
    using Autodesk.Revit.UI.Selection;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Application = Autodesk.Revit.ApplicationServices.Application;

    /// <summary>
    /// Every member is static except GetLevelNameByRefLevel, and no state is kept between calls.
    /// </summary>
    public class LevelUtils
    {
        /// <summary>
        /// Returns null for a null element, an invalid LevelId, an id that does not resolve to a
        /// Level, or any exception; both resolution chains start with this call.
        /// </summary>
        public static Level Level(Element element)
        {
            Level level = null;
            try
            {
                if (element != null)
                {
                    ElementId levelId = element.LevelId;
                    if (levelId != ElementId.InvalidElementId)
                        level = CollectorUtils.GetElement(element.Document, levelId) as Level;
                }
            }
            catch
            {
                level = null;
            }
            return level;
        }

        	      /// <summary>
        	      /// Matching is exact, case-sensitive string equality over the elevation-sorted
        	      /// level list. A name shared by two or more levels counts the same as no match
        	      /// and returns null, and any exception is logged and also gives null.
        	      /// </summary>
        	      public static Level GetLevelByName(Document document, string	      name)
	      {
		      try
		      {
			      var levelsList = GetLevelsFromDocument(document);
			      var sameName =
				      levelsList.Where(item => item.Name == name).ToList();
			      if (sameName.Count == 1)
				      return sameName[0];
		      }
		      catch (Exception e)
		      {
			      DebugUtils.WriteLine(" aaaa  ", e);
		      }
		      return null;
	      }


        /// <summary>
        /// Runs the full GetLevelAndLevelName chain through GetLevelName and discards the level it
        /// finds.
        /// </summary>
        public string GetLevelNameByRefLevel(Element element)
        {
            Level level = null;
            return GetLevelName(element, ref level);
        }

        /// <summary>
        /// Any value passed in through level is overwritten by the chain, and the caller gets back
        /// the level that was found. A found level's Name is preferred over a name taken from text.
        /// </summary>
        public static string GetLevelName(Element element, ref Level level)
        {
            string levelName = null;
            GetLevelAndLevelName(element, ref level, ref levelName);
            if (level != null)
                return level.Name;
            if (levelName != null)
                return levelName;

            return null;
        }

        
        /// <summary>
        /// This overload uses the shorter GetLevelOrLevelName chain, so it can return a different
        /// name than the ref overload for the same element: for example, a room-based element
        /// resolves here only through ROOM_LEVEL_ID and never through its room.
        /// </summary>
        public static string GetLevelName(Element element)
        {
            Level level = null;
            string levelName = null;
            GetLevelOrLevelName(element, ref level, ref levelName);
            if (level != null)
                return level.Name;
            if (levelName != null)
                return levelName;

            return null;
        }

        /// <summary>
        /// Order here: LevelId, FAMILY_LEVEL_PARAM, RBS_START_LEVEL_PARAM, ROOM_LEVEL_ID,
        /// GEOM_LEVEL_PARAM for any element, then the comment text. There is no room lookup, no
        /// SCHEDULE_LEVEL_PARAM or LEVEL_PARAM, and no check for the element being a level itself.
        /// </summary>
        private static void GetLevelOrLevelName(Element element, ref Level level, ref string levelName)
        {
            level = Level(element);
            levelName = null;
            if (level != null)
                return;
            Parameter p = ParameterUtils.GetParameter(element, BuiltInParameter.FAMILY_LEVEL_PARAM);
            // An IntegerValue of -1 is the invalid element id, meaning the parameter holds no
            // level; the chain then moves on to the next source.
            if (p != null && p.AsElementId().IntegerValue != -1)
            {
                Element levelElement = CollectorUtils.GetElement(element.Document, p.AsElementId());

                // The id may resolve to null or to an element that is not a Level; in either case
                // the next source is tried instead of returning.
                if (levelElement != null && levelElement is Level)
                {
                    level = (Level)levelElement;
                    return;
                }
            }

            Parameter scheduleLevelParam =
                ParameterUtils.GetParameter(element, BuiltInParameter.RBS_START_LEVEL_PARAM);
            if (scheduleLevelParam != null && scheduleLevelParam.AsElementId().IntegerValue != -1)
            {
                Element levelElement = CollectorUtils.GetElement(element.Document, scheduleLevelParam.AsElementId());

                if (levelElement != null && levelElement is Level)
                {
                    level = (Level)levelElement;
                    return;
                }
            }

            Parameter roomScheduleParam = ParameterUtils.GetParameter(element, BuiltInParameter.ROOM_LEVEL_ID);
            if (roomScheduleParam != null && roomScheduleParam.AsElementId().IntegerValue != -1)
            {
                Element levelElement = CollectorUtils.GetElement(element.Document, roomScheduleParam.AsElementId());

                if (levelElement != null && levelElement is Level)
                {
                    level = (Level)levelElement;
                    return;
                }
            }

            Parameter hostLevelParam = ParameterUtils.GetParameter(element, BuiltInParameter.GEOM_LEVEL_PARAM);
            if (hostLevelParam != null && hostLevelParam.AsElementId().IntegerValue != -1)
            {
                Element levelElement = CollectorUtils.GetElement(element.Document, hostLevelParam.AsElementId());

                if (levelElement != null && levelElement is Level)
                {
                    level = (Level)levelElement;
                    return;
                }
            }

            // Last resort: level is left null and only levelName is set, so callers must handle a
            // name with no Level behind it.
            Parameter comments = ParameterUtils.GetParameter(element, BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS);
            if (comments != null)
            {
                string scheduleLevel = comments.AsString();
                if (scheduleLevel != null)
                {
                    // Only the text after the last colon counts: "Zone A: Level 2 " gives "Level
                    // 2", and text with no colon is used whole after trimming. An empty comment
                    // gives an empty name rather than null.
                    string[] parts = scheduleLevel.Split(':');
                    string lastPart = parts[parts.Length - 1].Trim();
                    levelName = lastPart;
                }
            }
        }

        /// <summary>
        /// Runs the full chain, and when that yields only a name, looks the name up among the
        /// document's levels.
        /// </summary>
        public static Level GetLevel(Element element)
        {
            Level level = null;
            string levelName = null;
            GetLevelAndLevelName(element, ref level, ref levelName);

            if (level == null && levelName != null)
            {
                // Compares against the level name parameter, so a name taken from comments can be
                // turned back into a Level.
                ParameterValueProvider provider = new ParameterValueProvider(new ElementId(BuiltInParameter.DATUM_TEXT));
                FilterStringEquals criteria = new FilterStringEquals();
                // The final false makes the comparison case-insensitive, unlike GetLevelByName,
                // which is case-sensitive and rejects duplicates.
                FilterStringRule filter = new FilterStringRule(provider, criteria, levelName, false);
                ElementParameterFilter parFilter = new ElementParameterFilter(filter);
                FilteredElementCollector levelCollector = new FilteredElementCollector(element.Document);
                var candidates = levelCollector.OfClass(typeof(Level)).WherePasses(parFilter).ToElements().ToList();
                // Takes the first candidate in collector order and ignores any others with the
                // same name; with no candidate the result stays null.
                foreach (Level level1 in candidates)
                {
                    level = level1;
                    break;
                }
            }

            return level;
        }

        /// <summary>
        /// Sources are tried in a fixed order and the first that yields a Level wins: LevelId, then
        /// FAMILY_LEVEL_PARAM, then GEOM_LEVEL_PARAM for trusses only, then RBS_START_LEVEL_PARAM,
        /// then the level of the room from SpatialElementUtils.GetRoom, then ROOM_LEVEL_ID. After
        /// those come the comment text, then SCHEDULE_LEVEL_PARAM as a level or name, then LEVEL_PARAM, and last
        /// the element itself if it is a level. Moving a step changes which level wins for elements
        /// that carry more than one of these.
        /// </summary>
        public static void GetLevelAndLevelName(Element element, ref Level level, ref string levelName)
        {
            level = Level(element);
            levelName = null;
            if (level != null)
                return;
            Parameter p = ParameterUtils.GetParameter(element, BuiltInParameter.FAMILY_LEVEL_PARAM);
            if (p != null && p.AsElementId().IntegerValue != -1)
            {
                Element levelElement = CollectorUtils.GetElement(element.Document, p.AsElementId());

                if (levelElement != null && levelElement is Level)
                {
                    level = levelElement as Level;
                    return;
                }
            }
            // GEOM_LEVEL_PARAM is consulted here only for trusses, while the shorter chain reads
            // it for every element.
            if (element is Truss)
            {
                Parameter scheduleLevelParam = ParameterUtils.GetParameter(element, BuiltInParameter.GEOM_LEVEL_PARAM);
                if (scheduleLevelParam != null && scheduleLevelParam.AsElementId().IntegerValue != -1)
                {
                    Element levelElement = CollectorUtils.GetElement(element.Document, scheduleLevelParam.AsElementId());

                    if (levelElement != null && levelElement is Level)
                    {
                        level = levelElement as Level;
                        return;
                    }
                }
            }

            Parameter hostLevelParam = ParameterUtils.GetParameter(element, BuiltInParameter.RBS_START_LEVEL_PARAM);
            if (hostLevelParam != null && hostLevelParam.AsElementId().IntegerValue != -1)
            {
                Element levelElement = CollectorUtils.GetElement(element.Document, hostLevelParam.AsElementId());

                if (levelElement != null && levelElement is Level)
                {
                    level = levelElement as Level;
                    return;
                }
            }

            // For an element that SpatialElementUtils maps to a room, the room's own LevelId is
            // used; if there is no room or it has no level, the chain continues.
            Room spatialElement = SpatialElementUtils.GetRoom(element);

            if (spatialElement != null)
            {
                Level roomLevel = Level(spatialElement);
                if (roomLevel != null)
                {
                    level = roomLevel;
                    return;
                }
            }

            Parameter roomScheduleParam = ParameterUtils.GetParameter(element, BuiltInParameter.ROOM_LEVEL_ID);
            if (roomScheduleParam != null && roomScheduleParam.AsElementId().IntegerValue != -1)
            {
                Element levelElement = CollectorUtils.GetElement(element.Document, roomScheduleParam.AsElementId());

                if (levelElement != null && levelElement is Level)
                {
                    level = levelElement as Level;
                    return;
                }
            }

            // A non-null comment, even an empty one, returns a name at once, so
            // SCHEDULE_LEVEL_PARAM, LEVEL_PARAM and the level-itself check are never reached for
            // such an element. A null comment string throws in Split, which the empty catch
            // absorbs, so the chain then continues.
            Parameter comments = ParameterUtils.GetParameter(element, BuiltInParameter.ALL_MODEL_INSTANCE_COMMENTS);
            if (comments != null)
            {
                try
                {
                    string scheduleLevel = comments.AsString();
                    string[] parts = scheduleLevel.Split(':');
                    string lastPart = parts[parts.Length - 1].Trim();
                    levelName = lastPart;
                    return;
                }
                catch
                {
                }
            }

            // This parameter can hold either an element id or text, so its storage type decides
            // whether it is read as a Level or as a name.
            Parameter schedulelevel1Param = ParameterUtils.GetParameter(element, BuiltInParameter.SCHEDULE_LEVEL_PARAM);
            if (schedulelevel1Param != null)
            {
                try
                {
                    if (schedulelevel1Param.StorageType == StorageType.ElementId)
                    {
                        // An id that does not resolve to a Level falls through to LEVEL_PARAM.
                        Level scheduleLevel = CollectorUtils.GetElement(element.Document, schedulelevel1Param.AsElementId()) as Level;
                        if (scheduleLevel != null)
                        {
                            level = scheduleLevel;
                            return;
                        }
                    }
                    else
                    {
                        // A text value returns even when AsString gives null, so LEVEL_PARAM is
                        // then not reached.
                        levelName = schedulelevel1Param.AsString();
                        return;
                    }
                }
                catch
                {
                }
            }

            if (level == null)
            {
                // Read only as an element id; the same -1 and type checks as the earlier steps
                // apply.
                Parameter wslParam = ParameterUtils.GetParameter(element, BuiltInParameter.LEVEL_PARAM);
                if (wslParam != null && wslParam.AsElementId().IntegerValue != -1)
                {
                    Element levelElement = CollectorUtils.GetElement(element.Document, wslParam.AsElementId());

                    if (levelElement != null && levelElement is Level)
                    {
                        level = levelElement as Level;
                        return;
                    }
                }
            }
            // When the element is in the Levels category, it is returned as the level together
            // with its name. A null Category throws, and the empty catch leaves both outputs as
            // they were.
            try
            {
                if (level == null && element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Levels)
                {
                    level = element as Level;
                    levelName = element.Name;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns all Level objects in the Levels category, sorted by ascending elevation. Any
        /// exception returns null, unlike GetLevelsFromDocument, which lets exceptions propagate.
        /// </summary>
        public static List<Level> GetDocumentLevels(Document document)

        {
            try
            {
                FilteredElementCollector collector = new FilteredElementCollector(document);
                IList<Element> levels = collector.OfCategory(BuiltInCategory.OST_Levels).ToElements();

                List<Level> trueLevels = new List<Level>();
                // The as-cast drops elements of the category that are not Level objects.
                foreach (Element element in levels)
                {
                    if (element != null)
                    {
                        Level level = element as Level;
                        if (level != null)
                        {
                            try
                            {
                                trueLevels.Add(level);
                            }
                            catch (Exception e)
                            {
                                DebugUtils.WriteLine(" aaaa  ", e);
                            }
                        }
                    }
                }
                trueLevels = trueLevels.OrderBy(level => level.Elevation).ToList();
                return trueLevels;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Same collection as GetDocumentLevels but left in collector order, with no outer catch.
        /// </summary>
        public static List<Level> GetAllLevels(Document document)
        {
            FilteredElementCollector collector = new FilteredElementCollector(document);
            IList<Element> levels = collector.OfCategory(BuiltInCategory.OST_Levels).ToElements();

            List<Level> trueLevels = new List<Level>();
            foreach (Element element in levels)
            {
                if (element != null)
                {
                    Level level = element as Level;
                    if (level != null)
                    {
                        try
                        {
                            trueLevels.Add(level);
                        }
                        catch (Exception ex)
                        {
                        }
                    }
                }
            }
            return trueLevels;
        }

        /// <summary>
        /// Sorted by ascending elevation with no outer catch; GetLevelByName builds on this list.
        /// </summary>
        public static List<Level> GetLevelsFromDocument(Document document)
        {
            FilteredElementCollector collector = new FilteredElementCollector(document);
            IList<Element> levels = collector.OfCategory(BuiltInCategory.OST_Levels).ToElements();

            List<Level> trueLevels = new List<Level>();
            foreach (Element element in levels)
            {
                if (element != null)
                {
                    Level level = element as Level;
                    if (level != null)
                    {
                        var levelElevation = level.Elevation;
                        try
                        {
                            trueLevels.Add(level);
                        }
                        catch (Exception ex)
                        {
                        }
                    }
                }
            }
            trueLevels = trueLevels.OrderBy(level => level.Elevation).ToList();
            return trueLevels;
        }


        /// <summary>
        /// GetAllLevels returns the levels unsorted, and the private overload sorts them before
        /// searching. The elevation must be in the same units as Level.Elevation, because the match
        /// tolerance is 0.001 in those units.
        /// </summary>
        public static Level GetLevelByElevation(double elevation, bool lookForNearest, Document document, bool takeBotom = false)
        {
            List<Level> levelsList = GetAllLevels(document);
            return GetLevelByElevation(elevation, lookForNearest, takeBotom, ref levelsList);
        }

        /// <summary>
        /// Checks are applied in order: exact match, then the level below when takeBotom is set,
        /// then the nearest level when lookForNearest is set. Each later step runs only if the
        /// earlier ones found nothing, and any exception returns whatever was found up to that
        /// point.
        /// </summary>
        private static Level GetLevelByElevation(double elevation, bool lookForNearest, bool takeBotom, ref List<Level> levelsList)
        {
            Level resultLevel = null;
            try
            {
                // Replaces the caller's list reference with a sorted copy; the below-and-nearest
                // logic depends on ascending order.
                levelsList = levelsList.OrderBy(level => level.Elevation).ToList();
                foreach (Level level in levelsList)
                {
                    // The loop does not stop at a match, so among several levels within tolerance
                    // the last one in elevation order wins.
                    if (level != null && Math.Abs(elevation - level.Elevation) < 0.001)
                    {
                        resultLevel = level;
                        continue;
                    }
                }

                if (resultLevel == null)
                {
                    if (takeBotom)
                    {
                        double minOffset = double.MaxValue;
                        Level lastLevel = null;
                        // In ascending order, lastLevel ends as the highest level strictly below
                        // the elevation. With levels at 0, 10 and 20 and elevation 18, the nearest
                        // level is 20 but 10 is returned. If no level lies below, for example at
                        // elevation -5, the nearest level (0) is kept.
                        foreach (Level level in levelsList)
                        {
                            if (level != null)
                            {
                                var offset = Math.Abs(elevation - level.Elevation);
                                if (offset < minOffset)
                                {
                                    minOffset = offset;
                                    resultLevel = level;
                                }

                                if (elevation - level.Elevation > 0)
                                {
                                    lastLevel = level;
                                    continue;
                                }
                            }
                        }
                        if (lastLevel != null)
                        {
                            resultLevel = lastLevel;
                        }
                    }
                }
                // Reached only when takeBotom is false or the list is empty, because takeBotom
                // picks a level whenever any exists. The strict less-than keeps the lower of two
                // equally distant levels: 15 between levels 10 and 20 gives 10.
                if (resultLevel == null)
                    if (lookForNearest)
                    {
                        double minOffset = double.MaxValue;
                        foreach (Level level in levelsList)
                        {
                            if (level != null)
                            {
                                var offset = Math.Abs(elevation - level.Elevation);
                                if (offset < minOffset)
                                {
                                    minOffset = offset;
                                    resultLevel = level;
                                }
                            }
                        }
                    }
            }
            catch
            {
            }

            return resultLevel;
        }

        /// <summary>
        /// Searches only the given list, in its own order, for levels within 0.001 of the
        /// elevation, with no nearest fallback; no match returns null. A null list throws and
        /// returns null.
        /// </summary>
        public static Level GetLevelByElevation(List<Level> levels, double elevation, string desiredLevelName = "")
        {
            try
            {
                Level resultLevel = null;

                List<Level> levelCandidates = null;
                foreach (Level level in levels)
                {
                    if (level != null && Math.Abs(elevation - level.Elevation) < 0.001)
                    {
                        if (levelCandidates == null)
                            levelCandidates = new List<Level>();
                        levelCandidates.Add(level);
                    }
                }
                // With one candidate it is returned. With several, the first in list order is
                // returned unless one of them has exactly the desired name, compared
                // case-sensitively.
                if (levelCandidates != null)
                {
                    if (levelCandidates.Count == 1)
                        resultLevel = levelCandidates[0];
                    else
                    {
                        resultLevel = levelCandidates[0];
                        if (!string.IsNullOrEmpty(desiredLevelName))
                        {
                            foreach (Level level in levelCandidates)
                            {
                                if (level != null && level.Name.Equals(desiredLevelName))
                                {
                                    resultLevel = level;
                                    break;
                                }
                            }
                        }
                    }
                }
                return resultLevel;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Finds the level, strictly above the start elevation, whose rise above the start comes
        /// closest to offset. Levels at or below the start are never considered, so with none above
        /// the result is null.
        /// </summary>
        public static Level GetNearestLevel(double startLevelElevation, double offset, Document document)
        {
            try
            {
                Level desiredLevel = null;
                FilteredElementCollector collector = new FilteredElementCollector(document);
                IList<Element> levels = collector.OfCategory(BuiltInCategory.OST_Levels).ToElements();

                List<Level> trueLevels = new List<Level>();
                foreach (Element element in levels)
                {
                    if (element != null)
                    {
                        Level level = element as Level;
                        if (level != null)
                        {
                            try
                            {
                                trueLevels.Add(level);
                            }
                            catch (Exception ex)
                            {
                            }
                        }
                    }
                }

                trueLevels = trueLevels.OrderBy(level => level.Elevation).ToList();

                trueLevels = trueLevels.Where(l => l.Elevation > startLevelElevation).ToList();
                double diff = double.MaxValue;
                if (trueLevels != null && trueLevels.Count > 0)
                {
                    foreach (Level level in trueLevels)
                    {
                        // With a start of 0, an offset of 5 and levels at 3, 6 and 9, the
                        // differences are 2, 1 and 4, so the level at 6 wins. On a tie, the lower
                        // level is kept because of the sort and the strict less-than.
                        var thisOffset = level.Elevation - startLevelElevation;
                        var difference = Math.Abs(offset - thisOffset);
                        if (difference < diff)
                        {
                            desiredLevel = level;
                            diff = difference;
                        }
                    }
                }
                return desiredLevel;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Same lookup as the takeBotom overload without the below step, but it collects and sorts
        /// the levels itself and returns null on any exception.
        /// </summary>
        public static Level GetLevelByElevation(double elevation, bool lookForNearest, Document document)
        {
            try
            {
                FilteredElementCollector collector = new FilteredElementCollector(document);
                IList<Element> levels = collector.OfCategory(BuiltInCategory.OST_Levels).ToElements();

                List<Level> trueLevels = new List<Level>();
                foreach (Element element in levels)
                {
                    if (element != null)
                    {
                        Level level = element as Level;
                        if (level != null)
                        {
                            try
                            {
                                trueLevels.Add(level);
                            }
                            catch (Exception ex)
                            {
                            }
                        }
                    }
                }
                trueLevels = trueLevels.OrderBy(level => level.Elevation).ToList();

                Level resultLevel = null;
                // The loop continues after a match, so the last level within 0.001 in elevation
                // order is returned.
                foreach (Level level in trueLevels)
                {
                    if (level != null && Math.Abs(elevation - level.Elevation) < 0.001)
                    {
                        resultLevel = level;
                        continue;
                    }
                }
                // The strict less-than keeps the lower of two equally distant levels.
                if (resultLevel == null)
                    if (lookForNearest)
                    {
                        double minOffset = double.MaxValue;
                        foreach (Level level in trueLevels)
                        {
                            if (level != null)
                            {
                                var offset = Math.Abs(elevation - level.Elevation);
                                if (offset < minOffset)
                                {
                                    minOffset = offset;
                                    resultLevel = level;
                                }
                            }
                        }
                    }

                return resultLevel;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the level whose storey contains the point's Z, meaning the highest level at or
        /// below it. With levels at 0, 10 and 20, a Z of 5 gives 0, 10 gives 10 and 25 gives 20,
        /// while a Z below the lowest level gives null.
        /// </summary>
        public static Level GetLevelFromStartPoint(XYZ point, Document document)
        {
            try
            {
                double elevation = point.Z;

                FilteredElementCollector collector = new FilteredElementCollector(document);
                IList<Element> levels = collector.OfCategory(BuiltInCategory.OST_Levels).ToElements();

                List<Level> trueLevels = new List<Level>();
                foreach (Element element in levels)
                {
                    if (element != null)
                    {
                        Level level = element as Level;
                        if (level != null)
                        {
                            try
                            {
                                trueLevels.Add(level);
                            }
                            catch (Exception ex)
                            {
                            }
                        }
                    }
                }
                trueLevels = trueLevels.OrderBy(level => level.Elevation).ToList();
                Level firstLevel = null;
                // firstLevel always holds the level just below the current one, so each step tests
                // the span between two adjacent levels.
                foreach (Level level in trueLevels)
                {
                    if (level != null)
                    {
                        if (firstLevel == null)
                        {
                            firstLevel = level;
                            continue;
                        }
                        // The span is half-open: a Z equal to the upper level fails this test and
                        // is caught by the tolerance check below.
                        if (elevation >= firstLevel.Elevation && elevation < level.Elevation)
                        {
                            return firstLevel;
                        }

                        // This tolerance, 0.0001, is tighter than the 0.001 used by the elevation
                        // lookups.
                        if (Math.Abs(elevation - level.Elevation) < 0.0001)
                        {
                            return level;
                        }

                        // Catches a point a hair below the lower level, which the range test
                        // rejects because it is not at or above that level.
                        if (Math.Abs(elevation - firstLevel.Elevation) < 0.0001)
                        {
                            return firstLevel;
                        }

                        firstLevel = level;
                    }
                }

                // After the loop, firstLevel is the highest level, so points above it return it.
                // With no levels at all, firstLevel is null and null is returned.
                if (firstLevel != null)
                {
                    if (elevation > firstLevel.Elevation)
                        return firstLevel;
                    return null;
                }
                return firstLevel;
            }
            catch
            {
                return null;
            }
        }
    }
}
