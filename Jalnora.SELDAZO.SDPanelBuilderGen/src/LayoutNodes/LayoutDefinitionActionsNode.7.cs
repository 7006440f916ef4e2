/*
 * Defines a designer node for an actions slot in a layout definition. Its default action type,
 * button type and variant are kept in the node's property bag under string keys. When layout
 * content is generated, AppendUnusedControlsAbtractLayoutContent searches the existing container
 * with AttributesTableXpathSearchExpression and writes an empty placeholder table only when no
 * match is found.
 */
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes;
using LanviRa.Resources;
using System.ComponentModel;
using System.Xml;
using Artech.Common.Properties;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes
{
    [ControlDef("AttributesTable", ControlType_Enum.TableCell, ControlVisibilityType_Enum.Visible, "ActionsTable_{InternalName}", true)]
    [NodeDefinition("Actions", false, "LanviRa.Resources.Icons, Actions", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
    class LayoutDefinitionActionsNode : BaseDesignerNode, IDynamicLayoutDefinitionNode, INodeIsVisibleProperty
    {
        public override string InternalCaption
        {
            get { return InternalName; }
        }

        /// <summary>
        /// Each property reads and writes the bag entry whose string key equals the property name,
        /// so renaming one without the other makes it use a different entry.
        /// </summary>
        [NodePropertyDefinition]
        [DefaultValue(ActionTypeEnum.Button)]
        public ActionTypeEnum DefaultType
        {
            get { return GetPropertyValue<ActionTypeEnum>("DefaultType"); }
            set { SetPropertyValue("DefaultType", value); }
        }

        [Category("Appearance")]
        [NodePropertyDefinition]
        public ActionNode.ButtonTypeEnum DefaultButtonType
        {
            get { return GetPropertyValue<ActionNode.ButtonTypeEnum>("DefaultButtonType"); }
            set { SetPropertyValue("DefaultButtonType", value); }
        }

        [Category("Appearance")]
        [NodePropertyDefinition]
        public ActionNode.ButtonVariantEnum DefaultVariant
        {
            get { return GetPropertyValue<ActionNode.ButtonVariantEnum>("DefaultVariant"); }
            set { SetPropertyValue("DefaultVariant", value); }
        }

        /// <summary>
        /// Returns true for every name, so none of this node's properties is hidden, whatever the
        /// bag holds.
        /// </summary>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            return true;
        }

        public string AttributesTableXpathSearchExpression
        {
            get
            {
                // Matches a table element at any depth below the searched node whose controlName
                // equals the resolved AttributesTable control name; for a resolved name X the
                // expression is .//table[@controlName="X"].
                return string.Format(".//table[@controlName=\"{0}\"]", GetControlNameFromId("AttributesTable"));
            }
        }

        public void AppendUnusedControlsAbtractLayoutContent(StringBuilder sb, XmlNode contentContainer)
        {
            // A null container counts as missing, and the null test comes first so
            // SelectSingleNode is never called on null.
            if (contentContainer == null || contentContainer.SelectSingleNode(this.AttributesTableXpathSearchExpression) == null)
            {
                // Opens a cell, a table and a row, then closes them in reverse order so the
                // emitted markup nests correctly; the row is left empty.
                sb.Append(SDLayoutHelper.BeginTableCell());
                sb.Append(SDLayoutHelper.BeginTable(this.GetControlNameFromId("AttributesTable"), null, null));
                sb.Append(SDLayoutHelper.BeginTableRow());
                sb.Append(SDLayoutHelper.EndTableRow());
                sb.Append(SDLayoutHelper.EndTable());
                sb.Append(SDLayoutHelper.EndTableCell());
            }
        }

        public override int GetHelpPageId() { return 20793; }
    }
}
