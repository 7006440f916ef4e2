/*
 * Generates script text for a grid node that lets users hide, show and order columns at runtime,
 * and for its OnLineActivate handling. The class attributes declare the per-grid variables,
 * controls and methods. The generator methods each return a code string, or null when their flags
 * are off or no column qualifies. GetHideableColumns supplies the same three filtered column sets
 * to HideShowColumns, SelectColumns and the save-settings code, so all three agree on which
 * columns are hideable. The save-settings code writes each column's visibility into the form's
 * column list, saves it, then runs the HideShowColumns subroutine, which reloads the list and
 * hides the columns marked as not shown.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Artech.Common.Collections;
using Artech.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Definition;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Generator;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// Each name template embeds {InternalName}, so the grid's variables, controls and events get
    /// names specific to that grid; for a grid named Orders the GridOrder template would read
    /// GridOrder_Orders once filled.
    /// </summary>
    [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
    [VariableDef("SelectedOrderBy", VariableVisibilityType.Private, "SelectedOrderBy_{InternalName}", true)]
    [VariableDef("GridOrder", VariableVisibilityType.Private, "GridOrder_{InternalName}", true)]
    [VariableDef("GridOrders", VariableVisibilityType.Private, "GridOrders_{InternalName}", true)]
    [ControlDef("OrderByUC", ControlType.UserControl, ControlVisibilityType.Private, "OrderByUC_{InternalName}", false)]
    [ControlDef("SelectColumns", ControlType.UserControl, ControlVisibilityType.Private, "K2BSelectColumns{InternalName}", false)]
    [MethodDef("OrderByUCClick", MethodType.Event, MethodVisibilityType.Private, "OrderByUC_{InternalName}.OrderByChanged", true)]
    [MethodDef("SelectColumns", MethodType.Event, MethodVisibilityType.Private, "'E_SelectColumns({InternalName})'", true)]
    [MethodDef("HideShowColumns", MethodType.Subroutine, MethodVisibilityType.Private, "'E_HideShowColumns({InternalName})'", true)]
    [MethodDef("OnLineActivateSubroutine", MethodType.Subroutine, MethodVisibilityType.Public, "'U_OnLineActivate({InternalName})'", true)]
    [MethodDef("OnLineActivateEvent", MethodType.Event, MethodVisibilityType.Private, "{InternalName}.OnLineActivate", true)]
    public class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses
    {

        #region Code generation

        /// <summary>
        /// Generates the necessary code for hiding specific columns when loading them from Runtime user selection.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("HideShowColumns")]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GenerateHideShowColumnsMethod()
        {
            // The builder is only created when runtime column selection is on; every other path
            // returns null without touching it.
            StringBuilder hideShow;
            if (AllowRuntimeColumnSelection)
            {
                hideShow = new StringBuilder();

                // The three sequences are deferred Where queries over the GridColumnsNode
                // children, so each foreach below re-runs the filter.
                this.GetHideableColumns(out IEnumerable<AttributeNode> hAttributesWithCaption, out IEnumerable<VariableNode> hVariablesWithCaption, out IEnumerable<SDTVariableNode> hySDTVariables);
                // When no column of any kind is hideable, nothing is emitted and control falls
                // through to return null.
                if (!hAttributesWithCaption.IsEmpty() || !hVariablesWithCaption.IsEmpty() || !hySDTVariables.IsEmpty())
                {
                    hideShow.AppendFormat(CultureInfos.K2BEnglish, "Do {0}\n", this.GetItemName("LoadAvailableColumns"));

                    // The column list variable and its item variable belong to the common
                    // ancestor, so this code depends on that ancestor being a WebFormNode.
                    WebFormNode webForm = this.GetCommonAncestor() as WebFormNode;


                    // Case branches are gathered apart because they must be placed inside the Do
                    // Case block, which comes after all the unconditional make-visible lines.
                    StringBuilder caseBuilder = new StringBuilder();

                    hideShow.AppendFormat(CultureInfos.K2BEnglish, "K2BLoadGridColumns.Call(&Pgmname,\"{0}\",&{1})\n", this.InternalName, webForm.GridColumns);
                    hideShow.AppendLine("// Snyc columns (important if the program changed from the last time the columns were saved)");

                    // First pass: every hideable attribute control is made visible (and its
                    // visibility variable set true when editing is allowed), so a column with no
                    // matching hide branch ends up shown.
                    foreach (AttributeNode item in hAttributesWithCaption)
                    {
                        hideShow.AppendFormat(CultureInfos.K2BEnglish, "{0}.Visible = true\n", item.AttributeControl);
                        if (this.AllowEditingVisibleColumns)
                        {
                            hideShow.AppendFormat(CultureInfos.K2BEnglish, "&{0} = true\n", item.VarIsVisible);
                        }

                        // Attribute columns are keyed by their plain Id, variables by "&" plus Id,
                        // SDT variables by "SDT:" plus Id; for an Id of Total the three keys are
                        // "Total", "&Total" and "SDT:Total", so they never collide.
                        caseBuilder.AppendFormat(CultureInfos.K2BEnglish, "Case &{1}.AttributeName =!\"{0}\"\n", item.Id, webForm.GridColumn);
                        caseBuilder.AppendFormat(CultureInfos.K2BEnglish, "{0}.Visible = False\n", item.AttributeControl);
                        if (this.AllowEditingVisibleColumns)
                        {
                            caseBuilder.AppendFormat(CultureInfos.K2BEnglish, "&{0} = false\n", item.VarIsVisible);
                        }
                    }

                    foreach (VariableNode item in hVariablesWithCaption)
                    {
                        // Variable controls are referenced with a leading "&", while attribute and
                        // SDT controls are written by name as given.
                        hideShow.AppendFormat(CultureInfos.K2BEnglish, "&{0}.Visible = true\n", item.Variable);
                        if (this.AllowEditingVisibleColumns)
                        {
                            hideShow.AppendFormat(CultureInfos.K2BEnglish, "&{0} = true\n", item.VarIsVisible);
                        }

                        caseBuilder.AppendFormat(CultureInfos.K2BEnglish, "Case &{1}.AttributeName =!\"&{0}\"\n", item.Id, webForm.GridColumn);
                        caseBuilder.AppendFormat(CultureInfos.K2BEnglish, "&{0}.Visible = False\n", item.Variable);
                        if (this.AllowEditingVisibleColumns)
                        {
                            caseBuilder.AppendFormat(CultureInfos.K2BEnglish, "&{0} = false\n", item.VarIsVisible);
                        }
                    }

                    foreach (SDTVariableNode item in hySDTVariables)
                    {
                        hideShow.AppendFormat(CultureInfos.K2BEnglish, "{0}.Visible = true\n", item.Variable);
                        if (this.AllowEditingVisibleColumns)
                        {
                            hideShow.AppendFormat(CultureInfos.K2BEnglish, "&{0} = true\n", item.VarIsVisible);
                        }

                        caseBuilder.AppendFormat(CultureInfos.K2BEnglish, "Case &{1}.AttributeName =!\"SDT:{0}\"\n", item.Id, webForm.GridColumn);
                        caseBuilder.AppendFormat(CultureInfos.K2BEnglish, "{0}.Visible = False\n", item.Variable);
                        if (this.AllowEditingVisibleColumns)
                        {
                            caseBuilder.AppendFormat(CultureInfos.K2BEnglish, "&{0} = false\n", item.VarIsVisible);
                        }
                    }

                    // The list is saved with false as last argument here, while the save-settings
                    // code passes True; the meaning of that flag is up to the called procedure.
                    hideShow.AppendFormat(CultureInfos.K2BEnglish, "K2BSaveGridColumns.Call(&Pgmname,\"{0}\",&{1}, false)\n", this.InternalName, webForm.GridColumns);

                    // Only columns whose ShowAttribute is false enter the Do Case, and each one
                    // matches the branch built above for its key, which turns its control (and
                    // visibility variable) off.
                    hideShow.AppendFormat(CultureInfos.K2BEnglish, "For &{0} in &{1}\n", webForm.GridColumn, webForm.GridColumns);
                    hideShow.AppendFormat(CultureInfos.K2BEnglish, "If &{0}.ShowAttribute = False\n", webForm.GridColumn);

                    hideShow.AppendFormat(CultureInfos.K2BEnglish, "Do Case\n");
                    // AppendLine adds a newline after case text that already ends in one, so a
                    // blank line precedes EndCase.
                    hideShow.AppendLine(caseBuilder.ToString());
                    hideShow.AppendFormat(CultureInfos.K2BEnglish, "EndCase\n");

                    hideShow.AppendFormat(CultureInfos.K2BEnglish, "EndIf\n");

                    hideShow.AppendFormat(CultureInfos.K2BEnglish, "EndFor\n");

                    return hideShow.ToString();
                }
            }

            // Reached when runtime column selection is off or no column qualifies.
            return null;
        }



        /// <summary>
        /// Generates the necessary code for presenting the available columns to the user to select from.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("SelectColumns")]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GenerateSelectColumnsMethod()
        {
            // The popup is generated only when columns are selectable but not editable in place;
            // with editing allowed, visibility comes from the per-column variables that the
            // save-settings code copies into the list.
            if (AllowRuntimeColumnSelection && !AllowEditingVisibleColumns)
            {
                StringBuilder sel = new StringBuilder();
                this.GetHideableColumns(out IEnumerable<AttributeNode> attribsWithCaption, out IEnumerable<VariableNode> varsWithCaption, out IEnumerable<SDTVariableNode> sdtvarsWithCaption);
                if (!attribsWithCaption.IsEmpty() || !varsWithCaption.IsEmpty() || !sdtvarsWithCaption.IsEmpty())
                {
                    sel.AppendFormat(CultureInfos.K2BEnglish, "K2BSelectColumns.Popup(&Pgmname,\"{0}\")\n", this.InternalName);
                    sel.Append("refresh\n");

                    return sel.ToString();
                }
            }

            return null;
        }

        /// <summary>
        /// Generates RSL code for grid OnLineActivate event.
        /// </summary>
        [BaseDesignerNodeMethodImplementer("OnLineActivateSubroutine")]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GenerateOnLineActivateEventSubroutine()
        {
            // Uses the same two flags as GenerateOnLineActivateEventCode, so the event and its
            // subroutine are produced together; the subroutine body itself is empty rather than
            // null.
            if (this.AllowSelection && this.GenerateOnLineActivateEvent)
            {
                return string.Empty;
            }

            return null;
        }

        /// <summary>
        /// Generates RSL code for grid onlineactivate event (which just calls its subroutine).
        /// </summary>
        [BaseDesignerNodeMethodImplementer("OnLineActivateEvent")]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GenerateOnLineActivateEventCode()
        {
            if (this.AllowSelection && this.GenerateOnLineActivateEvent)
            {
                // The event body is a single Do of the subroutine name resolved by GetItemName, so
                // any logic is expected in that subroutine.
                return string.Format("Do {0}", this.GetItemName("OnLineActivateSubroutine"));
            }

            return null;
        }

        #endregion

        #region WebForm controls related stuff

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void AppendSpecificSaveSettingsCode(StringBuilder sb)
        {
            // Base settings code comes first; this override appends column visibility and order-by
            // lines after it.
            base.AppendSpecificSaveSettingsCode(sb);

            if (this.AllowRuntimeColumnSelection)
            {
                WebFormNode webForm = this.GetCommonAncestor() as WebFormNode;

                this.GetHideableColumns(out IEnumerable<AttributeNode> attsWithCaption, out IEnumerable<VariableNode> varsWithCaption, out IEnumerable<SDTVariableNode> sdtsWithCaption);

                if (!attsWithCaption.IsEmpty() || !varsWithCaption.IsEmpty() || !sdtsWithCaption.IsEmpty())
                {
                    // Generated order: load available columns, load the saved list, copy each
                    // hideable column's visibility variable into ShowAttribute, save with True,
                    // then run HideShowColumns so the controls match the saved state.
                    sb.AppendFormat(CultureInfos.K2BEnglish, "Do {0}\n", this.GetItemName("LoadAvailableColumns"));
                    sb.AppendFormat(CultureInfos.K2BEnglish, "K2BLoadGridColumns.Call(&Pgmname, !\"{1}\", &{0})\n", webForm.GridColumns, this.InternalName);
                    sb.AppendFormat(CultureInfos.K2BEnglish, "For &{0} In &{1}\n", webForm.GridColumn, webForm.GridColumns);
                    sb.Append("\tDo Case\n");
                    foreach (AttributeNode item in attsWithCaption)
                    {
                        // Keys use the same Id, "&" and "SDT:" forms as
                        // GenerateHideShowColumnsMethod, so both passes address the same list
                        // entries.
                        sb.AppendFormat(CultureInfos.K2BEnglish, "\tCase &{1}.AttributeName = !\"{0}\"\n", item.Id, webForm.GridColumn);
                        sb.AppendFormat(CultureInfos.K2BEnglish, "\t\t&{1}.ShowAttribute = &{0}\n", item.VarIsVisible, webForm.GridColumn);
                    }
                    foreach (VariableNode item in varsWithCaption)
                    {
                        sb.AppendFormat(CultureInfos.K2BEnglish, "\tCase &{1}.AttributeName = !\"&{0}\"\n", item.Id, webForm.GridColumn);
                        sb.AppendFormat(CultureInfos.K2BEnglish, "\t\t&{1}.ShowAttribute = &{0}\n", item.VarIsVisible, webForm.GridColumn);
                    }
                    foreach (SDTVariableNode item in sdtsWithCaption)
                    {
                        sb.AppendFormat(CultureInfos.K2BEnglish, "\tCase &{1}.AttributeName = !\"SDT:{0}\"\n", item.Id, webForm.GridColumn);
                        sb.AppendFormat(CultureInfos.K2BEnglish, "\t\t&{1}.ShowAttribute = &{0}\n", item.VarIsVisible, webForm.GridColumn);
                    }
                    // A column whose key matches no branch keeps its loaded ShowAttribute
                    // unchanged.
                    sb.Append("\t\tEndCase\n");
                    sb.Append("EndFor\n");
                    sb.AppendFormat(CultureInfos.K2BEnglish, "K2BSaveGridColumns.Call(&Pgmname, !\"{1}\",&{0}, True)\n", webForm.GridColumns, this.InternalName);
                    sb.AppendFormat(CultureInfos.K2BEnglish, "Do {0}\n", this.GetItemName("HideShowColumns"));
                }
            }

            // The chosen sort is copied into the grid's selected-order variable only when both the
            // order-by control and its UI are generated.
            if (this.ShouldGenerateOrderByUserControl() && this.ShouldGenerateOrderByUI())
            {
                sb.AppendFormat(CultureInfos.K2BEnglish, "&{0} = &{1}\n", this.VarSelectedOrderBy, this.VarGridSettingsOrderedBy);
            }
        }

        // All three outputs require HasCaption and AllowHideOnRuntime, so a column without a
        // caption is never offered for hiding, whatever its runtime setting.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void GetHideableColumns(out IEnumerable<AttributeNode> hideableAtts, out IEnumerable<VariableNode> hideableVars, out IEnumerable<SDTVariableNode> hideableSDTVars)
        {
            hideableAtts = GetChildByType<GridColumnsNode>().GetChildrenByType<AttributeNode>().Where(att => att.HasCaption && att.AllowHideOnRuntime);
            // Variables must also be non-structured; structured data shown in the grid is covered
            // by the separate SDTVariableNode sequence.
            hideableVars = GetChildByType<GridColumnsNode>().GetChildrenByType<VariableNode>().Where(var => var.HasCaption && !var.IsStructured && var.AllowHideOnRuntime);
            hideableSDTVars = GetChildByType<GridColumnsNode>().GetChildrenByType<SDTVariableNode>().Where(var => var.HasCaption && var.AllowHideOnRuntime);
        }
        #endregion
    }
}
