/*
 * GridNode generates the code text for a grid control: loading it, saving its settings, switching
 * its content view and activating a line, and it exposes the grid's columns grouped by kind. The
 * class attributes declare named events, subroutines, variables and controls whose code names are
 * built from codeFormat with the node's InternalName. Generation methods either return a string,
 * with null meaning nothing to emit, or append lines to a StringBuilder supplied by the caller
 * after the base class has written its part. The column collections and GetHideableColumns read
 * the grid's Columns child, and the save-settings code depends on GetHideableColumns to decide
 * what to emit.
 */
using System;
using System.Collections.Generic;
using Jalnora.SELDAZO.Common;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common.ObjectModel;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common.Objects;
using System.Linq;
using Artech.Architecture.Common.Categories;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Services;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.Properties;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Entities;
using Artech.Common.Features;
using Artech.Common.Properties;
using Artech.Genexus.Common.Parts.WebForm;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using System.Collections;
using Artech.Architecture.Common.Layout;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts.SDT.Rules;
using Jalnora.SELDAZO.ObjectDesigner.Forms;
using System.Text;
using Artech.Common.Collections;
using Artech.Common.Helpers.Rendering;
using Artech.Common.Framework.Layouts.Composite;
using Jalnora.SELDAZO.Common.Types;
using Artech.Genexus.Common.Parts.HTMLCode;
using System.Reflection;
using Artech.Common.Reflection;
using Artech.Architecture.Common.Handlers;
using CodeParseHelper = Jalnora.SELDAZO.Common.CodeParseHelper;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each definition maps a logical name used in the code below to a generated name; for a grid
	// whose InternalName is Grid1, ExportEvent's format 'Export_{InternalName}' gives
	// 'Export_Grid1' and GridTotals gives GridTotals_Grid1.
	[CodeParseHelper.MethodDef(name: "OnLineActivateSubroutine", type: CodeParseHelper.MethodType_Enum.Subroutine, visibility: CodeParseHelper.MethodVisibilityType_Enum.Protected, codeFormat: "'U_OnLineActivate({InternalName})'", CanBeOverriden = true)]
	[CodeParseHelper.MethodDef(name: "SelectColumns", type: CodeParseHelper.MethodType_Enum.Event, visibility: CodeParseHelper.MethodVisibilityType_Enum.Protected_Override, codeFormat: "'E_SelectColumns({InternalName})'", CanBeOverriden = true)]
	[CodeParseHelper.MethodDef(name: "ExportEvent", type: CodeParseHelper.MethodType_Enum.Event, visibility: CodeParseHelper.MethodVisibilityType_Enum.Protected_Override, codeFormat: "'Export_{InternalName}'", CanBeOverriden = true)]
	[CodeParseHelper.MethodDef(name: "SwitchToGridView", type: CodeParseHelper.MethodType_Enum.Event, visibility: CodeParseHelper.MethodVisibilityType_Enum.Static_Protected, codeFormat: "'ToggleContentView_{InternalName}'", CanBeOverriden = true)]
	[CodeParseHelper.MethodDef(name: "HideShowColumns", type: CodeParseHelper.MethodType_Enum.Subroutine, visibility: CodeParseHelper.MethodVisibilityType_Enum.Protected_Override, codeFormat: "'E_HideShowColumns({InternalName})'", CanBeOverriden = true)]
	[CodeParseHelper.MethodDef(name: "OnLineActivateEvent", type: CodeParseHelper.MethodType_Enum.Event, visibility: CodeParseHelper.MethodVisibilityType_Enum.Protected_Override, codeFormat: "{InternalName}.OnLineActivate", CanBeOverriden = true)]
	[CodeParseHelper.MethodDef(name: "OrderByUCClick", type: CodeParseHelper.MethodType_Enum.Event, visibility: CodeParseHelper.MethodVisibilityType_Enum.Protected_Override, codeFormat: "OrderByUC_{InternalName}.OrderByChanged", CanBeOverriden = true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef(name: "ErrorMesasge", visibility: VariableVisibilityType_Enum.Protected_Override, codeFormat: "ExcelErr_{InternalName}", CanBeOverriden = true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef(name: "GridOrders", visibility: VariableVisibilityType_Enum.Protected_Override, codeFormat: "GridOrders_{InternalName}", CanBeOverriden = true)]
	[ControlDef(name: "SelectColumns", type: ControlType_Enum.Advanced, visibility: ControlVisibilityType_Enum.Protected_Override, codeFormat: "SELDAZOSelectColumns{InternalName}", CanBeOverriden = false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef(name: "SelectedOrderBy", visibility: VariableVisibilityType_Enum.Protected_Override, codeFormat: "SelectedOrderBy_{InternalName}", CanBeOverriden = true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef(name: "GridOrder", visibility: VariableVisibilityType_Enum.Protected_Override, codeFormat: "GridOrder_{InternalName}", CanBeOverriden = true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef(name: "ExcelFileName", visibility: VariableVisibilityType_Enum.Protected_Override, codeFormat: "ExcelFileName_{InternalName}", CanBeOverriden = true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef(name: "GridTotal", visibility: VariableVisibilityType_Enum.Protected_Override, codeFormat: "GridTotal_{InternalName}", CanBeOverriden = true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef(name: "GridTotals", visibility: VariableVisibilityType_Enum.Protected_Override, codeFormat: "GridTotals_{InternalName}", CanBeOverriden = true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef(name: "ExportControl", type: ControlType_Enum.Advanced, visibility: ControlVisibilityType_Enum.Protected_Override, codeFormat: "Export_{InternalName}", CanBeOverriden = false)]
	[ControlDef(name: "OrderByUC", type: ControlType_Enum.Advanced, visibility: ControlVisibilityType_Enum.Protected_Override, codeFormat: "OrderByUC_{InternalName}", CanBeOverriden = false)]
	[ControlDef(name: "GridTotalsUC", type: ControlType_Enum.Advanced, visibility: ControlVisibilityType_Enum.Protected_Override, codeFormat: "GridTotalsUC_{InternalName}", CanBeOverriden = false)]
	[NodeDefinition(name: "Grid", makePublicInOM: false, imageName: "LanviRa.Resources.Icons, Grid", imageClass: typeof(Icons), InternalNameDescription = "Name", InternalNameVisible = true, CaptionProperties = "InternalName")]
	
	public class GridNode: BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses, IGrid, IGenerateObject 
	{
		
		// The implementer attribute binds this method to the OnLineActivateEvent definition, so
		// its result becomes the body of that event; a null return means the event gets no code
		// because selection or activation generation is turned off.
		[BaseDesignerNodeMethodImplementer("OnLineActivateEvent")]
		public string GenerateOnLineActivateEventCode()
		{
			if (AllowSelection && GenerateOnLineActivateEvent)
			{
				// The event only calls the OnLineActivateSubroutine through Do, so the logic lives
				// in an overridable subroutine rather than inline.
				return string.Format("Do {0}", GetMethodCode("OnLineActivateSubroutine"));
			}
			return null;
		}
		
		// Only SwitchToGridView is handled here; every other method definition falls through to
		// the base class.
		public override string GetMethod(CodeParseHelper.MethodDefAttribute method)
		{
			if (method.Name == "SwitchToGridView")
			{
				// Outside a design-time content view the toggle event is not generated at all.
				if (!IsDesignTimeContentView)
				{
					return null;
				}
				return GenerateSwitchGridViewCode();
			}
			return base.GetMethod(method);
		}
		
		// Returns null when the grid has no GridColumnsNode child; otherwise the shared Grid
		// helper writes the toggle code using the quoted InternalName and the content view options
		// this grid offers.
		public string GenerateSwitchGridViewCode()
		{
			GridColumnsNode columns;
			StringBuilder sb;
			columns = GetChildByType<GridColumnsNode>();
			if (columns == null)
			{
				return null;
			}
			sb = new StringBuilder();
			Jalnora.SELDAZO.Common.Grid.AddSwitchGridViewCode(columns, InternalName.Quoted(), Jalnora.SELDAZO.Common.Grid.GetAvailableContentViewOptions(this), sb);
			return sb.ToString();
		}
		
		// Base settings code is written first, then the column-visibility block and the order-by
		// assignment, so this method's lines always follow the base output.
		protected override void AppendSpecificSaveSettingsCode(StringBuilder sb)
		{
			WebFormNode columns;
			IEnumerable<AttributeNode> hideableAtts;
			IEnumerable<VariableNode> hideableVars;
			IEnumerable<SDTVariableNode> hideableSDTVars;
			base.AppendSpecificSaveSettingsCode(sb);
			if (AllowRuntimeColumnSelection)
			{
				// Variable names such as GridColumns and GridColumn are taken from the web form
				// root node, not from this grid, so one pair of variables is shared by every grid
				// on the form.
				columns = ParentObject.WebFormRoot as WebFormNode;
				GetHideableColumns(out hideableAtts, out hideableVars, out hideableSDTVars);
				// The whole load, loop and save block is skipped when no column can be hidden at
				// run time, so nothing is emitted for an empty case list.
				if (!hideableAtts.IsEmpty() || !hideableVars.IsEmpty() || !hideableSDTVars.IsEmpty())
				{
					// Available columns are loaded before the saved columns are read, and the
					// generated loop then copies each column's current visibility into its
					// ShowAttribute.
					sb.AppendLine("Do " + GetMethodCode("LoadAvailableColumns"));
					// Index {1} is the grid's InternalName and {0} the collection variable, so the
					// stored column list is keyed by program name plus grid name.
					sb.AppendLine(string.Format("SELDAZOLoadGridColumns.Call(&Pgmname, !\"{1}\", &{0})", columns.GetVariableName("GridColumns"), InternalName));
					sb.AppendLine(string.Format("For &{0} In &{1}", columns.GetVariableName("GridColumn"), columns.GetVariableName("GridColumns")));
					sb.AppendLine("\tDo Case");
					foreach (var attribute in hideableAtts)
					{
						sb.AppendLine(string.Format("\tCase &{1}.AttributeName = !\"{0}\"", attribute.Name, columns.GetVariableName("GridColumn")));
						sb.AppendLine(string.Format("\t\t&{1}.ShowAttribute = &{0}", attribute.GetVariableName("IsVisibleVariable"), columns.GetVariableName("GridColumn")));
					}
					foreach (var var in hideableVars)
					{
						// Case keys tell column kinds apart: attributes use the plain name,
						// variables a leading ampersand and SDT variables an SDT: prefix, so a
						// variable named Total is matched as !"&Total".
						sb.AppendLine(string.Format("\tCase &{1}.AttributeName = !\"&{0}\"", var.Name, columns.GetVariableName("GridColumn")));
						sb.AppendLine(string.Format("\t\t&{1}.ShowAttribute = &{0}", var.GetVariableName("IsVisibleVariable"), columns.GetVariableName("GridColumn")));
					}
					foreach (var var in hideableSDTVars)
					{
						sb.AppendLine(string.Format("\tCase &{1}.AttributeName = !\"SDT:{0}\"", var.Name, columns.GetVariableName("GridColumn")));
						// SDT columns read their flag from IsVisibleSDTVariable instead of
						// IsVisibleVariable.
						sb.AppendLine(string.Format("\t\t&{1}.ShowAttribute = &{0}", var.GetVariableName("IsVisibleSDTVariable"), columns.GetVariableName("GridColumn")));
					}
					sb.AppendLine("\t\tEndCase");
					sb.AppendLine("EndFor");
					// The list is saved with True before HideShowColumns runs, so the grid is
					// redrawn from the settings just stored.
					sb.AppendLine(string.Format("SELDAZOSaveGridColumns.Call(&Pgmname, !\"{1}\",&{0}, True)", columns.GetVariableName("GridColumns"), InternalName));
					sb.AppendLine(string.Format("Do {0}", GetMethodCode("HideShowColumns")));
				}
			}
			// The selected order is copied from the saved settings only when both the order-by
			// control and its UI are generated.
			if (ShouldGenerateOrderByUserControl() && ShouldGenerateOrderByUI())
			{
				sb.AppendLine(string.Concat("&", GetVariableName("SelectedOrderBy"), " = &", GetVariableName("GridSettingsOrderedBy")));
			}
		}
		
		// The three results are lazy Where queries, so each enumeration, including the IsEmpty
		// checks and the loops in AppendSpecificSaveSettingsCode, reads the column children again;
		// a column qualifies only if it permits run-time visibility changes and is visible, and
		// grid options variables are excluded.
		public void GetHideableColumns(out IEnumerable<AttributeNode> hideableAtts, out IEnumerable<VariableNode> hideableVars, out IEnumerable<SDTVariableNode> hideableSDTVars)
		{
			hideableSDTVars = GetChildByType<GridColumnsNode>().GetChildrenByType<SDTVariableNode>().Where(var => var.PermitsVisibilityConfigurationAtRunTime() && var.IsVisible);
			hideableAtts = GetChildByType<GridColumnsNode>().GetChildrenByType<AttributeNode>().Where(att => att.PermitsVisibilityConfigurationAtRunTime() && att.IsVisible);
			hideableVars = GetChildByType<GridColumnsNode>().GetChildrenByType<VariableNode>().Where(var => var.PermitsVisibilityConfigurationAtRunTime() && !var.IsGridOptionsVariable() && var.IsVisible);
		}
		
		// Every combo under Columns gets its Load-event initialization appended, with an empty
		// string as the first argument.
		internal override void LoadComboActions(StringBuilder sb)
		{
			foreach (IInitialize combo in SelectElements("Columns/Combo"))
			{
				sb.Append(combo.Initialize(string.Empty, Event_Type.Load));
			}
		}
		
		// Iterator yielding only SDT columns that pass IsVariableOrPublicSDT and are collections;
		// nothing is evaluated until the caller enumerates it.
		internal override IEnumerable<IGridVariableNode> GetMultirowSDTVariables()
		{
			foreach (SDTVariableNode variable in SelectElements("Columns/SDTVariable"))
			{
				if (variable.IsVariableOrPublicSDT())
				{
					if (variable.IsCollection)
					{
						yield return variable;
					}
				}
			}
		}
		
		// A new collection is built on each get, so adding to or removing from the result does not
		// change the grid's columns.
		internal override BaseCollection<IGridVariableNode> GridVariables 
		{
			get 
			{
				BaseCollection<IGridVariableNode> all = new BaseCollection<IGridVariableNode>();
				foreach (VariableNode variable in SelectElements("Columns/Variable"))
				{
					all.Add(variable);
				}
				return all;
			}
		}
		
		// Same pattern as GridVariables, but for SDT variable columns.
		internal override BaseCollection<IGridSDTVariableNode> GridSDTVariables 
		{
			get 
			{
				BaseCollection<IGridSDTVariableNode> all = new BaseCollection<IGridSDTVariableNode>();
				foreach (SDTVariableNode variable in SelectElements("Columns/SDTVariable"))
				{
					all.Add(variable);
				}
				return all;
			}
		}
		
		// Same pattern for attribute columns.
		internal override BaseCollection<IGridAttributeNode> GridAttributes 
		{
			get 
			{
				BaseCollection<IGridAttributeNode> all = new BaseCollection<IGridAttributeNode>();
				foreach (AttributeNode attribute in SelectElements("Columns/Attribute"))
				{
					all.Add(attribute);
				}
				return all;
			}
		}
		
		// The selection path joins two paths with a bar, so both action and combo columns are
		// returned together.
		internal override BaseCollection<IInitialize> InGridActions 
		{
			get 
			{
				BaseCollection<IInitialize> all = new BaseCollection<IInitialize>();
				foreach (IInitialize node in SelectElements("Columns/Action | Columns/Combo"))
				{
					all.Add(node);
				}
				return all;
			}
		}
		
		// Always true: this grid handles order selection itself.
		internal override bool HandlesOrderSelectionInGrid()
		{
			return true;
		}
		
		// Nothing is written unless the columns have conditional row or cell classes.
		internal override void AppendSpecificLoadCode(StringBuilder sb)
		{
			GridColumnsNode columns;
			columns = GetChildByType<GridColumnsNode>();
			if (HasConditionalRowOrCellClasses(columns))
			{
				// Each row condition becomes a Case whose child code receives that condition's
				// theme class; Otherwise passes null, so rows that match no condition still get
				// the child code.
				if (HasConditionalRowClasses())
				{
					sb.AppendLine("Do Case");
					foreach (ConditionalThemeClass conditionalClass in ConditionalRowClasses.ConditionalClasses)
					{
						sb.AppendLine("Case " + conditionalClass.Condition);
						AppendChildConditionalClassCodeForRowClass(sb, conditionalClass.ThemeClass);
					}
					sb.AppendLine("Otherwise");
					AppendChildConditionalClassCodeForRowClass(sb, null);
					sb.AppendLine("EndCase");
				}
				else
				{
					// Without row conditions the child code is written once with a null row class,
					// which keeps any cell-level conditional classes generated.
					AppendChildConditionalClassCodeForRowClass(sb, null);
				}
			}
		}
	}
}
