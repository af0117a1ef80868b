using System;
using System.Collections.Generic;
using System.IO;
using FenveRex.Extentions.Common;
using FenveRex.Extentions.Utilities;
using Xunit;
using static Tests.Extentions.Browser.BrowserHost;

namespace Tests.NetworkLicense
{
    /// <summary>
    /// Part 006's ApplicationData as part 007 calls it, in a fresh application data folder.
    /// </summary>
    [Collection("006 licence")]
    public class ApplicationDataTests : IDisposable
    {
        // The add-in's settings in a folder of the test's own (BrowserHost.Isolate), its root.
        private readonly string previous = Isolate(), root = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");

        public void Dispose()
        {
            ConfigAppDomain.SetValue("ApplicationData_ProductUF", null);
            ConfigAppDomain.SetValue("ApplicationData_SubProductUF", null);
            Restore(previous);
        }

        [Fact]
        public void FilesStayInTheFolderOfTheComponentThatStarted()
        {
            // A command starts by naming its folders, as part 006's Core does.
            ConfigAppDomain.InitAppDomain("en", "FenveRex", "Extentions", "", "Extentions");
            string folder = ApplicationData.GetApplicationDataAndToolFolder();
            Assert.Equal(Path.Combine(root, "FenveRex", "Extentions"), folder);

            string oldName = Path.Combine("SFS", "Walls", "Old.xml");
            string newName = Path.Combine("SFS", "Walls", "New.xml");
            ApplicationData.SerializeXml(new List<string> { "a" }, oldName);
            Assert.True(File.Exists(Path.Combine(folder, oldName)));
            // (part 006 joins its paths with '\', which Mono maps under MONO_IOMAP=all)
            Assert.True(File.Exists(ApplicationData.GetFilePath(oldName)));

            ApplicationData.RenameFile(oldName, newName);
            Assert.False(File.Exists(ApplicationData.GetFilePath(oldName)));
            var read = (List<string>)ApplicationData.DeserializeXmlFromPath(typeof(List<string>), ApplicationData.GetFilePath(newName));
            Assert.Equal(new[] { "a" }, read);
            // A name that is taken is not overwritten.
            ApplicationData.SerializeXml(new List<string> { "b" }, oldName);
            Assert.ThrowsAny<IOException>(() => ApplicationData.RenameFile(oldName, newName));
            Assert.Equal(new[] { "a" }, (List<string>)ApplicationData.DeserializeXml(typeof(List<string>), newName));
            Assert.Null(ApplicationData.DeserializeXmlFromPath(typeof(List<string>), Path.Combine(folder, "None.xml")));

            // The copy replaces the one before.
            string source = Path.Combine(root, "page.txt");
            File.WriteAllText(source, "one");
            ApplicationData.CopyFile2IsolatedStorage(source, "tmp.html");
            File.WriteAllText(source, "two");
            string copy = ApplicationData.CopyFile2IsolatedStorage(source, "tmp.html");
            Assert.Equal("two", File.ReadAllText(copy));
            Assert.Equal("two", File.ReadAllText(Path.Combine(folder, "tmp.html")));

            // The tools' common files sit in the product folder, above each tool's own.
            Assert.Equal(Path.Combine(root, "FenveRex", "shared.txt"), ApplicationData.GetFileNameInToolsFolder("shared.txt", false));
        }
    }
}
