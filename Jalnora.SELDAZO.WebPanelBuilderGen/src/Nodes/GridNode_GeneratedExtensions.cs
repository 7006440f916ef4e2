/*
 * Builds program text for a grid's runtime column selection and line activation, one fragment per
 * method or event that the class attributes declare. Each generator returns null when its feature
 * flags or the set of hideable columns rule it out. Column visibility moves through one saved
 * column collection: HideShowColumns loads it, makes every hideable column visible, saves it, then
 * hides the columns whose ShowAttribute is false. In runtime-only mode the save-settings code
 * fills ShowAttribute from each column's visibility variable, saves, and then calls
 * HideShowColumns so the grid matches what was saved.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Utils;
#nullable enable

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Every name template embeds {InternalName}, so each grid gets its own subroutines, events,
    // controls and variables.
    [NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
    [MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Required, "'E_HideShowColumns({InternalName})'", true)]
    [MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_OnLineActivate({InternalName})'", true)]
    [ControlDef("SelectColumns", ControlType_Enum.Button, ControlVisibilityType_Enum.Required, "K2BSelectColumns{InternalName}", false)]
    [MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Required, "OrderByUC_{InternalName}.OrderByChanged", true)]
    [MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Required, "'E_SelectColumns({InternalName})'", true)]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.Required, "GridOrder_{InternalName}", true)]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Required, "SelectedOrderBy_{InternalName}", true)]
    [MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Required, "{InternalName}.OnLineActivate", true)]
    [ControlDef("OrderByUC", ControlType_Enum.Button, ControlVisibilityType_Enum.Required, "OrderByUC_{InternalName}", false)]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.Required, "GridOrders_{InternalName}", true)]
    public partial class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses
    {
        
		[BaseDesignerNodeMethodImplementer("HideShowColumns")]
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string? GenerateHideShowColumnsMethod(){
			// Without runtime column selection no HideShowColumns body is produced.
			if (!AllowRuntimeColumnSelection)
			{
				return null;
			}
			StringBuilder code = new StringBuilder();
			// The three sequences are tested together, so a grid with no hideable attribute,
			// variable or SDT column also yields null.
			GetHideableColumns(out IEnumerable<AttributeNode> hideableAttributes, out IEnumerable<VariableNode> hideableVariables, out IEnumerable<SDTVariableNode> hideableSDTVariables);
			if(hideableAttributes.IsEmpty() && hideableVariables.IsEmpty() && hideableSDTVariables.IsEmpty())
			{
				return null;
			}
			// Precondition: the descriptor must be a WebFormNode, because webform is dereferenced
			// below without a null check.
			WebFormNode webform = KnowledgeBase.DefaultInstance.GetTypeDescriptor(this) as WebFormNode;
			// Available columns are loaded before the saved list is read into the collection
			// variable named by webform.GridColumns.
			code.AppendLine(string.Format("Do {0}", LoadAvailableColumnsNode.FullyQualifiedName));
			code.AppendLine(string.Format("K2BLoadGridColumns.Call(&Pgmname,\"{0}\",&{1})", ObjectName, webform.GridColumns));
			code.AppendLine("// Snyc columns (important if the program changed from the last time the columns were saved)");
			// Hide branches are gathered here and written out after the save and loop header, so
			// each column's show line and hide branch come from the same pass.
			StringBuilder mustHideColumnsGeneration = new StringBuilder();
			foreach(AttributeNode attribute in hideableAttributes)
			{
				// Every hideable column is made visible first; only columns the saved list marks
				// as not shown are hidden again in the closing loop.
				code.AppendLine(string.Format("{0}.Visible = true", attribute.GridAttributeControlName(this)));
				// Visibility variables are kept only in runtime-only mode, where the save-settings
				// code reads them.
				if(AllowColumnSelectionOnlyAtRunTime)
				{
					code.AppendLine(string.Format("&{0} = true", attribute.IsVisibleVariable));
				}
				// Case keys are the bare attribute name here, "&" plus the name for variables and
				// "SDT:" plus the name for SDT columns (a variable Total gives "&Total").
				// AppendSpecificSaveSettingsCode builds the same keys, so the two methods must
				// stay in step.
				mustHideColumnsGeneration.AppendLine(string.Format("Case &{1}.AttributeName =!\"{0}\"", attribute.Name, webform.GridColumn));
				mustHideColumnsGeneration.AppendLine(string.Format("{0}.Visible = False", attribute.GridAttributeControlName(this)));
				if(AllowColumnSelectionOnlyAtRunTime)
				{
					mustHideColumnsGeneration.AppendLine(string.Format("&{0} = false", attribute.IsVisibleVariable));
				}
			}
			foreach(VariableNode variable in hideableVariables)
			{
				code.AppendLine(string.Format("&{0}.Visible = true", variable.GetGridVariableControlName()));
				if(AllowColumnSelectionOnlyAtRunTime)
				{
					code.AppendLine(string.Format("&{0} = true", variable.IsVisibleVariable));
				}
				mustHideColumnsGeneration.AppendLine(string.Format("Case &{1}.AttributeName =!\"&{0}\"", variable.Name, webform.GridColumn));
				mustHideColumnsGeneration.AppendLine(string.Format("&{0}.Visible = False", variable.GetGridVariableControlName()));
				if(AllowColumnSelectionOnlyAtRunTime)
				{
					mustHideColumnsGeneration.AppendLine(string.Format("&{0} = false", variable.IsVisibleVariable));
				}
			}
			foreach(SDTVariableNode sdtVariable in hideableSDTVariables)
			{
				code.AppendLine(string.Format("{0}.Visible = true", sdtVariable.Variable));
				if(AllowColumnSelectionOnlyAtRunTime)
				{
					code.AppendLine(string.Format("&{0} = true", sdtVariable.IsVisibleSDTVariable));
				}
				mustHideColumnsGeneration.AppendLine(string.Format("Case &{1}.AttributeName =!\"SDT:{0}\"", sdtVariable.Name, webform.GridColumn));
				mustHideColumnsGeneration.AppendLine(string.Format("{0}.Visible = False", sdtVariable.Variable));
				if(AllowColumnSelectionOnlyAtRunTime)
				{
					mustHideColumnsGeneration.AppendLine(string.Format("&{0} = false", sdtVariable.IsVisibleSDTVariable));
				}
			}
			// The synced collection is saved with false here, while the save-settings path passes
			// True.
			code.AppendLine(string.Format("K2BSaveGridColumns.Call(&Pgmname,\"{0}\",&{1}, false)", ObjectName, webform.GridColumns));
			// The loop visits every saved column and runs the gathered hide branches only for
			// columns whose ShowAttribute is False.
			code.AppendLine(string.Format("For &{0} in &{1}", webform.GridColumn, webform.GridColumns));
			code.AppendLine(string.Format("If &{0}.ShowAttribute = False", webform.GridColumn));
			code.AppendLine("Do Case");
			code.AppendLine(mustHideColumnsGeneration.ToString());
			code.AppendLine("EndCase");
			code.AppendLine("EndIf");
			code.AppendLine("EndFor");
			return code.ToString();
		}
		[BaseDesignerNodeMethodImplementer("SelectColumns")]
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string? GenerateSelectColumnsMethod(){
			// A selection popup is produced only when runtime selection is on and runtime-only
			// mode is off. Runtime-only mode instead goes through AppendSpecificSaveSettingsCode.
			// With selection off, or with no hideable columns, the result is null.
			if (AllowRuntimeColumnSelection && !AllowColumnSelectionOnlyAtRunTime)
			{
				StringBuilder codeManagement = new StringBuilder();
				GetHideableColumns(out IEnumerable<AttributeNode> hideableAttributes, out IEnumerable<VariableNode> hideableVariables, out IEnumerable<SDTVariableNode> hideableSDTVariables);
				if(!hideableAttributes.IsEmpty() || !hideableVariables.IsEmpty() || !hideableSDTVariables.IsEmpty())
				{
					// AppendFormat with "\n" writes a bare line feed, unlike the AppendLine calls
					// elsewhere, which use the platform newline.
					codeManagement.AppendFormat("K2BSelectColumns.Popup(&Pgmname,\"{0}\")\n", ObjectName);
					codeManagement.AppendFormat("refresh\n");
					return codeManagement.ToString();
				}
			}
			return null;
		}
		[BaseDesignerNodeMethodImplementer("OnLineActivateSubroutine")]
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string? GenerateOnLineActivateEventSubroutine(){
		
		// The subroutine gets an empty body under the same two flags that make the event call it.
		// Keep both conditions identical so the call and its target appear together.
		if(AllowSelection && GenerateOnLineActivateEvent)
		{
		return string.Empty;
		}
		
		return null;
		}
		[BaseDesignerNodeMethodImplementer("OnLineActivateEvent")]
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string? GenerateOnLineActivateEventCode(){
		
		if(AllowSelection && GenerateOnLineActivateEvent)
		{
		// The event body only calls the subroutine, using its fully qualified name.
		return string.Format("Do {0}", OnLineActivateSubroutineNode.FullyQualifiedName);
		}
		
		return null;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void AppendSpecificSaveSettingsCode(StringBuilder sb){
			// Base settings code is written first, and the grid-specific lines follow it.
			base.AppendSpecificSaveSettingsCode(sb);
			// Column visibility is saved here only in runtime-only mode, the one mode in which the
			// visibility variables are maintained.
			if (AllowRuntimeColumnSelection && AllowColumnSelectionOnlyAtRunTime)
			{
				WebFormNode webform = KnowledgeBase.DefaultInstance.GetTypeDescriptor(this) as WebFormNode;
				GetHideableColumns(out IEnumerable<AttributeNode> hideableAttributes, out IEnumerable<VariableNode> hideableVariables, out IEnumerable<SDTVariableNode> hideableSDTVariables);
				if(!hideableAttributes.IsEmpty() || !hideableVariables.IsEmpty() || !hideableSDTVariables.IsEmpty())
				{
					sb.AppendLine(string.Format("Do {0}", LoadAvailableColumnsNode.FullyQualifiedName));
					// The placeholders are swapped relative to the argument order, so the program
					// name still comes before the collection, as at the load call in
					// HideShowColumns.
					sb.AppendLine(string.Format("K2BLoadGridColumns.Call(&Pgmname, \"{1}\", &{0})", webform.GridColumns, ObjectName));
					sb.AppendLine(string.Format("For &{0} In &{1}", webform.GridColumn, webform.GridColumns));
					sb.AppendLine("\tDo Case");
					foreach(AttributeNode attribute in hideableAttributes)
					{
						sb.AppendLine(string.Format("\tCase &{1}.AttributeName = \"{0}\"", attribute.Name, webform.GridColumn));
						// Each column's ShowAttribute takes the value of that column's visibility
						// variable, so the saved list records what the user chose.
						sb.AppendLine(string.Format("\t\t&{1}.ShowAttribute = &{0}", attribute.IsVisibleVariable, webform.GridColumn));
					}
					foreach(VariableNode variable in hideableVariables)
					{
						sb.AppendLine(string.Format("\tCase &{1}.AttributeName = \"&{0}\"", variable.Name, webform.GridColumn));
						sb.AppendLine(string.Format("\t\t&{1}.ShowAttribute = &{0}", variable.IsVisibleVariable, webform.GridColumn));
					}
					foreach(SDTVariableNode sdtVariable in hideableSDTVariables)
					{
						sb.AppendLine(string.Format("\tCase &{1}.AttributeName = \"SDT:{0}\"", sdtVariable.Name, webform.GridColumn));
						sb.AppendLine(string.Format("\t\t&{1}.ShowAttribute = &{0}", sdtVariable.IsVisibleSDTVariable, webform.GridColumn));
					}
					sb.AppendLine("\t\tEndCase");
					sb.AppendLine("EndFor");
					// After saving with True, HideShowColumns runs and reapplies visibility from
					// the list just saved.
					sb.AppendLine(string.Format("K2BSaveGridColumns.Call(&Pgmname, \"{1}\",&{0}, True)", webform.GridColumns, ObjectName));
					sb.AppendLine(string.Format("Do {0}", HideShowColumnsNode.FullyQualifiedName));
				}
			}
			// The selected order-by is copied from the grid settings variable only when both the
			// order-by user control and its UI are generated.
			if(ShouldGenerateOrderByUserControl() && ShouldGenerateOrderByUI())
			{
				sb.AppendLine(string.Format("&{0} = &{1}", SelectedOrderByVariable, GridSettingsOrderedByVariable));
			}
		}
    }
}
