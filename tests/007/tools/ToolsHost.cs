using System;
using System.IO;
using Autodesk.Revit.UI;
using Example;
using Xunit;

namespace Tests.Part007.Tools
{
    [CollectionDefinition("007 tools", DisableParallelization = true)]
    public class ToolsCollection
    {
    }

    /// <summary>The example's host on the tools model, with the add-in started from its manifest.</summary>
    static class ToolsHost
    {
        public static readonly string Folder = AppDomain.CurrentDomain.BaseDirectory;

        public static Host Start()
        {
            var host = new Host(Path.Combine(Folder, "data", "tools.xml"));
            host.LoadAddIns(Path.Combine(Folder, "FenveRex.Extentions.addin"));
            return host;
        }

        /// <summary>Runs the command of the button named name; returns what the host's dialogs printed.</summary>
        public static string Run(Host host, string name, Result expected = Result.Succeeded)
        {
            TextWriter console = Console.Out;
            var printed = new StringWriter();
            Console.SetOut(printed);
            try
            {
                string message;
                Assert.Equal(expected, host.Run(name, out message));
                return printed + message;
            }
            finally
            {
                Console.SetOut(console);
            }
        }
    }
}
