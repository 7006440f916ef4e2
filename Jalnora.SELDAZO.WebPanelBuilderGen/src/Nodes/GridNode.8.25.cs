/*
 * Turns a grid node of the web form designer into generated source text, built in a StringBuilder.
 * The save-settings step loads the grid's stored configuration, copies the runtime visibility of
 * each hideable column and the freeze-titles choice into it, and saves it again under the same
 * program and grid key. The column collections are rebuilt from the node's children on each read
 * by selecting paths under "Columns", and they feed the shared grid generation in the base class.
 * The load step wraps the per-child row and cell class code in a case block when row classes
 * depend on conditions.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using Artech.Architecture.Common.Collections;
	using Artech.Architecture.Common.Helpers;
	using Artech.Architecture.Common.Objects;
	using Artech.Architecture.Common.Services;
	using Artech.Architecture.Common.Types;
	using Artech.Common;
	using Artech.Common.Collections;
	using Artech.Common.Exceptions;
	using Artech.Common.Framework.Commands;
	using Artech.Common.Framework.Selection;
	using Artech.Common.Helpers;
	using Artech.Common.Helpers.Errors;
	using Artech.Common.Helpers.Structure;
	using Artech.Genexus.Common;
	using Artech.Genexus.Common.Layout;
	using Artech.Genexus.Common.Objects;
	using Artech.Genexus.Common.Objects.Actions;
	using Artech.Genexus.Common.Parts;
	using Artech.Genexus.Common.Parts.Properties;
	using Artech.Genexus.Common.Parts.WebForm;
	using Artech.Genexus.Common.Parts.SDT;
	using Artech.Genexus.Common.Types;
	using Jalnora.SELDAZO.Common;
	using Jalnora.SELDAZO.Common.CodeParseHelper;
	using Jalnora.SELDAZO.Common.Settings;
	using Jalnora.SELDAZO.Common.Structure;
	using Jalnora.SELDAZO.Common.Types;
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Jalnora.SELDAZO.ObjectDesigner.Generator.Beautifier;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.Services;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using Jalnora.SELDAZO.Resources;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Sections;
	using System;
	using System.Collections.Generic;
	using System.Runtime.CompilerServices;

	using static Jalnora.SELDAZO.Common.Constants.StringConstants;
	using static Jalnora.Common.StaticFunctions;
	using System.Text;
	using System.Linq;
	using System.Windows.Forms;
	using static Jalnora.SELDAZO.Common.Constants.CommonConstants;

	// Declares the variables, methods and user controls this node contributes to the generated
	// object, each with a name pattern containing {InternalName}, so two grids on one form get
	// distinct names.
	[MethodDef("ImportFromCsv", MethodType_Enum.Executable, MethodVisibilityType_Enum.ContainerScope_Inherited, "'ImportFromCsv_{InternalName}'", true)]
	[VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Protected, "FreezeColumnTitles_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Protected, "ExcelErr_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Protected, "ExcelFileName_{InternalName}", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Protected, "GridColumns_{InternalName}", true)]
	[MethodDef("ExportToCsvEvent", MethodType_Enum.Executable, MethodVisibilityType_Enum.ContainerScope_Inherited, "'ExportToCsv_{InternalName}'", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Protected, "GridColumn_{InternalName}", true)]
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = nameof(InternalName), ManagesChildrenSet = true)]
	[ControlDef("OverflowMenuUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Protected, "OverflowMenuUC_{InternalName}", false)]
	[ControlDef("SelectColumns", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Protected, "K2BSelectColumns{InternalName}", false)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Executable, MethodVisibilityType_Enum.PrivateScope_Inherited, "'ToggleContentView_{InternalName}'", true)]
	[ControlDef("OrderByUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Protected, "OrderByUC_{InternalName}", false)]
	[ControlDef("GridFiltersUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Protected, "GridFiltersUC_{InternalName}", false)]
	[ControlDef("GridTotalsUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Protected, "GridTotalsUC_{InternalName}", false)]
	[MethodDef("ExportEvent", MethodType_Enum.Executable, MethodVisibilityType_Enum.ContainerScope_Inherited, "'Export_{InternalName}'", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Protected, "GridOrder_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Protected, "GridOrders_{InternalName}", true)]
	[VariableDef("GridTotals", VariableVisibilityType_Enum.Protected, "GridTotals_{InternalName}", true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Protected, "SelectedOrderBy_{InternalName}", true)]
	[ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Protected, "FreezeColumnTitlesContainer_{InternalName}", false)]
	[ControlDef("ExportToCsvControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Protected, "ExportToCsv_{InternalName}", false)]
	[ControlDef("ExportControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Protected, "Export_{InternalName}", false)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Protected, "ColumnFilterSections_{InternalName}", false)]
	[ControlDef("ImportFromCsvCtl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Protected, "ImportFromCsvControl_{InternalName}", false)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.ContainerScope_Inherited, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Executable, MethodVisibilityType_Enum.ContainerScope_Inherited, "OrderByUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Executable, MethodVisibilityType_Enum.ContainerScope_Inherited, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.ContainerScope_Inherited, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
	[VariableDef("GridTotal", VariableVisibilityType_Enum.Protected, "GridTotal_{InternalName}", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Executable, MethodVisibilityType_Enum.ContainerScope_Inherited, "{InternalName}.OnLineActivate", true)]
	[MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.ContainerScope_Inherited, "'E_ApplyGridConfiguration({InternalName})'", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.ContainerBubble, "'U_OnLineActivate({InternalName})'", true)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject
	{
		#region Overrides

		// Runs the base save code first, then emits a load, modify and save sequence on the form's
		// grid configuration variable. The load has to come before the column and freeze-title
		// assignments so those change the stored configuration, and the save with True has to come
		// last so they are written back. The order-by line is emitted on its own and does not
		// depend on the configuration block.
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void AppendSpecificSaveSettingsCode(StringBuilder sb)
		{
			WebFormNode parentWebForm;
			IEnumerable<AttributeNode> hideableAtts;
			IEnumerable<VariableNode> hideableVars;
			IEnumerable<SDTVariableNode> hideableSDTVars;

			base.AppendSpecificSaveSettingsCode(sb);

			if (ShouldGenerateGridConfiguration())
			{
				parentWebForm = FormDesignerPart.RootElement as WebFormNode;

				if (ShouldGenerateAllowRuntimeColumnSelection())
				{
					// The available-columns routine is called only when runtime column selection
					// applies, so the configuration that is loaded next can be matched against the
					// current columns.
					sb.AppendLine($"Do {LoadAvailableColumns}");
				}

				// The key is the program name together with the grid's InternalName, and the save
				// call below uses the same key, so each grid keeps its own stored configuration.
				sb.AppendLine($"K2BLoadGridConfiguration.Call(&Pgmname, !\"{InternalName}\", &{parentWebForm.GridConfiguration})");

				// Both the property value and at least one hideable column are needed; otherwise
				// the For loop and its Do Case are not emitted at all.
				if (GetAllowRuntimeColumnSelectionValue() && ShouldGenerateRuntimeColumnSelection(out hideableAtts, out hideableVars, out hideableSDTVars))
				{
					sb.AppendLine($"For &{parentWebForm.GridColumn} In &{parentWebForm.GridConfiguration}.GridColumns");
					sb.AppendLine("\tDo Case");
					foreach (AttributeNode att in hideableAtts)
					{
						// Attribute columns are matched by their bare name, while variable and SDT
						// columns use the prefixes "&" and "SDT:". For example, a variable named
						// Total is matched against "&Total".
						sb.AppendLine($"\tCase &{parentWebForm.GridColumn}.AttributeName = !\"{att.Name}\"");
						sb.AppendLine($"\t\t&{parentWebForm.GridColumn}.ShowAttribute = &{att.GetPropertyValueStr("IsVisibleVariable")}");
					}
					foreach (VariableNode var in hideableVars)
					{
						sb.AppendLine($"\tCase &{parentWebForm.GridColumn}.AttributeName = !\"&{var.Name}\"");
						sb.AppendLine($"\t\t&{parentWebForm.GridColumn}.ShowAttribute = &{var.GetPropertyValueStr("IsVisibleVariable")}");
					}
					foreach (SDTVariableNode var in hideableSDTVars)
					{
						sb.AppendLine($"\tCase &{parentWebForm.GridColumn}.AttributeName = !\"SDT:{var.Name}\"");
						// SDT columns read their visibility variable from the IsVisibleSDTVariable
						// property, not from IsVisibleVariable as the other two kinds do.
						sb.AppendLine($"\t\t&{parentWebForm.GridColumn}.ShowAttribute = &{var.GetPropertyValueStr("IsVisibleSDTVariable")}");
					}
					sb.AppendLine("\t\tEndCase");
					sb.AppendLine("EndFor");
				}

				// Only the Runtime mode copies the user's variable into the configuration; in the
				// other modes the stored value is left as it was loaded.
				if (FreezeColumnTitles == FreezeColumnTitlesEnum.Runtime)
				{
					sb.AppendLine($"&{parentWebForm.GridConfiguration}.FreezeColumnTitles = &{GetVariableName(nameof(FreezeColumnTitles))}");
				}

				sb.AppendLine($"K2BSaveGridConfiguration.Call(&Pgmname, !\"{InternalName}\",&{parentWebForm.GridConfiguration}, True)");
			}

			if (ShouldGenerateOrderByUserControl() && ShouldGenerateOrderByUI())
			{
				// Copies the order stored in the grid settings into this grid's SelectedOrderBy
				// variable, so the order-by control starts on the saved choice.
				sb.AppendLine($"&{this.SelectedOrderBy} = &{GridSettingsOrderedBy}");
			}
		}

		/// <summary>
		/// Determines whether the GridView should generate an runtime Column Selection functionality. Returns true if one of the GridAtt, GridVar or GridSDTVar are hideable
		/// </summary>
		/// <param name="hideableAtts">Gets all attributes that can be hidden at runtime</param>
		/// <param name="hideableVars">Gets all variables that can be hidden at runtime</param>
		/// <param name="hideableSDTVars">Gets all sdts variables that can be hidden at runtime</param>
		/// <returns>True if one of the GridAtt, GridVar or GridSDTVar are hideable, otherwise false</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool ShouldGenerateRuntimeColumnSelection(
			out IEnumerable<AttributeNode> hideableAtts,
			out IEnumerable<VariableNode> hideableVars,
			out IEnumerable<SDTVariableNode> hideableSDTVars)
		{
			// The three results are deferred LINQ queries, so they are evaluated again each time
			// they are enumerated, once by IsEmpty below and again by the foreach loops of the
			// caller.
			hideableAtts = GetChildByType<GridColumnsNode>().GetChildrenByType<AttributeNode>().Where(att => att.IsHideableRuntimeColumn() && att.IsEnabled());
			// Variables for which IsSDT() is true are left out of the plain variable set; only the
			// SDTVariableNode children feed the third set.
			hideableVars = GetChildByType<GridColumnsNode>().GetChildrenByType<VariableNode>().Where(var => var.IsHideableRuntimeColumn() && !var.IsSDT() && var.IsEnabled());
			hideableSDTVars = GetChildByType<GridColumnsNode>().GetChildrenByType<SDTVariableNode>().Where(var => var.IsHideableRuntimeColumn() && var.IsEnabled());
			// Returns false only when all three sets are empty; a single hideable enabled column
			// of any kind is enough to return true.
			return !(hideableAtts.IsEmpty() && hideableVars.IsEmpty() && hideableSDTVars.IsEmpty());
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void LoadComboActions(StringBuilder sb)
		{
			// Each action group under Columns adds its own Load-event initialization code, called
			// with an empty string and null as the other two arguments.
			foreach (IInitialize initializ in SelectElements("Columns/ActionGroup"))
			{
				sb.Append(initializ.Initialize(string.Empty, Event_Type.Load, null));
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override IEnumerable<IGridVariableNode> GetMultirowSDTVariables()
		{
			// Yields lazily only those SDT columns that are multirow variables, so the caller
			// receives nothing until it enumerates.
			foreach (SDTVariableNode var in GetChildByType<GridColumnsNode>()?.GetChildrenByType<SDTVariableNode>())
			{
				if (var is MultirowVariableNode multirowColumn)
				{
					yield return multirowColumn;
				}
			}
		}

		#endregion

		#region IGridNode overrides

		internal override BaseCollection<IGridVariableNode> GridVariables
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				BaseCollection<IGridVariableNode> colVariables = new BaseCollection<IGridVariableNode>();
				// A new collection is built on each read. The typed foreach casts each selected
				// element, so anything under Columns/Variable that is not a VariableNode would
				// throw InvalidCastException.
				foreach (VariableNode column in SelectElements("Columns/Variable"))
				{
					colVariables.Add(column);
				}

				return colVariables;
			}
		}

		internal override BaseCollection<IGridSDTVariableNode> GridSDTVariables
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				BaseCollection<IGridSDTVariableNode> colVariables = new BaseCollection<IGridSDTVariableNode>();
				foreach (SDTVariableNode column in SelectElements("Columns/SDTVariable"))
				{
					colVariables.Add(column);
				}

				return colVariables;
			}
		}

		internal override BaseCollection<IGridAttributeNode> GridAttributes
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				BaseCollection<IGridAttributeNode> colAttributes = new BaseCollection<IGridAttributeNode>();
				foreach (AttributeNode column in SelectElements("Columns/Attribute"))
				{
					colAttributes.Add(column);
				}

				return colAttributes;
			}
		}

		internal override BaseCollection<IInitialize> InGridActions
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				BaseCollection<IInitialize> inGridActions = new BaseCollection<IInitialize>();
				// With the PWB generator, action groups are returned as items next to plain
				// actions. With other generators, groups are flattened into their member actions
				// by the path union.
				if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.PWB)
				{
					inGridActions.AddRange(SelectElements("Columns/Action | Columns/ActionGroup").Cast<IInitialize>());
				}
				else
				{
					inGridActions.AddRange(SelectElements("Columns/Action | Columns/ActionGroup/Action").Cast<IInitialize>());
				}
				return inGridActions;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override bool HandlesOrderSelectionInGrid() => true;

		#endregion

		#region Load Code

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void AppendSpecificLoadCode(StringBuilder sb)
		{

			// Emits nothing unless some row or cell class is conditional. If conditional row
			// classes exist, each condition becomes a Case that emits the children's code with
			// that class name, and Otherwise emits it with a null class name. If only cell classes
			// are conditional, the code is emitted once with a null class name and no case block.
			GridColumnsNode columnsNode = GetChildByType<GridColumnsNode>();
			// Emits the children's code with no row class name; it is shared by the Otherwise
			// branch and by the branch for cell classes only.
			void addCode()
			{
				AppendChildConditionalClassCodeForRowClass(sb, null);
			}
			if (HasConditionalRowOrCellClasses(columnsNode))
			{
				if (HasConditionalRowClasses())
				{
					sb.AppendLine("Do Case");
					foreach (ConditionalThemeClass conditionalClass in this.ConditionalRowClasses.ConditionalClasses)
					{
						// The Case condition text comes from GetConditionValue, and the cases are
						// emitted in the order of ConditionalClasses, so the first matching
						// condition picks the row class.
						sb.AppendLine("Case " + conditionalClass.GetConditionValue());
						AppendChildConditionalClassCodeForRowClass(sb, conditionalClass.ClassName);
					}
					sb.AppendLine("Otherwise");
					addCode();
					sb.AppendLine($"EndCase");
				}
				else
				{
					addCode();
				}
			}
		}

		#endregion
	}
}
