/*
 * Collects log lines, optionally paired with Revit elements, in one static DataTable and shows
 * them in a modal grid form. The table is created lazily: Init chooses which element columns
 * exist, and each WriteLine overload that takes elements builds a two-column table for its own
 * argument type when no table exists yet. The Show methods open the form only when the table has
 * rows. They attach caller handlers such as LoggerDataGrid_SelectionChanged, which selects the
 * elements of the chosen rows in Revit. Dispose drops the table and resets
 * HideMessageInShowDataForm, so the next write starts a fresh log, and errors are caught and sent
 * to DebugUtils rather than thrown.
 */
using NordeMex.DebugUtilities;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Drawing.Design;
using System.Linq;

namespace FenveRex.Extentions.Common
{
    /// <summary>
    /// All members are static, so every caller in the process shares one log until Dispose is
    /// called.
    /// </summary>
    public static class Logger
    {






        /// <summary>
        /// Holds the log, where null means not initialised. Column 0 is always the LogData text,
        /// and element columns follow in the order they were added, which matters because Rows.Add
        /// fills columns by position.
        /// </summary>
        static System.Data.DataTable data;

        static string columnName_LogData = "LogData";
        static string columnName_ElementArray = "ElementArray";
        static string columnName_ElementList = "ElementList";
        static string columnName_ElementObject = "ElementObject";



        /// <summary>
        /// These names let grid handlers find element cells by column name, as
        /// LoggerDataGrid_SelectionChanged does with ElementObject.
        /// </summary>
        public static string ColumnName_LogData { get { return columnName_LogData; } }
        public static string ColumnName_ElementArray { get { return columnName_ElementArray; } }
        public static string ColumnName_ElementList { get { return columnName_ElementList; } }
        public static string ColumnName_ElementObject { get { return columnName_ElementObject; } }

        #region Init

        /// <summary>
        /// Create data log with or without Element parameters
        /// </summary>
        /// <param name="withElements"></param>
        public static void Init(bool withElements = false, bool withElementsArray = false, bool withElementsList = false)
        {

            try
            {
                // A new table replaces any existing one, so calling Init discards all earlier
                // entries.
                data = new System.Data.DataTable();
                data.Columns.Add(columnName_LogData);

                // With all three flags set the column order becomes LogData, ElementObject,
                // ElementArray, ElementList. Each WriteLine overload fills only the second column
                // by position, so the value it passes must fit the type of that second column.
                if (withElements)
                {

                    data.Columns.Add(columnName_ElementObject, typeof(Autodesk.Revit.DB.Element));

                }
                if (withElementsArray)
                {

                    data.Columns.Add(columnName_ElementArray, typeof(Autodesk.Revit.DB.Element[]));

                }
                if (withElementsList)
                {

                    data.Columns.Add(columnName_ElementList, typeof(List<Autodesk.Revit.DB.Element>));

                }
            }
            catch (Exception ex) { DebugUtils.WriteLine(" Init() ", ex); }
        }


        /// <summary>
        /// Check if Logger is Initilized 
        /// </summary>
        /// <returns></returns>
        public static bool IsInitialized()
        {
            try
            {
                if (data != null) { return true; }
            }
            catch { }

            return false;
        }


        /// <summary>
        /// Check if logger has entries 
        /// </summary>
        /// <returns></returns>
        public static bool HasEntries()
        {
            bool Has = true;

            try
            {
                // Returns false for a missing table or one with zero rows; any other state counts
                // as having entries.
                if ((data == null) || ((data != null) && (data.Rows.Count == 0)))
                {
                    Has = false;
                }
            }
            catch { }

            return Has;
        }



        #endregion

        public static void Dispose()
        {

            try
            {
                // The table is released and the field nulled, so a later WriteLine or Init creates
                // a new table instead of appending to the old log.
                if (data != null) { data.Dispose(); }
                data = null;
                // Resets the flag that Show(bool) leaves set, so it does not carry over into the
                // next log.
                HideMessageInShowDataForm = false;

                // Forces a full garbage collection after the table is released.
                System.GC.Collect();
            }
            catch (Exception ex) { DebugUtils.WriteLine(" Dispose() ", ex); }

        }



        #region WriteLine

        public static void WriteLine(string text)
        {

            try
            {
                if (data == null)
                {
                    // The default Init gives a single LogData column, which matches the one value
                    // added below.
                    Init();
                }

                // If the table already has element columns, those cells stay empty for this row.
                data.Rows.Add(text);
            }
            catch (Exception ex) { DebugUtils.WriteLine(" WriteLine(string item) ", ex); }

        }


