/*
 * Represents an attribute placed in a web form designer, declaring through its class attributes
 * the controls, variables and icons tied to it by name patterns built from the node's
 * InternalName. GetVariables builds the form variables the node needs, driven by the node's own
 * flags and, for summary and aggregation values, by whether a BaseGridNode is found through
 * GetParent. GetAddCommands offers order, detailed filter and column filter commands only while
 * the node sits inside a grid, and each one only while its counterpart does not already exist.
 */
using Artech.Architecture.Common.Categories;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Caches;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.WebPanel;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Obsolete.WebForm.WebPanel.Generator.Nodes;
using Jalnora.SELDAZO.Obsolete.WebForm.WebPanel.ModelItems;
using Jalnora.SELDAZO.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Settings;
using LanviRa.Common.ReflectionUtils;
using LanviRa.Resources;
using LanviRa.Utils;
using System;
using System.Drawing.Design;
using System.Collections.Generic;
using FormList = Jalnora.SELDAZO.WebPanelBuilderGen.Composite.WebForm.Lists.FormList;
using GXGridItemType = Artech.Genexus.Common.Objects.WebPanel.GXGridItem.GridItemType;
using GridControls = Jalnora.SELDAZO.Common.CommonGenerationHelpers.GridControls;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyEditors.GridItem;
using Artech.Architecture.UI.Framework.Controls;
using Artech.Common.Framework.Selection;
using Artech.Architecture.UI.Framework.Services;
using Jalnora.SELDAZO.Common.Report;
using System.Xml.Serialization;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Every key passed to FormVariable in GetVariables matches one of the five VariableDef names
	// declared here, so GridKey pairs with the pattern GridKey_{InternalName}; renaming one side
	// without the other breaks that pairing.
	[NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(Icons),
	CaptionProperties = "Attribute",
	ImageProperties = "NoSkip: Visible:Required", InternalNameReadonly = true, InternalNameVisible = true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Html, ControlVisibilityType_Enum.ByCondition, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.Html, ControlVisibilityType_Enum.ByCondition, "{InternalName}_GridSettingsContainer", true)]
	[ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.Html, ControlVisibilityType_Enum.ByCondition, "RunTimeSelection_TextBlock_{InternalName}", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.Html, ControlVisibilityType_Enum.ByCondition, "{InternalName}_att_ContextHelpImage", true)]
	[ControlDef("Label", ControlType_Enum.Html, ControlVisibilityType_Enum.ByCondition, "TextBlock_var_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType_Enum.Html, ControlVisibilityType_Enum.ByCondition, "Table_Container_{InternalName}", true)]
	[ControlDef("RightText", ControlType_Enum.Html, ControlVisibilityType_Enum.ByCondition, "{InternalName}_var_RightText", true)]
	[ControlDef("LeftText", ControlType_Enum.Html, ControlVisibilityType_Enum.ByCondition, "{InternalName}_var_LeftText", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Html, ControlVisibilityType_Enum.ByCondition, "TextBlock_var_Required_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.ByCondition, "S_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.ByCondition, "SelectionSummary_{InternalName}", true)]
	[VariableDef("AggregationVariable", VariableVisibilityType_Enum.ByCondition, "Aggregation_{InternalName}", true)]
	[VariableDef("GridKey", VariableVisibilityType_Enum.ByCondition, "GridKey_{InternalName}", true)]
	[VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.ByCondition, "IsVisible_{InternalName}", true)]
	[IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
	[IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(Icons))]
	public partial class AttributeNode : BaseDesignerNode, INoSkip, IWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGetAvailableConditionalColumnClasses, IGetCommands, IDataItem, ICustomizableColumn
	{
		#region Attributes

		// Runs as an iterator, so nothing is built until the caller enumerates it. The five checks
		// are independent and yield in a fixed order: GridKey, IsVisibleVariable,
		// RowSelectionVariable, SelectionSummaryVariable, AggregationVariable. For example, with
		// SelectedKey and NeedShowGridKey both true, Visible false, GenerateRowSelectionVariable
		// false and no grid found, exactly one variable is yielded.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varParts)
		{
			// Both flags must hold; the grid key variable takes its type from the node's attribute
			// through AttributeBasedOn.
			if (SelectedKey && NeedShowGridKey)
			{
				//GridKey variable
				Variable gridKeyVariable = new Variable(varParts)
				{
					AttributeBasedOn = Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute
				};

				yield return new FormVariable(gridKeyVariable, "GridKey");
			}

			// The visibility variable is a plain boolean with no attribute behind it, and is only
			// produced for a visible node that also reports needing it.
			if (Visible && NeedsIsVisibleVariable())
			{
				//IsVisible Variable
				Variable dataItemIsVisibleVariable = new Variable(varParts)
				{
					Type = eDBType.BOOLEAN
				};

				yield return new FormVariable(dataItemIsVisibleVariable, "IsVisibleVariable");
			}

			if (GenerateRowSelectionVariable)
			{
				//generate RowSelectionVariable
				Variable rowSelectionVariable = new Variable(varParts)
				{
					AttributeBasedOn = Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute
				};
				yield return new FormVariable(rowSelectionVariable, "RowSelectionVariable");
			}

			// Without a grid node the summary and aggregation variables are skipped entirely,
			// whatever the other settings are.
			BaseGridNode baseGridNode = GetParent<BaseGridNode>();
			if (baseGridNode != null)
			{
				// The selection summary variable is only added when the grid lists this node among
				// its summary items.
				if (baseGridNode.ContainsGridItemInSummary(this))
				{
					//SelectionSummary variable
					Variable selectionSummaryVariable = new Variable(varParts)
					{
						AttributeBasedOn = Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute
					};
					yield return new FormVariable(selectionSummaryVariable, "SelectionSummaryVariable");
				}

				//Aggregation summary variable
				if (GetEffectiveIncludeAggregation() != IncludeAggregation_Enum.Empty)
				{
					// The attribute is resolved again here because the aggregation variable copies
					// several of its properties rather than being based on it.
					Jalnora.Genexus.Common.Objects.Attribute attribute = Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
					Variable aggregationSummaryVariable = new Variable(varParts);
					// The aggregate is numeric with the attribute's decimals and sign, but its
					// length comes from the knowledge base's MAX_NUMERIC_LEN property instead of
					// the attribute's own length, so a total is not held to the attribute's digit
					// count.
					aggregationSummaryVariable.Type = eDBType.NUMERIC;
					aggregationSummaryVariable.Decimals = attribute.Decimals;
					aggregationSummaryVariable.Signed = attribute.Signed;
					// When the attribute is based on a domain, the thousand separator setting is
					// read from the domain; otherwise it is read from the attribute itself.
					if (attribute.DomainBasedOn != null)
					{
						Genexus.Common.Properties.ATT.SetThousandSeparator(aggregationSummaryVariable, Genexus.Common.Properties.ATT.GetThousandSeparator(attribute.DomainBasedOn));
					}
					else
					{
						Genexus.Common.Properties.ATT.SetThousandSeparator(aggregationSummaryVariable, Genexus.Common.Properties.ATT.GetThousandSeparator(attribute));
					}
					aggregationSummaryVariable.Length = ((PropertiesObject)Model.KB.Properties).GetPropertyValue<int>("MAX_NUMERIC_LEN");
					yield return new FormVariable(aggregationSummaryVariable, "AggregationVariable");
				}
			}
		}

		#endregion Attributes

		// Yields nothing outside a grid. Inside one, it yields up to three commands, each only
		// when its existing counterpart is missing; for example, if ordering on the column title
		// is already generated and neither filter exists, the filter and column filter commands
		// are yielded.
		public IEnumerable<IBaseDesignerNodeCommand> GetAddCommands()
		{
			if (this.IsInsideParentType<BaseGridNode>())
			{
				if (!ShouldGenerateOrderOnColumnTitle())
				{
					yield return new AddOrderFromAttributeCommand();
				}
				if (!DetailedSectionFilterExistsForAttribute())
				{
					yield return new AddFilterFromAttributeCommand();
				}
				if (!ColumnFilterExistsForAttribute())
					yield return new AddColumnFilterFromAttributeCommand();
			}
		}
	}
}
