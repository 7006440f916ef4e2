/*
 * Emits lines of generated web panel code into a StringBuilder for a designer node bound to one
 * field of an SDT, and answers queries about that field's control type. AppendInitializationCode
 * chains three emitters in a fixed order: visibility, then contextual help, then control info.
 * Which contextual help code is written depends on the active web form generator for this node and
 * on whether the node sits inside grid columns or a free-style section. Control type checks prefer
 * a child ControlInfoNode and otherwise fall back to the attribute or domain that the SDT item is
 * based on.
 */
using System;
using System.Linq;
using System.Text;

using LanviRa.Utils;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Logger;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Extensions;
using Jalnora.SELDAZO.ObjectDesigner.ExtensionMethods;
using Artech.Common.Helpers.Structure;
using Jalnora.SELDAZO.ObjectDesigner.Modeler;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen.Generators;
using LanviRa.Utils.UI;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Interop.EventArguments;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.DataStore;
using Artech.Genexus.Common.Parts.Attributes;
using System.Xml.Serialization;
using Artech.Architecture.Common.Services;
using Jalnora.SELDAZO.ObjectDesigner.Extensions;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Types;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Artech.Common.Helpers.IO;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each definition attribute pairs a logical name with a name pattern containing the
	// {InternalName} placeholder, so every instance of the node declares its own variables,
	// controls, methods and icons.
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.Private, "GridKey_{InternalName}", true)]
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field", ImageProperties = "ElementRelativePosition:Visible:Required")]
	[IconDef("SDTItemRequired", "LanviRa.Resources.Icons, SDTItemRequired", typeof(Icons))]
	[ControlDef("ContextHelpImage", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "{InternalName}_var_ContextHelpImage", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Private, "IsVisibleSDTVar_{InternalName}", true)]
	[MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.Sub, MethodVisibilityType_Enum.Private, "'{InternalName}_SetValues'", true)]
	[MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.Function, MethodVisibilityType_Enum.Private, "&{InternalName}.CreateItem", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "Table_Container_{InternalName}", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "{InternalName}_GridSettingsContainer", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "{InternalName}_ColumnsFilterSection", true)]
	[IconDef("InvisibleSDTItem", "LanviRa.Resources.Icons, InvisibleSDTItem", typeof(Icons))]
	[IconDef("SDTItemSameRowRequired", "LanviRa.Resources.Icons, SDTItemSameRowRequired", typeof(Icons))]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "TextBlock_var_Required_{InternalName}", true)]
	[IconDef("SDTItemSameRow", "LanviRa.Resources.Icons, SDTItemSameRow", typeof(Icons))]
	[VariableDef("K2BDynamicComboValues", VariableVisibilityType_Enum.Private, "{InternalName}_DynamicComboValues", true)]
	[VariableDef("K2BDynamicComboCategoryValue", VariableVisibilityType_Enum.Private, "{InternalName}_DynamicComboCategoryValue", true)]
	[VariableDef("K2BDynamicComboValue", VariableVisibilityType_Enum.Private, "{InternalName}_DynamicComboValue", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Private, "S_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Private, "SelectionSummary_{InternalName}", true)]
	[VariableDef("K2BDynamicComboSourceDPItem", VariableVisibilityType_Enum.Private, "{InternalName}_SourceDPItem", true)]
	[ControlDef("Label", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "TextBlock_var_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "{InternalName}_var_LeftText", true)]
	[ControlDef("Variable", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "SDTVar_{InternalName}", true)]
	[VariableDef("Iterator", VariableVisibilityType_Enum.Private, "{InternalName}_Iterator", true)]
	[VariableDef("MatchCount", VariableVisibilityType_Enum.Private, "{InternalName}_MatchCount", true)]
	[ControlDef("RightText", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "{InternalName}_var_RightText", true)]
	[IconDef("SDT", "LanviRa.Resources.Icons, SDT", typeof(Icons))]
	public partial class SDTVariableNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator, IStandardGridDataColumn, IStandardGridColumn
	{
		#region Private methods		

		// This is the load-event counterpart of the user-control branch in
		// AppendContextualHelpInitializationCode. It writes code only when help text is set and
		// the active generator is USER_CONTROL; any other generator produces nothing.
		private void AppendContextualHelpLoadEventInitializationCode(StringBuilder sb)
		{
			if (string.IsNullOrEmpty(ContextualHelpValue))
				return;

			if (WebPanelDesignerBase.CurrentContextActiveWebFormGenerator(this) == WebFormGenerators_Enum.USER_CONTROL)
			{
				AppendContextHelpUserControlLoadCode(sb);
			}
		}

		// The three calls run in this order, so visibility lines always come before help lines in
		// the emitted block.
		internal void AppendInitializationCode(StringBuilder sb)
		{
			AppendVisibilityInitializationCode(sb);
			AppendContextualHelpInitializationCode(sb);
			AppendControlInfoInitialization(sb);
		}

		// Writes code only for a hidden node that is not a direct child of GridColumnsNode. Under
		// ABSTRACT_LAYOUT, a node that is not a variable control is hidden through its table
		// container control name instead of its variable name.
		private void AppendVisibilityInitializationCode(StringBuilder sb)
		{
			if (Visible)
				return;

			if (Parent is GridColumnsNode)
				return;

			if (WebPanelDesignerBase.CurrentContextActiveWebFormGenerator(this) == WebFormGenerators_Enum.ABSTRACT_LAYOUT)
			{
				if (IsVariableControl())
					sb.AppendLine(String.Concat(VariableName, ".Visible = False"));
				else
					sb.AppendLine(String.Concat(GetTableContainerControlName(), ".Visible = False"));
			}
			else
			{
				sb.AppendLine(String.Concat(VariableName, ".Visible = False"));
			}
		}

		// Returns true when IsInsideParentType reports either ancestor type. In that case the
		// initialization path skips the help, leaving
		// AppendContextualHelpLoadEventInitializationCode to emit it.
		private bool ContextHelpIsInitializedInLoadEvent()
		{
			return IsInsideParentType<GridColumnsNode>() || IsInsideParentType<FreeStyleSectionNode>();
		}

		// Help code is written only for visible nodes that have help text. ContextualHelpValue is
		// concatenated as an expression, not as a quoted literal, so the generated code evaluates
		// it at runtime.
		internal void AppendContextualHelpInitializationCode(StringBuilder sb)
		{
			if (string.IsNullOrEmpty(ContextualHelpValue))
				return;

			if (!Visible)
				return;

			WebFormGenerators_Enum webFormGenerator = WebPanelDesignerBase.CurrentContextActiveWebFormGenerator(this);

			// Abstract layout handles help entirely here and returns, so the user-control list
			// code below is never added for it as well.
			if (webFormGenerator == WebFormGenerators_Enum.ABSTRACT_LAYOUT)
			{
				if (Parent is GridColumnsNode)
				{
					sb.AppendLine(String.Concat(VariableName, ".TitleFormat = 3"));
					// For a grid column, the title becomes HTML: the description floats left next
					// to a context-help div. The div's title attribute is built at runtime by
					// LanviRaEncodeForHtmlAttribute.Udp applied to the help expression.
					sb.AppendLine(String.Concat(VariableName, ".Title = '<div class=\"LanviRaSection_FloatLeft\">", GetDescriptionValue(), "</div><div class=\"K2BContextHelp\" title=\"' + LanviRaEncodeForHtmlAttribute.Udp(", ContextualHelpValue, ") + '\"/>'"));
				}
				else
				{
					sb.AppendLine(String.Concat(ContextHelpImageControlName, ".TooltipText = ", ContextualHelpValue));
				}
				return;
			}

			if (ContextHelpIsInitializedInLoadEvent())
				return;

			if (webFormGenerator == WebFormGenerators_Enum.USER_CONTROL)
				AppendContextHelpUserControlLoadCode(sb);
		}

		// Requires a WebFormNode ancestor; its ContextualHelpControlsListItem and
		// ContextualHelpControlsList names are taken from it. The generated code creates a new
		// item, attaches it to this control's InternalName, sets its Html and then adds it to the
		// list. The steps stay in that order so the item is filled in before it is added.
		private void AppendContextHelpUserControlLoadCode(StringBuilder sb)
		{
			WebFormNode webFormNode = GetParentType<WebFormNode>();
			string item = (string)webFormNode.CallMethod("ContextualHelpControlsListItem");

			sb.AppendLine(String.Concat("&", item, " = new K2BControlsList.ControlsListItem()"));

			sb.AppendLine(String.Concat("&", item, ".AttachedControl = ", VariableName, ".InternalName"));

			// Dynamic and HTML controls get the "up" position; every other control keeps the
			// item's default position.
			if (IsDynamicControlInfo || IsControlInfo(LanviRaControlType_Enum.HTML))
				sb.AppendLine(String.Concat("&", item, ".Position = \"up\""));

			sb.AppendLine(String.Concat("&", item, ".Html = ", ContextualHelpValue));

			sb.AppendLine(String.Concat("&", (string)webFormNode.CallMethod("ContextualHelpControlsList"), ".Add(&", item, ")"));
		}

		// True for dynamic combo boxes and dynamic list boxes. An Edit control counts only when
		// its input type is Descriptions on the child ControlInfoNode; without that node, the
		// underlying object's InputType property must equal 1. Every other control type gives
		// false.
		internal bool IsDynamicControlInfo
		{
			get
			{
				if (IsControlInfo(LanviRaControlType_Enum.DynamicComboBox))
					return true;

				if (IsControlInfo(LanviRaControlType_Enum.DynamicListBox))
					return true;

				if (!IsControlInfo(LanviRaControlType_Enum.Edit))
					return false;

				ControlInfoNode controlInfoNode = GetChildByType<ControlInfoNode>();
				if (controlInfoNode != null)
				{
					return (controlInfoNode.GetPropertyValue_InputTypeValue() == Jalnora.Genexus.Common.Properties.ATT.InputType_Enum.Descriptions);
				}
				else
				{
					SDTItem sdtitem = (SDTItem)GetSDTFromReference(SDT).GetStructureItem(FieldSpecifier);
					return ((KBObject)KBModel.Instance.GetPartFromPointer((PartPointer)sdtitem.Part)).GetPropertyValue<int>("InputType") == 1;
				}
			}
		}

		// A child ControlInfoNode overrides the knowledge base. Otherwise the SDT item's Part is
		// resolved, and its integer ControlType property is compared with the enum value. The
		// result is false if the item has no Part, if the pointer resolves to nothing, or if the
		// object is neither an Attribute nor a Domain.
		internal bool IsControlInfo(LanviRaControlType_Enum controlType)
		{
			ControlInfoNode controlInfoNode = GetChildByType<ControlInfoNode>();
			if (controlInfoNode != null)
				return controlInfoNode.GetPropertyValue_ControlType() == controlType;

			SDTItem sdtitem = (SDTItem)GetSDTFromReference(SDT).GetStructureItem(FieldSpecifier);

			if (sdtitem.Part == null)
				return false;

			KBObject kbObject = (KBObject)KBModel.Instance.GetPartFromPointer((PartPointer)sdtitem.Part);

			if (kbObject == null)
				return false;

			if (kbObject is Jalnora.Genexus.Common.Objects.Attribute)
				return ((Jalnora.Genexus.Common.Objects.Attribute)kbObject).GetPropertyValue<int>("ControlType") == (int)controlType;
			else if (kbObject is Jalnora.Genexus.Common.Objects.Domain)
				return ((Jalnora.Genexus.Common.Objects.Domain)kbObject).GetPropertyValue<int>("ControlType") == (int)controlType;
			else
				return false;
		}

		// Walks the dotted FieldSpecifier from the SDT root, matching each segment
		// case-insensitively among the current level's items. It returns the generated access
		// path, or null when the path ends on a level rather than a leaf. Trace for
		// "Address.City", where Address is a level: the path grows "Address", then "Address.City".
		// City is a leaf and lastIndex 1 equals the last index, so "Address.City" is returned.
		private string GetFieldSpecifier()
		{
			Jalnora.Genexus.Common.Objects.SDT sdt = GetSDTFromReference(SDT);
			SDTStructurePart sdtPart = sdt.Parts.Get<SDTStructurePart>();

			string[] fieldSpecifierNames = FieldSpecifier.Split('.');

			StringBuilder fieldSpecifier = new StringBuilder();
			int lastIndex = 0;

			ISDTStructureItem item = (ISDTStructureItem)sdtPart.Root;

			for (int i = 0; i < fieldSpecifierNames.Length; i++)
			{
				// Reaching a leaf before all segments are used stops the walk. For "City.Extra",
				// lastIndex stays 0 while the last index is 1, so the method returns null.
				var level = item as SDTLevel;
				if (level == null)
					break;

				string field = fieldSpecifierNames[i];

				if (i > 0)
					fieldSpecifier.Append(".");

				// A segment found inside an external object collection level is reached through
				// its first element. For example, "Lines" becomes "Item(0).Lines".
				if (IsExternalObjectCollectionSDTLevel(level))
					fieldSpecifier.Append("Item(0)." + field);
				else
					fieldSpecifier.Append(field);

				var childs = level.Items.Where(x => ((SDTItem)x).Name.Equals(field, StringComparison.OrdinalIgnoreCase));
				// An unknown segment throws instead of returning null. The message names the
				// segment and the SDT.
				if (childs.Count() <= 0)
					throw new WebPanelDesignerException(string.Format(MessageRes.InvalidColumnReferenceForWebPanelGrid, field, sdt.Name));

				// If several items share a name ignoring case, the first one wins.
				item = (ISDTStructureItem)childs.ElementAt(0);
				lastIndex = i;
			}

			if (item is SDTLevel)
				return null;

			if (lastIndex == fieldSpecifierNames.Length - 1)
				return fieldSpecifier.ToString();

			return null;
		}

		#endregion		

		public bool IsSelectedKey()
		{
			return SelectedKey;
		}

		public string GetContextualHelpValue()
		{
			return ContextualHelpValue;
		}

		#region IWebFormGenerator Members

		// The generated lines above refer to the control through VariableName, so this name
		// matches those references.
		public string ControlName
		{
			get { return VariableName; }
		}

		#endregion
	}
}
