/*
 * GridNode is a grid designer node whose class attributes declare its controls, variables and
 * events by key, each with a name pattern built on the {InternalName} placeholder. The code shown
 * adds two steps to the base grid behavior. ShouldGenerateGridSettings decides whether grid
 * settings are emitted at all, and AppendGridContentSettingsAbstractForm writes the settings
 * layout for abstract forms. When runtime column selection is on, that layout gets one row per
 * hideable column, pairing the column's label text with its visibility variable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Diagnostics;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Items;
using Artech.Common.Collections;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Common.Services;
using Artech.Core.UI.Parts.NamedContent;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Collections;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Enums;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.DefaultPart;
using Artech.Genexus.Common.Objects.Web;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.DataProvider;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Entities.WebPanel;
using Jalnora.SELDAZO.Common.Extensions;
using Jalnora.SELDAZO.Common.Helpers;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Entities;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.Common.CodeParseHelper.ParsableEntities;
using LanviRa.Resources;
using Artech.Common.Controls.Dialogs;
using Jalnora.SELDAZO.Common.Dialogs;
using Jalnora.SELDAZO.Common.Nodes;
using Jalnora.SELDAZO.Common.Nodes.Grid;
using Jalnora.SELDAZO.Common.UISchema;
using Jalnora.SELDAZO.Common.Exceptions;
using Jalnora.SELDAZO.Common.Transfer;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Every ControlDef, VariableDef and MethodDef below keys a generated element, for example
    // "GridTotal", to a name pattern that embeds {InternalName}, so the names of separate grid
    // nodes follow the same pattern while differing by InternalName.
    [ControlDef("GridFiltersUC",
                ControlType_Enum.UserControl,
                ControlVisibilityType_Enum.Default,
                "GridFiltersUC_{InternalName}", addToForm: false)]
    [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons),
        InternalNameVisible = true,
        InternalNameDescription = "Name",
        CaptionProperties = "InternalName")]
    [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Default, "ExcelErr_{InternalName}", addToForm: true)]
    [VariableDef("ExcelFileName", VariableVisibilityType_Enum.Default, "ExcelFileName_{InternalName}", addToForm: true)]
    [VariableDef("GridTotal", VariableVisibilityType_Enum.Default, "GridTotal_{InternalName}", addToForm: true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Default, "GridColumns_{InternalName}", addToForm: true)]
    [VariableDef("GridTotals", VariableVisibilityType_Enum.Default, "GridTotals_{InternalName}", addToForm: true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Default, "GridColumn_{InternalName}", addToForm: true)]
    [MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Default, "'Export_{InternalName}'", true)]
    [MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ToggleContentView_{InternalName}'", true)]
    [MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Default, "'E_SelectColumns({InternalName})'",
        true)]
    [MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Default, "OrderByUC_{InternalName}.OrderByChanged",
        true)]
    [ControlDef("GridTotalsUC",
                ControlType_Enum.UserControl,
                ControlVisibilityType_Enum.Default,
                "GridTotalsUC_{InternalName}", addToForm: false)]
    [ControlDef("ColumnFilterSections",
                ControlType_Enum.UserControl,
                ControlVisibilityType_Enum.Default,
                "ColumnFilterSections_{InternalName}", addToForm: false)]
    [ControlDef("SelectColumns", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Default, "K2BSelectColumns{InternalName}", addToForm: false)]
    [ControlDef("OrderByUC",
                ControlType_Enum.UserControl,
                ControlVisibilityType_Enum.Default,
                "OrderByUC_{InternalName}", addToForm: false)]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Default, "SelectedOrderBy_{InternalName}", addToForm: true)]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.Default, "GridOrder_{InternalName}", addToForm: true)]
    [ControlDef("ExportControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Default, "Export_{InternalName}", addToForm: false)]
    [MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_OnLineActivate({InternalName})'", true)]
    [MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Default, "'E_HideShowColumns({InternalName})'",
        true)]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.Default, "GridOrders_{InternalName}", addToForm: true)]
    [MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Default, "{InternalName}.OnLineActivate", true)]
    public class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses, IGrid, IGenerateObject
    {
        // Returns true whenever the base class does; otherwise runtime column selection must be
        // enabled at both the designer-settings level and the node level, and the form must use
        // the abstract-form generator.
        public override bool ShouldGenerateGridSettings()
        {
            // The cast runs before the base check, so ENTITY must be a FormDesignerPart even in
            // cases where the base alone would return true; a different type throws
            // InvalidCastException here.
            WebPanelDesignerSettings designerSettings = ((FormDesignerPart)ENTITY).GetSettingsProperties<WebPanelDesignerSettings>();
            if (base.ShouldGenerateGridSettings())
                return true;

            // Missing designer settings count as disabled; for example, settings that allow
            // selection still end in false later if the node's own AllowRuntimeColumnSelection is
            // false.
            if (designerSettings == null || !designerSettings.AllowRuntimeColumnSelection)
                return false;

            // The as-cast gives null when the root node is not a WebFormNode, and that case
            // returns false just like a non-abstract generator strategy.
            WebFormNode webForm = ENTITY.RootNode as WebFormNode;
            if (webForm == null
                || webForm.GeneratorStrategy != WebFormGenerators_Enum.AbstractForm)
                return false;

            // Reached only after the base check failed and both the designer-level and form-level
            // gates passed, so the node property alone now decides.
            return AllowRuntimeColumnSelection;
        }

        // Extends the base abstract-form settings output: the base content is written first, then,
        // if runtime column selection is enabled on this node, a two-cell row is appended for each
        // hideable column in column order.
        protected override void AppendGridContentSettingsAbstractForm(WebFormPart webFormPart, StringBuilder sb)
        {
            // Calling the base first keeps its content ahead of the column-selection rows in the
            // same StringBuilder.
            base.AppendGridContentSettingsAbstractForm(webFormPart, sb);

            if (AllowRuntimeColumnSelection)
            {
                IEnumerable<AttributeNode> hideableAttributes;
                IEnumerable<VariableNode> hideableVariables;
                IEnumerable<SDTVariableNode> hideableSDTVariables;
                // The three output sequences split hideable columns by node kind; each is used
                // only as a membership set in the loop below, so a column missing from all three
                // produces no row.
                GetHideableColumns(out hideableAttributes, out hideableVariables, out hideableSDTVariables);


                // Walking the column container's children in OrderByLevel order, rather than the
                // hideable sets, makes the rows appear in grid column order; Contains is evaluated
                // on each sequence for every child.
                foreach (BaseDesignerNode child in GetChildByType<GridColumnsNode>().OrderByLevel())
                {
                    Dictionary<string, object> parameters;
                    // The three checks are separate ifs, not else-if; each test is by node kind
                    // and then membership, so a child of another kind, such as a non-hideable
                    // column, is skipped silently.
                    if (child is AttributeNode && hideableAttributes.Contains(child as AttributeNode))
                    {
                        AttributeNode attCol = child as AttributeNode;

                        // Row layout: the first cell holds a literal with the column's selector
                        // text, the second holds the visibility variable, and both carry the
                        // column's InternalName.
                        sb.Append(WebLayoutHelper.BeginRow());
                        sb.Append(WebLayoutHelper.BeginCell());
                        // The (string) cast accepts a null property value but throws if the
                        // property holds a non-string object.
                        sb.Append(WebLayoutHelper.Literal((string)attCol.GetPropertyValue("RunTimeSelectionTextBlock"), null, (attCol as IHasInternalName).InternalName));
                        sb.Append(WebLayoutHelper.EndCell());
                        sb.Append(WebLayoutHelper.BeginCell());
                        // A new parameter dictionary is built per row; labelPosition "None"
                        // suppresses the variable's own label because the first cell already shows
                        // the text.
                        parameters = new Dictionary<string, object>();
                        parameters["labelPosition"] = "None";
                        sb.Append(WebLayoutHelper.Variable((string)attCol.GetPropertyValue("IsVisibleVariable"), null, (attCol as IHasInternalName).InternalName, null, parameters));
                        sb.Append(WebLayoutHelper.EndCell());
                        sb.Append(WebLayoutHelper.EndRow());
                    }
                    // Variable columns use the same row shape as attribute columns, but read their
                    // selector text from a differently named property.
                    if (child is VariableNode && hideableVariables.Contains(child as VariableNode))
                    {
                        VariableNode varCol = child as VariableNode;

                        sb.Append(WebLayoutHelper.BeginRow());
                        sb.Append(WebLayoutHelper.BeginCell());
                        // For plain variables the text property is VarRunTimeSelectorTextBlock,
                        // not RunTimeSelectionTextBlock as for attributes.
                        sb.Append(WebLayoutHelper.Literal((string)varCol.GetPropertyValue("VarRunTimeSelectorTextBlock"), null, (varCol as IHasInternalName).InternalName));
                        sb.Append(WebLayoutHelper.EndCell());
                        sb.Append(WebLayoutHelper.BeginCell());
                        parameters = new Dictionary<string, object>();
                        parameters["labelPosition"] = "None";
                        sb.Append(WebLayoutHelper.Variable((string)varCol.GetPropertyValue("IsVisibleVariable"), null, (varCol as IHasInternalName).InternalName, null, parameters));
                        sb.Append(WebLayoutHelper.EndCell());
                        sb.Append(WebLayoutHelper.EndRow());
                    }
                    // SDT variable columns follow the same two-cell pattern, with their own
                    // property names for both the text and the visibility variable.
                    if (child is SDTVariableNode && hideableSDTVariables.Contains(child as SDTVariableNode))
                    {
                        SDTVariableNode sdtVarCol = child as SDTVariableNode;

                        sb.Append(WebLayoutHelper.BeginRow());
                        sb.Append(WebLayoutHelper.BeginCell());
                        // SDT columns read RunTimeSelectorTextBlock, a third spelling, so each
                        // kind's property name must match what its node type exposes.
                        sb.Append(WebLayoutHelper.Literal((string)sdtVarCol.GetPropertyValue("RunTimeSelectorTextBlock"), null, (sdtVarCol as IHasInternalName).InternalName));
                        sb.Append(WebLayoutHelper.EndCell());
                        sb.Append(WebLayoutHelper.BeginCell());
                        parameters = new Dictionary<string, object>();
                        parameters["labelPosition"] = "None";
                        // The visibility variable for SDT columns comes from IsVisibleSDTVariable
                        // rather than IsVisibleVariable, which attribute and plain variable
                        // columns share.
                        sb.Append(WebLayoutHelper.Variable((string)sdtVarCol.GetPropertyValue("IsVisibleSDTVariable"), null, (sdtVarCol as IHasInternalName).InternalName, null, parameters));
                        sb.Append(WebLayoutHelper.EndCell());
                        sb.Append(WebLayoutHelper.EndRow());
                    }
                }
            }
        }
    }
}
