using LanviRa.Resources;
using Xunit;

namespace Tests
{
    public class ResourcesTests
    {
        [Fact]
        public void MessagesReadTheirTextFromTheEmbeddedResources()
        {
            Assert.Equal("The activity '{0}' has confirm to an event, but the event is empty, so the confirm will not be addressed.", Messages.ActionHasConfirmButNoCodeAssociatedWithIt);
        }

        [Fact]
        public void IconsAndImagesLoadFromTheEmbeddedResources()
        {
            Assert.NotNull(LanviRa.Resources.UI.Icons.Action);
            Assert.NotNull(LanviRa.Resources.UI.Images.Grid);
        }
    }
}
