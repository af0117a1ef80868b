/*
 * Starts the add-in in the example host from its manifest, then checks its ribbon buttons, the
 * rate command and that the host saves its model. StartHost opens the model, loads the add-ins
 * named in the manifest and returns the host. The tests then read its buttons, run a command by
 * button name, or save its document.
 */
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Example;
using FenveRex.Extentions.Start;
using FenveRex.RatingControl;
using ReviewService;
using Tests.RatingControl;
using Xunit;

namespace Tests.Start
{
    /// <summary>
    /// Sharing the WinForms collection with the rate form tests keeps forms and the shared service
    /// setting from being used by two tests at once.
    /// </summary>
    [Collection("WinForms")]
    public class StartTests
    {
        static readonly string Folder = AppDomain.CurrentDomain.BaseDirectory;
        static readonly string Model = Path.Combine(Folder, "data", "start.xml");
        static readonly string Manifest = Path.Combine(Folder, "FenveRex.Extentions.addin");

        // The host of the example, with the add-in loaded from its manifest and started.
        static Host StartHost()
        {
            var host = new Host(Model);
            host.LoadAddIns(Manifest);
            return host;
        }

        [Fact]
        public void OnStartupPutsAButtonOnTheRibbonForEachCommand()
        {
            var host = StartHost();

            Assert.Contains(host.Buttons, b => b.Name == "Rate" && b.ClassName == typeof(RateCommand).FullName);
            foreach (PushButton button in host.Buttons)
            {
                // Each button's assembly is loaded from its path, and its class must exist and
                // implement IExternalCommand, so every button names a class the host can run.
                Type command = Assembly.LoadFrom(button.AssemblyName).GetType(button.ClassName);
                Assert.True(command != null && typeof(IExternalCommand).IsAssignableFrom(command), button.Name);
            }
        }

        [Fact]
        public void RateCommandSendsTheReviewOfTheRateForm()
        {
            string file = Path.GetTempFileName();
            File.Delete(file);
            // Port 0 picks a free port, and the listener is stopped so the review server can bind
            // that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            using (var server = new ReviewServer(port, file))
            {
                server.Start();
                var settings = (ApplicationSettingsBase)typeof(FormRate).Assembly
                    .GetType("FenveRex.RatingControl.Properties.Settings").GetProperty("Default").GetValue(null);
                // The service address is set before the host starts, so the review goes to the
                // local server.
                settings["Ac_Revit_RatingControl_RaldeRaReviewSender_WebServiceMail"] = server.Url;
                var host = StartHost();

                // The user fills the form that the command opens, rates 5 and sends; the thank-you
                // dialog that follows is closed.
                var user = new Timer { Interval = 100 };
                user.Tick += (s, e) =>
                {
                    // The command shows the form inside host.Run, so the test acts on it from a
                    // timer; ticks before the form is visible do nothing.
                    var form = Application.OpenForms.OfType<FormRate>().FirstOrDefault(f => f.Visible);
                    if (form == null) return;
                    user.Stop();
                    ((TextBox)form.Controls.Find("textBoxFirstName", true)[0]).Text = "Ann";
                    var star = (RantingControl)form.Controls.Find("rantingControl", true)[0];
                    RatingControlTests.MoveTo(star, 100);
                    RatingControlTests.Click(star);
                    var closer = new Timer { Interval = 100 };
                    closer.Tick += (s2, e2) =>
                    {
                        // This second timer closes every form except the rate form, which handles
                        // the thank-you dialog that the send opens while the click is still
                        // running.
                        foreach (Form other in Application.OpenForms.Cast<Form>().Where(f => f != form).ToList())
                            other.Close();
                    };
                    closer.Start();
                    ((Button)form.Controls.Find("buttonSendReview", true)[0]).PerformClick();
                    closer.Stop();
                    // Closing the form lets the command finish, so host.Run can return.
                    form.Close();
                };
                user.Start();

                string message;
                // The command reports success, and the review reaches the server's file.
                Assert.Equal(Result.Succeeded, host.Run("Rate", out message));
                string kept = File.ReadAllText(file);
                Assert.Contains("First Name: Ann", kept);
                Assert.Contains("Rate: 5/5", kept);
            }
        }

        [Fact]
        public void TheHostSavesTheModelItOpened()
        {
            var host = StartHost();
            string saved = Path.GetTempFileName();
            // SaveAs writes the document to a new file, which is then opened in a fresh
            // application to check what was kept.
            host.Document.SaveAs(saved);

            var reopened = new Autodesk.Revit.ApplicationServices.Application().OpenDocumentFile(saved);
            // 301: the floor plan the project opened in (the model names no view).
            Assert.Equal(new[] { 200, 201, 300, 301 }, reopened.Elements.Select(e => e.Id.IntegerValue));
            // Single throws if there is not exactly one wall instance.
            var wall = new FilteredElementCollector(reopened).OfCategory(BuiltInCategory.OST_Walls).WhereElementIsNotElementType().Single();
            Assert.Equal("W1", wall.get_Parameter(BuiltInParameter.ALL_MODEL_MARK).AsString());
            // The wall keeps its mark and its link to its type, id 200, across the save.
            Assert.Equal(200, wall.GetTypeId().IntegerValue);
            File.Delete(saved);
        }
    }
}
