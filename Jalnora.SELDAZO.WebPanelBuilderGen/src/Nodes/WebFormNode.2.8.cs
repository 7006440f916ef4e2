/*
 * Registers the WebForm designer root node for the builder by stacking class attributes that
 * declare its generated methods, variables and controls, and it also defines the activity-log
 * properties shown in the designer. None of these properties has a backing field. Three of them
 * read and write through the base class's GetPropertyValue and SetProperty under a string key
 * equal to the property name. ActivityLogClass goes instead through the shared Instance of
 * WebFormNodeActivityLogClassProperty, applied to the node's Properties.
 */
using System;
using System.ComponentModel;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UI.Framework;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.Helpers.Grid;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.Helpers.Generator;
using LanviRa.Utils;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	#region WebFormNode offline

	// The node definition heads a long attribute stack. MethodDef entries pair a method name with
	// its kind, visibility and a target string, and VariableDef and ControlDef entries do the same
	// for variables and controls. The region directives between them only group lines and do not
	// break the stack. Several Parse methods target events of controls declared further down, such
	// as K2BT_ModalWindow.OnClose and K2BT_ConfirmDialog.OnOKClicked. If a ControlDef target
	// string is renamed, the matching MethodDef strings must change with it, because nothing links
	// them but the literal text.
	[NodeDefinition("WebForm",false,"LanviRa.Resources.Icons, WebPanel",typeof(LanviRa.Resources.Icons),CaptionProperties="Title",InternalNameVisible=false)]



	[MethodDef("OpenPage",MethodType_Enum.GlobalAction,MethodVisibilityType_Enum.NonPublic,"'U_OpenPage'",false)]
	[MethodDef("StartPage",MethodType_Enum.GlobalAction,MethodVisibilityType_Enum.NonPublic,"'U_StartPage'",false)]
	[MethodDef("RefreshPage",MethodType_Enum.GlobalAction,MethodVisibilityType_Enum.NonPublic,"'U_RefreshPage'",false)]
	[MethodDef("UserWizardConfirm",MethodType_Enum.GlobalAction,MethodVisibilityType_Enum.NonPublic,"'U_WizardConfirm'",true)]
	[MethodDef("GlobalWizardConfirm",MethodType_Enum.Parse,MethodVisibilityType_Enum.Public,"GlobalEvents.SELDAZO_WizardConfirm",true)]
	[MethodDef("ConfirmYes",MethodType_Enum.Parse,MethodVisibilityType_Enum.Public,"'ConfirmYes'",true)]
	[MethodDef("ConfirmNo",MethodType_Enum.Parse,MethodVisibilityType_Enum.Public,"'ConfirmNo'",true)]	
	[MethodDef("ModalWindowCloseEvent",MethodType_Enum.Parse,MethodVisibilityType_Enum.Inherit,"K2BT_ModalWindow.OnClose",true)]
	[MethodDef("ModalCancelledGlobalEvent",MethodType_Enum.Parse,MethodVisibilityType_Enum.Inherit,"GlobalEvents.K2BT_ModalCancelled",true)]
	[MethodDef("TransactionConfirmedGlobalEvent",MethodType_Enum.Parse,MethodVisibilityType_Enum.Inherit,"GlobalEvents.K2BT_ModalConfirmed",true)]
	[MethodDef("ConfirmDialogOK",MethodType_Enum.Parse,MethodVisibilityType_Enum.Public,"K2BT_ConfirmDialog.OnOKClicked",true)]
	[MethodDef("ConfirmDialogCancel",MethodType_Enum.Parse,MethodVisibilityType_Enum.Public,"K2BT_ConfirmDialog.OnCancelClicked",true)]
	[MethodDef("PopOverActivateComponent",MethodType_Enum.Parse,MethodVisibilityType_Enum.Inherit,"PopOver_UC.ActivateComponent",true)]
	[MethodDef("PopOverClearComponent",MethodType_Enum.Parse,MethodVisibilityType_Enum.Inherit,"PopOver_UC.ClearComponent",true)]
	[MethodDef("Refresh",MethodType_Enum.Parse,MethodVisibilityType_Enum.Inherit,"Refresh",false)]
	[MethodDef("Start",MethodType_Enum.Parse,MethodVisibilityType_Enum.Inherit,"Start",false)]



	#region Variables
	[VariableDef("ServerDateVariable",VariableVisibilityType_Enum.NonPublic,"ServerDateVariable",true)]
	[VariableDef("ServerNowVariable",VariableVisibilityType_Enum.NonPublic,"ServerNowVariable",true)]
	[VariableDef("WizardData",VariableVisibilityType_Enum.NonPublic,"WizardData",true)]
	[VariableDef("GridStateFilterValue",VariableVisibilityType_Enum.NonPublic,"GridStateFilterValue",true)]
	[VariableDef("TrnContextAtt",VariableVisibilityType_Enum.NonPublic,"TrnContextAtt",false)]
	[VariableDef("GridStateKey",VariableVisibilityType_Enum.NonPublic,"GridStateKey",true)]
	[VariableDef("GridState",VariableVisibilityType_Enum.Public,"GridState",true)]
	[VariableDef("SavedGridView",VariableVisibilityType_Enum.NonPublic,"SavedGridView",true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
    [VariableDef("WizardItemIndex",VariableVisibilityType_Enum.NonPublic,"WizardItemIndex",true)]
	[VariableDef("StepCompleted",VariableVisibilityType_Enum.NonPublic,"WizardStepCompleted",true)]
	[VariableDef("WizardMainSDT",VariableVisibilityType_Enum.NonPublic,"WizardMainSDT",true)]
	[VariableDef("WizardItemInCollection",VariableVisibilityType_Enum.NonPublic,"WizardItemInCollection",true)]
	[VariableDef("TrnContext",VariableVisibilityType_Enum.NonPublic,"TrnContext",false)]
	[VariableDef("ConfirmMessage",VariableVisibilityType_Enum.NonPublic,"ConfirmMessage",true)]
	[VariableDef("ContextualHelpControlsList",VariableVisibilityType_Enum.Public,"ControlsList",true)]
	[VariableDef("ContextualHelpControlsListItem",VariableVisibilityType_Enum.NonPublic,"ControlsListItem",true)]
	[VariableDef("ConfirmationSubId",VariableVisibilityType_Enum.Public,"ConfirmationSubId",true)]
	[VariableDef("ActivityList",VariableVisibilityType_Enum.Public,"ActivityList",true)]
	[VariableDef("ActivityListItem",VariableVisibilityType_Enum.Public,"ActivityListItem",true)]
	[VariableDef("ConfirmationRequired",VariableVisibilityType_Enum.NonPublic,"ConfirmationRequired",true)]
	[VariableDef("InCollection",VariableVisibilityType_Enum.Public,"InCollection",true)]
	#endregion
	#region Modal window
	[VariableDef("Window",VariableVisibilityType_Enum.NonPublic,"Window",false)]
	[VariableDef("Message",VariableVisibilityType_Enum.NonPublic,"Message",false)]
	#endregion

	#region Grid
	[VariableDef("MultiRowCurrentIndex",VariableVisibilityType_Enum.Public,"MultiRowCurrentIndex",true)]
	#endregion

	#region LineSeparator.
	[VariableDef("LineSeparatorControlsList",VariableVisibilityType_Enum.Public,"LineSeparatorControlsList",true)]
	[VariableDef("LineSeparatorControlsListItem",VariableVisibilityType_Enum.NonPublic,"LineSeparatorControlsListItem",true)]
	#endregion

	#region Web
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.NonPublic,"HttpRequest",false)]
	#endregion
	[VariableDef("Guid")]

	#region Grid
	[VariableDef("SELDAZOFilterValuesSDTItem",VariableVisibilityType_Enum.NonPublic,"SELDAZOFilterValuesSDTItem_{InternalName}",true)]
	[VariableDef("MultipleFilterItem",VariableVisibilityType_Enum.NonPublic,"MultipleFilterItem_{InternalName}",true)]
	[VariableDef("SELDAZOFilterValuesSDT",VariableVisibilityType_Enum.NonPublic,"SELDAZOFilterValuesSDT_{InternalName}",true)]
	[VariableDef("SelectedByDefault",VariableVisibilityType_Enum.NonPublic,"GridColumnSelectedByDefault",true)]
	[VariableDef("GridColumn",VariableVisibilityType_Enum.NonPublic,"GridColumn",true)]
	[VariableDef("ModalWindowOrigin",VariableVisibilityType_Enum.NonPublic,"ModalWindowOrigin",true)]
	#endregion

	#region Modal return values
	[VariableDef("ModalEventReturnValues",VariableVisibilityType_Enum.NonPublic,"ModalEventReturnValues",true)]
	[VariableDef("ModalEventProgramName",VariableVisibilityType_Enum.NonPublic,"ModalEventProgramName",true)]
	#endregion

	#region GridConfiguration
	[VariableDef("GridConfiguration",VariableVisibilityType_Enum.NonPublic,"GridConfiguration",true)]
	[VariableDef("CurrentColumn",VariableVisibilityType_Enum.NonPublic,"CurrentColumn",true)]
	[VariableDef("GridColumns",VariableVisibilityType_Enum.NonPublic,"GridColumns",true)]
	#endregion

	#region Pop over facilities
	[VariableDef("PopOverSelectedUrl",VariableVisibilityType_Enum.NonPublic,"PopOverSelectedUrl",true)]
	[VariableDef("FoundColumn",VariableVisibilityType_Enum.NonPublic,"FoundColumn",true)]
	[VariableDef("AttributeName",VariableVisibilityType_Enum.NonPublic,"AttributeName",true)]
	[VariableDef("Session")]
	[VariableDef("OutFile")]
	[VariableDef("ColumnTitle",VariableVisibilityType_Enum.NonPublic,"ColumnTitle",true)]
	[VariableDef("PopOverControlsSDT",VariableVisibilityType_Enum.NonPublic,"PopOverControls",true)]
	[VariableDef("PopOverControlsSDTItem",VariableVisibilityType_Enum.NonPublic,"PopOverControlsItem",true)]
	#endregion
	#region Generate code in controls
	[ControlDef("PopOverUserControlName",ControlType_Enum.Custom,ControlVisibilityType_Enum.Public,"PopOver_UC",true)]
	[ControlDef("PopOverSection",ControlType_Enum.Custom,ControlVisibilityType_Enum.Public,"PopOver_Section",true)]
	[ControlDef("PopOverWebComponent",ControlType_Enum.Custom,ControlVisibilityType_Enum.Public,"PopOver_WC",true)]
	[ControlDef("ModalWindow",ControlType_Enum.Custom,ControlVisibilityType_Enum.Public,"K2BT_ModalWindow",true)]
	[ControlDef("ModalWebComponent",ControlType_Enum.Custom,ControlVisibilityType_Enum.Public,"K2BT_ModalWindowComponent",true)]
	[ControlDef("ContextHelpUserControl",ControlType_Enum.Custom,ControlVisibilityType_Enum.Public,"ContextHelpUserControl",true)]
	[ControlDef("LineSeparatorUserControl",ControlType_Enum.Custom,ControlVisibilityType_Enum.Public,"LineSeparatorUserControl",true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container",ControlType_Enum.Custom,ControlVisibilityType_Enum.Public,"Table_LineSeparator_ContextHelp_Container",true)]
	[ControlDef("ConditionalConfirmDialog",ControlType_Enum.Custom,ControlVisibilityType_Enum.Public,"K2BT_ConfirmDialog",true)]
	#endregion
	public partial class WebFormNode:BaseDesignerRootNode,
									 IVariablesGenerator,
									 IMethodsGenerator,
									 IWebFormGenerator,
									 IRulesGenerator,
									 IVariablesDefinitionGenerator,
									 Jalnora.SELDAZO.ObjectDesigner.Commands.IGetCommands,
									 INodeGetDefaultValue,
									 IAbstractWebFormGenerator,
									 ISelectWebFormGenerator,
									 INodeIsVisibleProperty,
									 ILanviRaPreview,
									 LayoutNodes.IHTMLFormProcessor,
									 IDynamicVariablesGenerator,										 
									 IPopOverGenerator,
									 IForm
	{		
		#region Variables
		
		#region ActivityLog

		// This is the first property in the "SELDAZO Activity Log" category. The other
		// activity-log properties name it in their visibility resolvers, so its property name is
		// part of their behaviour.
		[Category("SELDAZO Activity Log")]
		[BaseDesignerNodeVisibleResolverAttribute("")]
		[BaseDesignerNodeDefaultValueResolverAttribute("")]
		[NodePropertyDefinitionAttribute]
		[Description("Activity log")]
		public ActivityLogValue ActivityLogValue
		{
			// Reads the stored value under the key "ActivityLogValue". The setter below uses the
			// same literal key; if the two strings ever differed, the getter would read an entry
			// that the setter never writes.
			get{ return GetPropertyValue<ActivityLogValue>("ActivityLogValue");}
			// Stores the value under the same key the getter reads. Keep both literals in step
			// with the property name, since other properties refer to this one by that string.
			set { SetProperty("ActivityLogValue",value);}
		}
		// The visibility resolver receives "ActivityLogValue" as a plain string literal. Renaming
		// the ActivityLogValue property compiles without error, yet leaves this argument naming a
		// property that no longer exists. The same applies to the next property.
		[Category("SELDAZO Activity Log")]
		[BaseDesignerNodeVisibleResolverAttribute("ActivityLogValue")]
		[BaseDesignerNodeDefaultValueResolverAttribute("")]
		[NodePropertyDefinitionAttribute]
		[Description("Activity log default items")]
		public ActivityLogDefaultItems ActivityLogDefaultItems
		{
			// Reads the default-items value from the property store, keyed by the literal
			// "ActivityLogDefaultItems". The key matches the setter's key exactly, so a value that
			// is set can be read back.
			get{ return GetPropertyValue<ActivityLogDefaultItems>("ActivityLogDefaultItems");}
			// Writes under the key the getter reads. A change to either literal must be made in
			// both accessors.
			set { SetProperty("ActivityLogDefaultItems",value);}
		}

		// Holds the collection of activity-log items and names ActivityLogValue in its visibility
		// resolver, like the property above.
		[Category("SELDAZO Activity Log")]
		[BaseDesignerNodeVisibleResolverAttribute("ActivityLogValue")]
		[NodePropertyDefinitionAttribute]
		[Description("Activity log items")]
		public ActivityLogItemsCollection ActivityLogItems
		{
			// Returns whatever the property store holds for "ActivityLogItems", typed as
			// ActivityLogItemsCollection. The result depends entirely on what GetPropertyValue
			// does with a key that has not been set.
			get{ return GetPropertyValue<ActivityLogItemsCollection>("ActivityLogItems");}
			// Stores the collection object under the same key the getter reads.
			set { SetProperty("ActivityLogItems",value);}
		}
		// The Definition type given here is the same class whose Instance the accessors call. The
		// attribute and the accessors therefore describe this property through a single definition
		// rather than through a string key. If the definition class is replaced, it must be
		// changed in all three places together.
		[NodePropertyDefinitionAttribute(Definition = typeof(Nodes.WebFormNodeActivityLogClassProperty))]
		public string ActivityLogClass
		{
			// Delegates the read to the definition's shared Instance and passes the node's
			// Properties. This keeps the storage rules for this property inside the definition
			// class instead of in a key literal here.
			get{ return Nodes.WebFormNodeActivityLogClassProperty.Instance.GetValue(Properties);}
			// Delegates the write to the same Instance with the same Properties that the getter
			// uses. A value set here is therefore read back through identical logic.
			set {	Nodes.WebFormNodeActivityLogClassProperty.Instance.SetValue(Properties,value); }
		}
		#endregion

		#endregion
	}
	#endregion

}
