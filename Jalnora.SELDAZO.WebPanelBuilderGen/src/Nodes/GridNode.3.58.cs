/*
 * Generates the grid node's code text for runtime column selection, the line-activate event and
 * saved grid settings. The class attributes declare the methods, controls and variables this node
 * contributes. Each method marked with BaseDesignerNodeMethodImplementer returns the code body for
 * the declared method of that name, or null when its feature flags are off or the grid has no
 * hideable columns. Column hiding and settings saving match saved entries by the same keys: the
 * attribute name, an ampersand plus the variable name, or SDT: plus the SDT node name. The saving
 * code ends by running the HideShowColumns subroutine, so the two generators must stay in step.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.Common.Collections;
using Jalnora.Genexus.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The {InternalName} placeholder in each name template ties the generated names to this grid's
    // internal name, so a grid named Orders would get names such as GridOrder_Orders.
    [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons),
        InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = nameof(InternalName))]
    [MethodDef("HideShowColumns", MethodType_Enum.SubRoutine, MethodVisibilityType_Enum.PrivateImplementation, "'E_HideShowColumns({InternalName})'", true)]
    [MethodDef("OnLineActivateSubroutine", MethodType_Enum.SubRoutine, MethodVisibilityType_Enum.PublicInterface, "'U_OnLineActivate({InternalName})'", true)]
    [ControlDef("SelectColumns", ControlType_Enum.GridVariable, ControlVisibilityType_Enum.PrivateImplementation, "SELDAZOSelectColumns{InternalName}", false)]
    [MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.PrivateImplementation, "OrderByUC_{InternalName}.OrderByChanged", true)]
    [MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.PrivateImplementation, "'E_SelectColumns({InternalName})'", true)]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.PrivateImplementation, "GridOrder_{InternalName}", true)]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.PrivateImplementation, "SelectedOrderBy_{InternalName}", true)]
    [MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.PrivateImplementation, "{InternalName}.OnLineActivate", true)]
    [ControlDef("OrderByUC", ControlType_Enum.GridVariable, ControlVisibilityType_Enum.PrivateImplementation, "OrderByUC_{InternalName}", false)]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.PrivateImplementation, "GridOrders_{InternalName}", true)]
    public class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses
    {

        #region Code generation COLUMNS SELECTION

        // Builds the HideShowColumns subroutine body, which first makes every hideable column
        // visible and then hides each column whose saved entry has ShowAttribute set to False.
        [BaseDesignerNodeMethodImplementer("HideShowColumns")]
        public string GenerateHideShowColumnsMethod()
        {
            if (AllowRuntimeColumnSelection)
            {
                StringBuilder sb = new StringBuilder();
                IEnumerable<AttributeNode> attributes;
                IEnumerable<VariableNode> variables;
                IEnumerable<SDTVariableNode> sdtVariables;
                // Hideable columns come in three kinds, and each kind gets both a show line and a
                // hide branch below, keyed differently per kind.
                GetHideableColumns(out attributes, out variables, out sdtVariables);
                if (!attributes.IsEmpty() || !variables.IsEmpty() || !sdtVariables.IsEmpty())
                {
                    // The web form supplies the names of the GridColumns collection and the
                    // GridColumn item variable used by the load, save and loop statements.
                    WebFormNode webForm = KnowledgeBase.ActiveModule.FindWebForm(WebFormName) as WebFormNode;
                    {
                        // The available columns are loaded before the saved column list for this
                        // program and user control is read into the collection.
                        sb.AppendLine("Do " + this.GetUserControlAssociatedName("LoadAvailableColumns"));
                        sb.AppendLine("SELDAZOLoadGridColumns.Call(&Pgmname,\"" + this.GetGeneratedUserControlName() + "\",&" + webForm.GetUserControlAssociatedName("GridColumns") + ")");
                        sb.AppendLine("// Snyc columns (important if the program changed from the last time the columns were saved)");
                        {
                            // Show lines go straight into sb while the hide branches are gathered
                            // in sbF, so the generated code shows every column before the loop
                            // hides any; a column hidden by an earlier run is shown again once its
                            // saved entry no longer says False.
                            StringBuilder sbF = new StringBuilder();
                            foreach (var attribute in attributes)
                            {
                                sb.AppendLine($"{(webForm.GetUserControlAssociatedName(attribute)??attribute.Name)}.Visible = true");
                                // When visibility variables are in use they are kept equal to each
                                // column's Visible state, here and in every branch below.
                                if (this.UsesVisibilityVariables())
                                    sb.AppendLine($"&{attribute.GetUserControlAssociatedName("IsVisibleVariable")} = true");
                                // The attribute's name is its key; the same key is written by
                                // AppendSpecificSaveSettingsCode, so changing one format breaks
                                // the match.
                                sbF.AppendLine($"Case &{webForm.GetUserControlAssociatedName("GridColumn")}.AttributeName =!\"" + attribute.Name + "\"");
                                sbF.AppendLine($"{(webForm.GetUserControlAssociatedName(attribute)??attribute.Name)}.Visible = False");
                                if (this.UsesVisibilityVariables())
                                    sbF.AppendLine($"&{attribute.GetUserControlAssociatedName("IsVisibleVariable")} = false");
                            }
                            foreach (var variable in variables)
                            {
                                // The Visible line uses VariableName, while the case key uses an
                                // ampersand plus Name, for example "&Total" for a variable named
                                // Total.
                                sb.AppendLine($"&{variable.VariableName}.Visible = true");
                                if (this.UsesVisibilityVariables())
                                    sb.AppendLine($"&{variable.GetUserControlAssociatedName("IsVisibleVariable")} = true");
                                sbF.AppendLine($"Case &{webForm.GetUserControlAssociatedName("GridColumn")}.AttributeName =!\"&{variable.Name}\"");
                                sbF.AppendLine($"&{variable.VariableName}.Visible = False");
                                if (this.UsesVisibilityVariables())
                                    sbF.AppendLine($"&{variable.GetUserControlAssociatedName("IsVisibleVariable")} = false");
                            }
                            foreach (var sdtVariableNode in sdtVariables)
                            {
                                sb.AppendLine($"{sdtVariableNode.GetVariableReference("Variable")}.Visible = true");
                                if (this.UsesVisibilityVariables())
                                    sb.AppendLine($"&{sdtVariableNode.GetUserControlAssociatedName("IsVisibleSDTVariable")} = true");
                                // SDT columns are keyed with an SDT: prefix, so an SDT node named
                                // Item matches the saved entry "SDT:Item".
                                sbF.AppendLine($"Case &{webForm.GetUserControlAssociatedName("GridColumn")}.AttributeName =!\"SDT:{sdtVariableNode.Name}\"");
                                sbF.AppendLine($"{sdtVariableNode.GetVariableReference("Variable")}.Visible = False");
                                if (this.UsesVisibilityVariables())
                                    sbF.AppendLine($"&{sdtVariableNode.GetUserControlAssociatedName("IsVisibleSDTVariable")} = false");
                            }
                            // The save call here passes False as its last argument, whereas the
                            // settings save passes True.
                            sb.AppendLine($"SELDAZOSaveGridColumns.Call(&Pgmname,\"{this.GetGeneratedUserControlName()}\",&{webForm.GetUserControlAssociatedName("GridColumns")}, false)");
                            sb.AppendLine("For &" + webForm.GetUserControlAssociatedName("GridColumn") + " in &" + webForm.GetUserControlAssociatedName("GridColumns"));
                            // Only entries marked not shown enter the Do Case, so a column that
                            // has no branch or whose entry is marked shown keeps the visibility
                            // set above.
                            sb.AppendLine($"If &{webForm.GetUserControlAssociatedName("GridColumn")}.ShowAttribute = False");
                            sb.AppendLine("Do Case");
                            sb.AppendLine(sbF.ToString());
                            sb.AppendLine("EndCase");
                            sb.AppendLine("EndIf");
                        }
                    }
                    // Closes the For loop opened before the Do Case block.
                    sb.AppendLine("EndFor");
                    return sb.ToString();
                }
            }
            // Null is returned when runtime column selection is off or there is nothing to hide.
            return null;
        }

        // Produces the SelectColumns event body only when runtime column selection is on and
        // visibility variables are not used; it opens the column selection popup and then
        // refreshes the grid.
        [BaseDesignerNodeMethodImplementer("SelectColumns")]
        public string GenerateSelectColumnsMethod()
        {
            if (AllowRuntimeColumnSelection && !this.UsesVisibilityVariables())
            {
                StringBuilder sb = new StringBuilder();

                IEnumerable<AttributeNode> attributes;
                IEnumerable<VariableNode> variables;
                IEnumerable<SDTVariableNode> sdtVariables;
                GetHideableColumns(out attributes, out variables, out sdtVariables);
                if (!attributes.IsEmpty() || !variables.IsEmpty() || !sdtVariables.IsEmpty())
                {
                    // Lines end with a literal newline here rather than AppendLine.
                    sb.AppendFormat("SELDAZOSelectColumns.Popup(&Pgmname,\"{0}\")\n", this.GetGeneratedUserControlName());

                    sb.AppendFormat("refresh\n");

                    return sb.ToString();
                }
            }
            return null;
        }

        #endregion
        #region Code generation ON LINE ACTIVATE EVENT

        // It needs to be generated in the interface in order that the user control has access to it.
        [BaseDesignerNodeMethodImplementer("OnLineActivateSubroutine")]
        public string GenerateOnLineActivateEventSubroutine()
        {
            // The subroutine gets an empty body when both flags hold and null otherwise; the same
            // condition guards the event below, so its Do statement has a subroutine to call.
            if (AllowSelection && GenerateOnLineActivateEvent)
                return string.Empty;
            return null;
        }

        [BaseDesignerNodeMethodImplementer("OnLineActivateEvent")]
        public string GenerateOnLineActivateEventCode()
        {
            // The event body only calls the subroutine through its generated name.
            if (AllowSelection && GenerateOnLineActivateEvent)
                return $"Do {this.GetUserControlAssociatedName("OnLineActivateSubroutine")}";
            return null;
        }

        #endregion

        // Appends this grid's part of the save-settings code after the base class's part.
        protected override void AppendSpecificSaveSettingsCode(StringBuilder sb)
        {
            base.AppendSpecificSaveSettingsCode(sb);

            if (AllowRuntimeColumnSelection)
            {
                WebFormNode webForm = KnowledgeBase.ActiveModule.FindWebForm(WebFormName) as WebFormNode;

                IEnumerable<AttributeNode> attributes;
                IEnumerable<VariableNode> variables;
                IEnumerable<SDTVariableNode> sdtVariables;
                GetHideableColumns(out attributes, out variables, out sdtVariables);
                // With columns to hide, the generated code reloads the saved list, copies each
                // column's visibility variable into its matching entry, saves the list and reruns
                // HideShowColumns.
                if (!attributes.IsEmpty() || !variables.IsEmpty() || !sdtVariables.IsEmpty())
                {
                    sb.AppendLine("Do " + this.GetUserControlAssociatedName("LoadAvailableColumns"));
                    sb.AppendLine(string.Format("SELDAZOLoadGridColumns.Call(&Pgmname, \"{1}\", &{0})", webForm.GetUserControlAssociatedName("GridColumns"), this.GetGeneratedUserControlName()));
                    sb.AppendLine(string.Format("For &{0} In &{1}", webForm.GetUserControlAssociatedName("GridColumn"), webForm.GetUserControlAssociatedName("GridColumns")));
                    sb.AppendLine("\tDo Case");
                    // Each branch compares the entry's AttributeName with the same key
                    // HideShowColumns uses, for example "CustomerName" for an attribute of that
                    // name.
                    foreach (var attribute in attributes)
                    {
                        sb.AppendLine("\tCase &" + webForm.GetUserControlAssociatedName("GridColumn") + ".AttributeName = \"" + attribute.Name + "\"");
                        // The visibility variable is copied here whether or not
                        // UsesVisibilityVariables holds.
                        sb.AppendLine("\t\t&" + webForm.GetUserControlAssociatedName("GridColumn") + ".ShowAttribute = &" + attribute.GetUserControlAssociatedName("IsVisibleVariable"));
                    }
                    foreach (var variable in variables)
                    {
                        sb.AppendLine("\tCase &" + webForm.GetUserControlAssociatedName("GridColumn") + ".AttributeName = \"&" + variable.Name + "\"");
                        sb.AppendLine("\t\t&" + webForm.GetUserControlAssociatedName("GridColumn") + ".ShowAttribute = &" + variable.GetUserControlAssociatedName("IsVisibleVariable"));
                    }
                    foreach (var sdtVariableNode in sdtVariables)
                    {
                        sb.AppendLine("\tCase &" + webForm.GetUserControlAssociatedName("GridColumn") + ".AttributeName = \"SDT:" + sdtVariableNode.Name + "\"");
                        sb.AppendLine("\t\t&" + webForm.GetUserControlAssociatedName("GridColumn") + ".ShowAttribute = &" + sdtVariableNode.GetUserControlAssociatedName("IsVisibleSDTVariable"));
                    }
                    sb.AppendLine("\t\tEndCase");
                    sb.AppendLine("EndFor");
                    // The save passes True as its last argument, unlike the False passed inside
                    // HideShowColumns.
                    sb.AppendLine("SELDAZOSaveGridColumns.Call(&Pgmname, \"" + this.GetGeneratedUserControlName() + "\",&" + webForm.GetUserControlAssociatedName("GridColumns") + ", True)");
                    // Running HideShowColumns right after saving reapplies the visibility that was
                    // just saved.
                    sb.AppendLine("Do " + this.GetUserControlAssociatedName("HideShowColumns"));
                }
            }
            // The selected order is restored only when both the order-by user control and its UI
            // are generated.
            if (ShouldGenerateOrderByUserControl() && ShouldGenerateOrderByUI())
            {
                //For the selected order by
                sb.AppendLine("&" + this.GetGridSettingsName("SelectedOrderBy") + " = &" + this.GetGridSettingsName("GridSettingsOrderedBy"));
            }
        }
    }
}
