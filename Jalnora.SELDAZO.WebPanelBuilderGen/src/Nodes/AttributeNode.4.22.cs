/*
 * Describes how an attribute node appears in the designer and what it asks the web panel generator
 * to create. The class attributes declare the node's icon, caption, runtime controls and runtime
 * variables by name templates built on the internal name. The command property offers add-order
 * and add-filter commands only while the node sits inside a grid, and hides each one once that
 * order or filter already exists. The variable method returns form variables whose tags match the
 * declared variable definitions, and chooses them from the node's own flags and from its parent
 * grid.
 */
using System;
using System.Collections.Generic;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Collections;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.Common.Collections.Generic;
using Jalnora.SELDAZO.WebPanelBuilderGen.PartGenerators;
using Jalnora.SELDAZO.WebPanelBuilderGen.FormElementGenerators;
using Jalnora.Genexus.Common.Types;
using Jalnora.Genexus.Common.Entities;
using LanviRa.Resources;
using LanviRa.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.Generators.Previews;
using Jalnora.Genexus.Common.Properties;
using Properties = Jalnora.Genexus.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.Generators;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Every control and variable name template contains {InternalName}, so each attribute node
    // gets its own set of names; the five VariableDef names are the tags that GetVariables passes
    // to FormVariable.
    [NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(LanviRa.Resources.Icons),
                      ImageProperties = "NoSkip: Visible:Required",
                      CaptionProperties = "Attribute",
                      InternalNameReadonly = true, InternalNameVisible = true)]

    [ControlDef("Label", ControlType_Enum.TEXTBLOCK, ControlVisibilityType_Enum.Runtime, "TextBlock_var_{InternalName}", true)]
    [ControlDef("TableContainer", ControlType_Enum.TEXTBLOCK, ControlVisibilityType_Enum.Runtime, "Table_Container_{InternalName}", true)]
    [ControlDef("GridSettingsContainer", ControlType_Enum.TEXTBLOCK, ControlVisibilityType_Enum.Runtime, "{InternalName}_GridSettingsContainer", true)]
    [ControlDef("LeftText", ControlType_Enum.TEXTBLOCK, ControlVisibilityType_Enum.Runtime, "{InternalName}_var_LeftText", true)]
    [ControlDef("RightText", ControlType_Enum.TEXTBLOCK, ControlVisibilityType_Enum.Runtime, "{InternalName}_var_RightText", true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.TEXTBLOCK, ControlVisibilityType_Enum.Runtime, "TextBlock_var_Required_{InternalName}", true)]
    [ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.TEXTBLOCK, ControlVisibilityType_Enum.Runtime, "RunTimeSelection_TextBlock_{InternalName}", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.TEXTBLOCK, ControlVisibilityType_Enum.Runtime, "{InternalName}_ColumnsFilterSection", true)]
    [ControlDef("ContextHelpImage", ControlType_Enum.TEXTBLOCK, ControlVisibilityType_Enum.Runtime, "{InternalName}_att_ContextHelpImage", true)]

    [VariableDef("AggregationVariable", VariableVisibilityType_Enum.Runtime, "Aggregation_{InternalName}", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Runtime, "SelectionSummary_{InternalName}", true)]
    [VariableDef("GridKey", VariableVisibilityType_Enum.Runtime, "GridKey_{InternalName}", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Runtime, "S_{InternalName}", true)]
    [VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.Runtime, "IsVisible_{InternalName}", true)]

    [IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(LanviRa.Resources.Icons))]
    [IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]

    public partial class AttributeNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses, IGetCommands, IDataItem, ICustomizableColumn
    {
        // The iterator yields nothing when the node has no BaseGridNode ancestor. Inside a grid it
        // yields between zero and three commands.
        IEnumerable<IBaseDesignerNodeCommand> IGetCommands.Commands
        {
            get
            {
                if (this.IsInsideParentType<BaseGridNode>())
                {
                    // Adding an order is offered only while the column title does not already
                    // generate one, so the same order cannot be added twice.
                    if (!this.ShouldGenerateOrderOnColumnTitle())
                    {
                        yield return new AddOrderFromAttributeCommand();
                    }

                    if (!this.DetailedSectionFilterExistsForAttribute())
                    {
                        yield return new AddFilterFromAttributeCommand();
                    }

                    // The detailed-section filter and the column filter are checked separately, so
                    // one can still be offered after the other has been added.
                    if (!this.ColumnFilterExistsForAttribute())
                    {
                        yield return new AddColumnFilterFromAttributeCommand();
                    }
                }

                yield break;
            }
        }
        // Variables are built lazily, so none is created until the result is enumerated. One call
        // yields between zero and five variables, in a fixed order: grid key, visibility flag, row
        // selection, selection summary, aggregation.
        IEnumerable<FormVariable> IVariablesGenerator.GetVariables(VariablesPart varParts)
        {
            AttributeNode node = this;
            Variable gridKeyVariable, summaryVariable, isVisibleVariable, rowSelectionVariable;

            // The grid key variable needs both SelectedKey and NeedShowGridKey; either one alone
            // yields nothing.
            if (node.SelectedKey)
            {
                if (node.NeedShowGridKey)
                {
                    gridKeyVariable = new Variable(varParts);
                    // The attribute reference is resolved against the designer model. The as cast
                    // leaves AttributeBasedOn null when the resolved object is not an Attribute.
                    gridKeyVariable.AttributeBasedOn = node.Attribute.GetKBObject(node.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                    yield return new FormVariable(gridKeyVariable, "GridKey");
                }
            }
            if (node.Visible)
            {
                if (node.NeedsIsVisibleVariable())
                {
                    isVisibleVariable = new Variable(varParts);
                    // The visibility flag is a plain boolean and is not based on the attribute,
                    // unlike the other variables here.
                    isVisibleVariable.Type = eDBType.BOOLEAN;

                    yield return new FormVariable(isVisibleVariable, "IsVisibleVariable");
                }
            }
            if (node.GenerateRowSelectionVariable)
            {
                rowSelectionVariable = new Variable(varParts);
                rowSelectionVariable.AttributeBasedOn = node.Attribute.GetKBObject(node.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                yield return new FormVariable(rowSelectionVariable, "RowSelectionVariable");
            }

            // Without a parent grid the method stops here. Any grid key, visibility or row
            // selection variable has already been yielded by then, but no summary or aggregation
            // variable is created.
            BaseGridNode gridNode = node.GetParent<BaseGridNode>();
            if (gridNode == null)
            {
                yield break;
            }
            if (gridNode.ContainsGridItemInSummary(node))
            {
                summaryVariable = new Variable(varParts);
                summaryVariable.AttributeBasedOn = node.Attribute.GetKBObject(node.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                yield return new FormVariable(summaryVariable, "SelectionSummaryVariable");
            }

            // IncludeAggregation None yields nothing more. Any other value yields exactly one
            // numeric aggregation variable and then ends the sequence.
            switch (node.GetEffectiveIncludeAggregation())
            {
                case IncludeAggregation_Enum.None:
                    yield break;
                default:
                    var attr = node.Attribute.GetKBObject(node.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                    Variable aggregationVariable = new Variable(varParts);

                    aggregationVariable.Type = eDBType.NUMERIC;
                    // Decimals and sign are copied from the attribute, so the aggregate keeps the
                    // attribute's scale. For example, an attribute with 2 decimals that can be
                    // negative gives an aggregate with 2 decimals that can be negative.
                    aggregationVariable.Decimals = attr.Decimals;
                    aggregationVariable.Signed = attr.Signed;
                    // The thousand separator setting comes from the domain when the attribute is
                    // based on one. Otherwise it comes from the attribute itself.
                    if (attr.DomainBasedOn != null)
                    {
                        ATT.SetThousandSeparator(aggregationVariable, ATT.GetThousandSeparator(attr.DomainBasedOn));
                    }
                    else
                    {
                        ATT.SetThousandSeparator(aggregationVariable, ATT.GetThousandSeparator(attr));
                    }
                    // Length is the knowledge base's MAX_NUMERIC_LEN rather than the attribute's
                    // own length. This leaves room for a total over many rows to need more digits
                    // than a single value.
                    aggregationVariable.Length = node.Model.KB.Properties.GetPropertyValue<Int32>("MAX_NUMERIC_LEN");
                    yield return new FormVariable(aggregationVariable, "AggregationVariable");
                    yield break;
            }
        }
    }
}
