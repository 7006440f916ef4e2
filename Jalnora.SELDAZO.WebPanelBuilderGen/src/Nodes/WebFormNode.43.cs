/*
 * Serves as the designer's root node for a web panel's form. The attributes on the class declare
 * the variables, controls and events the form brings with it, grouped by feature: pop-over, modal
 * window, wizard, activity log, grid state, confirmation dialog, activity list, contextual help,
 * line separator, grid columns and filter values. This part of the partial class adds two
 * activity-log properties and implements the property-default and property-visibility callbacks.
 * Both callbacks look up a property by its name in a switch and throw a WebPanelDesignerException
 * for any name they do not handle, so the property grid may only ask them about the names listed
 * here.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Udm.Framework;
using Jalnora.Common.Properties;
using LanviRa.Utils.ActivityLog;
using LanviRa.Resources;
using Jalnora.Common.Collections;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Help;
using Jalnora.Architecture.UI.Framework.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common;
using Jalnora.Architecture.Common.Helpers.Structure;
using Jalnora.Architecture.Common;
using Jalnora.Common.UI;
using Jalnora.Common.UI.Services;
using Jalnora.Common.UI.Services.Settings;
using Jalnora.SELDAZO.ObjectDesigner.Design.Properties.Collection;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.Discovery.UserControls;
using Jalnora.SELDAZO.ObjectDesigner.Design.Properties;
using LanviRa.Utils;
using LanviRa.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception.Nodes;
using Jalnora.Genexus.Common.Parts.UserControl;
using Jalnora.SELDAZO.ObjectDesigner.ArtNovaInterop;
using Jalnora.Genexus.Common.Core;
using Jalnora.Architecture.Common.Services;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.DesktopPopOver;
using Jalnora.SELDAZO.DesignerUtils.Controls;
using Jalnora.SELDAZO.Common.Helpers.WebComponents;
using LanviRa.Utils.Helpers;
using Jalnora.Common.Controls.Vars;
using Jalnora.Genexus.Common.Properties;
using Jalnora.Common.Framework.Selection;
using Jalnora.Architecture.Common.Objects.IdentifierWrappers;
using Jalnora.SELDAZO.Common.ExportImport;
using Jalnora.Common.Diagnostics;
using Jalnora.SELDAZO.Common.Packages;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.SELDAZO.Common.Editors;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Events;
using Jalnora.SELDAZO.Common.Helpers.Discovery;
using Jalnora.Genexus.Common.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa.Utils.ActivityLog;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The node definition names the node "WebForm", takes its icon from the WebPanel entry of the
	// Icons resources, hides the internal name, and builds its caption from the Title property.
	// The three filter-value variables further down are the only declarations whose names carry an
	// {InternalName} placeholder in braces.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties="Title" )]
	[VariableDef("Guid")]
	[VariableDef("Window", VariableVisibilityType_Enum.Private, "Window", false)]
	[VariableDef("OutFile")]
	//Message with context - performance analysis
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext", false)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.Private, "Message", false)]
	//---
	[VariableDef("InCollection", VariableVisibilityType_Enum.Protected, "InCollection")]	
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Private, "HttpRequest", false)]	
	//Non-standard variables.
	//PopOver
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Private, "PopOverControls")]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, "PopOverControlsItem")]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, "PopOverSelectedUrl")]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Define, ControlVisibilityType_Enum.Define, "PopOver_WC")]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Define, ControlVisibilityType_Enum.Define, "PopOver_UC")]
	[ControlDef("PopOverSection", ControlType_Enum.Define, ControlVisibilityType_Enum.Define, "PopOver_Section")]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Undefined, "PopOver_UC.ClearComponent")]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Undefined, "PopOver_UC.ActivateComponent")]
	//End PopOver
	[VariableDef("Session")]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable")]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable")]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Protected, "MultiRowCurrentIndex")] 
	//Modal
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Private, "ModalWindowOrigin")]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Private, "ModalEventProgramName")]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Private, "ModalEventReturnValues")]
	[ControlDef("ModalWindow", ControlType_Enum.Define, ControlVisibilityType_Enum.Define, "K2BT_ModalWindow")]
	[ControlDef("ModalWebComponent", ControlType_Enum.Define, ControlVisibilityType_Enum.Define, "K2BT_ModalWindowComponent")]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Undefined, "K2BT_ModalWindow.OnClose")]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Undefined, "GlobalEvents.K2BT_ModalCancelled")]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Undefined, "GlobalEvents.K2BT_ModalConfirmed")]
	//End Modal
	//Wizard
	[VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData")]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT")]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection")]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex")]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted")]
	[MethodDef("UserWizardConfirm", MethodType_Enum.CommandStatement, MethodVisibilityType_Enum.Command, "'U_WizardConfirm'")]
	//End Wizard
	//Activity Log
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	//End Activity Log
	//GridState
	[VariableDef("GridState", VariableVisibilityType_Enum.Protected, "GridState")]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue")]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey")]
	//End GridState
	//ConditionalConfirmMessage
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.Define, ControlVisibilityType_Enum.Define, "K2BT_ConfirmDialog")]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "K2BT_ConfirmDialog.OnOKClicked")]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "K2BT_ConfirmDialog.OnCancelClicked")]
	[MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'ConfirmYes'")]
	[MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'ConfirmNo'")]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "GlobalEvents.SELDAZO_WizardConfirm")]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage")]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Protected, "ConfirmationSubId")]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired")]
	//End ConditionalConfirmMessage
	//Activity List
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Protected, "ActivityListItem")]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Protected, "ActivityList")]
    [MethodDef("StartPage", MethodType_Enum.CommandStatement, MethodVisibilityType_Enum.Command, "'U_StartPage'", false)]
    [MethodDef("OpenPage", MethodType_Enum.CommandStatement, MethodVisibilityType_Enum.Command, "'U_OpenPage'", false)]
    [MethodDef("RefreshPage", MethodType_Enum.CommandStatement, MethodVisibilityType_Enum.Command, "'U_RefreshPage'", false)]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Undefined, "Refresh", false)]
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Undefined, "Start", false)]
	//End Activity List
	//Contextual Help
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Protected, "ControlsList")]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem")]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Define, ControlVisibilityType_Enum.Define, "ContextHelpUserControl")]
	//End Contextual Help
	//Line Separator
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Define, ControlVisibilityType_Enum.Define, "LineSeparatorUserControl")]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Define, ControlVisibilityType_Enum.Define, "Table_LineSeparator_ContextHelp_Container")]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Protected, "LineSeparatorControlsList")]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem")]
    //End Line Separator
	//GridColumns
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns")]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn")]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault")]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.Private, "GridConfiguration")]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn")]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn")]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName")]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle")]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.Private, "SavedGridView")]
	//End GridColumns
	//SELDAZOFilterValues
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDT_{InternalName}")]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDTItem_{InternalName}")]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}")]
	//End SELDAZOFilterValues
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator,
		IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty,
		ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm 
	{
		#region Property Definitions
		// The resolver named here points at the "ActivityLogValue" property. IsVisibleProperty
		// always reports that property as visible, and GetDefaultValue reads its value from the
		// knowledge-base object.
		[NodePropertyDefinition]
		[Category("SELDAZO Activity Log")]
		[Description("Activity log items")]
		[BaseDesignerNodeVisibleResolver("ActivityLogValue")]
		public ActivityLogItemsCollection ActivityLogItems
		{
			// The key string must stay equal to the "ActivityLogItems" case in IsVisibleProperty.
			// That case hides this collection whenever ActivityLogValue is off.
			get { return GetPropertyValue<ActivityLogItemsCollection>("ActivityLogItems"); }
			set { SetPropertyValue("ActivityLogItems", value); }
		}

		// Unlike ActivityLogItems, this property does not read the bag by a key string. It
		// delegates both get and set to the shared WebFormNodeActivityLogClassProperty instance,
		// handing it this node's Properties bag.
		[NodePropertyDefinition(Definition = typeof(WebFormNodeActivityLogClassProperty))]    
		public string ActivityLogClass
		{
			get { return WebFormNodeActivityLogClassProperty.Instance.GetValue(Properties); }
			set { WebFormNodeActivityLogClassProperty.Instance.SetValue(Properties, value); }
		}

		#endregion

		#region IWebFormGenerator Members		
		// Every case that is handled sets value and returns true. A name that is not listed throws
		// instead of returning false, so callers never see a false result from this method.
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "ActivityLogDefaultItems":
					// A new node starts with the activity-log default items set to the
					// KB-and-timestamp option.
					value = ActivityLogDefaultItems.KBAndTimeStamp;
					return true;

				case "TransactionName":
					// The transaction name defaults to the EntityName property read from the bag
					// passed in. That bag need not be this node's own Properties.
					value = properties.GetPropertyValue<string>("EntityName");
					return true;

				case "IncludeInMenu":
					WebPanel webPanel = Part.KBObject as WebPanel;
					// The default is true only when the rules part is missing, has no signature
					// list, or has zero signatures. For example, a panel whose rules hold one
					// signature gives false.
					value = webPanel.Rules == null || webPanel.Rules.Signatures == null || webPanel.Rules.Signatures.Count == 0;
					return true;

				case "LayoutObject":
					// This and the next two cases cast Part to FormDesignerPart, so that is a
					// precondition. Each reads its default from the part's
					// WebPanelDesignerSettings, so every node on that part shares the same values.
					value = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>().LayoutObject;
					return true;

				case "SetMasterPage":
					value = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>().SetMasterPage;
					return true;

				case "ResponsiveLayoutObject":
					value = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>().ResponsiveLayoutObject;
					return true;

				case "WebFormGenerator":
					// UseMasterPage is asked about the referenced web panel. When it answers true,
					// the default generator is MasterPage, otherwise UserControl.
					// IsVisibleProperty later uses this generator to choose between
					// ResponsiveLayoutObject and LayoutObject.
					bool useMasterPage = UseMasterPage(ReferencedWebPanel);
					value = useMasterPage ? WebFormGenerators_Enum.MasterPage : WebFormGenerators_Enum.UserControl;
					return true;

                case "ActivityLogValue":
                    // The default comes from the knowledge-base object itself. IsVisibleProperty,
                    // by contrast, reads the same definition from the property bag, so a value set
                    // on the node overrides this default there.
                    value = ActivityLogValue.Instance.GetValue(Part.KBObject);
					return true;
			}

			// The message is built from PropertyGridResources.PropertyGetValueNotFound, filled
			// with the property name and this node's Name.
			throw new WebPanelDesignerException(string.Format(PropertyGridResources.PropertyGetValueNotFound, propertyName, Name));
		}

		// Answers whether the property grid shows a given property. Every handled name returns a
		// bool computed from the bag, the parent node or this node, and any other name throws.
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "ActivityLogItems":
				case "ActivityLogDefaultItems":
					// Both the items collection and the default-items choice are shown only while
					// the activity-log flag in the given bag is true.
					return ActivityLogValue.Instance.GetValue(propertyBag);

				case "ActivityLogValue":
					return true;

				case "ResponsiveLayoutObject":					
					// This case reads the generator from Parent, cast to WebFormNode, not from
					// this node, so Parent must be a WebFormNode when it is evaluated. Responsive
					// layout is shown only for the MasterPage generator.
					return (Parent as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.MasterPage;

				case "LayoutObject":
					// This is the complement of the case above. For any generator value, exactly
					// one of LayoutObject and ResponsiveLayoutObject is visible; for example,
					// UserControl shows LayoutObject only.
					return (Parent as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.MasterPage;

				case "WizardMainPanel":
					// The wizard main panel property is shown only once it holds a reference.
					// While it is null it stays hidden.
					return WizardMainPanel != null;
			}
			// The message is built from HelpResources.PropertyIsVisibleNotFound, filled with the
			// property name and this node's Name.
			throw new WebPanelDesignerException(string.Format(HelpResources.PropertyIsVisibleNotFound, propertyName, Name));
		}
		#endregion
	}

}
