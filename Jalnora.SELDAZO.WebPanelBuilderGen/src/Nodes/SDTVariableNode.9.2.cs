/*
 * Declares, through attributes, the controls, generated variables and methods that a designer node
 * for an SDT variable contributes, each named from a template, and adds the logic that picks
 * conditional column classes and extra form variables. GetFormVariables builds new Variable
 * objects on the supplied variable part and tags each with a key string that matches a VariableDef
 * entry on the class, so renaming a key on one side without the other breaks the pairing. Both
 * members are iterators, so their conditions are read from the node's current state when the
 * result is enumerated, not when the method is called.
 */
using System;
using System.Collections.Generic;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.HtmlTags;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UX;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Udm.Framework;
using Artech.Udm.Framework.Models;
using Artech.Common.Helpers.Structure;
using Jalnora.SELDAZO.ObjectDesigner.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator.FormControl;
using Jalnora.SELDAZO.ObjectDesigner.Generator.ControlObjects;
using Jalnora.SELDAZO.Common.Langauge;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.Types;
using Artech.Common.BdfsHelpers;
using Jalnora.SELDAZO.ObjectDesigner.Extensions;
using Jalnora.SELDAZO.ObjectDesigner.Generator.SQO;
using Jalnora.SELDAZO.ObjectDesigner.Generator.CommonControls;
using System.Collections;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // In each name template, {InternalName} is replaced by the node's internal name, which the
    // designer shows as "Control Name". For a control named Orders, GridKeySDT becomes
    // GridKey_Orders and RowSelectionVariable becomes S_Orders. The first argument of each
    // ControlDef, VariableDef or MethodDef is the key that generator code uses to look the entry
    // up.
    [NodeDefinition("SDTVariable", false, "SDT", InternalNameVisible = true, InternalNameDescription = "Control Name", CaptionProperties = "Field", ImageProperties = "ElementRelativePosition:Visible:Required", ShowInternalNamePropertyAfter = "Field")]
    [IconDef("InvisibleSDTItem")]
    [IconDef("SDT")]
    [IconDef("SDTItemSameRow")]
    [IconDef("SDTItemSameRowRequired")]
    [IconDef("SDTItemRequired")]
    [ControlDef(@"Variable", ControlType_Enum.Text, ControlVisibilityType_Enum.WithProperty, "{InternalName}", true, new string[] { "SDTVar_{InternalName}" })]    
    [ControlDef("Label", ControlType_Enum.Text, ControlVisibilityType_Enum.WithProperty, "TextBlock_var_{InternalName}", true)]    
    [ControlDef("RequiredTextBlock", ControlType_Enum.Text, ControlVisibilityType_Enum.WithProperty, "TextBlock_var_Required_{InternalName}", true)]    
    [VariableDef("MatchCount", VariableVisibilityType_Enum.GeneratedForForm, "{InternalName}_MatchCount", true)]    
    [ControlDef("LeftText", ControlType_Enum.Text, ControlVisibilityType_Enum.WithProperty, "{InternalName}_var_LeftText", true)]    
    [ControlDef("RightText", ControlType_Enum.Text, ControlVisibilityType_Enum.WithProperty, "{InternalName}_var_RightText", true)]    
    [ControlDef("ColumnsFilterSection", ControlType_Enum.Text, ControlVisibilityType_Enum.WithProperty, "{InternalName}_ColumnsFilterSection", true)]    
    [ControlDef("TableContainer", ControlType_Enum.Text, ControlVisibilityType_Enum.WithProperty, "Table_Container_{InternalName}", true)]    
    [ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Text, ControlVisibilityType_Enum.WithProperty, "RunTimeSelector_TextBlock_{InternalName}", true)]    
    [ControlDef("GridSettingsContainer", ControlType_Enum.Text, ControlVisibilityType_Enum.WithProperty, "{InternalName}_GridSettingsContainer", true)]    
    [ControlDef("ContextHelpImage", ControlType_Enum.Text, ControlVisibilityType_Enum.WithProperty, "{InternalName}_var_ContextHelpImage", true)]    
    [VariableDef("Iterator", VariableVisibilityType_Enum.GeneratedForForm, "{InternalName}_Iterator", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.GeneratedForForm, "S_{InternalName}", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.GeneratedForForm, "SelectionSummary_{InternalName}", true)]
    [VariableDef("GridKeySDT", VariableVisibilityType_Enum.GeneratedForForm, "GridKey_{InternalName}", true)]
    [VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.GeneratedForForm, "IsVisibleSDTVar_{InternalName}", true)]
    [VariableDef("K2BDynamicComboValue", VariableVisibilityType_Enum.GeneratedForForm, "{InternalName}_DynamicComboValue", true)]
    [VariableDef("K2BDynamicComboSourceDPItem", VariableVisibilityType_Enum.GeneratedForForm, "{InternalName}_SourceDPItem", true)]
    [VariableDef("K2BDynamicComboValues", VariableVisibilityType_Enum.GeneratedForForm, "{InternalName}_DynamicComboValues", true)]
    [VariableDef("K2BDynamicComboCategoryValue", VariableVisibilityType_Enum.GeneratedForForm, "{InternalName}_DynamicComboCategoryValue", true)]
    [MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.Property, MethodVisibilityType_Enum.GeneratedForForm, "&{InternalName}.CreateItem", true)]
    [MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.Method, MethodVisibilityType_Enum.GeneratedForForm, "'{InternalName}_SetValues'", true)]
    public partial class SDTVariableNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator, IVariablesGenerator, IStandardGridDataColumn, IStandardGridColumn
    {        
		// Explicit interface implementation, so callers reach it only through
		// IGetAvailableConditionalColumnClasses. A read-only node yields two classes and an
		// editable one yields only ControlInfoNode.
		IEnumerable<Type> IGetAvailableConditionalColumnClasses.GetAvailableConditionalColumnClasses()
		{
			yield return typeof(ControlInfoNode);

			// PopOverNode is offered only when the column is read-only; Readonly is checked
			// lazily, when the sequence is enumerated.
			if (Readonly)
			{
				yield return typeof(PopOverNode);
			}
			yield break;
		}

		// Yields from zero to four form variables, in a fixed order: visibility flag, grid key,
		// row selection, selection summary. Each one is a separate Variable built on varPart, and
		// its second argument names the matching VariableDef template.
		public IEnumerable<FormVariable> GetFormVariables(Variable varPart)
		{
			// The visibility flag is needed only for a node that is visible and for which
			// NeedsIsVisibleVariable reports that one is required. It is typed BOOLEAN, while the
			// other three variables take their type from the SDT item.
			if (this.Visible && this.NeedsIsVisibleVariable())
			{
				Variable isVisibleVariable = new Variable(varPart);
				isVisibleVariable.Type = eDBType.BOOLEAN;
				yield return new FormVariable(isVisibleVariable, "IsVisibleSDTVariable");
			}

			// A grid key variable is produced only when the node is the selected key and the grid
			// key is to be shown; both flags must be true.
			if (this.SelectedKey && this.NeedShowGridKey)
			{
				Variable gridKeyVariable = new Variable(varPart);
				// Gives the key variable the same type as the SDT item, so it can hold that item's
				// value.
				this.DefineVariableBasedOnSDTITem(gridKeyVariable);
				yield return new FormVariable(gridKeyVariable, "GridKeySDT");
			}

			// Row selection is driven by a single flag, independent of visibility and key
			// settings, so it can be yielded even when the earlier two are not.
			if (this.GenerateRowSelectionVariable)
			{
				Variable rowSelectionVariable = new Variable(varPart);
				this.DefineVariableBasedOnSDTITem(rowSelectionVariable);
				yield return new FormVariable(rowSelectionVariable, "RowSelectionVariable");
			}

			// A node with no BaseGridNode ancestor gets no summary variable, and the null check
			// stops ContainsGridItemInSummary from being called in that case.
			BaseGridNode gridNode = this.GetParent<BaseGridNode>();
			if (gridNode != null && gridNode.ContainsGridItemInSummary(this))
			{
				Variable selectionSummaryVariable = new Variable(varPart);
				this.DefineVariableBasedOnSDTITem(selectionSummaryVariable);
				yield return new FormVariable(selectionSummaryVariable, "SelectionSummaryVariable");
			}
		}
    }
}
