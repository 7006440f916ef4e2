/*
 * Builds the extra form variables an attribute node needs on a web panel, such as a grid key, a
 * visibility flag, a row selection, a selection summary or an aggregation total. GetVariables is a
 * lazy iterator, so each Variable is built only when the caller enumerates it, and enumerating
 * again builds new objects. Each FormVariable is tagged with a key that matches a VariableDef
 * declared on the class.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Properties;
using Artech.Common.Properties.Atts;
using Artech.Common.Properties.Types;
using Artech.Core.Common.EnhancedPartsAPI;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.EventSubscription;
using Jalnora.SELDAZO.Common.Properties;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Design;
using Jalnora.SELDAZO.ObjectDesigner.ExpressionHelpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Expressions;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Packages.Editors.UI.Controls;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.ClientSideValidation;
using Jalnora.SELDAZO.WebPanelBuilderGen.Services;
using Artech.Udm.Framework;
using Artech.Udm.Services;
using LanviRa.Resources;
using LanviRa.Utils;
using LanviRa.Utils.UI;
using LanviRa.Utils.UI.UIType;
using System;
using System.Collections.Generic;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The VariableDef names declared here are the same keys that GetVariables passes to
    // FormVariable. The name templates embed the node's own name through {InternalName}, so each
    // attribute node gets distinctly named controls and variables.
    [ControlDef("RequiredTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.VisibleAllowed, "TextBlock_var_Required_{InternalName}", true)]
    [NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(Icons), InternalNameVisible = true, InternalNameReadonly = true, CaptionProperties = "Attribute", ImageProperties = "ElementRelativePosition: Visible:Required")]
    [VariableDef("GridKey", VariableVisibilityType_Enum.VisibleAllowed, "GridKey_{InternalName}", true)]
    [VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.VisibleAllowed, "IsVisible_{InternalName}", true)]
    [ControlDef("RightText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.VisibleAllowed, "{InternalName}_var_RightText", true)]
    [ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.VisibleAllowed, "RunTimeSelection_TextBlock_{InternalName}", true)]
    [ControlDef("TableContainer", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.VisibleAllowed, "Table_Container_{InternalName}", true)]
    [VariableDef("AggregationVariable", VariableVisibilityType_Enum.VisibleAllowed, "Aggregation_{InternalName}", true)]
    [IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
    [ControlDef("Label", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.VisibleAllowed, "TextBlock_var_{InternalName}", true)]
    [IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(Icons))]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.VisibleAllowed, "S_{InternalName}", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.VisibleAllowed, "SelectionSummary_{InternalName}", true)]
    [ControlDef("GridSettingsContainer", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.VisibleAllowed, "{InternalName}_GridSettingsContainer", true)]
    [ControlDef("ContextHelpImage", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.VisibleAllowed, "{InternalName}_att_ContextHelpImage", true)]
    [ControlDef("LeftText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.VisibleAllowed, "{InternalName}_var_LeftText", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.VisibleAllowed, "{InternalName}_ColumnsFilterSection", true)]
    public partial class AttributeNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses, IGetCommands, IDataItem, ICustomizableColumn, IStandardGridDataColumn, IStandardGridColumn
    {
        // Checks conditions in a fixed order and yields zero to five variables, all built on
        // varPart. The first three checks depend only on the node. The last two run only when the
        // node sits under a BaseGridNode.
        private IEnumerable<FormVariable> GetVariables(BaseExpressionPart varPart)
        {
            AttributeNode node = this;

            if (node.SelectedKey && node.NeedShowGridKey)
            {
                Variable gridKey = new Variable(varPart);
                // Basing the key on the KB attribute makes the variable take that attribute's
                // type, so it can hold the selected key value.
                gridKey.AttributeBasedOn = node.Attribute.GetKBObject((node.FormDesignerPart.Model) as KBModel) as Genexus.Common.Objects.Attribute;
                yield return new FormVariable(gridKey, "GridKey");
            }

            if (node.Visible && node.NeedsIsVisibleVariable())
            {
                Variable isVisible = new Variable(varPart);
                // A plain boolean flag with an empty description, so it inherits nothing from the
                // attribute.
                isVisible.Type = eDBType.Boolean;
                isVisible.Description = string.Empty;
                yield return new FormVariable(isVisible, "IsVisibleVariable");
            }

            if (node.GenerateRowSelectionVariable)
            {
                Variable rowSelection = new Variable(varPart);
                // Uses the same attribute basing as the grid key, so the selection variable holds
                // one value of the column.
                rowSelection.AttributeBasedOn = node.Attribute.GetKBObject((node.FormDesignerPart.Model) as KBModel) as Genexus.Common.Objects.Attribute;
                yield return new FormVariable(rowSelection, "RowSelectionVariable");
            }

            // Summary and aggregation only make sense inside a grid. A node with no grid ancestor
            // stops here after at most three variables.
            BaseGridNode grid = node.GetParent<BaseGridNode>();
            if (grid == null)
            {
                yield break;
            }

            // The grid decides whether this column is part of its selection summary. The summary
            // variable is then based on the attribute like the key.
            if (grid.ContainsGridItemInSummary(node))
            {
                Variable selectionSummary = new Variable(varPart);
                selectionSummary.AttributeBasedOn = node.Attribute.GetKBObject((node.FormDesignerPart.Model) as KBModel) as Genexus.Common.Objects.Attribute;
                yield return new FormVariable(selectionSummary, "SelectionSummaryVariable");
            }

            // When the effective aggregation setting is Off, iteration ends and no aggregation
            // variable is produced.
            if (node.GetEffectiveIncludeAggregation() == IncludeAggregation_Enum.Off)
            {
                yield break;
            }

            Genexus.Common.Objects.Attribute attribute = node.Attribute.GetKBObject((node.FormDesignerPart.Model) as KBModel) as Genexus.Common.Objects.Attribute;
            Variable variable = new Variable(varPart);
            // The total is always numeric and copies the attribute's decimals and sign. For
            // example, an attribute with 2 decimals that is signed gives a signed total with 2
            // decimals.
            variable.Type = eDBType.NUMERIC;
            variable.Decimals = attribute.Decimals;
            variable.Signed = attribute.Signed;

            // Formatting is read from the attribute's domain when it has one, and from the
            // attribute otherwise. The total is therefore shown the way the column's values are.
            IPropertyBag propertyBag = attribute.DomainBasedOn != null ? (IPropertyBag)attribute.DomainBasedOn : attribute;
            ATT.SetThousandSeparator(variable, ATT.GetThousandSeparator(propertyBag));
            ATT.SetLeftFill(variable, ATT.GetLeftFill(propertyBag));
            // The prefix is copied only when it is non-empty, so an empty source prefix leaves the
            // variable's own setting untouched.
            if (!string.IsNullOrEmpty(ATT.GetPrefix(propertyBag)))
            {
                ATT.SetPrefix(variable, ATT.GetPrefix(propertyBag));
            }

            // The length comes from the KB's MAX_NUMERIC_LEN property rather than from the
            // attribute's length. A sum of many rows can need more digits than a single value.
            variable.Length = node.Model.KB.Properties.GetPropertyValue<int>("MAX_NUMERIC_LEN");
            yield return new FormVariable(variable, "AggregationVariable");
        }
    }
}
