/*
 * Loads a list of parameter definitions (name, type, group, categories, default value) from an XML
 * file in a library folder and uses it to create and check parameters in the active Revit
 * document. The static DeserializeXml is the usual entry point. It reads the file, then copies the
 * library paths and the active document onto the deserialized object, because that object's create
 * and check methods depend on them. Creation goes through a shared-parameter helper in one of
 * three ways: in one batch from the XML list, one parameter at a time, or by running each library
 * file listed under a prefix through an auto-running creator form. CheckParameters compares the
 * list with the document's parameter bindings and reports the gaps in a table.
 */
using Tallenex.Gui.Forms;
using Tallenex.Mui;
using FenveRex.Extentions.Common.Controls.DataReader;
using static FenveRex.Extentions.Common.Controls.DataReader.DataReaderData;
using FenveRex.Extentions.Common.Normatives;
using FenveRex.Extentions.Export;
using FenveRex.Extentions.Utilities;
using FenveRex.UnitUtilities;
using NordeMex.DebugUtilities;
using NordeMex.ElementUtils;
using NordeMex.Global;
using NordeMex.Utilities.SerializationUtils;
using Microsoft.VisualBasic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml.Serialization;
using Document = Autodesk.Revit.DB.Document;
using Parameter = Autodesk.Revit.DB.Parameter;
using Definition = FenveRex.Extentions.Utilities.SharedParameters.Definition;
using Serializer = NordeMex.Utilities.SerializationUtils.Serializer;

namespace FenveRex.Extentions.Common.Serializations.ParameterDefinitions
{
    public class ParameterDefinitions
    {
        /// <summary>
        /// Filled from the XML file by deserialization. CheckParameters skips its work when this is
        /// null, while ToDataTable and GetParameter end in their catch and return null.
        /// </summary>
        public List<ParameterDefinition> Parameters;

        private string _builtInParametersFileName;
        /// <summary>
        /// Names the shared-parameter file handed to the shared-parameter helper; the library
        /// folder is not combined into it.
        /// </summary>
        private string _fileName;
        private string _libraryLocation;
        /// <summary>
        /// Full path of the XML definitions file, built by InitFolders; stays null unless both the
        /// library folder and the file name are non-empty.
        /// </summary>
        private string _normativePath;
        /// <summary>
        /// Group name passed with every shared-parameter creation; the UIApplication constructor
        /// always leaves it at "Default".
        /// </summary>
        private string _parametersGroup = "Default";
        private UIApplication _uiApp;
        /// <summary>
        /// Document that creation, regeneration and checks act on; set from the active UI document
        /// by InituiApp or by CreateParameters4BuildingEnergy.
        /// </summary>
        private Document _document;

        /// <summary>
        /// XML deserialization needs a public parameterless constructor. An instance built this way
        /// has no paths or document until InitFolders and InituiApp run.
        /// </summary>
        public ParameterDefinitions()
        {
        }

        /// <summary>
        /// Sets paths and group but no document, so methods that use _document need InituiApp or a
        /// UIApplication overload first.
        /// </summary>
        public ParameterDefinitions(string libraryLocation, string builtInParametersFileName,
            string sharedParametersFileName, string parametersGroup)
        {
            InitFolders(libraryLocation, builtInParametersFileName, sharedParametersFileName);
            _parametersGroup = parametersGroup;
        }

        /// <summary>
        /// Chains to the four-argument constructor with group "Default", then binds the active
        /// document.
        /// </summary>
        public ParameterDefinitions(UIApplication uiApp, string libraryLocation, string builtInParametersFileName,
            string sharedParametersFileName)
            : this(libraryLocation, builtInParametersFileName, sharedParametersFileName, "Default")
        {
            InituiApp(uiApp);
        }

        /// <summary>
        /// Throws when no document is open, since ActiveUIDocument is then null.
        /// </summary>
        private void InituiApp(UIApplication uiApp)
        {
            _uiApp = uiApp;
            _document = _uiApp.ActiveUIDocument.Document;
        }

        private void InitFolders(string libraryLocation, string builtInParametersFileName, string sharedParametersFileName)
        {
            _builtInParametersFileName = builtInParametersFileName;
            _fileName = sharedParametersFileName;
            _libraryLocation = libraryLocation;

            // Example: folder "Lib" and file "Defs.xml" give "Lib\Defs.xml" on Windows; if either
            // is empty, the earlier path is kept.
            if (!string.IsNullOrEmpty(_libraryLocation) && !string.IsNullOrEmpty(_builtInParametersFileName))
                _normativePath = System.IO.Path.Combine(_libraryLocation, _builtInParametersFileName);
        }

