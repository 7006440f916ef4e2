/*
 * Builds the form variables that a web panel generator needs for an SDT-based column node.
 * GetVariables checks the node's visibility, key selection, row selection and the parent grid's
 * selection summary, in that order, and yields one FormVariable for each condition that holds. It
 * then appends whatever GenerateK2BDynamicComboVariables yields for dynamic combo controls. Each
 * FormVariable is tagged with a key that matches a VariableDef attribute on the class. Both
 * methods are iterators, so no Variable is created until the caller enumerates, and each
 * enumeration creates new Variable objects.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Design;
using LanviRa.Resources;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Genexus.Common.Objects;
using Artech.Common.Framework.Design;
using Artech.Common.Framework.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Properties;
using Artech.Common.Helpers.Structure;
using Context = Artech.Genexus.Common.Context;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Design;
using Artech.Architecture.Common.Entities;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Properties;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each ControlDef, VariableDef and MethodDef attribute pairs a logical key with a name
	// template containing {InternalName}. For example, the "GridKeySDT" key is declared with the
	// template "GridKey_{InternalName}".
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
	[ControlDef("TableContainer", ControlType_Enum.Block, ControlVisibilityType_Enum.MainControl, "Table_Container_{InternalName}", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.Block, ControlVisibilityType_Enum.MainControl, "{InternalName}_GridSettingsContainer", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Block, ControlVisibilityType_Enum.MainControl, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.Block, ControlVisibilityType_Enum.MainControl, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Block, ControlVisibilityType_Enum.MainControl, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("Label", ControlType_Enum.Block, ControlVisibilityType_Enum.MainControl, "TextBlock_var_{InternalName}", true)]
	[ControlDef("Variable", ControlType_Enum.Block, ControlVisibilityType_Enum.MainControl, "SDTVar_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.Block, ControlVisibilityType_Enum.MainControl, "{InternalName}_var_LeftText", true)]
	[ControlDef("RightText", ControlType_Enum.Block, ControlVisibilityType_Enum.MainControl, "{InternalName}_var_RightText", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Block, ControlVisibilityType_Enum.MainControl, "{InternalName}_ColumnsFilterSection", true)]

	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.MainVariable, "IsVisibleSDTVar_{InternalName}", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.MainVariable, "GridKey_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.MainVariable, "S_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.MainVariable, "SelectionSummary_{InternalName}", true)]

	[VariableDef("K2BDynamicComboValue", VariableVisibilityType_Enum.MainVariable, "{InternalName}_DynamicComboValue", true)]
	[VariableDef("K2BDynamicComboSourceDPItem", VariableVisibilityType_Enum.MainVariable, "{InternalName}_SourceDPItem", true)]
	[VariableDef("K2BDynamicComboValues", VariableVisibilityType_Enum.MainVariable, "{InternalName}_DynamicComboValues", true)]
	[VariableDef("K2BDynamicComboCategoryValue", VariableVisibilityType_Enum.MainVariable, "{InternalName}_DynamicComboCategoryValue", true)]

	[MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.Server, MethodVisibilityType_Enum.MainMethod, "&{InternalName}.CreateItem", true)]
	[MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.Client, MethodVisibilityType_Enum.MainMethod, "'{InternalName}_SetValues'", true)]
	public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator
	{

		// Yields up to four variables from the node's own flags, then the dynamic combo variables.
		// A hidden, unkeyed, unselectable node outside a grid yields only the combo variables, if
		// there are any.
		IEnumerable<FormVariable> IVariablesGenerator.GetVariables(VariablesPart varParts)
		{
			if (this.Visible)
			{
				if (NeedsIsVisibleVariable())
				{
					// The visibility flag is a plain Boolean, unlike the other variables here,
					// which take their type from the SDT item.
					Variable IsVisibleSDTVariable = new Variable(varParts);
					IsVisibleSDTVariable.Type = eDBType.Boolean;
					yield return new FormVariable(IsVisibleSDTVariable, "IsVisibleSDTVariable");
				}
			}

			// A grid key variable needs both SelectedKey and NeedShowGridKey to be set.
			if (SelectedKey)
			{
				if (NeedShowGridKey)
				{
					Variable gridKeyVariable = new Variable(varParts);
					// The grid key, row selection and selection summary variables are all typed by
					// the same helper, so they share the item's type.
					DefineVariableBasedOnSDTITem(gridKeyVariable);
					yield return new FormVariable(gridKeyVariable, "GridKeySDT");
				}
			}

			if (GenerateRowSelectionVariable)
			{
				Variable rowSelVar = new Variable(varParts);
				DefineVariableBasedOnSDTITem(rowSelVar);
				yield return new FormVariable(rowSelVar, "RowSelectionVariable");
			}

			// If no ancestor is a BaseGridNode, this lookup returns null and no summary variable
			// is produced.
			BaseGridNode parentNode = this.GetParent<BaseGridNode>();
			if (parentNode != null)
			{
				if (parentNode.ContainsGridItemInSummary(this))
				{
					Variable selectionSummaryVar = new Variable(varParts);
					DefineVariableBasedOnSDTITem(selectionSummaryVar);
					yield return new FormVariable(selectionSummaryVar, "SelectionSummaryVariable");
				}
			}


			// The combo variables are always yielded after the node's own variables.
			foreach (FormVariable var in GenerateK2BDynamicComboVariables(varParts)) yield return var;
		}

		// Yields nothing unless the node uses the dynamic combobox control type. Otherwise it
		// yields, in order, the values collection, an optional category value, the single value,
		// and an optional data provider source item.
		private IEnumerable<FormVariable> GenerateK2BDynamicComboVariables(VariablesPart varParts)
		{
			if (!HasDynamicComboboxLanviRaControlType())
				yield break;

			// All of the combo variables except the source item are based on this one SDT. The
			// values variable uses the whole SDT, while the category and value variables use its
			// "Item" member.
			SDT controlValuesSDT = SDT.Get(Model, new QualifiedName("K2BT_ExtendedControlValues"));

			Variable valuesVariable = new Variable(varParts);
			valuesVariable.SetBasedOnSDT(controlValuesSDT);
			yield return new FormVariable(valuesVariable, "K2BDynamicComboValues");

			ControlInfoNode controlInfo = GetChildByType<ControlInfoNode>();
			// The null-conditional operator turns a missing ControlInfoNode into a null category,
			// so the category variable is skipped.
			BasedOnReference itemCategory = controlInfo?.ItemCategory;
			if (itemCategory != null)
			{
				Variable categoryVariable = new Variable(varParts);
				categoryVariable.SetBasedOnSDT(controlValuesSDT, "Item");
				yield return new FormVariable(categoryVariable, "K2BDynamicComboCategoryValue");
			}

			Variable valueVariable = new Variable(varParts);
			valueVariable.SetBasedOnSDT(controlValuesSDT, "Item");
			yield return new FormVariable(valueVariable, "K2BDynamicComboValue");

			// The source item variable exists only when the data comes from a DataProvider and the
			// control info is dynamic.
			if (controlInfo.DataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider && IsDynamicControlInfo)
			{
				DataProvider dataProvider = controlInfo.DataProvider.GetKBObject(Model) as DataProvider;
				// The output type is read from the data provider's "OutputSDT" property and
				// resolved in the data provider's own model.
				SDT outputSDT = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(dataProvider.Model) as SDT;

				Variable sourceDPItemVariable = new Variable(varParts);
				// When the output SDT's root is a collection, the variable is based on its
				// collection item, so it holds a single element rather than the whole collection.
				if (outputSDT.SDTStructure.Root.IsCollection)
					sourceDPItemVariable.SetBasedOnSDT(outputSDT, outputSDT.SDTStructure.Root.CollectionItemName);
				else
					sourceDPItemVariable.SetBasedOnSDT(outputSDT);
				yield return new FormVariable(sourceDPItemVariable, "K2BDynamicComboSourceDPItem");
			}
		}
	}
}
