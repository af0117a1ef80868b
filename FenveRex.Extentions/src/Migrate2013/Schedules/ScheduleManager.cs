/*
 * Builds and updates Revit schedule views from lists of parameter ids, adding one schedule field
 * per id and then applying filters, formatting, sort/group keys and totals. Field creation goes
 * through AddFields2 (or the AddFieldsSmartWalls overloads), which search the schedule's
 * schedulable fields for each requested id and call the private Set* helpers on each field found
 * or added. CreateShedule asks the user for a name, creates the schedule, adds fields and renames
 * it. UpdateSchedule prunes stale fields, clears filters and sorting, re-adds fields and rebuilds
 * the column order. The public SetFilters and SetSort are meant to run after all fields exist,
 * because they resolve field ids by parameter id against the fields already in the schedule.
 */
using System;
using System.Linq;
using NordeMex.DebugUtilities;
using Autodesk.Revit;
using Autodesk.Revit.DB;
using Autodesk.Revit.Exceptions;
using System.Collections.Generic;
using System.Windows.Forms;
using NordeMex.ElementUtils;
using Tallenex.Mui;
using FenveRex.Extentions.Utilities;

namespace FenveRex.Extentions.Migrate2013.Schedules
{
    /// <summary>
    /// Holds no instance state besides the Count sentinel constant, so every method works only on
    /// the document and schedule passed in. Most errors are swallowed so that one failing field or
    /// setting does not stop the rest.
    /// </summary>
    public class ScheduleManager
    {
        //Special id for Count (which is not a parameter)
        private const int TotalCountParameterId = -181818;

        /// <summary>
        /// Returns null when the user cancels the name dialog, otherwise the new schedule, which
        /// may keep Revit's default name if the chosen one is taken. When useTransaction is false
        /// the caller must already have an open transaction, as Revit requires for document
        /// changes.
        /// </summary>
        public ViewSchedule CreateShedule(Document doc, ElementId catId, List<ElementId> parametersIds, List<ElementAndParameter> elAndPar, string intendedScheduleName, bool useTransaction = false, List<ElementId> totalParamIds = null)
        {
            // Set by PromptForScheduleName; only an OK in the dialog turns it false.
            bool canceled = false;
            if (string.IsNullOrWhiteSpace(intendedScheduleName))
            {
                // A blank name is replaced by Revit's default for the category, and that default
                // is shown in the dialog as the starting value.
                var defaultName = ViewSchedule.GetDefaultNameForSchedule(doc, catId);
                intendedScheduleName = PromptForScheduleName(defaultName, out canceled);
            }
            else
            {
                intendedScheduleName = PromptForScheduleName(intendedScheduleName, out canceled);
            }

            if (canceled)
            {
                return null;
            }

            ViewSchedule.IsValidCategoryForSchedule(catId);
            ViewSchedule schedule = null;
            // One variable is reused for two separate transactions: the first creates the
            // schedule, the second adds fields and renames it.
            Transaction t = null;
            try
            {
                if (useTransaction)
                {
                    t = new Transaction(doc, Localization.GetString("menuItemCreateUpdateSchedule"));
                    t.Start();
                }
                // Passing InvalidElementId as the area scheme creates a plain category schedule,
                // not an area schedule.
                schedule = ViewSchedule.CreateSchedule(doc, catId, ElementId.InvalidElementId);
            }
            finally
            {
                if (useTransaction)
                {
                    try
                    {
                        // Any commit failure is swallowed, so a failed commit is not reported here
                        // and the method goes on with the schedule reference it holds.
                        t.Commit();
                    }
                    catch
                    {
                    }
                }
            }

            if (schedule != null)
            {
                // Decides which message is shown at the end: the name-clash message replaces the
                // created message, never both.
                bool nameExists = false;

                try
                {
                    try
                    {
                        if (useTransaction)
                        {
                            // A second transaction is started here because the first one was
                            // committed in the finally block above.
                            t = new Transaction(doc, Localization.GetString("menuItemCreateUpdateSchedule"));
                            t.Start();
                        }
                        // Fields are added before the rename, so a rename failure still leaves a
                        // schedule that has its fields, filters and sorting.
                        AddFields2(schedule, doc, parametersIds, elAndPar, totalParamIds);

                        try
                        {
                            //Schedule has another name - set name of created schedule
                            if (!string.IsNullOrWhiteSpace(intendedScheduleName))
                            {
                                // Revit throws ArgumentException when another view already uses
                                // this name; the schedule then keeps the name it was created with.
                                schedule.Name = intendedScheduleName;
                            }
                        }
                        catch (Autodesk.Revit.Exceptions.ArgumentException)
                        {
                            nameExists = true;
                            // The message receives both the intended name and the name the
                            // schedule actually kept.
                            MessageBoxUtilities.ShowMessage1(Localization.GetString("messageScheduleNameExists", new object[] { intendedScheduleName, schedule.Name }),
                               MessageBoxIcon.Asterisk, true, false);
                        }
                        catch (Exception)
                        {
                        }
                    }
                    catch
                    {
                    }
                }
                finally
                {
                    // Commits whatever was done before any exception, because the inner catches
                    // swallow errors instead of rolling back.
                    if (useTransaction)
                    {
                        try
                        {
                            t.Commit();
                        }
                        catch
                        {
                        }
                    }
                }

                if (!nameExists)
                {
                    // Reads schedule.Name after the commit, so it shows the final name, whether
                    // that is the user's choice or the default.
                    MessageBoxUtilities.ShowMessage1(Localization.GetString("globalCaptionScheduleCreated") + " " + schedule.Name,
                          MessageBoxIcon.Asterisk, true, false);
                }
            }
            return schedule;
        }

