/*
 * Declares, through its attributes, the controls and variables an attribute node in a grid can
 * generate, each with a name template built on its internal name, and yields the form variables
 * the node needs. GetVariables is an iterator that yields one variable per condition met. It tags
 * each variable with a key such as "GridKey" or "AggregationVariable" that matches one of the
 * VariableDef keys on the class. The summary and aggregation variables are produced only when the
 * node has a BaseGridNode ancestor.
 */
using System.Collections.Generic;

using Jalnora.SELDAZO.Common;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Properties;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Commands;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The last string of each ControlDef and VariableDef is a name template with an {InternalName}
	// placeholder, and the first string is the key that code uses to refer to it.
	[ControlDef("Label", ControlType_Enum.Control, ControlVisibilityType_Enum.Persistent, "TextBlock_var_{InternalName}", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.Control, ControlVisibilityType_Enum.Persistent, "{InternalName}_GridSettingsContainer", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Control, ControlVisibilityType_Enum.Persistent, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.Control, ControlVisibilityType_Enum.Persistent, "{InternalName}_att_ContextHelpImage", true)]
	[ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.Control, ControlVisibilityType_Enum.Persistent, "RunTimeSelection_TextBlock_{InternalName}", true)]
	[ControlDef("RightText", ControlType_Enum.Control, ControlVisibilityType_Enum.Persistent, "{InternalName}_var_RightText", true)]
	[ControlDef("LeftText", ControlType_Enum.Control, ControlVisibilityType_Enum.Persistent, "{InternalName}_var_LeftText", true)]
	[ControlDef("TableContainer", ControlType_Enum.Control, ControlVisibilityType_Enum.Persistent, "Table_Container_{InternalName}", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Control, ControlVisibilityType_Enum.Persistent, "TextBlock_var_Required_{InternalName}", true)]
	[VariableDef("AggregationVariable", VariableVisibilityType_Enum.Persistent, "Aggregation_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Persistent, "S_{InternalName}", true)]
	[VariableDef("GridKey", VariableVisibilityType_Enum.Persistent, "GridKey_{InternalName}", true)]
	[VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.Persistent, "IsVisible_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Persistent, "SelectionSummary_{InternalName}", true)]
    [NodeDefinition(nameof(Attribute), false, "LanviRa.Resources.Icons, Attribute", typeof(Icons),
				InternalNameVisible = true, InternalNameReadonly = true, CaptionProperties = nameof(Attribute), ImageProperties = nameof(ElementRelativePosition) + ": " + nameof(Visible) + ":" + nameof(Required))]
    [IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(Icons))]
	[IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
	public partial class AttributeNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses, IGetCommands, IDataItem, ICustomizableColumn, IStandardGridDataColumn, IStandardGridColumn
	{
		// Because of yield return, no variable is built until the result is enumerated, and each
		// enumeration creates new Variable objects for the given part.
		public IEnumerable<FormVariable> GetVariables(ScriptVariablePart varPart)
		{
			// The grid key variable is needed only for a selected key that the grid must show.
			if (SelectedKey && NeedShowGridKey)
			{
				Variable gridKeyVariable = new Variable(varPart);
                // The "as" cast leaves AttributeBasedOn null when the knowledge base object is not
                // an attribute.
                gridKeyVariable.AttributeBasedOn = Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
				yield return new FormVariable(gridKeyVariable, "GridKey");
			}
			if (Visible && NeedsIsVisibleVariable())
			{
				Variable isVisibleVariable = new Variable(varPart);
				// This variable holds a flag, so it is typed Boolean rather than based on the
				// attribute.
				isVisibleVariable.Type = eDBType.Boolean;
				isVisibleVariable.Description = string.Empty;
				yield return new FormVariable(isVisibleVariable, "IsVisibleVariable");
			}
			// The row selection variable takes its type from the attribute, like the grid key
			// variable.
			if (GenerateRowSelectionVariable)
			{
				Variable rowSelectionVariable = new Variable(varPart);
                rowSelectionVariable.AttributeBasedOn = Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
				yield return new FormVariable(rowSelectionVariable, "RowSelectionVariable");
			}
			// GetParent returns null for a node outside a grid, which skips both the summary
			// variable and the aggregation variable.
			BaseGridNode gridNode = GetParent<BaseGridNode>();
			if (gridNode != null)
			{
				if (gridNode.ContainsGridItemInSummary(this))
				{
					Variable selectionSummaryVariable = new Variable(varPart);
                    selectionSummaryVariable.AttributeBasedOn = Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
					yield return new FormVariable(selectionSummaryVariable, "SelectionSummaryVariable");
				}
				// This uses the effective aggregation setting, so the variable is generated
				// whenever that setting resolves to anything other than None.
				if (GetEffectiveIncludeAggregation() != IncludeAggregation_Enum.None)
				{
                    Jalnora.Genexus.Common.Objects.Attribute att = Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
					Variable aggregationAttVar = new Variable(varPart);
					// The aggregation variable is always numeric, but it copies decimals and sign
					// from the attribute so that totals keep the attribute's scale.
					aggregationAttVar.Type = eDBType.NUMERIC;
					aggregationAttVar.Decimals = att.Decimals;
					aggregationAttVar.Signed = att.Signed;
					IPropertyBag target = att;
					// Display formatting is read from the attribute's domain when it has one, and
					// from the attribute otherwise. Decimals and sign still come from the
					// attribute.
					if (att.DomainBasedOn != null)
					{
						target = att.DomainBasedOn;
					}
					ATT.SetThousandSeparator(aggregationAttVar, ATT.GetThousandSeparator(target));
					ATT.SetLeftFill(aggregationAttVar, ATT.GetLeftFill(target));
					string prefix = ATT.GetPrefix(target);
					// The prefix is copied only when it is non-empty, so an attribute without a
					// prefix leaves the variable's own setting in place.
					if (!string.IsNullOrEmpty(prefix))
					{
						ATT.SetPrefix(aggregationAttVar, prefix);
					}
					// The length comes from the knowledge base's MAX_NUMERIC_LEN property, not
					// from the attribute, so a total gets the widest numeric length the knowledge
					// base allows.
					aggregationAttVar.Length = ((PropertiesObject)Model.KB.Properties).GetPropertyValue<int>("MAX_NUMERIC_LEN");
					yield return new FormVariable(aggregationAttVar, "AggregationVariable");
				}
			}
		}
	}
}
