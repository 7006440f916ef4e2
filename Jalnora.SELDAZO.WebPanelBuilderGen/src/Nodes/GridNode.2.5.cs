/*
 * Describes a grid node for a web panel builder. The class attributes register a node type called
 * "Grid" whose caption comes from its InternalName. They also declare the events, subroutines,
 * controls and variables the node contributes, each with a name pattern built around the
 * {InternalName} placeholder, such as "GridOrders_{InternalName}" or
 * "'E_SelectColumns({InternalName})'". GridNode extends BaseGridNode and implements several
 * generator, grid and security interfaces. Its one override is queried per declared method and
 * decides whether that method's user parameters are kept. It singles out the two events raised by
 * the ExtendedGridUC control and passes every other method through to the base class.
 */
using System;
using System.Runtime.CompilerServices;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Errors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.UI.Framework.UiTypes;
using Artech.Common.Framework;
using Artech.Common.Framework.Help;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Artech.Common.Messages;
using Artech.Common.Objects.Properties;
using Artech.Core.UI.Helpers;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Collections;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.Events;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common.Properties;
using Artech.Genexus.Common.Properties.HTMLSFL;
using Artech.Genexus.Common.Resources;
using Artech.Genexus.Common.TableHistory;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.Types.Collections;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.Importation;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.Common.Models;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Udm.Framework;
using Artech.Udm.Framework.Attributes;
using Artech.Udm.Framework.Expressions;
using Artech.Udm.Framework.Expressions.Functions;
using Artech.Udm.Framework.Handoff;
using Artech.Udm.Framework.Helpers;
using Artech.Udm.Framework.References;
using Artech.Udm.Framework.Utils;
using LanviRa.Resources;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common.Utils.WP;
using Artech.Common.Framework.Pane;
using Jalnora.SELDAZO.Common.Models.Boxes;
using Jalnora.SELDAZO.ObjectDesigner.Resources;
using Jalnora.SELDAZO.Common.Nodes;
using Jalnora.SELDAZO.Common.Nodes.Forms;
using Artech.Common.Forms;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// A grid.
	/// </summary>
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.PublicUserObject, "'ToggleContentView_{InternalName}'", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Sub, MethodVisibilityType_Enum.Private, "'U_OnLineActivate({InternalName})'", true)]
	[ControlDef("SelectColumns", ControlType_Enum.Attribute, ControlVisibilityType_Enum.Public, "K2BSelectColumns{InternalName}", false)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "{InternalName}.OnLineActivate", true)]
	[ControlDef("ExtendedGridUC", ControlType_Enum.Attribute, ControlVisibilityType_Enum.Public, "ExtendedGridUC_{InternalName}", false)]
	[ControlDef("ExportToCsvControl", ControlType_Enum.Attribute, ControlVisibilityType_Enum.Public, "ExportToCsv_{InternalName}", false)]
	[ControlDef("ImportFromCsvCtl", ControlType_Enum.Attribute, ControlVisibilityType_Enum.Public, "ImportFromCsvControl_{InternalName}", false)]
	[ControlDef("OrderByUC", ControlType_Enum.Attribute, ControlVisibilityType_Enum.Public, "ExtendedGridUC_{InternalName}", false)]
	[ControlDef("ExportControl", ControlType_Enum.Attribute, ControlVisibilityType_Enum.Public, "Export_{InternalName}", false)]
	[MethodDef("ApplyGridConfiguration", MethodType_Enum.Sub, MethodVisibilityType_Enum.Public, "'E_ApplyGridConfiguration({InternalName})'", true)]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'Export_{InternalName}'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ImportFromCsv_{InternalName}'", true)]
	[MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ExportToCsv_{InternalName}'", true)]
	[MethodDef("ColumnOrderChanged", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Sub, MethodVisibilityType_Enum.Public, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Sub, MethodVisibilityType_Enum.Public, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'E_SelectColumns({InternalName})'", true)]
	[VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.Public, "SelectedColumnOrder_{InternalName}", true)]
	[VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.Public, "GridMetadataActionGroup_{InternalName}", true)]
	[VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.Public, "GridMetadataColumnGroup_{InternalName}", true)]
	[VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.Public, "GridMetadataColumn_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Public, "GridOrders_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Public, "GridOrder_{InternalName}", true)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.Attribute, ControlVisibilityType_Enum.Public, "ColumnFilterSections_{InternalName}", false)]
	[ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.Attribute, ControlVisibilityType_Enum.Public, "FreezeColumnTitlesContainer_{InternalName}", false)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Public, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridMetadata", VariableVisibilityType_Enum.Public, "GridMetadata_{InternalName}", true)]
	[VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Public, "FreezeColumnTitles_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Public, "ExcelFileName_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Public, "ExcelErr_{InternalName}", true)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject, IVariablesDefinitionGenerator
	{
		// The runtime keeps this method as a separate call rather than inlining it into callers,
		// so it always appears as its own frame in stack traces and profiling.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool KeepUserParameters(MethodDefAttribute method)
		{
			// Both names match MethodDef entries on this class whose event patterns target the
			// ExtendedGridUC_{InternalName} control: OrderByChanged and ColumnOrderChanged. The C#
			// string == operator compares ordinally and is case-sensitive. So a MethodDefAttribute
			// whose Name is "OrderByUCClick" takes this branch, while one named "orderbyucclick"
			// or "OrderByChanged" does not and falls through to the base class. Renaming either
			// MethodDef entry without updating this check would silently send that event down the
			// base path.
			if (method.Name == "OrderByUCClick" || method.Name == "ColumnOrderChanged")
			{
				// For these two events the answer is fixed at true, and the base implementation is
				// not consulted at all, whatever it would have returned.
				return true;
			}

			// Every other declared method, for example "ExportEvent", "SelectColumns" or
			// "ApplyGridConfiguration", gets exactly the base class's answer. This override
			// therefore only ever widens the set of methods answering true and never turns a base
			// true into false.
			return base.KeepUserParameters(method);
		}
	}
}
