/*
 * Generates lines of panel source for a grid's saved layout: it builds the list of columns a user
 * may choose at runtime, loads the stored grid configuration, and applies frozen column titles,
 * column order and column visibility. Each method returns its text as a string, or null when its
 * feature check fails. The text from ApplyGridConfiguration emits "Do" calls into the routines
 * produced by GenerateLoadAvailableColumns, ApplyFreezeColumnTitles and HideShowColumns, so the
 * order of its emitted lines decides what runs before and after the configuration is loaded. The
 * GridColumns, GridColumn and GridConfiguration variable names are resolved through the root web
 * form node, while SelectedColumnOrder, FreezeColumnTitles and ClassCollection are resolved
 * through this grid node.
 */
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.RelationsManagement;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.Attributes;
using Jalnora.Udm.Framework.References;
using Jalnora.Udm.Framework.Utilities;
using Jalnora.Udm.Framework.VersionControl;
using System.Collections.Generic;
using System.Text;
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The ControlDef, MethodDef and VariableDef templates map a logical name to a generated name
    // containing {InternalName}. For a grid whose InternalName is Orders, the SelectedColumnOrder
    // template reads SelectedColumnOrder_Orders.
    [NodeDefinition("Grid", false, "Grid", InternalNameVisible = true, InternalNameDescription = "Name", ManagesChildrenSet = true, CaptionProperties = "InternalName:GridSDT:LevelGridSDT")]
    [ControlDef("ExportControl", ControlType_Enum.Javascript, ControlVisibilityType_Enum.RequiredBetweenNodes, "Export_{InternalName}", false)]
    [ControlDef("OrderByUC", ControlType_Enum.Javascript, ControlVisibilityType_Enum.RequiredBetweenNodes, "ExtendedGridUC_{InternalName}", false)]
    [ControlDef("ExportToCsvControl", ControlType_Enum.Javascript, ControlVisibilityType_Enum.RequiredBetweenNodes, "ExportToCsv_{InternalName}", false)]
    [ControlDef("ColumnFilterSections", ControlType_Enum.Javascript, ControlVisibilityType_Enum.RequiredBetweenNodes, "ColumnFilterSections_{InternalName}", false)]
    [ControlDef("ImportFromCsvCtl", ControlType_Enum.Javascript, ControlVisibilityType_Enum.RequiredBetweenNodes, "ImportFromCsvControl_{InternalName}", false)]
    [MethodDef("ColumnOrderChanged", MethodType_Enum.Javascript, MethodVisibilityType_Enum.RequiredBetweenNodes, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
    [MethodDef("ExportEvent", MethodType_Enum.Javascript, MethodVisibilityType_Enum.RequiredBetweenNodes, "'Export_{InternalName}'", true)]
    [MethodDef("OrderByUCClick", MethodType_Enum.Javascript, MethodVisibilityType_Enum.RequiredBetweenNodes, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
    [MethodDef("ImportFromCsv", MethodType_Enum.Javascript, MethodVisibilityType_Enum.RequiredBetweenNodes, "'ImportFromCsv_{InternalName}'", true)]
    [MethodDef("ExportToCsvEvent", MethodType_Enum.Javascript, MethodVisibilityType_Enum.RequiredBetweenNodes, "'ExportToCsv_{InternalName}'", true)]
    [MethodDef("ApplyGridConfiguration", MethodType_Enum.CSharp, MethodVisibilityType_Enum.RequiredBetweenNodes, "'E_ApplyGridConfiguration({InternalName})'", true)]
    [MethodDef("OnLineActivateSubroutine", MethodType_Enum.CSharp, MethodVisibilityType_Enum.RequiredOnLastCorrespondingNode, "'U_OnLineActivate({InternalName})'", true)]
    [MethodDef("OnLineActivateEvent", MethodType_Enum.Javascript, MethodVisibilityType_Enum.RequiredBetweenNodes, "{InternalName}.OnLineActivate", true)]
    [MethodDef("HideShowColumns", MethodType_Enum.CSharp, MethodVisibilityType_Enum.RequiredBetweenNodes, "'E_HideShowColumns({InternalName})'", true)]
    [MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.CSharp, MethodVisibilityType_Enum.RequiredBetweenNodes, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
    [MethodDef("SelectColumns", MethodType_Enum.Javascript, MethodVisibilityType_Enum.RequiredBetweenNodes, "'E_SelectColumns({InternalName})'", true)]
    [ControlDef("SelectColumns", ControlType_Enum.Javascript, ControlVisibilityType_Enum.RequiredBetweenNodes, "SELDAZOSelectColumns{InternalName}", false)]
    [ControlDef("ExtendedGridUC", ControlType_Enum.Javascript, ControlVisibilityType_Enum.RequiredBetweenNodes, "ExtendedGridUC_{InternalName}", false)]
    [ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.Javascript, ControlVisibilityType_Enum.RequiredBetweenNodes, "FreezeColumnTitlesContainer_{InternalName}", false)]
    [VariableDef("ExcelFileName", VariableVisibilityType_Enum.RequiredBetweenNodes, "ExcelFileName_{InternalName}", true)]
    [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.RequiredBetweenNodes, "ExcelErr_{InternalName}", true)]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.RequiredBetweenNodes, "SelectedOrderBy_{InternalName}", true)]
    [VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.RequiredBetweenNodes, "FreezeColumnTitles_{InternalName}", true)]
    [VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.RequiredBetweenNodes, "GridMetadataColumnGroup_{InternalName}", true)]
    [VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.RequiredBetweenNodes, "GridMetadataActionGroup_{InternalName}", true)]
    [VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.RequiredBetweenNodes, "SelectedColumnOrder_{InternalName}", true)]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.RequiredBetweenNodes, "GridOrder_{InternalName}", true)]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.RequiredBetweenNodes, "GridOrders_{InternalName}", true)]
    [VariableDef("GridMetadata", VariableVisibilityType_Enum.RequiredBetweenNodes, "GridMetadata_{InternalName}", true)]
    [VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.RequiredBetweenNodes, "GridMetadataColumn_{InternalName}", true)]
    public partial class GridNode : BaseGridNode, IGrid, IStandardActionsSecurity, IFilterContext, ICollectionView, IGenerateObject, IVariablesDefinitionGenerator, IVariablesGenerator
    {
        [BaseDesignerNodeMethodImplementer("LoadAvailableColumns")]
        public string GenerateLoadAvailableColumns()
        {
            IEnumerable<AttributeNode> runtimeColumnNames;
            IEnumerable<VariableNode> runtimeColumnVariables;
            IEnumerable<SDTVariableNode> runtimeColumnSDTVariables;

            // Two checks run in order, and either one can stop generation with null. The three
            // column collections come only from the out parameters of the second check, so they
            // are set only after the first check passes.
            if (!this.GetAllowRuntimeColumnSelectionValue())
                return null;
            if (!this.ShouldGenerateRuntimeColumnSelection(out runtimeColumnNames, out runtimeColumnVariables, out runtimeColumnSDTVariables))
                return null;

            StringBuilder generatedSources = new StringBuilder();
            // The root node is taken as the web form, and the column variable names used below are
            // resolved through it.
            WebFormNode formNode = this.Instance.RootNode as WebFormNode;
            // The collection is reassigned with new() at the start of the routine, so each run
            // builds the column list from an empty collection.
            generatedSources.AppendLine(string.Format("&{0} = new()", formNode.GetVariableName("GridColumns")));

            // Each column emits the same five lines: a new GridColumn, its name, its title, its
            // visibility, and the Add into GridColumns. The one GridColumn variable is reassigned
            // with new() before it is filled for each column.
            foreach (var attribute in runtimeColumnNames)
            {
                generatedSources.AppendLine(string.Format("&{0} = new()", formNode.GetVariableName("GridColumn")));
                // An attribute is stored by its bare name as a ! literal. For an attribute named
                // CustomerName the line reads &GridColumn.AttributeName = !"CustomerName", with
                // GridColumn standing for the form's generated name.
                generatedSources.AppendLine(string.Format("&{0}.AttributeName = !\"{1}\"", formNode.GetVariableName("GridColumn"), attribute.Name));
                // Title and visibility for attributes come from this node's own helpers, while the
                // two variable loops use KBObjectExtensions instead.
                generatedSources.AppendLine(string.Format("&{0}.ColumnTitle = {1}", formNode.GetVariableName("GridColumn"), GetAttributeColumnTitle(attribute)));
                generatedSources.AppendLine(string.Format("&{0}.ShowAttribute = {1}", formNode.GetVariableName("GridColumn"), GetAttributeShowAttribute(attribute)));
                generatedSources.AppendLine(string.Format("&{0}.Add(&{1})", formNode.GetVariableName("GridColumns"), formNode.GetVariableName("GridColumn")));
            }
            foreach (VariableNode variableNode in runtimeColumnVariables)
            {
                generatedSources.AppendLine(string.Format("&{0} = new()", formNode.GetVariableName("GridColumn")));
                // A variable's name is stored with a leading &, so a variable named Total gives
                // !"&Total". This keeps it apart from an attribute of the same name in the same
                // list.
                generatedSources.AppendLine(string.Format("&{0}.AttributeName = !\"&{1}\"", formNode.GetVariableName("GridColumn"), variableNode.Name));
                generatedSources.AppendLine(string.Format("&{0}.ColumnTitle = {1}", formNode.GetVariableName("GridColumn"), KBObjectExtensions.GetFormattedLongDescriptionOrDescription(variableNode)));
                generatedSources.AppendLine(string.Format("&{0}.ShowAttribute = {1}", formNode.GetVariableName("GridColumn"), KBObjectExtensions.GetVariableShowAttribute(variableNode)));
                generatedSources.AppendLine(string.Format("&{0}.Add(&{1})", formNode.GetVariableName("GridColumns"), formNode.GetVariableName("GridColumn")));
            }
            foreach (SDTVariableNode variableNode in runtimeColumnSDTVariables)
            {
                generatedSources.AppendLine(string.Format("&{0} = new()", formNode.GetVariableName("GridColumn")));
                // An SDT variable gets the prefix SDT:, so one named Item gives !"SDT:Item". Its
                // name therefore never matches a plain attribute or & variable entry.
                generatedSources.AppendLine(string.Format("&{0}.AttributeName = !\"SDT:{1}\"", formNode.GetVariableName("GridColumn"), variableNode.Name));
                generatedSources.AppendLine(string.Format("&{0}.ColumnTitle = {1}", formNode.GetVariableName("GridColumn"), KBObjectExtensions.GetFormattedLongDescriptionOrDescription(variableNode)));
                generatedSources.AppendLine(string.Format("&{0}.ShowAttribute = {1}", formNode.GetVariableName("GridColumn"), KBObjectExtensions.GetVariableShowAttribute(variableNode)));
                generatedSources.AppendLine(string.Format("&{0}.Add(&{1})", formNode.GetVariableName("GridColumns"), formNode.GetVariableName("GridColumn")));
            }
            // The whole collection is attached to the configuration only after all three loops
            // have added their entries.
            generatedSources.AppendLine(string.Format("&{0}.GridColumns = &{1}", formNode.GetVariableName("GridConfiguration"), formNode.GetVariableName("GridColumns")));
            return generatedSources.ToString();
        }

        [BaseDesignerNodeMethodImplementer("ApplyGridConfiguration")]
        public string ApplyGridConfiguration()
        {
            if (!this.ShouldGenerateGridConfiguration())
                return null;

            WebFormNode formNode = this.Instance.RootNode as WebFormNode;
            StringBuilder generatedSources = new StringBuilder();
            // LoadAvailableColumns is called before the load, so GridConfiguration already holds
            // the full column list when the stored settings are read into it.
            if (this.ShouldGenerateAllowRuntimeColumnSelection())
                generatedSources.AppendLine(string.Format("Do {0}", this.GetMethodName("LoadAvailableColumns")));
            // The stored configuration is looked up by the running program's name (&Pgmname)
            // together with this grid's FilterId, which is emitted as a ! literal.
            generatedSources.AppendLine(string.Format("SELDAZOLoadGridConfiguration.Call(&Pgmname,!\"{0}\",&{1})", this.FilterId, formNode.GetVariableName("GridConfiguration")));
            if (this.ShouldGenerateFreezeColumnTitles())
                generatedSources.AppendLine(string.Format("Do {0}", this.GetMethodName("ApplyFreezeColumnTitles")));
            // The saved column order is copied into the grid's SelectedColumnOrder variable only
            // when the effective reorder setting is Enabled.
            if (this.GetAllowRuntimeColumnOrderCustomizationEffectiveValue() == RuntimeColumnReorderValue.Enabled)
                generatedSources.AppendLine(string.Format("&{0} = &{1}.GridColumnsOrder", this.GetVariableName("SelectedColumnOrder"), formNode.GetVariableName("GridConfiguration")));
            // HideShowColumns is emitted last, after the configuration has been loaded and the
            // order applied, and only under the same check that emitted the LoadAvailableColumns
            // call.
            if (this.ShouldGenerateAllowRuntimeColumnSelection())
                generatedSources.AppendLine(string.Format("Do {0}", this.GetMethodName("HideShowColumns")));
            return generatedSources.ToString();
        }

        [BaseDesignerNodeMethodImplementer("ApplyFreezeColumnTitles")]
        public string ApplyFreezeColumnTitles()
        {
            if (!this.ShouldGenerateFreezeColumnTitles())
                return null;

            StringBuilder generatedSources = new StringBuilder();
            WebFormNode formNode = this.Instance.RootNode as WebFormNode;
            // The freeze flag is first copied from the loaded configuration into this grid's
            // FreezeColumnTitles variable. The client call on the next line then reads that
            // variable.
            generatedSources.AppendLine(string.Format("&{0} = &{1}.FreezeColumnTitles", this.GetVariableName("FreezeColumnTitles"), formNode.GetVariableName("GridConfiguration")));
            // The emitted call passes this, the freeze flag and the grid's ClassCollection
            // variable to gx.ew.freezeGridHeaders.
            generatedSources.AppendLine(string.Format("gx.ew.freezeGridHeaders(this,&{0},&{1})", this.GetVariableName("FreezeColumnTitles"), this.GetVariableName("ClassCollection")));
            return generatedSources.ToString();
        }
    }
}
