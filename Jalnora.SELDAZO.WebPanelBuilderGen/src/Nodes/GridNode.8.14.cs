/*
 * Emits generated source text for a grid placed on a web form, and exposes the grid's child
 * column, variable and action elements to shared grid-generation code. The class attributes
 * declare the methods, controls and variables the grid contributes; each name template embeds
 * {InternalName}, so every grid gets its own generated names. The save-settings code follows a
 * fixed sequence: load the grid configuration, copy each hideable column's visibility flag into
 * it, optionally store the freeze-titles flag, then save it. The load code wraps per-row class
 * assignments in a Do Case built from the conditional row classes.
 */
using System.Collections.Generic;
using System.Drawing.Design;
using System.Linq;
using System.Text;

using LanviRa.Resources;

using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Common;
using Artech.Common.Collections;
using Artech.Common.Extensions;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.VisualElements.PatternProperties;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.VisualElements;
using Jalnora.SELDAZO.ObjectDesigner.VisualElements.PatternProperties;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The OrderByUC and ExtendedGridUC control definitions resolve to the same
	// ExtendedGridUC_{InternalName} control. The OrderByUCClick and ColumnOrderChanged events are
	// bound to events of that one control.
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
	[MethodDefAttribute("ApplyGridConfiguration", MethodType_Enum.Normal, MethodVisibilityType_Enum.Public, "'E_ApplyGridConfiguration({InternalName})'", true)]
	[MethodDefAttribute("ApplyFreezeColumnTitles", MethodType_Enum.Normal, MethodVisibilityType_Enum.Public, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
	[MethodDefAttribute("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ImportFromCsv_{InternalName}'", true)]
	[MethodDefAttribute("OnLineActivateSubroutine", MethodType_Enum.Normal, MethodVisibilityType_Enum.Private, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDefAttribute("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "{InternalName}.OnLineActivate", true)]
	[MethodDefAttribute("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "'ToggleContentView_{InternalName}'", true)]
	[MethodDefAttribute("HideShowColumns", MethodType_Enum.Normal, MethodVisibilityType_Enum.Public, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDefAttribute("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
	[MethodDefAttribute("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'Export_{InternalName}'", true)]
	[MethodDefAttribute("ColumnOrderChanged", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
	[MethodDefAttribute("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ExportToCsv_{InternalName}'", true)]
	[MethodDefAttribute("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'E_SelectColumns({InternalName})'", true)]
	[ControlDefAttribute("SelectColumns", ControlType_Enum.EventAssigned, ControlVisibilityType_Enum.Public, "K2BSelectColumns{InternalName}", false)]
	[ControlDefAttribute("ImportFromCsvCtl", ControlType_Enum.EventAssigned, ControlVisibilityType_Enum.Public, "ImportFromCsvControl_{InternalName}", false)]
	[ControlDefAttribute("ExportToCsvControl", ControlType_Enum.EventAssigned, ControlVisibilityType_Enum.Public, "ExportToCsv_{InternalName}", false)]
	[ControlDefAttribute("ColumnFilterSections", ControlType_Enum.EventAssigned, ControlVisibilityType_Enum.Public, "ColumnFilterSections_{InternalName}", false)]
	[ControlDefAttribute("ExportControl", ControlType_Enum.EventAssigned, ControlVisibilityType_Enum.Public, "Export_{InternalName}", false)]
	[ControlDefAttribute("ExtendedGridUC", ControlType_Enum.EventAssigned, ControlVisibilityType_Enum.Public, "ExtendedGridUC_{InternalName}", false)]
	[ControlDefAttribute("OrderByUC", ControlType_Enum.EventAssigned, ControlVisibilityType_Enum.Public, "ExtendedGridUC_{InternalName}", false)]
	[VariableDefAttribute("GridMetadataColumnGroup", VariableVisibilityType_Enum.Private, "GridMetadataColumnGroup_{InternalName}", true)]
	[VariableDefAttribute("SelectedColumnOrder", VariableVisibilityType_Enum.Private, "SelectedColumnOrder_{InternalName}", true)]
	[VariableDefAttribute("GridMetadataColumn", VariableVisibilityType_Enum.Private, "GridMetadataColumn_{InternalName}", true)]
	[VariableDefAttribute("GridMetadataActionGroup", VariableVisibilityType_Enum.Private, "GridMetadataActionGroup_{InternalName}", true)]
	[VariableDefAttribute("GridMetadata", VariableVisibilityType_Enum.Private, "GridMetadata_{InternalName}", true)]
	[VariableDefAttribute("GridOrder", VariableVisibilityType_Enum.Private, "GridOrder_{InternalName}", true)]
	[VariableDefAttribute("ErrorMesasge", VariableVisibilityType_Enum.Private, "ExcelErr_{InternalName}", true)]
	[VariableDefAttribute("FreezeColumnTitles", VariableVisibilityType_Enum.Private, "FreezeColumnTitles_{InternalName}", true)]
	[VariableDefAttribute("SelectedOrderBy", VariableVisibilityType_Enum.Private, "SelectedOrderBy_{InternalName}", true)]
	[VariableDefAttribute("GridOrders", VariableVisibilityType_Enum.Private, "GridOrders_{InternalName}", true)]
	[VariableDefAttribute("ExcelFileName", VariableVisibilityType_Enum.Private, "ExcelFileName_{InternalName}", true)]
	[ControlDefAttribute("FreezeColumnTitlesControlContainer", ControlType_Enum.EventAssigned, ControlVisibilityType_Enum.Public, "FreezeColumnTitlesContainer_{InternalName}", false)]
	public class GridNode : BaseGridNode, Jalnora.SELDAZO.ObjectDesigner.Interop.IVariablesGenerator, IGrid, IStandardActionsSecurity, Jalnora.SELDAZO.Common.Interop.IGenerateObject, Jalnora.SELDAZO.ObjectDesigner.Interop.IVariablesDefinitionGenerator
	{
		#region Generation

		// The base class output is appended first, so the grid-specific save lines come after it.
		// Two independent blocks follow: the grid configuration round trip and the order-by copy.
		protected override void AppendSpecificSaveSettingsCode(StringBuilder sb)
		{
			base.AppendSpecificSaveSettingsCode(sb);

			if (ShouldGenerateGridConfiguration())
			{
				// The web form's GridConfiguration and GridColumn property values supply the names
				// of the generated variables that the emitted code reads and writes.
				WebFormNode webForm = FormDesignerPart.RootElement as WebFormNode;

				if (ShouldGenerateAllowRuntimeColumnSelection())
				{
					// The LoadAvailableColumns subroutine call is emitted before the configuration
					// is loaded, and only when runtime column selection is to be generated.
					sb.AppendLine("Do " + GetMethodName("LoadAvailableColumns"));
				}

				// {0} is the configuration variable and {1} is this grid's GridConfigurationId.
				// For example, with "GridConfiguration" and "Grid1" the output is
				// K2BLoadGridConfiguration.Call(&Pgmname, !"Grid1", &GridConfiguration).
				sb.AppendLine("K2BLoadGridConfiguration.Call(&Pgmname, !\"{1}\", &{0})".Invariant(webForm.GetPropertyValue("GridConfiguration"), this.GridConfigurationId));

				IEnumerable<AttributeNode> hideableAtts;
				IEnumerable<VariableNode> hideableVars;
				IEnumerable<SDTVariableNode> hideableSDTVars;
				// && short-circuits, so the out sequences are assigned only when the
				// allow-selection value is true. They are read only inside this block.
				if (GetAllowRuntimeColumnSelectionValue() && ShouldGenerateRuntimeColumnSelection(out hideableAtts, out hideableVars, out hideableSDTVars))
				{
					// The emitted loop visits every column in the loaded configuration's
					// GridColumns collection. The Do Case inside it matches the column by name and
					// sets its ShowAttribute from the matching visibility variable.
					sb.AppendLine("For &{0} In &{1}".Invariant(webForm.GetPropertyValue("GridColumn"), "{0}.GridColumns".Invariant(webForm.GetPropertyValue("GridConfiguration"))));
					sb.AppendLine("\tDo Case");

					foreach (AttributeNode att in hideableAtts)
					{
						// Column keys differ by kind. Attributes use the bare name, variables are
						// prefixed with "&", and SDT variables with "SDT:". For example, a
						// variable Total yields Case &GridColumn.AttributeName = !"&Total".
						sb.AppendLine("\tCase &{1}.AttributeName = !\"{0}\"".Invariant(att.InternalName, webForm.GetPropertyValue("GridColumn")));
						sb.AppendLine("\t\t&{1}.ShowAttribute = &{0}".Invariant(att.GetPropertyValue("IsVisibleVariable"), webForm.GetPropertyValue("GridColumn")));
					}

					foreach (VariableNode variable in hideableVars)
					{
						sb.AppendLine("\tCase &{1}.AttributeName = !\"&{0}\"".Invariant(variable.InternalName, webForm.GetPropertyValue("GridColumn")));
						sb.AppendLine("\t\t&{1}.ShowAttribute = &{0}".Invariant(variable.GetPropertyValue("IsVisibleVariable"), webForm.GetPropertyValue("GridColumn")));
					}

					foreach (SDTVariableNode SDTvariable in hideableSDTVars)
					{
						sb.AppendLine("\tCase &{1}.AttributeName = !\"SDT:{0}\"".Invariant(SDTvariable.InternalName, webForm.GetPropertyValue("GridColumn")));
						// SDT variables take their flag from the IsVisibleSDTVariable property,
						// while attributes and variables use IsVisibleVariable.
						sb.AppendLine("\t\t&{1}.ShowAttribute = &{0}".Invariant(SDTvariable.GetPropertyValue("IsVisibleSDTVariable"), webForm.GetPropertyValue("GridColumn")));
					}

					sb.AppendLine("\t\tEndCase");
					sb.AppendLine("EndFor");
				}

				// The freeze-titles variable is copied into the configuration only when the
				// property is True, and it happens before the save call so the value is included
				// in what is saved.
				if (this.FreezeColumnTitles == FreezeColumnTitlesEnum.True)
				{
					sb.AppendLine("&" + webForm.GetPropertyValue("GridConfiguration") + ".FreezeColumnTitles = &" + GetVariableName("FreezeColumnTitles"));
				}

				// This call completes the load-modify-save sequence. Every assignment emitted
				// above it changes the configuration before it is saved.
				sb.AppendLine("K2BSaveGridConfiguration.Call(&Pgmname, !\"{1}\",&{0}, True)".Invariant(webForm.GetPropertyValue("GridConfiguration"), this.GridConfigurationId));
			}

			if (ShouldGenerateOrderByUserControl())
			{
				if (ShouldGenerateOrderByUI())
				{
					// The order currently shown in the grid settings is copied into the
					// SelectedOrderBy variable. This is emitted only when both the order-by
					// control and its UI are generated.
					sb.AppendLine("&" + GetVariableName("SelectedOrderBy") + " = &" + GetVariableName("GridSettingsOrderedBy"));
				}
			}
		}

		// Filters the Columns child into hideable attributes, variables and SDT variables. Each
		// must be Visible and AllowHiding, and variables must also not be selection variables. The
		// result is true if any of the three sequences has an element. The sequences are deferred
		// LINQ queries, so the caller's foreach runs the filter again.
		public bool ShouldGenerateRuntimeColumnSelection(out IEnumerable<AttributeNode> hideableAtts, out IEnumerable<VariableNode> hideableVars, out IEnumerable<SDTVariableNode> hideableSDTVars)
		{
			hideableAtts = GetChildByType<GridColumnsNode>().GetChildrenByType<AttributeNode>().Where(att => att.Visible && att.AllowHiding);
			hideableVars = GetChildByType<GridColumnsNode>().GetChildrenByType<VariableNode>().Where(var => var.Visible && !var.IsSelectionVariable && var.AllowHiding);
			hideableSDTVars = GetChildByType<GridColumnsNode>().GetChildrenByType<SDTVariableNode>().Where(var => var.Visible && var.AllowHiding);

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

		internal override IEnumerable<IGridVariableNode> GetMultirowSDTVariables()
		{
			// Keeps only SDT variables whose IsVisibleSDTVariable is false. The visibility-flag
			// SDT variables are excluded from the multirow set.
			return this.GridSDTVariables.Where(gv => !gv.IsVisibleSDTVariable);
		}

		#endregion

		#region Event Handlers
		// Each get builds a new collection from the Columns/Variable elements, so changes made to
		// the returned collection are not kept. The foreach casts every selected element to
		// VariableNode.
		internal override BaseCollection<IGridVariableNode> GridVariables
		{
			get
			{
				BaseCollection<IGridVariableNode> gridVariables = new BaseCollection<IGridVariableNode>();
				foreach (VariableNode v in this.SelectElements("Columns/Variable"))
				{
					gridVariables.Add(v);
				}
				return gridVariables;
			}
		}

		// The same pattern as GridVariables, selecting Columns/SDTVariable elements and casting
		// each one to SDTVariableNode.
		internal override BaseCollection<IGridSDTVariableNode> GridSDTVariables
		{
			get
			{
				BaseCollection<IGridSDTVariableNode> gridVariables = new BaseCollection<IGridSDTVariableNode>();
				foreach (SDTVariableNode v in this.SelectElements("Columns/SDTVariable"))
				{
					gridVariables.Add(v);
				}
				return gridVariables;
			}
		}

		// The same pattern as GridVariables, selecting Columns/Attribute elements and casting each
		// one to AttributeNode.
		internal override BaseCollection<IGridAttributeNode> GridAttributes
		{
			get
			{
				BaseCollection<IGridAttributeNode> gridAttributes = new BaseCollection<IGridAttributeNode>();
				foreach (AttributeNode a in this.SelectElements("Columns/Attribute"))
				{
					gridAttributes.Add(a);
				}
				return gridAttributes;
			}
		}

		internal override BaseCollection<IInitialize> InGridActions
		{
			get
			{
				BaseCollection<IInitialize> inGridActions = new BaseCollection<IInitialize>();
				WebFormNode webForm = this.FormDesignerPart.RootElement as WebFormNode;
				// With the WorkWithMasterDetail generator, action groups themselves count as
				// in-grid actions. With any other generator, the actions nested inside the groups
				// are taken instead of the groups.
				if (webForm.WebFormGenerator == WebFormGenerators_Enum.WorkWithMasterDetail)
				{
					inGridActions.AddRange(this.SelectElements("Columns/Action | Columns/ActionGroup").Cast<IInitialize>());
				}
				else
				{
					inGridActions.AddRange(this.SelectElements("Columns/Action | Columns/ActionGroup/Action").Cast<IInitialize>());
				}

				return inGridActions;

			}
		}

		internal override void LoadComboActions(StringBuilder sb)
		{
			// Each action group's Load-event initialization code is appended in document order,
			// with an empty first argument and a null third argument.
			foreach (IInitialize action in this.SelectElements("Columns/ActionGroup"))
			{
				sb.Append(action.Initialize(string.Empty, Event_Type.Load, null));
			}
		}
		#endregion
		// This grid always reports that it handles order selection itself.
		internal override bool HandlesOrderSelectionInGrid()
		{
			return true;
		}

		internal override void AppendSpecificLoadCode(System.Text.StringBuilder sb)
		{
			GridColumnsNode gridColumnsNode = GetChildByType<GridColumnsNode>();

			// Nothing is emitted unless the columns or the grid have conditional row or cell
			// classes.
			if (HasConditionalRowOrCellClasses(gridColumnsNode))
			{
				// With row classes, two conditions c1 and c2 produce Do Case, Case c1 plus its
				// child code, Case c2 plus its child code, Otherwise plus child code with no row
				// class, then EndCase.
				if (HasConditionalRowClasses())
				{
					// Use "Do Case" structure
					sb.AppendLine("Do Case");

					foreach (ConditionalThemeClass themeClass in ConditionalRowClasses.ConditionalClasses)
					{
						sb.AppendLine("Case " + themeClass.Condition);
						AppendChildConditionalClassCodeForRowClass(sb, (string)themeClass.HBaseClass);
					}

					sb.AppendLine("Otherwise");
					// The Otherwise branch passes null, so rows matching no condition still get
					// their child cell-class code, with no row class applied.
					AppendChildConditionalClassCodeForRowClass(sb, null);
					sb.AppendLine("EndCase");
				}
				else
				{
					// With cell classes only, the child code is emitted once with no row class and
					// no Do Case around it.
					AppendChildConditionalClassCodeForRowClass(sb, null);
				}
			}
		}
	}
}
