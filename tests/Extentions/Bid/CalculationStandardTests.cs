/*
 * Drives the CalculationStandard command on a test model. The form answer records the folder names
 * the picker grid lists, selects only the EN row and clicks OK. The test then checks two things:
 * that the choice is stored in a project information parameter, and that GetDirectory, pointed at
 * the Normatives folder beside the model file, returns it.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using FenveRex.Extentions.Common.Forms;
using FenveRex.Extentions.Common.Normatives;
using Tests.Extentions.Common;
using Xunit;

namespace Tests.Extentions.Bid
{
    [Collection("WinForms")]
    public class CalculationStandardTests
    {
        [Fact]
        public void TheChosenStandardFolderIsKeptOnProjectInformation()
        {
            var host = AddinHost.Start("common007.xml");
            var listed = new List<string>();
            Result result;
            AddinHost.Run(host, "CalculationStandard", out result, form =>
            {
                var grid = ((FormShowData)form).dataGrid;
                listed.AddRange(grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells["Directories"].Value.ToString()));
                // Clearing first leaves the EN row as the only selected row when OK is clicked.
                grid.ClearSelection();
                grid.Rows.Cast<DataGridViewRow>().Single(r => r.Cells["Directories"].Value.ToString() == "EN").Selected = true;
                ((FormShowData)form).buttonOK.PerformClick();
            });

            Assert.Equal(Result.Succeeded, result);
            // Folders named with a leading underscore are not offered.
            Assert.Equal(new[] { "DIN", "EN" }, listed);
            Assert.Equal("EN", host.Document.ProjectInformation.LookupParameter(CalculationStandard.CalculationStandard_ParameterName).AsString());
            // Once kept, the standard is read back without asking.
            string library = Path.Combine(Path.GetDirectoryName(host.Document.PathName), "Normatives");
            Assert.Equal("EN", CalculationStandard.GetDirectory(host.Document, library, true, false));
        }
    }
}
