/*
 * Declares, through attributes on the class, the named controls, variables and icons that an
 * attribute node on a web panel form can own, each named from a pattern built on {InternalName}.
 * GetVariables lazily yields the variables this node needs, each paired with the key of a
 * VariableDef declared here, so callers can match the produced Variable to its naming template.
 * Conditions are checked in a fixed order: grid key, visibility flag, row selection, then the
 * grid-only summary and aggregation variables. Being an iterator, it builds nothing until
 * enumerated, and each enumeration creates new Variable objects against the given varPart.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    #region using list
    using System.Collections.Generic;

    using Artech.Common.Properties;
    using Artech.Genexus.Common;
    using Artech.Genexus.Common.Parts;
    using Artech.Genexus.Common.Properties;
    using Jalnora.SELDAZO.Common;
    using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
    using Jalnora.SELDAZO.Common.Report;
    using Jalnora.SELDAZO.ObjectDesigner.Commands;
    using Jalnora.SELDAZO.ObjectDesigner.Generator;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using LanviRa.Resources;
    #endregion

    // Definitions are keyed by their first argument; the second argument of every FormVariable
    // yielded by GetVariables is one of the VariableDef keys, so "GridKey" pairs with the template
    // "GridKey_{InternalName}".
    [ControlDef("Label", ControlType_Enum.Unknown, ControlVisibilityType_Enum.VisibleOnRunTime, "TextBlock_var_{InternalName}", true)]
    [ControlDef("GridSettingsContainer", ControlType_Enum.Unknown, ControlVisibilityType_Enum.VisibleOnRunTime, "{InternalName}_GridSettingsContainer", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.Unknown, ControlVisibilityType_Enum.VisibleOnRunTime, "{InternalName}_ColumnsFilterSection", true)]
    [ControlDef("ContextHelpImage", ControlType_Enum.Unknown, ControlVisibilityType_Enum.VisibleOnRunTime, "{InternalName}_att_ContextHelpImage", true)]
    [ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.Unknown, ControlVisibilityType_Enum.VisibleOnRunTime, "RunTimeSelection_TextBlock_{InternalName}", true)]
    [ControlDef("RightText", ControlType_Enum.Unknown, ControlVisibilityType_Enum.VisibleOnRunTime, "{InternalName}_var_RightText", true)]
    [ControlDef("LeftText", ControlType_Enum.Unknown, ControlVisibilityType_Enum.VisibleOnRunTime, "{InternalName}_var_LeftText", true)]
    [ControlDef("TableContainer", ControlType_Enum.Unknown, ControlVisibilityType_Enum.VisibleOnRunTime, "Table_Container_{InternalName}", true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.Unknown, ControlVisibilityType_Enum.VisibleOnRunTime, "TextBlock_var_Required_{InternalName}", true)]
    [VariableDef("AggregationVariable", VariableVisibilityType_Enum.VisibleOnRunTime, "Aggregation_{InternalName}", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.VisibleOnRunTime, "S_{InternalName}", true)]
    [VariableDef("GridKey", VariableVisibilityType_Enum.VisibleOnRunTime, "GridKey_{InternalName}", true)]
    [VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.VisibleOnRunTime, "IsVisible_{InternalName}", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.VisibleOnRunTime, "SelectionSummary_{InternalName}", true)]
    [IconDef("NoSkipAttribute", @"LanviRa.Resources.Icons, NoSkipAtt", typeof(Icons))]
    [IconDef("InvisibleAttribute", @"LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
    [NodeDefinition("Attribute", false, @"LanviRa.Resources.Icons, Attribute", typeof(Icons), InternalNameVisible = true,
     InternalNameReadonly = true, CaptionProperties = "Attribute", ImageProperties = "ElementRelativePosition: Visible:Required")]
    public partial class AttributeNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGetAvailableConditionalColumnClasses, IGetCommands, IDataItem, ICustomizableColumn
    {        

        #region IVariablesGenerator Members
        /// <summary>
        /// Gets the variables.
        /// </summary>
        /// <returns>The list of variables</returns>
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            // Both flags must hold; a selected key that does not need showing yields no GridKey
            // variable.
            if (SelectedKey && NeedShowGridKey)
            {
                // The variable is typed from the node's attribute, resolved through the form
                // designer part's model.
                yield return new FormVariable(new Variable(varPart) { AttributeBasedOn = this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute }, "GridKey");
            }

            // The boolean IsVisible variable is considered only for visible nodes, and
            // NeedsIsVisibleVariable then decides whether it is actually required.
            if (Visible && NeedsIsVisibleVariable())
            {
                yield return new FormVariable(new Variable(varPart) { Type = eDBType.BOOLEAN, Description = string.Empty }, "IsVisibleVariable");
            }

            // Row selection uses the same attribute-based typing as the grid key, under its own
            // "RowSelectionVariable" key.
            if (GenerateRowSelectionVariable)
            {
                yield return new FormVariable(new Variable(varPart) { AttributeBasedOn = this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute }, "RowSelectionVariable");
            }

            // GetParent yields null when the node is not inside a grid, and then the summary and
            // aggregation variables below are skipped entirely.
            BaseGridNode grid = this.GetParent<BaseGridNode>();
            if (grid != null)
            {
                // The grid decides whether this node takes part in its selection summary; only
                // then is a summary variable typed from the attribute added.
                if (grid.ContainsGridItemInSummary(this))
                {
                    yield return new FormVariable(new Variable(varPart) { AttributeBasedOn = this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute }, "SelectionSummaryVariable");
                }

                // The aggregation variable is produced only inside a grid and only when the
                // effective aggregation setting is anything other than None.
                if (GetEffectiveIncludeAggregation() != IncludeAggregation_Enum.None) //Variable only if summary configuration is not "No".
                {
                    // The attribute is kept in a local here because its decimals, sign and domain
                    // are all read below.
                    Jalnora.Genexus.Common.Objects.Attribute attribute = this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                    Variable aggregationVariable = new Variable(varPart);
                    // The aggregation variable is a NUMERIC holding the total; decimals
                    // and sign are copied so the total keeps the attribute's precision and
                    // can show negative sums.
                    aggregationVariable.Type = eDBType.NUMERIC;
                    aggregationVariable.Decimals = attribute.Decimals;
                    aggregationVariable.Signed = attribute.Signed;

                    // Display format is taken from the domain when the attribute is based on one,
                    // otherwise from the attribute itself; an attribute in a domain therefore gets
                    // the domain's separator, fill and prefix.
                    IPropertyBag formatSource = attribute.DomainBasedOn == null ? (IPropertyBag)attribute : (IPropertyBag)attribute.DomainBasedOn;
                    ATT.SetThousandSeparator(aggregationVariable, ATT.GetThousandSeparator(formatSource));
                    ATT.SetLeftFill(aggregationVariable, ATT.GetLeftFill(formatSource));
                    string prefix = ATT.GetPrefix(formatSource);
                    // The prefix is copied only when non-empty, so an empty source prefix leaves
                    // the variable's own prefix untouched.
                    if (!string.IsNullOrEmpty(prefix))
                    {
                        ATT.SetPrefix(aggregationVariable, prefix);
                    }

                    // Length comes from the KB-wide MAX_NUMERIC_LEN property rather than the
                    // attribute's length, so a total is not limited to the digits of one row;
                    // summing many four-digit values can need more than four digits.
                    aggregationVariable.Length = this.Model.KB.Properties.GetPropertyValue<int>("MAX_NUMERIC_LEN");
                    // Yielded last, so on nodes inside a grid the aggregation variable always
                    // follows any summary variable.
                    yield return new FormVariable(aggregationVariable, "AggregationVariable");
                }
            }
        }
        #endregion
    }
}
