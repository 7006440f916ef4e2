/*
 * Builds the form variables that an attribute node contributes to a variables part, each tagged
 * with one of the variable-definition names declared on the class. The iterator checks the node's
 * flags in a fixed order: grid key, visibility flag and row selection first, then, only when a
 * grid ancestor exists, a selection-summary variable and the two aggregation variables.
 * Attribute-based variables take their type from the knowledge-base attribute, looked up through
 * the form designer part's model. Because the method is an iterator, no variable is created until
 * the caller enumerates it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Collections;

using Artech.Common ;
using Artech.Common.Properties;
using Artech.Common.Helpers;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Collections;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Layout;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Types;

using Jalnora.SELDAZO.ObjectDesigner.Attributes;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.DevUIDebug;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Report;

using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Collections;

using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Web;
using Jalnora.SELDAZO.WebPanelBuilderGen.Resources;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Attributes;

using LanviRa.Utils;
using LanviRa.ResourceManagement;

using Description = System.ComponentModel.DescriptionAttribute;
using System.Runtime.CompilerServices;
using Artech.Genexus.Common.Properties;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// \addtogroup SELDAZONodes SELDAZO Nodes
	/// \{
	/// \defgroup NodeAttribute Attribute
	/// </summary>
	[NodeDefinition ("Attribute", false, "Attribute", 
		InternalNameReadonly=true,
		InternalNameVisible=true,
		ImageProperties="ElementRelativePosition: Visible:Required",
		CaptionProperties = "Attribute")]
	[ControlDef("Label", ControlType_Enum.Auto_Label, ControlVisibilityType_Enum.Visible, "TextBlock_var_{InternalName}", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.Auto_Label, ControlVisibilityType_Enum.Visible, "{InternalName}_GridSettingsContainer", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Auto_Label, ControlVisibilityType_Enum.Visible, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.Auto_Label, ControlVisibilityType_Enum.Visible, "{InternalName}_att_ContextHelpImage", true)]
	[ControlDef("RightText", ControlType_Enum.Auto_Label, ControlVisibilityType_Enum.Visible, "{InternalName}_var_RightText", true)]
	[ControlDef("LeftText", ControlType_Enum.Auto_Label, ControlVisibilityType_Enum.Visible, "{InternalName}_var_LeftText", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Auto_Label, ControlVisibilityType_Enum.Visible, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.Auto_Label, ControlVisibilityType_Enum.Visible, "RunTimeSelection_TextBlock_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType_Enum.Auto_Label, ControlVisibilityType_Enum.Visible, "Table_Container_{InternalName}", true)]
	[VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.Visible, "IsVisible_{InternalName}", true)]
	[VariableDef("GridKey", VariableVisibilityType_Enum.Visible, "GridKey_{InternalName}", true)]
	[VariableDef("AggregationsCollectionVariable", VariableVisibilityType_Enum.Visible, "Aggregations_{InternalName}", true)]
	[VariableDef("AggregationVariable", VariableVisibilityType_Enum.Visible, "Aggregation_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Visible, "SelectionSummary_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Visible, "S_{InternalName}", true)]
	[IconDef("InvisibleAtt")]
	[IconDef("NoSkipAtt")]
	public partial class AttributeNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses, IDataItem, ICustomizableColumn, IStandardGridDataColumn, IStandardGridColumn
	{
		// Lazily yields up to six variables, always in the order grid key, visibility, row
		// selection, selection summary, aggregation, aggregations collection; any that do not
		// apply are skipped, and the later ones stop the sequence early.
		private IEnumerable<FormVariable> Variables(VariablesPart varPart)
		{
			// The grid key is needed only when this node is the selected key and the grid key must
			// be shown; both flags must be true.
			if (this.SelectedKey && this.NeedShowGridKey)
			{
				Variable varGridKey = new Variable(varPart);
				// Basing the variable on the attribute gives it the attribute's data type, so the
				// key can hold the row's value.
				varGridKey.AttributeBasedOn = this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
				FormVariable item_GridKey = new FormVariable(varGridKey, "GridKey");
				yield return item_GridKey; 
			}

			if (this.Visible && this.NeedsIsVisibleVariable())
			{
				// The visibility flag is a plain boolean with an empty description, created only
				// for visible nodes that need it.
				FormVariable item_IsVisibleVariable = new FormVariable (new Variable(varPart) { Type = eDBType.BOOLEAN, Description = string.Empty } , "IsVisibleVariable");
				yield return item_IsVisibleVariable;
			}

			if (this.GenerateRowSelectionVariable)
			{
				// The row-selection variable is typed like the attribute, so a selected row's
				// value can be stored in it.
				Variable varRowSelection = new Variable(varPart);
				varRowSelection.AttributeBasedOn = this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
				FormVariable item_RowSelectionVariable = new FormVariable(varRowSelection, "RowSelectionVariable");
				yield return item_RowSelectionVariable; 
			}

			// The remaining variables belong to grid columns; without a BaseGridNode ancestor,
			// enumeration ends after at most three variables.
			BaseGridNode parent = this.GetParent<BaseGridNode>();
			if (parent == null)
				yield break;

			// Created only when the grid lists this item in its summary, with the attribute's own
			// type.
			if (parent.ContainsGridItemInSummary(this))
			{
				Variable varAttribute = new Variable(varPart);
				varAttribute.AttributeBasedOn = this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
				FormVariable item_AttributeVariable = new FormVariable (varAttribute, "SelectionSummaryVariable");
				yield return item_AttributeVariable;
			}

			// With aggregation set to No, neither aggregation variable is produced; any other
			// value yields both of them.
			if (this.IncludeAggregation == IncludeAggregation_Enum.No)
				yield break;

			{
				Jalnora.Genexus.Common.Objects.Attribute att = this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
				Jalnora.Genexus.Common.Variable itemAggregationVariable = new Jalnora.Genexus.Common.Variable(varPart);
				itemAggregationVariable.Type = eDBType.NUMERIC;
				// Decimals and sign come from the attribute, so an aggregate of a column with 2
				// decimals also shows 2 decimals.
				itemAggregationVariable.Decimals = att.Decimals;
				itemAggregationVariable.Signed = att.Signed;

				// Display formatting is read from the attribute's domain when it has one,
				// otherwise from the attribute itself.
				IPropertyBag formatSource = att.DomainBasedOn != null ? (IPropertyBag)att.DomainBasedOn : att;
				ATT.SetThousandSeparator(itemAggregationVariable, ATT.GetThousandSeparator(formatSource));
				ATT.SetLeftFill(itemAggregationVariable, ATT.GetLeftFill(formatSource));
				// The prefix is copied only when it is non-empty, so an empty prefix leaves the
				// variable's default in place.
				if (!string.IsNullOrEmpty(ATT.GetPrefix(formatSource)))
					ATT.SetPrefix(itemAggregationVariable, ATT.GetPrefix(formatSource));
				// Length is set to the knowledge base's maximum numeric length instead of the
				// attribute's own length, so a total over many rows is not held to the width of a
				// single value.
				itemAggregationVariable.Length = this.Model.KB.Properties.GetPropertyValue<int>("MAX_NUMERIC_LEN");

				FormVariable item_AggregationVariable = new FormVariable (itemAggregationVariable, "AggregationVariable");
				yield return item_AggregationVariable;
			}

			{
				Jalnora.Genexus.Common.Variable itemAggregationsVariable = new Jalnora.Genexus.Common.Variable(varPart);
				// The type is parsed from the structured-type item path and then marked as a
				// collection, giving a list of aggregation entries.
				DataType.ParseInto(this.FormDesignerPart.Model, "K2BT_ExtendedGridMetadata.Column.Aggregation", itemAggregationsVariable);
				itemAggregationsVariable.IsCollection = true;

				FormVariable item_AggregationsVariable = new FormVariable (itemAggregationsVariable, "AggregationsCollectionVariable");
				yield return item_AggregationsVariable;
			}
		}

	}
}
