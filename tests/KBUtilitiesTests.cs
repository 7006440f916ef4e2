using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Helpers.IO;
using Jalnora.SELDAZO.Common.Entities;
using Context = LanviRa.Utils.Context;
using LanviRa.Utils.PropertiesDefinition;
using Xunit;

namespace Tests
{
    // The KB utilities (018): their build tasks run from the start on the sample, and 019's Context finds UXHelper in
    // the packages folder. 018 builds against 006, which the tests stand in (DesignerTestGenerator), so it is run
    // through the start like 006.
    public class KBUtilitiesTests
    {
        static string RunTask(string kbFile, string task, string folder = "GAMIntegration", string assignments = "")
        {
            string output = WebPanelDesignerTests.RunStart(kbFile, "task", $"LanviRa.KBUtilities.{folder}.{task}", assignments);
            Assert.Contains($"Task {task} succeeded", output);
            return output;
        }

        static string SecurityLevelOf(string kbFile, string objectName)
        {
            Match m = Regex.Match(File.ReadAllText(kbFile), $"name=\"{objectName}\"(?:(?!</Object>).)*?<Name>IntegratedSecurityLevel</Name>\\s*<Value>([^<]*)</Value>", RegexOptions.Singleline);
            return m.Success ? m.Groups[1].Value : null;
        }

        [Fact]
        public void SetAuthenticationToDataproviders_SetsTheSampleDataProviderToLow_AndASecondRunChangesNothing()
        {
            string kbFile = WebPanelDesignerTests.CopyOfSample();

            Assert.Contains("Data provider CustomerData changed.", RunTask(kbFile, "SetAuthenticationToDataproviders"));
            Assert.Equal("SecurityLow", SecurityLevelOf(kbFile, "CustomerData"));

            Assert.Contains("There are 1 dataproviders. 0 of them", RunTask(kbFile, "SetAuthenticationToDataproviders"));
        }

        [Fact]
        public void SetAuthToNoneForNotGeneratedObjects_ChangesOnlyTheWebPanelThatIsNotGenerated()
        {
            string kbFile = WebPanelDesignerTests.CopyOfSample();

            string output = RunTask(kbFile, "SetAuthToNoneForNotGeneratedObjects");

            Assert.Contains("Web panel CustomerSelection changed.", output);
            Assert.Contains("1 web panels are not generated.", output);
            Assert.Equal("SecurityNone", SecurityLevelOf(kbFile, "CustomerSelection"));
            Assert.Null(SecurityLevelOf(kbFile, "CustomerList"));
        }

        [Fact]
        public void ConvertToWebPanelDesigner_TurnsTheSampleGridWithItsOrdersAndConditionsIntoADesignerTree_AndLeavesAPanelThatHasADesigner()
        {
            string kbFile = WebPanelDesignerTests.CopyOfSample();

            Assert.Contains("Billing.InvoiceSelection\n", RunTask(kbFile, "CanConvertToWebPanelDesigner", "MigrationUtils").Replace("\r", ""));
            string output = RunTask(kbFile, "ConvertToWebPanelDesigner", "MigrationUtils", "ObjectsList=CustomerList,Billing.InvoiceSelection");

            Assert.Contains("Web panel CustomerList cannot be converted.", output);
            string designer = System.Net.WebUtility.HtmlDecode(WebPanelDesignerTests.ObjectText(kbFile, "InvoiceSelection"));
            // The web form's grid with its two attribute columns, and its orders "InvoiceDate; (InvoiceId)" read by 017's parser.
            Assert.Matches("<[^>]*GridNode InternalName=\"Grid1\"[^>]*><[^>]*GridColumnsNode[^>]*><[^>]*AttributeNode InternalName=\"InvoiceId\"", designer);
            // Its conditions: one with no "when" stays the grid's, one whose "when" names a variable becomes a free-style filter.
            Assert.Matches("GridNode InternalName=\"Grid1\" [^>]*Conditions=\"InvoiceId = 1;", designer);
            Assert.Matches("<[^>]*FiltersNode[^>]*><[^>]*VariableNode InternalName=\"Day\" [^>]*Type=\"FreeStyle\" Condition=\"InvoiceDate = &amp;Day when not &amp;Day.IsEmpty\\(\\);\" />", designer);
            string date = Regex.Match(designer, "AttributeNode InternalName=\"InvoiceDate\" Attribute=\"([^\"]*)\"").Groups[1].Value;
            string id = Regex.Match(designer, "AttributeNode InternalName=\"InvoiceId\" Attribute=\"([^\"]*)\"").Groups[1].Value;
            Assert.Contains($"<Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.OrdersNode InternalName=\"Orders\" InternalNameUsedInGenerator=\"\"><Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.SimpleOrderNode InternalName=\"SimpleOrder\" InternalNameUsedInGenerator=\"\" Attribute=\"{date}\" Direction=\"Ascending\" /><Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.SimpleOrderNode InternalName=\"SimpleOrder\" InternalNameUsedInGenerator=\"\" Attribute=\"{id}\" Direction=\"Descending\" /></Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.OrdersNode>", designer);
            // The sample's variables, read from the file (the filter's Day is a date: its domain is made from its type), are the
            // converted panel's, written back.
            Assert.DoesNotContain("Variable Day is not defined", output);
            Assert.Contains("name=\"DATE_8_0\"", File.ReadAllText(kbFile));
            Assert.Contains("<Part type=\"a7e1c0de-0000-4000-9000-000000000001\"><Variables><Variable Name=\"Day\" Type=\"DATE\" Length=\"8\" Decimals=\"0\" /><Variable Name=\"Total\" Type=\"NUMERIC\" Length=\"10\" Decimals=\"2\" /><Variable Name=\"InvoiceIds\" Attribute=\"InvoiceId\" IsCollection=\"true\" /></Variables></Part>", designer);
        }

