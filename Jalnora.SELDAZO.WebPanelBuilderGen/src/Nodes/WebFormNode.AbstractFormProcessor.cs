/*
 * Fills placeholder elements of the abstract web-form XML. Children's markup goes into the
 * ContentTable table, and the ConditionalConfirm and HiddenItems textblocks are either replaced by
 * generated markup or removed. Each update method compiles an XPath for its placeholder and throws
 * WebPanelDesignerException with Resources.NoPlaceholder when the placeholder is absent. It then
 * hands a node owned by the target document to ReplaceXpathWithNode.
 */
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml;
using System.Xml.XPath;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    public partial class WebFormNode
    {
        /// <summary>
        /// Rebuilds ContentTable from Children in their order. A child that does not implement
        /// IAbstractWebFormGenerator adds nothing, and with no such children the table's content
        /// becomes empty. Each child's output is wrapped outer then inner, giving Opening,
        /// InnerOpening, markup, InnerClosing, Closing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateChildrenContentAbstractForm(XmlDocument xmlDocument, WebFormPart webFormPart)
        {
            XPathExpression expr;
            XmlNode node = null;
            StringBuilder content;

            expr = xmlDocument.CreateNavigator().Compile("//table[@controlName=\"ContentTable\"]");
            // SelectSingleNode returns only the first matching table, so any later ContentTable
            // tables are left as they are.
            node = xmlDocument.SelectSingleNode(expr.Expression);
            if (node == null)
            {
                throw new WebPanelDesignerException(Resources.NoPlaceholder);
            }

            content = new StringBuilder();
            foreach (BaseDesignerNode child in Children)
            {
                if (child is IAbstractWebFormGenerator)
                {
                    content.Append(ChildContentOpening);
                    content.Append(ChildContentInnerOpening);
                    content.Append((child as IAbstractWebFormGenerator).ToAbstractString(webFormPart));
                    content.Append(ChildContentInnerClosing);
                    content.Append(ChildContentClosing);
                }
            }

            // The markup goes in as InnerXml, so it is parsed into child nodes here.
            node.InnerXml = content.ToString();

            ReplaceXpathWithNode(expr, node, xmlDocument);
        }

        /// <summary>
        /// Returns null when HasConditionalConfirm is false. Otherwise it returns the markup that
        /// AppendEnabledCondition writes for the child named ConditionalConfirmDialog. The caller
        /// treats null and empty alike.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GenerateConditionalConfirmHiddenAbstractForm()
        {
            if (this.HasConditionalConfirm())
            {
                StringBuilder content = new StringBuilder();
                AppendEnabledCondition(content, this.Model, ChildByInternalName("ConditionalConfirmDialog"));
                return content.ToString();
            }

            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateConditionalConfirmAbstractForm(XmlDocument xmlDocument)
        {
            string conditionalConfirm;
            XPathExpression expr;
            XmlDocument doc;
            XmlNode node;

            conditionalConfirm = this.GenerateConditionalConfirmHiddenAbstractForm();

            expr = xmlDocument.CreateNavigator().Compile("//textblock[@controlName=\"ConditionalConfirm\"]");
            // The placeholder check runs before the empty check, so a missing ConditionalConfirm
            // textblock throws even when there is nothing to generate.
            if (xmlDocument.SelectNodes(expr.Expression).Count == 0)
            {
                throw new WebPanelDesignerException(Resources.NoPlaceholder);
            }

            if (string.IsNullOrEmpty(conditionalConfirm))
            {
                RemoveIfEmptyControlAbstractForm(expr, xmlDocument);
                return;
            }

            // The markup is parsed in its own XmlDocument, so it must be exactly one root element.
            // ImportNode with a deep copy then gives a node owned by xmlDocument, because
            // XmlDocument refuses to insert a node that belongs to another document.
            doc = new XmlDocument();
            doc.InnerXml = conditionalConfirm;
            node = xmlDocument.ImportNode(doc.DocumentElement, true);
            ReplaceXpathWithNode(expr, node, xmlDocument);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ShouldGenerateHiddenItemsAbstractForm()
        {
            return (this.HasModalWindow() || this.ContainsSELDAZOControlWithAddItem());
        }

        /// <summary>
        /// Replaces the HiddenItems textblock with one invisible container when
        /// ShouldGenerateHiddenItemsAbstractForm is true, and removes it otherwise. For example,
        /// with HasModalWindow true and no qualifying control, the markup is the container opening
        /// from GetClassAttributes, then the pop-over controls, then HiddenItemsClosing. The modal
        /// block is added only when ContainsSELDAZOControlWithAddItem is true.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateHiddenItemsAbstractForm(XmlDocument xmlDocument)
        {
            XPathExpression expr;
            StringBuilder content;
            XmlDocument doc;
            XmlNode node;

            expr = xmlDocument.CreateNavigator().Compile("//textblock[@controlName=\"HiddenItems\"]");
            if (xmlDocument.SelectNodes(expr.Expression).Count == 0)
            {
                throw new WebPanelDesignerException(Resources.NoPlaceholder);
            }

            if (this.ShouldGenerateHiddenItemsAbstractForm())
            {
                content = new StringBuilder();
                content.Append(GetClassAttributes(this.ChildByInternalName("Table_LineSeparator_ContextHelp_Container"), "LanviRaTable_Invisible"));
                if (this.HasModalWindow())
                {
                    content.Append(this.GetAbstractPopOverControls());
                }
                if (this.ContainsSELDAZOControlWithAddItem())
                {
                    content.Append(HiddenItemsModalOpening);
                    AppendModalWindow(content, this.Model, this.ChildByInternalName("ModalWindow"), this.ChildByInternalName("ModalWebComponent"));
                    content.Append(HiddenItemsModalClosing);
                }
                content.Append(HiddenItemsClosing);

                doc = new XmlDocument();
                // All appended fragments together must form a single root element, since an
                // XmlDocument accepts only one.
                doc.InnerXml = content.ToString();
                node = xmlDocument.ImportNode(doc.DocumentElement, true);
                ReplaceXpathWithNode(expr, node, xmlDocument);
            }
            else
            {
                RemoveIfEmptyControlAbstractForm(expr, xmlDocument);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ContainsSELDAZOControlWithAddItem()
        {
            // Any stops at the first ControlInfo whose PatIdWC is 401 or 403 and whose
            // PatIdWCUsesAddNewElement is set. With no ControlInfo elements the result is false.
            return SelectElements<ControlInfoNode>("//ControlInfo").Any<ControlInfoNode>(c => (c.PatIdWC == 401 || c.PatIdWC == 403) && c.PatIdWCUsesAddNewElement);
        }
    }
}