        /// <summary>
        /// Brings an existing schedule in line with paramIds. It needs an open transaction, and
        /// removing fields first keeps the later AddFields2 call from rebuilding filters on fields
        /// that are about to be dropped.
        /// </summary>
        public void UpdateSchedule(Document doc, ElementId catId, List<ElementId> paramIds, List<ElementAndParameter> elAndPar,
            ViewSchedule scheduleForUpdate, List<ElementId> totalParamIds = null)
        {
            //delete fields not in list, delete not calculting fields and collecting calculating ones 
                var calculatingFieldsIds = RemoveFields(doc,scheduleForUpdate, paramIds, elAndPar); 
            
            // Filters and sort/group fields are cleared so that AddFields2 rebuilds them; SetSort
            // adds a sort key only when none exist, so the first field processed becomes the sort
            // key again.
            scheduleForUpdate.Definition.ClearFilters();
            scheduleForUpdate.Definition.ClearSortGroupFields();
            //add fields which had been not existed
            var updatedScheduleFields = AddFields2(scheduleForUpdate, doc, paramIds, elAndPar, totalParamIds);
            //collect ids of updatedScheduleFields
            updatedScheduleFields.AddRange(calculatingFieldsIds);
            //get order of existing fields
            IList<ScheduleFieldId> existingFieldOrders = scheduleForUpdate.Definition.GetFieldOrder();
            //checking if all allready exising fields is on separate lists
            foreach (ScheduleFieldId sFID in existingFieldOrders)
            {
                // Final order is new and matched fields first, then calculated fields, then any
                // other field still present. Example: added [A,B], calculated [C], current order
                // [B,D,C,A] gives [A,B,C,D].
                if (!updatedScheduleFields.Contains(sFID))
                {
                    updatedScheduleFields.Add(sFID);
                }
            }
            //set order of all collected fields
            scheduleForUpdate.Definition.SetFieldOrder(updatedScheduleFields);
            // Shown without checking whether any field was actually added or removed.
            MessageBoxUtilities.ShowMessage1(Localization.GetString("globalCaptionScheduleUpdated") + " " + scheduleForUpdate.Name,
                        MessageBoxIcon.Asterisk, true, false);
        }

        /// <summary>
        /// Shows a modal input dialog prefilled with defaultName. It returns the entered text with
        /// canceled false on OK; on any other result or an exception it returns an empty string
        /// with canceled true.
        /// </summary>
        public string PromptForScheduleName(string defaultName, out bool canceled, string labelText = "")
        {
            var returnvalue = "";
            canceled = true;
            try
            {
                if (string.IsNullOrWhiteSpace(labelText))
                {
                    // An empty or whitespace label falls back to the localized prompt text.
                    labelText = Localization.GetString("messageEnterScheduleName");
                }
                var getValue = new Common.Controls.FormGetValue(Localization.GetString("globalCaptionScheduleName"),
                    typeof(string), labelText);
                getValue.SetDefaultValueString(defaultName);
                if (getValue.ShowDialog() == DialogResult.OK)
                {
                    canceled = false;
                    // The entered text is returned as given, with no trimming or blank check, so
                    // an OK with an empty box yields an empty name and canceled false.
                    return getValue.ReturnValue;
                }
            }
            catch
            {
            }
            return returnvalue;
        }

