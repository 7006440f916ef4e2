/*
 * Produces, as a lazy sequence, the variable definitions a grid node contributes to the generated
 * web panel. Each of the grid's own variables is turned into a definition first, and then two
 * definitions are added for every master-detail grid found below this node. Nothing is built until
 * the caller enumerates the sequence. Each new enumeration re-reads GridVariables and the
 * descendants, so later changes to the node tree show up in the next pass.
 */
using System;
using System.Collections.Generic;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.Common.DevicesTree;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using LanviRa.Utils;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.Architecture.Common.Objects;
using System.Collections;
using Jalnora.SELDAZO.ObjectDesigner.Generator.UIPattern;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Attribute = Jalnora.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Represents the Grid node in the WebPanel
	/// </summary>
	[NodeDefinition("Grid", false, "Grid", InternalNameVisible = true, ManagesChildrenSet = true, CaptionProperties = "InternalName:GridSDT:LevelGridSDT", InternalNameDescription = "Name")]
	[ControlDef("ExtendedGridUC", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}", false)]
	[ControlDef("ExportControl", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.Private, "Export_{InternalName}", false)]
	[ControlDef("ExportToCsvControl", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.Private, "ExportToCsv_{InternalName}", false)]
	[ControlDef("ImportFromCsvCtl", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.Private, "ImportFromCsvControl_{InternalName}", false)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.Private, "ColumnFilterSections_{InternalName}", false)]
	[ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.Private, "FreezeColumnTitlesContainer_{InternalName}", false)]
	[ControlDef("OrderByUC", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}", false)]
	[ControlDef("SelectColumns", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.Private, "SELDAZOSelectColumns{InternalName}", false)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Export_{InternalName}'", true)]
	[MethodDef("ColumnOrderChanged", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
	[MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_ApplyGridConfiguration({InternalName})'", true)]
	[MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ExportToCsv_{InternalName}'", true)]
	[MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ImportFromCsv_{InternalName}'", true)]
	[MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "{InternalName}.OnLineActivate", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_OnLineActivate({InternalName})'", true)]
	[VariableDef("GridMetadata", VariableVisibilityType_Enum.Private, "GridMetadata_{InternalName}", true)]
	[VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.Private, "GridMetadataColumnGroup_{InternalName}", true)]
	[VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.Private, "GridMetadataColumn_{InternalName}", true)]
	[VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.Private, "GridMetadataActionGroup_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Private, "GridOrder_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Private, "GridOrders_{InternalName}", true)]
	[VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.Private, "SelectedColumnOrder_{InternalName}", true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Private, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Private, "FreezeColumnTitles_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Private, "ExcelFileName_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Private, "ExcelErr_{InternalName}", true)]
	public class GridNode : BaseGridNode, IGrid, IStandardActionsSecurity, IFilterContext, ICollectionView, IGenerateObject, IVariablesDefinitionGenerator, IVariablesGenerator
	{

		/// <summary>
		/// Return the variables to Generate
		/// </summary>
		/// <returns></returns>
		public IEnumerable<VariableDefinition> GetVariablesToGenerate()
		{
			// Each grid variable falls into one of three cases, decided by the knowledge base
			// object its BasedOn reference resolves to in the form designer's model: an Attribute,
			// a missing reference or a non-IVariableSource object, or an IVariableSource. An
			// IVariableSource matches neither branch, so that variable yields no definition here.
			foreach (VariableNode variable in GridVariables)
			{
				// When BasedOn is not null it must be a BasedOnReference, because the direct cast
				// throws InvalidCastException for any other type.
				if (variable.BasedOn != null && ((BasedOnReference)(variable.BasedOn)).GetKBObject(FormDesignerPart.Model) is Attribute)
				{
					Attribute att = ((BasedOnReference)(variable.BasedOn)).GetKBObject(FormDesignerPart.Model) as Attribute;
					if (att != null)
					{
						// The attribute's name is passed in the slot where the other branch passes
						// the variable name again, so an attribute-based variable pairs its own
						// name with the attribute it derives from. UseExistingVariable is carried
						// over unchanged.
						yield return new VariableDefinition(variable.BasedOn, att.Name, variable.VariableName, variable.TypeInfo, variable.UseExistingVariable, false);
					}
				}
				else if (variable.BasedOn == null || !(((BasedOnReference)(variable.BasedOn)).GetKBObject(FormDesignerPart.Model) is IVariableSource))
				{
					// This branch also covers variables with no BasedOn at all, so they still
					// produce a definition. The variable name is used in both name slots.
					yield return new VariableDefinition(variable.BasedOn, variable.VariableName, variable.VariableName, variable.TypeInfo, variable.UseExistingVariable, false);
				}
			}
			// Master-detail grids are emitted only after all of the grid's own variables, and in
			// the order GetDescendantsOfType returns them.
			foreach (BaseMasterDetailGridNode node in GetDescendantsOfType<BaseMasterDetailGridNode>())
			{
				// Both definitions are keyed to the child node through its ObjectKey and runtime
				// type. Their names come from the node Id: if GetVariableNameFromId returned
				// Orders, the names would be vGRIDOrders here and vGRIDOrdersCURROW on the next
				// line.
				yield return new VariableDefinition(new BasedOnReference(node.ObjectKey, node.GetType()), string.Format("vGRID{0}", GetVariableNameFromId(node.Id)), true, false);
				// This uses the same reference and name stem as the previous definition, but
				// passes false where that one passes true.
				yield return new VariableDefinition(new BasedOnReference(node.ObjectKey, node.GetType()), string.Format("vGRID{0}CURROW", GetVariableNameFromId(node.Id)), false, false);
			}
		}
	}
}
