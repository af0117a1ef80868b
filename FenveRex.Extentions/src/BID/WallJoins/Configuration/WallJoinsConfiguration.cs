using AcMND = FenveRex.Extentions.BID.WallJoins.Enums;
using FenveRex.Extentions.Common.Controls;
using FenveRex.Extentions.Common.Controls.Modify2.Controllers.ModifyModlessFormControls;
using FenveRex.Extentions.Utilities;
using System;
using System.Data;
using System.Text;
using System.Windows.Forms;
using System.Xml.Serialization;
using AcStrings = Tallenex.Mui.Localization;

namespace FenveRex.Extentions.BID.WallJoins.Configuration
{
    /// <summary>
    /// Configuration of wall joins.
    /// </summary>
    public class WallJoinsConfiguration
    {
        /// <summary>
        /// XML file that contains wall joins configuration data.
        /// </summary>
        private const string XmlFileName = "WallJoinsConfiguration.xml";


        /// <summary>
        /// Gets or sets the shortening type.
        /// </summary>
        public AcMND.WallShorteningType ShorteringType { get; set; }

        /// <summary>
        /// Gets or sets the gap distance for wall joins.
        /// </summary>
        public double GapDistanceInFeet { get; set; }


        public WallJoinsConfiguration()
        {
            ShorteringType = AcMND.WallShorteningType.AtBothEnds;
            GapDistanceInFeet = 0.0;
        }

        /// <summary>
        /// Deserialize and gets configuration.
        /// </summary>
        public static WallJoinsConfiguration GetConfiguration()
        {
            // The result is never null. A missing or unreadable file yields defaults of both ends
            // and a zero gap.
            WallJoinsConfiguration config = ApplicationData.DeserializeXml(typeof(WallJoinsConfiguration), XmlFileName, true) as WallJoinsConfiguration;

            if (config == null)
                config = new WallJoinsConfiguration();

            return config;
        }

        /// <summary>
        /// Shows form to save <see cref="XmlFileName"/> with <see cref="WallJoinsConfiguration"/>.
        /// </summary>
        /// <param name="formCaption"></param>
        public static void ShowConfigurationForm(Autodesk.Revit.UI.UIApplication uiApp, string formCaption = "")
        {
            if (string.IsNullOrWhiteSpace(formCaption))
                formCaption = AcStrings.GetString("menuItemWallJoinsConfiguration");


            FormGetValueComboBox fgv = new FormGetValueComboBox(formCaption, typeof(double));

            fgv.comboBoxValues.DataSource = GetShorteningTypesDt().DefaultView;
            fgv.comboBoxValues.DisplayMember = "Name";
            fgv.comboBoxValues.ValueMember = "ShorteningType";

            fgv.Width = 300;
            fgv.FormBorderStyle = FormBorderStyle.FixedSingle;
            fgv.labelValue.Text = AcStrings.GetString("globalCaptionGapDistance") + ":";
            fgv.labelValueSelectComboBox.Text = "";


            // The raw file is read here rather than through GetConfiguration, so the dialog can
            // tell a missing file apart and prefill explicit defaults.
            var savedConfiguration = ApplicationData.DeserializeXml(typeof(WallJoinsConfiguration), XmlFileName, true) as WallJoinsConfiguration;

            var fo = uiApp.ActiveUIDocument.Document.GetUnits().GetFormatOptions(Autodesk.Revit.DB.UnitType.UT_Length);

            if (savedConfiguration != null)
            {
                // The gap is stored in feet and shown in the document's display length unit,
                // rounded to 3 decimals.
                fgv.tbValue.Text = Math.Round(UnitUtilities.MyUnit.CovertFromAPI(fo.DisplayUnits, savedConfiguration.GapDistanceInFeet), 3).ToString();
                fgv.comboBoxValues.SelectedValue = savedConfiguration.ShorteringType;
            }
            else
            {
                fgv.tbValue.Text = "0";
                fgv.comboBoxValues.SelectedValue = AcMND.WallShorteningType.AtBothEnds;
            }

            if (fgv.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                AcMND.WallShorteningType shorteningType = (AcMND.WallShorteningType)fgv.comboBoxValues.SelectedValue;

                double gapValue = 0;
                // Unparsable input leaves gapValue at 0, so a zero gap is saved.
                double.TryParse(fgv.ReturnValue, out gapValue);

                WallJoinsConfiguration configurationFile = new WallJoinsConfiguration();
                configurationFile.ShorteringType = shorteningType;
                // The value is converted back to feet before saving, so the file never depends on
                // the display unit.
                configurationFile.GapDistanceInFeet = UnitUtilities.MyUnit.CovertToAPI(gapValue, fo.DisplayUnits);

                ApplicationData.SerializeXml(configurationFile, XmlFileName);
            }
        }


        /// <summary>
        /// The ValueMember column holds the enum itself, so SelectedValue can be cast straight back
        /// to WallShorteningType and set to one. It is an object column: Mono's DataTable keeps the
        /// values of an enum-typed column as numbers, which a WallShorteningType never equals.
        /// </summary>
        private static DataTable GetShorteningTypesDt()
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("ShorteningType", typeof(object));
            dt.Columns.Add("Name", typeof(string));

            dt.Rows.Add(AcMND.WallShorteningType.AtStartPoint, AcStrings.GetString("globalCaptionStartPoint"));
            dt.Rows.Add(AcMND.WallShorteningType.AtEndPoint, AcStrings.GetString("globalCaptionEndPoint"));
            dt.Rows.Add(AcMND.WallShorteningType.AtBothEnds, AcStrings.GetString("globalCaptionBothEnds"));

            return dt;
        }
    }
}
