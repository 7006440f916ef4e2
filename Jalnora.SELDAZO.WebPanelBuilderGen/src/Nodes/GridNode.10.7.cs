/*
 * Produces the variable definitions a grid node contributes to generation. The attributes on the
 * class register the node's variables, user controls, events and subroutines, each with a name
 * pattern built around {InternalName}. GetVariablesDefinition walks the node's grid variables and
 * emits a definition only for those whose type can be resolved. It then appends one VARCHAR
 * ordering variable when the grid has orders. Because the method is an iterator, none of this runs
 * until a caller enumerates the result, and it runs again on every enumeration.
 */
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.Common.Security;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Designer;
using Jalnora.SELDAZO.WebPanelBuilderGen.Designer.Interop;
using Artech.Udm.Framework;
using LanviRa.Resources;
using LanviRa.Utils;
using LanviRa.Utils.UI;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each attribute pairs an identifier with a visibility and a name pattern. Method entries also
	// say whether they are an event or a subroutine, and SwitchToGridView is the only one marked
	// Abstract rather than Private or Public. Several patterns share the
	// ExtendedGridUC_{InternalName} prefix, so both the OrderByUC and ExtendedGridUC controls and
	// the two events raised by that control refer to the same name stem.
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), CaptionProperties = "InternalName", InternalNameDescription = "Name", InternalNameVisible = true, ManagesChildrenSet = true)]
	[VariableDefAttribute("SelectedOrderBy", VariableVisibilityType_Enum.Private, "SelectedOrderBy_{InternalName}", true)]
	[ControlDefAttribute("ImportFromCsvCtl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "ImportFromCsvControl_{InternalName}", false)]
	[ControlDefAttribute("ExportToCsvControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "ExportToCsv_{InternalName}", false)]
	[ControlDefAttribute("ColumnFilterSections", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "ColumnFilterSections_{InternalName}", false)]
	[ControlDefAttribute("FreezeColumnTitlesControlContainer", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "FreezeColumnTitlesContainer_{InternalName}", false)]
	[ControlDefAttribute("OrderByUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}", false)]
	[VariableDefAttribute("GridOrder", VariableVisibilityType_Enum.Private, "GridOrder_{InternalName}", true)]
	[VariableDefAttribute("GridOrders", VariableVisibilityType_Enum.Private, "GridOrders_{InternalName}", true)]
	[ControlDefAttribute("ExportControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "Export_{InternalName}", false)]
	[MethodDefAttribute("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Export_{InternalName}'", true)]
	[MethodDefAttribute("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
	[MethodDefAttribute("ColumnOrderChanged", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
	[MethodDefAttribute("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ExportToCsv_{InternalName}'", true)]
	[ControlDefAttribute("SelectColumns", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "K2BSelectColumns{InternalName}", false)]
	[VariableDefAttribute("FreezeColumnTitles", VariableVisibilityType_Enum.Private, "FreezeColumnTitles_{InternalName}", true)]
	[VariableDefAttribute("GridMetadata", VariableVisibilityType_Enum.Private, "GridMetadata_{InternalName}", true)]
	[VariableDefAttribute("ExcelFileName", VariableVisibilityType_Enum.Private, "ExcelFileName_{InternalName}", true)]
	[VariableDefAttribute("ErrorMesasge", VariableVisibilityType_Enum.Private, "ExcelErr_{InternalName}", true)]
	[VariableDefAttribute("GridMetadataColumnGroup", VariableVisibilityType_Enum.Private, "GridMetadataColumnGroup_{InternalName}", true)]
	[VariableDefAttribute("SelectedColumnOrder", VariableVisibilityType_Enum.Private, "SelectedColumnOrder_{InternalName}", true)]
	[VariableDefAttribute("GridMetadataColumn", VariableVisibilityType_Enum.Private, "GridMetadataColumn_{InternalName}", true)]
	[VariableDefAttribute("GridMetadataActionGroup", VariableVisibilityType_Enum.Private, "GridMetadataActionGroup_{InternalName}", true)]
	[MethodDefAttribute("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Abstract, "'ToggleContentView_{InternalName}'", true)]
	[MethodDefAttribute("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ImportFromCsv_{InternalName}'", true)]
	[MethodDefAttribute("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_ApplyGridConfiguration({InternalName})'", true)]
	[MethodDefAttribute("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDefAttribute("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "{InternalName}.OnLineActivate", true)]
	[MethodDefAttribute("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
	[MethodDefAttribute("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_SelectColumns({InternalName})'", true)]
	[MethodDefAttribute("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_HideShowColumns({InternalName})'", true)]
	[ControlDefAttribute("ExtendedGridUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}", false)]
	public partial class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject, IVariablesDefinitionGenerator
	{
		#region IVariablesDefinitionGenerator Members
		// The result is lazy and is rebuilt from the node's current state each time it is
		// enumerated. Grid variables come first, in GridVariables order, and the ordering
		// variable, if any, comes last.
		public System.Collections.Generic.IEnumerable<VariableDefinition> GetVariablesDefinition()
		{
			// The loop variable is named var, which is legal because var is only a contextual
			// keyword.
			foreach (VariableNode var in this.GridVariables)
			{
				// A BasedOn reference takes precedence over TypeInfo. The cast to BasedOnReference
				// throws if BasedOn is some other type. The as cast lets a resolved object that is
				// not an ITypedObject become a null type in the definition instead of throwing.
				if (var.BasedOn != null)
				{
					yield return new VariableDefinition(var.VariableName, ((BasedOnReference)var.BasedOn).GetKBObject(var.FormDesignerPart.Model) as ITypedObject);
				}
				else if (var.UseExistingVariable && var.TypeInfo != null)
				{
					// This branch runs only when the variable reuses an existing one and carries
					// type information. A variable that fits neither branch is skipped without any
					// error. The direct cast throws if TypeInfo is not an ITypedObject.
					yield return new VariableDefinition(var.VariableName, (ITypedObject)var.TypeInfo);
				}
			}

			// At most one extra definition is added, and only when HasOrders is true. A grid
			// without orders therefore yields only its typed grid variables, possibly none.
			if (HasOrders)
			{
				// The name comes from the node's own lookup for the id OrderedBy, so it follows
				// the node's naming rather than a fixed literal.
				VariableDefinition orderedBy = new VariableDefinition(GetVariableNameFromId("OrderedBy"), eDBType.VARCHAR);
				// The description is set explicitly to an empty string rather than being left at
				// whatever the constructor assigns.
				orderedBy.Description = string.Empty;
				yield return orderedBy;
			}
		}
		#endregion
	}
}
