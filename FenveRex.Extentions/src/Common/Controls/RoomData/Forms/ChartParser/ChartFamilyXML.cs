using System.IO;
using System.Xml.Serialization;
using MyPoint = NordeMex.Utilities.Regression.RegressionPoint;

namespace FenveRex.Extentions.Common.Controls.RoomData.Forms.ChartParser
{
    /// <summary>
    /// How a chart was read: its image, the values and image positions (pixels) of its axes' ends
    /// and the two points of the a line. Kept as XML in a text parameter of the family's types.
    /// </summary>
    public class ChartFamilyXML
    {
        public string ImageFileName = "";
        public double XStart;
        public double XEnd;
        public double YStart;
        public double YEnd;
        public int XStartPixel;
        public int XEndPixel;
        public int YStartPixel;
        public int YEndPixel;
        public MyPoint ValueP0;
        public MyPoint ValueP1;

        public static string SerializeToString(ChartFamilyXML chartInformation)
        {
            using (var writer = new StringWriter())
            {
                new XmlSerializer(typeof(ChartFamilyXML)).Serialize(writer, chartInformation);
                return writer.ToString();
            }
        }
    }
}
