/*
 * Generates the grid-specific GeneXus-style source text that a web panel's grid node contributes,
 * by writing lines into a StringBuilder that the caller passes in. The save-settings path loads
 * the stored grid configuration, copies each hideable column's visibility flag and the
 * freeze-titles flag into it, and saves it again. The load path emits a Do Case over the
 * conditional row classes. The collection properties gather the grid's attribute, variable,
 * SDT-variable and in-grid action children by element path. The form's root WebFormNode supplies
 * the configuration and column variable names used in that text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Text;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Collections;

using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Layouts;
using Artech.Genexus.Common.Properties;
using Artech.Genexus.Common.Layouts.Grids;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Nodes;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.Interop;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;

using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using k2bresources = LanviRa.Resources;
using CommonProperties = Artech.Common.Properties;
using Jalnora.SELDAZO.Common.CodeParseHelper;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// In each member declaration, the {InternalName} placeholder in the name pattern ties the
	// generated variable, control or event name to this grid's internal name.
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(k2bresources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Private, "SelectedOrderBy_{InternalName}", true)]
	[ControlDef("ImportFromCsvCtl", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "ImportFromCsvControl_{InternalName}", false)]
	[ControlDef("ExportToCsvControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "ExportToCsv_{InternalName}", false)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "ColumnFilterSections_{InternalName}", false)]
	[ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "FreezeColumnTitlesContainer_{InternalName}", false)]
	[ControlDef("OrderByUC", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}", false)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Private, "GridOrder_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Private, "GridOrders_{InternalName}", true)]
	[ControlDef("ExportControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "Export_{InternalName}", false)]
	[VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Private, "FreezeColumnTitles_{InternalName}", true)]
	[VariableDef("GridMetadata", VariableVisibilityType_Enum.Private, "GridMetadata_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Private, "ExcelFileName_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Private, "ExcelErr_{InternalName}", true)]
	[VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.Private, "GridMetadataColumnGroup_{InternalName}", true)]
	[VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.Private, "SelectedColumnOrder_{InternalName}", true)]
	[VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.Private, "GridMetadataColumn_{InternalName}", true)]
	[VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.Private, "GridMetadataActionGroup_{InternalName}", true)]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Export_{InternalName}'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("ColumnOrderChanged", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
	[MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ExportToCsv_{InternalName}'", true)]
	[ControlDef("SelectColumns", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "K2BSelectColumns{InternalName}", false)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "'ToggleContentView_{InternalName}'", true)]
	[MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ImportFromCsv_{InternalName}'", true)]
	[MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_ApplyGridConfiguration({InternalName})'", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "{InternalName}.OnLineActivate", true)]
	[MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_HideShowColumns({InternalName})'", true)]
	[ControlDef("ExtendedGridUC", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}", false)]
	public partial class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject, IVariablesDefinitionGenerator
	{
		// Base code is appended first, then the grid-configuration block. Inside that block the
		// order is: load available columns, load the configuration, update column visibility, set
		// the freeze flag, save. Every update must sit between the K2BLoadGridConfiguration and
		// K2BSaveGridConfiguration calls, or it is not persisted.
		protected override void AppendSpecificSaveSettingsCode(StringBuilder sb)
		{
			base.AppendSpecificSaveSettingsCode(sb);

			if (ShouldGenerateGridConfiguration())
			{
				// The root form element names the configuration and column variables. Every line
				// emitted below refers to them through the "&" prefix.
				WebFormNode webForm = this.FormDesignerPart.RootElement as WebFormNode;
				// Filling the available-columns list comes before the configuration is loaded.
				if (ShouldGenerateAllowRuntimeColumnSelection())
				{
					sb.AppendLine(string.Format("Do {0}", LoadAvailableColumns));
				}
				sb.AppendLine(string.Format("K2BLoadGridConfiguration.Call(&Pgmname, !\"{1}\", &{0})", webForm.GridConfiguration, NameForMetadata));
				// The For loop is emitted only when the option is on and at least one column is
				// actually hideable. This keeps an empty Do Case out of the output.
				if (GetAllowRuntimeColumnSelectionValue())
				{
					IEnumerable<AttributeNode> hideableAtts;
					IEnumerable<VariableNode> hideableVars;
					IEnumerable<SDTVariableNode> hideableSDTVars;
					if (ShouldGenerateRuntimeColumnSelection(out hideableAtts, out hideableVars, out hideableSDTVars))
					{
						// For an attribute CustomerName and a column variable GridColumn, the loop
						// body produces "Case &GridColumn.AttributeName = !\"CustomerName\""
						// followed by an assignment of that attribute's IsVisibleVariable to
						// ShowAttribute.
						sb.AppendLine("For &" + webForm.GridColumn + " In &" + webForm.GridConfiguration + ".GridColumns");
						sb.AppendLine("\tDo Case");
						foreach (AttributeNode att in hideableAtts)
						{
							sb.AppendLine(string.Format("\tCase &{1}.AttributeName = !\"{0}\"", Convert.ToString(att), webForm.GridColumn));
							sb.AppendLine(string.Format("\t\t&{1}.ShowAttribute = &{0}", att.IsVisibleVariable, webForm.GridColumn));
						}
						foreach (VariableNode var in hideableVars)
						{
							// Variable columns are matched with a leading "&" and SDT columns with
							// "SDT:". This lets the three column kinds share the single
							// AttributeName field without clashing.
							sb.AppendLine(string.Format("\tCase &{1}.AttributeName = !\"&{0}\"", Convert.ToString(var), webForm.GridColumn));
							sb.AppendLine(string.Format("\t\t&{1}.ShowAttribute = &{0}", var.IsVisibleVariable, webForm.GridColumn));
						}
						foreach (SDTVariableNode var in hideableSDTVars)
						{
							sb.AppendLine(string.Format("\tCase &{1}.AttributeName = !\"SDT:{0}\"", Convert.ToString(var), webForm.GridColumn));
							sb.AppendLine(string.Format("\t\t&{1}.ShowAttribute = &{0}", var.IsVisibleSDTVariable, webForm.GridColumn));
						}
						sb.AppendLine("\t\tEndCase");
						sb.AppendLine("EndFor");
					}
				}
				// The freeze setting is copied into the configuration only when the option is Yes,
				// so it is included in the save that follows.
				if (GetFreezeColumnTitlesValue() == FreezeColumnTitlesEnum.Yes)
				{
					sb.AppendLine(string.Format("&{0}.FreezeColumnTitles = &{1}", webForm.GridConfiguration, FreezeColumnTitles));
				}
				// The trailing True argument is passed to the save routine on every call made from
				// here.
				sb.AppendLine(string.Format("K2BSaveGridConfiguration.Call(&Pgmname, !\"{1}\",&{0}, True)", webForm.GridConfiguration, NameForMetadata));
			}
			// Both checks must pass. The assignment then copies the saved grid order into
			// SelectedOrderBy.
			if (ShouldGenerateOrderByUserControl() && ShouldGenerateOrderByUI())
			{
				sb.AppendLine(string.Format("&{0} = &{1}", SelectedOrderBy, GridSettingsOrderedBy));
			}
		}

		// All three out values are lazy LINQ queries, so a caller that enumerates them runs the
		// filters again against the current children. The filters differ by kind: attributes need
		// Visible and HideablePropertyInGrid; variables need Visible and HideableInGrid, and must
		// not have WithPopAttribute; SDT variables need Indexed and HideableInGrid, with no
		// Visible check. The method returns true as soon as any one query yields an element,
		// testing attributes first.
		public bool ShouldGenerateRuntimeColumnSelection(out IEnumerable<AttributeNode> hideableAtts, out IEnumerable<VariableNode> hideableVars, out IEnumerable<SDTVariableNode> hideableSDTVars)
		{
			hideableAtts = from att in this.GetChildByType<GridColumnsNode>().GetChildrenByType<AttributeNode>()
						   where att.Visible && att.HideablePropertyInGrid
						   select att;

			hideableVars = from var in this.GetChildByType<GridColumnsNode>().GetChildrenByType<VariableNode>()
						   where var.Visible && !var.WithPopAttribute && var.HideableInGrid
						   select var;

			hideableSDTVars = from var in this.GetChildByType<GridColumnsNode>().GetChildrenByType<SDTVariableNode>()
							  where var.Indexed && var.HideableInGrid
							  select var;

			if (!hideableAtts.IsEmpty())
			{
				return true;
			}
			if (!hideableVars.IsEmpty())
			{
				return true;
			}
			return !hideableSDTVars.IsEmpty();
		}
		// Only ActionGroup elements under Columns that implement IInitialize contribute. Each one
		// appends its Load-event initialization text, called with an empty first argument.
		internal override void LoadComboActions(StringBuilder sb)
		{
			foreach (var columnAction in this.SelectElements<ActionGroupNode>("Columns/ActionGroup").OfType<IInitialize>())
				sb.Append(columnAction.Initialize(string.Empty, Event_Type.Load));
		}
		// With no data provider (DataProviderId equal to Guid.Empty) the grid computes the
		// multirow SDT variables itself. Otherwise the DataProviderNode child computes them. In
		// both cases null entries are dropped from the result.
		internal override IEnumerable<IGridVariableNode> GetMultirowSDTVariables()
		{
			return from var in (this.DataProviderId == Guid.Empty) ? this.GetMultirowSDTVariables((WebFormNode)this.FormDesignerPart.RootElement) : this.GetChildByType<DataProviderNode>().GetMultirowSDTVariables((WebFormNode)this.FormDesignerPart.RootElement)
				   where var != null
				   select var;
		}
		// Each get builds a new collection of the Variable elements directly under Columns, in
		// SelectElements order. Changing it does not affect the node tree.
		internal override BaseCollection<IGridVariableNode> GridVariables
		{
			get
			{
				BaseCollection<IGridVariableNode> variables = new BaseCollection<IGridVariableNode>();
				foreach (VariableNode varNode in this.SelectElements<VariableNode>("Columns/Variable").OfType<VariableNode>())
				{
					variables.Add(varNode);
				}
				return variables;
			}
		}
		// Each get returns a freshly built list of the SDTVariable elements under Columns.
		internal override BaseCollection<IGridSDTVariableNode> GridSDTVariables
		{
			get
			{
				BaseCollection<IGridSDTVariableNode> variables = new BaseCollection<IGridSDTVariableNode>();
				foreach (SDTVariableNode varNode in this.SelectElements<SDTVariableNode>("Columns/SDTVariable"))
				{
					variables.Add(varNode);
				}
				return variables;
			}
		}
		// Each get returns a freshly built list of the Attribute elements under Columns.
		internal override BaseCollection<IGridAttributeNode> GridAttributes
		{
			get
			{
				BaseCollection<IGridAttributeNode> atts = new BaseCollection<IGridAttributeNode>();
				foreach (AttributeNode att in this.SelectElements<AttributeNode>("Columns/Attribute"))
				{
					atts.Add(att);
				}
				return atts;
			}
		}
		// For Angular forms an ActionGroup counts as one in-grid item. For any other generator,
		// the group's child Action elements are listed individually instead of the group.
		internal override BaseCollection<IInitialize> InGridActions
		{
			get
			{
				BaseCollection<IInitialize> inGridActions = new BaseCollection<IInitialize>();
				if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Angular)
					inGridActions.AddRange(this.SelectElements<IInitialize>("Columns/Action | Columns/ActionGroup"));
				else
					inGridActions.AddRange(this.SelectElements<IInitialize>("Columns/Action | Columns/ActionGroup/Action"));
				return inGridActions;
			}
		}
		// This grid always reports that it handles order selection itself.
		internal override bool HandlesOrderSelectionInGrid()
		{
			return true;
		}
		// Nothing is emitted unless the columns or the grid declare conditional row or cell
		// classes. With row classes, each condition becomes a Case branch carrying its class name,
		// and Otherwise passes null. With two conditions, the output is two Case branches, then
		// Otherwise, then EndCase. With only cell classes, the child code is emitted once with a
		// null row class and no Do Case.
		internal override void AppendSpecificLoadCode(StringBuilder sb)
		{
			GridColumnsNode gridColumnsNode = this.GetChildByType<GridColumnsNode>();
			if (!this.HasConditionalRowOrCellClasses(gridColumnsNode))
			{
				return;
			}
			if (this.HasConditionalRowClasses())
			{
				sb.AppendLine("Do Case");
				foreach (ConditionalThemeClass condition in this.ConditionalRowClasses.ConditionalClasses)
				{
					sb.AppendLine("Case " + condition.Condition);
					this.AppendChildConditionalClassCodeForRowClass(sb, condition.ClassName);
				}
				sb.AppendLine("Otherwise");
				this.AppendChildConditionalClassCodeForRowClass(sb, null);
				sb.AppendLine("EndCase");
			}
			else
			{
				this.AppendChildConditionalClassCodeForRowClass(sb, null);
			}
		}
	}
}