        /// <summary>
        /// Returns null for a category that cannot be scheduled or when any step throws.
        /// SubTransaction only works inside an already open Transaction, so callers must have one
        /// started.
        /// </summary>
        public static IList<SchedulableField> GetCategorySchedulableFields(Document doc, ElementId catId)
        {
            IList<SchedulableField> schedulableFields = null;
            try
            {
                if (ViewSchedule.IsValidCategoryForSchedule(catId))
                {
                    var t = new SubTransaction(doc);
                    t.Start();
                    try
                    {
                        // We create a temporary Schedule view to get at the fields of the specified category
                        ViewSchedule tempSchedule = ViewSchedule.CreateSchedule(doc, catId, ElementId.InvalidElementId);
                        // The list is read before the rollback and is kept afterwards, even though
                        // the schedule it came from no longer exists.
                        schedulableFields = tempSchedule.Definition.GetSchedulableFields();
                    }
                    finally
                    {
                        // clean up after ourselves,
                        // don't want to modify the document by having an extraneous schedule created
                        t.RollBack();
                    }
                }
            }
            catch
            {
            }
            return schedulableFields;
        }

        /// <summary>
        /// Adds a field for each id in neededParIds and returns the ids of the fields that were
        /// added or already present, in request order and without duplicates. Ids with no matching
        /// schedulable field are skipped, and a failure on one id does not stop the rest.
        /// </summary>
        public List<ScheduleFieldId> AddFields2(ViewSchedule schedule, Document doc, List<ElementId> neededParIds,
            List<ElementAndParameter> elAndParForFilter, List<ElementId> totalParamIds = null)
        {
            var fieldIds = new List<ScheduleFieldId>();
            try
            {
                // Queried once per call, so the lookup for every requested id runs against the
                // same snapshot of schedulable fields.
                var schedulables = schedule.Definition.GetSchedulableFields() as List<SchedulableField>;
                foreach (var neededParId in neededParIds)
                {
                    try
                    {
                        // Matches only real parameter ids, so entries with an invalid parameter id
                        // (such as Count) are never found by this search.
                        var newField = schedulables.Find(x=> x!=null && x.ParameterId != null && 
                            x.ParameterId != ElementId.InvalidElementId && x.ParameterId == neededParId);

                        //If found Special id for Count (which is not a parameter), but field
                        //Get count field
                        if (neededParId.IntegerValue == TotalCountParameterId)
                        {
                            // The sentinel id -181818 takes this path instead: itemizing is turned
                            // off, and the schedulable field whose type is Count is used in place
                            // of the failed parameter lookup.
                            try
                            {
                                //Just in case, according to revit api  count is itemized count of all elements from category
                                //Make it custom calculating
                                schedule.Definition.IsItemized = false;
                                newField = new SchedulableField(ScheduleFieldType.Count);
                                newField = schedulables.Find(x => x.FieldType == ScheduleFieldType.Count);
                            }
                            catch
                            {
                            }
                        }

                        if (newField != (SchedulableField)null)
                        {
                            //There is no requirements to set order, filter or format for already existed fields, need just return id
                            ScheduleField existingField = ScheduleUtils.GetExistingScheduleField(schedule, newField);
                            // When a matching field is already in the schedule it keeps its format
                            // and sort; it only gets its id recorded, a filter and totals.
                            if (existingField != null)
                            {
                                if (!fieldIds.Contains(existingField.FieldId))
                                {
                                    fieldIds.Add(existingField.FieldId);
                                }
                                //If field allready existed, then set filter and return id
                                SetFilter(schedule, elAndParForFilter, existingField);
                                SetHasTotals(schedule, totalParamIds, existingField);
                            }
                            ScheduleField field = null;
                            try
                            {
                                // Adding may throw, for example when the field is already present;
                                // the throw is swallowed and field stays null, so the
                                // existing-field branch above is the only handling in that case.
                                field = schedule.Definition.AddField(newField);
                            }
                            catch
                            {
                            }
                            if (field != null)
                            {
                                if (!fieldIds.Contains(field.FieldId))
                                {
                                    fieldIds.Add(field.FieldId);
                                }
                                // Newly added fields get the full setup. Order matters only for
                                // SetSort, which uses the first new field while no sort key
                                // exists.
                                SetFilter(schedule, elAndParForFilter, field);
                                SetFormating(doc, field);
                                SetSort(schedule, elAndParForFilter, field);
                                SetHasTotals(schedule, totalParamIds, field);

                            }
                        }
                    }
                    catch
                    {
                    }
                }
            }
            catch
            {
            }
            return fieldIds;
        }

