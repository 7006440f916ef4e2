using System;
using Xunit;
using DesignerPackage = Jalnora.SELDAZO.ObjectDesigner.Package;

namespace Tests
{
    public class ObjectDesignerTests
    {
        // Created as the start creates a package; the generator parts (006, 014) are not built, so each entry point
        // the managers name is logged and skipped, and asking for one by its Id is refused.
        [Fact]
        public void GeneratorManagersSkipTheEntryPointsWhoseAssemblyIsAbsent()
        {
            DesignerPackage package = Start.CreatePackage<DesignerPackage>();

            Assert.Empty(package.GetIGeneratorsManagers().GetGenerators());
            Assert.ThrowsAny<ApplicationException>(() => package.GetIGeneratorsManagers().GetGeneratorManager(Guid.NewGuid()));
        }
    }
}
