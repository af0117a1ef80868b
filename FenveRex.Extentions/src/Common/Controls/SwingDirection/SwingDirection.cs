using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using FenveRex.Extentions.Common.Controls.SwingDirection.Config;
using FenveRex.Extentions.Common.Controls.SwingDirection.Controllers;
using FenveRex.Extentions.Common.Forms;
using NordeMex.ElementUtils;
using Tallenex.Mui;

namespace FenveRex.Extentions.Common.Controls.SwingDirection
{
    /// <summary>
    /// Writes each door's side into a text parameter: its swing side (SwingDirectionAnalizer.GetMark)
    /// or, with writeFlip, whether it is mirrored (GetFlip).
    /// </summary>
    public static class SwingDirection
    {
        /// <summary>
        /// Writes the marks into the parameter of the elements, or of every instance of the
        /// category when elements is null; elements then holds the instances written. markLeft and
        /// markRight are the texts of the left (not mirrored) and right (mirrored) side; when
        /// useGivenMarks is false the localized left and right captions are written. With
        /// isFormVisible the user sees each element with its mark first (the caption titles the
        /// form) and writes them with OK. True when a value was written.
        /// </summary>
        public static bool Write(Document document, Category category, string parameterName, ref List<Element> elements,
            string markLeft = null, string markRight = null, bool useGivenMarks = false, string caption = null,
            bool writeFlip = false, bool isFormVisible = true)
        {
            if (elements == null)
            {
                elements = CollectorUtils.GetElementsOfCategory(document, category);
            }
            var config = new SDConfig
            {
                MarkLeft = useGivenMarks ? markLeft : Localization.GetString("globalCaptionLeft", "L"),
                MarkRight = useGivenMarks ? markRight : Localization.GetString("globalCaptionRight", "R")
            };
            var marks = new Dictionary<Element, string>();
            foreach (FamilyInstance instance in elements.OfType<FamilyInstance>())
            {
                string mark = writeFlip ? SwingDirectionAnalizer.GetFlip(instance, config) : SwingDirectionAnalizer.GetMark(instance, config);
                if (mark != null)
                {
                    marks.Add(instance, mark);
                }
            }
            if (isFormVisible && !ConfirmMarks(marks, caption ?? parameterName))
            {
                return false;
            }
            bool written = false;
            foreach (KeyValuePair<Element, string> pair in marks)
            {
                written |= ParameterUtils.SetParameterValue(pair.Key, parameterName, pair.Value);
            }
            return written;
        }

        private static bool ConfirmMarks(Dictionary<Element, string> marks, string caption)
        {
            var table = new DataTable();
            table.Columns.Add("Id", typeof(int));
            table.Columns.Add("Name");
            table.Columns.Add("Mark");
            foreach (KeyValuePair<Element, string> pair in marks)
            {
                table.Rows.Add(pair.Key.Id.IntegerValue, pair.Key.Name, pair.Value);
            }
            using (var form = new FormShowData(table.DefaultView, caption, DataGridViewSelectionMode.FullRowSelect))
            {
                return form.ShowDialog() == DialogResult.OK;
            }
        }
    }
}
