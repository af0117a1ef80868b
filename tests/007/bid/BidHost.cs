using System;
using System.IO;
using Autodesk.Revit.UI;
using Example;

namespace Tests.Part007.Bid
{
    /// <summary>Starts the add-in in the host example on a model of tests/data and runs a command by its button name, capturing what the command prints.</summary>
    public static class BidHost
    {
        public static Host Start(string model)
        {
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            var host = new Host(Path.Combine(folder, "data", model));
            host.LoadAddIns(Path.Combine(folder, "FenveRex.Extentions.addin"));
            return host;
        }

        public static string Run(Host host, string command, out Result result)
        {
            TextWriter console = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            try
            {
                string message;
                result = host.Run(command, out message);
            }
            finally
            {
                Console.SetOut(console);
            }
            return output.ToString();
        }
    }
}
