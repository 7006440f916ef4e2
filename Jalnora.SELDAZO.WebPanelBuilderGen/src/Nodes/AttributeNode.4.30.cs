/*
 * Declares an attribute column node for a web panel designer, with its icons, its named controls
 * and its variables fixed by the class attributes below. Each control and variable name pattern
 * contains {InternalName}, which ties the generated names to the node's internal name. Inside a
 * grid, the node offers commands to add an order, a filter or a column filter, but only for each
 * one that does not already exist. It also yields the form variables it needs: grid key,
 * visibility flag, row selection, selection summary and aggregation, each under the role name
 * declared in a VariableDef.
 */
#region Using directives
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using System.Collections.Generic;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Report;
#endregion

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The ImageProperties string names the NoSkip, Visible and Required properties, which matches
    // the two extra icons declared just below for the no-skip and invisible states.
    [NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(LanviRa.Resources.Icons), InternalNameReadonly = true, InternalNameVisible = true
        , CaptionProperties = "Attribute", ImageProperties = "NoSkip: Visible:Required")]
    [IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(LanviRa.Resources.Icons))]
    [IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
    [ControlDef("Label", ControlType_Enum.FormControl, ControlVisibilityType_Enum.Visible, "TextBlock_var_{InternalName}", true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.FormControl, ControlVisibilityType_Enum.Visible, "TextBlock_var_Required_{InternalName}", true)]
    [ControlDef("RightText", ControlType_Enum.FormControl, ControlVisibilityType_Enum.Visible, "{InternalName}_var_RightText", true)]
    [ControlDef("LeftText", ControlType_Enum.FormControl, ControlVisibilityType_Enum.Visible, "{InternalName}_var_LeftText", true)]
    [ControlDef("GridSettingsContainer", ControlType_Enum.FormControl, ControlVisibilityType_Enum.Visible, "{InternalName}_GridSettingsContainer", true)]
    [ControlDef("ContextHelpImage", ControlType_Enum.FormControl, ControlVisibilityType_Enum.Visible, "{InternalName}_att_ContextHelpImage", true)]
    [ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.FormControl, ControlVisibilityType_Enum.Visible, "RunTimeSelection_TextBlock_{InternalName}", true)]
    [ControlDef("TableContainer", ControlType_Enum.FormControl, ControlVisibilityType_Enum.Visible, "Table_Container_{InternalName}", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.FormControl, ControlVisibilityType_Enum.Visible, "{InternalName}_ColumnsFilterSection", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Visible, "S_{InternalName}", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Visible, "SelectionSummary_{InternalName}", true)]
    [VariableDef("AggregationVariable", VariableVisibilityType_Enum.Visible, "Aggregation_{InternalName}", true)]
    [VariableDef("GridKey", VariableVisibilityType_Enum.Visible, "GridKey_{InternalName}", true)]
    [VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.Visible, "IsVisible_{InternalName}", true)]
    public partial class AttributeNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode,
        IGridItem, IGetAvailableConditionalColumnClasses, IGetCommands, IDataItem, ICustomizableColumn
    {

        // This is an iterator, so the checks run only when the caller enumerates it. Outside any
        // BaseGridNode ancestor it yields nothing, and each command is offered only while its
        // order, filter or column filter is still missing.
        IEnumerable<IBaseDesignerNodeCommand> IGetCommands.GetCommands()
        {
            if (!this.IsInsideParentType<BaseGridNode>())
            {
                yield break;
            }

            if (!ShouldGenerateOrderOnColumnTitle())
            {
                yield return new AddOrderFromAttributeCommand();
            }

            if (!DetailedSectionFilterExistsForAttribute())
            {
                yield return new AddFilterFromAttributeCommand();
            }

            if (!ColumnFilterExistsForAttribute())
            {
                yield return new AddColumnFilterFromAttributeCommand();
            }
        }

        #region IVariablesGenerator Members

        // Each variable is built from the same varParts and yielded under a role name that matches
        // one of the VariableDef entries on the class. The order is fixed: key, visibility, row
        // selection, summary, then aggregation.
        public IEnumerable<FormVariable> GetVariables(string varParts)
        {
            // The key variable takes the attribute's own type through AttributeBasedOn and is
            // created only when the node is both a selected key and needs to show the grid key.
            if (SelectedKey && NeedShowGridKey)
            {
                var keyVariable = new Variable(varParts)
                {
                    AttributeBasedOn = Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute
                };
                yield return new FormVariable(keyVariable, "GridKey");
            }

            if (Visible && NeedsIsVisibleVariable())
            {
                // A plain boolean flag is enough here, so it is not based on the attribute.
                var isVisibleVariable = new Variable(varParts)
                {
                    Type = eDBType.BOOLEAN
                };
                yield return new FormVariable(isVisibleVariable, "IsVisibleVariable");
            }

            if (GenerateRowSelectionVariable)
            {
                var rowSelectionVariable = new Variable(varParts)
                {
                    AttributeBasedOn = Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute
                };
                yield return new FormVariable(rowSelectionVariable, "RowSelectionVariable");
            }

            // This check comes after the first three variables, so those can be yielded outside a
            // grid, while the summary and aggregation variables need a grid parent.
            BaseGridNode gridNode = this.GetParent<BaseGridNode>();
            if (gridNode == null)
            {
                yield break;
            }

            if (gridNode.ContainsGridItemInSummary(this))
            {
                var selectionSummaryVariable = new Variable(varParts)
                {
                    AttributeBasedOn = Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute
                };
                yield return new FormVariable(selectionSummaryVariable, "SelectionSummaryVariable");
            }

            // When no aggregation is in effect, the iterator stops here and no numeric total
            // variable is produced.
            if (GetEffectiveIncludeAggregation() == IncludeAggregation_Enum.None)
            {
                yield break;
            }

            Jalnora.Genexus.Common.Objects.Attribute att = Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
            var aggregateVariable = new Variable(varParts);
            // The total is always numeric and copies the attribute's decimals and sign, so a sum
            // of values with 2 decimals is shown with 2 decimals.
            aggregateVariable.Type = eDBType.NUMERIC;
            aggregateVariable.Decimals = att.Decimals;
            aggregateVariable.Signed = att.Signed;

            // A domain-based attribute takes its thousand separator setting from the domain;
            // otherwise the attribute's own setting is used.
            if (att.DomainBasedOn != null)
            {
                Jalnora.Genexus.Common.Properties.ATT.SetThousandSeparator(aggregateVariable, Jalnora.Genexus.Common.Properties.ATT.GetThousandSeparator(att.DomainBasedOn));
            }
            else
            {
                Jalnora.Genexus.Common.Properties.ATT.SetThousandSeparator(aggregateVariable, Jalnora.Genexus.Common.Properties.ATT.GetThousandSeparator(att));
            }

            // The length is not copied from the attribute. A total over many rows can need more
            // digits than one value, for example three rows of 9999 sum to 29997, so the widest
            // numeric length the KB allows is used.
            aggregateVariable.Length = Model.KB.Properties.GetPropertyValue<int>("MAX_NUMERIC_LEN");
            yield return new FormVariable(aggregateVariable, "AggregationVariable");
        }

        #endregion
    }
}