        // 004's command converts a new web panel (its form the multi-form a new object gets): its designer part is written.
        [Fact]
        public void ConvertWebForm2WPDesigner_ConvertsTheNewWebPanelCustomerSelection()
        {
            string kbFile = WebPanelDesignerTests.CopyOfSample();

            Assert.Contains("Ran ConvertWebForm2WPDesigner", WebPanelDesignerTests.RunStart(kbFile, "command", "ConvertWebForm2WPDesigner", "CustomerSelection"));
            Assert.Matches("&lt;FormDesignerData [^<]*&lt;Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.WebFormNode InternalName=\"WebForm\"", WebPanelDesignerTests.ObjectText(kbFile, "CustomerSelection"));
        }

        static string CustomerEntry(string kbFile) => WebPanelDesignerTests.ObjectText(kbFile, "CustomerEntry");

        // The sample's CustomerEntry, designed from a non-responsive form, names in its events the text block that labelled its
        // attribute there: both tasks point it at the label of the attribute's node, once.
        [Fact]
        public void ConverterTasks_PointTheNonResponsiveAttributeLabelAtTheLabelOfTheAttributeNode_Once()
        {
            string kbFile = WebPanelDesignerTests.CopyOfSample();

            Assert.Contains("CustomerEntry: the references to attribute labels", RunTask(kbFile, "ConvertWebPanelDesignerComponentsTask", "MigrationUtils"));
            Assert.Contains("TextBlock_var_CustomerName.Caption = !\"Name\"", CustomerEntry(kbFile));
            Assert.DoesNotContain("CustomerEntry:", RunTask(kbFile, "TextblocksFromNonRWDConverterTask", "MigrationUtils"));
        }

        // 004's ExecuteMigrationFromHTMLUtils: in CustomerEntry, a non-responsive panel, the reference to a default-named text
        // block no node holds is commented; the label reference is left.
        [Fact]
        public void MigrationFromHTMLUtils_CommentsTheReferenceToADefaultNamedControlOfTheNonResponsivePanel()
        {
            string kbFile = WebPanelDesignerTests.CopyOfSample();

            Assert.Contains("Ran ExecuteMigrationFromHTMLUtils", WebPanelDesignerTests.RunStart(kbFile, "command", "ExecuteMigrationFromHTMLUtils"));
            string panel = CustomerEntry(kbFile);
            Assert.Contains("// TODO: Following line modified in migration to RWD. Check if further actions are necessary.\n//Textblock1.Visible = False", panel.Replace("\r", ""));
            Assert.Contains("\tTextBlockCustomerName.Caption", panel);
        }

