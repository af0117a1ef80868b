using NordeMex.Utilities;
using Xunit;

namespace Tests.Part011
{
    public class ImageUtilsTests
    {
        [Fact]
        public void MissingFileGivesBlankPlaceholder()
        {
            var img = ImageUtils.GetImage("/nonexistent/none.png");
            Assert.Equal(128, img.Width);
        }
    }
}
