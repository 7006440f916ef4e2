/*
 * Describes an "Actions" node in the layout definition, with default type, button type and variant
 * settings for actions. It can also emit placeholder layout markup for its actions table. The
 * three default settings are read and written by key through the node's property bag.
 * AppendUnusedControlsAbtractLayoutContent first uses AttributesTableXpathSearchExpression to look
 * for the table in the given content. Only when the table is absent does it append an empty table
 * wrapped in a cell.
 */
using System.ComponentModel;
using System.Text;
using System.Xml;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes
{
    [NodeDefinition("Actions", false, "LanviRa.Resources.Icons, Actions", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
    [ControlDef("AttributesTable", ControlType_Enum.Literal, ControlVisibilityType_Enum.Server, "ActionsTable_{InternalName}", true)]
    internal class LayoutDefinitionActionsNode : BaseDesignerNode, IDynamicLayoutDefinitionNode, INodeIsVisibleProperty
    {
        /// <summary>
        /// The caption is the internal name with no fallback, so an empty name gives an empty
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
        /// Stored under the key "DefaultType"; the getter and setter must use the same key string
        /// as the property name.
        /// </summary>
        [NodePropertyDefinition]
        [DefaultValue(Nodes.ActionTypeEnum.Button)]
        public Nodes.ActionTypeEnum DefaultType
        {
            get { return GetPropertyValue<Nodes.ActionTypeEnum>("DefaultType"); }
            set { SetPropertyValue("DefaultType", value); }
        }

        [NodePropertyDefinition]
        [Category("Appearance")]
        public Nodes.ActionNode.ButtonTypeEnum DefaultButtonType
        {
            get { return GetPropertyValue<Nodes.ActionNode.ButtonTypeEnum>("DefaultButtonType"); }
            set { SetPropertyValue("DefaultButtonType", value); }
        }

        [NodePropertyDefinition]
        [Category("Appearance")]
        public Nodes.ActionNode.ButtonVariantEnum DefaultVariant
        {
            get { return GetPropertyValue<Nodes.ActionNode.ButtonVariantEnum>("DefaultVariant"); }
            set { SetPropertyValue("DefaultVariant", value); }
        }
        
        #region INodeIsVisibleProperty Members

        /// <summary>
        /// Every property is shown, whatever its name or the bag's contents.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
        {
            return true;
        }
        #endregion

        public string AttributesTableXpathSearchExpression
        {
            get
            {
                return string.Format(".//table[@controlName=\"{0}\"]", GetControlNameFromId("AttributesTable"));
            }
        }

        /// <summary>
        /// A null container always appends, while a container that already holds the table appends
        /// nothing, so repeated calls over content that includes earlier output do not duplicate
        /// the table.
        /// </summary>
        public void AppendUnusedControlsAbtractLayoutContent(StringBuilder sb, XmlNode contentContainer)
        {
            if (contentContainer != null && null != contentContainer.SelectSingleNode(AttributesTableXpathSearchExpression))
            {
                return;
            }

            // Elements open as cell, table and row and close in reverse order so the markup nests
            // correctly.
            sb.Append(SDLayoutHelper.BeginTableCell());
            sb.Append(SDLayoutHelper.BeginTable(GetControlNameFromId("AttributesTable")));
            // The row is closed straight away, leaving an empty table as the slot.
            sb.Append(SDLayoutHelper.BeginTableRow());
            sb.Append(SDLayoutHelper.EndTableRow());
            sb.Append(SDLayoutHelper.EndTable());
            sb.Append(SDLayoutHelper.EndTableCell());
        }

        /// <summary>
        /// Returns a fixed help page id.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 20793;
        }
    }
}
