using System.IO;
using System.Linq;
using System.Windows.Forms;
using Artech.Genexus.Common.CustomTypes;
using Artech.Packages.Patterns.WorkWithDevices.Custom;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.CommonElements;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common.Helpers;
using GarmeLin.SELDAZO.Common.PropertyDefinitions;
using GarmeLin.SELDAZO.Common.Resolvers;
using Jalnora.SELDAZO.Common;
using Xunit;
using PropertyManager = Artech.Common.Properties.PropertyManager;

namespace Tests
{
    // Part 008 (the patterns' common part): its package joins the start, and the rules the patterns' elements rest on:
    // resolvers find an element's transaction, object and context by walking up the instance's element tree.
    public class PatternCommonTests
    {
        [Fact]
        public void PackageIsCreatedByTheStart()
        {
            string output = WebPanelDesignerTests.RunStart(WebPanelDesignerTests.CopyOfSample());

            Assert.Contains("GarmeLin.SELDAZO.Common.Package", output);
            Assert.Contains("Created and initialized package LanviRaPatternCommon", output);
        }

        static KBModel NewModel() => new KnowledgeBase("PatternCommonKB", Path.GetTempPath()).DesignModel;

        static Transaction NewTransaction(KBModel model, string name)
        {
            var trn = (Transaction)KBObject.Create(model, Artech.Genexus.Common.ObjClass.Transaction);
            trn.Name = name;
            trn.Save();
            return trn;
        }

        // An instance applied to Customer: instance / workWith "WWCustomer" / subWorkWith "Invoices" (of Invoice) / attributes / attribute.
        static PatternInstanceElement NewInstanceTree(KBModel model, out PatternInstanceElement workWith, out PatternInstanceElement subWorkWith)
        {
            var instance = new PatternInstance(model) { Name = "Customer_WorkWith", Parent = NewTransaction(model, "Customer") };
            instance.PatternPart.RootElement = new PatternInstanceElement("instance");
            workWith = instance.PatternPart.RootElement.Children.AddNewElement("workWith");
            workWith.Attributes.SetPropertyValue("name", "WWCustomer");
            subWorkWith = workWith.Children.AddNewElement("subWorkWith");
            subWorkWith.Attributes.SetPropertyValue("name", "Invoices");
            subWorkWith.Attributes.SetPropertyValue("relatedTransaction", NewTransaction(model, "Invoice"));
            return subWorkWith.Children.AddNewElement("attributes").Children.AddNewElement("attribute");
        }

        [Fact]
        public void ResolversWalkUpToTheNearestObjectElement()
        {
            KBModel model = NewModel();
            PatternInstanceElement attribute = NewInstanceTree(model, out PatternInstanceElement workWith, out PatternInstanceElement subWorkWith);
            PatternInstanceElement workWithAttributes = workWith.Children.AddNewElement("attributes");

            // Under a sub work with: its related transaction and its name; directly under the work with: the instance's object and the work with's name.
            Assert.Equal("Invoice", ResolversBasicFunctions.FindRelatedTransaction(attribute).Name);
            Assert.Equal("Invoices", ResolversBasicFunctions.GetRelatedObjectName(attribute));
            Assert.Equal("Customer", ResolversBasicFunctions.FindRelatedTransaction(workWithAttributes).Name);
            Assert.Equal("WWCustomer", ResolversBasicFunctions.GetRelatedObjectName(workWithAttributes.Attributes));

            // The root has no object element above it.
            Assert.Null(ResolversBasicFunctions.FindRelatedTransaction(workWith.Parent));
            Assert.Null(ResolversBasicFunctions.GetRelatedObjectName(workWith.Parent));

            // A work with ends the title walk with false; an entity manager (or nothing) makes a title.
            Assert.False(ResolversBasicFunctions.IsTitle(attribute));
            Assert.True(ResolversBasicFunctions.IsTitle(workWith.Parent.Children.AddNewElement("EntityManager").Children.AddNewElement("attributes")));
            Assert.True(ResolversBasicFunctions.IsTitle(workWith.Parent));
        }

