using System;
using System.Linq;
using System.Windows.Forms;
using Artech.Architecture.UI.Framework.Services;
using LanviRa.Utils.PredefinedOptionsWizard;
using LanviRa.Utils.UI.Controls;
using LanviRa.Utils.UI.HtmlWizard;
using LanviRa.Utils.UI.HtmlWizard.InteractionSelection;
using System.ComponentModel;
using System.Drawing.Design;
using Artech.Common.Properties;
using Artech.Packages.Patterns.WorkWithDevices.Custom;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Xunit;
using Web = Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using static Tests.WizardPages;

namespace Tests
{
    // The web panel designer's UI (007) as the start loads it, run in this process (StartDomain): its node commands run in
    // the designer editor opened on the sample's web panel, through BaseDesignerNodeUserCommand, and the dialogs they
    // show are answered here.
    public class WebPanelDesignerUITests
    {
        const string Nodes = "Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.";

        // Picks the sample's Customer where an object is asked for (else the first offered), a free style grid where a grid
        // layout is, and accepts every dialog.
        public static class PickCustomer
        {
            public static void Answer(Form dialog)
            {
                Console.WriteLine("Answered " + dialog.GetType().Name);
                foreach (ListBox list in dialog.Controls.OfType<ListBox>())
                    list.SelectedItem = list.Items.Cast<object>().FirstOrDefault(o => o.ToString() == "Customer" || o.ToString() == "Free style grid") ?? list.Items.Cast<object>().FirstOrDefault();
                dialog.Controls.OfType<Button>().First(b => b.Text == "OK" || b.DialogResult == DialogResult.OK).PerformClick();
            }
        }

        const string AddGrid = "BaseDesignerNodeUserCommand:CommandAddGridFromTransaction";

        // A web panel designed with a grid of the sample's transaction Customer (its 3rd object) showing its attribute CustomerName (the 5th).
        const string CustomerGrid = "<Object type='WebPanel' name='CustomerGrid'><Part type='0b6c8a65-e172-4196-a2b6-abd64ebd96d6'><![CDATA[<FormDesignerData GeneratorId='562b39a3-dde2-4349-9252-e9e69090c53e' GeneratorVersion='14.5'>"
            + "<" + Nodes + "WebFormNode InternalName='WebForm' ResponsiveLayoutObject='a7e1c0de-0000-4000-8000-000000000011:11'><" + Nodes + "GridNode InternalName='Grid' BaseTrn='a7e1c0de-0000-4000-8000-000000000010:3'><" + Nodes + "GridColumnsNode InternalName='Columns'>"
            + "<" + Nodes + "AttributeNode InternalName='CustomerName' Attribute='a7e1c0de-0000-4000-8000-000000000013:5' />"
            + "</" + Nodes + "GridColumnsNode></" + Nodes + "GridNode></" + Nodes + "WebFormNode></FormDesignerData>]]></Part></Object>";

        // Opens the web panel in the start and runs the commands in its designer editor; each must run, and the panel be saved.
        static string Run(Type answers, out string kb, string panel, params string[] commands) => Run(answers, CustomerGrid, out kb, panel, commands);

        static string Run(Type answers, string addedObjects, out string kb, string panel, params string[] commands)
        {
            string output = StartDomain.Run(answers, addedObjects, out kb, new[] { "open", panel }.Concat(commands).ToArray());
            foreach (string command in commands)
                Assert.True(output.Contains("Ran " + command), output);
            Assert.Contains("Saved " + panel, output);
            return output;
        }

        [Fact]
        public void AddGridAndAttributesFromTransaction_AddThemToTheWebForm()
        {
            Run(typeof(PickCustomer), out string kb, "CustomerList", AddGrid, "BaseDesignerNodeUserCommand:CommandAddAttributesFromTransaction");

            Assert.Contains("GridNode InternalName=\"GridCustomer\"", kb);
            Assert.Contains(Nodes + "AttributesNode", kb);
        }

        [Fact]
        public void AddMultipleSelection_AddsItWithAGridOfTheTransactionAndItsDataSDT_WhichAddSDTShows()
        {
            Run(typeof(PickCustomer), out string kb, "CustomerList", "BaseDesignerNodeUserCommand:CommandAddMultipleSelection", "BaseDesignerNodeUserCommand:CommandGenerateDataSDT:MultipleSelection",
                "BaseDesignerNodeUserCommand:CommandAddSDT");

            Assert.Matches("MultipleSelectionNode InternalName=\"MultipleSelection\"[^>]* SDT=\"[^\"]+\"&gt;&lt;" + Nodes + "GridNode InternalName=\"GridCustomer\"", kb);
            // The data SDT is a collection: Add SDT shows it in a grid named after it.
            Assert.Matches("GridNode InternalName=\"GridCustomerSDT\"[^>]* GridSDT=\"", kb);
        }

