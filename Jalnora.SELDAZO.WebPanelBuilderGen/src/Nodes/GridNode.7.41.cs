/*
 * Describes one grid node for the web panel builder. The attributes declare the controls,
 * variables and events it can generate, and the class supplies those variables. The variable
 * iterator yields whatever the base class yields first. It then adds order-by, totals,
 * column-filter and export variables, each group only when its feature is active for this grid.
 * Conditional column classes come from an external provider when one can be created.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Design;
using System.Xml.Serialization;

using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Description;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common;
using Jalnora.Common.Collections;
using Jalnora.Common.Diagnostics;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Objects.WebPanel;
using Jalnora.Udm.Framework;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Localization;
using Jalnora.SELDAZO.Common.ObjectProperties;
using Jalnora.SELDAZO.Common.UI;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Model;
using Jalnora.SELDAZO.WebPanelBuilderGen.CodeGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Controls;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The first argument of each VariableDef below ("SelectedOrderBy", "GridOrders", "GridTotal"
	// and so on) matches the name passed to a FormVariable in GetVariables. Renaming one side
	// without the other breaks that pairing. Each name template embeds {InternalName}, so the
	// generated names are tied to this node's name.
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible=true, InternalNameDescription="Name", CaptionProperties="InternalName")]
    [ControlDef("GridFiltersUC", ControlType_Enum.Decorative, ControlVisibilityType_Enum.InternalVisible, "GridFiltersUC_{InternalName}", false)]
    [ControlDef("GridTotalsUC", ControlType_Enum.Decorative, ControlVisibilityType_Enum.InternalVisible, "GridTotalsUC_{InternalName}", false)]
    [ControlDef("ColumnFilterSections", ControlType_Enum.Decorative, ControlVisibilityType_Enum.InternalVisible, "ColumnFilterSections_{InternalName}", false)]
    [ControlDef("SelectColumns", ControlType_Enum.Decorative, ControlVisibilityType_Enum.InternalVisible, "SELDAZOSelectColumns{InternalName}", false)]
    [ControlDef("OrderByUC", ControlType_Enum.Decorative, ControlVisibilityType_Enum.InternalVisible, "OrderByUC_{InternalName}", false)]
    [ControlDef("ExportControl", ControlType_Enum.Decorative, ControlVisibilityType_Enum.InternalVisible, "Export_{InternalName}", false )]

    [VariableDef("ErrorMesasge", VariableVisibilityType_Enum.InternalVisible, "ExcelErr_{InternalName}", true)]
    [VariableDef("ExcelFileName", VariableVisibilityType_Enum.InternalVisible, "ExcelFileName_{InternalName}", true)]
    [VariableDef("GridTotal", VariableVisibilityType_Enum.InternalVisible, "GridTotal_{InternalName}", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.InternalVisible, "GridColumns_{InternalName}", true)]
    [VariableDef("GridTotals", VariableVisibilityType_Enum.InternalVisible, "GridTotals_{InternalName}", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.InternalVisible, "GridColumn_{InternalName}", true)]
    [VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.InternalVisible, "SelectedOrderBy_{InternalName}", true)]
    [VariableDef("GridOrder", VariableVisibilityType_Enum.InternalVisible, "GridOrder_{InternalName}", true)]
    [VariableDef("GridOrders", VariableVisibilityType_Enum.InternalVisible, "GridOrders_{InternalName}", true)]

    [MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.InternalVisible, "'Export_{InternalName}'", true)]
    [MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.InternalVisible, "OrderByUC_{InternalName}.OrderByChanged", true)]

    [MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.InternalVisible, "{InternalName}.OnLineActivate", true)]
    [MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ToggleContentView_{InternalName}'", true)]
    [MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.InternalVisible, "'E_SelectColumns({InternalName})'", true)]
    [MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_OnLineActivate({InternalName})'", true)]
    [MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.InternalVisible, "'E_HideShowColumns({InternalName})'", true)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses, IGrid, IGenerateObject
	{
    	#region Variables
		// A lazy filter over GridVariables that keeps a variable when it is a selected key or
		// should show in the selected grid. Nothing is cached, so every enumeration walks
		// GridVariables again and reflects its current contents.
		protected virtual IEnumerable<IGridVariableNode> SelectedGridDefinitionVariables 
		{
			get
			{
				foreach (IGridVariableNode variable in GridVariables)
				{
					if (variable.IsSelectedKey() || variable.ShouldShowInSelectedGrid())
						yield return variable;
				}
			}
		}

		// An iterator, so the feature checks run only when the caller enumerates, not when the
		// method is called. The output order is fixed: base variables, then order-by, totals,
		// column filters and export. Each group is checked on its own, so a grid with only
		// aggregations yields base variables plus GridTotals and GridTotal.
		IEnumerable<FormVariable> IVariablesGenerator.GetVariables(Variable varPart)
		{
			foreach (FormVariable baseVariable in base.GetVariables(varPart))
				yield return baseVariable;

			if (ShouldGenerateOrderByUserControl())
			{
				// The selected order is a plain VARCHAR scalar, with no SDT type and no length set
				// here.
				yield return new FormVariable(new Variable(varPart) { Type = eDBType.VARCHAR }, "SelectedOrderBy");

				// The order-by collection and its item use SDT types. The item type is addressed
				// as "Collection.Item" so that GridOrder can hold one element of GridOrders.
				Variable gridOrders = new Variable(varPart);
				SELDAZOVariableHelper.SetSDTType(KBObject.Model, "SELDAZOGridOrders", gridOrders);
				yield return new FormVariable(gridOrders, "GridOrders");

				Variable gridOrder = new Variable(varPart);
				SELDAZOVariableHelper.SetSDTType(KBObject.Model, "SELDAZOGridOrders.SELDAZOGridOrdersItem", gridOrder);
				yield return new FormVariable(gridOrder, "GridOrder");
			}

			if (GridContainsAggregations())
			{
				// Totals follow the same collection-and-item pattern, using "SELDAZOGridTotals"
				// and its "Column" member.
				Variable gridTotals = new Variable(varPart);
				SELDAZOVariableHelper.SetSDTType(KBObject.Model, "SELDAZOGridTotals", gridTotals);
				yield return new FormVariable(gridTotals, "GridTotals");

				Variable gridTotal = new Variable(varPart);
				SELDAZOVariableHelper.SetSDTType(KBObject.Model, "SELDAZOGridTotals.Column", gridTotal);
				yield return new FormVariable(gridTotal, "GridTotal");
			}

			if (GridContainsColumnFilters())
			{
				// Column-filter info follows the same pattern, using "SELDAZOGridColumnInfo" and
				// its "Column" member.
				Variable gridColumns = new Variable(varPart);
				SELDAZOVariableHelper.SetSDTType(KBObject.Model, "SELDAZOGridColumnInfo", gridColumns);
				yield return new FormVariable(gridColumns, "GridColumns");

				Variable gridColumn = new Variable(varPart);
				SELDAZOVariableHelper.SetSDTType(KBObject.Model, "SELDAZOGridColumnInfo.Column", gridColumn);
				yield return new FormVariable(gridColumn, "GridColumn");
			}

			// Both conditions must hold. When export is enabled but ExportGenerator has no
			// procedure name, neither ExcelFileName nor ErrorMesasge is produced.
			if (ShouldGenerateExport() && !string.IsNullOrEmpty(ExportGenerator.ProcedureName))
			{
				Variable excelFileName = new Variable(varPart);
				// The file name variable takes its type from the GeneXus Url domain rather than
				// from an explicit eDBType.
				excelFileName.DomainBasedOn = Domain.Get(KBObject.Model, new QualifiedName("GeneXus", "Url"));
				yield return new FormVariable(excelFileName, "ExcelFileName");

				// The error text variable is a LONGVARCHAR with length 512.
				yield return new FormVariable(new Variable(varPart) { Type = eDBType.LONGVARCHAR, Length = 512 }, "ErrorMesasge");
			}
		}
		#endregion

		#region Implementation of IGetAvailableConditionalColumnClasses Members

		/// <summary>
		/// Gets a list of class names are available to be added in the grid view as conditional columns 
		/// </summary>
		/// <returns>String list</returns>
		public Dictionary<string, EventHandler> GetAvailableConditionalColumnClasses()
		{
			// The provider can be null. In that case an empty dictionary is returned, so callers
			// can always enumerate the result without a null check.
			IExternalGridColumnsProvider providers = SELDAZOContext.Current.CreateExternalProvider<IExternalGridColumnsProvider>();
			return (providers == null) ? new Dictionary<string, EventHandler>() : providers.GetAvailableConditionalColumnClasses();
		}
		#endregion
	}
}