        /// <summary>
        /// Reads the XML file named by the folder and file arguments and returns a ready instance,
        /// or null when reading fails.
        /// </summary>
        public static ParameterDefinitions DeserializeXml(UIApplication uiApp, string libraryLocation,
            string builtInParametersFileName,
            string sharedParametersFileName)
        {
            var oParameterDefinitions = new ParameterDefinitions(uiApp, libraryLocation, builtInParametersFileName, sharedParametersFileName);
            oParameterDefinitions.InitFolders(libraryLocation, builtInParametersFileName, sharedParametersFileName);
            oParameterDefinitions.InituiApp(uiApp);
            // The returned object is a separate instance built by the serializer, so the two calls
            // below give it the paths and document that its create and check methods read.
            ParameterDefinitions result = oParameterDefinitions.DeserializeXml();
            if (result == null)
            {
                return null;
            }
            result.InitFolders(libraryLocation, builtInParametersFileName, sharedParametersFileName);
            result.InituiApp(uiApp);
            return result;
        }

        /// <summary>
        /// Runs in order: batch creation from the XML list, then the form-driven pass over the
        /// library files with elements preloaded, then the space temperature parameter, filled only
        /// where it is empty.
        /// </summary>
        public void CreateParameters4BuildingEnergy(UIApplication uiApp)
        {
            _document = uiApp.ActiveUIDocument.Document;
            CreateParametersFromXml(uiApp);
            CreateParametersFromTxt(uiApp, true);
            // Zero degrees Celsius converted by the unit helper into the API's internal value;
            // used as the default for spaces that have no value yet.
            var teta_it = MyUnit.CovertToAPI(0, DisplayUnitType.DUT_CELSIUS);
            CreateParametersSpecial(BuiltInCategory.OST_MEPSpaces, GlobalConstants.Teta_it_ParameterName,
                ParameterType.HVACTemperature, BuiltInParameterGroup.PG_ENERGY_ANALYSIS, teta_it, false);
        }

        /// <summary>
        /// Creates the parameter at most once, on the first element that lacks it, and writes value
        /// only into elements whose parameter has no value.
        /// </summary>
        public void CreateParametersSpecial(BuiltInCategory category, string parameterName, ParameterType pt,
            BuiltInParameterGroup pg, object value, bool regenerate = false)
        {
            var elements = CollectorUtils.GetElementsOfCategory(_document, category);
            // With no elements of the category, nothing is created at all.
            if (elements == null)
            {
                return;
            }
            if (elements.Count == 0)
            {
                return;
            }
            bool parameterCreated = false;
            foreach (var element in elements)
            {
                Parameter elementParameter;
                // Re-reads the parameter after creating it. Example: the first space lacks it, so
                // it is created, the document regenerated, and the next pass finds it; later
                // spaces find it on the first read.
                while (true)
                {
                    elementParameter = element.GetParameter(parameterName);
                    if (parameterCreated || (elementParameter != null))
                    {
                        break;
                    }
                    CreateParameter(parameterName, category, pt, pg);
                    _document.RegenerateDocument();
                    parameterCreated = true;
                }
                // A parameter still missing after creation, or missing on a later element after it
                // was created, ends the whole element loop and leaves the remaining elements
                // unset.
                if (elementParameter == null)
                {
                    break;
                }
                if (!elementParameter.HasValue)
                {
                    ParameterUtils.SetParameterValue(elementParameter, value);
                }
            }
            // The extra regeneration is optional because CreateParameter has already regenerated
            // when it ran.
            if (regenerate)
            {
                _document.RegenerateDocument();
            }
        }

        /// <summary>
        /// Builds a one-entry definition map bound to the single category and hands it to the same
        /// shared-parameter helper used for the XML batch, with this instance's file and group.
        /// </summary>
        public void CreateParameter(string name, BuiltInCategory cat, ParameterType parameterType,
            BuiltInParameterGroup builtInParameterGroup)
        {
            Categories categories = _document.Settings.Categories;
            var definitions = new Dictionary<string, Definition>();
            CategorySet set = _document.Application.Create.NewCategorySet();
            set.Insert(categories.get_Item(cat));
            var definition = new Definition(name, parameterType, set, builtInParameterGroup);
            definitions.Add(definition.Name, definition);
            SharedParameters.CreateSharedParametersNew(_document, _fileName, _parametersGroup, definitions, false, true, false, false, false, false);
            _document.RegenerateDocument();
        }

