/*
 * Supplies the designer node for a single attribute: the grid commands it offers and the form
 * variables it needs. Class-level attributes declare the variables, controls and icons the node
 * may own, each under a key with a name template built around {InternalName}. GenerateVariables
 * yields FormVariables tagged with those same keys, which ties each generated variable to its
 * declared template. Both methods are lazy iterators, so nothing is built until a caller
 * enumerates them. Both also depend on the node's position in the tree: grid commands,
 * selection-summary variables and aggregation variables appear only when a BaseGridNode encloses
 * the node.
 */
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Diagnostics;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Objects.Users;
using Artech.Architecture.UI.Framework.Friends;
using Artech.Common.Framework.Properties;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.OModelHelpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Html;
using Jalnora.SELDAZO.Common.PanelBuilder;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.Common.Web;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.PanelBuilder;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Web;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UI.Components;
using Jalnora.SELDAZO.ObjectDesigner.UI.Dialogs;
using Jalnora.SELDAZO.ObjectDesigner.UI.PropertyPages.Properties;
using Jalnora.SELDAZO.Panels.HighLevelF1.Engine;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.VariableNameGenerator;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The first argument of each VariableDef and ControlDef is the key that generating code uses.
	// For a node whose internal name is Price, the GridKey template reads GridKey_Price.
	[NodeDefinition("Attribute", false,
		"LanviRa.Resources.Icons, Attribute", typeof(Icons),
		InternalNameVisible = true,
		InternalNameReadonly = true,
		CaptionProperties = "Attribute",
		ImageProperties = "ElementRelativePosition: Visible:Required")]

	[VariableDef("RowSelectionVariable",  VariableVisibilityType_Enum.OnlyAssignment, "S_{InternalName}", true)]
	[VariableDef("GridKey", VariableVisibilityType_Enum.OnlyAssignment, "GridKey_{InternalName}", true)]
	[VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.OnlyAssignment, "IsVisible_{InternalName}", true)]
	[VariableDef("AggregationVariable", VariableVisibilityType_Enum.OnlyAssignment, "Aggregation_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.OnlyAssignment, "SelectionSummary_{InternalName}", true)]

	[ControlDef("Label", ControlType_Enum.Div, ControlVisibilityType_Enum.OnlyAssignment,
		"TextBlock_var_{InternalName}",
		true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.Div, ControlVisibilityType_Enum.OnlyAssignment,
		"{InternalName}_GridSettingsContainer",
		true)]
	[ControlDef("LeftText", ControlType_Enum.Div, ControlVisibilityType_Enum.OnlyAssignment,
		"{InternalName}_var_LeftText",
		true)]
	[ControlDef("RightText", ControlType_Enum.Div, ControlVisibilityType_Enum.OnlyAssignment,
		"{InternalName}_var_RightText",
		true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Div, ControlVisibilityType_Enum.OnlyAssignment,
		"TextBlock_var_Required_{InternalName}",
		true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.Div, ControlVisibilityType_Enum.OnlyAssignment,
		"{InternalName}_att_ContextHelpImage",
		true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Div, ControlVisibilityType_Enum.OnlyAssignment,
		"{InternalName}_ColumnsFilterSection",
		true)]
	[ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.Div, ControlVisibilityType_Enum.OnlyAssignment,
		"RunTimeSelection_TextBlock_{InternalName}",
		true)]
	[ControlDef("TableContainer", ControlType_Enum.Div, ControlVisibilityType_Enum.OnlyAssignment,
		"Table_Container_{InternalName}",
		true)]
	
	[IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
	[IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(Icons))]
	public partial class AttributeNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses, IGetCommands, IDataItem, ICustomizableColumn, IStandardGridDataColumn
	{
		// Outside a grid this yields nothing. Inside a grid it yields up to three commands, each
		// only while the order, detailed filter or column filter it would add is still missing, so
		// a command drops out of the list once its effect exists.
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			if (this.IsInsideParentType<BaseGridNode>())
			{
				if (!this.ShouldGenerateOrderOnColumnTitle())
					yield return new AddOrderFromAttributeCommand();
				if (!this.DetailedSectionFilterExistsForAttribute())
					yield return new AddFilterFromAttributeCommand();
				if (!this.ColumnFilterExistsForAttribute())
					yield return new AddColumnFilterFromAttributeCommand();
			}
		}

		// Variables come out in a fixed order: grid key, visibility, row selection, selection
		// summary, aggregation. The string passed to each FormVariable must match a VariableDef
		// key on this class.
		public IEnumerable<FormVariable> GenerateVariables(VariablesPart varParts)
		{
			// A grid key is produced only when the attribute is a selected key and the key also
			// has to be shown.
			if (this.SelectedKey && this.NeedShowGridKey)
			{
				Variable gridKeyVariable = new Variable(varParts);
				// Basing the variable on the attribute returned by GetKBObject for the designer
				// model gives it the attribute's type rather than a hand-set one.
				gridKeyVariable.AttributeBasedOn = Attribute.GetKBObject(FormDesignerPart.Model) as Attribute;
				yield return new FormVariable(gridKeyVariable, "GridKey");
			}
			// A node that is not Visible never gets an IsVisible variable, whatever
			// NeedsIsVisibleVariable returns.
			if (this.Visible && NeedsIsVisibleVariable())
			{
				Variable variableIsVisible = new Variable(varParts);
				variableIsVisible.Type = eDBType.BOOLEAN;
				variableIsVisible.Description = string.Empty;
				yield return new FormVariable(variableIsVisible, "IsVisibleVariable");
			}
			if (this.GenerateRowSelectionVariable)
			{
				Variable rowSelectionVar = new Variable(varParts);
				rowSelectionVar.AttributeBasedOn = Attribute.GetKBObject(FormDesignerPart.Model) as Attribute;
				yield return new FormVariable(rowSelectionVar, "RowSelectionVariable");
			}
			BaseGridNode parentGrid = this.GetParent<BaseGridNode>();
			// The remaining variables depend on the enclosing grid. Without one, the sequence ends
			// after at most three variables.
			if (parentGrid == null)
				yield break;
			if (parentGrid.ContainsGridItemInSummary(this))
			{
				Variable selectionSummary = new Variable(varParts);
				selectionSummary.AttributeBasedOn = Attribute.GetKBObject(FormDesignerPart.Model) as Attribute;
				yield return new FormVariable(selectionSummary, "SelectionSummaryVariable");
			}
			// The aggregation variable is always numeric and copies decimals and sign from the
			// attribute. Its length is set to the knowledge base's maximum numeric length instead,
			// so a total is not limited to the width of a single value.
			if (this.GetEffectiveIncludeAggregation() != IncludeAggregation_Enum.None)
			{
				Attribute att = Attribute.GetKBObject(FormDesignerPart.Model) as Attribute;
				Variable variableAggregation = new Variable(varParts);
				variableAggregation.Type = eDBType.NUMERIC;
				variableAggregation.Decimals = att.Decimals;
				variableAggregation.Signed = att.Signed;
				// The thousand separator comes from the domain when the attribute is based on one.
				// Otherwise it comes from the attribute itself.
				if (att.DomainBasedOn == null)
					Genexus.Common.Properties.ATT.SetThousandSeparator(variableAggregation, Genexus.Common.Properties.ATT.GetThousandSeparator(att));
				else
					Genexus.Common.Properties.ATT.SetThousandSeparator(variableAggregation, Genexus.Common.Properties.ATT.GetThousandSeparator(att.DomainBasedOn));
				variableAggregation.Length = Model.KB.Properties.GetPropertyValue<int>("MAX_NUMERIC_LEN");
				yield return new FormVariable(variableAggregation, "AggregationVariable");
			}
		}
	}
}