        [Fact]
        public void AddFilterAndOrderFromAColumn_AddThemToTheGridForThatColumn()
        {
            Run(typeof(PickCustomer), out string kb, "CustomerGrid", "BaseDesignerNodeUserCommand:AddFilterFromAttributeCommand:CustomerName", "BaseDesignerNodeUserCommand:AddOrderFromAttributeCommand:CustomerName");

            Assert.Contains("AssociatedColumn=\"CustomerName\"", kb);
            Assert.Contains(Nodes + "OrdersNode", kb);
        }

        [Fact]
        public void ChangeGridLayout_ToFreeStyle_ReplacesTheGrid()
        {
            Run(typeof(PickCustomer), out string kb, "CustomerGrid", "BaseDesignerNodeUserCommand:CommandChangeGridLayout:Grid");

            Assert.Contains(Nodes + "FreeStyleGridNode", kb);
        }

        [Fact]
        public void ChangeGridLayout_ToFreeStyle_KeepsTheGridsActionGroup()
        {
            // In the wizard flow a grid's in-grid actions take in its columns' action groups.
            string grid = CustomerGrid.Replace("InternalName='WebForm'", "InternalName='WebForm' WebFormGenerator='acWWizardFlow'")
                .Replace("InternalName='Columns'>", "InternalName='Columns'><" + Nodes + "ActionGroupNode InternalName='Group' />");

            Run(typeof(PickCustomer), grid, out string kb, "CustomerGrid", "BaseDesignerNodeUserCommand:CommandChangeGridLayout:Grid");

            Assert.Matches("FreeStyleGridNode .*ActionGroupNode InternalName=\"Group\"", kb);
        }

        // Names the layout in the wizard's first step and takes every control each later step offers.
        public static class ExtractEverything
        {
            public static void Answer(Form step)
            {
                Console.WriteLine("Answered " + step.GetType().Name);
                if (step.Controls.Find("txt_Name", true).SingleOrDefault() is TextBox name)
                    name.Text = "GreetingLayout";
                foreach (DataGridViewRow row in step.Controls.Find("grid_components", true).OfType<DataGridView>().SelectMany(g => g.Rows.Cast<DataGridViewRow>()))
                    row.Cells["col_useInLayout"].Value = true;
                if (step.Controls.Find("btn_Next", true).SingleOrDefault() is Button next)
                    next.PerformClick();
                else
                    step.Close(); // an error message
            }
        }

        [Fact]
        public void ExtractLayout_CreatesAWebLayoutFromThePanel_ThroughTheWizard()
        {
            const string greeting = "<Object type='WebPanel' name='Greeting'><Part type='WebForm'>&lt;GxMultiForm rootId='1'&gt;&lt;Form id='1' type='layout'&gt;&lt;detail&gt;&lt;layout&gt;"
                + "&lt;table controlName='MainTable'&gt;&lt;textblock controlName='Hello' caption='Hello' /&gt;&lt;/table&gt;&lt;/layout&gt;&lt;/detail&gt;&lt;/Form&gt;&lt;/GxMultiForm&gt;</Part>"
                + "<Part type='0b6c8a65-e172-4196-a2b6-abd64ebd96d6'><![CDATA[<FormDesignerData GeneratorId='562b39a3-dde2-4349-9252-e9e69090c53e' GeneratorVersion='14.5'>"
                + "<" + Nodes + "WebFormNode InternalName='WebForm' /></FormDesignerData>]]></Part></Object>";

            string output = Run(typeof(ExtractEverything), greeting, out string kb, "Greeting", "ExtractLayout");

            Assert.True(kb.Contains("name=\"GreetingLayout\""), output);
            Assert.Contains("LayoutDefinitionTextblockNode", kb);
        }

