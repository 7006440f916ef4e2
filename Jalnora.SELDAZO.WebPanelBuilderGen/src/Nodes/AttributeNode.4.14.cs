/*
 * Defines a web panel designer node for an attribute. The class attributes declare named variable
 * and control name patterns and icons. The methods decide which designer commands and generated
 * form variables the attribute contributes. GetCommands offers order, filter and column-filter
 * commands only when the node sits inside a grid and the matching item does not already exist.
 * GetVariables lazily yields form variables, each tied by its first VariableDef name to a
 * declaration above. Which ones it yields depends on the node's own flags and, for the last two,
 * on the enclosing grid.
 */
using System;
using System.Collections.Generic;
using Jalnora.Elderen.Common.CustomTypes;
using Jalnora.Elderen.Common;
using Jalnora.Elderen.Common.Parts;
using Jalnora.Udm.Framework;
using Jalnora.Common.Helpers;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common;
using AttributeEntity = Jalnora.Elderen.Common.Objects.Attribute;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.Common.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each pattern embeds {InternalName}, so every attribute node gets its own variable name. The
	// first string is the key that GetVariables passes to FormVariable, such as "GridKey" or
	// "AggregationVariable".
	[VariableDef("GridKey", VariableVisibilityType_Enum.ForcedToNotGenerate, "GridKey_{InternalName}", true)]
	[VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.ForcedToNotGenerate, "IsVisible_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.ForcedToNotGenerate, "S_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.ForcedToNotGenerate, "SelectionSummary_{InternalName}", true)]
	[VariableDef("AggregationVariable", VariableVisibilityType_Enum.ForcedToNotGenerate, "Aggregation_{InternalName}", true)]
	[NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute",
		typeof(Icons),
		InternalNameVisible=true,
		InternalNameReadonly=true,
		CaptionProperties = "Attribute",
		ImageProperties = "ElementRelativePosition: Visible:Required")]
	[IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(Icons))]
	[IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
	[ControlDefAttribute("Label", ControlType_Enum.HTMLStaticContent, 
		ControlVisibilityType_Enum.ForcedToNotGenerate, "TextBlock_var_{InternalName}", true)]
	[ControlDefAttribute("RequiredTextBlock", ControlType_Enum.HTMLStaticContent,
		ControlVisibilityType_Enum.ForcedToNotGenerate, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDefAttribute("ContextHelpImage", ControlType_Enum.HTMLStaticContent,
		ControlVisibilityType_Enum.ForcedToNotGenerate, "{InternalName}_att_ContextHelpImage", true)]	
	[ControlDefAttribute("RightText", ControlType_Enum.HTMLStaticContent,
		ControlVisibilityType_Enum.ForcedToNotGenerate, "{InternalName}_var_RightText", true)]
	[ControlDefAttribute("LeftText", ControlType_Enum.HTMLStaticContent,
		ControlVisibilityType_Enum.ForcedToNotGenerate, "{InternalName}_var_LeftText", true)]
	[ControlDefAttribute("TableContainer", ControlType_Enum.HTMLStaticContent,
		ControlVisibilityType_Enum.ForcedToNotGenerate, "Table_Container_{InternalName}", true)]
	[ControlDefAttribute("RunTimeSelectionTextBlock", ControlType_Enum.HTMLStaticContent,
		ControlVisibilityType_Enum.ForcedToNotGenerate, "RunTimeSelection_TextBlock_{InternalName}", true)]
	[ControlDefAttribute("GridSettingsContainer", ControlType_Enum.HTMLStaticContent,
	ControlVisibilityType_Enum.ForcedToNotGenerate, "{InternalName}_GridSettingsContainer", true)]
	[ControlDefAttribute("ColumnsFilterSection", ControlType_Enum.HTMLStaticContent,
	ControlVisibilityType_Enum.ForcedToNotGenerate, "{InternalName}_ColumnsFilterSection", true)]
	public partial class AttributeNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty,
		INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses, Jalnora.SELDAZO.ObjectDesigner.Commands.IGetCommands,
		IDataItem, ICustomizableColumn, IStandardGridDataColumn, IStandardGridColumn
	{
		#region Overridden methods

		// This is an iterator, so nothing is computed until enumeration. A node with no
		// BaseGridNode ancestor yields no commands at all.
		public override IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			if (this.IsInsideParentType<BaseGridNode>())
			{
				// Each command is offered only while its target is absent. Once an order,
				// detailed-section filter or column filter exists for this attribute, that command
				// drops out of the list.
				if (!ShouldGenerateOrderOnColumnTitle())
					yield return new AddOrderFromAttributeCommand();

				if (!DetailedSectionFilterExistsForAttribute())
					yield return new AddFilterFromAttributeCommand();

				if (!ColumnFilterExistsForAttribute())
					yield return new AddColumnFilterFromAttributeCommand();

			}
		}
		#endregion

		// This is an iterator, so conditions are checked as the caller enumerates. Yields come in
		// a fixed order: grid key, visibility flag, row selection, selection summary, then
		// aggregation, each only when its condition holds.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varParts)
		{
			if (this.SelectedKey && NeedShowGridKey)
			{
				Variable var = new Variable(varParts);
				// The "as" cast gives null when the KB object is not an attribute entity, leaving
				// the variable with no base attribute.
				var.AttributeBasedOn = this.Attribute.GetKBObject(this.KBModel.DesignModel) as AttributeEntity;
				yield return new FormVariable(var, "GridKey");
			}

			if (this.Visible && NeedsIsVisibleVariable())
			{
				Variable var = new Variable(varParts);
				// The visibility variable is a plain Boolean with an empty description, not based
				// on the attribute.
				var.Type = eDBType.Boolean;
				var.Description = string.Empty;
				yield return new FormVariable(var, "IsVisibleVariable");
			}

			if (GenerateRowSelectionVariable)
			{
				Variable var = new Variable(varParts);
				var.AttributeBasedOn = this.Attribute.GetKBObject(this.KBModel.DesignModel) as AttributeEntity;
				yield return new FormVariable(var, "RowSelectionVariable");
			}

			// Outside a grid, enumeration stops here, so only the first three variables can ever
			// appear.
			var gridnode = this.GetParent<BaseGridNode>();
			if (gridnode == null)
				yield break;

			// The grid decides per attribute whether a selection summary applies, passing this
			// node so it can check its own settings.
			if (gridnode.ShouldGenerateSelectionSummary(this))
			{
				Variable var = new Variable(varParts);
				var.AttributeBasedOn = this.Attribute.GetKBObject(this.KBModel.DesignModel) as AttributeEntity;
				yield return new FormVariable(var, "SelectionSummaryVariable");
			}

			// Any aggregation other than NONE produces a numeric variable whatever the attribute's
			// own type, copying only its decimals and sign.
			if (GetEffectiveIncludeAggregation() != IncludeAggregation_Enum.NONE)
			{
				AttributeEntity referencedAttribute = this.Attribute.GetKBObject(this.KBModel.DesignModel) as AttributeEntity;
				Variable var = new Variable(varParts);
				var.Type = eDBType.NUMERIC;
				var.Decimals = referencedAttribute.Decimals;
				var.Signed = referencedAttribute.Signed;
				// A domain-based attribute lends the domain's description, otherwise the
				// attribute's own description is used.
				if (referencedAttribute.DomainBasedOn != null)
					var.Description = referencedAttribute.DomainBasedOn.Description;
				else
					var.Description = referencedAttribute.Description;
				// The length comes from the model's MAX_NUMERIC_LEN property rather than from the
				// attribute, so the aggregation variable is as wide as the model allows.
				var.Length = this.KBObject.Model.Properties.GetPropertyValue<int>("MAX_NUMERIC_LEN");
				yield return new FormVariable(var, "AggregationVariable");
			}
		}
	}
}
