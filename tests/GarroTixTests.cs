// Part 009 (the entity services pattern).
using System;
using System.IO;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using Xunit;

namespace Tests
{
    public class GarroTixTests
    {
        // Applied to the sample's transaction at the start, the validator's licence check refuses the pattern; behind it, in the
        // start's domain, the instance generated for the transaction names its work with and entity manager from the settings'
        // name templates, the build process names the objects by them, and the templates write the entity manager's rules and
        // conditions from its parameters. (The build's first step imports the pattern's resources, the layout objects the web
        // forms and events are laid out by among them, through the design system service of 018's package, not built yet: a
        // part that needs a layout reports that it has none.)
        [Fact]
        public void Build_NamesTheObjectsAndWritesTheEntityManagersRulesAndConditions()
        {
            string output = StartDomain.Run(null, "", typeof(EntityBuild), out _, "apply-pattern", "GarroTix", "Customer");
            Assert.Contains("GarroTix not applied to Customer", output);

            string workWith = output.Substring(output.IndexOf("== WWCustomer"));
            Assert.Contains("-- WebForm\nPatternApplicationException: Object instance/transaction/workWith", workWith);
            Assert.Contains("-- Rules\n\n", workWith);
            string manager = output.Substring(output.IndexOf("== EntityManagerCustomer"));
            Assert.Contains("-- Rules\nparm(in: &Mode, in: &CustomerId, in: &TabCode);", manager);
            Assert.Contains("-- Conditions\nCustomerId = &CustomerId;", manager);
            Assert.Contains("-- WebForm\nPatternApplicationException: Object instance/transaction/entityManager", manager);
        }

        // The instance validator reports what it finds wrong (errors in the output, the instance refused) and does not throw: an
        // instance whose entity manager takes the work with's name is refused with the duplicated name, at both elements.
        [Fact]
        public void Validator_ReportsABadInstance()
        {
            // A domain of the start's folder that is not named as the IDE's process: there the licence check does not run.
            AppDomain domain = AppDomain.CreateDomain("validation", null, new AppDomainSetup { ApplicationBase = StartDomain.HostDir });
            string output;
            try { output = ((Validation)domain.CreateInstanceFromAndUnwrap(StartDomain.CopyOfTests(), typeof(Validation).FullName)).Run(); }
            finally { AppDomain.Unload(domain); }
            Assert.Contains("valid: False\n", output);
            Assert.Contains("The object name 'WWCustomer' is used more than once in the instance. (instance/transaction/workWith, instance/transaction/entityManager)", output);
        }

        public class Validation : MarshalByRefObject
        {
            public string Run()
            {
                // The start registers the packages' object kinds and the patterns (on a copy of the sample, which it writes back).
                string kb = Path.Combine(Path.GetTempPath(), $"GarroTix_{Guid.NewGuid():N}.kb.xml");
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sample.kb.xml"), kb);
                AppDomain.CurrentDomain.ExecuteAssembly(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "genexus.exe"), new[] { kb });
                PatternInstance instance = Generated(out PatternDefinition pattern);
                instance.PatternPart.SelectSingleElement("//entityManager").Attributes.SetPropertyValue("name", "WWCustomer");
                var output = new Artech.Common.Diagnostics.OutputMessages();
                string text = "valid: " + pattern.Implementation.GetInstanceValidator().Validate(instance, output) + "\n";
                foreach (Artech.Common.Diagnostics.BaseMessage message in output)
                    text += message.Text + " (" + string.Join(", ", ((Artech.Common.Diagnostics.OutputError)message).Positions.OfType<PatternElementPosition>().Select(p => p.Element.InternalPath)) + ")\n";
                return text;
            }
        }

        /// <summary>In the start's domain: the sample opened afresh and the instance generated on its transaction.</summary>
        static PatternInstance Generated(out PatternDefinition pattern)
        {
            KnowledgeBase kb = Host.KnowledgeBaseFile.Open(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sample.kb.xml"));
            var trn = kb.DesignModel.Objects.GetByName("Customer").OfType<Transaction>().Single();
            pattern = PatternEngine.GetPatternDefinition("GarroTix");
            var instance = new PatternInstance(trn.Model, pattern.Id) { Name = "Customer_GarroTix", Parent = trn };
            new Artech.Packages.Patterns.Custom.DefaultInstanceGenerator().Generate(trn, instance);
            pattern.Implementation.GetInstanceGenerator().Generate(trn, instance);
            instance.Save();
            return instance;
        }

        /// <summary>Run in the start's domain after the start: the instance generated for the sample's transaction, its objects named by the build process and their parts written by the definition's templates.</summary>
        public static class EntityBuild
        {
            public static string Run()
            {
                PatternInstance instance = Generated(out PatternDefinition pattern);
                var text = new System.Text.StringBuilder();
                Artech.Packages.Patterns.Custom.IPatternBuildProcess build = pattern.Implementation.GetBuildProcess();
                foreach (InstanceObject instanceObject in PatternEngine.GetInstanceObjects(instance).Where(o => o.Object.Parts.Count > 0))
                {
                    build.BeforeGenerateObject(instance, instanceObject);
                    text.Append("== " + instanceObject.Name + "\n");
                    foreach (PatternObjectPart part in instanceObject.Object.Parts.Where(p => p.Name == "Rules" || p.Name == "Conditions" || p.Name == "WebForm"))
                    {
                        var template = (IPatternTemplate)Activator.CreateInstance(typeof(GarmeLin.GarroTix.K2BESPattern).Assembly.GetType(part.Generator));
                        text.Append("-- " + part.Name + "\n");
                        try { text.Append(template.Generate(instanceObject, part.Name) + "\n"); }
                        catch (PatternApplicationException e) { text.Append(e.GetType().Name + ": " + e.Message + "\n"); }
                    }
                }
                return text.ToString();
            }
        }
    }
}
