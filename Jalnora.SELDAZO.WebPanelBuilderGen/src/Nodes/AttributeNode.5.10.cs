/*
 * Yields the internal form variables that an attribute node adds to a generated web form, each
 * paired with a key string that matches one of the VariableDef declarations on the class. The
 * method is an iterator, so its checks run only as the caller enumerates, and every pass creates
 * fresh Variable objects in the given variables part. Variables tied to row keys, visibility and
 * row selection depend only on the node's own flags. Summary and aggregation variables also need a
 * BaseGridNode ancestor, and they are skipped when none is found.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Helpers;
using Artech.Architecture.UI.Framework.Nodes;
using Artech.Architecture.UI.Framework.Packages;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Common.Framework.Diff;
using Artech.Common.Framework.Languages;
using Artech.Common.Framework.Navigation;
using Artech.Common.Framework.Selection;
using Artech.Common.Framework.Storage;
using Artech.Common.Framework.Tasks;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Errors;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Properties;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.ResourcesHelpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Attribute = Artech.Genexus.Common.Objects.Attribute;
using Variable = Artech.Genexus.Common.Variable;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The keys declared here are GridKey, IsVisibleVariable, RowSelectionVariable,
    // SelectionSummaryVariable and AggregationVariable. They are the same strings that Variables
    // passes to FormVariable, so renaming a key on one side needs the same change on the other.
    [ControlDef("RequiredTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.InternalControl, "TextBlock_var_Required_{InternalName}", true)]
    [NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(LanviRa.Resources.Icons), CaptionProperties = "Attribute",  InternalNameVisible = true, ImageProperties = "ElementRelativePosition: Visible:Required", InternalNameReadonly = true)]
    [VariableDef("GridKey", VariableVisibilityType_Enum.InternalVariable, "GridKey_{InternalName}", true)]
    [VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.InternalVariable, "IsVisible_{InternalName}", true)]
    [ControlDef("RightText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.InternalControl, "{InternalName}_var_RightText", true)]
    [ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.InternalControl, "RunTimeSelection_TextBlock_{InternalName}", true)]
    [ControlDef("TableContainer", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.InternalControl, "Table_Container_{InternalName}", true)]
    [VariableDef("AggregationVariable", VariableVisibilityType_Enum.InternalVariable, "Aggregation_{InternalName}", true)]
    [IconDef("InvisibleAttribute",  "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
    [ControlDef("Label", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.InternalControl, "TextBlock_var_{InternalName}", true)]
    [IconDef("NoSkipAttribute",  "LanviRa.Resources.Icons, NoSkipAtt", typeof(LanviRa.Resources.Icons))]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.InternalVariable, "S_{InternalName}", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.InternalVariable, "SelectionSummary_{InternalName}", true)]
    [ControlDef("GridSettingsContainer", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.InternalControl, "{InternalName}_GridSettingsContainer", true)]
    [ControlDef("ContextHelpImage", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.InternalControl, "{InternalName}_att_ContextHelpImage", true)]
    [ControlDef("LeftText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.InternalControl, "{InternalName}_var_LeftText", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.InternalControl, "{InternalName}_ColumnsFilterSection", true)]
    public partial class AttributeNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses, IGetCommands, IDataItem, ICustomizableColumn, IStandardGridDataColumn, IStandardGridColumn
    {
        // The conditions are tested in a fixed order, so the GridKey, IsVisible and RowSelection
        // variables are always produced before any grid-dependent variable.
        public IEnumerable<FormVariable> Variables(VariablesPart varPart)
        {
            AttributeNode attNode = this;

            // GridKey needs both a selected key and a grid key that must be shown. The variable is
            // based on the attribute resolved in the form designer part's model. The `as
            // Attribute` cast gives null when that object is not an Attribute.
            if (attNode.SelectedKey && attNode.NeedShowGridKey)
                yield return new FormVariable(new Variable(varPart) { AttributeBasedOn = attNode.Attribute.GetKBObject(attNode.FormDesignerPart.Model) as Attribute }, "GridKey");

            // A boolean with an empty description is only produced for visible nodes that report
            // needing one.
            if (attNode.Visible && attNode.NeedsIsVisibleVariable())
                yield return new FormVariable(new Variable(varPart) { Type = eDBType.BOOLEAN , Description = string.Empty }, "IsVisibleVariable");

            // Like GridKey, the row selection variable is based on the node's attribute, so it
            // takes that attribute's type.
            if (attNode.GenerateRowSelectionVariable)
                yield return new FormVariable(new Variable(varPart) { AttributeBasedOn = attNode.Attribute.GetKBObject(attNode.FormDesignerPart.Model) as Attribute }, "RowSelectionVariable");

            BaseGridNode gridNode = attNode.GetParent<BaseGridNode>();
            // No summaries or aggregation variables are generated when the node is not inside a grid
            if(gridNode == null)
                yield break;

            // The grid decides whether this node appears in its summary, so moving the node to
            // another grid can change whether this variable exists.
            if (gridNode.ContainsGridItemInSummary(attNode))
                yield return new FormVariable(new Variable(varPart) { AttributeBasedOn = attNode.Attribute.GetKBObject(attNode.FormDesignerPart.Model) as Attribute }, "SelectionSummaryVariable");

            // Any aggregation other than None produces a numeric variable that takes its decimals
            // and sign from the attribute.
            if (attNode.GetEffectiveIncludeAggregation() != IncludeAggregation_Enum.None)
            {
                Attribute att = attNode.Attribute.GetKBObject(attNode.FormDesignerPart.Model) as Attribute;
                Variable aggregationVar = new Variable(varPart);
                aggregationVar.Type = eDBType.NUMERIC;
                aggregationVar.Decimals = att.Decimals;
                aggregationVar.Signed = att.Signed;

                // The number format is taken from the domain when the attribute is based on one
                IPropertyBag formatSource;
                if (att.DomainBasedOn != null)
                    formatSource = att.DomainBasedOn;
                else
                    formatSource = att;

                // The thousand separator and left fill are always copied from the format source.
                ATT.SetThousandSeparator(aggregationVar, ATT.GetThousandSeparator(formatSource));
                ATT.SetLeftFill(aggregationVar, ATT.GetLeftFill(formatSource));
                // The prefix is copied only when it is non-empty, so an attribute without a prefix
                // leaves the variable's own prefix setting alone.
                if (!string.IsNullOrEmpty(ATT.GetPrefix(formatSource)))
                    ATT.SetPrefix(aggregationVar, ATT.GetPrefix(formatSource));

                // The length comes from the KB-wide maximum numeric length instead of the
                // attribute's length, because a total over many rows can need more digits than one
                // value. For example, with a length of 4, a single row holds at most 9999, but
                // three such rows already add up to 29997.
                aggregationVar.Length = attNode.Model.KB.Properties.GetPropertyValue<int>("MAX_NUMERIC_LEN");
                yield return new FormVariable(aggregationVar, "AggregationVariable");
            }
        }
    }
}
