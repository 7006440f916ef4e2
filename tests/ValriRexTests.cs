// Part 012 (the transaction form pattern): its jobs as the start reaches them (the build of the form behind the licence check, the
// refusal, the save after a structure change, the editor commands), the validator past its licence check, the version adapters.
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using GarmeLin.ValriRex;
using Xunit;

namespace Tests
{
    public class ValriRexTests
    {
        // The build writes the transaction's form: at the start the validator's licence check refuses the pattern; behind it,
        // in the start's domain (where the start has registered the pattern from its definition), the sample's transaction
        // gets the default instance and the pattern's build process writes its form from it.
        [Fact]
        public void Build_WritesTheTransactionForm()
        {
            string output = StartDomain.Run(null, "", typeof(FormBuild), out _, "apply-pattern", "ValriRex", "Customer");
            Assert.Contains("ValriRex not applied to Customer", output);

            string form = Between(output, "== form", "== rules");
            // The structure's attributes, from the default instance, each once, the key labelled by its title.
            Assert.Contains("caption=\"=CustomerId.ContextualTitle\"", form);
            Assert.Single(Regex.Matches(form, "attribute=\"CustomerId\"").Cast<Match>());
            Assert.Single(Regex.Matches(form, "attribute=\"CustomerName\"").Cast<Match>());
        }

        // Applied to an object that is not a transaction, the pattern's generator refuses it and the start reports why.
        [Fact]
        public void Apply_RefusesAnObjectThatIsNotATransaction()
        {
            string output = StartDomain.Run(null, "", out _, "apply-pattern", "ValriRex", "CustomerList");
            Assert.Contains("Error: Parent must be a Transaction", output);
            Assert.Contains("ValriRex not applied to CustomerList", output);
        }

        // Settings stored by version 10.0: the adapter keeps the accept rules off (the newer default is on) and turns the
        // required message's <Description> into the %1 the newer message is formatted with.
        [Fact]
        public void SettingsVersionAdapter_UpgradesOlderSettings()
        {
            PatternDefinition pattern = Pattern();
            KBModel model = new KnowledgeBase("FormKB", Path.GetTempPath()).DesignModel;
            var stored = new PatternSettings(model) { Name = "ValriRexSettings" };
            stored.PatternPart.SerializedContent = $"<Instance pattern='{pattern.Id}' version='10.0'><Config><Template /><Labels RequiredMessage='&lt;Description&gt; is required' /></Config></Instance>";

            var settings = new ValriRexSettings(stored);
            Assert.False(settings.Template.GenerateAcceptRules);
            Assert.Equal("%1 is required", settings.Labels.RequiredMessage);
        }

        // Saving the transaction from the UI after its structure changed: the save subscription Initialize joins runs the
        // updater (ApplyAfterStructureChange), whose validator's licence check refuses at the start and says so; a save that
        // left the structure alone leaves the instance alone.
        [Fact]
        public void SaveAfterStructureChange_RunsTheUpdater()
        {
            string output = StartDomain.Run(null, "", typeof(StructureSave), out _);
            Assert.Contains("structure unchanged: 0 licence errors", output);
            Assert.Contains("structure changed: 1 licence errors", output);
        }

        // An instance stored by version 10.6: the adapter names the attribute sections after the transaction (a repeated
        // name numbered) and turns an action's confirm message into the expression the newer version reads.
        [Fact]
        public void InstanceVersionAdapter_UpgradesAnOlderInstance()
        {
            PatternDefinition pattern = Pattern();
            KBModel model = new KnowledgeBase("FormKB", Path.GetTempPath()).DesignModel;
            var instance = new PatternInstance(model, pattern.Id) { Name = "Customer_ValriRex", Parent = new Transaction(model) { Name = "Customer" } };
            instance.PatternPart.SerializedContent = $"<Instance pattern='{pattern.Id}' version='10.6'><instance><TrnForm><attributes /><action confirmMessage='Sure?' /><attributes /></TrnForm></instance></Instance>";

            Assert.Equal(new[] { "Customer", "Customer1" }, instance.PatternPart.SelectElements("//attributes").Select(a => a.Attributes["name"]?.ToString()));
            Assert.Equal("\"Sure?\"", instance.PatternPart.SelectSingleElement("//action").Attributes["confirmMessage"]);
        }

        // The editor's commands on the generated instance: help is offered on an attribute of a section; the preview only on
        // the form node, where it opens the preview window on the transaction's form written from the instance.
        [Fact]
        public void EditorCommands_HelpOnAnAttribute_PreviewOfTheForm()
        {
            string output = StartDomain.Run(null, "", typeof(Commands), out _);
            Assert.Contains("commands: Show information about the selected item in the TrnForm part", output);
            Assert.Contains("if available., Show Preview\n", output);
            Assert.Contains("help on attribute: Enabled", output);
            Assert.Contains("preview visible on attribute: False, on TrnForm: True", output);
            Assert.Contains("preview shows the form's CustomerName: True", output);
        }

