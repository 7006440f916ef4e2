/*
 * A named "Textblock" slot in a layout definition, captioned by its InternalName.
 * TextblockXpathSearchExpression locates the slot's textblock in layout XML by its resolved
 * control name. AppendUnusedControlsAbtractLayoutContent adds a placeholder textblock when the
 * container lacks one.
 */
using System.Text;
using System.Xml;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes;
using Jalnora.Packages.Patterns;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes
{
    [NodeDefinition("Textblock", false, "LanviRa.Resources.Icons, Textblock", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
    [ControlDef("Textblock", ControlType_Enum.Common, ControlVisibilityType_Enum.None, "Textblock_{InternalName}", true)]
    internal class LayoutDefinitionTextblockNode : BaseDesignerNode, IDynamicLayoutDefinitionNode, INodeIsVisibleProperty
    {
        public override string InternalCaption
        {
            get
            {
                return InternalName;
            }
        }
        public bool IsVisibleProperty(string propertyName, Common.Properties.IPropertyBag propertyBag)
        {
            return true;
        }
        /// <summary>
        /// Matches descendant textblock elements at any depth, not only direct children.
        /// TextBlockNode.ApplyTransformation also uses this expression to find the elements to
        /// rewrite.
        /// </summary>
        public string TextblockXpathSearchExpression
        {
            get { return string.Format(".//textblock[@controlName=\"{0}\"]", GetControlNameFromId("Textblock")); }
        }
        /// <summary>
        /// A null container, or one without the matching textblock, gets a single cell holding a
        /// textblock.
        /// </summary>
        public void AppendUnusedControlsAbtractLayoutContent(StringBuilder sb, XmlNode contentContainer)
        {
            if (contentContainer == null || contentContainer.SelectSingleNode(TextblockXpathSearchExpression) == null)
            {
                sb.Append(SDLayoutHelper.BeginTableCell());
                // The slot's InternalName is used as the placeholder's text, so the unused slot
                // shows its own name.
                sb.Append(SDLayoutHelper.TextBlock(GetControlNameFromId("Textblock"), this.InternalName));
                sb.Append(SDLayoutHelper.EndTableCell());
            }
        }
        public override int GetHelpPageId() { return 20795; }
    }
}
