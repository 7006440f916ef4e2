using System;
using System.Linq;
using Jalnora.SELDAZO.SDPanelBuilderGen;
using Xunit;
using DesignerPackage = Jalnora.SELDAZO.ObjectDesigner.Package;

namespace Tests
{
    public class ObjectDesignerTests
    {
        // Created as the start creates a package; the web panel generator part (006) is not built, so its entry points
        // are logged and skipped, the SD panel ones (014) load, and asking for an unknown Id is refused.
        [Fact]
        public void GeneratorManagersSkipTheEntryPointsWhoseAssemblyIsAbsent()
        {
            DesignerPackage package = Start.CreatePackage<DesignerPackage>();

            Assert.Equal(new[] { SDPanelDesignerEntryPoint._Id, SDPanelDesignerDynamicLayoutEntryPoint._Id }.OrderBy(id => id),
                package.GetIGeneratorsManagers().GetGenerators().Select(g => g.Id).OrderBy(id => id));
            Assert.ThrowsAny<ApplicationException>(() => package.GetIGeneratorsManagers().GetGeneratorManager(Guid.NewGuid()));
        }
    }
}
