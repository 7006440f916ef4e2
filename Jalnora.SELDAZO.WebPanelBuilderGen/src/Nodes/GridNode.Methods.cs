/*
 * Generates the text of event and subroutine bodies for a grid node on a designed web panel,
 * mainly for runtime column selection and the line-activate hook. Each generator method is tied by
 * its attribute key to a member declared with MethodDef on the class. It returns either generated
 * code or null when the grid's settings turn that member off. The column code works as a round
 * trip over the web form's GridColumns collection. Settings-saving code copies each hideable
 * column's visibility variable into the collection, saves it, and then calls HideShowColumns,
 * which reloads the saved list, shows every hideable column and hides those marked hidden.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
#pragma warning disable RCS1003
    [MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.PublicInternal, "OrderByUC_{InternalName}.OrderByChanged", true)]
    [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
    [ControlDef("OrderByUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.PublicInternal, "OrderByUC_{InternalName}", false)]
    [ControlDef("SelectColumns", ControlType_Enum.UserControl, ControlVisibilityType_Enum.PublicInternal,
        "SELDAZOSelectColumns{InternalName}", false)]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.PublicInternal, "GridOrder_{InternalName}", true)]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.PublicInternal, "GridOrders_{InternalName}", true)]
    [MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.PublicInternal,
        "'E_SelectColumns({InternalName})'", true)]
    [MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private,
        "'U_OnLineActivate({InternalName})'", true)]
    [MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.PublicInternal,
        "{InternalName}.OnLineActivate", true)]
    [MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PublicInternal,
        "'E_HideShowColumns({InternalName})'", true)]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.PublicInternal, "SelectedOrderBy_{InternalName}", true)]
#pragma warning restore RCS1003
    public partial class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses
    {
        // Builds the body of the HideShowColumns subroutine declared above. It returns null unless
        // runtime column selection is on and GetHideableColumns yields at least one attribute,
        // variable or SDT variable.
        [BaseDesignerNodeMethodImplementer("HideShowColumns")]
        public string GenerateHideShowColumnsMethod()
        {
            StringBuilder sb = new StringBuilder();

            if (AllowRuntimeColumnSelection)
            {
                GetHideableColumns(out IEnumerable<AttributeNode> attributesNode, out IEnumerable<VariableNode> variablesNode, out IEnumerable<SDTVariableNode> sdtVariablesNode);

                if (!attributesNode.IsEmpty() || !variablesNode.IsEmpty() || !sdtVariablesNode.IsEmpty())
                {
                    // The names of the collection and item variables come from the root web form's
                    // GridColumns and GridColumn properties, so this code relies on the root node
                    // being a WebFormNode.
                    WebFormNode webForm = Instance.RootNode as WebFormNode;
                    sb.AppendLine($"Do {this.GetMethodName("LoadAvailableColumns")}");
                    sb.AppendLine($"SELDAZOLoadGridColumns.Call(&Pgmname,\"{Name}\",&{webForm.GetPropertyValue("GridColumns")})");
                    sb.AppendLine("// Snyc columns (important if the program changed from the last time the columns were saved)");

                    // Hide branches are collected separately because they must land inside the Do
                    // Case written after the For loop, while show statements go straight into the
                    // body. The emitted order is: load, show all, save, then hide for each saved
                    // entry.
                    var firstElse = new StringBuilder();
                    foreach (AttributeNode att in attributesNode)
                    {
                        // Every column is first made visible without condition. The loop below
                        // hides only columns whose saved entry has ShowAttribute False, so a
                        // column missing from the saved list stays visible.
                        sb.AppendLine($"{att.Attribute.GetControlName(Instance.KBObject)}.Visible = true");
                        // When conditional code is generated, the column's IsVisibleVariable is
                        // kept in step with its Visible property in both the show branch and the
                        // hide branch.
                        if (WillGenerateConditionalCode(this))
                            sb.AppendLine($"&{att.GetPropertyValue("IsVisibleVariable")} = true");

                        // Each branch matches a saved entry by a key: attributes use their plain
                        // name, variables an ampersand prefix, and SDT variables an SDT: prefix.
                        // For example, an attribute Price, a variable Total and an SDT variable
                        // Item are keyed "Price", "&Total" and "SDT:Item". These keys must match
                        // the ones written in AppendSpecificSaveSettingsCode.
                        firstElse.AppendLine($"Case &{webForm.GetPropertyValue("GridColumn")}.AttributeName =!\"{att.Name}\"");
                        firstElse.AppendLine($"{att.Attribute.GetControlName(Instance.KBObject)}.Visible = False");
                        if (WillGenerateConditionalCode(this))
                            firstElse.AppendLine($"&{att.GetPropertyValue("IsVisibleVariable")} = false");
                    }

                    foreach (VariableNode var in variablesNode)
                    {
                        // The visibility is set on VariableName, while the case key below is built
                        // from Name.
                        sb.AppendLine($"&{var.VariableName}.Visible = true");
                        if (WillGenerateConditionalCode(this))
                            sb.AppendLine($"&{var.GetPropertyValue("IsVisibleVariable")} = true");

                        firstElse.AppendLine($"Case &{webForm.GetPropertyValue("GridColumn")}.AttributeName =!\"&{var.Name}\"");
                        firstElse.AppendLine($"&{var.VariableName}.Visible = False");
                        if (WillGenerateConditionalCode(this))
                            firstElse.AppendLine($"&{var.GetPropertyValue("IsVisibleVariable")} = false");
                    }

                    foreach (SDTVariableNode var in sdtVariablesNode)
                    {
                        // SDT columns address the control through the node's Variable property
                        // string, with no ampersand added here.
                        sb.AppendLine($"{var.GetPropertyValueStr("Variable")}.Visible = true");
                        if (WillGenerateConditionalCode(this))
                            sb.AppendLine($"&{var.GetPropertyValue("IsVisibleSDTVariable")} = true");

                        firstElse.AppendLine($"Case &{webForm.GetPropertyValue("GridColumn")}.AttributeName =!\"SDT:{var.Name}\"");
                        firstElse.AppendLine($"{var.GetPropertyValueStr("Variable")}.Visible = False");
                        if (WillGenerateConditionalCode(this))
                            firstElse.AppendLine($"&{var.GetPropertyValue("IsVisibleSDTVariable")} = false");
                    }

                    // The loaded list is saved back with false as the last argument before hiding;
                    // AppendSpecificSaveSettingsCode passes True in that position.
                    sb.AppendLine($"SELDAZOSaveGridColumns.Call(&Pgmname,\"{Name}\",&{webForm.GetPropertyValue("GridColumns")}, false)");
                    // Only entries with ShowAttribute False enter the Do Case. An entry whose key
                    // matches no hideable column falls through every branch and changes nothing.
                    sb.AppendLine($"For &{webForm.GetPropertyValue("GridColumn")} in &{webForm.GetPropertyValue("GridColumns")}");
                    sb.AppendLine($"If &{webForm.GetPropertyValue("GridColumn")}.ShowAttribute = False");
                    sb.AppendLine("Do Case");
                    sb.AppendLine(firstElse.ToString());
                    sb.AppendLine("EndCase");
                    sb.AppendLine("EndIf");
                    sb.AppendLine("EndFor");

                    return $"{sb.ToString()}";
                }
            }
            return null;
        }

        // Builds the SelectColumns event, which opens the column-selection popup for this grid by
        // name and then refreshes. Unlike HideShowColumns, it is skipped when conditional code is
        // generated; like it, it is also skipped when no column can be hidden.
        [BaseDesignerNodeMethodImplementer("SelectColumns")]
        public string GenerateSelectColumnsMethod()
        {
            if (AllowRuntimeColumnSelection && !WillGenerateConditionalCode(this))
            {
                GetHideableColumns(out IEnumerable<AttributeNode> attributesNode, out IEnumerable<VariableNode> variablesNode, out IEnumerable<SDTVariableNode> sdtVariablesNode);

                if (!attributesNode.IsEmpty() || !variablesNode.IsEmpty() || !sdtVariablesNode.IsEmpty())
                {
                    StringBuilder sb = new StringBuilder();
                    // Lines end with an explicit "\n" rather than AppendLine, so the break is a
                    // bare line feed on every platform.
                    sb.AppendFormat("SELDAZOSelectColumns.Popup(&Pgmname,\"{0}\")\n", this.Name);
                    sb.AppendFormat("refresh\n");
                    return sb.ToString();
                }
            }
            return null;
        }

        // Uses the same condition as GenerateOnLineActivateEventCode, whose Do statement names
        // this subroutine. When that condition holds, the body is an empty string rather than
        // null.
        [BaseDesignerNodeMethodImplementer("OnLineActivateSubroutine")]
        public string GenerateOnLineActivateEventSubroutine()
        {
            if (AllowSelection && GenerateOnLineActivateEvent)
                return string.Empty;

            return null;
        }

        // Emits a single Do of OnLineActivateSubroutine, so this condition must stay identical to
        // the one in the subroutine generator above.
        [BaseDesignerNodeMethodImplementer("OnLineActivateEvent")]
        public string GenerateOnLineActivateEventCode()
        {
            if (AllowSelection && GenerateOnLineActivateEvent)
                return string.Format("Do {0}", this.GetMethodName("OnLineActivateSubroutine"));

            return null;
        }

        // Extends the base settings-saving code. It writes each hideable column's visibility into
        // the saved column list, saves that list, and reapplies it through HideShowColumns. It
        // then copies the stored order into SelectedOrderBy.
        protected override void AppendSpecificSaveSettingsCode(StringBuilder sb)
        {
            // The base code runs first, so its output comes before the column and order lines.
            base.AppendSpecificSaveSettingsCode(sb);

            if (AllowRuntimeColumnSelection)
            {
                WebFormNode webForm = Instance.RootNode as WebFormNode;
                GetHideableColumns(out IEnumerable<AttributeNode> attributesNode, out IEnumerable<VariableNode> variablesNode, out IEnumerable<SDTVariableNode> sdtVariablesNode);

                if (!attributesNode.IsEmpty() || !variablesNode.IsEmpty() || !sdtVariablesNode.IsEmpty())
                {
                    sb.AppendLine($"Do {this.GetMethodName("LoadAvailableColumns")}");
                    sb.AppendFormatLine("SELDAZOLoadGridColumns.Call(&Pgmname, !\"{1}\", &{0})", webForm.GetPropertyValue("GridColumns"), this.Name);
                    // For each saved entry, the Do Case sets ShowAttribute from the matching
                    // column's visibility variable. Keys take the same plain, ampersand and SDT:
                    // forms as in HideShowColumns, so an entry keyed "&Total" takes the value of
                    // the Total variable's IsVisibleVariable.
                    sb.AppendFormatLine("For &{0} In &{1}", webForm.GetPropertyValue("GridColumn"), webForm.GetPropertyValue("GridColumns"));
                    sb.AppendLine("\tDo Case");

                    foreach (AttributeNode att in attributesNode)
                    {
                        sb.AppendFormatLine("\tCase &{1}.AttributeName = !\"{0}\"", att.Name, webForm.GetPropertyValue("GridColumn"));
                        sb.AppendFormatLine("\t\t&{1}.ShowAttribute = &{0}", att.GetPropertyValue("IsVisibleVariable"), webForm.GetPropertyValue("GridColumn"));
                    }

                    foreach (VariableNode var in variablesNode)
                    {
                        sb.AppendFormatLine("\tCase &{1}.AttributeName = !\"&{0}\"", var.Name, webForm.GetPropertyValue("GridColumn"));
                        sb.AppendFormatLine("\t\t&{1}.ShowAttribute = &{0}", var.GetPropertyValue("IsVisibleVariable"), webForm.GetPropertyValue("GridColumn"));
                    }

                    foreach (SDTVariableNode var in sdtVariablesNode)
                    {
                        sb.AppendFormatLine("\tCase &{1}.AttributeName = !\"SDT:{0}\"", var.Name, webForm.GetPropertyValue("GridColumn"));
                        sb.AppendFormatLine("\t\t&{1}.ShowAttribute = &{0}", var.GetPropertyValue("IsVisibleSDTVariable"), webForm.GetPropertyValue("GridColumn"));
                    }
                    sb.AppendLine("\t\tEndCase");
                    sb.AppendLine("EndFor");

                    // Saves with True as the last argument, then calls HideShowColumns, which
                    // reloads the list and applies it to the controls so the grid shows the state
                    // just saved.
                    sb.AppendFormatLine("SELDAZOSaveGridColumns.Call(&Pgmname, !\"{1}\",&{0}, True)", webForm.GetPropertyValue("GridColumns"), this.Name);

                    sb.AppendLine(string.Format("Do {0}", this.GetMethodName("HideShowColumns")));
                }
            }

            // The stored order is copied into SelectedOrderBy only when both the order-by user
            // control and its UI are generated; otherwise no assignment is emitted.
            if (this.ShouldGenerateOrderByUserControl() && this.ShouldGenerateOrderByUI())
            {
                sb.AppendLine($"&{this.GetVariableName("SelectedOrderBy")} = &{this.GetVariableName("GridSettingsOrderedBy")}");
            }
        }
    }
}
