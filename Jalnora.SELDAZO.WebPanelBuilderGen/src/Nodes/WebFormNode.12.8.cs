/*
 * Produces lines of generated source that copy values between a wizard's main SDT variable and the
 * form's variables, grids and layout contents. GetWizardSDTFields first splits the main SDT's
 * top-level items into leaf field names and collection level names. The Append...Load methods then
 * match form elements against those lists and write one "&Target = &Source" line per match into a
 * shared StringBuilder, and AppendPlainLayoutVariablesWizardSDTSave writes the reverse
 * assignments. Plain variables are matched by effective variable name, while layout contents and
 * attribute blocks are matched by SDT Guid against referenced SDT lists the caller supplies. None
 * of these methods keep state on the node; each works from its arguments and the node tree.
 */
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CollectionIterator;
using Jalnora.SELDAZO.Common.Helpers.SELDAZOFilter;
using Jalnora.SELDAZO.Common.Helpers.SELDAZOFilter.Nodes;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.Helpers.PopOver.Nodes;
using Jalnora.SELDAZO.Common.Helpers.PopOver.Property;
using Jalnora.SELDAZO.Common.LogHelpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using LanviRa.Utils;
using LanviRa.Resources;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Enums;
using Artech.Genexus.Common.Expressions;
using Artech.Genexus.Common.Expressions.Parser;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Interfaces;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Categories;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Enums;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Interfaces;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Converters;
using Artech.Architecture.UI.Framework.Packages;
using Artech.Architecture.UI.Framework.Services;

using Artech.Common;
using Artech.Common.Collections;
using Artech.Common.CSEntities;
using Artech.Common.Diagnostics;
using Artech.Common.Exceptions;
using Artech.Common.Helpers;
using Artech.Common.Helpers.IO;
using Artech.Common.Helpers.Json;
using Artech.Common.Helpers.Reflection;
using Artech.Common.Helpers.Structure;
using Artech.Common.Messages;
using Artech.Common.Reactive;

using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Compatibility;
using Jalnora.SELDAZO.Common.DeclareTools;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.Layout;
using Jalnora.SELDAZO.Common.Helpers.Access;


using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Services;
using Jalnora.SELDAZO.ObjectDesigner.Settings;







