/*
 * Builds the generated-code pieces for one grid in a web panel design. Attributes on the class
 * declare the events, routines, variables and controls tied to the grid, and the members below
 * turn the grid's settings into variables, runtime column lists and refresh-time code. Refresh
 * code is written into a shared StringBuilder in a fixed order: order-by sync, grid configuration,
 * conditional row and cell classes, then row-selection check-all. The export region decides
 * whether export applies and collects objects and report helpers from the registered export
 * generators.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using System.Collections.Generic;
	using System.Linq;
	using System.Text;


	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using System.Collections;


	using Jalnora.Architecture.UI.Framework;
	using Jalnora.Architecture.UI.Framework.Services;

	using Jalnora.SELDAZO.WebPanelBuilderGen;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
	using Jalnora.SELDAZO.ObjectDesigner;
	using Jalnora.SELDAZO.Common;
	using Jalnora.SELDAZO.Common.CodeParseHelper;
	using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
	using Jalnora.SELDAZO.Common.Helpers;
	using Jalnora.SELDAZO.Common.Interop;
	using Jalnora.Common.Collections;
	using LanviRa.Utils;

	using System.Windows.Forms;
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Jalnora.SELDAZO.Common.Report;
	using Jalnora.Genexus.Common.Objects;

	// Each name template below contains {InternalName}, so its generated name differs between
	// grids only through that part; OrderByUC and ExtendedGridUC use the same template.
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet=true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.UserRoutine, MethodVisibilityType_Enum.Private, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Local, "{InternalName}.OnLineActivate", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Local, "ExcelErr_{InternalName}")]
	[VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Local, "FreezeColumnTitles_{InternalName}")]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Local, "SelectedOrderBy_{InternalName}")]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Local, "GridOrder_{InternalName}")]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Local, "GridOrders_{InternalName}")]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Local, "ExcelFileName_{InternalName}")]
    [VariableDef("GridMetadata", VariableVisibilityType_Enum.Local, "GridMetadata_{InternalName}")]
    [VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.Local, "GridMetadataColumn_{InternalName}")]
    [VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.Local, "GridMetadataActionGroup_{InternalName}")]
    [VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.Local, "GridMetadataColumnGroup_{InternalName}")]
    [VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.Local, "SelectedColumnOrder_{InternalName}")]
    [ControlDef("ColumnFilterSections", ControlType_Enum.RuntimeControl, ControlVisibilityType_Enum.Local, "ColumnFilterSections_{InternalName}")]
	[ControlDef("ExportControl", ControlType_Enum.RuntimeControl, ControlVisibilityType_Enum.Local, "Export_{InternalName}")]
	[ControlDef("ExtendedGridUC", ControlType_Enum.RuntimeControl, ControlVisibilityType_Enum.Local, "ExtendedGridUC_{InternalName}")]
	[ControlDef("OrderByUC", ControlType_Enum.RuntimeControl, ControlVisibilityType_Enum.Local, "ExtendedGridUC_{InternalName}")]
	[ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.RuntimeControl, ControlVisibilityType_Enum.Local, "FreezeColumnTitlesContainer_{InternalName}")]
	[MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Local, "'ExportToCsv_{InternalName}'", true)]
	[ControlDef("ExportToCsvControl", ControlType_Enum.RuntimeControl, ControlVisibilityType_Enum.Local, "ExportToCsv_{InternalName}")]
	[MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.Local, "'ImportFromCsv_{InternalName}'", true)]
	[ControlDef("ImportFromCsvCtl", ControlType_Enum.RuntimeControl, ControlVisibilityType_Enum.Local, "ImportFromCsvControl_{InternalName}")]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Local, "'E_SelectColumns({InternalName})'", true)]
    [ControlDef("SelectColumns", ControlType_Enum.RuntimeControl, ControlVisibilityType_Enum.Local, "SELDAZOSelectColumns{InternalName}")]
    [MethodDef("HideShowColumns", MethodType_Enum.UserRoutine, MethodVisibilityType_Enum.Local, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("ApplyGridConfiguration", MethodType_Enum.UserRoutine, MethodVisibilityType_Enum.Local, "'E_ApplyGridConfiguration({InternalName})'", true)]
	[MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.UserRoutine, MethodVisibilityType_Enum.Local, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
	[MethodDef("ColumnOrderChanged", MethodType_Enum.Event, MethodVisibilityType_Enum.Local, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Local, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
    [MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ToggleContentView_{InternalName}'", true)]
    [MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Local, "'Export_{InternalName}'", true)]
    public partial class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject, IVariablesDefinitionGenerator
    {
        #region Code Parse

        // Variable definitions come from DefineGridMetadataVariables, called with this node's
        // Model; the overload below returns form variables instead.
        public IEnumerable<VariableDefinition> GetVariables()
        {
            return this.DefineGridMetadataVariables(this.Model);
        }

        // This is an iterator, so nothing runs until it is enumerated. It yields three export
        // variables only when IsExportSupported holds and ExportGenerators.List has at least one
        // entry; otherwise the sequence is empty.
        public override IEnumerable<FormVariable> GetVariables(Jalnora.Genexus.Common.Parts.VariablesPart varPart)
		{
			if (IsExportSupported() && ExportGenerators.List.Any())
			{
                // The URI name is built with VariableFormat.FromName, while the file name and
                // title use VariableFormat.Simple. All three names are the generated-item prefix,
                // a fixed stem and InternalName.
                string uri = VariableFormat.FromName(VariableFormat.SELDAZOGeneratedItem + "GridExportUri_" + InternalName)
                                           .AddType(ExternalObjectPropertyType.K2BGETGRIDITEMEXTERNALOBJECTPROPERTY)
                                           .Build();
                string fileName = VariableFormat.Simple.FromName(VariableFormat.SELDAZOGeneratedItem + "GridExportFilename_" + InternalName)
                                                       .AddType(ExternalObjectPropertyType.K2BGETGRIDITEMEXTERNALOBJECTPROPERTY)
                                                       .Build();
                string title = VariableFormat.Simple.FromName(VariableFormat.SELDAZOGeneratedItem + "GridExportTitle_" + InternalName)
                                                       .AddType(ExternalObjectPropertyType.K2BGETGRIDITEMEXTERNALOBJECTPROPERTY)
                                                       .Build();
                yield return new FormVariable(uri);
                yield return new FormVariable(fileName);
                yield return new FormVariable(title);
			}
			yield break;
		}

		// Only columns with ColumnEditable set are offered. Attributes come first, then SDT
		// variables, and plain GridVariables are not part of this list.
		public override IEnumerable<ICustomizableColumn> GetRuntimeColumnSelectionColumns()
		{
			foreach (IGridAttributeNode column in this.GridAttributes.Where(x => x.ColumnEditable))
			{
				yield return column;
			}
			foreach (SDTVariableNode column in this.GridSDTVariables.Where(x => x.ColumnEditable))
			{
				yield return column;
			}
			yield break;
		}

		// Maps the base grid's freeze-title container onto this grid's generated control name.
		public override string FreezeGridColumnTitles
		{
			get { return this.FreezeColumnTitlesControlContainer; }
		}

		// Maps the base grid's freeze-title variable onto this grid's generated variable name.
		public override string FreezeGridColumnTitleVariableName
		{
			get { return this.FreezeColumnTitles; }
		}

		// Every step is guarded by its own setting, so a grid with none of these features adds
		// only what AppendConditionalRowClassesInitializationCode writes, which can be nothing.
		internal override void AppendSpecificGridRefreshCode(StringBuilder sb)
		{
			if (this.ShouldGenerateOrderByUserControl())
				sb.AppendNewCodeLine("&" + this.SelectedOrderBy + " = &" + this.OrderedBy);
			if (this.ShouldGenerateGridConfiguration())
			{
				sb.AppendNewCodeLine(this.ApplyGridConfiguration.Call());
			}
			this.AppendConditionalRowClassesInitializationCode(sb);
			if (this.ShouldIncludeRowSelection())
			{
				// The check-all method passed on is read from the web panel designer settings of
				// this grid's form part.
				this.AppendGenerateSelectionrowCheckAll(sb, ((WebPanelDesignerSettings)this.FormPart.GetSettingsProperties<WebPanelDesignerSettings>()).CheckAllMethod);
			}
		}

		// Class initialization is written only when the grid has conditional row classes or a
		// column with conditional classes. Then each column child writes its own code, grouped by
		// kind: attributes, variables, SDT variables, actions and action groups.
		private void AppendConditionalRowClassesInitializationCode(StringBuilder sb)
		{
            GridColumnsNode columns;
			columns = this.GetChildByType<GridColumnsNode>();
			if( this.HasConditionalRowOrCellClasses( columns))
			{
                if (this.ShouldIncludeRowSelection())
                    sb.AppendNewCodeLine("&" + this.ItemSelected + ".ColumnHeaderClass = StyleClass:" + ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().DefaultGridColumnsClass);
				//Append Class initialization code
				foreach (AttributeNode att in columns.GetChildrenByType<AttributeNode>())
					att.AppendConditionalClassCode(sb);
				foreach (VariableNode var in columns.GetChildrenByType<VariableNode>())
					var.AppendConditionalClassCode(sb);
                foreach (SDTVariableNode sdt in columns.GetChildrenByType<SDTVariableNode>())
                    sdt.AppendConditionalClassCode(sb);
				foreach (ActionNode act in columns.GetChildrenByType<ActionNode>())
					act.AppendConditionalClassCode(sb);
                foreach (ActionGroupNode actGrp in columns.GetChildrenByType<ActionGroupNode>())
                    actGrp.AppendConditionalClassCode(sb);
			}
		}
        // Builds per-row class code for a given rowClass. The selection item's ColumnClass joins
        // DefaultGridColumnsClass and a non-empty rowClass, each with ".Value" added, using " +
        // !\" \" + ". For example, default "GridCol" and row class "Odd" give "GridCol.Value + !\"
        // \" + Odd.Value".
        private void AppendChildConditionalClassCodeForRowClass(StringBuilder sb, string rowClass)
        {
            if( this.ShouldIncludeRowSelection())
            {
                List<string> classes = new List<string> () { };
                string classesForItem;
                classes.Add( ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().DefaultGridColumnsClass);
                if (!string.IsNullOrEmpty(rowClass))
                    classes.Add(rowClass);
                classesForItem = string.Join(" + !\" \" + ", classes.Select(itemClass => itemClass + ".Value").ToArray());
                sb.AppendNewCodeLine("&" + this.ItemSelected + ".ColumnClass = " + classesForItem);
            }
            // Actions and action groups come from the GridColumnsNode children, but attributes,
            // variables and SDT variables come from the GridAttributes, GridVariables and
            // GridSDTVariables lists.
            foreach (ActionGroupNode actGrp in this.GetChildByType<GridColumnsNode>().GetChildrenByType<ActionGroupNode>())
                actGrp.AppendConditionalClassCode(sb, rowClass);
            foreach (ActionNode act in this.GetChildByType<GridColumnsNode>().GetChildrenByType<ActionNode>())
                act.AppendConditionalClassCode(sb, rowClass);
            foreach (AttributeNode att in this.GridAttributes)
                att.AppendConditionalClassCode(sb, rowClass);
            foreach (VariableNode var in this.GridVariables)
                var.AppendConditionalClassCode(sb, rowClass);
            foreach (SDTVariableNode sdtVar in this.GridSDTVariables)
                sdtVar.AppendConditionalClassCode(sb, rowClass);
        }
        // TitleFormat 1 is set before Title, and Title holds a raw HTML checkbox. Its onClick
        // passes the selection item's name to checkallgrid, and its class attribute is empty
        // because string.Empty fills {1}.
        internal override void GenerateDeprecatedCheckAllCode(StringBuilder sb)
        {
            sb.AppendNewCodeLine(string.Format("&{0}.TitleFormat = 1", this.ItemSelected));
            sb.AppendNewCodeLine(string.Format("&{0}.Title = !'<input name=\"allbox\" type=\"checkbox\" onClick=\"checkallgrid(event,' + !\"'{0}'\" +  !');\" class=\"{1}\" >'", this.ItemSelected, string.Empty));
        }
        // Returns at the first hit, and grid-level row classes are checked before any column. For
        // columns, only attribute nodes, non-event variable nodes and SDT variable nodes are
        // tested; a node counts when its ConditionalClasses object exists and its inner list is
        // not empty.
        private bool HasConditionalRowOrCellClasses( GridColumnsNode cols)
        {
            if (this.HasConditionalRowClasses())
                return true;
            foreach (BaseDesignerNode node in cols)
            {
                if (node is AttributeNode && ( (AttributeNode)node).ConditionalClasses != null && !((AttributeNode)node).ConditionalClasses.ConditionalClasses.IsEmpty())
                    return true;
                else if (node is VariableNode && !((VariableNode)node).IsEventVariable &&  ((VariableNode)node).ConditionalClasses != null && !((VariableNode)node).ConditionalClasses.ConditionalClasses.IsEmpty())
                    return true;
                else if (node is SDTVariableNode && ((SDTVariableNode)node).ConditionalClasses != null && !((SDTVariableNode)node).ConditionalClasses.ConditionalClasses.IsEmpty())
                    return true;
            }
            return false;
        }
        private bool HasConditionalRowClasses()
        {
            // Both the settings object and its inner ConditionalClasses list may be null; either
            // null counts as having no row classes.
            return this.ConditionalRowClasses != null && this.ConditionalRowClasses.ConditionalClasses != null && !this.ConditionalRowClasses.ConditionalClasses.IsEmpty();
        }
		#endregion

		#region Export

		/// <summary>
		/// Returns whether the grid supports exporting its data.
		/// </summary>
		public bool IsExportSupported()
		{
			// Export needs both conditions: the owning web form uses the OnlyServer generator, and
			// the grid is WithBaseTable or WithoutBaseTableForEachInfered. Grids of other types
			// never report export support.
			return (((FormDesignerPart)this.FormDesignerPart).Model as WebFormNode).GetWebFormGenerator() == WebFormGenerators_Enum.OnlyServer &&
				(this.GridType == GridType_Enum.WithBaseTable || this.GridType == GridType_Enum.WithoutBaseTableForEachInfered);
		}

		// Flattens the objects generated by every export generator, keeping list order first and
		// then each generator's own order.
		public IEnumerable<IObjectGenerator> GetObjectGenerators()
		{
			foreach (ImportExportGenerator ie in this.ExportGenerators.List)
			{
				foreach (IObjectGenerator objGen in ie.GetGeneratedObjects())
				{
					yield return objGen;
				}
			}
			yield break;
		}


		/// <summary>
		/// Gets a report helper by export action.
		/// </summary>
		/// <param name="exportAction">The export action to get the report helper for.</param>
		public IBaseReportHelper GetReportHelper(ReportTypes exportAction)
		{
			// The indexer returns an object. When no generator is registered for exportAction it
			// is null, and the method then returns null rather than a helper.
			object exportGenerator = this.ExportGenerators[exportAction];
			return exportGenerator != null ? ((ImportExportGenerator)exportGenerator).BaseReportHelper : null;
		}
		#endregion
	}
}
