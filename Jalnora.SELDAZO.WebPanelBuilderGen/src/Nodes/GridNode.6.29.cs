/*
 * Builds the working variables a grid node needs in a generated web panel, and picks the grid
 * columns that belong in the selected grid. GenerateGridVariables is a lazy iterator. It pairs
 * each new Variable, created in the caller's VariablesPart, with a logical name matching one of
 * the VariableDef attributes on the class. The per-column variables come first. Then come optional
 * groups for the order-by control, aggregated totals, column filters and export, each added only
 * when its feature check passes. GetSelectedGridVariables filters GridVariables down to key
 * columns and columns shown in the selected grid.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using LanviRa.Utils;

using Jalnora.Common.Properties;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Helpers.StructureRelationships;
using Jalnora.Common.Helpers.Types;
using Jalnora.Common.Helpers.Docs;
using Jalnora.Common.Messages;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Controls;
using Jalnora.Common.Controls.Winform;
using Jalnora.Common.Controls.Winform.ContextMenu;
using Jalnora.Common.Controls.Winform.ExtendedProperties;
using Jalnora.Common.Controls.Winform.ExtendedProperties.Editors;
using Jalnora.Common.Controls.Winform.ExtendedProperties.Editors.ContainerEditorDialogs;
using Jalnora.Common.Controls.Winform.ObjectList;
using Jalnora.Common;
using Jalnora.Common.Collections;
using Jalnora.Common.Framework;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Framework.Organization;
using Jalnora.Common.Framework.References;
using Jalnora.Common.Framework.Selection;
using Jalnora.Common.Framework.Services;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Data;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Helpers.Descriptors;
using Jalnora.Architecture.Common.Helpers;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.UI.Framework.Helpers;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Genexus.Common;
using Jalnora.Udm.Framework;
using Variable = Jalnora.Genexus.Common.Variable;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Properties.Custom;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each Name here must match, character for character, a name string passed to FormVariable in
	// GenerateGridVariables, including the spelling "ErrorMesasge". Each mask embeds the node's
	// InternalName, so a grid named Orders would get GridOrders_Orders for the GridOrders
	// variable.
	[VariableDef(Name="ErrorMesasge", 			Visibility=VariableVisibilityType_Enum.Private, VariableNameMask = "ExcelErr_{InternalName}", Stateful = true)]
	[VariableDef(Name="ExcelFileName", 			Visibility=VariableVisibilityType_Enum.Private, VariableNameMask = "ExcelFileName_{InternalName}", Stateful = true)]
	[VariableDef(Name="GridColumns", 			Visibility=VariableVisibilityType_Enum.Private, VariableNameMask = "GridColumns_{InternalName}", Stateful = true)]
	[VariableDef(Name="GridColumn", 			Visibility=VariableVisibilityType_Enum.Private, VariableNameMask = "GridColumn_{InternalName}", Stateful = true)]
	[VariableDef(Name="GridOrders", 			Visibility=VariableVisibilityType_Enum.Private, VariableNameMask = "GridOrders_{InternalName}", Stateful = true)]
	[VariableDef(Name="GridOrder", 				Visibility=VariableVisibilityType_Enum.Private, VariableNameMask = "GridOrder_{InternalName}", Stateful = true)]
	[VariableDef(Name="GridTotal", 				Visibility=VariableVisibilityType_Enum.Private, VariableNameMask = "GridTotal_{InternalName}", Stateful = true)]
	[VariableDef(Name="GridTotals", 			Visibility=VariableVisibilityType_Enum.Private, VariableNameMask = "GridTotals_{InternalName}", Stateful = true)]
	[VariableDef(Name="SelectedOrderBy", 			Visibility=VariableVisibilityType_Enum.Private, VariableNameMask = "SelectedOrderBy_{InternalName}", Stateful = true)]

	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons),
		InternalNameVisible = true,
		InternalNameDescription = "Name",
		ManagesChildrenSet = true,
		CaptionProperties = "InternalName")]
	[MethodDef(Name = "HideShowColumns", Visibility = MethodVisibilityType_Enum.Private, Type = MethodType_Enum.Subroutine, DefinitionMask = "'E_HideShowColumns({InternalName})'", UsesInternalName = true)]
	[ControlDef(Name = "ColumnFilterSections", Type = ControlType_Enum.Placeholder, Visibility = ControlVisibilityType_Enum.Private, ControlInterfaceMask = "ColumnFilterSections_{InternalName}", ActAsControlContainer = false)]
	[MethodDef(Name = "OnLineActivateSubroutine", Visibility = MethodVisibilityType_Enum.Public, Type = MethodType_Enum.Subroutine, DefinitionMask = "'U_OnLineActivate({InternalName})'", UsesInternalName = true)]
	[MethodDef(Name = "OnLineActivateEvent", Visibility = MethodVisibilityType_Enum.Private, Type = MethodType_Enum.Event, DefinitionMask = "{InternalName}.OnLineActivate", UsesInternalName = true)]
	[MethodDef(Name = "SelectColumns", Visibility = MethodVisibilityType_Enum.Private, Type = MethodType_Enum.Event, DefinitionMask = "'E_SelectColumns({InternalName})'", UsesInternalName = true)]
	[MethodDef(Name = "OrderByUCClick", Visibility = MethodVisibilityType_Enum.Private, Type = MethodType_Enum.Event, DefinitionMask = "OrderByUC_{InternalName}.OrderByChanged", UsesInternalName = true)]
	[ControlDef(Name = "OrderByUC", Type = ControlType_Enum.Placeholder, Visibility = ControlVisibilityType_Enum.Private, ControlInterfaceMask = "OrderByUC_{InternalName}", ActAsControlContainer = false)]
	[ControlDef(Name = "GridTotalsUC", Type = ControlType_Enum.Placeholder, Visibility = ControlVisibilityType_Enum.Private, ControlInterfaceMask = "GridTotalsUC_{InternalName}", ActAsControlContainer = false)]
	[ControlDef(Name = "GridFiltersUC", Type = ControlType_Enum.Placeholder, Visibility = ControlVisibilityType_Enum.Private, ControlInterfaceMask = "GridFiltersUC_{InternalName}", ActAsControlContainer = false)]
	[MethodDef(Name = "ExportEvent", Visibility = MethodVisibilityType_Enum.Private, Type = MethodType_Enum.Event, DefinitionMask = "'Export_{InternalName}'", UsesInternalName = true)]
	[MethodDef(Name = "SwitchToGridView", Visibility = MethodVisibilityType_Enum.Protected, Type = MethodType_Enum.Event, DefinitionMask = "'ToggleContentView_{InternalName}'", UsesInternalName = true)]
	[ControlDef(Name = "SelectColumns", Type = ControlType_Enum.Placeholder, Visibility = ControlVisibilityType_Enum.Private, ControlInterfaceMask = "SELDAZOSelectColumns{InternalName}", ActAsControlContainer = false)]
	[ControlDef(Name = "ExportControl", Type = ControlType_Enum.Placeholder, Visibility = ControlVisibilityType_Enum.Private, ControlInterfaceMask = "Export_{InternalName}", ActAsControlContainer = false)]
	
	public partial class GridNode : BaseGridNode, IVariablesGenerator, Jalnora.SELDAZO.Common.IGrid, IGenerateObject
	{
		#region Variables generation
			// Nothing runs until the result is enumerated, and every enumeration creates fresh
			// Variable objects. A caller that enumerates twice gets two separate sets. The groups
			// are yielded in a fixed order: column variables, order-by, totals, column filters,
			// then export.
			public IEnumerable<FormVariable> GenerateGridVariables(VariablesPart varPart)
			{
				// Per-column variables go out before any feature group, and they are passed
				// through unchanged.
				foreach (FormVariable gridVariable in this.GenerateGridVariableNodesVariables(varPart))
					yield return gridVariable;

				// The order-by feature needs three variables: the current selection as plain text,
				// plus an order collection and a single item for iterating it.
				if (this.ShouldGenerateOrderByUserControl())
				{
					Variable varSelectedOrderBy = new Variable(varPart);
					// Only the type is set, so the length is whatever Variable defaults to.
					varSelectedOrderBy.Type = eDBType.VARCHAR;
					yield return new FormVariable(varSelectedOrderBy, "SelectedOrderBy");

					Variable varGridOrders = new Variable(varPart);
					// The type is given as an SDT name that is resolved against this object's KB
					// model, so the structured type must exist in that model.
					SDTTypeHelper.SetVariableType(this.KBObject.Model, "SELDAZOGridOrders", varGridOrders);
					yield return new FormVariable(varGridOrders, "GridOrders");

					Variable varGridOrder = new Variable(varPart);
					// The item type is addressed as "Collection.Item". This variable therefore
					// holds one element of the GridOrders collection.
					SDTTypeHelper.SetVariableType(this.KBObject.Model, "SELDAZOGridOrders.SELDAZOGridOrdersItem", varGridOrder);
					yield return new FormVariable(varGridOrder, "GridOrder");
				}

				// The totals collection and its item variable are generated only when at least one
				// grid column aggregates. Without that, no GridTotals variables exist.
				if (this.GridContainsAggregations())
				{
					// The collection itself is typed as SELDAZOGridTotals, and its item is typed
					// just below.
					Variable varGridTotals = new Variable(varPart);
					SDTTypeHelper.SetVariableType(this.KBObject.Model, "SELDAZOGridTotals", varGridTotals);
					yield return new FormVariable(varGridTotals, "GridTotals");

					Variable varGridTotal = new Variable(varPart);
					// "Column" is the item type inside SELDAZOGridTotals.
					SDTTypeHelper.SetVariableType(this.KBObject.Model, "SELDAZOGridTotals.Column", varGridTotal);
					yield return new FormVariable(varGridTotal, "GridTotal");
				}

				// Column filter support needs the full column-info collection plus one item
				// variable, following the same collection-and-item pairing as the other groups.
				if (this.GridContainsColumnFilters())
				{
					Variable varGridColumns = new Variable(varPart);
					// The collection is typed from the SELDAZOGridColumnInfo SDT in the same KB
					// model.
					SDTTypeHelper.SetVariableType(this.KBObject.Model, "SELDAZOGridColumnInfo", varGridColumns);
					yield return new FormVariable(varGridColumns, "GridColumns");

					Variable varGridColumn = new Variable(varPart);
					SDTTypeHelper.SetVariableType(this.KBObject.Model, "SELDAZOGridColumnInfo.Column", varGridColumn);
					yield return new FormVariable(varGridColumn, "GridColumn");
				}
				
				// Export variables require two things: the export feature must be enabled, and an
				// export generator must be present. If the feature is on but ExportGenerator is
				// null, nothing is yielded for export.
				if (this.ShouldGenerateExport())
				{
					if (!this.ExportGenerator.IsNull<Jalnora.SELDAZO.Common.IExport>())
					{
						Variable variableExcelFileName = new Variable(varPart);
						// The file name takes its type from the Url domain in the GeneXus module,
						// not from a raw type and length. That means it follows whatever that
						// domain defines.
						variableExcelFileName.DomainBasedOn = Domain.Get(this.KBObject.Model, new QualifiedName("GeneXus", "Url"));
						yield return new FormVariable(variableExcelFileName, "ExcelFileName");

						Variable variableErrorMessage = new Variable(varPart);
						// The error text is a long varchar capped at 512 characters.
						variableErrorMessage.Type = eDBType.LONGVARCHAR;
						variableErrorMessage.Length = 512;
						// The name string must stay "ErrorMesasge" to line up with the matching
						// VariableDef attribute on the class.
						yield return new FormVariable(variableErrorMessage, "ErrorMesasge");
					}
				}
			}

			// Yields columns in GridVariables order, lazily, keeping a column if it is a selected
			// key or should be shown in the selected grid. Because the two checks are joined by a
			// single OR, a column that is both is yielded once. An empty GridVariables gives an
			// empty sequence.
			private IEnumerable<IGridVariableNode> GetSelectedGridVariables()
			{
				foreach (IGridVariableNode var in this.GridVariables)
					if (var.IsSelectedKey() || var.ShouldShowInSelectedGrid())
						yield return var;
			}
		#endregion
	}
}
