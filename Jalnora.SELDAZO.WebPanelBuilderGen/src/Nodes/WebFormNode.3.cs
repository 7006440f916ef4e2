/*
 * Decides which designer properties of a web panel node are shown, and checks the panel's layout
 * object and wizard setup before generation. The class attributes register the variables, controls
 * and events the node adds to a generated panel. IsVisibleProperty maps each property name it
 * knows to a test on the property bag, this node's settings or the root node's generator, and
 * throws for any other name. InternalValidateData first adds warnings for layout and deprecated
 * multirow problems. It then runs the wizard checks in a fixed order and stops at the first one
 * that fails. The last of these checks, ValidateParmRuleInsideSlot, fails when the root panel's
 * Parm rule lists any parameter.
 */
using System;

using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Packages;
using Artech.Architecture.BL.Frameworks;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.WebForm;
using Jalnora.SELDAZO.WebPanelBuilderGen.ComponentGenerators;
using Artech.Udm.Framework;

using LanviRa.Utils;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Architecture.Common.Collections;
using Artech.Genexus.Common.Parts.Attributes;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Framework;
using Jalnora.SELDAZO.Common.Framework.Services;
using Jalnora.SELDAZO.Common.Generator;
using Jalnora.SELDAZO.Common.Gx;
using Jalnora.SELDAZO.Common.Helper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.Properties;
using Jalnora.SELDAZO.Common.Utils;
using Jalnora.SELDAZO.GXCommon.Collections;
using Jalnora.SELDAZO.GXCommon.Interfaces;
using Jalnora.SELDAZO.WebPanelBuilderGen.Constants;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helper;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.Grid;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertiesConstants;
using Jalnora.SELDAZO.WebPanelBuilderGen.Services;
using Jalnora.SELDAZO.WebPanelBuilderGen.Services.Util;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.Responsive;
using Jalnora.SELDAZO.WebPanelBuilderGen.Services.Helpers;
using Jalnora.SELDAZO.Common.Framework.ActivityLogging;
using LanviRa.Utils.Constants;
using LanviRa.Data;
using LanviRa.Utils.HelperClasses;
using Jalnora.SELDAZO.WebPanelBuilderGen.Services.Errors;
using SWG = Jalnora.SELDAZO.Common.StructureWizard.Generation;
using W = Artech.Genexus.Common.Parts.WebForm;
using SELDAZO.Packages;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.Extras;
using K2B.Modules.Interfaces;
using K2B.Modules.Events;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each attribute pairs a definition key with the visibility and the name that the generated
	// variable, control or event gets. A few VariableDef entries give only the key. Names that
	// contain {InternalName} carry that token inside the name string.
	[NodeDefinition(NodeDefinitions.WebForm, false, "WebPanel", CaptionProperties = "Title", InternalNameVisible = false)]
	[VariableDef(VariablesDefinitions.ModalWindowOrigin, Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "ModalWindowOrigin", true)]
	[VariableDef(VariablesDefinitions.ModalEventReturnValues, Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "ModalEventReturnValues", true)]
	[VariableDef(VariablesDefinitions.ModalEventProgramName, Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "ModalEventProgramName", true)]

	[ControlDef(ControlsDefinitions.PopOverWebComponent, ControlType_Enum.Default, ControlVisibilityType_Enum.Public, "PopOver_WC", true)]
	[ControlDef(ControlsDefinitions.PopOverUserControlName, ControlType_Enum.Default, ControlVisibilityType_Enum.Public, "PopOver_UC", true)]
	[ControlDef(ControlsDefinitions.ModalWindow, ControlType_Enum.Default, ControlVisibilityType_Enum.Public, "K2BT_ModalWindow", true)]
	[ControlDef(ControlsDefinitions.ModalWebComponent, ControlType_Enum.Default, ControlVisibilityType_Enum.Public, "K2BT_ModalWindowComponent", true)]
	[ControlDef(ControlsDefinitions.LineSeparatorUserControl, ControlType_Enum.Default, ControlVisibilityType_Enum.Public, "LineSeparatorUserControl", true)]
	[ControlDef(ControlsDefinitions.ConditionalConfirmDialog, ControlType_Enum.Default, ControlVisibilityType_Enum.Public, "K2BT_ConfirmDialog", true)]
	[ControlDef(ControlsDefinitions.ContextHelpUserControl, ControlType_Enum.Default, ControlVisibilityType_Enum.Public, "ContextHelpUserControl", true)]
	[ControlDef(ControlsDefinitions.PopOverSection, ControlType_Enum.Default, ControlVisibilityType_Enum.Public, "PopOver_Section", true)]
	[ControlDef(ControlsDefinitions.Table_LineSeparator_ContextHelp_Container, ControlType_Enum.Default, ControlVisibilityType_Enum.Public, "Table_LineSeparator_ContextHelp_Container", true)]


	[MethodDef(FormEvents.ConfirmNo, MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'ConfirmNo'", true)]
	[MethodDef(FormEvents.ConfirmDialogCancel, MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[MethodDef(FormEvents.ConfirmDialogOK, MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[MethodDef(FormEvents.ConfirmYes, MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'ConfirmYes'", true)]
	[MethodDef(FormEvents.ModalWindowCloseEvent, MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "K2BT_ModalWindow.OnClose", true)]
	[MethodDef(FormEvents.GlobalWizardConfirm, MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "GlobalEvents.K2B_WizardConfirm", true)]
	[MethodDef(FormEvents.RefreshPage, MethodType_Enum.Sub, MethodVisibilityType_Enum.Public, "'U_RefreshPage'", false)]
	[MethodDef(FormEvents.ModalCancelledGlobalEvent, MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalCancelled", true)]
	[MethodDef(FormEvents.TransactionConfirmedGlobalEvent, MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef(FormEvents.PopOverActivateComponent, MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "PopOver_UC.ActivateComponent", true)]
	[MethodDef(FormEvents.PopOverClearComponent, MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "PopOver_UC.ClearComponent", true)]
	[MethodDef(FormEvents.StartPage, MethodType_Enum.Sub, MethodVisibilityType_Enum.Public, "'U_StartPage'", false)]
	[MethodDef(FormEvents.OpenPage, MethodType_Enum.Sub, MethodVisibilityType_Enum.Public, "'U_OpenPage'", false)]
	[MethodDef(FormEvents.UserWizardConfirm, MethodType_Enum.Sub, MethodVisibilityType_Enum.Public, "'U_WizardConfirm'", true)]

	[VariableDef(VariablesDefinitions.InCollection,  Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "InCollection", true)]
	[VariableDef(VariablesDefinitions.ActivityLogVariables.ActivityList, Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "ActivityList", true)]
	[VariableDef(VariablesDefinitions.PopOverControlsSDT, Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "PopOverControls", true)]
	[VariableDef(VariablesDefinitions.PopOverControlsSDTItem, Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "PopOverControlsItem", true)]
	[VariableDef(VariablesDefinitions.ActivityLogVariables.ActivityListItem, Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "ActivityListItem", true)]


	[VariableDef(VariablesDefinitions.ActivityLogVariables.ActivityLogProperty)]
	[VariableDef(VariablesDefinitions.ActivityLogVariables.ActivityLogProperties)]

	[VariableDef(VariablesDefinitions.GridStateVariables.GridState, Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "GridState", true)]
	[VariableDef(VariablesDefinitions.GridStateVariables.GridStateKey, Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "GridStateKey", true)]
	[VariableDef(VariablesDefinitions.ContextualHelp.ContextualHelpControlsList, Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "ControlsList", true)]
	[VariableDef(VariablesDefinitions.ContextualHelp.ContextualHelpControlsListItem, Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "ControlsListItem", true)]
	[VariableDef(VariablesDefinitions.SimpleGrid.GridColumn, Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "GridColumn", true)]
	[VariableDef(VariablesDefinitions.SimpleGrid.ColumnTitle, Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "ColumnTitle", true)]
	[VariableDef(VariablesDefinitions.PopOverControls.PopOverSelectedUrl, Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "PopOverSelectedUrl", true)]
	[VariableDef(VariablesDefinitions.LineSeparatorControls.LineSeparatorControlsList, Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
	[VariableDef(VariablesDefinitions.LineSeparatorControls.LineSeparatorControlsListItem, Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem", true)]
	[VariableDef(VariablesDefinitions.AttributeName, Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "AttributeName", true)]
	[VariableDef(VariablesDefinitions.ConfirmationSubId, Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
	[VariableDef(VariablesDefinitions.ConfirmMessage, Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "ConfirmMessage", true)]
	[VariableDef(VariablesDefinitions.ServerVariables.ServerNowVariable, Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "ServerNowVariable", true)]
	[VariableDef(VariablesDefinitions.ServerVariables.ServerDateVariable, Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "ServerDateVariable", true)]
	[VariableDef(VariablesDefinitions.WizardVariables.WizardItemInCollection, Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "WizardItemInCollection", true)]
	[VariableDef(VariablesDefinitions.WizardVariables.WizardItemIndex, Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "WizardItemIndex", true)]
	[VariableDef(VariablesDefinitions.WizardVariables.WizardData, Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "WizardData", true)]
	[VariableDef(VariablesDefinitions.WizardVariables.WizardMainSDT, Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "WizardMainSDT", true)]
	[VariableDef(VariablesDefinitions.WizardVariables.StepCompleted, Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "WizardStepCompleted", true)]

	[VariableDef(VariablesDefinitions.GridColumns, Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "GridColumns", true)]


	[VariableDef("K2BFilterValuesSDT", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "K2BFilterValuesSDT_{InternalName}", true)]
	[VariableDef("K2BFilterValuesSDTItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "K2BFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef(VariablesDefinitions.MultiRowCurrentIndex, Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
	[VariableDef(VariablesDefinitions.MultipleFilterItem, Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef(VariablesDefinitions.GridSavedOptions.SavedGridView, Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "SavedGridView", true)]
	[VariableDef(VariablesDefinitions.GridSavedOptions.GridStateFilterValue, Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "GridStateFilterValue", true)]

	[VariableDef(VariablesDefinitions.HttpContext.HttpRequest)]
	[VariableDef(VariablesDefinitions.OutFile)]
	[VariableDef(VariablesDefinitions.Session)]

	[VariableDef(VariablesDefinitions.Guid)]
	[VariableDef(VariablesDefinitions.GridConfiguration, Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "GridConfiguration", true)]
	[VariableDef(VariablesDefinitions.CurrentColumn, Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "CurrentColumn", true)]
	[VariableDef(VariablesDefinitions.ConfirmationRequired, Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "ConfirmationRequired", true)]
	[VariableDef(VariablesDefinitions.FoundColumn, Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "FoundColumn", true)]
	[VariableDef(VariablesDefinitions.SelectedByDefault, Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault", true)]
	[VariableDef(VariablesDefinitions.MultiRowVariables.Window, Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "Window", false)]
	[VariableDef(VariablesDefinitions.MultiRowVariables.TrnContext, Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "TrnContext", false)]
	[VariableDef(VariablesDefinitions.MultiRowVariables.Message, Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "Message", false)]
	[VariableDef(VariablesDefinitions.MultiRowVariables.TrnContextAtt, Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "TrnContextAtt", false)]



	[MethodDef(FormEvents.Refresh, MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "Refresh", false)]
	[MethodDef(FormEvents.Start, MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "Start", false)]

	public partial class WebFormNode : BaseDesignerRootNode, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IVariablesGenerator, INodeGetDefaultValue, IAbstractWebFormGenerator
										, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		// Tells the property grid whether a named property is shown, judging from the given bag or
		// from this node's state. Unknown names are not ignored: they throw a
		// WebPanelDesignerException built from the property name and the panel's associated
		// business component name. Any new property sent through here therefore needs its own
		// case.
		public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				// Convert.ToBoolean turns GetWizardLogType's result into a flag. For a numeric or
				// enum result, zero hides ActivityLogValue and any non-zero value shows it.
				case "ActivityLogValue": return Convert.ToBoolean(GetWizardLogType(propertyBag));
				// Both activity-log item lists share one case and appear only while this node's
				// ActivityLogValue is true.
				case "ActivityLogItems":
				case "ActivityLogDefaultItems": return this.ActivityLogValue;
				// The wizard main panel property is shown only once a value for it has been set.
				case "WizardMainPanel": return this.WizardMainPanel.IsNotNull();
				// LayoutObject and ResponsiveLayoutObject are exclusive, and both are decided by
				// the root node's WebFormGenerator, not this node's. With K2B only the responsive
				// one is shown; with any other generator only the plain one is shown. The root is
				// cast with as, so it must be a WebFormNode for these cases to work.
				case "LayoutObject": return (this.RootBaseDesignerWebFormNode as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.K2B;
				case "ResponsiveLayoutObject":
					return (this.RootBaseDesignerWebFormNode as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.K2B;
				default:
					// The exception message names both the property and the associated business
					// component, so the failing node can be found in the grid.
					throw new WebPanelDesignerException(WebPanelsBuilderGenErrors.ERR_IsVisibleProperty.Format(propertyName, (this.Web as WebPanel).GetAssociatedBusCompObjectNameWithoutFunctional()));
			}
		}

		// Returns false only for errors. Warnings go into output and let validation go on. The
		// layout and deprecated-multirow warnings are added first, so they are still reported when
		// a later wizard check stops validation.
		protected override bool InternalValidateData(OutputMessages output)
		{
			Jalnora.Architecture.Common.Objects.KBObjectReference layoutObjectRef = null;

			// Chooses the reference by this node's own WebFormGenerator: ResponsiveLayoutObject
			// for K2B and LayoutObject otherwise. This matches the property that IsVisibleProperty
			// shows for each generator.
			if (WebFormGenerator == WebFormGenerators_Enum.K2B)
			{
				layoutObjectRef = this.ResponsiveLayoutObject;
			}
			else
			{
				layoutObjectRef = this.LayoutObject;
			}

			// If there is no reference, or the model cannot resolve it because GetObject returns
			// null, both layout checks are skipped without any message.
			if (layoutObjectRef != null)
			{
				Jalnora.Architecture.Common.Objects.KBObject layoutObj = this.KBModel.GetObject(layoutObjectRef);
				if (layoutObj != null)
				{
					// The object must have its IsLayout property set to true. When it fails this
					// test, the step-type test in the else branch is skipped, so one object gets
					// at most one of the two layout warnings.
					if (!layoutObj.GetPropertyValue<bool>(global::SELDAZO.Packages.K2BCommonProperties.PropertiesConstants.IsLayout))
					{
						output.Add(new OutputError(WebPanelsBuilderGenMessages.USER_CONTROL_WITHOUT_TABLELAYOUT + layoutObj.Name, MessageLevel.Warning, new IPosition[] {
						new FormDesignerPosition(this), new UrlPosition("http://wiki.example/docs/servlet/hwikibypageid?20802", "Follow the link to see how to do this")
					}));
					}
					else if (layoutObj.GetPropertyValue<LayoutType_Enum>("LanviRa_LayoutType") != LayoutType_Enum.Step)
					{
						// A layout object whose LanviRa_LayoutType is anything other than Step
						// gets this warning. Both layout problems are warnings, so they never make
						// validation return false.
						output.Add(new OutputError(WebPanelsBuilderGenMessages.WIZARD_LAYOUT_OBJECT_NOT_LAYOUT_STEP + layoutObj.Name, MessageLevel.Warning, new IPosition[] {
						new FormDesignerPosition(this), new UrlPosition("http://wiki.example/docs/servlet/hwikibypageid?20802", "Follow the link to see how to do this")
					}));
					}
				}
			}

			// Deprecated multirow logic only produces a warning with a help position and never
			// blocks validation.
			if(UseDeprecatedMultirowLogic)
			{
				output.Add(new OutputError(DeprecatedMultiRow.ERROR_MESSAGE, MessageLevel.Warning, new IPosition[] {
					new FormDesignerPosition(this), new UrlPosition("http://wiki.example/docs/servlet/hwikibypageid?21032", "Follow the link to see how to do this")
				}));
			}

			// Having more than one wizard node is the first hard error. For example, a count of 2
			// adds WIZARD_MULTIPLE_REFERENCES_NOT_SUPPORTED and returns false before any of the
			// checks below run. A count of 0 or 1 goes on.
			if (GetWizardNodesQuantity() > 1)
			{
				output.Add(new OutputError(WebPanelsBuilderGenMessages.WIZARD_MULTIPLE_REFERENCES_NOT_SUPPORTED, MessageLevel.Error));
				return false;
			}

			// Without a wizard main panel the remaining wizard checks do not apply, so the panel
			// passes here after whatever warnings were added above.
			if (WizardMainPanel == null)
			{
				return true;
			}

			// The root is cast with as. A root that is missing or is not a WebFormNode is reported
			// as a panel with no associated wizard, and validation fails.
			if (!(this.RootBaseDesignerWebFormNode as WebFormNode).IsNotNull())
			{
				output.Add(new OutputError("This panel has no associated wizard", MessageLevel.Error));
				return false;
			}

			// ValidateWizardReferences reports into the same output. Its false result ends
			// validation at once, and this method adds no message of its own.
			if (!ValidateWizardReferences(output))
			{
				return false;
			}

			// A panel that has a wizard main panel but is not inside a wizard passes without the
			// Parm check.
			if (!IsInsideWizard())
			{
				return true;
			}

			// The result of the Parm check is returned directly as the result of the whole
			// validation.
			return ValidateParmRuleInsideSlot(output);
		}


		// Fails when the Parm rule of the root node's panel has any entry. It adds an error naming
		// that panel's qualified name, with a help position. It reads the root's rules, not this
		// node's, so the panel being validated is judged by the wizard that contains it.
		private bool ValidateParmRuleInsideSlot(OutputMessages output)
		{
			string parameters = string.Empty;

			// Both casts use as, so the root node must be a WebFormNode and its Web must be a
			// WebPanel for the rules to be read.
			WebPanel wizard = (this.RootWebFormNode as WebFormNode).Web as WebPanel;
			foreach (string parm in wizard.Rules.PARM)
			{
				// Joins the parameters with the separator ends. For parms A and B the result is A
				// + ends + B, and an empty string so far is replaced instead of prefixed. The
				// joined text is only tested for emptiness below. If there are no entries, or
				// every entry is empty, parameters stays empty and the check passes.
				parameters = parameters.IsNotNullAndNotEmptyString() ? parameters + ends + parm : parm;
			}

			// Any non-empty parameter text means the slot panel declares parameters, which this
			// check rejects with an error.
			if (parameters.IsNotNullAndNotEmptyString())
			{
				output.Add(new OutputError(BaseDesignerDocumentMessages.PARM_RULE_INSIDE_SLOT_NOT_SUPPORTED + wizard.QualifiedName.ToString(), MessageLevel.Error, new IPosition[]{
							new UrlPosition("http://wiki.example/docs/servlet/wiki?21515", "Follow the link to see details")
						}));
				// Returning false here makes InternalValidateData return false as well, because
				// that method returns this method's result directly.
				return false;
			}
			return true;

		}

	}
}
