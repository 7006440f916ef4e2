/*
 * Supplies part of the designer behaviour of an attribute node in a web panel: the commands it
 * offers when it sits in a grid, and the form variables it needs. GetCommands offers an order,
 * filter or column-filter command only when the matching item is not already present for this
 * attribute. GetVariables checks node flags and the parent grid's state, and pairs each variable
 * it creates with a key that matches one of the VariableDef keys declared on the class. Both
 * methods are iterators, so their checks run lazily, only as the caller enumerates the result.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.ExtensionMethods;
using LanviRa.Resources;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;


using Jalnora.SELDAZO.ObjectDesigner.Controls;
using Artech.Genexus.Common.ExtensionMethods;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Common.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Jalnora.SELDAZO;
using Jalnora.SELDAZO.WebPanelBuilderGen.Design.Generate;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each ControlDef and VariableDef pairs a key with a name pattern containing {InternalName},
    // so every generated control and variable name is tied to this node's internal name; the keys
    // passed to FormVariable below must match these VariableDef keys.
    [NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(LanviRa.Resources.Icons), CaptionProperties = "Attribute", ImageProperties = "NoSkip: Visible:Required", InternalNameVisible=true, InternalNameReadonly=true)]
    [IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(LanviRa.Resources.Icons))]
    [IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
    [ControlDef("Label", ControlType_Enum.Input_InsertControl, ControlVisibilityType_Enum.None, "TextBlock_var_{InternalName}", true)]
    [ControlDef("LeftText", ControlType_Enum.Input_InsertControl, ControlVisibilityType_Enum.None, "{InternalName}_var_LeftText", true)]
    [ControlDef("ContextHelpImage", ControlType_Enum.Input_InsertControl, ControlVisibilityType_Enum.None, "{InternalName}_att_ContextHelpImage", true)]
    [ControlDef("RightText", ControlType_Enum.Input_InsertControl, ControlVisibilityType_Enum.None, "{InternalName}_var_RightText", true)]
    [ControlDef("TableContainer", ControlType_Enum.Input_InsertControl, ControlVisibilityType_Enum.None, "Table_Container_{InternalName}", true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.Input_InsertControl, ControlVisibilityType_Enum.None, "TextBlock_var_Required_{InternalName}", true)]
    [ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.Input_InsertControl, ControlVisibilityType_Enum.None, "RunTimeSelection_TextBlock_{InternalName}", true)]
    [ControlDef("GridSettingsContainer", ControlType_Enum.Input_InsertControl, ControlVisibilityType_Enum.None, "{InternalName}_GridSettingsContainer", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.Input_InsertControl, ControlVisibilityType_Enum.None, "{InternalName}_ColumnsFilterSection", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.None, "S_{InternalName}", true)]
    [VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.None, "IsVisible_{InternalName}", true)]
    [VariableDef("GridKey", VariableVisibilityType_Enum.None, "GridKey_{InternalName}", true)]
    [VariableDef("AggregationVariable", VariableVisibilityType_Enum.None, "Aggregation_{InternalName}", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.None, "SelectionSummary_{InternalName}", true)]
    public partial class AttributeNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses, IGetCommands, Jalnora.SELDAZO.Common.Report.IDataItem, ICustomizableColumn
    {

        // Returns nothing for an attribute outside a grid; inside one, it yields between zero and
        // three commands, one for each feature not yet set up for this attribute.
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            // Checks for any BaseGridNode ancestor, so a free-standing attribute on the form gets
            // an empty command list.
            if (!IsInsideParentType<BaseGridNode>())
                yield break;
            // The three checks are independent; for example, if ordering on the column title is
            // already generated and a detailed-section filter exists but no column filter does,
            // only AddColumnFilterFromAttributeCommand is yielded.
            if (!ShouldGenerateOrderOnColumnTitle())
                yield return new AddOrderFromAttributeCommand();
            if (!DetailedSectionFilterExistsForAttribute())
                yield return new AddFilterFromAttributeCommand();
            if (!ColumnFilterExistsForAttribute())
                yield return new AddColumnFilterFromAttributeCommand();
        }

        // Five independent conditions are checked in a fixed order, so a node can produce any
        // subset of the grid key, visibility, row selection, selection summary and aggregation
        // variables.
        public IEnumerable<FormVariable> GetVariables(VariablesPart varParts)
        {
            // The grid key variable needs both flags; it takes its type from the node's attribute
            // through AttributeBasedOn rather than from an explicit type.
            if (SelectedKey && NeedShowGridKey)
            {
                Variable v1 = new Variable(varParts);
                v1.AttributeBasedOn = this.Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                yield return new FormVariable(v1, "GridKey");
            }
            if (Visible && NeedsIsVisibleVariable())
            {
                Variable v2 = new Variable(varParts);
                // The visibility flag is a plain boolean with an empty description, not based on
                // any attribute.
                v2.Type = eDBType.BOOLEAN;
                v2.Description = string.Empty;
                yield return new FormVariable(v2, "IsVisibleVariable");
            }
            if (GenerateRowSelectionVariable)
            {
                Variable v = new Variable(varParts);
                v.AttributeBasedOn = this.Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                yield return new FormVariable(v, "RowSelectionVariable");
            }
            // Stays null when the node has no grid ancestor, which turns off both the summary and
            // the aggregation variables below.
            BaseGridNode parentGrid = GetParent<BaseGridNode>();
            // Created only when the parent grid includes this item in its selection summary.
            if (parentGrid!= null && parentGrid.ContainsGridItemInSummary(this))
            {
                Variable v = new Variable(varParts);
                v.AttributeBasedOn = this.Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                yield return new FormVariable(v, "SelectionSummaryVariable");
            }
            // Depends on the effective aggregation setting, not on a raw property, so an
            // aggregation value that resolves to None adds no variable.
            if (parentGrid!= null && GetEffectiveIncludeAggregation() != IncludeAggregation_Enum.None)
            {
                Jalnora.Genexus.Common.Objects.Attribute attr = this.Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                Variable v = new Variable(varParts);
                // The aggregation variable is numeric and copies decimals and sign from the
                // attribute, so the aggregate keeps the column's scale and allows negatives
                // whenever the attribute does.
                v.Type = eDBType.NUMERIC;
                v.Decimals = attr.Decimals;
                v.Signed = attr.Signed;
                // The thousand separator setting is read from the domain when the attribute is
                // based on one, and from the attribute itself otherwise.
                if (attr.DomainBasedOn == null)
                {
                    Jalnora.Genexus.Common.Properties.ATT.SetThousandSeparator(v, Jalnora.Genexus.Common.Properties.ATT.GetThousandSeparator(attr));
                }
                else
                {
                    Jalnora.Genexus.Common.Properties.ATT.SetThousandSeparator(v, Jalnora.Genexus.Common.Properties.ATT.GetThousandSeparator(attr.DomainBasedOn));
                }
                // The length is the knowledge base's maximum numeric length rather than the
                // attribute's own length, so the total is not limited to the width of a single
                // value.
                v.Length = Model.KB.Properties.GetPropertyValue<int>("MAX_NUMERIC_LEN");
                yield return new FormVariable(v, "AggregationVariable");
            }
        }
    }
}