        [Fact]
        public void ContextFindsUXHelperInThePackagesFolder_WhereTheOrionFamilyIsAnOrionInteraction()
        {
            // The start's build puts LanviRa.KBUtilities.dll in its packages folder; this process's packages folder gets it the same way.
            Directory.CreateDirectory(PathHelper.PackagesPath);
            File.Copy(Path.Combine(StartDomain.HostDir, "Packages", "LanviRa.KBUtilities.dll"), Path.Combine(PathHelper.PackagesPath, "LanviRa.KBUtilities.dll"), true);
            string dir = Path.Combine(Path.GetTempPath(), "KBUtilitiesTests_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            var kb = new KnowledgeBase("KBUtilitiesKB", dir);
            new Module(kb.DesignModel) { Name = Module.RootName }.Save();
            SELDAZOGeneralSettings settings = SELDAZOGeneralSettings.Get(kb.DesignModel);

            DesignSystemFamilyProperty.Instance.SetValue(settings, DesignSystemFamily.SELDAZOFlat);
            Assert.False(Context.IsUsingOrionInteraction(kb.DesignModel));

            DesignSystemFamilyProperty.Instance.SetValue(settings, DesignSystemFamily.SELDAZOOrion);
            Assert.True(Context.IsUsingOrionInteraction(kb.DesignModel));
        }
    
        // In the start's domain, after the start: the style that the design system configuration service (set by the package
        // the start created) gives the knowledge base the start opened; then the package created again.
        public static class DesignStyleAfterStart
        {
            public static string Run()
            {
                LanviRa.Utils.Services.CommonServices.DSCService.GetDefaultDesignStyle(UIServices.KB.CurrentKB.DesignModel, out LanviRa.Utils.StyleTypes type, out string name);
                if (((Artech.Architecture.Common.Services.OutputService)Artech.Architecture.Common.Services.CommonServices.Output).GetLines(Artech.Architecture.Common.Services.OutputService.DefaultOutputId).Any(l => l.Contains("service not loaded")))
                    return "the service was reported not loaded";
                try { new LanviRa.KBUtilities.Package().Initialize(null); }
                catch (Exception e) { return $"design style {type} {name}\nsecond package: {e.Message}"; }
                return $"design style {type} {name}\nsecond package initialized";
            }
        }

        // In the start's domain, after the start: the basic objects' resources check, as the design system wizard runs it
        // with the service's style, and the objects it added.
        public static class ResourcesCheckAfterStart
        {
            public static string Run()
            {
                KBModel model = UIServices.KB.CurrentKB.DesignModel;
                int objects = model.Objects.GetAll().Count();
                LanviRa.Utils.Services.CommonServices.DSCService.GetDefaultDesignStyle(model, out LanviRa.Utils.StyleTypes type, out string name);
                bool changed = LanviRa.KBUtilities.BasicObjectsManagment.CheckAndUpdateAllResources(model, type, name);
                return $"resources changed {changed}, {model.Objects.GetAll().Count() - objects} objects added";
            }
        }

        [Fact]
        public void ThePackageTheStartCreates_SetsTheServiceThatGivesTheSampleItsDesignSystem_Once()
        {
            string output = StartDomain.Run(null, "", typeof(DesignStyleAfterStart), out _);

            Assert.Contains("Created and initialized package LanviRa.KBUtilities", output);
            // The sample's general settings keep the default family, SELDAZOFlat, whose theme the packages' Resources.xml lists.
            Assert.Contains("design style Theme SELDAZOFlat", output);
            Assert.Contains("second package: DSCService is already set", output);
        }

        // The sample with its design system object in place: the theme step finds it (no theme is imported, the service
        // is not asked to set a style), and the designer's and the entity services pattern's resources are current; the mandatory
        // user controls module (001's Modules.xml), which the sample lacks, brings its 22 user controls.
        [Fact]
        public void CheckAndUpdateAllResources_LeavesASampleThatHoldsItsDesignSystemAsItIs()
        {
            string output = StartDomain.Run(null, "<Object type=\"DesignSystem\" name=\"SELDAZOFlat\" description=\"Flat\" />", typeof(ResourcesCheckAfterStart), out _);

            Assert.Contains("resources changed False, 22 objects added", output);
        }

        // The bare sample gets the default family's theme from its package, the master page made from the theme's, and both
        // referenced as the style of the master page and of the general settings.
        [Fact]
        public void SetDesignStyle_OnTheBareSample_ImportsTheThemeAndMakesAMasterPageOfThatStyle()
        {
            string kbFile = WebPanelDesignerTests.CopyOfSample();

            RunTask(kbFile, "SetDesignStyle", "DesignSystemConfiguration", "StyleName=SELDAZOFlat");

            string kb = File.ReadAllText(kbFile);
            Match theme = Regex.Match(kb, "<Object type=\"([^\"]*)\"[^>]*name=\"SELDAZOFlat\"");
            Assert.True(theme.Success);
            string style = theme.Groups[1].Value + ":\\d+";
            Assert.Matches($"name=\"K2BT_MasterPage\"(?:(?!</Object>).)*<Name>Theme</Name>\\s*<Value>{style}</Value>", kb.Replace("\n", ""));
            Assert.Matches($"name=\"SELDAZOGeneralSettings\"(?:(?!</Object>).)*<Name>ResponsiveTheme</Name>\\s*<Value>{style}</Value>", kb.Replace("\n", ""));
            // The wizard state's layout preview installs the user controls it needs.
            Assert.Contains("name=\"K2BT_ModalWindow\"", kb);
        }

        // 019's Integration loads AuditIntegration from the packages folder (as an import of entity services instances
        // reaches it), whose update of the resources turns the tool on in the model.
        [Fact]
        public void IntegrationUpdateAllResources_RunsTheAuditIntegrationOfThePackagesFolder()
        {
            Assert.Contains("status Inactive, updated True, status Active", StartDomain.Run(null, "", typeof(IntegrationAfterStart), out _));
        }

        public static class IntegrationAfterStart
        {
            public static string Run()
            {
                KBModel model = UIServices.KB.CurrentKB.DesignModel;
                var status = Jalnora.SELDAZO.Common.PropertyDefinitions.LanviRaInstallationStatusProperty.Instance;
                string before = $"status {status.GetValue(model)}";
                return $"{before}, updated {LanviRa.Utils.Integration.UpdateAllResources(model)}, status {status.GetValue(model)}";
            }
        }

        // Converting a work-with transaction to entity services: 004's command ConvertWWToK2BES, run by the start on the sample
        // (whose Customer has no work with), then in the start's domain, through the command targets, on Customer given a
        // work-with instance: the instance of the pattern part's entity services item is saved with the work with's first level.
        [Fact]
        public void ConvertWWToK2BES_TurnsTheCustomerWorkWithIntoAnEntityServicesInstance_AndDeletesTheWorkWith()
        {
            string output = StartDomain.Run(null, "", typeof(WorkWithConversion), out _, "command", "ConvertWWToK2BES", "Customer");
            Assert.Contains("Ran ConvertWWToK2BES", output);
            Assert.Contains("ran True, work with left False, entity services Customer_GarroTix", output);
            Assert.Contains("<workWith caption=\"Customers\" conditions=\"\" isMain=\"True\"><modes Insert=\"False\" Update=\"True\"", output);
            Assert.Single(Regex.Matches(output, "<attribute attributeReference=").Cast<Match>());
        }

        // An objects list file with an empty line between its entries: the empty line is skipped and the panel converted.
        [Fact]
        public void ConvertToWebPanelDesigner_SkipsAnEmptyLineOfTheObjectsListFile()
        {
            string kbFile = WebPanelDesignerTests.CopyOfSample();
            string list = Path.Combine(Path.GetTempPath(), $"objects_{Guid.NewGuid():N}.txt");
            File.WriteAllText(list, "CustomerList\n\nBilling.InvoiceSelection\n");

            RunTask(kbFile, "ConvertToWebPanelDesigner", "MigrationUtils", "ObjectsListFile=" + list);

            Assert.Contains("GridNode InternalName=\"Grid1\"", System.Net.WebUtility.HtmlDecode(WebPanelDesignerTests.ObjectText(kbFile, "InvoiceSelection")));
        }

        // A reference to a default-named control after other code on its line: the whole line is commented, under the TODO.
        [Fact]
        public void MigrationFromHTMLUtils_CommentsTheWholeLineOfAReferenceAfterOtherCode()
        {
            string kbFile = WebPanelDesignerTests.CopyOfSample();
            File.WriteAllText(kbFile, File.ReadAllText(kbFile).Replace("\tTextblock1.Visible = False", "\t&amp;Shown = Textblock1.Visible"));

            Assert.Contains("Ran ExecuteMigrationFromHTMLUtils", WebPanelDesignerTests.RunStart(kbFile, "command", "ExecuteMigrationFromHTMLUtils"));
            Assert.Contains("\t// TODO: Following line modified in migration to RWD. Check if further actions are necessary.\n//&amp;Shown = Textblock1.Visible", CustomerEntry(kbFile).Replace("\r", ""));
        }

        // The work with's grid order (descending CustomerName) is the entity services work with's order.
        [Fact]
        public void ConvertWWToK2BES_KeepsTheOrdersOfTheWorkWith()
        {
            string output = StartDomain.Run(null, "", typeof(WorkWithOrdersConversion), out _);
            Assert.Contains("ran True", output);
            Assert.Matches("<workWith [^>]*>.*<orders><order name=\"Order0\"><attribute attributeReference=\"[^\"]*\" ascending=\"False\"", output);
        }

        public static class WorkWithOrdersConversion
        {
            static Artech.Packages.Patterns.Objects.PatternInstanceElement Add(Artech.Packages.Patterns.Objects.PatternInstanceElement parent, string name, params (string, object)[] values) => WorkWithConversion.Add(parent, name, values);

            public static string Run()
            {
                KBModel model = UIServices.KB.CurrentModel;
                var trn = model.Objects.GetByName("Customer").OfType<Artech.Genexus.Common.Objects.Transaction>().Single();
                var ww = new Artech.Packages.Patterns.Objects.PatternInstance(model) { Name = "WorkWithCustomer", Parent = trn };
                ww.PatternPart.Definition = new Artech.Packages.Patterns.PatternDefinition(Jalnora.SELDAZO.Common.Helpers.LanviRaPatternsConstants.PatternsGuids.WorkWithGUID, "WorkWith");
                ww.PatternPart.RootElement = new Artech.Packages.Patterns.Objects.PatternInstanceElement("instance");
                var selection = Add(Add(Add(ww.PatternPart.RootElement, "transaction", ("Transaction", trn)), "level"), "selection", ("Caption", "Customers"));
                var name = Artech.Genexus.Common.Objects.Attribute.Get(model, "CustomerName");
                Add(Add(selection, "attributes"), "attribute", ("Attribute", name));
                Add(Add(Add(selection, "orders"), "order"), "attribute", ("Attribute", name), ("Ascending", "false"));
                foreach (string list in new[] { "modes", "actions", "parameters" })
                    Add(selection, list);
                ww.Save();

                bool ran = Artech.Architecture.UI.Framework.Packages.AbstractPackageUI.Exec(new Artech.Common.Framework.Commands.CommandKey(new Guid("EAC2F8AA-8590-11E2-9EA1-176D6188709B"), "ConvertWWToK2BES"), new Artech.Common.Framework.Commands.CommandData(new object[] { "Customer" }), null);
                var root = new System.Xml.XmlDocument().CreateElement("root");
                Artech.Packages.Patterns.Objects.PatternInstance.Get(trn, Jalnora.SELDAZO.Common.K2BPattern.EntityServices.Guid).PatternPart.RootElement.ToXml(root);
                return $"ran {ran}\n{root.OuterXml}";
            }
        }

        public static class WorkWithConversion
        {
            internal static Artech.Packages.Patterns.Objects.PatternInstanceElement Add(Artech.Packages.Patterns.Objects.PatternInstanceElement parent, string name, params (string, object)[] values)
            {
                var element = new Artech.Packages.Patterns.Objects.PatternInstanceElement(name);
                foreach ((string key, object value) in values)
                    element.Attributes.SetPropertyValue(key, value);
                parent.Children.Add(element);
                return element;
            }

            public static string Run()
            {
                KBModel model = UIServices.KB.CurrentModel;
                var trn = model.Objects.GetByName("Customer").OfType<Artech.Genexus.Common.Objects.Transaction>().Single();
                Guid wwGuid = Jalnora.SELDAZO.Common.Helpers.LanviRaPatternsConstants.PatternsGuids.WorkWithGUID;
                var ww = new Artech.Packages.Patterns.Objects.PatternInstance(model) { Name = "WorkWithCustomer", Parent = trn };
                ww.PatternPart.Definition = new Artech.Packages.Patterns.PatternDefinition(wwGuid, "WorkWith");
                ww.PatternPart.RootElement = new Artech.Packages.Patterns.Objects.PatternInstanceElement("instance");
                var level = Add(Add(ww.PatternPart.RootElement, "transaction", ("Transaction", trn)), "level");
                var selection = Add(level, "selection", ("Caption", "Customers"), ("IsMain", "true"));
                Add(selection, "modes", ("Insert", "false"));
                Add(Add(selection, "attributes"), "attribute", ("Attribute", Artech.Genexus.Common.Objects.Attribute.Get(model, "CustomerName")));
                foreach (string list in new[] { "orders", "actions", "parameters" })
                    Add(selection, list);
                ww.Save();

                bool ran = Artech.Architecture.UI.Framework.Packages.AbstractPackageUI.Exec(new Artech.Common.Framework.Commands.CommandKey(new Guid("EAC2F8AA-8590-11E2-9EA1-176D6188709B"), "ConvertWWToK2BES"), new Artech.Common.Framework.Commands.CommandData(new object[] { "Customer" }), null);
                var es = Artech.Packages.Patterns.Objects.PatternInstance.Get(trn, Jalnora.SELDAZO.Common.K2BPattern.EntityServices.Guid);
                var root = new System.Xml.XmlDocument().CreateElement("root");
                es.PatternPart.RootElement.ToXml(root);
                return $"ran {ran}, work with left {Artech.Packages.Patterns.Objects.PatternInstance.Get(trn, wwGuid) != null}, entity services {es.Name}\n{root.OuterXml}";
            }
        }
    }
}
