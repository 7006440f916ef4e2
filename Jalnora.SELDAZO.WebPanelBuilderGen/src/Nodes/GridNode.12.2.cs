/*
 * Declares the designer node for a grid and lists which columns users can customize. The class
 * attributes declare the grid's variables, controls, events and subroutines. Each name embeds
 * {InternalName}, so every grid instance gets its own set of names. GetCustomizableColumns is a
 * lazy iterator. It first yields the base customizable columns. Then, if runtime column selection
 * is allowed and its generation check passes, it adds those children of the GridColumnsNode that
 * the check reported as generated. The class is partial, so the other members used here are
 * defined elsewhere in the class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using System.Xml.XPath;
using Artech.Common.Collections;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Helpers;
using Artech.Architecture.Common.Types;
using LanviRa.Utils;
using Artech.Genexus.Common.Types;
using Artech.Architecture.Common.Services;
using Jalnora.SELDAZO.Common.Utils;
using Artech.Genexus.Common.Definitions;
using Jalnora.SELDAZO.ObjectDesigner.Helpers.TypesMap;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Every name template below contains {InternalName}, which ties each generated variable,
	// control or event to this grid's internal name. OrderByUC and ExtendedGridUC share the
	// template ExtendedGridUC_{InternalName}, so both resolve to the same control name.
	// SelectColumns is declared both as an event and as a control, each with its own template.
	[NodeDefinition("Grid", false, "Grid",
		InternalNameDescription = "Name",
		InternalNameVisible = true,
		ManagesChildrenSet = true,
		CaptionProperties = "InternalName:GridSDT:LevelGridSDT"
		)]

		[VariableDefAttribute("SelectedOrderBy", VariableVisibilityType.Call, "SelectedOrderBy_{InternalName}", true)]
		[VariableDefAttribute("SelectedColumnOrder", VariableVisibilityType.Call, "SelectedColumnOrder_{InternalName}", true)]
		[VariableDefAttribute("GridMetadataColumn", VariableVisibilityType.Call, "GridMetadataColumn_{InternalName}", true)]
		[VariableDefAttribute("GridMetadataColumnGroup", VariableVisibilityType.Call, "GridMetadataColumnGroup_{InternalName}", true)]
		[VariableDefAttribute("GridMetadataActionGroup", VariableVisibilityType.Call, "GridMetadataActionGroup_{InternalName}", true)]
		[VariableDefAttribute("GridMetadata", VariableVisibilityType.Call, "GridMetadata_{InternalName}", true)]

		[VariableDefAttribute("GridOrders", VariableVisibilityType.Call, "GridOrders_{InternalName}", true)]
		[VariableDefAttribute("GridOrder", VariableVisibilityType.Call, "GridOrder_{InternalName}", true)]

		[VariableDefAttribute("FreezeColumnTitles", VariableVisibilityType.Call, "FreezeColumnTitles_{InternalName}", true)]

		[VariableDefAttribute("ExcelFileName", VariableVisibilityType.Call, "ExcelFileName_{InternalName}", true)]
		[VariableDefAttribute("ErrorMesasge", VariableVisibilityType.Call, "ExcelErr_{InternalName}", true)]

		[ControlDefAttribute("ColumnFilterSections", ControlType.WebControl, ControlVisibilityType.Call, "ColumnFilterSections_{InternalName}", false)]

		[ControlDefAttribute("FreezeColumnTitlesControlContainer", ControlType.WebControl, ControlVisibilityType.Call, "FreezeColumnTitlesContainer_{InternalName}", false)]

		[ControlDefAttribute("ExportControl", ControlType.WebControl, ControlVisibilityType.Call, "Export_{InternalName}", false)]
		[ControlDefAttribute("ImportFromCsvCtl", ControlType.WebControl, ControlVisibilityType.Call, "ImportFromCsvControl_{InternalName}", false)]
		[ControlDefAttribute("ExportToCsvControl", ControlType.WebControl, ControlVisibilityType.Call, "ExportToCsv_{InternalName}", false)]
		
		[ControlDefAttribute("OrderByUC", ControlType.WebControl, ControlVisibilityType.Call, "ExtendedGridUC_{InternalName}", false)]

		[ControlDefAttribute("ExtendedGridUC", ControlType.WebControl, ControlVisibilityType.Call, "ExtendedGridUC_{InternalName}", false)]

		[MethodDefAttribute("OnLineActivateEvent", MethodType.Event, MethodVisibilityType.Call, "{InternalName}.OnLineActivate", true)]
		[MethodDefAttribute("OnLineActivateSubroutine", MethodType.Subroutine, MethodVisibilityType.Exported, "'U_OnLineActivate({InternalName})'", true)]

		[MethodDefAttribute("OrderByUCClick", MethodType.Event, MethodVisibilityType.Call, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]

		[MethodDefAttribute("ColumnOrderChanged", MethodType.Event, MethodVisibilityType.Call, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]

		[MethodDefAttribute("ExportToCsvEvent", MethodType.Event, MethodVisibilityType.Call, "'ExportToCsv_{InternalName}'", true)]

		[MethodDefAttribute("ImportFromCsv", MethodType.Event, MethodVisibilityType.Call, "'ImportFromCsv_{InternalName}'", true)]

		[MethodDefAttribute("ExportEvent", MethodType.Event, MethodVisibilityType.Call, "'Export_{InternalName}'", true)]

		[MethodDefAttribute("SelectColumns", MethodType.Event, MethodVisibilityType.Call, "'E_SelectColumns({InternalName})'", true)]
		[ControlDefAttribute("SelectColumns", ControlType.WebControl, ControlVisibilityType.Call, "K2BSelectColumns{InternalName}", false)]

		[MethodDefAttribute("HideShowColumns", MethodType.Subroutine, MethodVisibilityType.Call, "'E_HideShowColumns({InternalName})'", true)]

		[MethodDefAttribute("ApplyGridConfiguration", MethodType.Subroutine, MethodVisibilityType.Call, "'E_ApplyGridConfiguration({InternalName})'", true)]

		[MethodDefAttribute("ApplyFreezeColumnTitles", MethodType.Subroutine, MethodVisibilityType.Call, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]

		public partial class GridNode : BaseGridNode, IGrid, IFilterContext, ICollectionView, IStandardActionsSecurity,
			IGenerateObject, IVariablesDefinitionGenerator,IVariablesGenerator

		{
		// Runs lazily, so nothing is evaluated until the result is enumerated, and each new
		// enumeration repeats the checks. Because it can yield base columns before the
		// runtime-selection checks run, a caller that stops early never triggers those checks.
		private IEnumerable<ICustomizableColumn> GetCustomizableColumns()
		{
			// Base columns are always yielded first, whatever the runtime column selection setting
			// is.
			foreach (ICustomizableColumn column in GetBaseCustomizableColumns())
				yield return column;
			// When runtime column selection is off, the result is only the base columns.
			if (GetAllowRuntimeColumnSelectionValue())
			{
				// The three out sequences are read only inside this branch, after the call returns
				// true.
				if (ShouldGenerateRuntimeColumnSelection(out IEnumerable<AttributeNode> generatedAttributes,
				                                        out IEnumerable<VariableNode> generatedVariables,
				                                        out IEnumerable<SDTVariableNode> generatedExpandableSDTVariables))
				{
					// Output follows the designer order of the grid's column children, not the
					// order of the generated sets.
					foreach (BaseDesignerNode node in GetChildByType<GridColumnsNode>().Children)
					{
						// A child is yielded only if it matches a node type and is also in the set
						// returned for that type. If its type matches but it is missing from the
						// set, evaluation moves on to the next branch. A child that matches no
						// branch is skipped.
						if (node is AttributeNode aNode && generatedAttributes.Contains(node as AttributeNode))
						{
							yield return aNode;
						}
						else if (node is VariableNode vNode && generatedVariables.Contains(node as VariableNode))
						{
							// Variable columns are yielded only when they appear in the
							// generated-variables set.
							yield return vNode;
						}
						else if (node is SDTVariableNode sdtNode && 
							generatedExpandableSDTVariables.Contains(node as SDTVariableNode))
						{
							// Expandable SDT variable columns are yielded only when they appear in
							// the set returned by the generation check.
							yield return sdtNode;
						}
					}
				}
			}
		}
	}
}
