/*
 * Declares the Grid node of a web panel builder through attributes, and adds the part that writes
 * the grid's content settings form. The attributes register variables, events, subroutines and
 * controls whose generated names come from templates containing {InternalName}. The form method
 * first writes the base class settings into the shared StringBuilder. When runtime column
 * selection is allowed, it then appends one row per hideable column. Each row holds a title text
 * block and a visibility variable for that column.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Genexus.Common.Attributes;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Common.Collections;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Attributes.AttributeManagers;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Resources;
using Jalnora.SELDAZO.Packages.Editors.UpdateEditor;
using Artech.Genexus.Common.Attributes.AttributeValues;
using System.Linq;
using Artech.Common.Helpers;
using Artech.Genexus.Common.Nodes;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Infragistics;
using LanviRa.DataViewFunctions;
using Artech.Genexus.Common.Parts.Web;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.ComponentModel;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using LanviRa.RefactorHelper;
using Jalnora.SELDAZO.Common.Tasks;
using Artech.Genexus.Common.Entities;
using Table = Artech.Genexus.Common.Nodes.Table;
using Comments = Artech.Genexus.Common.EventHash.Categories.Comments;
using Jalnora.SELDAZO.WebPanelBuilderGen.Compatibility;
using Artech.Genexus.Common.Dictionaries.CustomProperties;
using LanviRa.ExceptionHandling;
using Jalnora.SELDAZO.Common.ModuleDependency;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.Common.Controllers;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.GubuTaskNodes;
using System.Linq.Expressions;
using LanviRa.Refactoring;
using System.Runtime.CompilerServices;
using LanviRa.Helpers;
using Artech.Common.Controls.BandedGrid;
using Jalnora.SELDAZO.ObjectDesigner.Generator.GridV2;
using Artech.Genexus.Common.Parts.SDPanel;
using Artech.Architecture.Common.Helpers;
using Artech.Genexus.Common.CustomTypes.EventParameters;
using Artech.Common.Controls.ValueEditors.DefaultConverters;
using Artech.Genexus.Common.Support;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common.WorkWithHelpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each name template embeds the node's InternalName, so two grids on one panel get distinct
    // generated names; for a grid named Grid1, "GridTotal_{InternalName}" yields GridTotal_Grid1
    // and "'Export_{InternalName}'" yields 'Export_Grid1'.
    [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]

    //Contextual variables

    [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.ProtectedSi, "ExcelErr_{InternalName}", true)]
    [VariableDef("ExcelFileName", VariableVisibilityType_Enum.ProtectedSi, "ExcelFileName_{InternalName}", true)]
    [VariableDef("GridTotal", VariableVisibilityType_Enum.ProtectedSi, "GridTotal_{InternalName}", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.ProtectedSi, "GridColumns_{InternalName}", true)]
    [VariableDef("GridTotals", VariableVisibilityType_Enum.ProtectedSi, "GridTotals_{InternalName}", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.ProtectedSi, "GridColumn_{InternalName}", true)]
    [MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.ProtectedSi, "'Export_{InternalName}'", true)]

    [MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ToggleContentView_{InternalName}'", true)]
    [MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.ProtectedSi, "'E_SelectColumns({InternalName})'", true)]
    [MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.ProtectedSi, "OrderByUC_{InternalName}.OrderByChanged", true)]

    // Contextual Controls
    [ControlDef("GridFiltersUC", ControlType_Enum.Genexus, ControlVisibilityType_Enum.ProtectedSi, "GridFiltersUC_{InternalName}")]
    [ControlDef("GridTotalsUC", ControlType_Enum.Genexus, ControlVisibilityType_Enum.ProtectedSi, "GridTotalsUC_{InternalName}")]
    [ControlDef("ColumnFilterSections", ControlType_Enum.Genexus, ControlVisibilityType_Enum.ProtectedSi, "ColumnFilterSections_{InternalName}")]
    [ControlDef("SelectColumns", ControlType_Enum.Genexus, ControlVisibilityType_Enum.ProtectedSi, "K2BSelectColumns{InternalName}")]
    [ControlDef("OrderByUC", ControlType_Enum.Genexus, ControlVisibilityType_Enum.ProtectedSi, "OrderByUC_{InternalName}")]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.ProtectedSi, "SelectedOrderBy_{InternalName}", true)]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.ProtectedSi, "GridOrder_{InternalName}", true)]

    [ControlDef("ExportControl", ControlType_Enum.Genexus, ControlVisibilityType_Enum.ProtectedSi, "Export_{InternalName}")]

    //Subroutine OnLineActivate
    [VariableDef("GridOrders", VariableVisibilityType_Enum.ProtectedSi, "GridOrders_{InternalName}", true)]
    [MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_OnLineActivate({InternalName})'", true)]
    [MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.ProtectedSi, "{InternalName}.OnLineActivate", true)]

    [MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.ProtectedSi, "'E_HideShowColumns({InternalName})'", true)]
    public partial class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses, IGrid, IGenerateObject
    {
        // NoInlining keeps this override as its own frame rather than letting the JIT merge it
        // into callers.
        [MethodImpl(MethodImplOptions.NoInlining)]
		protected override void AppendGridContentSettingsAbstractForm(WebFormPart webFormPart, StringBuilder sb)
        {
		    // The base content is appended first, so every column-selection row written below
		    // lands after it in sb; the early return leaves the base output as the whole result.
		    base.AppendGridContentSettingsAbstractForm(webFormPart, sb);

            // Without runtime column selection no visibility variables are offered, so the form
            // keeps only the base settings.
            if (!AllowRuntimeColumnSelection)
                return;

		    IEnumerable<AttributeNode> hideableAttributes;
            IEnumerable<VariableNode> hideableVariables;
            IEnumerable<SDTVariableNode> hideableSDTVariableNodes;

            // Fills three sets of columns that may be hidden at runtime, one per column kind; only
            // columns found in these sets get a row below.
            GetHideableColumns(out hideableAttributes, out hideableVariables, out hideableSDTVariableNodes);

            // Rows follow the order of the GridColumnsNode children, not the order of the hideable
            // sets, so the form lists columns as the grid shows them.
            foreach (BaseDesignerNode columnNode in GetChildByType<GridColumnsNode>().GetChildren())
            {
                // Columns of other kinds, or attributes not in the hideable set, produce no row
                // here.
                if ((columnNode is AttributeNode) && (hideableAttributes.Contains(columnNode as AttributeNode)))
                {
                    AttributeNode columnAttribute = columnNode as AttributeNode;
                    // Each hideable column becomes one two-cell row: the left cell shows the
                    // column title, the right cell holds its visibility variable.
                    sb.Append(BeginRow());
                    sb.Append(BeginCell());
                    sb.Append(TextBlock(GetColumnControlName(columnAttribute, "RunTimeSelectionTextBlock"), null, GetColumnTitle(columnAttribute)));
                    sb.Append(EndCell());
                    sb.Append(BeginCell());
                    // labelPosition None suppresses the variable's own label, so the title passed
                    // to it is not shown a second time beside the text block.
                    var attributePropertiesDict = new Dictionary<string, object>();
                    attributePropertiesDict.Add("labelPosition", "None");
                    // The variable name is derived from the column with the "IsVisibleVariable"
                    // suffix, which ties this form control to the column's generated visibility
                    // variable.
                    var attributeLayoutItem = WebLayoutHelper.Variable(
                        GetColumnVariableName(columnAttribute, "IsVisibleVariable"),
                        null,
                        GetColumnTitle(columnAttribute),
                        null,
                        attributePropertiesDict);
                    sb.Append(attributeLayoutItem);
                    sb.Append(EndCell());
                    sb.Append(EndRow());
                }
                // Uses the same row layout as the attribute case, but for plain variable columns;
                // it is a separate if rather than else-if, so a node that passed more than one
                // type test would get more than one row.
                if ((columnNode is VariableNode) && (hideableVariables.Contains(columnNode as VariableNode)))
                {
                    VariableNode columnVariable = columnNode as VariableNode;
                    sb.Append(BeginRow());
                    sb.Append(BeginCell());
                    // Variable columns use the "VarRunTimeSelectorTextBlock" suffix, which differs
                    // from the attribute suffix, so the text block names of attribute and variable
                    // columns do not collide.
                    sb.Append(TextBlock(GetColumnControlName(columnVariable, "VarRunTimeSelectorTextBlock"), null, GetColumnTitle(columnVariable)));
                    sb.Append(EndCell());
                    sb.Append(BeginCell());
                    var columnVariablePropertiesDict = new Dictionary<string, object>();
                    columnVariablePropertiesDict.Add("labelPosition", "None");
                    var variableLayoutItem = WebLayoutHelper.Variable(
                        GetColumnVariableName(columnVariable, "IsVisibleVariable"),
                        null,
                        GetColumnTitle(columnVariable),
                        null,
                        columnVariablePropertiesDict);
                    sb.Append(variableLayoutItem);
                    sb.Append(EndCell());
                    sb.Append(EndRow());
                }

                // SDT variable columns follow the same row pattern and are checked against their
                // own hideable set.
                if ((columnNode is SDTVariableNode) && (hideableSDTVariableNodes.Contains(columnNode as SDTVariableNode)))
                {
                    SDTVariableNode sdtVariableNode = columnNode as SDTVariableNode;
                    sb.Append(BeginRow());
                    sb.Append(BeginCell());
                    sb.Append(TextBlock(GetColumnControlName(sdtVariableNode, "RunTimeSelectorTextBlock"), null, GetColumnTitle(sdtVariableNode)));
                    sb.Append(EndCell());
                    sb.Append(BeginCell());
                    var sdtVariablePropertiesDict = new Dictionary<string, object>();
                    sdtVariablePropertiesDict.Add("labelPosition", "None");
                    // SDT columns bind to a name built with "IsVisibleSDTVariable" instead of
                    // "IsVisibleVariable", so their visibility variables are named apart from
                    // those of plain variables.
                    var sdtVariableLayoutItem = WebLayoutHelper.Variable(
                        GetColumnVariableName(sdtVariableNode, "IsVisibleSDTVariable"),
                        null,
                        GetColumnTitle(sdtVariableNode),
                        null,
                        sdtVariablePropertiesDict);
                    sb.Append(sdtVariableLayoutItem);
                    sb.Append(EndCell());
                    sb.Append(EndRow());
                }
            }
        }

    }
}
