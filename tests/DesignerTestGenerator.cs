// A test-only generator for 002's designer, declared with 002's own attributes as 006's nodes are.
// 002's GeneratorManagers loads entry points by assembly-qualified name only; the web panel one names
// the assembly Jalnora.SELDAZO.WebPanelBuilderGen (006), which the tests do not reference, so it is resolved here to this
// assembly; 006 itself is tested through the start (WebPanelDesignerTests).
using System;
using System.Collections.Generic;
using System.Reflection;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using DesignerPackage = Jalnora.SELDAZO.ObjectDesigner.Package;

namespace Jalnora.SELDAZO.WebPanelBuilderGen
{
    public class WebPanelDesignerEntryPoint : BaseGeneratorEntryPoint
    {
        // The id of the web panel designer it stands for, so the licence gate applies to it as to the real one.
        public static readonly Guid TestId = LanviRa.Utils.Constants.WebPanelDesignerGeneratorGUID;
        public override Guid Id => TestId;
        public override IMetadataTypesInfo GetMetadataTypes() => new TestMetadata();
        public override ObjectDesignerGeneratorType GeneratorType => ObjectDesignerGeneratorType.ObjectGenerator;
        public override string GeneratorLogo => "TestLogo";
        public override string GeneratorRulesSlotName => "PELRETEC";
        public override Guid GetGeneratedObjectGuid() => ObjClass.WebPanel;
        public override Guid LayoutObjectsClass => ObjClass.WebPanel;
        public override string GeneratorDescription => "Test Designer";
        public override string GeneratorName => "TestDesigner";
        public override void UpdatePanelRelatedToLayout(KBObject o) { }
        public override Version GetInstanceVersion() => new Version(1, 0);

        class TestMetadata : IMetadataTypesInfo
        {
            public Type GetRootNode() => typeof(TestFormNode);
            public Type GetSettingsNode() => null;
        }

        /// <summary>The designer part of a new web panel of the model: it comes with the object, as the package adds it to the type.</summary>
        public static FormDesignerPart NewPanelPart(KBModel model) => KBObject.Create(model, ObjClass.WebPanel).Parts.Get<FormDesignerPart>();

        /// <summary>The part with this generator set, its tree built with the required children.</summary>
        public static FormDesignerPart Designed(FormDesignerPart part)
        {
            part.SetGeneratorManager(part.GeneratorManagers.GetGeneratorManager(TestId));
            return part;
        }

        /// <summary>Creates 002's package as the start does, with this assembly standing for the generator's.</summary>
        public static DesignerPackage CreatePackage()
        {
            ResolveEventHandler resolve = (s, e) => new AssemblyName(e.Name).Name == "Jalnora.SELDAZO.WebPanelBuilderGen" ? typeof(TestFormNode).Assembly : null;
            AppDomain.CurrentDomain.AssemblyResolve += resolve;
            try { return Tests.Start.CreatePackage<DesignerPackage>(); }
            finally { AppDomain.CurrentDomain.AssemblyResolve -= resolve; }
        }
    }

    [NodeDefinition("TestForm", false, "Actions")]
    [ChildDefinition(typeof(TestHeaderNode), false, false)]
    [ChildDefinition(typeof(TestItemNode), true, true)]
    public class TestFormNode : BaseDesignerRootNode
    {
        public TestFormNode(FormDesignerPart part) : base(part) { }
    }

    [NodeDefinition("Header", true, "Attribute")]
    public class TestHeaderNode : BaseDesignerNode, IGetRowsCells
    {
        public TestHeaderNode(BaseDesignerNode parent, FormDesignerPart part) : base(parent, part) { }

        [NodePropertyDefinition]
        public string Title { get => GetPropertyValue<string>("Title"); set => SetPropertyValue("Title", value); }

        [NodePropertyDefinition]
        public ResponsiveSizes Sizes { get => GetPropertyValue<ResponsiveSizes>("Sizes"); set => SetPropertyValue("Sizes", value); }

        public string[][] GetRowsCells() => new[] { new[] { Title } };
    }

    [NodeDefinition("Item", true, "Action")]
    [ChildDefinition(typeof(TestItemNode), true, true)]
    [ChildDefinition(typeof(TestGroupNode), true, true)]
    public class TestItemNode : BaseDesignerNode, IGenerateObject
    {
        public TestItemNode(BaseDesignerNode parent, FormDesignerPart part) : base(parent, part) { }

        // An item generates one object, known by its generator's Id; only the Id is read before generation.
        public const string ReportGeneratorId = "Report";
        public IEnumerable<IObjectGenerator> GetObjectGenerators() { yield return new ReportGenerator(); }

        class ReportGenerator : IObjectGenerator
        {
            public string Id => ReportGeneratorId;
            public bool ShouldGenerateObject() => throw new NotSupportedException();
            public string GetObjectName() => throw new NotSupportedException();
            public Guid GetObjectClass() => throw new NotSupportedException();
            public IEnumerable<LanviRa.Utils.VariableDefinition> GetVariables() => throw new NotSupportedException();
            public string GetRules() => throw new NotSupportedException();
            public string GetSource() => throw new NotSupportedException();
            public string GetWebForm() => throw new NotSupportedException();
            public void SetProperties(KBObject generatedObject) => throw new NotSupportedException();
        }

        [NodePropertyDefinition]
        public ResponsiveSizes Sizes { get => GetPropertyValue<ResponsiveSizes>("Sizes"); set => SetPropertyValue("Sizes", value); }
    }

    [NodeDefinition("Group", true, "Actions")]
    [ChildDefinition(typeof(TestHeaderNode), false, false)]
    public class TestGroupNode : BaseDesignerNode
    {
        public TestGroupNode(BaseDesignerNode parent, FormDesignerPart part) : base(parent, part) { }
    }
}
