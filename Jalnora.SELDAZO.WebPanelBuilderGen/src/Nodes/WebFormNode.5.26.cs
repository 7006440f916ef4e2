/*
 * Declares the variables, events, user methods and controls that the web form root node adds to
 * its generated web panel, and implements part of that node's checks and predicates. Two private
 * validators write to a shared OutputMessages collection and return false when the panel should be
 * reported as not valid. ValidateParmRuleInsideSlot inspects the panel's rules text.
 * ValidateWizardReferences follows the WizardMainPanel property to another web panel and checks it
 * back against this one. The two public/protected predicates combine boolean and string properties
 * of the node into single flags used elsewhere in generation.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;


using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Diagnostics;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Artech.Common.Location;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Expressions;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.Patterns;
using Artech.Genexus.Common.Objects.Properties;
using Artech.Genexus.Common.Objects.WWP;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts.WWP;
using LanviRa.Utils.Helpers;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.AddOnSystem;
using Jalnora.SELDAZO.WebPanelBuilderGen.Compatibilities;
using Jalnora.SELDAZO.WebPanelBuilderGen.FrameworkExtension;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.SELDAZOFilterStateStorageScheme;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.MasterPageMigrationStrategies;
using Jalnora.SELDAZO.WebPanelBuilderGen.ParseConditionalTags;
using Jalnora.SELDAZO.WebPanelBuilderGen.PopOverHelpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.StructuresHelper;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers.XMLTools;
using Jalnora.SELDAZO.WebPanelBuilderGen.AddOnSystem.WorkWithPlus;
using Jalnora.SELDAZO.WebPanelBuilderGen.SmoothUX;
using Jalnora.SELDAZO.WebPanelBuilderGen.SmoothUX.Nodes.WorkWithNode.WorkWithWebNode;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	#region Variables

	// Each VariableDef gives an internal key, a visibility and the name used in the generated
	// object; entries whose generated name contains {InternalName} keep that placeholder token in
	// the text, and some entries pass an extra boolean argument. The attributes are metadata read
	// by the designer framework, so their order here carries no meaning.
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Editable, "ColumnTitle")]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Editable, "AttributeName")]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Editable, "GridColumnSelectedByDefault")]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.Editable, "GridConfiguration")]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Editable, "CurrentColumn")]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Editable, "PopOverControls")]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.Editable, "SavedGridView")]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Editable, "FoundColumn")]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Editable, "GridColumns")]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Editable, "PopOverControlsItem")]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Editable, "PopOverSelectedUrl")]
	#endregion

	#region Methods

	[MethodDef("Refresh" , MethodType_Enum.Event, MethodVisibilityType_Enum.WebForm, "Refresh", false)]
	[MethodDef("Start" , MethodType_Enum.Event, MethodVisibilityType_Enum.WebForm, "Start", false)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Editable, "ModalEventProgramName")]
	[MethodDef("RefreshPage", MethodType_Enum.User, MethodVisibilityType_Enum.InitializedUser, "'U_RefreshPage'", false)]
	[MethodDef("StartPage", MethodType_Enum.User, MethodVisibilityType_Enum.InitializedUser, "'U_StartPage'", false)]
	[MethodDef("OpenPage", MethodType_Enum.User, MethodVisibilityType_Enum.InitializedUser, "'U_OpenPage'", false)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Editable, "ModalEventReturnValues")]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Editable, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Editable, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Editable, "GridColumn")]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Editable, "ModalWindowOrigin")]
	[MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmNo'")]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Editable, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem")]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Editable, "ConfirmationRequired", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Editable, "ConfirmMessage", true)]
	[VariableDef("Window", VariableVisibilityType_Enum.Editable, "Window", false)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId")]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList")]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList")]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Editable, "HttpRequest", false)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex")]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection")]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Editable, "ControlsListItem")]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList")]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Editable, "LineSeparatorControlsListItem")]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Editable, "WizardStepCompleted")]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Editable, "WizardData")]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Editable, "ServerNowVariable")]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Editable, "WizardItemIndex")]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Editable, "WizardItemInCollection")]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Editable, "WizardMainSDT")]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Editable, "ServerDateVariable")]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Editable, "TrnContextAtt", false)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Editable, "TrnContext", false)]
	[VariableDef("Message" , VariableVisibilityType_Enum.Editable, "Message", false)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Editable, "GridStateFilterValue")]
	[VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState")]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Editable, "GridStateKey")]
	[MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmYes'")]
	#endregion

	#region Controls (Controls)

	[ControlDef("ModalWebComponent", ControlType_Enum.Grid, ControlVisibilityType_Enum.Public, "K2BT_ModalWindowComponent")]
	#endregion

	/// <summary>
	/// Web Form
	/// </summary>
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible=false, CaptionProperties="Title")]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.WebForm, "K2BT_ModalWindow.OnClose")]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.WebForm, "GlobalEvents.K2BT_ModalCancelled")]
	#region Controls (Controls)

	[ControlDef("TableConditionalConfirm", ControlType_Enum.Grid, ControlVisibilityType_Enum.Public, "TableConditionalConfirm")]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Grid, ControlVisibilityType_Enum.Public, "ContextHelpUserControl")]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Grid, ControlVisibilityType_Enum.Public, "LineSeparatorUserControl")]
	#endregion

	[MethodDef("UserWizardConfirm" , MethodType_Enum.User, MethodVisibilityType_Enum.InitializedUser, "'U_WizardConfirm'")]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "GlobalEvents.SELDAZO_WizardConfirm")]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.WebForm, "PopOver_UC.ActivateComponent")]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.WebForm, "GlobalEvents.K2BT_ModalConfirmed")]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.WebForm, "PopOver_UC.ClearComponent")]
	#region Controls (Controls)

	[ControlDef("PopOverSection", ControlType_Enum.Grid, ControlVisibilityType_Enum.Public, "PopOver_Section")]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Grid, ControlVisibilityType_Enum.Public, "Table_LineSeparator_ContextHelp_Container")]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Grid, ControlVisibilityType_Enum.Public, "PopOver_UC")]
	[ControlDef("ModalWindow", ControlType_Enum.Grid, ControlVisibilityType_Enum.Public, "K2BT_ModalWindow")]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Grid, ControlVisibilityType_Enum.Public, "PopOver_WC")]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.Grid, ControlVisibilityType_Enum.Public, "I_ButtonConfirmNo")]
	[ControlDef("ButtonConfirmYes", ControlType_Enum.Grid, ControlVisibilityType_Enum.Public, "I_ButtonConfirmYes")]
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.Grid, ControlVisibilityType_Enum.Public, "Section_CondConf_Dialog")]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Grid, ControlVisibilityType_Enum.Public, "Confirm_Hidden_ActionsTable")]
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Grid, ControlVisibilityType_Enum.Public, "Section_CondConf_Dialog_Inner")]
	#endregion

	public partial class WebFormNode : BaseDesignerRootNode
		, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator,
		Jalnora.SELDAZO.ObjectDesigner.Commands.IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator,
		ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator
		, IPopOverGenerator, Jalnora.SELDAZO.Common.IForm
	{
		#region Methods

		// NoInlining makes the runtime keep this method as its own call frame instead of merging
		// it into callers.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private Boolean ValidateParmRuleInsideSlot(OutputMessages output)
		{
			// Rules are read from the knowledge base object viewed as a web panel, so this
			// validator only fits nodes whose object is of that type.
			string rules = (this.KBObject as Jalnora.Genexus.Common.Objects.WebPanel).Rules.Source;
			// The raw rules are first passed through the helper together with the root node's
			// template name, so the parse below runs on the helper's output rather than on the
			// source as stored.
			rules = WorkWithHelper.GetFixedWWP_1_1_WebPanel_Rules(this.Part.RootNode.TemplateName, rules);

			// The parser searches from position 0 for a "parm(" opener ended by ";"; a null result
			// is treated as no parameter rule present, which passes validation with nothing
			// reported.
			if (new BasicParser(rules).GetParameter(new String[] {"parm("}, new String[] {";"}, 0, true) == null)
			{
				return true;
			}

			// A parameter rule was found: the message is added at Warning level even though it
			// goes through AddError, and it carries a help position whose description text is
			// fetched translated from the message descriptor. The false return lets the caller
			// know a message was produced.
			output.AddError(new OutputError(KbObjectGenerator.GenexusExpertMessages.WP_ParmInsideSlot(this.KBObject.QualifiedName.ToString()).ToString(), MessageLevel.Warning, new UrlPosition("http://wiki.tools.example/servlet/wiki?21515", MessageDescriptor.Get().GetAutotranslatedPropertyDescription("Webpanel/WebPanel/One-click-fix-for-WWP-1.1-inside-Slot-2018-03-27", MessageDescriptor.Get().Webpanel_WebPanel_One_click_fix_for_WWP_1_1_inside_Slot_2018_03_27))));
			return false;
		}

		// Returns false only when the referenced wizard main panel cannot be used at all; a panel
		// that is merely missing from the main panel's related list still returns true.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private Boolean ValidateWizardReferences(OutputMessages output)
		{
			// The WizardMainPanel property value is resolved against the current part's model and
			// cast with as, so any resolved object that is not a web panel becomes null here.
			Jalnora.Genexus.Common.Objects.WebPanel wizardMainPanelReference = KbPartResolver.ResolveKbObjectFromKbPartProperty(WizardMainPanel, this.Part.Model) as Jalnora.Genexus.Common.Objects.WebPanel;
			// The form designer part of the main panel holds the node tree that is inspected next.
			FormDesignerPart wizardMainDesignerPart = wizardMainPanelReference.Parts.Get<FormDesignerPart>();
			string objectName = this.KBObject.QualifiedName.ToString();
			string wizardMainPanelName = wizardMainPanelReference.QualifiedName.ToString();

			// Without a designer part or root node there is nothing to check against, so two
			// warnings are added: the first is anchored on this node's WizardMainPanel property so
			// it can be located in the designer, the second has no position.
			if (wizardMainDesignerPart == null || wizardMainDesignerPart.RootNode == null)
			{
				output.AddError(new OutputError(KbObjectGenerator.GenexusExpertMessages.WP_WizardObject(objectName, wizardMainPanelName).ToString(), MessageLevel.Warning, new FormDesignerPosition(this, "WizardMainPanel")));
				output.AddError(new OutputError(KbObjectGenerator.GenexusExpertMessages.ReferenceError_FAddOnEnabled(wizardMainPanelName, "WizardMainPanel", objectName).ToString(), MessageLevel.Warning));
				return false;
			}

			// Only a WebFormNode as first child can expose wizard data; any other kind of first
			// child ends validation here with success and no messages.
			WebFormNode wizardMainNode = wizardMainDesignerPart.FirstChild as WebFormNode;
			if (wizardMainNode == null)
			{
				return true;
			}

			// A null wizard main node means the referenced panel is not set up as a wizard main
			// panel, which is reported with the same pair of warnings as above and fails
			// validation.
			if (wizardMainNode.GetWizardMainNode() == null)
			{
				output.AddError(new OutputError(KbObjectGenerator.GenexusExpertMessages.ReferenceError(objectName, wizardMainPanelName).ToString(), MessageLevel.Warning, new FormDesignerPosition(this, "WizardMainPanel")));
				output.AddError(new OutputError(KbObjectGenerator.GenexusExpertMessages.ReferenceError_FAddOnEnabled(wizardMainPanelName, "WizardMainPanel", objectName).ToString(), MessageLevel.Warning));
				return false;
			}

			// The main panel must list this web panel among its related panels; GetWizardMainNode
			// is called again here instead of reusing the earlier result.
			if (!wizardMainNode.GetWizardMainNode().GetWizardRelatedPanels().Contains(this.KBObject as Jalnora.Genexus.Common.Objects.WebPanel))
			{
				// The missing back-reference is reported at Info level only, and the method still
				// falls through to return true.
				output.AddError(new OutputError(KbObjectGenerator.GenexusExpertMessages.ReferenceError(objectName, wizardMainPanelName).ToString(), MessageLevel.Info, new FormDesignerPosition(this, "WizardMainPanel")));
				output.AddError(new OutputError(KbObjectGenerator.GenexusExpertMessages.ReferenceError_FAddOnEnabled(wizardMainPanelName, "WizardMainPanel", objectName).ToString(), MessageLevel.Info));
			}
			return true;
		}

		/// <summary>
		/// Indicates if should generate deprecated multirow logic.
		/// </summary>
		/// <returns><b>True</b> if UseDeprecatedMultirowLogic==<b>True</b> || <see cref="!HasSmoothUX()"/>.</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool ShouldGenerateDeprecatedMultirowLogic()
		{
			// Example: UseDeprecatedMultirowLogic false and HasSmoothUX() true gives false; every
			// other combination of the two values gives true.
			return (UseDeprecatedMultirowLogic || !HasSmoothUX());
		}

		/// <summary>
		/// Indicates if Work With Form has declared roles.
		/// </summary>
		/// <returns>True if it has declared a role.</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected bool HasSecurity()
		{
			// The three names are checked in order and the first non-empty one ends evaluation;
			// null and empty strings count the same. Example: ActivityName empty, TransactionName
			// "Customer" gives true; all three null or empty gives false.
			return !String.IsNullOrEmpty(ActivityName) || !String.IsNullOrEmpty(TransactionName) || !String.IsNullOrEmpty(EntityName);
		}

		#endregion
	}
}
