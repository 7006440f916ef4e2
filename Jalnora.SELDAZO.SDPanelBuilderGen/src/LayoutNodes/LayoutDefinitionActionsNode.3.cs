/*
 * Defines a layout designer node for a group of actions. It stores a default action type, button
 * type and variant as designer properties, and is laid out as a table whose control name is
 * resolved from the id "AttributesTable". AppendUnusedControlsAbtractLayoutContent searches the
 * supplied content with AttributesTableXpathSearchExpression. Only when no table with that control
 * name exists does it append an empty placeholder table inside a table cell. The id string must
 * match the ControlDef attribute and both places in the code that use it.
 */
using System.ComponentModel;
using System.Text;
using System.Xml;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes;
using LanviRa.Resources;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes
{
	[NodeDefinition( "Actions",
		false,
		"LanviRa.Resources.Icons, Actions",
		typeof( Icons ),
		CaptionProperties = "InternalName",
		InternalNameDescription = "Name",
		InternalNameVisible = true
	),
	ControlDef(
		"AttributesTable",
		default( ControlType_Enum ),
		default( ControlVisibilityType_Enum ),
		"ActionsTable_{InternalName}",
		true
	)]
	internal class LayoutDefinitionActionsNode : BaseDesignerNode, IDynamicLayoutDefinitionNode, INodeIsVisibleProperty
	{
		public override string InternalCaption
		{
			get
			{
				return InternalName;
			}
		}
		/// <summary>
		/// DefaultValue marks Button as this property's default for System.ComponentModel
		/// consumers; the getter still returns whatever is stored under "DefaultType".
		/// </summary>
		[DefaultValue( ActionTypeEnum.Button )]
		[NodePropertyDefinition]
		public ActionTypeEnum DefaultType
		{
			get { return GetPropertyValue<ActionTypeEnum>( "DefaultType" ); }
			set { SetPropertyValue( "DefaultType", value ); }
		}

		[NodePropertyDefinition]
		[Category( "Appearance" )]
		public ActionNode.ButtonTypeEnum DefaultButtonType
		{
			get { return GetPropertyValue<ActionNode.ButtonTypeEnum>( "DefaultButtonType" ); }
			set { SetPropertyValue( "DefaultButtonType", value ); }
		}

		[NodePropertyDefinition]
		[Category( "Appearance" )]
		public ActionNode.ButtonVariantEnum DefaultVariant
		{
			get { return GetPropertyValue<ActionNode.ButtonVariantEnum>( "DefaultVariant" ); }
			set { SetPropertyValue( "DefaultVariant", value ); }
		}
		public bool IsVisibleProperty( string propertyName, IPropertyBag propertyBag )
		{
			return true;
		}

		public string AttributesTableXpathSearchExpression
		{
			get
			{
				return string.Format( ".//table[@controlName=\"{0}\"]", GetControlNameFromId( "AttributesTable" ) );
			}
		}

		public void AppendUnusedControlsAbtractLayoutContent( System.Text.StringBuilder sb, XmlNode contentContainer )
		{
			// A null container skips the search and counts as no table found, so the placeholder
			// is appended.
			XmlNode attrNode = contentContainer != null ? contentContainer.SelectSingleNode( AttributesTableXpathSearchExpression ) : null;

			if ( attrNode == null )
			{
				sb.Append( SDLayoutHelper.BeginTableCell() );
				sb.Append( SDLayoutHelper.BeginTable( GetControlNameFromId( "AttributesTable" ), null, null ) );
				// The placeholder table holds one row with no cells; the begin and end calls must
				// stay paired in this order so the cell, table and row nest correctly.
				sb.Append( SDLayoutHelper.BeginTableRow() );
				sb.Append( SDLayoutHelper.EndTableRow() );
				sb.Append( SDLayoutHelper.EndTable() );
				sb.Append( SDLayoutHelper.EndTableCell() );
			}
		}
		public override int GetHelpPageId()
		{
			return 20793;
		}
	}
}
