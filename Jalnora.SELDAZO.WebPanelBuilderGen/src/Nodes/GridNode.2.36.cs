/*
 * Declares the per-grid controls, variables, events and subroutines through attributes, and
 * decides whether grid settings are generated and what the settings form contains. Each declared
 * name embeds the grid's {InternalName} placeholder. ShouldGenerateGridSettings checks its
 * conditions in a fixed order: the base decision first, then the web panel's GenerateGridSettings
 * flag, then whether the root web form uses a generator, and finally runtime column selection.
 * AppendGridContentSettingsAbstractForm writes the base settings content first. When runtime
 * column selection is on, it then adds one row for each column the user may hide: a caption text
 * block beside a visibility variable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Nodes;
using Jalnora.Genexus.Common.Parts.WebForm;
using Jalnora.Genexus.Common.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.DataSource;
using Jalnora.SELDAZO.ObjectDesigner.BaseNodes;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Summary;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Visuals;
using LanviRa.Resources;
using LanviRa.Utils;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.Controls;
using Jalnora.SELDAZO.Common.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each ControlDef, VariableDef and MethodDef pairs a key with a name template containing
    // {InternalName}, so two grids on the same panel get separate names for the same element.
    [
        ControlDef("GridFiltersUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.EnabledAndParmDefined, "GridFiltersUC_{InternalName}", false),
        ControlDef("GridTotalsUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.EnabledAndParmDefined, "GridTotalsUC_{InternalName}", false),
        ControlDef("ColumnFilterSections", ControlType_Enum.UserControl, ControlVisibilityType_Enum.EnabledAndParmDefined, "ColumnFilterSections_{InternalName}", false),
        ControlDef("SelectColumns", ControlType_Enum.UserControl, ControlVisibilityType_Enum.EnabledAndParmDefined, "SELDAZOSelectColumns{InternalName}", false),
        ControlDef("OrderByUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.EnabledAndParmDefined, "OrderByUC_{InternalName}", false),
        VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.EnabledAndParmDefined, "SelectedOrderBy_{InternalName}", true),
        VariableDef("GridOrder", VariableVisibilityType_Enum.EnabledAndParmDefined, "GridOrder_{InternalName}", true),
        ControlDef("ExportControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.EnabledAndParmDefined, "Export_{InternalName}", false),
        VariableDef("ErrorMesasge", VariableVisibilityType_Enum.EnabledAndParmDefined, "ExcelErr_{InternalName}", true),
        VariableDef("ExcelFileName", VariableVisibilityType_Enum.EnabledAndParmDefined, "ExcelFileName_{InternalName}", true),
        VariableDef("GridTotal", VariableVisibilityType_Enum.EnabledAndParmDefined, "GridTotal_{InternalName}", true),
        VariableDef("GridColumns", VariableVisibilityType_Enum.EnabledAndParmDefined, "GridColumns_{InternalName}", true),
        VariableDef("GridTotals", VariableVisibilityType_Enum.EnabledAndParmDefined, "GridTotals_{InternalName}", true),
        VariableDef("GridColumn", VariableVisibilityType_Enum.EnabledAndParmDefined, "GridColumn_{InternalName}", true),
        MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.EnabledAndDefined, "'U_OnLineActivate({InternalName})'", true),
        MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.EnabledAndParmDefined, "'Export_{InternalName}'", true),
        MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.EnabledAndAllParmDefined, "'ToggleContentView_{InternalName}'", true),
        MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.EnabledAndParmDefined, "'E_HideShowColumns({InternalName})'", true),
        MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.EnabledAndParmDefined, "'E_SelectColumns({InternalName})'", true),
        VariableDef("GridOrders", VariableVisibilityType_Enum.EnabledAndParmDefined, "GridOrders_{InternalName}", true),
        MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.EnabledAndParmDefined, "OrderByUC_{InternalName}.OrderByChanged", true),
        MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.EnabledAndParmDefined, "{InternalName}.OnLineActivate", true)
    ]
    [NodeDefinition("Grid",
        false,
        "LanviRa.Resources.Icons, Grid",
        typeof(LanviRa.Resources.Icons),
        InternalNameVisible = true,
        InternalNameDescription = "Name",
        CaptionProperties = "InternalName")]
    public class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses, IGrid, IGenerateObject
    {
        // Returns true as soon as the base says so. Otherwise all three local conditions must
        // hold. Example: base false, GenerateGridSettings true, root generator NoGenerator and
        // AllowRuntimeColumnSelection true gives true. Choosing any generator on the root instead
        // gives false.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool ShouldGenerateGridSettings()
        {
            // The settings are read before the base check, so Part must be a FormDesignerPart even
            // when the base returns true; otherwise the cast throws InvalidCastException.
            WebPanelDesignerSettings webPanelSettings = ((FormDesignerPart)this.Part).GetSettingsProperties<WebPanelDesignerSettings>();

            // A true result from the base wins regardless of the web panel's GenerateGridSettings
            // flag.
            if (base.ShouldGenerateGridSettings())
                return true;

            // With the panel-level flag off, only the base decision above can enable settings
            // generation.
            if (!webPanelSettings.GenerateGridSettings)
                return false;

            // The root node is expected to be a WebFormNode. If any generator other than
            // NoGenerator is selected, no settings are generated from this grid's own conditions.
            if ((this.Part.RootNode as WebFormNode).Generator != WebFormGenerators_Enum.NoGenerator)
                return false;

            // At this point, column selection at runtime is the only remaining reason to generate
            // settings.
            return AllowRuntimeColumnSelection;
        }

        // Appends markup to sb, after the base content, for the grid's settings form. Each
        // hideable column yields a row of two cells: a text block showing the column caption, and
        // the column's visibility variable with its own label suppressed.
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void AppendGridContentSettingsAbstractForm(WebFormPart webFormPart, StringBuilder sb)
        {
            // The base content is written first, so the column rows always follow it in sb.
            base.AppendGridContentSettingsAbstractForm(webFormPart, sb);

            // Without runtime column selection there is nothing to choose, so only the base
            // content is emitted.
            if (!AllowRuntimeColumnSelection)
                return;

            // Determine all Variables related Columns that are selectable by the user.
            IEnumerable<AttributeNode> attrVariables;
            IEnumerable<VariableNode> tableVariables;
            IEnumerable<SDTVariableNode> sdtVariables;
            // Fills three sequences (attributes, variables and SDT variables) that mark which
            // columns may be hidden. Contains is called on them for every column, scanning each
            // sequence in turn.
            GetHideableColumns(out attrVariables, out tableVariables, out sdtVariables);

            Dictionary<string, object> properties;

            // Walking the GridColumnsNode children keeps the settings rows in the same order as
            // the grid columns. Children that are not in any of the three hideable sets produce no
            // row.
            foreach (BaseDesignerNode column in base.GetChildByType<GridColumnsNode>().Children)
            {
                // Attributes
                if (column is AttributeNode && attrVariables.Contains(column as AttributeNode))
                {
                    AttributeNode attNode = column as AttributeNode;

                    sb.Append(WebLayoutHelper.BeginRow());
                    sb.Append(WebLayoutHelper.BeginCell());
                    // The text block takes its definition from the column's
                    // RunTimeSelectionTextBlock property and shows the column caption.
                    sb.Append(WebLayoutHelper.TextBlock(attNode.GetPropertyValueExt("RunTimeSelectionTextBlock"), null, attNode.Caption));
                    sb.Append(WebLayoutHelper.EndCell());
                    sb.Append(WebLayoutHelper.BeginCell());

                    // A new dictionary is built for each row. Setting labelPosition to None keeps
                    // the caption from appearing twice, since the text block cell already shows
                    // it.
                    properties = new Dictionary<string, object>();
                    properties["labelPosition"] = "None";

                    // The visibility variable's name comes from the attribute's IsVisibleVariable
                    // property, cast to string.
                    sb.Append(WebLayoutHelper.Variable((string)attNode.GetPropertyValue("IsVisibleVariable"), null, attNode.Caption, null, properties));
                    sb.Append(WebLayoutHelper.EndCell());
                    sb.Append(WebLayoutHelper.EndRow());
                }

                // Variables
                if (column is VariableNode && tableVariables.Contains(column as VariableNode))
                {
                    // Variable columns follow the same row layout as attributes, but read their
                    // text block from VarRunTimeSelectorTextBlock.
                    VariableNode varNode = column as VariableNode;

                    sb.Append(WebLayoutHelper.BeginRow());
                    sb.Append(WebLayoutHelper.BeginCell());
                    sb.Append(WebLayoutHelper.TextBlock(varNode.GetPropertyValueExt("VarRunTimeSelectorTextBlock"), null, varNode.Caption));
                    sb.Append(WebLayoutHelper.EndCell());
                    sb.Append(WebLayoutHelper.BeginCell());

                    properties = new Dictionary<string, object>();
                    properties["labelPosition"] = "None";

                    // As with attributes, the row binds the variable named by the column's
                    // IsVisibleVariable property.
                    sb.Append(WebLayoutHelper.Variable((string)varNode.GetPropertyValue("IsVisibleVariable"), null, varNode.Caption, null, properties));
                    sb.Append(WebLayoutHelper.EndCell());
                    sb.Append(WebLayoutHelper.EndRow());
                }

                // SDT variables
                if (column is SDTVariableNode && sdtVariables.Contains(column as SDTVariableNode))
                {
                    // SDT variable columns use different property keys: RunTimeSelectorTextBlock
                    // for the caption block and IsVisibleSDTVariable for the visibility variable.
                    SDTVariableNode sdtNode = column as SDTVariableNode;

                    sb.Append(WebLayoutHelper.BeginRow());
                    sb.Append(WebLayoutHelper.BeginCell());
                    sb.Append(WebLayoutHelper.TextBlock(sdtNode.GetPropertyValueExt("RunTimeSelectorTextBlock"), null, sdtNode.Caption));
                    sb.Append(WebLayoutHelper.EndCell());
                    sb.Append(WebLayoutHelper.BeginCell());

                    properties = new Dictionary<string, object>();
                    properties["labelPosition"] = "None";

                    // Binds the variable named by IsVisibleSDTVariable, not IsVisibleVariable as
                    // the other two column kinds do.
                    sb.Append(WebLayoutHelper.Variable((string)sdtNode.GetPropertyValue("IsVisibleSDTVariable"), null, sdtNode.Caption, null, properties));
                    sb.Append(WebLayoutHelper.EndCell());
                    sb.Append(WebLayoutHelper.EndRow());
                }
            }
        }
    }
}
