/*
 * Turns a web panel's design nodes into generated event code, written as text lines into a
 * StringBuilder. The class attributes declare the controls, variables and events the node
 * contributes. Refresh and start code comes from SDT-based grids and from an optional WizardMain
 * node. For wizards, GetWizardSDTFields splits layout fields into plain and collection lists, and
 * GetAllReferencedSDTs splits the main wizard SDT's members the same way. The load and
 * grid-refresh builders then emit code from those four collections, and the order of steps in
 * AppendWizardSDTLoad matters because each later step needs what the earlier ones gathered.
 */
using System;
using System.Linq;
using System.Text;
using Jalnora.Common.Collections;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Util;
using Jalnora.Common.Util.Templates;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Behaviors;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Benefits;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.Common.MetadataProvider;
using Jalnora.SELDAZO.Common.Parts;
using Jalnora.SELDAZO.Common.Parts.Layout;
using LanviRa.Languages.Util;
using Jalnora.SELDAZO.ObjectDesigner.Common;
using Jalnora.SELDAZO.Common.Helpers.VariablesHandling;
using Jalnora.Common.Helpers.Transactions;
using Jalnora.SELDAZO.Common.Helpers.ImportExport.GeneratorExpression;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Common.Utils;
using Jalnora.SELDAZO.Common.Helpers.Wizard;
using Jalnora.SELDAZO.Common.Helpers.Style;
using Jalnora.SELDAZO.ObjectDesigner.Processors;
using Jalnora.SELDAZO.Common.LayoutGeneration;
using Jalnora.SELDAZO.Common.MetadataProvider.Misc;
using Jalnora.SELDAZO.ObjectDesigner.Processors.Utils;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.Helpers.Structure;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Genexus.Common.Parts.Grid;
using Jalnora.SELDAZO.Common.Helpers.Style.BootstrapFrameworkManager;
using LanviRa.Strings;
using LanviRa.Enumerators;
using Jalnora.SELDAZO.ObjectDesigner.Services;
using Jalnora.SELDAZO.Common.Hierarchy;
using Jalnora.Genexus.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Processors;
using Jalnora.SELDAZO.ObjectDesigner.Operations;
using Jalnora.Common.Helpers.Process;
using LanviRa.Attributes;
using LanviRa.FileSystem;
using Jalnora.Genexus.Common.Parts.Attribute;
using Jalnora.SELDAZO.Common.Helpers.ParametersTransform;
using System.Xml.Serialization;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each ControlDef, VariableDef and MethodDef pairs a logical key with the generated name it
	// maps to, and methods such as GetVariableName look names up by that key. Several variable
	// names carry an {InternalName} placeholder, and event names such as
	// GlobalEvents.K2BT_ModalConfirmed are the targets that GetMethodParameters supplies
	// parameters for.
	[ControlDef("ModalWebComponent", ControlType_Enum.Block, ControlVisibilityType_Enum.Static, "K2BT_ModalWindowComponent", true)]
	[ControlDef("ModalWindow", ControlType_Enum.Block, ControlVisibilityType_Enum.Static, "K2BT_ModalWindow", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Block, ControlVisibilityType_Enum.Static, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Block, ControlVisibilityType_Enum.Static, "ContextHelpUserControl", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Block, ControlVisibilityType_Enum.Static, "LineSeparatorUserControl", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Block, ControlVisibilityType_Enum.Static, "PopOver_WC", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Block, ControlVisibilityType_Enum.Static, "PopOver_UC", true)]
	[ControlDef("PopOverSection", ControlType_Enum.Block, ControlVisibilityType_Enum.Static, "PopOver_Section", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Dynamic, "GridColumnSelectedByDefault", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Dynamic, "GridColumn", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Dynamic, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Dynamic, "ColumnTitle", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Dynamic, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Dynamic, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Dynamic, "ModalWindowOrigin", true)]
	[MethodDef("Start", MethodType_Enum.FormEvent, MethodVisibilityType_Enum.GeneratorControlled, "Start", false)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Dynamic, "ModalEventProgramName", true)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Dynamic, "ModalEventReturnValues", true)]
	[MethodDef("StartPage", MethodType_Enum.UserControlled, MethodVisibilityType_Enum.RuleDependent, "'U_StartPage'", false)]
	[MethodDef("OpenPage", MethodType_Enum.UserControlled, MethodVisibilityType_Enum.RuleDependent, "'U_OpenPage'", false)]
	[MethodDef("Refresh", MethodType_Enum.FormEvent, MethodVisibilityType_Enum.GeneratorControlled, "Refresh", false)]
	[NodeDefinition("WebForm", false, "WebPanel", InternalNameVisible = false, CaptionProperties = "Title")]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.FormEvent, MethodVisibilityType_Enum.GeneratorControlled, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.FormEvent, MethodVisibilityType_Enum.GeneratorControlled, "PopOver_UC.ClearComponent", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.FormEvent, MethodVisibilityType_Enum.GeneratorControlled, "PopOver_UC.ActivateComponent", true)]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.Block, ControlVisibilityType_Enum.Static, "K2BT_ConfirmDialog", true)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.FormEvent, MethodVisibilityType_Enum.GeneratorControlled, "K2BT_ModalWindow.OnClose", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.FormEvent, MethodVisibilityType_Enum.GeneratorControlled, "GlobalEvents.K2BT_ModalCancelled", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.UserControlled, MethodVisibilityType_Enum.RuleDependent, "'U_WizardConfirm'", true)]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.FormEvent, MethodVisibilityType_Enum.ControlDependent, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.FormEvent, MethodVisibilityType_Enum.ControlDependent, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[MethodDef("RefreshPage", MethodType_Enum.UserControlled, MethodVisibilityType_Enum.RuleDependent, "'U_RefreshPage'", false)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.FormEvent, MethodVisibilityType_Enum.ControlDependent, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.FormEvent, MethodVisibilityType_Enum.ControlDependent, "'ConfirmYes'", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.FormEvent, MethodVisibilityType_Enum.ControlDependent, "'ConfirmNo'", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Dynamic, "TrnContextAtt", false)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Dynamic, "TrnContext", false)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Dynamic, "GridStateKey", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Dynamic, "GridStateFilterValue", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Static, "GridState", true)]
	[VariableDef("OutFile")]
	[VariableDef("Session")]
	[VariableDef("Guid")]
	[VariableDef("Message", VariableVisibilityType_Enum.Dynamic, "Message", false)]
	[VariableDef("Window", VariableVisibilityType_Enum.Dynamic, "Window", false)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Dynamic, "ServerDateVariable", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.Dynamic, "SavedGridView", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Dynamic, "WizardItemIndex", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Static, "ControlsList", true)]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Dynamic, "WizardData", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Dynamic, "ServerNowVariable", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Dynamic, "WizardStepCompleted", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Dynamic, "WizardItemInCollection", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Dynamic, "WizardMainSDT", true)]
	[VariableDef("HttpRequest")]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Dynamic, "ConfirmationRequired", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Static, "ActivityListItem", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Dynamic, "AttributeName", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Dynamic, "ControlsListItem", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Dynamic, "CurrentColumn", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Static, "MultiRowCurrentIndex", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Dynamic, "LineSeparatorControlsListItem", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Static, "LineSeparatorControlsList", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Static, "ActivityList", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Dynamic, "ConfirmMessage", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Dynamic, "PopOverControlsItem", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Static, "InCollection", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Dynamic, "PopOverSelectedUrl", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Dynamic, "FoundColumn", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Static, "ConfirmationSubId", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Dynamic, "PopOverControls", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Dynamic, "GridColumns", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.Dynamic, "GridConfiguration", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IVariablesGenerator, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		// Compared with an SDT item's Type cast to int in GetAllReferencedSDTs, and only
		// non-collection items that match are resolved as referenced SDTs.
		private const int SDTTypeCode = 254;

		#region Methods
		// Emits code only for a grid of type SDTGrid that has a user SDT load routine, and appends
		// nothing for any other grid type. Refresh code follows the Do call only when the grid
		// needs a refresh and is not loaded on demand, so on-demand grids get the load call
		// without an immediate refresh.
		private void AppendRefreshCodeForGridsBasedOnSDT(StringBuilder sbRefresh, BaseGridNode baseGridNode)
		{
			if (baseGridNode.GetGridType() == BaseGridNode.GridType_Enum.SDTGrid && baseGridNode.HasUserSDTLoad())
			{
				// The blank line keeps the emitted Do statement apart from whatever the builder
				// already holds.
				sbRefresh.AppendLine();
				sbRefresh.AppendLine("Do " + baseGridNode.GetMethodName("UserSDTLoad"));

				if (baseGridNode.IsGridRefreshRequired() && !baseGridNode.IsLoadedOnDemand())
					baseGridNode.AppendGridRefreshCode(sbRefresh);
			}
		}//AppendRefreshCodeForGridsBasedOnSDT

		// Gets the method key through the attribute's explicit string conversion and builds a
		// parameter list only for the two global modal events. For example, if GetVariableName
		// returns P for ModalEventProgramName and R for ModalEventReturnValues, the confirmed
		// event gets "&P, &R" and the cancelled event gets "&P". Every other method gets null.
		public string GetMethodParameters(MethodDefAttribute method)
		{
			string methodName = (string)(method);

			if ( methodName == "TransactionConfirmedGlobalEvent") 
			{
				return "&" +  GetVariableName("ModalEventProgramName") + ", &" + GetVariableName("ModalEventReturnValues");
			}
			else if (methodName == "ModalCancelledGlobalEvent")
			{
				return "&" + GetVariableName("ModalEventProgramName");
			}
			return null;
		}

		// Returns false for every method, whatever attribute is passed in.
		public bool KeepUserParameters(MethodDefAttribute method)
		{
			return false;
		}

		// Hands start code to the WizardMain node when one exists; without one, the builder is
		// left unchanged.
		private void AppendWizardMainStartCode(StringBuilder sb)
		{
			WizardMainNode wizardMainNode = GetWizardMainNode();
			if (wizardMainNode != null)
				wizardMainNode.AppendStartCode(sb);		
		}

		// Counts every WizardMain element matched by the "//WizardMain" query, wherever it sits in
		// the tree.
		internal int GetWizardNodesQuantity()
		{
			return this.SelectElements<WizardMainNode>("//WizardMain").Count();
		}

		internal WizardMainNode GetWizardMainNode()
		{			
			// SelectSingleNode yields one match, and the as cast turns a missing or differently
			// typed node into null, which callers test for.
			return this.SelectSingleNode("//WizardMain") as WizardMainNode;
		}

		// Picks the wizard SDT variable from one of two sources. A panel inside a wizard uses its
		// own WizardMainSDT variable, and a panel that holds a WizardMain node uses that node's
		// WizardSDT variable. If neither applies, the result is null.
		private string GetWizardSDTVariableName()
		{
			if (IsInsideWizard())
				return GetVariableName("WizardMainSDT");
			else if(GetWizardMainNode() != null)
				return GetWizardMainNode().GetVariableName("WizardSDT");

			return null;
		}

		private void AppendWizardStepStartCode(StringBuilder sb)
		{
			//If this WebPanel is a wizard, then we should load the main SDT from the received JSON
			if (IsInsideWizard())
			{
				// If GetVariableName returns S for WizardMainSDT and D for WizardData, the emitted
				// line is "&S.FromJSon(&D)".
				sb.AppendLine(string.Concat("&", GetVariableName("WizardMainSDT") , ".FromJSon(&" , GetVariableName("WizardData") , ")"));
			}
		}

		// Builds the wizard SDT load code in a fixed order. Layout fields are gathered first
		// because every later step reads them, and the referenced SDTs must be gathered before the
		// attribute, layout and grid steps that take them as input. The collections are created
		// fresh on each call, so repeated calls do not carry entries over.
		internal void AppendWizardSDTLoad(StringBuilder sb)
		{
			Jalnora.Common.Collections.BaseCollection<string> plainSDTLayoutVariables = new Jalnora.Common.Collections.BaseCollection<string>();
			Jalnora.Common.Collections.BaseCollection<string> collectionSDTLayoutVariables = new Jalnora.Common.Collections.BaseCollection<string>();
			Jalnora.Common.Collections.BaseCollection<ReferencedSDT> plainSDTReferences = new Jalnora.Common.Collections.BaseCollection<ReferencedSDT>();
			Jalnora.Common.Collections.BaseCollection<ReferencedSDT> collectionSDTReferences = new Jalnora.Common.Collections.BaseCollection<ReferencedSDT>();

			//First, gather all the JSON props from the screens (both those that map to Attributes, as well as those that map to Variables)
			GetWizardSDTFields(plainSDTLayoutVariables, collectionSDTLayoutVariables);

			// Plain variables are emitted before the SDT references are gathered, because this
			// step reads only the plain layout list.
			AppendPlainVariablesWizardSDTLoad(sb, plainSDTLayoutVariables);

			//Gather the referenced SDTs from directly and indirectly referenced SDTs, both collections and no collections
			GetAllReferencedSDTs(plainSDTReferences, collectionSDTReferences);

			// At this point plainSDTReferences already holds the main SDT itself, under an empty
			// name, in front of its plain referenced SDTs.
			AppendPlainAttributesSDTWizardSDTLoad(sb, plainSDTReferences);

			AppendPlainLayoutVariablesWizardSDTLoad(sb, plainSDTLayoutVariables, plainSDTReferences);

			AppendGridsVariablesWizardSDTLoad(sb, collectionSDTLayoutVariables, collectionSDTReferences);
		}

		// Gathers the same four collections as AppendWizardSDTLoad and then emits a Refresh call
		// for each grid that belongs to the wizard's collection fields.
		internal void AppendRelatedGridRefreshInWizard(StringBuilder sb)
		{
			Jalnora.Common.Collections.BaseCollection<string> plainSDTLayoutVariables;
			Jalnora.Common.Collections.BaseCollection<string> collectionSDTLayoutVariables;
			Jalnora.Common.Collections.BaseCollection<ReferencedSDT> plainSDTReferences;
			Jalnora.Common.Collections.BaseCollection<ReferencedSDT> collectionSDTReferences;

			plainSDTLayoutVariables = new Jalnora.Common.Collections.BaseCollection<string>();
			collectionSDTLayoutVariables = new Jalnora.Common.Collections.BaseCollection<string>();

			//First, gather all the JSON props from the screens (both those that map to Attributes, as well as those that map to Variables)
			GetWizardSDTFields(plainSDTLayoutVariables, collectionSDTLayoutVariables);

			plainSDTReferences = new Jalnora.Common.Collections.BaseCollection<ReferencedSDT>();
			collectionSDTReferences = new Jalnora.Common.Collections.BaseCollection<ReferencedSDT>();

			//Gather the referenced SDTs from directly and indirectly referenced SDTs, both collections and no collections
			GetAllReferencedSDTs(plainSDTReferences, collectionSDTReferences);

			foreach (BaseGridNode gridNode in this.SelectGrids())
			{
				// A grid is refreshed only when its internal name appears among the collection
				// layout fields. For example, a grid named Lines gets "<its Grid control
				// name>.Refresh()" only if "Lines" was collected as a collection field.
				if (!collectionSDTLayoutVariables.Contains(gridNode.GetInternalName()))
					continue;

				sb.AppendLine(gridNode.GetControlName("Grid") + ".Refresh()");
			}
		}

		#endregion

		// Fills both lists that are passed in and returns the plain list itself, not a copy. The
		// main SDT goes in first under an empty name, and its direct members that reference
		// another SDT follow under their member names.
		private Jalnora.Common.Collections.BaseCollection<ReferencedSDT> GetAllReferencedSDTs(Jalnora.Common.Collections.BaseCollection<ReferencedSDT> plainSDTReferences, Jalnora.Common.Collections.BaseCollection<ReferencedSDT> collectionSDTReferences)
		{
			Jalnora.Genexus.Common.Objects.SDT mainSDT= GetMainWizardSDT();

			//Add this, just to add itself
			plainSDTReferences.Add(new ReferencedSDT("", mainSDT));

			// Only the root's own items that are SDTItem instances are examined here.
			foreach (Jalnora.Common.Helpers.Structure.IStructureItem sdtItem in mainSDT.SDTStructure.Root.Items.Where(item => item is SDTItem))
			{
				SDTItem item = (SDTItem)sdtItem;

				// Ignore other SDT types not supported for GeneXus wizards...
				if (!item.IsCollection && (int)item.Type == SDTTypeCode)
				{
					// Resolves the referenced SDT against the form designer part's model; a member
					// that resolves to null adds no entry.
					Jalnora.Genexus.Common.Objects.SDT referencedSDT = SDTHandlingHelper.GetReferencedSDTFromSDTItem(item, FormDesignerPart.Model);
						
					if (referencedSDT != null)
					{
						// Sorts by the referenced SDT's own root, not by the member. For example,
						// a non-collection member Customer whose SDT has a collection root goes to
						// collectionSDTReferences as ("Customer", that SDT).
						if (!referencedSDT.SDTStructure.Root.IsCollection)
						{
							plainSDTReferences.Add(new ReferencedSDT(item.Name, referencedSDT));
						}
						else
						{
							collectionSDTReferences.Add(new ReferencedSDT(item.Name, referencedSDT));
						}
					}
				}
			}
			// Both callers shown read the filled argument lists and ignore this return value.
			return plainSDTReferences;
		}
	}
}
