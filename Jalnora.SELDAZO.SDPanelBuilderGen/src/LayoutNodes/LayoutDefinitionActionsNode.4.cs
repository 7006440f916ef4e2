/*
 * A named "Actions" slot in a layout definition, with three default settings and a placeholder for
 * when the layout lacks the slot's table. DefaultType, DefaultButtonType and DefaultVariant keep
 * their values in the node's property bag under their own property names.
 * AttributesTableXpathSearchExpression finds the slot's table by its control name.
 * AppendUnusedControlsAbtractLayoutContent uses that search to decide whether to add an empty
 * table.
 */
using System.ComponentModel;
using System.Text;
using System.Xml;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes;
using Jalnora.Packages.Patterns;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes
{
    [NodeDefinition("Actions", false, "LanviRa.Resources.Icons, Actions", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
    [ControlDef("AttributesTable", ControlType_Enum.Common, ControlVisibilityType_Enum.None, "ActionsTable_{InternalName}", true)]
    internal class LayoutDefinitionActionsNode : BaseDesignerNode, IDynamicLayoutDefinitionNode, INodeIsVisibleProperty
    {
        /// <summary>
        /// The slot is captioned by its InternalName alone, so an empty name gives an empty
        /// caption.
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                return InternalName;
            }
        }
        /// <summary>
        /// When no value has been set, the designer default is Button.
        /// </summary>
        [NodePropertyDefinition]
        [DefaultValue(ActionTypeEnum.Button)]
        public ActionTypeEnum DefaultType
        {
            get { return GetPropertyValue<ActionTypeEnum>("DefaultType"); }
            set { SetPropertyValue("DefaultType", value); }
        }
        
        [NodePropertyDefinition]
        [Category("Appearance")]
        public ActionNode.ButtonTypeEnum DefaultButtonType
        {
            get { return GetPropertyValue<ActionNode.ButtonTypeEnum>("DefaultButtonType"); }
            set { SetPropertyValue("DefaultButtonType", value); }
        }

        [NodePropertyDefinition]
        [Category("Appearance")]
        public ActionNode.ButtonVariantEnum DefaultVariant
        {
            get { return GetPropertyValue<ActionNode.ButtonVariantEnum>("DefaultVariant"); }
            set { SetPropertyValue("DefaultVariant", value); }
        }
        /// <summary>
        /// Every property stays shown in the editor, whatever its name or the bag's contents.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, Common.Properties.IPropertyBag propertyBag)
        {
            return true;
        }
        /// <summary>
        /// Matches any descendant table, at any depth, whose controlName attribute equals the
        /// control name resolved for the "AttributesTable" control id.
        /// </summary>
        public string AttributesTableXpathSearchExpression
        {
            get { return string.Format(".//table[@controlName=\"{0}\"]", GetControlNameFromId("AttributesTable")); }
        }
        /// <summary>
        /// The check reads contentContainer and not sb. Two calls against a container that still
        /// lacks the table therefore append the placeholder twice.
        /// </summary>
        public void AppendUnusedControlsAbtractLayoutContent(StringBuilder sb, XmlNode contentContainer)
        {
            // A null container counts as one with no matching table, so the placeholder is
            // appended.
            if (contentContainer == null || contentContainer.SelectSingleNode(AttributesTableXpathSearchExpression) == null)
            {
                // Begin and End calls must stay paired and nested (cell, then table, then one
                // empty row) so the appended markup is well formed.
                sb.Append(SDLayoutHelper.BeginTableCell());
                sb.Append(SDLayoutHelper.BeginTable(GetControlNameFromId("AttributesTable"), null, null));
                sb.Append(SDLayoutHelper.BeginTableRow());
                sb.Append(SDLayoutHelper.EndTableRow());
                sb.Append(SDLayoutHelper.EndTable());
                sb.Append(SDLayoutHelper.EndTableCell());
            }
        }
        public override int GetHelpPageId() { return 20793; }
    }
}