        /// <summary>
        /// Turns on totals for a field whose parameter id is listed in totalParamIds and whose
        /// field reports CanTotal. A null or empty list leaves the field unchanged.
        /// </summary>
        private void SetHasTotals(ViewSchedule schedule, List<ElementId> totalParamIds, ScheduleField existingField)
        {
            try
            {
                if (totalParamIds != null && totalParamIds.Count>0)
                {
                    // Compares ElementIds with ==, as the other lookups in this class do.
                    if (totalParamIds.Any(x => x == existingField.ParameterId))
                    {
                        if (existingField.CanTotal())
                        {
                             existingField.HasTotals = true;
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Makes the given field the only sort/group key, with a header, but only when the schedule
        /// has no sort key yet. After one is set, later calls do nothing, so the first added field
        /// wins.
        /// </summary>
        private void SetSort(ViewSchedule schedule, List<ElementAndParameter> elAndPar, ScheduleField field)
        {
            try
            {
                if (schedule.Definition.GetSortGroupFieldCount() == 0)
                {
                    ScheduleSortGroupField sort = new ScheduleSortGroupField(field.FieldId);
                    sort.ShowHeader = true;
                    schedule.Definition.AddSortGroupField(sort);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Formats only fields whose parameter id is a BuiltInParameter value; shared or project
        /// parameter fields keep Revit's defaults. Errors are written to the debug log instead of
        /// being rethrown.
        /// </summary>
        private static void SetFormating(Document doc, ScheduleField field)
        {
            try
            {
                if (Enum.IsDefined(typeof(BuiltInParameter), field.ParameterId.IntegerValue))
                {
                    BuiltInParameter bip = (BuiltInParameter) field.ParameterId.IntegerValue;
                    StorageType storageType = doc.get_TypeOfStorage(bip);
                    if (storageType == StorageType.Double ||
                        storageType == StorageType.Integer)
                    {
                        // Numeric columns get three times their current width, for example 0.1
                        // becomes 0.3, and are left-aligned.
                        field.GridColumnWidth = 3.0*field.GridColumnWidth;
                        field.HorizontalAlignment = ScheduleHorizontalAlignment.Left;
                    }
                    else
                    {
                        // String and element-id columns are centered.
                        field.HorizontalAlignment = ScheduleHorizontalAlignment.Center;
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine("  SetFormating(Document doc, ScheduleField field)  ", ex);
            }
        }

        /// <summary>
        /// Adds a NotEqual filter on the field, using the current value of the matching parameter
        /// on the element paired with it in elAndPar. Fields without a pair, or with an invalid
        /// parameter id, get no filter.
        /// </summary>
        private static void SetFilter(ViewSchedule schedule, List<ElementAndParameter> elAndPar, ScheduleField field)
        {
            try
            {
                var elandpar = elAndPar.Find(x => x.ParameterId == field.ParameterId
                                                  && field.ParameterId != ElementId.InvalidElementId);
                if (elandpar != null)
                {
                    // The parameter is looked up on the instance first and then on its type, so a
                    // type parameter still yields a filter value.
                    var param = ParameterUtils.GetParameter(elandpar.Element,
                        (BuiltInParameter) elandpar.ParameterId.IntegerValue);
                    if (param == null)
                    {
                        param =
                            ParameterUtils.GetParameter(
                                ElementInfoUtils.GetObjectTypeAsElement(elandpar.Element, null),
                                (BuiltInParameter) elandpar.ParameterId.IntegerValue);
                    }
                    if (param != null)
                    {
                        ScheduleFilter filter = null;
                        // The filter's value type follows the parameter's storage type;
                        // StorageType.None matches no case, leaves filter null and adds nothing.
                        switch (param.StorageType)
                        {
                            case StorageType.Integer:
                                filter = new ScheduleFilter(field.FieldId, ScheduleFilterType.NotEqual, param.AsInteger());
                                break;
                            case StorageType.Double:
                                filter = new ScheduleFilter(field.FieldId, ScheduleFilterType.NotEqual, param.AsDouble());
                                break;
                            case StorageType.String:
                                filter = new ScheduleFilter(field.FieldId, ScheduleFilterType.NotEqual, param.AsString());
                                break;
                            case StorageType.ElementId:
                                filter = new ScheduleFilter(field.FieldId, ScheduleFilterType.NotEqual,
                                    param.AsElementId());
                                break;
                        }
                        //Elements under scedule will be filtered by not equal to empty string
                        //Actually comparison is CaseInsencative so if not just "" but anything, e.g "-" was entered then elements with that parameter equal "-" will not be listed
                        if (filter != null && schedule.Definition.CanFilter())
                        {
                            schedule.Definition.AddFilter(filter);
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Walks the schedule's fields and removes every non-calculated field whose parameter id is
        /// not in paramIds. It returns the ids of calculated fields, which are never removed, so
        /// the caller can put them back into the column order.
        /// </summary>
        private List<ScheduleFieldId> RemoveFields(Document doc, ViewSchedule scheduleForUpdate, List<ElementId> paramIds, List<ElementAndParameter> elAndPar)
        {
            var fieldIds = new List<ScheduleFieldId>();
            try
            {
                // Delete fields not matching parameters
                if (scheduleForUpdate != null && scheduleForUpdate.Definition != null)
                {
                    // Runs backwards because RemoveField shifts later indexes. With 3 fields, n
                    // goes 2, 1, 0, and removing index 2 leaves indexes 0 and 1 unchanged.
                    for (int n = scheduleForUpdate.Definition.GetFieldCount() - 1; n >= 0; n--)
                    {
                        var field = scheduleForUpdate.Definition.GetField(n);
                        if (field != null)
                        {
                            if (!field.IsCalculatedField)
                            {
                                if (!paramIds.Contains(field.ParameterId))
                                {
                                    scheduleForUpdate.Definition.RemoveField(n);
                                }
                            }
                            else
                            {
                                // Calculated fields are collected from last to first, so they come
                                // back in reverse column order.
                                fieldIds.Add(field.FieldId);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception stops the loop, so the fields already removed stay removed and only
                // the calculated ids gathered so far are returned.
                DebugUtils.WriteLine(" RemoveFields(Document doc, ViewSchedule scheduleForUpdate, List<ElementId> paramIds, List<ElementAndParameter> elAndPar)  ", ex);
            }
            return fieldIds;
        }

        

        /// <summary>
        /// For Smart Walls schedule
        /// </summary>
        /// <param name="schedule"></param>
        /// <param name="doc"></param>
        /// <param name="neededParIds"></param>
        /// <param name="filters"></param>
        /// <param name="totalParamIds"></param>
        /// <returns></returns>
        public List<ScheduleFieldId> AddFieldsSmartWalls(ViewSchedule schedule, Document doc, List<ElementId> neededParIds, 
            List<ScheduleFilter> filters, List<ElementId> totalParamIds = null)
        {
            // Works like AddFields2 with the same sentinel handling, but sets only formatting and
            // totals: no per-element filter and no sort key is added here.
            var fieldIds = new List<ScheduleFieldId>();
            try
            {
                // The same snapshot of schedulable fields is searched for every requested id, as
                // in AddFields2.
                var schedulables = schedule.Definition.GetSchedulableFields() as List<SchedulableField>;
                foreach (var neededParId in neededParIds)
                {
                    try
                    {
                        var newField = schedulables.Find(x => x != null && x.ParameterId != null && 
                            x.ParameterId != ElementId.InvalidElementId && x.ParameterId == neededParId);

                        //If found Special id for Count (which is not a parameter), but field
                        //Get count field
                        if (neededParId.IntegerValue == TotalCountParameterId)
                        {
                            try
                            {
                                //Just in case, according to revit api  count is itemized count of all elements from category
                                //Make it custom calculating
                                schedule.Definition.IsItemized = false;
                                newField = new SchedulableField(ScheduleFieldType.Count);
                                newField = schedulables.Find(x => x.FieldType == ScheduleFieldType.Count);
                            }
                            catch
                            {
                            }
                        }

                        if (newField != (SchedulableField) null)
                        {
                            //There is no requirements to set order, filter or format for already existed fields, need just return id
                            ScheduleField existingField = ScheduleUtils.GetExistingScheduleField(schedule, newField);
                            // A field already in the schedule gets only its id recorded and its
                            // totals updated; formatting is applied only to new fields.
                            if (existingField != null)
                            {
                                if (!fieldIds.Contains(existingField.FieldId))
                                {
                                    fieldIds.Add(existingField.FieldId);
                                }
                                SetHasTotals(schedule, totalParamIds, existingField);
                            }
                            ScheduleField field = null;
                            try
                            {
                                // A throw from AddField is swallowed and field stays null, so
                                // nothing more is done for that id.
                                field = schedule.Definition.AddField(newField);
                            }
                            catch
                            {
                            }
                            if (field != null)
                            {
                                if (!fieldIds.Contains(field.FieldId))
                                {
                                    fieldIds.Add(field.FieldId);
                                }
                                SetFormating(doc, field);
                                SetHasTotals(schedule, totalParamIds, field);
                            }
                        }
                    }
                    catch
                    {
                    }
                }
            }
            catch
            {
            }
            return fieldIds;
        }
        /// <summary>
        /// For Smart Walls schedule
        /// </summary>
        /// <param name="schedule"></param>
        /// <param name="doc"></param>
        /// <param name="neededFields"></param>
        /// <param name="countFromAllInstances"></param>
        /// <returns></returns>
        public List<ScheduleFieldId> AddFieldsSmartWalls(ViewSchedule schedule, Document doc, List<ScheduleField> neededFields, bool countFromAllInstances, bool setTotalsForCountField = false)
        {
            // Each entry in neededFields is used as a template: the schedulable field is matched
            // by its parameter id, and settings are then copied from the template with
            // ScheduleUtils.CopyScheduleFieldInfo onto the existing or new field.
            var fieldIds = new List<ScheduleFieldId>();
            try
            {
                var schedulables = schedule.Definition.GetSchedulableFields() as List<SchedulableField>;
                foreach (var neededField in neededFields)
                {
                    try
                    {
                        // Matches only on the template's parameter id; templates with an invalid
                        // parameter id fall through to the Count check below.
                        var newField =
                            schedulables.Find(
                                x =>
                                    x != null && x.ParameterId != null && x.ParameterId != ElementId.InvalidElementId &&
                                    x.ParameterId == neededField.ParameterId);

                        //If found Special id for Count (which is not a parameter), but field
                        //Get count field
                        if (newField == (SchedulableField)null && neededField.FieldType == ScheduleFieldType.Count)
                        {
                            newField = new SchedulableField(ScheduleFieldType.Count);
                        }
                        if (newField != (SchedulableField) null)
                        {
                            //There is no requirements to set order, filter or format for already existed fields, need just return id
                            //Because field already existed, just copy info
                            ScheduleField existingField = ScheduleUtils.GetExistingScheduleField(schedule, newField);
                            // Called before the null check, with existingField passed by ref, so
                            // CopyScheduleFieldInfo may also receive a null field here.
                            ScheduleUtils.CopyScheduleFieldInfo(ref existingField, neededField);
                            if (existingField != null)
                            {
                                if (!fieldIds.Contains(existingField.FieldId))
                                {
                                    fieldIds.Add(existingField.FieldId);
                                }
                            }
                            ScheduleField field = null;
                            try
                            {
                                field = schedule.Definition.AddField(newField);
                            }
                            catch
                            {
                            }
                            if (field != null)
                            {
                                // Settings are copied only when the new field's id was not already
                                // recorded.
                                if (!fieldIds.Contains(field.FieldId))
                                {
                                    ScheduleUtils.CopyScheduleFieldInfo(ref field, neededField);
                                    fieldIds.Add(field.FieldId);
                                }
                            }

                            // Count fields get totals only when setTotalsForCountField is set, and
                            // get TotalByAssemblyType from countFromAllInstances; each setting has
                            // its own try so one failure does not block the other.
                            if (existingField!=null && existingField.FieldType == ScheduleFieldType.Count)
                            {
                                if (setTotalsForCountField)
                                {
                                    try
                                    {
                                        existingField.HasTotals = true;
                                    }
                                    catch
                                    {
                                    }
                                }

                                try
                                {
                                    existingField.TotalByAssemblyType = countFromAllInstances;
                                }
                                catch
                                {
                                }
                            }
                            // The same Count settings are applied to a newly added field as to an
                            // existing one.
                            if (field != null && field.FieldType == ScheduleFieldType.Count)
                            {
                                if (setTotalsForCountField)
                                {
                                    try
                                    {
                                        field.HasTotals = true;
                                    }
                                    catch
                                    {
                                    }
                                }
                                try
                                {
                                    field.TotalByAssemblyType = countFromAllInstances;
                                }
                                catch
                                {
                                }
                            }
                        }
                    }
                    catch
                    {
                    }
                }
            }
            catch
            {
            }
            return fieldIds;
        }

        /// <summary>
        /// Replaces the schedule's filters with the given ones. Each filter is attached to the
        /// current schedule field that has the same parameter id, so this must run after the fields
        /// have been added.
        /// </summary>
        public void SetFilters(ViewSchedule schedule, List<ScheduleFieldExtended> inputFiltersExtended)
        {
            try
            {
                //Set filtes, when one all fields were added
                if (schedule != null && inputFiltersExtended != null)
                {
                    var filters = new List<ScheduleFilter>();
                    // With no fields in the schedule, filters stays empty and the schedule's
                    // current filters are left untouched.
                    var existingScheduleFields = ScheduleUtils.GetExistingScheduleFields(schedule);
                    if (existingScheduleFields != null && existingScheduleFields.Count > 0)
                    {
                        foreach (ScheduleFieldExtended filterExtended in inputFiltersExtended)
                        {
                            if (filterExtended != null)
                            {
                                try
                                {
                                    // When several fields share a parameter id, the first one
                                    // returned by GetExistingScheduleFields is used.
                                    var field = existingScheduleFields.Find(x=> x.ParameterId == filterExtended.Field.ParameterId);
                                    if (field != null)
                                    {
                                        // The FieldId is written into the caller's ScheduleFilter
                                        // object itself, so the input list holds the resolved ids
                                        // afterwards.
                                        filterExtended.Filter.FieldId = field.FieldId;
                                        filters.Add(filterExtended.Filter);
                                    }
                                }
                                catch
                                {
                                }
                            }
                        }
                    }
                    if (filters.Count>0)
                    {
                        // SetFilters replaces all filters at once, in input order; entries whose
                        // field was not found are dropped from that list.
                        schedule.Definition.SetFilters(filters);
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Replaces the schedule's sort/group keys with the given ones, in input order, after
        /// matching each to a schedule field by parameter id. It must run after fields are added,
        /// and it overrides any key that the private SetSort set earlier.
        /// </summary>
        public void SetSort(ViewSchedule schedule, List<ScheduleSortGroupFieldExtended> sortFiledsExtended)
        {
            try
            {
                //Set sort fields, when all fields were added
                if (schedule != null && sortFiledsExtended != null)
                {
                    var sortGroupFields = new List<ScheduleSortGroupField>();
                    var existingScheduleFields = ScheduleUtils.GetExistingScheduleFields(schedule);
                    if (existingScheduleFields != null && existingScheduleFields.Count > 0)
                    {
                        foreach (var sortFieldExtended in sortFiledsExtended)
                        {
                            if (sortFieldExtended != null)
                            {
                                try
                                {
                                    // When several fields share a parameter id, the first match is
                                    // used.
                                    var field = existingScheduleFields.Find(x => x.ParameterId == sortFieldExtended.Field.ParameterId);
                                    if (field != null)
                                    {
                                        // The FieldId is written into the caller's sort field
                                        // object, so the input list holds the resolved ids
                                        // afterwards.
                                        sortFieldExtended.SortField.FieldId = field.FieldId;
                                        sortGroupFields.Add(sortFieldExtended.SortField);
                                    }
                                }
                                catch
                                {
                                }
                            }
                        }
                    }
                    if (sortGroupFields.Count > 0)
                    {
                        // Runs only when at least one key was matched; otherwise the existing
                        // sort/group keys are left untouched.
                        schedule.Definition.SetSortGroupFields(sortGroupFields);
                    }
                }
            }
            catch
            {
            }
        }
    }
}