        // In the template wizard: a list of the sample's Customer, with the first template offered; then finish.
        public static class ListOfCustomers
        {
            public static void Answer(Form dialog)
            {
                Console.WriteLine("Answered " + dialog.GetType().Name);
                var wizard = (LanviRa.Utils.UI.HtmlWizard.Container)dialog.GetType().GetProperty("WizardContainer").GetValue(dialog);
                var interactions = (InteractionSelectionPage)wizard.Pages[0];
                interactions.SetInteraction(InteractionType.List);
                interactions.SetSelectedObject(UIServices.KB.CurrentModel.Objects.GetByName("Customer").OfType<Artech.Genexus.Common.Objects.Transaction>().Single());
                wizard.CurrentPage = 2;
                Js(wizard.Pages[1], "ClickPredefinedOption", 1);
                Js(wizard, "NavigationButtonClick", "finish");
            }
        }

        [Fact]
        public void BasedOnTemplate_ReplacesTheDesignWithTheChosenTemplate()
        {
            string output = Run(typeof(ListOfCustomers), out string kb, "CustomerList", "ApplyK2BObjectDesigner");

            Assert.True(kb.Contains("GridNode InternalName=\"GridCustomer\""), output);
        }

        // After the start: on the sample's web panel, a business analysis view with three query components, the second in
        // the first one's row; the responsive sizes editor 007 gives its property opens, and its caption is returned.
        public static class EditSizesOfAView
        {
            public static string Run()
            {
                FormDesignerPart part = UIServices.KB.CurrentModel.Objects.GetByName("CustomerList").Single().Parts.Get<FormDesignerPart>();
                Func<string, Type> node = name => part.RootElement.GetType().Assembly.GetType(Nodes + name, true);
                BaseDesignerNode view = part.GeneratorManager.CreateNode(part.RootElement, node("BusinessAnalysisViewNode"), true, out int _);
                foreach (string query in new[] { "Sales", "Costs", "Stock" })
                    part.GeneratorManager.CreateNode(view, node("QueryObjectNode"), true, out int _).InternalName = query;
                ComponentPositionProperty.Instance.SetValue(view.Children[1].Attributes, ComponentPosition.SameRowAsPrevious);
                PropertyDescriptor sizes = view.Attributes.GetProperties()["responsiveSizes"];
                var editor = (UITypeEditor)sizes.GetEditor(typeof(UITypeEditor));
                string caption = null;
                ModalDialog.Edit<ResponsiveSizesEditorControl>(() => editor.EditValue(new TypeDescriptorContext(sizes, view.Attributes), null, null), dialog =>
                {
                    caption = dialog.Text;
                    dialog.DialogResult = DialogResult.Cancel;
                });
                return editor.GetType().FullName + " " + caption;
            }
        }

        [Fact]
        public void ResponsiveSizesEditor_OfABusinessAnalysisView_OffersItsQueryComponentsInRows()
        {
            string output = StartDomain.Run(null, "", typeof(EditSizesOfAView), out string _);

            Assert.True(output.TrimEnd().EndsWith("Jalnora.SELDAZO.WebPanelBuilderGen.UI.Editor.ResponsiveSizesEditor Responsive Sizes: Sales, Costs | Stock"), output);
        }

        // Picks the first object or layout offered (after "no summary"), names a new object "Step1", checks every item offered,
        // and accepts every dialog.
        public static class FirstOfEach
        {
            public static void Answer(Form dialog)
            {
                Console.WriteLine("Answered " + dialog.GetType().Name);
                foreach (ListBox list in dialog.Controls.OfType<ListBox>())
                    if (list is CheckedListBox items)
                        for (int i = 0; i < items.Items.Count; i++)
                            items.SetItemChecked(i, true);
                    else
                        list.SelectedIndex = 0;
                foreach (ListView layouts in dialog.Controls.OfType<ListView>())
                    layouts.Items[1].Selected = true;
                foreach (TextBox name in dialog.Controls.OfType<TextBox>())
                    name.Text = "Step1";
                dialog.Controls.OfType<Button>().First(b => b.Text == "OK").PerformClick();
            }
        }

        [Fact]
        public void CreateWizardStep_OnTheGeneratedSDT_AddsTheStep_AndAddWizardAttributesItsAttributes()
        {
            Run(typeof(FirstOfEach), out string kb, "CustomerList", "BaseDesignerNodeUserCommand:CommandAddMultipleSelection", "BaseDesignerNodeUserCommand:CommandGenerateDataSDT:MultipleSelection",
                "AddTreeNode:" + Nodes + "WizardMainNode", "BaseDesignerNodeUserCommand:CommandCreateWizardStep:WizardMain", "BaseDesignerNodeUserCommand:CommandAddWizardAttributesFromTransaction:WizardMain");

            Assert.Matches("WizardMainNode InternalName=\"WizardMain\"[^>]* SDT=\"[^\"]+\"&gt;&lt;" + Nodes + "WizardStepsNode[^>]*&gt;&lt;" + Nodes + "WizardStepNode InternalName=\"Step1\"[^>]* WebComponent=\"[^\"]+\"", kb);
            Assert.Matches("WizardStepsNode&gt;&lt;" + Nodes + "AttributesNode[^>]*&gt;&lt;" + Nodes + "AttributeNode InternalName=\"CustomerId1\"", kb);
        }

