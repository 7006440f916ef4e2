/*
 * Declares, through attributes, the controls, variables and methods that a web-form designer node
 * brings with it. It also nests a values resolver for the node's default activity-log items. The
 * class implements a long list of generator, command, preview and form interfaces, but this
 * declaration adds only metadata and the resolver. The resolver keeps no state: it hands every
 * call to LanviRa.Utils.ActivityLog. Only when listing values does it add an argument, the WEBFORM
 * owner. Some VariableDefs give only a name (ActivityLogProperties, ActivityLogProperty, Guid,
 * Session, OutFile), and several defs end with an extra false argument; each attribute's arguments
 * stand as written and are read by whatever consumes these attributes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

using SELDAZO.Packages.Editors.UI;

using Artech.Common.Helpers;
using Artech.Common.Helpers.Process;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Common.Framework.Wizard;
using Artech.Common.Helpers.IO;
using Artech.Architecture.UI.Framework.UIExplorer;
using Artech.Udm.Framework;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Entities;
using Artech.Common;
using Artech.Common.Diagnostics;
using Artech.Common.Services;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Services;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.CodeModel;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common.Properties;
using Artech.Genexus.Common.Objects.Toolbox;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.Types.SD;
using Artech.Core.UI;
using Jalnora.SELDAZO.ObjectDesigner.Tools;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Menus;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.Navigation;
using Jalnora.SELDAZO.Common.Helpers.Generator;
using Jalnora.SELDAZO.Common.Toolbox;
using Jalnora.SELDAZO.Common.Toolbox.Location;
using Jalnora.SELDAZO.Common.UI;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Layout;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.RuntimeMethods;
using Artech.Common.Controls.Toolbox;
using Jalnora.SELDAZO.Common.Properties;


using LanviRa.Utils;
using LanviRa.Resources;
using LanviRa.Utils.UI;
using LanviRa.Utils.Sdt;
using Jalnora.SELDAZO.Common.Local;
using Artech.Core.Preview;
using LanviRa.Utils.Preview;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The NodeDefinition registers the node under "WebForm", names its icon as WebPanel in
	// LanviRa.Resources.Icons, sets InternalNameVisible to false and points the caption at the
	// Title property. Each ControlDef, VariableDef and MethodDef below pairs a logical name with a
	// target name. Several MethodDef event strings reuse the control target names verbatim, for
	// example K2BT_ConfirmDialog.OnOKClicked, PopOver_UC.ClearComponent and
	// K2BT_ModalWindow.OnClose, so renaming a control target means editing those strings as well.
	// Only the three multiple-filter variables carry the {InternalName} token in their target
	// names.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.User, ControlVisibilityType_Enum.KBObject, "Table_LineSeparator_ContextHelp_Container")]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.User, ControlVisibilityType_Enum.KBObject, "ContextHelpUserControl")]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.User, ControlVisibilityType_Enum.KBObject, "LineSeparatorUserControl")]

	//GeneXus Components
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.User, ControlVisibilityType_Enum.KBObject, "K2BT_ConfirmDialog")]
	[ControlDef("ModalWebComponent", ControlType_Enum.User, ControlVisibilityType_Enum.KBObject, "K2BT_ModalWindowComponent")]
	[ControlDef("ModalWindow", ControlType_Enum.User, ControlVisibilityType_Enum.KBObject, "K2BT_ModalWindow")]

	//Generic Popover Components
	[ControlDef("PopOverUserControlName", ControlType_Enum.User, ControlVisibilityType_Enum.KBObject, "PopOver_UC")]
	[ControlDef("PopOverWebComponent", ControlType_Enum.User, ControlVisibilityType_Enum.KBObject, "PopOver_WC")]
	[ControlDef("PopOverSection", ControlType_Enum.User, ControlVisibilityType_Enum.KBObject, "PopOver_Section")]

	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Session, "ServerDateVariable")]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Session, "ServerNowVariable")]

	//vars used in Activity Log functionality
	[VariableDef("WizardData", VariableVisibilityType_Enum.Session, "WizardData")]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Session, "GridStateFilterValue")]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Session, "TrnContextAtt", false)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Session, "GridStateKey")]
	[VariableDef("GridState", VariableVisibilityType_Enum.No, "GridState")]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.Session, "SavedGridView")]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]

	//Wizard
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Session, "WizardItemIndex")]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Session, "WizardStepCompleted")]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Session, "WizardMainSDT")]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Session, "WizardItemInCollection")]

	[VariableDef("TrnContext", VariableVisibilityType_Enum.Session, "TrnContext", false)]

	//Confirmation Dialog
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Session, "ConfirmMessage")]
	
	//Contextual help
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.No, "ControlsList")]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Session, "ControlsListItem")]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.No, "ConfirmationSubId")]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.No, "ActivityList")]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.No, "ActivityListItem")]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Session, "ConfirmationRequired")]
	[VariableDef("InCollection", VariableVisibilityType_Enum.No, "InCollection")]

	//IModal
	[VariableDef("Window", VariableVisibilityType_Enum.Session, "Window", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.Session, "Message", false)]

	//Multirow
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.No, "MultiRowCurrentIndex")]

	// LineSeparator
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.No, "LineSeparatorControlsList")]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Session, "LineSeparatorControlsListItem")]

	//ActivityLog
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Session, "HttpRequest", false)]
	[VariableDef("Guid")]

	//Multiple Filters
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Session, "SELDAZOFilterValuesSDTItem_{InternalName}")]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Session, "MultipleFilterItem_{InternalName}")]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Session, "SELDAZOFilterValuesSDT_{InternalName}")]

	//SAME user config
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Session, "GridColumnSelectedByDefault")]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Session, "GridColumn")]

	//ModalWebComponent
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Session, "ModalWindowOrigin")]

	//Popover
	[MethodDef("Refresh", MethodType_Enum.StatementsBlock, MethodVisibilityType_Enum.GLOBAL_MEMBER, "Refresh", false)]
	[MethodDef("OpenPage", MethodType_Enum.SubRoutine, MethodVisibilityType_Enum.SUBROUTINE, "'U_OpenPage'", false)]
	[MethodDef("Start", MethodType_Enum.StatementsBlock, MethodVisibilityType_Enum.GLOBAL_MEMBER, "Start", false)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Session, "ModalEventReturnValues")]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Session, "ModalEventProgramName")]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.Session, "GridConfiguration")]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Session, "CurrentColumn")]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Session, "GridColumns")]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Session, "PopOverSelectedUrl")]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Session, "FoundColumn")]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Session, "AttributeName")]
	[VariableDef("Session")]
	[VariableDef("OutFile")]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Session, "ColumnTitle")]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Session, "PopOverControls")]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Session, "PopOverControlsItem")]

	//Method Definitions
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.StatementsBlock, MethodVisibilityType_Enum.GLOBAL_MEMBER, "GlobalEvents.K2BT_ModalCancelled")]
	[MethodDef("PopOverClearComponent", MethodType_Enum.StatementsBlock, MethodVisibilityType_Enum.GLOBAL_MEMBER, "PopOver_UC.ClearComponent")]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.StatementsBlock, MethodVisibilityType_Enum.GLOBAL_MEMBER, "PopOver_UC.ActivateComponent")]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.StatementsBlock, MethodVisibilityType_Enum.GLOBAL_MEMBER, "GlobalEvents.K2BT_ModalConfirmed")]
	[MethodDef("RefreshPage", MethodType_Enum.SubRoutine, MethodVisibilityType_Enum.SUBROUTINE, "'U_RefreshPage'", false)]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.StatementsBlock, MethodVisibilityType_Enum.FORM_METHOD, "K2BT_ConfirmDialog.OnCancelClicked")]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.StatementsBlock, MethodVisibilityType_Enum.FORM_METHOD, "K2BT_ConfirmDialog.OnOKClicked")]
	[MethodDef("ConfirmNo", MethodType_Enum.StatementsBlock, MethodVisibilityType_Enum.FORM_METHOD, "'ConfirmNo'")]
	[MethodDef("UserWizardConfirm", MethodType_Enum.SubRoutine, MethodVisibilityType_Enum.SUBROUTINE, "'U_WizardConfirm'")]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.StatementsBlock, MethodVisibilityType_Enum.FORM_METHOD, "GlobalEvents.SELDAZO_WizardConfirm")]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.StatementsBlock, MethodVisibilityType_Enum.GLOBAL_MEMBER, "K2BT_ModalWindow.OnClose")]
	[MethodDef("StartPage", MethodType_Enum.SubRoutine, MethodVisibilityType_Enum.SUBROUTINE, "'U_StartPage'", false)]
	[MethodDef("ConfirmYes", MethodType_Enum.StatementsBlock, MethodVisibilityType_Enum.FORM_METHOD, "'ConfirmYes'")]

	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator,
		Jalnora.SELDAZO.ObjectDesigner.Commands.IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview,
		IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{

		// Supplies the value list for the default activity-log items property of a web form. Every
		// member forwards to LanviRa.Utils.ActivityLog, so this class holds no state and no rules
		// of its own. Its results match those of any other resolver built on the same helper.
		public class ActivityLogDefaultItemsResolver : IValuesResolver
		{

			#region IResolver Members

			/// <summary>
			/// Whether several items may be chosen together is decided wholly by
			/// ActivityLog.GetNonExclusiveValuesSupported. The resolver adds no condition of its
			/// own, so changing this answer for web forms means changing that helper, and the
			/// change would reach every resolver that forwards to it.
			/// </summary>
			public bool GetNonExclusiveValuesSupported()
			{
				// The call takes no arguments, so the answer cannot depend on the property bag or
				// on the owner the way GetValues can.
				return LanviRa.Utils.ActivityLog.GetNonExclusiveValuesSupported();
			}

			/// <summary>
			/// Turns a stored value into the name shown to the user. The value arrives as a plain
			/// object and goes on unchanged, with no type or null test here. A value of an
			/// unexpected type therefore gets whatever ActivityLog.GetNameFromValue returns or
			/// throws for it.
			/// </summary>
			public string GetNameFromValue(object value)
			{
				// Keep this in step with GetValueFromName below: both directions use the same
				// helper, so a name produced here maps back to a value through that method.
				return LanviRa.Utils.ActivityLog.GetNameFromValue(value);
			}

			/// <summary>
			/// Inverse of GetNameFromValue: maps a display name back to the value that is stored in
			/// the property. The string goes to ActivityLog untouched, with no null or empty check
			/// in this method. A name the helper does not recognise yields whatever
			/// ActivityLog.GetValueFromName returns or throws.
			/// </summary>
			public object GetValueFromName(string name)
			{
				// The result is returned as object, so callers cast it to the type the property
				// expects. This method does not convert it.
				return LanviRa.Utils.ActivityLog.GetValueFromName(name);
			}

			#endregion

			#region IValuesResolver Members

			/// <summary>
			/// Lists the items the property editor can offer. The property bag is forwarded so the
			/// helper can shape the list from the other property values. Together with it goes
			/// PropertiesOwner.WEBFORM, the one value this resolver supplies itself; every other
			/// member forwards only its own argument.
			/// </summary>
			public IEnumerable<ValuesItem> GetValues(IPropertyBag properties)
			{
				// WEBFORM ties the listing to the web-form owner. A resolver for another kind of
				// owner, built on the same helper, would differ from this one only in that
				// argument. The returned sequence comes back from the helper as is, with no
				// filtering, sorting or copying here.
				return LanviRa.Utils.ActivityLog.GetValues(properties, LanviRa.Utils.PropertiesOwner.WEBFORM);
			}

			#endregion
		}

	}
}
