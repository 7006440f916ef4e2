/*
 * Generates code text for a designer grid node. Each method appends statements to a shared
 * StringBuilder or lists variables and columns for the generator. On refresh,
 * AppendSpecificGridRefreshCode writes the order-by sync first, then the grid configuration call,
 * then conditional row class setup, then row selection code. Conditional class code asks the child
 * columns to write their own parts, and it runs only after HasConditionalRowOrCellClasses finds at
 * least one class. The class attributes declare the events, controls and variables used in that
 * code, with a per-grid name template for each.
 */
using Artech.Architecture.Common.Helpers;
using Artech.Common.Collections;
using Artech.Common.Framework.Attributes;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Artech.Common.Helpers.TypeConversion;
using Artech.Common.Queries;
using Artech.Common.Services.ImportExport;
using Artech.Common.Structure.IO;
using Artech.Core.UI;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.WebForm;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.Common.Moldes;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.Common.Tables;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.CommonNodes;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.WebForm;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Event;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.SDT;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.WWPBase;
using Jalnora.SELDAZO.WebPanelBuilderGen.WebFormAdapted;
using Jalnora.SELDAZO.WebPanelBuilderGen.WebFormAdapted.GenerationNodes;
using LanviRa.Resources;
using LanviRa.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using MI = System.Runtime.CompilerServices.MethodImplAttribute;
using MIO = System.Runtime.CompilerServices.MethodImplOptions;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each declared name holds an {InternalName} placeholder, so a grid named Orders would get
	// names such as 'Export_Orders' or GridMetadata_Orders, and two grids on one panel do not
	// share names.
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "'ToggleContentView_{InternalName}'", true)]
	[ControlDef("SelectColumns", ControlType_Enum.User, ControlVisibilityType_Enum.Visible, "SELDAZOSelectColumns{InternalName}", false)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Visible, "{InternalName}.OnLineActivate", true)]
	[ControlDef("ExtendedGridUC", ControlType_Enum.User, ControlVisibilityType_Enum.Visible, "ExtendedGridUC_{InternalName}", false)]
	[ControlDef("ExportToCsvControl", ControlType_Enum.User, ControlVisibilityType_Enum.Visible, "ExportToCsv_{InternalName}", false)]
	[ControlDef("ImportFromCsvCtl", ControlType_Enum.User, ControlVisibilityType_Enum.Visible, "ImportFromCsvControl_{InternalName}", false)]
	[ControlDef("OrderByUC", ControlType_Enum.User, ControlVisibilityType_Enum.Visible, "ExtendedGridUC_{InternalName}", false)]
	[ControlDef("ExportControl", ControlType_Enum.User, ControlVisibilityType_Enum.Visible, "Export_{InternalName}", false)]
	[MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Visible, "'E_ApplyGridConfiguration({InternalName})'", true)]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Visible, "'Export_{InternalName}'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Visible, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.Visible, "'ImportFromCsv_{InternalName}'", true)]
	[MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Visible, "'ExportToCsv_{InternalName}'", true)]
	[MethodDef("ColumnOrderChanged", MethodType_Enum.Event, MethodVisibilityType_Enum.Visible, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Visible, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Visible, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Visible, "'E_SelectColumns({InternalName})'", true)]
	[VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.Public, "SelectedColumnOrder_{InternalName}", true)]
	[VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.Public, "GridMetadataActionGroup_{InternalName}", true)]
	[VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.Public, "GridMetadataColumnGroup_{InternalName}", true)]
	[VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.Public, "GridMetadataColumn_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Public, "GridOrders_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Public, "GridOrder_{InternalName}", true)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.User, ControlVisibilityType_Enum.Visible, "ColumnFilterSections_{InternalName}", false)]
	[ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.User, ControlVisibilityType_Enum.Visible, "FreezeColumnTitlesContainer_{InternalName}", false)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Public, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridMetadata", VariableVisibilityType_Enum.Public, "GridMetadata_{InternalName}", true)]
	[VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Public, "FreezeColumnTitles_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Public, "ExcelFileName_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Public, "ExcelErr_{InternalName}", true)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject, IVariablesDefinitionGenerator
	{
		// Appends the per-row class assignments. The row selection column gets the header class
		// first, then each column kind appends its own code for the same rowClass.
		[MI(MIO.NoInlining)]
		private void AppendChildConditionalClassCodeForRowClass(StringBuilder sb, string rowClass)
		{
			// Example: header class Hdr and rowClass &Cls give &ItemSelected.ColumnClass = Hdr +
			// !" " + &Cls. An empty rowClass leaves only Hdr, with no separator.
			if (ShouldIncludeRowSelection())
			{
				List<string> conditions = new List<string>();
				conditions.Add(this.Model.GetSettingsProperties<WebPanelDesignerSettings>().HeaderClass);
				if (!String.IsNullOrEmpty(rowClass))
				{
					conditions.Add(rowClass);
				}

				string newCondition = String.Join(" + !\" \" + ", conditions.ToArray());
				sb.Append("&" + ItemSelected + ".ColumnClass = " + newCondition);
			}

			// Actions and action groups come from the columns node, while attributes, variables
			// and SDT variables come from the GridAttributes, GridVariables and GridSDTVariables
			// collections.
			GridColumnsNode gridCols = GetChildByType<GridColumnsNode>();
			foreach (ActionGroupNode child in gridCols.GetChildrenByType<ActionGroupNode>())
			{
				child.AppendConditionalRowClassCode(sb, rowClass);
			}

			foreach (ActionNode child in gridCols.GetChildrenByType<ActionNode>())
			{
				child.AppendConditionalRowClassCode(sb, rowClass);
			}

			foreach (AttributeNode child in GridAttributes.OfType<AttributeNode>())
			{
				child.AppendConditionalRowClassCode(sb, rowClass);
			}

			foreach (VariableNode child in GridVariables.OfType<VariableNode>())
			{
				child.AppendConditionalRowClassCode(sb, rowClass);
			}

			foreach (SDTVariableNode child in GridSDTVariables.OfType<SDTVariableNode>())
			{
				child.AppendConditionalRowClassCode(sb, rowClass);
			}
		}

		// True when the grid itself has conditional classes, or any direct variable, SDT variable
		// or attribute child of cols has a non-empty set. Actions and action groups are not
		// checked, so their classes alone do not turn on the initialization code.
		[MI(MIO.NoInlining)]
		private bool HasConditionalRowOrCellClasses(GridColumnsNode cols)
		{
			if (HasConditionalRowClasses())
			{
				return true;
			}
			// Only direct children of cols are checked; the loop stops at the first match.
			foreach (BaseDesignerNode child in cols.Children)
			{
				if (child is VariableNode)
				{
					if (((VariableNode)child).ConditionalRowClasses != null && !((VariableNode)child).ConditionalRowClasses.ConditionalClasses.IsEmpty())
					{
						return true;
					}
				}
				else if (child is SDTVariableNode)
				{
					if (((SDTVariableNode)child).ConditionalRowClasses != null && !((SDTVariableNode)child).ConditionalRowClasses.ConditionalClasses.IsEmpty())
					{
						return true;
					}
				}
				else if (child is AttributeNode)
				{
					if (((AttributeNode)child).ConditionalRowClasses != null && !((AttributeNode)child).ConditionalRowClasses.ConditionalClasses.IsEmpty())
					{
						return true;
					}
				}
			}

			return false;
		}

		[MI(MIO.NoInlining)]
		private bool HasConditionalRowClasses()
		{

			// The grid-level check needs both the holder and its ConditionalClasses collection to
			// be non-null, and the collection must be non-empty.
			return this.ConditionalRowClasses != null && this.ConditionalRowClasses.ConditionalClasses != null && !this.ConditionalRowClasses.ConditionalClasses.IsEmpty();
		}

		// Refresh code in a fixed order: sync the order-by control, apply the saved grid
		// configuration, set up conditional classes, then row selection.
		[MI(MIO.NoInlining)]
		internal override void AppendSpecificGridRefreshCode(StringBuilder sb)
		{
			if (ShouldGenerateOrderByUserControl())
			{
				// Copies the current ordering into the order-by user control's variable, so the
				// control shows the order the grid is using.
				sb.Append("&" + SelectedOrderBy + " = &" + this.OrderedBy);
			}

			if (ShouldGenerateGridConfiguration())
			{
				// Calls the subroutine named by the ApplyGridConfiguration method definition, for
				// example 'E_ApplyGridConfiguration(Orders)'.
				sb.Append("Do " + GetApplyGridConfigurationMethodName());
			}

			AppendConditionalRowClassesInitializationCode(sb);
			// Passes the statement &toggleRows = true as text for the row selection helper to
			// place in its output.
			AppendBlueBehaviourRowSelectionCode(sb, "&toggleRows = true");
		}

		// Writes nothing unless HasConditionalRowOrCellClasses finds at least one conditional
		// class.
		[MI(MIO.NoInlining)]
		private void AppendConditionalRowClassesInitializationCode(StringBuilder sb)
		{
			GridColumnsNode gridCols = GetChildByType<GridColumnsNode>();
			if (HasConditionalRowOrCellClasses(gridCols))
			{
				if (ShouldIncludeRowSelection())
				{
					// Gives the row selection column the designer settings' header class, prefixed
					// with StyleClass:.
					sb.Append("&" + ItemSelected + ".ColumnHeaderClass = StyleClass:" + Model.GetSettingsProperties<WebPanelDesignerSettings>().HeaderClass);
				}

				// All five child kinds are taken from the columns node here, unlike
				// AppendChildConditionalClassCodeForRowClass.
				foreach (AttributeNode child in gridCols.GetChildrenByType<AttributeNode>())
				{
					child.AppendConditionalRowClassesInitializationCode(sb);
				}

				foreach (VariableNode child in gridCols.GetChildrenByType<VariableNode>())
				{
					child.AppendConditionalRowClassesInitializationCode(sb);
				}

				foreach (SDTVariableNode child in gridCols.GetChildrenByType<SDTVariableNode>())
				{
					child.AppendConditionalRowClassesInitializationCode(sb);
				}

				foreach (ActionNode child in gridCols.GetChildrenByType<ActionNode>())
				{
					child.AppendConditionalRowClassesInitializationCode(sb);
				}

				foreach (ActionGroupNode group in gridCols.GetChildrenByType<ActionGroupNode>())
				{
					group.AppendConditionalRowClassesInitializationCode(sb);
				}
			}
		}

		// Turns the selection column title into a check-all checkbox. Format argument {0} is the
		// ItemSelected name, which appears quoted inside the onClick call to checkallgrid.
		// Argument {1} is String.Empty, so the class attribute is empty.
		[MI(MIO.NoInlining)]
		internal override void GenerateDeprecatedCheckAllCode(StringBuilder sb)
		{
			sb.Append(String.Format("&{0}.TitleFormat = 1", this.ItemSelected));
			sb.Append(String.Format("&{0}.Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'{0}'\" +  !');\" class=\"{1}\" >'", this.ItemSelected, String.Empty));
		}

		#region IVariablesGenerator Members

		[MI(MIO.NoInlining)]
		public IEnumerable<VariableDefinition> GetVariables()
		{
			// Grid metadata variable definitions come entirely from GridExtensionsHelper for this
			// node and model.
			return GridExtensionsHelper.DefineGridMetadataVariables(this, this.Model);
		}

		// Lazy iterator: the panel-only boolean &EditOrDuplicateModeShowGrid is yielded first,
		// then every variable from the base class. It is not placed in the variables part.
		[MI(MIO.NoInlining)]
		public override IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			//Panel specific variables that are not inserted to variables part.
			yield return new FormVariable("&EditOrDuplicateModeShowGrid", DataTypeInformationExtensions.Boolean);

			foreach (FormVariable var in base.GetVariables(varPart))
			{
				yield return var;
			}
		}

		#endregion

		#region IGrid Members

		// Returns the value stored under the FreezeColumnTitlesControlContainer control definition
		// declared on the class.
		public override string FreezeGridColumnTitles
		{
			[MI(MIO.NoInlining)]
			get { return GetPropertyValueString("FreezeColumnTitlesControlContainer"); }
		}

		// Returns the value stored under the FreezeColumnTitles variable definition.
		public override string FreezeGridColumnTitleVariableName
		{
			[MI(MIO.NoInlining)]
			get { return (string)GetPropertyValueString("FreezeColumnTitles"); }
		}

		// Export needs the hosting object in Tablet visual mode and a grid of type WithBaseTable
		// or WithoutBaseTableForEachInfered. Any other mode or type returns false.
		[MI(MIO.NoInlining)]
		public bool IsExportSupported()
		{
			return HostingObject.VisualMode == WebFormNode.VisualModeEnum.Tablet && (this.GridType == GridType_Enum.WithBaseTable || this.GridType == GridType_Enum.WithoutBaseTableForEachInfered);
		}

		[MI(MIO.NoInlining)]
		public IEnumerable<IObjectGenerator> GetObjectGenerators()
		{
			// Combines the generated objects of every export generator into one sequence; nothing
			// runs until it is enumerated.
			return ExportGenerators.List.SelectMany(ie => ie.GetGeneratedObjects());
		}

		[MI(MIO.NoInlining)]
		public IBaseReportHelper GetReportHelper(ReportTypes exportAction)
		{
			// Looks up the generator for this export action; if none is registered, the result is
			// null instead of a report helper.
			ImportExportGenerator gen = ExportGenerators[exportAction];
			return (gen != null) ? gen.BaseReportHelper : null;
		}

		// Lazily yields the columns a user may pick at runtime, in child order.
		[MI(MIO.NoInlining)]
		public override IEnumerable<ICustomizableColumn> GetRuntimeColumnSelectionColumns()
		{
			foreach (BaseDesignerNode colNode in GridColumns.Children)
			{
				// A proposable column adds its own proposable columns, but only when it is allowed
				// for this grid's device; otherwise it adds nothing.
				if (colNode is IProposableColumn)
				{
					if (((IProposableColumn)colNode).AllowedInDevice(this))
						foreach (ICustomizableColumn col in ((IProposableColumn)colNode).GetProposableColumns())
							yield return col;
				}
				else
				{
					// Every other child is cast straight to ICustomizableColumn, so a child that
					// does not implement it throws InvalidCastException during enumeration.
					yield return (ICustomizableColumn)colNode;
				}
			}
		}


		#endregion
	}
}
