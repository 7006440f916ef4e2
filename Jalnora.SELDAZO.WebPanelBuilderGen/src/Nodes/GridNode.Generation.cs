/*
 * Turns this grid's design into generated source text written to StringBuilders. The attributes
 * name the private variables, controls, events and subroutines that belong to the grid. The
 * save-settings code loads the stored grid configuration, copies each hideable column's visibility
 * flag and the freeze flag into it, then saves it. The collection properties gather child nodes by
 * path under Columns for the base class to use. The load code emits a case block that picks
 * conditional row classes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Common.Collections;
using Artech.Udm.Framework;
using LanviRa.Utils;
using LanviRa.Resources;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common.Types;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [VariableDef("GridOrders", VariableVisibilityType_Enum.Private, "GridOrders_{InternalName}", true)]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.Private, "GridOrder_{InternalName}", true)]
    [ControlDef("ColumnFilterSections", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "ColumnFilterSections_{InternalName}", false)]
    [ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "FreezeColumnTitlesContainer_{InternalName}", false)]
    [MethodDef("ColumnOrderChanged", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
    [MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_HideShowColumns({InternalName})'", true)]
    [MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Export_{InternalName}'", true)]
    [MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_SelectColumns({InternalName})'", true)]
    [MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ImportFromCsv_{InternalName}'", true)]
    [ControlDef("SelectColumns", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "SELDAZOSelectColumns{InternalName}", false)]
    [MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
    [MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ExportToCsv_{InternalName}'", true)]
    [ControlDef("ExtendedGridUC", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}", false)]
    [ControlDef("ExportToCsvControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "ExportToCsv_{InternalName}", false)]
    [ControlDef("ImportFromCsvCtl", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "ImportFromCsvControl_{InternalName}", false)]
    [ControlDef("OrderByUC", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}", false)]
    [ControlDef("ExportControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "Export_{InternalName}", false)]
    [MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_ApplyGridConfiguration({InternalName})'", true)]
    [VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.Private, "GridMetadataColumnGroup_{InternalName}", true)]
    [VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.Private, "SelectedColumnOrder_{InternalName}", true)]
    [NodeDefinition("Grid", false, "Grid", InternalNameVisible = true, InternalNameDescription = "Name", ManagesChildrenSet = true, CaptionProperties = "InternalName:GridSDT:LevelGridSDT")]
    [VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.Private, "GridMetadataActionGroup_{InternalName}", true)]
    [VariableDef("GridMetadata", VariableVisibilityType_Enum.Private, "GridMetadata_{InternalName}", true)]
    [MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Private, "SelectedOrderBy_{InternalName}", true)]
    [VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.Private, "GridMetadataColumn_{InternalName}", true)]
    [MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "{InternalName}.OnLineActivate", true)]
    [MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_OnLineActivate({InternalName})'", true)]
    [VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Private, "FreezeColumnTitles_{InternalName}", true)]
    [VariableDef("ExcelFileName", VariableVisibilityType_Enum.Private, "ExcelFileName_{InternalName}", true)]
    [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Private, "ExcelErr_{InternalName}", true)]
    public partial class GridNode : BaseGridNode, IGrid, IStandardActionsSecurity, IFilterContext, ICollectionView, IGenerateObject, IVariablesDefinitionGenerator, IVariablesGenerator
    {
        #region SaveSettings

        // Base settings are written first. The configuration block is added only when grid
        // configuration applies. The order-by copy is independent of it and can be emitted even
        // when no configuration code is.
        protected override void AppendSpecificSaveSettingsCode(StringBuilder sb)
        {
            base.AppendSpecificSaveSettingsCode(sb);

            if (ShouldGenerateGridConfiguration())
            {
                // The configuration and column variables belong to the root web form, so their
                // names come from it rather than from this grid.
                WebFormNode webForm = FormDesignerPart.RootElement as WebFormNode;

                // Available columns are loaded before the stored configuration is read, so the
                // visibility variables exist when the configuration is applied.
                if (ShouldGenerateAllowRuntimeColumnSelection())
                    sb.AppendLine("Do " + GetMethodName("LoadAvailableColumns"));

                // The configuration is keyed by program name and grid name. For a grid named Grid1
                // whose form variable is GridConfiguration, the emitted line is
                // SELDAZOLoadGridConfiguration.Call(&Pgmname, !"Grid1", &GridConfiguration).
                sb.AppendLine(string.Format("SELDAZOLoadGridConfiguration.Call(&Pgmname, !\"{1}\", &{0})", webForm.GetVariableName("GridConfiguration"), InternalName));

                IEnumerable<AttributeNode> hideableAtts;
                IEnumerable<VariableNode> hideableVars;
                IEnumerable<SDTVariableNode> hideableSDTVars;
                // Because && short-circuits, the column scan runs only when runtime selection is
                // allowed. The three out sequences are read only inside this block.
                if (GetAllowRuntimeColumnSelectionValue() && ShouldGenerateRuntimeColumnSelection(out hideableAtts, out hideableVars, out hideableSDTVars))
                {
                    // Each stored column is matched by its AttributeName against one Case per
                    // hideable column, and its ShowAttribute is set from that column's visibility
                    // variable.
                    sb.AppendLine(string.Format("For &{0} In &{1}", webForm.GetVariableName("GridColumn"), webForm.GetVariableName("GridConfiguration") + ".GridColumns"));
                    sb.AppendLine("\tDo Case");
                    foreach (AttributeNode att in hideableAtts)
                    {
                        sb.AppendLine(string.Format("\tCase &{1}.AttributeName = !\"{0}\"", att.Name, webForm.GetVariableName("GridColumn")));
                        sb.AppendLine(string.Format("\t\t&{1}.ShowAttribute = &{0}", att.GetVariableName("IsVisibleVariable"), webForm.GetVariableName("GridColumn")));
                    }
                    // Keys differ by column kind. Attribute CustomerId matches !"CustomerId",
                    // variable Total matches !"&Total", and SDT variable Lines matches
                    // !"SDT:Lines".
                    foreach (VariableNode @var in hideableVars)
                    {
                        sb.AppendLine(string.Format("\tCase &{1}.AttributeName = !\"&{0}\"", @var.Name, webForm.GetVariableName("GridColumn")));
                        sb.AppendLine(string.Format("\t\t&{1}.ShowAttribute = &{0}", @var.GetVariableName("IsVisibleVariable"), webForm.GetVariableName("GridColumn")));
                    }
                    foreach (SDTVariableNode sdtVar in hideableSDTVars)
                    {
                        sb.AppendLine(string.Format("\tCase &{1}.AttributeName = !\"SDT:{0}\"", sdtVar.Name, webForm.GetVariableName("GridColumn")));
                        sb.AppendLine(string.Format("\t\t&{1}.ShowAttribute = &{0}", sdtVar.GetVariableName("IsVisibleSDTVariable"), webForm.GetVariableName("GridColumn")));
                    }
                    sb.AppendLine("\t\tEndCase");
                    sb.AppendLine("EndFor");
                }

                // The freeze flag is copied only when the design sets FreezeColumnTitles to True.
                // Otherwise the stored value is left as loaded.
                if (FreezeColumnTitles == FreezeColumnTitlesEnum.True)
                    sb.AppendLine("&" + webForm.GetVariableName("GridConfiguration") + ".FreezeColumnTitles = &" + GetVariableName("FreezeColumnTitles"));

                // The save comes after every field update, so the stored configuration carries the
                // visibility and freeze values just assigned.
                sb.AppendLine(string.Format("SELDAZOSaveGridConfiguration.Call(&Pgmname, !\"{1}\",&{0}, True)", webForm.GetVariableName("GridConfiguration"), InternalName));
            }

            // The selected order is taken from the grid settings only when both the order-by
            // control and its UI are generated.
            if (ShouldGenerateOrderByUserControl() && ShouldGenerateOrderByUI())
                sb.AppendLine("&" + GetVariableName("SelectedOrderBy") + " = &" + GetVariableName("GridSettingsOrderedBy"));
        }

        #endregion

        #region LoadAvailableColumns
        // All three out sequences are assigned before any check, so callers get every filter even
        // on an early true. The Where filters are lazy and re-run on each enumeration, both in the
        // IsEmpty checks and in the caller's foreach loops. The result is true as soon as any
        // sequence has an element, checked as attributes, then variables, then SDT variables.
        public bool ShouldGenerateRuntimeColumnSelection(out IEnumerable<AttributeNode> hideableAtts, out IEnumerable<VariableNode> hideableVars, out IEnumerable<SDTVariableNode> hideableSDTVars)
        {
            hideableAtts = GetChildByType<GridColumnsNode>().GetChildrenByType<AttributeNode>()
                .Where(att => att.IsAttEnabled() && att.Include);

            // GetValueOrDefault treats an unset hideable checkbox as false. SDT variables below
            // skip the fixed-or-empty test that plain variables must pass.
            hideableVars = GetChildByType<GridColumnsNode>().GetChildrenByType<VariableNode>()
                .Where(@var => @var.IsValidVarForGrid() && !@var.IsInFixedOrEmpty() && (@var.IsHideableCheckbox.GetValueOrDefault()));

            hideableSDTVars = GetChildByType<GridColumnsNode>().GetChildrenByType<SDTVariableNode>()
                .Where(@var => @var.IsValidVarForGrid() && (@var.IsHideableCheckbox.GetValueOrDefault()));

            if (!hideableAtts.IsEmpty())
                return true;

            if (!hideableVars.IsEmpty())
                return true;

            return !hideableSDTVars.IsEmpty();
        }

        // Each action group under Columns that implements IInitialize appends its initialization
        // code for the Load event. Groups that do not implement IInitialize are skipped.
        internal override void LoadComboActions(StringBuilder sb)
        {
            foreach (IInitialize action in SelectElements<ActionGroupNode>(@"Columns/ActionGroup").OfType<IInitialize>())
            {
                sb.Append(action.Initialize(string.Empty, Event_Type.Load));
            }
        }

        #endregion

        #region GridProperties

        // This is an iterator, so the ancestor lookup runs only when enumeration starts. It first
        // yields entity-level variables that have an icon field or FillMultiRowGrid set to true,
        // with null counting as false. It then yields every variable and SDT variable under this
        // grid's Columns.
        internal override IEnumerable<IGridVariableNode> GetMultirowSDTVariables()
        {
            // The ancestor found here is cast to IEditNode, and its ModelParent is cast to
            // EntityUDMNode. The entity's Variables child supplies the candidate variables.
            foreach (var sdtVar in ((EntityUDMNode)((IEditNode)TryGetAncestorByTypeInclusive(out ICondition cond)).ModelParent).GetChildByType<VariablesNode>().GetChildrenByType<IGridVariableNode>().Where(var => !string.IsNullOrEmpty(var.IsIconField) || var.FillMultiRowGrid == true))
            {
                yield return sdtVar;
            }

            foreach (var gridSDTVar in SelectElements<IGridVariableNode>(@"Columns/SDTVariable | Columns/Variable"))
            {
                yield return gridSDTVar;


            }

        }
        // Each get builds a fresh collection from the Columns/Variable children. Items added to
        // the returned collection are not added to the grid's children.
        public override BaseCollection<IGridVariableNode> GridVariables
        {
            get
            {
                BaseCollection<IGridVariableNode> variables = new BaseCollection<IGridVariableNode>();
                foreach (VariableNode var in SelectElements<VariableNode>(@"Columns/Variable").OfType<VariableNode>())
                {
                    variables.Add(var);
                }
                return variables;
            }
        }

        public override BaseCollection<IGridSDTVariableNode> GridSDTVariables
        {
            get
            {
                BaseCollection<IGridSDTVariableNode> sdts = new BaseCollection<IGridSDTVariableNode>();
                foreach (SDTVariableNode sdt in SelectElements<SDTVariableNode>(@"Columns/SDTVariable"))
                {
                    // The explicit cast throws InvalidCastException for any SDT variable child
                    // that does not implement IGridSDTVariableNode.
                    sdts.Add((IGridSDTVariableNode)sdt);
                }
                return sdts;
            }
        }

        public override BaseCollection<IGridAttributeNode> GridAttributes
        {
            get
            {
                BaseCollection<IGridAttributeNode> atts = new BaseCollection<IGridAttributeNode>();
                foreach (AttributeNode att in SelectElements<AttributeNode>(@"Columns/Attribute"))
                {
                    atts.Add(att);
                }
                return atts;
            }

        }

        // With the K2BW3 generator, whole action groups are returned alongside loose actions.
        // Otherwise the actions inside each group are returned individually and the groups
        // themselves are left out.
        internal override BaseCollection<IInitialize> InGridActions
        {
            get
            {
                BaseCollection<IInitialize> actions = new BaseCollection<IInitialize>();
                // A root element that is not a WebFormNode falls through to the else branch.
                if (this.FormDesignerPart.RootElement is WebFormNode && ((WebFormNode)this.FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.K2BW3)
                    actions.AddRange(this.SelectElements<IInitialize>(@"Columns/Action | Columns/ActionGroup"));
                else
                    actions.AddRange(this.SelectElements<IInitialize>(@"Columns/Action | Columns/ActionGroup/Action"));

                return actions;
            }
        }

        #endregion

        #region AppendSpecificLoadCode
        // Always returns true, so this grid handles order selection itself.
        internal override bool HandlesOrderSelectionInGrid()
        {
            return true;
        }

        // Nothing is emitted unless the columns or rows have conditional classes. With row
        // classes, one Case is written per condition, so two conditions give two Case lines, then
        // an Otherwise and an EndCase. Without row classes, the child code is appended once with a
        // null selector.
        internal override void AppendSpecificLoadCode(StringBuilder sb)
        {
            GridColumnsNode columns = GetChildByType<GridColumnsNode>();
            if (HasConditionalRowOrCellClasses(columns))
            {
                if (HasConditionalRowClasses())
                {
                    sb.AppendLine("Do Case");
                    foreach (ConditionalThemeClass cond in this.ConditionalRowClasses.ConditionalClasses)
                    {
                        sb.AppendLine("Case " + cond.Condition);
                        this.AppendChildConditionalClassCodeForRowClass(sb, cond.ClassSelector);
                    }
                    sb.AppendLine("Otherwise");
                    // Rows that match no condition get the child class code with a null selector,
                    // the same call used when no row classes exist.
                    this.AppendChildConditionalClassCodeForRowClass(sb, null);
                    sb.AppendLine("EndCase");
                }
                else
                    this.AppendChildConditionalClassCodeForRowClass(sb, null);
            }
        }
        #endregion
    }
}
