/*
 * Supplies an attribute node's grid commands and the form variables it needs generated.
 * GetCommands offers add-order, add-filter and add-column-filter commands only while the node sits
 * under a BaseGridNode and the matching order or filter is not already there. GetVariables yields
 * up to five variables, each gated by node properties or by the enclosing grid. Each is tagged
 * with a key that matches a VariableDef declared on the class. Both methods are iterators, so
 * nothing is checked or built until the caller enumerates them.
 */
using System.Collections.Generic;
using Artech.Common.Properties;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	#region Attributes
	// The first argument of each VariableDef ("GridKey", "IsVisibleVariable" and so on) is the
	// same key that GetVariables passes to FormVariable, which links each generated variable to
	// its name pattern here.
	[IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(LanviRa.Resources.Icons))]
	[IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
	[NodeDefinition("Attribute", false,
		"LanviRa.Resources.Icons, Attribute", typeof(LanviRa.Resources.Icons),
		InternalNameVisible = true, InternalNameReadonly = true,
		CaptionProperties = "Attribute",
		ImageProperties = "ElementRelativePosition: Visible:Required")]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Private, "S_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Private, "SelectionSummary_{InternalName}", true)]
	[VariableDef("AggregationVariable", VariableVisibilityType_Enum.Private, "Aggregation_{InternalName}", true)]
	[VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.Private, "IsVisible_{InternalName}", true)]
	[VariableDef("GridKey", VariableVisibilityType_Enum.Private, "GridKey_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.Protected, ControlVisibilityType_Enum.Private, "{InternalName}_var_LeftText", true)]
	[ControlDef("Label", ControlType_Enum.Protected, ControlVisibilityType_Enum.Private, "TextBlock_var_{InternalName}", true)]
	[ControlDef("RightText", ControlType_Enum.Protected, ControlVisibilityType_Enum.Private, "{InternalName}_var_RightText", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Protected, ControlVisibilityType_Enum.Private, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.Protected, ControlVisibilityType_Enum.Private, "RunTimeSelection_TextBlock_{InternalName}", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.Protected, ControlVisibilityType_Enum.Private, "{InternalName}_GridSettingsContainer", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Protected, ControlVisibilityType_Enum.Private, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("TableContainer", ControlType_Enum.Protected, ControlVisibilityType_Enum.Private, "Table_Container_{InternalName}", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.Protected, ControlVisibilityType_Enum.Private, "{InternalName}_att_ContextHelpImage", true)]
	#endregion
	public partial class AttributeNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses, IGetCommands, IDataItem, ICustomizableColumn, IStandardGridDataColumn, IStandardGridColumn
	{
		#region Commands

		// Yields nothing when the node is outside a grid. Inside one, each command is offered only
		// when its target does not exist yet, so the same order or filter is not offered twice.
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			if (IsInsideParentType<BaseGridNode>())
			{
				// No order command when ordering is already produced from the column title.
				if (!ShouldGenerateOrderOnColumnTitle())
				{
					yield return new AddOrderFromAttributeCommand();
				}

				if (!DetailedSectionFilterExistsForAttribute())
				{
					yield return new AddFilterFromAttributeCommand();
				}

				if (!ColumnFilterExistsForAttribute())
				{
					yield return new AddColumnFilterFromAttributeCommand();
				}
			}
		}

		#endregion

		#region IVariablesGenerator

		public IEnumerable<Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable> GetVariables(VariablesPart varParts)
		{
			// Both flags must be true. The variable is based on the node's attribute as resolved
			// in the knowledge base model, so it takes that attribute's definition.
			if (SelectedKey && NeedShowGridKey)
			{
				Jalnora.Genexus.Common.Variable gridKeyVar = new Jalnora.Genexus.Common.Variable(varParts);
				gridKeyVar.AttributeBasedOn = Attribute.GetObject(KBObject.Model) as Jalnora.Genexus.Common.Objects.Attribute;
				yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(gridKeyVar, "GridKey");
			}

			// A Boolean with an empty description, only for visible nodes that report needing it.
			if (Visible && NeedsIsVisibleVariable())
			{
				Jalnora.Genexus.Common.Variable isVisibleVar = new Jalnora.Genexus.Common.Variable(varParts);
				isVisibleVar.Type = Jalnora.Genexus.Common.eDBType.Boolean;
				isVisibleVar.Description = string.Empty;
				yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(isVisibleVar, "IsVisibleVariable");
			}

			// Built the same way as the grid key variable, based on the node's attribute, but
			// gated by GenerateRowSelectionVariable alone.
			if (GenerateRowSelectionVariable)
			{
				Jalnora.Genexus.Common.Variable rowVar = new Jalnora.Genexus.Common.Variable(varParts);
				rowVar.AttributeBasedOn = Attribute.GetObject(KBObject.Model) as Jalnora.Genexus.Common.Objects.Attribute;
				yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(rowVar, "RowSelectionVariable");
			}

			// The summary and aggregation variables depend on the enclosing grid. When no
			// BaseGridNode parent exists, neither is produced.
			BaseGridNode gridNode = GetParent<BaseGridNode>();
			if (gridNode != null)
			{
				// The grid decides, given this node, whether a selection summary applies.
				if (gridNode.IsSelectionSummaryEnabled(this))
				{
					Jalnora.Genexus.Common.Variable summaryVar = new Jalnora.Genexus.Common.Variable(varParts);
					summaryVar.AttributeBasedOn = Attribute.GetObject(KBObject.Model) as Jalnora.Genexus.Common.Objects.Attribute;
					yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(summaryVar, "SelectionSummaryVariable");
				}

				// Any effective aggregation other than None yields a numeric variable. It copies
				// the attribute's decimals and sign but not its length.
				if (this.GetEffectiveIncludeAggregation() != Jalnora.SELDAZO.Common.IncludeAggregation_Enum.None)
				{
					Jalnora.Genexus.Common.Objects.Attribute attribute = Attribute.GetObject(KBObject.Model) as Jalnora.Genexus.Common.Objects.Attribute;
					Jalnora.Genexus.Common.Variable aggregationVar = new Jalnora.Genexus.Common.Variable(varParts);
					aggregationVar.Type = Jalnora.Genexus.Common.eDBType.NUMERIC;
					aggregationVar.Decimals = attribute.Decimals;
					aggregationVar.Signed = attribute.Signed;
					// The domain comes from the attribute's supertype when one exists, otherwise
					// from the attribute itself.
					if (attribute.SuperType == null)
						aggregationVar.DomainBasedOn = attribute.DomainBasedOn;
					else
						aggregationVar.DomainBasedOn = attribute.SuperType.DomainBasedOn;
					// The length is the model-wide MAX_NUMERIC_LEN property, not the attribute's
					// length. For example, a signed attribute with two decimals gives a signed
					// numeric variable with two decimals and that maximum length.
					aggregationVar.Length = ((PropertiesObject)KBObject.Model.GetPropertiesObject()).GetPropertyValue<int>("MAX_NUMERIC_LEN");
					yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(aggregationVar, "AggregationVariable");
				}
			}
		}

		#endregion
	}
}
