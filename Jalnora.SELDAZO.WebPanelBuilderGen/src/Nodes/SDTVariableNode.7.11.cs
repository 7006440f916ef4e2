/*
 * Declares, as part of a designer node class, the controls, variables and methods this node can
 * produce, each paired with a name pattern containing {InternalName}, and implements two of its
 * interface members. The variable-definition member is a lazy iterator. Each yield adds one form
 * variable tagged with a key that matches a VariableDef key declared above the class. The
 * conditional-class member lists the node types offered as conditional classes, adding one more
 * type when the node is read-only.
 */
using System;
using System.Collections.Generic;

using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    using IVariablesGenerator = Jalnora.SELDAZO.ObjectDesigner.Interop.IVariablesGenerator;
    using ControlType_Enum = Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum;

	// The first argument of each definition is the key other code uses. The keys passed to
	// FormVariable in GetVariablesDataItemNode, such as IsVisibleSDTVariable, GridKeySDT,
	// RowSelectionVariable and SelectionSummaryVariable, are the same strings as VariableDef keys
	// here.
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
	[ControlDef("LeftText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Shared, "{InternalName}_var_LeftText", true)]
	[ControlDef("RightText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Shared, "{InternalName}_var_RightText", true)]
	[ControlDef("Label", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Shared, "TextBlock_var_{InternalName}", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Shared, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Shared, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Shared, "{InternalName}_ColumnsFilterSection", true)]
    [ControlDef("GridSettingsContainer", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Shared, "{InternalName}_GridSettingsContainer", true)]
    [ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Shared, "RunTimeSelector_TextBlock_{InternalName}", true)]
    [ControlDef("TableContainer", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Shared, "Table_Container_{InternalName}", true)]
	[ControlDef("Variable", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Shared, "SDTVar_{InternalName}", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Shared, "IsVisibleSDTVar_{InternalName}", true)]
	[VariableDef("K2BDynamicComboValues", VariableVisibilityType_Enum.Shared, "{InternalName}_DynamicComboValues", true)]
    [VariableDef("K2BDynamicComboValue", VariableVisibilityType_Enum.Shared, "{InternalName}_DynamicComboValue", true)]
    [VariableDef("K2BDynamicComboSourceDPItem", VariableVisibilityType_Enum.Shared, "{InternalName}_SourceDPItem", true)]
    [VariableDef("K2BDynamicComboCategoryValue", VariableVisibilityType_Enum.Shared, "{InternalName}_DynamicComboCategoryValue", true)]
	[MethodDef("LanviRaDynamicComboSetValues", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.ControlEvent, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Shared, "'{InternalName}_SetValues'", true)]
	[MethodDef("LanviRaDynamicComboCreateItem", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Method, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Shared, "&{InternalName}.CreateItem", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Shared, "SelectionSummary_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Shared, "S_{InternalName}", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.Shared, "GridKey_{InternalName}", true)]
	public partial class SDTVariableNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem,
		IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator, IStandardGridDataColumn, IStandardGridColumn
	{
		#region IVariablesDefinitionGenerator Members

		// Nothing here runs until the caller enumerates, so Visible, SelectedKey, NeedShowGridKey
		// and the parent grid are read at that moment. Enumerating twice builds new Variable
		// objects each time. The result holds zero to four variables, always in the order they are
		// written.
		public IEnumerable<FormVariable> GetVariablesDataItemNode(VariablesPart varParts)
		{
			// Only this flag variable gets an explicit type, BOOLEAN. It is produced only when the
			// node is visible and NeedsIsVisibleVariable also asks for it.
			if (this.Visible && this.NeedsIsVisibleVariable())
			{
				Variable isVisibleSDTVariable = new Variable(varParts);
				isVisibleSDTVariable.Type = eDBType.BOOLEAN;
				yield return new FormVariable(isVisibleSDTVariable, "IsVisibleSDTVariable");
			}
			// The key, row-selection and selection-summary variables all take their definition
			// from DefineVariableBasedOnSDTITem, so each can hold a value of this node's item.
			if (this.SelectedKey && this.NeedShowGridKey)
			{
				Variable gridReferenceVar = new Variable(varParts);
				this.DefineVariableBasedOnSDTITem(gridReferenceVar);
				yield return new FormVariable(gridReferenceVar, "GridKeySDT");
			}

			if (this.GenerateRowSelectionVariable)
			{
				Variable rowSelectionVariable = new Variable(varParts);
				this.DefineVariableBasedOnSDTITem(rowSelectionVariable);
				yield return new FormVariable(rowSelectionVariable, "RowSelectionVariable");
			}

			// GetParent can return null when the node sits outside a grid, and then the summary
			// variable is skipped. For example, a node inside a grid whose summary contains it,
			// with SelectedKey and GenerateRowSelectionVariable both false, yields
			// SelectionSummaryVariable. It yields IsVisibleSDTVariable before that only if the
			// visibility condition holds.
			BaseGridNode gridParent = this.GetParent<BaseGridNode>();
			if (gridParent != null)
			{
				if (gridParent.ContainsGridItemInSummary(this))
				{
					Variable selectionVariable = new Variable(varParts);
					this.DefineVariableBasedOnSDTITem(selectionVariable);
					yield return new FormVariable(selectionVariable, "SelectionSummaryVariable");
				}
			}
		}

		#endregion
		#region IGetAvailableConditionalColumnClasses Members

		public IEnumerable<Type> AvailableConditionalClassTypes
		{
			get
			{
				yield return typeof(ControlInfoNode);
				// ControlInfoNode is offered for every instance, and PopOverNode is added only
				// when Readonly is true. Callers therefore receive either one or two types.
				if (this.Readonly)
				{
					yield return typeof(PopOverNode);
				}
			}
		}
		#endregion

	}
}
