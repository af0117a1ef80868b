using Autodesk.Revit.DB;
using FenveRex.Extentions.Common.StorageClasses;
using FenveRex.Extentions.IFC;
using Tests.Extentions.Common;
using Xunit;

namespace Tests.Extentions.Openings
{
    [Collection("WinForms")]
    public class IfcRulesTests
    {
        // The imported duct of ifc.xml is 1.3 x 0.8 ft; its insulation (per side) comes off both
        // sides before the sizes are rounded to 10 mm, unless that would leave nothing of a side.
        [Theory]
        [InlineData(0.05, 370, 210)]
        [InlineData(1.0, 400, 240)]
        public void InsulationComesOffBothSidesUnlessItWouldLeaveNothing(double insulation, double heightMm, double widthMm)
        {
            Document doc = AddinHost.Start("ifc.xml").Document;
            try
            {
                ConstantsIfc.InitDefault(doc);
                ConstantsIfc.ParameterSet.GetRuleParameter(ConstantsIfc.DuctInsulationThicknessRectangular_ParameterName).ValueDouble = insulation;

                InsertElementData data = IfcGeometry.GetInsertElementData(doc.GetElement(new ElementId(3001)), BuiltInCategory.OST_DuctCurves, true);

                Assert.Equal(Shape.Rectangular, data.Shape);
                Assert.Equal(heightMm / 304.8, data.Dimention0, 6);
                Assert.Equal(widthMm / 304.8, data.Dimention1, 6);
            }
            finally
            {
                ConstantsIfc.ParameterSet = null;
            }
        }
    }
}
