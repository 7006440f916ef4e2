/*
 * Generates source lines that copy values between a wizard's main SDT variable and this web form's
 * plain variables, grids, layout contents and attribute groups. The load helpers append
 * assignments of the form "&Target = &WizardSDT<path>" to a StringBuilder the caller passes in.
 * The one save helper appends the reverse assignment for SDT-based layout contents. Which lines
 * appear depends on name lookups in the main wizard SDT's top-level levels, and on the field lists
 * and ReferencedSDT collections the caller supplies. No fields are declared in this part, so the
 * helpers share no state beyond the builder they append to.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common;
using Artech.Common.Collections;
using Artech.Common.Controls;
using Artech.Common.Framework.Commands;
using Artech.Common.Framework.Selection;
using Artech.Common.Properties;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Definitions;
using Jalnora.SELDAZO.ObjectDesigner.Editors;
using Jalnora.SELDAZO.ObjectDesigner.EventArgsAndCancelEventArgs;
using Jalnora.SELDAZO.ObjectDesigner.Exceptions;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Predefined;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Wizards;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Wizards.Models;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Helpers.Attributes;
using Jalnora.SELDAZO.ObjectDesigner.Helpers.Attributes.Validation;
using Jalnora.SELDAZO.ObjectDesigner.Helpers.Expression;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Properties;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.DynamicProperties;
using Jalnora.SELDAZO.ObjectDesigner.ViewClasses;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Artech.Genexus.Common.Objects.Properties;
using Jalnora.SELDAZO.Common.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The id "WizardMainSDT" declared below is the one the save helper passes to
	// GetVariableNameFromId. Ids containing {InternalName} produce a differently named variable
	// for each node.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof (LanviRa.Resources.Icons), InternalNameVisible=false, CaptionProperties="Title")]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Private, "K2BT_ModalWindow.OnClose", true)]
	[MethodDef("Refresh", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Private, "Refresh", false)]
	[MethodDef("Start", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Private, "Start", false)]
	[VariableDef("Session")]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalCancelled", true)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.None, "ColumnTitle", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.None, "HttpRequest", false)]
	[VariableDef("OutFile")]
	[VariableDef("Message", VariableVisibilityType_Enum.None, "Message", false)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.None, "TrnContext", false)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.None, "TrnContextAtt", false)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.None, "AttributeName", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.None, "WizardData", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.None, "ControlsListItem", true)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.None, "ModalEventReturnValues", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.None, "CurrentColumn", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Public, ControlVisibilityType_Enum.Public, "ContextHelpUserControl", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Public, ControlVisibilityType_Enum.Public, "Table_LineSeparator_ContextHelp_Container", true)]
	[VariableDef("Window", VariableVisibilityType_Enum.None, "Window", false)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.None, "GridColumnSelectedByDefault", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.None, "GridConfiguration", true)]
	[MethodDef("OpenPage", MethodType_Enum.UserEventHandler, MethodVisibilityType_Enum.UserDefined, "'U_OpenPage'", false)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Private, "PopOver_UC.ClearComponent", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Private, "PopOver_UC.ActivateComponent", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Public, ControlVisibilityType_Enum.Public, "PopOver_WC", true)]
	[ControlDef("PopOverSection", ControlType_Enum.Public, ControlVisibilityType_Enum.Public, "PopOver_Section", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.None, "PopOverSelectedUrl", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.None, "ConfirmMessage", true)]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.Public, ControlVisibilityType_Enum.Public, "K2BT_ConfirmDialog", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Public, "GlobalEvents.K2B_WizardConfirm", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.None, "ConfirmationRequired", true)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.None, "ModalEventProgramName", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.None, "ModalWindowOrigin", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.None, "WizardStepCompleted", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[ControlDef("ModalWebComponent", ControlType_Enum.Public, ControlVisibilityType_Enum.Public, "K2BT_ModalWindowComponent", true)]
	[ControlDef("ModalWindow", ControlType_Enum.Public, ControlVisibilityType_Enum.Public, "K2BT_ModalWindow", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.None, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.None, "PopOverControlsItem", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.UserEventHandler, MethodVisibilityType_Enum.UserDefined, "'U_WizardConfirm'", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.None, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.None, "FoundColumn", true)]
	[VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.None, "K2BFilterValuesSDT_{InternalName}", true)]
	[VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.None, "K2BFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.None, "WizardMainSDT", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.None, "WizardItemIndex", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.None, "WizardItemInCollection", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.None, "ServerDateVariable", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.None, "GridStateFilterValue", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.None, "ServerNowVariable", true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.None, "GridStateKey", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
	[MethodDef("RefreshPage", MethodType_Enum.UserEventHandler, MethodVisibilityType_Enum.UserDefined, "'U_RefreshPage'", false)]
	[MethodDef("StartPage", MethodType_Enum.UserEventHandler, MethodVisibilityType_Enum.UserDefined, "'U_StartPage'", false)]
	[VariableDef("Guid")]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.None, "SavedGridView", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Public, ControlVisibilityType_Enum.Public, "PopOver_UC", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Public, ControlVisibilityType_Enum.Public, "LineSeparatorUserControl", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.None, "LineSeparatorControlsListItem", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.None, "GridColumns", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.None, "GridColumn", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm 
	{
		#region Untestable Code

		// Collects the member names of the wizard SDT level whose name equals itemName; a grid
		// passes its own internal name here.
		private BaseCollection<string> GetSDTLevelItems(string itemName)
		{
			// An empty collection is returned when no top-level level has that name, so callers
			// never receive null.
			BaseCollection<string> items = new BaseCollection<string>();
			// Only direct children of the SDT root that are levels are checked; a level nested
			// inside another level is not found by name.
			foreach (SDTLevel level in GetMainWizardSDT().SDTStructure.Root.Items.Where(item => item is SDTLevel))
			{
				// If two top-level levels shared the name, the items of both would be added to the
				// same collection.
				if (level.Name == itemName)
				{
					// Only plain items directly under the matching level are added; sub-levels
					// inside it are skipped by the type filter.
					foreach (SDTItem SDTItem in level.Items.Where(item => item is SDTItem))
					{
						items.Add(SDTItem.Name);
					}
				}
			}
			return items;
		}

		// Unlike GetSDTLevelItems, this searches the SDT passed in rather than the main wizard
		// SDT, and it stops at the first level whose name matches.
		private string GetSDTLevelDefinition(SDT mainSDT, string itemName)
		{
			string id;
			foreach(SDTLevel item in mainSDT.SDTStructure.Root.Items.Where(item => item is SDTLevel))
			{
				if (item.Name == itemName)
				{
					// Returns the level's "idCollectionItemName" property read as a string.
					id = item.GetPropertyValue<string>("idCollectionItemName");
					return id;
				}
			}
			// When no top-level level matches itemName, the empty string is the not-found result.
			return string.Empty;
		}

		// All four conditions must hold. The grid must not be an SDT grid, since those are loaded
		// through AppendGridsBasedOnSDTWizardSDTLoad instead. Its internal name must be among the
		// collection fields. It must generate new-row selection. Every selected key item's
		// variable must also be a collection field. All() is true for an empty key list, so a grid
		// with no selected keys passes the last test.
		private bool ShouldGenerateSelectionInitialization(BaseGridNode baseGridNode, BaseCollection<string> collectionFields)
		{
			return baseGridNode.GridType != BaseGridNode.GridType_Enum.SDTGrid && collectionFields.Contains(baseGridNode.InternalName) && baseGridNode.ShouldGenerateNewRowSelection() && baseGridNode.GetSelectedKeyItems().All(item => collectionFields.Contains(item.Variable.InternalName));
		}

		// Appends the grid's selection-restoring code only when
		// ShouldGenerateSelectionInitialization agrees. The grid receives four values: the wizard
		// SDT variable name, the variable resolved from the wizard SDT item id for this grid, the
		// grid's own name, and the member names of the SDT level with that name.
		private void AppendGridsAttVarsWizardSDTLoad(StringBuilder sb, BaseGridNode baseGridNode, BaseCollection<string> collectionFields)
		{
			if (ShouldGenerateSelectionInitialization(baseGridNode, collectionFields))
				baseGridNode.LoadSelectionFromSDT(sb, GetWizardSDTVariableName(), GetVariableNameFromId(GetWizardSDTItemInternalName(baseGridNode.InternalName)), baseGridNode.InternalName, GetSDTLevelItems(baseGridNode.InternalName));
		}

		// Handles SDT-based grids by assigning the grid's whole SDT variable from the wizard SDT,
		// at the path of the ReferencedSDT matched to this grid.
		private void AppendGridsBasedOnSDTWizardSDTLoad(StringBuilder sb, BaseGridNode baseGridNode, BaseCollection<ReferencedSDT> referenceCollectionSDT)
		{
			ReferencedSDT refSDT = GetReferenceSDTFromGridNode(baseGridNode, referenceCollectionSDT);
			// When the grid has no matching reference, nothing is appended and the grid keeps its
			// default data.
			if (refSDT != null)
				sb.AppendLine("&" + baseGridNode.GetVariableNameFromId("SDTVariable") + " = &" + GetWizardSDTVariableName() + refSDT.ItemPath());
		}

		// Yields lazily, and only the direct children that are LayoutContentNode; layout contents
		// nested deeper in the tree are not visited.
		private IEnumerable<LayoutContentNode> GetPlainLayoutContent()
		{
			foreach(Node node in ChildNodes)
			{
				if(node is LayoutContentNode)
				{
					LayoutContentNode aux = (LayoutContentNode)node;
					yield return aux;
				}
			}
		}

		// Finds the wizard reference for a layout content bound to an SDT. The content must use
		// the SDT source and name a BasedOnSDT. That object is resolved in the form designer
		// part's model, and the first reference that MatchsSDT accepts is returned.
		private ReferencedSDT LayoutContentSDTMatchesWizardSDT(LayoutContentNode layoutContent, BaseCollection<ReferencedSDT> referencedSDTs)
		{
			if (layoutContent.DefaultSource == DynamicLayoutVariableSourceEnum.SDT && layoutContent.BasedOnSDT != null)
			{
				// The "as" cast yields null when the resolved object is not an SDT, and that null
				// is what gets passed to MatchsSDT.
				SDT sdtToFind = layoutContent.BasedOnSDT.GetKBObject(FormDesignerPart.Model) as SDT;
				return referencedSDTs.Find(refSDT => refSDT.MatchsSDT(sdtToFind));
			}
			// For variable-sourced contents, or SDT contents with no BasedOnSDT, there is no
			// reference, and callers skip them.
			return null;
		}

		// Variable-sourced layout contents are loaded one variable at a time. Other layout
		// contents are loaded as a whole SDT when they match a wizard reference.
		private void AppendPlainLayoutVariablesWizardSDTLoad(StringBuilder sb, BaseCollection<string> sdtFields, BaseCollection<ReferencedSDT> plainSDTReferences)
		{
			foreach (LayoutContentNode layoutContent in GetPlainLayoutContent())
			{
				if (layoutContent.DefaultSource == DynamicLayoutVariableSourceEnum.Variable)
				{
					foreach(LayoutVariableNode layoutVariable in layoutContent.GetChildrenByType<LayoutVariableNode>())
					{
						// Only variables whose effective name appears in sdtFields get a line. For
						// example, with a field CustomerId and a wizard variable named WizardData,
						// the line is "&CustomerId = &WizardData.CustomerId".
						if (sdtFields.Contains(layoutVariable.GetEffectiveVariableName()))
						{
							sb.AppendLine("&" + layoutVariable.GetEffectiveVariableName() + " = &" + GetWizardSDTVariableName() + "." + layoutVariable.GetEffectiveVariableName());
						}
					}
				}
				else
				{
					// This branch covers every non-variable source, but the match helper returns
					// null unless the source is SDT, so other sources produce no line.
					ReferencedSDT coincidingRefSDT = LayoutContentSDTMatchesWizardSDT(layoutContent, plainSDTReferences);
					if (coincidingRefSDT != null)
						sb.AppendLine("&" + layoutContent.GetVariableNameFromId("SDTVariable") + " = &" + GetWizardSDTVariableName() + coincidingRefSDT.ItemPath());
				}
			}
		}

		// The reverse of the load helper for SDT-based layout contents only; variable-sourced
		// layout variables get no save line here.
		private void AppendPlainLayoutVariablesWizardSDTSave(StringBuilder sb, BaseCollection<ReferencedSDT> plainReferencesSDT)
		{
			foreach (LayoutContentNode layoutContent in GetPlainLayoutContent())
			{
				ReferencedSDT coincidingRefSDT = LayoutContentSDTMatchesWizardSDT(layoutContent, plainReferencesSDT);
				if(coincidingRefSDT != null)
				{
					// The target is named through the "WizardMainSDT" id rather than
					// GetWizardSDTVariableName(), which the load helpers use. The layout content's
					// SDT variable is written back to the path its reference gives.
					sb.AppendLine("&" + GetVariableNameFromId("WizardMainSDT") + coincidingRefSDT.ItemPath() + " = &" + layoutContent.GetVariableNameFromId("SDTVariable"));
				}
			}
		}

		// Every name returned by WizardMainSDTMatchVariables for these plain fields is loaded by
		// dot access, using the same name on both sides of the assignment.
		private void AppendPlainVariablesWizardSDTLoad(StringBuilder sb, BaseCollection<string> plainFields)
		{
			foreach (string variable in WizardMainSDTMatchVariables(false, plainFields))
				sb.AppendLine("&" + variable + " = &" + GetWizardSDTVariableName() + "." + variable);
		}

		// Each attribute group matched to a wizard reference gets its SDT variable assigned from
		// the wizard SDT at that reference's path. Groups without a match produce no line.
		private void AppendPlainAttributesSDTWizardSDTLoad(StringBuilder sb, BaseCollection<ReferencedSDT> plainSDTReferences)
		{
			Dictionary<AttributesNode, ReferencedSDT> prop = GetAttributesSDTWizardRelated(plainSDTReferences);
			foreach (AttributesNode var in prop.Keys)
				sb.AppendLine("&" + var.GetVariableNameFromId("SDTVariable") + " = &" + GetWizardSDTVariableName() + prop[var].ItemPath());
		}

		#endregion
	}
}
