/*
 * Lists the extra form variables an attribute node needs, for a designer that builds web panels
 * with grid and form controls. Each variable is returned as a FormVariable whose name string
 * ("GridKey", "IsVisibleVariable", "RowSelectionVariable", "SelectionSummaryVariable",
 * "AggregationVariable") matches one of the VariableDef declarations on the class, where the
 * actual variable name is built from the node's InternalName. Variables copied from the attribute
 * take their type from it. The others get an explicit type, either Boolean or numeric.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    using System.Collections.Generic;
    using Artech.Architecture.Common.Objects;
    using Artech.Common.Properties;
    using Artech.Genexus.Common;
    using Artech.Genexus.Common.Objects;
    using Artech.Genexus.Common.Parts;
    using Artech.Genexus.Common.Properties;
    using LanviRa.Resources;
    using Jalnora.SELDAZO.Common;
    using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
    using Jalnora.SELDAZO.Common.Report;
    using Jalnora.SELDAZO.ObjectDesigner.Commands;
    using Jalnora.SELDAZO.ObjectDesigner.Generator;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;

    // Controls
    [IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(Icons))]
    [IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
    [ControlDef("Label", ControlType_Enum.Folder, ControlVisibilityType_Enum.Always, "TextBlock_var_{InternalName}", true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.Folder, ControlVisibilityType_Enum.Always, "TextBlock_var_Required_{InternalName}", true)]
    [ControlDef("LeftText", ControlType_Enum.Folder, ControlVisibilityType_Enum.Always, "{InternalName}_var_LeftText", true)]
    [ControlDef("RightText", ControlType_Enum.Folder, ControlVisibilityType_Enum.Always, "{InternalName}_var_RightText", true)]
    [ControlDef("ContextHelpImage", ControlType_Enum.Folder, ControlVisibilityType_Enum.Always, "{InternalName}_att_ContextHelpImage", true)]
    [ControlDef("TableContainer", ControlType_Enum.Folder, ControlVisibilityType_Enum.Always, "Table_Container_{InternalName}", true)]
    [ControlDef("GridSettingsContainer", ControlType_Enum.Folder, ControlVisibilityType_Enum.Always, "{InternalName}_GridSettingsContainer", true)]
    [ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.Folder, ControlVisibilityType_Enum.Always, "RunTimeSelection_TextBlock_{InternalName}", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.Folder, ControlVisibilityType_Enum.Always, "{InternalName}_ColumnsFilterSection", true)]

    // Variables
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Always, "S_{InternalName}", true)]
    [VariableDef("GridKey", VariableVisibilityType_Enum.Always, "GridKey_{InternalName}", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Always, "SelectionSummary_{InternalName}", true)]
    [VariableDef("AggregationVariable", VariableVisibilityType_Enum.Always, "Aggregation_{InternalName}", true)]
    [VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.Always, "IsVisible_{InternalName}", true)]

    [NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(Icons), CaptionProperties = "Attribute", ImageProperties = "ElementRelativePosition: Visible:Required",
        InternalNameVisible = true, InternalNameReadonly = true)]
    public partial class AttributeNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses, IGetCommands, IDataItem, ICustomizableColumn, IStandardGridDataColumn, IStandardGridColumn
    {

        #region IVariablesGenerator Members
        // This is an iterator, so none of the checks below run until the caller enumerates the
        // result. Variables come out in a fixed order: grid key, visibility flag, row selection,
        // selection summary, then aggregation. Each one is a new Variable bound to the given
        // VariablesPart.
        IEnumerable<FormVariable> IVariablesGenerator.Variables(VariablesPart varPart)
        {
            // The attribute is resolved once here. It then serves every variable built from the
            // attribute and supplies the formatting source for the aggregation variable.
            var att = Attribute.GetKBObject(FormDesignerPart.Model) as Attribute;

            // A grid key variable is emitted only when the node is a selected key and
            // NeedShowGridKey also holds. Either flag alone is not enough.
            if (SelectedKey && NeedShowGridKey)
            {
                Variable v = new Variable(varPart);
                v.AttributeBasedOn = att;
                yield return new FormVariable(v, "GridKey");
            }

            // The visibility flag is a plain Boolean with an empty description rather than a copy
            // of the attribute. It is emitted only for visible nodes that report needing it.
            if (Visible && NeedsIsVisibleVariable())
            {
                Variable v = new Variable(varPart);
                v.Type = eDBType.Boolean;
                v.Description = string.Empty;
                yield return new FormVariable(v, "IsVisibleVariable");
            }

            if (GenerateRowSelectionVariable)
            {
                Variable v = new Variable(varPart);
                v.AttributeBasedOn = att;
                yield return new FormVariable(v, "RowSelectionVariable");
            }

            // Summary and aggregation variables depend on the enclosing grid. Outside a grid,
            // enumeration ends here, after at most three variables.
            BaseGridNode grid = this.GetParent<BaseGridNode>();
            if (grid == null)
            {
                yield break;
            }

            // The grid decides whether this item takes part in its selection summary. The summary
            // variable then takes the attribute's definition.
            if (grid.ContainsGridItemInSummary(this))
            {
                Variable v = new Variable(varPart);
                v.AttributeBasedOn = att;
                yield return new FormVariable(v, "SelectionSummaryVariable");
            }

            // Any aggregation setting other than Disabled yields a numeric variable. It is sized
            // for totals instead of copying the attribute's own length.
            if (GetEffectiveIncludeAggregation() != IncludeAggregation_Enum.Disabled)
            {
                // Formatting is read from the attribute's domain when it has one, and from the
                // attribute itself otherwise. For example, an attribute based on a domain takes
                // the domain's thousand separator, left fill and prefix.
                IPropertyBag p1 = att.DomainBasedOn as IPropertyBag;
                if (att.DomainBasedOn == null)
                {
                    p1 = att;
                }

                Variable v = new Variable(varPart);
                v.Type = eDBType.NUMERIC;
                // The length is the knowledge base's MAX_NUMERIC_LEN value, so sums of many rows
                // fit. The decimals still follow the attribute.
                v.Length = ((PropertiesObject)Model.KB.Properties).GetPropertyValue<int>("MAX_NUMERIC_LEN");
                v.Decimals = att.Decimals;
                v.Signed = att.Signed; //for Signed attributes we should let the variable also to be signed, otherwise server data error will appear at runtime.
                ATT.SetThousandSeparator(v, ATT.GetThousandSeparator(p1));
                ATT.SetLeftFill(v, ATT.GetLeftFill(p1));
                // The prefix is copied only when the source has a non-empty one. Otherwise the
                // variable keeps its own default.
                if (!string.IsNullOrEmpty(ATT.GetPrefix(p1)))
                {
                    ATT.SetPrefix(v, ATT.GetPrefix(p1));
                }
                yield return new FormVariable(v, "AggregationVariable");
            }
        }
        #endregion
    }
}
