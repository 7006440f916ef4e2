/*
 * Generates source code for one grid in a designed web panel by appending lines of procedural
 * script (Do, For…In, Do Case, program calls) to a StringBuilder that the base class passes in.
 * The save-settings step loads the stored grid configuration, copies per-column visibility flags
 * into it when hideable columns exist, optionally copies the frozen-titles choice, and saves it
 * back. Column collections are built by selecting child elements under the Columns path. The
 * runtime-column-selection check narrows those children to the ones that are neither bound to a
 * visibility variable nor conditional. The load step emits conditional row-class code and hands
 * the per-class output to a helper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common;
using Artech.Common.Collections;
using Artech.Common.Helpers.Errors;
using Artech.Common.Helpers.IO;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Types;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;
using LanviRa.Resources;
using KBCommon = Artech.Common.Helpers.IO.KBObject;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.UI.Controls;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Config;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers.CodeDataSource;
using Jalnora.SELDAZO.WebPanelBuilderGen.SDTs;
using Jalnora.SELDAZO.Common.Interop;
using Artech.Genexus.Common.Interop.References;
using System.Text;
using LanviRa.Utils.Xml;
using LanviRa.Utils;
using LanviRa.Utils.Collections;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Compiler;
using WbpTypes = Jalnora.SELDAZO.WebPanelBuilder.Interop;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each variable, control and method declared here gets its generated name from a template with
    // {InternalName}, so every grid instance has its own copy; a grid named Orders, for example,
    // gets a variable named GridMetadata_Orders and an event named 'Export_Orders'.
    [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons),
        InternalNameVisible = true, InternalNameDescription = "Name",
        CaptionProperties = "InternalName",
        ManagesChildrenSet = true)]
    [VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.FoundInGlobals, "GridMetadataColumnGroup_{InternalName}", true)]
    [VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.FoundInGlobals, "SelectedColumnOrder_{InternalName}", true)]
    [VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.FoundInGlobals, "GridMetadataColumn_{InternalName}", true)]
    [VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.FoundInGlobals, "GridMetadataActionGroup_{InternalName}", true)]
    [VariableDef("GridMetadata", VariableVisibilityType_Enum.FoundInGlobals, "GridMetadata_{InternalName}", true)]
    [ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.InsideContentDataSubcontrolGroup, ControlVisibilityType_Enum.InsideWBPContainer, "FreezeColumnTitlesContainer_{InternalName}", false)]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.FoundInGlobals, "GridOrders_{InternalName}", true)]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.FoundInGlobals, "GridOrder_{InternalName}", true)]
    [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.FoundInGlobals, "ExcelErr_{InternalName}", true)]
    [VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.FoundInGlobals, "FreezeColumnTitles_{InternalName}", true)]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.FoundInGlobals, "SelectedOrderBy_{InternalName}", true)]
    [VariableDef("ExcelFileName", VariableVisibilityType_Enum.FoundInGlobals, "ExcelFileName_{InternalName}", true)]
    [ControlDef("SelectColumns", ControlType_Enum.InsideContentDataSubcontrolGroup, ControlVisibilityType_Enum.InsideWBPContainer, "SELDAZOSelectColumns{InternalName}", false)]
    [MethodDef("SelectColumns", MethodType_Enum.EventWithEventCode, MethodVisibilityType_Enum.Public, "'E_SelectColumns({InternalName})'", true)]
    [ControlDef("ExportControl", ControlType_Enum.InsideContentDataSubcontrolGroup, ControlVisibilityType_Enum.InsideWBPContainer, "Export_{InternalName}", false)]
    [MethodDef("ExportToCsvEvent", MethodType_Enum.EventWithEventCode, MethodVisibilityType_Enum.Public, "'ExportToCsv_{InternalName}'", true)]
    [ControlDef("ExportToCsvControl", ControlType_Enum.InsideContentDataSubcontrolGroup, ControlVisibilityType_Enum.InsideWBPContainer, "ExportToCsv_{InternalName}", false)]
    [ControlDef("ImportFromCsvCtl", ControlType_Enum.InsideContentDataSubcontrolGroup, ControlVisibilityType_Enum.InsideWBPContainer, "ImportFromCsvControl_{InternalName}", false)]
    [MethodDef("ImportFromCsv", MethodType_Enum.EventWithEventCode, MethodVisibilityType_Enum.Public, "'ImportFromCsv_{InternalName}'", true)]
    [ControlDef("ColumnFilterSections", ControlType_Enum.InsideContentDataSubcontrolGroup, ControlVisibilityType_Enum.InsideWBPContainer, "ColumnFilterSections_{InternalName}", false)]
    [ControlDef("ExtendedGridUC", ControlType_Enum.InsideContentDataSubcontrolGroup, ControlVisibilityType_Enum.InsideWBPContainer, "ExtendedGridUC_{InternalName}", false)]
    [ControlDef("OrderByUC", ControlType_Enum.InsideContentDataSubcontrolGroup, ControlVisibilityType_Enum.InsideWBPContainer, "ExtendedGridUC_{InternalName}", false)]

    [MethodDef("ApplyGridConfiguration", MethodType_Enum.Program, MethodVisibilityType_Enum.Public, "'E_ApplyGridConfiguration({InternalName})'", true)]
    [MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Program, MethodVisibilityType_Enum.Public, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
    [MethodDef("OnLineActivateSubroutine", MethodType_Enum.Program, MethodVisibilityType_Enum.Private, "'U_OnLineActivate({InternalName})'", true)]
    [MethodDef("OnLineActivateEvent", MethodType_Enum.EventWithEventCode, MethodVisibilityType_Enum.Public, "{InternalName}.OnLineActivate", true)]
    [MethodDef("HideShowColumns", MethodType_Enum.Program, MethodVisibilityType_Enum.Public, "'E_HideShowColumns({InternalName})'", true)]
    [MethodDef("OrderByUCClick", MethodType_Enum.EventWithEventCode, MethodVisibilityType_Enum.Public, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
    [MethodDef("ExportEvent", MethodType_Enum.EventWithEventCode, MethodVisibilityType_Enum.Public, "'Export_{InternalName}'", true)]
    [MethodDef("ColumnOrderChanged", MethodType_Enum.EventWithEventCode, MethodVisibilityType_Enum.Public, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
    [MethodDef("SwitchToGridView", MethodType_Enum.EventWithEventCode, MethodVisibilityType_Enum.Internal, "'ToggleContentView_{InternalName}'", true)]
    public partial class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject, IVariablesDefinitionGenerator
    {
        // The output order matters: the base class's save code comes first, then the configuration
        // block, and the selected-order copy comes last. The configuration block is emitted only
        // when ShouldGenerateGridConfiguration is true. The name of the configuration variable
        // comes from the root form's GridConfiguration property.
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void AppendSpecificSaveSettingsCode(StringBuilder sb)
        {
            base.AppendSpecificSaveSettingsCode(sb);
            if (ShouldGenerateGridConfiguration())
            {
                // The root element is assumed to be a WebFormNode; any other type makes the
                // as-cast yield null, and the property reads below then throw.
                WebFormNode wfRoot = base.FormDesignerPart.RootElement as WebFormNode;
                if (ShouldGenerateAllowRuntimeColumnSelection())
                    AppendLine(sb, "Do " + this.NameForServer("LoadAvailableColumns"));

                // With a GridConfiguration property of GridCfg and a grid named Grid1, this emits
                // SELDAZOLoadGridConfiguration.Call(&Pgmname, !"Grid1", &GridCfg), so stored
                // settings are read before they are changed and saved.
                AppendLine(sb, StringUtil.Format("SELDAZOLoadGridConfiguration.Call(&Pgmname, !\"{1}\", &{0})", wfRoot.GetPropertyValue("GridConfiguration"), this.InternalName));
                // The column loop needs both the option value and at least one hideable column; if
                // no column qualifies, nothing is emitted between the load call and the save call.
                if (this.GetAllowRuntimeColumnSelectionValue())
                {
                    IEnumerable<AttributeNode> hideableAtts = null;
                    IEnumerable<VariableNode> hideableVars = null;
                    IEnumerable<SDTVariableNode> hideableSDTVars = null;
                    if (ShouldGenerateRuntimeColumnSelection(out hideableAtts, out hideableVars, out hideableSDTVars))
                    {
                        // The emitted loop walks the configuration's GridColumns collection and
                        // uses a Do Case on each column's AttributeName to find the matching grid
                        // column.
                        AppendLine(sb, StringUtil.Format("For &{0} In &{1}", wfRoot.GetPropertyValue("GridColumn"), wfRoot.GetPropertyValue("GridConfiguration") + ".GridColumns"));
                        AppendLine(sb, "\tDo Case");
                        foreach (AttributeNode att in hideableAtts)
                        {
                            // Attributes are matched by their bare name, variables with an &
                            // prefix and SDT variables with an SDT: prefix, so an attribute Total,
                            // a variable &Total and an SDT item SDT:Total get separate Case
                            // branches.
                            AppendLine(sb, StringUtil.Format("\tCase &{1}.AttributeName = !\"{0}\"", att.AttributeName, wfRoot.GetPropertyValue("GridColumn")));
                            AppendLine(sb, StringUtil.Format("\t\t&{1}.ShowAttribute = &{0}", att.GetPropertyValue("IsVisibleVariable"), wfRoot.GetPropertyValue("GridColumn")));
                        }

                        foreach (VariableNode var in hideableVars)
                        {
                            AppendLine(sb, StringUtil.Format("\tCase &{1}.AttributeName = !\"&{0}\"", var.AttributeName, wfRoot.GetPropertyValue("GridColumn")));
                            AppendLine(sb, StringUtil.Format("\t\t&{1}.ShowAttribute = &{0}", var.GetPropertyValue("IsVisibleVariable"), wfRoot.GetPropertyValue("GridColumn")));
                        }

                        foreach (SDTVariableNode var in hideableSDTVars)
                        {
                            AppendLine(sb, StringUtil.Format("\tCase &{1}.AttributeName = !\"SDT:{0}\"", var.AttributeName, wfRoot.GetPropertyValue("GridColumn")));
                            // SDT columns read the IsVisibleSDTVariable property instead of
                            // IsVisibleVariable.
                            AppendLine(sb, StringUtil.Format("\t\t&{1}.ShowAttribute = &{0}", var.GetPropertyValue("IsVisibleSDTVariable"), wfRoot.GetPropertyValue("GridColumn")));
                        }
                        AppendLine(sb, "\t\tEndCase");
                        AppendLine(sb, "EndFor");
                    }
                }

                // The frozen-titles flag is copied into the configuration only for UserDefined;
                // for any other setting, the loaded value is saved back unchanged.
                if (this.GetFreezeColumnTitlesValue() == FreezeColumnTitlesEnum.UserDefined)
                    AppendLine(sb, StringUtil.Format("&{0}.FreezeColumnTitles = &{1}", wfRoot.GetPropertyValue("GridConfiguration"), this.GetVariableName("FreezeColumnTitles")));

                AppendLine(sb, StringUtil.Format("SELDAZOSaveGridConfiguration.Call(&Pgmname, !\"{1}\",&{0}, True)", wfRoot.GetPropertyValue("GridConfiguration"), this.InternalName));
            }

            // This step is outside the configuration block, so it runs even when no grid
            // configuration is generated, as long as both order-by checks pass.
            if (ShouldGenerateOrderByUserControl() && ShouldGenerateOrderByUI())
                AppendLine(sb, StringUtil.Format("&{0} = &{1}", this.GetVariableName("SelectedOrderBy"), this.GetVariableName("GridSettingsOrderedBy")));
        }

        // Each sequence keeps the columns with no visibility variable and no conditional
        // expression; constant variables are also excluded. The Where filters are deferred, so the
        // caller's foreach loops evaluate them again over the current children. The method returns
        // true as soon as one of the three sequences has an element, in the order attributes,
        // variables, SDT variables.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ShouldGenerateRuntimeColumnSelection(out IEnumerable<AttributeNode> hideableAtts, out IEnumerable<VariableNode> hideableVars, out IEnumerable<SDTVariableNode> hideableSDTVars)
        {
            // GetChildByType is called once for each sequence; a grid with no GridColumnsNode
            // child would make these calls fail.
            hideableAtts = GetChildByType<GridColumnsNode>().GetChildrenByType<AttributeNode>().Where(att => att.IsVisibleVariable.IsEmpty() && att.ConditionalExpression.IsEmpty());
            hideableVars = GetChildByType<GridColumnsNode>().GetChildrenByType<VariableNode>().Where(var => var.IsVisibleVariable.IsEmpty() && var.VariableKind != VariableKind.Constant && var.ConditionalExpression.IsEmpty());
            hideableSDTVars = GetChildByType<GridColumnsNode>().GetChildrenByType<SDTVariableNode>().Where(var => var.IsVisibleSDTVariable.IsEmpty() && var.ConditionalExpression.IsEmpty());

            if (!hideableAtts.IsEmpty())
                return true;

            if (!hideableVars.IsEmpty())
                return true;

            return !hideableSDTVars.IsEmpty();
        }

        // Every ActionGroup under Columns contributes its Load-event initialization code, passed
        // an empty string as the first argument; the foreach cast requires each selected element
        // to implement IInitialize.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void LoadComboActions(StringBuilder sb)
        {
            foreach (IInitialize grid in this.SelectElements("Columns/ActionGroup"))
            {
                AppendLine(sb, grid.Initialize(string.Empty, Event_Type.Load));
            }
        }

        // This grid never supplies multirow SDT variables, so callers always get an empty
        // sequence.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override IEnumerable<IGridVariableNode> GetMultirowSDTVariables()
        {
            yield break;
        }

        // A fresh collection is built on each access from the Variable elements under Columns, so
        // callers that add to it do not change the node's children.
        internal override BaseCollection<IGridVariableNode> GridVariables
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                BaseCollection<IGridVariableNode> vars = new BaseCollection<IGridVariableNode>();
                foreach (VariableNode var in this.SelectElements("Columns/Variable"))
                    vars.Add(var);

                return vars;
            }
        }

        // Built the same way as GridVariables, from the SDTVariable elements under Columns.
        internal override BaseCollection<IGridSDTVariableNode> GridSDTVariables
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                BaseCollection<IGridSDTVariableNode> vars = new BaseCollection<IGridSDTVariableNode>();
                foreach (SDTVariableNode var in this.SelectElements("Columns/SDTVariable"))
                    vars.Add(var);

                return vars;
            }
        }

        // Built the same way, from the Attribute elements under Columns.
        internal override BaseCollection<IGridAttributeNode> GridAttributes
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                BaseCollection<IGridAttributeNode> atts = new BaseCollection<IGridAttributeNode>();
                foreach (AttributeNode att in this.SelectElements("Columns/Attribute"))
                    atts.Add(att);

                return atts;
            }
        }

        // For the Wax generator the ActionGroup elements themselves are included beside plain
        // actions. For other generators the Actions nested in each ActionGroup are taken instead,
        // so each nested action is initialized on its own.
        internal override BaseCollection<IInitialize> InGridActions
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                BaseCollection<IInitialize> actions = new BaseCollection<IInitialize>();
                // In WAX grid with Actions this position is different. 
                if ((base.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Wax)
                    actions.AddRange(this.SelectElements("Columns/Action | Columns/ActionGroup").Cast<IInitialize>());
                else
                    actions.AddRange(this.SelectElements("Columns/Action | Columns/ActionGroup/Action").Cast<IInitialize>());

                return actions;
            }
        }

        // Returning true tells the base class that this grid handles order selection itself.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override bool HandlesOrderSelectionInGrid()
        {
            return true;
        }

        // Nothing is emitted unless the grid or its columns have conditional row or cell classes.
        // With row classes, for example expressions A and B, the output is Do Case, Case A plus
        // child code for A's id, Case B plus child code for B's id, then Otherwise plus child code
        // for a null id, then EndCase.
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void AppendSpecificLoadCode(StringBuilder sb)
        {
            GridColumnsNode gridColumns = this.GetChildByType<GridColumnsNode>();

            if (this.HasConditionalRowOrCellClasses(gridColumns))
            {
                if (this.HasConditionalRowClasses())
                {
                    AppendLine(sb, "Do Case");
                    foreach (ConditionalThemeClass rowClass in this.ConditionalRowClasses.ConditionalClasses)
                    {
                        AppendLine(sb, "Case " + rowClass.Expression);
                        this.AppendChildConditionalClassCodeForRowClass(sb, rowClass.Id);
                    }

                    // The Otherwise branch passes a null id, so rows that match none of the
                    // row-class expressions still get the columns' conditional class code.
                    AppendLine(sb, "Otherwise");
                    this.AppendChildConditionalClassCodeForRowClass(sb, null);
                    AppendLine(sb, "EndCase");
                }
                else
                {
                    // With only cell classes there is no Do Case; the child code is emitted once
                    // with a null row-class id.
                    this.AppendChildConditionalClassCodeForRowClass(sb, null);
                }
            }
        }
    }
}
