/*
 * Generates the source text of a web panel grid's column, selection and settings routines as
 * strings, one generator method per routine. Each generator returns null when its feature is
 * switched off, or when no column can be hidden. The column routines share the lists from
 * GetHideableColumns and the column-list variable names of the parent WebFormNode. They also share
 * one key format: attributes by plain name, variables as "&Name" and SDT variables as "SDT:Name".
 * The saved settings code writes each column's visibility flag into the saved list, stores it, and
 * then runs the HideShowColumns routine, which reloads that list and applies it.
 */
using Jalnora.Architecture.Common.Extensions;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Language.Parser;
using Jalnora.Common.Collections;
using Jalnora.Common.Expressions;
using Jalnora.Common.Extensions;
using Jalnora.Common.Framework;
using Jalnora.Common.Helpers;
using Jalnora.SELDAZO.Common.CSharpWrappers;
using Jalnora.SELDAZO.DataCommon;
using Jalnora.SELDAZO.DataCommon.Nodes.Attributes;
using Jalnora.SELDAZO.DataCommon.Nodes.CommonRules;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Conditions;
using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.Expressions;
using Jalnora.Udm.Framework.Extensions;
using LanviRa.Resources;
using LanviRa.Utils;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// Each MethodDef, ControlDef and VariableDef name is a template in which {InternalName} is
    /// filled per grid. The generator methods below refer to a MethodDef by its first string, so
    /// renaming one side alone breaks the pairing.
    /// </summary>
    [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName"),
    MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_HideShowColumns({InternalName})'", true),
    MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_SelectColumns({InternalName})'", true),
    MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'U_OnLineActivate({InternalName})'", true),
    MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "{InternalName}.OnLineActivate", true),
    MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "OrderByUC_{InternalName}.OrderByChanged", true),
    ControlDef("SelectColumns", ControlType_Enum.Image, ControlVisibilityType_Enum.Private, "SELDAZOSelectColumns{InternalName}", false),
    ControlDef("OrderByUC", ControlType_Enum.Image, ControlVisibilityType_Enum.Private, "OrderByUC_{InternalName}", false),
    VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Private, "SelectedOrderBy_{InternalName}", true),
    VariableDef("GridOrders", VariableVisibilityType_Enum.Private, "GridOrders_{InternalName}", true),
    VariableDef("GridOrder", VariableVisibilityType_Enum.Private, "GridOrder_{InternalName}", true)
    ]
    public class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses
    {
        // The emitted routine loads the available columns and the saved column list, makes every
        // hideable column visible and saves the list. It then loops over the saved entries and
        // hides each one whose ShowAttribute is False.
        [MethodImpl(MethodImplOptions.NoInlining), BaseDesignerNodeMethodImplementer("HideShowColumns")]
        public string GenerateHideShowColumnsMethod()
        {

            StringBuilder code = null;
            // Without runtime column selection no routine is produced. An empty hideable-column
            // set also ends in null, dropping the builder created below.
            if (AllowRuntimeColumnSelection)
            {
                code = new StringBuilder();
                IEnumerable<AttributeNode> attrs;
                IEnumerable<VariableNode> variables;
                IEnumerable<SDTVariableNode> sdtVariables;
                GetHideableColumns(out attrs, out variables, out sdtVariables);
                if (!attrs.IsEmpty() || !variables.IsEmpty() || !sdtVariables.IsEmpty())
                {
                    // The parent must be a WebFormNode, because wf.GridColumns and wf.GridColumn
                    // are read below without a null check.
                    WebFormNode wf = this.ParentObject as WebFormNode;
                    code.AppendLine("Do " + this.MethodName("LoadAvailableColumns"));
                    code.AppendLine(string.Format("SELDAZOLoadGridColumns.Call(&Pgmname,\"{0}\",&{1})", this.TheName, wf.GridColumns));
                    code.AppendLine("// Snyc columns (important if the program changed from the last time the columns were saved)");
                    // Case branches are gathered here in the same pass, because they must be
                    // placed inside the loop emitted after the save call, not among the visibility
                    // lines.
                    StringBuilder sbCase = new StringBuilder();
                    foreach (AttributeNode att in attrs)
                    {
                        // Every column is first made visible, so a column hidden in an earlier run
                        // reappears when its saved entry now says to show it.
                        code.AppendLine(att.Attribute.ControlName(this.Instance.Object) + ".Visible = true");
                        // The visibility variable is set only when the column selector user
                        // control is generated, since that is the only case that reads these
                        // variables.
                        if (ShouldGenerateColumnSelectorUserControl())
                            code.AppendLine(string.Format("&{0} = true", att.IsVisibleVariable));
                        sbCase.AppendLine(string.Format("Case &{0}.AttributeName =!\"{1}\"", wf.GridColumn, att.Name));
                        sbCase.AppendLine(att.Attribute.ControlName(this.Instance.Object) + ".Visible = False");
                        if (ShouldGenerateColumnSelectorUserControl())
                            sbCase.AppendLine(string.Format("&{0} = false", att.IsVisibleVariable));
                    }
                    foreach (VariableNode var in variables)
                    {
                        code.AppendLine(string.Format("&{0}.Visible = true", var.GridVariableName));
                        if (ShouldGenerateColumnSelectorUserControl())
                            code.AppendLine(string.Format("&{0} = true", var.IsVisibleVariable));
                        // Variable keys carry a leading "&": a variable named Total matches the
                        // entry "&Total", while an attribute named Total matches "Total".
                        sbCase.AppendLine(string.Format("Case &{0}.AttributeName =!\"&{1}\"", wf.GridColumn, var.Name));
                        sbCase.AppendLine(string.Format("&{0}.Visible = False", var.GridVariableName));
                        if (ShouldGenerateColumnSelectorUserControl())
                            sbCase.AppendLine(string.Format("&{0} = false", var.IsVisibleVariable));
                    }
                    foreach (SDTVariableNode sdtVar in sdtVariables)
                    {
                        code.AppendLine(sdtVar.ControlName("Variable") + ".Visible = true");
                        if (ShouldGenerateColumnSelectorUserControl())
                            code.AppendLine(string.Format("&{0} = true", sdtVar.IsVisibleSDTVariable));
                        // SDT variables are keyed with an "SDT:" prefix, so they cannot collide
                        // with an attribute of the same name.
                        sbCase.AppendLine(string.Format("Case &{0}.AttributeName =!\"SDT:{1}\"", wf.GridColumn, sdtVar.Name));
                        sbCase.AppendLine(sdtVar.ControlName("Variable") + ".Visible = False");
                        if (ShouldGenerateColumnSelectorUserControl())
                            sbCase.AppendLine(string.Format("&{0} = false", sdtVar.IsVisibleSDTVariable));
                    }

                    // The synchronized list is saved with a final false argument, whereas the
                    // settings save code passes True for the same call.
                    code.AppendLine(string.Format("SELDAZOSaveGridColumns.Call(&Pgmname,\"{0}\",&{1}, false)", this.TheName, wf.GridColumns));
                    code.AppendLine(String.Format("For &{0} in &{1}", wf.GridColumn, wf.GridColumns));
                    code.AppendLine(string.Format("If &{0}.ShowAttribute = False", wf.GridColumn));
                    code.AppendLine("Do Case");
                    code.AppendLine(sbCase.ToString());
                    code.AppendLine("EndCase");
                    code.AppendLine("EndIf");
                    code.AppendLine("EndFor");
                    return code.ToString();
                }
            }
            return null;

        }

        // The popup event is generated only when runtime selection is on and the column selector
        // user control is not. The two ways of choosing columns never coexist.
        [MethodImpl(MethodImplOptions.NoInlining), BaseDesignerNodeMethodImplementer("SelectColumns")]
        public string GenerateSelectColumnsMethod()
        {
            StringBuilder code = null;
            if (AllowRuntimeColumnSelection && !ShouldGenerateColumnSelectorUserControl())
            {
                IEnumerable<AttributeNode> attributes;
                IEnumerable<VariableNode> variables;
                IEnumerable<SDTVariableNode> sdtVariables;
                GetHideableColumns(out attributes, out variables, out sdtVariables);
                if (!attributes.IsEmpty() || !variables.IsEmpty() || !sdtVariables.IsEmpty())
                {
                    code = new StringBuilder();
                    // Both lines end in "\n" rather than AppendLine, so the emitted text always
                    // uses a bare line feed. For a grid named Grid1 the result is the popup call
                    // with "Grid1" followed by refresh.
                    code.AppendFormat("SELDAZOSelectColumns.Popup(&Pgmname,\"{0}\")\n", TheName);
                    code.Append("refresh\n");

                }
            }
            return code != null ? code.ToString() : null;
        }

        // When enabled, this returns an empty string rather than null, so the subroutine exists
        // with an empty body for the panel author to fill.
        [MethodImpl(MethodImplOptions.NoInlining), BaseDesignerNodeMethodImplementer("OnLineActivateSubroutine")]
        public string GenerateOnLineActivateEventSubroutine()
        {
            if (this.AllowSelection && GenerateOnLineActivateEvent)
            {
                return string.Empty;
            }
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining), BaseDesignerNodeMethodImplementer("OnLineActivateEvent")]
        public string GenerateOnLineActivateEventCode()
        {
            // This uses the same condition as the subroutine generator, so the emitted Do never
            // points at a subroutine that was not generated.
            if (this.AllowSelection && GenerateOnLineActivateEvent)
            {
                return String.Format("Do {0}", this.MethodName("OnLineActivateSubroutine"));
            }
            return null;
        }

        // The base settings code is appended first, then the column visibility sync, then the
        // order-by copy.
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void AppendSpecificSaveSettingsCode(StringBuilder sb)
        {
            base.AppendSpecificSaveSettingsCode(sb);

            if (AllowRuntimeColumnSelection)
            {
                WebFormNode wf = this.ParentObject as WebFormNode;
                IEnumerable<AttributeNode> attributes;
                IEnumerable<VariableNode> variables;
                IEnumerable<SDTVariableNode> sdtVariables;
                GetHideableColumns(out attributes, out variables, out sdtVariables);
                // This uses the same emptiness check as GenerateHideShowColumnsMethod, so the Do
                // at the end only appears when that routine is produced.
                if (!attributes.IsEmpty() || !variables.IsEmpty() || !sdtVariables.IsEmpty())
                {
                    sb.AppendLine("Do " + this.MethodName("LoadAvailableColumns"));
                    // The format indexes are swapped: {1} puts the grid name in the quoted string
                    // and {0} puts the column list after "&".
                    sb.AppendLine(string.Format("SELDAZOLoadGridColumns.Call(&Pgmname, \"{1}\", &{0})", wf.GridColumns, this.TheName));
                    sb.AppendLine(string.Format("For &{0} In &{1}", wf.GridColumn, wf.GridColumns));
                    sb.AppendLine("\tDo Case");
                    foreach (AttributeNode att in attributes)
                    {
                        // The keys here match those built in GenerateHideShowColumnsMethod, so a
                        // flag saved here is found by that routine's Case branches. Entries that
                        // match no branch keep their stored ShowAttribute.
                        sb.AppendFormat("\tCase &{1}.AttributeName = \"{0}\"", att.Name, wf.GridColumn);
                        sb.AppendLine();
                        sb.AppendFormat("\t\t&{1}.ShowAttribute = &{0}", att.IsVisibleVariable, wf.GridColumn);
                        sb.AppendLine();
                    }
                    foreach (VariableNode var in variables)
                    {
                        sb.AppendFormat("\tCase &{1}.AttributeName = \"&{0}\"", var.Name, wf.GridColumn);
                        sb.AppendLine();
                        sb.AppendFormat("\t\t&{1}.ShowAttribute = &{0}", var.IsVisibleVariable, wf.GridColumn);
                        sb.AppendLine();
                    }
                    foreach (SDTVariableNode sdtVar in sdtVariables)
                    {
                        sb.AppendFormat("\tCase &{1}.AttributeName = \"SDT:{0}\"", sdtVar.Name, wf.GridColumn);
                        sb.AppendLine();
                        sb.AppendFormat("\t\t&{1}.ShowAttribute = &{0}", sdtVar.IsVisibleSDTVariable, wf.GridColumn);
                        sb.AppendLine();
                    }
                    sb.AppendLine("\t\tEndCase");
                    sb.AppendLine("EndFor");
                    // The list is saved with True after every flag is copied in, and only then is
                    // HideShowColumns run, so the routine reloads the just-saved state.
                    sb.AppendFormat("SELDAZOSaveGridColumns.Call(&Pgmname, \"{1}\",&{0}, True)", wf.GridColumns, this.TheName);
                    sb.AppendLine();
                    sb.AppendLine("Do " + this.MethodName("HideShowColumns"));
                }
            }

            // The selected order is overwritten from the saved settings only when both the
            // order-by user control and the order-by UI are generated.
            if (ShouldGenerateOrderByUserControl() && ShouldGenerateOrderByUI())
            {
                sb.AppendFormat("&{0} = &{1}",
                    SelectedOrderByVarName,
                    GridSettingsOrderedByVarName);
                sb.AppendLine();
            }
        }


    }
}
