/*
 * Supplies an attribute node's designer commands and its generated variables. Both are lazy
 * iterators, so nothing runs until a caller enumerates them, and each enumeration re-reads the
 * node's current state. GetCommands offers grid-related add commands only for items not yet
 * present. GetVariables runs a fixed series of checks and yields FormVariables tagged with the
 * keys declared by the VariableDef attributes on the class. Checks that need an enclosing grid
 * come after the grid lookup, and a node outside any grid stops there.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Artech.Core.Classes;
using Artech.Common.Framework;
using Artech.Common.Framework.Commands;
using Artech.Architecture.Common.Descriptors;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Common.Properties;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.Common.Expand;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using System.Collections.Generic;
using Artech.Genexus.Common.Collections;
using Artech.Common.Exceptions;
using Artech.Common;
using LanviRa.Utils;
using LanviRa.Resources;
using Artech.Common.Properties;
using Artech.Genexus.Common.Properties;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Common.Collections;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.PropertyHandlers.Value;
using Jalnora.SELDAZO.Common.PropertyHandlers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Commands;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	#region Attribute
	// Each VariableDef pairs a key with a name template built on {InternalName}, so two attribute
	// nodes in one form get distinct generated names; GetVariables yields its variables under
	// these same five keys.
	[NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(LanviRa.Resources.Icons),
					InternalNameVisible = true, InternalNameReadonly = true, CaptionProperties = "Attribute", ImageProperties = "NoSkip: Visible:Required")]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Generated, "S_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Generated, "SelectionSummary_{InternalName}", true)]
	[VariableDef("AggregationVariable", VariableVisibilityType_Enum.Generated, "Aggregation_{InternalName}", true)]
	[VariableDef("GridKey", VariableVisibilityType_Enum.Generated, "GridKey_{InternalName}", true)]
	[VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.Generated, "IsVisible_{InternalName}", true)]
	//Form Controls
	[IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(Icons))]
	[IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
	[ControlDef("RequiredTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Generated, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("Label", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Generated, "TextBlock_var_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Generated, "Table_Container_{InternalName}", true)]
	[ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Generated, "RunTimeSelection_TextBlock_{InternalName}", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Generated, "{InternalName}_att_ContextHelpImage", true)]
	[ControlDef("RightText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Generated, "{InternalName}_var_RightText", true)]
	[ControlDef("LeftText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Generated, "{InternalName}_var_LeftText", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Generated, "{InternalName}_GridSettingsContainer", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Generated, "{InternalName}_ColumnsFilterSection", true)]
	public partial class AttributeNode: Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator,
	INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses, IGetCommands,
	Jalnora.SELDAZO.Common.Report.IDataItem, Jalnora.SELDAZO.Common.CommonGenerationHelpers.ICustomizableColumn
	{
		#region IGetCommands Members

		// Yields nothing unless the node lies somewhere under a BaseGridNode. Inside one, each
		// command is offered only when its effect is not already present, so a fresh grid column
		// yields order, filter and column-filter commands in that order.
		IEnumerable<IBaseDesignerNodeCommand> IGetCommands.GetCommands()
		{
			if (this.IsInsideParentType<BaseGridNode>())
			{
				if (!this.ShouldGenerateOrderOnColumnTitle()) {
					yield return new AddOrderFromAttributeCommand();
				}
				// The two filter checks are independent, so the detailed-section filter and the
				// column filter can both be offered at once.
				if (!this.DetailedSectionFilterExistsForAttribute())
				{
					yield return new AddFilterFromAttributeCommand();
				}
				if (!this.ColumnFilterExistsForAttribute()) {
					yield return new AddColumnFilterFromAttributeCommand();
				}
			}
		}
		#endregion

		#region IVariablesGenerator Members

		// The first three checks do not need a grid, so a node outside a grid can still yield its
		// GridKey, IsVisible and RowSelection variables. A node with every flag off and no grid
		// yields an empty sequence.
		IEnumerable<FormVariable> IVariablesGenerator.GetVariables(VariablesPart varParts)
		{
			if (SelectedKey && NeedShowGridKey)
			{
				// The as-cast leaves AttributeBasedOn null instead of throwing when the node's KB
				// object is not an attribute; the RowSelection and SelectionSummary variables
				// below are built the same way.
				Variable groupKey = new Variable(varParts)
				{
					AttributeBasedOn = Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute
				};
				yield return new FormVariable(groupKey, "GridKey");
			}
			if (Visible && NeedsIsVisibleVariable())
			{
				// Unlike the attribute-based variables, this one has no source attribute and is
				// typed only as a boolean.
				Variable isVisibleVariable = new Variable(varParts);
				isVisibleVariable.Type = eDBType.BOOLEAN;
				yield return new FormVariable(isVisibleVariable, "IsVisibleVariable");
			}
			if (this.GenerateRowSelectionVariable)
			{
				Variable rowSelection = new Variable(varParts)
				{
					AttributeBasedOn = Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute
				};
				yield return new FormVariable(rowSelection, "RowSelectionVariable");
			}
			// yield break ends the sequence without undoing what was already yielded, so a
			// non-grid node keeps the variables above but never gets a summary or aggregation
			// variable.
			BaseGridNode grid = this.GetParent<BaseGridNode>();
			if (grid == null)
			{
				yield break;
			}
			if (grid.ContainsGridItemInSummary(this))
			{
				Variable selectionSummary = new Variable(varParts)
				{
					AttributeBasedOn = Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute
				};
				yield return new FormVariable(selectionSummary, "SelectionSummaryVariable");
			}
			// Every setting except False leads to one numeric aggregation variable.
			if (GetEffectiveIncludeAggregation() != IncludeAggregation_Enum.False)
			{
				// The attribute is looked up again, and a node whose attribute no longer resolves
				// to an Attribute gets no aggregation variable.
				Jalnora.Genexus.Common.Objects.Attribute att = (Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute);
				if (att == null)
				{
					yield break;
				}
				// Decimals and sign are copied from the attribute, so a signed attribute with 2
				// decimals gives a signed aggregate with 2 decimals.
				Jalnora.Genexus.Common.Variable aggregation = new Jalnora.Genexus.Common.Variable(varParts);
				aggregation.Type = eDBType.NUMERIC;
				aggregation.Decimals = att.Decimals;
				aggregation.Signed = att.Signed;
				// A domain's thousand-separator setting takes precedence; only an attribute
				// without a domain supplies its own.
				if (att.DomainBasedOn != null)
				{
					Jalnora.Genexus.Common.Properties.ATT.SetThousandSeparator(aggregation, Jalnora.Genexus.Common.Properties.ATT.GetThousandSeparator(att.DomainBasedOn));
				}
				else
				{
					Jalnora.Genexus.Common.Properties.ATT.SetThousandSeparator(aggregation, Jalnora.Genexus.Common.Properties.ATT.GetThousandSeparator(att));
				}
				// Length is not copied from the attribute but set to the KB's MAX_NUMERIC_LEN, so
				// the aggregate of a 4-digit column is sized to the largest numeric length the KB
				// allows.
				aggregation.Length = ((PropertiesObject)Model.KB.Properties).GetPropertyValue<int>("MAX_NUMERIC_LEN");
				yield return new FormVariable(aggregation, "AggregationVariable");
			}
		}
		#endregion
	}
	#endregion
}
