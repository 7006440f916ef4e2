using System;
using System.IO;
using System.Linq;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Xunit;

namespace Tests
{
    /// <summary>A test-only pattern: its instance names the object it is applied to; objects whose name starts with X are refused.</summary>
    public class TestPattern : PatternImplementation
    {
        public static bool Initialized;

        public override void Initialize() => Initialized = true;

        public override IDefaultInstanceGenerator GetInstanceGenerator() => new Generator();

        public override IPatternValidator GetInstanceValidator() => new Validator();

        public override IPatternVersionAdapter GetInstanceVersionAdapter() => new Adapter();

        // Version 2.0 calls the Action element's "caption" "text".
        class Adapter : PatternInstanceVersionAdapter
        {
            protected override bool ConvertBeforeRead(PatternBaseData data, XmlDocument document, Version fromVersion, Version toVersion)
            {
                foreach (XmlElement action in document.SelectNodes("//Action[@caption]"))
                {
                    action.SetAttribute("text", action.GetAttribute("caption"));
                    action.RemoveAttribute("caption");
                }
                return true;
            }
        }

        class Generator : DefaultInstanceGenerator
        {
            public override void Generate(KBObject baseObject, PatternInstance instance)
            {
                base.Generate(baseObject, instance);
                instance.PatternPart.RootElement.Attributes.SetPropertyValue("name", baseObject.Name);
            }
        }

        class Validator : PatternInstanceValidator
        {
            public override bool Validate(PatternInstance instance, OutputMessages output)
            {
                if (!instance.Parent.Name.StartsWith("X"))
                    return true;
                output.Add(new BaseMessage("refused", MessageLevel.Error));
                return false;
            }
        }
    }

    public class PatternTests
    {
        static PatternDefinition LoadTestPattern()
        {
            string dir = Path.Combine(Path.GetTempPath(), "PatternTests");
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "List.txt"), "// the list of {name}, for {parent}");
            File.WriteAllText(Path.Combine(dir, "Test.pattern.xml"),
                "<Pattern id='6e2a3c1d-0000-4000-8000-000000000001' name='TestPattern' version='2.0' implementation='Tests.TestPattern'>" +
                "<Instance><Element type='Entity' kind='list'/></Instance><Settings><Element type='Settings' theme='Blue'/></Settings>" +
                "<Objects><Object id='List' type='Procedure' name='{name}List'><Part name='Procedure' template='List.txt'/></Object></Objects></Pattern>");
            return PatternEngine.LoadPatterns(new[] { typeof(TestPattern).Assembly }, dir).Single();
        }

        [Fact]
        public void PatternRegistersAppliesAndDeletes()
        {
            PatternDefinition definition = LoadTestPattern();
            Assert.True(TestPattern.Initialized);
            Assert.Same(definition, PatternEngine.GetPatternDefinition(definition.Id));

            KBModel model = new KnowledgeBase("PatternKB", Path.GetTempPath()).DesignModel;
            KBObject customer = KBObject.Create(model, Artech.Genexus.Common.ObjClass.Transaction);
            customer.Name = "Customer";
            customer.Save();
            PatternInstance instance = PatternEngine.Apply(customer, definition, new OutputMessages());

            Assert.Same(instance, PatternInstance.Get(customer, definition.Id));
            Assert.Equal("list", instance.PatternPart.RootElement.Attributes.GetPropertyValue("kind"));
            Assert.Equal("Blue", PatternSettings.Get(model, definition.Id).RootElement.Attributes.GetPropertyValue("theme"));
            Assert.Same(PatternSettings.Get(model, definition.Id), PatternSettings.Get(model, definition.Id));
            Procedure list = model.Objects.GetByName("CustomerList").OfType<Procedure>().Single();
            Assert.Equal("// the list of Customer, for Customer", list.Parts.Get<ProcedurePart>().Source);

            PatternEngine.Delete(instance);
            Assert.Empty(model.Objects.GetByName("CustomerList"));
            Assert.Null(PatternInstance.Get(customer, definition.Id));
        }

        [Fact]
        public void ValidatorRefusesAndNothingIsSaved()
        {
            PatternDefinition definition = LoadTestPattern();
            KBModel model = new KnowledgeBase("PatternKB", Path.GetTempPath()).DesignModel;
            KBObject refused = KBObject.Create(model, Artech.Genexus.Common.ObjClass.Transaction);
            refused.Name = "XCustomer";
            refused.Save();
            var output = new OutputMessages();

            Assert.Null(PatternEngine.Apply(refused, definition, output));
            Assert.True(output.HasErrors);
            Assert.Empty(model.Objects.OfType<PatternInstance>());
            Assert.Empty(model.Objects.GetByName("XCustomerList"));
        }

        [Fact]
        public void InstanceTreeIsWrittenAndReadBack()
        {
            PatternDefinition definition = LoadTestPattern();
            KBModel model = new KnowledgeBase("PatternKB", Path.GetTempPath()).DesignModel;
            var instance = new PatternInstance(model, definition.Id) { Name = "Orders_TestPattern" };
            instance.PatternPart.RootElement = new PatternInstanceElement("Entity");
            instance.PatternPart.RootElement.Attributes.SetPropertyValue("name", "Orders");
            instance.PatternPart.RootElement.Children.AddNewElement("Action").Attributes.SetPropertyValue("caption", "Go");

            XmlElement written = KBObjectXml.Write(new XmlDocument(), instance);
            var read = new PatternInstance(new KnowledgeBase("PatternKB", Path.GetTempPath()).DesignModel);
            KBObjectXml.ReadInto(written, read);

            Assert.Same(definition, read.Definition);
            Assert.Equal("Go", read.PatternPart.SelectSingleElement("//Action").Attributes.GetPropertyValue("caption"));
            Assert.Same(read, read.PatternPart.SelectSingleElement("//Action").Instance);

            // Stored by version 1.0: the pattern's version adapter converts it as it is read.
            XmlElement part = (XmlElement)written.SelectSingleNode("Part");
            part.InnerText = part.InnerText.Replace("version=\"2.0\"", "version=\"1.0\"");
            var old = new PatternInstance(new KnowledgeBase("PatternKB", Path.GetTempPath()).DesignModel);
            KBObjectXml.ReadInto(written, old);
            Assert.Equal("Go", old.PatternPart.SelectSingleElement("//Action").Attributes.GetPropertyValue("text"));
            Assert.Null(old.PatternPart.SelectSingleElement("//Action").Attributes.GetPropertyValue("caption"));
        }
    }
}