        // The objects open after the start.
        public static class OpenObjects
        {
            public static string Run() => string.Join(",", UIServices.KB.CurrentModel.Objects.GetAll().Where(o => UIServices.DocumentManager.IsOpenDocument(o, out _)).Select(o => o.Name));
        }

        // A dynamic layout holding the given slots (the object after the sample's, whose number is given out), and a layout with the
        // selection summary's regions whose summary content is it.
        static string SelectionSummaryLayouts(string slots, out int summaryContent)
        {
            summaryContent = System.IO.File.ReadAllText(System.IO.Path.Combine(StartDomain.HostDir, "sample.kb.xml")).Split(new[] { "<Object " }, StringSplitOptions.None).Length;
            return "<Object type='DynamicLayoutWeb' name='SummaryContent'><Part type='0b6c8a65-e172-4196-a2b6-abd64ebd96d6'><![CDATA[<FormDesignerData GeneratorId='bd7c4dea-c08c-498e-9f27-00d0e8a2c8c6' GeneratorVersion='14.5'>"
                + "<Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionRootNode InternalName='WebDynamicLayout'><Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionUIElementsNode InternalName='Layout'>" + slots + "</Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionUIElementsNode>"
                + "</Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionRootNode></FormDesignerData>]]></Part></Object>"
                + "<Object type='BasicLayoutWeb' name='SummaryLayout' description='Summary layout'><Properties><Property><Name>LayoutSelectionDynamicLayoutObject</Name><Value>a7e1c0de-0000-4000-8000-000000000011:" + summaryContent + "</Value></Property></Properties>"
                + "<Part type='WebForm'>&lt;GxMultiForm&gt;&lt;Form&gt;&lt;textblock controlName='SelectionSummary' /&gt;&lt;table controlName='SelectionSummaryNoItemsTable'&gt;&lt;textblock controlName='SelectionSummaryNoItemsTextblock' /&gt;&lt;/table&gt;&lt;/Form&gt;&lt;/GxMultiForm&gt;</Part></Object>";
        }

        [Fact]
        public void ConfigureSelectionSummary_OfAGridWithRowSelection_AddsTheSummary_WhoseLayoutOpenLayoutOpens()
        {
            // A dynamic layout (the object after the sample's), a layout with the selection summary's regions whose summary content
            // is it, and a panel with a grid of Customer whose rows are selected.
            string objects = SelectionSummaryLayouts("", out _)
                + CustomerGrid.Replace("BaseTrn=", "ForceMultirow='True' BaseTrn=");
            string output = StartDomain.Run(typeof(FirstOfEach), objects, typeof(OpenObjects), out string kb, "open", "CustomerGrid", "BaseDesignerNodeUserCommand:CommandConfigureSelectionSummary:Grid",
                "BaseDesignerNodeUserCommand:CommandOpenLayout:SelectionSummary");

            Assert.Matches("GridNode InternalName=\"Grid\"[^>]* GenerateSelectionSummary=\"True\"", kb);
            Assert.True(output.TrimEnd().EndsWith("SummaryContent,CustomerGrid"), output);
        }

        [Fact]
        public void ConfigureSelectionSummary_OnATransactionWithoutDescription_FillsTheDescriptionSlotWithACharacterColumn()
        {
            // As above, with a slot that prefers the description attribute, and the grid's transaction (Item) marks none.
            string objects = SelectionSummaryLayouts("<Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionVariableNode InternalName='Title' PreferDescriptionAttribute='True' />", out int summaryContent)
                + "<Object type='Transaction' name='Item'><Part type='Structure'>&lt;Structure&gt;&lt;Attribute name=\"CustomerId\" key=\"true\" /&gt;&lt;/Structure&gt;</Part></Object>"
                + CustomerGrid.Replace("BaseTrn='a7e1c0de-0000-4000-8000-000000000010:3'", "ForceMultirow='True' BaseTrn='a7e1c0de-0000-4000-8000-000000000010:" + (summaryContent + 2) + "'");
            StartDomain.Run(typeof(FirstOfEach), objects, typeof(OpenObjects), out string kb, "open", "CustomerGrid", "BaseDesignerNodeUserCommand:CommandConfigureSelectionSummary:Grid");

            Assert.Matches("SelectionSummaryFieldNode [^>]*(LayoutSlotName=\"Title\"[^>]* GridFieldName=\"CustomerName\"|GridFieldName=\"CustomerName\"[^>]* LayoutSlotName=\"Title\")", kb);
        }

