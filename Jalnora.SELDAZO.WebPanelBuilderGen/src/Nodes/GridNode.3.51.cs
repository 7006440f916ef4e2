/*
 * Generates source-text snippets for a grid node's column selection, saved settings and
 * line-activate handling. Each public Generate method is bound by attribute to one of the method
 * names declared above the class, and returns text only when the grid's feature flags allow it,
 * otherwise null. The column-related methods share GetHideableColumns, which splits hideable
 * columns into attributes, plain variables and SDT variables. They also encode each column key the
 * same way (plain, "&"-prefixed, or "SDT:"-prefixed), so the generated HideShowColumns subroutine
 * and the save-settings code match the same column entries. AppendSpecificSaveSettingsCode ends by
 * emitting a call to the HideShowColumns subroutine.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.CompilerServices;

using Artech.Common.Framework.Options;
using Jalnora.SELDAZO.ObjectDesigner.ObjectModel;
using Jalnora.SELDAZO.ObjectDesigner.Rules;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Architecture.UI.Framework.Services;
using Jalnora.SELDAZO.ObjectDesigner.Options;
using Artech.Common.Options;
using Artech.Common;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common;
using Artech.Udm.Framework;
using Artech.Common.Collections;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// The name templates below embed {InternalName}. Methods in this class reach the declared
    /// names through GetPropertyValueStr, for example "HideShowColumns", "OnLineActivateSubroutine"
    /// and "SelectedOrderBy".
    /// </summary>
    [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons),
        InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
    [ControlDef("OrderByUC", ControlType_Enum.Control, ControlVisibilityType_Enum.UINC, "OrderByUC_{InternalName}", false)]
    [MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.UINC, "OrderByUC_{InternalName}.OrderByChanged", true)]
    [ControlDef("SelectColumns", ControlType_Enum.Control, ControlVisibilityType_Enum.UINC, "K2BSelectColumns{InternalName}", false)]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.UINC, "GridOrder_{InternalName}", true)]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.UINC, "GridOrders_{InternalName}", true)]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.UINC, "SelectedOrderBy_{InternalName}", true)]
    [MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.UINC, "'E_SelectColumns({InternalName})'", true)]
    [MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.INCOnly, "'U_OnLineActivate({InternalName})'", true)]
    [MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.UINC, "{InternalName}.OnLineActivate", true)]
    [MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.UINC, "'E_HideShowColumns({InternalName})'", true)]
    public class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses
    {
        #region Generate Events code

        // Builds the HideShowColumns subroutine body, returning null unless
        // AllowRuntimeColumnSelection is set and at least one hideable column exists. The emitted
        // code first loads the stored column list and makes every hideable column visible. It then
        // saves the synced list with the flag false, and finally loops over the stored columns,
        // hiding each whose ShowAttribute is False through a Do Case.
        [MethodImpl(MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("HideShowColumns")]
        public string GenerateHideShowColumnsMethod()
        {
            if (this.AllowRuntimeColumnSelection)
            {
                StringBuilder sb = new StringBuilder();
                IEnumerable<AttributeNode> hideableAttNodes;
                IEnumerable<VariableNode> hideableVariableNodes;
                IEnumerable<SDTVariableNode> hideableSDTVariableNodes;
                GetHideableColumns(out hideableAttNodes, out hideableVariableNodes, out hideableSDTVariableNodes);

                // If all three hideable collections are empty, nothing is emitted and the method
                // falls through to return null.
                if (!hideableAttNodes.IsEmpty() || !hideableVariableNodes.IsEmpty() || !hideableSDTVariableNodes.IsEmpty())
                {
                    // The parent is expected to be a WebFormNode; its GridColumns and GridColumn
                    // property values name the collection variable and loop variable used
                    // throughout.
                    WebFormNode form = this.Parent as WebFormNode;
                    sb.AppendLine("Do " + this.GetPropertyValueStr("LoadAvailableColumns"));
                    sb.AppendLine("K2BLoadGridColumns.Call(&Pgmname,\"" + this.GetPropertyValueStr("K2BSelectColumnsName", true) + "\",&" + form.GetPropertyValueStr("GridColumns") + ")");
                    sb.AppendLine("// Snyc columns (important if the program changed from the last time the columns were saved)");
                    // Case branches are collected separately because they must appear inside the
                    // Do Case written near the end, while the "Visible = true" lines go out
                    // immediately in sb.
                    StringBuilder sbCase = new StringBuilder();
                    foreach (AttributeNode att in hideableAttNodes)
                    {
                        // Attributes are addressed by their control name, while variables below
                        // use "&" plus the variable name.
                        string controlName = att.Attribute.GetControlName(this.Parent.Model);
                        sb.AppendLine(controlName + ".Visible = true");
                        // With UseGridSettings, the column's IsVisibleVariable is kept in step
                        // with the control's visibility in both directions.
                        if (this.UseGridSettings)
                        {
                            sb.AppendLine("&" + att.GetPropertyValueStr("IsVisibleVariable") + " = true");
                        }
                        // Attribute keys are matched as-is. Variables are matched as "&"+Key, and
                        // SDT variables as "SDT:"+Key. For a variable with Key "Total" the branch
                        // tests AttributeName against "&Total".
                        sbCase.AppendLine("Case &" + form.GetPropertyValueStr("GridColumn") + ".AttributeName =!\"" + att.Key + "\"");
                        sbCase.AppendLine(controlName + ".Visible = False");
                        if (this.UseGridSettings)
                        {
                            sbCase.AppendLine("&" + att.GetPropertyValueStr("IsVisibleVariable") + " = false");
                        }
                    }
                    foreach (VariableNode variableNode in hideableVariableNodes)
                    {
                        sb.AppendLine("&" + variableNode.Name + ".Visible = true");
                        if (this.UseGridSettings)
                        {
                            sb.AppendLine("&" + variableNode.GetPropertyValueStr("IsVisibleVariable") + " = true");
                        }
                        sbCase.AppendLine("Case &" + form.GetPropertyValueStr("GridColumn") + ".AttributeName =!\"&" + variableNode.Key + "\"");
                        sbCase.AppendLine("&" + variableNode.Name + ".Visible = False");
                        if (this.UseGridSettings)
                        {
                            sbCase.AppendLine("&" + variableNode.GetPropertyValueStr("IsVisibleVariable") + " = false");
                        }
                    }
                    foreach (SDTVariableNode sdtVariable in hideableSDTVariableNodes)
                    {
                        // SDT columns use the node's Variable property value directly as the
                        // control reference, and their visibility flag comes from
                        // IsVisibleSDTVariable rather than IsVisibleVariable.
                        sb.AppendLine(sdtVariable.GetPropertyValue("Variable") + ".Visible = true");
                        if (this.UseGridSettings)
                        {
                            sb.AppendLine("&" + sdtVariable.GetPropertyValueStr("IsVisibleSDTVariable") + " = true");
                        }
                        sbCase.AppendLine("Case &" + form.GetPropertyValueStr("GridColumn") + ".AttributeName =!\"SDT:" + sdtVariable.Key + "\"");
                        sbCase.AppendLine(sdtVariable.GetPropertyValue("Variable") + ".Visible = False");
                        if (this.UseGridSettings)
                        {
                            sbCase.AppendLine("&" + sdtVariable.GetPropertyValueStr("IsVisibleSDTVariable") + " = false");
                        }
                    }
                    // The list is saved after every column has been reset to visible and before
                    // the loop, so the loop only re-hides columns whose stored ShowAttribute is
                    // False.
                    sb.AppendLine("K2BSaveGridColumns.Call(&Pgmname,\"" + this.GetPropertyValueStr("K2BSelectColumnsName", true) + "\",&" + form.GetPropertyValueStr("GridColumns") + ", false)");
                    sb.AppendLine("For &" + form.GetPropertyValueStr("GridColumn") + " in &" + form.GetPropertyValueStr("GridColumns"));
                    sb.AppendLine("If &" + form.GetPropertyValueStr("GridColumn") + ".ShowAttribute = False");
                    sb.AppendLine("Do Case");
                    // sbCase already ends with a newline, so AppendLine leaves one blank line
                    // before EndCase.
                    sb.AppendLine(sbCase.ToString());
                    sb.AppendLine("EndCase");
                    sb.AppendLine("EndIf");
                    sb.AppendLine("EndFor");
                    return sb.ToString();
                }
            }
            return null;
        }
        // Emits the SelectColumns event only when runtime column selection is on and
        // UseGridSettings is off. The body is a K2BSelectColumns.Popup call followed by "refresh",
        // or null when no hideable column of any kind exists.
        [MethodImpl(MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("SelectColumns")]
        public string GenerateSelectColumnsMethod()
        {
            if (this.AllowRuntimeColumnSelection && !this.UseGridSettings)
            {
                // ******************************
                // ***** Select Columns Event ***
                // ******************************
                StringBuilder sb = new StringBuilder();
                IEnumerable<AttributeNode> hideableAttNodes;
                IEnumerable<VariableNode> hideableVariableNodes;
                IEnumerable<SDTVariableNode> hideableSDTVariableNodes;
                GetHideableColumns(out hideableAttNodes, out hideableVariableNodes, out hideableSDTVariableNodes);
                // Both branches emit the same popup line, so the result is the popup whenever any
                // of the three collections is non-empty.
                if (!hideableAttNodes.IsEmpty())
                {
                    // Lines here end with "\n" rather than AppendLine, so the output uses a bare
                    // line feed.
                    sb.AppendFormat("K2BSelectColumns.Popup(&Pgmname,\"{0}\")\n", this.GetPropertyValueStr("K2BSelectColumnsName", true));
                }
                else
                {
                    if (!hideableVariableNodes.IsEmpty() || !hideableSDTVariableNodes.IsEmpty())
                    {
                        sb.AppendFormat("K2BSelectColumns.Popup(&Pgmname,\"{0}\")\n", this.GetPropertyValueStr("K2BSelectColumnsName", true));
                    }
                    else
                    {
                        return null;
                    }
                }

                sb.Append("refresh\n");

                return sb.ToString();
            }
            return null;
        }
        // When both AllowSelection and GenerateOnLineActivateEvent are set, the subroutine body is
        // an empty string rather than null. Otherwise it is null.
        [MethodImpl(MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("OnLineActivateSubroutine")]
        public string GenerateOnLineActivateEventSubroutine()
        {
            if (this.AllowSelection && this.GenerateOnLineActivateEvent)
            {
                return string.Empty;
            }
            else
            {
                return null;
            }
        }
        // Uses the same condition as the subroutine above, so the OnLineActivate event calling "Do
        // <subroutine name>" is emitted exactly when the subroutine is.
        [MethodImpl(MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("OnLineActivateEvent")]
        public string GenerateOnLineActivateEventCode()
        {
            if (this.AllowSelection && this.GenerateOnLineActivateEvent)
            {
                return String.Format("Do {0}", this.GetPropertyValueStr("OnLineActivateSubroutine"));
            }
            else
            {
                return null;
            }
        }
        #endregion

        #region Code Structure

        // Extends the base save-settings code. When hideable columns exist, it loads the stored
        // column list and copies each column's visibility variable into its ShowAttribute,
        // matching keys with the same encoding as the HideShowColumns subroutine. It then saves
        // the list with the flag True and runs HideShowColumns to reapply visibility.
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void AppendSpecificSaveSettingsCode(StringBuilder sb)
        {
            // Base output comes first, so the column and order lines below are appended after it.
            base.AppendSpecificSaveSettingsCode(sb);
            if (this.AllowRuntimeColumnSelection)
            {
                IEnumerable<AttributeNode> hideableAttNodes;
                IEnumerable<VariableNode> hideableVariableNodes;
                IEnumerable<SDTVariableNode> hideableSDTVariableNodes;
                GetHideableColumns(out hideableAttNodes, out hideableVariableNodes, out hideableSDTVariableNodes);

                if (!hideableAttNodes.IsEmpty() || !hideableVariableNodes.IsEmpty() || !hideableSDTVariableNodes.IsEmpty())
                {
                    sb.AppendLine("Do " + this.GetPropertyValueStr("LoadAvailableColumns"));
                    WebFormNode form = this.Parent as WebFormNode;
                    // Placeholder {0} is the GridColumns variable and {1} the K2BSelectColumnsName
                    // value, the reverse of their order in the text.
                    sb.AppendLine(String.Format("K2BLoadGridColumns.Call(&Pgmname, !\"{1}\", &{0})", form.GetPropertyValueStr("GridColumns"), this.GetPropertyValueStr("K2BSelectColumnsName", true)));
                    sb.AppendLine(String.Format("For &{0} In &{1}", form.GetPropertyValueStr("GridColumn"), form.GetPropertyValueStr("GridColumns")));
                    sb.AppendLine("\tDo Case");
                    foreach (AttributeNode att in hideableAttNodes)
                    {
                        sb.AppendLine(String.Format("\tCase &{1}.AttributeName = !\"{0}\"", att.Key, form.GetPropertyValueStr("GridColumn")));
                        sb.AppendLine(String.Format("\t\t&{1}.ShowAttribute = &{0}", att.GetPropertyValueStr("IsVisibleVariable"), form.GetPropertyValueStr("GridColumn")));
                    }
                    foreach (VariableNode variableNode in hideableVariableNodes)
                    {
                        sb.AppendLine(String.Format("\tCase &{1}.AttributeName = !\"&{0}\"", variableNode.Key, form.GetPropertyValueStr("GridColumn")));
                        sb.AppendLine(String.Format("\t\t&{1}.ShowAttribute = &{0}", variableNode.GetPropertyValueStr("IsVisibleVariable"), form.GetPropertyValueStr("GridColumn")));
                    }
                    foreach (SDTVariableNode sdtVariable in hideableSDTVariableNodes)
                    {
                        sb.AppendLine(String.Format("\tCase &{1}.AttributeName = !\"SDT:{0}\"", sdtVariable.Key, form.GetPropertyValueStr("GridColumn")));
                        sb.AppendLine(String.Format("\t\t&{1}.ShowAttribute = &{0}", sdtVariable.GetPropertyValueStr("IsVisibleSDTVariable"), form.GetPropertyValueStr("GridColumn")));
                    }
                    // A single EndCase closes the Do Case opened before the loops. If a collection
                    // is empty, its loop simply adds no branches.
                    sb.AppendLine("\t\tEndCase");
                    sb.AppendLine("EndFor");
                    sb.AppendLine(String.Format("K2BSaveGridColumns.Call(&Pgmname, !\"{1}\",&{0}, True)", form.GetPropertyValueStr("GridColumns"), this.GetPropertyValueStr("K2BSelectColumnsName", true)));
                    sb.AppendLine(String.Format("Do {0}", this.GetPropertyValueStr("HideShowColumns")));
                }
            }
            // Copies the grid-settings ordering into SelectedOrderBy only when both the order-by
            // user control and its UI are to be generated.
            if (ShouldGenerateOrderByUserControl() && ShouldGenerateOrderByUI())
            {
                sb.AppendLine("&" + this.GetPropertyValueStr("SelectedOrderBy") + " = &" + this.GetPropertyValueStr("GridSettingsOrderedBy"));
            }
        }
        #endregion
    }
}
