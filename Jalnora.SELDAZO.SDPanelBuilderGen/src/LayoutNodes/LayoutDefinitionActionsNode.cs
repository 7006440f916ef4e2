/*
 * Describes a group of actions in a dynamic layout definition as a designer node. Its property bag
 * holds the defaults for action type, button type and variant. When abstract layout content is
 * built, it writes a cell holding an empty one-row table named after this node's control. It skips
 * this when the XML container already has a table with that control name.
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
using System.ComponentModel;
using System.Xml;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes
{
	[ControlDef("AttributesTable", ControlType_Enum.Designer, ControlVisibilityType_Enum.Private, "ActionsTable_{InternalName}", true)]

	[NodeDefinition("LayoutDefinitionActionsNode", false, "Actions", InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", Description = "Actions")]
	public class LayoutDefinitionActionsNode : BaseDesignerNode, IDynamicLayoutDefinitionNode, INodeIsVisibleProperty
	{

		public LayoutDefinitionActionsNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
			: base(parent, formDesignerPart)
		{
		}

		// Skips 'Actions' in the tree.
		public override string InternalCaption
		{
			get
			{
				return InternalName;
			}
		}

		/// <summary>
		/// Each of these three properties uses its own name as the property-bag key in both getter
		/// and setter, so editing one key string alone would make them read and write different
		/// stored values.
		/// </summary>
		[NodePropertyDefinition()]
		[DefaultValue(ActionTypeEnum.Button)] 
		public ActionTypeEnum DefaultType
		{
			get { return GetPropertyValue<ActionTypeEnum>("DefaultType"); }
			set { SetPropertyValue("DefaultType", value); }
		}

		[NodePropertyDefinition()]
		[Category("Appearance")]
		[DefaultValue(ActionNode.ButtonTypeEnum.Level2)]
		public ActionNode.ButtonTypeEnum DefaultButtonType
		{
			get { return GetPropertyValue<ActionNode.ButtonTypeEnum>("DefaultButtonType"); }
			set { SetPropertyValue("DefaultButtonType", value); }
		}

		[NodePropertyDefinition()]
		[Category("Appearance")]
		[DefaultValue(ActionNode.ButtonVariantEnum.HighPriority)]
		public ActionNode.ButtonVariantEnum DefaultVariant
		{
			get { return GetPropertyValue<ActionNode.ButtonVariantEnum>("DefaultVariant"); }
			set { SetPropertyValue("DefaultVariant", value); }
		}

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			return true;
		}

		public string AttributesTableXpathSearchExpression
		{
			get
			{
				// Matches a descendant table element by controlName. The id used is ActionsTable,
				// whose value is "AttributesTable", the same id named in this class's ControlDef
				// attribute.
				return string.Format(".//table[@controlName=\"{0}\"]",
					GetControlNameFromId(ControlsId.ActionsTable));
			}
		}

		public void AppendUnusedControlsAbtractLayoutContent(StringBuilder sb, XmlNode contentContainer)
		{
			if ((contentContainer == null) ||
				(contentContainer.SelectSingleNode(AttributesTableXpathSearchExpression) == null))
			{
				sb.Append(SDLayoutHelper.BeginTableCell());
				// The begin and end calls are nested in strict order (cell, table, row, then
				// closed in reverse), which keeps the emitted markup balanced. The row is left
				// empty and both trailing BeginTable arguments are null.
				sb.Append(SDLayoutHelper.BeginTable(GetControlNameFromId(ControlsId.ActionsTable), null, null));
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

		public static class ControlsId
		{
			public const string ActionsTable = "AttributesTable";
		}

	}
}
