/*
 * Builds the generated procedural source text for a grid node: hiding and showing columns at
 * runtime, a column selection popup, saving grid settings, and the line-activate event. The class
 * attributes declare variables, controls and methods whose names are templates built around
 * {InternalName}. Methods tagged with BaseDesignerNodeMethodImplementer return the body for the
 * MethodDef of the same name, or null when nothing should be produced. The column methods all use
 * the output of GetHideableColumns, split into attributes, non-SDT variables and SDT variables.
 * Each emitted column key must match across methods: the plain name for an attribute, "&"+name for
 * a variable, "SDT:"+name for an SDT variable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Common.Collections;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Operations;
using Artech.Common.Helpers.Patterns;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Resources;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each template embeds {InternalName}, so for a grid named Grid1 the order variable template
    // reads GridOrder_Grid1; two grids on one form therefore get distinct names.
    [VariableDef("GridOrder", VariableVisibilityType_Enum.PublicProperty, "GridOrder_{InternalName}", true)]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.PublicProperty, "GridOrders_{InternalName}", true)]
    [ControlDef("OrderByUC", ControlType_Enum.FullWidthCell, ControlVisibilityType_Enum.PrivateVariable, "OrderByUC_{InternalName}", false)]
    [ControlDef("SelectColumns", ControlType_Enum.FullWidthCell, ControlVisibilityType_Enum.PrivateVariable, "K2BSelectColumns{InternalName}", false)]
    [MethodDef("OrderByUCClick", MethodType_Enum.Scheduled, MethodVisibilityType_Enum.PrivateMethod, "OrderByUC_{InternalName}.OrderByChanged", true)]
    [MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PrivateMethod, "'E_HideShowColumns({InternalName})'", true)]
    [MethodDef("SelectColumns", MethodType_Enum.Scheduled, MethodVisibilityType_Enum.PrivateMethod, "'E_SelectColumns({InternalName})'", true)]
    [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameDescription = "Name", InternalNameVisible = true, CaptionProperties = "InternalName")]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.PublicProperty, "SelectedOrderBy_{InternalName}", true)]
    [MethodDef("OnLineActivateEvent", MethodType_Enum.Scheduled, MethodVisibilityType_Enum.PrivateMethod, "{InternalName}.OnLineActivate", true)]
    [MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Auxiliary, "'U_OnLineActivate({InternalName})'", true)]
    public class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses
    {

        // Yields the HideShowColumns subroutine body. It returns null when runtime column
        // selection is off or no column is hideable.
        [BaseDesignerNodeMethodImplementer("HideShowColumns")]
        public string GenerateHideShowColumnsMethod()
        {
            if (AllowRuntimeColumnSelection)
            {
                StringBuilder sb = new StringBuilder();
                IEnumerable<AttributeNode> attributes;
                IEnumerable<VariableNode> nonSdtVariables;
                IEnumerable<SDTVariableNode> sdtVariables;

                // The three out sequences are filled together and read together below; an empty
                // sequence adds no lines.
                GetHideableColumns(out attributes, out nonSdtVariables, out sdtVariables);
                // Code is emitted only if at least one of the three groups has a column.
                if (!attributes.IsEmpty() || !nonSdtVariables.IsEmpty() || !sdtVariables.IsEmpty())
                {
                    WebFormNode form = this.ParentNodeAsWebForm();

                    // The stored column list is loaded first so the sync loop below has the saved
                    // ShowAttribute flags to read.
                    sb.AppendLine("Do " + this.GetRelatedValue<string>("LoadAvailableColumns"));
                    sb.AppendLine("K2BLoadGridColumns.Call(&Pgmname,\"" + this.InternalName + "\",&" + form.GetRelatedValue<string>("GridColumns") + ")");
                    sb.AppendLine("// Snyc columns (important if the program changed from the last time the columns were saved)");

                    // sb2 collects Case branches that are spliced into the Do Case emitted later.
                    // For an attribute named Price, sb gets "<Variable>.Visible = true" now, and
                    // sb2 gets a Case matching "Price" that sets Visible to False.
                    StringBuilder sb2 = new StringBuilder();
                    foreach (AttributeNode att in attributes)
                    {
                        sb.AppendLine(att.GetRelatedValue<string>("Variable") + ".Visible = true");
                        // With DiscardBlob, visibility is also mirrored into the attribute's
                        // IsVisibleVariable. AppendSpecificSaveSettingsCode reads that variable
                        // back into ShowAttribute.
                        if (this.DiscardBlob())
                        {
                            sb.AppendLine("&" + att.GetRelatedValue<string>("IsVisibleVariable") + " = true");
                        }

                        sb2.AppendLine("Case &" + form.GetRelatedValue<string>("GridColumn") + ".AttributeName =!\"" + att.Name + "\"");
                        sb2.AppendLine(att.GetRelatedValue<string>("Variable") + ".Visible = False");
                        if (this.DiscardBlob())
                        {
                            sb2.AppendLine("&" + att.GetRelatedValue<string>("IsVisibleVariable") + " = false");
                        }
                    }

                    foreach (VariableNode var in nonSdtVariables)
                    {
                        sb.AppendLine("&" + var.Name + ".Visible = true");
                        if (this.DiscardBlob())
                        {
                            sb.AppendLine("&" + var.GetRelatedValue<string>("IsVisibleVariable") + " = true");
                        }

                        sb2.AppendLine("Case &" + form.GetRelatedValue<string>("GridColumn") + ".AttributeName =!\"&" + var.Name + "\"");
                        sb2.AppendLine("&" + var.Name + ".Visible = False");
                        if (this.DiscardBlob())
                        {
                            sb2.AppendLine("&" + var.GetRelatedValue<string>("IsVisibleVariable") + " = false");
                        }
                    }

                    foreach (SDTVariableNode sdt in sdtVariables)
                    {
                        sb.AppendLine(sdt.GetRelatedValue<string>("Variable") + ".Visible = true");
                        if (this.DiscardBlob())
                        {
                            sb.AppendLine("&" + sdt.GetRelatedValue<string>("IsVisibleSDTVariable") + " = true");
                        }

                        sb2.AppendLine("Case &" + form.GetRelatedValue<string>("GridColumn") + ".AttributeName =!\"SDT:" + sdt.Name + "\"");
                        sb2.AppendLine(sdt.GetRelatedValue<string>("Variable") + ".Visible = False");
                        if (this.DiscardBlob())
                        {
                            sb2.AppendLine("&" + sdt.GetRelatedValue<string>("IsVisibleSDTVariable") + " = false");
                        }
                    }
                    sb.AppendLine("K2BSaveGridColumns.Call(&Pgmname,\"" + this.InternalName + "\",&" + form.GetRelatedValue<string>("GridColumns") + ", false)");

                    // Every column starts visible from the lines above. This loop then hides only
                    // the columns whose stored ShowAttribute is False.
                    sb.AppendLine("For &" + form.GetRelatedValue<string>("GridColumn") + " in &" + form.GetRelatedValue<string>("GridColumns"));
                    sb.AppendLine("If &" + form.GetRelatedValue<string>("GridColumn") + ".ShowAttribute = False");
                    sb.AppendLine("Do Case");
                    sb.AppendLine(sb2.ToString());
                    sb.AppendLine("EndCase");
                    sb.AppendLine("EndIf");
                    sb.AppendLine("EndFor");

                    return sb.ToString();
                }
            }
            return null;
        }


        // Yields the SelectColumns event body: open the selection popup for this grid, then
        // refresh.
        [BaseDesignerNodeMethodImplementer("SelectColumns")]
        public string GenerateSelectColumnsMethod()
        {
            StringBuilder sb = null;
            // The popup is never produced when DiscardBlob holds, even if runtime column selection
            // is allowed.
            if (AllowRuntimeColumnSelection && !this.DiscardBlob())
            {
                IEnumerable<AttributeNode> attributes;
                IEnumerable<VariableNode> nonSdtVariables;
                IEnumerable<SDTVariableNode> sdtVariables;

                GetHideableColumns(out attributes, out nonSdtVariables, out sdtVariables);

                if (!attributes.IsEmpty() || !nonSdtVariables.IsEmpty() || !sdtVariables.IsEmpty())
                {
                    sb = new StringBuilder();

                    sb.AppendFormat("K2BSelectColumns.Popup(&Pgmname,\"{0}\")\n", this.InternalName);
                    sb.AppendFormat("refresh\n");
                }
            }
            // A null builder means one of the conditions failed, so null is returned rather than
            // an empty string.
            return sb != null ? sb.ToString() : null;
        }


        [BaseDesignerNodeMethodImplementer("OnLineActivateSubroutine")]
        public string GenerateOnLineActivateEventSubroutine()
        {
            if (this.AllowSelection && this.GenerateOnLineActivateEvent)
            {
                return String.Empty;
            }
            return null;
        }

        // Under the same condition as the subroutine above, the event body is a single Do of the
        // subroutine's resolved name. When null, neither is produced.
        [BaseDesignerNodeMethodImplementer("OnLineActivateEvent")]
        public string GenerateOnLineActivateEventCode()
        {
            if (this.AllowSelection && this.GenerateOnLineActivateEvent)
            {
                return "Do " + this.GetRelatedValue<string>("OnLineActivateSubroutine");
            }
            return null;
        }

        // Extends the base save-settings code. Base lines are appended first, so this grid's
        // column and order code follows them.
        protected override void AppendSpecificSaveSettingsCode(StringBuilder sb)
        {
            base.AppendSpecificSaveSettingsCode(sb);

            if (AllowRuntimeColumnSelection)
            {
                WebFormNode form = this.ParentNodeAsWebForm();
                IEnumerable<AttributeNode> attributes;
                IEnumerable<VariableNode> nonSdtVariables;
                IEnumerable<SDTVariableNode> sdtVariables;

                // Reuses the column grouping and empty check from GenerateHideShowColumnsMethod,
                // with identical column keys.
                GetHideableColumns(out attributes, out nonSdtVariables, out sdtVariables);
                if (!attributes.IsEmpty() || !nonSdtVariables.IsEmpty() || !sdtVariables.IsEmpty())
                {
                    sb.AppendLine("Do " + this.GetRelatedValue<string>("LoadAvailableColumns"));
                    // The format arguments are swapped: {1} is the grid's InternalName and {0} is
                    // the form's GridColumns variable.
                    sb.AppendFormatWithNewLine("K2BLoadGridColumns.Call(&Pgmname, !\"{1}\", &{0})", form.GetRelatedValue<string>("GridColumns"), this.InternalName);
                    sb.AppendFormatWithNewLine("For &{0} In &{1}", form.GetRelatedValue<string>("GridColumn"), form.GetRelatedValue<string>("GridColumns"));
                    sb.AppendLine("\tDo Case");
                    // One Case per column copies its current visibility variable into the stored
                    // ShowAttribute flag.
                    foreach (AttributeNode att in attributes)
                    {
                        sb.AppendFormatWithNewLine("\tCase &{1}.AttributeName = !\"{0}\"", att.Name, form.GetRelatedValue<string>("GridColumn"));
                        sb.AppendFormatWithNewLine("\t\t&{1}.ShowAttribute = &{0}",
                            att.GetRelatedValue<string>("IsVisibleVariable"), form.GetRelatedValue<string>("GridColumn"));
                    }

                    foreach (VariableNode var in nonSdtVariables)
                    {
                        sb.AppendFormatWithNewLine("\tCase &{1}.AttributeName = !\"&{0}\"", var.Name, form.GetRelatedValue<string>("GridColumn"));
                        sb.AppendFormatWithNewLine("\t\t&{1}.ShowAttribute = &{0}",
                            var.GetRelatedValue<string>("IsVisibleVariable"), form.GetRelatedValue<string>("GridColumn"));
                    }
                    foreach (SDTVariableNode sdt in sdtVariables)
                    {
                        sb.AppendFormatWithNewLine("\tCase &{1}.AttributeName = !\"SDT:{0}\"", sdt.Name, form.GetRelatedValue<string>("GridColumn"));
                        sb.AppendFormatWithNewLine("\t\t&{1}.ShowAttribute = &{0}",
                            sdt.GetRelatedValue<string>("IsVisibleSDTVariable"), form.GetRelatedValue<string>("GridColumn"));
                    }
                    sb.AppendLine("\t\tEndCase");
                    sb.AppendLine("EndFor");
                    // After the flags are updated, the list is saved with True, and then
                    // HideShowColumns is run so the grid reflects the saved choice.
                    sb.AppendFormatWithNewLine("K2BSaveGridColumns.Call(&Pgmname, !\"{1}\",&{0}, True)", form.GetRelatedValue<string>("GridColumns"), this.InternalName);
                    sb.AppendLine("Do " + this.GetRelatedValue<string>("HideShowColumns"));
                }
            }

            // Only when both the order-by user control and its UI are generated is the selected
            // order seeded from GridSettingsOrderedBy.
            if (this.ShouldGenerateOrderByUserControl() && this.ShouldGenerateOrderByUI())
            {
                sb.AppendLine("&" + this.GetRelatedValue<string>("SelectedOrderBy") + " = &" + this.GetRelatedValue<string>("GridSettingsOrderedBy"));
            }
        }

     
    }
}
