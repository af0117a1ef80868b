/*
 * Turns a list of Revit elements into a DataTable with one row per element, and one column per
 * parameter found on any element or its type and per column of a caller-supplied table. A first
 * pass over the elements collects parameter descriptions into allParameters and narrows
 * commonParameters to the names every element has. The column set is then built from
 * allParameters, a second pass fills one row per element, and values from the caller's table are
 * copied over rows with the same Id. The caller's dictionaries and hidden-column set are changed
 * in place. When the progress bar is on, cancelling it makes the method return null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Data;
using AcProducts = Tallenex.Products;
using Tallenex.Gui.Forms;
using Tallenex.Mui;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Tallenex.Gui;
using FenveRex.UnitUtilities;
using Math = System.Math;
using NordeMex.ElementExtentions;
using NordeMex.ElementUtils;
using NordeMex.DebugUtilities;
using NordeMex.GlobalConstants;

namespace FenveRex.Extentions.Common.Controls
{
    public class ElementsToDataTableSpecific
    {
        /// <summary>
        /// When false, no progress window is shown and the cancel checks guarded by this flag are
        /// skipped.
        /// </summary>
        private bool showProgressBar;

        public ElementsToDataTableSpecific(bool showProgressBar)
        {
            this.showProgressBar = showProgressBar;
        }

        

        /// <summary>
        /// Expects allParameters to lack the fixed keys added below, because Dictionary.Add throws
        /// on a duplicate key. When dataTable has rows, it must have an integer column named ID,
        /// which the final copy loop reads with a cast. Returns the new table, or null after a
        /// cancel.
        /// </summary>
        public DataTable BuildTable(List<ElementInfoCS> elements,
            HashSet<string> hiddenColumns, 
            Dictionary<string, ParameterInfo> allParameters,
            Dictionary<string, ParameterInfo> commonParameters, 
            List<Document> allDocuments, 
            DataTable dataTable,
            HashSet<string> notReadOnlySpecificParameters)
        {
                                    
            DataTable resultDataTable = new DataTable();

            // Hidden column holding the ElementInfoCS itself, so a grid row leads back to its
            // element; its name is added to the caller's hiddenColumns.
            resultDataTable.Columns.Add(GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid, typeof(ElementInfoCS));
            hiddenColumns.Add(GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid);
            
            // Hidden column holding, per row, the set of parameter names that may be edited; it is
            // filled in the second pass.
            resultDataTable.Columns.Add(GlobalConstantsBid.ZALTEZAElementHIDParameters_ParameterName, typeof(HashSet<string>));
            hiddenColumns.Add(GlobalConstantsBid.ZALTEZAElementHIDParameters_ParameterName);

            // Fixed columns are filled from ElementInfoCS properties rather than Revit parameters,
            // and each gets a caption key for localization.
            allParameters.Add("Type", ParameterInfo.GetTypeParameterInfo());
            allParameters.Add("Document", new ParameterInfo("Document", StorageType.String, "globalCaptionDocument"));
            allParameters.Add("Id", new ParameterInfo("Id", StorageType.Integer,  "globalCaptionId"));
            allParameters.Add("Category", new ParameterInfo("Category", StorageType.String,  "globalCaptionCategory"));
            allParameters.Add("Phase", new ParameterInfo("Phase", StorageType.String,  "globalCaptionPhase"));
            allParameters.Add("Family", new ParameterInfo("Family", StorageType.String,  "globalCaptionFamily"));
            allParameters.Add("Level", new ParameterInfo("Level", StorageType.String,  "globalCaptionLevel"));
            allParameters.Add("Department", new ParameterInfo("Department", StorageType.String,  "globalCaptionDepartment"));
            allParameters.Add("Room Name", new ParameterInfo("Room Name", StorageType.String,  "globalCaptionRoomName"));
            allParameters.Add("Room Number", new ParameterInfo("Room Number", StorageType.String,  "globalCaptionRoomNumber"));
            allParameters.Add("Functionality", new ParameterInfo("Functionality", StorageType.String,  "globalCaptionFunctionality"));
            allParameters.Add("Host Family", new ParameterInfo("Host Family", StorageType.String,  "globalCaptionHostFamily"));
            allParameters.Add("Host Type", new ParameterInfo("Host Type", StorageType.String,  "globalCaptionHostType"));
            allParameters.Add("Host Mark", new ParameterInfo("Host Mark", StorageType.String,  "globalCaptionHostMark"));
            allParameters.Add("Host ID", new ParameterInfo("Host ID", StorageType.String,  "globalCaptionHostID"));
            allParameters.Add("Space Name", new ParameterInfo("Space Name", StorageType.String,  "globalCaptionSpaceName"));
            allParameters.Add("Space Number", new ParameterInfo("Space Number", StorageType.String,  "globalCaptionSpaceNumber"));
            allParameters.Add("Zone Name", new ParameterInfo("Zone Name", StorageType.String,  "globalCaptionZoneName"));

            // Shows the progress window with a cancel button; the element loops poll
            // WasTerminatedByUser to stop early.
            if (showProgressBar)
            {
                Progress.Show(true);
                Progress.ProgressMargue();
                Progress.ShowCancelButton();
            }


            // Registers each column of the caller's table, except one named id in any letter case,
            // as a parameter when its name is not already known. This gives the result a column to
            // receive its values in the final copy loop. Columns of type int, double and string
            // map to the matching storage type, bool maps to Integer, and columns of any other
            // type are not registered.
            for (int i = 0; i < dataTable.Columns.Count; ++i)
            {
                if (dataTable.Columns[i].ColumnName.ToLower() != "id")
                {
                    if (dataTable.Columns[i].DataType == typeof(int))
                    {
                        if (!allParameters.ContainsKey(dataTable.Columns[i].ColumnName))
                        {
                            allParameters.Add(dataTable.Columns[i].ColumnName, new ParameterInfo(dataTable.Columns[i].ColumnName, Autodesk.Revit.DB.StorageType.Integer));
                        }
                    }
                    else if (dataTable.Columns[i].DataType == typeof(double))
                    {
                        if (!allParameters.ContainsKey(dataTable.Columns[i].ColumnName))
                        {
                            allParameters.Add(dataTable.Columns[i].ColumnName, new ParameterInfo(dataTable.Columns[i].ColumnName, Autodesk.Revit.DB.StorageType.Double));
                        }
                    }
                    else if (dataTable.Columns[i].DataType == typeof(string))
                    {
                        if (!allParameters.ContainsKey(dataTable.Columns[i].ColumnName))
                        {
                            allParameters.Add(dataTable.Columns[i].ColumnName, new ParameterInfo(dataTable.Columns[i].ColumnName, Autodesk.Revit.DB.StorageType.String));
                        }
                    }
                    else if (dataTable.Columns[i].DataType == typeof(bool))
                    {
                        if (!allParameters.ContainsKey(dataTable.Columns[i].ColumnName))
                        {
                            allParameters.Add(dataTable.Columns[i].ColumnName, new ParameterInfo(dataTable.Columns[i].ColumnName, Autodesk.Revit.DB.StorageType.Integer));
                        }
                    }
                }
            }

            // Reused for each element: it holds the fixed names plus every instance and type
            // parameter name of that element, and is used to narrow commonParameters.
            HashSet<string> elementParameterNames = new HashSet<string>();
            
            foreach (ElementInfoCS e in elements)
            {
                elementParameterNames.Clear();

                elementParameterNames.Add("Type");
                elementParameterNames.Add("Document");
                elementParameterNames.Add("Id");
                elementParameterNames.Add("Category");
                elementParameterNames.Add("Phase");
                elementParameterNames.Add("Family");
                elementParameterNames.Add("Level");
                elementParameterNames.Add("Room Name");
                elementParameterNames.Add("Room Number");
                elementParameterNames.Add("Functionality");
                elementParameterNames.Add("Host Family");
                elementParameterNames.Add("Host Type");
                elementParameterNames.Add("Host Mark");
                elementParameterNames.Add("Host ID");
                elementParameterNames.Add("Space Name");
                elementParameterNames.Add("Space Number");
                elementParameterNames.Add("Zone Name");

                // Instance parameters are read first, so for a name shared with a type parameter
                // the instance ParameterInfo (second argument true) is kept. A later element never
                // replaces an entry that is already present.
                foreach (Parameter p in e.Element.ParametersSet())
                {
                    if (!allParameters.ContainsKey(p.Definition.Name))
                    {
                        allParameters.Add(p.Definition.Name, new ParameterInfo(p, true));
                    }
                    elementParameterNames.Add(p.Definition.Name);
                }

                // Type parameters count only when GetElement returns a type element; otherwise
                // only instance names count for this element.
                ElementId elemTypeId = e.Element.GetTypeId();
                Element elemType = CollectorUtils.GetElement(e.Element.Document, elemTypeId);
                if (elemType != null)
                {
                    foreach (Parameter p in elemType.ParametersSet())
                    {
                        if (!allParameters.ContainsKey(p.Definition.Name))
                        {
                            allParameters.Add(p.Definition.Name, new ParameterInfo(p, false));
                        }
                        elementParameterNames.Add(p.Definition.Name);
                    }
                }

                // Keeps in commonParameters only the names this element also has, so after the
                // loop it holds the names found on every element processed. The keys are copied
                // with ToList first because removing from a Dictionary while enumerating its Keys
                // throws. For example, keys {Mark, Width} and an element with only Mark leave
                // {Mark}. With no elements, it is left unchanged.
                foreach (string pn in commonParameters.Keys.ToList())
                {
                    if (!elementParameterNames.Contains(pn))
                    {
                        commonParameters.Remove(pn);
                    }
                }
                
                // A cancel stops collection here; the check after the loop turns it into a null
                // result.
                if (showProgressBar)
                {
                    if (Tallenex.Gui.Forms.Progress.WasTerminatedByUser)
                    {
                        break;
                    }
                }
            }

            
            
            // Both Hide overloads are called before returning null, so no columns or rows are
            // built after a cancel in this pass.
            if (showProgressBar)
            {
                if (Tallenex.Gui.Forms.Progress.WasTerminatedByUser)
                {
                    Tallenex.Gui.Forms.Progress.Hide(true);
                    Tallenex.Gui.Forms.Progress.Hide();
                    return null;
                }
            }



            // Adds one column per collected parameter, typed by storage type. Integer becomes bool
            // for Yes/No parameters and for names equal to the localized Selected or SWAllowJoins
            // captions, and int otherwise. ElementId becomes string because the row stores the
            // referenced element's name rather than the id. A parameter with any other storage
            // type gets no column.
            foreach (ParameterInfo p in allParameters.Values)
            {
                switch (p.StorageType)
                {
                    case Autodesk.Revit.DB.StorageType.Integer:
                        if (p.ParameterType == Autodesk.Revit.DB.ParameterType.YesNo)
                        {
                            {
                                resultDataTable.Columns.Add(p.Name, typeof(bool));
                            }
                        }
                        else if (p.Name.Equals(Localization.GetString("globalCaptionSelected")))
                        {
                            {
                                resultDataTable.Columns.Add(p.Name, typeof(bool));
                            }
                        }
                        else if (p.Name.Equals(Localization.GetString("globalCaptionSWAllowJoins")))
                        {
                            resultDataTable.Columns.Add(p.Name, typeof(bool)); 
                        }
                        else
                        {
                            resultDataTable.Columns.Add(p.Name, typeof(int));
                        }
                        break;

                    case Autodesk.Revit.DB.StorageType.Double:
                        resultDataTable.Columns.Add(p.Name, typeof(double));
                        break;

                    case Autodesk.Revit.DB.StorageType.String:
                        resultDataTable.Columns.Add(p.Name, typeof(string));
                        break;

                    case Autodesk.Revit.DB.StorageType.ElementId:
                        resultDataTable.Columns.Add(p.Name, typeof(string));
                        break;
                }        
            }


            // Reused for each element: it holds the parameters actually read for this row, keyed
            // by name.
            Dictionary<string, Parameter> actualParameters = new Dictionary<string, Parameter>();

            foreach (ElementInfoCS e in elements)
            {
                // Created anew for each row because the set is stored in that row's hidden column;
                // clearing and reusing one set would change every row.
                HashSet<string> hashSetOfParameterNamesNotReadOnly = new HashSet<string>();

                actualParameters.Clear();

                // Only the first parameter of a given name is kept, and an instance parameter that
                // is not read-only marks its name as editable.
                foreach (Parameter p in e.Element.ParametersSet())
                {
                    if (!actualParameters.ContainsKey(p.Definition.Name))
                    {
                        actualParameters.Add(p.Definition.Name, p);
                        if(!p.IsReadOnly)
                        {
                            hashSetOfParameterNamesNotReadOnly.Add(p.Definition.Name);
                        }
                    }
                }

                // Names the caller declares editable are added to every row, whether or not the
                // element has them.
                foreach (String s in notReadOnlySpecificParameters)
                {
                    hashSetOfParameterNamesNotReadOnly.Add(s);
                }
                
                ElementId elemTypeId = e.Element.GetTypeId();
                Element elemType = CollectorUtils.GetElement(e.Element.Document, elemTypeId);

                // Type parameters fill only the names the instance lacks, so an instance value
                // wins; here they never mark a name as editable.
                if (elemType != null)
                {                
                    foreach (Parameter p in elemType.ParametersSet())
                    {
                        if (!actualParameters.ContainsKey(p.Definition.Name))
                        {
                            actualParameters.Add(p.Definition.Name, p);
                        }
                    }
                }

                DataRow dataRow = resultDataTable.NewRow();

                dataRow[GlobalConstantsBid.BidBrowserField_ZALTEZAElementHid] = e;
                dataRow[GlobalConstantsBid.ZALTEZAElementHIDParameters_ParameterName] = hashSetOfParameterNamesNotReadOnly;
                
                // Fixed columns are filled first; a parameter of the same name read below
                // overwrites the value.
                dataRow["Type"] = e.Element.Name;
                dataRow["Document"] = e.Element.Document.Title;
                dataRow["Id"] = e.Id;
                dataRow["Category"] = e.Category;
                dataRow["Phase"] = e.Phase;
                dataRow["Family"] = e.Family;
                dataRow["Level"] = e.Level;
                dataRow["Department"] = e.Department;
                dataRow["Room Name"] = e.RoomName;
                dataRow["Room Number"] = e.RoomNumber;
                dataRow["Functionality"] = e.Functionality;
                dataRow["Host Family"] = e.HostFamily;
                dataRow["Host Type"] = e.HostType;
                dataRow["Host Mark"] = e.HostMark;
                dataRow["Host ID"] = e.HostID;
                dataRow["Space Name"] = e.SpaceName;
                dataRow["Space Number"] = e.SpaceNumber;
                dataRow["Zone Name"] = e.ZoneName;

                // Any exception while reading or storing a value, such as a value the column type
                // rejects, drops that name from the editable set and leaves the cell unset.
                foreach (Parameter p in actualParameters.Values)
                {
                    try
                    {
                        switch (p.StorageType)
                        {
                            case Autodesk.Revit.DB.StorageType.Integer:
                                // For Yes/No values, any positive integer reads as true and zero
                                // or less reads as false.
                                if (p.Definition.ParameterType == Autodesk.Revit.DB.ParameterType.YesNo)
                                {
                                    dataRow[p.Definition.Name] = p.AsInteger() > 0 ? true : false;
                                }
                                else
                                {
                                    dataRow[p.Definition.Name] = p.AsInteger();
                                }

                                break;
                            case Autodesk.Revit.DB.StorageType.Double:
                                // Converts from API units to display units, then rounds by size:
                                // above 10 to 1 decimal, above 1 to 2, above 0.01 to 4, and
                                // otherwise, including zero and negatives, to 6. For example,
                                // 12.345 gives 12.3, 3.14159 gives 3.14 and 0.123456 gives 0.1235.
                                // Math.Round rounds half to even by default.
                                double d = MyUnit.CovertFromAPI(p.DisplayUnitType, p.AsDouble());
                                if (d > 10)
                                {
                                    d = Math.Round(d, 1);
                                }
                                else if (d > 1)
                                {
                                    d = Math.Round(d, 2);
                                }
                                else if (d > 0.01)
                                {
                                    d = Math.Round(d, 4);
                                }
                                else
                                {
                                    d = Math.Round(d, 6);
                                }

                                dataRow[p.Definition.Name] = d;
                                break;

                            case Autodesk.Revit.DB.StorageType.String:
                                dataRow[p.Definition.Name] = p.AsString();
                                break;
                            case Autodesk.Revit.DB.StorageType.ElementId:
                                
                                // A non-negative id is shown as the referenced element's Name; a
                                // null or negative id shows an empty string.
                                ElementId typeId = p.AsElementId();

                                if (typeId != null && typeId.IntegerValue >= 0)
                                {
                                    Element typeElement = CollectorUtils.GetElement(e.Element.Document, typeId);
                                    dataRow[p.Definition.Name] = typeElement.Name;
                                }
                                else
                                {
                                    dataRow[p.Definition.Name] = "";
                                }

                                // ElementId columns hold names, not ids, so they are not editable
                                // even when the parameter is writable.
                                hashSetOfParameterNamesNotReadOnly.Remove(p.Definition.Name);
                                
                                break;
                        }
                    }
                    catch (Exception)
                    {
                        hashSetOfParameterNamesNotReadOnly.Remove(p.Definition.Name);
                    }
                }
                
                resultDataTable.Rows.Add(dataRow);

                // Once cancelled, filling stops after the current row; the null return for this
                // case comes after the copy loop.
                if (Tallenex.Gui.Forms.Progress.WasTerminatedByUser)
                {
                    break;
                }
            }



            if (showProgressBar)
            {
                Tallenex.Gui.Forms.Progress.Hide(true);
            }
            
            //set back the values typed into the dataTable. 
            for (int i = 0; i < dataTable.Rows.Count; ++i)
            {
                // Matches rows by comparing the result's Id with the source's ID as ints, scanning
                // every pair, so the cost grows with the product of both row counts. Every result
                // row with the same id receives the copy.
                for (int j = 0; j < resultDataTable.Rows.Count; ++j)
                {
                    if ((int)resultDataTable.Rows[j]["Id"] == (int)dataTable.Rows[i]["ID"])
                    {

                        // Each non-id column of the source row overwrites the field of the same
                        // name in the matching result row, so values typed into the caller's table
                        // take precedence over values read from the model. Its int, double, string
                        // and bool columns exist in the result because the first loop registered
                        // them in allParameters.
                        for (int c = 0; c < dataTable.Columns.Count; ++c)
                        {
                            if (dataTable.Columns[c].ColumnName.ToLower() != "id")
                            {
                                resultDataTable.Rows[j].SetField<object>(dataTable.Columns[c].ColumnName,
                                    dataTable.Rows[i][dataTable.Columns[c].ColumnName]);
                            }
                        }
                    }
                }
            }



            if (showProgressBar)
            {
                Tallenex.Gui.Forms.Progress.Hide();
            }

            // A cancel during row filling is reported here as null, after the progress window has
            // been hidden.
            if (showProgressBar)
            {
                if (Tallenex.Gui.Forms.Progress.WasTerminatedByUser)
                {
                    return null;
                }
            }

            return resultDataTable;
        }
    }
}
