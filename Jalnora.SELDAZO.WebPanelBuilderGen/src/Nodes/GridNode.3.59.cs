/*
 * Generates the source text for the events, subroutine and settings-save step that the grid
 * declares through its attributes, returning null from each generator when its feature is off.
 * Hideable columns come from GetHideableColumns as three sets: attributes, variables and SDT
 * variables. Column visibility goes through the parent web form's GridColumns collection and
 * GridColumn item variable. The save step writes each column's ShowAttribute from its IsVisible
 * variable, saves the collection, then emits a call to HideShowColumns, which reloads it and hides
 * every column whose ShowAttribute is false.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using System.Collections.Generic;
	using System.Text;
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Jalnora.SELDAZO.ObjectDesigner.Controls;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Jalnora.Common.Collections;
    using Jalnora.Genexus.Common.Objects.Expressions;
    using Jalnora.Genexus.Common.Parts.Attributes;

    // Every declared method, control and variable name embeds {InternalName}, so grids with
    // different internal names on one form get separate generated names. The generator methods
    // below are bound to these declarations by the key given to BaseDesignerNodeMethodImplementer.
    [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
    [MethodDef("HideShowColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'E_HideShowColumns({InternalName})'", true)]
    [MethodDef("OnLineActivateSubroutine", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'U_OnLineActivate({InternalName})'", true)]
    [ControlDef("SelectColumns", ControlType_Enum.Datasource, ControlVisibilityType_Enum.Public, "SELDAZOSelectColumns{InternalName}", false)]
    [MethodDef("OrderByUCClick", MethodType_Enum.ControlEvent, MethodVisibilityType_Enum.Public, "OrderByUC_{InternalName}.OrderByChanged", true)]
    [MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'E_SelectColumns({InternalName})'", true)]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.Public, "GridOrder_{InternalName}", true)]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Public, "SelectedOrderBy_{InternalName}", true)]
    [MethodDef("OnLineActivateEvent", MethodType_Enum.ControlEvent, MethodVisibilityType_Enum.Public, "{InternalName}.OnLineActivate", true)]
    [ControlDef("OrderByUC", ControlType_Enum.Datasource, ControlVisibilityType_Enum.Public, "OrderByUC_{InternalName}", false)]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.Public, "GridOrders_{InternalName}", true)]
    public class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses
    {
        [BaseDesignerNodeMethodImplementer("HideShowColumns")]
        public string GenerateHideShowColumnsMethod()
        {
            // The result is null unless runtime column selection is on and at least one of the
            // three column sets is non-empty.
            if (AllowRuntimeColumnSelection)
            {
                StringBuilder sb = new StringBuilder();
                IEnumerable<AttributeNode> attributes;
                IEnumerable<VariableNode> variables;
                IEnumerable<SDTVariableNode> sdtVariables;
                GetHideableColumns(out attributes, out variables, out sdtVariables);
                if (!attributes.IsEmpty() || !variables.IsEmpty() || !sdtVariables.IsEmpty())
                {
					  // The parent must be a WebFormNode, because its GridColumns and GridColumn
					  // names are read on the next lines without a null check.
					  WebFormNode webForm = Parent as WebFormNode;

					  sb.AppendLine(string.Format("Do {0}", this.gxQV("LoadAvailableColumns")));
					  sb.AppendLine(string.Format("SELDAZOLoadGridColumns.Call(&Pgmname,\"{1}\",&{0})", webForm.GridColumns, this.InternalName));
					  sb.AppendLine("// Snyc columns (important if the program changed from the last time the columns were saved)");

                    // Case branches are gathered apart from sb because they must be emitted inside
                    // the For loop after the save, while the lines that make columns visible come
                    // first in the output.
                    StringBuilder sbCase = new StringBuilder();

                    foreach (AttributeNode att in attributes)
                    {
                        // Every hideable column is first made visible, and the loop below then
                        // hides only the stored columns whose ShowAttribute is false. For an
                        // attribute whose expression is 'Price', this line yields Price plus
                        // ColumnSuffix followed by .Visible = true.
                        sb.AppendLine(string.Format("{0}.Visible = true", Expression.RemoveSingleQuotes(att.Expression) + ColumnSuffix));
                        // With the order-by user control on, the IsVisible variable tracks the
                        // column state so that AppendSpecificSaveSettingsCode can read it back
                        // into ShowAttribute.
                        if (OrderByUserControl)
                            sb.AppendLine("&" + att.IsVisibleVariable + " = true");
                        // Attribute columns are matched by their bare gxClassName. The key has to
                        // be the same string that AppendSpecificSaveSettingsCode tests, or the
                        // saved state will never match this branch.
                        sbCase.AppendLine(string.Format("Case &{0}.AttributeName =!\"{1}\"", webForm.GridColumn, att.gxClassName()));
                        sbCase.AppendLine(string.Format("{0}.Visible = False", Expression.RemoveSingleQuotes(att.Expression) + ColumnSuffix));
                        if (OrderByUserControl)
                            sbCase.AppendLine("&" + att.IsVisibleVariable + " = false");
                    }

                    foreach (VariableNode v in variables)
                    {
                        sb.AppendLine("&" + v.gxVar() + ".Visible = true");
                        if (OrderByUserControl)
                            sb.AppendLine("&" + v.IsVisibleVariable + " = true");
                        // Variable columns are keyed with a leading "&", keeping them apart from
                        // attributes that have the same gxClassName.
                        sbCase.AppendLine(string.Format("Case &{0}.AttributeName =!\"&{1}\"", webForm.GridColumn, v.gxClassName()));
                        sbCase.AppendLine("&" + v.gxVar() + ".Visible = False");
                        if (OrderByUserControl)
                            sbCase.AppendLine("&" + v.IsVisibleVariable + " = false");
                    }

                    foreach (SDTVariableNode v in sdtVariables)
                    {
                        sb.AppendLine(string.Format("{0}.Visible = true", v.Variable));
                        if (OrderByUserControl)
                            sb.AppendLine("&" + v.IsVisibleSDTVariable + " = true");
                        // SDT variable columns are keyed with an "SDT:" prefix. It mirrors the key
                        // used in the settings-save step.
                        sbCase.AppendLine(string.Format("Case &{0}.AttributeName =!\"SDT:{1}\"", webForm.GridColumn, v.gxClassName()));
                        sbCase.AppendLine(string.Format("{0}.Visible = False", v.Variable));
                        if (OrderByUserControl)
                            sbCase.AppendLine("&" + v.IsVisibleSDTVariable + " = false");
                    }

					  // The last argument is false here, while the settings-save step passes True.
					  // What the flag does is up to the called program.
					  sb.AppendLine(string.Format("SELDAZOSaveGridColumns.Call(&Pgmname,\"{1}\",&{0}, false)", webForm.GridColumns, this.InternalName));
					  sb.AppendLine(string.Format("For &{0} in &{1}", webForm.GridColumn, webForm.GridColumns));
					  sb.AppendLine(string.Format("If &{0}.ShowAttribute = False", webForm.GridColumn));
                    sb.AppendLine("Do Case");
                    sb.AppendLine(sbCase.ToString());
                    sb.AppendLine("EndCase");
					  sb.AppendLine("EndIf");
                    sb.AppendLine("EndFor");

                    return sb.ToString();
                }
            }

            return null;
        }

        [BaseDesignerNodeMethodImplementer("SelectColumns")]
        public string GenerateSelectColumnsMethod()
        {
            // The popup is generated only when runtime selection is on and the order-by user
            // control is off, so with the user control on, no SelectColumns body is produced.
            if (!AllowRuntimeColumnSelection || OrderByUserControl)
                return null;

            StringBuilder sb = new StringBuilder();

            IEnumerable<AttributeNode> attributes;
            IEnumerable<VariableNode> variables;
            IEnumerable<SDTVariableNode> sdtVariables;

            GetHideableColumns(out attributes, out variables, out sdtVariables);

			   if (attributes.IsEmpty() && variables.IsEmpty() && sdtVariables.IsEmpty())
				   return null;

            string grid = InternalName;
            // A literal "\n" ends these lines, while the other methods use AppendLine, which
            // appends Environment.NewLine.
            sb.AppendFormat("SELDAZOSelectColumns.Popup(&Pgmname,\"{0}\")\n", grid);
            sb.AppendFormat("refresh\n");
            return sb.ToString();
        }

        [BaseDesignerNodeMethodImplementer("OnLineActivateSubroutine")]
        public string GenerateOnLineActivateEventSubroutine()
        {
            // The empty string, unlike null, marks the enabled case.
            // GenerateOnLineActivateEventCode emits a Do of this subroutine under the same
            // condition, so both conditions must change together.
            if (AllowSelection && GenerateOnLineActivateEvent)
                return string.Empty;
            return null;
        }

        [BaseDesignerNodeMethodImplementer("OnLineActivateEvent")]
        public string GenerateOnLineActivateEventCode()
        {
            if (AllowSelection && GenerateOnLineActivateEvent)
                return string.Format("Do {0}", this.gxQV("OnLineActivateSubroutine"));
            return null;
        }

        protected override void AppendSpecificSaveSettingsCode(StringBuilder sb)
        {
            // The base class appends its settings first, and the column and order-by lines follow
            // it.
            base.AppendSpecificSaveSettingsCode(sb);
            if (AllowRuntimeColumnSelection)
            {
				  WebFormNode webForm = Parent as WebFormNode;
				  IEnumerable<AttributeNode> attributes;
				  IEnumerable<VariableNode> variables;
				  IEnumerable<SDTVariableNode> sdtVariables;
				  GetHideableColumns(out attributes, out variables, out sdtVariables);

                if (!attributes.IsEmpty() || !variables.IsEmpty() || !sdtVariables.IsEmpty())
                {
                    sb.AppendLine(string.Format("Do {0}", this.gxQV("LoadAvailableColumns")));
                    sb.AppendLine(string.Format("SELDAZOLoadGridColumns.Call(&Pgmname, \"{1}\", &{0})", webForm.GridColumns, this.InternalName));
                    // For each stored column, the matching Case copies the grid's IsVisible
                    // variable into ShowAttribute. A column that matches no Case keeps its loaded
                    // value.
                    sb.AppendLine(string.Format("For &{0} In &{1}", webForm.GridColumn, webForm.GridColumns));
                    sb.AppendLine("\tDo Case");

                    foreach (AttributeNode att in attributes)
                    {
                        sb.AppendLine(string.Format("\tCase &{1}.AttributeName = \"{0}\"", att.gxClassName(), webForm.GridColumn));
                        sb.AppendLine(string.Format("\t\t&{1}.ShowAttribute = &{0}", att.IsVisibleVariable, webForm.GridColumn));
                    }

                    foreach (VariableNode v in variables)
                    {
                        sb.AppendLine(string.Format("\tCase &{1}.AttributeName = \"&{0}\"", v.gxClassName(), webForm.GridColumn));
                        sb.AppendLine(string.Format("\t\t&{1}.ShowAttribute = &{0}", v.IsVisibleVariable, webForm.GridColumn));
                    }

                    foreach (SDTVariableNode n in sdtVariables)
                    {
                        sb.AppendLine(string.Format("\tCase &{1}.AttributeName = \"SDT:{0}\"", n.gxClassName(), webForm.GridColumn));
                        sb.AppendLine(string.Format("\t\t&{1}.ShowAttribute = &{0}", n.IsVisibleSDTVariable, webForm.GridColumn));
                    }

                    sb.AppendLine("\t\tEndCase");
                    sb.AppendLine("EndFor");
                    // The collection is saved with True and HideShowColumns is then run, so the
                    // visibility just saved is applied to the grid at once.
                    sb.AppendLine(string.Format("SELDAZOSaveGridColumns.Call(&Pgmname, \"{1}\",&{0}, True)", webForm.GridColumns, this.InternalName));
                    sb.AppendLine(string.Format("Do {0}", this.gxQV("HideShowColumns")));
                }
            }

            // This step runs whether or not runtime column selection is on. It copies
            // GridSettingsOrderedBy into SelectedOrderBy only when both order-by checks pass.
            if (ShouldGenerateOrderByUserControl() && ShouldGenerateOrderByUI())
                sb.AppendLine(string.Format("&{0} = &{1}", this.gxVar("SelectedOrderBy"), this.gxVar("GridSettingsOrderedBy")));
        }
    }
}
