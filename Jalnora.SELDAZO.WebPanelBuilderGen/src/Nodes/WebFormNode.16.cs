/*
 * Generates GeneXus-style source text for a web form's wizard step: the global confirm event and
 * the statements that copy values between the form's variables and a main wizard SDT.
 * GenerateGlobalWizardConfirm is the public entry point. For a menu wizard it calls
 * AppendWizardConfirmMainSDTVariablesSave, which sorts the SDT's top-level items into plain and
 * collection fields, gathers the referenced SDTs, then appends save lines in a fixed order: plain
 * variables, layout variables, attribute groups, grids. The Load helpers emit the reverse
 * assignments, from the SDT into variables. Every helper appends to the caller's StringBuilder,
 * one statement per line, and the helpers share only the collections passed between them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Interfaces;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Common.Collections;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Debug;
using Jalnora.Common.Helpers.Language;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CodeElements;
using Jalnora.Genexus.Common.Entities;
using Jalnora.Genexus.Common.Expressions;
using Jalnora.Genexus.Common.Layout;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.Properties;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Genexus.Common.Parts.WithEvents;
using Jalnora.Genexus.Common.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Data;
using Jalnora.SELDAZO.Common.Exceptions;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.Frames;
using Jalnora.SELDAZO.Common.Helpers.GenerateId;
using Jalnora.SELDAZO.Common.Helpers.Layout;
using Jalnora.SELDAZO.Common.Helpers.Localization;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.Helpers.PopOver.Model;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.HTML.Themes;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Data;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers.ThemeClasses;
using Jalnora.SELDAZO.WebPanelBuilderGen.HTML.Layout.HTMLControls;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.Attributes;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.Components;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.DynamicVariables;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.Hierarchy;
using Jalnora.SELDAZO.WebPanelBuilderGen.Source.ModalWindow;
using Jalnora.SELDAZO.WebPanelBuilderGen.Source.ModalWindowComponent;
using Jalnora.SELDAZO.WebPanelBuilderGen.Source.PopOverUserControl;
using Jalnora.SELDAZO.WebPanelBuilderGen.Source.PopOverWebComponent;
using Jalnora.SELDAZO.WebPanelBuilderGen.WordHelper;
using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.Compiler.Tokens;
using Jalnora.Udm.Framework.References;
using Jalnora.Udm.Framework.Templates;
using Jalnora.Udm.FrameWork.Concurrency;
using K2BT.Resources;

namespace  Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The ids declared in these attributes are the ones the methods below resolve through
	// GetVariableNameFromId and GetVariableNameFromMethodInternalName, for example
	// "WizardMainSDT", "StepCompleted", "WizardItemInCollection", "WizardItemIndex" and
	// "UserWizardConfirm". Renaming an id here without changing its lookups breaks the generated
	// wizard code.
	[NodeDefinition("WebForm", false, "WebPanel", InternalNameVisible = false, CaptionProperties = "Title")]
	[VariableDef("Guid")]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.NodeId, "AttributeName", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.NodeId, "ConfirmMessage", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.PublicVariable, "ConfirmationSubId", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.NodeId, "CurrentColumn", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.PublicVariable, "ActivityList", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.PublicVariable, "ActivityListItem", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.NodeId, "ColumnTitle", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.NodeId, "ConfirmationRequired", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.PublicVariable, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.NodeId, "ControlsListItem", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.NodeId, "FoundColumn", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.NodeId, "GridColumn", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.NodeId, "GridColumns", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.NodeId, "GridConfiguration", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.PublicVariable, "GridState", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.NodeId, "GridStateFilterValue", true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.NodeId, "GridStateKey", true)]
	[VariableDef("HttpRequest")]
	[VariableDef("InCollection", VariableVisibilityType_Enum.PublicVariable, "InCollection", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.PublicVariable, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.NodeId, "LineSeparatorControlsListItem", true)]
	[VariableDef("Message", VariableVisibilityType_Enum.NodeId, "Message", false)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.NodeId, "ModalEventProgramName", true)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.NodeId, "ModalEventReturnValues", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.PublicVariable, "MultiRowCurrentIndex", true)]
	[VariableDef("OutFile")]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.NodeId, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.NodeId, "PopOverControlsItem", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.NodeId, "PopOverSelectedUrl", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.NodeId, "SavedGridView", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.NodeId, "GridColumnSelectedByDefault", true)]
	[VariableDef("Session")]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.NodeId, "ServerDateVariable", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.NodeId, "ServerNowVariable", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.NodeId, "WizardStepCompleted", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.NodeId, "TrnContext", false)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.NodeId, "TrnContextAtt", false)]
	[VariableDef("Window", VariableVisibilityType_Enum.NodeId, "Window", false)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.NodeId, "WizardData", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.NodeId, "WizardItemInCollection", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.NodeId, "WizardItemIndex", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.NodeId, "WizardMainSDT", true)]

	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.Default, ControlVisibilityType_Enum.Default, "K2BT_ConfirmDialog", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Default, ControlVisibilityType_Enum.Default, "ContextHelpUserControl", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Default, ControlVisibilityType_Enum.Default, "LineSeparatorUserControl", true)]
	[ControlDef("ModalWebComponent", ControlType_Enum.Default, ControlVisibilityType_Enum.Default, "K2BT_ModalWindowComponent", true)]
	[ControlDef("ModalWindow", ControlType_Enum.Default, ControlVisibilityType_Enum.Default, "K2BT_ModalWindow", true)]
	[ControlDef("PopOverSection", ControlType_Enum.Default, ControlVisibilityType_Enum.Default, "PopOver_Section", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Default, ControlVisibilityType_Enum.Default, "PopOver_UC", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Default, ControlVisibilityType_Enum.Default, "PopOver_WC", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Default, ControlVisibilityType_Enum.Default, "Table_LineSeparator_ContextHelp_Container", true)]

	[MethodDef("ConfirmDialogCancel", MethodType_Enum.Regular, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.Regular, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Regular, MethodVisibilityType_Enum.Public, "\'ConfirmNo\'", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Regular, MethodVisibilityType_Enum.Public, "\'ConfirmYes\'", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Regular, MethodVisibilityType_Enum.Public, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Regular, MethodVisibilityType_Enum.Innate, "GlobalEvents.K2BT_ModalCancelled", true)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.Regular, MethodVisibilityType_Enum.Innate, "K2BT_ModalWindow.OnClose", true)]
	[MethodDef("OpenPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Event, "\'U_OpenPage\'", false)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Regular, MethodVisibilityType_Enum.Innate, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Regular, MethodVisibilityType_Enum.Innate, "PopOver_UC.ClearComponent", true)]
	[MethodDef("Refresh", MethodType_Enum.Regular, MethodVisibilityType_Enum.Innate, "Refresh", false)]
	[MethodDef("RefreshPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Event, "\'U_RefreshPage\'", false)]
	[MethodDef("Start", MethodType_Enum.Regular, MethodVisibilityType_Enum.Innate, "Start", false)]
	[MethodDef("StartPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Event, "\'U_StartPage\'", false)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Regular, MethodVisibilityType_Enum.Innate, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Event, "\'U_WizardConfirm\'", true)]

	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.NodeId, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.NodeId, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.NodeId, "ModalWindowOrigin", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.NodeId, "MultipleFilterItem_{InternalName}", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IVariablesGenerator, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{

		// Emits the load direction for plain fields, one line per match of the form "&Name =
		// &<wizard SDT variable>.Name". It passes false to WizardMainSDTMatchVariables, so
		// read-only variables are loaded as well; the save direction skips them.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendPlainVariablesWizardSDTLoad(StringBuilder sb, BaseCollection<String> plainFields)
		{
			foreach (String variableName in WizardMainSDTMatchVariables(false, plainFields))
			{
				sb.AppendLine("&" + variableName + " = &" + GetWizardSDTVariableName() + "." + variableName);
			}
		}

		// Emits one assignment for each Attributes node that GetAttributesSDTWizardRelated pairs
		// with a referenced SDT, copying the SDT member at that reference's ItemPath into the
		// node's SDT/BC variable.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendPlainAttributesSDTWizardSDTLoad(StringBuilder sb, BaseCollection<ReferencedSDT> plainSDTReferences)
		{
			Dictionary<AttributesNode, ReferencedSDT> attributesSDTWizardRelated = GetAttributesSDTWizardRelated(plainSDTReferences);

			foreach (AttributesNode attributeNode in attributesSDTWizardRelated.Keys)
			{
				// ItemPath() is concatenated straight after the variable name, and no separator is
				// added here.
				sb.AppendLine("&" + attributeNode.SdtOrBcVariableName + " = &" + GetWizardSDTVariableName() + attributesSDTWizardRelated[attributeNode].ItemPath());
			}
		}

		// Returns the effective names of form variables that have a same-named field in sdtFields.
		// Variables nested anywhere under a filters, grid or free-style grid node are excluded.
		// When filterReadOnly is true, read-only variables are dropped too. Example: with fields
		// {CustomerId, Name}, where Name is read-only and a variable Other also exists, true gives
		// [CustomerId] and false gives [CustomerId, Name]. A name is added once for every matching
		// node, so two nodes with the same effective name produce it twice.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private BaseCollection<String> WizardMainSDTMatchVariables(bool filterReadOnly, BaseCollection<String> sdtFields)
		{
			BaseCollection<String> matchingVariables = new BaseCollection<string>();

			List<VariableNode> variables = SelectElements<VariableNode>(".//Variable");

			foreach (VariableNode variableNode in variables)
			{
				// Grid and filter variables are left out here because grids reach the SDT through
				// the collection and selection paths in AppendGridsVariablesWizardSDTSave.
				if (!variableNode.IsInsideParentType<FiltersNode>() && !variableNode.IsInsideParentType<GridNode>() && !variableNode.IsInsideParentType<FreeStyleGridNode>()) // Filters or Grids
				{
					if (sdtFields.Contains(variableNode.GetEffectiveVariableName()))
					{
						if (filterReadOnly && variableNode.Readonly)
						{
							continue;
						}

						matchingVariables.Add(variableNode.GetEffectiveVariableName());
					}
				}
			}

			return matchingVariables;
		}

		// Looks only at the direct children of the main wizard SDT's structure root, not at nested
		// levels. Leaf items go into plainFields and collection levels into collectionFields. A
		// non-collection sub-level lands in neither list, so none of the field-based helpers map
		// it. Both lists are filled in place and never cleared, so callers pass new ones.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void GetWizardSDTFields(BaseCollection<String> plainFields, BaseCollection<String> collectionFields)
		{
			foreach (ISDTStructureItem child in GetMainWizardSDT().Parts.Get<SDTStructurePart>().Root.Items)
			{
				if (child.IsLeafItem)
				{
					plainFields.Add(child.Name);
				}
				else if (child is SDTLevel && (child as SDTLevel).IsCollection)
				{
					collectionFields.Add(child.Name);
				}
			}
		}

		// Returns null when the form is neither inside a wizard nor a menu wizard, and no event is
		// produced. Otherwise the output is: a Do of the user's confirm routine; If
		// &StepCompleted; the StepCompleted assignment; for a menu wizard, the SDT save lines and
		// the next-step call; then EndIf.
		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("GlobalWizardConfirm")]
		public String GenerateGlobalWizardConfirm()
		{
			if (!IsInsideWizard() && !IsMenuWizard())
				return null;

			StringBuilder sb = new StringBuilder();
			// The user routine runs first so that it can set StepCompleted before the generated If
			// tests it.
			sb.AppendLine("Do " + GetVariableNameFromMethodInternalName("UserWizardConfirm"));
			sb.AppendLine("If &" + GetVariableNameFromId("StepCompleted"));
			sb.AppendLine("&" + GetVariableNameFromId("StepCompleted") + " = True");

			// Only a menu wizard copies the form's values into the main SDT and forwards it. A
			// form that is merely inside a wizard gets just the Do/If block.
			if (IsMenuWizard())
			{
				AppendWizardConfirmMainSDTVariablesSave(sb);
				// Emits a call like "MainBC.SELDAZO_WizardNext(&WizardMainSDT.ToJson())", using
				// the resolved main BC id and the resolved variable name, to hand the whole
				// serialized structure onward.
				sb.AppendLine(String.Format("{0}.{1}(&{2}.ToJson())", GetCurrentMainBCID(), "SELDAZO_WizardNext", GetVariableNameFromId("WizardMainSDT")));
			}

			sb.AppendLine("EndIf");

			return sb.ToString();
		}

		// The four collections start empty and are filled in place by the two gatherer calls
		// before any appender reads them. The four append calls fix the order of the emitted
		// assignments.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendWizardConfirmMainSDTVariablesSave(StringBuilder sb)
		{
			BaseCollection<String> plainFields = new BaseCollection<string>();
			BaseCollection<String> collectionFields = new BaseCollection<string>();
			BaseCollection<ReferencedSDT> plainSDTReferences = new BaseCollection<ReferencedSDT>();
			BaseCollection<ReferencedSDT> referenceCollectionSDT = new BaseCollection<ReferencedSDT>();

			GetWizardSDTFields(plainFields, collectionFields);
			GetAllReferencedSDTs(plainSDTReferences, referenceCollectionSDT);

			AppendPlainVariablesWizardSDTSave(sb, plainFields);
			AppendPlainLayoutVariablesWizardSDTSave(sb, plainSDTReferences);
			AppendPlanAttributesSDTWizardSDTSave(sb, plainSDTReferences);
			AppendGridsVariablesWizardSDTSave(sb, collectionFields, referenceCollectionSDT);
		}

		// Grids built on an SDT have their whole SDT variable assigned into the main SDT. Any
		// other grid contributes only its selection, and only when
		// ShouldGenerateSelectionInitialization accepts it against the collection field names.
		// Grids that pass neither path emit nothing.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendGridsVariablesWizardSDTSave(StringBuilder sb, BaseCollection<String> collectionFields, BaseCollection<ReferencedSDT> referenceCollectionSDT)
		{
			foreach (BaseGridNode grid in SelectGrids())
			{
				if (grid.GridType == BaseGridNode.GridType_Enum.SDTGrid)
				{
					AppendGridsBasedOnSDTWizardSDTSave(sb, grid, referenceCollectionSDT);
				}
				else
				{
					if (ShouldGenerateSelectionInitialization(grid, collectionFields))
					{
						// SaveSelectionToSDT receives the main SDT name, the item variable
						// resolved for this grid's internal name, the level items for that name
						// and the two iteration variables, so the selection is written through
						// those generated variables.
						grid.SaveSelectionToSDT(sb, GetVariableNameFromId("WizardMainSDT"), GetVariableNameFromId(GetWizardSDTItemInternalName(grid.InternalName)), grid.InternalName, GetSDTLevelItems(grid.InternalName), GetVariableNameFromId("WizardItemInCollection"), GetVariableNameFromId("WizardItemIndex"));
					}
				}
			}
		}

		// Returns null in three cases: the grid has no SdtOrBC; the object it resolves to is not
		// an SDT, because the "as" cast yields null; or no referenced SDT has the same
		// CompleteName. Matching is by full name only.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private ReferencedSDT GetReferenceSDTFromGridNode(BaseGridNode baseGridNode, BaseCollection<ReferencedSDT> referenceCollectionSDT)
		{
			if (baseGridNode.SdtOrBC != null)
			{
				SDT relatedSDT = baseGridNode.SdtOrBC.GetKBObject(FormDesignerPart.Model) as SDT;

				if (relatedSDT != null)
				{
					return referenceCollectionSDT.Find(rsdt => { return rsdt.CompleteName == relatedSDT.CompleteName; });
				}
			}

			return null;
		}

		// Emits "&WizardMainSDT<ItemPath>= &<grid variable>", so the grid's whole SDT variable
		// replaces that member of the main SDT. When no reference is found, nothing is written.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendGridsBasedOnSDTWizardSDTSave(StringBuilder sb, BaseGridNode baseGridNode, BaseCollection<ReferencedSDT> referenceCollectionSDT)
		{
			ReferencedSDT currentReferenceSDT = GetReferenceSDTFromGridNode(baseGridNode, referenceCollectionSDT);

			if (currentReferenceSDT != null)
			{
				sb.AppendLine("&" + GetVariableNameFromId("WizardMainSDT") + currentReferenceSDT.ItemPath() + "= &" + baseGridNode.SdtOrBcVariableName);
			}
		}

		// Save counterpart of AppendPlainVariablesWizardSDTLoad. Passing true skips read-only
		// variables, so their SDT fields keep whatever value they already held. The emitted line
		// has two spaces before and after the right-hand variable.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendPlainVariablesWizardSDTSave(StringBuilder sb, BaseCollection<String> plainFields)
		{
			foreach (String variableName in WizardMainSDTMatchVariables(true, plainFields))
			{
				sb.AppendLine("&" + GetVariableNameFromId("WizardMainSDT") + "." + variableName + "  = &" + variableName + "  ");
			}
		}

		// Pairs each Attributes node that is based on a whole SDT, with an empty BasedOnSDTLevel,
		// with the referenced SDT of the same CompleteName. Nodes tied to an SDT sub-level or to
		// no SDT are skipped, and so are nodes with no matching reference. Each node is a key at
		// most once, because the loop visits each node once.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private Dictionary<AttributesNode, ReferencedSDT> GetAttributesSDTWizardRelated(BaseCollection<ReferencedSDT> referencedSDTs)
		{
			Dictionary<AttributesNode, ReferencedSDT> attributesSDTWizardRelated = new Dictionary<AttributesNode, ReferencedSDT>();

			foreach (AttributesNode attributeNode in SelectElements<AttributesNode>(".//Attributes"))
			{
				if ((attributeNode.BasedOnSDT != null) && (string.IsNullOrEmpty(attributeNode.BasedOnSDTLevel)))
				{
					SDT relatedSDT = attributeNode.BasedOnSDT.GetKBObject(FormDesignerPart.Model) as SDT;

					ReferencedSDT currentReferenceSDT = referencedSDTs.Find(rsdt => { return rsdt.CompleteName == relatedSDT.CompleteName; });

					if (currentReferenceSDT != null)
					{
						attributesSDTWizardRelated.Add(attributeNode, currentReferenceSDT);
					}
				}
			}

			return attributesSDTWizardRelated;
		}

		// Mirror of AppendPlainAttributesSDTWizardSDTLoad. It writes each paired node's SDT/BC
		// variable into the main SDT member at the reference's ItemPath. Because it takes the same
		// plainSDTReferences list, the load and save sides map the same nodes.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendPlanAttributesSDTWizardSDTSave(StringBuilder sb, BaseCollection<ReferencedSDT> plainSDTReferences)
		{
			Dictionary<AttributesNode, ReferencedSDT> attributesSDTWizardRelated = GetAttributesSDTWizardRelated(plainSDTReferences);

			foreach (AttributesNode attributeNode in attributesSDTWizardRelated.Keys)
			{
				sb.AppendLine("&" + GetVariableNameFromId("WizardMainSDT") + attributesSDTWizardRelated[attributeNode].ItemPath() + "= &" + attributeNode.SdtOrBcVariableName);
			}
		}
	}
}
