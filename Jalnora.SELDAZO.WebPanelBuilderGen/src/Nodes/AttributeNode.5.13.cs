/*
 * Supplies the designer commands and generated form variables for an attribute node placed on a
 * web panel. GetNodeCommands offers ordering, detailed-filter and column-filter commands only
 * while the node sits inside a BaseGridNode, and only for items not yet present. GetVariables
 * yields typed variables under the same keys declared by the VariableDef attributes on the class.
 * Some variables are yielded even outside a grid, while the selection-summary and aggregation
 * variables need a parent grid.
 */
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts.WebPanel;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using LanviRa.Resources;
using System.Collections.Generic;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The VariableDef keys declared here ("GridKey", "IsVisibleVariable", "RowSelectionVariable",
	// "SelectionSummaryVariable", "AggregationVariable") are the literal strings GetVariables
	// passes to FormVariable, so keep both sides identical when renaming either one.
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("RunTimeSelectionTextBlock", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Control, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.OnlyHTML, "RunTimeSelection_TextBlock_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("ColumnsFilterSection", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Control, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.OnlyHTML, "{InternalName}_ColumnsFilterSection", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("LeftText", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Control, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.OnlyHTML, "{InternalName}_var_LeftText", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("RightText", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Control, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.OnlyHTML, "{InternalName}_var_RightText", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("Label", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Control, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.OnlyHTML, "TextBlock_var_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("RequiredTextBlock", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Control, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.OnlyHTML, "TextBlock_var_Required_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("TableContainer", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Control, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.OnlyHTML, "Table_Container_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("IsVisibleVariable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.OnlyWFControlEvents, "IsVisible_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("ContextHelpImage", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Control, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.OnlyHTML, "{InternalName}_att_ContextHelpImage", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("AggregationVariable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.OnlyWFControlEvents, "Aggregation_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("GridSettingsContainer", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Control, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.OnlyHTML, "{InternalName}_GridSettingsContainer", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridKey", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.OnlyWFControlEvents, "GridKey_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(LanviRa.Resources.Icons))]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
	[Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinitionAttribute("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameReadonly = true, CaptionProperties = "Attribute", ImageProperties = "NoSkip: Visible:Required")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("SelectionSummaryVariable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.OnlyWFControlEvents, "SelectionSummary_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("RowSelectionVariable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.OnlyWFControlEvents, "S_{InternalName}", true)]
	public partial class AttributeNode : Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses, IGetCommands, IDataItem, ICustomizableColumn
	{
		#region methods

		#region INodeCommands

		// Built as a lazy iterator, so every condition is checked each time the caller enumerates
		// it, and the command list follows the current state of the grid.
		IEnumerable<IBaseDesignerNodeCommand> IGetCommands.GetNodeCommands()
		{
			// An attribute outside any grid gets no commands at all, because ordering and filters
			// only make sense for grid columns.
			if (!this.IsInsideParentType<BaseGridNode>()) yield break;

			// The order command is offered only when the column title does not already generate
			// ordering for this attribute, which avoids a duplicate order.
			if (!this.ShouldGenerateOrderOnColumnTitle())
			{
				yield return new AddOrderFromAttributeCommand();
			}

			// Each filter command disappears once its filter exists, so after one is added the
			// next enumeration no longer offers it.
			if (!this.DetailedSectionFilterExistsForAttribute()) yield return new AddFilterFromAttributeCommand();
			if (!this.ColumnFilterExistsForAttribute()) yield return new AddColumnFilterFromAttributeCommand();
		}

		#endregion
		#region VariablesGeneration

		// Also a lazy iterator, and it yields up to five variables in a fixed order: grid key,
		// is-visible flag, row selection, selection summary and aggregation. The first three
		// depend only on this node's own flags, while the last two need a parent grid.
		IEnumerable<FormVariable> IVariablesGenerator.GetVariables(IEnumerable<FormElementPart> varParts, object context)
		{
			// A grid key variable is made only when the attribute is a selected key and the grid
			// key must be shown; both flags are required.
			if (this.SelectedKey && this.NeedShowGridKey)
			{
				Variable GridKeyVariable = new Variable(varParts);

				// The variable takes its type from the knowledge-base attribute; the as cast
				// leaves AttributeBasedOn null when the object is not an Attribute.
				GridKeyVariable.AttributeBasedOn = this.Attribute.GetKBObject(((AttributeNode) this).FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
				yield return new FormVariable(GridKeyVariable, "GridKey");
			}

			if (this.Visible && this.NeedsIsVisibleVariable())
			{
				Variable isVisibleVariable = new Variable(varParts);
				// Holds a runtime visibility flag, so it is typed as a plain boolean rather than
				// based on the attribute.
				isVisibleVariable.Type = eDBType.BOOLEAN;
				yield return new FormVariable(isVisibleVariable, "IsVisibleVariable");
			}

			if (this.GenerateRowSelectionVariable)
			{
				Variable RowSelectionVariable = new Variable(varParts);

				RowSelectionVariable.AttributeBasedOn = this.Attribute.GetKBObject(((AttributeNode) this).FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
				yield return new FormVariable(RowSelectionVariable, "RowSelectionVariable");
			}

			// Everything below depends on the parent grid, so a node with no grid stops here after
			// yielding at most the three variables above.
			BaseGridNode grid = this.GetParent<BaseGridNode>();
			if (grid == null) yield break;

			if (grid.ContainsGridItemInSummary(this))
			{
				Variable selectionSummaryVariable = new Variable(varParts);

				selectionSummaryVariable.AttributeBasedOn = this.Attribute.GetKBObject(((AttributeNode) this).FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
				yield return new FormVariable(selectionSummaryVariable, "SelectionSummaryVariable");
			}

			// Aggregation is skipped when the effective setting is None, and that is the last
			// check, so nothing else follows it.
			if (this.GetEffectiveIncludeAggregation() == IncludeAggregation_Enum.None) yield break;

			Jalnora.Genexus.Common.Objects.Attribute attribute = this.Attribute.GetKBObject(((AttributeNode) this).FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
			Variable aggregationVariable = new Variable(varParts);

			// The aggregate is numeric and copies the attribute's decimals and sign so that totals
			// keep the same scale; for example, an attribute with 2 decimals gives an aggregate
			// with 2 decimals.
			aggregationVariable.Type = eDBType.NUMERIC;
			aggregationVariable.Decimals = attribute.Decimals;
			aggregationVariable.Signed = attribute.Signed;
			// When the attribute is based on a domain, the thousand separator setting comes from
			// the domain; otherwise it comes from the attribute itself.
			if (attribute.DomainBasedOn == null)
				Jalnora.Genexus.Common.Properties.ATT.SetThousandSeparator(aggregationVariable, Jalnora.Genexus.Common.Properties.ATT.GetThousandSeparator(attribute));
			else
				Jalnora.Genexus.Common.Properties.ATT.SetThousandSeparator(aggregationVariable, Jalnora.Genexus.Common.Properties.ATT.GetThousandSeparator(attribute.DomainBasedOn));
			// The length is the knowledge base's maximum numeric length rather than the
			// attribute's own length, so a sum over many rows is not held to the width of a single
			// value.
			aggregationVariable.Length = this.Model.KB.Properties.GetPropertyValue<int>("MAX_NUMERIC_LEN");
			yield return new FormVariable(aggregationVariable, "AggregationVariable");
		}

		#endregion	// VariableGeneration

		#endregion	// methods
	}
}
