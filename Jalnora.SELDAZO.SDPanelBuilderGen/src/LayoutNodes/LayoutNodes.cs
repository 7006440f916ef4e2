/*
 * Three designer node types for a layout definition: a text block, an actions table and a single
 * action. Each uses its internal name as its caption and reports every property as visible. Each
 * builds an XPath query from the control name that GetControlNameFromId returns for its ControlDef
 * id. AppendUnusedControlsAbtractLayoutContent uses that query to append a placeholder layout
 * fragment, wrapped in a table cell, only when the given XML container has no matching control.
 * The fragments are appended to a caller's StringBuilder.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common.Resources;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.Common;
using System.Xml;
using Artech.Genexus.Common.Parts;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes
{
[ControlDef("Textblock", ControlType_Enum.Panel, ControlVisibilityType_Enum.Designer, "Textblock_{InternalName}", true)]
[NodeDefinition("LayoutDefinitionTextblock", false, "Textblock",
	Description = "Textblock",
	InternalNameDescription = "Name",
	InternalNameVisible = true,
	CaptionProperties = "InternalName")]
public class LayoutDefinitionTextblockNode : BaseDesignerNode, IDynamicLayoutDefinitionNode, INodeIsVisibleProperty
{
	public override string InternalCaption
	{
		get { return InternalName; }
	}

	public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
	{
		return true;
	}

	public string TextblockXpathSearchExpression
	{
		// The leading ".//" searches the context node's descendants at any depth, matching only
		// textblock elements whose controlName attribute equals this node's control name.
		get { return String.Format(".//textblock[@controlName=\"{0}\"]", GetControlNameFromId("Textblock")); }
	}

	public void AppendUnusedControlsAbtractLayoutContent(StringBuilder sb, XmlNode contentContainer)
	{
		// A null container counts as an empty layout, so the fragment is always appended.
		// Otherwise a text block already placed in the layout is not appended again.
		if (contentContainer == null || contentContainer.SelectSingleNode(TextblockXpathSearchExpression) == null)
		{
			// The begin and end cell calls must stay paired around the content, or the appended
			// markup is left unbalanced.
			sb.Append(SDLayoutHelper.BeginTableCell());
			// The node's InternalName is passed as the text block's text, next to the generated
			// control name.
			sb.Append(SDLayoutHelper.TextBlock(GetControlNameFromId("Textblock"), InternalName));
			sb.Append(SDLayoutHelper.EndTableCell());
		}
	}


	public override int GetHelpPageId()
	{
		return 20795;
	}
}

/// <summary>
/// The id "AttributesTable" here is the one passed to GetControlNameFromId below. If one of them
/// changes, the other must change too, or the lookup and the search will not match.
/// </summary>
[ControlDef("AttributesTable", ControlType_Enum.Panel, ControlVisibilityType_Enum.Designer, "ActionsTable_{InternalName}", true)]
[NodeDefinition("LayoutDefinitionActionsNode", false, "Actions",
	Description = "Actions",
	InternalNameDescription = "Name",
	InternalNameVisible = true,
	CaptionProperties = "InternalName")]
public class LayoutDefinitionActionsNode : BaseDesignerNode, IDynamicLayoutDefinitionNode, INodeIsVisibleProperty
{
	public override string InternalCaption
	{
		get { return InternalName; }
	}

	/// <summary>
	/// A newly created node reports Button until DefaultType is set. The button type and variant
	/// below have no declared default.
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
		get
		{
			return GetPropertyValue<ActionNode.ButtonTypeEnum>("DefaultButtonType");
		}
		set
		{
			SetPropertyValue("DefaultButtonType", value);
		}
	}

	[NodePropertyDefinition]
	[Category("Appearance")]
	public ActionNode.ButtonVariantEnum DefaultVariant
	{
		get
		{
			return GetPropertyValue<ActionNode.ButtonVariantEnum>("DefaultVariant");
		}
		set
		{
			SetPropertyValue("DefaultVariant", value);
		}
	}


	public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
	{
		return true;
	}

	public string AttributesTableXpathSearchExpression
	{
		// This matches table elements, not action elements, because the placeholder for this node
		// is emitted as a table.
		get { return String.Format(".//table[@controlName=\"{0}\"]", GetControlNameFromId("AttributesTable")); }
	}

	public void AppendUnusedControlsAbtractLayoutContent(StringBuilder sb, XmlNode contentContainer)
	{
		// This is the same guard as for the text block: a null container or no matching table
		// means the placeholder is added.
		if (contentContainer == null || contentContainer.SelectSingleNode(AttributesTableXpathSearchExpression) == null)
		{
			sb.Append(SDLayoutHelper.BeginTableCell());

			sb.Append(
				SDLayoutHelper.BeginTable(GetControlNameFromId("AttributesTable"))
			);
			// The placeholder nests cell, table and one empty row, and the calls close in reverse
			// order of opening. For example, dropping EndTableRow would leave the table's closing
			// tag inside an open row.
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

[NodeDefinition("LayoutDefinitionAction", false, "Action",
	Description = "Action",
	InternalNameDescription = "Name",
	InternalNameVisible = true,
	CaptionProperties = "InternalName")]
[ControlDef("Action", ControlType_Enum.Panel, ControlVisibilityType_Enum.Designer, "Action_{InternalName}", true)]
public class LayoutDefinitionActionNode : BaseDesignerNode, IDynamicLayoutDefinitionNode, INodeIsVisibleProperty
{
	public override string InternalCaption
	{
		get { return InternalName; }
	}

	[NodePropertyDefinition]
	public bool Optional
	{
		get { return GetPropertyValue<bool>("Optional"); }
		set { SetPropertyValue("Optional", value); }
	}

	[NodePropertyDefinition]
	[BaseDesignerNodeVisibleResolver("OnParentChange")]
	public ActionTypeEnum Type
	{
		get { return GetPropertyValue<ActionTypeEnum>("Type"); }
		set { SetPropertyValue("Type", value); }
	}



	public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
	{
		return true;
	}

	/// <summary>
	/// The body never reads webFormPart, so the null passed from
	/// AppendUnusedControlsAbtractLayoutContent has no effect on the result.
	/// </summary>
	public string GetWebForm(WebFormPart webFormPart)
	{
		return SDLayoutHelper.Action(GetControlNameFromId("Action"));
	}


	public string ActionXpathSearchExpression
	{
		// The search uses the same "Action" id as GetWebForm, so a fragment appended once will be
		// found on the next pass.
		get { return String.Format(".//action[@controlName=\"{0}\"]", GetControlNameFromId("Action")); }
	}

	public void AppendUnusedControlsAbtractLayoutContent(StringBuilder sb, XmlNode contentContainer)
	{
		// The fragment is appended only when the container is null or holds no action with this
		// control name.
		if (contentContainer == null || contentContainer.SelectSingleNode(ActionXpathSearchExpression) == null)
		{
			sb.Append(SDLayoutHelper.BeginTableCell());

			sb.Append(GetWebForm(null));

			sb.Append(SDLayoutHelper.EndTableCell());
		}
	}


	public override int GetHelpPageId()
	{
		return 20792;
	}
}

}
