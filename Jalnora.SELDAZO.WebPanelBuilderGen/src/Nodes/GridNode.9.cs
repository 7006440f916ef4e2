/*
 * Builds generated source text for a grid placed on a web form, appending event and subroutine
 * lines to a shared StringBuilder. The class attributes declare the grid's events, variables and
 * controls by name patterns that carry an {InternalName} placeholder, so every grid gets its own
 * names. Save-settings code loads the stored grid configuration, copies each hideable column's
 * visibility variable into it, optionally records the freeze-titles choice, then saves it back.
 * Load code emits row-class selection for conditional styling, and the collection properties
 * gather column children by path into new collections on each read.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common;
using Jalnora.Common.Collections;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Helpers.Types;
using Jalnora.Common.Messages;
using Jalnora.Common.Properties;
using Jalnora.Common.Utils;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Objects.Entities;
using Jalnora.Genexus.Common.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Objects;
using Jalnora.SELDAZO.Common.Properties;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Provider;
using LanviRa.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.Attributes;
using Jalnora.SELDAZO.WebPanelBuilderGen.LanguageResources;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	#region API

	// Each pattern's last argument embeds {InternalName}, so two grids on one form yield distinct
	// names such as GridOrder_GridA and GridOrder_GridB.
	[NodeDefinition("Grid",
		false,
		"Grid",
		InternalNameVisible = true,
		InternalNameDescription = "Name",
		CaptionProperties = "InternalName:GridSDT:LevelGridSDT",
		ManagesChildrenSet = true)]
	#region Events definition
	[MethodDef("ColumnOrderChanged", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "ExtendedGridUC_{InternalName}.ColumnOrderChanged")]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'Export_{InternalName}'")]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "ExtendedGridUC_{InternalName}.OrderByChanged")]
	[MethodDef("ApplyGridConfiguration", MethodType_Enum.Function, MethodVisibilityType_Enum.Public, "'E_ApplyGridConfiguration({InternalName})'")]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Function, MethodVisibilityType_Enum.Protected, "'U_OnLineActivate({InternalName})'")]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "{InternalName}.OnLineActivate")]
	[MethodDef("HideShowColumns", MethodType_Enum.Function, MethodVisibilityType_Enum.Public, "'E_HideShowColumns({InternalName})'")]
	[MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Function, MethodVisibilityType_Enum.Public, "'E_ApplyFreezeColumnTitles({InternalName})'")]
	#endregion
	#region Variables definition
	[VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.Private, "GridMetadataColumnGroup_{InternalName}")]
	[VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.Private, "SelectedColumnOrder_{InternalName}")]
	[VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.Private, "GridMetadataActionGroup_{InternalName}")]
	[VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Private, "FreezeColumnTitles_{InternalName}")]
	[VariableDef("GridMetadata", VariableVisibilityType_Enum.Private, "GridMetadata_{InternalName}")]
	[VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.Private, "GridMetadataColumn_{InternalName}")]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Private, "SelectedOrderBy_{InternalName}")]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Private, "ExcelFileName_{InternalName}")]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Private, "GridOrder_{InternalName}")]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Private, "GridOrders_{InternalName}")]
	#endregion
	#region Control definitions
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Private, "ExcelErr_{InternalName}")]
	[ControlDef("ExportControl", ControlType_Enum.Button, ControlVisibilityType_Enum.Private, "Export_{InternalName}", false)]
	[ControlDef("OrderByUC", ControlType_Enum.Button, ControlVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}", false)]
	[ControlDef("ExportToCsvControl", ControlType_Enum.Button, ControlVisibilityType_Enum.Private, "ExportToCsv_{InternalName}", false)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.Button, ControlVisibilityType_Enum.Private, "ColumnFilterSections_{InternalName}", false)]
	[ControlDef("ImportFromCsvCtl", ControlType_Enum.Button, ControlVisibilityType_Enum.Private, "ImportFromCsvControl_{InternalName}", false)]
	[MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ImportFromCsv_{InternalName}'")]
	[MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ExportToCsv_{InternalName}'")]
	[ControlDef("SelectColumns", ControlType_Enum.Button, ControlVisibilityType_Enum.Private, "SELDAZOSelectColumns{InternalName}", false)]
	[ControlDef("ExtendedGridUC", ControlType_Enum.Button, ControlVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}", false)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'E_SelectColumns({InternalName})'")]
	[ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.Button, ControlVisibilityType_Enum.Private, "FreezeColumnTitlesContainer_{InternalName}", false)]
	#endregion
	#endregion
	public class GridNode : BaseGridNode, IGrid, IStandardActionsSecurity, IFilterContext, ICollectionView, Jalnora.SELDAZO.Common.Interop.IGenerateObject, IVariablesDefinitionGenerator, IVariablesGenerator
	{
		#region private methods
		// Emits the save-settings body in a fixed order: base output, optional column list load,
		// configuration load, per-column visibility, freeze titles, configuration save, then the
		// order-by copy.
		protected override void AppendSpecificSaveSettingsCode(StringBuilder sb)
		{
			// {0} is the column's stored name and {1} the form's grid-column variable; for column
			// CustomerName and variable GridColumn this yields a tab, then Case
			// &GridColumn.AttributeName = !"CustomerName".
			const string CASE_INSTR = "\tCase &{1}.AttributeName = !\"{0}\"";
			const string SHOW_VARIABLE_INSTR = "\t\t&{1}.ShowAttribute = &{0}";
			// Base code is appended first so the grid-specific lines follow it in the same body.
			base.AppendSpecificSaveSettingsCode(sb);
			if (ShouldGenerateGridConfiguration())
			{
				// The configuration and grid-column variables belong to the owning web form, so
				// their names are looked up there rather than on the grid.
				WebFormNode webForm = DataAccess.appGenerator.GetWebFormOwner() as WebFormNode;
				if (ShouldGenerateAllowRuntimeColumnSelection())
				{
					// The available-columns subroutine call is emitted before the configuration
					// load, so it runs first in the generated code.
					sb.AppendLine("Do " + GetMethodName("LoadAvailableColumns"));
				}
				// The configuration is loaded for the current program and this grid's internal
				// name, which keeps settings of different grids apart.
				sb.AppendLine(string.Format("SELDAZOLoadGridConfiguration.Call(&Pgmname, !\"{1}\", &{0})", webForm.GetVariableName("GridConfiguration"), InternalName));
				IEnumerable<AttributeNode> hideableAtts;
				IEnumerable<VariableNode> hideableVars;
				IEnumerable<SDTVariableNode> hideableSDTVars;
				// The && short-circuits, so the hideable sets are only computed, and only used,
				// when runtime column selection is allowed.
				if (GetAllowRuntimeColumnSelectionValue() && ShouldGenerateRuntimeColumnSelection(out hideableAtts, out hideableVars, out hideableSDTVars))
				{
					// The generated loop walks every stored column and sets ShowAttribute on the
					// one whose AttributeName matches a Case below.
					sb.AppendLine(string.Format("For &{0} In &{1}", webForm.GetVariableName("GridColumn"), webForm.GetVariableName("GridConfiguration") + ".GridColumns"));
					sb.AppendLine("\tDo Case");
					foreach (var att in hideableAtts)
					{
						sb.AppendLine(string.Format(CASE_INSTR, att.InternalName, webForm.GetVariableName("GridColumn")));
						sb.AppendLine(string.Format(SHOW_VARIABLE_INSTR, att.GetVariableName("IsVisibleVariable"), webForm.GetVariableName("GridColumn")));
					}
					foreach (var att in hideableVars)
					{
						// Variable columns are matched with an & before the name, so a variable
						// Total compares against "&Total".
						sb.AppendLine(string.Format("\tCase &{1}.AttributeName = !\"&{0}\"", att.InternalName, webForm.GetVariableName("GridColumn")));
						sb.AppendLine(string.Format(SHOW_VARIABLE_INSTR, att.GetVariableName("IsVisibleVariable"), webForm.GetVariableName("GridColumn")));
					}
					foreach (var att in hideableSDTVars)
					{
						// SDT columns are stored with an "SDT:" prefix, so member Amount is
						// matched as "SDT:Amount".
						sb.AppendLine(string.Format(CASE_INSTR, $"SDT:{att.InternalName}", webForm.GetVariableName("GridColumn")));
						sb.AppendLine(string.Format(SHOW_VARIABLE_INSTR, att.GetVariableName("IsVisibleSDTVariable"), webForm.GetVariableName("GridColumn")));
					}
					sb.AppendLine("\t\tEndCase");
					sb.AppendLine("EndFor");
				}
				// Freeze titles are written only when that option is chosen at runtime.
				if (GetFreezeColumnTitlesValue() == FreezeColumnTitlesEnum.Runtime)
				{
					sb.AppendLine("&" + webForm.GetVariableName("GridConfiguration") + ".FreezeColumnTitles = &" + GetVariableName("FreezeColumnTitles"));
				}
				sb.AppendLine(string.Format("SELDAZOSaveGridConfiguration.Call(&Pgmname, !\"{1}\",&{0}, True)", webForm.GetVariableName("GridConfiguration"), InternalName));
			}
			// Order-by state is copied only when both the order-by control and its UI are
			// generated.
			if (ShouldGenerateOrderByUserControl() && ShouldGenerateOrderByUI())
			{
				sb.AppendLine("&" + GetVariableName("SelectedOrderBy") + " = &" + GetVariableName("GridSettingsOrderedBy"));
			}
		}

		// Emits row-class code only when the grid has conditional row or cell classes; otherwise
		// nothing is appended.
		internal override void AppendSpecificLoadCode(StringBuilder sb)
		{
			GridColumnsNode gridColumns = GetChildByType<GridColumnsNode>();
			if (HasConditionalRowOrCellClasses(gridColumns))
			{
				if (gridColumns.HasConditionalRowClasses())
				{
					// One Case is emitted per conditional row class, in the order the classes are
					// stored.
					sb.AppendLine("Do Case");
					foreach (var conditionalClass in gridColumns.ConditionalRowClasses.ConditionalClasses)
					{
						sb.AppendLine("Case " + conditionalClass.IfExpressionSource);
						AppendChildConditionalClassCodeForRowClass(sb, conditionalClass.RowClass);
					}

					// The Otherwise branch passes a null row class, so the cell-class code is
					// still emitted when no condition holds.
					sb.AppendLine("Otherwise");
					AppendChildConditionalClassCodeForRowClass(sb, null);

					sb.AppendLine("EndCase");
				}
				else
				{
					// With conditional cell classes but no conditional row classes, the cell-class
					// code is emitted once, with no Case wrapper and a null row class.
					AppendChildConditionalClassCodeForRowClass(sb, null);
				}
			}
		}

		#endregion
		#region private methods

		// Returns true when at least one attribute, variable or SDT column can be hidden and is
		// shown in the table; the out sequences list those columns for the Case branches.
		public bool ShouldGenerateRuntimeColumnSelection(out IEnumerable<AttributeNode> hideableAtts, out IEnumerable<VariableNode> hideableVars, out IEnumerable<SDTVariableNode> hideableSDTVars)
		{
			// The Where filters are lazy, so the sequences are evaluated by the IsEmpty checks
			// below and again when a caller enumerates them.
			hideableAtts = GetChildByType<GridColumnsNode>().GetChildrenByType<AttributeNode>()
							.Where(att => CanBeHidden(att) && ShowInTable(att));
			// Image variables are left out of the hideable set even when they could otherwise be
			// hidden.
			hideableVars = GetChildByType<GridColumnsNode>().GetChildrenByType<VariableNode>()
							.Where(var => CanBeHidden(var) && !var.IsGxImage() && ShowInTable(var));

			hideableSDTVars = GetChildByType<GridColumnsNode>().GetChildrenByType<SDTVariableNode>()
							.Where(var => CanBeHidden(var) && ShowInTable(var));

			return !(hideableAtts.IsEmpty() && hideableVars.IsEmpty() && hideableSDTVars.IsEmpty());

		}

		// Appends the Load-event initialization of each action group under Columns that implements
		// IInitialize, passing an empty string and a null third argument.
		internal override void LoadComboActions(StringBuilder sb)
		{
			foreach (var action in SelectElements<ActionGroupNode>("Columns/ActionGroup").OfType<IInitialize>())
			{
				sb.Append(action.Initialize(string.Empty, Event_Type.Load, null));
			}
		}

		// Variables are taken from GridVariables, which holds the Columns/Variable nodes; those
		// that go into the multirow selection (selected keys, or shown in the selected grid) are
		// returned here.
		internal override IEnumerable<IGridVariableNode> GetMultirowSDTVariables()
		{
			// This is a lazy iterator, so the filter runs only when the result is enumerated, and
			// each run reads GridVariables again.
			foreach (var variable in this.GridVariables)
			{
				if (variable.IsSelectedKey() || variable.ShouldShowInSelectedGrid())
					yield return variable;
			}
		}

		// A new collection is built on every read, so adding to or removing from the returned
		// collection does not change the grid's children.
		public override BaseCollection<IGridVariableNode> GridVariables
		{
			get
			{
				BaseCollection<IGridVariableNode> coll = new BaseCollection<IGridVariableNode>();
				foreach (VariableNode att in SelectElements<VariableNode>("Columns/Variable").OfType<VariableNode>())
				{
					coll.Add(att);
				}
				return coll;
			}
		}

		public override BaseCollection<IGridSDTVariableNode> GridSDTVariables
		{
			get
			{
				// Like GridVariables, this property builds a new collection from the
				// Columns/SDTVariable nodes on every access.
				BaseCollection<IGridSDTVariableNode> coll = new BaseCollection<IGridSDTVariableNode>();
				foreach (SDTVariableNode att in SelectElements<SDTVariableNode>("Columns/SDTVariable"))
				{
					coll.Add(att);
				}
				return coll;
			}
		}

		public override BaseCollection<IGridAttributeNode> GridAttributes
		{
			get
			{
				// Holds the Columns/Attribute nodes; a fresh collection is built on every read.
				BaseCollection<IGridAttributeNode> coll = new BaseCollection<IGridAttributeNode>();
				foreach (AttributeNode att in SelectElements<AttributeNode>("Columns/Attribute"))
				{
					coll.Add(att);
				}
				return coll;
			}
		}

		// The set of initializable in-grid actions depends on the owning form's generator.
		internal override BaseCollection<IInitialize> InGridActions
		{
			get
			{
				BaseCollection<IInitialize> actions = new BaseCollection<IInitialize>();
				if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.WebComponent)
				{
					// For a web component, whole action groups are included along with the direct
					// Columns actions.
					actions.AddRange(this.SelectElements<IInitialize>("Columns/Action | Columns/ActionGroup"));
				}
				else
				{
					// For other generators, the Action nodes inside each group are taken instead
					// of the groups, so the groups themselves are not initialized here.
					actions.AddRange(this.SelectElements<IInitialize>("Columns/Action | Columns/ActionGroup/Action"));
				}
				return actions;
			}
		}
		#endregion
		#region Overrides

		// Returning true means this grid handles order selection inside the grid itself.
		internal override bool HandlesOrderSelectionInGrid()
		{
			return true;
		}
		#endregion

	}
}
