using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;

using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Services;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Collections;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts.WebForm.Nodes;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Factories;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.WebPanelBuilderGen.DB;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Services;
using LAY = Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

using LanviRa.Utils;
using LanviRa.Utils.Wizards;
using PUtils = LanviRa.Utils.HTMLConstants;
using RES = LanviRa.Resources.Messages;
using LanviRa.GXplorer.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// These attributes declare the standard events, variables and controls of the page. The last
	// string in each is the name emitted into the generated object. Renaming one changes every
	// reference the generator produces. An entry such as "K2BT_ConfirmDialog.OnOKClicked" must
	// match the control name declared for ConditionalConfirmDialog.
	[MethodDefAttribute("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.WebPrivate, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[MethodDefAttribute("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.WebPrivate, "'ConfirmNo'", true)]
	[MethodDefAttribute("RefreshPage", MethodType_Enum.User, MethodVisibilityType_Enum.WebPublic, "'U_RefreshPage'", false)]
	[MethodDefAttribute("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.WebPrivate, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[MethodDefAttribute("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.WebPrivate, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDefAttribute("UserWizardConfirm", MethodType_Enum.User, MethodVisibilityType_Enum.WebPublic, "'U_WizardConfirm'", true)]
	[MethodDefAttribute("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.WebPrivate, "'ConfirmYes'", true)]
	[MethodDefAttribute("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Yes, "PopOver_UC.ClearComponent", true)]
	[MethodDefAttribute("StartPage", MethodType_Enum.User, MethodVisibilityType_Enum.WebPublic, "'U_StartPage'", false)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.WebPrivate, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.WebPrivate, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.WebPrivate, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.WebPrivate, "ModalWindowOrigin", true)]
	[MethodDefAttribute("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Yes, "Refresh", false)]
	[MethodDefAttribute("OpenPage", MethodType_Enum.User, MethodVisibilityType_Enum.WebPublic, "'U_OpenPage'", false)]
	[MethodDefAttribute("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Yes, "Start", false)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.WebPrivate, "ModalEventReturnValues", true)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.WebPrivate, "ModalEventProgramName", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.Yes, "PopOver_WC", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.Yes, "PopOver_UC", true)]
	[ControlDef("ModalWindow", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.Yes, "K2BT_ModalWindow", true)]
	[ControlDef("ModalWebComponent", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.Yes, "K2BT_ModalWindowComponent", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.Yes, "LineSeparatorUserControl", true)]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.Yes, "K2BT_ConfirmDialog", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.Yes, "ContextHelpUserControl", true)]
	[ControlDef("PopOverSection", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.Yes, "PopOver_Section", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.WebUserControl, ControlVisibilityType_Enum.Yes, "Table_LineSeparator_ContextHelp_Container", true)]
	[MethodDefAttribute("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Yes, "K2BT_ModalWindow.OnClose", true)]
	[MethodDefAttribute("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Yes, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDefAttribute("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Yes, "GlobalEvents.K2BT_ModalCancelled", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Weak, "ActivityList", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.WebPrivate, "TrnContext", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.WebPrivate, "Message", false)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.WebPrivate, "TrnContextAtt", false)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Weak, "GridState", true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.WebPrivate, "GridStateKey", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.WebPrivate, "LineSeparatorControlsListItem", true)]
	[VariableDef("Guid")]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Weak, "MultiRowCurrentIndex", true)]
	[VariableDef("Window", VariableVisibilityType_Enum.WebPrivate, "Window", false)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Weak, "InCollection", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.WebPrivate, "GridStateFilterValue", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.WebPrivate, "WizardItemIndex", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.WebPrivate, "WizardItemInCollection", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.WebPrivate, "SavedGridView", true)]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.WebPrivate, "ServerNowVariable", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.WebPrivate, "ServerDateVariable", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.WebPrivate, "WizardData", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.WebPrivate, "WizardMainSDT", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.WebPrivate, "WizardStepCompleted", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Weak, "LineSeparatorControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.WebPrivate, "ControlsListItem", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.WebPrivate, "GridColumn", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.WebPrivate, "ColumnTitle", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.WebPrivate, "GridColumnSelectedByDefault", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.WebPrivate, "ConfirmationRequired", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Weak, "ActivityListItem", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Weak, "ConfirmationSubId", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Weak, "ControlsList", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.WebPrivate, "ConfirmMessage", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.WebPrivate, "AttributeName", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.WebPrivate, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.WebPrivate, "PopOverControlsItem", true)]
	[VariableDef("HttpRequest")]
	[VariableDef("OutFile")]
	[VariableDef("Session")]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.WebPrivate, "GridConfiguration", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.WebPrivate, "CurrentColumn", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.WebPrivate, "GridColumns", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.WebPrivate, "PopOverSelectedUrl", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.WebPrivate, "FoundColumn", true)]
	[NodeDefinition("WebForm", false, "WebPanel", InternalNameVisible = false, CaptionProperties = "Title" )]
	[MethodDefAttribute("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Yes, "PopOver_UC.ActivateComponent", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IVariablesGenerator, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, LAY.IHTMLFormProcessor, IDynamicVariablesGenerator, Common.Helpers.PopOver.IPopOverGenerator, IForm
	{
		// The static constructor runs once per type, before any instance exists. It sets the
		// shared XPath that picks every descendant that is not a row, cell or table, and it
		// creates an empty shared list. Because both are static, every WebFormNode shares them.
		static WebFormNode()
		{
			NON_TABLE_XPATH_EXPRESSION = ".//*[not(self::row or self::cell or self::table)]";
			_ndt = new List<string>();
		}
		#region IForm
		KBModel IForm.Model
		{
			get
			{
				// The IForm interface member is implemented explicitly and simply exposes the base
				// model.
				return base.Model;
			}
		}
		#endregion
		public IEnumerable<IPopOverNode> GetPopOverDirectElements()
		{
			// Pop-overs placed inside a grid are skipped here, so that only the pop-overs hanging
			// directly off the page are returned. The search uses "//PopOver", which matches at
			// any depth, so the BaseGridNode filter is the only thing that keeps grid-owned
			// pop-overs out.
			return SelectElements<PopOverNode>("//PopOver")
				.Where(popOver => !popOver.IsInsideParentType<BaseGridNode>()).Cast<IPopOverNode>();
		}
		// Each property casts the result of GetVariable to string, so the named variable or
		// control must resolve to a string value. If the resolved value is not a string, the cast
		// throws InvalidCastException. The keys must match the names declared in the attributes
		// above.
		public string PopOverUCName { get { return (string)this.GetVariable("PopOverUserControlName"); } }
		public string PopOverWebComponentName { get { return (string)this.GetVariable("PopOverWebComponent"); } }
		public string PopOverSectionName { get { return (string)this.GetVariable("PopOverSection"); } }
		public string PopOverControlsSDT { get { return (string)this.GetVariable("PopOverControlsSDT"); } }
		// The casing of "ITem" in this member name is part of the public signature. Callers depend
		// on it as written.
		public string PopOverControlsSDTITem { get { return (string)this.GetVariable("PopOverControlsSDTItem"); } }

		public string PopOverSelectedUrl { get { return (string)this.GetVariable("PopOverSelectedUrl"); } }

	    // The web form is the root of the designer tree, so it never reports a parent.
	    public bool HasParent { get { return false; } }
		// This returns the fixed identifier of this node's help page. The page that opens is
		// whatever that identifier is mapped to.
		public override int GetHelpPageId()
		{
			return 19947;
		}
		#region IRulesGenerator Members
		public string GetRules()
		{
			// Inside a wizard the page receives the shared wizard state as its only input
			// parameter. The rule is built from the WizardData variable name, for example
			// "parm(In:&WizardData);". A page outside a wizard returns null, which means it
			// declares no rules.
			if (IsInsideWizard())
				return "parm(In:&" + GetVariable("WizardData") + ");";
			return null;
		}
		#endregion

		#region ILanviRaPreview Members
		// A new provider is created on each call and is bound to this node.
		public LanviRa.Utils.Preview.LanviRaPreviewProvider GetPreviewProvider()
		{
			return new WebPanelDesignerPreviewProvider(this);
		}
		#endregion
	}
}
