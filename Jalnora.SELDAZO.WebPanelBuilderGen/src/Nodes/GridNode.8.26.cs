/*
 * Generates the grid-specific parts of the code emitted for a web form grid node. The attributes
 * declare the variables, controls, events and subroutines the grid contributes, each named from a
 * template with its own InternalName. The overrides feed the base grid generator: save-settings
 * code reloads the stored grid configuration, writes back column visibility and frozen titles,
 * saves it, and syncs the chosen order. Load code emits the per-row class selection. The
 * collection properties gather column children by element path.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.Resources;
using System.Reflection;
using System.Runtime.CompilerServices;
using static System.FormattableString;

using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.Common.Events;
using Jalnora.Architecture.Common;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Architecture.UI.Framework.Objects;
using Jalnora.Architecture.UI.Framework.ExplorerItems;
using Jalnora.Architecture.UI.Framework.Composition;
using Jalnora.Architecture.UI.Framework.Packages;
using Jalnora.Architecture.UI.Framework.UIControls;
using Jalnora.Architecture.UI.Framework.Commands;
using Jalnora.Architecture.UI.Framework.Wizard;
using Jalnora.Common.Collections;
using Jalnora.Udm.Framework;

using Jalnora.Genexus.Common;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;

#endregion

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{ 
	#region Object Node
	// Each name template contains {InternalName}, so two grids on one form get distinct names,
	// e.g. a grid named Orders gets GridOrder_Orders and OrderByUC_Orders.
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.PublicIn, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.PublicIn, "GridOrder_{InternalName}", true)]
	[VariableDef("GridTotals", VariableVisibilityType_Enum.PublicIn, "GridTotals_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.PublicIn, "ExcelErr_{InternalName}", true)]
	[VariableDef("GridTotal", VariableVisibilityType_Enum.PublicIn, "GridTotal_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.PublicIn, "GridOrders_{InternalName}", true)]
	[ControlDef("OverflowMenuUC", ControlType_Enum.Designed, ControlVisibilityType_Enum.PublicIn, "OverflowMenuUC_{InternalName}", false)]
	[ControlDef("GridFiltersUC", ControlType_Enum.Designed, ControlVisibilityType_Enum.PublicIn, "GridFiltersUC_{InternalName}", false)]
	[ControlDef("ExportControl", ControlType_Enum.Designed, ControlVisibilityType_Enum.PublicIn, "Export_{InternalName}", false)]
	[ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.Designed, ControlVisibilityType_Enum.PublicIn, "FreezeColumnTitlesContainer_{InternalName}", false)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.Designed, ControlVisibilityType_Enum.PublicIn, "ColumnFilterSections_{InternalName}", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible=true, InternalNameDescription="Name", CaptionProperties="InternalName", ManagesChildrenSet=true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.PublicIn, "GridColumn_{InternalName}", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.PublicIn, "GridColumns_{InternalName}", true)]
	[VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.PublicIn, "FreezeColumnTitles_{InternalName}", true)]
	[ControlDef("GridTotalsUC", ControlType_Enum.Designed, ControlVisibilityType_Enum.PublicIn, "GridTotalsUC_{InternalName}", false)]
	[ControlDef("SelectColumns", ControlType_Enum.Designed, ControlVisibilityType_Enum.PublicIn, "SELDAZOSelectColumns{InternalName}", false)]
	[ControlDef("OrderByUC", ControlType_Enum.Designed, ControlVisibilityType_Enum.PublicIn, "OrderByUC_{InternalName}", false)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PublicIn, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.GeneratedOnly, "'ToggleContentView_{InternalName}'", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.PublicIn, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.PublicIn, "OrderByUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.PublicIn, "'Export_{InternalName}'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.PublicIn, "{InternalName}.OnLineActivate", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.PublicIn, "ExcelFileName_{InternalName}", true)]
	[MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PublicIn, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
	[MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PublicIn, "'E_ApplyGridConfiguration({InternalName})'", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.PrivateIn, "'U_OnLineActivate({InternalName})'", true)]
	public class GridNode : Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.BaseGridNode, Jalnora.SELDAZO.ObjectDesigner.Interop.IVariablesGenerator, Jalnora.SELDAZO.Common.IGrid, Jalnora.SELDAZO.ObjectDesigner.Interop.IGenerateObject
	{
		// Appends the save-settings statements after the base ones, so the shared settings come
		// first.
		[MethodImpl(MethodImplOptions.NoInlining)]
	    protected override void AppendSpecificSaveSettingsCode(StringBuilder sb)
		{
	        base.AppendSpecificSaveSettingsCode(sb);

		    // Everything up to the save call is emitted only when grid configuration is generated,
		    // so the load and the save are always written together or not at all.
		    if (ShouldGenerateGridConfiguration())
		    {
		        // The configuration and column variable names come from the top form node, not
		        // from this grid.
		        WebFormNode wfn = GetTopParent() as WebFormNode;

			    if (ShouldGenerateAllowRuntimeColumnSelection())
			    {   
                    // Emitted before the configuration load whenever runtime column selection is
                    // generated, even if no column turns out to be hideable.
                    sb.WriteLine(Invariant($"Do {GetProperty("LoadAvailableColumns")}"));
                }
				// The configuration is keyed by program name and this grid's local id; the save
				// call below uses the same key, so it overwrites what was read here.
				sb.WriteLine(Invariant($"SELDAZOLoadGridConfiguration.Call(&Pgmname, !\"{IdForLocalWorkPanels(this)}\", &{wfn.GetProperty("GridConfiguration")})"));

		   	    // The out sequences are filled whenever the selection value is true and feed the
		   	    // three loops below; with no hideable column nothing is emitted between the load
		   	    // and save calls.
		   	    if (GetAllowRuntimeColumnSelectionValue() && ShouldGenerateRuntimeColumnSelection(out IEnumerable<AttributeNode> hideableAtts, out IEnumerable<VariableNode> hideableVars, out IEnumerable<SDTVariableNode> hideableSDTVars))
		   	    {
		            // For each stored column, a Do Case finds the matching grid column by name and
		            // copies that column's visibility variable into ShowAttribute.
		            sb.WriteLine(string.Format("For &{0} In &{1}", wfn.GetProperty("GridColumn"),string.Concat(wfn.GetProperty("GridConfiguration"), ".GridColumns")));
		            sb.WriteLine("\tDo Case");
		            foreach (AttributeNode att in hideableAtts)
		            {
		                // Attributes match on the plain name from Utility.GetWhatever.
		                sb.WriteLine(string.Format("\tCase &{1}.AttributeName = !\"{0}\"", Utility.GetWhatever(att), wfn.GetProperty("GridColumn")));
		                sb.WriteLine(string.Format("\t\t&{1}.ShowAttribute = &{0}", att.GetProperty("IsVisibleVariable"), wfn.GetProperty("GridColumn")));
		            }

		            foreach (VariableNode var in hideableVars)
		            {
		                // Variables match with a leading "&": if Utility.GetWhatever gives X, the
		                // case is AttributeName = !"&X".
		                sb.WriteLine(string.Format("\tCase &{1}.AttributeName = !\"&{0}\"", Utility.GetWhatever(var), wfn.GetProperty("GridColumn")));
		                sb.WriteLine(string.Format("\t\t&{1}.ShowAttribute = &{0}", var.GetProperty("IsVisibleVariable"), wfn.GetProperty("GridColumn")));
		            }

		       	    foreach (SDTVariableNode var in hideableSDTVars)
		            {
		                // SDT variables match with an "SDT:" prefix and use their own
		                // IsVisibleSDTVariable property.
		                sb.WriteLine(string.Format("\tCase &{1}.AttributeName = !\"SDT:{0}\"", Utility.GetWhatever(var), wfn.GetProperty("GridColumn")));
		                sb.WriteLine(string.Format("\t\t&{1}.ShowAttribute = &{0}", var.GetProperty("IsVisibleSDTVariable"), wfn.GetProperty("GridColumn")));
		            }
		            sb.WriteLine("\t\tEndCase");
                    sb.WriteLine("EndFor");
			    }

		        // Frozen column titles are stored only in Dynamic mode, where the user can change
		        // them at run time.
		        if (GetFreezeColumnTitlesValue() == FreezeColumnTitlesEnum.Dynamic)
		        {
				    sb.WriteLine($"&{wfn.GetProperty("GridConfiguration")}.FreezeColumnTitles = &{GetProperty("FreezeColumnTitles")}");
			    }

	            sb.WriteLine(Invariant($"SELDAZOSaveGridConfiguration.Call(&Pgmname, !\"{IdForLocalWorkPanels(this)}\",&{wfn.GetProperty("GridConfiguration")}, True)"));
		    }

		    // When the order-by UI is generated, the selected order variable is set from
		    // GridSettingsOrderedBy after the configuration is saved.
		    if (ShouldGenerateOrderByUserControl())
		    {
		  	    if (ShouldGenerateOrderByUI())
		  	    {
		  	 	    sb.WriteLine(string.Concat("&", GetProperty("SelectedOrderBy"), " = &", GetProperty("GridSettingsOrderedBy")));
		  	    }
		    }
	    }
		// The three sequences are lazy Where filters over the columns node's children, so they are
		// re-evaluated each time the caller iterates them. A column counts as hideable only when
		// it is both unselectable and allowed to be unselected. Variables also must not be
		// embedded. Returns true when any of the three has at least one item.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool ShouldGenerateRuntimeColumnSelection(out IEnumerable<AttributeNode> hideableAtts, out IEnumerable<VariableNode> hideableVars, out IEnumerable<SDTVariableNode> hideableSDTVars)
		{
            hideableAtts = GetChildByType<GridColumnsNode>().GetChildrenByType<AttributeNode>().Where(att => att.UnselectableInGrid && att.AllowedToUnselectInGrid);
            hideableVars = GetChildByType<GridColumnsNode>().GetChildrenByType<VariableNode>().Where(var => var.UnselectableInGrid && !var.IsEmbeddedVariable() && var.AllowedToUnselectInGrid);
            hideableSDTVars = GetChildByType<GridColumnsNode>().GetChildrenByType<SDTVariableNode>().Where(var => var.UnselectableInGrid && var.AllowedToUnselectInGrid);
            return !hideableAtts.IsEmpty() || !hideableVars.IsEmpty() || !hideableSDTVars.IsEmpty();
		}
		// Writes the Load-event initialization of every combo column, passing an empty string and
		// null as the remaining arguments.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void LoadComboActions(StringBuilder sb)
		{
			foreach (IInitialize combo in this.SelectElements("Columns/Combo"))
			{
				sb.Write(combo.Initialize(string.Empty, Event_Type.Load, null));
			}
		}
		// Lazily yields only Columns/Variable children whose SDT is a collection item and whose
		// SaveSettings is set. Variables without an SDT are skipped.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override IEnumerable<IGridVariableNode> GetMultirowSDTVariables()
		{
			foreach (VariableNode variable in this.SelectElements("Columns/Variable"))
			{
				SdtNode sdtRef = variable.SdtNode;
				
				if (sdtRef != null)
				{
					if (sdtRef.CollectionItem && variable.SaveSettings)
					{
						yield return variable;
					}
				}
			}
		}
		// Builds a new collection on each access from the Columns/Variable children, so changes to
		// the returned collection do not affect the node.
		internal override BaseCollection<IGridVariableNode> GridVariables
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				BaseCollection<IGridVariableNode> variables = new BaseCollection<IGridVariableNode>();
				foreach (VariableNode variable in this.SelectElements("Columns/Variable"))
				{
					variables.Add(variable);
				}
				return variables;
			}
		}
		// Same pattern as GridVariables, over Columns/SDTVariable children.
		internal override BaseCollection<IGridSDTVariableNode> GridSDTVariables
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				BaseCollection<IGridSDTVariableNode> variables = new BaseCollection<IGridSDTVariableNode>();
				foreach (SDTVariableNode variable in this.SelectElements("Columns/SDTVariable"))
				{
					variables.Add(variable);
				}
				return variables;
			}
		}
		// Same pattern over Columns/Attribute children; the local name says variables but the
		// items are attributes.
		internal override BaseCollection<IGridAttributeNode> GridAttributes
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				BaseCollection<IGridAttributeNode> variables = new BaseCollection<IGridAttributeNode>();
				foreach (AttributeNode variable in this.SelectElements("Columns/Attribute"))
				{
					variables.Add(variable);
				}
				return variables;
			}
		}
		// The path is a union of action and combo columns, so both kinds appear in one collection
		// in the order SelectElements returns them.
		internal override BaseCollection<IInitialize> InGridActions
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				BaseCollection<IInitialize> actions = new BaseCollection<IInitialize>();
				foreach (IInitialize combo in this.SelectElements("Columns/Action | Columns/Combo"))
				{
					actions.Add(combo);
				}
				return actions;
			}
		}
		// Always true: this grid handles order selection itself through its OrderByUC control and
		// order variables.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override bool HandlesOrderSelectionInGrid()
		{
			return true;
		}
		// Emits nothing unless the columns or the row have conditional classes. With row classes,
		// each condition becomes a Case branch that applies its class, and Otherwise applies no
		// row class. For example, two conditions give two Case branches plus Otherwise. With only
		// cell classes, the child code is emitted once with a null row class.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal override void AppendSpecificLoadCode(StringBuilder sb)
		{
		    GridColumnsNode columns = GetChildByType<GridColumnsNode>();
		    if (HasConditionalRowOrCellClasses(columns))
		    {
		        if (HasConditionalRowClasses())
		        {
		            sb.WriteLine("Do Case");
		            foreach (Jalnora.SELDAZO.Common.Types.ConditionalThemeClass ctc in ConditionalRowClasses.ConditionalClasses)
		            {
		                sb.WriteLine("Case " + ctc.Condition); 
		                AppendChildConditionalClassCodeForRowClass(sb, ctc.ClassName);
		            }
		            sb.WriteLine("Otherwise");
		            // The Otherwise branch still emits the child cell-class code, so cells keep
		            // their conditional classes when no row condition matches.
		            AppendChildConditionalClassCodeForRowClass(sb, null);
		            sb.WriteLine("EndCase");
		        }
		        else
		        {
		            AppendChildConditionalClassCodeForRowClass(sb, null);
		        }
		    }
		}
	}
	#endregion
}
