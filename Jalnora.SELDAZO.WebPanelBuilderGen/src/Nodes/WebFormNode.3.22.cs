/*
 * Checks a web form designer node's settings before generation, adding warnings and errors to the
 * given message list and returning whether the node passed. The layout check runs first: it picks
 * one of two layout references by generator kind, resolves it against the model and warns when the
 * object is not a layout or not a responsive layout. A warning follows when the deprecated
 * multirow logic is on. The wizard rules come next, and the check of the rules source for a parm
 * rule runs only for a node inside a wizard. Warnings never stop validation, while each error
 * returns false at once.
 */
using System;
using System.Windows.Forms;

using Artech.Genexus.Common;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Properties;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Services;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.Common.Helpers.KBObject;
using Artech.Common.Location;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Utils.Constants;
using LanviRa.Utils.Helpers;
using Artech.Common.Helpers.CodeParse;
using Artech.Common.Properties.Type;
using Jalnora.SELDAZO.WebPanelBuilderGen.ControlTypes;
using Artech.Genexus.Common.Entities.Expressions;
using Artech.Genexus.Common.Entities.Actions;
using LanviRa.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using System.Linq.Expressions;
using SELDAZO.Packages;
using Jalnora.SELDAZO.ObjectDesigner.RepositoryExplorer;

