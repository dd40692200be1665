using MWInstallManager;
using Xunit;

namespace MWInstallManager.Tests
{
    public class ResourceTests
    {
        [Fact]
        public void KeyResolvesToEmbeddedTextAndFailedLookupGivesEmpty()
        {
            var resources = new MWInstallResourceManager();
            Assert.Equal("Checking the environment...", resources.GetString("IDS_CheckingEnvironment"));
            Assert.Null(resources.GetString("IDS_NoSuchKey"));
            Assert.Equal("", resources.GetString(null));
        }
    }
}
