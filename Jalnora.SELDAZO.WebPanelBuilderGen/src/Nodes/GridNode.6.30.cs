/*
 * Supplies the extra form variables a grid node needs when its web panel is generated, as one part
 * of the partial GridNode class. The class attributes declare the variables, controls and methods
 * generated for each grid, and each name pattern holds an {InternalName} placeholder.
 * ObtainObjectVariables returns Variable objects tagged with the same keys the attributes use.
 * Variables from aiy(varPart) come first, then up to four groups (order-by, totals, column
 * filters, export), each gated by a check on the grid. The method is a lazy iterator, so these
 * checks run only as the caller enumerates the result.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Drawing.Design;

using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.Properties;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.DesktopGenerators;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Options;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.KB.Options;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.Common.BusinessComponent;
using Jalnora.SELDAZO.Common.Reference;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;

using Artech.Architecture.Common.Framework;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Outputter;
using Artech.Architecture.Common.Generator;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.UI.Framework.Designers;
using Artech.Architecture.Common.Navigation;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Policies;
using Artech.Architecture.Common.Events;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Helpers;
using Artech.GXplorer.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each key in these attributes, such as "GridOrders" or "ErrorMesasge", is the same string
	// passed to FormVariable in ObtainObjectVariables, so a key must match exactly in both places.
	// The pattern gives the generated name; for example, "ErrorMesasge" maps to
	// ExcelErr_{InternalName}, not to a name built from the key.
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("GridTotal", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Long, @"GridTotal_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinitionAttribute("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("GridTotals", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Long, @"GridTotals_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("GridOrders", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Long, @"GridOrders_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("ColumnFilterSections", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Panel, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Long, @"ColumnFilterSections_{InternalName}", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("SelectedOrderBy", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Long, @"SelectedOrderBy_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("GridOrder", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Long, @"GridOrder_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("GridColumns", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Long, @"GridColumns_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ErrorMesasge", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Long, @"ExcelErr_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("GridColumn", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Long, @"GridColumn_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute("ExcelFileName", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Long, @"ExcelFileName_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("ExportControl", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Panel, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Long, @"Export_{InternalName}", false)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("HideShowColumns", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.DeclarationOrEvent, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Long, @"'E_HideShowColumns({InternalName})'", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("OnLineActivateSubroutine", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.DeclarationOrEvent, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Short, @"'U_OnLineActivate({InternalName})'", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("OnLineActivateEvent", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.CallOrEvent, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Long, @"{InternalName}.OnLineActivate", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("SelectColumns", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.CallOrEvent, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Long, @"'E_SelectColumns({InternalName})'", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("OrderByUCClick", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.CallOrEvent, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Long, @"OrderByUC_{InternalName}.OrderByChanged", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("OrderByUC", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Panel, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Long, @"OrderByUC_{InternalName}", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("GridTotalsUC", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Panel, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Long, @"GridTotalsUC_{InternalName}", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("GridFiltersUC", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Panel, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Long, "GridFiltersUC_{InternalName}", false)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("ExportEvent", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.CallOrEvent, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Long, @"'Export_{InternalName}'", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("SwitchToGridView", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.CallOrEvent, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Longest, @"'ToggleContentView_{InternalName}'", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDefAttribute("SelectColumns", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Panel, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Long, "K2BSelectColumns{InternalName}", false)]
	public partial class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IGenerateObject
	{
        // This is an explicit interface implementation, so it is reachable only through an
        // IVariablesGenerator reference. Because it uses yield return, nothing runs until
        // enumeration starts. If every check below is false, only the variables from aiy(varPart)
        // are produced.
        IEnumerable<FormVariable> IVariablesGenerator.ObtainObjectVariables(Variable varPart)
        {
			// These variables are yielded before the grid-specific groups, so consumers see them
			// first in the sequence.
			foreach (FormVariable inheritedVariable in aiy(varPart))
			{
				yield return inheritedVariable;
			}

			// The order-by group adds three variables: the selected order as VARCHAR, the
			// K2BGridOrders collection, and one item of it. The group is emitted only when the
			// order-by user control is generated.
			if (ShouldGenerateOrderByUserControl())
			{
				// Each FormVariable gets a freshly constructed Variable bound to varPart. The
				// local is reassigned rather than mutated after a yield, so the objects already
				// handed out keep their own type settings.
				Variable variable = new Variable(varPart);
				variable.Type = eDBType.VARCHAR;
				yield return new FormVariable(variable, "SelectedOrderBy");
				variable = new Variable(varPart);
				// The type name is resolved against the model of the form designer part. The cast
				// requires FormDesignerPart to be a KBObjectPart; otherwise it throws
				// InvalidCastException during enumeration.
				DataType.ParseInto(((KBObjectPart)FormDesignerPart).Model, "K2BGridOrders", variable);
				yield return new FormVariable(variable, "GridOrders");
				variable = new Variable(varPart);
				// The dotted name selects the item type inside the K2BGridOrders collection,
				// giving the single-element variable used alongside the collection.
				DataType.ParseInto(((KBObjectPart)FormDesignerPart).Model, "K2BGridOrders.K2BGridOrdersItem", variable);
				yield return new FormVariable(variable, "GridOrder");
			}
			// Totals are added only when the grid has aggregations. As with orders, the collection
			// type is yielded first and then its Column item type.
			if (GridContainsAggregations())
			{
				Variable variable = new Variable(varPart);
				DataType.ParseInto(((KBObjectPart)FormDesignerPart).Model, "K2BGridTotals", variable);
				yield return new FormVariable(variable, "GridTotals");
				variable = new Variable(varPart);
				DataType.ParseInto(((KBObjectPart)FormDesignerPart).Model, "K2BGridTotals.Column", variable);
				yield return new FormVariable(variable, "GridTotal");
			}
			// The column-filter group follows the same collection-then-item pattern, using
			// K2BGridColumnInfo and K2BGridColumnInfo.Column.
			if (GridContainsColumnFilters())
			{
				Variable variable = new Variable(varPart);
				DataType.ParseInto(((KBObjectPart)FormDesignerPart).Model, "K2BGridColumnInfo", variable);
				yield return new FormVariable(variable, "GridColumns");
				variable = new Variable(varPart);
				DataType.ParseInto(((KBObjectPart)FormDesignerPart).Model, "K2BGridColumnInfo.Column", variable);
				yield return new FormVariable(variable, "GridColumn");
			}
			// The export variables depend on two conditions: export must be generated, and the
			// spreadsheet must not be returned in the HTTP response.
			if (ShouldGenerateExport())
			{
				// The cast requires ExportGenerator to be an ExportGenerator instance. When
				// IncludeInHttpResponse is true, no export variables are added at all.
				if (!((ExportGenerator)ExportGenerator).ExportSpreadSheet.IncludeInHttpResponse)
				{
					var variable = new Variable(varPart);
					// The variable is typed through the GeneXus Url domain looked up in the same
					// model, rather than through a raw eDBType.
					variable.DomainBasedOn = Domain.Get(((KBObjectPart)FormDesignerPart).Model, new QualifiedName("GeneXus", "Url"));
					yield return new FormVariable(variable, "ExcelFileName");
					variable = new Variable(varPart);
					// The raw type code and a length of 512 are set directly on the variable; no
					// domain is used for it.
					variable.Type = (eDBType)13;
					variable.Length = 512;
					// The key keeps the attribute's spelling "ErrorMesasge", which is what links
					// this variable to the ExcelErr_{InternalName} name.
					yield return new FormVariable(variable, "ErrorMesasge");
				}
			}
		}
	}
}