using Jalnora.SELDAZO.WebPanelBuilderGen.Parameters;
using Artech.Udm.Framework;
using Artech.Common.Exceptions;
using Artech.Common.Framework.Reorganization;
using Jalnora.SELDAZO.WebPanelBuilderGen.Parameters.PanelWizard.ObjectProperty;
using Jalnora.SELDAZO.ObjectDesigner.Impact;
using Jalnora.SELDAZO.WebPanelBuilderGen.Parameters.PanelWizard.ReferencedObject;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutElements;
using SELDAZO.Packages.Editors;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The attribute set declares the node kind, with its icon and with Title as the caption
	// property. It also lists the variables, methods and controls the node makes known. Each
	// VariableDef and ControlDef pairs a logical name with a generated name, and some variable
	// templates carry an {InternalName} placeholder. Each MethodDef pairs a logical name with a
	// method type, a visibility kind and an event name. The quoted event names, such as
	// 'U_OpenPage', appear as written because they are passed through as literal text.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]

	#region Variables definition
	[VariableDef("Guid")]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.InsideEvent, "HttpRequest", false)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.InsideEvent, "TrnContext", false)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.InsideEvent, "TrnContextAtt", false)]
	[VariableDef("Session")]
	[VariableDef("Message", VariableVisibilityType_Enum.InsideEvent, "Message", false)]
	[VariableDef("GridState", default(VariableVisibilityType_Enum), "GridState", true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.InsideEvent, "GridStateKey", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.InsideEvent, "GridStateFilterValue", true)]
	[VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.InsideEvent, "K2BFilterValuesSDT_{InternalName}", true)]
	[VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.InsideEvent, "K2BFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.InsideEvent, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("Window", VariableVisibilityType_Enum.InsideEvent, "Window", false)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.InsideEvent, "ModalWindowOrigin", true)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.InsideEvent, "ModalEventReturnValues", true)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.InsideEvent, "ModalEventProgramName", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.InsideEvent, "AttributeName", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.InsideEvent, "ServerDateVariable", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.InsideEvent, "ServerNowVariable", true)]
	[VariableDef("ConfirmationSubId", default(VariableVisibilityType_Enum), "ConfirmationSubId", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.InsideEvent, "WizardMainSDT", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.InsideEvent, "WizardData", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.InsideEvent, "WizardItemIndex", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.InsideEvent, "WizardItemInCollection", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.InsideEvent, "WizardStepCompleted", true)]
	[VariableDef("ActivityList", default(VariableVisibilityType_Enum), "ActivityList", true)]
	[VariableDef("ActivityListItem", default(VariableVisibilityType_Enum), "ActivityListItem", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.InsideEvent, "ConfirmMessage", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.InsideEvent, "ConfirmationRequired", true)]
	[VariableDef("OutFile")]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("LineSeparatorControlsList", default(VariableVisibilityType_Enum), "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.InsideEvent, "LineSeparatorControlsListItem", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.InsideEvent, "ControlsListItem", true)]
	[VariableDef("MultiRowCurrentIndex", default(VariableVisibilityType_Enum), "MultiRowCurrentIndex", true)]
	[VariableDef("ContextualHelpControlsList", default(VariableVisibilityType_Enum), "ControlsList", true)]
	[VariableDef("InCollection", default(VariableVisibilityType_Enum), "InCollection", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.InsideEvent, "PopOverControlsItem", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.InsideEvent, "PopOverControls", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.InsideEvent, "GridConfiguration", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.InsideEvent, "CurrentColumn", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.InsideEvent, "ColumnTitle", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.InsideEvent, "GridColumns", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.InsideEvent, "GridColumn", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.InsideEvent, "GridColumnSelectedByDefault", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.InsideEvent, "FoundColumn", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.InsideEvent, "SavedGridView", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.InsideEvent, "PopOverSelectedUrl", true)]
	#endregion
	#region Methods definition
	[MethodDef("Start", MethodType_Enum.Public, MethodVisibilityType_Enum.ShowWithWebEventName, "Start", false)]
	[MethodDef("Refresh", MethodType_Enum.Public, MethodVisibilityType_Enum.ShowWithWebEventName, "Refresh", false)]
	[MethodDef("OpenPage", MethodType_Enum.User, MethodVisibilityType_Enum.ShowWhenIsAddedInEvents, "'U_OpenPage'", false)]
	[MethodDef("StartPage", MethodType_Enum.User, MethodVisibilityType_Enum.ShowWhenIsAddedInEvents, "'U_StartPage'", false)]
	[MethodDef("RefreshPage", MethodType_Enum.User, MethodVisibilityType_Enum.ShowWhenIsAddedInEvents, "'U_RefreshPage'", false)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.User, MethodVisibilityType_Enum.ShowWhenIsAddedInEvents, "'U_WizardConfirm'", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Public, MethodVisibilityType_Enum.NotVisible, "GlobalEvents.K2B_WizardConfirm", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Public, MethodVisibilityType_Enum.NotVisible, "'ConfirmYes'", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Public, MethodVisibilityType_Enum.NotVisible, "'ConfirmNo'", true)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.Public, MethodVisibilityType_Enum.NotVisible, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.Public, MethodVisibilityType_Enum.NotVisible, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.Public, MethodVisibilityType_Enum.ShowWithWebEventName, "K2BT_ModalWindow.OnClose", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Public, MethodVisibilityType_Enum.ShowWithWebEventName, "GlobalEvents.K2BT_ModalCancelled", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Public, MethodVisibilityType_Enum.ShowWithWebEventName, "PopOver_UC.ClearComponent", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Public, MethodVisibilityType_Enum.ShowWithWebEventName, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Public, MethodVisibilityType_Enum.ShowWithWebEventName, "GlobalEvents.K2BT_ModalConfirmed", true)]
	#endregion
	#region Controls definition
	[ControlDef("ModalWindow", ControlType_Enum.NormalControl, ControlVisibilityType_Enum.Visible, "K2BT_ModalWindow", true)]
	[ControlDef("ModalWebComponent", ControlType_Enum.NormalControl, ControlVisibilityType_Enum.Visible, "K2BT_ModalWindowComponent", true)]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.NormalControl, ControlVisibilityType_Enum.Visible, "K2BT_ConfirmDialog", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.NormalControl, ControlVisibilityType_Enum.Visible, "PopOver_UC", true)]
	[ControlDef("PopOverSection", ControlType_Enum.NormalControl, ControlVisibilityType_Enum.Visible, "PopOver_Section", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.NormalControl, ControlVisibilityType_Enum.Visible, "PopOver_WC", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.NormalControl, ControlVisibilityType_Enum.Visible, "LineSeparatorUserControl", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.NormalControl, ControlVisibilityType_Enum.Visible, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.NormalControl, ControlVisibilityType_Enum.Visible, "ContextHelpUserControl", true)]
	#endregion
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		#region Validate data

