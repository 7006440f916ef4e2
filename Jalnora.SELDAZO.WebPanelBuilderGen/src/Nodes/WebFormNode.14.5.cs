/*
 * Builds the event code that a wizard step's web form emits when the wizard's confirm global event
 * fires. When the form sits inside a wizard, the code marks the step as completed, copies the
 * form's values into the main wizard SDT variable, runs the user's confirm procedure and then
 * raises the wizard-next global event with that SDT serialized as JSON. The copy always follows
 * the same order: first plain variables whose names match top-level leaf fields of the main wizard
 * SDT, then grids, then layout variables and attribute groups tied to referenced SDTs. Grids and
 * attribute groups are matched to SDT members by resolving their based-on SDT in the form
 * designer's model and comparing it with each referenced SDT's definition. All output goes as
 * lines into one shared StringBuilder, so the order of the append calls is the order of the
 * generated statements.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Linq;

using Jalnora.Architecture.Common.Objects;

using Jalnora.Common.Collections;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Helpers.Encoding;
using Jalnora.Common.Helpers.IO;

using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Genexus.Common.Objects;

using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.ObjectDesigner.Generator;

using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exceptions;
using K2BT;
using Jalnora.Common.Exceptions;
using Jalnora.Common.Helpers.XML;
using Jalnora.Common.Log;
using System.Xml.Serialization;
using System.Xml.Schema;
using Jalnora.Udm.Framework;
using Jalnora.Genexus.Common;
using Jalnora.Common.Helpers;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Common.Properties;
using Jalnora.Common;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Architecture.Common.Collections;
using Jalnora.SELDAZO.Common.Helpers.PopOver;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// WebForm root type.
	/// </summary>
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Object, ControlVisibilityType_Enum.Public, "ContextHelpUserControl")]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Object, ControlVisibilityType_Enum.Public, "LineSeparatorUserControl")]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.Object, ControlVisibilityType_Enum.Public, "K2BT_ConfirmDialog")]

	[ControlDef("ModalWindow", ControlType_Enum.Object, ControlVisibilityType_Enum.Public, "K2BT_ModalWindow")]
	[ControlDef("ModalWebComponent", ControlType_Enum.Object, ControlVisibilityType_Enum.Public, "K2BT_ModalWindowComponent")]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Object, ControlVisibilityType_Enum.Public, "Table_LineSeparator_ContextHelp_Container")]

	[ControlDef("PopOverWebComponent", ControlType_Enum.Object, ControlVisibilityType_Enum.Public, "PopOver_WC")]
	[ControlDef("PopOverSection", ControlType_Enum.Object, ControlVisibilityType_Enum.Public, "PopOver_Section")]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Object, ControlVisibilityType_Enum.Public, "PopOver_UC")]

	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.External, "ServerDateVariable", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.External, "ServerNowVariable", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.External, "WizardData", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.External, "GridStateFilterValue", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.External, "TrnContextAtt")]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.External, "GridStateKey", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Private, "GridState", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.External, "SavedGridView", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.External, "WizardItemIndex", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.External, "WizardStepCompleted", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.External, "WizardMainSDT", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.External, "WizardItemInCollection", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.External, "TrnContext")]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.External, "ConfirmMessage", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Private, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.External, "ControlsListItem", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Private, "ConfirmationSubId", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Private, "ActivityList", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Private, "ActivityListItem", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.External, "ConfirmationRequired", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Private, "InCollection", true)]
	[VariableDef("Window", VariableVisibilityType_Enum.External, "Window")]
	[VariableDef("Message", VariableVisibilityType_Enum.External, "Message")]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Private, "MultiRowCurrentIndex", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Private, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.External, "LineSeparatorControlsListItem", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.External, "HttpRequest")]
	[VariableDef("Guid")]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.External, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.External, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.External, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.External, "GridColumnSelectedByDefault", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.External, "GridColumn", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.External, "ModalWindowOrigin", true)]
	[MethodDef("Refresh", MethodType_Enum.Rule, MethodVisibilityType_Enum.Public, "Refresh")]
	[MethodDef("OpenPage", MethodType_Enum.Procedure, MethodVisibilityType_Enum.Procedure, "'U_OpenPage'")]
	[MethodDef("StartPage", MethodType_Enum.Procedure, MethodVisibilityType_Enum.Procedure, "'U_StartPage'")]
	[MethodDef("Start", MethodType_Enum.Rule, MethodVisibilityType_Enum.Public, "Start")]
	[MethodDef("RefreshPage", MethodType_Enum.Procedure, MethodVisibilityType_Enum.Procedure, "'U_RefreshPage'")]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Procedure, MethodVisibilityType_Enum.Procedure, "'U_WizardConfirm'", true)]	
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Rule, MethodVisibilityType_Enum.Private, "GlobalEvents.SELDAZO_WizardConfirm", true)] 
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Rule, MethodVisibilityType_Enum.Public, @"GlobalEvents.K2BT_ModalCancelled", true)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.Rule, MethodVisibilityType_Enum.Public, @"K2BT_ModalWindow.OnClose", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Rule, MethodVisibilityType_Enum.Public, @"GlobalEvents.K2BT_ModalConfirmed", true)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.External, "ModalEventReturnValues", true)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.External, "ModalEventProgramName", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.External, "GridConfiguration", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.External, "CurrentColumn", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.External, "GridColumns", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.External, "PopOverSelectedUrl", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Rule, MethodVisibilityType_Enum.Public, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Rule, MethodVisibilityType_Enum.Public, "PopOver_UC.ClearComponent", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.External, "FoundColumn", true)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.Rule, MethodVisibilityType_Enum.Private, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.Rule, MethodVisibilityType_Enum.Private, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Rule, MethodVisibilityType_Enum.Private, "'ConfirmYes'", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Rule, MethodVisibilityType_Enum.Private, "'ConfirmNo'", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.External, "AttributeName", true)]
	[VariableDef("Session")]
	[VariableDef("OutFile")]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.External, "ColumnTitle", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.External, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.External, "PopOverControlsItem", true)]
	public partial class WebFormNode : BaseDesignerRootNode, 
		IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands,
		INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview,
		IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		#region Wizard

		// Collects the effective names of variables anywhere under this form that also appear in
		// sdtFields. Variables inside filters, grids or free-style grids are left out. Each
		// matching node adds one entry, so two variable nodes with the same effective name give
		// that name twice. An empty sdtFields gives an empty result.
		private BaseCollection<string> WizardMainSDTMatchVariables(bool filterReadOnly, BaseCollection<string> sdtFields)
		{
			BaseCollection<string> matchingVariables = new BaseCollection<string>();
			// The .//Variable selection finds variables at any depth under the form, so the
			// ancestor checks below are the only thing that keeps grid, free-style grid and filter
			// variables out.
			foreach (VariableNode varNode in base.SelectElements<VariableNode>(".//Variable"))
			{
				if (!varNode.IsInsideParentType<FiltersNode>() && !varNode.IsInsideParentType<GridNode>() && !varNode.IsInsideParentType<FreeStyleGridNode>())
				{
					if (sdtFields.Contains(varNode.GetEffectiveVariableName()))
					{
						// With filterReadOnly false every match is kept. With it true, only
						// variables that are not read-only pass.
						if (!filterReadOnly || !varNode.Readonly)
							matchingVariables.Add(varNode.GetEffectiveVariableName());
					}
				}
			}
			return matchingVariables;
		}
		// Splits the direct items of the main wizard SDT's structure root between the two lists
		// the caller supplies. Leaf items go to plainFields and collection levels go to
		// collectionFields. Items nested below the root's direct items are never visited. Both
		// lists are appended to, not cleared.
		private void GetWizardSDTFields(BaseCollection<string> plainFields, BaseCollection<string> collectionFields)
		{
			foreach (ISDTStructureItem sdtItem in GetMainWizardSDT().Parts.Get<SDTStructurePart>().Root.Items)
			{
				if (sdtItem.IsLeafItem)
					plainFields.Add(sdtItem.Name);
				else
				{
					// A level that is not a collection is skipped, so its name lands in neither
					// list.
					if (sdtItem is SDTLevel && (sdtItem as SDTLevel).IsCollection)
						collectionFields.Add(sdtItem.Name);
				}
			}
		}
		// Produces the body of the GlobalWizardConfirm rule, or null when the form is not inside a
		// wizard. For example, with a completed flag named Done and a main SDT variable named
		// Main, the text reads: If not &Done, &Done = True, the save assignments, Do followed by
		// the user confirm method, EndIf, and finally
		// GlobalEvents.SELDAZO_WizardNext(&Main.ToJson()).
		[BaseDesignerNodeMethodImplementer("GlobalWizardConfirm")]
		public string GenerateGlobalWizardConfirm()
		{
			if (IsInsideWizard())
			{
				StringBuilder sb = new StringBuilder();
				// The generated If guard sets the flag before the save and the user procedure.
				// Once the flag is true, later firings skip both of them but still reach the
				// wizard-next call after EndIf.
				sb.AppendLine("If not &" + StepCompleted);
				sb.AppendLine("&" + StepCompleted + " = True");
				AppendWizardConfirmMainSDTVariablesSave(sb);
				sb.AppendLine("Do " + UserWizardConfirm);
				sb.AppendLine("EndIf");
				// This is emitted after EndIf, so the generated code raises the next event on
				// every firing and passes the SDT serialized as JSON.
				sb.AppendLine("GlobalEvents.SELDAZO_WizardNext(&" + WizardMainSDT + ".ToJson())");

				return sb.ToString();
			}
			return null;
		}
		// Writes every assignment into the main wizard SDT in a fixed order: top-level plain
		// fields, then grids, then plain layout variables, then attributes. GetAllReferencedSDTs
		// fills two separate lists. referenceCollectionSDT feeds the grid step, and collectionSDTs
		// feeds the layout and attribute steps. The field lists must be filled before the plain
		// and grid steps read them.
		private void AppendWizardConfirmMainSDTVariablesSave(StringBuilder sb)
		{
			BaseCollection<string> plainFields = new BaseCollection<string>();
			BaseCollection<string> collectionFields = new BaseCollection<string>();
			BaseCollection<ReferencedSDT> collectionSDTs = new BaseCollection<ReferencedSDT>();
			BaseCollection<ReferencedSDT> referenceCollectionSDT = new BaseCollection<ReferencedSDT>();
			GetWizardSDTFields(plainFields, collectionFields);
			AppendPlainVariablesWizardSDTSave(sb, plainFields);
			GetAllReferencedSDTs(collectionSDTs, referenceCollectionSDT);
			AppendGridsVariablesWizardSDTSave(sb, collectionFields, referenceCollectionSDT);
			AppendPlainLayoutVariablesWizardSDTSave(sb, collectionSDTs);
			AppendPlanAttributesSDTWizardSDTSave(sb, collectionSDTs);
		}
		// Visits each grid returned by SelectGrids. SDT grids are copied whole into their matching
		// SDT member. Other grids save their selection into the main wizard SDT only when
		// ShouldGenerateSelectionInitialization accepts them against the SDT's collection fields.
		// In that case they receive the names of the main SDT variable, the grid's wizard item
		// variable, the item-in-collection variable and the item-index variable.
		private void AppendGridsVariablesWizardSDTSave(StringBuilder sb, BaseCollection<string> collectionFields, BaseCollection<ReferencedSDT> referenceCollectionSDT)
		{
			foreach (BaseGridNode gridNode in SelectGrids())
			{
				if (gridNode.GridType == BaseGridNode.GridType_Enum.SDTGrid)
				{
					AppendGridsBasedOnSDTWizardSDTSave(sb, gridNode, referenceCollectionSDT);
				}
				else
				{
					if (ShouldGenerateSelectionInitialization(gridNode, collectionFields))
					{
						gridNode.SaveSelectionToSDT(sb, GetVariableNameFromId("WizardMainSDT"), this.GetVariableNameFromId(GetWizardSDTItemInternalName(gridNode.InternalName)), gridNode.InternalName, GetSDTLevelItems(gridNode.InternalName), GetVariableNameFromId("WizardItemInCollection"), GetVariableNameFromId("WizardItemIndex"));
					}
				}
			}
		}
		// Finds the referenced SDT that corresponds to the grid's based-on SDT, resolved in the
		// form designer part's model. A candidate matches when its business component's definition
		// is that SDT, or when its structure item is an SDT definition item whose definition is
		// that SDT. Returns the first match. Returns null when the grid has no SDT, when the
		// reference does not resolve to an SDT, or when nothing matches.
		private ReferencedSDT GetReferenceSDTFromGridNode(BaseGridNode baseGridNode, BaseCollection<ReferencedSDT> referenceCollectionSDT)
		{
			if (baseGridNode.GridSDT != null)
			{
				SDT relatedSDT = baseGridNode.GridSDT.GetKBObject(this.FormDesignerPart.Model) as SDT;
				if (relatedSDT != null)
				{
					// && binds tighter than ||, so the second alternative reads Definition only
					// after the structure item cast has produced a non-null value.
					return referenceCollectionSDT.Find(candidateReferenceSDT =>
						(candidateReferenceSDT.BusinessComponent != null && candidateReferenceSDT.BusinessComponent.Definition == relatedSDT) ||
						(candidateReferenceSDT.SDTStructureItem as SDTDefinitionStructureItem) != null
						&& (candidateReferenceSDT.SDTStructureItem as SDTDefinitionStructureItem).Definition == relatedSDT);
				}
			}
			return null;
		}
		// Emits one whole-value assignment from the grid's SDT variable into the matched member of
		// the main wizard SDT. If nothing matches, nothing is written for this grid. ItemPath() is
		// concatenated directly after the variable name with no separator added here. For example,
		// with main SDT Main, an item path returning .Orders and a grid variable OrdersSdt, the
		// line is &Main.Orders= &OrdersSdt.
		private void AppendGridsBasedOnSDTWizardSDTSave(StringBuilder sb, BaseGridNode baseGridNode, BaseCollection<ReferencedSDT> referenceCollectionSDT)
		{
			ReferencedSDT referenceSDT = GetReferenceSDTFromGridNode(baseGridNode, referenceCollectionSDT);
			if (referenceSDT != null)
				sb.AppendLine("&" + GetVariableNameFromId("WizardMainSDT") + referenceSDT.ItemPath() + "= &" + baseGridNode.GetVariableNameFromId("SDTVariable"));

		}
		// Assigns each writable form variable outside grids and filters to the same-named
		// top-level field of the main wizard SDT. Read-only variables are skipped because
		// filterReadOnly is passed as true. For a main SDT named Main and a matching variable
		// CustomerName, the line is &Main.CustomerName  = &CustomerName  with the padding spaces
		// kept as generated.
		private void AppendPlainVariablesWizardSDTSave(StringBuilder sb, BaseCollection<string> plainFields)
		{
			foreach (string matchingVariable in WizardMainSDTMatchVariables(true, plainFields))
				sb.AppendLine("&" + GetVariableNameFromId("WizardMainSDT") + "." + matchingVariable + "  = &" + matchingVariable + "  ");			
		}
		// Maps each Attributes node that is based on an SDT, with no level selected, to the first
		// referenced SDT whose definition matches that SDT. It uses the same two matching rules as
		// the grid lookup. Nodes based on a level, nodes without a based-on SDT and nodes with no
		// match are left out of the dictionary.
		private Dictionary<AttributesNode, ReferencedSDT> GetAttributesSDTWizardRelated(BaseCollection<ReferencedSDT> referencedSDTs)
		{
			Dictionary<AttributesNode, ReferencedSDT> dicAttribs = new Dictionary<AttributesNode, ReferencedSDT>();
			foreach (AttributesNode attribs in SelectElements<AttributesNode>(@".//Attributes"))
			{
				if ((attribs.BasedOnSDT != null && string.IsNullOrEmpty(attribs.BasedOnSDTLevel)))
				{
					SDT relatedSDT = attribs.BasedOnSDT.GetKBObject(this.FormDesignerPart.Model) as SDT;
					ReferencedSDT referenceSDT = referencedSDTs.Find(candidateReferenceSDT =>
					candidateReferenceSDT.BusinessComponent != null && candidateReferenceSDT.BusinessComponent.Definition == relatedSDT ||
				   (candidateReferenceSDT.SDTStructureItem as SDTDefinitionStructureItem != null
					&& (candidateReferenceSDT.SDTStructureItem as SDTDefinitionStructureItem).Definition == relatedSDT));
					// Dictionary.Add throws when the key is already present, so each Attributes
					// node must be visited only once per call.
					if (referenceSDT != null)
						dicAttribs.Add(attribs,referenceSDT);

				}
			}
			return dicAttribs;
		}
		#endregion
	}
}
