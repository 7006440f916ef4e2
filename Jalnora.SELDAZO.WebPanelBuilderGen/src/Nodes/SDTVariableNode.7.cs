/*
 * Generates source text for an SDT variable node on a web form or grid and appends it to
 * StringBuilders. It produces the contextual help load code, the column header and cell class
 * assignments, and the dynamic combo set-values and create-item routines. Control-type checks use
 * the ControlInfoNode child when one exists and otherwise fall back to the field's attribute or
 * domain properties. Those checks decide whether the combo routines produce anything. Generated
 * names are read through Get, several methods look up the layout WebFormNode from the model, and
 * class lists from WebLayoutHelper are joined into one concatenated expression.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Genexus.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.Utils;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The first argument of each definition, such as Variable, Iterator or K2BDynamicComboValues,
	// is the key the methods below pass to Get. Each name pattern embeds {InternalName}, so a node
	// whose internal name is X gets names such as X_Iterator or SDTVar_X.
	[ControlDefAttribute("Label", ControlType_Enum.Literal, ControlVisibilityType_Enum.Always, "TextBlock_var_{InternalName}", true)]
	[ControlDefAttribute("Variable", ControlType_Enum.Literal, ControlVisibilityType_Enum.Always, "{InternalName}", true, "SDTVar_{InternalName}")]
	[IconDef("SDTItemSameRowRequired")]
	[IconDef("InvisibleSDTItem")]
	[IconDef("SDTItemRequired")]
	[IconDef("SDTItemSameRow")]
	[IconDef("SDT")]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Literal, ControlVisibilityType_Enum.Always, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("LeftText", ControlType_Enum.Literal, ControlVisibilityType_Enum.Always, "{InternalName}_var_LeftText", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.Literal, ControlVisibilityType_Enum.Always, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("RightText", ControlType_Enum.Literal, ControlVisibilityType_Enum.Always, "{InternalName}_var_RightText", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Literal, ControlVisibilityType_Enum.Always, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Literal, ControlVisibilityType_Enum.Always, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType_Enum.Literal, ControlVisibilityType_Enum.Always, "Table_Container_{InternalName}", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.Literal, ControlVisibilityType_Enum.Always, "{InternalName}_GridSettingsContainer", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Always, "SelectionSummary_{InternalName}", true)]
	[VariableDef("K2BDynamicComboCategoryValue", VariableVisibilityType_Enum.Always, "{InternalName}_DynamicComboCategoryValue", true)]
	[VariableDef("K2BDynamicComboValue", VariableVisibilityType_Enum.Always, "{InternalName}_DynamicComboValue", true)]
	[VariableDef("Iterator", VariableVisibilityType_Enum.Always, "{InternalName}_Iterator", true)]
	[VariableDef("K2BDynamicComboSourceDPItem", VariableVisibilityType_Enum.Always, "{InternalName}_SourceDPItem", true)]
	[MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.Function, MethodVisibilityType_Enum.Always, "&{InternalName}.CreateItem", true)]
	[MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.Procedure, MethodVisibilityType_Enum.Always, "'{InternalName}_SetValues'", true)]
	[VariableDef("MatchCount", VariableVisibilityType_Enum.Always, "{InternalName}_MatchCount", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Always, "S_{InternalName}", true)]
	[VariableDef("K2BDynamicComboValues", VariableVisibilityType_Enum.Always, "{InternalName}_DynamicComboValues", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.Always, "GridKey_{InternalName}", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Always, "IsVisibleSDTVar_{InternalName}", true)]
	[NodeDefinition("SDTVariable", false, "SDT", CaptionProperties = "Field", ImageProperties = "ElementRelativePosition:Visible:Required", InternalNameVisible = true, InternalNameDescription = "Control Name", ShowInternalNamePropertyAfter = "Field")]
	public partial class SDTVariableNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator, IVariablesGenerator, IStandardGridDataColumn, IStandardGridColumn
	{

		// Builds one controls-list item whose variable name comes from the web form's
		// ContextualHelpControlsListItem, attaches it to the variable control, sets its Html and
		// adds it to the form's ContextualHelpControlsList. The layout part must be a WebFormNode;
		// otherwise the as-cast yields null and the first Get call throws.
		void AppendContextHelpUserControlLoadCode(StringBuilder sb)
		{
			WebFormNode webFormNode = Model.Part.ESLPart(BasicModelComponent.PART_Layout, "") as WebFormNode;
			string value = (string)webFormNode.Get("ContextualHelpControlsListItem");
			sb.AppendLine("&" + value + " = new K2BControlsList.ControlsListItem()");
			sb.AppendLine(string.Concat("&", value, ".AttachedControl = ", (string)Get("Variable"), ".InternalName"));
			// Only dynamic combos and text controls get the "up" position; every other control
			// keeps the list item's default position.
			if (IsDynamicControlInfo || IsControlInfo(LanviRaControlType_Enum.Text))
			{
				sb.AppendLine("&" + value + ".Position = \"up\"");
			}
			// ContextualHelpValue is concatenated unquoted, so it must already be a valid
			// expression in the generated language.
			sb.AppendLine(string.Concat("&", value, ".Html = ", ContextualHelpValue));
			sb.AppendLine("&" + (string)webFormNode.Get("ContextualHelpControlsList") + ".Add(&" + value + ")");
		}

		// Returns true for dynamic combo box and dynamic list box types. A plain ComboBox counts
		// only when its input type is Descriptions, and every other control type gives false.
		internal bool IsDynamicControlInfo
		{
			get
			{
				if (IsControlInfo(LanviRaControlType_Enum.DynamicComBox) || IsControlInfo(LanviRaControlType_Enum.DynamicListBox))
				{
					return true;
				}
				if (!IsControlInfo(LanviRaControlType_Enum.ComboBox))
				{
					return false;
				}
				// A ControlInfoNode child overrides the field definition. When there is none, the
				// field type's InputType property is compared with 1, and a null field type gives
				// false.
				ControlInfoNode child = GetChildByType<ControlInfoNode>();
				if (child != null)
				{
					return child.InputType == ATT.InputType_Enum.Descriptions;
				}
				object fieldType = StructureObject.GetFieldType(FieldSpecifier);
				return fieldType != null && ((PropertiesObject)fieldType).GetPropertyValue<int>("InputType") == 1;
			}
		}

		// Resolves the control type in a fixed order: the ControlInfoNode child, then the field's
		// attribute, then its domain. The first source present decides, so a field with both an
		// attribute and a domain is judged only by the attribute. If none is present the result is
		// false.
		internal bool IsControlInfo(LanviRaControlType_Enum controlType)
		{
			ControlInfoNode child = GetChildByType<ControlInfoNode>();
			if (child != null)
			{
				return child.ControlType == controlType;
			}
			KBObjectUtils.TypeDefinition typeDefinition = (KBObjectUtils.TypeDefinition)StructureObject.GetFieldType(FieldSpecifier);
			if ((typeDefinition != null ? typeDefinition.Attribute : null) != null)
			{
				return ((PropertiesObject)typeDefinition.Attribute).GetPropertyValue<int>("ControlType") == (int)controlType;
			}
			if ((typeDefinition != null ? typeDefinition.Domain : null) != null)
			{
				return ((PropertiesObject)typeDefinition.Domain).GetPropertyValue<int>("ControlType") == (int)controlType;
			}
			return false;
		}

		public bool IsSelectedKey()
		{
			return SelectedKey;
		}

		public string GetContextualHelpValue()
		{
			return ContextualHelpValue;
		}

		// Returns null unless the node is a dynamic combo box or a toggle, so callers get no
		// subroutine for other controls. Otherwise it gathers the generated variable and method
		// names and passes them to the shared helper together with the ControlInfoNode's data
		// provider.
		[BaseDesignerNodeMethodImplementer("LanviRaDynamicComboSetValues")]
		public string GenerateLanviRaDynamicComboSetValuesSubroutine()
		{
			if (!HasDynamicComboboxLanviRaControlType() && !HasToggleLanviRaControlType())
			{
				return null;
			}
			ControlInfoNode childByType = GetChildByType<ControlInfoNode>();
			string dynamicComboValues = (string)Get("K2BDynamicComboValues");
			string categoryValue = (string)Get("K2BDynamicComboCategoryValue");
			string comboValue = (string)Get("K2BDynamicComboValue");
			string sourceDPItem = (string)Get("K2BDynamicComboSourceDPItem");
			string domainElement = (string)Get("DomainElement");
			string matchCount = (string)Get("MatchCount");
			string iterator = (string)Get("Iterator");
			StringBuilder stringBuilder = new StringBuilder();
			LanviRaExtendedControlsHelper.AppendLanviRaDynamicComboboxSetValuesCodeStatic(stringBuilder, Model, childByType.SourceDataProvider, childByType, dynamicComboValues, categoryValue, comboValue, null, sourceDPItem, (string)Get("Variable"), false, TypeInfo, domainElement, null, matchCount, iterator);
			return stringBuilder.ToString();
		}

		// Class names come from the HTML list for non-responsive forms. Responsive forms use the
		// grid's repetition direction for this node and the four ShowIn size flags. Each class is
		// quoted and joined into a single expression assigned to ColumnHeaderClass.
		internal void AppendColumnHeaderInitialization(StringBuilder sb)
		{
			string text = (string)Get("Variable");
			List<string> list;
			if ((Model.Part.ESLPart(BasicModelComponent.PART_Layout, "") as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Responsive)
			{
				list = WebLayoutHelper.GetHTMLColumnClasses(false);
			}
			else
			{
				list = WebLayoutHelper.GetResponsiveColumnClasses(GetParent<GridNode>().GetRepetitionDirection(this), false, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
			}
			// For classes A and B this produces "A" + !" " + "B", so the generated code joins the
			// classes with a single space.
			string value = string.Join(" + !\" \" + ", Enumerable.ToArray<string>(Enumerable.Select<string, string>(list, (string htmlClass) => "\"" + htmlClass + "\"")));
			sb.AppendLine(text + ".ColumnHeaderClass = " + value);
		}

		// Emits the ColumnClass assignment for the grid cell. With conditional classes it emits a
		// Do Case block in which each case appends its style class to the base classes. The
		// Otherwise branch and the plain path use the base classes plus rowClass.
		public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
		{
			string text = (string)Get("Variable");
			List<string> list;
			if ((Model.Part.ESLPart(BasicModelComponent.PART_Layout, "") as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Responsive)
			{
				list = WebLayoutHelper.GetHTMLColumnClasses(false);
			}
			else
			{
				list = WebLayoutHelper.GetResponsiveColumnClasses(GetParent<GridNode>().GetRepetitionDirection(this), false, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
			}
			string value;
			if (ConditionalCellClasses != null && !Jalnora.Common.Collections.Enumerable.IsEmpty<ConditionalThemeClass>(ConditionalCellClasses.ConditionalClasses))
			{
				// This join runs before rowClass is added, so the Case branches never include the
				// row class. For base A and row class R, a case gives "A" + !" " + StyleClass:S,
				// and Otherwise gives "A" + !" " + "R".
				value = string.Join(" + !\" \" + ", Enumerable.ToArray<string>(Enumerable.Select<string, string>(list, (string htmlClass) => "\"" + htmlClass + "\"")));
				sb.AppendLine("Do Case");
				foreach (ConditionalThemeClass item in ConditionalCellClasses.ConditionalClasses)
				{
					sb.AppendLine("Case " + item.ConditionValue);
					sb.AppendLine(text + ".ColumnClass = " + value + " + !\" \" + StyleClass:" + item.StyleClass);
				}
				sb.AppendLine("Otherwise");
				// A blank or whitespace-only row class is skipped, so no empty quoted term enters
				// the expression.
				if (!StringUtil.IsEmptyStrTrim(rowClass))
				{
					list.Add(rowClass);
				}
				value = string.Join(" + !\" \" + ", Enumerable.ToArray<string>(Enumerable.Select<string, string>(list, (string htmlClass) => "\"" + htmlClass + "\"")));
				sb.AppendLine(text + ".ColumnClass = " + value);
				sb.AppendLine("EndCase");
				// Returning here keeps the unconditional assignment below from overwriting the Do
				// Case block.
				return;
			}
			if (!StringUtil.IsEmptyStrTrim(rowClass))
			{
				list.Add(rowClass);
			}
			value = string.Join(" + !\" \" + ", Enumerable.ToArray<string>(Enumerable.Select<string, string>(list, (string htmlClass) => "\"" + htmlClass + "\"")));
			sb.AppendLine(text + ".ColumnClass = " + value);
		}

		// Produces the create-item event only for a dynamic combo whose ControlInfoNode allows
		// creating items; every other case returns null. The modal window, origin variable and web
		// component names come from the layout WebFormNode, and the origin value is this node's
		// internal name.
		[BaseDesignerNodeMethodImplementer("LanviRaDynamicComboCreateItem")]
		public string GenerateLanviRaDynamicComboCreateItemEvent()
		{
			ControlInfoNode childByType = GetChildByType<ControlInfoNode>();
			// The null check on the child comes before AllowCreateItem, so short-circuiting
			// prevents a null dereference.
			if (!HasDynamicComboboxLanviRaControlType() || childByType == null || !childByType.AllowCreateItem)
			{
				return null;
			}
			WebFormNode webFormNode = Model.Part.ESLPart(BasicModelComponent.PART_Layout, "") as WebFormNode;
			StringBuilder stringBuilder = new StringBuilder();
			LanviRaExtendedControlsHelper.CreateItemCodeParameters parameters = default(LanviRaExtendedControlsHelper.CreateItemCodeParameters);
			parameters.createItemOriginValue = (string)InternalName;
			parameters.createItemOriginVariableName = (string)webFormNode.Get("ModalWindowOrigin");
			parameters.modalWindowControlName = (string)webFormNode.Get("ModalWindow");
			parameters.modalWebComponentControlName = (string)webFormNode.Get("ModalWebComponent");
			parameters.ModalWindowTitle = (string)childByType.ModalWindowTitle;
			// With no web component or parameters configured, the null-conditional calls leave
			// these fields null rather than throwing.
			parameters.WebComponent = (KBObject)childByType.WebComponent?.GetKBObject(Model);
			parameters.WebComponentParameters = childByType.WebComponentParameters?.ToString();
			parameters.SetAsContextualDefaultForAttribute = (Jalnora.Genexus.Common.Objects.Attribute)childByType.DynamicComboboxContextualDefaultValue;
			// The contextual value expression is the variable control's Prefix property, which the
			// helper uses for the new item's default value.
			parameters.ContextualValueExpression = (string)Get("Variable") + ".Prefix";
			LanviRaExtendedControlsHelper.AppendLanviRaDynamicComboboxCreateItemCode(parameters, stringBuilder);
			return stringBuilder.ToString();
		}
	}
}
