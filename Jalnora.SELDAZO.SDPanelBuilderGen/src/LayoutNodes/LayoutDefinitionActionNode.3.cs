/*
 * Defines a layout designer node for a single action, whose control name is resolved from the
 * control id "Action" declared in its ControlDef attribute. GetWebForm emits that action through
 * SDLayoutHelper. AppendUnusedControlsAbtractLayoutContent emits the same action wrapped in a
 * table cell, but only when an XPath search of the supplied content finds no action element with
 * that control name. The id string appears in the attribute and in each method, so all uses must
 * be changed together.
 */
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes;
using LanviRa.Resources;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes
{
	[NodeDefinition( "Action",
		false,
		"LanviRa.Resources.Icons, Action",
		typeof( Icons ),
		CaptionProperties = "InternalName",
		InternalNameDescription = "Name",
		InternalNameVisible = true
	),
	ControlDef(
		"Action",
		default( ControlType_Enum ),
		default( ControlVisibilityType_Enum ),
		"Action_{InternalName}",
		true
	)]
	internal class LayoutDefinitionActionNode : BaseDesignerNode, IDynamicLayoutDefinitionNode, INodeIsVisibleProperty
	{
		public override string InternalCaption
		{
			get
			{
				return InternalName;
			}
		}
		[NodePropertyDefinition]
		public bool Optional
		{
			get { return GetPropertyValue<bool>( "Optional" ); }
			set { SetPropertyValue( "Optional", value ); }
		}
		
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver( "OnParentChange" )]
		public ActionTypeEnum Type
		{
			get { return GetPropertyValue<ActionTypeEnum>( "Type" ); }
			set { SetPropertyValue( "Type", value ); }
		}
		/// <summary>
		/// Every property of this node is reported visible, whatever its name or the property bag
		/// passed in.
		/// </summary>
		public bool IsVisibleProperty( string propertyName, IPropertyBag propertyBag )
		{
			return true;
		}

		public string GetWebForm( WebFormPart webFormPart )
		{
			return SDLayoutHelper.Action( GetControlNameFromId( "Action" ) );
		}


		/// <summary>
		/// Matches an action element at any depth below the context node whose controlName
		/// attribute equals the name passed to SDLayoutHelper.Action.
		/// </summary>
		public string ActionXpathSearchExpression
		{
			get
			{
				return string.Format( ".//action[@controlName=\"{0}\"]", GetControlNameFromId( "Action" ) );
			}
		}

		public void AppendUnusedControlsAbtractLayoutContent( System.Text.StringBuilder sb, System.Xml.XmlNode contentContainer )
		{
			// A null container skips the search and counts as no match, so the action is then
			// appended.
			System.Xml.XmlNode attrNode = contentContainer != null ? contentContainer.SelectSingleNode( ActionXpathSearchExpression ) : null;

			if ( attrNode == null )
			{
				sb.Append( SDLayoutHelper.BeginTableCell() );
				sb.Append( SDLayoutHelper.Action( GetControlNameFromId( "Action" ) ) );
				sb.Append( SDLayoutHelper.EndTableCell() );
			}
		}
		public override int GetHelpPageId()
		{
			return 20792;
		}
	}
}
