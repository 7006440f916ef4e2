/*
 * Declares the WebForm designer root node, whose content is given almost wholly by attributes on
 * the class rather than by code. VariableDef entries describe variables with a name property and
 * optional type details, MethodDef entries describe methods and events, ControlDef entries pair a
 * key with a control name, and NodeDefinition sets the icon resources and the caption property,
 * Title. The class body holds only a parameterless constructor, so every member its long interface
 * list requires must come from BaseDesignerRootNode or from the interfaces themselves.
 */
using System;
using LanviRa.Resources;

using Artech.Common.Framework.Properties;

using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Model;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

using Artech.Genexus.Common.ImageLists;
using Artech.Genexus.Common.Resources;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.UI;
using Artech.Genexus.Common;

using Jalnora.SELDAZO.ObjectDesigner.Interop;
using System.Web;
using Jalnora.SELDAZO.ObjectDesigner.Properties;
using Artech.Udm.Utils;
using Artech.Genexus.Common.Parts;
using Artech.Common.Framework.Diagnostics;
using Jalnora.SELDAZO.ObjectDesigner.Actions.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Parsers.Expressions;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Artech.Common.Framework.Commands;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Most entries set IgnoreIfDefinedAsNotNew=true. Window, HttpRequest, TrnContextAtt,
	// TrnContext and Message use IgnoreProperty naming Artech.ActivePatterns.PSMDisabled instead,
	// while ActivityLogProperty and ActivityLogProperties set neither. Only some entries fix a
	// type inline: ConfirmationSubId is Char(100) with default "", MultiRowCurrentIndex is Int(4)
	// with default "0", InCollection is Int(9) with default "0", and WizardItemIndex is
	// VarChar(10). ContextualHelpControlsList and LineSeparatorControlsList each come paired with
	// an item variable, typed Collection(Char(256)) and Char(256). Event strings such as
	// K2BT_ModalWindow.OnClose and PopOver_UC.ActivateComponent share their control text with the
	// ModalWindow and PopOverUserControlName ControlDef entries, so renaming one side means
	// matching the other.
	[VariableDef("ColumnTitle", Visibility = VariableVisibilityType.Local, NameProperty = "ColumnTitle", IgnoreIfDefinedAsNotNew=true )]
	[VariableDef("AttributeName", Visibility = VariableVisibilityType.Local, NameProperty = "AttributeName", IgnoreIfDefinedAsNotNew=true )]
	[VariableDef("SelectedByDefault", Visibility = VariableVisibilityType.Local, NameProperty = "GridColumnSelectedByDefault", IgnoreIfDefinedAsNotNew=true )]
	[VariableDef("GridConfiguration", Visibility = VariableVisibilityType.Local, NameProperty = "GridConfiguration", IgnoreIfDefinedAsNotNew=true )]
	[VariableDef("CurrentColumn", Visibility = VariableVisibilityType.Local, NameProperty = "CurrentColumn", IgnoreIfDefinedAsNotNew=true )]
	[VariableDef("ActivityLogProperty", Type = "BC{Entity}", BinPrincipalTableProperty = "ActivityLogProperty" )]
	[VariableDef("PopOverControlsSDT", Visibility = VariableVisibilityType.Local, NameProperty = "PopOverControls", IgnoreIfDefinedAsNotNew=true )]
	[VariableDef("SavedGridView", Visibility = VariableVisibilityType.Local, NameProperty = "SavedGridView", IgnoreIfDefinedAsNotNew=true )]
	[VariableDef("ActivityLogProperties", RenameCommonVariableType = "BC{ActivityLog}", Type = "BC{Entity}" )]
	[VariableDef("FoundColumn", Visibility = VariableVisibilityType.Local, NameProperty = "FoundColumn", IgnoreIfDefinedAsNotNew=true )]
	[VariableDef("GridColumns", Visibility = VariableVisibilityType.Local, NameProperty = "GridColumns", IgnoreIfDefinedAsNotNew=true )]
	[VariableDef("PopOverControlsSDTItem", Visibility = VariableVisibilityType.Local, NameProperty = "PopOverControlsItem", IgnoreIfDefinedAsNotNew=true )]
	[VariableDef("PopOverSelectedUrl", Visibility = VariableVisibilityType.Local, NameProperty = "PopOverSelectedUrl", IgnoreIfDefinedAsNotNew=true )]
	[MethodDef("Refresh", MethodType.ClassInstanceMethod, MethodVisibilityType.ProtectedNew, "Refresh")]
	[MethodDef("Start", MethodType.ClassInstanceMethod, MethodVisibilityType.ProtectedNew, "Start")]
	[VariableDef("ModalEventProgramName", Visibility = VariableVisibilityType.Local, NameProperty = "ModalEventProgramName", IgnoreIfDefinedAsNotNew=true )]
	[MethodDef("RefreshPage", MethodType.GXUserFunction, MethodVisibilityType.Public, "'U_RefreshPage'")]
	[MethodDef("StartPage", MethodType.GXUserFunction, MethodVisibilityType.Public, "'U_StartPage'")]
	[MethodDef("OpenPage", MethodType.GXUserFunction, MethodVisibilityType.Public, "'U_OpenPage'")]
	[VariableDef("ModalEventReturnValues", Visibility = VariableVisibilityType.Local, NameProperty = "ModalEventReturnValues", IgnoreIfDefinedAsNotNew=true )]
	[VariableDef("K2BFilterValuesSDTItem", Visibility = VariableVisibilityType.Local, NameProperty = "K2BFilterValuesSDTItem_{InternalName}", IgnoreIfDefinedAsNotNew=true )]
	[VariableDef("K2BFilterValuesSDT", Visibility = VariableVisibilityType.Local, NameProperty = "K2BFilterValuesSDT_{InternalName}", IgnoreIfDefinedAsNotNew=true )]
	[VariableDef("GridColumn", Visibility = VariableVisibilityType.Local, NameProperty = "GridColumn", IgnoreIfDefinedAsNotNew=true )]
	[VariableDef("ModalWindowOrigin", Visibility = VariableVisibilityType.Local, NameProperty = "ModalWindowOrigin", IgnoreIfDefinedAsNotNew=true )]
	[MethodDef("ConfirmNo", MethodType.ClassInstanceMethod, MethodVisibilityType.Private, "'ConfirmNo'", EventMethod = true)]
	[VariableDef("MultipleFilterItem", Visibility = VariableVisibilityType.Local, NameProperty = "MultipleFilterItem_{InternalName}", IgnoreIfDefinedAsNotNew=true )]
	[VariableDef("ActivityListItem", Type = "BC{Entity}", BinCollectionItemProperty = "ActivityListItem", NameProperty = "ActivityListItem", IgnoreIfDefinedAsNotNew=true )]
	[VariableDef("ConfirmationRequired", Visibility = VariableVisibilityType.Local, NameProperty = "ConfirmationRequired", IgnoreIfDefinedAsNotNew=true )]
	[VariableDef("ConfirmMessage", Visibility = VariableVisibilityType.Local, NameProperty = "ConfirmMessage", IgnoreIfDefinedAsNotNew=true )]
	[VariableDef("Window", Visibility = VariableVisibilityType.Local, NameProperty = "Window", IgnoreProperty="Artech.ActivePatterns.PSMDisabled")]
	[VariableDef("ConfirmationSubId", Type = "Char", Length = 100, Decimals = 0, Default = "", NameProperty = "ConfirmationSubId", IgnoreIfDefinedAsNotNew=true )]
	[VariableDef("ActivityList", Type = "BC{Entity}", BinCollectionProperty = "ActivityProperties", NameProperty = "ActivityList", IgnoreIfDefinedAsNotNew=true )]
	[VariableDef("ContextualHelpControlsList", Type = "Char", Length = 256, Decimals = 0, BinCollectionProperty = "", RenameCommonVariableType = "Collection(Char(256))", NameProperty = "ControlsList", IgnoreIfDefinedAsNotNew=true )]
	[VariableDef("HttpRequest", Visibility = VariableVisibilityType.Local, NameProperty = "HttpRequest", IgnoreProperty="Artech.ActivePatterns.PSMDisabled")]
	[VariableDef("MultiRowCurrentIndex", Type = "Int", Length = 4, Decimals = 0, Default = "0", NameProperty = "MultiRowCurrentIndex", IgnoreIfDefinedAsNotNew=true )]
	[VariableDef("InCollection", Type = "Int", Length = 9, Decimals = 0, Default = "0", NameProperty = "InCollection", IgnoreIfDefinedAsNotNew=true )]
	[VariableDef("ContextualHelpControlsListItem", Visibility = VariableVisibilityType.Local, Type = "Char", Length = 256, Decimals = 0, BinCollectionItemProperty = "", RenameCommonVariableType = "Char(256)", NameProperty = "ControlsListItem", IgnoreIfDefinedAsNotNew=true )]
	[VariableDef("LineSeparatorControlsList", Type = "Char", Length = 256, Decimals = 0, BinCollectionProperty = "", RenameCommonVariableType = "Collection(Char(256))", NameProperty = "LineSeparatorControlsList", IgnoreIfDefinedAsNotNew=true )]
	[VariableDef("LineSeparatorControlsListItem", Visibility = VariableVisibilityType.Local, Type = "Char", Length = 256, Decimals = 0, BinCollectionItemProperty = "", RenameCommonVariableType = "Char(256)", NameProperty = "LineSeparatorControlsListItem", IgnoreIfDefinedAsNotNew=true )]
	[VariableDef("StepCompleted", Visibility = VariableVisibilityType.Local, NameProperty = "WizardStepCompleted", IgnoreIfDefinedAsNotNew=true )]
	[VariableDef("WizardData", Visibility = VariableVisibilityType.Local, NameProperty = "WizardData", IgnoreIfDefinedAsNotNew=true )]
	[VariableDef("ServerNowVariable", Visibility = VariableVisibilityType.Local, NameProperty = "ServerNowVariable", IgnoreIfDefinedAsNotNew=true )]
	[VariableDef("WizardItemIndex", Visibility = VariableVisibilityType.Local, NameProperty = "WizardItemIndex", IgnoreIfDefinedAsNotNew=true, Type = "VarChar", Length = 10, Decimals = 0, Default = "" )]
	[VariableDef("WizardItemInCollection", Visibility = VariableVisibilityType.Local, NameProperty = "WizardItemInCollection", IgnoreIfDefinedAsNotNew=true )]
	[VariableDef("WizardMainSDT", Visibility = VariableVisibilityType.Local, NameProperty = "WizardMainSDT", IgnoreIfDefinedAsNotNew=true )]
	[VariableDef("ServerDateVariable", Visibility = VariableVisibilityType.Local, NameProperty = "ServerDateVariable", IgnoreIfDefinedAsNotNew=true )]
	[VariableDef("TrnContextAtt", Visibility = VariableVisibilityType.Local, NameProperty = "TrnContextAtt", IgnoreProperty="Artech.ActivePatterns.PSMDisabled")]
	[VariableDef("TrnContext", Visibility = VariableVisibilityType.Local, NameProperty = "TrnContext", IgnoreProperty="Artech.ActivePatterns.PSMDisabled")]
	[VariableDef("Message", Visibility = VariableVisibilityType.Local, NameProperty = "Message", IgnoreProperty="Artech.ActivePatterns.PSMDisabled")]
	[VariableDef("GridStateFilterValue", Visibility = VariableVisibilityType.Local, NameProperty = "GridStateFilterValue", IgnoreIfDefinedAsNotNew=true )]
	[VariableDef("GridState", RenameCommonVariableType="Collection(GridState)", NameProperty="GridState", IgnoreIfDefinedAsNotNew=true )]
	[VariableDef("GridStateKey", Visibility = VariableVisibilityType.Local, NameProperty = "GridStateKey", IgnoreIfDefinedAsNotNew=true )]
	[MethodDef("ConfirmYes", MethodType.ClassInstanceMethod, MethodVisibilityType.Private, "'ConfirmYes'", EventMethod = true)]
	[ControlDef("ModalWebComponent", "K2BT_ModalWindowComponent", IgnoreIfDefinedAsNotNew=true )]
	[NodeDefinition("WebForm", DefaultImageIndex = 0, ImageResourceAssemblyName = "LanviRa.Resources.Icons, WebPanel", DocumentResourcesClass = typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[MethodDef("ModalWindowCloseEvent", MethodType.ClassInstanceMethod, MethodVisibilityType.ProtectedNew, "K2BT_ModalWindow.OnClose", IgnoreIfDefinedAsNotNew=true, EventMethod = true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType.ClassInstanceMethod, MethodVisibilityType.ProtectedNew, "GlobalEvents.K2BT_ModalCancelled", IgnoreIfDefinedAsNotNew=true, EventMethod = true)]
	[ControlDef("TableConditionalConfirm", "TableConditionalConfirm", IgnoreIfDefinedAsNotNew=true )]
	[ControlDef("ContextHelpUserControl", "ContextHelpUserControl", IgnoreIfDefinedAsNotNew=true )]
	[ControlDef("LineSeparatorUserControl", "LineSeparatorUserControl", IgnoreIfDefinedAsNotNew=true )]
	[MethodDef("UserWizardConfirm", MethodType.GXUserFunction, MethodVisibilityType.Public, "'U_WizardConfirm'", IgnoreIfDefinedAsNotNew=true, EventMethod = true)]
	[MethodDef("GlobalWizardConfirm", MethodType.ClassInstanceMethod, MethodVisibilityType.Private, "GlobalEvents.K2B_WizardConfirm", IgnoreIfDefinedAsNotNew=true, EventMethod = true)]
	[MethodDef("PopOverActivateComponent", MethodType.ClassInstanceMethod, MethodVisibilityType.ProtectedNew, "PopOver_UC.ActivateComponent", IgnoreIfDefinedAsNotNew=true, EventMethod = true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType.ClassInstanceMethod, MethodVisibilityType.ProtectedNew, "GlobalEvents.K2BT_ModalConfirmed", IgnoreIfDefinedAsNotNew=true, EventMethod = true)]
	[MethodDef("PopOverClearComponent", MethodType.ClassInstanceMethod, MethodVisibilityType.ProtectedNew, "PopOver_UC.ClearComponent", IgnoreIfDefinedAsNotNew=true, EventMethod = true)]
	[ControlDef("PopOverSection", "PopOver_Section", IgnoreIfDefinedAsNotNew=true )]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", "Table_LineSeparator_ContextHelp_Container", IgnoreIfDefinedAsNotNew=true )]
	[ControlDef("PopOverUserControlName", "PopOver_UC", IgnoreIfDefinedAsNotNew=true )]
	[ControlDef("ModalWindow", "K2BT_ModalWindow", IgnoreIfDefinedAsNotNew=true )]
	[ControlDef("PopOverWebComponent", "PopOver_WC", IgnoreIfDefinedAsNotNew=true )]
	[ControlDef("ButtonConfirmNo", "I_ButtonConfirmNo", IgnoreIfDefinedAsNotNew=true )]
	[ControlDef("ButtonConfirmYes", "I_ButtonConfirmYes", IgnoreIfDefinedAsNotNew=true )]
	[ControlDef("Section_CondConf_Dialog", "Section_CondConf_Dialog", IgnoreIfDefinedAsNotNew=true )]
	[ControlDef("Confirm_Hidden_ActionsTable", "Confirm_Hidden_ActionsTable", IgnoreIfDefinedAsNotNew=true )]
	[ControlDef("Section_CondConf_DialogInner", "Section_CondConf_Dialog_Inner", IgnoreIfDefinedAsNotNew=true )]
	public class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, Jalnora.SELDAZO.ObjectDesigner.Commands.IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, LayoutNodes.IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		// Adds no state or setup of its own and defers to BaseDesignerRootNode's parameterless
		// constructor; everything the node declares comes from the attributes on the class.
		public WebFormNode() : base() { }
	} // end of class WebFormNode
} // end of namespace Artech.K2B.WebPanelBuilderGen.Nodes
