/*
 * Configures and opens the modal mapping dialog for a set of elements. The caller first fills the
 * public properties (elements, documents, categories, default columns, grouping fields and extra
 * column data), then calls ShowMappingForm. That method hands those properties to the form, along
 * with the storage schema name, field name, documentation and GUID the form uses to persist
 * mappings. These schema values default to the same ones MappingProjectInfoPersistance uses.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using NordeMex.ElementExtentions;
using FenveRex.Extentions.MappingUtilities.Forms;
using FenveRex.Extentions.MappingUtilities.Controllers;
using FenveRex.Extentions.MappingUtilities.Persistance;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using NordeMex.GlobalConstants;



namespace FenveRex.Extentions.MappingUtilities
{
    public class MappingManager
    {
        private UIApplication _uiApp;

        public List<ElementInfoCS> AllElements { get; set; }

        public HashSet<ElementInfoCS> InitialElements { get; set; }

        public List<Document> AllDocuments { get; set; }

        public HashSet<int> PredefinedCategories { get; set; }

        public List<ParameterInfo> DefaultParameterColumns { get; set; }

        public List<string> DefaulGroupingFields { get; set; }

        public bool EnableMultipleCategories { get; set; }

        public string File_SelectedParametersFile = GlobalConstantsBid.File_SelectedParameters;
        public List<MappingColumnData> mappingColumnData { get; set; }

        public string Mapping_SchemaName = "CutOpeningMappingDataSchema";
        public string Mapping_FieldName = "CutOpeningMappingDataField";
        public string Mapping_Documentation = "Schema for CutOpening element types mapping";

        public Guid Mapping_Persistance_GUID = new Guid("A490E546-E9B4-4E22-98D1-7A069B7724C8");
        public string CodeID = "E2D22849-8F60-47E6-906F-A97E8921A74A";

        public MappingManager(UIApplication uiApp)
        {
            this._uiApp = uiApp;
        }

        public DialogResult ShowMappingForm(string formCapture)
        {
            MODIFY2_Mapping form = new MODIFY2_Mapping();

            // The controller gets the default columns and grouping fields. Its parameters file
            // name is the selected-parameters path without folder or extension; for example, a
            // path ending in Params.xml gives Params.
            CommonCommandsController formController = new CommonCommandsController(DefaultParameterColumns, DefaulGroupingFields);

            formController.ParametersFileName = System.IO.Path.GetFileNameWithoutExtension(File_SelectedParametersFile);

            form.FormController = formController;
            form.CategoryIds = PredefinedCategories;



            // When multiple categories are off, the form is told to disable its category pick
            // button.
            if (!EnableMultipleCategories)
            {
                form.DissablePickCategoriesButton(true);
            }


            form.Mapping_SchemaName = Mapping_SchemaName;
            form.Mapping_FieldName = Mapping_FieldName;
            form.Mapping_Documentation = Mapping_Documentation;

            form.Mapping_Persistance_GUID = Mapping_Persistance_GUID;

            form.mappingColumnData = mappingColumnData;

            form.Text = formCapture;

            form.ShowDialog(_uiApp, AllDocuments, AllElements, InitialElements, File_SelectedParametersFile);

            return form.DialogResult;
        }

    }
}
