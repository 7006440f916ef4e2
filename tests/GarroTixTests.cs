// Part 009 (the entity services pattern).
using System;
using System.IO;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Common.Framework.Commands;
using System.Collections.Generic;
using Xunit;

namespace Tests
{
    public class GarroTixTests
    {
        // Applied to the sample's transaction at the start, the validator's licence check refuses the pattern; behind it, in the
        // start's domain, the instance generated for the transaction (with the standard actions, a filter and the general
        // component's attributes set as the editor sets them) is built as the IDE builds it, its first step included: the design
        // system brings the layouts its settings name, and each object the build writes is whole.
        [Fact]
        public void Build_WritesWholeObjects()
        {
            string output = StartDomain.Run(null, "", typeof(EntityBuild), out _, "apply-pattern", "GarroTix", "Customer");
            Assert.Contains("GarroTix not applied to Customer", output);
            string built = output.Substring(output.IndexOf("exit code")).Replace("\r\n", "\n");
            // The work with's grid, with a column per grid attribute (and the row selection), the standard actions in the bottom
            // actions' place and the filter in the detailed filters' place of its layout.
            Assert.Contains("WWCustomer grid: &Selected CustomerId CustomerName\n", built);
            Assert.Contains("WWCustomer actions: Insert Display Update Delete\nWWCustomer captions: Insert Display Update Delete\n", built);
            Assert.Contains("WWCustomer filter: &CustomerName_Filter\n", built);
            Assert.Matches("-- Variables\n[^\n]* CustomerName_Filter OrderedBy ", built);
            // The entity manager's tabs hold the general component; its Start and Refresh events are filled.
            Assert.Contains("EntityManagerCustomer tabs: General ComponentWC_General\n", built);
            Assert.Contains("-- Rules\nparm(in: &Mode, in: &CustomerId, in: &TabCode);", built);
            Assert.Contains("-- Conditions\nCustomerId = &CustomerId;", built);
            Assert.Matches("Event Start\n[^\n]+\nEndEvent\n\nEvent Refresh\n&SelectedTabCode = &TabCode", built);
            // The general component's form holds the transaction's attributes (shown in display mode) and its actions, whose
            // events call the entity manager.
            Assert.Contains("CustomerGeneral attributes: CustomerId CustomerName\n", built);
            Assert.Contains("CustomerGeneral actions: Update Delete\n", built);
            Assert.Contains("Event DoUpdate\nEntityManagerCustomer.Call(K2BTrnMode.Update, &CustomerId, !\"General\")\nEndEvent", built);
            Assert.Contains("saved: WebPanel WWCustomer, WebPanel EntityManagerCustomer, WebPanel CustomerGeneral, SDT WWCustomerSDT\n", built);
        }

        // The objects both pattern builds write (009's entity services, 011's prompt), read as their user reads them: each variable
        // their events, rules and conditions use is declared, each subroutine their events call is defined.
        [Fact]
        public void Builds_DeclareWhatTheirCodeUses()
        {
            string output = StartDomain.Run(null, "", typeof(CodeOfBuilds), out _);
            Assert.Contains("WWCustomer: [] []\nEntityManagerCustomer: [] []\nCustomerGeneral: [] []\nPromptCustomer: [] []\n", output.Replace("\r\n", "\n"));
        }

        /// <summary>Run in the start's domain after the start: per object both builds write, the variables its code uses undeclared
        /// and the subroutines it calls undefined.</summary>
        public static class CodeOfBuilds
        {
            public static string Run()
            {
                var text = new System.Text.StringBuilder();
                foreach (KBObject obj in Built().Concat(RaltaVioTests.BuildPrompt()).Where(o => o.Parts.OfType<Artech.Genexus.Common.Parts.EventsPart>().Any()))
                {
                    string Part(string name) => obj.Parts.Cast<KBObjectPart>().SingleOrDefault(p => p.GetType().Name == name + "Part")?.SerializedContent;
                    var variables = obj.Parts.OfType<Artech.Genexus.Common.Parts.VariablesPart>().Single().Variables.Select(v => v.Name);
                    text.Append($"{obj.Name}: [{string.Join(", ", CodeChecks.Undeclared(variables, Part("Events"), Part("Rules"), Part("Conditions")))}] [{string.Join(", ", CodeChecks.Undefined(Part("Events")))}]\n");
                }
                return text.ToString();
            }
        }

