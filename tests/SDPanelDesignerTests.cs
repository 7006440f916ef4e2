using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Packages;
using Artech.Architecture.UI.Framework.Editors;
using Artech.Architecture.UI.Framework.Objects;
using Artech.Architecture.UI.Framework.Packages;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UI.GeneratorsManagement;
using Jalnora.SELDAZO.SDPanelBuilderGen;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutExtraction;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.SDPanelBuilderGen.UI.Commands;
using Xunit;
using DesignerKeys = Jalnora.SELDAZO.ObjectDesigner.UI.CommandKeys;
using Messages = LanviRa.Resources.Messages;
using SDPanel = Artech.Packages.Patterns.WorkWithDevices.Objects.SDPanel;

namespace Tests
{
    // 014's SD panel designers as 002's package (the fixture, created as the start does) loads them, and 005's UI
    // as 003's package loads it. Objects saved before the KB is opened stand for those the start reads from the KB file.
    [Collection("Designer")]
    public class SDPanelDesignerTests
    {
        const string NodesNs = "Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.";
        readonly DesignerFixture m_fixture;
        readonly KnowledgeBase m_kb;

        public SDPanelDesignerTests(DesignerFixture fixture)
        {
            m_fixture = fixture;
            string dir = Path.Combine(Path.GetTempPath(), "SDDesigner_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            m_kb = new KnowledgeBase("SDDesignerKB", dir);
            new Module(Model) { Name = Module.RootName }.Save();
        }

        KBModel Model => m_kb.DesignModel;
        static FormDesignerPart Part(KBObject o) => o.Parts.Get<FormDesignerPart>();

        // A new SD panel of the model, its designer part on the given designer.
        SDPanel NewPanel(string name, Guid designer)
        {
            var panel = (SDPanel)KBObject.Create(Model, ObjClass.SDPanel);
            panel.Name = name;
            FormDesignerPart part = Part(panel);
            part.SetGeneratorManager(part.GeneratorManagers.GetGeneratorManager(designer));
            return panel;
        }

        // A node added as the editor adds one: with its required children.
        static BaseDesignerNode Add(BaseDesignerNode parent, Type type) => parent.FormDesignerPart.GeneratorManager.CreateNode(parent, type, true, out int _);
        static BaseDesignerNode Add(BaseDesignerNode parent, string type) => Add(parent, typeof(SDForm).Assembly.GetType(NodesNs + type, true));

        // A dynamic layout object with one text slot, saved.
        SDPanel Layout(string name, string textSlot)
        {
            SDPanel layout = NewPanel(name, SDPanelDesignerDynamicLayoutEntryPoint._Id);
            Add(Part(layout).RootElement.GetChildByType<LayoutDefinitionUIElementsNode>(), typeof(LayoutDefinitionTextblockNode)).InternalName = textSlot;
            layout.Save();
            return layout;
        }

        // A panel whose content comes from the layout.
        LayoutContentNode ContentOf(SDPanel layout, out SDPanel panel)
        {
            panel = NewPanel("Cards", SDPanelDesignerEntryPoint._Id);
            var content = (LayoutContentNode)Add(Part(panel).RootElement, typeof(LayoutContentNode));
            content.DynamicLayout = new KBObjectReference(layout);
            return content;
        }

        // Runs the command in the designer editor 003's package opens for the object's designer part, shown in a window.
        static bool ExecInEditor(KBObject o, CommandKey key)
        {
            RuntimeHelpers.RunClassConstructor(typeof(ObjectDesignerUITests).TypeHandle); // 003's package, created once
            using (var window = new Form())
            {
                BaseEditor editor = AbstractPackageUI.CreateEditor(new GxDocument(o).GetDocumentParts().Single(p => p.Part == Part(o)));
                window.Controls.Add(editor);
                window.Show();
                return AbstractPackageUI.Exec(key, new CommandData(), editor);
            }
        }

        // A layout template (an SD panel holding only its pattern element).
        SDPanel Template(string name, string layouts)
        {
            var template = (SDPanel)KBObject.Create(Model, ObjClass.SDPanel);
            template.Name = name;
            var doc = new XmlDocument();
            doc.LoadXml("<detail>" + layouts + "</detail>");
            template.PatternPart.PanelElement.FromXml(doc.DocumentElement, SerializationFormat.Internal);
            template.Save();
            return template;
        }

        // Job 1: an SD panel comes with the designer part; the SD designer builds the SDForm root; the designed tree is
        // written with the object as the KB file writes it and read back the same into a new panel.
        [Fact]
        public void DesignedPanel_SurvivesWriteToKBXmlAndReadBack()
        {
            SDPanel panel = NewPanel("CustomerPanel", SDPanelDesignerEntryPoint._Id);
            BaseDesignerNode root = Assert.IsType<SDForm>(Part(panel).RootElement);
            ((TextBlockNode)Add(root, typeof(TextBlockNode))).Caption = "Hello";
            Add(Add(root, "ActionsNode"), "ActionNode");
            Add(Add(root, typeof(AttributesNode)), typeof(VariableNode));
            XmlElement written = KBObjectXml.Write(new XmlDocument(), panel);

            var read = (SDPanel)KBObject.Create(Model, ObjClass.SDPanel);
            KBObjectXml.ReadInto(written, read);

            BaseDesignerRootNode readRoot = Part(read).RootElement;
            Assert.Equal(SDPanelDesignerEntryPoint._Id, Part(read).GeneratorManager.Id);
            Assert.Equal(new[] { "TextBlockNode", "ActionsNode", "AttributesNode" }, readRoot.Children.Select(n => n.GetType().Name));
            Assert.Equal("Hello", ((TextBlockNode)readRoot.Children[0]).Caption);
            Assert.IsType<ActionNode>(readRoot.Children[1].Children.Single());
            Assert.Equal(Part(panel).SerializedContent, Part(read).SerializedContent);
        }

        // Job 3: a dynamic layout object ("DynamicLayoutSD", declared by 002's package for the SD layout designer) is
        // designed from a LayoutDefinitionRootNode; "Update Related Panels" in the layout's designer editor gives the
        // LayoutContent of each panel that uses the layout a text block per text slot, and leaves the other panels as they are.
        [Fact]
        public void UpdateRelatedPanels_GivesTheLayoutContentTheSlotsOfItsDynamicLayout()
        {
            Assert.Contains(m_fixture.Package.GetKBObjectDerivedDescriptors(), d => d.Name == "DynamicLayoutSD" && d.BaseDescriptor.Name == nameof(SDPanel));
            SDPanel layout = Layout("CardLayout", "Title");
            Assert.IsType<LayoutDefinitionRootNode>(Part(layout).RootElement);
            LayoutContentNode content = ContentOf(layout, out SDPanel panel);
            panel.Save();
            LayoutContentNode otherContent = ContentOf(Layout("OtherLayout", "Caption"), out SDPanel otherPanel);
            otherPanel.Save();
            Add(Part(layout).RootElement.GetChildByType<LayoutDefinitionUIElementsNode>(), typeof(LayoutDefinitionTextblockNode)).InternalName = "Subtitle";
            Assert.Empty(content.Children);

            Assert.True(ExecInEditor(layout, DesignerKeys.UpdateRelatedPanels));

            Assert.Equal(new[] { "Title", "Subtitle" }, content.Children.OfType<TextBlockNode>().Select(t => t.LayoutSlotName));
            Assert.Empty(otherContent.Children); // its panel uses another layout
        }

        // A template without a floating actions table gives the layout when level 1 actions are not placed in the layout
        // (the default): there is no table to fill.
        [Fact]
        public void Layout_IsGeneratedForATemplateWithoutFloatingActionsTable()
        {
            SDPanel panel = NewPanel("NoFloating", SDPanelDesignerEntryPoint._Id);
            var root = (SDForm)Part(panel).RootElement;
            root.LayoutObject = new KBObjectReference(Template("NoFloatingLayout", "<layout><table formClass='Small' controlName='MainContainer'><row><cell><table controlName='ContentTable' /></cell></row></table></layout>"));

            Assert.Contains("controlName=\"ContentTable\"", root.GetLayout());
        }

        // A variable the user added to the LayoutContent (it fills no slot) stays when the content follows its layout again;
        // clearing the content's layout in the property grid is accepted.
        [Fact]
        public void LayoutContent_KeepsAVariableOfTheUser_AndAcceptsAClearedLayout()
        {
            LayoutContentNode content = ContentOf(Layout("VariablesLayout", "Title"), out _);
            BaseDesignerNode own = Add(content, "LayoutVariableNode");

            content.OnDynamicLayoutChanged();

            Assert.Contains(own, content.Children);
            Assert.Single(content.Children.OfType<TextBlockNode>());
            Assert.True(content.Validate("DynamicLayout", null));
        }

        // Job 4 (005): 003's package loads 005's UI entry points by name, one per SD designer; the "Open Dynamic Layout"
        // command they register for LayoutContent opens the content's layout object.
        [Fact]
        public void UIPackage_LoadsTheSDDesignersUI_AndOpenLayoutOpensTheLayout()
        {
            RuntimeHelpers.RunClassConstructor(typeof(ObjectDesignerUITests).TypeHandle); // 003's package, created once
            Assert.Equal("Jalnora.SELDAZO.SDPanelBuilderGen.UI.SDPanelDesignerEntryPoint", GeneratorUIManager.GetGeneratorUIEntryPoint(SDPanelDesignerEntryPoint._Id)?.GetType().FullName);
            Assert.Equal("Jalnora.SELDAZO.SDPanelBuilderGen.UI.SDPanelDesignerDynamicLayoutEntryPoint", GeneratorUIManager.GetGeneratorUIEntryPoint(SDPanelDesignerDynamicLayoutEntryPoint._Id)?.GetType().FullName);
            SDPanel layout = Layout("OpenedLayout", "Title");

            new CommandOpenLayout().Exec(ContentOf(layout, out _), new CommandData());

            Assert.True(UIServices.DocumentManager.IsOpenDocument(layout, out IGxDocument _));
        }

        // Job 5 (005): "Extract Layout" in an SD panel's designer editor runs the layout extraction wizard of the SD
        // designer's UI on the panel; named in its first step, with every control offered taken, the layout object is
        // created with the panel's text block as a text slot.
        [Fact]
        public void ExtractLayout_CreatesALayoutFromThePanel_ThroughTheWizard()
        {
            SDPanel panel = NewPanel("Greeting", SDPanelDesignerEntryPoint._Id);
            var doc = new XmlDocument();
            doc.LoadXml("<detail><layout><table controlName='MainTable'><textblock controlName='Hello' caption='Hello' /></table></layout></detail>");
            panel.PatternPart.PanelElement.FromXml(doc.DocumentElement, SerializationFormat.Internal);
            panel.Save();
            var answered = new System.Collections.Generic.HashSet<Form>();
            EventHandler answer = (s, e) =>
            {
                foreach (Form step in Application.OpenForms.OfType<Form>().Where(f => f.Visible && f.Modal && answered.Add(f)).ToList())
                {
                    if (step is LayoutObjectNameSelection)
                        step.Controls.Find("txt_Name", true).Single().Text = "GreetingLayout";
                    foreach (DataGridViewRow row in step.Controls.Find("grid_components", true).OfType<DataGridView>().SelectMany(g => g.Rows.Cast<DataGridViewRow>()))
                        row.Cells["col_useInLayout"].Value = true;
                    if (step.Controls.Find("btn_Next", true).SingleOrDefault() is Button next)
                        next.PerformClick();
                    else
                        step.Close(); // an error message
                }
            };
            Application.Idle += answer;
            try { Assert.True(ExecInEditor(panel, DesignerKeys.ExtractLayout)); }
            finally { Application.Idle -= answer; }

            var layout = (SDPanel)Model.Objects.GetByName("GreetingLayout").Single();
            Assert.Single(Part(layout).GetNodesCollection(true).OfType<LayoutDefinitionTextblockNode>());
        }

        // ---- the rules the jobs rest on ----

        // A design stored by an older designer is upgraded before it is read: the old grid nodes get the free-style
        // grid names and a tab's Caption becomes its Title.
        [Fact]
        public void OlderStoredDesign_IsUpgradedOnRead()
        {
            FormDesignerPart part = Part(KBObject.Create(Model, ObjClass.SDPanel));
            part.SerializedContent = $"<FormDesignerData GeneratorId='{SDPanelDesignerEntryPoint._Id}' GeneratorVersion='0.0.2.0'><{NodesNs}SDForm InternalName='SDPanel'>"
                + $"<{NodesNs}TabsNode InternalName='Tabs'><{NodesNs}TabNode InternalName='Tab' Caption='Details' /></{NodesNs}TabsNode>"
                + $"<{NodesNs}GridNode InternalName='Grid'><{NodesNs}GridContentNode InternalName='Content' /><{NodesNs}ActionsNode InternalName='Actions' /></{NodesNs}GridNode></{NodesNs}SDForm></FormDesignerData>";

            BaseDesignerNode grid = part.RootElement.Children[1];
            Assert.Equal("Details", ((TabNode)part.RootElement.Children[0].Children.Single()).Title);
            Assert.IsType<FreeStyleGridNode>(grid);
            Assert.Equal(new[] { (NodesNs + "FreeStyleSectionNode", "Content"), (NodesNs + "ActionsNode", "Actions") },
                grid.Children.Select(n => (n.GetType().FullName, n.InternalName)));
        }

        // A variable added by hand to a layout content fills no slot of the layout, so the designer shows its Include;
        // left out, it is validated, drawn and mapped as a left-out optional slot is.
        [Fact]
        public void HandAddedLayoutVariable_LeftOut_IsValidatedDrawnAndMapped()
        {
            LayoutContentNode content = ContentOf(Layout("CardLayout", "Title"), out SDPanel _);
            BaseDesignerNode variable = Add(content, "LayoutVariableNode");
            variable.Attributes.SetPropertyValue("Source", DynamicLayoutVariableSourceEnum.Variable);
            variable.Attributes.SetPropertyValue("Include", false);

            Assert.True(variable.IsValid());
            Assert.Equal("InvisibleVar", variable.ImageName);
            var variables = new System.Collections.Generic.Dictionary<string, string>();
            content.GetControlsAndVariablesTransformationMap(new System.Collections.Generic.Dictionary<string, string>(), variables);
            Assert.Empty(variables);
        }

        // An optional variable slot left out, its variable based on nothing (validation skips it), still declares its
        // variable: the panel's variables are generated.
        [Fact]
        public void OptionalLayoutVariable_LeftOutWithoutBasedOn_DeclaresItsVariable()
        {
            SDPanel layout = Layout("CardLayout", "Title");
            BaseDesignerNode slot = Add(Part(layout).RootElement.GetChildByType<LayoutDefinitionUIElementsNode>(), typeof(LayoutDefinitionVariableNode));
            slot.InternalName = "Photo";
            ((LayoutDefinitionVariableNode)slot).Optional = true;
            layout.Save();
            LayoutContentNode content = ContentOf(layout, out SDPanel panel);
            content.OnDynamicLayoutChanged();
            BaseDesignerNode variable = content.Children.Single(n => n.GetType().Name == "LayoutVariableNode");
            variable.Attributes.SetPropertyValue("Source", DynamicLayoutVariableSourceEnum.Variable);
            variable.Attributes.SetPropertyValue("Include", false);

            Assert.True(variable.IsValid());
            Assert.Single(((Jalnora.SELDAZO.ObjectDesigner.Interop.IVariablesGenerator)variable).GetVariables(panel.Parts.Get<Artech.Genexus.Common.Parts.VariablesPart>()));
        }

        // An SDT field placed where no node defines its SDT (a group of the panel) is reported invalid by validation.
        [Fact]
        public void SDTVariable_OutsideAnySDT_IsReportedInvalid()
        {
            BaseDesignerNode group = Add(Part(NewPanel("Fields", SDPanelDesignerEntryPoint._Id)).RootElement, typeof(GroupNode));
            BaseDesignerNode field = Add(group, typeof(SDTVariableNode));

            Assert.False(field.IsValid());
        }

        // A simple order just added to a grid, its attribute not chosen yet, offers no caption until it is.
        [Fact]
        public void NewSimpleOrder_OffersNoCaptionBeforeItsAttribute()
        {
            BaseDesignerNode grid = Add(Part(NewPanel("Ordered", SDPanelDesignerEntryPoint._Id)).RootElement, typeof(FreeStyleGridNode));
            var order = (SimpleOrderNode)Add(Add(grid, typeof(OrdersNode)), typeof(SimpleOrderNode));

            Assert.Null(order.AscendingCaption);
            Assert.Null(order.DescendingCaption);
        }

        // A child declared by its type alone may repeat and is not required: a new group comes empty, and an actions
        // node takes a second action.
        [Fact]
        public void ChildrenDeclaredByTypeAlone_AreOptionalAndRepeatable()
        {
            BaseDesignerNode root = Part(NewPanel("Repeat", SDPanelDesignerEntryPoint._Id)).RootElement;
            Assert.Empty(Add(root, typeof(GroupNode)).Children);
            BaseDesignerNode actions = Add(root, "ActionsNode");
            Add(actions, "ActionNode");
            Assert.True(actions.SupportChildType(typeof(ActionNode)));
        }

        // The layout is built on the template's ContentTable; a template without one is refused.
        [Fact]
        public void Layout_IsRefusedForATemplateWithoutContentTable()
        {
            SDPanel panel = NewPanel("NoContent", SDPanelDesignerEntryPoint._Id);
            var root = (SDForm)Part(panel).RootElement;
            root.LayoutObject = new KBObjectReference(Template("BareLayout", "<layout><table formClass='Small' controlName='MainTable' /></layout>"));

            var refused = Assert.ThrowsAny<ApplicationException>(() => root.GetLayout());
            Assert.Equal(Messages.SDLayoutDoesNotContainContentTable, refused.Message);
        }
    }
}
