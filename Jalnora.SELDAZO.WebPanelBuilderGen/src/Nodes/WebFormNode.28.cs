/*
 * Declares the WebForm designer node and, through its class attributes, the named methods,
 * variables and controls that the node carries. The class body holds one nested type, a values
 * resolver for activity-log items. That resolver has no fields and no shared state: each of its
 * four members forwards straight to a static method on ActivityLog. Its GetValues always asks for
 * the list that belongs to PropertiesOwner.WebFormNode, whatever property bag it receives. Because
 * nothing is cached between calls, its members can be called in any order and any number of times.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Diagnostics;
using Artech.Architecture.Common.Framework;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Packaging;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Storage;
using Artech.Common.Collections;
using Artech.Common.Properties;
using Artech.Udm.Framework;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Nodes;
using Artech.Genexus.Common.Objects.Properties;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common.Services;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.HTMLParser;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Methods;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Rules;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Interop.Patterns;
using Jalnora.SELDAZO.ObjectDesigner.Interop.WebLayouts;
using Jalnora.SELDAZO.ObjectDesigner.Refactoring.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UI;
using Artech.K2BICare.ObjectDesigner.Interop;
using Jalnora.SELDAZO.GBM.Common.WebLayout;
using Jalnora.SELDAZO.GBM.Common.Parser;
using Jalnora.SELDAZO.Designer.Utils.WebLayout;
using Jalnora.SELDAZO.WebPanelBuilderGen.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.Rules;
using Jalnora.SELDAZO.WebPanelBuilderGen.Methods;
using Jalnora.SELDAZO.WebPanelBuilderGen.Variables;
using Jalnora.SELDAZO.WebPanelBuilderGen.Controls;
using Jalnora.SELDAZO.WebPanelBuilderGen.GridRows;
using Jalnora.SELDAZO.WebPanelBuilderGen.Layouts;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.OmittedEvents;
using Jalnora.SELDAZO.WebPanelBuilderGen.TrnSubEvents;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.StructureRules;
using Jalnora.SELDAZO.WebPanelBuilderGen.WebControlLibrary.Binding;
using Jalnora.SELDAZO.WebPanelBuilderGen.Controls.SentenceGenerator;
using Jalnora.SELDAZO.Common.RenameRefactoring;
using Jalnora.SELDAZO.GBM.Common.Nodes;
using Jalnora.SELDAZO.GBM.Common.LegacySubsContentBuilders;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each MethodDef pairs a key with a MethodType (Sub or User), a visibility, a target string
	// and a flag. Some targets are quoted names, such as "'U_StartPage'" or "'ConfirmYes'". Others
	// are dotted control or global event names, such as "K2BT_ModalWindow.OnClose" or
	// "GlobalEvents.K2BT_ModalConfirmed". ControlDef entries bind keys like ModalWindow or
	// PopOverSection to fixed control names. A VariableDef's target often differs from its key:
	// StepCompleted maps to "WizardStepCompleted", and ContextualHelpControlsList maps to
	// "ControlsList". Four filter variables carry an "{InternalName}" placeholder in their target.
	// Entries that give only a name, such as Guid, Session or OutFile, take whatever the shorter
	// attribute constructor supplies.
	[NodeDefinition("WebForm", false, "WebPanel", InternalNameVisible = false,CaptionProperties = "Title")]
	[MethodDef("PopOverActivateComponent", MethodType.Sub, MethodVisibilityType.Private, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("ConfirmDialogCancel", MethodType.Sub, MethodVisibilityType.Public, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[MethodDef("ConfirmNo", MethodType.Sub, MethodVisibilityType.Public, "'ConfirmNo'", true)]
	[MethodDef("RefreshPage", MethodType.User, MethodVisibilityType.UserExcluded, "'U_RefreshPage'", false)]
	[MethodDef("ConfirmDialogOK", MethodType.Sub, MethodVisibilityType.Public, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[MethodDef("GlobalWizardConfirm", MethodType.Sub, MethodVisibilityType.Public, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("UserWizardConfirm", MethodType.User, MethodVisibilityType.UserExcluded, "'U_WizardConfirm'", true)]
	[MethodDef("ConfirmYes", MethodType.Sub, MethodVisibilityType.Public, "'ConfirmYes'", true)] 
	[MethodDef("PopOverClearComponent", MethodType.Sub, MethodVisibilityType.Private, "PopOver_UC.ClearComponent", true)]
	[MethodDef("StartPage", MethodType.User, MethodVisibilityType.UserExcluded, "'U_StartPage'", false)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType.Element, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType.Element, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType.Element, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType.Element, "ModalWindowOrigin", true)]
	[MethodDef("Refresh", MethodType.Sub, MethodVisibilityType.Private, "Refresh", false)]
	[MethodDef("OpenPage", MethodType.User, MethodVisibilityType.UserExcluded, "'U_OpenPage'", false)]
	[MethodDef("Start", MethodType.Sub, MethodVisibilityType.Private, "Start", false)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType.Element, "ModalEventReturnValues", true)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType.Element, "ModalEventProgramName", true)]
	[ControlDef("PopOverWebComponent", ControlType.Web, ControlVisibilityType.Public,"PopOver_WC", true)]
	[ControlDef("PopOverUserControlName", ControlType.Web, ControlVisibilityType.Public,"PopOver_UC", true)]
	[ControlDef("ModalWindow", ControlType.Web, ControlVisibilityType.Public, "K2BT_ModalWindow", true)]
	[ControlDef("ModalWebComponent", ControlType.Web, ControlVisibilityType.Public, "K2BT_ModalWindowComponent", true)]
	[ControlDef("LineSeparatorUserControl", ControlType.Web, ControlVisibilityType.Public, "LineSeparatorUserControl", true)]
	[ControlDef("ConditionalConfirmDialog", ControlType.Web, ControlVisibilityType.Public, "K2BT_ConfirmDialog", true)]
	[ControlDef("ContextHelpUserControl", ControlType.Web, ControlVisibilityType.Public, "ContextHelpUserControl", true)]
	[ControlDef("PopOverSection", ControlType.Web, ControlVisibilityType.Public, "PopOver_Section", true)]
	[MethodDef("ModalWindowCloseEvent",MethodType.Sub, MethodVisibilityType.Private, "K2BT_ModalWindow.OnClose", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType.Sub, MethodVisibilityType.Private, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType.Sub, MethodVisibilityType.Private, "GlobalEvents.K2BT_ModalCancelled", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType.Web, ControlVisibilityType.Public, "Table_LineSeparator_ContextHelp_Container", true)]
	[VariableDef("ActivityList", VariableVisibilityType.Internal, "ActivityList", true)]
	[VariableDef("TrnContext", VariableVisibilityType.Element, "TrnContext", false)]
	[VariableDef("Message", VariableVisibilityType.Element, "Message", false)]
	[VariableDef("TrnContextAtt", VariableVisibilityType.Element, "TrnContextAtt", false)]
	[VariableDef("GridState", VariableVisibilityType.Internal, "GridState", true)]
	[VariableDef("GridStateKey", VariableVisibilityType.Element, "GridStateKey", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType.Element, "LineSeparatorControlsListItem", true)]
	[VariableDef("Guid")]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType.Internal, "MultiRowCurrentIndex", true)]
	[VariableDef("Window", VariableVisibilityType.Element, "Window", false)]
	[VariableDef("InCollection", VariableVisibilityType.Internal, "InCollection", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType.Element, "GridStateFilterValue", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType.Element, "WizardItemIndex", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType.Element, "WizardItemInCollection", true)]
	[VariableDef("SavedGridView", VariableVisibilityType.Element, "SavedGridView", true)]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ServerNowVariable", VariableVisibilityType.Element, "ServerNowVariable", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType.Element, "ServerDateVariable", true)]
	[VariableDef("WizardData", VariableVisibilityType.Element, "WizardData", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType.Element, "WizardMainSDT", true)]
	[VariableDef("StepCompleted", VariableVisibilityType.Element, "WizardStepCompleted", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType.Internal, "LineSeparatorControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType.Element, "ControlsListItem", true)]
	[VariableDef("GridColumn", VariableVisibilityType.Element, "GridColumn", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType.Element, "ColumnTitle", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType.Element, "GridColumnSelectedByDefault", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType.Element, "ConfirmationRequired", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType.Internal, "ActivityListItem", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType.Internal, "ConfirmationSubId", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType.Internal, "ControlsList", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType.Element, "ConfirmMessage", true)]
	[VariableDef("AttributeName", VariableVisibilityType.Element, "AttributeName", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType.Element, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType.Element, "PopOverControlsItem", true)]
	[VariableDef("HttpRequest")]
	[VariableDef("OutFile")]
	[VariableDef("Session")]
	[VariableDef("GridConfiguration", VariableVisibilityType.Element, "GridConfiguration", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType.Element, "CurrentColumn", true)]
	[VariableDef("GridColumns", VariableVisibilityType.Element, "GridColumns", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType.Element, "PopOverSelectedUrl", true)]
	[VariableDef("FoundColumn", VariableVisibilityType.Element, "FoundColumn", true)]
	public class WebFormNode : BaseDesignerRootNode, IMethodsGenerator, IWebFormGenerator, IRulesGenerator,
								IVariablesDefinitionGenerator, IVariablesGenerator, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty,
								ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		#region class ActivityLogDefaultItemsResolver
		// Supplies the choices for a property whose options are activity-log items: their names,
		// their values and the full list. It keeps no state of its own, so two instances always
		// answer identically. Any change to which items exist, or how they are named, has to be
		// made in ActivityLog, not here.
		public class ActivityLogDefaultItemsResolver : IValuesResolver
		{
			/// <summary>
			/// Reports whether several activity-log items may be selected together rather than just
			/// one. The answer is taken unchanged from ActivityLog, so changing that static method
			/// changes this resolver's behaviour as well.
			/// </summary>
			public bool GetNonExclusiveValuesSupported()
			{
				// Nothing is added or overridden here, so a caller sees exactly what ActivityLog
				// returns.
				return ActivityLog.GetNonExclusiveValuesSupported();
			}
	
			/// <summary>
			/// Turns a stored value back into the name shown for it. What happens for a null or
			/// unrecognised value is decided entirely by ActivityLog.GetNameFromValue, since this
			/// method adds no checks of its own.
			/// </summary>
			public string GetNameFromValue(object value)
			{
				// The value is passed through as an object without any cast, so type checking is
				// also left to ActivityLog.
				return ActivityLog.GetNameFromValue(value);
			}
	
			/// <summary>
			/// Goes in the opposite direction to GetNameFromValue, from a displayed name to the
			/// stored value. Both directions are resolved by ActivityLog, so they agree with each
			/// other only as far as its two methods agree. Empty or unknown names get whatever
			/// result ActivityLog gives them.
			/// </summary>
			public object GetValueFromName(string name)
			{
				// Returns an object, so callers must cast the result to the type the owning
				// property expects.
				return ActivityLog.GetValueFromName(name);
			}
	
			/// <summary>
			/// Lists the selectable activity-log items for this node. The properties argument is
			/// never read, so the list cannot vary with the values a particular node currently
			/// holds. For example, two nodes with completely different property bags receive the
			/// same sequence of items.
			/// </summary>
			public IEnumerable<ValuesItem> GetValues(IPropertyBag properties)
			{
				// PropertiesOwner.WebFormNode selects the set of items that belong to web-form
				// nodes. The argument is a fixed constant, so passing a different owner would mean
				// editing this line.
				return ActivityLog.GetValues(PropertiesOwner.WebFormNode);
			}
		}
		#endregion
	}
}
