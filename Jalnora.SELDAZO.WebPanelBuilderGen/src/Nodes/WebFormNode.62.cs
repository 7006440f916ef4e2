/*
 * Implements the designer root node for a web panel form. It is a partial class whose attributes
 * declare named variables, methods and events, and controls, and whose members here answer queries
 * from the property system. GetDefaultValue supplies fallback values for a fixed set of property
 * names, mostly from the designer part's WebPanelDesignerSettings. IsVisibleProperty decides which
 * properties are shown, mostly from the activity-log flag and the parent node's generator choice.
 * Both methods recognise only their listed names and throw WebPanelDesignerException for any
 * other, so a new property handled by either needs its own branch in both.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common;
using Artech.Common.Helpers.API;
using Artech.Common.Helpers.IO;
using Artech.Common.Helpers.RSS;
using Artech.Common.Helpers.Structured;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CodeParts;
using Artech.Genexus.Common.MethodSignature;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Interop.CodeParts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop.BackInterface;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.SDT;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Udm.Store;
using LanviRa.Utils;
using LanviRa.Utils;
using Artech.Common.Controls.WinForms;
using Jalnora.SELDAZO.WebPanelBuilderGen.Methods;
using System.Windows.Forms;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Artech.Core.UI.Helpers.WinForms;
using Artech.GXplorer.Common.Programs;
using Jalnora.SELDAZO.Common.Helpers.PopOver;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The attribute list declares each variable, method or event, and control with a visibility
	// kind and a target name. Variables, methods and events also carry a trailing flag.
	// ActivityLogProperty, Session, ActivityLogProperties, OutFile and Guid give only a key.
	// K2BFilterValuesSDT, K2BFilterValuesSDTItem and MultipleFilterItem are the only entries whose
	// target names embed an {InternalName} token. Method entries add a method kind, either
	// Subroutine or Event. Subroutine targets are quoted, as in 'U_StartPage', while event targets
	// name a control or global event, as in K2BT_ModalWindow.OnClose.
	[VariableDef("ActivityLogProperty")]
	[VariableDef("Session")]
	[VariableDef("GridState", VariableVisibilityType_Enum.User, "GridState", true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.K2BCoreGenerated, "GridStateKey", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.K2BCoreGenerated, "GridStateFilterValue", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.K2BCoreGenerated, "HttpRequest", false)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.K2BCoreGenerated, "WizardData", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.K2BCoreGenerated, "WizardMainSDT", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.User, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.K2BCoreGenerated, "ControlsListItem", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.User, "MultiRowCurrentIndex", true)]
	[VariableDef("Window", VariableVisibilityType_Enum.K2BCoreGenerated, "Window", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.K2BCoreGenerated, "Message", false)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.K2BCoreGenerated, "TrnContext", false)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.K2BCoreGenerated, "TrnContextAtt", false)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.User, "ActivityList", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.User, "ActivityListItem", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.K2BCoreGenerated, "ModalWindowOrigin", true)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.K2BCoreGenerated, "ModalEventReturnValues", true)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.K2BCoreGenerated, "ModalEventProgramName", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.User, "InCollection", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.K2BCoreGenerated, "WizardItemInCollection", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.K2BCoreGenerated, "WizardItemIndex", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.User, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.K2BCoreGenerated, "LineSeparatorControlsListItem", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.K2BCoreGenerated, "WizardStepCompleted", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.K2BCoreGenerated, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.K2BCoreGenerated, "PopOverControlsItem", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.K2BCoreGenerated, "PopOverSelectedUrl", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.K2BCoreGenerated, "FoundColumn", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.K2BCoreGenerated, "GridColumns", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.K2BCoreGenerated, "GridConfiguration", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.K2BCoreGenerated, "CurrentColumn", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.K2BCoreGenerated, "AttributeName", true)]
	[VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.K2BCoreGenerated, "K2BFilterValuesSDT_{InternalName}", true)]
	[VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.K2BCoreGenerated, "K2BFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.K2BCoreGenerated, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.K2BCoreGenerated, "ColumnTitle", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.K2BCoreGenerated, "GridColumnSelectedByDefault", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.K2BCoreGenerated, "GridColumn", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.K2BCoreGenerated, "ServerNowVariable", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.K2BCoreGenerated, "ServerDateVariable", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.K2BCoreGenerated, "ConfirmationRequired", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.User, "ConfirmationSubId", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.K2BCoreGenerated, "ConfirmMessage", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.K2BCoreGenerated, "SavedGridView", true)]
	[VariableDef("OutFile")]
	[VariableDef("Guid")]
	[MethodDef("StartPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.User, "'U_StartPage'", false)]
	[MethodDef("OpenPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.User, "'U_OpenPage'", false)]
	[MethodDef("RefreshPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.User, "'U_RefreshPage'", false)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.K2BCoreGenerated, "K2BT_ModalWindow.OnClose", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Local, "GlobalEvents.K2B_WizardConfirm", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.User, "'U_WizardConfirm'", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.K2BCoreGenerated, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.K2BCoreGenerated, "GlobalEvents.K2BT_ModalCancelled", true)]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.K2BCoreGenerated, "Refresh", false)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.K2BCoreGenerated, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.K2BCoreGenerated, "PopOver_UC.ClearComponent", true)]
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.K2BCoreGenerated, "Start", false)]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Local, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.Local, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Local, "'ConfirmYes'", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Local, "'ConfirmNo'", true)]
	[ControlDef("ModalWindow", ControlType_Enum.K2BCoreGenerated, ControlVisibilityType_Enum.Local, "K2BT_ModalWindow", true)]
	[ControlDef("ModalWebComponent", ControlType_Enum.K2BCoreGenerated, ControlVisibilityType_Enum.Local, "K2BT_ModalWindowComponent", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.K2BCoreGenerated, ControlVisibilityType_Enum.Local, "PopOver_UC", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.K2BCoreGenerated, ControlVisibilityType_Enum.Local, "PopOver_WC", true)]
	[ControlDef("PopOverSection", ControlType_Enum.K2BCoreGenerated, ControlVisibilityType_Enum.Local, "PopOver_Section", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.K2BCoreGenerated, ControlVisibilityType_Enum.Local, "ContextHelpUserControl", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.K2BCoreGenerated, ControlVisibilityType_Enum.Local, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.K2BCoreGenerated, ControlVisibilityType_Enum.Local, "LineSeparatorUserControl", true)]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.K2BCoreGenerated, ControlVisibilityType_Enum.Local, "K2BT_ConfirmDialog", true)]
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesDefinitionGenerator, IMethodsGenerator, IVariablesGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, 
		INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		// The value is stored under the literal key "ActivityLogItems" in the node's property bag.
		// The resolver attribute ties its display to ActivityLogValue. IsVisibleProperty
		// separately hides ActivityLogItemsProperty unless ActivityLogValue.HasItem is set.
		[NodePropertyDefinition]
		[Category("K2B Activity Log")]
		[BaseDesignerNodeVisibleResolver("ActivityLogValue")]
		[Description("Activity log items")]
		public ActivityLogItemsCollection ActivityLogItems
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return base.GetPropertyValue<ActivityLogItemsCollection>("ActivityLogItems"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("ActivityLogItems", value); }
		}

		// Unlike ActivityLogItems, this property does not use a literal key. Reads and writes go
		// through the ActivityLogClassProperty helper against the same Properties bag. The
		// Definition type names the class that describes the property.
		[NodePropertyDefinition(Definition = typeof(WebFormNodeActivityLogClassProperty))]
		public string ActivityLogClass
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return ActivityLogClassProperty.GetValue(Properties); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { ActivityLogClassProperty.SetValue(Properties, value); }
		}

		#region Implementation of INodeGetDefaultValue
		// Every recognised name sets value and returns true. Any other name reaches the throw at
		// the end, so the method never returns false, and callers learn of an unsupported name
		// only through the exception. string.Equals compares ordinally and case-sensitively, so
		// "layoutobject" does not match "LayoutObject".
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// TransactionName is checked first and is the only branch that reads the bag argument
			// rather than the designer part. It mirrors EntityName, so an EntityName of "Customer"
			// yields a TransactionName of "Customer".
			if(string.Equals(propertyName, "TransactionName"))
			{
				value = properties.GetPropertyValue<string>("EntityName"); 
				return true;
			}
			else
			{
				// The cast yields null when Object is not a WebPanel. Only the WebFormGenerator
				// branch uses webPanel, and that branch treats null as a case of its own.
				WebPanel webPanel = Object as WebPanel;

				if (string.Equals(propertyName, ActivityLogProperty.Name))
				{
					// The default for the activity log flag comes from FormDesignerPart through
					// ActivityLogValue, not from the properties argument.
					value = ActivityLogValue.GetValue(this.FormDesignerPart);
					return true;
				}

				if (string.Equals(propertyName, ActivityLogItemsProperty.Name))
				{
					// Settings are fetched again in each branch that needs them, so a default
					// always reflects the current designer settings rather than a cached copy.
					value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().DefaultActivityLogItem;
					return true;
				}

				if (string.Equals(propertyName, "IncludeInMenu"))
				{
					// IncludeInMenu is the inverse of responsive design: responsive settings give
					// FormInMenuValue_Enum.False, and all others give True.
					bool responsiveDesign = IsResponsiveDesign(this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>());
					value = responsiveDesign ? FormInMenuValue_Enum.False : FormInMenuValue_Enum.True;
					return true;
				}

				if (string.Equals(propertyName, "LayoutObject"))
				{
					// LayoutObject defaults to the negation of the same responsive check used for
					// ResponsiveLayoutObject. The two defaults therefore always disagree: with
					// responsive settings, LayoutObject is false and ResponsiveLayoutObject is
					// true.
					value = !IsResponsiveDesign(this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>());
					return true;
				}

				if (string.Equals(propertyName, "ResponsiveLayoutObject"))
				{
					// This default is the complement of LayoutObject above. Changing one branch
					// without the other would let both layout defaults be true or both false.
					value = IsResponsiveDesign(this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>());
					return true;
				}

				if (string.Equals(propertyName, "WebFormGenerator"))
				{
					// New is chosen when there is no WebPanel, no Rules, no Signatures collection,
					// or zero signatures, and each null check guards the next member access. A
					// panel whose rules hold one or more signatures defaults to Legacy.
					// IsVisibleProperty reads the parent node's generator to pick which layout
					// property to show.
					value = ((webPanel == null || webPanel.Rules == null || webPanel.Rules.Signatures == null || webPanel.Rules.Signatures.Count == 0) ? WebFormGenerators_Enum.New : WebFormGenerators_Enum.Legacy);
					return true;
				}

				if (string.Equals(propertyName,"SetMasterPage"))
				{
					// SetMasterPage defaults to the MasterPage configured in the designer
					// settings.
					value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().MasterPage;
					return true;
				}

				if (string.Equals(propertyName, ActivityLogDefaultItemsProperty.Name))
				{
					// The default-items property is fixed to ActivityLogDefaultItems.Flow and does
					// not consult the settings.
					value = ActivityLogDefaultItems.Flow;
					return true;
				}
			}
			// Reached by every name not matched above, including names that differ only in case,
			// and also by names such as WizardMainPanel that IsVisibleProperty handles but this
			// method does not.
			throw new WebPanelDesignerException(Strings.NodeGetDefaultValue(propertyName, this.FullyQualifiedName)); 
		}
		#endregion 

		#region INodeIsVisibleProperty Members

		// Like GetDefaultValue, this method answers only its listed names and throws for any
		// other. The two layout-object checks read the parent node's WebFormGenerator rather than
		// this node's, so visibility follows the enclosing form.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (string.Equals(propertyName, "LayoutObject"))
			{
				// LayoutObject is visible unless the parent's generator is New, so legacy forms
				// show it.
				return ((this.GetParent() as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.New);
			}
			else if (string.Equals(propertyName, "ResponsiveLayoutObject"))
			{
				// This check is the exact complement of the LayoutObject check, so exactly one of
				// the two layout properties is visible for a given parent.
				return ((this.GetParent() as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.New);
			}
			else if (string.Equals(propertyName, "WizardMainPanel"))
			{
				// WizardMainPanel is shown only once it holds a value, so an unset panel stays
				// hidden.
				return (WizardMainPanel != null);
			}
			else if (string.Equals(propertyName, ActivityLogValue.Name))
			{
				// Only the activity log flag's own visibility depends on the bag argument: it is
				// shown when the flag read from propertyBag is true.
				return (ActivityLogValue.GetValue(propertyBag));
			}
			else if (string.Equals(propertyName, ActivityLogItemsProperty.Name))
			{
				// The items list ignores propertyBag and is shown only when
				// ActivityLogValue.HasItem is set.
				return (ActivityLogValue.HasItem);
			}
			else if (string.Equals(propertyName, ActivityLogDefaultItemsProperty.Name))
			{
				// The default-items property uses the same HasItem test as the items list, so the
				// two always appear and disappear together.
				return (ActivityLogValue.HasItem);
			}

			// Any unlisted property name, including one handled only by GetDefaultValue such as
			// TransactionName, ends here with WebPanelDesignerException.
			throw new WebPanelDesignerException(Strings.NodeIsVisibleProperty(propertyName, this.FullyQualifiedName));
		}
		#endregion
	}
}
