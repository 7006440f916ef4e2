/*
 * Defines the root designer node for a web form and declares, through attributes, the variables,
 * methods and controls the node contributes to generated code. Its members resolve generated names
 * for pop-over support, find the wizard's main SDT, emit the parameter rule used when the form is
 * inside a wizard, and offer the designer commands and the browser preview. Pop-over output is
 * split in two: first-level grids act as their own generators, while pop-overs outside any grid
 * are returned directly by this node. Lookups go through the node's own generated names, so the
 * ids passed to GetVariableName and GetControlName must match the ids declared in the attributes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Diagnostics;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Core.Framework;
using Artech.Core.UI;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Collections;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Caching;
using Jalnora.SELDAZO.ObjectDesigner.CodeGenerator;
using Jalnora.SELDAZO.ObjectDesigner.CodeGenerator.AuthorizationGenerator;
using Jalnora.SELDAZO.ObjectDesigner.CodeGenerator.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.CodeGenerator.Helpers.UITypes;
using Jalnora.SELDAZO.ObjectDesigner.CodeGenerator.CSHarpBuilder;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Services;
using Jalnora.SELDAZO.ObjectDesigner.Settings;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UI;
using Jalnora.SELDAZO.ObjectDesigner.XmlFormBuilder;
using Jalnora.SELDAZO.ObjectDesigner.XmlFormBuilder.Transform;
using Jalnora.SELDAZO.ObjectDesigner.XmlFormBuilder.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.ClassProperties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using LanviRa.Resources;
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;
using LanviRa.Utils.UI;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Registers the node kind "WebForm", with its caption taken from the Title property and its
	// internal name hidden. Each VariableDef, MethodDef and ControlDef pairs a lookup id with a
	// generated name. Some generated names carry an {InternalName} placeholder, and the ids are
	// what the members below pass to GetVariableName and GetControlName.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.PRIVATE, "HttpRequest", false)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.PRIVATE, "ServerNowVariable", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.PRIVATE, "ServerDateVariable", true)]
	[VariableDef("Window", VariableVisibilityType_Enum.PRIVATE, "Window", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.PRIVATE, "Message", false)]
	[VariableDef("OutFile")]
	[VariableDef("Session")]
	[VariableDef("GridState", VariableVisibilityType_Enum.PUBLIC, "GridState", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.PRIVATE, "WizardData", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.PRIVATE, "GridStateFilterValue", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.PRIVATE, "TrnContext", false)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.PRIVATE, "TrnContextAtt", false)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.PRIVATE, "GridStateKey", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.PRIVATE, "ModalWindowOrigin", true)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.PRIVATE, "ModalEventReturnValues", true)]
    [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.PRIVATE, "ModalEventProgramName", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.PUBLIC, "ActivityList", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.PRIVATE, "ConfirmMessage", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.PUBLIC, "ConfirmationSubId", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.PRIVATE, "ConfirmationRequired", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.PRIVATE, "GridConfiguration", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.PRIVATE, "GridColumns", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.PRIVATE, "AttributeName", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.PRIVATE, "ColumnTitle", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.PRIVATE, "GridColumnSelectedByDefault", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.PRIVATE, "CurrentColumn", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.PUBLIC, "MultiRowCurrentIndex", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.PRIVATE, "FoundColumn", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.PRIVATE, "GridColumn", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.PRIVATE, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.PRIVATE, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.PRIVATE, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.PRIVATE, "SavedGridView", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.PRIVATE, "WizardMainSDT", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.PRIVATE, "WizardItemIndex", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.PRIVATE, "WizardItemInCollection", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.PRIVATE, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.PRIVATE, "PopOverControlsItem", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.PRIVATE, "PopOverSelectedUrl", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.PRIVATE, "WizardStepCompleted", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.PUBLIC, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.PRIVATE, "ControlsListItem", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.PUBLIC, "InCollection", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.PUBLIC, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.PRIVATE, "LineSeparatorControlsListItem", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.PUBLIC, "ActivityListItem", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("Guid")]
	[MethodDef("Start", MethodType_Enum.METHOD, MethodVisibilityType_Enum.INHERITABLE, "Start", false)]
	[MethodDef("Refresh", MethodType_Enum.METHOD, MethodVisibilityType_Enum.INHERITABLE, "Refresh", false)]
	[MethodDef("OpenPage", MethodType_Enum.USER_PROCEDURE, MethodVisibilityType_Enum.SECURED_PUBLIC, "'U_OpenPage'", false)]
	[MethodDef("StartPage", MethodType_Enum.USER_PROCEDURE, MethodVisibilityType_Enum.SECURED_PUBLIC, "'U_StartPage'", false)]
	[MethodDef("RefreshPage", MethodType_Enum.USER_PROCEDURE, MethodVisibilityType_Enum.SECURED_PUBLIC, "'U_RefreshPage'", false)]
	[MethodDef("ConfirmYes", MethodType_Enum.METHOD, MethodVisibilityType_Enum.PUBLIC, "'ConfirmYes'", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.METHOD, MethodVisibilityType_Enum.PUBLIC, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.USER_PROCEDURE, MethodVisibilityType_Enum.SECURED_PUBLIC, "'U_WizardConfirm'", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.METHOD, MethodVisibilityType_Enum.PUBLIC, "'ConfirmNo'", true)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.METHOD, MethodVisibilityType_Enum.PUBLIC, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.METHOD, MethodVisibilityType_Enum.PUBLIC, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.METHOD, MethodVisibilityType_Enum.INHERITABLE, "K2BT_ModalWindow.OnClose", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.METHOD, MethodVisibilityType_Enum.INHERITABLE, "GlobalEvents.K2BT_ModalCancelled", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.METHOD, MethodVisibilityType_Enum.INHERITABLE, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.METHOD, MethodVisibilityType_Enum.INHERITABLE, "PopOver_UC.ClearComponent", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.METHOD, MethodVisibilityType_Enum.INHERITABLE, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[ControlDef("ModalWindow", ControlType_Enum.ACTION, ControlVisibilityType_Enum.TRANSIENT, "K2BT_ModalWindow", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.ACTION, ControlVisibilityType_Enum.TRANSIENT, "PopOver_UC", true)]
	[ControlDef("ModalWebComponent", ControlType_Enum.ACTION, ControlVisibilityType_Enum.TRANSIENT, "K2BT_ModalWindowComponent", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.ACTION, ControlVisibilityType_Enum.TRANSIENT, "PopOver_WC", true)]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.ACTION, ControlVisibilityType_Enum.TRANSIENT, "K2BT_ConfirmDialog", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.ACTION, ControlVisibilityType_Enum.TRANSIENT, "ContextHelpUserControl", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.ACTION, ControlVisibilityType_Enum.TRANSIENT, "LineSeparatorUserControl", true)]
	[ControlDef("PopOverSection", ControlType_Enum.ACTION, ControlVisibilityType_Enum.TRANSIENT, "PopOver_Section", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.ACTION, ControlVisibilityType_Enum.TRANSIENT, "Table_LineSeparator_ContextHelp_Container", true)]
	public partial class WebFormNode : Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerRootNode,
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
		// Explicit implementation so that code holding an IForm reaches the same Model the node
		// already exposes.
		KBModel IForm.Model => Model;

		// Finds the SDT behind the wizard's main node. It first checks this form's own wizard main
		// node. Otherwise it opens the designer part of WizardMainPanel's KB object and checks
		// that form's main node. It returns null when neither form has one, or when the referenced
		// object is not an SDT, because of the "as" cast.
		internal Jalnora.Genexus.Common.Objects.SDT GetMainWizardSDT()
		{
			// Every lookup below resolves references against the model of this node's designer
			// part.
			KBModel model = FormDesignerPart.Model;
			if (GetWizardMainNode() != null)
			{
				return GetWizardMainNode().GetReferencedKBObject(model) as Jalnora.Genexus.Common.Objects.SDT;
			}

			// Fallback path: the wizard main node is not on this form, so it is looked for on the
			// panel registered as the wizard's main panel.
			FormDesignerPart part = WizardMainPanel.GetKBObject(model).Parts.Get<FormDesignerPart>();
			if (part != null)
			{
				// The other part's root may be some other node type; the "as" cast then yields
				// null and the method returns null.
				WebFormNode form = part.RootNode as WebFormNode;
				if (form != null && form.GetWizardMainNode() != null)
				{
					return form.GetWizardMainNode().GetReferencedKBObject(model) as Jalnora.Genexus.Common.Objects.SDT;
				}
			}

			return null;
		}

		// Only first-level grids are returned, each acting as its own pop-over generator. Cast
		// throws when enumerated if any of those grids does not implement IPopOverGenerator.
		public IEnumerable<IPopOverGenerator> GetPopOverGenerators()
		{
			return this.SelectFirstLevelGrids().Cast<IPopOverGenerator>();
		}

		// Returns every PopOver element in the tree except those nested under a BaseGridNode.
		// Those are left out because the grids returned by GetPopOverGenerators handle them, so no
		// pop-over is produced twice. The query is lazy and runs again on each enumeration.
		public IEnumerable<IPopOverNode> GetPopOverDirectElements()
		{
			return this.SelectElements("//PopOver")
				.Where(popOver => !popOver.IsInsideParentType<BaseGridNode>()).Cast<IPopOverNode>();
		}

		// Each of these properties resolves the generated name of a control or variable declared
		// in the class attributes. For example, the id "PopOverUserControlName" refers to the
		// control declared with the name "PopOver_UC".
		public string PopOverUCName => (string) this.GetControlName("PopOverUserControlName");
		public string PopOverWebComponentName => (string) this.GetControlName("PopOverWebComponent");
		public string PopOverSectionName => (string) this.GetControlName("PopOverSection");
		public string PopOverControlsSDT => (string) this.GetVariableName("PopOverControlsSDT");
		public string PopOverControlsSDTITem => (string) this.GetVariableName("PopOverControlsSDTItem");
		public string PopOverSelectedUrl => (string) this.GetVariableName("PopOverSelectedUrl");
		// The form is the root node, so it never reports a parent to pop-over generation.
		public bool HasParent => false;

		// Iterator: the new-panel command is always offered, and the preview command is added only
		// when ServiceManager.DesignMode is false.
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			yield return new WebPanelNewCommand();

			if (!ServiceManager.DesignMode)
			{
				yield return new PreviewWebFormCommand();
			}
		}

		// Fixed help page identifier for this node kind.
		public override int GetHelpPageId()
		{
			return 19947;
		}

		// Inside a wizard, the form receives the shared wizard data as an input parameter. If the
		// WizardData variable resolves to "WizardData", the rule is "parm(In:&WizardData);".
		// Outside a wizard it returns null, and no rule is emitted.
		public string GetRules()
		{
			if (IsInsideWizard())
			{
				return "parm(In:&" + GetVariableName("WizardData") + ");";
			}
			return null;
		}

		// Runs once, before the type is first used. The expression selects every descendant
		// element that is not a row, cell or table.
		static WebFormNode()
		{
			NON_TABLE_XPATH_EXPRESSION = ".//*[not(self::row or self::cell or self::table)]";
		}
		// Runs the preview provider for this node as a browser command.
		public void OpenPreviewWindow()
		{
			this.ExecuteCommandInBrowser(new WebPanelDesignerPreviewProvider(this));
		}
		// Static, so one list is shared by all WebFormNode instances for the life of the process.
		// It starts empty.
		static List<string> _ndt = new List<string>();
	}
}
