/*
 * Describes an Actions slot of a layout definition, keeping its default action type, button type
 * and button variant in the node's property bag. AttributesTableXpathSearchExpression locates the
 * slot's table in layout XML, and AppendUnusedControlsAbtractLayoutContent uses it to emit an
 * empty placeholder table only when none exists yet.
 */
using System.Linq;
using System.Text;
using System.Xml;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using LanviRa.Resources;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes;
using System.ComponentModel;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes
{
	[NodeDefinition("Actions", false,
							"LanviRa.Resources.Icons, Actions",
							typeof(Icons),
								InternalNameVisible = true,
								InternalNameDescription = "Name",
								CaptionProperties = "InternalName"
								)]
	[ControlDef("AttributesTable", ControlType_Enum.Abstract, ControlVisibilityType_Enum.Design, "ActionsTable_{InternalName}", true)]
	internal class LayoutDefinitionActionsNode : BaseDesignerNode, IDynamicLayoutDefinitionNode, Jalnora.SELDAZO.ObjectDesigner.Interop.INodeIsVisibleProperty
	{
		#region Properties
		/// <summary>
		/// The caption is just the internal name, with no fallback when that name is empty.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				return (this.InternalName);
			}
		}

		[DefaultValue(ActionTypeEnum.Button)]
		[NodePropertyDefinition]
		public ActionTypeEnum DefaultType
		{
			get
			{
				return this.GetPropertyValue<ActionTypeEnum>("DefaultType");
			}
			set
			{
				this.SetPropertyValue("DefaultType", value);
			}
		}

		[Category("Appearance")]
		[NodePropertyDefinition]
		public ActionNode.ButtonTypeEnum DefaultButtonType
		{
			get
			{
				return this.GetPropertyValue<ActionNode.ButtonTypeEnum>("DefaultButtonType");
			}
			set
			{
				this.SetPropertyValue("DefaultButtonType", value);
			}
		}

		[Category("Appearance")]
		[NodePropertyDefinition]
		public ActionNode.ButtonVariantEnum DefaultVariant
		{
			get
			{
				return this.GetPropertyValue<ActionNode.ButtonVariantEnum>("DefaultVariant");
			}
			set
			{
				this.SetPropertyValue("DefaultVariant", value);
			}
		}
		#endregion

		/// <summary>
		/// Every property of this node is shown, whatever name or bag is passed.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			return true;
		}

		public string AttributesTableXpathSearchExpression
		{
			// For a control name X this yields .//table[@controlName="X"], matching such a table
			// at any depth below the node it is run against.
			get { return string.Format(".//table[@controlName=\"{0}\"]", this.GetControlNameFromId("AttributesTable")); }
		}

		public void AppendUnusedControlsAbtractLayoutContent(StringBuilder sb, XmlNode contentContainer)
		{
			// A null container counts as having no table, so the placeholder is then always
			// appended; otherwise it is appended only when the XPath finds nothing, so no second
			// table is added.
			if (contentContainer == null || contentContainer.SelectSingleNode(this.AttributesTableXpathSearchExpression) == null)
			{
				sb.Append(SDLayoutHelper.BeginTableCell());
				sb.Append(SDLayoutHelper.BeginTable(this.GetControlNameFromId("AttributesTable"), null, null));
				// The row is opened and closed at once, leaving the table empty; the calls stay
				// nested as cell, table, row so the markup is balanced.
				sb.Append(SDLayoutHelper.BeginTableRow());
				sb.Append(SDLayoutHelper.EndTableRow());
				sb.Append(SDLayoutHelper.EndTable());
				sb.Append(SDLayoutHelper.EndTableCell());
			}
		}

        public override int GetHelpPageId()
        {
            return 20793;
        }
    }
}
