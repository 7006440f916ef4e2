/*
 * Generates the grid-specific event code for a web panel as text, and each method returns null
 * when its feature is turned off so that no code is emitted. The class attributes declare the
 * grid's methods, variables and controls, and each name is built from the node's InternalName. The
 * root WebFormNode supplies the names of the shared GridColumns, GridColumn and GridConfiguration
 * variables. ApplyGridConfiguration ties the rest together: it emits calls to the
 * LoadAvailableColumns, ApplyFreezeColumnTitles and HideShowColumns routines around one load of
 * the saved grid configuration, in a fixed order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Helpers;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.WWForm;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Expertinos.Classes;

using Artech.Common.Framework;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.Common.NodeExtendsWithGXSpecific;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Handlers;
using Jalnora.SELDAZO.WebPanelBuilder;
using Jalnora.SELDAZO.WebPanelBuilder.Generator;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each name template contains {InternalName}, so two grids on the same panel get separate
    // events, variables and controls. Renaming a template changes every identifier that the
    // generated code refers to by that entry.
    [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons),
            InternalNameVisible = true,
            InternalNameDescription = "Name",
            CaptionProperties = "InternalName",
            ManagesChildrenSet = true
        )]
    [MethodDef("ApplyGridConfiguration", MethodType_Enum.Attribute, MethodVisibilityType_Enum.Public, "'E_ApplyGridConfiguration({InternalName})'")]
    [MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Attribute, MethodVisibilityType_Enum.Public, "'E_ApplyFreezeColumnTitles({InternalName})'")]
    [MethodDef("OnLineActivateSubroutine", MethodType_Enum.Attribute, MethodVisibilityType_Enum.Protected, "'U_OnLineActivate({InternalName})'")]
    
    #region GRIDMETHODSANDEVENTS
    [MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "{InternalName}.OnLineActivate")]
    [MethodDef("HideShowColumns", MethodType_Enum.Attribute, MethodVisibilityType_Enum.Public, "'E_HideShowColumns({InternalName})'")]
    [MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "ExtendedGridUC_{InternalName}.OrderByChanged")]
    [MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'Export_{InternalName}'")]
    [MethodDef("ColumnOrderChanged", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "ExtendedGridUC_{InternalName}.ColumnOrderChanged")]
    [MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'E_SelectColumns({InternalName})'")]
    [MethodDef("SwitchToGridView", MethodType_Enum.Event, Constants.SwitchToGridView_Visibility, "'ToggleContentView_{InternalName}'")]

    [MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ImportFromCsv_{InternalName}'")]
    [MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ExportToCsv_{InternalName}'")]
    #endregion GRIDMETHODSANDEVENTS
    #region GRIDVARIABLES
    [VariableDef("ExcelFileName", VariableVisibilityType_Enum.Public, "ExcelFileName_{InternalName}")]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Public, "SelectedOrderBy_{InternalName}")]
    [VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Public, "FreezeColumnTitles_{InternalName}")]
    [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Public, "ExcelErr_{InternalName}")]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.Public, "GridOrder_{InternalName}")]
    [VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.Public, "GridMetadataColumnGroup_{InternalName}")]
    [VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.Public, "GridMetadataColumn_{InternalName}")]
    [VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.Public, "GridMetadataActionGroup_{InternalName}")]
    [VariableDef("GridMetadata", VariableVisibilityType_Enum.Public, "GridMetadata_{InternalName}")]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.Public, "GridOrders_{InternalName}")]
    [VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.Public, "SelectedColumnOrder_{InternalName}")]
    #endregion GRIDVARIABLES
    #region GRIDCONTROLS
    [ControlDef("ExportToCsvControl", ControlType_Enum.DataProvider, ControlVisibilityType_Enum.Private, "ExportToCsv_{InternalName}")]
    [ControlDef("ImportFromCsvCtl", ControlType_Enum.DataProvider, ControlVisibilityType_Enum.Private, "ImportFromCsvControl_{InternalName}")]
    [ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.DataProvider, ControlVisibilityType_Enum.Private, "FreezeColumnTitlesContainer_{InternalName}")]
    [ControlDef("ExportControl", ControlType_Enum.DataProvider, ControlVisibilityType_Enum.Private, "Export_{InternalName}")]
    [ControlDef("ExtendedGridUC", ControlType_Enum.DataProvider, ControlVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}")]
    [ControlDef("ColumnFilterSections", ControlType_Enum.DataProvider, ControlVisibilityType_Enum.Private, "ColumnFilterSections_{InternalName}")]
    [ControlDef("SelectColumns", ControlType_Enum.DataProvider, ControlVisibilityType_Enum.Private, "K2BSelectColumns{InternalName}")]
    [ControlDef("OrderByUC", ControlType_Enum.DataProvider, ControlVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}")]
    #endregion GRIDCONTROLS
    public class GridNode : BaseGridNode
                            , IVariablesGenerator
                            , IGrid
                            , IStandardActionsSecurity
                            , IGenerateObject
                            , IVariablesDefinitionGenerator
    {

        // Builds the body of the LoadAvailableColumns routine: one collection entry for each
        // column the user may pick at runtime. Each entry takes five code lines, so 2 attributes,
        // 1 plain variable and no SDT members give 1 + 5*3 + 1 = 17 lines.
        [BaseDesignerNodeMethodImplementer("LoadAvailableColumns")]
        public string GenerateLoadAvailableColumns()
        {
            IEnumerable<AttributeNode> availableAttributes;
            IEnumerable<VariableNode> nonDerivedVariables;
            IEnumerable<SDTVariableNode> sdtVariables;
            StringBuilder sb;

            // Both checks must pass. The second check also supplies the three column sources, so
            // it has to run before the loops that read them.
            if (GetAllowRuntimeColumnSelectionValue() && ShouldGenerateRuntimeColumnSelection(out availableAttributes, out nonDerivedVariables, out sdtVariables))
            {
                sb = new StringBuilder();

                WebFormNode wf = Root as WebFormNode;
                // The collection is reset first so that entries from an earlier run of the routine
                // are not added twice.
                sb.AppendWriteCodeLine(string.Concat("&", wf.GetProperty("GridColumns"), " = new()"));

                // For an attribute, the qualified name is written as a literal, and the column
                // title comes from the attribute's column-title property, quoted.
                foreach (var avb in availableAttributes)
                {
                    sb.AppendWriteCodeLine(string.Concat("&", wf.GetProperty("GridColumn"), " = new()"));
                    sb.AppendWriteCodeLine(string.Concat("&", wf.GetProperty("GridColumn"), ".AttributeName = !\"" ,avb.QualifiedName, "\""));
                    sb.AppendWriteCodeLine(string.Concat("&", wf.GetProperty("GridColumn"), ".ColumnTitle = " , avb.GetPropertyValue<string>(AttributesCapacity.COLTITLE_PROPERTY).Quoted()));
                    // ToInvariantString keeps the generated value independent of the designer's
                    // culture settings.
                    sb.AppendWriteCodeLine(string.Format("&{0}.ShowAttribute = {1}", wf.GetProperty("GridColumn"), avb.GetPropertyValue(PropertiesNames.ShowAttribute).ToInvariantString()));
                    sb.AppendWriteCodeLine(string.Concat("&", wf.GetProperty("GridColumns"), ".Add(&", wf.GetProperty("GridColumn"), ")"));
                }

                // Variable columns differ from attributes only in the name written: a variable
                // called Total becomes !"&Total", so the leading & marks it as a variable rather
                // than an attribute.
                foreach (var vrb in nonDerivedVariables)
                {
                    sb.AppendWriteCodeLine(string.Concat("&", wf.GetProperty("GridColumn"), " = new()"));
                    sb.AppendWriteCodeLine(string.Concat("&", wf.GetProperty("GridColumn"), ".AttributeName = !\"&", vrb.Name, "\""));
                    sb.AppendWriteCodeLine(string.Concat("&", wf.GetProperty("GridColumn"), ".ColumnTitle = ", vrb.GetPropertyValue<string>(VariableCapacity.COLTITLE_PROPERTY).Quoted()));
                    sb.AppendWriteCodeLine(string.Format("&{0}.ShowAttribute = {1}", wf.GetProperty("GridColumn"), vrb.GetPropertyValue(PropertiesNames.ShowAttribute).ToInvariantString()));
                    sb.AppendWriteCodeLine(string.Concat("&", wf.GetProperty("GridColumns"), ".Add(&", wf.GetProperty("GridColumn"), ")"));
                }

                // SDT members are marked with an SDT: prefix followed by their fully qualified
                // structured name, which keeps them apart from both attributes and plain
                // variables.
                foreach (var vrb in sdtVariables)
                {
                    sb.AppendWriteCodeLine(string.Concat("&", wf.GetProperty("GridColumn"), " = new()"));
                    sb.AppendWriteCodeLine(string.Concat("&", wf.GetProperty("GridColumn"), ".AttributeName = !\"SDT:" , vrb.Structured_FullyQualifiedName(), "\"")); // Handling it as nested properties
                    sb.AppendWriteCodeLine(string.Concat("&", wf.GetProperty("GridColumn"), ".ColumnTitle = ", vrb.GetPropertyValue<string>(VariableCapacity.COLTITLE_PROPERTY).Quoted()));
                    sb.AppendWriteCodeLine(string.Format("&{0}.ShowAttribute = {1}", wf.GetProperty("GridColumn"), vrb.GetPropertyValue(PropertiesNames.ShowAttribute).ToInvariantString()));
                    sb.AppendWriteCodeLine(string.Concat("&", wf.GetProperty("GridColumns"), ".Add(&", wf.GetProperty("GridColumn"), ")"));
                }

                // The filled collection is stored on the grid configuration only after all three
                // loops have finished, so it carries every column before the configuration is
                // loaded.
                sb.AppendWriteCodeLine(string.Concat("&", wf.GetProperty("GridConfiguration"), ".GridColumns = &", wf.GetProperty("GridColumns")));
                
                return sb.ToString();
            }
            // Returning null means no routine body is generated when column selection is off or
            // has nothing to offer.
            return null;
        }

        // Builds the ApplyFreezeColumnTitles routine, which reads the freeze setting from the
        // loaded grid configuration.
        [BaseDesignerNodeMethodImplementer("ApplyFreezeColumnTitles")]
        public string ApplyFreezeColumnTitles()
        {
            StringBuilder sb;
            if (ShouldGenerateFreezeColumnTitlesPropertyValue())
            {
                sb = new StringBuilder();
                WebFormNode wf = Root as WebFormNode;
                // This copy relies on GridConfiguration already being filled, which
                // ApplyGridConfiguration arranges by emitting the load call before calling this
                // routine.
                sb.AppendWriteCodeLine(string.Concat("&", GetProperty("FreezeColumnTitles") as string, " = &", wf.GetProperty("GridConfiguration"), ".FreezeColumnTitles"));
                // The helper receives this grid's freeze variable name and its ClassCollection
                // property, so the header-freezing code is tied to this grid's variable and
                // classes.
                sb.GenerateWPGridFreezeHeadersMethod(GetProperty("FreezeColumnTitles") as string, GetProperty("ClassCollection") as string);
                return sb.ToString();
            }
            return null;
        }

        // Builds the ApplyGridConfiguration routine, and its order of steps matters. Available
        // columns are listed first, then the stored configuration is loaded. After that, freeze
        // titles and column order are read from the configuration, and HideShowColumns runs last.
        [BaseDesignerNodeMethodImplementer("ApplyGridConfiguration")]
        public string ApplyGridConfiguration()
        {
            WebFormNode wf;
            StringBuilder sb;
            // When the grid has no configuration to apply, null is returned and none of the
            // dependent steps are emitted.
            if (ShouldGenerateGridConfiguration())
            {
                wf = Root as WebFormNode;
                sb = new StringBuilder();
                // The column list must be on GridConfiguration before the load call receives it,
                // so this Do comes first.
                if (ShouldGenerateAllowRuntimeColumnSelection())
                {
                    sb.AppendWriteCodeLine("Do " + GetProperty("LoadAvailableColumns") as string);
                }
                // The load call is keyed by &Pgmname together with this grid's InternalName, so
                // each grid on each program keeps its own stored configuration.
                sb.AppendWriteCodeLine(string.Concat("K2BLoadGridConfiguration", ".Call(&Pgmname,!\"", ((IInternalNameNode)this).InternalName, "\",&", wf.GetProperty("GridConfiguration"),")"));
                // This uses the same check that ApplyFreezeColumnTitles uses, so the Do is emitted
                // only when that routine produces a body.
                if (ShouldGenerateFreezeColumnTitlesPropertyValue())
                {
                    sb.AppendWriteCodeLine("Do " + GetProperty("ApplyFreezeColumnTitles") as string);
                }
                // Only when reordering is effectively enabled is the saved column order copied
                // into this grid's SelectedColumnOrder variable. This copy comes after the load
                // call, which fills GridColumnsOrder.
                if (GetAllowRuntimeColumnOrderCustomizationEffectiveValue() == RuntimeColumnReorderValue.Enabled)
                {
                    sb.AppendWriteCodeLine(string.Concat("&", GetProperty("SelectedColumnOrder") as string, " = &", wf.GetProperty("GridConfiguration"), ".GridColumnsOrder"));
                }
                // The selection check is repeated here so that the column visibility step runs
                // after all the other settings have been applied.
                if (ShouldGenerateAllowRuntimeColumnSelection())
                {
                    sb.AppendWriteCodeLine("Do " + GetProperty("HideShowColumns") as string);
                }
                return sb.ToString();
            }
            else
            {
                // A null result lets the caller skip the routine for this grid entirely.
                return null;
            }
            
        }

    }
}
