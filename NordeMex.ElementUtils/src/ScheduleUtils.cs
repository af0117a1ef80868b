/*
 * Provides lookups and copies for Revit schedules: finding a ViewSchedule by name or unique id,
 * reading its fields, filters and sort/group fields, and copying display settings from one
 * ScheduleField onto another. Every public method catches its own exceptions, logs them through
 * DebugUtilities.DebugUtils.WriteLine, and returns null, an empty list or InvalidElementId instead
 * of throwing. The "Extended" methods first read filters or sort fields and then the field list
 * from the same schedule definition. They pair each entry with the field whose FieldId matches,
 * giving ScheduleFieldExtended or ScheduleSortGroupFieldExtended objects that carry both halves.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;

namespace NordeMex.ElementUtils
{ 
    public static class ScheduleUtils
    {
        #region GetScheduleByName
        /// <summary>
        /// Collects every ViewSchedule in the document and keeps those whose Name equals
        /// scheduleName with an ordinal, case-sensitive string comparison. If several schedules
        /// share the name, the first in collector order is returned.
        /// </summary>
        public static ViewSchedule GetScheduleByName(Document document, string scheduleName)
        {
            try
            {
                ElementClassFilter elementClassFilter = new ElementClassFilter(typeof(ViewSchedule));
                FilteredElementCollector filterdElements = new FilteredElementCollector(document);
                filterdElements.WherePasses(elementClassFilter);
                IEnumerable<Element> allElements = filterdElements.Where(element => element.Name == scheduleName);
                // The class filter admits only ViewSchedule elements, so the Cast cannot fail.
                // When no name matches, First throws InvalidOperationException, which the catch
                // logs, and the method returns null.
                return allElements.Cast<ViewSchedule>().First();
            }
            catch (Exception ex)
            {
                DebugUtilities.DebugUtils.WriteLine("  GetScheduleByName(Autodesk.Revit.DB.Document document, string scheduleName)  ", ex);
            }
            return null;
        }
        #endregion


        #region GetScheduleByUID
        /// <summary>
        /// Works like GetScheduleByName but matches Element.UniqueId, so at most one schedule can
        /// match. An unknown id makes First throw, and the method returns null after logging.
        /// </summary>
        public static ViewSchedule GetScheduleByUID(Document document, string scheduleUID)
        {
            try
            {
                ElementClassFilter elementClassFilter = new ElementClassFilter(typeof(ViewSchedule));
                FilteredElementCollector filterdElements = new FilteredElementCollector(document);
                filterdElements.WherePasses(elementClassFilter);
                IEnumerable<Element> allElements = filterdElements.Where(element => element.UniqueId == scheduleUID);
                return allElements.Cast<ViewSchedule>().First();
            }
            catch (Exception ex)
            {
                DebugUtilities.DebugUtils.WriteLine("  GetScheduleByName(Autodesk.Revit.DB.Document document, string scheduleName)  ", ex);
            }
            return null;
        }
        #endregion


        #region GetExistingScheduleField
        /// <summary>
        /// Walks the schedule's fields in display order and returns the first non-calculated field
        /// whose GetSchedulableField() compares equal to schedulableField with ==. It returns null
        /// when either argument is null or nothing matches.
        /// </summary>
        public static ScheduleField GetExistingScheduleField(ViewSchedule schedule, SchedulableField schedulableField)
        {
            ScheduleField existingScheduleField = null;
            try
            {
                if (schedule != null && schedulableField != null)
                {
                    IList<ScheduleFieldId> allScheduleFieldIds = schedule.Definition.GetFieldOrder();
                    foreach (ScheduleFieldId fieldId in allScheduleFieldIds)
                    {
                        // The per-field try means one field that throws on GetField or
                        // GetSchedulableField is skipped and the search continues with the next
                        // id.
                        try
                        {
                            ScheduleField scheduleField = schedule.Definition.GetField(fieldId);
                            // Calculated fields are excluded before GetSchedulableField is called,
                            // so only fields backed by a schedulable field take part in the
                            // comparison.
                            if (scheduleField != null && scheduleField.IsCalculatedField == false && scheduleField.GetSchedulableField() == schedulableField)
                            {
                                return scheduleField;
                            }
                        }
                        catch { } 

                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.DebugUtils.WriteLine("  GetExistingScheduleField(ViewSchedule schedule, SchedulableField schedualableField)  ", ex);
            }
            return existingScheduleField;
        }
        #endregion


        #region GetCategoryIdForSchedule
        /// <summary>
        /// Yields a category id only when the list holds exactly one category. For example, one
        /// category gives that category's Id, while an empty list, two categories or a null list
        /// all give InvalidElementId.
        /// </summary>
        public static ElementId GetCategoryIdForSchedule(List<Category> categories)
        {
            ElementId categoryId = ElementId.InvalidElementId;
            try
            {
                // A null first entry makes categories[0].Id throw; the empty catch then lets the
                // method fall through to InvalidElementId.
                if (categories != null && categories.Count == 1)
                {
                    return categories[0].Id;
                }
            }
            catch { }
            return categoryId;
        }

        #endregion


        #region GetExistingScheduleFields
        /// <summary>
        /// Returns the schedule's fields in the order GetFieldOrder reports, including calculated
        /// ones. A null schedule gives an empty list, and ids whose GetField throws or returns null
        /// are left out.
        /// </summary>
        public static List<ScheduleField> GetExistingScheduleFields(ViewSchedule schedule)
        {
            List<ScheduleField> existingSheduleFields = new List<ScheduleField>();
            try
            {
                if (schedule != null)
                { 
                    IList<ScheduleFieldId> scheduleFieldIds = schedule.Definition.GetFieldOrder();
                    foreach (ScheduleFieldId id in scheduleFieldIds)
                    {
                        try
                        {
                            ScheduleField scheduleField = schedule.Definition.GetField(id);
                            if (scheduleField != null)
                            {
                                existingSheduleFields.Add(scheduleField);
                            }
                        }
                        catch { }   
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.DebugUtils.WriteLine("  List<ScheduleField> GeExistingScheduleFields(ViewSchedule schedule)  ", ex);
            }
            return existingSheduleFields;
        }
        #endregion


        #region GetParametersIds
        /// <summary>
        /// Gathers the ParameterId of each field, skipping null fields and fields whose id is null
        /// or InvalidElementId. Duplicates and input order are kept, so two fields on the same
        /// parameter add the id twice.
        /// </summary>
        public static List<ElementId> GetParametersIds(List<ScheduleField> inputScheduleFields)
        {
            List<ElementId> parameterIds = new List<ElementId>();
            try
            {
                if (inputScheduleFields != null)
                {
                    foreach (ScheduleField field in inputScheduleFields)
                    {
                        if (field != null && field.ParameterId != null && field.ParameterId != ElementId.InvalidElementId)
                        {
                            parameterIds.Add(field.ParameterId);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.DebugUtils.WriteLine("  List<ElementId> GetParametersIds(List<ScheduleField> inputScheduleFields)  ", ex);
            }
            return parameterIds;
        }
        #endregion


     

        #region GetExistingFilters
        /// <summary>
        /// Returns the definition's filters as a new list, or an empty list when the schedule or
        /// its definition is null or GetFilters throws.
        /// </summary>
        public static List<ScheduleFilter> GetExistingFilters(ViewSchedule inputSchedule)
        {
            List<ScheduleFilter> existingFilters = new List<ScheduleFilter>();
            try
            {
                if (inputSchedule != null && inputSchedule.Definition != null)
                {
                    return inputSchedule.Definition.GetFilters().ToList();
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.DebugUtils.WriteLine("  List<ScheduleFilter> GetExistingFilters(ViewSchedule inputSchedule)  ", ex);
            }
            return existingFilters;
        }
        #endregion


        #region GetScheduleFiltersExtended
        /// <summary>
        /// Pairs each schedule filter with the field it filters on. It reads all filters and all
        /// fields (via GetExistingScheduleFields), then for each filter takes the first field with
        /// the same FieldId.
        /// </summary>
        public static List<ScheduleFieldExtended> GetScheduleFiltersExtended(ViewSchedule inputSchedule)
        { 
            List<ScheduleFieldExtended> extendedFilters = new List<ScheduleFieldExtended>();
            try
            {
                if (inputSchedule != null)
                {
                    List<ScheduleFilter> filters = GetExistingFilters(inputSchedule);
                    // Fields are read only when at least one filter exists, so a schedule without
                    // filters returns an empty list without touching the field list.
                    if (filters != null && filters.Count > 0)
                    { 
                        List<ScheduleField> fields = GetExistingScheduleFields(inputSchedule);
                        if (fields != null && fields.Count > 0)
                        { 
                            foreach (ScheduleFilter filter in filters)
                            { 
                                try
                                {
                                    // Find is a linear search, so the work grows with filters
                                    // times fields. A filter whose FieldId has no matching field
                                    // is dropped rather than paired with null.
                                    ScheduleField neededField = fields.Find(x => x.FieldId == filter.FieldId);
                                    if (neededField != null)
                                    { 
                                        extendedFilters.Add(new ScheduleFieldExtended (filter, neededField));
                                    }
                                }
                                catch { }
                            }
                        }
                    }
                }


            }
            catch (Exception ex)
            {
                DebugUtilities.DebugUtils.WriteLine("  List<ScheduleFieldExtended> GetScheduleFiltersExtended(ViewSchedule inputSchedule)  ", ex);
            }
            return extendedFilters;
        }
        #endregion

        #region GetScheduleSortFiledsExtended
        /// <summary>
        /// Mirrors GetScheduleFiltersExtended for sort/group entries. Each ScheduleSortGroupField
        /// from GetExistingSortFields is paired with the field sharing its FieldId, in sort order.
        /// Entries with no matching field are omitted.
        /// </summary>
        public static List<ScheduleSortGroupFieldExtended> GetScheduleSortFiledsExtended(ViewSchedule inputSchedule)
        {
            List<ScheduleSortGroupFieldExtended> sortFieldsExtended = new List<ScheduleSortGroupFieldExtended>();
            try
            {
                if (inputSchedule != null)
                {
                    List<ScheduleSortGroupField> sortedFields = GetExistingSortFields(inputSchedule);
                    if (sortedFields != null && sortedFields.Count > 0)
                    {
                        List<ScheduleField> fields = GetExistingScheduleFields(inputSchedule);
                        if (fields != null && fields.Count > 0)
                        {
                            foreach (ScheduleSortGroupField sortField in sortedFields)
                            { 
                                try
                                {
                                    ScheduleField neededField = fields.Find(x => x.FieldId == sortField.FieldId);
                                    if (neededField != null)
                                    { 
                                        sortFieldsExtended.Add(new ScheduleSortGroupFieldExtended(sortField, neededField));
                                    }
                                }
                                catch { }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.DebugUtils.WriteLine("  List<ScheduleFieldExtended> GetScheduleFiltersExtended(ViewSchedule inputSchedule)  ", ex);
            }
            return sortFieldsExtended;
        }

        #endregion


        #region GetExistingSortFields
        /// <summary>
        /// Returns the definition's sort/group fields as a new list in the order the definition
        /// holds them, or an empty list on null input or an exception.
        /// </summary>
        public static List<ScheduleSortGroupField> GetExistingSortFields(ViewSchedule inputSchedule)
        {
            List<ScheduleSortGroupField> existingSortFields = new List<ScheduleSortGroupField>();
            try
            {
                if (inputSchedule != null && inputSchedule.Definition != null)
                {
                    existingSortFields = inputSchedule.Definition.GetSortGroupFields().ToList();
                }
            }
            catch (Exception ex)
            {
                DebugUtilities.DebugUtils.WriteLine("  List<ScheduleSortGroupField> GetExistingSortFields(ViewSchedule inputSchedule)  ", ex);
            }
            return existingSortFields;
        }
        #endregion


        #region CopyScheduleFiledInfo
        /// <summary>
        /// Copies heading, widths, totals, orientation, alignment, visibility, percentage and
        /// assembly-total settings from neededField onto existingField. ScheduleField is a
        /// reference type, so the assignments change the object the caller passed in; the ref
        /// keyword does not replace it with another object.
        /// </summary>
        public static void CopyScheduleFieldInfo(ref ScheduleField existingField, ScheduleField neededField)
        {
            try
            {
                // Nothing is copied unless both fields are present. Each property sits in its own
                // try, so a setter that throws for one property leaves the ones already copied in
                // place and still attempts the rest.
                if (existingField != null && neededField != null)
                {
                    try { existingField.ColumnHeading = neededField.ColumnHeading; }
                    catch { }

                    try { existingField.GridColumnWidth = neededField.GridColumnWidth; }
                    catch { }

                    try { existingField.HasTotals = neededField.HasTotals; }
                    catch { }

                    try { existingField.HeadingOrientation = neededField.HeadingOrientation; }
                    catch { }

                    try { existingField.HorizontalAlignment = neededField.HorizontalAlignment; }
                    catch { }

                    try { existingField.IsHidden = neededField.IsHidden; }
                    catch { }

                    try { existingField.PercentageBy = neededField.PercentageBy; }
                    catch { }

                    try { existingField.PercentageOf = neededField.PercentageOf; }
                    catch { }

                    try { existingField.SheetColumnWidth = neededField.SheetColumnWidth; }
                    catch { }

                    try { existingField.TotalByAssemblyType = neededField.TotalByAssemblyType; }
                    catch { }

                    try { existingField.ColumnHeading = neededField.ColumnHeading; }
                    catch { }



                }
            }
            catch (Exception ex)
            {
                DebugUtilities.DebugUtils.WriteLine("  void CopyScheduleFieldInfo(ScheduleField existingField, ScheduleField neededField)  ", ex);
            }
        }
        #endregion
    }

    /// <summary>
    /// Holds a schedule filter together with the ScheduleField its FieldId refers to, as built by
    /// GetScheduleFiltersExtended. The setters let either half be replaced afterwards.
    /// </summary>
    public class ScheduleFieldExtended
    { 
        private ScheduleFilter _filter;
        private ScheduleField _field;
        public ScheduleFilter Filter { get { return _filter; } set { _filter = value; } }
        public ScheduleField Field { get { return _field; } set { _field = value; } }

        public ScheduleFieldExtended(ScheduleFilter filter, ScheduleField field)
        {
            _filter = filter;
            _field = field;
        }
    }

    /// <summary>
    /// Holds a sort/group entry together with the ScheduleField its FieldId refers to, as built by
    /// GetScheduleSortFiledsExtended.
    /// </summary>
    public class ScheduleSortGroupFieldExtended
    {
        private ScheduleSortGroupField _sortField;
        private ScheduleField _field;
        public ScheduleSortGroupField SortField { get { return _sortField; } set { _sortField = value; } }
        public ScheduleField Field { get { return _field; } set { _field = value; } }

        public ScheduleSortGroupFieldExtended(ScheduleSortGroupField sortField, ScheduleField field)
        {
            _sortField = sortField;
            _field = field;
        }
    }
}
