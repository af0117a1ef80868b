using System;
using System.IO;
using FenveRex.Extentions.Common;
using FenveRex.Extentions.Common.Controls.Modify2MenuCommands.OrientationForm;
using Xunit;
using static Tests.Extentions.Browser.BrowserHost;

namespace Tests.Extentions.Browser
{
    /// <summary>
    /// The orientation settings that the WPF window edits (its OK runs SaveCommand), saved to and read
    /// from CalculateOrientation.xml in the add-in's folder, without the window (WPF does not run here).
    /// </summary>
    public class OrientationSettingsTests : IDisposable
    {
        // The add-in's settings in a folder of the test's own (BrowserHost.Isolate), its root.
        private readonly string previous = Isolate(), root = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");

        public OrientationSettingsTests()
        {
            ConfigAppDomain.InitAppDomain("en", "FenveRex", "Extentions", "", "Extentions");
        }

        public void Dispose()
        {
            ConfigAppDomain.SetValue("ApplicationData_ProductUF", null);
            ConfigAppDomain.SetValue("ApplicationData_SubProductUF", null);
            Restore(previous);
        }

        [Fact]
        public void SettingsSavedByTheWindowsOkAreReadBackByTheCommands()
        {
            // No file yet: the defaults, the 8-point compass only.
            Assert.Equal("NW", CalculateOrientationConfig.GetConfiguration().PreviewString);

            var settings = CalculateOrientationConfig.GetConfiguration();
            settings.Compass = CompassType.c16Point;
            settings.IncludeAngle = true;
            settings.Separator = ":";
            settings.RoundingType = RoundingDigits.One;
            settings.SaveCommand.Execute(null);

            CalculateOrientationConfig read = CalculateOrientationConfig.GetConfiguration();
            Assert.True(File.Exists(Path.Combine(root, "FenveRex", "Extentions", "CalculateOrientation.xml")));
            Assert.Equal(CompassType.c16Point, read.Compass);
            Assert.Equal(RoundingDigits.One, read.RoundingType);
            Assert.Equal("NNW:327.6°", read.PreviewString);
        }
    }
}
