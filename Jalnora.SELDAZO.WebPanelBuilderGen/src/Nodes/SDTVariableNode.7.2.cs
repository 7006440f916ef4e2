/*
 * Builds generated source lines into a StringBuilder for a node that shows an SDT variable on a
 * web form: contextual help setup, the dynamic combo set-values subroutine, and the column header
 * and cell class assignments when the variable sits in a grid. Branches depend on the Generator
 * value of the root WebFormNode. The control kind comes first from a child ControlInfoNode and
 * otherwise from the attribute, domain or logical structure element found through StructureObject
 * and FieldSpecifier. Every emitted statement targets names returned by GetControlName and
 * GetVariableName, so output lines refer to the controls and variables declared on the class.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Artech.Genexus.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Enums;
using Jalnora.SELDAZO.Common.Extensions;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.UDM.Types;
using Artech.Udm.Framework;
using Artech.Udm.Framework.Extensions;
using Artech.Udm.Framework.References;
using LanviRa.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The first argument of each MethodDef, VariableDef and ControlDef is the key that the code
	// below passes to GetVariableName and GetControlName, for example "Variable", "MatchCount" or
	// "Iterator". Each declared name template contains {InternalName}.
	[NodeDefinition("SDTVariable", false, "SDT", InternalNameVisible = true, InternalNameDescription = "Control Name", CaptionProperties = "Field", ImageProperties = "ElementRelativePosition:Visible:Required", ShowInternalNamePropertyAfter = "Field")]
	[MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.EventMethod, MethodVisibilityType_Enum.Public, "&{InternalName}.CreateItem", isGenerated: true)]
	[MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'{InternalName}_SetValues'", isGenerated: true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.PrivateInClass, "IsVisibleSDTVar_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.PrivateInClass, "SelectionSummary_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.PrivateInClass, "S_{InternalName}", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.PrivateInClass, "GridKey_{InternalName}", true)]
	[VariableDef("SELDAZODynamicComboValue", VariableVisibilityType_Enum.PrivateInClass, "{InternalName}_DynamicComboValue", true)]
	[VariableDef("SELDAZODynamicComboCategoryValue", VariableVisibilityType_Enum.PrivateInClass, "{InternalName}_DynamicComboCategoryValue", true)]
	[VariableDef("SELDAZODynamicComboValues", VariableVisibilityType_Enum.PrivateInClass, "{InternalName}_DynamicComboValues", true)]
	[VariableDef("SELDAZODynamicComboSourceDPItem", VariableVisibilityType_Enum.PrivateInClass, "{InternalName}_SourceDPItem", true)]
	[VariableDef("Iterator", VariableVisibilityType_Enum.PrivateInClass, "{InternalName}_Iterator", true)]
	[VariableDef("MatchCount", VariableVisibilityType_Enum.PrivateInClass, "{InternalName}_MatchCount", true)]
	[ControlDef("Variable", ControlType_Enum.Control, ControlVisibilityType_Enum.InsideGridColumn, "{InternalName}", true, "SDTVar_{InternalName}")]
	[ControlDef("Label", ControlType_Enum.Control, ControlVisibilityType_Enum.InsideGridColumn, "TextBlock_var_{InternalName}", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.Control, ControlVisibilityType_Enum.InsideGridColumn, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("LeftText", ControlType_Enum.Control, ControlVisibilityType_Enum.InsideGridColumn, "{InternalName}_var_LeftText", true)]
	[ControlDef("RightText", ControlType_Enum.Control, ControlVisibilityType_Enum.InsideGridColumn, "{InternalName}_var_RightText", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Control, ControlVisibilityType_Enum.InsideGridColumn, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Control, ControlVisibilityType_Enum.InsideGridColumn, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Control, ControlVisibilityType_Enum.InsideGridColumn, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.Control, ControlVisibilityType_Enum.InsideGridColumn, "{InternalName}_GridSettingsContainer", true)]
	[ControlDef("TableContainer", ControlType_Enum.Control, ControlVisibilityType_Enum.InsideGridColumn, "Table_Container_{InternalName}", true)]
	[IconDef("SDT")]
	[IconDef("SDTItemSameRow")]
	[IconDef("SDTItemSameRowRequired")]
	[IconDef("InvisibleSDTItem")]
	[IconDef("SDTItemRequired")]
	public partial class SDTVariableNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator, IVariablesGenerator, IStandardGridDataColumn, IStandardGridColumn
	{
        #region Properties
        // Appends help initialization only for a visible node with a non-empty
        // ContextualHelpValue. ThinClientNative writes the help into the column title or into a
        // tooltip, and ThinClient adds an entry to the form's shared help controls list. Any other
        // generator value matches no case, so nothing is appended.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void AppendContextualHelpInitializationCode(System.Text.StringBuilder sb)
		{
            // Returning here leaves sb unchanged, so callers may call this for every node without
            // checking first.
            if (string.IsNullOrEmpty(ContextualHelpValue) || !Visible)
                return;

            switch ((Instance.RootNode as WebFormNode).Generator)
            {
                case WebFormGenerators_Enum.ThinClientNative:
                    // Inside a grid there is no separate help image per cell, so the help is built
                    // into the column title as HTML.
                    if (Parent is GridColumnsNode)
                    {
						sb.AppendLine($"{GetControlName("Variable")}.TitleFormat = 3");
						// ContextualHelpValue is concatenated outside the quoted literals, so it
						// is an expression evaluated in the generated code. Its result is passed
						// through the encode call before it goes into the title attribute.
						sb.AppendLine($"{GetControlName("Variable")}.Title = '<div class=\"LanviRaSection_FloatLeft\">{GetDescriptionValue()}</div><div class=\"SELDAZOContextHelp\" title=\"' + LanviRaEncodeForHtmlAttribute.Udp({ContextualHelpValue}) + '\"/>'");
                    }
					else
						sb.AppendLine($"{GetControlName("ContextHelpImage")}.TooltipText = {ContextualHelpValue}");
					break;
                case WebFormGenerators_Enum.ThinClient:
                    // Load code is appended only when ContextHelpIsInitializedInLoadEvent returns
                    // false, so this path and the load event do not both register the same
                    // control.
                    if (!ContextHelpIsInitializedInLoadEvent())
                        AppendContextHelpUserControlLoadCode(sb);
					
					break;
			}
		}

		// Emits a new controls list item bound to the InternalName of this node's variable
		// control, sets its Html to the help expression and adds it to the list. The item and list
		// variable names come from the root WebFormNode, so every node on the form reuses and
		// fills the same list.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AppendContextHelpUserControlLoadCode(System.Text.StringBuilder sb)
		{
			WebFormNode webFormNode = Instance.RootNode as WebFormNode;
			string controlsListItemName = webFormNode.GetVariableName("ContextualHelpControlsListItem");
			sb.AppendLine($"&{controlsListItemName} = new SELDAZOControlsList.ControlsListItem()");
			sb.AppendLine($"&{controlsListItemName}.AttachedControl = {GetControlName("Variable")}.InternalName");
			// Dynamic controls and radio buttons get Position "up". Other controls get no Position
			// line, so the item keeps whatever the generated constructor sets.
			if (IsDynamicControlInfo || IsControlInfo(LanviRaControlType_Enum.RadioButton))
				sb.AppendLine($"&{controlsListItemName}.Position = \"up\"");
			
			sb.AppendLine($"&{controlsListItemName}.Html = {ContextualHelpValue}");
			sb.AppendLine($"&{webFormNode.GetVariableName("ContextualHelpControlsList")}.Add(&{controlsListItemName})");
		}

		// True for dynamic combo and list boxes, and for an Edit control whose input type is
		// Descriptions. For example, an Edit control whose ControlInfoNode has InputType Values
		// returns false without consulting the structure.
		internal bool IsDynamicControlInfo
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				if (IsControlInfo(LanviRaControlType_Enum.DynamicComboBox) || IsControlInfo(LanviRaControlType_Enum.DynamicListBox))
					return true;

				// Any control type other than the two dynamic ones and Edit ends here with false.
				if (!IsControlInfo(LanviRaControlType_Enum.Edit))
					return false;

				// A child ControlInfoNode overrides the structure's settings. The logical
				// structure element is read only when no such child exists.
				ControlInfoNode controlInfoNode = base.GetChildByType<ControlInfoNode>();
				if (controlInfoNode != null)
					return controlInfoNode.InputType == ATT.InputType_Enum.Descriptions;
				
				object logicalStructureElement = StructureObject.GetLogicalStructureElement(FieldSpecifier);
				if (logicalStructureElement != null)
					return ((PropertiesObject)logicalStructureElement).GetPropertyValue<int>("InputType") == (int)ATT.InputType_Enum.Descriptions;

				return false;
			}
		}

		// Lookup order is ControlInfoNode, then attribute, then domain, and the first source found
		// decides. If an attribute exists but has a different ControlType, the domain is not
		// checked and the result is false.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal bool IsControlInfo(LanviRaControlType_Enum controlType)
		{
				ControlInfoNode controlInfoNode = base.GetChildByType<ControlInfoNode>();
				if (controlInfoNode != null)
					return controlInfoNode.ControlType == controlType;

				KBObjectUtils.TypeDefinition typeDefinition = KBObjectUtils.GetTypeDefinition(StructureObject, FieldSpecifier);
				if (typeDefinition?.Attribute != null)
					return ((PropertiesObject)typeDefinition.Attribute).GetPropertyValue<int>("ControlType") == (int)controlType;

				if (typeDefinition?.Domain != null)
					return ((PropertiesObject)typeDefinition.Domain).GetPropertyValue<int>("ControlType") == (int)controlType;

				// Reached when there is no ControlInfoNode and the type definition is null or has
				// neither attribute nor domain.
				return false;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool IsSelectedKey()
		{
			return SelectedKey;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string GetContextualHelpValue()
		{
			return ContextualHelpValue;
		}
		#endregion

        #region LanviRa Generator
		// Supplies the body of the subroutine declared by the LanviRaDynamicComboSetValues
		// MethodDef. It returns null instead of code unless the node has a dynamic combo box or
		// toggle control type.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("LanviRaDynamicComboSetValues")]
		public string GenerateLanviRaDynamicComboSetValuesSubroutine()
		{
            ControlInfoNode controlInfoNode;
            string structureDescription;
            string categoryDynamicComboValue;
            string dynamicComboValue;
            string sourceDPItem;
            string iterator;
            string matchCount;
            if (HasDynamicComboboxLanviRaControlType() || HasToggleLanviRaControlType())
            {
                // All variable names are resolved here and passed to the shared helper, which
                // writes the whole subroutine into code. The two null arguments and the false flag
                // are fixed for this node type.
                controlInfoNode = base.GetChildByType<ControlInfoNode>();
                structureDescription = GetVariableName("SELDAZODynamicComboValues");
                categoryDynamicComboValue = GetVariableName("SELDAZODynamicComboCategoryValue");
                dynamicComboValue = GetVariableName("SELDAZODynamicComboValue");
                sourceDPItem = GetVariableName("SELDAZODynamicComboSourceDPItem");
                string domain = GetVariableName("DomainElement");
                matchCount = GetVariableName("MatchCount");
                iterator = GetVariableName("Iterator");
                System.Text.StringBuilder code = new System.Text.StringBuilder();
                DynamicComboSetValuesHelper.AppendSetValuesSubroutine(code, ContextObj, controlInfoNode.ControlId, controlInfoNode,
                    structureDescription, categoryDynamicComboValue, dynamicComboValue, null, sourceDPItem,
                    GetControlName("Variable"), false, TypeInfo, domain, null, matchCount, iterator);
                return code.ToString();
            }
            return null;
		}
		#endregion
		#region Methods
		// Emits one ColumnHeaderClass assignment for the variable's grid column. ThinClientNative
		// uses responsive classes from the parent grid's rule for this column plus the four ShowIn
		// flags, and other generators use the plain HTML column classes.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void AppendColumnHeaderInitialization(System.Text.StringBuilder sb)
        {
            string columnName;
            List<string> classesList;
            string classes;
            columnName = GetControlName("Variable");
            switch ((Instance.RootNode as WebFormNode).Generator)
            {
                case WebFormGenerators_Enum.ThinClientNative:
                    classesList = WebLayoutHelper.GetResponsiveColumnClasses(
                        GetParent<GridNode>().GetColumnResponsiveRule(this), false, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
                    break;
                default:
                    classesList = WebLayoutHelper.GetHTMLColumnClasses(false);
                    break;
            }
            // Each class is turned into an expression by ToClassExpression, and the expressions
            // are joined with a space literal. Two classes A and B give "A' + !" " + B'", where A'
            // and B' are their expressions.
            classes = string.Join(" + !\" \" + ", classesList.Select(ToClassExpression).ToArray());
            sb.AppendLine($"{columnName}.ColumnHeaderClass = {classes}");
        }

        // Emits the ColumnClass assignment for each row. With conditional classes, a Do Case gives
        // each condition the base classes plus its theme class, and Otherwise uses the base
        // classes plus rowClass. Without conditional classes, only the base classes plus rowClass
        // are assigned.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void AppendConditionalCellClassCode(System.Text.StringBuilder sb, string rowClass)
        {
            string columnName;
            List<string> classesList;
            string classes;
            columnName = GetControlName("Variable");
            switch ((Instance.RootNode as WebFormNode).Generator)
            {
                case WebFormGenerators_Enum.ThinClientNative:
                    classesList = WebLayoutHelper.GetResponsiveColumnClasses(
                        GetParent<GridNode>().GetColumnResponsiveRule(this), false, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
                    break;
                default:
                    classesList = WebLayoutHelper.GetHTMLColumnClasses(false);
                    break;
            }

            // A null ConditionalCellClasses and an empty ConditionalClasses list both take the
            // plain branch below.
            if (ConditionalCellClasses != null && !ConditionalCellClasses.ConditionalClasses.IsEmpty())
            {
                // This string is built before rowClass is added, so conditional cases never carry
                // rowClass. For example, with base class C and rowClass R, a matching case yields
                // C plus its theme class, while Otherwise yields C plus R.
                classes = string.Join(" + !\" \" + ", classesList.Select(ToClassExpression).ToArray());
                sb.AppendLine("Do Case");
                // Cases are written in list order, so when several conditions hold, the first one
                // in the list decides the class.
                foreach (ConditionalThemeClass conditionalCellClass in ConditionalCellClasses.ConditionalClasses)
                {
                    sb.AppendLine($"Case {conditionalCellClass.Condition}");
                    sb.AppendLine($"{columnName}.ColumnClass = {classes} + !\" \" + StyleClass:{conditionalCellClass.ThemeClassName}");
                }
                sb.AppendLine("Otherwise");
                // An empty or null rowClass adds nothing, and the Otherwise branch then matches
                // the header's class set.
                if (!string.IsNullOrEmpty(rowClass))
                {
                    classesList.Add(rowClass);
                }
                classes = string.Join(" + !\" \" + ", classesList.Select(ToClassExpression).ToArray());
                sb.AppendLine($"{columnName}.ColumnClass = {classes}");
                sb.AppendLine("EndCase");
            }
            else
            {
                // Adding rowClass mutates classesList, which is local to this call, so the header
                // assignment is not affected.
                if (!string.IsNullOrEmpty(rowClass))
                {
                    classesList.Add(rowClass);
                }
                classes = string.Join(" + !\" \" + ", classesList.Select(ToClassExpression).ToArray());
                sb.AppendLine($"{columnName}.ColumnClass = {classes}");
            }
        }
        #endregion
    }
}
