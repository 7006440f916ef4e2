/*
 * Works out which kind of control an SDT-field variable node renders as, emits the generated
 * statements that set up its contextual help, and turns a dotted SDT field path into a
 * generated-code accessor. IsDynamicControlInfo builds on IsControlInfo, and both trust a
 * ControlInfoNode child first, falling back to the control settings of the domain or attribute
 * behind the SDT item. AppendContextualHelpInitializationCode chooses its output by the root web
 * form's generator and, for NativeControlData, hands off to AppendContextHelpUserControlLoadCode.
 * GetFieldSpecifier walks the SDT structure one level per path segment, inserting Item(0) wherever
 * a level is a collection.
 */
using System;
using System.Linq;
using System.Text;
using System.Collections.Generic;

using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Strategies;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.Architecture.Common.Helpers;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Helpers;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.Plain;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Genexus.Common.Properties;
using Jalnora.Genexus.Common;

using LanviRa.Resources;
using LanviRa.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.Extender;
using Jalnora.Common.Packages;
using Jalnora.SELDAZO.ObjectDesigner.Strategies;
using Jalnora.SELDAZO.ObjectDesigner.Workers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Dependencies;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.SELDAZOConditionalFormTemplate.Classes;
using Jalnora.SELDAZO.WebPanelBuilderGen.SELDAZOConditionalFormTemplate.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.SELDAZOConditionalTemplate.Widgets;
using Jalnora.SELDAZO.WebPanelBuilderGen.OB.Configurators;
using Jalnora.SELDAZO.WebPanelBuilderGen.OB.Extender;
using Jalnora.SELDAZO.WebPanelBuilderGen.Widgets;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers.AutoSummaryInformation.Widgets;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers.AutoSummaryInformation.Widgets.DropDownSelectorWidgets;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers.MetadataStructures;
using Jalnora.Common.Helpers.Structure;
using Jalnora.SELDAZO.ObjectDesigner.Extender;
using Jalnora.SELDAZO.SELDAZOConditionalTemplate.Widgets;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers.DialogsManager;
using Jalnora.SELDAZO.WebPanelBuilderGen.SELDAZODeferredConditionalTemplate.Widgets;
using Jalnora.SELDAZO.WebPanelBuilderGen.SELDAZODynamicSubfilters.Widgets;
using Jalnora.SELDAZO.WebPanelBuilderGen.Methods;
using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.Handlers;
using Jalnora.Udm.Framework.References;
using Jalnora.SELDAZO.Common.SDK;
using Jalnora.Architecture.QueryToStructure;
using Jalnora.SELDAZO.WebPanelBuilderGen.Widgets.ContextHelp;
using Jalnora.SELDAZO.WebPanelBuilderGen.Widgets.ContextHelps;
using Jalnora.SELDAZO.WebPanelBuilderGen.Strategies.ContainerControlPattern;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each ControlDef, VariableDef and MethodDef declares a generated name whose {InternalName}
	// placeholder comes from the node; the keys passed to ControlRef below, such as "Variable" and
	// "ContextHelpImage", match the first argument of these entries.
	[ControlDef("Variable", ControlType_Enum.PanelStateVarInstance, ControlVisibilityType_Enum.SubClassOnly, "SDTVar_{InternalName}", true)]
	[VariableDef("SELDAZODynamicComboValues", VariableVisibilityType_Enum.SubClassOnly, "{InternalName}_DynamicComboValues", true)]
	[VariableDef("SELDAZODynamicComboValue", VariableVisibilityType_Enum.SubClassOnly, "{InternalName}_DynamicComboValue", true)]
	[VariableDef("SELDAZODynamicComboCategoryValue", VariableVisibilityType_Enum.SubClassOnly, "{InternalName}_DynamicComboCategoryValue", true)]
	[VariableDef("SELDAZODynamicComboSourceDPItem", VariableVisibilityType_Enum.SubClassOnly, "{InternalName}_SourceDPItem", true)]
	[ControlDef("Label", ControlType_Enum.PanelStateVarInstance, ControlVisibilityType_Enum.SubClassOnly, "TextBlock_var_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.SubClassOnly, "S_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType_Enum.PanelStateVarInstance, ControlVisibilityType_Enum.SubClassOnly, "Table_Container_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.SubClassOnly, "SelectionSummary_{InternalName}", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.SubClassOnly, "GridKey_{InternalName}", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.PanelStateVarInstance, ControlVisibilityType_Enum.SubClassOnly, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.PanelStateVarInstance, ControlVisibilityType_Enum.SubClassOnly, "TextBlock_var_Required_{InternalName}", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.SubClassOnly, "IsVisibleSDTVar_{InternalName}", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.PanelStateVarInstance, ControlVisibilityType_Enum.SubClassOnly, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[CodeParseHelper.MethodDef("LanviRaDynamicComboCreateItem", CodeParseHelper.MethodType_Enum.Method, CodeParseHelper.MethodVisibilityType_Enum.SubClassOnly, "&{InternalName}.CreateItem", true)]
	[ControlDef("LeftText", ControlType_Enum.PanelStateVarInstance, ControlVisibilityType_Enum.SubClassOnly, "{InternalName}_var_LeftText", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.PanelStateVarInstance, ControlVisibilityType_Enum.SubClassOnly, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.PanelStateVarInstance, ControlVisibilityType_Enum.SubClassOnly, "{InternalName}_GridSettingsContainer", true)]
	[CodeParseHelper.MethodDef("LanviRaDynamicComboSetValues", CodeParseHelper.MethodType_Enum.Subroutine, CodeParseHelper.MethodVisibilityType_Enum.SubClassOnly, "'{InternalName}_SetValues'", true)]
	[ControlDef("RightText", ControlType_Enum.PanelStateVarInstance, ControlVisibilityType_Enum.SubClassOnly, "{InternalName}_var_RightText", true)]
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
	public partial class SDTVariableNode : BaseDesignerNode,
		IElementRelativePosition,
		Interop.IWebFormGenerator,
		Interop.IAbstractWebFormGenerator,
		Interop.INodeIsVisibleProperty,
		Interop.INodeGetDefaultValue,
		Interop.IVariablesGenerator,
		IGridSDTVariableNode, IGridItem,
		Interop.IGetAvailableConditionalColumnClasses,
		CommonGenerationHelpers.ICustomizableColumn,
		Interop.IMethodsGenerator, Interop.IVariablesDefinitionGenerator,
		IStandardGridDataColumn,
		IStandardGridColumn
	{
		// True for Check_Combobox or List_Box whatever their input type; a Combobox counts only
		// when its input type is Descriptions, and every other control type gives false.
		internal bool IsDynamicControlInfo
		{
			get
			{
				if (IsControlInfo(LanviRaControlType_Enum.Check_Combobox) || IsControlInfo(LanviRaControlType_Enum.List_Box))
					return true;

				if (!IsControlInfo(LanviRaControlType_Enum.Combobox))
					return false;

				// A ControlInfoNode child decides on its own InputType, so the SDT item is not
				// read at all in that case.
				ControlInfoNode controlInfo = GetChildByType<ControlInfoNode>();
				if (controlInfo != null)
					return controlInfo.InputType == ATT.InputType_Enum.Descriptions;

				// With no child, the input type is read as an int from the "InputType" property of
				// the object the item's SDT data type references.
				SDTItem item = GetSDTFromReference(SDT).GetItemOrDefault(FieldSpecifier);
				return ((PropertiesObject)(this.GetKBModel().ResolveReference(item.ToSDTDataType().KBObjectReference))).GetPropertyValue<int>("InputType") == (int)ATT.InputType_Enum.Descriptions;
			}
		}

		// Compares the node's control type with the one asked for, reading it from a
		// ControlInfoNode child when present and otherwise from the model object behind the SDT
		// item.
		internal bool IsControlInfo(LanviRaControlType_Enum controlType)
		{
			ControlInfoNode controlInfo = GetChildByType<ControlInfoNode>();
			if (controlInfo != null)
				return controlInfo.ControlType == controlType;

			// When no item is found for FieldSpecifier the result is null and the method falls
			// through to false.
			SDTItem item = GetSDTFromReference(SDT).GetItemOrDefault(FieldSpecifier);

			if (item != null)
			{
				KBObject kbObject = this.GetKBModel().ResolveReference(item.ToSDTDataType().KBObjectReference);

				// Only a Domain or an Attribute is asked for its "ControlType" property, compared
				// as an int against the enum value; any other resolved object gives false.
				if (kbObject is Domain)
					return ((PropertiesObject)(kbObject as Domain)).GetPropertyValue<int>("ControlType") == (int)controlType;
				else if (kbObject is Jalnora.Genexus.Common.Objects.Attribute)
					return ((PropertiesObject)(kbObject as Jalnora.Genexus.Common.Objects.Attribute)).GetPropertyValue<int>("ControlType") == (int)controlType;
			}

			return false;
		}

		// Emits nothing when the help value is null or empty or the node is not visible.
		internal void AppendContextualHelpInitializationCode(StringBuilder sb)
		{
			if (string.IsNullOrEmpty(ContextualHelpValue))
				return;

			if (!Visible)
				return;

			// The generator of the root web form decides the form of the output: Classic writes
			// straight into control properties, the others go through the help controls list.
			WebFormGenerators_Enum webFormGenerator = (Instance.RootNode as WebFormNode).WebFormGenerator;

			if (webFormGenerator == WebFormGenerators_Enum.Classic)
			{
				// In a grid column there is no separate help image, so the help goes into the
				// column title as HTML with TitleFormat 3; ContextualHelpValue is concatenated as
				// an expression of the generated code and passed through
				// LanviRaEncodeForHtmlAttribute.Udp for the title attribute.
				if (Parent is GridColumnsNode)
				{
					sb.AppendLine(ControlRef("Variable") + ".TitleFormat = 3");
					sb.AppendLine(ControlRef("Variable") + ".Title = '<div class=\"LanviRaSection_FloatLeft\">" + GetDescriptionValue() + "</div><div class=\"SELDAZOContextHelp\" title=\"' + LanviRaEncodeForHtmlAttribute.Udp(" + ContextualHelpValue + ") + '\"/>'");
				}
				else
				{
					// Outside a grid, the help becomes the tooltip of the ContextHelpImage control
					// declared for this node.
					sb.AppendLine(ControlRef("ContextHelpImage") + ".TooltipText = " + ContextualHelpValue);
				}
			}
			else
			{
				// When ContextHelpIsInitializedInLoadEvent reports that the help is set up in the
				// load event, nothing is emitted here, so it is not written twice.
				if (this.ContextHelpIsInitializedInLoadEvent())
					return;

				// Only NativeControlData emits code; any other non-Classic generator gets nothing
				// from this method.
				if (webFormGenerator == WebFormGenerators_Enum.NativeControlData)
					AppendContextHelpUserControlLoadCode(sb);
			}
		}

		// The generated statements create a SELDAZOControlsList.ControlsListItem in the form's
		// ContextualHelpControlsListItem variable, attach it to this control's InternalName, set
		// its Html and add it to ContextualHelpControlsList; since every node reuses the one item
		// variable, each block must create a new item before adding.
		private void AppendContextHelpUserControlLoadCode(StringBuilder sb)
		{
			WebFormNode webForm = Instance.RootNode as WebFormNode;

			string contextualHelpControlListItemVariable = webForm.VariableRef("ContextualHelpControlsListItem");
			sb.AppendLine("&" + contextualHelpControlListItemVariable + " = new SELDAZOControlsList.ControlsListItem()");
			sb.AppendLine("&" + contextualHelpControlListItemVariable + ".AttachedControl = " + ControlRef("Variable") + ".InternalName");
			// Dynamic combos and lists and Edit controls get Position "up"; any other control
			// keeps the item's default position.
			if (IsDynamicControlInfo || IsControlInfo(LanviRaControlType_Enum.Edit))
				sb.AppendLine("&" + contextualHelpControlListItemVariable + ".Position = \"up\"");
			sb.AppendLine("&" + contextualHelpControlListItemVariable + ".Html = " + ContextualHelpValue);
			sb.AppendLine("&" + webForm.VariableRef("ContextualHelpControlsList") + ".Add(&" + contextualHelpControlListItemVariable + ")");
		}

		// For example, "Customer.Name" over a collection root gives "Item(0).Customer" on the
		// first pass and, if Customer is a plain level, "Item(0).Customer.Name" on the second. The
		// result is null when the path ends on a level rather than a field, or when a field is
		// reached before the last segment.
		private string GetFieldSpecifier()
		{
			Jalnora.Genexus.Common.Objects.SDT sdt = GetSDTFromReference(SDT);
			SDTStructurePart structurePart = sdt.Parts.Get<SDTStructurePart>();

			string[] fields = FieldSpecifier.Split('.');

			StringBuilder fieldSpecifier = new StringBuilder();

			int lastIndex = 0;
			ISDTStructureItem structureItem = (ISDTStructureItem)structurePart.RootLevel;

			// The loop also stops as soon as the current item is a field and not a level, which
			// leaves lastIndex short of the final segment.
			for (int i = 0; i < fields.Length && structureItem is SDTLevel; i++)
			{
				SDTLevel level = structureItem as SDTLevel;
				string fieldName = fields[i];

				if (i > 0)
					fieldSpecifier.Append(".");

				if (level.IsCollection)
					fieldSpecifier.Append("Item(0)." + fieldName);
				else
					fieldSpecifier.Append(fieldName);

				// A segment that names no item at the current level throws a
				// WebPanelDesignerException naming both the field and the SDT.
				IEnumerable<IStructureItem> items = level.Items.Where(x => x is ISDTStructureItem && ((ISDTStructureItem)x).Name == fieldName);
				if (items.Count() <= 0)
					throw new WebPanelDesignerException(WebPanelBuilderMsg.SDTVariable_FieldSpecifier_NotExists(fieldName, sdt.Name));

				// With duplicate names, the first match is the one followed.
				structureItem = (ISDTStructureItem)items.ElementAt(0);
				lastIndex = i;
			}

			// A path ending on a level names a group, not a field, so null is returned.
			if (structureItem is SDTLevel)
				return null;

			// For "Name.Extra" where Name is a field, the loop stops after i = 0, so lastIndex 0
			// differs from 1 and null is returned.
			if (lastIndex == fields.Length - 1)
				return fieldSpecifier.ToString();

			return null;
		}

		// Reports the node's SelectedKey property value.
		public bool IsSelectedKey()
		{
			return SelectedKey;
		}

		// Returns the help expression as stored, without the encoding used for grid titles.
		public string GetContextualHelpValue()
		{
			return ContextualHelpValue;
		}
	}
}
