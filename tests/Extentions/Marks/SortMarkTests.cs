/*
 * Tests the sort mark numbering on marks.xml, whose tables 401 to 404 start with the marks a, b, c
 * and d. It covers running the SortMark command with a saved default preset, cancelling at a
 * model-line pick, copying and reading preset files, and calling SMNumbering directly with configs
 * built in code. Presets are stored in a per-category OST_Furniture folder under a root directory.
 * Tests that use the shared application data folder delete that category folder first; the others
 * work in a temporary root that they delete at the end.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Example;
using FenveRex.Extentions.Common.ConfigurationFiles;
using FenveRex.Extentions.Common.Controls.SortMark.Config;
using FenveRex.Extentions.Common.Controls.SortMark.Controllers;
using FenveRex.Extentions.Common.Controls.SortMark.Forms;
using FenveRex.Extentions.Common.Controls.SortMark.MultiConfig;
using FenveRex.Extentions.Common.Forms;
using FenveRex.Extentions.Utilities;
using Tests.Extentions.Common;
using Xunit;

namespace Tests.Extentions.Marks
{
    [Collection("WinForms")]
    public class SortMarkTests
    {
        static string Mark(Document document, int id)
        {
            // Reads the built-in Mark parameter, which is where the numbering writes its result.
            return document.GetElement(new ElementId(id)).get_Parameter(BuiltInParameter.ALL_MODEL_MARK).AsString();
        }

        static Category Furniture(Document document)
        {
            return document.Settings.Categories.get_Item(BuiltInCategory.OST_Furniture);
        }

        // Saves the preset with the given sort levels as the category's default and runs the command on the four
        // tables: Mark is chosen for the marks and the sort mark dialog is closed with OK.
        static Result RunWithPreset(Host host, out string shownPreset, params Func<SMPredefinedParameters, SMParameter>[] levels)
        {
            // Presets left by an earlier run are removed, so neither a leftover default nor an
            // existing name can affect the test.
            string directory = Path.Combine(ApplicationData.GetApplicationDataAndToolFolder(), "SortMark");
            if (Directory.Exists(Path.Combine(directory, "OST_Furniture")))
                Directory.Delete(Path.Combine(directory, "OST_Furniture"), true);
            var repository = new SMConfigRepository(directory, Furniture(host.Document), "Mark");
            // ReLoad has to come before New, because New copies Configurations.First().
            repository.ReLoad();
            var preset = repository.New(repository.Configurations.First(), "By X then Y");
            var predefined = new SMPredefinedParameters("Mark");
            // Each function picks one predefined parameter. Levels are added in argument order, so
            // the first argument is the first sort key.
            foreach (var level in levels)
                preset.Item.SortParameters.Add(new SMSortParameter { Parameter = level(predefined) });
            // The prefix and the two digits give marks such as "T-04".
            preset.Item.Prefix = "T-";
            preset.Item.Digits = 2;
            repository.Save(preset);
            // As the default, this preset is the one the dialog shows; the test reads the shown
            // name at the end of the run.
            repository.SetDefaultConfig(preset);

            string shown = null;
            AddinHost.Run(host, "SortMark", out Result result, f =>
            {
                if (f is FormShowData choice)
                {
                    // First throws if the grid has no Mark row. ClearSelection makes Mark the only
                    // selected row.
                    var row = choice.dataGrid.Rows.Cast<DataGridViewRow>().First(r => (string)r.Cells["Parameter Name"].Value == "Mark");
                    choice.dataGrid.ClearSelection();
                    row.Selected = true;
                    choice.buttonOK.PerformClick();
                }
                if (f is FormSortMark form)
                {
                    shown = form.comboBoxConfigurations.GetItemText(form.comboBoxConfigurations.SelectedItem);
                    form.buttonOK.PerformClick();
                }
            });
            shownPreset = shown;
            return result;
        }

        [Fact]
        public void SavedPresetNumbersTheSelectionByItsSortLevels()
        {
            // The four table ids given to Start are the elements this run numbers.
            var host = AddinHost.Start("marks.xml", 401, 402, 403, 404);

            Result result = RunWithPreset(host, out string shownPreset, p => p.ParameterPositionX, p => p.ParameterPositionY);

            Assert.Equal(Result.Succeeded, result);
            Assert.Equal("By X then Y", shownPreset);
            // Marks T-01 to T-04 go to 402, 404, 403 and 401 in that order, which is their
            // X-then-Y order.
            Assert.Equal(new[] { "T-04", "T-01", "T-03", "T-02" }, new[] { 401, 402, 403, 404 }.Select(i => Mark(host.Document, i)));
        }

        [Fact]
        public void EscOnThePickOfTheModelLinesCancelsTheNumbering()
        {
            var host = AddinHost.Start("marks.xml", 401, 402, 403, 404);

            // Numbering by model lines asks for picks, and none are queued here.
            Result result = RunWithPreset(host, out _, p => p.ParameterByModelLines);

            Assert.Equal(Result.Cancelled, result);
            // All four marks keep their starting values, so nothing was written before the cancel.
            Assert.Equal(new[] { "a", "b", "c", "d" }, new[] { 401, 402, 403, 404 }.Select(i => Mark(host.Document, i)));
            // The progress window must be closed again after the cancel.
            Assert.False(Tallenex.Gui.Forms.Progress.IsShown);
        }

        [Fact]
        public void LibraryPresetsAreCopiedOnceSoThatADeletedOneStaysDeleted()
        {
            var host = AddinHost.Start("marks.xml");
            // A GUID makes the root unique, so runs cannot pick up each other's files.
            string root = Path.Combine(Path.GetTempPath(), "sortmark-" + Guid.NewGuid());
            var library = new SMConfigRepository(Path.Combine(root, "library", "SortMark"), Furniture(host.Document), "Mark");
            library.ReLoad();
            // New writes Shipped.xml into the library's OST_Furniture folder, which is the file
            // the preloader copies.
            library.New(library.Configurations.First(), "Shipped");
            var preloader = new SMConfigFilesPreloader(Path.Combine(root, "library"), Path.Combine(root, "user"));
            string copied = Path.Combine(preloader.DestinationDirectory, "OST_Furniture", "Shipped.xml");

            preloader.LoadNeededFilesToDestination(BuiltInCategory.OST_Furniture);
            bool copiedFirst = File.Exists(copied);
            File.Delete(copied);
            // After the copy is deleted, a second load must not bring it back: each library file
            // is copied only once.
            preloader.LoadNeededFilesToDestination(BuiltInCategory.OST_Furniture);

            Assert.True(copiedFirst);
            Assert.False(File.Exists(copied));
            Directory.Delete(root, true);
        }

        [Fact]
        public void APresetFileIsReadByItsPathInAnyCaseAndAMissingOneGivesNone()
        {
            var host = AddinHost.Start("marks.xml");
            string root = Path.Combine(Path.GetTempPath(), "sortmark-" + Guid.NewGuid());
            var repository = new SMConfigRepository(root, Furniture(host.Document), "Mark");
            repository.ReLoad();
            repository.New(repository.Configurations.First(), "First");
            repository.New(repository.Configurations.First(), "Second");
            string folder = Path.Combine(root, "OST_Furniture");

            // The path is given in lower case but still finds the preset saved as "First".
            Assert.Equal("First", SerializedTypeProvider.GetObjectAndFileInfoFromFullPath<SMConfig>(Path.Combine(folder, "first.xml")).Item.ConfigurationName);
            // A missing file gives null rather than an exception.
            Assert.Null(SerializedTypeProvider.GetObjectAndFileInfoFromFullPath<SMConfig>(Path.Combine(folder, "Missing.xml")));
            Directory.Delete(root, true);
        }

        static List<Element> Tables(Document document)
        {
            return new[] { 401, 402, 403, 404 }.Select(i => document.GetElement(new ElementId(i))).ToList();
        }

        static List<Element> Number(Host host, SMConfig config)
        {
            // SetData receives the UIApplication before numbering.
            config.SetData(host.UIApplication);
            List<Element> sorted;
            using (var transaction = new Transaction(host.Document, "Sort mark"))
            {
                transaction.Start();
                // Marks are written inside the transaction. The out list returns the elements in
                // numbering order.
                SMNumbering.SortMarkElements(Tables(host.Document), config, out sorted);
                transaction.Commit();
            }
            return sorted;
        }

        [Fact]
        public void ElementsAreNumberedCurveByCurveAlongThePickedModelLines()
        {
            var host = AddinHost.Start("marks.xml");
            var config = new SMConfig(Furniture(host.Document), "Mark");
            config.SortParameters.Add(new SMSortParameter { Parameter = config.PredefinedParameters.ParameterByModelLines });
            host.QueuePicks(new[] { 900, 901 });

            List<Element> sorted = Number(host, config);

            Assert.Equal(new[] { 403, 401, 404, 402 }, sorted.Select(e => e.Id.IntegerValue));
            // From the sorted order, 403 gets 1, 401 gets 2, 404 gets 3 and 402 gets 4. These
            // plain numbers come from a config with no prefix.
            Assert.Equal(new[] { "2", "4", "1", "3" }, new[] { 401, 402, 403, 404 }.Select(i => Mark(host.Document, i)));
        }

        [Fact]
        public void EqualValuesShareANumberWithSubNumbersAndDescendingTurnsTheOrder()
        {
            var host = AddinHost.Start("marks.xml");
            var config = new SMConfig(Furniture(host.Document), "Mark") { EnableSubNumbering = true, UseSubNumbering = true, StartNumber = 5, Step = 5, Suffix = "a" };
            config.SortParameters.Add(new SMSortParameter { Parameter = config.PredefinedParameters.ParameterPositionY, Descending = true });

            Number(host, config);

            // Sorted by Y, highest first, 403 comes alone and takes 5.1a. Then 401, 402 and 404
            // have the same Y, so they share 10 (5 plus a step of 5) as 10.1a, 10.2a and 10.3a.
            Assert.Equal(new[] { "10.1a", "10.2a", "5.1a", "10.3a" }, new[] { 401, 402, 403, 404 }.Select(i => Mark(host.Document, i)));
        }
    }
}
