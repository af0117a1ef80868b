/*
 * Pins the values of shared constants and enums so that stored or compared values keep their
 * meaning. One test checks fixed values, one checks that no two names in the exit-code and
 * extract-result enums share a number, and one checks that every field-group name uses only the
 * six group bits.
 */
using NordeMex.Global;
using Xunit;

namespace Tests.Global
{
    public class GlobalConstantsTests
    {
        [Fact]
        public void ConstantsAndEnumsKeepTheirValues()
        {
            Assert.Equal(@"MultiConfigurations\SortingFilters", GlobalConstants.Folder_MultiConfigurationSortingFilters);
            Assert.Equal(9, (int)(ElementFieldGroups.Common | ElementFieldGroups.Host));
            Assert.Equal(44, (int)FormExitCodes.Ok);
            Assert.Equal(0, (int)ArrayDirection.Undefined);
            Assert.Equal(RevitProduct.Architecture, default(RevitProduct));
        }

        [Fact]
        public void ExitCodesAndExtractResultsNeverShareAValue()
        {
            foreach (var type in new[] { typeof(FormExitCodes), typeof(ElementsExtractResult) })
            {
                var names = System.Enum.GetNames(type);
                var values = new System.Collections.Generic.HashSet<int>();
                foreach (var name in names)
                    Assert.True(values.Add((int)System.Enum.Parse(type, name)), type.Name + "." + name);
            }
        }

        [Fact]
        public void EveryFieldGroupNameSetsOnlyTheGroupBitsElementInfoReads()
        {
            var groupBits = ElementFieldGroups.Common | ElementFieldGroups.Architectural | ElementFieldGroups.Mechanical
                | ElementFieldGroups.Host | ElementFieldGroups.BID | ElementFieldGroups.Assembly;
            foreach (ElementFieldGroups g in System.Enum.GetValues(typeof(ElementFieldGroups)))
                Assert.Equal(g, g & groupBits);
            Assert.Equal(ElementFieldGroups.Common, ElementFieldGroups.BasicInfo);
            Assert.Equal(ElementFieldGroups.BID, ElementFieldGroups.CostsInfo);
        }
    }
}
