/*
 * Describes one action slot in a dynamic layout definition as a designer node whose Optional and
 * Type settings live in its property bag. When abstract layout content is built, it emits a table
 * cell holding the action control. It does so only if the given XML container does not already
 * hold an action with this node's control name.
 */
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Packages.Patterns.WorkWithDevices.Parts;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes;
using Artech.Common.Properties;
using System.Text;
using System;
using System.ComponentModel;
using System.Xml;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes
{
	[ControlDef("Action", ControlType_Enum.Designer, ControlVisibilityType_Enum.Private, "Action_{InternalName}", true)]

	[NodeDefinition("LayoutDefinitionAction", false, "Action", InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", Description = "Action")]
	public class LayoutDefinitionActionNode : BaseDesignerNode, IDynamicLayoutDefinitionNode, INodeIsVisibleProperty
	{

		public LayoutDefinitionActionNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
			: base(parent, formDesignerPart)
		{
		}

		// Skips 'Action' in the tree.
		public override string InternalCaption
		{
			get
			{
				return InternalName;
			}
		}

		[NodePropertyDefinition()]
		public bool Optional
		{
			get { return GetPropertyValue<bool>("Optional"); }
			set { SetPropertyValue("Optional", value); }
		}
		
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]  
		public ActionTypeEnum Type
		{
			get { return GetPropertyValue<ActionTypeEnum>("Type"); }
			set { SetPropertyValue("Type", value); }
		}

		/// <summary>
		/// Returns true for every property name, so this method hides none of the node's
		/// properties.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			return true;
		}
		
		public string GetWebForm(WebFormPart webFormPart)
		{
			return SDLayoutHelper.Action(GetControlNameFromId(ControlsId.Action));
		}

		public string ActionXpathSearchExpression
		{
			get
			{
				// Relative XPath that finds, anywhere below the context node, an action element
				// whose controlName attribute equals the name resolved for the Action control id.
				return string.Format(".//action[@controlName=\"{0}\"]",
					GetControlNameFromId(ControlsId.Action));
			}
		}

		public void AppendUnusedControlsAbtractLayoutContent(StringBuilder sb, XmlNode contentContainer)
		{
			// A null container counts as one without the action, so the cell is appended. When the
			// action is already present nothing is written, which keeps it from appearing twice.
			if ((contentContainer == null) ||
				(contentContainer.SelectSingleNode(ActionXpathSearchExpression) == null))
			{
				sb.Append(SDLayoutHelper.BeginTableCell());
				sb.Append(SDLayoutHelper.Action(GetControlNameFromId(ControlsId.Action)));
				sb.Append(SDLayoutHelper.EndTableCell());
			}
		}

		public override int GetHelpPageId()
		{
			return 20792;
		}

		public static class ControlsId
		{
			public const string Action = "Action";
		}
		public static class VariablesId
		{
			public const string Action = "Action";
		}
	}
}
