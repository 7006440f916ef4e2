/*
 * Supplies default values for the web form node's properties, looked up by property name, as part
 * of the WebFormNode partial class. Each default comes from one of four places: a fixed enum
 * value, the web panel held by FormDesignerPart, the WebPanelDesignerSettings returned by
 * FormDesignerPart, or another value in the caller's property bag. The class attributes attach
 * variable, method and control declarations to the node, each with an identifier and a name
 * string. A property name with no case here is treated as an error and raises
 * WebPanelDesignerException rather than returning false.
 */
using System.Windows.Forms;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Nodes;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.Common;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Framework;
using Jalnora.Common.Helpers;
using Jalnora.Common.Properties;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Exceptions;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Entities;
using Jalnora.Architecture.UI.Framework.Attributes;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Architecture.UI.Framework.Selection;
using Jalnora.Core.UI.Framework;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.FormDesigner.Commands.Parts;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Validations;
using Jalnora.Udm.Framework;
using Jalnora.SELDAZO.Common.BL;
using LanviRa;
using LanviRa.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.FileSystemUtils;
using Jalnora.Architecture.UI.Framework.Helpers;
using Jalnora.Core.UI.Framework.Controls;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;

using Diagnostics = Jalnora.Common.Diagnostics.Diagnostics;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands.FormDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Controls;
using Jalnora.SELDAZO.Common.BL.Form;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutUtils.CSS;
using Jalnora.SELDAZO.WebPanelBuilderGen.TemplateOptions;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.GridDesigner;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.Node;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.RowRestoreData;
using Jalnora.Genexus.Common.Types;
using Jalnora.SELDAZO.Common.BL.SDTCustomApplicationNode;
using Jalnora.SELDAZO.Common.BL.Visual;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Provider;
using Jalnora.SELDAZO.WebPanelBuilderGen.Combos;
using Jalnora.SELDAZO.WebPanelBuilderGen.Services;
using Jalnora.SELDAZO.WebPanelBuilderGen.PopOver;
using Jalnora.SELDAZO.WebPanelBuilderGen.Rules;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.Common.Controls;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Declarations attached to the node class: each VariableDef, MethodDef and ControlDef pairs an
	// identifier with a name string. Some variable names, such as those for SELDAZOFilterValuesSDT
	// and MultipleFilterItem, embed an {InternalName} token, while others are fixed strings. Some
	// names are quoted, like 'U_RefreshPage', and some are dotted, like
	// GlobalEvents.K2BT_ModalConfirmed or PopOver_UC.ActivateComponent. Editing a name string here
	// changes that declaration only; nothing in this method reads these attributes.
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.Private, "GridConfiguration", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn", true)]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Private, "PopOverControls", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.Private, "SavedGridView", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, "PopOverControlsItem", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, "PopOverSelectedUrl", true)]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "Refresh", false)]
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "Start", false)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Private, "ModalEventProgramName", true)]
	[MethodDef("RefreshPage", MethodType_Enum.Computed, MethodVisibilityType_Enum.Private, "'U_RefreshPage'", false)]
	[MethodDef("StartPage", MethodType_Enum.Computed, MethodVisibilityType_Enum.Private, "'U_StartPage'", false)]
	[MethodDef("OpenPage", MethodType_Enum.Computed, MethodVisibilityType_Enum.Private, "'U_OpenPage'", false)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Private, "ModalEventReturnValues", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Private, "ModalWindowOrigin", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.None, "'ConfirmNo'", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.None, "ActivityListItem", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage", true)]
	[VariableDef("Window", VariableVisibilityType_Enum.Private, "Window", false)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.None, "ConfirmationSubId", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.None, "ActivityList", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.None, "ControlsList", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Private, "HttpRequest", false)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.None, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.None, "InCollection", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.None, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt", false)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.Private, "Message", false)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.None, "GridState", true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.None, "'ConfirmYes'", true)]
	[ControlDef("ModalWebComponent", ControlType_Enum.None, ControlVisibilityType_Enum.None, "K2BT_ModalWindowComponent", true)]
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "K2BT_ModalWindow.OnClose", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "GlobalEvents.K2BT_ModalCancelled", true)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.None, ControlVisibilityType_Enum.None, "TableConditionalConfirm", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.None, ControlVisibilityType_Enum.None, "ContextHelpUserControl", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.None, ControlVisibilityType_Enum.None, "LineSeparatorUserControl", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Computed, MethodVisibilityType_Enum.Private, "'U_WizardConfirm'", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.None, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "PopOver_UC.ClearComponent", true)]
	[ControlDef("PopOverSection", ControlType_Enum.None, ControlVisibilityType_Enum.None, "PopOver_Section", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.None, ControlVisibilityType_Enum.None, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.None, ControlVisibilityType_Enum.None, "PopOver_UC", true)]
	[ControlDef("ModalWindow", ControlType_Enum.None, ControlVisibilityType_Enum.None, "K2BT_ModalWindow", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.None, ControlVisibilityType_Enum.None, "PopOver_WC", true)]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.None, ControlVisibilityType_Enum.None, "I_ButtonConfirmNo", true)]
	[ControlDef("ButtonConfirmYes", ControlType_Enum.None, ControlVisibilityType_Enum.None, "I_ButtonConfirmYes", true)]
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.None, ControlVisibilityType_Enum.None, "Section_CondConf_Dialog", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.None, ControlVisibilityType_Enum.None, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.None, ControlVisibilityType_Enum.None, "Section_CondConf_Dialog_Inner", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator
								, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor
								, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		// Every handled name sets value and returns true, so this method never returns false.
		// Callers can treat a normal return as "a default exists" and must expect an exception for
		// names outside the switch. Every case except ActivityLogDefaultItems and TransactionName
		// reads through FormDesignerPart, so those cases need it set before the call.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// Matching is by exact string, so property names are case-sensitive here. A misspelled
			// or differently cased name falls through to the exception below instead of getting a
			// default.
			switch (propertyName)
			{
				// Constant default: the activity log starts with no default items, whatever the
				// panel or settings contain.
				case "ActivityLogDefaultItems":
					value = ActivityLogDefaultItems.None;
					return true;
				// Defaults to true only when the panel declares no parameters. This holds when
				// Rules is null, when Signatures is null, or when Signatures.Count is 0. For
				// example, a panel whose rules define one parm signature gives Count 1, so the
				// default is false. The || chain stops at the first true test, so Signatures is
				// not read when Rules is null.
				case "IncludeInMenu":
					{
						// The designer part's KB object is viewed as a WebPanel so that its Rules
						// collection can be read for the signature test below.
						WebPanel webPanel = FormDesignerPart.KBObject as WebPanel;
						value = webPanel.Rules == null || webPanel.Rules.Signatures == null || webPanel.Rules.Signatures.Count == 0;
						return true;
					}
				// Taken from the design section of the WebPanelDesignerSettings obtained through
				// FormDesignerPart. Because of that, the default follows the current settings at
				// the time this method is called.
				case "SetMasterPage":
					value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().SettingsDesign.SetMasterPage;
					return true;
				// Read from the same design section of the settings as SetMasterPage, so both
				// defaults follow the same settings object.
				case "ResponsiveLayoutObject":
					value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().SettingsDesign.ResponsiveLayoutObject;
					return true;
				// Obtained by asking ActivityLogStructure.ActivityLogValue for the value stored
				// for the designer part's KB object. The default therefore reflects that object
				// rather than a fixed constant.
				case "ActivityLogValue":
					value = ActivityLogStructure.ActivityLogValue.GetValue(((FormDesignerPart)FormDesignerPart).KBObject);
					return true;
				// The generator kind follows the KB object's design model. A true
				// ISREDESIGN_PROPERTY selects Smart and false selects Classic. For example, a
				// panel whose design model has the redesign flag set defaults to the Smart
				// generator.
				case "WebFormGenerator":
					{
						bool isRedesign = FormDesignerPart.KBObject.DesignModel.GetPropertyValue<bool>(ThemeProperties.ISREDESIGN_PROPERTY);
						value = isRedesign ? WebFormGenerators_Enum.Smart : WebFormGenerators_Enum.Classic;
						return true;
					}
				// Unlike SetMasterPage and ResponsiveLayoutObject, this value is read from the top
				// level of WebPanelDesignerSettings and not from its SettingsDesign section.
				case "LayoutObject":
					value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().LayoutObject;
					return true;
				// Copies the EntityName value from the same property bag passed in by the caller.
				// The default transaction name therefore tracks whatever EntityName holds in that
				// bag when the default is requested.
				case "TransactionName":
					value = properties.GetPropertyValue<string>("EntityName");
					return true;
			}
			// Reached only for names with no case above. The message carries the requested
			// property name and the KB object's name, or the text "(null)" when FormDesignerPart
			// is null, so the error can still be built when no designer part is attached.
			throw new WebPanelDesignerException(string.Format(Messages.InvalidPropertyName, propertyName, FormDesignerPart == null ? "(null)" : FormDesignerPart.KBObject.Name));
		}
	}
}
