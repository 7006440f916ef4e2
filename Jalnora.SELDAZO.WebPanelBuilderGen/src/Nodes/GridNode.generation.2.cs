/*
 * Generates procedural source text that lets users show and hide grid columns at run time.
 * GenerateLoadAvailableColumns emits code that rebuilds the GridColumns collection with one
 * GridColumn entry for each hideable attribute, variable and SDT variable.
 * GenerateHideShowColumnsMethod emits code that runs that routine, passes the list through
 * SELDAZOLoadGridColumns and SELDAZOSaveGridColumns, makes every hideable column visible, and then
 * hides the entries whose ShowAttribute is False. Both methods return null when
 * AllowRuntimeColumnSelection is off. Both take the GridColumns and GridColumn variable names from
 * the root WebFormNode.
 */
using Jalnora.Architecture.Common.Packaging;
using Jalnora.Architecture.Common.Services;
using Jalnora.Common.Collections;
using Jalnora.Common.DataStructures;
using Jalnora.Common.Helpers.Packaging;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Collections;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Genexus.Common.Parts.SDT.GAM;
using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.References;
using LanviRa.Resources;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.ObjectFactories;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CodeParseHelper.Attributes;
using System.Collections.Generic;
using System;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    #pragma warning disable 219, 162
    
	// Every declared variable, control and method name is templated on {InternalName}, so the
	// names of one grid differ from those of another grid with a different InternalName.
	[NodeDefinitionAttribute("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	[VariableDefAttribute("ErrorMesasge", VariableVisibilityType_Enum.Internal,  "ExcelErr_{InternalName}", nameInCTObject: true)] 
	[VariableDefAttribute("ExcelFileName", VariableVisibilityType_Enum.Internal,  "ExcelFileName_{InternalName}", nameInCTObject: true)] 
	[VariableDefAttribute("GridColumn", VariableVisibilityType_Enum.Internal,  "GridColumn_{InternalName}", nameInCTObject: true)] 
	[VariableDefAttribute("GridColumns", VariableVisibilityType_Enum.Internal,  "GridColumns_{InternalName}", nameInCTObject: true)] 
	[VariableDefAttribute("GridOrder", VariableVisibilityType_Enum.Internal,  "GridOrder_{InternalName}", nameInCTObject: true)] 
	[VariableDefAttribute("GridOrders", VariableVisibilityType_Enum.Internal,  "GridOrders_{InternalName}", nameInCTObject: true)] 
	[VariableDefAttribute("GridTotal", VariableVisibilityType_Enum.Internal,  "GridTotal_{InternalName}", nameInCTObject: true)] 
	[VariableDefAttribute("GridTotals", VariableVisibilityType_Enum.Internal,  "GridTotals_{InternalName}", nameInCTObject: true)] 
	[VariableDefAttribute("SelectedOrderBy", VariableVisibilityType_Enum.Internal,  "SelectedOrderBy_{InternalName}", nameInCTObject: true)] 
	[ControlDefAttribute("ColumnFilterSections", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Internal,  "ColumnFilterSections_{InternalName}")] 
	[ControlDefAttribute("ExportControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Internal,  "Export_{InternalName}")] 
	[ControlDefAttribute("GridFiltersUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Internal,  "GridFiltersUC_{InternalName}")] 
	[ControlDefAttribute("GridTotalsUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Internal,  "GridTotalsUC_{InternalName}")] 
	[ControlDefAttribute("OrderByUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Internal,  "OrderByUC_{InternalName}")] 
	[ControlDefAttribute("SelectColumns", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Internal,  "SELDAZOSelectColumns{InternalName}")] 
	[MethodDefAttribute("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "'Export_{InternalName}'", true)]
	[MethodDefAttribute("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ToggleContentView_{InternalName}'", true)]
	[MethodDefAttribute("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "'E_SelectColumns({InternalName})'", true)]
	[MethodDefAttribute("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "OrderByUC_{InternalName}.OrderByChanged", true)]
	[MethodDefAttribute("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDefAttribute("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Internal, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDefAttribute("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "{InternalName}.OnLineActivate", true)]
	public partial class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses, Jalnora.SELDAZO.Common.IGrid, IGenerateObject
	{
		// Builds the body of LoadAvailableColumns: it resets GridColumns, then emits five lines
		// for each hideable column. Those lines create an item, set AttributeName and ColumnTitle,
		// set ShowAttribute to the designed Visible value, and add the item. The AttributeName
		// prefixes set here are plain for attributes, "&" for variables and "SDT:" for SDT
		// variables. They are the keys that the Case branches in GenerateHideShowColumnsMethod
		// match.
		[BaseDesignerNodeMethodImplementer("LoadAvailableColumns")]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
		public string GenerateLoadAvailableColumns()
		{			
			StringBuilder additionalResult_var;
			IEnumerable<AttributeNode> attributes_var;
			IEnumerable<VariableNode> variables_var;
			IEnumerable<SDTVariableNode> sdtVariables_var;
			WebFormNode wfParent_var;
			// A null result means no code is emitted for this grid.
			if (!AllowRuntimeColumnSelection)
				return null;
			additionalResult_var = new StringBuilder();
			// GenerateHideShowColumnsMethod calls the same helper, so the loaded list and the Case
			// branches cover the same columns.
			GetHideableColumns (out attributes_var, out variables_var, out sdtVariables_var);
			// The root node must be a WebFormNode; otherwise wfParent_var is null and the next
			// line throws.
			wfParent_var = this.Designer.RootNode as WebFormNode;
			// Resetting the collection makes the generated routine start empty each time it runs,
			// so entries do not pile up across calls.
			additionalResult_var.AppendCRLFLine("&" + wfParent_var.GetPropertyValueString("GridColumns") + " = new()");
			foreach(AttributeNode lcl_att_var in attributes_var)
			{
				// A new item is created before each Add, so every column gets its own entry
				// instead of reusing the previous one.
				additionalResult_var.AppendCRLFLine("&" + wfParent_var.GetPropertyValueString("GridColumn") + " = new()");
				additionalResult_var.AppendCRLFLine("&" + wfParent_var.GetPropertyValueString("GridColumn") + ".AttributeName = !\""+lcl_att_var.GetQualifiedName()+"\"");
				additionalResult_var.AppendCRLFLine("&" + wfParent_var.GetPropertyValueString("GridColumn") + ".ColumnTitle = !\""+lcl_att_var.Title+"\"");
				// A C# bool formats as "True" or "False", so a column designed as visible produces
				// "ShowAttribute = True" in the generated code.
				additionalResult_var.AppendCRLFLine(string.Format("&{0}.ShowAttribute = {1}", wfParent_var.GetPropertyValueString("GridColumn"), lcl_att_var.Visible));
				additionalResult_var.AppendCRLFLine("&" + wfParent_var.GetPropertyValueString("GridColumns") + ".Add(&" + wfParent_var.GetPropertyValueString("GridColumn") + ")");
			}
			foreach(VariableNode lcl_var_var in variables_var)
			{
				additionalResult_var.AppendCRLFLine("&" + wfParent_var.GetPropertyValueString("GridColumn") + " = new()");
				// Variables get an "&" prefix in AttributeName, so a variable whose qualified name
				// is Total is stored as "&Total".
				additionalResult_var.AppendCRLFLine("&" + wfParent_var.GetPropertyValueString("GridColumn") + ".AttributeName = !\"&" + lcl_var_var.GetQualifiedName()+"\"");
				additionalResult_var.AppendCRLFLine("&" + wfParent_var.GetPropertyValueString("GridColumn") + ".ColumnTitle = !\""+lcl_var_var.Title+"\"");
				additionalResult_var.AppendCRLFLine(string.Format("&{0}.ShowAttribute = {1}", wfParent_var.GetPropertyValueString("GridColumn"), lcl_var_var.Visible));
				additionalResult_var.AppendCRLFLine("&" + wfParent_var.GetPropertyValueString("GridColumns") + ".Add(&" + wfParent_var.GetPropertyValueString("GridColumn") + ")");
			}
			foreach(SDTVariableNode sdtvar_var in sdtVariables_var)
			{
				additionalResult_var.AppendCRLFLine("&" + wfParent_var.GetPropertyValueString("GridColumn") + " = new()");
				// SDT variables get an "SDT:" prefix, which keeps them apart from attributes and
				// variables that have the same qualified name.
				additionalResult_var.AppendCRLFLine("&" + wfParent_var.GetPropertyValueString("GridColumn") + ".AttributeName = !\"SDT:"+sdtvar_var.GetQualifiedName()+"\"");
				additionalResult_var.AppendCRLFLine("&" + wfParent_var.GetPropertyValueString("GridColumn") + ".ColumnTitle = !\""+sdtvar_var.Title+"\"");
				additionalResult_var.AppendCRLFLine(string.Format("&{0}.ShowAttribute = {1}", wfParent_var.GetPropertyValueString("GridColumn"), sdtvar_var.Visible));
				additionalResult_var.AppendCRLFLine("&" + wfParent_var.GetPropertyValueString("GridColumns") + ".Add(&" + wfParent_var.GetPropertyValueString("GridColumn") + ")");
			}
			// All three loops write to one builder, so the entry order is attributes, then
			// variables, then SDT variables.
			return additionalResult_var.ToString();
		}
		// Builds the HideShowColumns subroutine. It returns null when runtime selection is off or
		// when there are no hideable columns. Otherwise it emits a call to LoadAvailableColumns,
		// the load and save calls, a reset of every column to visible, and a loop that hides the
		// columns the stored list marks as not shown.
		[BaseDesignerNodeMethodImplementer("HideShowColumns")]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
		public string GenerateHideShowColumnsMethod()
		{			
			IEnumerable<AttributeNode> attributes_var;
			IEnumerable<VariableNode> variables_var;
			IEnumerable<SDTVariableNode> sdtVariables_var;
			WebFormNode wfParent_var;
			StringBuilder additionalResult_var;
			StringBuilder thereAreInvisibles_var;
			if (!AllowRuntimeColumnSelection)
				return null;
			additionalResult_var = new StringBuilder();
			GetHideableColumns (out attributes_var, out variables_var, out sdtVariables_var);
			// Code is generated as soon as any one of the three sequences has an element.
			if (attributes_var.IsEmpty() && variables_var.IsEmpty() && sdtVariables_var.IsEmpty())
				return null;
			wfParent_var = this.Designer.RootNode as WebFormNode;
			// Calling LoadAvailableColumns first rebuilds GridColumns with every hideable column
			// at its designed default. SELDAZOLoadGridColumns then receives that list together
			// with the program name and grid name. The call on the next line is keyed by &Pgmname
			// and the grid's InternalName, so each grid on each page keeps its own saved choice.
			additionalResult_var.AppendCRLFLine("Do " + this.GetMethodName("LoadAvailableColumns"));
			additionalResult_var.AppendCRLFLine("SELDAZOLoadGridColumns.Call(&Pgmname,\""+this.InternalName+"\",&" + wfParent_var.GetPropertyValueString("GridColumns")+")");
			additionalResult_var.AppendCRLFLine("// Snyc columns (important if the program changed from the last time the columns were saved)");
			// The Case branches are collected in a separate builder because they must sit inside
			// the For loop that is emitted after the save call. The reset lines, by contrast, go
			// straight into the output.
			thereAreInvisibles_var = new StringBuilder();
			
			foreach(AttributeNode att_var in attributes_var)
			{
				// Each hideable column is first made visible, so a column that an earlier run hid
				// becomes visible again when the user re-enables it.
				additionalResult_var.AppendCRLFLine(att_var.Attribute.GetName(this.Designer.Model) + ".Visible = true");
				// In RuntimeMode, the IsVisibleVariable of each column is kept in step with the
				// control's Visible setting, both here and in the hiding branch below.
				if (this.RuntimeMode)
				{
					additionalResult_var.AppendCRLFLine("&" + att_var.GetPropertyValueString("IsVisibleVariable") + " = true");
				}
				// The Case key must match exactly the AttributeName text written by
				// GenerateLoadAvailableColumns. Changing a prefix in one method without the other
				// would leave that column visible.
				thereAreInvisibles_var.AppendCRLFLine("Case &" + wfParent_var.GetPropertyValueString("GridColumn") + ".AttributeName =!\"" + att_var.GetQualifiedName()+"\"");
				thereAreInvisibles_var.AppendCRLFLine(att_var.Attribute.GetName(this.Designer.Model) + ".Visible = False");
				if (this.RuntimeMode)
				{
					thereAreInvisibles_var.AppendCRLFLine("&" + att_var.GetPropertyValueString("IsVisibleVariable") + " = false");
				}
			}
			foreach(VariableNode var_var in variables_var)
			{
				// The control is addressed by Name, while the Case key uses GetQualifiedName,
				// which is the same call LoadAvailableColumns uses for the stored AttributeName.
				additionalResult_var.AppendCRLFLine("&" + var_var.Name + ".Visible = true");
				if (this.RuntimeMode)
				{
					additionalResult_var.AppendCRLFLine("&" + var_var.GetPropertyValueString("IsVisibleVariable") + " = true");
				}
				thereAreInvisibles_var.AppendCRLFLine("Case &" + wfParent_var.GetPropertyValueString("GridColumn") + ".AttributeName =!\"&" + var_var.GetQualifiedName()+"\"");
				thereAreInvisibles_var.AppendCRLFLine("&" + var_var.Name + ".Visible = False");
				if (this.RuntimeMode)
				{
					thereAreInvisibles_var.AppendCRLFLine("&" + var_var.GetPropertyValueString("IsVisibleVariable") + " = false");
				}
			}
			foreach(SDTVariableNode sdtvar_var in sdtVariables_var)
			{
				// For SDT columns, the control reference comes from the node's Variable property,
				// and the run-time flag comes from IsVisibleSDTVariable instead of
				// IsVisibleVariable.
				additionalResult_var.AppendCRLFLine(sdtvar_var.GetPropertyValue("Variable") + ".Visible = true");
				if (this.RuntimeMode)
				{
					additionalResult_var.AppendCRLFLine("&" + sdtvar_var.GetPropertyValueString("IsVisibleSDTVariable") + " = true");
				}
				thereAreInvisibles_var.AppendCRLFLine("Case &" + wfParent_var.GetPropertyValueString("GridColumn") + ".AttributeName =!\"SDT:" + sdtvar_var.GetQualifiedName()+"\"");
				thereAreInvisibles_var.AppendCRLFLine(sdtvar_var.GetPropertyValue("Variable") + ".Visible = False");
				if (this.RuntimeMode)
				{
					thereAreInvisibles_var.AppendCRLFLine("&" + sdtvar_var.GetPropertyValueString("IsVisibleSDTVariable") + " = false");
				}
			}
			// The save happens after the load and before any column is hidden, so the stored list
			// is written back with the current program's columns as SELDAZOLoadGridColumns
			// returned them. The trailing false is passed through unchanged.
			additionalResult_var.AppendCRLFLine("SELDAZOSaveGridColumns.Call(&Pgmname,\""+this.InternalName+"\",&"+ wfParent_var.GetPropertyValueString("GridColumns")+", false)");
			// The generated loop checks only the entries whose ShowAttribute is False; entries
			// marked True keep the visible state set above. For example, if the stored list has
			// "&Total" with ShowAttribute False, the matching Case emits "&Total.Visible = False".
			additionalResult_var.AppendCRLFLine("For &" + wfParent_var.GetPropertyValueString("GridColumn") + " in &" + wfParent_var.GetPropertyValueString("GridColumns"));
			additionalResult_var.AppendCRLFLine("If &" + wfParent_var.GetPropertyValueString("GridColumn") + ".ShowAttribute = False");
			additionalResult_var.AppendCRLFLine("Do Case");
			additionalResult_var.AppendCRLFLine(thereAreInvisibles_var.ToString());
			additionalResult_var.AppendCRLFLine("EndCase");
			additionalResult_var.AppendCRLFLine("EndIf");
			additionalResult_var.AppendCRLFLine("EndFor");
			// The result is the whole subroutine body as one string.
			return additionalResult_var.ToString();
		}
	}
	#pragma warning restore 219, 162
}
