/*
 * Builds the extra form variables an attribute node needs in a generated web form, deciding each
 * one from the node's own settings and from the grid that contains it. The class attributes
 * declare name patterns for the node's private controls and variables. The iterator method
 * produces variables tagged with keys that match the VariableDef entries. A caller supplies the
 * target variables part and enumerates the result. Because the method is an iterator, every
 * condition is checked only as enumeration reaches it, so the node's current state is what counts.
 */
using System;
using System.Collections.Generic;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using LanviRa.Resources;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Layout;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Artech.Common.Exceptions;
using Artech.Common.Diagnostics;
using Jalnora.SELDAZO.WebFormBuilderGen.Grid;
using Jalnora.SELDAZO.ObjectDesigner.Generator.GXHelperFunctions;
using Jalnora.SELDAZO.WebFormBuilderGen.Helpers;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.Report;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each pattern has an {InternalName} placeholder, which gives every node instance its own
	// control and variable names. For example, the VariableDef "GridKey" yields
	// "GridKey_{InternalName}".
	[ControlDef("RequiredTextBlock", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("Label", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "TextBlock_var_{InternalName}", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "{InternalName}_att_ContextHelpImage", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "{InternalName}_GridSettingsContainer", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "{InternalName}_ColumnsFilterSection", true)]
    [ControlDef("LeftText", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "{InternalName}_var_LeftText", true)]
	[ControlDef("RightText", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "{InternalName}_var_RightText", true)]
    [ControlDef("TableContainer", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "Table_Container_{InternalName}", true)]
    [ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "RunTimeSelection_TextBlock_{InternalName}", true)]
	[VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.Private, "IsVisible_{InternalName}", true)]
    [VariableDef("GridKey", VariableVisibilityType_Enum.Private, "GridKey_{InternalName}", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Private, "S_{InternalName}", true)]
	[VariableDef("AggregationVariable", VariableVisibilityType_Enum.Private, "Aggregation_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Private, "SelectionSummary_{InternalName}", true)]
	[NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(Icons), InternalNameVisible = true, InternalNameReadonly = true, CaptionProperties = "Attribute", ImageProperties="ElementRelativePosition: Visible:Required")]
	[IconDef ("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
    [IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(Icons))]
    public partial class AttributeNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses, IGetCommands, IDataItem, ICustomizableColumn, IStandardGridDataColumn, IStandardGridColumn
	{
		#region helper functions

		// Yields variables in a fixed order: grid key, visibility flag, row selection, selection
		// summary, then aggregation. Each variable is created in varPart, and its key string
		// matches a VariableDef key on this class. The first three depend only on the node; the
		// last two also need a parent BaseGridNode.
		private IEnumerable<FormVariable> InternalGetFormVariables(VariablesPart varPart)
		{
			// Both conditions must hold. The grid key variable takes its type from the attribute
			// it is based on, which is resolved through the designer model.
			if (this.SelectedKey && this.NeedShowGridKey)
			{
				Variable GridKeyVariable = new Variable(varPart);
				GridKeyVariable.AttributeBasedOn = this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Attribute;
				yield return new FormVariable(GridKeyVariable, "GridKey");
			}

			// The flag is typed BOOLEAN with an empty description. It is produced only for a
			// visible node that NeedsIsVisibleVariable approves.
			if (this.Visible && NeedsIsVisibleVariable())
			{	
				Variable isVisibleVariable = new Variable(varPart);
				isVisibleVariable.Type = eDBType.BOOLEAN;
				isVisibleVariable.Description = string.Empty;

				yield return new FormVariable(isVisibleVariable, "IsVisibleVariable");
			}

			if (GenerateRowSelectionVariable)
			{
				Variable rowSelectionVariable = new Variable(varPart);
				rowSelectionVariable.AttributeBasedOn = this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Attribute;

				yield return new FormVariable(rowSelectionVariable, "RowSelectionVariable");
			}

			// Only the nearest BaseGridNode ancestor is considered.
			BaseGridNode parentGrid = this.GetParent<BaseGridNode>();

			// With no parent grid, enumeration ends here. Any grid key, visibility or row
			// selection variable already yielded is kept, but the summary and aggregation
			// variables are never produced.
			if (parentGrid == null)
				yield break;

			// The parent grid decides membership. The summary variable mirrors the attribute's
			// type, as the grid key variable does.
			if (parentGrid.ContainsGridItemInSummary(this))
			{
				Variable selectionSummaryVariable = new Variable(varPart);
				selectionSummaryVariable.AttributeBasedOn = this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Attribute;

				yield return new FormVariable(selectionSummaryVariable, "SelectionSummaryVariable");
			}

			// Any effective setting other than False creates a numeric variable that copies the
			// attribute's Decimals and Signed values. For example, an attribute with 2 decimals
			// that is unsigned gives an aggregation variable with 2 decimals that is unsigned.
			if (this.GetEffectiveIncludeAggregation() != IncludeAggregation_Enum.False)
			{
				Attribute att = this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Attribute;
				Variable aggregationVariable = new Variable(varPart);
				aggregationVariable.Type = eDBType.NUMERIC;
				aggregationVariable.Decimals = att.Decimals;
				aggregationVariable.Signed = att.Signed;
				// Formatting comes from the attribute's domain when the attribute is based on one,
				// and otherwise from the attribute itself.
				IPropertyBag propertySource = att.DomainBasedOn != null ? (IPropertyBag)att.DomainBasedOn : att;
				Jalnora.Genexus.Common.Properties.ATT.SetThousandSeparator(aggregationVariable, Jalnora.Genexus.Common.Properties.ATT.GetThousandSeparator(propertySource));
    			Jalnora.Genexus.Common.Properties.ATT.SetLeftFill(aggregationVariable, Jalnora.Genexus.Common.Properties.ATT.GetLeftFill(propertySource));
    			var preFix = Jalnora.Genexus.Common.Properties.ATT.GetPrefix(propertySource);
				// A null or empty prefix is not copied, so the variable keeps its own default.
				if (!String.IsNullOrEmpty(preFix))
				{
					Jalnora.Genexus.Common.Properties.ATT.SetPrefix(aggregationVariable, preFix);
				}
				// The length comes from the knowledge base's MAX_NUMERIC_LEN property, not from
				// the attribute's own length.
				aggregationVariable.Length = Model.KB.Properties.GetPropertyValue<int>("MAX_NUMERIC_LEN");

				yield return new FormVariable(aggregationVariable, "AggregationVariable");
			}
		}
		
		#endregion
    }
}
