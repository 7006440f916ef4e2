/*
 * Declares the designer node for an attribute and the variables that node adds to a panel's
 * variables part. Attributes on the class name the hidden controls and variables the node may own,
 * each with a name template built from its internal name. The single method shown returns a lazily
 * built sequence of form variables. Which variables it yields depends on the node's key,
 * visibility, selection and aggregation settings and on whether it sits under a grid node.
 */
using System;
using System.Collections.Generic;

using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.UI.Framework.Properties;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Collections;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Framework.Selection;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Properties;
using Jalnora.Core.UI.Services;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Layout;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.Appearance;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Genexus.Common.Parts.Web;
using Jalnora.Genexus.Common.Parts.WebComponents;
using Jalnora.Genexus.Common.Parts.WebPanel;
using Jalnora.Genexus.Common.Properties;
using Jalnora.Genexus.Common.Services;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.IntelliSense;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.KBModel;
using Jalnora.SELDAZO.ObjectDesigner.Service;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Packages.Editors.UI.Dialogs;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.IntelliSense;
using Jalnora.SELDAZO.WebPanelBuilderGen.Service;
using Jalnora.SELDAZO.WebPanelBuilderGen.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.UIServices.Dialogs;

using LanviRa.Utils;

using GenXap = Jalnora.Genexus.Common;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Every ControlDef here is declared hidden, with type HtmlClientGridControl and a template
	// containing {InternalName}. The VariableDef names below are the exact keys that
	// GetLocalVariables passes to each FormVariable it yields.
	[ControlDef("Label", ControlType_Enum.HtmlClientGridControl, ControlVisibilityType_Enum.Hidden, "TextBlock_var_{InternalName}", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.HtmlClientGridControl, ControlVisibilityType_Enum.Hidden, "{InternalName}_GridSettingsContainer", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.HtmlClientGridControl, ControlVisibilityType_Enum.Hidden, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.HtmlClientGridControl, ControlVisibilityType_Enum.Hidden, "{InternalName}_att_ContextHelpImage", true)]
	[ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.HtmlClientGridControl, ControlVisibilityType_Enum.Hidden, "RunTimeSelection_TextBlock_{InternalName}", true)]
	[ControlDef("RightText", ControlType_Enum.HtmlClientGridControl, ControlVisibilityType_Enum.Hidden, "{InternalName}_var_RightText", true)]
	[ControlDef("LeftText", ControlType_Enum.HtmlClientGridControl, ControlVisibilityType_Enum.Hidden, "{InternalName}_var_LeftText", true)]
	[ControlDef("TableContainer", ControlType_Enum.HtmlClientGridControl, ControlVisibilityType_Enum.Hidden, "Table_Container_{InternalName}", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.HtmlClientGridControl, ControlVisibilityType_Enum.Hidden, "TextBlock_var_Required_{InternalName}", true)]
	[VariableDef("AggregationVariable", VariableVisibilityType_Enum.Hidden, "Aggregation_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Hidden, "S_{InternalName}", true)]
	[VariableDef("GridKey", VariableVisibilityType_Enum.Hidden, "GridKey_{InternalName}", true)]
	[VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.Hidden, "IsVisible_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Hidden, "SelectionSummary_{InternalName}", true)]
	[NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute",
		typeof(LanviRa.Resources.Icons),
		InternalNameVisible = true,
		InternalNameReadonly = true,
		CaptionProperties = "Attribute",
		ImageProperties = "ElementRelativePosition: Visible:Required")]
	[IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(LanviRa.Resources.Icons))]
	[IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
	public partial class AttributeNode : BaseDesignerNode,  IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses, IGetCommands, IDataItem, CommonGenerationHelpers.ICustomizableColumn, IStandardGridDataColumn, IStandardGridColumn
	{
		
		// This is an iterator, so no condition is checked until the caller enumerates it, and the
		// results reflect the node's state at that moment. Each block is independent, so a node
		// can yield anywhere from zero to five variables, always in this order: grid key,
		// visibility, row selection, selection summary, aggregation.
		IEnumerable<FormVariable> IVariablesGenerator.GetLocalVariables(VariablesPart varPart)
		{
			AttributeNode currentNode = this;

			// The grid key variable is only produced when the node is a selected key and also
			// needs the grid key shown; either flag alone yields nothing.
			if (currentNode.SelectedKey && currentNode.NeedShowGridKey)
			{
				Variable var = new Variable(varPart);
				// The cast uses as, so if the KB object is not an Attribute the variable gets a
				// null AttributeBasedOn rather than an exception.
				var.AttributeBasedOn = currentNode.Attribute.GetKBObject(currentNode.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
				yield return new FormVariable(var, "GridKey");
			}

			// The visibility variable is a plain boolean with an empty description, not based on
			// the attribute, and is only added for visible nodes.
			if (currentNode.Visible && currentNode.NeedsIsVisibleVariable())
			{
				Variable varIsVisible = new Variable(varPart);
				varIsVisible.Type = eDBType.BOOLEAN;
				varIsVisible.Description = string.Empty;
				yield return new FormVariable(varIsVisible, "IsVisibleVariable");
			}

			if (currentNode.GenerateRowSelectionVariable)
			{
				Variable varSel = new Variable(varPart);
				varSel.AttributeBasedOn = currentNode.Attribute.GetKBObject(currentNode.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
				yield return new FormVariable(varSel, "RowSelectionVariable");
			}

			// When no BaseGridNode is found, both the selection summary and the aggregation
			// variables are skipped entirely.
			BaseGridNode parent = currentNode.GetParent<BaseGridNode>();
			if (parent != null)
			{
				// The parent grid decides whether this node takes part in its selection summary;
				// only then is a summary variable based on the attribute yielded.
				if (parent.ContainsGridItemInSummary(currentNode))
				{
					Variable varSelSummary = new Variable(varPart);
					varSelSummary.AttributeBasedOn = currentNode.Attribute.GetKBObject(currentNode.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
					yield return new FormVariable(varSelSummary, "SelectionSummaryVariable");
				}

				if (currentNode.GetEffectiveIncludeAggregation() != IncludeAggregation_Enum.None)
				{
					// This block reads att's members directly, so it relies on the KB object being
					// an Attribute here.
					Jalnora.Genexus.Common.Objects.Attribute att = currentNode.Attribute.GetKBObject(currentNode.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
					Variable varAgreg = new Variable(varPart);
					// The aggregation variable copies decimals and sign from the attribute. For
					// example, an attribute with two decimals and signed set gives a numeric
					// variable with two decimals, signed, whatever the attribute's own length.
					varAgreg.Type = eDBType.NUMERIC;
					varAgreg.Decimals = att.Decimals;
					varAgreg.Signed = att.Signed;
					// Format settings are read from the attribute's domain when it has one,
					// otherwise from the attribute itself, so domain formatting wins.
					IPropertyBag formatSource = att.DomainBasedOn != null ? (IPropertyBag)att.DomainBasedOn : att;
					Jalnora.Genexus.Common.Properties.ATT.SetThousandSeparator(varAgreg, Jalnora.Genexus.Common.Properties.ATT.GetThousandSeparator(formatSource));
					Jalnora.Genexus.Common.Properties.ATT.SetLeftFill(varAgreg, Jalnora.Genexus.Common.Properties.ATT.GetLeftFill(formatSource));
					// The prefix is only copied when non-empty, leaving the new variable's prefix
					// untouched otherwise.
					if (!string.IsNullOrEmpty(Jalnora.Genexus.Common.Properties.ATT.GetPrefix(formatSource)))
					{
						Jalnora.Genexus.Common.Properties.ATT.SetPrefix(varAgreg, Jalnora.Genexus.Common.Properties.ATT.GetPrefix(formatSource));
					}
					// The length comes from the KB's MAX_NUMERIC_LEN property instead of the
					// attribute, so every aggregation variable in the KB gets the same length.
					varAgreg.Length = currentNode.Model.KB.Properties.GetPropertyValue<int>("MAX_NUMERIC_LEN");
					yield return new FormVariable(varAgreg, "AggregationVariable");
				}
			}
		}
	}	
}
