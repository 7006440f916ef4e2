/*
 * Yields the extra form variables an attribute node adds to a generated web form, one for each
 * feature that is switched on for it. Each variable is built from the caller's varPart and paired
 * with a role name. The first three checks depend only on the node's own settings. The
 * selection-summary and aggregation variables are only considered when the node has a BaseGridNode
 * ancestor. Because the method is an iterator, none of these checks run until the caller
 * enumerates the result.
 */
using System.Collections.Generic;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The role strings yielded by GetVariables are names declared in the VariableDef entries
    // below, each with a pattern built around {InternalName}.
    [NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(Icons), InternalNameVisible = true, InternalNameReadonly = true, CaptionProperties = "Attribute", ImageProperties="ElementRelativePosition: Visible:Required")]
    [IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt",typeof(Icons))]
    [IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt",typeof(Icons))]
    [ControlDef("RequiredTextBlock", ControlType_Enum.Variable, ControlVisibilityType_Enum.Always, "TextBlock_var_Required_{InternalName}", true)]
    [ControlDef("RightText", ControlType_Enum.Variable, ControlVisibilityType_Enum.Always, "{InternalName}_var_RightText", true)]
    [ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.Variable, ControlVisibilityType_Enum.Always, "RunTimeSelection_TextBlock_{InternalName}", true)]
    [ControlDef("TableContainer", ControlType_Enum.Variable, ControlVisibilityType_Enum.Always, "Table_Container_{InternalName}", true)]
    [VariableDef("GridKey", VariableVisibilityType_Enum.Always, "GridKey_{InternalName}", true)]
    [VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.Always, "IsVisible_{InternalName}", true)]
    [VariableDef("AggregationVariable", VariableVisibilityType_Enum.Always, "Aggregation_{InternalName}", true)]
    [ControlDef("Label", ControlType_Enum.Variable, ControlVisibilityType_Enum.Always, "TextBlock_var_{InternalName}", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Always, "S_{InternalName}", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Always, "SelectionSummary_{InternalName}", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.Variable, ControlVisibilityType_Enum.Always, "{InternalName}_GridSettingsContainer", true)]
    [ControlDef("ContextHelpImage", ControlType_Enum.Variable, ControlVisibilityType_Enum.Always, "{InternalName}_att_ContextHelpImage", true)]
	[ControlDef("LeftText", ControlType_Enum.Variable, ControlVisibilityType_Enum.Always, "{InternalName}_var_LeftText", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Variable, ControlVisibilityType_Enum.Always, "{InternalName}_ColumnsFilterSection", true)]
	public partial class AttributeNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses, IGetCommands, IDataItem, ICustomizableColumn, IStandardGridDataColumn, IStandardGridColumn
    {
        // This is an explicit interface implementation, so it is reachable only through an
        // IWebFormGenerator reference and not as a public member of AttributeNode.
        IEnumerable<FormVariable> Jalnora.SELDAZO.ObjectDesigner.Interop.IWebFormGenerator.GetVariables(string varPart)
        {
            AttributeNode attributeNode = this;

            // Both flags must hold. A selected key whose grid key need not be shown yields no
            // GridKey variable.
            if (attributeNode.SelectedKey && attributeNode.NeedShowGridKey)
            {
                Variable var = new Variable(varPart);
                // The `as` cast leaves AttributeBasedOn null when the resolved KB object is not an
                // Attribute, and the variable is still yielded.
                var.AttributeBasedOn = attributeNode.Attribute.GetKBObject(attributeNode.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                yield return new FormVariable(var, "GridKey");
            }

            // A hidden node gets no IsVisible variable even if NeedsIsVisibleVariable would return
            // true.
            if (attributeNode.Visible && attributeNode.NeedsIsVisibleVariable())
            {
                Variable var = new Variable(varPart);
                // A plain boolean with an empty description, so it is not based on the attribute.
                var.Type = eDBType.Boolean;
                var.Description = string.Empty;
                yield return new FormVariable(var, "IsVisibleVariable");
            }

            if (attributeNode.GenerateRowSelectionVariable)
            {
                var variable = new Variable(varPart);
                variable.AttributeBasedOn = attributeNode.Attribute.GetKBObject(attributeNode.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                yield return new FormVariable(variable, "RowSelectionVariable");
            }

            // This is null when the node is not inside a grid, and then both grid-only variables
            // below are skipped.
            BaseGridNode grid = attributeNode.GetParent<BaseGridNode>();

            if (grid != null)
            {
                // This variable is based on the attribute, so it takes the same type as the column
                // it summarises.
                if (grid.ContainsGridItemInSummary(attributeNode))
                {
                    Variable v2 = new Variable(varPart);
                    v2.AttributeBasedOn = attributeNode.Attribute.GetKBObject(attributeNode.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                    yield return new FormVariable(v2, "SelectionSummaryVariable");
                }

                if (attributeNode.GetEffectiveIncludeAggregation() != IncludeAggregation_Enum.None)
                {
                    // The attribute is resolved once here because its decimals, sign and format
                    // settings are all copied onto the numeric variable.
                    Jalnora.Genexus.Common.Objects.Attribute attribute = attributeNode.Attribute.GetKBObject(attributeNode.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                    Variable var = new Variable(varPart);
                    var.Type = eDBType.NUMERIC;
                    var.Decimals = attribute.Decimals;
                    var.Signed = attribute.Signed;

                    // Display format is taken from the attribute's domain when it has one,
                    // otherwise from the attribute itself.
                    IPropertyBag formatSource = attribute.DomainBasedOn != null ? (IPropertyBag)attribute.DomainBasedOn : attribute;
                    ATT.SetThousandSeparator(var, ATT.GetThousandSeparator(formatSource));
                    ATT.SetLeftFill(var, ATT.GetLeftFill(formatSource));
                    // A prefix is copied only when it is non-empty; otherwise the variable keeps
                    // its own prefix setting.
                    if (!string.IsNullOrEmpty(ATT.GetPrefix(formatSource)))
                    {
                        ATT.SetPrefix(var, ATT.GetPrefix(formatSource));
                    }
                    // Length comes from the KB's maximum numeric length, not the attribute's
                    // length. An aggregate such as a sum can need more digits than any single
                    // value: adding two values of 9999 gives 19998, which is too long for a
                    // 4-digit length.
                    var.Length = attributeNode.Model.KB.Properties.GetPropertyValue<int>("MAX_NUMERIC_LEN");

                    yield return new FormVariable(var, "AggregationVariable");
                }
            }
		}
    }
}