        public static void WriteLine(string text, Autodesk.Revit.DB.Element[] elements)
        {

            try
            {
                // When no table exists, it is created with only the text column and the array
                // column. Mixing element overloads on one log therefore needs Init with the
                // matching flags first.
                if (data == null)
                {
                    data = new System.Data.DataTable();
                    data.Columns.Add(columnName_LogData);
                    data.Columns.Add(columnName_ElementArray, typeof(Autodesk.Revit.DB.Element[]));
                }



                // Values fill columns by position, so the array goes into the second column
                // whatever its name. A table with only LogData makes this add throw, and the catch
                // logs that to DebugUtils.
                data.Rows.Add(text, elements);
            }
            catch (Exception ex) { DebugUtils.WriteLine("  WriteLine(string text, Element[] elements)  ", ex); }

        }

        public static void WriteLine(string text, List<Autodesk.Revit.DB.Element> elements)
        {

            try
            {
                // The table gets the text column plus the list column, so a later single-element
                // or array write to this log would not match the second column's type.
                if (data == null)
                {
                    data = new System.Data.DataTable();
                    data.Columns.Add(columnName_LogData);
                    data.Columns.Add(columnName_ElementList, typeof(List<Autodesk.Revit.DB.Element>));
                }



                data.Rows.Add(text, elements);
            }
            catch (Exception ex) { DebugUtils.WriteLine("  WriteLine(string text, Element[] elements)  ", ex); }

        }

        public static void WriteLine(string text, Autodesk.Revit.DB.Element element)
        {

            try
            {
                // The table gets the text column plus the ElementObject column, the only column
                // that LoggerDataGrid_SelectionChanged reads elements from.
                if (data == null)
                {
                    data = new System.Data.DataTable(); ;
                    data.Columns.Add(columnName_LogData);
                    data.Columns.Add(columnName_ElementObject, typeof(Autodesk.Revit.DB.Element));
                }



                data.Rows.Add(text, element);
            }
            catch (Exception ex) { DebugUtils.WriteLine("  WriteLine(string text, Element[] elements)  ", ex); }

        }


        /// <summary>
        /// Show Logger with return ehements on selection event 
        /// </summary>
        public static void ShowLoggerWithElementSelection(string captionForm, System.EventHandler showElementOnSelectionEventHandler)
        {

            // The localized report word is appended outside the try, so a caption "Walls" becomes
            // "Walls " followed by that word.
            captionForm = captionForm + " " + Tallenex.Mui.Localization.GetString("globalCaptionReport");

            try
            {

                // Nothing is shown for a missing or empty log, so callers need not call HasEntries
                // first.
                if ((data != null) && (data.Rows.Count > 0))
                {
                    Forms.FormShowData dataForm = new Forms.FormShowData(data.DefaultView, captionForm,
                            System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect, true,
                            new bool[] { true, false });

                    // Headers are hidden and columns stretch to fill the form's width.
                    dataForm.dataGrid.ColumnHeadersVisible = false;
                    dataForm.dataGrid.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;

                  

                    dataForm.SetFormLocationByMouse = false;
                    dataForm.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;

                    // The handler is attached to the grid rather than the form, so it receives the
                    // DataGridView as sender, which LoggerDataGrid_SelectionChanged relies on.
                    if (showElementOnSelectionEventHandler != null)
                    {
                        dataForm.dataGrid.SelectionChanged += showElementOnSelectionEventHandler;
                    }

                    // Only this method runs the BeforeShow hook; neither Show overload calls it.
                    BeforeShow(dataForm);

                    // ShowDialog blocks until the form closes, and the table is left intact
                    // afterwards.
                    dataForm.ShowDialog();

                }

            }
            catch (Exception ex) { DebugUtils.WriteLine(" Show(stri2ng captionForm) ", ex); }


        }

