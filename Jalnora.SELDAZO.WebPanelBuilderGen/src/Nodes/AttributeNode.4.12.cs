/*
 * Builds the extra form variables an attribute node needs, depending on its settings and on
 * whether it sits inside a grid. GetVariablesAux is an iterator, so no checks run until a caller
 * enumerates it. It yields up to five variables, each tagged with a key that matches a VariableDef
 * declared on the class. The three checks that don't depend on a grid come first. The summary and
 * aggregation variables are considered only when a parent BaseGridNode exists.
 */
using System.Collections.Generic;

using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Icons = LanviRa.Resources.Icons;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each ControlDef and VariableDef pairs a key with a name pattern built from the node's
    // InternalName, such as "GridKey_{InternalName}". The VariableDef keys are the same strings
    // that GetVariablesAux passes to FormVariable.
    [NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(Icons), InternalNameVisible = true, InternalNameReadonly = true,
            CaptionProperties = "Attribute", ImageProperties = "ElementRelativePosition: Visible:Required")]
    [ControlDef("RightText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Internal, "{InternalName}_var_RightText", true)]
    [ControlDef("ContextHelpImage", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Internal, "{InternalName}_att_ContextHelpImage", true)]
    [ControlDef("LeftText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Internal, "{InternalName}_var_LeftText", true)]
    [ControlDef("Label", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Internal, "TextBlock_var_{InternalName}", true)]
    [ControlDef("TableContainer", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Internal, "Table_Container_{InternalName}", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Internal, "{InternalName}_ColumnsFilterSection", true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Internal,
        "TextBlock_var_Required_{InternalName}", true)]
    [ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Internal,
        "RunTimeSelection_TextBlock_{InternalName}", true)]
    [ControlDef("GridSettingsContainer", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Internal, "{InternalName}_GridSettingsContainer", true)]
    [VariableDef("AggregationVariable", VariableVisibilityType_Enum.Internal, "Aggregation_{InternalName}", true)]
    //control that shows the summary of the selected rows
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Internal, "SelectionSummary_{InternalName}", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Internal, "S_{InternalName}", true)]
    //control tha represents the property 'IsVisible'
    [VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.Internal, "IsVisible_{InternalName}", true)]
    [VariableDef("GridKey", VariableVisibilityType_Enum.Internal, "GridKey_{InternalName}", true)]
    [IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(Icons))]
    [IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]

    public partial class AttributeNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator,
        IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGetAvailableConditionalColumnClasses, IGetCommands,
        IGridItem, IDataItem, ICustomizableColumn, IStandardGridDataColumn, IStandardGridColumn
    {
        #region IgenerateVars Members

        // Each check is independent, so any mix of the five variables can come back, from none at
        // all up to all five. They come back in a fixed order: GridKey, IsVisibleVariable,
        // RowSelectionVariable, SelectionSummaryVariable, AggregationVariable.
        public IEnumerable<FormVariable> GetVariablesAux(VariablesPart varPart)
        {
            AttributeNode node = this;

            // The key variable needs both flags: the node must be a selected key and must also
            // need the grid key shown.
            if (node.SelectedKey && node.NeedShowGridKey)
            {
                Variable varKey = new Variable(varPart);
                // The variable copies its definition from the node's knowledge-base attribute. The
                // as cast gives null when the resolved object is not an Attribute.
                varKey.AttributeBasedOn = node.Attribute.GetKBObject(node.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                yield return new FormVariable(varKey, "GridKey");
            }

            // A hidden node gets no visibility variable, even if NeedsIsVisibleVariable would
            // return true.
            if (node.Visible && node.NeedsIsVisibleVariable())
            {
                Variable isVisibleVariable = new Variable(varPart);
                // The visibility flag is a plain boolean with an empty description, so it is not
                // tied to any attribute.
                isVisibleVariable.Type = eDBType.BOOLEAN;
                isVisibleVariable.Description = string.Empty;
                yield return new FormVariable(isVisibleVariable, "IsVisibleVariable");
            }

            if (node.GenerateRowSelectionVariable)
            {
                Variable rowSelectionVariable = new Variable(varPart);
                // Like the grid key, the row-selection variable is based on the node's own
                // attribute.
                rowSelectionVariable.AttributeBasedOn = node.Attribute.GetKBObject(node.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                yield return new FormVariable(rowSelectionVariable, "RowSelectionVariable");
            }

            // Without an enclosing grid there is nothing to summarise or aggregate, so enumeration
            // ends here, after any of the first three variables.
            BaseGridNode parentGridNode = node.GetParent<BaseGridNode>();
            if (parentGridNode == null)
            {
                yield break;
            }

            // The summary variable is produced only when the parent grid lists this node among its
            // summary items.
            if (parentGridNode.ContainsGridItemInSummary(node))
            {
                Variable varSelectionSummary = new Variable(varPart);
                varSelectionSummary.AttributeBasedOn = node.Attribute.GetKBObject(node.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                yield return new FormVariable(varSelectionSummary, "SelectionSummaryVariable");
            }

            // Any aggregation setting other than No gives a numeric total variable, and that
            // setting is read through GetEffectiveIncludeAggregation rather than a raw property.
            if (node.GetEffectiveIncludeAggregation() != IncludeAggregation_Enum.No)
            {
                var attribute = node.Attribute.GetKBObject(node.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                Variable varAggregation = new Variable(varPart);
                varAggregation.Type = eDBType.NUMERIC;
                // Decimals and sign come from the attribute itself, so a total of a signed
                // attribute with two decimals is also signed with two decimals.
                varAggregation.Decimals = attribute.Decimals;
                varAggregation.Signed = attribute.Signed;

                // Display format is read from the attribute's domain when it has one, and from the
                // attribute otherwise.
                IPropertyBag formatSource = attribute.DomainBasedOn != null ? (IPropertyBag)attribute.DomainBasedOn : attribute;

                ATT.SetThousandSeparator(varAggregation, ATT.GetThousandSeparator(formatSource));

                var leftFillValue = ATT.GetLeftFill(formatSource);
                ATT.SetLeftFill(varAggregation, leftFillValue);

                var prefixPropertyV = ATT.GetPrefix(formatSource);

                // A prefix is copied only when it is non-empty; otherwise the variable keeps
                // whatever prefix it already had.
                if (!string.IsNullOrEmpty(prefixPropertyV))
                {
                    ATT.SetPrefix(varAggregation, prefixPropertyV);
                }

                // The length comes from the knowledge base's MAX_NUMERIC_LEN property, not from
                // the attribute, so the total's width does not follow the attribute's length.
                varAggregation.Length = node.Model.KB.Properties.GetPropertyValue<int>("MAX_NUMERIC_LEN");

                yield return new FormVariable(varAggregation, "AggregationVariable");
            }
        }
        #endregion
    }
}
