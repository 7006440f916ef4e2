/*
 * Adds form variable generation to the attribute node. GetFormVariables is an iterator, so its
 * checks run only when the caller enumerates the result. It reads the node's own flags first and
 * then the enclosing grid node, if there is one. The names it passes to each FormVariable match
 * the VariableDef declarations on the class.
 */
using System;
using System.Collections.Generic;
using System.Design;
using System.Windows;
using System.Windows.Forms;
using System.Xml.Schema;
using System.Xml.Serialization;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.UI.Framework.Errors;
using Jalnora.Core.UI.Errors;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.DualityModel;
using LanviRa.Resources;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.Common.Helpers;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.Udm.Framework.Errors;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.Genexus.Common.Entities;
using Jalnora.Common.Controls;
using Jalnora.Common.Framework.Selection;
using LanviRa.Utils.UI.Forms;
using Jalnora.SELDAZO.ObjectDesigner.Factories;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers.ValueGenerators;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	#region Node class description

	// The VariableDef entries give each variable name a template built from the node's
	// InternalName, such as "GridKey_{InternalName}". The five names used by GetFormVariables
	// ("GridKey", "IsVisibleVariable", "RowSelectionVariable", "SelectionSummaryVariable" and
	// "AggregationVariable") all appear here.
	[NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(Icons),
		InternalNameVisible = true,
		InternalNameReadonly = true,
		CaptionProperties="Attribute",
		ImageProperties="ElementRelativePosition: Visible:Required")]

	[ControlDef("GridSettingsContainer", ControlType_Enum.Control, ControlVisibilityType_Enum.Always, "{InternalName}_GridSettingsContainer", true)]

	[VariableDef("AggregationVariable", VariableVisibilityType_Enum.Internal, "Aggregation_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Internal, "S_{InternalName}", true)]
	[VariableDef("GridKey", VariableVisibilityType_Enum.Internal, "GridKey_{InternalName}", true)]
	[VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.Internal, "IsVisible_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Internal, "SelectionSummary_{InternalName}", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.Control, ControlVisibilityType_Enum.Always, "{InternalName}_att_ContextHelpImage", true)]
	[ControlDef("TableContainer", ControlType_Enum.Control, ControlVisibilityType_Enum.Always, "Table_Container_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Control, ControlVisibilityType_Enum.Always, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Control, ControlVisibilityType_Enum.Always, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.Control, ControlVisibilityType_Enum.Always, "RunTimeSelection_TextBlock_{InternalName}", true)]
	[ControlDef("RightText", ControlType_Enum.Control, ControlVisibilityType_Enum.Always, "{InternalName}_var_RightText", true)]
	[ControlDef("LeftText", ControlType_Enum.Control, ControlVisibilityType_Enum.Always, "{InternalName}_var_LeftText", true)]
	[ControlDef("Label", ControlType_Enum.Control, ControlVisibilityType_Enum.Always, "TextBlock_var_{InternalName}", true)]
	[IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(LanviRa.Resources.Icons))]
	[IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]

	#endregion
	public partial class AttributeNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses, IGetCommands, IDataItem, ICustomizableColumn, IStandardGridDataColumn, IStandardGridColumn
	{
		#region IVariablesGenerator

		// Yields from zero to five variables in a fixed order: grid key, visibility flag, row
		// selection, selection summary, then aggregation. Each check is independent of the others,
		// so any subset can come out.
		public IEnumerable<Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable> GetFormVariables(VarPart varPart)
		{
			// Both flags must hold; a selected key whose grid key is not shown produces no
			// variable.
			if ((SelectedKey) && (NeedShowGridKey))
			{
				Variable keyVariable = new Variable(varPart);
				// Basing the variable on the knowledge base attribute lets it take that
				// attribute's definition. The `as` cast leaves AttributeBasedOn null when the
				// object found is not an Attribute.
				keyVariable.AttributeBasedOn = Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
				yield return (new FormVariable(keyVariable, "GridKey"));
			}
			if ((Visible) && (NeedsIsVisibleVariable()))
			{
				Variable isVisibleVariable = new Variable(varPart);
				// The visibility variable is a plain boolean flag, so it is not based on the
				// attribute and carries an empty description.
				isVisibleVariable.Type = eDBType.Boolean;
				isVisibleVariable.Description = string.Empty;
				yield return (new FormVariable(isVisibleVariable, "IsVisibleVariable"));
			}
			if (GenerateRowSelectionVariable)
			{
				Variable selectedKeyvariable = new Variable(varPart);
				selectedKeyvariable.AttributeBasedOn = Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
				yield return (new FormVariable(selectedKeyvariable, "RowSelectionVariable"));
			}
			// The last two variables depend on the grid, so a node with no BaseGridNode ancestor
			// yields at most the first three.
			BaseGridNode gridNode = GetParent<BaseGridNode>();
			if (gridNode != null)
			{
				if (gridNode.ContainsGridItemInSummary(this))
				{
					Variable summaryVariable = new Variable(varPart);
					summaryVariable.AttributeBasedOn = Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
					yield return (new FormVariable(summaryVariable, "SelectionSummaryVariable"));
				}
				// The effective setting is used rather than a raw property, and any value other
				// than NONE triggers an aggregation variable.
				if (GetEffectiveIncludeAggregation() != IncludeAggregation_Enum.NONE)
				{
					Jalnora.Genexus.Common.Objects.Attribute attribute = Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
					Variable aggregationvariable = new Variable(varPart);
					// The aggregation variable is numeric and copies the attribute's decimals and
					// sign. For example, a signed attribute with 2 decimals gives a signed numeric
					// variable with 2 decimals.
					aggregationvariable.Type = eDBType.NUMERIC;
					aggregationvariable.Decimals = attribute.Decimals;
					aggregationvariable.Signed = attribute.Signed;

					// Formatting is taken from the attribute's domain when it has one, and
					// otherwise from the attribute itself.
					IPropertyBag prefixOrLeftFill;
					if (attribute.DomainBasedOn != null)
						prefixOrLeftFill = attribute.DomainBasedOn;
					else
						prefixOrLeftFill = attribute;

					ATT.SetThousandSeparator(aggregationvariable, ATT.GetThousandSeparator(prefixOrLeftFill));
					ATT.SetLeftFill(aggregationvariable, ATT.GetLeftFill(prefixOrLeftFill));
					// The prefix is copied only when the source has a non-empty one; otherwise the
					// variable keeps its own prefix setting.
					if (!string.IsNullOrEmpty(ATT.GetPrefix(prefixOrLeftFill)))
						ATT.SetPrefix(aggregationvariable, ATT.GetPrefix(prefixOrLeftFill));
					// The length comes from the knowledge base property MAX_NUMERIC_LEN, not from
					// the attribute's own length.
					aggregationvariable.Length = this.Model.KB.Properties.GetPropertyValue<int>("MAX_NUMERIC_LEN");

					yield return (new FormVariable(aggregationvariable, "AggregationVariable"));
				}
			}
		}
		#endregion
	}
}