        private void ProceedDebugInfo()
        {
            var oParameterDefinitions = DeserializeXml();
            var debug = AppDomain.CurrentDomain.GetData("vzDebug") as List<string>;
            foreach (var dbg in debug)
            {
                foreach (var pDef in oParameterDefinitions.Parameters)
                {
                    if (pDef.Name == dbg)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Binds the active document first, then runs the UIDocument overload, which reads the XML
        /// file again.
        /// </summary>
        public void CreateParametersFromXml(UIApplication uiApp)
        {
            InituiApp(uiApp);
            CreateParametersFromXml(uiApp.ActiveUIDocument);
        }

        /// <summary>
        /// The progress window is shown before the outer try and hidden after its catch, so it
        /// still closes when the outer block throws.
        /// </summary>
        public void CreateParametersFromTxt(UIApplication uiApp, bool initElements)
        {
            ProgressUtilities.Show(Localization.GetString("globalCaptionProceedingData"));
            try
            {
                InituiApp(uiApp);
                var normativeData = new NormativeData(_uiApp, _libraryLocation, null);
                // Lists library files under the "SP_A_" prefix; each row's FullPath column names
                // one file to process.
                DataTable normativeFilesDT = normativeData.GetNormativeFilesDataTable(_libraryLocation, "SP_A_");
                Progress.ProgressInit(normativeFilesDT.Rows.Count);
                foreach (DataRow drNormativeFile in normativeFilesDT.Rows)
                {
                    // Per-file try: a failure on one file is ignored and the loop moves on to the
                    // next.
                    try
                    {
                        Progress.ProgressNext();
                        string sFullPath = drNormativeFile["FullPath"].ToString();
                        FileNameInfoData fileNameInfoData = FileNameInfoData.Init(sFullPath);
                        // Files whose path yields no file info are skipped.
                        if (fileNameInfoData == null) continue;
                        List<Element> elements = null;
                        // When initElements is set, non-type elements of the file's category are
                        // handed to the form. Project information is left out, and a failing
                        // collector leaves the list null.
                        if (initElements)
                            try
                            {
                                if (fileNameInfoData.Category != BuiltInCategory.OST_ProjectInformation)
                                {
                                    var collector = new FilteredElementCollector(_document);
                                    elements = collector.OfCategory(fileNameInfoData.Category).WhereElementIsNotElementType().ToList();
                                }
                            }
                            catch
                            {
                            }
                        // The form is shown modally with AutoRun set and its buttons disabled, so
                        // the loop waits for it to close before regenerating the document.
                        var generalParameterCreatorForm = new GeneralParameterCreatorForm(uiApp, "", true, 0.0);
                        generalParameterCreatorForm.DisableButtons = true;
                        generalParameterCreatorForm.InsertOnlyYellowFieldsToConfigure = true;
                        generalParameterCreatorForm.dataReader.UseProjectInfoFilter = true;
                        generalParameterCreatorForm.CreateParametersToolTips = true;
                        generalParameterCreatorForm.AutoRun = true;
                        if (elements != null)
                            generalParameterCreatorForm._elementsList = elements;
                        generalParameterCreatorForm.dataReader.OpenFileFromString(sFullPath);
                        generalParameterCreatorForm.ShowDialog();
                        // Each form is disposed before the next file's form is created.
                        generalParameterCreatorForm.Dispose();
                        generalParameterCreatorForm = null;
                        _document.RegenerateDocument();
                        GC.Collect();
                    }
                    catch
                    {
                    }
                }
            }
            catch (Exception ex)
            {
                DebugUtils.WriteLine(" aaaa  ", ex);
            }
            Progress.ProgressMargue();
            Progress.Hide();
        }

        /// <summary>
        /// Reads the XML list again through the private DeserializeXml, so _normativePath must be
        /// set. Definitions are gathered first, then created in one helper call, followed by one
        /// regeneration.
        /// </summary>
        public void CreateParametersFromXml(UIDocument document)
        {
            var oParameterDefinitions = DeserializeXml();
            if (oParameterDefinitions == null)
            {
                return;
            }
            Categories categories = document.Document.Settings.Categories;
            var definitions = new Dictionary<string, Definition>();
            foreach (var parameterDefinitionVar in oParameterDefinitions.Parameters)
            {
                // A definition whose building throws is dropped and the rest still go through.
                // Dictionary.Add throws on a repeated name, so with duplicate names the first one
                // wins.
                try
                {
                    CategorySet set = document.Document.Application.Create.NewCategorySet();
                    foreach (var cat in parameterDefinitionVar.Categories)
                    {
                        set.Insert(categories.get_Item(cat.Id));
                    }
                    var definition = new Definition(parameterDefinitionVar.Name,
                        parameterDefinitionVar.ParameterType,
                        set, parameterDefinitionVar.ParameterGroup);
                    definitions.Add(definition.Name, definition);
                }
                catch (Exception)
                {
                }
            }
            // Uses this instance's _fileName and _parametersGroup, not those of the freshly read
            // object.
            SharedParameters.CreateSharedParametersNew(document.Document, _fileName, _parametersGroup, definitions, false, true, false, false, false, false);
            document.Document.RegenerateDocument();
        }

        /// <summary>
        /// Writes a two-column table: one row holding only the name per definition, then one row
        /// per category with an empty name. Example: a definition with walls and doors gives three
        /// rows.
        /// </summary>
        private void Export2Excel(ParameterDefinitions oParameterDefinitions)
        {
            var data = new DataTable();
            data.Columns.Add("ParamName");
            data.Columns.Add("Category");
            foreach (var definition in oParameterDefinitions.Parameters)
            {
                data.Rows.Add(definition.Name);
                foreach (var category in definition.Categories)
                    data.Rows.Add("", category.Id.ToString());
            }
            Excel.ExportToExcel(data);
        }

        /// <summary>
        /// Sets each listed element's parameter from the definition's Value string, working
        /// category by category.
        /// </summary>
        private void UpdateParametersValue(Document document, ParameterDefinitions oParameterDefinitions)
        {
            var parameters = oParameterDefinitions.Parameters;
            // Distinct categories across all definitions, so each category's elements are
            // collected only once.
            List<BuiltInCategory> categories = parameters.SelectMany(p => p.Categories).Select(c => c.Id).Distinct().ToList();
            foreach (var categoryBuiltInCategory in categories)
            {
                var collector = new FilteredElementCollector(document);
                collector.OfCategory(categoryBuiltInCategory).WhereElementIsNotElementType();
                // Pairs each definition with its category entries that match the current category;
                // a definition listing the same category twice appears twice.
                List<Tuple<string, ParameterDefinition, Category>> parametersList =
                    oParameterDefinitions.Parameters.SelectMany(p => p.Categories, (p, c) => new {p, c}).Where(a => a.c.Id == categoryBuiltInCategory).Select(a => new Tuple<string, ParameterDefinition, Category>(a.p.Name, a.p, a.c)).ToList();
                foreach (var element in collector)
                {
                    foreach (var o in parametersList)
                    {
                        // Errors are ignored per element and parameter: a missing parameter
                        // (null), an unparsable Value or a refused Set skips just that pair.
                        try
                        {
                            var parameter = element.GetParameter(o.Item1);
                            // Only integer and double storage are written; string and element-id
                            // parameters are left as they are.
                            switch (parameter.StorageType)
                            {
                                case StorageType.Integer:
                                    var vInt = Convert.ToInt32(o.Item2.Value);
                                    parameter.Set(vInt);
                                    break;
                                case StorageType.Double:
                                    var valueDouble = Convert.ToDouble(o.Item2.Value);
                                    // Value is read in the definition's display unit and converted
                                    // for the API; for example, "20" with Celsius as ValueDUT is
                                    // set as the converted internal value.
                                    var newValue = MyUnit
                                        .CovertToAPI(valueDouble, o.Item2.ValueDUT);
                                    parameter.Set(newValue);
                                    break;
                            }
                        }
                        catch
                        {
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads _normativePath into a new instance. Any failure is logged and returns null, which
        /// callers treat as nothing to do.
        /// </summary>
        private ParameterDefinitions DeserializeXml()
        {
            ParameterDefinitions oParameterDefinitions;
            try
            {
                oParameterDefinitions = new ParameterDefinitions();
                oParameterDefinitions =
                    Serializer.DeserializeXml(oParameterDefinitions.GetType(), _normativePath, false) as
                        ParameterDefinitions;
                return oParameterDefinitions;
            }
            catch (Exception e)
            {
                DebugUtils.WriteLine(" DeserializeXml()  ", e);
            }
            return null;
        }

        /// <summary>
        /// Builds one row per definition, with category names joined by a trailing semicolon, e.g.
        /// "OST_Walls;OST_Doors;". The optional column holds the definition object itself. Returns
        /// null when Parameters is null or a row fails.
        /// </summary>
        public DataTable ToDataTable(bool addParameterDefinitionObject)
        {
            try
            {
                DataTable data = new DataTable();
                data.Columns.Add("Name");
                data.Columns.Add("Categories");
                if (addParameterDefinitionObject)
                {
                    data.Columns.Add("ParameterDefinition", typeof(ParameterDefinition));
                }
                foreach (var definition in Parameters)
                {
                    DataRow row = data.NewRow();
                    row["Name"] = definition.Name;
                    if (addParameterDefinitionObject)
                    {
                        row["ParameterDefinition"] = definition;
                    }
                    string categories = "";
                    foreach (var category in definition.Categories)
                    {
                        categories += category.Id + ";";
                    }
                    row["Categories"] = categories;
                    data.Rows.Add(row);
                }
                return data;
            }
            catch (Exception e)
            {
                DebugUtils.WriteLine(" ToDataTable()  ", e);
            }
            return null;
        }

        /// <summary>
        /// Returns true only when Parameters is set and every definition is bound to all its
        /// categories. Every other case, including a null list and an exception, returns false,
        /// with notFoundData listing the gaps.
        /// </summary>
        public bool CheckParameters(out DataTable notFoundData, ref string message)
        {
            message = null;
            notFoundData = null;
            try
            {
                notFoundData = new DataTable();
                notFoundData.Columns.Add("ParameterDefinition", typeof(ParameterDefinition));
                notFoundData.Columns.Add("Name");
                notFoundData.Columns.Add("Categories");
                notFoundData.Columns.Add("NotFoundType");
                notFoundData.Columns.Add("Comments");
                if (Parameters != null)
                {
                    // Reads _document, so the instance needs a bound document.
                    BindingMap parameterMaps = _document.ParameterBindings;
                    foreach (var oParameterDefinition in Parameters)
                    {
                        CategorySet categorySet = null;
                        // Looks up the binding by name; the out set holds the categories the
                        // existing binding covers.
                        var parameterDefinition = parameterMaps.GetParametersDefinition(oParameterDefinition.Name, out categorySet);
                        if (parameterDefinition == null)
                        {
                            // An unbound parameter lists all its categories under "0_NotCreated".
                            string categories = "";
                            foreach (var category in oParameterDefinition.Categories)
                            {
                                categories += category.Id + ";";
                            }
                            AddRow(ref notFoundData, oParameterDefinition, categories, "0_NotCreated");
                        }
                        else
                        {
                            // Only categories absent from the binding are listed; a bound
                            // parameter that covers every category produces no row.
                            string categories = "";
                            foreach (var category in oParameterDefinition.Categories)
                            {
                                if (!HaveCategory(category, categorySet))
                                {
                                    categories += category.Id + ";";
                                }
                            }
                            if (!string.IsNullOrEmpty(categories))
                            {
                                AddRow(ref notFoundData, oParameterDefinition, categories, "1_HaveNotCategories");
                            }
                        }
                    }
                    // An empty table at this point means everything is bound.
                    if (notFoundData.Rows.Count == 0)
                    {
                        return true;
                    }
                    // The views filter on the type marker written by AddRow, so the marker strings
                    // must match exactly.
                    var notCreatedData = new DataView(notFoundData, "NotFoundType = '0_NotCreated'", "",
                        DataViewRowState.CurrentRows);
                    foreach (DataRowView rowView in notCreatedData)
                    {
                        rowView["Comments"] = Localization.GetString("messageParameterNotCreated");
                    }
                    var haveNotCategoriesData = new DataView(notFoundData, "NotFoundType = '1_HaveNotCategories'", "",
                        DataViewRowState.CurrentRows);
                    foreach (DataRowView rowView in haveNotCategoriesData)
                    {
                        // An element scan decides the comment: True means the parameter was found
                        // as non-shared, False means shared, and UseDefault means no element in
                        // any category had it.
                        var oParameterDefinition = rowView["ParameterDefinition"] as ParameterDefinition;
                        TriState isProjectParameter = oParameterDefinition.IsProjectParameter(_document, oParameterDefinition.Name);
                        rowView["Comments"] = isProjectParameter.ToString();
                        if (isProjectParameter == TriState.True)
                        {
                            rowView["Comments"] = Localization.GetString("globalCaptionProjectParameter");
                        }
                        else
                        {
                            if (isProjectParameter == TriState.False)
                            {
                                rowView["Comments"] = Localization.GetString("globalCaptionSharedParameter");
                            }
                            else
                            {
                                rowView["Comments"] = Localization.GetString("messageCannotCheck");
                            }
                        }
                        // message001 is set when any such row is a project parameter. message002
                        // below replaces it when something was not created at all, since it is
                        // assigned later.
                        if (isProjectParameter == TriState.True)
                        {
                            message = Localization.GetString("message001");
                        }
                    }
                    if (notCreatedData.Count == 0)
                    {
                        notCreatedData = null;
                        GC.Collect();
                    }
                    else
                    {
                        message = Localization.GetString("message002");
                    }
                }
            }
            catch (Exception e)
            {
                DebugUtils.WriteLine(" CheckParameters()  ", e);
            }
            return false;
        }

        /// <summary>
        /// The Comments column is left empty here; CheckParameters fills it once all rows exist.
        /// </summary>
        private void AddRow(ref DataTable notFoundData, ParameterDefinition pd, string categories,
            string NotFoundType)
        {
            DataRow notFoundDataRow = notFoundData.NewRow();
            notFoundDataRow["ParameterDefinition"] = pd;
            notFoundDataRow["Name"] = pd.Name;
            notFoundDataRow["Categories"] = categories;
            notFoundDataRow["NotFoundType"] = NotFoundType;
            notFoundData.Rows.Add(notFoundDataRow);
        }

        /// <summary>
        /// Matches by integer id: BuiltInCategory values equal the element ids of built-in
        /// categories, so the cast compares like with like.
        /// </summary>
        private bool HaveCategory(Category category, CategorySet categories)
        {
            foreach (Autodesk.Revit.DB.Category cat in categories)
            {
                if (cat.Id.IntegerValue == (int)category.Id)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Linear search returning the first definition with the exact, case-sensitive name.
        /// Returns null when none matches or when Parameters is null, in which case the exception
        /// is logged.
        /// </summary>
        public ParameterDefinition GetParameter(string name)
        {
            try
            {
                foreach (var oParameter in Parameters)
                {
                    if (oParameter.Name == name)
                    {
                        return oParameter;
                    }
                }
            }
            catch (Exception e)
            {
                DebugUtils.WriteLine(" GetParameter(string name)  ", e);
            }
            return null;
        }
    }
    
    /// <summary>
    /// One serialized entry: its fields give the parameter's name, type, group and categories, plus
    /// a default Value read in ValueDUT units.
    /// </summary>
    public class ParameterDefinition
    {
        public bool IsReadOnly;
        public string Name;
        public BuiltInParameterGroup ParameterGroup;
        public ParameterType ParameterType;
        public bool InstanceParameter;
        public bool Visible;
        public List<Category> Categories;
        public DisplayUnitType ValueDUT;
        public string Value;
        public bool CheckValue;

        /// <summary>
        ///     Определяет, является ли параметр Proj/Shared Revit Parameter
        /// </summary>
        public TriState IsProjectParameter(Document document, string name)
        {
            // Scans the elements of each category in order and answers from the first element that
            // carries a parameter named by this definition's Name. When none has it, the search
            // touches every element of every category.
            foreach (var category in Categories)
            {
                var collector = new FilteredElementCollector(document);
                collector.OfCategory(category.Id).WhereElementIsNotElementType();
                foreach (var element in collector)
                {
                    Parameter param = element.GetParameter(Name);
                    if (param != null)
                    {
                        if (param.IsShared)
                        {
                            return TriState.False;
                        }
                        return TriState.True;
                    }
                }
            }
            return TriState.UseDefault;
        }
    }

    /// <summary>
    /// Wraps a BuiltInCategory for serialization. Inside this namespace it hides Revit's Category,
    /// which is why HaveCategory names the Revit type in full.
    /// </summary>
    public class Category
    {
        public BuiltInCategory Id;
    }
}
