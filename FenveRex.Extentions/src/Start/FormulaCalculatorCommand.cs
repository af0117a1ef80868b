using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using FenveRex.Extentions.Common.Forms;
using FenveRex.Extentions.Utilities;

namespace FenveRex.Extentions.Start
{
    /// <summary>
    /// Shows the picked elements with their number parameters in a grid whose context menu carries
    /// the formula calculator (set normatives, calculate) of the configuration FormulaCalculator.xml
    /// (beside the model, beside the add-in, else in the program data folder). What the menu writes
    /// is kept when the grid is closed with OK.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    public class FormulaCalculatorCommand : IExternalCommand
    {
        public const string ConfigurationFileName = "FormulaCalculator.xml";

        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            UIApplication uiApp = commandData.Application;
            Document document = uiApp.ActiveUIDocument.Document;
            List<Element> picked = uiApp.ActiveUIDocument.Selection.PickObjects(ObjectType.Element)
                .Select(r => document.GetElement(r)).ToList();
            List<string> names = picked.SelectMany(e => e.Parameters.Cast<Parameter>())
                .Where(p => p.StorageType == StorageType.Double).Select(p => p.Definition.Name).Distinct().OrderBy(n => n).ToList();
            var table = new DataTable();
            table.Columns.Add("ElementObject", typeof(object));
            table.Columns.Add("Id", typeof(int));
            foreach (string name in names)
                table.Columns.Add(name, typeof(double));
            foreach (Element element in picked)
            {
                DataRow row = table.NewRow();
                row["ElementObject"] = element;
                row["Id"] = element.Id.IntegerValue;
                foreach (string name in names.Where(n => element.LookupParameter(n) != null))
                    row[name] = element.LookupParameter(name).AsDouble();
                table.Rows.Add(row);
            }
            using (var form = new FormShowData(table.DefaultView, "FormulaCalculator", DataGridViewSelectionMode.CellSelect,
                new[] { false }.Concat(Enumerable.Repeat(true, names.Count + 1)).ToArray()))
            {
                ContextMenuStrip menu = form.InitGridContextMenuStrip();
                string file = ProgramData.GetFullPath(typeof(FormulaCalculatorCommand).Assembly, document, ConfigurationFileName);
                if (Common.FormulaCalculator.FormulaCalculator.Init(uiApp, file, ref menu) == null)
                {
                    message = "No formula calculator configuration: " + file;
                    return Result.Failed;
                }
                using (var transaction = new Transaction(document, "Formula calculator"))
                {
                    transaction.Start();
                    if (form.ShowDialog() != DialogResult.OK)
                    {
                        transaction.RollBack();
                        return Result.Cancelled;
                    }
                    transaction.Commit();
                }
            }
            return Result.Succeeded;
        }
    }
}
