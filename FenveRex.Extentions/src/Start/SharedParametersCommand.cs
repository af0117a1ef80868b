using System.Collections.Generic;
using System.IO;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using FenveRex.Extentions.Calculate.KValue;
using FenveRex.Extentions.Utilities;

namespace FenveRex.Extentions.Start
{
    /// <summary>
    /// Creates the thermal-mass type parameters of walls, floors and roofs (ke, ki) as shared
    /// parameters, in the shared-parameter file and group of the saved settings (the tools' common
    /// file when they say so), binds them and saves the settings.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class SharedParametersCommand : IExternalCommand
    {
        public const string DefaultGroup = "FenveRex Extentions";

        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            Document document = commandData.Application.ActiveUIDocument.Document;
            SharedParametersSettings settings = SharedParametersSettings.OpenSettings();
            if (string.IsNullOrEmpty(settings.Group))
                settings.Group = DefaultGroup;

            CategorySet categories = commandData.Application.Application.Create.NewCategorySet();
            categories.Insert(document.Settings.Categories.get_Item(BuiltInCategory.OST_Walls));
            categories.Insert(document.Settings.Categories.get_Item(BuiltInCategory.OST_Floors));
            categories.Insert(document.Settings.Categories.get_Item(BuiltInCategory.OST_Roofs));
            var definitions = new Dictionary<string, SharedParameters.Definition>();
            foreach (string name in new[] { Constants.KValue_External_ParameterName, Constants.KValue_Internal_ParameterName })
                definitions.Add(name, new SharedParameters.Definition(name, ParameterType.Number, categories, BuiltInParameterGroup.INVALID, true, true));

            using (var transaction = new Transaction(document, "Shared parameters"))
            {
                transaction.Start();
                SharedParameters.CreateSharedParametersNew(document, settings.File, settings.Group, definitions, false,
                    settings.UseGeneral, !settings.UseGeneral && Path.IsPathRooted(settings.File));
                transaction.Commit();
            }
            settings.Save();
            TaskDialog.Show("Shared parameters", "Created: " + SharedParameters.CreatedParameters + "\nExisting: " + SharedParameters.ExistingParameters
                + "\nFile: " + SharedParameters.GetSharedParametersFilePath(settings.File, settings.UseGeneral, !settings.UseGeneral && Path.IsPathRooted(settings.File)));
            return Result.Succeeded;
        }
    }
}