#pragma warning disable 0162

		// The checks run in a fixed order. The two layout warnings and the multirow warning are
		// added without ending the method, so they can appear alongside a later error. Each wizard
		// error returns false right away, so later checks are skipped. When no wizard main panel
		// is set, the method returns true after the warnings.
		protected override bool InternalValidateData(OutputMessages output)
		{
			// The generator value is compared with the default of its enum type. When it equals
			// that default, the responsive layout reference is used; any other generator value
			// uses the plain layout reference. For example, a node whose WebFormGenerator was
			// never changed from the default member checks ResponsiveLayoutObject.
			KBObjectReference layoutRef = (WebFormGenerator == default(WebFormGenerators_Enum)) ? ResponsiveLayoutObject : LayoutObject;

			// When no layout reference is set, the whole layout check is skipped and no message is
			// added.
			if (layoutRef != null)
			{
				// The reference is resolved against the node's Model, and only a resolved object
				// is inspected further.
				Jalnora.Architecture.Common.Objects.KBObject layoutObject = ResolveReference(layoutRef, Model);

				if (layoutObject != null)
				{
					// The IsLayout flag is checked first, and the layout type is read only when
					// the flag is true, so at most one of the two warnings is added. The
					// responsive-type test applies whichever of the two references was chosen
					// above.
					if (!((Jalnora.Common.Properties.PropertiesObject)layoutObject).GetPropertyValue<bool>(global::SELDAZO.Packages.K2BCommonProperties.PropertiesConstants.IsLayout))
					{
						// The layout's name fills the message's format slot. The message carries
						// two positions: this node in the form designer and a help link labelled
						// with WikiLinkText.
						output.Add(new OutputError(string.Format(NotALayoutMessage(), layoutObject.Name), MessageLevel.Warning, new Jalnora.Common.Location.IPosition[] { new FormDesignerPosition(this), new UrlPosition("http://wiki.example/servlet/hwikibypageid?20802", WikiLinkText()) }));
					}
					else if (((Jalnora.Common.Properties.PropertiesObject)layoutObject).GetPropertyValue<LanviRa.Utils.Constants.LayoutType_Enum>("LanviRa_LayoutType") != LanviRa.Utils.Constants.LayoutType_Enum.ResponsiveLayout)
					{
						// The layout type is read from the "LanviRa_LayoutType" property, and any
						// value other than ResponsiveLayout adds this warning.
						output.Add(new OutputError(string.Format(NotResponsiveLayoutMessage(), layoutObject.Name), MessageLevel.Warning, new Jalnora.Common.Location.IPosition[] { new FormDesignerPosition(this), new UrlPosition("http://wiki.example/servlet/hwikibypageid?20802", WikiLinkText()) }));
					}
				}
			}

			// Only a warning is added here, with a help link, so a node that still uses the
			// deprecated multirow logic stays valid.
			if (UseDeprecatedMultirowLogic)
			{
				output.Add(new OutputError(DeprecatedMultirowMessage(), MessageLevel.Warning, new Jalnora.Common.Location.IPosition[] { new FormDesignerPosition(this), new UrlPosition("http://wiki.example/servlet/hwikibypageid?21032", "Follow the link to see how to do this") }));
			}

			// Two or more wizard nodes give an error and end validation. For example, a count of 2
			// returns false before WizardMainPanel is looked at, while a count of 0 or 1 goes on.
			if (GetWizardNodesQuantity() > 1)
			{
				// This error is added without any position, unlike the layout warnings.
				output.Add(new OutputError(TooManyWizardNodesMessage(), MessageLevel.Error));
				return false;
			}

			// Without a wizard main panel, the remaining wizard checks do not apply and the node
			// counts as valid.
			if (WizardMainPanel == null)
			{
				return true;
			}

			// The root node is passed after an as-cast to WebFormNode. When the root is not the
			// wizard main panel, an error ends validation.
			if (!IsWizardMainPanel(RootNode as WebFormNode))
			{
				output.Add(new OutputError(NotWizardMainPanelMessage(), MessageLevel.Error));
				return false;
			}

			// ValidateWizardReferences adds its own messages to the output, so none is added here.
			// Only its result is passed on.
			if (!ValidateWizardReferences(output))
			{
				return false;
			}

			// For a node inside a wizard, the parm-rule check decides the final result. Any other
			// node that reached this point is valid.
			if (IsInsideWizard())
			{
				return ValidateParmRuleInsideSlot(output);
			}

			return true;
		}
		
		// The check reads the rules source of the base object as a WebPanel. It prepares the
		// source, then searches it for a parm rule. Finding one adds an error and returns false,
		// and otherwise it returns true.
		private bool ValidateParmRuleInsideSlot(OutputMessages output)
		{
			string sourceCode = (BaseObject as WebPanel).Rules.Source;
		
			// The rules text goes through PrepareSourceCode with the node's SourceContext before
			// scanning, so the parser works on the prepared text rather than on the raw rules.
			sourceCode = PrepareSourceCode(SourceContext, sourceCode);
		
			var parser = new BasicParser(sourceCode);

			// The parser searches from position 0 for the "parm(" token, with ";" passed as the
			// second token set. Any non-null match counts as a parm rule being present.
			if (parser.FindToken(new string[] { "parm(" }, new string[] { ";" }, 0, true) != null)
			{
				// The object's name fills the message's format slot, and the error's only position
				// is a help link.
				output.Add(new OutputError(string.Format(ParmRuleInsideSlotMessage(), BaseObject.Name.ToString()), MessageLevel.Error, new Jalnora.Common.Location.IPosition[] { new UrlPosition("http://wiki.example/servlet/wiki?21515", WikiLinkText()) }));
				return false;
			}

			return true;
		}

#pragma warning restore 0162

		#endregion Validate data
	}
}
