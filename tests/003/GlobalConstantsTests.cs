using NordeMex.Global;
using Xunit;

namespace Tests.Part003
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
    }
}
