// Part 011 (the prompt pattern), as the start registers it.
using System;
using System.IO;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Packages;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using Xunit;

namespace Tests
{
    public class RaltaVioTests
    {
        // Applied to the sample's transaction at the start, the validator's licence check refuses the pattern; behind it, in the
        // start's domain, the pattern's instance generator writes the default prompt of the transaction: its key as the in/out
        // parameter, its attributes in the grid (the description attribute returns the row), an order on the key and one on
        // the description.
        [Fact]
        public void Apply_GeneratesThePromptOfTheTransaction()
        {
            string output = StartDomain.Run(null, "", typeof(PromptGeneration), out _, "apply-pattern", "RaltaVio", "Customer");
            Assert.Contains("RaltaVio not applied to Customer", output);

            string prompt = output.Substring(output.IndexOf("exit code"));
            Assert.Contains("transaction Customer", prompt);
            Assert.Contains("parameters/parameter CustomerId", prompt);
            Assert.Contains("attributes/attribute CustomerId visible=True returnOnClick=False", prompt);
            Assert.Contains("attributes/attribute CustomerName visible=True returnOnClick=True", prompt);
            Assert.Contains("orders/simpleOrder CustomerId", prompt);
            Assert.Contains("orders/simpleOrder CustomerName", prompt);
        }

