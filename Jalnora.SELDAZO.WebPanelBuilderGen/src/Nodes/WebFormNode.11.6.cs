/*
 * Fills placeholder elements in the abstract web form's XML template, each found by its
 * controlName attribute. A missing placeholder raises WebPanelDesignerException.
 * UpdateChildrenContentAbstractForm fills ContentTable with one table row per child that can
 * render itself. UpdateConditionalConfirmAbstractForm and UpdateHiddenItemsAbstractForm build
 * fragments from resource templates, parse them in a scratch XmlDocument, import the root element
 * and pass it to NodeStateHelper.ReplaceWithCopy, or remove the placeholder when nothing applies.
 * HasConditionalConfirm, IsPopUpWindow and ContainsSELDAZOControlWithAddItem decide which
 * fragments appear.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Artech.Common.Helpers.Structure.IO;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Interfaces;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Actions;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.FormVariables;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Html;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Kbm;
using Jalnora.SELDAZO.Web.Core;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using LanviRa.Resources;

using Jalnora.SELDAZO.ObjectDesigner.UDM.Parts;
using Jalnora.SELDAZO.WebPanelBuilderGen.ControlManager;
using Jalnora.SELDAZO.ObjectDesigner.Html.Controls;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using System.Linq;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
		// These attributes declare the variables, controls and methods this node adds to the
		// generated panel; the third argument is the generated name, and a few names, such as
		// MultipleFilterItem_{InternalName}, carry a token in braces.
		[VariableDefAttribute("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted", true)]
		[VariableDefAttribute("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, "PopOverSelectedUrl", true)]
		[VariableDefAttribute("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn", true)]
		[VariableDefAttribute("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, "PopOverControlsItem", true)]
		[VariableDefAttribute("ModalWindowOrigin", VariableVisibilityType_Enum.Private, "ModalWindowOrigin", true)]
		[VariableDefAttribute("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}", true)]
		[VariableDefAttribute("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns", true)]
		[NodeDefinitionAttribute("WebForm",false,"LanviRa.Resources.Icons, WebPanel",typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title" )]
		[VariableDefAttribute("ActivityLogProperties")]
		[VariableDefAttribute("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn", true)]
		[VariableDefAttribute("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName", true)]
		[VariableDefAttribute("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection", true)]
		[VariableDefAttribute("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex", true)]
		[VariableDefAttribute("SavedGridView", VariableVisibilityType_Enum.Private, "SavedGridView", true)]
		[VariableDefAttribute("Session")]
		[VariableDefAttribute("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle", true)]
		[VariableDefAttribute("ActivityLogProperty")]
		[VariableDefAttribute("Guid")]
		[VariableDefAttribute("OutFile")]
		[VariableDefAttribute("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
		[VariableDefAttribute("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT", true)]
		[ControlDef("ModalWebComponent", ControlType_Enum.Variable, ControlVisibilityType_Enum.Private, "K2BT_ModalWindowComponent", true)]
		[VariableDefAttribute("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault", true)]
		[VariableDefAttribute("GridConfiguration", VariableVisibilityType_Enum.Private, "GridConfiguration", true)]
		[VariableDefAttribute("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDT_{InternalName}", true)]
		[VariableDefAttribute("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn", true)]
		[ControlDef("ModalWindow", ControlType_Enum.Variable, ControlVisibilityType_Enum.Private, "K2BT_ModalWindow", true)]
		[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "GlobalEvents.K2BT_ModalConfirmed", true)]
		[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "GlobalEvents.K2BT_ModalCancelled", true)]
		[MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "PopOver_UC.ClearComponent", true)]
		[MethodDef("UserWizardConfirm", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected,"'U_WizardConfirm'", true)]
		[MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "PopOver_UC.ActivateComponent", true)]
		[MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "K2BT_ModalWindow.OnClose", true)]
		[VariableDefAttribute("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
		[VariableDefAttribute("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem", true)]
		[VariableDefAttribute("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage", true)]
		[ControlDef("ConditionalConfirmDialog", ControlType_Enum.Variable, ControlVisibilityType_Enum.Private, "K2BT_ConfirmDialog", true)]
		[VariableDefAttribute("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
		[MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "GlobalEvents.SELDAZO_WizardConfirm", true)]
		[VariableDefAttribute("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired", true)]
		[MethodDef("OpenPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected,"'U_OpenPage'", false)]
		[VariableDefAttribute("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
		[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "Refresh", false)]
		[VariableDefAttribute("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
		[MethodDef("StartPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected,"'U_StartPage'", false)]
		[MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Public,"'ConfirmNo'", true)]
		[MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Public,"'ConfirmYes'", true)]
		[MethodDef("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnCancelClicked", true)]
		[MethodDef("RefreshPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected,"'U_RefreshPage'", false)]
		[MethodDef("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnOKClicked", true)]
		[VariableDefAttribute("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
		[ControlDef("PopOverWebComponent", ControlType_Enum.Variable, ControlVisibilityType_Enum.Private, "PopOver_WC", true)]
		[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "Start", false)]
		[ControlDef("PopOverUserControlName", ControlType_Enum.Variable, ControlVisibilityType_Enum.Private, "PopOver_UC", true)]
		[VariableDefAttribute("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
		[ControlDef("PopOverSection", ControlType_Enum.Variable, ControlVisibilityType_Enum.Private, "PopOver_Section", true)]
		[VariableDefAttribute("ModalEventProgramName", VariableVisibilityType_Enum.Private, "ModalEventProgramName", true)]
		[VariableDefAttribute("WizardData", VariableVisibilityType_Enum.Private, "WizardData", true)]
		[VariableDefAttribute("ModalEventReturnValues", VariableVisibilityType_Enum.Private, "ModalEventReturnValues", true)]
		[VariableDefAttribute("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable", true)]
		[VariableDefAttribute("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue", true)]
		[VariableDefAttribute("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable", true)]
		[VariableDefAttribute("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey", true)]
		[ControlDef("ContextHelpUserControl", ControlType_Enum.Variable, ControlVisibilityType_Enum.Private, "ContextHelpUserControl", true)]
		[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Variable, ControlVisibilityType_Enum.Private, "Table_LineSeparator_ContextHelp_Container", true)]
		[VariableDefAttribute("HttpRequest", VariableVisibilityType_Enum.Private, "HttpRequest", false)]
		[ControlDef("LineSeparatorUserControl", ControlType_Enum.Variable, ControlVisibilityType_Enum.Private, "LineSeparatorUserControl", true)]
		[VariableDefAttribute("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem", true)]
		[VariableDefAttribute("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
		[VariableDefAttribute("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext", false)]
		[VariableDefAttribute("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt", false)]
		[VariableDefAttribute("Message", VariableVisibilityType_Enum.Private, "Message", false)]
		[VariableDefAttribute("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
		[VariableDefAttribute("Window", VariableVisibilityType_Enum.Private, "Window", false)]
		[VariableDefAttribute("PopOverControlsSDT", VariableVisibilityType_Enum.Private, "PopOverControls", true)]
		public partial class WebFormNode:BaseDesignerRootNode	, 
			IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator,IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator,
			ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, Common.Helpers.PopOver.IPopOverGenerator,
			Jalnora.SELDAZO.Common.IForm
        {
			#region HTML Generation

			#region Abstract Form

			// Rebuilds the content of the ContentTable placeholder from the children, in the order
			// they appear in Children.
			private void UpdateChildrenContentAbstractForm(XmlDocument xmlDocument, WebFormPart webFormPart)
			{
				// The compiled expression is used twice: once here to find the node and again when
				// the edited node is passed to ReplaceWithCopy, so both steps address the same
				// element.
				var xpath = xmlDocument.CreateNavigator().Compile("//table[@controlName=\"ContentTable\"]");
				var contentTableNode = xmlDocument.SelectSingleNode(xpath.Expression);
				if (contentTableNode == null)
				{
					// The template must contain a table whose controlName is ContentTable; without
					// it nothing can be filled, so generation stops here.
					throw new WebPanelDesignerException("Requerido");
				}

				
				StringBuilder contentBuilder = new StringBuilder();
				foreach (BaseDesignerNode child in Children)
				{
					// Children that do not implement IAbstractWebFormGenerator add nothing, so
					// three children of which one renders give a table with one row.
					if (child is IAbstractWebFormGenerator)
					{
						// Each child's fragment is wrapped in its own tr, so a child supplies the
						// cells of one row rather than a full row.
						contentBuilder.Append("<tr>");
						contentBuilder.Append(((IAbstractWebFormGenerator)child).GenerateHTMLForm(webFormPart));
						contentBuilder.Append("</tr>");
					}

				}
				// Assigning InnerXml discards whatever the table held and parses the joined
				// string; a child fragment that is not well-formed XML makes this throw
				// XmlException.
				contentTableNode.InnerXml = contentBuilder.ToString();

				// The updated table node is handed to ReplaceWithCopy together with the same
				// expression that located it.
				NodeStateHelper.ReplaceWithCopy(xpath, contentTableNode, xmlDocument);
			}

			// Returns the hidden markup for the conditional confirm dialog, or null when the form
			// has none; the caller treats null or empty as "remove the placeholder".
			private string GenerateConditionalConfirmHiddenAbstractForm()
			{
				if (HasConditionalConfirm())
				{
					StringBuilder html = new StringBuilder();
					// The control name inside the template is set before String.Format runs, then
					// {0} receives the main form variable and {1} the ConditionalConfirmDialog
					// control name.
					html.Append(String.Format(Properties.Resources.ConditionalConfirmHidden.ReplaceControlName("ConditionalConfirm"),
						Jalnora.SELDAZO.Common.Helpers.WebPanelGenHelper.MainFormVariable,
						ConditionalConfirmDialog));
					return html.ToString();                                               
				}
				return null;
			}

			// Replaces the ConditionalConfirm textblock with the generated dialog markup, or
			// deletes it when no conditional confirm exists.
			private void UpdateConditionalConfirmAbstractForm( XmlDocument xmlDocument )
			{
				var xpath = xmlDocument.CreateNavigator().Compile("//textblock[@controlName=\"ConditionalConfirm\"]");
				var divNode = xmlDocument.SelectSingleNode(xpath.Expression);
				if (divNode == null)
				{
					// As with ContentTable, the template must carry this textblock even when it
					// will only be removed.
					throw new WebPanelDesignerException("Requerido");
				}

				string conditionalConfirmationHtml = GenerateConditionalConfirmHiddenAbstractForm();

				if (String.IsNullOrEmpty(conditionalConfirmationHtml))
				{
					NodeStateHelper.RemoveNode(xpath, xmlDocument);
				}
				else
				{
					// The fragment is parsed in a scratch document because a node must belong to
					// the target document before it can be inserted there.
					XmlDocument xmlAux=new XmlDocument();

					// Parsing requires the fragment to be well-formed XML with a single root
					// element.
					xmlAux.InnerXml = conditionalConfirmationHtml;

					// ImportNode with deep set to true copies the root element and its whole
					// subtree into xmlDocument, which owns the copy.
					XmlNode importedNode = xmlDocument.ImportNode(xmlAux.DocumentElement, true);

					NodeStateHelper.ReplaceWithCopy(xpath, importedNode, xmlDocument);
				}
			}

			// Hidden items are needed when the panel opens as a pop-up, or when it holds a control
			// with an add-item action.
			private bool ShouldGenerateHiddenItemsAbstractForm()
			{
				return this.IsPopUpWindow() || ContainsSELDAZOControlWithAddItem();
			}

			// Replaces the HiddenItems textblock with the hidden support markup for filters, modal
			// windows, separators and pop-overs, or deletes it when none is needed.
			private void UpdateHiddenItemsAbstractForm( XmlDocument xmlDocument )
			{
				var xpath = xmlDocument.CreateNavigator().Compile("//textblock[@controlName=\"HiddenItems\"]");
				var divNode = xmlDocument.SelectSingleNode(xpath.Expression);
				if (divNode == null)
				{
					throw new WebPanelDesignerException("Requerido");
				}

				// When neither condition holds, the placeholder is removed and no hidden markup is
				// produced.
				if (!ShouldGenerateHiddenItemsAbstractForm())
				{
					NodeStateHelper.RemoveNode(xpath, xmlDocument);
					return;
				}

				// The pop-up check is read once and reused below for the modal window block.
				bool isModal = this.IsPopUpWindow();

				StringBuilder formHTML = new StringBuilder();

				// Fragments are appended in a fixed order: filter window, modal window, line
				// separator container, pop-over controls. A non-modal form with an add-item
				// control gets filter, separator and pop-over; a modal form without one gets
				// modal, separator and pop-over.
				if(ContainsSELDAZOControlWithAddItem())
				{

					// The filter window template is given its HiddenItems control name before the
					// main form variable fills {0}.
					formHTML.Append(String.Format(Properties.Resources.FilterWindowHidden.ReplaceControlName("HiddenItems"),
						Jalnora.SELDAZO.Common.Helpers.WebPanelGenHelper.MainFormVariable));

				}
				
				if ( isModal )
				{
					// For a modal panel, {0} receives the main form variable, {1} the ModalWindow
					// control and {2} the ModalWebComponent control.
					formHTML.Append(String.Format(Properties.Resources.ModalWindowHidden,
						Jalnora.SELDAZO.Common.Helpers.WebPanelGenHelper.MainFormVariable,
						ModalWindow, ModalWebComponent));
				}

				// Whenever this method gets this far, the line separator and context help
				// container is always included, named Table_LineSeparator_ContextHelp_Container
				// and given the LanviRaTable_Invisible class.
				formHTML.Append(Properties.Resources.LineSeparatorContextHelpHiddenHtml.ReplaceControlName("Table_LineSeparator_ContextHelp_Container" ).ReplaceControlClass("LanviRaTable_Invisible"));
	
				// Pop-over control markup comes last; GetAbstractPopOverControls supplies it.
				formHTML.Append(GetAbstractPopOverControls());

				XmlDocument xmlAux=new XmlDocument();

				// The concatenated fragments are parsed together, and only the DocumentElement of
				// the result is imported below.
				xmlAux.InnerXml = formHTML.ToString();

				XmlNode importedNode = xmlDocument.ImportNode(xmlAux.DocumentElement, true);

				// The imported element takes the place of the HiddenItems textblock found by the
				// same compiled expression.
				NodeStateHelper.ReplaceWithCopy(xpath, importedNode, xmlDocument);
			}


			#endregion



			#endregion    
        }
}