using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Attributes on the node list the variables, controls and methods tied to the web form; the
	// members below only build wizard SDT load and save text from the node tree.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), CaptionProperties = "Title", InternalNameVisible = false)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Private, "ModalEventProgramName", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage", true)]
	[ControlDef("PopOverSection", ControlType_Enum.Section, ControlVisibilityType_Enum.Public, "PopOver_Section", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Section, ControlVisibilityType_Enum.Public, "PopOver_UC", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Section, ControlVisibilityType_Enum.Public, "PopOver_WC", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Section, ControlVisibilityType_Enum.Public, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.Section, ControlVisibilityType_Enum.Public, "K2BT_ConfirmDialog", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Section, ControlVisibilityType_Enum.Public, "LineSeparatorUserControl", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Section, ControlVisibilityType_Enum.Public, "ContextHelpUserControl", true)]
	[ControlDef("ModalWindow", ControlType_Enum.Section, ControlVisibilityType_Enum.Public, "K2BT_ModalWindow", true)]
	[ControlDef("ModalWebComponent", ControlType_Enum.Section, ControlVisibilityType_Enum.Public, "K2BT_ModalWindowComponent", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.Private, "SavedGridView", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection", true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Private, "HttpRequest", false)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext", false)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.Private, "Message", false)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
	[VariableDef("Window", VariableVisibilityType_Enum.Private, "Window", false)]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Private, "ModalWindowOrigin", true)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Private, "ModalEventReturnValues", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Private, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, "PopOverControlsItem", true)]
	[VariableDef("Session")]
	[VariableDef("Guid")]
	[VariableDef("OutFile")]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, "PopOverSelectedUrl", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.Private, "GridConfiguration", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Public, MethodVisibilityType_Enum.Public, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Public, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalCancelled", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Public, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Public, MethodVisibilityType_Enum.Private, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Abstract, MethodVisibilityType_Enum.Protected, "'U_WizardConfirm'", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Public, MethodVisibilityType_Enum.Private, "PopOver_UC.ClearComponent", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Public, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
	[MethodDef("RefreshPage", MethodType_Enum.Abstract, MethodVisibilityType_Enum.Protected, "'U_RefreshPage'", false)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.Public, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[MethodDef("OpenPage", MethodType_Enum.Abstract, MethodVisibilityType_Enum.Protected, "'U_OpenPage'", false)]
	[MethodDef("StartPage", MethodType_Enum.Abstract, MethodVisibilityType_Enum.Protected, "'U_StartPage'", false)]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.Public, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[MethodDef("Refresh", MethodType_Enum.Public, MethodVisibilityType_Enum.Private, "Refresh", false)]
	[MethodDef("ConfirmNo", MethodType_Enum.Public, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]
	[MethodDef("Start", MethodType_Enum.Public, MethodVisibilityType_Enum.Private, "Start", false)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.Public, MethodVisibilityType_Enum.Private, "K2BT_ModalWindow.OnClose", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		// Looks up a top-level level of the SDT by exact, case-sensitive name and returns its
		// "idCollectionItemName" property. Only direct children of the structure root that are
		// SDTLevel are searched, so nested levels are never found. When nothing matches, the
		// result is string.Empty rather than null, and callers must treat an empty string as "not
		// found".
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetSDTLevelDefinition(SDT mainSDT, string itemName)
		{
			foreach (SDTLevel sdtLevel in from item in mainSDT.SDTStructure.Root.Items
										  where item is SDTLevel
										  select item)
			{
				if (sdtLevel.Name == itemName)
				{
					return sdtLevel.GetPropertyValue<string>("idCollectionItemName");
				}
			}
			return string.Empty;
		}

		// Decides whether a grid's selection should be restored from the wizard SDT. All four
		// conditions must hold: the grid is not an SDT grid, its internal name is one of the
		// collection fields, the grid asks for new row selection, and every selected key item's
		// variable name is among the SDT level items for that grid. Because Enumerable.All returns
		// true on an empty sequence, a grid with no selected key items passes the last check.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool ShouldGenerateSelectionInitialization(BaseGridNode baseGridNode, BaseCollection<string> collectionFields)
		{
			return baseGridNode.GridType != BaseGridNode.GridType_Enum.SDTGrid
				&& collectionFields.Contains(baseGridNode.InternalName)
				&& baseGridNode.ShouldGenerateNewRowSelection()
				&& System.Linq.Enumerable.All<IGridItem>(baseGridNode.GetSelectedKeyItems(), (IGridItem gridItem) => this.GetSDTLevelItems(baseGridNode.InternalName).Contains(baseGridNode.GetVariableNameFromId(gridItem.Id)));
		}

		// Delegates the actual text to the grid's LoadSelectionFromSDT, handing it the wizard SDT
		// variable name, the variable name of the grid's wizard SDT item and the level items.
		// Nothing is appended unless ShouldGenerateSelectionInitialization agrees.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendGridsAttVarsWizardSDTLoad(StringBuilder sb, BaseGridNode baseGridNode, BaseCollection<string> collectionFields)
		{
			if (!this.ShouldGenerateSelectionInitialization(baseGridNode, collectionFields))
			{
				return;
			}
			baseGridNode.LoadSelectionFromSDT(sb, this.GetWizardSDTVariableName(), base.GetVariableNameFromId(this.GetWizardSDTItemInternalName(baseGridNode.InternalName)), baseGridNode.InternalName, this.GetSDTLevelItems(baseGridNode.InternalName));
		}

		// For a grid whose data comes from an SDT that the wizard SDT also references, emits an
		// assignment of the wizard SDT member to the grid's own "SDTVariable" variable.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendGridsBasedOnSDTWizardSDTLoad(StringBuilder sb, BaseGridNode baseGridNode, BaseCollection<ReferencedSDT> referenceCollectionSDT)
		{
			// A null result means the grid's SDT is not among the referenced SDTs, so there is
			// nothing to load and no line is written.
			ReferencedSDT referenceSDTFromGridNode = this.GetReferenceSDTFromGridNode(baseGridNode, referenceCollectionSDT);
			if (referenceSDTFromGridNode == null)
			{
				return;
			}
			// ItemPath() is concatenated directly after the wizard SDT name with no separator
			// added here, unlike the plain-field lines that insert "." themselves.
			sb.AppendLine(string.Concat(new string[]
			{
				"&",
				baseGridNode.GetVariableNameFromId("SDTVariable"),
				" = &",
				this.GetWizardSDTVariableName(),
				referenceSDTFromGridNode.ItemPath()
			}));
		}

		// Returns every LayoutContent node anywhere below this node. The selection runs on the
		// first MoveNext of the lazy iterator and is copied into an array first, so later changes
		// to the tree do not affect an enumeration in progress. The Cast throws if a selected
		// element is not a LayoutContentNode.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private IEnumerable<LayoutContentNode> GetPlainLayoutContent()
		{
			LayoutContentNode[] array = base.SelectElements(".//LayoutContent").Cast<LayoutContentNode>().ToArray<LayoutContentNode>();
			foreach (LayoutContentNode item in array)
			{
				yield return item;
			}
		}

		// Finds the referenced SDT that corresponds to a layout content, or returns null. Only
		// contents whose default source is SDT and that have a BasedOnSDT are considered. The
		// reference is resolved to a KB object in the form designer's model, and the first entry
		// in referencedSDTs with the same Guid wins.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private ReferencedSDT LayoutContentSDTMatchesWizardSDT(LayoutContentNode layoutContent, BaseCollection<ReferencedSDT> referencedSDTs)
		{
			ReferencedSDT referencedSDT = null;
			if (layoutContent.DefaultSource == DynamicLayoutVariableSourceEnum.SDT && layoutContent.BasedOnSDT != null)
			{
				SDT sdtToFind = layoutContent.BasedOnSDT.GetKBObject(base.FormDesignerPart.Model) as SDT;
				referencedSDT = referencedSDTs.Find((ReferencedSDT referencedSDT1) => sdtToFind.Guid == referencedSDT1.SDTReference.Guid);
			}
			return referencedSDT;
		}

		// Writes load lines for layout contents, choosing per content between two shapes.
		// Variable-sourced contents get one line per child layout variable whose effective name is
		// a plain SDT field, e.g. a variable "Amount" with wizard SDT variable "W" gives "&Amount
		// = &W.Amount". Any other content is tried as an SDT-based content and, if its SDT is
		// referenced, gets one line assigning the wizard SDT member to the content's
		// "SDTVariable".
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendPlainLayoutVariablesWizardSDTLoad(StringBuilder sb, BaseCollection<string> sdtFields, BaseCollection<ReferencedSDT> plainSDTReferences)
		{
			foreach (LayoutContentNode content in this.GetPlainLayoutContent())
			{
				// The check reads DefaultSource, so a content whose variables come from elsewhere
				// falls through to the SDT match below, which then emits nothing unless the source
				// is SDT.
				if (content.DefaultSource == DynamicLayoutVariableSourceEnum.Variable)
				{
					foreach (LayoutVariableNode layoutVariable in content.GetChildrenByType<LayoutVariableNode>())
					{
						if (sdtFields.Contains(layoutVariable.GetEffectiveVariableName()))
						{
							sb.AppendLine(string.Concat(new string[]
							{
								"&",
								layoutVariable.GetEffectiveVariableName(),
								" = &",
								this.GetWizardSDTVariableName(),
								".",
								layoutVariable.GetEffectiveVariableName()
							}));
						}
					}
					// Skips the SDT match for variable-sourced contents; without it they would
					// also be passed to LayoutContentSDTMatchesWizardSDT, which returns null for
					// them anyway.
					continue;
				}
				ReferencedSDT referencedSDT = this.LayoutContentSDTMatchesWizardSDT(content, plainSDTReferences);
				if (referencedSDT != null)
				{
					sb.AppendLine(string.Concat(new string[]
					{
						"&",
						content.GetVariableNameFromId("SDTVariable"),
						" = &",
						this.GetWizardSDTVariableName(),
						referencedSDT.ItemPath()
					}));
				}
			}
		}

		// Mirror of the SDT branch of the load method, used when saving: each layout content whose
		// SDT is referenced gets "&<WizardMainSDT variable><path> = &<content SDTVariable>".
		// Variable-sourced layout contents are not handled here.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendPlainLayoutVariablesWizardSDTSave(StringBuilder sb, BaseCollection<ReferencedSDT> plainReferencesSDT)
		{
			foreach (LayoutContentNode layoutContent in this.GetPlainLayoutContent())
			{
				ReferencedSDT referencedSDT = this.LayoutContentSDTMatchesWizardSDT(layoutContent, plainReferencesSDT);
				if (referencedSDT != null)
				{
					// The target here is built from the "WizardMainSDT" variable id, while the
					// load lines use GetWizardSDTVariableName(); both must name the same SDT
					// variable for load and save to round-trip.
					sb.AppendLine(string.Concat(new string[]
					{
						"&",
						base.GetVariableNameFromId("WizardMainSDT"),
						referencedSDT.ItemPath(),
						" = &",
						layoutContent.GetVariableNameFromId("SDTVariable")
					}));
				}
			}
		}

		// Emits "&Name = &<wizard SDT>.Name" for every plain form variable whose effective name is
		// a leaf field of the wizard SDT. Read-only variables are included because filterReadOnly
		// is passed as false.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendPlainVariablesWizardSDTLoad(StringBuilder sb, BaseCollection<string> plainFields)
		{
			foreach (string text in this.WizardMainSDTMatchVariables(false, plainFields))
			{
				sb.AppendLine(string.Concat(new string[]
				{
					"&",
					text,
					" = &",
					this.GetWizardSDTVariableName(),
					".",
					text
				}));
			}
		}

		// Emits one load line per attributes block that GetAttributesSDTWizardRelated pairs with a
		// referenced SDT, assigning the wizard SDT member at that reference's ItemPath to the
		// block's "SDTVariable". An empty dictionary produces no lines.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendPlainAttributesSDTWizardSDTLoad(StringBuilder sb, BaseCollection<ReferencedSDT> plainSDTReferences)
		{
			Dictionary<AttributesNode, ReferencedSDT> attributesSDTWizardRelated = this.GetAttributesSDTWizardRelated(plainSDTReferences);
			foreach (AttributesNode attributesNode in attributesSDTWizardRelated.Keys)
			{
				sb.AppendLine(string.Concat(new string[]
				{
					"&",
					attributesNode.GetVariableNameFromId("SDTVariable"),
					" = &",
					this.GetWizardSDTVariableName(),
					attributesSDTWizardRelated[attributesNode].ItemPath()
				}));
			}
		}

		// Collects effective names of form variables that match names in sdtFields. Variables
		// inside filters, grids or free-style grids are excluded because those are loaded by the
		// grid and filter paths instead. When filterReadOnly is true, read-only variables are
		// dropped as well. A name is added once per matching Variable node, so two nodes with the
		// same effective name add it twice.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private BaseCollection<string> WizardMainSDTMatchVariables(bool filterReadOnly, BaseCollection<string> sdtFields)
		{
			BaseCollection<string> baseCollection = new BaseCollection<string>();
			foreach (VariableNode variableNode in base.SelectElements(".//Variable"))
			{
				if (!variableNode.IsInsideParentType<FiltersNode>() && !variableNode.IsInsideParentType<GridNode>() && !variableNode.IsInsideParentType<FreeStyleGridNode>())
				{
					if (sdtFields.Contains(variableNode.GetEffectiveVariableName()))
					{
						// Reads as "keep unless filtering is on and the variable is read-only":
						// with filterReadOnly false every matching variable is kept.
						if (!filterReadOnly || !variableNode.Readonly)
						{
							baseCollection.Add(variableNode.GetEffectiveVariableName());
						}
					}
				}
			}
			return baseCollection;
		}

		// Fills the two caller-owned collections from the top level of the main wizard SDT;
		// nothing is cleared first, so names are appended to whatever the collections already
		// hold. Leaf items become plain fields and collection levels become collection fields. A
		// non-collection level is put in neither list, and items nested below the root are not
		// visited.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void GetWizardSDTFields(BaseCollection<string> plainFields, BaseCollection<string> collectionFields)
		{
			KBObject mainWizardSDT = this.GetMainWizardSDT();
			SDTStructurePart part = mainWizardSDT.Parts.Get<SDTStructurePart>();
			foreach (ISDTStructureItem structureItem in part.Root.Items)
			{
				// The leaf test runs before the level test, so an item that is a leaf always
				// counts as a plain field.
				if (((IStructureItem)structureItem).IsLeafItem)
				{
					plainFields.Add(((IStructureItem)structureItem).Name);
				}
				else if (structureItem is SDTLevel && (structureItem as SDTLevel).IsCollection)
				{
					collectionFields.Add(((IStructureItem)structureItem).Name);
				}
			}
		}
	}
}