        [Fact]
        public void ElementIsFoundFromItsAttributesOnly()
        {
            PatternInstanceElement attribute = NewInstanceTree(NewModel(), out _, out _);

            Assert.Same(attribute, ResolversBasicFunctions.GetInstanceElement(attribute.Attributes));
            Assert.Same(attribute, ResolversHelper.GetPatternElement(attribute.Attributes));
            Assert.Null(ResolversBasicFunctions.GetInstanceElement(new PropertyManager()));
        }

        [Fact]
        public void ResponsiveSizesEditorOpensOnTheElementsChildren()
        {
            PatternInstanceElement table = NewInstanceTree(NewModel(), out PatternInstanceElement workWith, out _).Parent;
            table.Children.AddNewElement("attribute").Attributes.SetPropertyValue("name", "CustomerName");
            var context = new TypeDescriptorContext(null, table.Attributes);
            var old = new ResponsiveSizes();
            string caption = null;

            // The dialog shows one cell per child element (an unnamed one empty); cancel keeps the sizes, in 008's own type.
            object kept = ModalDialog.Edit<ResponsiveSizesEditorControl>(() => new ResponsiveSizesUITypeEditor().EditValue(context, null, old), dialog =>
            {
                caption = dialog.Text;
                dialog.DialogResult = DialogResult.Cancel;
            });
            Assert.EndsWith(": , CustomerName", caption);
            Assert.IsType<LanviRaResponsiveSizes>(kept);

            const string typed = "[{\"scale\":\"sm\",\"rows\":[[{\"width\":50}]]}]";
            object edited = ModalDialog.Edit<ResponsiveSizesEditorControl>(() => new ResponsiveSizesUITypeEditor().EditValue(context, null, old), dialog =>
            {
                dialog.Controls.OfType<TextBox>().Single().Text = typed;
                dialog.DialogResult = DialogResult.OK;
            });
            Assert.Equal(typed, new ResponsiveSizesConverter().ConvertToInvariantString(edited));
        }

        [Fact]
        public void ResponsiveAndFilterDefaultsFollowTheInstance()
        {
            PatternInstanceElement attribute = NewInstanceTree(NewModel(), out PatternInstanceElement workWith, out _);
            PatternInstanceElement root = workWith.Parent;

            Assert.False(ResolversHelper.IsGeneratingResponsive(attribute.Attributes));
            root.Attributes.SetPropertyValue("webFormDefaults", "Responsive Web Design");
            Assert.True(ResolversHelper.IsGeneratingResponsive(attribute.Attributes));

            // A filter shown inside its grid is a multiple list by default, elsewhere a multiple combo.
            var resolver = new MultipleFilterTypeResolver();
            attribute.Attributes.SetPropertyValue("displayIn", FilterDisplayIn_Enum.Inside);
            Assert.True(resolver.GetDefaultValue(attribute.Attributes, out object inside));
            attribute.Attributes.SetPropertyValue("displayIn", FilterDisplayIn_Enum.Column);
            Assert.True(resolver.GetDefaultValue(attribute.Attributes, out object column));
            Assert.Equal(new object[] { "MultipleList", "MultipleCombo" }, new[] { inside, column });
        }

        [Fact]
        public void NumericRangeDefaultsFallBackForAnOpenEnd()
        {
            KBModel model = NewModel();
            PatternInstanceElement attribute = NewInstanceTree(model, out _, out _);
            var att = (Attribute)KBObject.Create(model, Artech.Genexus.Common.ObjClass.Attribute);
            att.SetPropertyValue("AttValueRange", "5:");
            attribute.Attributes.SetPropertyValue("attribute", att);
            PatternInstanceElement controlInfo = attribute.Children.AddNewElement("controlInfo");

            // "5:" sets only a minimum: the maximum falls back to 10, not to an empty value.
            new NumericControlTypeMinResolver().GetDefaultValue(controlInfo.Attributes, out object min);
            new NumericControlTypeMaxResolver().GetDefaultValue(controlInfo.Attributes, out object max);
            Assert.Equal(new object[] { "5", "10" }, new[] { min, max });
        }
    }
}
