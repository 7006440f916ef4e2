/*
 * Declares a designer node for a variable item, with the controls, variables and methods it
 * contributes, and lists the form variables and conditional column classes that depend on its
 * current settings. Class attributes give each control, variable and method a key and a name
 * pattern built from the node's InternalName. GetDefinedVariables yields FormVariable entries
 * tagged with those same variable keys, one per enabled feature. The conditional column list is
 * exposed only through its explicit interface implementation.
 */
using System;
using System.Collections.Generic;
using System.Collections;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Diagnostics;
using Artech.Architecture.Common.Properties;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Properties;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Attributes;
using Jalnora.SELDAZO.Common.Properties;
using Artech.Architecture.Common.Events;

using Model = Artech.Genexus.Common.ProxyObjectsConstants.Model;
using ModelLayout = Artech.Genexus.Common.ProxyObjectsConstants.Layout.ModelLayout;
using FormLayout = Artech.Genexus.Common.ProxyObjectsConstants.Layout.FormLayout;
using KBUtils = Jalnora.SELDAZO.Common.Utils;
using Composites = Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

using LanviRa.Utils;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Properties;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Actions;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Actions.Design;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Referential;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Selector;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Writer;
using Jalnora.SELDAZO.ObjectDesigner.Generator.CommonNodes;
using Jalnora.SELDAZO.ObjectDesigner.Generator.IctlHandling;
using ObjectDesigner.Generator.IctlHandling;
using Jalnora.SELDAZO.ObjectDesigner.Generator.IctlHandling.Encoders;
using Jalnora.SELDAZO.ObjectDesigner.Generator.IctlHandling.Encoders.Db.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Generator.CommonNodes.Events;
using Jalnora.SELDAZO.ObjectDesigner.Generator.CommonNodes.Events.Args;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Writer.StructuredText;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Writer.StructuredText.GenericEntities;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Writer.ControlStore.Entities;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.ControlInfo;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.ControlInfo.Encoders;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Writer;
using Jalnora.SELDAZO.WebPanelBuilderGen.Interaction;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The keys declared here ("IsVisibleSDTVariable", "GridKeySDT", "RowSelectionVariable",
	// "SelectionSummaryVariable") are the same strings GetDefinedVariables passes to FormVariable,
	// so renaming one side without the other breaks the match. Each name pattern embeds
	// {InternalName}, so a node named Orders would get a variable pattern resolving to names such
	// as GridKey_Orders or S_Orders.
	[NodeDefinition("SDTVariable",
		allowDisabling: false,
		imageTypeName: "LanviRa.Resources.Icons, SDT",
		resourceType: typeof(LanviRa.Resources.Icons),
		InternalNameVisible = false,
		InternalNameDescription = "Name",
		CaptionProperties = "SDT:Field",
		ImageProperties = "ElementRelativePosition:Visible:Required"
	),
	IconDef("SDT", "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons)),
	IconDef("SDTItemRequired", "LanviRa.Resources.Icons, SDTItemRequired", typeof(LanviRa.Resources.Icons)),
	IconDef("InvisibleSDTItem", "LanviRa.Resources.Icons, InvisibleSDTItem", typeof(LanviRa.Resources.Icons)),
	IconDef("SDTItemSameRowRequired", "LanviRa.Resources.Icons, SDTItemSameRowRequired", typeof(LanviRa.Resources.Icons)),
	IconDef("SDTItemSameRow", "LanviRa.Resources.Icons, SDTItemSameRow", typeof(LanviRa.Resources.Icons)),
	ControlDef("RequiredTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.DesignAndGeneration, "TextBlock_var_Required_{InternalName}", true),
	ControlDef("LeftText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.DesignAndGeneration, "{InternalName}_var_LeftText", true),
	ControlDef("RightText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.DesignAndGeneration, "{InternalName}_var_RightText", true),
	ControlDef("Label", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.DesignAndGeneration, "TextBlock_var_{InternalName}", true),
	ControlDef("Variable", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.DesignAndGeneration, "SDTVar_{InternalName}", true),
	ControlDef("TableContainer", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.DesignAndGeneration, "Table_Container_{InternalName}", true),
	ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.DesignAndGeneration, "RunTimeSelector_TextBlock_{InternalName}", true),
	ControlDef("ColumnsFilterSection", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.DesignAndGeneration, "{InternalName}_ColumnsFilterSection", true),
	ControlDef("GridSettingsContainer", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.DesignAndGeneration, "{InternalName}_GridSettingsContainer", true),
	ControlDef("ContextHelpImage", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.DesignAndGeneration, "{InternalName}_var_ContextHelpImage", true),
	VariableDef("MatchCount", VariableVisibilityType_Enum.Generation, "{InternalName}_MatchCount", true),
	VariableDef("Iterator", VariableVisibilityType_Enum.Generation, "{InternalName}_Iterator", true),
	VariableDef("K2BDynamicComboSourceDPItem", VariableVisibilityType_Enum.Generation, "{InternalName}_SourceDPItem", true),
	VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Generation, "S_{InternalName}", true),
	VariableDef("K2BDynamicComboValues", VariableVisibilityType_Enum.Generation, "{InternalName}_DynamicComboValues", true),
	VariableDef("K2BDynamicComboValue", VariableVisibilityType_Enum.Generation, "{InternalName}_DynamicComboValue", true),
	VariableDef("K2BDynamicComboCategoryValue", VariableVisibilityType_Enum.Generation, "{InternalName}_DynamicComboCategoryValue", true),
	VariableDef("GridKeySDT", VariableVisibilityType_Enum.Generation, "GridKey_{InternalName}", true),
	VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Generation, "SelectionSummary_{InternalName}", true),
	VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Generation, "IsVisibleSDTVar_{InternalName}", true),
	MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.Event, MethodVisibilityType_Enum.Generation, "'{InternalName}_SetValues'", true),
	MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.External, MethodVisibilityType_Enum.Generation, "&{InternalName}.CreateItem", true),
	]
	public partial class SDTVariableNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IGridSDTVariableNode, INodeIsVisibleProperty, IVariablesGenerator, IVariablesDefinitionGenerator, INodeGetDefaultValue, IMethodsGenerator, IGetAvailableConditionalColumnClasses, IAbstractWebFormGenerator, IGridItem, ICustomizableColumn, IStandardGridDataColumn, IStandardGridColumn
	{
		// Lazy iterator: nothing runs until the caller enumerates, and each enumeration builds
		// fresh Variable objects on varPart. The four checks are independent, so zero to four
		// variables come out, always in the order visibility, grid key, row selection, selection
		// summary.
		public IEnumerable<FormVariable> GetDefinedVariables(ObjectGeneratorPart varPart)
		{
			// Both conditions must hold; a node that is not Visible never gets the visibility
			// variable, even if NeedsIsVisibleVariable would say yes.
			if (this.Visible && this.NeedsIsVisibleVariable())
			{
				// Unlike the three variables below, this one gets no helper call and only a fixed
				// Boolean type.
				Variable isVisibleVariable = new Variable(varPart);
				isVisibleVariable.Type = eDBType.Boolean;
				yield return new FormVariable(isVisibleVariable, "IsVisibleSDTVariable");
			}

			// Requires both SelectedKey and NeedShowGridKey; either flag alone produces no
			// grid-key variable.
			if (this.SelectedKey && this.NeedShowGridKey)
			{
				Variable gridKeyVariable = new Variable(varPart);
				// The grid-key, row-selection and selection-summary variables all go through this
				// same helper, so a change to it affects all three alike.
				DefineVariableBasedOnSDTITem(gridKeyVariable);
				yield return new FormVariable(gridKeyVariable, "GridKeySDT");
			}

			// Controlled by a single flag, with no dependence on visibility or on a parent grid.
			if (this.GenerateRowSelectionVariable)
			{
				Variable rowSelectionVariable = new Variable(varPart);
				DefineVariableBasedOnSDTITem(rowSelectionVariable);
				yield return new FormVariable(rowSelectionVariable, "RowSelectionVariable");
			}

			// The selection-summary decision belongs to the nearest BaseGridNode ancestor rather
			// than to this node.
			BaseGridNode variablesParentGrid = this.GetParent<BaseGridNode>();
			// The null check comes first and && short-circuits, so a node with no grid ancestor
			// skips IsSelectionSummaryVariable entirely and yields no summary variable.
			if (variablesParentGrid != null && variablesParentGrid.IsSelectionSummaryVariable(this))
			{
				Variable selectionSummaryVariable = new Variable(varPart);
				DefineVariableBasedOnSDTITem(selectionSummaryVariable);
				yield return new FormVariable(selectionSummaryVariable, "SelectionSummaryVariable");
			}
		}

        // Example: with Readonly true the sequence is ControlInfoNode then PopOverNode; with
        // Readonly false it holds only ControlInfoNode. ControlInfoNode is always first.
        private IEnumerable<Type> GetAvailableConditionalColumnClasses()
        {
            yield return typeof(ControlInfoNode);
            // Readonly is read at enumeration time, so a caller that holds the sequence and
            // enumerates it after the flag changes sees the new value.
            if (Readonly)
            {
                yield return typeof(PopOverNode);
            }
        }

        // Explicit interface implementation, so callers holding the node as its concrete type
        // cannot call this directly; it simply returns the private iterator above.
        IEnumerable<Type> IGetAvailableConditionalColumnClasses.GetAvailableConditionalColumnClasses()
        {
            return GetAvailableConditionalColumnClasses();
        }
    }
}
