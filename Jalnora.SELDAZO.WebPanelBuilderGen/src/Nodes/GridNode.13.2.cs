/*
 * Supplies the form variables a grid node adds to its web panel by extending the variables the
 * base grid class already produces. The single iterator first passes through the base variables,
 * then appends more depending on the node's settings: an order-by value, grid order collection and
 * item variables for the ExtendedBF web form generator, the variables each active export generator
 * asks for, and a flag for freezing column titles. Each new variable is created from the
 * generation context, given a default description, typed, and yielded under a logical name that
 * the class attributes map to a generated name such as "SelectedOrderBy_{InternalName}".
 */
using System;
using System.Collections.Generic;

using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator.BuildPart;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.Entities.QueryComponents;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Properties;
using Artech.Genexus.Common.Parts;
using LanviRa.Utils;

using Jalnora.SELDAZO.Common;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner.Tasks;
using System.Collections;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Provides code generation services for node Grid
	/// </summary>
	[NodeDefinition(
		"Grid",
		false,
		"LanviRa.Resources.Icons, Grid",
		typeof(LanviRa.Resources.Icons),
		InternalNameVisible = true,
		InternalNameDescription = "Name",
		CaptionProperties = "InternalName",
		ManagesChildrenSet = true )]
	[MethodDef("SwitchToGridView", MethodType.Out, MethodVisibilityType.NotUsedOut, "'ToggleContentView_{InternalName}'")]
	[ControlDef("SelectColumns", ControlType.User, ControlVisibilityType.Internal, "K2BSelectColumns{InternalName}")]
	[MethodDef("OnLineActivateSubroutine", MethodType.In, MethodVisibilityType.Event, "'U_OnLineActivate({InternalName})'")]
	[MethodDef("OnLineActivateEvent", MethodType.Out, MethodVisibilityType.Internal, "{InternalName}.OnLineActivate")]
	[ControlDef("ExtendedGridUC", ControlType.User, ControlVisibilityType.Internal, "ExtendedGridUC_{InternalName}")]
	[ControlDef("ExportToCsvControl", ControlType.User, ControlVisibilityType.Internal, "ExportToCsv_{InternalName}")]
	[ControlDef("ImportFromCsvCtl", ControlType.User, ControlVisibilityType.Internal, "ImportFromCsvControl_{InternalName}")]
	[ControlDef("OrderByUC", ControlType.User, ControlVisibilityType.Internal, "ExtendedGridUC_{InternalName}")]
	[MethodDef("ApplyGridConfiguration", MethodType.In, MethodVisibilityType.Internal, "'E_ApplyGridConfiguration({InternalName})'")]
	[MethodDef("ExportEvent", MethodType.Out, MethodVisibilityType.Internal, "'Export_{InternalName}'")]
	[MethodDef("OrderByUCClick", MethodType.Out, MethodVisibilityType.Internal, "ExtendedGridUC_{InternalName}.OrderByChanged")]
	[MethodDef("ImportFromCsv", MethodType.Out, MethodVisibilityType.Internal, "'ImportFromCsv_{InternalName}'")]
	[MethodDef("ExportToCsvEvent", MethodType.Out, MethodVisibilityType.Internal, "'ExportToCsv_{InternalName}'")]
	[MethodDef("ColumnOrderChanged", MethodType.Out, MethodVisibilityType.Internal, "ExtendedGridUC_{InternalName}.ColumnOrderChanged")]
	[MethodDef("HideShowColumns", MethodType.In, MethodVisibilityType.Internal, "'E_HideShowColumns({InternalName})'")]
	[MethodDef("ApplyFreezeColumnTitles", MethodType.In, MethodVisibilityType.Internal, "'E_ApplyFreezeColumnTitles({InternalName})'")]
	[MethodDef("SelectColumns", MethodType.Out, MethodVisibilityType.Internal, "'E_SelectColumns({InternalName})'")]
	[VariableDef("SelectedColumnOrder", VariableVisibilityType.Hidden, "SelectedColumnOrder_{InternalName}", true)]
	[VariableDef("GridMetadataActionGroup", VariableVisibilityType.Hidden, "GridMetadataActionGroup_{InternalName}", true)]
	[VariableDef("GridMetadataColumnGroup", VariableVisibilityType.Hidden, "GridMetadataColumnGroup_{InternalName}", true)]
	[VariableDef("GridMetadataColumn", VariableVisibilityType.Hidden, "GridMetadataColumn_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType.Hidden, "GridOrders_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType.Hidden, "GridOrder_{InternalName}", true)]
	[ControlDef("ColumnFilterSections", ControlType.User, ControlVisibilityType.Internal, "ColumnFilterSections_{InternalName}")]
	[ControlDef("FreezeColumnTitlesControlContainer", ControlType.User, ControlVisibilityType.Internal, "FreezeColumnTitlesContainer_{InternalName}")]
	[VariableDef("SelectedOrderBy", VariableVisibilityType.Hidden, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridMetadata", VariableVisibilityType.Hidden, "GridMetadata_{InternalName}", true)]
	[VariableDef("FreezeColumnTitles", VariableVisibilityType.Hidden, "FreezeColumnTitles_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType.Hidden, "ExcelFileName_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType.Hidden, "ExcelErr_{InternalName}", true)]
	[ControlDef("ExportControl", ControlType.User, ControlVisibilityType.Internal, "Export_{InternalName}")]
	public partial class GridNode : Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject, IVariablesDefinitionGenerator
	{
		#region IVariablesGenerator Members
		// Explicit interface implementation, so it is reachable only through an
		// IVariablesGenerator reference. Being an iterator, none of the conditions below are
		// evaluated until the caller enumerates, and the result follows the order of the steps:
		// base variables first, then the additions.
		IEnumerable<FormVariable> IVariablesGenerator.GetVariables(IVariablesGenerationContext varPart)
		{
			foreach (FormVariable baseVariable in base.GetVariables(varPart))
			{
				yield return baseVariable;
			}

			// The order-by variable depends only on ShouldGenerateOrderByUserControl, not on which
			// web form generator is used.
			if (ShouldGenerateOrderByUserControl())
			{
				Variable varPartVariable = new Variable(varPart);
				// SetDefaultDescription's result is cast back to Variable and replaces the local,
				// so later settings apply to the returned instance.
				varPartVariable  = (Variable)Variables.SetDefaultDescription(varPartVariable);
				// A plain VARCHAR holds the selected order, unlike the order variables below,
				// which take structured types.
				varPartVariable.Type = eDBType.VARCHAR;

				yield return new FormVariable(varPartVariable, "SelectedOrderBy");
			}

			// Repeats the order-by check, so GridOrders and GridOrder only ever appear together
			// with SelectedOrderBy; with ExtendedBF and the order-by control enabled, three order
			// variables are yielded in all, otherwise at most one.
			if (RootNode.WebFormGenerator == WebFormGenerators_Enum.ExtendedBF && ShouldGenerateOrderByUserControl())
			{
				Variable varOrders = new Variable(varPart);
				varOrders = (Variable)Variables.SetDefaultDescription(varOrders);
				// The type is set by parsing the type name against the designer model rather than
				// by assigning an eDBType.
				DataType.ParseInto(FormDesignerPart.Model, "K2BGridOrders", varOrders);

				yield return new FormVariable(varOrders, "GridOrders");

				Variable varOrder = new Variable(varPart);
				varOrder = (Variable)Variables.SetDefaultDescription(varOrder);
				// The dotted name selects the item type inside K2BGridOrders, so this variable
				// holds a single entry of the GridOrders collection.
				DataType.ParseInto(FormDesignerPart.Model, "K2BGridOrders.K2BGridOrdersItem", varOrder);

				yield return new FormVariable(varOrder, "GridOrder");
			}

			// Generators whose ShouldBeGenerated is false add nothing; each active one adds one
			// variable per entry in its CallerObjectVariables.
			foreach (ImportExportGenerator gen in ExportGenerators.List)
			{
				if (gen.ShouldBeGenerated)
				{
					// Item1 is the variable definition; Item2 is passed through unchanged as the
					// third FormVariable argument.
					foreach ((VariableDefinition, bool) kvDef in gen.CallerObjectVariables)
					{
						Variable genVariable = new Variable(varPart);
						genVariable = (Variable)Variables.SetDefaultDescription(genVariable);
						// The definition's settings are applied onto the freshly created variable,
						// which then takes its logical name from NameNoAmp.
						kvDef.Item1.ToVariable(genVariable);

						yield return new FormVariable(genVariable, kvDef.Item1.NameNoAmp, kvDef.Item2);
					}
				}
			}

			// A boolean variable is added only when the freeze column titles UI is included; the
			// class attributes map it to "FreezeColumnTitles_{InternalName}".
			if (this.IncludeFreezeColumnTitlesUI)
			{
				Variable varFctBol = new Variable(varPart);
				varFctBol = (Variable)Variables.SetDefaultDescription(varFctBol);
				varFctBol.Type = eDBType.BOOLEAN;

				yield return new FormVariable(varFctBol, "FreezeColumnTitles");
			}
		}
		#endregion
	}
}