        public static void Show(string captionForm, System.EventHandler shownEventHandler = null, System.Windows.Forms.FormClosingEventHandler formClosingEventHandler = null, System.EventHandler showElementOnSelectionEventHandler = null)
        {
            try
            {

                
                if ((data != null) && (data.Rows.Count > 0))
                {
                    Forms.FormShowData dataForm = null;

                    

                    // The extra bool array is passed only when an ElementList column exists;
                    // otherwise the shorter constructor is used.
                    if (data.Columns.Contains(ColumnName_ElementList))
                    {
                        dataForm = new Forms.FormShowData(data.DefaultView, captionForm,
                             System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect, true, new bool[] { true, false });
                    }
                    else
                    {
                        dataForm = new Forms.FormShowData(data.DefaultView, captionForm,
                             System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect, true);
                    }


                    dataForm.dataGrid.ColumnHeadersVisible = false;

                    dataForm.SetFormLocationByMouse = false;
                    dataForm.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;

                    if (showElementOnSelectionEventHandler != null)
                    {
                        dataForm.dataGrid.SelectionChanged += showElementOnSelectionEventHandler;
                    }

                    if (shownEventHandler != null)
                    {
                        dataForm.Shown += shownEventHandler;
                    }

                    if (formClosingEventHandler != null)
                    {
                        dataForm.FormClosing += formClosingEventHandler;
                    }

                    // Applies the static flag set by Show(bool), which stays set until Dispose or
                    // another Show(bool) call.
                    if (HideMessageInShowDataForm)
                    {
                        dataForm.HideMessage = true;
                    }


                    dataForm.ShowDialog();

                }


            }
            catch (Exception ex) { DebugUtils.WriteLine(" Show(stri2ng captionForm) ", ex); }

        }

     



            /// <summary>
            /// The flag is stored in static state before delegating, so it also affects later calls
            /// to the other Show overload.
            /// </summary>
            public static void Show(bool hideMessageInShowDataForm = false)
        {
            HideMessageInShowDataForm = hideMessageInShowDataForm;
            Show(Tallenex.Mui.Localization.GetString("globalCaptionReport"));
        }


        /// <summary>
        /// Only Show(string, ...) reads this flag, and Dispose resets it to false.
        /// </summary>
        public static bool HideMessageInShowDataForm = false; // Hide message on form message label

        /// <summary>
        /// Set before Show 
        /// </summary>

        public static Action<Forms.FormShowData> BeforeShow = (x) => { };


        #endregion

        #region GenerateDataTables

        /// <summary>
        /// Show and select the elements of the selected grid rows
        /// </summary>
        public static void LoggerDataGrid_SelectionChanged(object sender, EventArgs e)
        {

            // get Grid 
            try
            {
                // The cast requires the handler to be attached to a DataGridView, as both Show
                // methods do; any other sender is ignored.
                System.Windows.Forms.DataGridView dataGrid = sender as System.Windows.Forms.DataGridView;
                // Grids without an ElementObject column are ignored, such as logs built only with
                // array or list writes.
                if (dataGrid != null && dataGrid.Columns.Contains(ColumnName_ElementObject))
                {
                    var rows = NordeMex.Utilities.DgvUtils.GetSelectedRows(dataGrid);

                    if (rows != null && rows.Count > 0)
                    {

                        // Create list of elements 
                        List<Element> elements = new List<Element>();

                        foreach (System.Windows.Forms.DataGridViewRow item in rows)
                        {
                            try
                            {
                                // Cells holding null or a non-Element value are skipped, and an
                                // error on one row does not stop the remaining rows.
                                Element element = item.Cells[ColumnName_ElementObject].Value as Element;

                                if (element != null)
                                {
                                    ElementId id = element.Id;
                                    elements.Add(element);
                                }

                            }
                            catch { }
                        }

                        if (elements != null && elements.Count > 0)
                        {
                            // All collected elements are passed in one call, so a selection of
                            // several rows shows and selects every element at once.
                            NordeMex.ElementUtils.ViewUtils.ShowAndSelectElements(elements);
                        }


                    }
                }
            }
            catch { }


        }


        #endregion

        /// <summary>
        /// Returns Parameter.Set's own result when no exception occurs. An exception becomes a log
        /// row with the element id, parameter name and message, and the method returns false.
        /// </summary>
        public static bool SetParameterValueWithLogger(Parameter p, string value)
        {
            string errorMessage = string.Empty;

            try
            {
                return p.Set(value);
            }
            catch (Exception ex) { errorMessage = ex.Message; }

            // A blank exception message skips logging. A failure while building the message, for
            // example with a null parameter, is swallowed.
            if (!string.IsNullOrWhiteSpace(errorMessage))
            {
                try
                {
                    // WriteLine(string) creates a default text-only log if none exists yet.
                    WriteLine(string.Format("Element  with ID - '{0}', parameter '{1}' set error occured : {2}", p.Element.Id, p.Definition.Name, errorMessage));
                }
                catch { }
            }

            return false;
        }
    }
}
