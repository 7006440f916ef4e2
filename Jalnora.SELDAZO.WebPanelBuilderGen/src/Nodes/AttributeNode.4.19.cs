/*
 * Supplies the designer behaviour of an attribute node: the commands it offers when it sits inside
 * a grid, and the form variables it asks the generator to create. Both members are lazy iterators,
 * so nothing is checked or built until a caller enumerates them. Each FormVariable is tagged with
 * a key that matches one of the VariableDef names declared on the class. The grid-related
 * variables depend on a BaseGridNode ancestor, which is looked up only after the node-local
 * variables have been yielded.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    using System.Collections.Generic;

    using Artech.Architecture.Common.Objects;
    using Artech.Common.Properties;
    using Artech.Genexus.Common;
    using Artech.Genexus.Common.Objects;
    using Artech.Genexus.Common.Parts;
    using Jalnora.SELDAZO.Common;
    using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
    using Jalnora.SELDAZO.Common.Report;
    using Jalnora.SELDAZO.ObjectDesigner.Commands;
    using Jalnora.SELDAZO.ObjectDesigner.Generator;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;

    using LanviRa.Resources;

    using Attribute = Artech.Genexus.Common.Objects.Attribute;

    // Each ControlDef and VariableDef pairs a logical name with a name pattern containing
    // {InternalName}. GetVariables refers to a VariableDef by its logical name, such as "GridKey".
    [ControlDef("RightText", ControlType_Enum.Text, ControlVisibilityType_Enum.Show, "{InternalName}_var_RightText", true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.Text, ControlVisibilityType_Enum.Show, "TextBlock_var_Required_{InternalName}", true)]
    [ControlDef("GridSettingsContainer", ControlType_Enum.Text, ControlVisibilityType_Enum.Show, "{InternalName}_GridSettingsContainer", true)]
    [ControlDef("ContextHelpImage", ControlType_Enum.Text, ControlVisibilityType_Enum.Show, "{InternalName}_att_ContextHelpImage", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.Text, ControlVisibilityType_Enum.Show, "{InternalName}_ColumnsFilterSection", true)]
    [ControlDef("TableContainer", ControlType_Enum.Text, ControlVisibilityType_Enum.Show, "Table_Container_{InternalName}", true)]
    [ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.Text, ControlVisibilityType_Enum.Show, "RunTimeSelection_TextBlock_{InternalName}", true)]
    [ControlDef("LeftText", ControlType_Enum.Text, ControlVisibilityType_Enum.Show, "{InternalName}_var_LeftText", true)]
    [VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.Show, "IsVisible_{InternalName}", true)]
    [VariableDef("AggregationVariable", VariableVisibilityType_Enum.Show, "Aggregation_{InternalName}", true)]
    [NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(Icons), InternalNameVisible = true, InternalNameReadonly = true, CaptionProperties = "Attribute", ImageProperties = "ElementRelativePosition: Visible:Required")]
    [VariableDef("GridKey", VariableVisibilityType_Enum.Show, "GridKey_{InternalName}", true)]
    [ControlDef("Label", ControlType_Enum.Text, ControlVisibilityType_Enum.Show, "TextBlock_var_{InternalName}", true)]
    [IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(Icons))]
    [IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Show, "SelectionSummary_{InternalName}", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Show, "S_{InternalName}", true)]
    public partial class AttributeNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses, IGetCommands, IDataItem, ICustomizableColumn, IStandardGridDataColumn, IStandardGridColumn
    {
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            // Every command below acts on a grid, so a node outside a BaseGridNode offers none.
            if (!this.IsInsideParentType<BaseGridNode>())
            {
                yield break;
            }

            // Each command is offered only while its target does not exist yet. A grid column that
            // already has title ordering, a detailed filter and a column filter yields nothing.
            if (!this.ShouldGenerateOrderOnColumnTitle())
            {
                yield return new AddOrderFromAttributeCommand();
            }

            if (!this.DetailedSectionFilterExistsForAttribute())
            {
                yield return new AddFilterFromAttributeCommand();
            }

            if (!this.ColumnFilterExistsForAttribute())
            {
                yield return new AddColumnFilterFromAttributeCommand();
            }
        }

        /// <summary>
        /// Return a list with the variables that this node need
        /// </summary>
        /// <param name="varParts"></param>
        /// <returns>IEnumerable FormVariable</returns>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varParts)
        {
            BaseGridNode gridInParent;

            // A key variable needs both flags. SelectedKey alone does not produce it.
            if (this.SelectedKey && this.NeedShowGridKey)
            {
                Variable keyVariable = new Variable(varParts);
                // The variable takes its type from the node's attribute, resolved through the
                // model of the owning KB object. The row-selection and summary variables below are
                // built the same way.
                keyVariable.AttributeBasedOn = this.Attribute.GetObject(this.KBObject.Model) as Attribute;
                yield return new FormVariable(keyVariable, "GridKey");
            }

            if (this.Visible)
            {
                // The IsVisible flag is only considered for visible nodes. A node with Visible
                // false never gets this variable, whatever NeedsIsVisibleVariable returns.
                if (this.NeedsIsVisibleVariable())
                {
                    Variable isVisibleVariable = new Variable(varParts);
                    isVisibleVariable.Type = eDBType.Boolean;
                    isVisibleVariable.Name = string.Empty;
                    yield return new FormVariable(isVisibleVariable, "IsVisibleVariable");
                }
            }

            if (this.GenerateRowSelectionVariable)
            {
                Variable rowSelectionVariable = new Variable(varParts);
                rowSelectionVariable.AttributeBasedOn = this.Attribute.GetObject(this.KBObject.Model) as Attribute;
                yield return new FormVariable(rowSelectionVariable, "RowSelectionVariable");
            }

            // The lookup happens after the node-local variables have been yielded. A node without
            // a grid ancestor still gets the key, visibility and row-selection variables, but
            // stops here.
            gridInParent = this.GetParent<BaseGridNode>();
            if (gridInParent == null)
            {
                yield break;
            }

            // The grid decides whether it keeps a selection summary for this column, so the same
            // attribute node can differ between grids.
            if (gridInParent.HasSelectionSummaryFor(this))
            {
                Variable summaryVariable = new Variable(varParts);
                summaryVariable.AttributeBasedOn = this.Attribute.GetObject(this.KBObject.Model) as Attribute;
                yield return new FormVariable(summaryVariable, "SelectionSummaryVariable");
            }

            // Aggregation uses the effective setting, not the raw property. Only None skips the
            // variable.
            if ((this.GetEffectiveIncludeAggregation() != IncludeAggregation_Enum.None))
            {
                Attribute attToUse = this.Attribute.GetObject(this.KBObject.Model) as Attribute;
                Variable var = new Variable(varParts);
                // The type is always NUMERIC, even if the attribute is not, with decimals and sign
                // copied from the attribute. For example, a column with 2 decimals and no sign
                // gets a 2-decimal unsigned aggregate.
                var.Type = eDBType.NUMERIC;
                var.Decimals = attToUse.Decimals;
                var.Signed = attToUse.Signed;
                // The picture follows the domain when the attribute has one, so the aggregate is
                // formatted like the domain rather than the attribute.
                if (attToUse.SuperType == null)
                {
                    var.Picture = attToUse.Picture;
                }
                else
                {
                    var.Picture = attToUse.SuperType.Picture;
                }
                // The length is set to the model's MAX_NUMERIC_LEN rather than the attribute's
                // length, leaving room for totals that exceed any single value.
                var.Length = this.KBObject.Model.GetPropertiesObject().GetPropertyValue<int>("MAX_NUMERIC_LEN");
                yield return new FormVariable(var, "AggregationVariable");
            }
        }

    }
}
