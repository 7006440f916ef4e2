/*
 * Extends the attribute node used in web panel designs with the commands it offers and the form
 * variables it needs. The command list is built only for nodes inside a grid, and offers to add an
 * order, a detailed-section filter or a column filter only where that item is still missing. The
 * variable list depends on node flags and, for selection summaries and aggregation, on the parent
 * grid. A small static helper reads the attribute of a simple order node.
 */
using System.Collections.Generic;
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.NodeProperties;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Artech.Udm.Framework;
using LanviRa.Resources;
using Artech.Common.Framework.Commands;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The first argument of each VariableDef ("GridKey", "IsVisibleVariable",
	// "RowSelectionVariable", "SelectionSummaryVariable", "AggregationVariable") is the same key
	// passed to FormVariable below, so those strings must stay in step.
	[NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(Icons), InternalNameVisible = true, InternalNameReadonly = true, CaptionProperties = "Attribute", ImageProperties = "NoSkip: Visible:Required")]

	[ControlDef("GridSettingsContainer", ControlType_Enum.Table, ControlVisibilityType_Enum.Instance, "{InternalName}_GridSettingsContainer", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.Table, ControlVisibilityType_Enum.Instance, "{InternalName}_att_ContextHelpImage", true)]
	[ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.Table, ControlVisibilityType_Enum.Instance, "RunTimeSelection_TextBlock_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Table, ControlVisibilityType_Enum.Instance, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("Label", ControlType_Enum.Table, ControlVisibilityType_Enum.Instance, "TextBlock_var_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Instance, "S_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Instance, "SelectionSummary_{InternalName}", true)]
	[VariableDef("AggregationVariable", VariableVisibilityType_Enum.Instance, "Aggregation_{InternalName}", true)]
	[VariableDef("GridKey", VariableVisibilityType_Enum.Instance, "GridKey_{InternalName}", true)]
	[VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.Instance, "IsVisible_{InternalName}", true)]
	[IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(Icons))]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Table, ControlVisibilityType_Enum.Instance, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType_Enum.Table, ControlVisibilityType_Enum.Instance, "Table_Container_{InternalName}", true)]
	[ControlDef("RightText", ControlType_Enum.Table, ControlVisibilityType_Enum.Instance, "{InternalName}_var_RightText", true)]

	[IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
	[ControlDef("LeftText", ControlType_Enum.Table, ControlVisibilityType_Enum.Instance, "{InternalName}_var_LeftText", true)]
	public partial class AttributeNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses, IGetCommands, IDataItem, ICustomizableColumn
	{
		// This is a lazy iterator, so the checks run each time the result is enumerated, and
		// commands reflect the node's state at that moment.
		IEnumerable<IBaseDesignerNodeCommand> IGetCommands.GetCommands()
		{
			// A node outside any BaseGridNode gets no commands at all.
			if (!IsInsideParentType<BaseGridNode>())
				yield break;
			// The order command is offered only when the column title does not already generate an
			// order.
			if (!ShouldGenerateOrderOnColumnTitle())
				yield return new AddOrderFromAttributeCommand();
			if (!DetailedSectionFilterExistsForAttribute())
				yield return new AddFilterFromAttributeCommand();
			if (!ColumnFilterExistsForAttribute())
				yield return new AddColumnFilterFromAttributeCommand();
		}

		// Each block yields an independent variable, so a node can get from zero to five
		// variables, in the order key, visibility, row selection, summary, aggregation.
		IEnumerable<FormVariable> IVariablesGenerator.GetFormVariables(VariablesPart varParts)
		{
			if (SelectedKey && NeedShowGridKey)
			{
				Variable variable = new Variable(varParts);
				// The as cast gives null, not an exception, when the KB object is not this
				// attribute type.
				variable.AttributeBasedOn = (Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute);
				yield return new FormVariable(variable, "GridKey");
			}

			// The visibility flag is held in a boolean variable only for visible nodes that need
			// it.
			if (Visible && NeedsIsVisibleVariable())
			{
				Variable variable = new Variable(varParts);
				variable.Type = eDBType.BOOLEAN;
				yield return new FormVariable(variable, "IsVisibleVariable");
			}

			if (GenerateRowSelectionVariable)
			{
				Variable variable = new Variable(varParts);
				variable.AttributeBasedOn = Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
				yield return new FormVariable(variable, "RowSelectionVariable");
			}

			// Summary and aggregation variables depend on the parent grid, so a node without one
			// stops after the first three checks.
			BaseGridNode grid = GetParent<BaseGridNode>();
			if (grid == null)
				yield break;

			if (grid.ContainsGridItemInSummary(this))
			{
				Variable variable = new Variable(varParts);
				variable.AttributeBasedOn = Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
				yield return new FormVariable(variable, "SelectionSummaryVariable");
			}

			// Any aggregation other than None gets a numeric variable that copies the attribute's
			// decimals and sign.
			if(GetEffectiveIncludeAggregation() != IncludeAggregation_Enum.None)
			{
				var attr = Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
				Variable variable = new Variable(varParts);
				variable.Type = eDBType.NUMERIC;
				variable.Decimals = attr.Decimals;
				variable.Signed = attr.Signed;
				// The thousand separator comes from the attribute's domain when it has one,
				// otherwise from the attribute itself.
				if (attr.DomainBasedOn == null)
					ATT.SetThousandSeparator(variable, ATT.GetThousandSeparator(attr));
				else
					ATT.SetThousandSeparator(variable, ATT.GetThousandSeparator(attr.DomainBasedOn));
				// The length is not copied from the attribute; it is the knowledge base's
				// MAX_NUMERIC_LEN value, read as an int.
				variable.Length = this.Model.KB.Properties.GetPropertyValue<int>("MAX_NUMERIC_LEN");
				yield return new FormVariable(variable, "AggregationVariable");
			}
		}

	    // The argument is typed object, but the cast throws InvalidCastException for anything that
	    // is not a SimpleOrderNode, and a null node throws NullReferenceException.
	    internal static object GetSimpleOrderAttribute(object node)
	    {
		    return ((SimpleOrderNode) node).Attribute;
	    }
    }
}