        // Past the licence check, the validator takes the generated instance and reports, without throwing, a form attribute
        // that the transaction's structure no longer holds.
        [Fact]
        public void Validator_ReportsAFormAttributeMissingFromTheStructure()
        {
            string output = StartDomain.Run(null, "", typeof(Validation), out _);
            Assert.Contains("as generated: True, 0 messages", output);
            Assert.Contains("without CustomerName: False, 1 messages: The attribute CustomerName is not configured in the transaction Customer", output);
        }

        // A grid column (attribute or variable) with contextual help whose description holds an apostrophe: the description
        // goes HTML-encoded into the generated single-quoted title, so the literal is not cut short.
        [Fact]
        public void Generation_GridColumnHelpTitleKeepsAnApostropheInItsDescription()
        {
            KBModel model = new KnowledgeBase("FormKB", Path.GetTempPath()).DesignModel;
            var grid = new AttributesElement();
            AttributeElement column = grid.AddAttribute(new Artech.Genexus.Common.Objects.Attribute(model) { Name = "CustomerName" });
            column.Description = "Customer's name";
            column.ContextualHelpValue = "\"Help\"";
            VariableElement note = grid.AddVariable("Note");
            note.Description = "Customer's note";
            note.ContextualHelpValue = "\"Help\"";
            var code = new System.Text.StringBuilder();
            foreach (object item in new object[] { column, note })
                item.GetType().GetMethod("AppendInitializeContextualHelpImageEventCode", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(item, new object[] { code });

            string[] titles = code.ToString().Split('\n').Where(l => l.Contains(".Title = ")).ToArray();
            Assert.Equal(2, titles.Length);
            Assert.Contains("CustomerName.Title = '<div class=\"LanviRaSection_FloatLeft\">Customer&#39;s name</div>", titles[0]);
            Assert.Contains("Note.Title = '<div class=\"LanviRaSection_FloatLeft\">Customer&#39;s note</div>", titles[1]);
        }

        // The build of a form whose action asks for confirmation with a message longer than twenty characters: the
        // variable the generated event puts the message in holds all of it.
        [Fact]
        public void Build_ConfirmMessageVariableHoldsTheWholeMessage()
        {
            string output = StartDomain.Run(null, "", typeof(ConfirmBuild), out _);
            Assert.Contains("&ConfirmMessage = \"Are you sure you want to delete this customer?\"", output);
            Assert.Contains("ConfirmMessage variable: CHARACTER(48)", output);
        }

        static PatternDefinition Pattern() => PatternEngine.GetPatternDefinition(LanviRa.Utils.Constants.ValriRexGUID) ??
            PatternEngine.LoadPatterns(new[] { typeof(ValriRexPattern).Assembly }, AppDomain.CurrentDomain.BaseDirectory).Single();

        static string Between(string text, string from, string to)
        {
            int start = text.IndexOf(from) + from.Length;
            int end = text.IndexOf(to, start);
            return text.Substring(start, (end < 0 ? text.Length : end) - start);
        }

        /// <summary>In the start's domain: the sample's transaction with the default instance generated and saved.</summary>
        static Transaction Generated(out PatternInstance instance)
        {
            KnowledgeBase kb = Host.KnowledgeBaseFile.Open(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sample.kb.xml"));
            var trn = kb.DesignModel.Objects.GetByName("Customer").OfType<Transaction>().Single();
            PatternDefinition pattern = PatternEngine.GetPatternDefinition(LanviRa.Utils.Constants.ValriRexGUID);
            instance = new PatternInstance(trn.Model, pattern.Id) { Name = "Customer_ValriRex", Parent = trn };
            pattern.Implementation.GetInstanceGenerator().Generate(trn, instance);
            instance.Save();
            return trn;
        }

        /// <summary>Run in the start's domain after the start: the instance generated for the sample's transaction and built.</summary>
        public static class FormBuild
        {
            public static string Run()
            {
                Transaction trn = Generated(out PatternInstance instance);
                instance.Definition.Implementation.GetBuildProcess().UpdateParentObject(trn, instance);
                return "== form\n" + trn.Parts.Get<WebFormPart>().EditableContent + "\n== rules\n" + trn.Parts.Get<RulesPart>().Source +
                    "\n== events\n" + trn.Parts.Get<EventsPart>().Source + "\n== ";
            }
        }

        /// <summary>Run in the start's domain after the start: the generated instance given a Delete action that asks for confirmation, and built.</summary>
        public static class ConfirmBuild
        {
            public static string Run()
            {
                Transaction trn = Generated(out PatternInstance instance);
                PatternInstanceElement action = instance.PatternPart.SelectSingleElement("//TrnForm").Children.AddNewElement("action");
                action.Attributes["name"] = "Delete";
                action.Attributes["confirm"] = "True";
                action.Attributes["confirmMessage"] = "\"Are you sure you want to delete this customer?\"";
                instance.Definition.Implementation.GetBuildProcess().UpdateParentObject(trn, instance);
                var variable = trn.Variables.GetVariable("ConfirmMessage");
                return trn.Parts.Get<EventsPart>().Source + $"\nConfirmMessage variable: {variable.Type}({variable.Length})\n";
            }
        }

        /// <summary>Run in the start's domain after the start: the transaction saved from the UI, first as it is, then with an attribute added to its structure.</summary>
        public static class StructureSave
        {
            public static string Run()
            {
                Transaction trn = Generated(out _);
                var documents = (DocumentManagerService)UIServices.DocumentManager;
                var output = (OutputService)CommonServices.Output;
                int LicenceErrors() => output.GetLines(OutputService.DefaultOutputId).Count(l => l.Contains("license string is invalid"));
                int before = LicenceErrors();
                documents.SaveDocument(documents.OpenDocument(trn, new OpenDocumentOptions()));
                string text = $"structure unchanged: {LicenceErrors() - before} licence errors\n";
                before = LicenceErrors();
                trn.Structure.Root.AddItem(new TransactionAttribute(trn.Structure, Artech.Genexus.Common.Objects.Attribute.Get(trn.Model, "InvoiceDate")));
                trn.Structure.Dirty = true;
                documents.SaveDocument(documents.OpenDocument(trn, new OpenDocumentOptions()));
                return text + $"structure changed: {LicenceErrors() - before} licence errors\n";
            }
        }

        /// <summary>Run in the start's domain after the start: the editor helper's commands on an attribute and on the form node of the generated instance.</summary>
        public static class Commands
        {
            public static string Run()
            {
                Generated(out PatternInstance instance);
                PatternInstanceElement attribute = instance.PatternPart.SelectElements("//attributes/attribute").First();
                PatternInstanceElement form = instance.PatternPart.SelectSingleElement("//TrnForm");
                var helper = instance.Definition.Implementation.GetInstanceEditorHelper();
                var commands = helper.GetCommands(attribute).Cast<PatternEditorCommand>().ToList();
                string text = "commands: " + string.Join(", ", commands.Select(c => c.Text)) + "\n";
                CommandStatus Query(PatternEditorCommand command)
                {
                    var status = new CommandStatus(CommandState.Disabled);
                    command.Query(new CommandData(), status);
                    return status;
                }
                text += $"help on attribute: {Query(commands[0]).State}\n";
                PatternEditorCommand preview = helper.GetCommands(form).Cast<PatternEditorCommand>().ElementAt(1);
                text += $"preview visible on attribute: {Query(commands[1]).State != CommandState.Invisible}, on TrnForm: {Query(preview).State != CommandState.Invisible}\n";
                // The preview styles the form with the instance's theme (the sample has none; a knowledge base of the IDE does).
                var theme = new Artech.Genexus.Common.Objects.Theme(instance.Model) { Name = "FormTheme" };
                theme.Save();
                ValriRexInstance.Load(instance).Theme = theme;
                preview.Exec(new CommandData());
                Artech.Architecture.UI.Framework.Services.UIServices.ToolWindows.TryGet(SELDAZO.Packages.Editors.UI.LanviRaPreviewWindow.guid, out var shown);
                var window = (SELDAZO.Packages.Editors.UI.LanviRaPreviewWindow)shown;
                for (int i = 0; i < 500 && !window.m_html.Contains("data-abstract-form"); i++)
                {
                    System.Windows.Forms.Application.DoEvents();
                    System.Threading.Thread.Sleep(10);
                }
                return text + $"preview shows the form's CustomerName: {window.m_html.Contains("attribute=\"CustomerName\"")}\n";
            }
        }

        /// <summary>Run in the start's domain after the start: the validator's checks past its licence check, on the generated instance.</summary>
        public static class Validation
        {
            public static string Run()
            {
                Transaction trn = Generated(out PatternInstance instance);
                var check = typeof(ValriRexPattern).Assembly.GetType("GarmeLin.ValriRex.ValriRexInstanceValidator").GetMethod("ValidateAttributesInTransaction", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
                object validator = instance.Definition.Implementation.GetInstanceValidator();
                string Validate()
                {
                    var output = new Artech.Common.Diagnostics.OutputMessages();
                    bool valid = (bool)check.Invoke(validator, new object[] { instance, output });
                    return $"{valid}, {output.Count()} messages: {string.Join(" ", output.Select(m => m.Text))}";
                }
                string text = "as generated: " + Validate() + "\n";
                trn.Structure.Root.Items.RemoveAll(i => i is TransactionAttribute a && a.Name == "CustomerName");
                return text + "without CustomerName: " + Validate() + "\n";
            }
        }
    }
}
