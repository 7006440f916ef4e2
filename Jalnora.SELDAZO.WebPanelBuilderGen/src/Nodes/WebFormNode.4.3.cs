/*
 * Supplies one part of the root designer node for a web panel form. The class attributes list the
 * variables, controls and methods the node contributes to the generated panel. The methods check
 * the panel before generation. ValidateParmRuleInsideSlot and ValidateWizardReferences report
 * problems into the caller's OutputMessages and return false when a check fails.
 * ValidateWizardReferences can also add warnings and still return true.
 * ShouldGenerateDeprecatedMultirowLogic and HasSecurity are small predicates built from the node's
 * own properties.
 */
using System;
using System.ComponentModel.Design;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Entities;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;

using Artech.Common.Helpers;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Nodes;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Helpers;

using LanviRa.Utils;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Extensibility;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Interfaces;
using Jalnora.SELDAZO.Common.WebApplicationBuilder;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebObjects;

using System.Windows.Forms;
using Utils = LanviRa.Utils;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Artech.Architecture.Common.Framework;
using Jalnora.SELDAZO.Common.WebUIDescriptor;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.Web;
using Jalnora.SELDAZO.Common.Helpers.PopOver;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// NodeDefinition registers the node under "WebForm" and takes its caption from the Title
	// property. Each VariableDef, ControlDef and MethodDef attribute names one item the node
	// contributes, with a visibility kind and often a generated name. Many also carry an Optional
	// or OptionalInfo type. Several generated names contain an {InternalName} token, while others
	// are fixed names such as "WizardData".
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.ToAssign, OptionalInfo = typeof(XpzPlatformOptional))]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.ToAssign, OptionalInfo = typeof(XpzPlatformOptional))]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.ToAssign, "MultipleFilterItem_{InternalName}", OptionalInfo = typeof(XpzPlatformOptional))]
	[VariableDef("Session")]
	[VariableDef("Guid")]
	[VariableDef("OutFile")]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.ToAssign, "SELDAZOFilterValuesSDTItem_{InternalName}", OptionalInfo = typeof(XpzPlatformOptional), IsCollection = true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.ToAssign, "SELDAZOFilterValuesSDT_{InternalName}", OptionalInfo = typeof(XpzPlatformOptional), IsCollection = true)]


	
	[ControlDef("ModalWebComponent", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Dynamic,"K2BT_ModalWindowComponent")]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.GlobalEvent, MethodVisibilityType_Enum.Protected, ModalMethodOverrideType.TransactionConfirmedEvent)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.GlobalEvent, MethodVisibilityType_Enum.Protected, ModalMethodOverrideType.ModalCancelledEvent)]
	
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.ToAssign, "WizardStepCompleted",OptionalInfo = typeof(XpzPlatformOptional), IsCollection = true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.ToAssign, "WizardData",OptionalInfo = typeof(XpzPlatformOptional))]

	
	[MethodDef("PopOverClearComponent", MethodType_Enum.GlobalEvent, MethodVisibilityType_Enum.Protected, "PopOver_UC.ClearComponent",
		Optional = typeof(PopOverSdtOptional))]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'U_WizardConfirm'",
		Optional = typeof(XpzPlatformOptional))]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.GlobalEvent,
		MethodVisibilityType_Enum.Protected,
		Id = PopOverGenerator.PopOverActivateComponentMethodId, Optional = typeof(PopOverSdtOptional))]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.ToAssign, "PopOverSelectedUrl", OptionalInfo = typeof(PopOverSdtOptional))]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.ToAssign, "PopOverControls", OptionalInfo = typeof(PopOverSdtOptional))]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.ToAssign, "PopOverControlsItem", OptionalInfo = typeof(PopOverSdtOptional))]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.ToAssign, "ModalWindowOrigin", OptionalInfo = typeof(PopOverSdtOptional))]	
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.ToAssign, "ModalEventProgramName", OptionalInfo = typeof(PopOverSdtOptional))]

	



	[ControlDef("ModalWindow", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Dynamic, "K2BT_ModalWindow")]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.GlobalEvent, MethodVisibilityType_Enum.Protected, ModalMethodOverrideType.ModalWindowCloseEvent)]


	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.ToAssign, "GridColumnSelectedByDefault", OptionalInfo = typeof(XpzPlatformOptional))]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.ToAssign, "GridConfiguration", OptionalInfo = typeof(XpzPlatformOptional))]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.ToAssign, "GridColumns", OptionalInfo = typeof(XpzPlatformOptional), IsCollection = true)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.ToAssign, "ModalEventReturnValues", OptionalInfo = typeof(PopOverSdtOptional))]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.ToAssign, "GridColumn", OptionalInfo = typeof(PopOverSdtOptional))]



	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.ToAssign, "CurrentColumn", OptionalInfo = typeof(XpzPlatformOptional))]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.ToAssign, "AttributeName", OptionalInfo = typeof(XpzPlatformOptional))]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.ToAssign, "SavedGridView", OptionalInfo = typeof(XpzPlatformOptional))]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.ToAssign, "FoundColumn", OptionalInfo = typeof(XpzPlatformOptional))]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.ToAssign, "ColumnTitle", OptionalInfo = typeof(XpzPlatformOptional))]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.ToAssign, "WizardMainSDT", OptionalInfo = typeof(XpzPlatformOptional))]


	
	[MethodDef("ConfirmNo", MethodType_Enum.GlobalEvent, MethodVisibilityType_Enum.Private, "'ConfirmNo'")]
	[MethodDef("ConfirmYes", MethodType_Enum.GlobalEvent, MethodVisibilityType_Enum.Private, "'ConfirmYes'")]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.GlobalEvent, MethodVisibilityType_Enum.Private,"K2BT_ConfirmDialog.OnCancelClicked", Optional = typeof(CultureGenerationOptional))]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.GlobalEvent, MethodVisibilityType_Enum.Private, "K2BT_ConfirmDialog.OnOKClicked", Optional = typeof(CultureGenerationOptional))]

	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Dynamic, "K2BT_ConfirmDialog", Optional = typeof(CultureGenerationOptional))]

	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.ToDeclare, "ConfirmationSubId", OptionalInfo = typeof(XpzPlatformOptional))]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.ToAssign, "ConfirmMessage", OptionalInfo = typeof(CultureGenerationOptional))]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.ToAssign, "ConfirmationRequired", OptionalInfo = typeof(CultureGenerationOptional))]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.GlobalEvent, MethodVisibilityType_Enum.Private, "GlobalEvents.SELDAZO_WizardConfirm", Optional = typeof(CultureGenerationOptional))]

	[MethodDef("OpenPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'U_OpenPage'", FriendlyName = false)]
	[MethodDef("RefreshPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'U_RefreshPage'", FriendlyName = false)]

	
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.ToDeclare, OptionalInfo = typeof(InvestigationsStructure))]
	[MethodDef("Refresh", MethodType_Enum.GlobalEvent, MethodVisibilityType_Enum.Protected, "Refresh", FriendlyName = false)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.ToDeclare, OptionalInfo = typeof(InvestigationsStructure))]
	[MethodDef("StartPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'U_StartPage'", FriendlyName = false)]

	
	[ControlDef("PopOverWebComponent", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Dynamic, "PopOver_WC", Id = PopOverGenerator.PopOverWebComponentControlId, Optional = typeof(PopOverSdtOptional))]
	[MethodDef("Start", MethodType_Enum.GlobalEvent, MethodVisibilityType_Enum.Protected, Id = MethodGenerator.StartMethodId, FriendlyName = false)]

	[ControlDef("PopOverUserControlName", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Dynamic, "PopOver_UC", Id = PopOverGenerator.PopOverUserControlId, Optional = typeof(PopOverSdtOptional))]

	[VariableDef("GridState", VariableVisibilityType_Enum.ToDeclare, "GridState", OptionalInfo = typeof(XpzPlatformOptional))]

	[ControlDef("PopOverSection", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Dynamic, "PopOver_Section", Id = PopOverGenerator.PopOverSection, Optional = typeof(PopOverSdtOptional))]

	
	
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.ToDeclare, "ControlsList", OptionalInfo = typeof(WebUIServiceBuilder))]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.ToAssign, "ControlsListItem", OptionalInfo = typeof(WebUIServiceBuilder))]


	
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.ToAssign, "ServerNowVariable", OptionalInfo = typeof(XpzPlatformOptional))]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.ToAssign, "GridStateFilterValue", OptionalInfo = typeof(XpzPlatformOptional))]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.ToAssign, "ServerDateVariable", OptionalInfo = typeof(XpzPlatformOptional))]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.ToAssign, "GridStateKey", OptionalInfo = typeof(XpzPlatformOptional))]

	
	
	
	[ControlDef("ContextHelpUserControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Dynamic, "ContextHelpUserControl",Id= WebUiServiceHelperGenerator.ContextHelpControlId)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Dynamic, "Table_LineSeparator_ContextHelp_Container", Id= WebUiServiceHelperGenerator.LineSepContextHelpControlId)]

	
	
	
	
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.ToAssign, "HttpRequest", IsAssigned = false, OptionalInfo = typeof(XpzPlatformOptional))]
	
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.ToDeclare, "MultiRowCurrentIndex", OptionalInfo = typeof(WebUIServiceBuilder))]
	
	

	[ControlDef("LineSeparatorUserControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Dynamic, "LineSeparatorUserControl", Id = WebUiServiceHelperGenerator.LinesepId)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.ToDeclare, "LineSeparatorControlsList", OptionalInfo = typeof(WebUIServiceBuilder))]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.ToAssign, "LineSeparatorControlsListItem", OptionalInfo = typeof(WebUIServiceBuilder))]
	
	
	[VariableDef("TrnContext", VariableVisibilityType_Enum.ToAssign, "TrnContext", IsAssigned = false, OptionalInfo = typeof(XpzPlatformOptional))]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.ToAssign, "TrnContextAtt", IsAssigned = false, OptionalInfo = typeof(XpzPlatformOptional))]
	[VariableDef("Message", VariableVisibilityType_Enum.ToAssign, "Message", IsAssigned = false, OptionalInfo = typeof(XpzPlatformOptional))]
	[VariableDef("InCollection", VariableVisibilityType_Enum.ToDeclare, "InCollection", OptionalInfo = typeof(XpzPlatformOptional))]
	[VariableDef("Window", VariableVisibilityType_Enum.ToAssign, "Window", IsAssigned = false, OptionalInfo = typeof(XpzPlatformOptional))]

	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator,
		IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator,IPopOverGenerator,IForm
	{

		// Rejects the panel when its rules contain parm rules placed inside slots. It reads the
		// full rules source of the owning web panel and passes it to the document's
		// SlotRulesHelper, which returns only the offending parm rules. A null or empty result
		// means there are none and the check passes. Any other text adds one error and returns
		// false.
		private bool ValidateParmRuleInsideSlot(OutputMessages output)
		{
			WebPanel panel = RootDesignerPart.KBObject as WebPanel;
			string parmRules = panel.Rules.Source;
			// parmRules is overwritten here. After this line it holds only the parm rules that sit
			// inside slots, not the whole rules source, so the emptiness test below checks for
			// offending rules only.
			parmRules = RootDesignerPart.Document.SlotRulesHelper.GetParmRulesInsideSlots(parmRules);
			// String.IsNullOrEmpty treats a null result and an empty result the same way, so both
			// let validation continue.
			if (!String.IsNullOrEmpty(parmRules))
			{
				// The error's position is a UrlPosition pointing to a help page, not a
				// FormDesignerPosition. The message therefore leads to documentation rather than
				// to a property in the designer.
				output.Add(new OutputError(MsgGenSlotWithRule(RootDesignerPart.KBObject.Name.ToString()), MessageLevel.Error,
					new IPosition[] { new UrlPosition("http://wiki.example/help/servlet/wiki?21515", string.Empty) }));
				return false;
			}
			return true;
		}

		// Checks that the panel named by WizardMainPanel exists, has a form designer document and
		// really acts as a wizard main panel that lists this panel. The checks run in order and
		// stop at the first hard failure, which returns false. A missing reference, a missing form
		// and a missing wizard node are errors. A main panel that does not list this panel only
		// produces warnings and still returns true.
		private bool ValidateWizardReferences(OutputMessages output)
		{
			// The reference is resolved against this part's model. If the object is missing or is
			// not a WebPanel, the as cast gives null and the first error branch runs.
			WebPanel referencedWebPanel = WizardMainPanel.GetObject(RootDesignerPart.Model) as WebPanel;
			if (referencedWebPanel == null)
			{
				// The position points at this node's WizardMainPanel property, so the designer can
				// select the property that holds the bad reference.
				output.Add(new OutputError(MsgTagReferenceToNotExist(WizardMainPanel.ToString(), "WizardMainPanel", RootDesignerPart.KBObject.Name.ToString()), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this, "WizardMainPanel") }));
				return false;
			}

			// The remote panel's form designer part is fetched so its root node can be inspected
			// for wizard data.
			FormDesignerPart remoteWebForm = referencedWebPanel.Parts.Get<FormDesignerPart>();

			// The panel name is computed once because several messages below need it.
			string panelName = RootDesignerPart.KBObject.Name.ToString();

			// A part with no Document has no root node to inspect, so it is handled the same as a
			// missing part. Both cases add two errors and fail.
			if (remoteWebForm == null || remoteWebForm.Document == null)
			{
				output.Add(new OutputError(MsgWizardMainPanelWithoutForm(panelName, referencedWebPanel.Name.ToString()), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this, "WizardMainPanel") }));
				output.Add(new OutputError(MsgTagReferenceToNotExist(referencedWebPanel.Name.ToString(), "WizardMainPanel", panelName), MessageLevel.Error));
				return false;
			}

			// The remote root node is cast with as. A root of another node type becomes null here.
			WebFormNode remoteRootNode = remoteWebForm.RootNode as WebFormNode;
			if (remoteRootNode == null)
			{
				// When the remote root is not a WebFormNode, there is no wizard node to compare
				// against, so validation ends successfully without further checks.
				return true;
			}

			// A null WizardNode means the referenced panel is not set up as a wizard. Referring to
			// it as the main panel is therefore an error and the method fails.
			if (remoteRootNode.WizardNode == null)
			{
				output.Add(new OutputError(MsgPanelNotInWizard(panelName, referencedWebPanel.Name.ToString()), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this, "WizardMainPanel") }));
				output.Add(new OutputError(MsgTagReferenceToNotExist(referencedWebPanel.Name.ToString(), "WizardMainPanel", panelName), MessageLevel.Error));
				return false;
			}

			// The related panels of the remote wizard are searched for this part's own WebPanel.
			// If it is not found, two warnings are added but the method still returns true. For
			// example, a main panel whose wizard lists only panels A and B, checked from panel C,
			// gives warnings but no failure.
			if (!((WizardMainNode)remoteRootNode.WizardNode).GetWizardRelatedPanels().Contains(RootDesignerPart.KBObject as WebPanel))
			{
				output.Add(new OutputError(MsgPanelNotInWizard(panelName, referencedWebPanel.Name.ToString()), MessageLevel.Warning, new IPosition[] { new FormDesignerPosition(this, "WizardMainPanel") }));
				output.Add(new OutputError(MsgTagReferenceToNotExist(referencedWebPanel.Name.ToString(), "WizardMainPanel", panelName), MessageLevel.Warning));
			}

			// Reached either when every check passed or when only the warnings in the last step
			// were added.
			return true;
		}

		// Decides whether the older multirow generation path is used. It is used when
		// UseDeprecatedMultirowLogic is set, or whenever HasSmoothUX() returns false. With the
		// flag false and HasSmoothUX() true, the result is false. With the flag false and
		// HasSmoothUX() false, the result is true.
		public bool ShouldGenerateDeprecatedMultirowLogic()
		{
			return UseDeprecatedMultirowLogic || !HasSmoothUX();
		}

		// Treats the node as secured when at least one of ActivityName, TransactionName or
		// EntityName is non-empty. Null and empty strings both count as unset. For example, an
		// empty ActivityName, an empty TransactionName and an EntityName of "Customer" gives true.
		// All three unset gives false.
		protected bool HasSecurity()
		{
			return ((!String.IsNullOrEmpty(ActivityName)) || (!String.IsNullOrEmpty(TransactionName)) || (!String.IsNullOrEmpty(EntityName)));
		}
	}
}