        // The CardWebPanel panel saved by the designer's save as the knowledge base closes (the layouts it reads need it open): its events.
        public static class SaveCardWebPanel
        {
            static string events;

            public static void BeforeStart() => LanviRa.Utils.Context.Closed += model =>
            {
                var panel = model.Objects.GetByName("CardWebPanel").Single();
                FormDesignerPart.GenerateObjectContent(panel.Parts.Get<FormDesignerPart>());
                events = panel.Parts.Get<Artech.Genexus.Common.Parts.EventsPart>().Source;
            };

            public static string Run() => events;
        }

        [Fact]
        public void StartEvent_OfAPanelLaidOutByADynamicLayout_RenamesTheLayoutsControlStartingItsCode()
        {
            // A dynamic layout (the object after the sample's) whose Start event hides its table Card (its Refresh event empty), and a web panel laid out by it.
            int layout = System.IO.File.ReadAllText(System.IO.Path.Combine(StartDomain.HostDir, "sample.kb.xml")).Split(new[] { "<Object " }, StringSplitOptions.None).Length;
            string objects = "<Object type='DynamicLayoutWeb' name='CardLayoutWeb'><Part type='WebForm'>&lt;GxMultiForm&gt;&lt;Form&gt;&lt;table controlName='UserRegion'&gt;&lt;table controlName='Card' /&gt;&lt;/table&gt;&lt;/Form&gt;&lt;/GxMultiForm&gt;</Part>"
                + "<Part type='Events'>Event Start\nCard.Visible = False\nEndEvent\nEvent Refresh\nEndEvent\n</Part>"
                + "<Part type='0b6c8a65-e172-4196-a2b6-abd64ebd96d6'><![CDATA[<FormDesignerData GeneratorId='bd7c4dea-c08c-498e-9f27-00d0e8a2c8c6' GeneratorVersion='14.5'>"
                + "<Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionRootNode InternalName='WebDynamicLayout'><Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionUIElementsNode InternalName='Layout' />"
                + "</Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.LayoutDefinitionRootNode></FormDesignerData>]]></Part></Object>"
                + "<Object type='WebPanel' name='CardWebPanel'><Part type='0b6c8a65-e172-4196-a2b6-abd64ebd96d6'><![CDATA[<FormDesignerData GeneratorId='562b39a3-dde2-4349-9252-e9e69090c53e' GeneratorVersion='14.5'>"
                + "<" + Nodes + "WebFormNode InternalName='WebForm' LayoutObject='a7e1c0de-0000-4000-8000-000000000011:11'><" + Nodes + "LayoutContentNode InternalName='LayoutContent' DynamicLayout='a7e1c0de-0000-4000-8000-000000000011:" + layout + "' /></" + Nodes + "WebFormNode></FormDesignerData>]]></Part></Object>";

            // The start run in a domain not named as the IDE, so the save runs just behind the licence check that refuses it there.
            string output = StartDomain.RunIn("Start", null, objects, typeof(SaveCardWebPanel), out string _);

            Assert.True(output.Contains("\tLayoutContent_Card.Visible = False"), output);
        }

        // After the start: every property of the CustomerGrid panel's grid, read as the property grid reads them.
        public static class ReadGridProperties
        {
            public static string Run()
            {
                FormDesignerPart part = UIServices.KB.CurrentModel.Objects.GetByName("CustomerGrid").Single().Parts.Get<FormDesignerPart>();
                BaseDesignerNode grid = part.GetNodesCollection(true).First(n => n.InternalName == "Grid");
                return string.Join(",", grid.Attributes.GetProperties().Cast<PropertyDescriptor>().Select(p => p.Name + "=" + p.GetValue(grid.Attributes)));
            }
        }

        // After the start: the CustomerGrid panel checked as its save checks it; whether it is valid, and the messages.
        public static class ValidateCustomerGrid
        {
            public static string Run()
            {
                var output = new Artech.Common.Diagnostics.OutputMessages();
                bool valid = UIServices.KB.CurrentModel.Objects.GetByName("CustomerGrid").Single().Validate(output);
                return valid + ": " + string.Join(" ", output.Select(m => m.Text));
            }
        }

