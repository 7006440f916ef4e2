/*
 * Supplies the design-time behavior of an attribute placed on a web panel form: which form
 * variables the generator must declare for it, and which commands the designer offers for it.
 * Variable generation checks the node's settings in a fixed order and yields one variable for each
 * enabled feature. Each variable is tagged with a role string that matches a VariableDef attribute
 * on the class, which gives its name pattern. The summary and aggregation variables, and every
 * command, depend on the node sitting inside a grid node found among its ancestors.
 */
using System;
using System.Collections.Generic;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Graphics;
using Jalnora.SELDAZO.Common.ObjectDesignerCommon;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.Common.Utils;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The role strings in the VariableDef attributes below must match the role strings passed to
	// FormVariable in GenerateFormVariables, and each name pattern expands {InternalName} for this
	// node.
	[NodeDefinitionAttribute("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(LanviRa.Resources.Icons), ImageProperties = "ElementRelativePosition: Visible:Required", CaptionProperties = "Attribute", InternalNameReadonly = true, InternalNameVisible=true)]
	[VariableDef("GridKey", VariableVisibilityType_Enum.Global, "GridKey_{InternalName}", true)]
	[VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.Global, "IsVisible_{InternalName}",true)]
	[VariableDef("AggregationVariable", VariableVisibilityType_Enum.Global, "Aggregation_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Global, "S_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Global, "SelectionSummary_{InternalName}", true)]
	[IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
	[IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(LanviRa.Resources.Icons))]
	[ControlDef("Label", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Global, "TextBlock_var_{InternalName}",true)]
	[ControlDef("LeftText", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Global, "{InternalName}_var_LeftText",true)]
	[ControlDef("RightText", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Global, "{InternalName}_var_RightText",true)]
	[ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Global, "RunTimeSelection_TextBlock_{InternalName}",true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Global, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Global, "{InternalName}_att_ContextHelpImage",true)]
	[ControlDef("ColumnsFilterSection",ControlType_Enum.WebControl, ControlVisibilityType_Enum.Global, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Global, "{InternalName}_GridSettingsContainer", true)]
	[ControlDef("TableContainer", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Global, "Table_Container_{InternalName}", true)]
	
	public partial class AttributeNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, INodeIsVisibleProperty, IVariablesGenerator, IGridAttributeNode, INodeGetDefaultValue, IGetAvailableConditionalColumnClasses, IGetCommands, IDataItem,ICustomizableColumn,IStandardGridDataColumn
	{
		// Iterator that yields lazily, between zero and five variables, in the order GridKey,
		// IsVisible, RowSelection, SelectionSummary, Aggregation; the same varParts go to each
		// Variable constructor.
		IEnumerable<FormVariable> IVariablesGenerator.GenerateFormVariables(params string[] varParts)
		{
			// The grid key variable is declared only when the attribute is a selected key and the
			// node also needs to show it.
			if (SelectedKey && this.NeedShowGridKey)
			{
				Variable gridKeyVariable = new Variable(varParts);
				// The variable is based on the knowledge base attribute so it takes that
				// attribute's type; the as cast yields null when the object is not an Attribute.
				gridKeyVariable.AttributeBasedOn = this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
				yield return new FormVariable(gridKeyVariable, "GridKey");
			}
			if (this.Visible && this.NeedsIsVisibleVariable())
			{
				Variable isVisibleVar = new Variable(varParts);
				// A plain boolean flag with an empty description, needed only when the node is
				// visible and asks for a visibility variable.
				isVisibleVar.Type = eDBType.BOOLEAN;
				isVisibleVar.Description = string.Empty;
				yield return new FormVariable(isVisibleVar, "IsVisibleVariable");
			}
			if (this.GenerateRowSelectionVariable)
			{
				Variable rowSelectionVariable = new Variable(varParts);
				rowSelectionVariable.AttributeBasedOn = this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
				yield return new FormVariable(rowSelectionVariable, "RowSelectionVariable");
			}

			// GetParent returns null when there is no grid ancestor, and then neither the summary
			// nor the aggregation variable is produced.
			BaseGridNode baseGridNode = this.GetParent<BaseGridNode>();

			if (baseGridNode != null)
			{
				if (baseGridNode.ContainsGridItemInSummary(this))
				{
					Variable selectionSummaryVariable = new Variable(varParts);
					selectionSummaryVariable.AttributeBasedOn = this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
					yield return new FormVariable(selectionSummaryVariable, "SelectionSummaryVariable");
				}

				// Any effective aggregation setting other than NoTotals needs a variable to hold
				// the computed total.
				if (this.GetEffectiveIncludeAggregation() != IncludeAggregation_Enum.NoTotals)
				{
					Jalnora.Genexus.Common.Objects.Attribute attr = this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
					Variable aggregationVariable = new Variable(varParts);
					aggregationVariable.Type = eDBType.NUMERIC;
					// Decimals and sign come from the attribute, but the length does not: for an
					// attribute of length 10 with 2 decimals, the total keeps 2 decimals and takes
					// the knowledge base's maximum numeric length, so larger sums still fit.
					aggregationVariable.Decimals = attr.Decimals;
					aggregationVariable.Signed = attr.Signed;
					// The thousand separator setting is read from the attribute's domain when it
					// has one, otherwise from the attribute itself.
					if (attr.DomainBasedOn != null)
					{
						ATT.SetThousandSeparator(aggregationVariable, ATT.GetThousandSeparator(attr.DomainBasedOn));
					}
					else
					{
						ATT.SetThousandSeparator(aggregationVariable, ATT.GetThousandSeparator(attr));
					}
					aggregationVariable.Length=((Jalnora.Common.Properties.PropertiesObject)this.Model.KB.Properties).GetPropertyValue<int>("MAX_NUMERIC_LEN");
					yield return new FormVariable(aggregationVariable, "AggregationVariable");
				}
			}

		}

		// Offers zero to three commands, and only when the node lies inside a grid; each command
		// appears only while the order, detailed-section filter or column filter it would add does
		// not already exist for this attribute.
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			if (this.IsInsideParentType<BaseGridNode>())
			{
				if (!this.ShouldGenerateOrderOnColumnTitle())
				{
					yield return new AddOrderFromAttributeCommand();
				}
				if (!this.DetailedSectionFilterExistsForAttribute())
				{
					yield return new AddFilterFromAttributeCommand();
				}
				if (!this.ColumnFilterExistsForAttribute())
				{
					yield return new AddColumnFilterFromAttributeCommand();
				}
			}
		}

	}
}
