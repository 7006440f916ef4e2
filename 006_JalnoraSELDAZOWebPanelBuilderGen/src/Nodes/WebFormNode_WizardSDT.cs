using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Common.Collections;
using Jalnora.Common.Extensibility;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Resources;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Objects.Wizard;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Genexus.Common.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("ModalCancelledGlobalEvent", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Standard, "GlobalEvents.K2BT_ModalCancelled", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("PopOverClearComponent", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Standard, "PopOver_UC.ClearComponent", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("TransactionConfirmedGlobalEvent", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Standard, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("ModalWindowCloseEvent", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Standard, "K2BT_ModalWindow.OnClose", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Default, ControlVisibilityType_Enum.Private, "ContextHelpUserControl", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Default, ControlVisibilityType_Enum.Private, "LineSeparatorUserControl", true)]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.Default, ControlVisibilityType_Enum.Private, "K2BT_ConfirmDialog", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("PopOverActivateComponent", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Standard, "PopOver_UC.ActivateComponent", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("ConfirmDialogCancel", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Private, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("RefreshPage", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Subroutine, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Public, "'U_RefreshPage'", false)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("ConfirmDialogOK", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Private, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("ConfirmNo", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Private, "'ConfirmNo'", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("UserWizardConfirm", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Subroutine, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Public, "'U_WizardConfirm'", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("GlobalWizardConfirm", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Private, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("ConfirmYes", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Private, "'ConfirmYes'", true)]
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Default, ControlVisibilityType_Enum.Private, "PopOver_WC", true)]
	[ControlDef("ModalWindow", ControlType_Enum.Default, ControlVisibilityType_Enum.Private, "K2BT_ModalWindow", true)]
	[ControlDef("ModalWebComponent", ControlType_Enum.Default, ControlVisibilityType_Enum.Private, "K2BT_ModalWindowComponent", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Default, ControlVisibilityType_Enum.Private, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("PopOverSection", ControlType_Enum.Default, ControlVisibilityType_Enum.Private, "PopOver_Section", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Default, ControlVisibilityType_Enum.Private, "PopOver_UC", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("StartPage", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Subroutine, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Public, "'U_StartPage'", false)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt", false)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.Private, "SavedGridView", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext", false)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
	[VariableDef("Window", VariableVisibilityType_Enum.Private, "Window", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.Private, "Message", false)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Private, "HttpRequest", false)]
	[VariableDef("Guid")]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Private, "ModalWindowOrigin", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("Refresh", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Standard, "Refresh", false)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("OpenPage", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Subroutine, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Public, "'U_OpenPage'", false)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("Start", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Standard, "Start", false)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Private, "ModalEventReturnValues", true)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Private, "ModalEventProgramName", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.Private, "GridConfiguration", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, "PopOverSelectedUrl", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName", true)]
	[VariableDef("Session")]
	[VariableDef("OutFile")]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Private, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, "PopOverControlsItem", true)]
	public partial class WebFormNode : BaseDesignerRootNode,
									   IVariablesGenerator,
									   IMethodsGenerator,
									   IWebFormGenerator,
									   IRulesGenerator,
									   IVariablesDefinitionGenerator,
									   IGetCommands,
									   INodeGetDefaultValue,
									   IAbstractWebFormGenerator,
									   ISelectWebFormGenerator,
									   INodeIsVisibleProperty,
									   ILanviRaPreview,
									   IHTMLFormProcessor,
									   IDynamicVariablesGenerator,
									   IPopOverGenerator,
									   IForm
	{
		// Returns the names of the direct SDTItem children of every root-level level named
		// itemName. Nested sub-levels are not included. If no level matches, the result is empty.
		// If two root levels share the name, their fields are all added and may repeat.
		private BaseCollection<string> GetSDTLevelItems(string itemName)
		{
			BaseCollection<string> loadSDTFields = new BaseCollection<string>();

			//Appends each field of the first level controlled by the grid
			foreach (SDTLevel sdtLevel in GetMainWizardSDT().SDTStructure.Root.Items.Where(item => item is SDTLevel))
			{
				// The comparison is exact and case-sensitive, as with any string equality in C#.
				if (sdtLevel.Name == itemName)
				{
					foreach (SDTItem sdtItem in sdtLevel.Items.Where(item => item is SDTItem))
					{
						loadSDTFields.Add(sdtItem.Name);
					}
				}
			}
			// A new collection is returned on every call, so callers may change it without
			// affecting other callers.
			return loadSDTFields;
		}

		// Returns the level's "idCollectionItemName" property for the first root-level level with
		// the given name, or an empty string when no level matches.
		private string GetSDTLevelDefinition(SDT mainSDT, string itemName)
		{
			foreach (SDTLevel sdtLevel in mainSDT.SDTStructure.Root.Items.Where(item => item is SDTLevel))
			{
				// Only the first level with a matching name is used, so a later level with the
				// same name is ignored here, unlike in GetSDTLevelItems.
				if (sdtLevel.Name == itemName)
				{
					return sdtLevel.GetPropertyValue<string>("idCollectionItemName");
				}
			}
			// An empty string signals that no level was found, and callers must treat it as "no
			// collection item name".
			return string.Empty;
		}

		private bool ShouldGenerateSelectionInitialization(BaseGridNode baseGridNode, BaseCollection<string> collectionFields)
		{
			// Selection is restored only for grids that are not SDT grids, whose own internal name
			// is a field of the wizard collection, and that generate new-row selection. Every
			// selected key item must also be a collection field, because a partial key cannot
			// identify a row. If any check fails, no selection code is written.
			return ((baseGridNode.GridType != BaseGridNode.GridType_Enum.SDTGrid)
					&& (collectionFields.Contains(baseGridNode.InternalName))
					&& (baseGridNode.ShouldGenerateNewRowSelection())
					&& (baseGridNode.GetSelectedKeyItems().All(item => collectionFields.Contains(item.Name)))); //In order to load the selection all the key items need to be in the collection
		}

		// Writes the code that restores a grid's row selection from the wizard SDT collection
		// named after the grid. Nothing is written when the selection cannot be rebuilt from the
		// stored fields.
		private void AppendGridsAttVarsWizardSDTLoad(StringBuilder sb,
													 BaseGridNode baseGridNode,
													 BaseCollection<string> collectionFields)
		{
			//Append the grid selection
			if (ShouldGenerateSelectionInitialization(baseGridNode, collectionFields))
			{
				// The stored fields passed here come from the level named after the grid. They are
				// the columns the generated code can read back for each stored row.
				baseGridNode.LoadSelectionFromSDT(sb,
												  GetWizardSDTVariableName(),
												  GetVariableNameFromId(GetWizardSDTItemInternalName(baseGridNode.InternalName)),
												  baseGridNode.InternalName,
												  GetSDTLevelItems(baseGridNode.InternalName));
			}
		}

		// Grids based on an SDT are loaded by assigning the whole matching wizard sub-structure to
		// the grid's SDT variable. A grid whose SDT is not referenced in the wizard data produces
		// no line.
		private void AppendGridsBasedOnSDTWizardSDTLoad(StringBuilder sb,
														BaseGridNode baseGridNode,
														BaseCollection<ReferencedSDT> referenceCollectionSDT)
		{
			ReferencedSDT referencedSDT = GetReferenceSDTFromGridNode(baseGridNode, referenceCollectionSDT);

			// A null reference means the grid's SDT is not part of the wizard data, so the grid
			// keeps its own initial value.
			if (referencedSDT != null)
			{
				// ItemPath is appended straight after the wizard variable with no separator. Its
				// text must therefore carry its own leading member access. For example, "&" +
				// "Grid1_SDT" + " = &" + "WizardData" + ItemPath produces one assignment line.
				sb.AppendLine($"&{baseGridNode.GetVariableNameFromId("SDTVariable")} = &{GetWizardSDTVariableName()}{referencedSDT.ItemPath()}");
			}
		}
		private IEnumerable<LayoutContentNode> GetPlainLayoutContent()
		{
			// Only layout contents that generate plain variables take part in the wizard load and
			// save. Grid-bound content is handled by the grid methods.
			return GetAllLayoutContentNodes(layoutContent => layoutContent.GeneratesPlainVars, -2);
		}

		private ReferencedSDT LayoutContentSDTMatchesWizardSDT(LayoutContentNode layoutContent, BaseCollection<ReferencedSDT> referencedSDTs)
		{
			if (layoutContent.DefaultSource == DynamicLayoutVariableSourceEnum.SDT && layoutContent.BasedOnSDT != null)
			{
				SDT sdtToFind = layoutContent.BasedOnSDT.GetKBObject(FormDesignerPart.Model) as SDT;
				// The match is by object name only, so a layout is bound to the first referenced
				// SDT with the same name, whatever its position in the wizard structure. Null
				// means the layout is not loaded from or saved to the wizard data.
				return referencedSDTs.Find(referencedSDT => referencedSDT.ReferencedObject.Name == sdtToFind.Name);
			}
			return null;
		}

		// Writes the load code for plain layout content. Each emitted line assigns either one
		// variable from a wizard field or a whole SDT variable from a wizard sub-structure.
		private void AppendPlainLayoutVariablesWizardSDTLoad(StringBuilder sb,
															 BaseCollection<string> sdtFields,
															 BaseCollection<ReferencedSDT> plainSDTReferences)
		{
			// Layouts are processed in the order GetAllLayoutContentNodes returns them, and the
			// generated lines keep that order.
			foreach (LayoutContentNode layoutContent in GetPlainLayoutContent()) // Attributes and vars based on a layout
			{
				// Variable-sourced layouts are copied one field at a time, and only for variables
				// whose effective name is also an SDT field. Layouts of any other source are
				// copied as a whole SDT, and only when their SDT is referenced by the wizard
				// structure.
				if (layoutContent.DefaultSource == DynamicLayoutVariableSourceEnum.Variable)
				{
					foreach (LayoutVariableNode layoutVariable in layoutContent.GetChildrenByType<LayoutVariableNode>())
					{
						// The effective name is used on both sides of the assignment, so a layout
						// variable and its wizard field must share the same name. A variable with
						// no matching field is left untouched.
						if (sdtFields.Contains(layoutVariable.GetEffectiveVariableName()))
						{
							sb.AppendLine($"&{layoutVariable.GetEffectiveVariableName()} = &{GetWizardSDTVariableName()}.{layoutVariable.GetEffectiveVariableName()}");
						}
					}
				}
				else
				{
					// The same matching rule is used for save, so load and save always act on the
					// same set of SDT-based layouts.
					ReferencedSDT referencedSDT = LayoutContentSDTMatchesWizardSDT(layoutContent, plainSDTReferences);

					if (referencedSDT != null)
					{
						sb.AppendLine($"&{layoutContent.GetVariableNameFromId("SDTVariable")} = &{GetWizardSDTVariableName()}{referencedSDT.ItemPath()}");
					}
				}
			}
		}

		// Only SDT-based layouts are saved here. Variable-sourced layout fields are not written
		// back by this method.
		private void AppendPlainLayoutVariablesWizardSDTSave(StringBuilder sb,
															 BaseCollection<ReferencedSDT> plainReferencesSDT)
		{
			foreach (LayoutContentNode layoutContent in GetPlainLayoutContent()) // Attributes and vars based on a layout
			{
				ReferencedSDT referencedSDT = LayoutContentSDTMatchesWizardSDT(layoutContent, plainReferencesSDT);

				if (referencedSDT != null)
				{
					// This is the reverse of the load assignment, copying the layout's SDT
					// variable back into the wizard main SDT at the same path. It targets the
					// "WizardMainSDT" variable id, whereas the loads read from
					// GetWizardSDTVariableName(), so both names must refer to the variable the
					// wizard step persists.
					sb.AppendLine($"&{GetVariableNameFromId("WizardMainSDT")}{referencedSDT.ItemPath()} = &{layoutContent.GetVariableNameFromId("SDTVariable")}");
				}
			}
		}

		// Each matched field is assigned by name from the wizard SDT, so the page variable and the
		// SDT member must have identical names.
		private void AppendPlainVariablesWizardSDTLoad(StringBuilder sb, BaseCollection<string> plainFields)
		{
			foreach (string sdtField in WizardMainSDTMatchVariables(false, plainFields))
			{
				sb.AppendLine($"&{sdtField} = &{GetWizardSDTVariableName()}.{sdtField}");
			}
		}

		// Attribute nodes linked to a wizard SDT reference load their SDT variable from the wizard
		// data at the referenced path. Lines follow the dictionary's key order.
		private void AppendPlainAttributesSDTWizardSDTLoad(StringBuilder sb, BaseCollection<ReferencedSDT> plainSDTReferences)
		{
			Dictionary<AttributesNode, ReferencedSDT> attributesSDTWizardRelated = GetAttributesSDTWizardRelated(plainSDTReferences);
			// Each attribute node appears at most once, because it is a dictionary key. This means
			// only one wizard path is loaded per node.
			foreach (AttributesNode key in attributesSDTWizardRelated.Keys)
			{
				// The path comes from the reference paired with this key, not from the attribute
				// node itself.
				sb.AppendLine($"&{key.GetVariableNameFromId("SDTVariable")} = &{GetWizardSDTVariableName()}{attributesSDTWizardRelated[key].ItemPath()}");
			}
		}
	}
}