        // The instance validator passes the generated instance, and reports what it finds wrong (errors in the output, the instance
        // refused) and does not throw: an instance whose entity manager takes the work with's name is refused with the duplicated
        // name, at both elements.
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
            // The generated instance is valid: its attributes' descriptions come from the attributes (the definition's description
            // resolver), and the attributes are stored in the transaction's table.
            Assert.Contains("generated valid: True, 0 messages\n", output);
            Assert.Contains("deleted attribute: False\n", output);
            Assert.Contains("Attribute was not found in the pattern structure. (instance/transaction/workWith/attributes/attribute[1])\n", output);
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
                var output = new Artech.Common.Diagnostics.OutputMessages();
                string text = "generated valid: " + pattern.Implementation.GetInstanceValidator().Validate(instance, output) + ", " + output.Count() + " messages\n";
                // An attribute deleted from the model since: its element's reference is reported, not a crash.
                PatternInstanceElement attribute = instance.PatternPart.SelectSingleElement("//attribute");
                KBObjectReference kept = attribute.Attributes.GetPropertyValue<KBObjectReference>("attributeReference");
                attribute.Attributes.SetPropertyValue("attributeReference", new KBObjectReference(new Artech.Udm.Framework.EntityKey(Artech.Genexus.Common.ObjClass.Attribute, 999)));
                output = new Artech.Common.Diagnostics.OutputMessages();
                text += "deleted attribute: " + pattern.Implementation.GetInstanceValidator().Validate(instance, output) + "\n" + Positioned(output);
                attribute.Attributes.SetPropertyValue("attributeReference", kept);
                output = new Artech.Common.Diagnostics.OutputMessages();
                instance.PatternPart.SelectSingleElement("//entityManager").Attributes.SetPropertyValue("name", "WWCustomer");
                text += "valid: " + pattern.Implementation.GetInstanceValidator().Validate(instance, output) + "\n";
                return text + Positioned(output);
            }
        }

        /// <summary>In the start's domain: the sample opened afresh and the instance generated on its transaction.</summary>
        // Each message with the paths of the instance elements it points at, a line each.
        static string Positioned(Artech.Common.Diagnostics.OutputMessages output) => string.Concat(output.Cast<Artech.Common.Diagnostics.BaseMessage>().Select(message => message.Text + " ("
            + string.Join(", ", ((Artech.Common.Diagnostics.OutputError)message).Positions.OfType<PatternElementPosition>().Select(p => p.Element.InternalPath)) + ")\n"));

        internal static PatternInstance Generated(out PatternDefinition pattern)
        {
            KnowledgeBase kb = Host.KnowledgeBaseFile.Open(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "sample.kb.xml"));
            var trn = kb.DesignModel.Objects.GetByName("Customer").OfType<Transaction>().Single();
            pattern = PatternEngine.GetPatternDefinition("GarroTix");
            var instance = new PatternInstance(trn.Model, pattern.Id) { Name = "Customer_GarroTix", Parent = trn };
            pattern.Implementation.GetInstanceGenerator().Generate(trn, instance);
            instance.Save();
            return instance;
        }

        /// <summary>Run in the start's domain after the start: the objects the build writes, their parts and what their places hold.</summary>
        public static class EntityBuild
        {
            public static string Run()
            {
                var text = new System.Text.StringBuilder();
                List<KBObject> built = Built();
                foreach (KBObject obj in built.Where(o => o.Parts.OfType<Artech.Genexus.Common.Parts.EventsPart>().Any()))
                {
                    string Part(string name) => obj.Parts.Cast<KBObjectPart>().Single(p => p.GetType().Name == name + "Part").SerializedContent;
                    var form = new System.Xml.XmlDocument();
                    form.LoadXml(Part("WebForm"));
                    string Places(string xpath) => string.Join(" ", form.SelectNodes(xpath).Cast<System.Xml.XmlNode>().Select(n => n.Value));
                    text.Append($"{obj.Name} grid: {Places("//table[@controlName='ContentTable']//simplegrid[@controlName='Grid']/item/@attribute")}\n"
                        + $"{obj.Name} actions: {Places("//table[@controlName='ActionsBottomTable']//action/@controlName")}\n"
                        + $"{obj.Name} captions: {Places("//table[@controlName='ActionsBottomTable']//action/@caption")}\n"
                        + $"{obj.Name} filter: {Places("//table[@controlName='OnlyDetailedFilterLayout']//data/@attribute")}\n"
                        + $"{obj.Name} tabs: {Places("//tab[@controlName='TabsControl']/tabpage/@controlName | //tab[@controlName='TabsControl']/tabpage/webcomponent/@controlName")}\n"
                        + $"{obj.Name} attributes: {Places("//table[starts-with(@controlName, 'TableAttributes')]//data/@attribute")}\n");
                    var variables = obj.Parts.OfType<Artech.Genexus.Common.Parts.VariablesPart>().Single();
                    string events = Part("Events");
                    text.Append($"== {obj.Name}\n-- Rules\n{Part("Rules")}\n-- Conditions\n{Part("Conditions")}\n-- Events\n{events}\n-- Variables\n{string.Join(" ", variables.Variables.Select(v => v.Name))}\n");
                }
                return text + "saved: " + string.Join(", ", built.Select(o => o.TypeDescriptor.Name + " " + o.Name)) + "\n";
            }
        }

        // Runtime column selection (on CustomerName) on a work with's grid whose code is not "Grid", its settings shown: the columns
        // the user chooses are saved under the grid's code, the key the grid's configuration is loaded by.
        [Fact]
        public void Build_SavesTheGridSettingsUnderTheGridsCode()
        {
            string output = StartDomain.Run(null, "", typeof(GridSettingsBuild), out _);
            Assert.Contains("SELDAZOLoadGridConfiguration.Call(&Pgmname, !\"Customers\", &GridConfiguration)", output);
            Assert.Contains("SELDAZOSaveGridConfiguration.Call(&Pgmname, !\"Customers\", &GridConfiguration, True)", output);
            Assert.DoesNotContain("!\"Grid\", &GridConfiguration", output);
        }

        /// <summary>Run in the start's domain after the start: the prepared instance, its grid coded "Customers", built.</summary>
        public static class GridSettingsBuild
        {
            public static string Run()
            {
                PatternInstance instance = Prepared(out _);
                PatternInstanceElement workWith = instance.PatternPart.SelectSingleElement("//workWith");
                workWith.Attributes.SetPropertyValue("generateGridSettings", true);
                PatternInstanceElement grid = workWith.Children.Single(c => c.Name == "attributes");
                grid.Attributes.SetPropertyValue("code", "Customers");
                grid.Attributes.SetPropertyValue("AllowRuntimeColumnSelection", true);
                grid.Children.Last().Attributes.SetPropertyValue("AllowRuntimeColumnSelection", true);
                instance.PatternPart.RootElement = instance.PatternPart.RootElement;
                instance.Save();
                PatternEngine.Build(instance);
                return instance.GeneratedObjects.Single(o => o.Name == "WWCustomer").Parts.Cast<KBObjectPart>().Single(p => p.GetType().Name == "EventsPart").SerializedContent;
            }
        }

        /// <summary>
        /// In the start's domain: the instance generated for the sample's transaction built as the IDE builds it (its first step
        /// included, no layout set); the objects it wrote.
        /// </summary>
        public static List<KBObject> Built()
        {
            PatternInstance instance = Prepared(out _);
            PatternEngine.Build(instance);
            return instance.GeneratedObjects.ToList();
        }

        /// <summary>
        /// In the start's domain: the sample opened as the IDE opens it (the current knowledge base, its version active) and the
        /// instance generated on its transaction, with what the editor sets in it: the work with's standard actions (its key
        /// selecting the row), a filter on CustomerName, the general component's update and delete, and the transaction's
        /// attributes shown by it in display mode.
        /// </summary>
        internal static PatternInstance Prepared(out PatternDefinition pattern)
        {
            PatternInstance instance = Generated(out pattern);
            KnowledgeBase kb = instance.Model.KB;
            Artech.Architecture.UI.Framework.Services.UIServices.KB.CurrentKB = kb;
            Artech.Architecture.Common.Packages.AbstractPackage.RaiseAfterOpenKB(kb);
            Host.Program.RunCommand(kb, "set-active-version", new[] { kb.Name });
            PatternInstanceElement modes = instance.PatternPart.SelectSingleElement("//workWith/modes");
            foreach (string mode in new[] { "Insert", "Update", "Delete", "Display" })
                modes.Attributes.SetPropertyValue(mode, true);
            PatternInstanceElement Attribute(string name) => instance.PatternPart.SelectElements("//workWith/attributes/attribute").Single(a => ((KBObject)a.Attributes["attribute"]).Name == name);
            Attribute("CustomerId").Attributes.SetPropertyValue("selectedKey", true);
            PatternInstanceElement general = instance.PatternPart.SelectSingleElement("//general");
            general.Attributes.SetPropertyValue("contentInDisplayMode", "Attributes");
            foreach (string mode in new[] { "Update", "Delete" })
                general.Children.Single(c => c.Name == "modes").Attributes.SetPropertyValue(mode, true);
            PatternInstanceElement attributes = general.Children.AddNewElement("attributes");
            foreach (string name in new[] { "CustomerId", "CustomerName" })
                attributes.Children.AddNewElement("attribute").Attributes.SetPropertyValue("attribute", Artech.Genexus.Common.Objects.Attribute.Get(instance.Model, name));
            Commands(Attribute("CustomerName"))[2].Exec(new CommandData());
            // The stand-in tells of a changed tree (the pattern drops its parsed instance) when the tree is set again.
            instance.PatternPart.RootElement = instance.PatternPart.RootElement;
            instance.Save();
            return instance;
        }

        // Restore to KB object defaults on the built work with (the panel got as the IDE gets it): offered only once a generated
        // part was changed by hand; it gives the part back its generated text and says so for the object.
        [Fact]
        public void EditorCommands_RestoreDefaults_GiveBackTheGeneratedPart()
        {
            string output = StartDomain.Run(null, "", typeof(DefaultsRestoring), out _);
            Assert.Contains("built: Restore to KB object defaults None\nchanged: Restore to KB object defaults Enabled\n", output);
            Assert.Contains("Restored property to default value for WorkWith workWith in KBObject WebPanel with name WWCustomer\n", output);
            Assert.Contains("restored: True\n", output);
        }

        /// <summary>Run in the start's domain after the start: the built work with's events changed, then restored.</summary>
        public static class DefaultsRestoring
        {
            public static string Run()
            {
                PatternInstance instance = Prepared(out _);
                PatternEngine.Build(instance);
                PatternEditorCommand restore = Commands(instance.PatternPart.SelectSingleElement("//workWith"))[0];
                string text = "built: " + States(new[] { restore });
                WebPanel panel = WebPanel.Get(instance.Model, "WWCustomer");
                string generated = panel.Events.Source;
                panel.Events.Source += "\nEvent Start\nEndEvent";
                panel.Save();
                text += "changed: " + States(new[] { restore });
                restore.Exec(new CommandData());
                var output = (Artech.Architecture.Common.Services.OutputService)Artech.Architecture.Common.Services.CommonServices.Output;
                return text + "restored: " + (WebPanel.Get(instance.Model, "WWCustomer").Events.Source == generated) + "\n"
                    + output.GetLines(Artech.Architecture.Common.Services.OutputService.DefaultOutputId).Last() + "\n";
            }
        }

            // Saving the transaction from the UI after its structure changed: the save subscription Initialize joins runs the
        // updater (ApplyAfterStructureChange) on the transaction's instance, whose validator's licence check refuses at the
        // start and says so; a save that left the structure alone leaves the instance alone.
        [Fact]
        public void SaveAfterStructureChange_RunsTheUpdater()
        {
            string output = StartDomain.Run(null, "", typeof(StructureSave), out _);
            Assert.Contains("structure unchanged: 0 licence errors", output);
            Assert.Contains("structure changed: 1 licence errors", output);
        }

        /// <summary>Run in the start's domain after the start: the transaction saved from the UI, first as it is, then with an attribute added to its structure.</summary>
        public static class StructureSave
        {
            public static string Run()
            {
                PatternInstance instance = Generated(out _);
                var trn = (Transaction)instance.Parent;
                var documents = (Artech.Architecture.UI.Framework.Services.DocumentManagerService)Artech.Architecture.UI.Framework.Services.UIServices.DocumentManager;
                var output = (Artech.Architecture.Common.Services.OutputService)Artech.Architecture.Common.Services.CommonServices.Output;
                int LicenceErrors() => output.GetLines(Artech.Architecture.Common.Services.OutputService.DefaultOutputId).Count(l => l.Contains("license string is invalid"));
                int before = LicenceErrors();
                documents.SaveDocument(documents.OpenDocument(trn, new Artech.Architecture.UI.Framework.Services.OpenDocumentOptions()));
                string text = $"structure unchanged: {LicenceErrors() - before} licence errors\n";
                before = LicenceErrors();
                trn.Structure.Root.AddItem(new Artech.Genexus.Common.Parts.TransactionAttribute(trn.Structure, Artech.Genexus.Common.Objects.Attribute.Get(trn.Model, "InvoiceDate")));
                trn.Structure.Dirty = true;
                documents.SaveDocument(documents.OpenDocument(trn, new Artech.Architecture.UI.Framework.Services.OpenDocumentOptions()));
                return text + $"structure changed: {LicenceErrors() - before} licence errors\n";
            }
        }

        // The editor's commands on the work with's grid attribute CustomerName, queried and run as the editor does: its order
        // exists (adding one is disabled); adding a filter for it adds CustomerName_Filter based on it to the work with's filter,
        // then disabled, and the column filter CustomerName_Filter_Column, shown in the grid's column.
        [Fact]
        public void EditorCommands_OnAGridAttribute_AddItsFilters()
        {
            string output = StartDomain.Run(null, "", typeof(AttributeEditing), out _);
            Assert.Contains("before: Restore to KB object defaults None, Add order for attribute Disabled, Add filter for attribute Enabled, Add filter for attribute Enabled, Help Enabled, Show Preview Invisible\n", output);
            Assert.Contains("after: Restore to KB object defaults None, Add order for attribute Disabled, Add filter for attribute Disabled, Add filter for attribute Disabled, Help Enabled, Show Preview Invisible\n", output);
            Assert.Contains("filter CustomerName_Filter on CustomerName in \nfilter CustomerName_Filter_Column on CustomerName in Column\n", output);
        }

        // Beside a filter attribute just added to the work with's filter, not yet based on an attribute, the commands on a grid
        // attribute are still queried: on CustomerName once its filter is added, and on a grid attribute just added, not yet set.
        [Fact]
        public void EditorCommands_OnAGridAttribute_PassOverUnsetOnes()
        {
            string output = StartDomain.Run(null, "", typeof(UnsetAttributeEditing), out _);
            Assert.Contains("CustomerName: Restore to KB object defaults None, Add order for attribute Disabled, Add filter for attribute Disabled, Add filter for attribute Enabled, Help Enabled, Show Preview Invisible\n", output);
            Assert.Contains("unset: Restore to KB object defaults None, Add order for attribute Enabled, Add filter for attribute Enabled, Add filter for attribute Enabled, Help Enabled, Show Preview Invisible\n", output);
        }

        /// <summary>Run in the start's domain after the start: the commands on CustomerName and on a new grid attribute.</summary>
        public static class UnsetAttributeEditing
        {
            public static string Run()
            {
                PatternInstance instance = Generated(out _);
                PatternInstanceElement name = instance.PatternPart.SelectElements("//workWith/attributes/attribute").Single(a => ((KBObject)a.Attributes["attribute"]).Name == "CustomerName");
                instance.PatternPart.SelectSingleElement("//workWith/filter").Children.AddNewElement("filterAttribute");
                Commands(name)[2].Exec(new CommandData());
                PatternInstanceElement unset = name.Parent.Children.AddNewElement("attribute");
                return "CustomerName: " + States(Commands(name)) + "unset: " + States(Commands(unset));
            }
        }

        /// <summary>The editor's commands on an element, each with the state it reports when queried.</summary>
        static List<PatternEditorCommand> Commands(PatternInstanceElement element) =>
            element.Instance.Definition.Implementation.GetInstanceEditorHelper().GetCommands(element).Cast<PatternEditorCommand>().ToList();

        static string States(IEnumerable<PatternEditorCommand> commands) => string.Join(", ", commands.Select(c =>
        {
            var status = new CommandStatus(CommandState.Enabled);
            c.Query(new CommandData(), status);
            return c.Text + " " + status.State;
        })) + "\n";

        /// <summary>Run in the start's domain after the start: the commands on the generated work with's CustomerName.</summary>
        public static class AttributeEditing
        {
            public static string Run()
            {
                PatternInstance instance = Generated(out _);
                PatternInstanceElement name = instance.PatternPart.SelectElements("//workWith/attributes/attribute").Single(a => ((KBObject)a.Attributes["attribute"]).Name == "CustomerName");
                List<PatternEditorCommand> commands = Commands(name);
                string text = "before: " + States(commands);
                commands[2].Exec(new CommandData());
                commands[3].Exec(new CommandData());
                text += "after: " + States(Commands(name));
                foreach (PatternInstanceElement filter in instance.PatternPart.SelectElements("//workWith/filter/filterAttribute"))
                    text += $"filter {filter.Attributes["name"]} on {((KBObject)filter.Attributes["basedOn"]).Name} in {filter.Attributes["displayIn"]}\n";
                return text;
            }
        }

        // The commands that ask for attributes, answered with InvoiceDate: on the work with's orders, adding an order adds a
        // simple order on it; on its filter, adding filter variables adds a filter attribute named and based on it.
        [Fact]
        public void EditorCommands_OnOrdersAndFilter_AddTheAttributesChosen()
        {
            string output = StartDomain.Run(typeof(ChooseInvoiceDate), "", typeof(OrdersAndFilterEditing), out _);
            Assert.Contains("orders: Restore to KB object defaults, Add Order, Help, Show Preview\n", output);
            Assert.Contains("filter: Restore to KB object defaults, Add Filter Variable, Help, Show Preview\n", output);
            Assert.Contains("simple orders on CustomerId, CustomerName, InvoiceDate\nfilter InvoiceDate on InvoiceDate\n", output);
        }

        /// <summary>Answers a dialog with InvoiceDate, or the Cards layout, chosen where its list offers it.</summary>
        public static class ChooseInvoiceDate
        {
            public static void Answer(System.Windows.Forms.Form dialog)
            {
                foreach (System.Windows.Forms.ListBox list in dialog.Controls.OfType<System.Windows.Forms.ListBox>())
                    foreach (object item in list.Items.Cast<object>().Where(i => list.GetItemText(i) == "InvoiceDate" || list.GetItemText(i) == "Cards").ToList())
                        list.SelectedItem = item;
                dialog.Controls.OfType<System.Windows.Forms.Button>().First(b => b.DialogResult == System.Windows.Forms.DialogResult.OK).PerformClick();
            }
        }

        /// <summary>Run in the start's domain after the start: the commands on the generated work with's orders and filter.</summary>
        public static class OrdersAndFilterEditing
        {
            public static string Run()
            {
                PatternInstance instance = Generated(out _);
                string text = "";
                foreach (string element in new[] { "orders", "filter" })
                {
                    List<PatternEditorCommand> commands = Commands(instance.PatternPart.SelectSingleElement("//workWith/" + element));
                    text += element + ": " + string.Join(", ", commands.Select(c => c.Text)) + "\n";
                    commands[1].Exec(new CommandData());
                }
                text += "simple orders on " + string.Join(", ", instance.PatternPart.SelectElements("//workWith/orders/simpleOrder").Select(o => ((KBObject)o.Attributes["attribute"]).Name)) + "\n";
                foreach (PatternInstanceElement filter in instance.PatternPart.SelectElements("//workWith/filter/filterAttribute"))
                    text += $"filter {filter.Attributes["name"]} on {((KBObject)filter.Attributes["basedOn"]).Name}\n";
                return text;
            }
        }

        // The custom properties the pattern adds to each element of the sample's instance, asked as the engine asks for an
        // element's properties (by its type in the definition), each read on the element with its default; and its custom type
        // support: the responsive sizes type has its converter and the UI type editor's kind, an unknown type is refused.
        [Fact]
        public void CustomPropertiesAndTypes_AnswerForTheInstanceElements()
        {
            string output = StartDomain.Run(null, "", typeof(CustomProperties), out _);
            Assert.Contains("\nWorkWith: Unique, MasterPageObject, SELDAZOActivityLog, SELDAZOActivityLogDefaultItems, SELDAZOActivityLogItems, SELDAZOActivityLogClass, GenerateRecordCountTextblock, RecordCountCaption, ExposeWorkWithAsIntentResolver, WorkWithIntentResolverDescription (record count: False)\n", output);
            Assert.Contains("\nModes: ExportToCsvEnabled, ExportToCsvCondition, ExportToCsvLayoutObject, ImportFromCsvEnabled,", output);
            Assert.Contains("\nAttribute: CalculatedDescription, conditionalCellClasses, IsMultiLineReportColumn, includeAggregation, AggregateBy, UseInCSVImportExport, AutoResize, Width, Height, ElementRelativePosition,", output);
            Assert.Contains("\nOrders: \n", output);
            Assert.Contains("ResponsiveSizes: converter K2BESResponsiveSizesTypeConverter, editor PatternCustomTypeEditorKindCustom\n", output);
            Assert.Contains("Other: converter (none), editor refused: Unknown customization type: Other.", output);
        }

        /// <summary>Run in the start's domain after the start: the custom properties of the generated instance's elements, by type.</summary>
        public static class CustomProperties
        {
            public static string Run()
            {
                PatternInstance instance = Generated(out PatternDefinition pattern);
                IPatternCustomProperties custom = pattern.Implementation.GetCustomProperties();
                var text = new System.Text.StringBuilder();
                var shown = new HashSet<string>();
                var elements = new List<PatternInstanceElement> { instance.PatternPart.RootElement };
                for (int i = 0; i < elements.Count; i++)
                {
                    elements.AddRange(elements[i].Children);
                    if (!shown.Add(elements[i].Type))
                        continue;
                    var properties = new PatternElementCustomProperties();
                    custom.GetElementProperties(instance, elements[i].Specification, properties);
                    text.Append("\n" + elements[i].Type + ": " + string.Join(", ", properties.Properties.Select(p => p.Name)));
                    if (elements[i].Type == "WorkWith")
                        text.Append(" (record count: " + properties.Properties.Single(p => p.Name == "GenerateRecordCountTextblock").GetDefaultValue(elements[i].Attributes) + ")");
                }
                IPatternCustomTypeSupport types = pattern.Implementation.GetCustomTypeSupport();
                text.Append("\nResponsiveSizes: converter " + types.GetTypeConverter("ResponsiveSizes").GetType().Name + ", editor " + types.GetTypeEditor("ResponsiveSizes").GetType().Name + "\n");
                text.Append("Other: converter " + (types.GetTypeConverter("Other")?.GetType().Name ?? "(none)"));
                try { types.GetTypeEditor("Other"); }
                catch (PatternDefinitionException e) { text.Append(", editor refused: " + e.Message + "\n"); }
                return text.ToString();
            }
        }

        // On the transaction, creating the summary panel (its dialog answered with the model's popover layout) opens the new web
        // component CustomerSummary, with its parameter rule and the layout's content, named by an entity summary made the
        // transaction's first child; the transaction then offers it no more, and the entity summary opens the saved panel.
        [Fact]
        public void EditorCommands_OnTheTransaction_CreateAndOpenItsSummaryPanel()
        {
            string output = StartDomain.Run(typeof(ChooseInvoiceDate), "", typeof(SummaryEditing), out _);
            Assert.Contains("transaction: Restore to KB object defaults None, Create Summary Panel Enabled, Help Enabled, Show Preview Invisible\n", output);
            Assert.Contains("first child entitySummary, panel CustomerSummary, web component Yes, open True, rules parm(In:CustomerId);\n", output);
            Assert.Matches("<Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.LayoutContentNode InternalName=\"LayoutContent\"[^>]* DynamicLayout=\"[^\"]+:\\d+\"", output);
            Assert.Contains("after: Restore to KB object defaults None, Create Summary Panel None, Help Enabled, Show Preview Invisible\n", output);
            Assert.Contains("entitySummary: Restore to KB object defaults None, Create Summary Panel None, Open Summary Panel Enabled, Help Enabled, Show Preview Invisible\nopen: True\n", output);
        }

        /// <summary>Run in the start's domain after the start: the summary panel commands on the generated instance's transaction.</summary>
        public static class SummaryEditing
        {
            public static string Run()
            {
                PatternInstance instance = Generated(out _);
                AddLayout(instance.Model, "PopoverSummary", "Detail", "Popover summary");
                PatternInstanceElement trn = instance.PatternPart.SelectSingleElement("//transaction");
                string text = "transaction: " + States(Commands(trn));
                Commands(trn)[1].Exec(new CommandData());
                PatternInstanceElement summary = trn.Children.First();
                var panel = (Artech.Genexus.Common.Objects.WebPanel)summary.Attributes["summaryPanel"];
                text += $"first child {summary.Name}, panel {panel.Name}, web component {panel.GetPropertyValue("WEB_COMP")}, open {Artech.Architecture.UI.Framework.Services.UIServices.DocumentManager.IsOpenDocument(panel, out _)}, rules {panel.Rules.Source}\n";
                text += panel.Parts.Get<Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart>().SerializedContent + "\n";
                text += "after: " + States(Commands(trn));
                // The panel saved from its document, then opened again from the entity summary.
                panel.Save();
                Artech.Architecture.UI.Framework.Services.UIServices.DocumentManager.CloseDocument(panel);
                List<PatternEditorCommand> commands = Commands(summary);
                text += "entitySummary: " + States(commands);
                commands[2].Exec(new CommandData());
                return text + "open: " + Artech.Architecture.UI.Framework.Services.UIServices.DocumentManager.IsOpenDocument(panel, out _) + "\n";
            }
        }

        /// <summary>A web panel dynamic layout of that type and title, empty, saved in the model.</summary>
        static KBObject AddLayout(KBModel model, string name, string type, string title)
        {
            KBObject layout = KBObject.Create(model, Artech.Architecture.Common.Descriptors.KBObjectDescriptor.Get("DynamicLayoutWeb").Id);
            layout.Name = name;
            layout.SetPropertyValue("SELDAZOObjectDesigner_IsDesignerDynamicLayout", true);
            layout.Parts.Get<Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart>().SerializedContent = "<FormDesignerData GeneratorId='bd7c4dea-c08c-498e-9f27-00d0e8a2c8c6' GeneratorVersion='14.5'>"
                + $"<Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionRootNode InternalName='WebDynamicLayout' LayoutType='{type}' Title='{title}'>"
                + "<Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionUIElementsNode InternalName='Layout' /></Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionRootNode></FormDesignerData>";
            layout.Save();
            return layout;
        }

        // The work with's grid (the grid layout dialog answered with the model's Cards layout): changing the attributes' grid
        // layout replaces them by a layout content of Cards, whose open command opens the layout.
        [Fact]
        public void EditorCommands_OnTheGrid_ChangeItToADynamicLayout()
        {
            string output = StartDomain.Run(typeof(ChooseInvoiceDate), "", typeof(GridLayoutEditing), out _);
            Assert.Contains("attributes: Restore to KB object defaults None, Change Grid Layout Enabled, Add secondary grid view Enabled, Change Report Layout Disabled, Help Enabled, Show Preview Invisible\n", output);
            Assert.Contains("changed: filter, orders, layoutContent Grid Cards\n", output);
            Assert.Contains("layoutContent: Restore to KB object defaults None, Open Dynamic Layout Enabled, Change Grid Layout Enabled, Help Enabled, Show Preview Invisible\nopen: True\n", output);
        }

        /// <summary>Run in the start's domain after the start: the grid layout commands on the generated work with.</summary>
        public static class GridLayoutEditing
        {
            static string Children(PatternInstanceElement element) => string.Join(", ", element.Children.Select(c => c.Name + (c.Name == "layoutContent" ? $" {c.Attributes["code"]} {((KBObject)c.Attributes["dynamicLayout"])?.Name}" : ""))) + "\n";

            public static string Run()
            {
                PatternInstance instance = Generated(out _);
                KBObject cards = AddLayout(instance.Model, "Cards", "Grid", "Cards");
                PatternInstanceElement workWith = instance.PatternPart.SelectSingleElement("//workWith");
                PatternInstanceElement attributes = workWith.Children.Single(c => c.Name == "attributes");
                string text = "attributes: " + States(Commands(attributes));
                Commands(attributes)[1].Exec(new CommandData());
                text += "changed: " + Children(workWith).Replace("modes, ", "");
                PatternInstanceElement content = workWith.Children.Last();
                List<PatternEditorCommand> commands = Commands(content);
                text += "layoutContent: " + States(commands);
                commands[1].Exec(new CommandData());
                return text + "open: " + Artech.Architecture.UI.Framework.Services.UIServices.DocumentManager.IsOpenDocument(cards, out _) + "\n";
            }
        }

        // The editor helper shows the entity manager's components group by its code.
        [Fact]
        public void EditorHelper_ShowsTheComponentsGroupByItsCode()
        {
            string output = StartDomain.Run(null, "", typeof(ComponentsShown), out _);
            Assert.Contains("components: True Component Group (Code: \"Components\")\n", output);
        }

        /// <summary>Run in the start's domain after the start: the generated entity manager's components as the editor shows them.</summary>
        public static class ComponentsShown
        {
            public static string Run()
            {
                PatternInstanceElement components = Generated(out PatternDefinition pattern).PatternPart.SelectSingleElement("//components");
                string caption = "Components";
                System.Drawing.Icon icon = null;
                bool custom = pattern.Implementation.GetInstanceEditorHelper().CustomShowElement(components, ref caption, ref icon);
                return $"{components.Name}: {custom} {caption}\n";
            }
        }

        // An instance stored by version 1.9: the adapter's 2.0 step turns a variable's start value into its onStartValue.
        [Fact]
        public void InstanceVersionAdapter_UpgradesAnOlderInstance()
        {
            string output = StartDomain.Run(null, "", typeof(OlderInstance), out _);
            Assert.Contains("onStartValue: DSP, value: (none)", output);
        }

        /// <summary>Run in the start's domain after the start: an instance stored by version 1.9 read through the pattern.</summary>
        public static class OlderInstance
        {
            public static string Run()
            {
                PatternInstance instance = Stored("1.9", "<variables><variable name='Mode' value='DSP' /></variables>");
                PatternInstanceElement variable = instance.PatternPart.SelectSingleElement("//variable");
                return $"onStartValue: {variable.Attributes["onStartValue"]}, value: {variable.Attributes["value"] ?? "(none)"}\n";
            }
        }

        // An instance of the pattern on a transaction Customer of a new model, stored by the given version (the pattern's own
        // when none) with the given content of its work with, read through the pattern.
        static PatternInstance Stored(string version, string workWith)
        {
            PatternDefinition pattern = PatternEngine.GetPatternDefinition(LanviRa.Utils.Constants.GarroTixGUID);
            KBModel model = new KnowledgeBase("EntityKB", Path.GetTempPath()).DesignModel;
            var instance = new PatternInstance(model, pattern.Id) { Name = "Customer_GarroTix", Parent = new Transaction(model) { Name = "Customer" } };
            instance.PatternPart.SerializedContent = $"<Instance pattern='{pattern.Id}' version='{version ?? pattern.Version.ToString()}'><instance><transaction><workWith>{workWith}</workWith></transaction></instance></Instance>";
            return instance;
        }

        // An instance stored by version 10.81: the adapter's 10.82 step moves a grid condition on a filter's variable to that filter.
        [Fact]
        public void InstanceVersionAdapter_MovesAConditionToItsFilter()
        {
            string output = StartDomain.Run(null, "", typeof(OlderConditions), out _);
            Assert.Contains("condition: CustomerName like &Name;", output);
        }

        /// <summary>Run in the start's domain after the start: an instance stored by version 10.81 with a condition on a filter's variable.</summary>
        public static class OlderConditions
        {
            public static string Run()
            {
                PatternInstance instance = Stored("10.81", "<attributes /><filter><attributes><filterAttribute name='Name' /></attributes>" +
                    "<conditions><condition value='CustomerName like &amp;Name' /></conditions></filter>");
                PatternInstanceElement filter = instance.PatternPart.SelectSingleElement("//filterAttribute");
                return $"condition: {filter.Attributes["condition"]}\n";
            }
        }

        // An instance stored by version 10.83 whose label size has no percentage: the adapter's 10.84 step leaves it as it is.
        [Fact]
        public void InstanceVersionAdapter_KeepsALabelSizeWithoutAPercentage()
        {
            string output = StartDomain.Run(null, "", typeof(OlderLabelSize), out _);
            Assert.Contains("labelSize: <default>", output);
        }

        /// <summary>Run in the start's domain after the start: an instance stored by version 10.83 with a label size of no percentage.</summary>
        public static class OlderLabelSize
        {
            public static string Run()
            {
                PatternInstance instance = Stored("10.83", "<attributes /><fixedData><attributes><attribute name='CustomerName' labelSize='&lt;default&gt;' /></attributes></fixedData>");
                return $"labelSize: {instance.PatternPart.SelectSingleElement("//attribute").Attributes["labelSize"]}\n";
            }
        }

        // An instance read into the pattern's element classes and saved back (as the instance generator does) keeps its
        // actions, and its action's and action group's layout.
        [Fact]
        public void InstanceSave_KeepsTheActionGroupsLayout()
        {
            string output = StartDomain.Run(null, "", typeof(ActionGroupSaved), out _);
            Assert.Contains("<actions><action name=\"A1\" layout=\"InGrid\" /><actionGroup name=\"G\" layout=\"InGrid\"><action name=\"A2\" /></actionGroup></actions>", output);
        }

        /// <summary>Run in the start's domain after the start: an instance with an action group in the grid, loaded and saved.</summary>
        public static class ActionGroupSaved
        {
            public static string Run()
            {
                PatternInstance instance = Stored(null, "<actions><action name='A1' layout='InGrid' /><actionGroup name='G' layout='InGrid'><action name='A2' /></actionGroup></actions>");
                new GarmeLin.GarroTix.GarroTixInstance(instance).SaveTo(instance);
                return instance.PatternPart.SerializedContent + "\n";
            }
        }

        // Settings stored by version 10.80 read through the pattern: the settings adapter's steps up to 14.1 upgrade them.
        [Fact]
        public void SettingsVersionAdapter_UpgradesOlderSettings()
        {
            string output = StartDomain.Run(null, "", typeof(OlderSettings), out _);
            string upgraded = output.Substring(output.IndexOf("exit code"));
            Assert.Contains("<Insert />", upgraded);
            Assert.Contains("<Export Image=\"Export\" showContextHeader=\"true\" />", upgraded);
            Assert.Contains("<Transaction DefaultEditMode=\"Master Detail\" DefaultInsertTitle=\"Insert %1\" GenerateErrorViewerClassRules=\"true\" GeneratePromptRules=\"false\" GenerateFixedSlotForKey=\"False\" />", upgraded);
            Assert.Contains("<Objects Use90TransactionPrefixCompatibility=\"True\" />", upgraded);
            Assert.Contains("<Template /><Transaction", upgraded);
            Assert.Contains("<WorkWithGrid />", upgraded);
            Assert.Contains("<WorkWithTwoPaneRulesLayout />", upgraded);
        }

        /// <summary>Run in the start's domain after the start: settings stored by version 10.80 read through the pattern.</summary>
        public static class OlderSettings
        {
            public static string Run()
            {
                PatternDefinition pattern = PatternEngine.GetPatternDefinition(LanviRa.Utils.Constants.GarroTixGUID);
                var settings = new PatternSettings(new KnowledgeBase("EntityKB", Path.GetTempPath()).DesignModel) { Name = "GarroTixSettings" };
                settings.PatternPart.SerializedContent = $"<Instance pattern='{pattern.Id}' version='10.80'><Config><Objects /><Template ComponentsUIGeneration='TabbedView' />" +
                    "<Transaction DefaultEditMode='TwoPane' DefaultInsertTitle='Insert &lt;TrnDescription&gt;' /><Theme><WorkWith /><SubWorkWith /></Theme>" +
                    "<Grid><WorkWithGrid Page='Ten' /><SubWorkWithGrid /></Grid><StandardActions><Insert Caption='New' /><Export Image='Export' showInSmall='False' /><Report /></StandardActions>" +
                    "<Layout WorkWithLayout='' SubWorkWithLayout='' /></Config></Instance>";
                return settings.PatternPart.SerializedContent + "\n";
            }
        }

        // Settings whose default edit mode is master detail give the transaction's edit mode that default.
        [Fact]
        public void TransactionEditMode_DefaultsToTheSettingsEditMode()
        {
            string output = StartDomain.Run(null, "", typeof(MasterDetailSettings), out _);
            Assert.Contains("edit mode: MasterDetail", output);
        }

        /// <summary>Run in the start's domain after the start: a transaction's edit mode under settings whose default is master detail.</summary>
        public static class MasterDetailSettings
        {
            public static string Run()
            {
                PatternDefinition pattern = PatternEngine.GetPatternDefinition(LanviRa.Utils.Constants.GarroTixGUID);
                KBModel model = new KnowledgeBase("EntityKB", Path.GetTempPath()).DesignModel;
                var settings = new PatternSettings(model) { Name = "GarroTixSettings" };
                settings.PatternPart.SerializedContent = $"<Instance pattern='{pattern.Id}' version='{pattern.Version}'><Config><Transaction DefaultEditMode='Master Detail' /></Config></Instance>";
                settings.Save();
                var trn = new Transaction(model) { Name = "Customer" };
                return "edit mode: " + Jalnora.SELDAZO.Common.GeneralSettingsEditModeProperty.Instance.GetParsedValue(trn) + "\n";
            }
        }

        // The start imports an instance file of the older edition (its plainest form, beside the start's garrotix.config): the
        // import helper converts it to its own format, the instance adapter upgrades it, and the transaction gets its instance.
        [Fact]
        public void ImportInstance_ConvertsAnOlderInstanceFile()
        {
            string output = StartDomain.Run(null, "", out string kb, "import-instance", "GarroTix", Path.Combine(StartDomain.HostDir, "Customer.GarroTix"));
            Assert.Contains("Customer.GarroTix: instance Customer_GarroTix", output);
            var instance = ImportedInstance(kb, out var file);
            var transaction = (System.Xml.XmlElement)instance.SelectSingleNode("Instance/*/transaction");
            Assert.StartsWith(file.SelectSingleNode("//Object[@name='Customer']/@type").Value + ":", transaction.GetAttribute("transaction"));
            Assert.Equal("Apply ES Style", transaction.GetAttribute("updateTransaction"));
            Assert.Equal("EntityManager", transaction.GetAttribute("afterInsert"));
            Assert.Equal("Return to Caller", transaction.GetAttribute("afterDelete"));
            // The main level without a view gets an entity manager with the general component; the adapter's 10.94 step codes its components.
            Assert.Equal("General", ((System.Xml.XmlElement)transaction.SelectSingleNode("entityManager/components/general")).GetAttribute("code"));
            Assert.Equal("components", ((System.Xml.XmlElement)transaction.SelectSingleNode("entityManager/components")).GetAttribute("code"));
            // The entity manager the import adds gives its name and master page the default marker, not the marker's escaped text.
            Assert.DoesNotContain(instance.SelectNodes("//@*").Cast<System.Xml.XmlNode>(), a => a.Value == "&lt;default&gt;");
            Assert.NotNull(file.SelectSingleNode("//Object[@name='K2BConversionDummyObject']"));

            // Imported again beside an entity summary added to the instance (it bears no file's mark), the file converts; one that
            // names a transaction the knowledge base lacks stops on the engine's message.
            output = StartDomain.Run(null, "<Object type=\"PatternInstance\" name=\"Customer_GarroTix\"><Part type=\"PatternInstance\"><![CDATA[<Instance pattern=\"" +
                LanviRa.Utils.Constants.GarroTixGUID + "\" parent=\"Customer\"><instance><transaction updateTransaction=\"Apply ES Style\"><entitySummary /></transaction></instance></Instance>]]></Part></Object>",
                out _, "import-instance", "GarroTix", Path.Combine(StartDomain.HostDir, "Customer.GarroTix"));
            Assert.Contains("Customer.GarroTix: instance Customer_GarroTix", output);
            output = StartDomain.Run(null, "", out _, "import-instance", "GarroTix", OlderInstanceFile("<instance><transaction name='Nope' /></instance>"));
            Assert.Contains("The object 'Nope' of the instance file is not in the knowledge base", output);
        }

        // The knowledge base file the start wrote, and the instance part of the transaction's imported instance in it.
        static System.Xml.XmlDocument ImportedInstance(string kb, out System.Xml.XmlDocument file)
        {
            file = new System.Xml.XmlDocument();
            file.LoadXml(kb);
            var instance = new System.Xml.XmlDocument();
            instance.LoadXml(file.SelectSingleNode("//Object[@name='Customer_GarroTix']/Part").InnerText);
            return instance;
        }

        // Writes an instance file of the older edition, beside a copy of the start's garrotix.config, in a folder of its own.
        static string OlderInstanceFile(string xml)
        {
            string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), $"Import_{Guid.NewGuid():N}")).FullName;
            File.Copy(Path.Combine(StartDomain.HostDir, "garrotix.config"), Path.Combine(folder, "garrotix.config"));
            File.WriteAllText(Path.Combine(folder, "Customer.GarroTix"), xml);
            return Path.Combine(folder, "Customer.GarroTix");
        }

        // An instance file of the older edition whose general tab links an attribute to no web panel and has an action with an
        // "or" condition: the import reports the link on the general component and limits the whole condition to display mode;
        // its view's SetWebComponent code goes into LoadAllTabs before the tab is added, its begin and end code on lines of
        // their own.
        [Fact]
        public void ImportInstance_LimitsTheGeneralActionsToDisplayMode()
        {
            string instanceFile = OlderInstanceFile("<instance updateTransaction='Apply K2BWW Style' generateSlotsForFK='False' afterInsert='Go to view' afterUpdate='Go to view' afterDelete='Continue in transaction'>" +
                "<transaction name='Customer' /><level name='Customer'><view caption='Customer' masterPage='&lt;default&gt;'><tabs>" +
                "<tab type='Tabular' name='General' description='' wcname='TblCustomer' condition=''><attributes><attribute name='CustomerName' autolink='True' description='Name'><link /></attribute></attributes>" +
                "<actions><action name='Other' gxobject='' condition='&amp;A = 1 or &amp;B = 2' /><action name='Either' gxobject='' condition='udp(&amp;A) or udp(&amp;B)' />" +
                "<action name='Valid' gxobject='' condition='Trn.udp(Max(&amp;A, 1))' /></actions></tab></tabs>" +
                "<events><event type='Subroutine' name=\"'LoadAllTabs'\" endCode='&amp;TabOptions.Add(&amp;TabOption)' /><event type='Subroutine' name=\"'SetWebComponent'\" beginCode='&amp;A = 1' endCode='&amp;B = 2' /></events></view></level></instance>");
            string output = StartDomain.Run(null, "", out string kb, "import-instance", "GarroTix", instanceFile);
            Assert.Contains("Customer.GarroTix: instance Customer_GarroTix", output);
            var instance = ImportedInstance(kb, out _);
            var general = (System.Xml.XmlElement)instance.SelectSingleNode("//entityManager/components/general[@wcname='TblCustomer']");
            Assert.Equal("(&A = 1 or &B = 2) and (&Mode = K2BTrnMode.Display)", ((System.Xml.XmlElement)general.SelectSingleNode("actions/action")).GetAttribute("condition"));
            // Two udp calls are no call of their own; one call, whatever its arguments hold, is compared with true.
            Assert.Equal("(udp(&A) or udp(&B)) and (&Mode = K2BTrnMode.Display)", ((System.Xml.XmlElement)general.SelectSingleNode("actions/action[@name='Either']")).GetAttribute("condition"));
            Assert.Equal("(Trn.udp(Max(&A, 1)) = K2BBoolean.True) and (&Mode = K2BTrnMode.Display)", ((System.Xml.XmlElement)general.SelectSingleNode("actions/action[@name='Valid']")).GetAttribute("condition"));
            Assert.Contains("Link to web panel  not found.", ((System.Xml.XmlElement)general.SelectSingleNode("GeneXus90ErrorToFixInConversion")).GetAttribute("errorMessage"));
            Assert.EndsWith("\n&A = 1\n&B = 2\n&Tabs.Add(&Tab)", ((System.Xml.XmlElement)instance.SelectSingleNode("//entityManager/events/eventOrSub[@name='LoadAllTabs']")).GetAttribute("endCode"));
        }

        // An instance file of the older edition whose two levels have work withs (selections) exporting to Excel, the main
        // level's with an action named Insert whose image is a web address, a combo action, a web component, a variable on a
        // domain and one on an attribute (its name ending in a space, as old files hold) and event code. The import keeps each
        // variable's type, the combo action's layout and the section's right alignment ("Right"), makes the image an external
        // one, renames the action in its event code only where the name stands alone, leaves calls whose name merely ends in
        // the domain's, and renames each level's old export to that level's new one.
        [Fact]
        public void ImportInstance_ConvertsTheWorkWithsOfTheLevels()
        {
            string instanceFile = OlderInstanceFile("<instance updateTransaction='Apply K2BWW Style' generateSlotsForFK='False' afterInsert='Go to view' afterUpdate='Go to view' afterDelete='Continue in transaction'>" +
                "<transaction name='Customer' /><level name='Customer'><selection isMain='True' description='Customers' caption='Customers' masterPage='&lt;default&gt;'><actions>" +
                "<action name='Insert' gxobject='' condition='' image='http://example.com/icons/AddCustomer.png' /><action name='Excel' gxobject='' condition='' />" +
                "<comboAction name='More' Layout='Top' condition=''><action name='Other' gxobject='' condition='' Layout='Bottom' /></comboAction></actions>" +
                "<componentSection type='WebComponent' layout='Top' align='&lt;default&gt;' gxobject='' />" +
                "<variables><variable name='Total' sdt='Amount' value='' /><variable name='CustomerName ' sdt='' domain='' value='' /></variables>" +
                "<events><event type='Event' name='Start' beginCode='&amp;Mode = TrnMode.Insert&#10;&amp;InsertDate = Today()&#10;&amp;Total = GetAmount()' endCode='' /></events></selection></level>" +
                "<level name='Invoice'><selection isMain='False' description='Invoices' caption='Invoices' masterPage='&lt;default&gt;'><actions><action name='Excel' gxobject='' condition='' /></actions></selection></level></instance>");
            string output = StartDomain.Run(null, "<Object type=\"Domain\" name=\"Amount\" /><Object type=\"Procedure\" name=\"PSPACustomerE\" /><Object type=\"Procedure\" name=\"PSPAInvoiceE\" />",
                out string kb, "import-instance", "GarroTix", instanceFile);
            Assert.Contains("Customer.GarroTix: instance Customer_GarroTix", output);
            var instance = ImportedInstance(kb, out var file);
            string Reference(string name) => file.SelectSingleNode($"//Object[@name='{name}']/@type")?.Value + ":";
            var workWith = (System.Xml.XmlElement)instance.SelectSingleNode("//workWith[@description='Customers']");
            Assert.StartsWith(Reference("Amount"), ((System.Xml.XmlElement)workWith.SelectSingleNode("variables/variable[@name='Total']")).GetAttribute("basedOn"));
            Assert.StartsWith(Reference("CustomerName"), ((System.Xml.XmlElement)workWith.SelectSingleNode("variables/variable[@name='CustomerName']")).GetAttribute("basedOn"));
            Assert.Equal("Bottom", ((System.Xml.XmlElement)workWith.SelectSingleNode("actions/actionGroup/action[@name='Other']")).GetAttribute("layout"));
            Assert.Equal("Right", ((System.Xml.XmlElement)workWith.SelectSingleNode("formSection/webComponent")).GetAttribute("align"));
            Assert.StartsWith(Reference("AddCustomer"), ((System.Xml.XmlElement)workWith.SelectSingleNode("actions/action[@name='UserInsert']")).GetAttribute("image"));
            Assert.Equal("&Mode = TrnMode.Insert\n&InsertDate = Today()\n&Total = GetAmount()", ((System.Xml.XmlElement)workWith.SelectSingleNode("events/eventOrSub[@name='Start']")).GetAttribute("beginCode"));
            Assert.NotNull(file.SelectSingleNode("//Object[@name='ExportWWCustomer']"));
            Assert.NotNull(file.SelectSingleNode("//Object[@name='ExportSelInvoice']"));
        }

        // The settings validator the pattern hands out reports each automatic rule template whose name or name expression is
        // not valid, at the template, and refuses the settings.
        [Fact]
        public void SettingsValidator_ReportsBadRuleTemplates()
        {
            string output = StartDomain.Run(null, "", typeof(BadSettings), out _);
            Assert.Contains("valid: False\n", output);
            Assert.Contains("Automatic rule template name is not valid. It should end with _init, _load, _enter, _width or _refresh. 1rule (Config/Transaction/AutomaticRuleTemplate)", output);
            Assert.Contains("Automatic rule template regular expression is not valid.", output);
        }

        /// <summary>Run in the start's domain after the start: settings with a bad rule template validated.</summary>
        public static class BadSettings
        {
            public static string Run()
            {
                PatternDefinition pattern = PatternEngine.GetPatternDefinition(LanviRa.Utils.Constants.GarroTixGUID);
                var settings = new PatternSettings(new KnowledgeBase("EntityKB", Path.GetTempPath()).DesignModel) { Name = "GarroTixSettings" };
                settings.PatternPart.SerializedContent = $"<Instance pattern='{pattern.Id}' version='{pattern.Version}'><Config><Transaction><AutomaticRuleTemplate name='1rule' nameMatchRegex='(' /></Transaction></Config></Instance>";
                var output = new Artech.Common.Diagnostics.OutputMessages();
                string text = "valid: " + pattern.Implementation.GetSettingsValidator().Validate(settings, output) + "\n";
                return text + Positioned(output);
            }
        }

        // Deleting the instance (as the start's delete-instance): the delete process takes the pattern's fixed slots out of the
        // transaction's rules and events, keeping its own code; the objects the instance generated go with it.
        [Fact]
        public void Delete_ClearsTheTransaction()
        {
            string output = StartDomain.Run(null, "", typeof(InstanceDelete), out _);
            Assert.Contains("rules: [error('No name') if CustomerName.IsEmpty();]", output);
            Assert.Contains("events: [Event Start\nEndEvent]", output);
            Assert.Contains("left: Customer_GarroTix False, WWCustomer False", output);
        }

        /// <summary>Run in the start's domain after the start: the transaction's instance deleted, its fixed slots and work with there as a build leaves them.</summary>
        public static class InstanceDelete
        {
            public static string Run()
            {
                PatternInstance instance = Generated(out _);
                var trn = (Transaction)instance.Parent;
                trn.Rules.Source = "//+ K2BES.Rules.Fixed\nparm(in: &Mode);\n//-\nerror('No name') if CustomerName.IsEmpty();";
                trn.Events.Source = "Event Start\nEndEvent\n//+ K2BES.Events.Fixed\nEvent 'DoCancel'\nEndEvent\n//-";
                KBObject workWith = KBObject.Create(trn.Model, Artech.Genexus.Common.ObjClass.WebPanel);
                workWith.Name = "WWCustomer";
                workWith.Save();
                PatternEngine.Delete(instance);
                bool Left(string name) => trn.Model.Objects.GetByName(name).Any();
                return $"rules: [{trn.Rules.Source.Trim().Replace("\r\n", "\n")}]\nevents: [{trn.Events.Source.Trim().Replace("\r\n", "\n")}]\n" +
                    $"left: Customer_GarroTix {Left("Customer_GarroTix")}, WWCustomer {Left("WWCustomer")}\n";
            }
        }

        // The instance cache gives the model's instances of the pattern, fast loaded (as the menu pattern's scan reads them):
        // the transaction's instance with its work with.
        [Fact]
        public void InstanceCache_GivesTheModelsInstances()
        {
            string output = StartDomain.Run(null, "", typeof(CachedInstances), out _);
            Assert.Contains("cached: Customer WWCustomer\n", output);
        }

        /// <summary>Run in the start's domain after the start: the instances the cache gives once the transaction's is saved.</summary>
        public static class CachedInstances
        {
            public static string Run() => "cached: " + string.Join(" | ", GarmeLin.GarroTix.GarroTixCache.AllInstances(Generated(out _).Model)
                .SelectMany(i => i.Transactions).Select(t => t.TransactionName + " " + string.Join(",", t.WorkWiths.Select(w => w.Name)))) + "\n";
        }
}
}
