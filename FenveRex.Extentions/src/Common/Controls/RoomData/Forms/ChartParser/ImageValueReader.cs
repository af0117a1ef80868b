/*
 * A form built in code reads values off a log-log chart image and turns them into parameters and
 * formulas for the types of a family document. The constructor creates one ChartFamilyType per
 * FamilyType and wires two controls into the shared chartFamily state: the combo sets what the
 * next click means, and the list sets which type it applies to. PickAt first stores the pixel
 * positions of the four axis ends in chartFamily.chartInformation. Later clicks are converted to
 * chart values through ValueAt, using that calibration and the axis values typed in the text
 * boxes. ButtonCalculate_Click checks that the picks are complete, then calls chartFamily's
 * calculate, write and save steps in order.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Autodesk.Revit.DB;
using Tallenex.Mui;
using Form = System.Windows.Forms.Form;
using MyPoint = NordeMex.Utilities.Regression.RegressionPoint;

namespace FenveRex.Extentions.Common.Controls.RoomData.Forms.ChartParser
{
    /// <summary>
    /// Reads a pressure-drop chart (log-log: air flow against pressure drop) from its image for the
    /// types of a family document: the user gives the values at the axes' ends and clicks where they
    /// are, then the two points of one type's line (its slope is a) and each type's own point (its
    /// b). Calculate writes a, b, the b formula over the duct width and the pressure drop formula to
    /// every type (ChartFamily).
    /// </summary>
    public class ImageValueReader : Form
    {
        /// <summary>
        /// What the next click on the image gives.
        /// </summary>
        public enum Coordinates
        {
            /// <summary>
            /// The first four members record pixel positions only. PickAt's test "&gt;= ValueP0"
            /// treats every member from ValueP0 onward as a value pick, so the member order
            /// matters.
            /// </summary>
            XStart,
            XEnd,
            YStart,
            YEnd,
            ValueP0,
            ValueP1,
            TypePoint
        }

        /// <summary>
        /// The family document: it supplies the types in the constructor and receives the results
        /// in ButtonCalculate_Click.
        /// </summary>
        private readonly Document _document;
        /// <summary>
        /// chartFamily holds all of the form's working state: the active pick, the active type,
        /// each type's points and the axis calibration.
        /// </summary>
        public ChartFamily chartFamily = new ChartFamily();

        public PictureBox pictureBox;
        public TextBox textBoxXStart, textBoxXEnd, textBoxYStart, textBoxYEnd;
        public ComboBox comboBoxPick;
        public ListBox listBoxTypes;
        public Button buttonOpenImage, buttonCalculate, buttonClose;
        public Label labelResult;

        public ImageValueReader(Document document)
        {
            _document = document;
            Text = Localization.GetString("ChartReader_FormCaption", "Chart to family formulas");
            // In Normal size mode the image is drawn unscaled from the top-left corner, so a
            // click's location equals the image pixel that both the calibration and the value
            // picks refer to.
            pictureBox = new PictureBox { Location = new System.Drawing.Point(12, 12), Size = new Size(500, 400), BorderStyle = BorderStyle.FixedSingle, SizeMode = PictureBoxSizeMode.Normal };
            textBoxXStart = new TextBox { Location = new System.Drawing.Point(600, 12), Width = 80 };
            textBoxXEnd = new TextBox { Location = new System.Drawing.Point(600, 40), Width = 80 };
            textBoxYStart = new TextBox { Location = new System.Drawing.Point(600, 68), Width = 80 };
            textBoxYEnd = new TextBox { Location = new System.Drawing.Point(600, 96), Width = 80 };
            comboBoxPick = new ComboBox { Location = new System.Drawing.Point(600, 130), Width = 120, DropDownStyle = ComboBoxStyle.DropDownList };
            // The items are the boxed enum values, which is why SelectedItem can be cast straight
            // back to Coordinates.
            comboBoxPick.Items.AddRange(Enum.GetValues(typeof(Coordinates)).Cast<object>().ToArray());
            listBoxTypes = new ListBox { Location = new System.Drawing.Point(530, 160), Size = new Size(190, 150) };
            buttonOpenImage = new Button { Location = new System.Drawing.Point(530, 320), Width = 190, Text = Localization.GetString("ChartReader_OpenImage", "Open chart image") };
            buttonCalculate = new Button { Location = new System.Drawing.Point(530, 350), Width = 190, Text = Localization.GetString("ChartReader_Calculate", "Write formulas") };
            // DialogResult.Cancel on this button closes a modal form; as CancelButton it also
            // answers the Esc key.
            buttonClose = new Button { Location = new System.Drawing.Point(530, 380), Width = 190, Text = Localization.GetString("globalCaptionClose", "Close"), DialogResult = DialogResult.Cancel };
            labelResult = new Label { Location = new System.Drawing.Point(12, 420), Size = new Size(700, 40) };
            Controls.AddRange(new Control[]
            {
                pictureBox, NewLabel("X start", 12), textBoxXStart, NewLabel("X end", 40), textBoxXEnd, NewLabel("Y start", 68), textBoxYStart,
                NewLabel("Y end", 96), textBoxYEnd, comboBoxPick, listBoxTypes, buttonOpenImage, buttonCalculate, buttonClose, labelResult
            });
            CancelButton = buttonClose;
            ClientSize = new Size(730, 470);
            StartPosition = FormStartPosition.CenterScreen;

            foreach (FamilyType familyType in document.FamilyManager.Types)
            {
                // The list box items are added in the same order, so a list index maps directly to
                // chartFamilyTypes.
                chartFamily.chartFamilyTypes.Add(new ChartFamilyType(document, this) { familyType = familyType, name = familyType.Name });
                listBoxTypes.Items.Add(familyType.Name);
            }
            // These handlers write straight into chartFamily, and PickAt reads the values from
            // there.
            comboBoxPick.SelectedIndexChanged += (s, e) => chartFamily.activePickOption = (Coordinates)comboBoxPick.SelectedItem;
            listBoxTypes.SelectedIndexChanged += (s, e) => chartFamily.activeFamilyType = chartFamily.chartFamilyTypes[listBoxTypes.SelectedIndex];
            pictureBox.MouseClick += (s, e) => PickAt(e.Location);
            buttonOpenImage.Click += ButtonOpenImage_Click;
            buttonCalculate.Click += ButtonCalculate_Click;
            // Setting the selections after subscribing fires the handlers, so a click starts as
            // XStart and the first type is active from the outset.
            comboBoxPick.SelectedIndex = 0;
            // A family without types leaves the list empty, and no type gets selected here.
            if (listBoxTypes.Items.Count > 0)
            {
                listBoxTypes.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// A click on the image at the pixel: an axis end's position, or a point of the selected type.
        /// </summary>
        public void PickAt(System.Drawing.Point pixel)
        {
            ChartFamilyXML chart = chartFamily.chartInformation;
            // Axis-end picks need no typed values. Value picks parse the text boxes first, and a
            // non-number ends the click without storing anything.
            if (chartFamily.activePickOption >= Coordinates.ValueP0 && !ReadAxes())
                return;
            switch (chartFamily.activePickOption)
            {
                case Coordinates.XStart:
                    chart.XStartPixel = pixel.X;
                    break;
                case Coordinates.XEnd:
                    chart.XEndPixel = pixel.X;
                    break;
                case Coordinates.YStart:
                    chart.YStartPixel = pixel.Y;
                    break;
                case Coordinates.YEnd:
                    chart.YEndPixel = pixel.Y;
                    break;
                case Coordinates.ValueP0:
                    // The first line point is stored on both the active type and the chart
                    // information.
                    chartFamily.activeFamilyType.ValueP0 = chart.ValueP0 = ValueAt(pixel);
                    break;
                case Coordinates.ValueP1:
                    chartFamily.activeFamilyType.ValueP1 = chart.ValueP1 = ValueAt(pixel);
                    break;
                case Coordinates.TypePoint:
                    // A type's own point is stored only on that type.
                    chartFamily.activeFamilyType.TypePointForB = ValueAt(pixel);
                    break;
            }
        }

        /// <summary>
        /// The chart's value at the pixel; both axes are logarithmic.
        /// </summary>
        private MyPoint ValueAt(System.Drawing.Point pixel)
        {
            ChartFamilyXML chart = chartFamily.chartInformation;
            // X maps between the X axis ends and Y between the Y axis ends. Y pixels grow
            // downward, but the linear share still works for either direction.
            return new MyPoint(LogValue(pixel.X, chart.XStartPixel, chart.XEndPixel, chart.XStart, chart.XEnd),
                LogValue(pixel.Y, chart.YStartPixel, chart.YEndPixel, chart.YStart, chart.YEnd));
        }

        private static double LogValue(int pixel, int startPixel, int endPixel, double start, double end)
        {
            // share is 0 at the start pixel and 1 at the end pixel, and values beyond that range
            // extrapolate. Because the division is done in double, equal start and end pixels give
            // an infinite share or NaN rather than an exception.
            double share = (double)(pixel - startPixel) / (endPixel - startPixel);
            // The interpolation is done in log space. For example, start 10, end 1000 and share
            // 0.5 give 10^(1 + 0.5·2) = 100. A start or end of zero or less makes the logarithm
            // non-finite.
            return Math.Pow(10, Math.Log10(start) + share * (Math.Log10(end) - Math.Log10(start)));
        }

        /// <summary>
        /// The values typed at the axes' ends; false, and the user told, while one is not a number.
        /// </summary>
        private bool ReadAxes()
        {
            // The raw texts are kept on chartFamily even when they fail to parse.
            chartFamily.tbXStart = textBoxXStart.Text;
            chartFamily.tbXEnd = textBoxXEnd.Text;
            chartFamily.tbYStart = textBoxYStart.Text;
            chartFamily.tbYEnd = textBoxYEnd.Text;
            ChartFamilyXML chart = chartFamily.chartInformation;
            double xStart, xEnd, yStart, yEnd;
            // Parsing uses the invariant culture, so "." is the decimal point and "," a group
            // separator; "1,000" reads as 1000.
            NumberStyles number = NumberStyles.Float | NumberStyles.AllowThousands;
            // The checks stop at the first failure, and the chart's axis values change only when
            // all four parse.
            if (!double.TryParse(textBoxXStart.Text, number, CultureInfo.InvariantCulture, out xStart) || !double.TryParse(textBoxXEnd.Text, number, CultureInfo.InvariantCulture, out xEnd)
                || !double.TryParse(textBoxYStart.Text, number, CultureInfo.InvariantCulture, out yStart) || !double.TryParse(textBoxYEnd.Text, number, CultureInfo.InvariantCulture, out yEnd))
            {
                labelResult.Text = Localization.GetString("ChartReader_TypeAxes", "Type the values at the axes' ends first.");
                return false;
            }
            chart.XStart = xStart;
            chart.XEnd = xEnd;
            chart.YStart = yStart;
            chart.YEnd = yEnd;
            return true;
        }

        private void ButtonOpenImage_Click(object sender, EventArgs e)
        {
            using (var dialog = new OpenFileDialog { Filter = "Images|*.png;*.jpg;*.jpeg;*.bmp;*.gif" })
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    pictureBox.Image = Image.FromFile(dialog.FileName);
                    // The image's path is kept with the chart information.
                    chartFamily.chartInformation.ImageFileName = dialog.FileName;
                }
            }
        }

        /// <summary>
        /// Needs both points of a type's line (that type gives a) and a point of every type.
        /// </summary>
        private void ButtonCalculate_Click(object sender, EventArgs e)
        {
            // The first type that has both line points serves as the line type; any other type's
            // line points are not used here.
            ChartFamilyType lineType = chartFamily.chartFamilyTypes.FirstOrDefault(t => t.IsAAndBCalculated);
            if (lineType == null || chartFamily.chartFamilyTypes.Any(t => !t.isSettypePointForB))
            {
                labelResult.Text = Localization.GetString("ChartReader_PickPoints", "Pick both points of the line and a point of every type first.");
                return;
            }
            // CalculateABParameters runs with lineType as the active type, whichever type the list
            // currently shows.
            chartFamily.activeFamilyType = lineType;
            // The order is: calculate a and b, write a to every type, then the b formulas, then
            // save the chart parameters.
            chartFamily.CalculateABParameters();
            chartFamily.WriteAParameterToAllTypes(_document);
            chartFamily.CalculateBParameterFormulaForAllTypes(_document);
            chartFamily.SaveChartParameters(_document);
            // a is shown to four decimals, for example 1.87654 as 1.8765.
            labelResult.Text = "a = " + Math.Round(chartFamily.A, 4) + "; b = " + chartFamily.BFormula + "\n" + chartFamily.PFormula;
            // Setting DialogResult closes a modal form with OK.
            DialogResult = DialogResult.OK;
        }

        private static Label NewLabel(string text, int y)
        {
            // The labels sit at x 530, left of the text boxes at 600; the +3 offset lines their
            // text up with the box beside them.
            return new Label { Text = text, Location = new System.Drawing.Point(530, y + 3), AutoSize = true };
        }
    }
}
