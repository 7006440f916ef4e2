/*
 * Builds the abstract web form for a web panel as an XML string. GetAbstractWebForm resets two
 * per-call lists, loads an XML document from the web form part's model, runs a fixed sequence of
 * update steps on that one document, then runs cleanup passes and serializes the result. The
 * hidden-items step needs a textblock placeholder whose controlName is "HiddenItems". It either
 * removes that placeholder or replaces it with a generated fragment. The fragment always holds a
 * container table and a confirm dialog, and adds pop-over controls and add-item/modal controls
 * only when the form uses them. Finally, every XML string in htmlFormSections is appended under
 * the document root.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml;
using System.Xml.XPath;

using Jalnora.Common.Collections;
using Jalnora.Common.Properties;
using Jalnora.Core.UI;
using Jalnora.Design.Common;
using Jalnora.Genexus.Common.Entities;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Strings;
using Jalnora.SELDAZO;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Controls;
using Jalnora.SELDAZO.Common.Properties;
using Jalnora.SELDAZO.Common.Exceptions;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.CodeParseHelpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Layout.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Layout.Theme;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Parser;
using Jalnora.SELDAZO.WebPanelBuilderGen.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Forms;
using Jalnora.SELDAZO.ObjectDesigner.UI.TypeEditors;
using Jalnora.SELDAZO.Common.CodeWriter;
using Jalnora.SELDAZO.Common.CodeWriter.Methods;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.UI;
using Jalnora.SELDAZO.ObjectDesigner.Utils;
 
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The class attributes register this node and its generated controls, variables, events and
	// subroutines, each pairing a key with a generated name. The keys this file passes to
	// GetControlName ("Table_LineSeparator_ContextHelp_Container", "ModalWindow",
	// "ModalWebComponent") each appear among the ControlDef entries. Renaming a key in one place
	// without the other breaks that lookup.
	[Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinition ("WebForm",
		false,
		"LanviRa.Resources.Icons, WebPanel",
		typeof(LanviRa.Resources.Icons),
		InternalNameVisible=false,
		CaptionProperties="Title"
		)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef 
				( "ContextHelpUserControl", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Control, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Generated, "ContextHelpUserControl", true )]  
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef 
				( "LineSeparatorUserControl", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Control, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Generated, "LineSeparatorUserControl", true )]  
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef 
				( "PopOverSection", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Control, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Generated, "PopOver_Section", true )]  
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef 
				( "PopOverUserControlName", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Control, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Generated, "PopOver_UC", true )]  
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef 
				( "PopOverWebComponent", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Control, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Generated, "PopOver_WC", true )]  
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef 
				( "Table_LineSeparator_ContextHelp_Container", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Control, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Generated, "Table_LineSeparator_ContextHelp_Container", true )]  
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef 
				( "ModalWebComponent", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Control, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Generated, "K2BT_ModalWindowComponent", true )]  
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef 
				( "ModalWindow", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Control, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Generated, "K2BT_ModalWindow", true )]  
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef 
				( "ConditionalConfirmDialog", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.Control, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Generated, "K2BT_ConfirmDialog", true )]  
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute( "AttributeName", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Generated, "AttributeName", true )]	
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute( "ColumnTitle", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Generated, "ColumnTitle", true )]	
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute( "CurrentColumn", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Generated, "CurrentColumn", true )]	
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute( "PopOverControlsSDT", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Generated, "PopOverControls", true )]	
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute( "ContextualHelpControlsList", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Hidden, "ControlsList", true )]	
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute( "ContextualHelpControlsListItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Generated, "ControlsListItem", true )]	
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute( "FoundColumn", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Generated, "FoundColumn", true )]	
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute( "Guid" )]	
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute( "LineSeparatorControlsList", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Hidden, "LineSeparatorControlsList", true )]	
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute( "LineSeparatorControlsListItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Generated, "LineSeparatorControlsListItem", true )]	
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute( "ModalEventReturnValues", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Generated, "ModalEventReturnValues", true )]	
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute( "ModalEventProgramName", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Generated, "ModalEventProgramName", true )]	
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute( "ModalWindowOrigin", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Generated, "ModalWindowOrigin", true )]	
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute( "ActivityList", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Hidden, "ActivityList", true )]	
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute( "ActivityListItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Hidden, "ActivityListItem", true )]	
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute( "ActivityLogProperties" )]	
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute( "ActivityLogProperty" )]	
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute( "PopOverSelectedUrl", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Generated, "PopOverSelectedUrl", true )]	
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute( "PopOverControlsSDTItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Generated, "PopOverControlsItem", true )]	
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute( "StepCompleted", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Generated, "WizardStepCompleted", true )]	
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute( "WizardData", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Generated, "WizardData", true )]	
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute( "WizardItemIndex", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Generated, "WizardItemIndex", true )]	
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute( "WizardItemInCollection", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Generated, "WizardItemInCollection", true )]	
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute( "WizardMainSDT", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Generated, "WizardMainSDT", true )]	
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute( "GridColumn", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Generated, "GridColumn", true )]	
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute( "GridColumns", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Generated, "GridColumns", true )]	
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute( "GridConfiguration", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Generated, "GridConfiguration", true )]	
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute( "GridStateFilterValue", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Generated, "GridStateFilterValue", true )]	
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute( "GridStateKey", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Generated, "GridStateKey", true )]	
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute( "MultiRowCurrentIndex", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Hidden, "MultiRowCurrentIndex", true )]	
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute( "MultipleFilterItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Generated, "MultipleFilterItem_{InternalName}", true )]	
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute( "SavedGridView", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Generated, "SavedGridView", true )]	
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute( "SelectedByDefault", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Generated, "GridColumnSelectedByDefault", true )]	
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute( "OutFile" )]	
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute( "SELDAZOFilterValuesSDTItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Generated, "SELDAZOFilterValuesSDTItem_{InternalName}", true )]	
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute( "ConfirmationSubId", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Hidden, "ConfirmationSubId", true )]	
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute( "ConfirmMessage", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Generated, "ConfirmMessage", true )]	
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute( "ConfirmationRequired", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Generated, "ConfirmationRequired", true )]	
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute( "GridState", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Hidden, "GridState", true )]	
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute( "SELDAZOFilterValuesSDT", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Generated, "SELDAZOFilterValuesSDT_{InternalName}", true )]	
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute( "ServerNowVariable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Generated, "ServerNowVariable", true )]	
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute( "ServerDateVariable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Generated, "ServerDateVariable", true )]	
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute( "Session" )]	
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef 
				( "Start", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Generated, "Start", false )]  
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef 
				( "ConfirmDialogCancel", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Hidden, "K2BT_ConfirmDialog.OnCancelClicked", true )]  
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef 
				( "ConfirmDialogOK", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Hidden, "K2BT_ConfirmDialog.OnOKClicked", true )]  
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef 
				( "ConfirmNo", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Hidden, "'ConfirmNo'", true )]  
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef 
				( "ConfirmYes", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Hidden, "'ConfirmYes'", true )]  
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef 
				( "GlobalWizardConfirm", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Hidden, "GlobalEvents.SELDAZO_WizardConfirm", true )]  
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef 
				( "ModalWindowCloseEvent", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Generated, "K2BT_ModalWindow.OnClose", true )]  
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef 
				( "ModalCancelledGlobalEvent", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Generated, "GlobalEvents.K2BT_ModalCancelled", true )]  
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef 
				( "TransactionConfirmedGlobalEvent", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Generated, "GlobalEvents.K2BT_ModalConfirmed", true )]  
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef 
				( "PopOverActivateComponent", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Generated, "PopOver_UC.ActivateComponent", true )]  
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef 
				( "PopOverClearComponent", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Generated, "PopOver_UC.ClearComponent", true )]  
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef 
				( "Refresh", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Generated, "Refresh", false )]  
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef 
				( "OpenPage", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Subroutine, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Subroutine, "'U_OpenPage'", false )]  
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef 
				( "RefreshPage", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Subroutine, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Subroutine, "'U_RefreshPage'", false )]  
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef 
				( "StartPage", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Subroutine, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Subroutine, "'U_StartPage'", false )]  
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef 
				( "UserWizardConfirm", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Subroutine, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Subroutine, "'U_WizardConfirm'", true )]  
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute ( "Window", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Generated, "Window", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute ( "InCollection", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Hidden, "InCollection", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute ( "Message", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Generated, "Message", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute ( "TrnContext", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Generated, "TrnContext", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute ( "TrnContextAtt", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Generated, "TrnContextAtt", false)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDefAttribute ( "HttpRequest", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Generated, "HttpRequest", false)]
	
 	public partial class WebFormNode : BaseDesignerRootNode
        , IVariablesGenerator
        , IMethodsGenerator
        , IWebFormGenerator
        , IRulesGenerator
		, IVariablesDefinitionGenerator
        , IGetCommands
        , INodeGetDefaultValue
        , IAbstractWebFormGenerator
        , ISelectWebFormGenerator
        , INodeIsVisibleProperty
        , ILanviRaPreview
        , IHTMLFormProcessor
        , IDynamicVariablesGenerator
        , IPopOverGenerator
        , IForm
    { 
		// Fills or drops the hidden-items placeholder in the abstract form. It runs after the
		// children content has been placed, and before the conditional confirm and HTML section
		// steps. NoInlining keeps this method as its own frame in the JIT's output.
		[MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateHiddenItemsAbstractForm(XmlDocument xmlDocument)
        {
            // Matches every textblock anywhere in the document whose controlName attribute is
            // exactly "HiddenItems". The same expression is used for the existence check, the
            // removal and the replacement.
            XPathExpression xpathNode = XPathExpression.Compile("//textblock[@controlName=\"HiddenItems\"]");
            // At least one placeholder must exist. With zero matches the method throws
            // WebPanelDesignerException before it changes the document, although earlier steps in
            // GetAbstractWebForm have already modified it.
            if (xmlDocument.SelectNodes(xpathNode.Expression).Count == 0)
                throw new WebPanelDesignerException(WebPanelDesignerMessages.AbstractFormCouldNotBeFound());

            // When no hidden items are needed, the placeholder is still handled rather than left
            // behind. It goes through RemoveAbstractNodes, and the method returns without building
            // any fragment.
            if (!ShouldGenerateHiddenItemsAbstractForm())
            {
                RemoveAbstractNodes(xpathNode, xmlDocument);
                return;
            }

            // The fragment is assembled as text in a fixed order. First the container table, then
            // optional pop-over controls, then the optional add control, modal components and
            // add-item controls, and last the confirm dialog.
            StringBuilder hiddenItemsAbstractText = new StringBuilder();
            // The container table comes first in every case. Its control name is resolved through
            // GetControlName, and "LanviRaTable_Invisible" is passed as the second argument.
            hiddenItemsAbstractText.Append(GetAbstractTable(GetControlName("Table_LineSeparator_ContextHelp_Container"), "LanviRaTable_Invisible"));

            // Pop-over markup is added only when HasPopOverControls reports pop-over controls, so
            // forms without them get none.
            if (HasPopOverControls())
                hiddenItemsAbstractText.Append(GetAbstractPopOverControls());

            // The add-item block is added only if at least one grid, combobox or radio control
            // allows adding items. Its three parts stay together in this order.
            if (ContainsSELDAZOControlWithAddItem())
            {
                hiddenItemsAbstractText.Append(GetAbstractAddControl());
                // Unlike the other pieces, the modal window and modal web component markup is
                // written straight into the builder, using the repository and the two resolved
                // control names. It therefore lands between the add control and the add-item
                // controls.
                AppendAbstractModalComponents(hiddenItemsAbstractText, this.Repository, GetControlName("ModalWindow"), GetControlName("ModalWebComponent"));
                hiddenItemsAbstractText.Append(GetAbstractAddItemControls());
            }

            // The confirm dialog is appended whenever hidden items are generated, whatever the
            // earlier conditions were.
            hiddenItemsAbstractText.Append(GetConfirmDialogControl());

            // The text is parsed in a separate document first so it can be validated as XML before
            // anything in the target document is touched.
            XmlDocument hiddenItemsAbstractNode = new XmlDocument();
            // LoadXml accepts exactly one root element. The concatenated pieces must together form
            // a single well-formed element, or an XmlException is thrown and the placeholder stays
            // in place.
            hiddenItemsAbstractNode.LoadXml(hiddenItemsAbstractText.ToString());
            // Nodes from one XmlDocument cannot be inserted into another. ImportNode with deep set
            // to true copies the whole fragment, children included, into the target document's
            // context.
            XmlNode xmlNode = xmlDocument.ImportNode(hiddenItemsAbstractNode.DocumentElement, true);
            // The imported fragment is handed to ReplaceAbstractNodes together with the same
            // placeholder expression used for the checks above.
            ReplaceAbstractNodes(xpathNode, xmlNode, xmlDocument);
        }

        // Reports whether any ControlInfo element anywhere in the design allows adding items.
        // GetAbstractWebForm relies on it, through the hidden-items step, to decide whether modal
        // and add-item markup is generated.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ContainsSELDAZOControlWithAddItem()
        {
            // Any stops at the first match and returns false for an empty selection. Example: with
            // a combobox whose AllowAddItem is false and a grid whose AllowAddItem is true, the
            // combobox yields false, the grid yields true, and the result is true.
            return SelectElements<ControlInfoNode>("//ControlInfo").Any(c => 
            {
                // Only grid, combobox and radio controls are considered. For these three domains
                // the result is their AllowAddItem flag.
                if (c.DomainID == DomainID.Grid ||
					c.DomainID == DomainID.Combobox ||
					c.DomainID == DomainID.Radio)
                    return c.AllowAddItem;
                // Controls of every other domain count as false even if their AllowAddItem is set.
                return false;
            }
            );
        }
        
        // Appends the collected HTML form sections to the end of the abstract form. It runs after
        // all placeholder replacements and before the cleanup passes.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateHtmlFormSections(XmlDocument xmlDocument)
        {
            // The strings are processed in list order, so sections appear in the document in the
            // order they were added. An empty list leaves the document unchanged.
            foreach (string htmlForm in htmlFormSections)
            {
                // Each section gets its own parsing document, so a malformed section fails on its
                // own parse with an XmlException.
                XmlDocument html = new XmlDocument();
                // Each string must be a single well-formed XML element, because LoadXml rejects
                // multiple roots or bare text.
                html.LoadXml(htmlForm);
                // The parsed element is deep-copied into the target document, since a node owned
                // by a different XmlDocument cannot be appended directly.
                XmlNode xmlNode = xmlDocument.ImportNode(html.DocumentElement, true);
                // Sections become the last children of the document element, after everything the
                // earlier update steps placed there.
                xmlDocument.DocumentElement.AppendChild(xmlNode);
            }
        }

		// Public entry point that turns a web form part into the abstract form XML. Each call
		// rebuilds everything from the part's model and returns the serialized document.
		[MethodImpl(MethodImplOptions.NoInlining)]
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
            // Reset at the start of each call so names recorded during a previous call do not
            // carry over.
            NonDeletableTables = new List<string>();
            // Reset before the update steps so UpdateHtmlFormSections appends only sections
            // gathered during this call. Moving this line after the updates would drop those
            // sections.
            htmlFormSections = new List<string>();

            // The starting document comes from the part's model. Every following step edits this
            // one XmlDocument in place.
            XmlDocument abstractForm = GetAbstractXML(webFormPart.Model);
            
            // The update steps run in a fixed sequence on the shared document, starting with the
            // title.
            UpdateTitleAbstractForm(abstractForm);            
            UpdateErrorViewerAbstractForm(abstractForm);
            // Children content is placed before the hidden-items step, so the hidden-items
            // fragment is built after the form's own controls are in the document.
            UpdateChildrenContentAbstractForm(abstractForm, webFormPart);
            // Throws when the "HiddenItems" placeholder is missing, which aborts the whole call
            // without returning any XML.
            UpdateHiddenItemsAbstractForm(abstractForm);
            UpdateConditionalConfirmAbstractForm(abstractForm);
            // HTML sections are appended after all placeholder replacements, so they end up last
            // under the root.
            UpdateHtmlFormSections(abstractForm);
            // The three cleanup passes run only after every insertion, so they operate on the
            // final tree, including the appended HTML sections.
            CleanupDisposableCells(abstractForm);
            CleanupEmptyRows(abstractForm);
            CleanupRedundantTables(abstractForm);

            // OuterXml serializes the whole document, root element included, as the method's
            // result.
            return abstractForm.OuterXml;
        }
	}
}
