using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.UI;
using Example;
using FenveRex.Extentions.ElementsFilter;
using Xunit;

namespace Tests.Part007.Browse
{
    [Collection("WinForms")]
    public class ElementsFilterTests
    {
        static readonly string Folder = AppDomain.CurrentDomain.BaseDirectory;

        internal static Host StartHost()
        {
            var host = new Host(Path.Combine(Folder, "data", "browse007.xml"));
            host.LoadAddIns(Path.Combine(Folder, "FenveRex.Extentions.addin"));
            return host;
        }

        // Runs the command of the button; user acts once on the first visible form of type T.
        internal static Result RunWithForm<T>(Host host, string button, Action<T> user) where T : Form
        {
            using (var timer = new Timer { Interval = 100 })
            {
                timer.Tick += (s, e) =>
                {
                    var form = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible);
                    if (form == null) return;
                    timer.Stop();
                    user(form);
                    if (form.Visible) form.Close();
                };
                timer.Start();
                string message;
                return host.Run(button, out message);
            }
        }

        // A control of a form by its field (internal to the add-in; names repeat in its user controls).
        internal static T Field<T>(object form, string name)
        {
            return (T)form.GetType().GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance).GetValue(form);
        }

        // The user checks a node's box: AfterCheck tells of a mouse action.
        internal static void Check(TreeView tree, TreeNode node)
        {
            node.Checked = true;
            typeof(TreeView).GetMethod("OnAfterCheck", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .Invoke(tree, new object[] { new TreeViewEventArgs(node, TreeViewAction.ByMouse) });
        }

        [Fact]
        public void OkSelectsTheElementsOfTheCheckedCategory()
        {
            var host = StartHost();
            string[] categories = null;
            Result result = RunWithForm<FormElementFiltering>(host, "ElementsFilter", form =>
            {
                var tree = Field<TreeView>(form, "treeViewFilter");
                var byCategory = tree.Nodes[0].Nodes.Cast<TreeNode>();
                categories = byCategory.Select(n => n.Text).ToArray();
                Field<Button>(form, "buttonCheckNone").PerformClick();
                Check(tree, byCategory.Single(n => n.Text == "Doors"));
                Field<Button>(form, "buttonOK").PerformClick();
            });

            Assert.Equal(Result.Succeeded, result);
            Assert.Contains("Doors", categories);
            Assert.Contains("Walls", categories);
            var selected = host.UIApplication.ActiveUIDocument.Selection.GetElementIds().Select(id => id.IntegerValue).OrderBy(i => i);
            Assert.Equal(new[] { 300, 301 }, selected);
        }
    }
}
