/*
 * Checks that the rate form sends a review to the review web service, and that sending fails
 * without an error when no service listens. The tests run a local review server on a free port and
 * point the form's service setting at it. They then fill the form and press Send, while a timer
 * closes the dialog that sending opens and returns its title.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using FenveRex.RatingControl;
using ReviewService;
using Xunit;

namespace Tests.RatingControl
{
    [Collection("WinForms")]
    public class RateFormTests
    {
        // Points the setting Ac_Revit_RatingControl_RaldeRaReviewSender_WebServiceMail at url.
        static void PointServiceAt(string url)
        {
            // The settings class is reached by reflection from the form's assembly through its
            // Default instance, so later sends in the same process use the new address.
            var settings = (ApplicationSettingsBase)typeof(FormRate).Assembly
                .GetType("FenveRex.RatingControl.Properties.Settings").GetProperty("Default").GetValue(null);
            settings["Ac_Revit_RatingControl_RaldeRaReviewSender_WebServiceMail"] = url;
        }

        static int FreePort()
        {
            // Port 0 lets the system pick a free port, and the listener is stopped at once so the
            // review server can bind that port.
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        static T Find<T>(Form form, string name) where T : Control
        {
            // Searches nested controls too, and throws if no control has the name, because index 0
            // of an empty array is read.
            return (T)form.Controls.Find(name, true)[0];
        }

        // Presses the form's Send button; a timer closes the dialog that it opens (not a form left open before) (thank-you or
        // please-rate message) and records its text.
        static string Send(FormRate form)
        {
            string shown = null;
            // Forms already open are recorded first, so only a form opened by the click is closed.
            var open = new List<Form>(Application.OpenForms.Cast<Form>());
            var timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                foreach (Form f in Application.OpenForms)
                {
                    // The timer ticks while the click's modal dialog runs its message loop, which
                    // is why the dialog can be closed from here.
                    if (!open.Contains(f)) { shown = f.Text; timer.Stop(); f.Close(); break; }
                }
            };
            timer.Start();
            Find<Button>(form, "buttonSendReview").PerformClick();
            timer.Stop();
            // If no new form appeared, shown stays null and the caller's assertion fails on it.
            return shown;
        }

        [Fact]
        public void ReviewFromTheRateFormReachesTheService()
        {
            string file = Path.GetTempFileName();
            // Only a free file name is wanted; deleting the file lets the test tell from its
            // absence that nothing was sent.
            File.Delete(file);
            using (var server = new ReviewServer(FreePort(), file))
            using (var form = new FormRate())
            {
                server.Start();
                PointServiceAt(server.Url);
                form.Show();
                RatingControlTests.Pump();
                Find<TextBox>(form, "textBoxFirstName").Text = "Ann";
                Find<TextBox>(form, "textBoxEmail").Text = "ann@example.org";
                Find<TextBox>(form, "textBoxOpinion").Text = "Works well.";
                var star = Find<RantingControl>(form, "rantingControl");

                // Without a rating nothing is sent.
                Assert.Equal("Rate App", Send(form));
                Assert.False(File.Exists(file));

                // Moving to 100 on the control and clicking sets the rating that the service
                // records as 5/5.
                RatingControlTests.MoveTo(star, 100);
                RatingControlTests.Click(star);
                Assert.Equal("Thank You", Send(form));
                string kept = File.ReadAllText(file);
                Assert.Contains("First Name: Ann", kept);
                Assert.Contains("ann@example.org", kept);
                Assert.Contains("Rate: 5/5", kept);
                Assert.Contains("Works well.", kept);
                // A successful send also sets the form's result to OK.
                Assert.Equal(DialogResult.OK, form.DialogResult);
            }
        }

        [Fact]
        public void SendingToAnAbsentServiceFailsQuietly()
        {
            PointServiceAt("http://127.0.0.1:" + FreePort() + "/WebServiceMail.asmx");
            // Nothing listens on the port, so the test passes only if the call returns without
            // throwing.
            ReviewFromAppStore.SendReview("nobody listens");
        }
    }
}