        // In the start's domain: the sample opened afresh and the prompt instance generated on its transaction.
        static PatternInstance Generated()
        {
            KnowledgeBase kb = Host.KnowledgeBaseFile.Open(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sample.kb.xml"));
            AbstractPackage.RaiseAfterOpenKB(kb);
            KBObject customer = kb.DesignModel.Objects.GetByName("Customer").First();
            PatternDefinition pattern = PatternEngine.GetPatternDefinition("RaltaVio");
            var instance = new PatternInstance(kb.DesignModel) { Name = "Customer_RaltaVio", Parent = customer };
            instance.PatternPart.Definition = pattern;
            new Artech.Packages.Patterns.Custom.DefaultInstanceGenerator().Generate(customer, instance);
            pattern.Implementation.GetInstanceGenerator().Generate(customer, instance);
            return instance;
        }

        // Behind the licence check, in the start's domain (where 018's package has set the design system configuration service
        // that the build's first step reads), the prompt of the sample's transaction is built as the IDE builds it, its layout
        // the one the settings name (the sample's PromptLayoutFlat): the prompt web panel gets its parameter rule, its form the
        // layout with the grid and a column per grid attribute in the grid's place (the description returns the row), the
        // grid's events (its attribute columns, not aggregated, load without aggregation code) and the variables they use,
        // named without "&" (GarroTixTests.Builds_DeclareWhatTheirCodeUses checks its code is whole).
        [Fact]
        public void Build_WritesThePromptWebPanel()
        {
            string output = StartDomain.Run(null, "", typeof(PromptBuild), out _, "apply-pattern", "RaltaVio", "Customer");
            string prompt = output.Substring(output.IndexOf("exit code"));
            Assert.Contains("== PromptCustomer", prompt);
            Assert.Contains("rules: parm(Out: &pCustomerId);", prompt);
            Assert.Contains("grid Grid: CustomerId CustomerName (returns the row)", prompt);
            // The grid extensions control is in the form (the user controls module brought its object into the model).
            Assert.Contains("user control ExtendedGridUC: K2BGridExtensions", prompt);
            Assert.DoesNotContain("not found", prompt);
            Assert.Contains("Event Grid.Load", prompt);
            Assert.Contains("&LoadCount += 1", prompt);
            Assert.Contains("Grid.Rows = &RowsPerPageVariable", prompt);
            Assert.DoesNotContain("Aggregation", prompt);
            string variables = prompt.Substring(prompt.IndexOf("variables: "));
            Assert.Contains(" pCustomerId", variables);
            Assert.Contains(" LoadCount", variables);
            Assert.Contains(" RowsPerPageVariable", variables);
            // The order-by variables are named as the events use them (&OrderedBy), without an ampersand of their own.
            Assert.Contains(" OrderedBy", variables);
            Assert.DoesNotContain("&", variables.Split('\n')[0]);
        }

        /// <summary>Run in the start's domain after the start: the prompt built, the web panel's parts written out, the grids of its
        /// form with their columns, the variables its code uses undeclared and the subroutines it calls undefined.</summary>
        public static class PromptBuild
        {
            public static string Run()
            {
                var text = new System.Text.StringBuilder();
                foreach (Artech.Genexus.Common.Objects.WebPanel panel in BuildPrompt())
                {
                    text.AppendLine("== " + panel.Name).AppendLine("rules: " + panel.Rules.Source).AppendLine(panel.Events.Source);
                    string[] variables = panel.Variables.Variables.Select(v => v.Name).OrderBy(n => n).ToArray();
                    text.AppendLine("variables: " + string.Join(" ", variables));
                    text.AppendLine("form: " + panel.WebForm.EditableContent);
                    var form = new System.Xml.XmlDocument();
                    form.LoadXml(panel.WebForm.EditableContent);
                    foreach (System.Xml.XmlElement uc in form.SelectNodes("//ucw"))
                        text.AppendLine($"user control {uc.GetAttribute("ControlName")}: " + Artech.Genexus.Common.Services.GenexusBLServices.UserControlsManager
                            .GetControlInfoById(panel.Model, int.Parse(uc.GetAttribute("gxControlType")))?.Name);
                    foreach (System.Xml.XmlElement grid in form.SelectNodes("//simplegrid"))
                        text.AppendLine($"grid {grid.GetAttribute("controlName")}: " + string.Join(" ", grid.SelectNodes("item").Cast<System.Xml.XmlElement>()
                            .Select(i => i.GetAttribute("attribute") + (i.GetAttribute("ReturnOnClick") == "True" ? " (returns the row)" : ""))));
                }
                return text.ToString();
            }
        }

        // Built for previous versions (not responsive) on the sample's PromptLayoutFlat, whose form has none of the sections the
        // prompt's layout helper fills: 008's BaseObjectLayoutHelper reports the node it misses and the layout.
        [Fact]
        public void Build_OnALayoutWithoutItsSections_ReportsTheMissingNode()
        {
            string output = StartDomain.Run(null, "", typeof(PreviousVersionsPromptBuild), out _);
            Assert.Contains("error: Missing expected node: //div[@id=\"SELDAZOSectionPgmDescriptionContainer\"] in PromptLayoutFlat\n", output);
        }

        /// <summary>Run in the start's domain after the start: the prompt built for previous versions on PromptLayoutFlat; the
        /// output's lines.</summary>
        public static class PreviousVersionsPromptBuild
        {
            public static string Run()
            {
                PatternInstance instance = Generated();
                instance.PatternPart.RootElement.Attributes.SetPropertyValue("webFormDefaults", "Previous versions compatible");
                instance.PatternPart.SelectSingleElement("//prompt").Attributes.SetPropertyValue("LayoutObjectReference", new KBObjectReference(instance.Model.Objects.GetByName("PromptLayoutFlat").Single()));
                instance.Save();
                PatternEngine.Build(instance);
                var output = (Artech.Architecture.Common.Services.OutputService)Artech.Architecture.Common.Services.CommonServices.Output;
                return string.Join("\n", output.GetLines(Artech.Architecture.Common.Services.OutputService.DefaultOutputId)) + "\n";
            }
        }

        /// <summary>In the start's domain after the start: the prompt of the sample's transaction built as the IDE builds it (the
        /// build's first step included, no layout set): the objects the build writes.</summary>
        public static Artech.Genexus.Common.Objects.WebPanel[] BuildPrompt()
        {
            PatternInstance instance = Generated();
            instance.Save();
            return PatternEngine.Build(instance).GeneratedObjects.Cast<Artech.Genexus.Common.Objects.WebPanel>().ToArray();
        }

        static string Name(PatternInstanceElement e, string reference) => e.Attributes.GetPropertyValue<KBObject>(reference)?.Name;

        /// <summary>Run in the start's domain after the start: the prompt instance generated on the sample's transaction.</summary>
        public static class PromptGeneration
        {
            public static string Run()
            {
                PatternInstance instance = Generated();
                var text = new System.Text.StringBuilder();
                text.AppendLine("transaction " + Name(instance.PatternPart.SelectSingleElement("//transaction"), "transaction"));
                foreach (PatternInstanceElement parameter in instance.PatternPart.SelectElements("//prompt/parameters/parameter"))
                    text.AppendLine("parameters/parameter " + parameter.Attributes.GetPropertyValue<string>("name"));
                foreach (PatternInstanceElement attribute in instance.PatternPart.SelectElements("//prompt/attributes/attribute"))
                    text.AppendLine($"attributes/attribute {Name(attribute, "attribute")} visible={attribute.Attributes["visible"]} returnOnClick={attribute.Attributes["returnOnClick"]}");
                foreach (PatternInstanceElement order in instance.PatternPart.SelectElements("//prompt/orders/simpleOrder"))
                    text.AppendLine("orders/simpleOrder " + Name(order, "attribute"));
                return text.ToString();
            }
        }
    
        // The editor's commands on a grid attribute of the prompt: its order exists already, so adding one is disabled; adding
        // a filter for it adds a filter attribute based on it to the prompt's filter; beside a filter attribute whose attribute
        // is not chosen yet, adding a filter stays enabled.
        [Fact]
        public void EditorCommands_OnAGridAttribute_AddItsFilter()
        {
            string output = StartDomain.Run(null, "", typeof(PromptEditing), out _, "apply-pattern", "RaltaVio", "Customer");
            string edited = output.Substring(output.IndexOf("exit code"));
            Assert.Contains("commands: Add order for attribute, Add filter for attribute, Add filter for attribute, Help, Show Preview", edited);
            Assert.Contains("add order enabled: False", edited);
            Assert.Contains("filter CustomerName_Filter on CustomerName", edited);
            // A filter attribute shown in the filters whose attribute is not chosen yet: the command's status still answers.
            Assert.Contains("add filter enabled beside an unset filter: True", edited);
        }

        /// <summary>Run in the start's domain after the start: the editor's commands run on the generated prompt's CustomerName.</summary>
        public static class PromptEditing
        {
            public static string Run()
            {
                PatternInstance instance = Generated();
                PatternInstanceElement name = instance.PatternPart.SelectElements("//prompt/attributes/attribute").Single(a => Name(a, "attribute") == "CustomerName");
                var commands = instance.Definition.Implementation.GetInstanceEditorHelper().GetCommands(name).Cast<Artech.Packages.Patterns.Custom.PatternEditorCommand>().ToList();
                var text = new System.Text.StringBuilder("commands: " + string.Join(", ", commands.Select(c => c.Text)) + "\n");
                var status = new Artech.Common.Framework.Commands.CommandStatus(Artech.Common.Framework.Commands.CommandState.Disabled);
                commands[0].Query(new Artech.Common.Framework.Commands.CommandData(), status);
                text.AppendLine("add order enabled: " + (status.State == Artech.Common.Framework.Commands.CommandState.Enabled));
                commands[1].Exec(new Artech.Common.Framework.Commands.CommandData());
                foreach (PatternInstanceElement filter in instance.PatternPart.SelectElements("//prompt/filter/filterAttribute"))
                    text.AppendLine($"filter {filter.Attributes["name"]} on {(filter.Attributes["basedOn"] as KBObject)?.Name}");
                PatternInstanceElement unset = instance.PatternPart.SelectSingleElement("//prompt/filter").Children.AddNewElement("filterAttribute");
                unset.Attributes.SetPropertyValue("displayIn", Jalnora.SELDAZO.Common.FilterDisplayIn_Enum.Filters);
                status = new Artech.Common.Framework.Commands.CommandStatus(Artech.Common.Framework.Commands.CommandState.Disabled);
                commands[1].Query(new Artech.Common.Framework.Commands.CommandData(), status);
                text.AppendLine("add filter enabled beside an unset filter: " + (status.State == Artech.Common.Framework.Commands.CommandState.Enabled));
                return text.ToString();
            }
        }

        // An instance stored by version 11.2, read in the start's domain: the adapter copies the conditions of the prompt's grid
        // of attributes up to the prompt, where the prompt element reads them (11.3).
        [Fact]
        public void InstanceVersionAdapter_UpgradesAnOlderInstance()
        {
            string output = StartDomain.Run(null, "", typeof(OlderInstance), out _);
            Assert.Contains("prompt conditions: CustomerId > 1", output);
        }

        /// <summary>Run in the start's domain: an instance stored by version 11.2 read through the pattern.</summary>
        public static class OlderInstance
        {
            public static string Run()
            {
                KBModel model = new KnowledgeBase("PromptKB", Path.GetTempPath()).DesignModel;
                var instance = new PatternInstance(model) { Name = "Customer_RaltaVio", Parent = new Artech.Genexus.Common.Objects.Transaction(model) { Name = "Customer" } };
                instance.PatternPart.SerializedContent = $"<Instance pattern='{PatternEngine.GetPatternDefinition("RaltaVio").Id}' version='11.2'><instance><transaction>" +
                    "<prompt><attributes conditions='CustomerId &gt; 1' /></prompt></transaction></instance></Instance>";
                return "prompt conditions: " + instance.PatternPart.SelectSingleElement("//prompt").Attributes["conditions"];
            }
        }

        // Settings stored by version 11.0, read in the start's domain: the adapter turns the prompt description's <TrnDescription>
        // into %1 (11.1) and empties the prompt theme's grid action (11.2).
        [Fact]
        public void SettingsVersionAdapter_UpgradesOlderSettings()
        {
            string output = StartDomain.Run(null, "", typeof(OlderSettings), out _);
            Assert.Contains("PromptDescription=\"Select %1\"", output);
            Assert.Contains("GridAction=\"\"", output);
        }

        /// <summary>Run in the start's domain: settings stored by version 11.0 read through the pattern, written back.</summary>
        public static class OlderSettings
        {
            public static string Run()
            {
                KBModel model = new KnowledgeBase("PromptKB", Path.GetTempPath()).DesignModel;
                var stored = new PatternSettings(model) { Name = "RaltaVioSettings" };
                stored.PatternPart.SerializedContent = $"<Instance pattern='{PatternEngine.GetPatternDefinition("RaltaVio").Id}' version='11.0'><Config>" +
                    "<Template PromptDescription='Select &lt;TrnDescription&gt;' /><Theme><Prompt GridAction='Select' /></Theme></Config></Instance>";
                return stored.PatternPart.SerializedContent;
            }
        }
    }
}
