using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.CustomTypes;
using Artech.Packages.Patterns.WorkWithDevices.Custom;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UI;
using Jalnora.SELDAZO.ObjectDesigner.UI.Editors;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Xunit;

namespace Tests
{
    // As the IDE's property grid does: a node property's UI type editor comes from its descriptor on the node's
    // attributes object and runs with those attributes as the context's instance; its dialog is modal.
    [Collection("Designer")]
    public class ObjectDesignerUITypeEditorTests
    {
        const string Typed = "[{\"scale\":\"sm\",\"rows\":[[{\"width\":50}]]}]";
        readonly FormDesignerPart m_part;

        public ObjectDesignerUITypeEditorTests(DesignerFixture fixture)
        {
            m_part = WebPanelDesignerEntryPoint.Designed(WebPanelDesignerEntryPoint.NewPanelPart(new KnowledgeBase("EditorKB", Path.GetTempPath()).DesignModel));
        }

        static UITypeEditor EditorOf(BaseDesignerNode node) =>
            (UITypeEditor)node.Attributes.GetProperties()["Sizes"].GetEditor(typeof(UITypeEditor));

        static object Edit(BaseDesignerNode node, object value) =>
            EditorOf(node).EditValue(new TypeDescriptorContext(node.Attributes.GetProperties()["Sizes"], node.Attributes), null, value);

        // Runs the edit, closing the dialog once it shows: the text typed in, then the given result. Returns the dialog's caption.
        static string EditClosing(BaseDesignerNode node, ref object value, DialogResult result)
        {
            string caption = null;
            object old = value;
            value = ModalDialog.Edit<ResponsiveSizesEditorControl>(() => Edit(node, old), dialog =>
            {
                caption = dialog.Text;
                dialog.Controls.OfType<TextBox>().Single().Text = Typed;
                dialog.DialogResult = result;
            });
            return caption;
        }

        [Fact]
        public void ResponsiveSizesEditor_OkReturnsTheDialogsValue_CancelKeepsTheOld()
        {
            var header = (TestHeaderNode)m_part.RootElement.Children.Single();
            header.Title = "Orders";
            Assert.IsType<ResponsiveSizesUITypeEditor>(EditorOf(header));
            Assert.Equal(UITypeEditorEditStyle.Modal, EditorOf(header).GetEditStyle(null));

            object old = new ResponsiveSizes(), value = old;
            Assert.Contains("Orders", EditClosing(header, ref value, DialogResult.Cancel));
            Assert.Same(old, value);

            Assert.NotNull(EditClosing(header, ref value, DialogResult.OK));
            Assert.Equal(Typed, TypeDescriptor.GetConverter(typeof(ResponsiveSizes)).ConvertToInvariantString(value));
        }

        [Fact]
        public void ResponsiveSizesEditor_OnANodeWithoutRowsCells_IsRefused()
        {
            BaseDesignerNode item = m_part.GeneratorManager.CreateNode(m_part.RootElement, typeof(TestItemNode), true, out int _);
            Assert.Throws<FormDesignerUIException>(() => Edit(item, null));
            Assert.Empty(Application.OpenForms.OfType<ResponsiveSizesEditorControl>());
        }

        [Fact]
        public void ConditionOfANode_ConvertsToTheSpecStringOfItsText()
        {
            // As the property grid shows a node's condition: its converter (002's) gives the trimmed text; no condition gives the default.
            TypeConverter converter = TypeDescriptor.GetConverter(typeof(Jalnora.SELDAZO.ObjectDesigner.Types.ConditionType));
            var condition = new Jalnora.SELDAZO.ObjectDesigner.Types.ConditionType(m_part.KBObject, " CustomerId > 0 ");
            Assert.Equal("CustomerId > 0", Assert.IsType<SpecString>(converter.ConvertTo(condition, typeof(SpecString))).Value);
            Assert.Same(SpecString.Default, converter.ConvertTo(null, typeof(SpecString)));
        }
    }
}