        [Fact]
        public void Validation_OfAColumnsDynamicCombo_WhoseDataProviderWasDeleted_ReportsTheMissingDataProvider()
        {
            // The column CustomerName shown as a dynamic combo whose items come from the sample's data provider CustomerData (its 9th object).
            string panel = CustomerGrid.Replace("Attribute='a7e1c0de-0000-4000-8000-000000000013:5' />", "Attribute='a7e1c0de-0000-4000-8000-000000000013:5'><" + Nodes + "ControlInfoNode InternalName='ControlInfo' "
                + "ControlType='DynamicComboBox' DataSourceFrom='DataProvider' DataProvider='a7e1c0de-0000-4000-8000-000000000018:9' /></" + Nodes + "AttributeNode>");

            string output = StartDomain.Run(null, panel, typeof(ValidateCustomerGrid), out string _, "delete", "CustomerData");

            Assert.True(output.TrimEnd().EndsWith("False: The dataprovider property cannot be empty."), output);
        }

        [Fact]
        public void GridProperties_WithoutThePatternPackage_ReadWithoutAnExportToCsvName()
        {
            string output = StartDomain.Run(null, CustomerGrid, typeof(ReadGridProperties), out string _);

            Assert.Contains("ExportToCsvGeneratedObjectName=,", output);
        }
    }

    // The web panel designer's save of the sample's panel, run in the start as its knowledge base closes.
    public class WebPanelAdvancedFiltersUITests
    {
        // The CustomerList panel, of the smooth UX, with a grid of Customer whose advanced filter Search is a data-source combo
        // whose items are the attributes CustomerId and CustomerName, saved by the designer's save: its events.
        public static class SaveAdvancedFilterComboOnAttributes
        {
            static string events;

            public static void BeforeStart() => LanviRa.Utils.Context.Closed += model =>
            {
                var panel = (Artech.Genexus.Common.Objects.WebPanel)model.Objects.GetByName("CustomerList").First();
                FormDesignerPart part = panel.Parts.Get<FormDesignerPart>();
                Func<BaseDesignerNode, Type, BaseDesignerNode> add = (parent, type) => part.GeneratorManager.CreateNode(parent, type, true, out int _);
                part.RootElement.Attributes.SetPropertyValue("WebUX", "SMOOTH");
                var grid = (Web.GridNode)add(part.RootElement, typeof(Web.GridNode));
                grid.BaseTrn = new Artech.Architecture.Common.Objects.KBObjectReference(model.Objects.GetByName("Customer").First());
                BaseDesignerNode search = add(add(add(grid, typeof(Web.FiltersNode)), typeof(Web.AdvancedFilters)), typeof(Web.VariableNode));
                search.InternalName = "Search";
                var combo = (Web.ControlInfoNode)add(search, typeof(Web.ControlInfoNode));
                combo.ControlType = Jalnora.SELDAZO.Common.Types.LanviRaControlType_Enum.DataSourceComboBox;
                combo.DataSourceFrom = Jalnora.SELDAZO.Common.Types.ControlDataSourceFrom_Enum.Attributes;
                combo.ItemValues = new Jalnora.SELDAZO.Common.Types.BasedOnReference(model.Objects.GetByName("CustomerId").First().Key);
                combo.ItemDescriptions = new Jalnora.SELDAZO.Common.Types.BasedOnReference(model.Objects.GetByName("CustomerName").First().Key);
                FormDesignerPart.GenerateObjectContent(part);
                events = panel.Events.Source;
            };

            public static string Run() => events;
        }

        [Fact]
        public void AdvancedFilterCombo_OnAttributes_IsSavedWithItsListRefilledFromThem()
        {
            // The start run in a domain not named as the IDE, so the save runs just behind the licence check that refuses it there.
            string output = StartDomain.RunIn("Start", null, "", typeof(SaveAdvancedFilterComboOnAttributes), out string _);

            // The row's combo, once cleared, is filled again by a For Each over the item attributes.
            Assert.Matches(@"&Search_OptionalFilter1\.Clear\(\)\s[^']*?For Each\s+(order CustomerName\s+)?&Search_OptionalFilter1\.AddItem\(CustomerId,CustomerName(\.ToString\(\))?\)\s+EndFor", output);
        }
    }
}
