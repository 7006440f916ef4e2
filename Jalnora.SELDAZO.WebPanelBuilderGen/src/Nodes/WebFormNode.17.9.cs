/*
 * Generates lines of event source code that copy values between the wizard's main SDT variable and
 * the panel's grids, layout contents and plain variables. The load helpers write lines of the form
 * "&target = &wizardSDT..." and the save helper writes the same kind of line in the other
 * direction. Targets are matched in several ways: by the names of root levels in the wizard SDT,
 * by referenced SDTs and their item paths, and by layout content nodes found while walking the
 * layout tree. Every helper appends to a StringBuilder that the caller passes in, so the order of
 * calls decides the order of the generated lines.
 */
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Collections;
using Artech.Common.Design;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Artech.Common.Services;
using Artech.Common.Xml;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CoreSpecializations;
using Artech.Genexus.Common.Expressions;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.Actions;
using Artech.Genexus.Common.Objects.SDActions;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts.SubTypes;
using Artech.Genexus.Common.Parts.SubTypes.WebPanelProps;
using Artech.Genexus.Common.Parts.WWF;
using Artech.Genexus.Common.Procedure;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CoreSpecializations;
using Jalnora.SELDAZO.Common.Expressions;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.Utils;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.CareContext;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Collections;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Expressions;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Patterns.ErrorHandling;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Services;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Expressions;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.Extensions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.ToolBar;
using Jalnora.SELDAZO.WebPanelBuilderGen.SDTAccessor;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;
using Artech.Udm.Framework.Validation;
using LanviRa.Resources;
using LanviRa.Utils;
using System.Text;
using System.Windows.Forms;
using System.Collections.Generic;
using System;
using System.Linq;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// These attributes bind each logical id used by the generator, such as "WizardMainSDT" or
	// "ModalWindow", to a generated name with a visibility kind and a boolean flag. Some generated
	// names, such as "MultipleFilterItem_{InternalName}", contain the {InternalName} token.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Method, "PopOverControlsItem", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Condition, "MultiRowCurrentIndex", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Method, "TrnContext", false)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Method, "TrnContextAtt", false)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Method, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Method, "PopOverSelectedUrl", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Condition, "InCollection", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Method, "GridStateFilterValue", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Condition, "GridState", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Method, "FoundColumn", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.Method, "SavedGridView", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Method, "GridColumn", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Method, "WizardItemInCollection", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Method, "GridColumns", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Method, "WizardStepCompleted", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Method, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Method, "AttributeName", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Method, "GridColumnSelectedByDefault", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Method, "HttpRequest", false)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.Method, "GridConfiguration", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Method, "WizardData", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Method, "ModalWindowOrigin", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Method, "ServerNowVariable", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Condition, "ActivityList", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Condition, "ActivityListItem", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Method, "CurrentColumn", true)]
	[VariableDef("Message", VariableVisibilityType_Enum.Method, "Message", false)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Method, "ColumnTitle", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Method, "PopOverControls", true)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Method, "ModalEventProgramName", true)]
	[VariableDef("Window", VariableVisibilityType_Enum.Method, "Window", false)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Method, "GridStateKey", true)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Method, "ModalEventReturnValues", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Condition, "ConfirmationSubId", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Method, "ConfirmMessage", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Method, "ControlsListItem", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Method, "WizardItemIndex", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Method, "ConfirmationRequired", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Method, "WizardMainSDT", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Method, "LineSeparatorControlsListItem", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Condition, "ControlsList", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Condition, "LineSeparatorControlsList", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Method, "ServerDateVariable", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Method, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]

	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.ControlType, ControlVisibilityType_Enum.Condition, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("ButtonConfirmYes", ControlType_Enum.ControlType, ControlVisibilityType_Enum.Condition, "I_ButtonConfirmYes", true)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.ControlType, ControlVisibilityType_Enum.Condition, "TableConditionalConfirm", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.ControlType, ControlVisibilityType_Enum.Condition, "PopOver_WC", true)]
	[ControlDef("ModalWindow", ControlType_Enum.ControlType, ControlVisibilityType_Enum.Condition, "K2BT_ModalWindow", true)]
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.ControlType, ControlVisibilityType_Enum.Condition, "Section_CondConf_Dialog_Inner", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.ControlType, ControlVisibilityType_Enum.Condition, "LineSeparatorUserControl", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.ControlType, ControlVisibilityType_Enum.Condition, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.ControlType, ControlVisibilityType_Enum.Condition, "Section_CondConf_Dialog", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.ControlType, ControlVisibilityType_Enum.Condition, "ContextHelpUserControl", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.ControlType, ControlVisibilityType_Enum.Condition, "PopOver_UC", true)]
	[ControlDef("ModalWebComponent", ControlType_Enum.ControlType, ControlVisibilityType_Enum.Condition, "K2BT_ModalWindowComponent", true)]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.ControlType, ControlVisibilityType_Enum.Condition, "I_ButtonConfirmNo", true)]
	[ControlDef("PopOverSection", ControlType_Enum.ControlType, ControlVisibilityType_Enum.Condition, "PopOver_Section", true)]

	[MethodDef("ConfirmYes", MethodType_Enum.Procedural,MethodVisibilityType_Enum.Local, "'ConfirmYes'", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Procedural,MethodVisibilityType_Enum.Local, "'ConfirmNo'", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Event,MethodVisibilityType_Enum.Event, "'U_WizardConfirm'", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Procedural,MethodVisibilityType_Enum.Local, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Procedural,MethodVisibilityType_Enum.Global, "GlobalEvents.K2BT_ModalCancelled", true)]
	[MethodDef("Refresh", MethodType_Enum.Procedural,MethodVisibilityType_Enum.Global, "Refresh", false)]
	[MethodDef("Start", MethodType_Enum.Procedural,MethodVisibilityType_Enum.Global, "Start", false)]
	[MethodDef("RefreshPage", MethodType_Enum.Event,MethodVisibilityType_Enum.Event, "'U_RefreshPage'", false)]
	[MethodDef("StartPage", MethodType_Enum.Event,MethodVisibilityType_Enum.Event, "'U_StartPage'", false)]
	[MethodDef("OpenPage", MethodType_Enum.Event,MethodVisibilityType_Enum.Event, "'U_OpenPage'", false)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Procedural,MethodVisibilityType_Enum.Global, "PopOver_UC.ClearComponent", true)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.Procedural,MethodVisibilityType_Enum.Global, "K2BT_ModalWindow.OnClose", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Procedural,MethodVisibilityType_Enum.Global, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Procedural,MethodVisibilityType_Enum.Global, "GlobalEvents.K2BT_ModalConfirmed", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator,
		IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty,
		ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		#region SDT Starred Items

		// Scans only the root of the main wizard SDT. For every SDTLevel whose Name equals
		// itemName, it collects the names of that level's direct SDTItem children and skips nested
		// levels. For example, a root level "Orders" holding items OrderId and Date plus a
		// sublevel Lines returns [OrderId, Date]. If no level matches, the collection is empty. If
		// several root levels share the name, their items are all appended in order, and
		// duplicates are kept.
		private BaseCollection<string> GetSDTLevelItems(string itemName)
		{
			// A new collection is built on every call, so callers can change the result without
			// touching the SDT.
			BaseCollection<string> mainItems = new BaseCollection<string>();
			// The Where filter keeps only root members that are levels, so the cast in the foreach
			// cannot fail on plain SDTItem members.
			foreach (SDTLevel item in GetMainWizardSDT().SDTStructure.Root.Items.Where(item => item is SDTLevel))
			{
				if (item.Name == itemName)
				{
					foreach (SDTItem sdtItem in item.Items.Where(child => child is SDTItem))
					{
						mainItems.Add(sdtItem.Name);
					}
				}
			}
			return mainItems;
		}

		// Unlike GetSDTLevelItems, this works on the SDT passed in and stops at the first root
		// level whose Name matches. It returns that level's "idCollectionItemName" property as a
		// string.
		private string GetSDTLevelDefinition(SDT mainSDT, string itemName)
		{
			foreach (SDTLevel sdtlevel in mainSDT.SDTStructure.Root.Items.Where(item => item is SDTLevel))
			{
				if (sdtlevel.Name == itemName)
				{
					return sdtlevel.GetPropertyValue<string>("idCollectionItemName");
				}
			}
			// No root level matched, so the result is an empty string rather than null.
			return string.Empty;
		}

		#endregion

		#region SDT Variable Load

		// Emitting selection-loading code requires all four conditions. The grid must not be an
		// SDT grid, the wizard fields must include the grid's own internal name, the grid must
		// generate new-row selection, and the internal name of every selected key's linked
		// attribute must also be a wizard field. A grid with no selected keys passes the last
		// test, because All is true on an empty sequence.
		private bool ShouldGenerateSelectionInitialization(BaseGridNode baseGridNode, BaseCollection<string> collectionFields)
		{
			// The && chain short-circuits, so SDT grids never reach ShouldGenerateNewRowSelection
			// or GetSelectedKeyItems.
			return baseGridNode.GridType != BaseGridNode.GridType_Enum.SDTGrid &&
				collectionFields.Contains(baseGridNode.InternalName) &&
				baseGridNode.ShouldGenerateNewRowSelection() && baseGridNode.GetSelectedKeyItems().All(key => collectionFields.Contains(key.LinkedAttributeReference.GetInternalName()));
		}

		// When selection loading is allowed, the grid itself writes the lines. It receives the
		// wizard SDT variable name, the variable name for the grid's wizard SDT item, its own
		// internal name and the item names of the level sharing that name. When the condition
		// fails, nothing is appended.
		private void AppendGridsAttVarsWizardSDTLoad(StringBuilder sb, BaseGridNode baseGridNode, BaseCollection<string> collectionFields)
		{
			if (ShouldGenerateSelectionInitialization(baseGridNode, collectionFields))
			{
				baseGridNode.LoadSelectionFromSDT(sb, GetWizardSDTVariableName(), GetVariableNameFromId(GetWizardSDTItemInternalName(baseGridNode.InternalName)), baseGridNode.InternalName, GetSDTLevelItems(baseGridNode.InternalName));
			}
		}
		// For grids whose rows come from an SDT, the grid's whole SDT variable is assigned from
		// the matching path inside the wizard SDT. If no referenced SDT matches the grid, nothing
		// is written.
		private void AppendGridsBasedOnSDTWizardSDTLoad(StringBuilder sb, BaseGridNode baseGridNode, BaseCollection<ReferencedSDT> referenceCollectionSDT)
		{
			ReferencedSDT gridSDT = GetReferenceSDTFromGridNode(baseGridNode, referenceCollectionSDT);
			if (gridSDT != null)
			{
				// ItemPath() is joined straight after the wizard variable name with no separator.
				// For example, wizard variable WizardData, grid variable Grid1SDT and item path
				// ".Orders" give "&Grid1SDT = &WizardData.Orders".
				sb.AppendLine($"&{baseGridNode.GetVariableNameFromId("SDTVariable")} = &{GetWizardSDTVariableName()}{gridSDT.ItemPath()}");
			}
		}

		// This is a lazy iterator, so the layout tree is walked only while the caller enumerates,
		// and it is walked again on each enumeration. Nodes of other types met during the walk are
		// skipped, and only LayoutContentNode instances are yielded.
		private IEnumerable<LayoutContentNode> GetPlainLayoutContent()
		{
			IEnumerator<Node> iter = GetLayoutNode().GetEnumerator(-2);
			while (iter.MoveNext())
			{
				if (iter.Current is LayoutContentNode layoutContentNode)
				{
					yield return layoutContentNode;
				}
			}
		}

		// Only contents whose default source is SDT and that name a BasedOnSDT can match. The SDT
		// is resolved as a knowledge-base object in the form designer part's model, and the first
		// referenced SDT holding that same object is returned. Any other content returns null.
		private ReferencedSDT LayoutContentSDTMatchesWizardSDT(LayoutContentNode layoutContent, BaseCollection<ReferencedSDT> referencedSDTs)
		{
			if (layoutContent.DefaultSource == DynamicLayoutVariableSourceEnum.SDT && layoutContent.BasedOnSDT != null)
			{
				// The "as" cast yields null when the resolved object is not an SDT.
				SDT sdtToFind = layoutContent.BasedOnSDT.GetKBObject(FormDesignerPart.Model) as SDT;
				return referencedSDTs.Find(referencedSDT => referencedSDT.SDT == sdtToFind);
			}
			return null;
		}

		// Handles each layout content in one of two ways. Contents sourced from variables get one
		// line per child LayoutVariableNode whose effective name is among sdtFields, with the same
		// name on both sides. Any other content is tested against the plain SDT references and, on
		// a match, its SDT variable is loaded from the wizard SDT path.
		private void AppendPlainLayoutVariablesWizardSDTLoad(StringBuilder sb, BaseCollection<string> sdtFields, BaseCollection<ReferencedSDT> plainSDTReferences)
		{
			foreach (LayoutContentNode layoutContent in GetPlainLayoutContent())
			{
				if (layoutContent.DefaultSource == DynamicLayoutVariableSourceEnum.Variable)
				{
					foreach (LayoutVariableNode layoutVariable in layoutContent.GetChildrenByType<LayoutVariableNode>())
					{
						// The comparison uses the effective variable name, so a layout variable is
						// copied only when the wizard SDT has a field with exactly that name. For
						// example, if sdtFields holds CustomerName, the line "&CustomerName =
						// &WizardData.CustomerName" is written.
						if (sdtFields.Contains(layoutVariable.GetEffectiveVariableName()))
						{
							sb.AppendLine($"&{layoutVariable.GetEffectiveVariableName()} = &{GetWizardSDTVariableName()}.{layoutVariable.GetEffectiveVariableName()}");
						}
					}
				}
				else
				{
					// This else branch runs for every source other than Variable, but
					// LayoutContentSDTMatchesWizardSDT returns null unless the source is SDT, so
					// other sources add nothing.
					ReferencedSDT referencedSDT = LayoutContentSDTMatchesWizardSDT(layoutContent, plainSDTReferences);
					if (referencedSDT != null)
					{
						sb.AppendLine($"&{layoutContent.GetVariableNameFromId("SDTVariable")} = &{GetWizardSDTVariableName()}{referencedSDT.ItemPath()}");
					}
				}
			}
		}

		#endregion

		#region SDT Variable Save

		// This is the reverse of the SDT branch in AppendPlainLayoutVariablesWizardSDTLoad: each
		// SDT-based layout content that matches a plain reference writes its SDT variable back
		// into the wizard SDT at that item path. Layout contents sourced from variables are not
		// handled here.
		private void AppendPlainLayoutVariablesWizardSDTSave(StringBuilder sb, BaseCollection<ReferencedSDT> plainReferencesSDT)
		{
			foreach (LayoutContentNode layoutContent in GetPlainLayoutContent())
			{
				ReferencedSDT referencedSDT = LayoutContentSDTMatchesWizardSDT(layoutContent, plainReferencesSDT);
				if (referencedSDT != null)
				{
					// The target name comes from GetVariableNameFromId("WizardMainSDT"), whereas
					// the load helpers read from GetWizardSDTVariableName().
					sb.AppendLine($"&{GetVariableNameFromId("WizardMainSDT")}{referencedSDT.ItemPath()} = &{layoutContent.GetVariableNameFromId("SDTVariable")}");
				}
			}
		}

		#endregion

		#region WizardMainSDT Auto Mapping



		// Each name that WizardMainSDTMatchVariables yields for plainFields becomes one assignment
		// line with the same name on both sides. For example, "Total" gives "&Total =
		// &WizardData.Total". When nothing matches, nothing is appended.
		private void AppendPlainVariablesWizardSDTLoad(StringBuilder sb, BaseCollection<string> plainFields)
		{
			foreach (string matchedVariable in WizardMainSDTMatchVariables(false, plainFields))
			{
				sb.AppendLine($"&{matchedVariable} = &{GetWizardSDTVariableName()}.{matchedVariable}");
			}
		}



		#endregion
	}
}
