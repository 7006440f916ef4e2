/*
 * Generates the source text for a grid in a web form and exposes the grid's column children to
 * shared grid generation code. The class attributes declare the variables, controls, events and
 * subroutines each grid needs, and each name carries the grid's InternalName so that several grids
 * can sit in one form. The save-settings override writes code that loads the stored grid
 * configuration, copies column visibility and the freeze flag into it, and saves it back. The load
 * override writes row class selection code. The collection properties locate attributes,
 * variables, SDT variables and actions under the Columns child with path selectors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Common.Collections;
using Artech.Common.Framework.UpgradeMetadata;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.SecurityHelper;
using LanviRa.Resources;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each name template replaces {InternalName} with the grid's name. For a grid named Grid1, the
	// GridOrders variable becomes GridOrders_Grid1 and the SelectColumns event becomes
	// 'E_SelectColumns(Grid1)'.
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
	[VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.Protected, "SelectedColumnOrder_{InternalName}", true)]
	[VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.Protected, "GridMetadataActionGroup_{InternalName}", true)]
	[VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.Protected, "GridMetadataColumnGroup_{InternalName}", true)]
	[VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.Protected, "GridMetadataColumn_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Protected, "GridOrders_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Protected, "GridOrder_{InternalName}", true)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Protected, "ColumnFilterSections_{InternalName}", false)]
	[ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Protected, "FreezeColumnTitlesContainer_{InternalName}", false)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Protected, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridMetadata", VariableVisibilityType_Enum.Protected, "GridMetadata_{InternalName}", true)]
	[VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Protected, "FreezeColumnTitles_{InternalName}", true)]
	[ControlDef("SelectColumns", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Protected, "K2BSelectColumns{InternalName}", false)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ToggleContentView_{InternalName}'", true)]
	[ControlDef("OrderByUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Protected, "ExtendedGridUC_{InternalName}", false)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
	[ControlDef("ExportControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Protected, "Export_{InternalName}", false)]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'Export_{InternalName}'", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Protected, "ExcelFileName_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Protected, "ExcelErr_{InternalName}", true)]
	[ControlDef("ExportToCsvControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Protected, "ExportToCsv_{InternalName}", false)]
	[MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'ExportToCsv_{InternalName}'", true)]
	[ControlDef("ImportFromCsvCtl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Protected, "ImportFromCsvControl_{InternalName}", false)]
	[MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'ImportFromCsv_{InternalName}'", true)]
	[ControlDef("ExtendedGridUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Protected, "ExtendedGridUC_{InternalName}", false)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "{InternalName}.OnLineActivate", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'E_ApplyGridConfiguration({InternalName})'", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
	[MethodDef("ColumnOrderChanged", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject, IVariablesDefinitionGenerator
	{
		// The base code is emitted first, and the grid-configuration block and the order-by
		// assignment follow it. Inside the configuration block, the emitted program loads the
		// stored configuration, updates it and then saves it, and the save call must come last so
		// that the updates are kept.
		protected override void AppendSpecificSaveSettingsCode(StringBuilder sb)
		{
			base.AppendSpecificSaveSettingsCode(sb);
			if (ShouldGenerateGridConfiguration())
			{
				// Assumes the form designer's root element is a WebFormNode, because every later
				// GetVariableName call goes through this reference.
				WebFormNode webFormNode = ((BaseObjectNode)base.FormDesignerPart.RootElement) as WebFormNode;
				if (ShouldGenerateAllowRuntimeColumnSelection())
				{
					// Available columns are loaded before the configuration, and only when runtime
					// column selection is generated.
					sb.AppendLine("Do " + GetMethodNameOrDefault("LoadAvailableColumns"));
				}
				// The load call and the save call below use the same key, &Pgmname plus the grid's
				// InternalName as a literal, so they read and write the same stored configuration.
				sb.AppendLine(string.Format("K2BLoadGridConfiguration.Call(&Pgmname, !\"{1}\", &{0})", webFormNode.GetVariableName("GridConfiguration"), InternalName));
				// The && short-circuits. If runtime selection is switched off, the hideable-column
				// queries are not built and no visibility loop is emitted.
				if (GetAllowRuntimeColumnSelectionValue() && ShouldGenerateRuntimeColumnSelection(out var hideableAtts, out var hideableVars, out var hideableSDTVars))
				{
					// The emitted loop visits each stored column and matches its AttributeName
					// against the hideable columns. Attributes match by plain name, variables by
					// "&" plus the name, and SDT variables by "SDT:" plus the name. For example, a
					// variable named Total yields the branch Case &<GridColumn>.AttributeName =
					// !"&Total", which copies that variable's visibility flag into ShowAttribute.
					sb.AppendLine(string.Format("For &{0} In &{1}", webFormNode.GetVariableName("GridColumn"), webFormNode.GetVariableName("GridConfiguration") + ".GridColumns"));
					sb.AppendLine("\tDo Case");
					foreach (AttributeNode item in hideableAtts)
					{
						sb.AppendLine(string.Format("\tCase &{1}.AttributeName = !\"{0}\"", item.Name, webFormNode.GetVariableName("GridColumn")));
						sb.AppendLine(string.Format("\t\t&{1}.ShowAttribute = &{0}", item.GetVariableName("IsVisibleVariable"), webFormNode.GetVariableName("GridColumn")));
					}
					foreach (VariableNode item3 in hideableVars)
					{
						sb.AppendLine(string.Format("\tCase &{1}.AttributeName = !\"&{0}\"", item3.Name, webFormNode.GetVariableName("GridColumn")));
						sb.AppendLine(string.Format("\t\t&{1}.ShowAttribute = &{0}", item3.GetVariableName("IsVisibleVariable"), webFormNode.GetVariableName("GridColumn")));
					}
					foreach (SDTVariableNode item2 in hideableSDTVars)
					{
						sb.AppendLine(string.Format("\tCase &{1}.AttributeName = !\"SDT:{0}\"", item2.Name, webFormNode.GetVariableName("GridColumn")));
						sb.AppendLine(string.Format("\t\t&{1}.ShowAttribute = &{0}", item2.GetVariableName("IsVisibleSDTVariable"), webFormNode.GetVariableName("GridColumn")));
					}
					sb.AppendLine("\t\tEndCase");
					sb.AppendLine("EndFor");
				}
				// The freeze flag is written into the configuration only when the setting is Yes,
				// and with any other value the stored value is left as loaded.
				if (FreezeColumnTitles == FreezeColumnTitlesEnum.Yes)
				{
					sb.AppendLine("&" + webFormNode.GetVariableName("GridConfiguration") + ".FreezeColumnTitles = &" + GetVariableNameOrDefault("FreezeColumnTitles"));
				}
				sb.AppendLine(string.Format("K2BSaveGridConfiguration.Call(&Pgmname, !\"{1}\",&{0}, True)", webFormNode.GetVariableName("GridConfiguration"), InternalName));
			}
			// Both checks must pass. The emitted line copies the saved ordering into the selected
			// order-by variable so the order control shows it.
			if (ShouldGenerateOrderByUserControl() && ShouldGenerateOrderByUI())
			{
				sb.AppendLine("&" + GetVariableNameOrDefault("SelectedOrderBy") + " = &" + GetVariableNameOrDefault("GridSettingsOrderedBy"));
			}
		}

		// Builds three deferred LINQ queries over the GridColumnsNode children, keeping the
		// columns that are visible and can be hidden. Variables marked IsSDT are excluded from
		// hideableVars, so only SDTVariableNode children appear in the SDT list. Because the
		// queries are deferred, IsEmpty here and each enumeration by a caller run the filters
		// again.
		public bool ShouldGenerateRuntimeColumnSelection(out IEnumerable<AttributeNode> hideableAtts, out IEnumerable<VariableNode> hideableVars, out IEnumerable<SDTVariableNode> hideableSDTVars)
		{
			hideableAtts = from att in GetChildByType<GridColumnsNode>().GetChildrenByType<AttributeNode>()
				where IsVisible(att) && CanBeHidden(att)
				select att;
			hideableVars = from var in GetChildByType<GridColumnsNode>().GetChildrenByType<VariableNode>()
				where IsVisible(var) && !var.IsSDT && CanBeHidden(var)
				select var;
			hideableSDTVars = from var in GetChildByType<GridColumnsNode>().GetChildrenByType<SDTVariableNode>()
				where IsVisible(var) && CanBeHidden(var)
				select var;
			// The method returns true when any of the three lists has an element. For example,
			// with no attributes, no variables and one hideable SDT variable, the first test
			// passes and the SDT test returns true.
			if (hideableAtts.IsEmpty() && hideableVars.IsEmpty())
			{
				return !hideableSDTVars.IsEmpty();
			}
			return true;
		}

		internal override void LoadComboActions(StringBuilder sb)
		{
			// Action groups that do not implement IInitialize are dropped by OfType. Each
			// remaining group contributes its Load-event initialization text.
			foreach (IInitialize item in SelectElements<ActionGroupNode>("Columns/ActionGroup").OfType<IInitialize>())
			{
				sb.Append(item.Initialize(string.Empty, Event_Type.Load));
			}
		}

		internal override IEnumerable<IGridVariableNode> GetMultirowSDTVariables()
		{
			// Keeps only the variables related to the SDT type and wraps each one, so SDT columns
			// can be handled as grid variables. The query is deferred and is evaluated when it is
			// enumerated.
			return from var in GetChildByType<GridColumnsNode>().GetChildrenByType<VariableNode>()
				where var.IsRelatedTo(AttributesFactory.CreateSDT())
				select new GridVariableSDTWrapper(var);
		}

		internal override BaseCollection<IGridVariableNode> GridVariables
		{
			get
			{
				// Every get builds a new collection, so changing the result does not change the
				// node. Unlike hideableVars, this list does not filter out SDT-typed variables.
				BaseCollection<IGridVariableNode> baseCollection = new BaseCollection<IGridVariableNode>();
				foreach (VariableNode item in SelectElements<VariableNode>("Columns/Variable").OfType<VariableNode>())
				{
					baseCollection.Add(item);
				}
				return baseCollection;
			}
		}

		internal override BaseCollection<IGridSDTVariableNode> GridSDTVariables
		{
			get
			{
				// As with GridVariables, each access builds a new collection from the SDTVariable
				// children under Columns.
				BaseCollection<IGridSDTVariableNode> baseCollection = new BaseCollection<IGridSDTVariableNode>();
				foreach (SDTVariableNode item in SelectElements<SDTVariableNode>("Columns/SDTVariable"))
				{
					baseCollection.Add(item);
				}
				return baseCollection;
			}
		}

		internal override BaseCollection<IGridAttributeNode> GridAttributes
		{
			get
			{
				// Each access builds a new collection holding the Attribute children under
				// Columns.
				BaseCollection<IGridAttributeNode> baseCollection = new BaseCollection<IGridAttributeNode>();
				foreach (AttributeNode item in SelectElements<AttributeNode>("Columns/Attribute"))
				{
					baseCollection.Add(item);
				}
				return baseCollection;
			}
		}

		internal override BaseCollection<IInitialize> InGridActions
		{
			get
			{
				BaseCollection<IInitialize> baseCollection = new BaseCollection<IInitialize>();
				// Direct actions under Columns are always included. The Web generator also takes
				// whole action groups, while other generators take the actions nested inside the
				// groups instead of the groups themselves.
				if ((((BaseObjectNode)(object)base.FormDesignerPart.RootElement) as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Web)
				{
					baseCollection.AddRange(SelectElements<IInitialize>("Columns/Action | Columns/ActionGroup"));
				}
				else
				{
					baseCollection.AddRange(SelectElements<IInitialize>("Columns/Action | Columns/ActionGroup/Action"));
				}
				return baseCollection;
			}
		}

		internal override bool HandlesOrderSelectionInGrid()
		{
			// Always true, so order selection for this node type is handled inside the grid.
			return true;
		}

		internal override void AppendSpecificLoadCode(StringBuilder sb)
		{
			GridColumnsNode childByType = GetChildByType<GridColumnsNode>();
			// Nothing is emitted unless the columns or the grid have conditional row or cell
			// classes.
			if (HasConditionalRowOrCellClasses(childByType))
			{
				if (HasConditionalRowClasses())
				{
					// Emits one Case for each conditional row class plus an Otherwise branch, and
					// the child class code is written into each branch. For example, two
					// conditional classes produce three copies of the child code: one for each
					// class name and one with null.
					sb.AppendLine("Do Case");
					foreach (ConditionalThemeClass conditionalClass in ConditionalRowClasses.ConditionalClasses)
					{
						sb.AppendLine("Case " + conditionalClass.ConditionalExpression);
						AppendChildConditionalClassCodeForRowClass(sb, conditionalClass.ClassName);
					}
					sb.AppendLine("Otherwise");
					AppendChildConditionalClassCodeForRowClass(sb, null);
					sb.AppendLine("EndCase");
				}
				else
				{
					// With only cell classes, the child code is written once with a null row class
					// and no Do Case.
					AppendChildConditionalClassCodeForRowClass(sb, null);
				}
			}
		}
	}
}
