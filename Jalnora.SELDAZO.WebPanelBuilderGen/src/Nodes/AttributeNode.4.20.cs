/*
 * Describes an attribute placed in a web panel designer tree and what it contributes to
 * generation. GetCommands offers up to three commands that add an order, a filter or a column
 * filter for the attribute, but only when the node sits under a BaseGridNode and that item is not
 * already there. GetVariables yields the work variables the attribute needs. Each one is tagged
 * with a key that matches a VariableDef name declared on the class. Both methods are iterators, so
 * their checks run only as the caller enumerates them.
 */
using System;
using System.Collections.Generic;
using Artech.Udm.Framework;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Artech.Common.Framework.LinkResolver;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Artech.Genexus.Common.Types;
using Artech.Common.Properties;
using Artech.Common.Framework.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Architecture.UI.Framework.Designer;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Resources;
using Artech.Architecture.Common.Constants;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Rules;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using LanviRa.ExtendedControls.UpdatableHelpDataProvider;
using LanviRa.Resources;
using Artech.Common.Helpers.Structure;
using LanviRa.Utils;
using System.Diagnostics.CodeAnalysis;

using KBCommonRules = Jalnora.SELDAZO.Common.Rules.CommonRules;
using SELDAZOCommo = Jalnora.SELDAZO.Common.Commons;
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers.Types;
using System.Resources;
using System.ComponentModel;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Resources;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Interface;
using Artech.Common.Helpers.Dependencies;
using Artech.Common.Helpers.IO;
using Artech.Genexus.Common.Tables;
using IControlRulesProperties = Artech.Genexus.Common.Objects.Properties.IControlRulesProperties;
using LanviRaWorldImages = LanviRa.Resources.Icons.ToolsWorld.Images;
using LanviRaGridImages = LanviRa.Resources.Icons.ToolsWorld.Grid;
using LanviRaFilterImages = LanviRa.Resources.Icons.ToolsWorld.DynamicFilterDetail;
using LanviRaToolboxImages = LanviRa.Resources.Icons.ToolsWorld.Toolbox;
using LanviRaMultipleSelectionImages = LanviRa.Resources.Icons.ToolsWorld.Grid.MultipleSelection;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The ControlDef and VariableDef entries pair a key with a name template built on
    // {InternalName}. The keys that GetVariables passes to FormVariable ("GridKey",
    // "IsVisibleVariable", "RowSelectionVariable", "SelectionSummaryVariable",
    // "AggregationVariable") match the VariableDef names here, so renaming one side without the
    // other breaks the pairing.
    [NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(Icons),
                    InternalNameVisible = true,
                    InternalNameReadonly = true,
                    CaptionProperties = "Attribute",
                    ImageProperties = "ElementRelativePosition: Visible:Required"
    )]
    [IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
    [IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(Icons))]
    [ControlDef("Label", ControlType_Enum.WEB_TEXT, ControlVisibilityType_Enum.VISIBLE_BLOCKLESS, "TextBlock_var_{InternalName}", true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.WEB_TEXT, ControlVisibilityType_Enum.VISIBLE_BLOCKLESS, "TextBlock_var_Required_{InternalName}", true)]
    [ControlDef("LeftText", ControlType_Enum.WEB_TEXT, ControlVisibilityType_Enum.VISIBLE_BLOCKLESS, "{InternalName}_var_LeftText", true)]
    [ControlDef("RightText", ControlType_Enum.WEB_TEXT, ControlVisibilityType_Enum.VISIBLE_BLOCKLESS, "{InternalName}_var_RightText", true)]
    [ControlDef("GridSettingsContainer", ControlType_Enum.WEB_TEXT, ControlVisibilityType_Enum.VISIBLE_BLOCKLESS, "{InternalName}_GridSettingsContainer", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.WEB_TEXT, ControlVisibilityType_Enum.VISIBLE_BLOCKLESS, "{InternalName}_ColumnsFilterSection", true)]
    [ControlDef("TableContainer", ControlType_Enum.WEB_TEXT, ControlVisibilityType_Enum.VISIBLE_BLOCKLESS, "Table_Container_{InternalName}", true)]
    [ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.WEB_TEXT, ControlVisibilityType_Enum.VISIBLE_BLOCKLESS, "RunTimeSelection_TextBlock_{InternalName}", true)]
    [ControlDef("ContextHelpImage", ControlType_Enum.WEB_TEXT, ControlVisibilityType_Enum.VISIBLE_BLOCKLESS, "{InternalName}_att_ContextHelpImage", true)]
    [VariableDef("GridKey", VariableVisibilityType_Enum.AS_WRKVAR, "GridKey_{InternalName}", true)]
    [VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.AS_WRKVAR, "IsVisible_{InternalName}", true)]
    [VariableDef("AggregationVariable", VariableVisibilityType_Enum.AS_WRKVAR, "Aggregation_{InternalName}", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.AS_WRKVAR, "SelectionSummary_{InternalName}", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.AS_WRKVAR, "S_{InternalName}", true)]
    public partial class AttributeNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses, IGetCommands, IDataItem, ICustomizableColumn, IStandardGridDataColumn, IStandardGridColumn
    {
        #region Commands
        // Yields between zero and three commands, in a fixed order: order, detailed filter, column
        // filter.
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            // A node with no BaseGridNode ancestor gets an empty sequence, so none of the checks
            // below run for it.
            if (!IsInsideParentType<BaseGridNode>())
                yield break;

            // The order command is offered only while the column title does not already generate
            // ordering, which avoids adding a second order for the same attribute.
            if (!ShouldGenerateOrderOnColumnTitle())
                yield return new AddOrderFromAttributeCommand();

            // Each filter command is offered only while no filter of that kind exists for this
            // attribute, so running a command once hides it on the next enumeration.
            if (!DetailedSectionFilterExistsForAttribute())
                yield return new AddFilterFromAttributeCommand();

            if (!ColumnFilterExistsForAttribute())
                yield return new AddColumnFilterFromAttributeCommand();
        }
        #endregion

		#region Variable Generation

		// Variables come out in a fixed order: grid key, visibility flag, row selection, then the
		// two that depend on a grid. The first three are produced even when the node has no grid
		// parent.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varParts)
        {
            if (SelectedKey && NeedShowGridKey)
            {
                Variable gridKey = new Variable(varParts);
                // The as cast gives null instead of throwing when the resolved object is not an
                // Attribute.
                gridKey.AttributeBasedOn = Attribute.GetObject(KBObject.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                yield return new FormVariable(gridKey, "GridKey");
            }

            // Requires both conditions, so a hidden attribute never gets the visibility variable.
            if (Visible && NeedsIsVisibleVariable())
            {
                Variable isVisible = new Variable(varParts);
                // A plain Boolean with no attribute basis, so its type does not follow the
                // attribute.
                isVisible.Type = eDBType.Boolean;
                isVisible.Description = string.Empty;
                yield return new FormVariable(isVisible, "IsVisibleVariable");
            }

            if (GenerateRowSelectionVariable)
            {
                Variable rowSelection = new Variable(varParts);
                rowSelection.AttributeBasedOn = Attribute.GetObject(KBObject.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                yield return new FormVariable(rowSelection, "RowSelectionVariable");
            }

            BaseGridNode grid = GetParent<BaseGridNode>();
            // Ends the sequence here, so a node outside any grid gets neither the selection
            // summary nor the aggregation variable.
            if (grid == null)
                yield break;

            // Which attributes count as selection summary attributes is decided by the parent
            // grid, not by this node.
            if (grid.IsSelectionSummaryAttribute(this))
            {
                Variable selectionSummary = new Variable(varParts);
                selectionSummary.AttributeBasedOn = Attribute.GetObject(KBObject.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                yield return new FormVariable(selectionSummary, "SelectionSummaryVariable");
            }

            // Uses the effective aggregation setting, and any value other than None leads to the
            // variable.
            if (GetEffectiveIncludeAggregation() != IncludeAggregation_Enum.None)
            {
                Jalnora.Genexus.Common.Objects.Attribute attribute = Attribute.GetObject(KBObject.Model) as Jalnora.Genexus.Common.Objects.Attribute;
                Variable aggregation = new Variable(varParts);
                // The aggregation variable is always NUMERIC. Its decimals and sign are copied
                // from the attribute, so an attribute with 2 decimals that is signed gives a
                // signed variable with 2 decimals.
                aggregation.Type = eDBType.NUMERIC;
                aggregation.Decimals = attribute.Decimals;
                aggregation.Signed = attribute.Signed;
                // A domain-based attribute takes its picture from the domain. Otherwise the
                // attribute's own picture is used.
                if (attribute.DomainBasedOn == null)
                    aggregation.Picture = attribute.Picture;
                else
                    aggregation.Picture = attribute.DomainBasedOn.Picture;
                // The length is the model's MAX_NUMERIC_LEN rather than the attribute's length, so
                // a total is not bounded by the column's own length while decimals and sign still
                // follow the attribute.
                aggregation.Length = KBObject.Model.GetPropertiesObject().GetPropertyValue<int>("MAX_NUMERIC_LEN");
                yield return new FormVariable(aggregation, "AggregationVariable");
            }
        }
        #endregion
    }
}
