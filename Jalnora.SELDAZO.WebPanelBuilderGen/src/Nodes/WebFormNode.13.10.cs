/*
 * Declares through class attributes the variables, controls, events and subroutines that a web
 * form root node adds, and builds the source text of some of those methods. Each method marked
 * with the implementer attribute returns the body for the method id it names, built in a
 * StringBuilder, or null when its condition is not met. The wizard confirm path is the largest. It
 * sets the step-completed flag, copies plain variables, SDT-based attributes nodes, layout
 * variables and grid contents into the wizard main SDT, runs the user confirm subroutine, and
 * fires the next-step global event only if the flag is still true. Variable and method names in
 * the emitted text come from GetVariableNameFromId and GetMethodNameFromId.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Artech.Common.Collections;
using Artech.Common.Helpers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Root designer node of a web panel form.
	/// </summary>
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[VariableDef("Session"), VariableDef("HttpRequest", VariableVisibilityType_Enum.Private, "HttpRequest", false)]

	#region Global Actions Variables
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey", true), VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true), VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
	[VariableDef("ActivityLogProperty")]
	#endregion Global Actions Variables

	#region Contextual Help
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true), VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
	#endregion

	#region ModalWindow Variables
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Private, "ModalEventReturnValues", true)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Private, "ModalEventProgramName", true)]
	#endregion

	#region Grid Attributes Selector
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.Private, "GridConfiguration", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn", true)]
	#endregion

	#region K2B PopOver
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, "PopOverControlsItem", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Private, "PopOverControls", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, "PopOverSelectedUrl", true)]
	#endregion

	#region Grid Column Filter
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn", true)]
	[VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.Private, "K2BFilterValuesSDT_{InternalName}", true)]
	[VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "K2BFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}", true)]
	#endregion

	#region Selectable Grid Attributes Selector
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn", true)]
	#endregion

	#region Confirmation dialog
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage", true)]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.Generic, ControlVisibilityType_Enum.Public, "K2BT_ConfirmDialog", true), MethodDef("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnCancelClicked", true), MethodDef("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Private, "ModalWindowOrigin", true)]
	#endregion

	#region TrnContext
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext", false), VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt", false)]
	#endregion

	#region Activity Log
	[VariableDef("ActivityLogProperties")]
	#endregion

	#region Webpanel Sharing
	[MethodDef("RefreshPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'U_RefreshPage'", false)]
	#endregion

	#region K2BMultipleSelAttrTableSel
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName", true)]
	#endregion

	#region ModalWindow Generated Objects
	[MethodDef("OpenPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'U_OpenPage'", false)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "K2BT_ModalWindow.OnClose", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalCancelled", true)]
	[ControlDef("ModalWindow", ControlType_Enum.Generic, ControlVisibilityType_Enum.Public, "K2BT_ModalWindow", true), ControlDef("ModalWebComponent", ControlType_Enum.Generic, ControlVisibilityType_Enum.Public, "K2BT_ModalWindowComponent", true)]
	#endregion

	#region Line Separator
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true), VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem", true)]
	#endregion

	#region K2BWizard
	[MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true), MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "GlobalEvents.K2B_WizardConfirm", true), MethodDef("UserWizardConfirm", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'U_WizardConfirm'", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT", true), VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
	#endregion

	[VariableDef("OutFile"), VariableDef("Guid")]
	[VariableDef("Window", VariableVisibilityType_Enum.Private, "Window", false), VariableDef("Message", VariableVisibilityType_Enum.Private, "Message", false)]

	#region Saved Grid Views
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.Private, "SavedGridView", true)]
	#endregion

	#region Dynamic Variables
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable", true), VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable", true)]
	#endregion

	#region PopOver
	[ControlDef("PopOverWebComponent", ControlType_Enum.Generic, ControlVisibilityType_Enum.Public, "PopOver_WC", true)]
	[ControlDef("PopOverSection", ControlType_Enum.Generic, ControlVisibilityType_Enum.Public, "PopOver_Section", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Generic, ControlVisibilityType_Enum.Public, "PopOver_UC", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Generic, ControlVisibilityType_Enum.Public, "ContextHelpUserControl", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "PopOver_UC.ActivateComponent", true), MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "PopOver_UC.ClearComponent", true)]
	#endregion
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "Refresh", false), MethodDef("StartPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'U_StartPage'", false), MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "Start", false)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Generic, ControlVisibilityType_Enum.Public, "LineSeparatorUserControl", true), ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Generic, ControlVisibilityType_Enum.Public, "Table_LineSeparator_ContextHelp_Container", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IRulesGenerator, IVariablesGenerator, IVariablesDefinitionGenerator, IMethodsGenerator, IWebFormGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		#region ModalWindow

		/// <summary>
		/// Method for the OnClose event from the Modal Window.
		/// </summary>
		/// <defType>MethodImplementerAttribute</defType>
		[BaseDesignerNodeMethodImplementerAttribute("ModalWindowCloseEvent")]
		public string GenerateModalOnCloseEvent()
		{
			// The close handler gets a body only when the form has a dynamic combo control with an
			// add-item option; every other form gets no code from this method.
			if (ContainsK2BDynamiccomboControlWithAddItem())
			{
				StringBuilder ret = new StringBuilder();
				// The ids of the ModalWindow and ModalWebComponent controls are resolved from
				// their declared names, so the emitted clear statements match whatever names those
				// controls get on this form.
				this.ShouldGenerateClearSelect(ret, GetControlIdFromName("ModalWindow"), GetControlIdFromName("ModalWebComponent"));
				return ret.ToString();
			}
			// Returns null rather than an empty string when there is nothing to generate.
			return null;
		}

		#endregion

		#region PopOver

		/// <summary>
		/// PopOver ActivateComponent.
		/// </summary>
		/// <defType>MethodImplementerAttribute</defType>
		[BaseDesignerNodeMethodImplementerAttribute("PopOverActivateComponent")]
		public string GeneratePopOverActivateComponent()
		{
			// Passes straight through to the shared PopOver helper, which produces the whole
			// ActivateComponent event body.
			return PopOverActivateComponent();
		}

		/// <summary>
		/// PopOver ClearComponent
		/// </summary>
		/// <defType>MethodImplementerAttribute</defType>
		[BaseDesignerNodeMethodImplementerAttribute("PopOverClearComponent")]
		public string GeneratePopOverClearComponent()
		{
			// Like the activate event, the ClearComponent body comes entirely from the shared
			// PopOver helper.
			return PopOverClearComponent();
		}

		#endregion

		#region Wizard

		/// <summary>
		/// Generation block for the "GlobalWizardConfirm" event.
		/// </summary>
		/// <defType>MethodImplementerAttribute</defType>
		[BaseDesignerNodeMethodImplementerAttribute("GlobalWizardConfirm")]
		public string GenerateGlobalWizardConfirm()
		{
			// Outside a wizard this event gets no body, and the method returns null at the end.
			if (this.IsInsideWizard())
			{
				StringBuilder ret = new StringBuilder();
				// The flag is set to True first so that the user subroutine called below only has
				// to set it to False to keep the user on the current step.
				ret.AppendLine(StringUtil.Format("&{0} = True", GetVariableNameFromId("StepCompleted")));
				// The form values are copied into the wizard SDT before the user subroutine runs,
				// so user code sees the saved values and can still change or add to them.
				this.AppendWizardConfirmMainSDTVariablesSave(ret);
				ret.AppendLine(StringUtil.Format("Do {0}", GetMethodNameFromId("UserWizardConfirm")));
				ret.AppendLine(StringUtil.Format("If &{0}", GetVariableNameFromId("StepCompleted")));
				// The whole wizard SDT is serialized with ToJson and passed to the next-step
				// global event, so the next step receives every value gathered so far.
				ret.AppendLine("GlobalEvents.K2B_WizardNext(&" + GetVariableNameFromId("WizardMainSDT") + ".ToJson())");
				ret.AppendLine("EndIf");
				return ret.ToString();
			}
			return null;
		}

		/// <summary>
		/// Appends the statements that save the form values into the wizard main SDT.
		/// </summary>
		private void AppendWizardConfirmMainSDTVariablesSave(System.Text.StringBuilder sb)
		{
			// These two collections start empty and GetWizardSDTFields fills them with the SDT
			// field names, split into plain fields and collection fields.
			BaseCollection<string> plainFields = new BaseCollection<string>();
			BaseCollection<string> collectionFields = new BaseCollection<string>();
			this.GetWizardSDTFields(plainFields, collectionFields);
			// Only the plain fields are used here; the collection fields are kept for the grid
			// step at the end.
			this.AppendPlainVariablesWizardSDTSave(sb, plainFields);

			BaseCollection<ReferencedSDT> plainSDTReferences = new BaseCollection<ReferencedSDT>();
			BaseCollection<ReferencedSDT> collectionSDTReferences = new BaseCollection<ReferencedSDT>();
			// Referenced SDTs are split the same way: the plain ones go to attributes nodes and
			// layout variables, and the collection ones go to grids.
			this.GetAllReferencedSDTs(plainSDTReferences, collectionSDTReferences);
			this.AppendPlanAttributesSDTWizardSDTSave(sb, plainSDTReferences);
			this.AppendPlainLayoutVariablesWizardSDTSave(sb, plainSDTReferences);

			// Grids are handled last, after all plain values, so grid contents are appended after
			// the plain assignments in the generated code.
			this.AppendGridsVariablesWizardSDTSave(sb, collectionFields, collectionSDTReferences);
		}

		/// <summary>
		/// Appends the grids variables wizard SDT save.
		/// </summary>
		/// <param name="sb">The sb.</param>
		/// <param name="collectionFields">The collection fields.</param>
		/// <param name="referenceCollectionSDT">The reference collection SDT.</param>
		private void AppendGridsVariablesWizardSDTSave(System.Text.StringBuilder sb, BaseCollection<string> collectionFields, BaseCollection<ReferencedSDT> referenceCollectionSDT)
		{
			// Each grid on the form is handled by its GridType. An SDT grid copies its SDT
			// variable as a whole, and any other grid saves its selected rows item by item.
			foreach (BaseGridNode baseGridNode in this.SelectGrids())
			{
				switch (baseGridNode.GridType)
				{
					case BaseGridNode.GridType_Enum.SDTGrid:
						// An SDT grid emits nothing when no referenced SDT matches its own SDT.
						AppendGridsBasedOnSDTWizardSDTSave(sb, baseGridNode, referenceCollectionSDT);
						break;

					default:
						// The condition guards only the SaveSelectionToSDT call. A non-SDT grid
						// whose selection initialization is not required emits nothing, and the
						// break still runs.
						if (this.ShouldGenerateSelectionInitialization(baseGridNode, collectionFields))
						baseGridNode.SaveSelectionToSDT(sb,
							this.GetVariableNameFromId("WizardMainSDT"),
							this.GetVariableNameFromId(GetWizardSDTItemInternalName(baseGridNode.InternalName)),
							baseGridNode.InternalName,
							GetSDTLevelItems(baseGridNode.InternalName),
							GetVariableNameFromId("WizardItemInCollection"),
							GetVariableNameFromId("WizardItemIndex"));
						// The save call receives the main SDT name, the per-grid item variable,
						// the grid's level items, and the item and index variables, all resolved
						// from ids at generation time.
						break;
				}
			}
		}

		/// <summary>
		/// Gets the referenced SDT that matches the SDT of the given grid.
		/// </summary>
		/// <param name="baseGridNode">The BaseGridNode object.</param>
		/// <param name="referenceCollectionSDT">The referenced SDTs to search.</param>
		/// <returns>The matching referenced SDT, or null if none is found.</returns>
		private ReferencedSDT GetReferenceSDTFromGridNode(BaseGridNode baseGridNode, BaseCollection<ReferencedSDT> referenceCollectionSDT)
		{
			// A grid with no GridSDT, or whose referenced KB object is not an SDT, produces no
			// match and falls through to return null.
			if (baseGridNode.GridSDT != null)
			{
				// The SDT object is looked up in the model of the form designer part that owns
				// this node.
				SDT relatedSDT = baseGridNode.GridSDT.GetKBObject(this.FormDesignerPart.Model) as SDT;
				if (relatedSDT != null)
				{
					// Referenced SDTs are matched by ReferencedSDT.AreEqual, not by reference, and
					// the first one that matches is returned.
					return referenceCollectionSDT.Find(itemToFind => { return ReferencedSDT.AreEqual(itemToFind, relatedSDT); });
				}
			}
			return null;
		}

		/// <summary>
		/// Appends the grids variables based on SDT wizard SDT save.
		/// </summary>
		/// <param name="sb">The sb.</param>
		/// <param name="baseGridNode">The base grid node.</param>
		/// <param name="referenceCollectionSDT">The reference collection SDT.</param>
		private void AppendGridsBasedOnSDTWizardSDTSave(System.Text.StringBuilder sb, BaseGridNode baseGridNode, BaseCollection<ReferencedSDT> referenceCollectionSDT)
		{
			// The lookup result can be null, and that case is checked below.
			ReferencedSDT referencedSDT = GetReferenceSDTFromGridNode(baseGridNode, referenceCollectionSDT);
			// The emitted line assigns the grid's whole SDT variable to the matching path in the
			// main SDT. For example, with names WizardMainSDT and Grid1SDT and an ItemPath of
			// ".Orders", the line is "&WizardMainSDT.Orders= &Grid1SDT".
			if (referencedSDT != null)
				sb.AppendLine("&" + this.GetVariableNameFromId("WizardMainSDT") + referencedSDT.ItemPath() + "= &" + baseGridNode.GetVariableNameFromId("SDTVariable"));

		}

		/// <summary>
		/// Appends the plain variables wizard SDT save.
		/// </summary>
		/// <param name="sb">The sb.</param>
		/// <param name="plainFields">The plain fields.</param>
		private void AppendPlainVariablesWizardSDTSave(System.Text.StringBuilder sb, BaseCollection<string> plainFields)
		{
			// WizardMainSDTMatchVariables is called with true and the plain field list, and it
			// yields the variable names to save; each name produces one assignment.
			foreach (string variable in this.WizardMainSDTMatchVariables(true, plainFields))
			{
				// The SDT field and the form variable share the same name. For a variable named
				// CustomerId and a main SDT named WizardMainSDT, the line emitted is
				// "&WizardMainSDT.CustomerId  = &CustomerId  ", including the double spaces.
				sb.AppendLine("&" + this.GetVariableNameFromId("WizardMainSDT") + "." + variable + "  = &" + variable + "  ");
			}
		}

		/// <summary>
		/// Gets the attributes nodes based on an SDT together with their referenced SDT.
		/// </summary>
		/// <param name="referencedSDTs">The referenced SDTs to search.</param>
		private Dictionary<AttributesNode, ReferencedSDT> GetAttributesSDTWizardRelated(BaseCollection<ReferencedSDT> referencedSDTs)
		{
			// Maps each qualifying attributes node to its matching referenced SDT, so the caller
			// can emit one assignment per node.
			Dictionary<AttributesNode, ReferencedSDT> ret = new Dictionary<AttributesNode, ReferencedSDT>();
			// The search covers every Attributes element at any depth below this node.
			foreach (AttributesNode node in this.SelectElements(".//Attributes"))
			{
				// Only nodes that have a BasedOnSDT and an empty or null BasedOnSDTLevel are
				// considered; all other nodes are skipped.
				if (node.BasedOnSDT != null && String.IsNullOrEmpty(node.BasedOnSDTLevel))
				{
					SDT relatedSDT = node.BasedOnSDT.GetKBObject(this.FormDesignerPart.Model) as SDT;
					// The match uses the same AreEqual comparison as the grid lookup, applied to
					// the plain SDT references.
					ReferencedSDT referencedSDT = referencedSDTs.Find(itemToFind => { return ReferencedSDT.AreEqual(itemToFind, relatedSDT); });
					// A node whose SDT matches no referenced SDT is left out of the result, so
					// nothing is emitted for it.
					if (referencedSDT != null)
					{
						ret.Add(node, referencedSDT);
					}
				}
			}
			// The result can be empty, and then the caller writes no lines.
			return ret;
		}

		/// <summary>
		/// Appends the plan attributes sdt wizard SDT save.
		/// </summary>
		/// <param name="sb">The sb.</param>
		/// <param name="plainSDTReferences">The plain SDT references.</param>
		private void AppendPlanAttributesSDTWizardSDTSave(System.Text.StringBuilder sb, BaseCollection<ReferencedSDT> plainSDTReferences)
		{
			// Every key in this map already has a match, so the loop below needs no null checks.
			Dictionary<AttributesNode, ReferencedSDT> attCoupleSDT = this.GetAttributesSDTWizardRelated(plainSDTReferences);

			foreach (AttributesNode attributeNode in attCoupleSDT.Keys)
			{
				// Like the SDT grid case, this copies the node's whole SDT variable into the main
				// SDT at the path given by the matched reference's ItemPath.
				sb.AppendLine("&" + this.GetVariableNameFromId("WizardMainSDT") + attCoupleSDT[attributeNode].ItemPath() + "= &" + attributeNode.GetVariableNameFromId("SDTVariable"));

			}
		}
		/// <summary>
		/// Generation block for the "UserWizardConfirm"
		/// </summary>
		/// <defType>MethodImplementerAttribute</defType>
		[BaseDesignerNodeMethodImplementerAttribute("UserWizardConfirm")]
		public string GenerateUserWizardConfirm()
		{
			// This subroutine is only generated inside a wizard, paired with the
			// GlobalWizardConfirm event that calls it through Do.
			if (this.IsInsideWizard())
			{
				StringBuilder ret = new StringBuilder();
				// The generated body holds only comment lines, so the subroutine does nothing
				// until the user adds code. The text names the step-completed flag and the main
				// SDT so the user knows what to set.
				ret.AppendLine("// This method will be invoked on K2B_WizardConfirm.");
				ret.AppendLine("// Use this method to validate the step's contents, set the &" + this.GetVariableNameFromId("StepCompleted") + " value to False if the user should stay in this step.");
				ret.AppendLine("// This method can also be used to load data onto the &" + this.GetVariableNameFromId("WizardMainSDT") + " variable.");
				return ret.ToString();
			}
			else
			{
				// Outside a wizard the method returns null, the same way
				// GenerateGlobalWizardConfirm does.
				return null;
			}
		}
		#endregion

	}
}
