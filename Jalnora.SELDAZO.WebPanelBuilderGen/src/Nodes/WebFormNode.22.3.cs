/*
 * Fills in an abstract web form template, held as an XmlDocument, for the root web panel node.
 * Each Update method finds a placeholder element by its controlName attribute through an XPath
 * expression. It then removes that element, fills it with generated markup, or throws
 * WebPanelDesignerException when the placeholder is not in the template. The document is changed
 * in place, so later steps see the edits of earlier ones. The class attributes declare the
 * variables, controls and methods that the node contributes to the generated object.
 */
using System;
using System.Text;
using System.Xml;
using System.Xml.XPath;

using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.Helpers;
using LanviRa.Resources;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Registers the node kind "WebForm" with the designer, including its icon and the Title
    // caption property, and declares every variable, control and method the generated web panel
    // carries. Where a later string argument is given it holds the generated name, and some of
    // those names contain an {InternalName} placeholder.
    [NodeDefinition( "WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof( LanviRa.Resources.Icons ), InternalNameVisible = false, CaptionProperties = "Title" )]
    [VariableDef( "StepCompleted", VariableVisibilityType.Private, "WizardStepCompleted" )]
    [VariableDef( "PopOverSelectedUrl", VariableVisibilityType.Private, "PopOverSelectedUrl" )]
    [VariableDef( "FoundColumn", VariableVisibilityType.Private, "FoundColumn" )]
    [VariableDef( "PopOverControlsSDTItem", VariableVisibilityType.Private, "PopOverControlsItem" )]
    [VariableDef( "ModalWindowOrigin" , VariableVisibilityType.Private, "ModalWindowOrigin")]
    [VariableDef( "MultipleFilterItem", VariableVisibilityType.Private, "MultipleFilterItem_{InternalName}" )]
    [VariableDef( "GridColumns", VariableVisibilityType.Private, "GridColumns")]
	[VariableDef("ActivityLogProperties" )]
    [VariableDef( "CurrentColumn", VariableVisibilityType.Private, "CurrentColumn")]
    [VariableDef( "AttributeName", VariableVisibilityType.Private, "AttributeName" )]
    [VariableDef( "WizardItemInCollection", VariableVisibilityType.Private, "WizardItemInCollection")]
    [VariableDef( "WizardItemIndex", VariableVisibilityType.Private, "WizardItemIndex" )]
    [VariableDef( "SavedGridView", VariableVisibilityType.Private, "SavedGridView" )]
    [VariableDef("Session" )]
    [VariableDef( "ColumnTitle", VariableVisibilityType.Private, "ColumnTitle")]
    [VariableDef("ActivityLogProperty" )]
	[VariableDef("Guid" )]
    [VariableDef("OutFile" )]
    [VariableDef( "K2BFilterValuesSDTItem", VariableVisibilityType.Private, "K2BFilterValuesSDTItem_{InternalName}" )]
    [VariableDef( "WizardMainSDT", VariableVisibilityType.Private, "WizardMainSDT" )]
    [ControlDef("ModalWebComponent", ControlType.WebUserControl, ControlVisibilityType.Hidden, "K2BT_ModalWindowComponent")] 
    [VariableDef( "SelectedByDefault", VariableVisibilityType.Private, "GridColumnSelectedByDefault" )]
    [VariableDef( "GridConfiguration", VariableVisibilityType.Private, "GridConfiguration" )]
    [VariableDef( "K2BFilterValuesSDT", VariableVisibilityType.Private, "K2BFilterValuesSDT_{InternalName}" )]
    [VariableDef("GridColumn", VariableVisibilityType.Private, "GridColumn" )] 
    [ControlDef( "ModalWindow", ControlType.WebUserControl, ControlVisibilityType.Hidden, "K2BT_ModalWindow" )]  
    [MethodDef("TransactionConfirmedGlobalEvent", MethodType.FormMethod, MethodVisibilityType.Public, "GlobalEvents.K2BT_ModalConfirmed")]
    [MethodDef("ModalCancelledGlobalEvent", MethodType.FormMethod, MethodVisibilityType.Public, "GlobalEvents.K2BT_ModalCancelled")]
    [MethodDef("PopOverClearComponent", MethodType.FormMethod, MethodVisibilityType.Public, "PopOver_UC.ClearComponent")]
    [MethodDef("UserWizardConfirm", MethodType.EventMethod, MethodVisibilityType.Hidden, @"'U_WizardConfirm'")]
    [MethodDef("PopOverActivateComponent", MethodType.FormMethod, MethodVisibilityType.Public, "PopOver_UC.ActivateComponent")]
    [MethodDef("ModalWindowCloseEvent", MethodType.FormMethod, MethodVisibilityType.Public, "K2BT_ModalWindow.OnClose")]  
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType.LocalPublic, "ControlsList")]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType.Private, "ControlsListItem")]
    [VariableDef("ConfirmMessage", VariableVisibilityType.Private, "ConfirmMessage")]
    [ControlDef("ConditionalConfirmDialog", ControlType.WebUserControl, ControlVisibilityType.Hidden, "K2BT_ConfirmDialog")]
    [VariableDef("ConfirmationSubId", VariableVisibilityType.LocalPublic, "ConfirmationSubId")]
    [MethodDef("GlobalWizardConfirm", MethodType.FormMethod, MethodVisibilityType.LocalPublic, "GlobalEvents.K2B_WizardConfirm")]
    [VariableDef("ConfirmationRequired", VariableVisibilityType.Private, "ConfirmationRequired")]
    [MethodDef("OpenPage", MethodType.EventMethod, MethodVisibilityType.Hidden, @"'U_OpenPage'" , false ) ]
    [VariableDef("ActivityListItem", VariableVisibilityType.LocalPublic, "ActivityListItem")]
    [MethodDef("Refresh", MethodType.FormMethod, MethodVisibilityType.Public, "Refresh", false)]
    [VariableDef("ActivityList", VariableVisibilityType.LocalPublic, "ActivityList")]
    [MethodDef("StartPage", MethodType.EventMethod, MethodVisibilityType.Hidden, @"'U_StartPage'", false ) ]  
    [MethodDef("ConfirmNo", MethodType.FormMethod, MethodVisibilityType.LocalPublic, "'ConfirmNo'")]
    [MethodDef("ConfirmYes", MethodType.FormMethod, MethodVisibilityType.LocalPublic, "'ConfirmYes'")]
    [MethodDef("ConfirmDialogCancel", MethodType.FormMethod, MethodVisibilityType.LocalPublic, "K2BT_ConfirmDialog.OnCancelClicked")]
    [MethodDef("RefreshPage", MethodType.EventMethod, MethodVisibilityType.Hidden, @"'U_RefreshPage'", false)]
    [MethodDef("ConfirmDialogOK", MethodType.FormMethod, MethodVisibilityType.LocalPublic, "K2BT_ConfirmDialog.OnOKClicked")]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType.LocalPublic, "LineSeparatorControlsList")]	
    [ControlDef("PopOverWebComponent", ControlType.WebUserControl, ControlVisibilityType.Hidden, "PopOver_WC")]
    [MethodDef("Start", MethodType.FormMethod, MethodVisibilityType.Public, "Start", false)]
    [ControlDef("PopOverUserControlName", ControlType.WebUserControl, ControlVisibilityType.Hidden, "PopOver_UC")]
    [VariableDef("GridState", VariableVisibilityType.LocalPublic, "GridState")]  
    [ControlDef("PopOverSection", ControlType.WebUserControl, ControlVisibilityType.Hidden, "PopOver_Section")]
    [VariableDef("ModalEventProgramName", VariableVisibilityType.Private, "ModalEventProgramName")]
    [VariableDef("WizardData", VariableVisibilityType.Private, "WizardData" )]
    [VariableDef("ModalEventReturnValues", VariableVisibilityType.Private, "ModalEventReturnValues")]
    [VariableDef("ServerNowVariable", VariableVisibilityType.Private, "ServerNowVariable")]
    [VariableDef("GridStateFilterValue", VariableVisibilityType.Private, "GridStateFilterValue")]
    [VariableDef("ServerDateVariable", VariableVisibilityType.Private, "ServerDateVariable")]
    [VariableDef("GridStateKey", VariableVisibilityType.Private, "GridStateKey")]
    [ControlDef("ContextHelpUserControl", ControlType.WebUserControl, ControlVisibilityType.Hidden, "ContextHelpUserControl")]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType.WebUserControl, ControlVisibilityType.Hidden, "Table_LineSeparator_ContextHelp_Container")]
    [VariableDef("HttpRequest", VariableVisibilityType.Private, "HttpRequest", false)]
    [ControlDef("LineSeparatorUserControl", ControlType.WebUserControl, ControlVisibilityType.Hidden, "LineSeparatorUserControl")]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType.Private, "LineSeparatorControlsListItem")]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType.LocalPublic, "MultiRowCurrentIndex")]	
    [VariableDef("TrnContext", VariableVisibilityType.Private, "TrnContext", false)]
    [VariableDef("TrnContextAtt", VariableVisibilityType.Private, "TrnContextAtt", false)]
    [VariableDef("Message", VariableVisibilityType.Private, "Message", false)]
    [VariableDef("InCollection", VariableVisibilityType.LocalPublic, "InCollection")]
    [VariableDef("Window", VariableVisibilityType.Private, "Window", false)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType.Private, "PopOverControls" )]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, 
        IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, 
        IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator,
        INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {

		// Does nothing when NeedErrorView is true, and in that case it does not check whether the
		// template has a viewer. When the flag is false, every errorviewer element named
		// K2BErrorViewer is removed.
		private void UpdateErrorViewerAbstractForm(XmlDocument xmlDocument)
		{
			if ( !NeedErrorView )
			{
				XPathExpression xPathExpressionErrorViewer;
				// The compiled expression's text is reused both for the presence check and for the
				// removal, so the two always match the same elements.
				xPathExpressionErrorViewer = XPathExpression.Compile("//errorviewer[@controlName=\"K2BErrorViewer\"]");

				// A template that lacks the viewer is reported as an error here, rather than the
				// removal below silently matching nothing.
				if ( xmlDocument.SelectNodes( xPathExpressionErrorViewer.Expression ).Count == 0 )
					throw new WebPanelDesignerException( Resources.CannotFindNodeXPath );

				XmlHelpers.RemoveNodes( xPathExpressionErrorViewer, xmlDocument );
			}
		}


        // Replaces the inner XML of the element named ContentTable with the HTML that the child
        // nodes generate. The element must exist, or the method throws before any child is asked
        // for output.
        private void UpdateChildrenContentAbstractForm(XmlDocument xmlDocument, WebFormPart webFormPart)
		{
			XPathExpression xPathExpressionContent;
			XmlNode contentNode = null;

			xPathExpressionContent = XPathExpression.Compile("//table[@controlName=\"ContentTable\"]");

			contentNode = xmlDocument.SelectSingleNode( xPathExpressionContent.Expression );

			if ( contentNode == null )
				throw new WebPanelDesignerException( Resources.CannotFindNodeXPath );

			StringBuilder nodeContent = new StringBuilder();
			// Fragments follow the order of Children, and any child that does not implement
			// IAbstractWebFormGenerator adds nothing.
			foreach( BaseDesignerNode baseDesignerNode in Children )
			{
				if ( baseDesignerNode is IAbstractWebFormGenerator )
				{
                    // A newline goes only between fragments, so there is no leading separator.
                    // Because the check is on the buffer length, a first fragment that is empty
                    // means the next fragment also gets no newline. For example, with fragments
                    // "", "<a/>" and "<b/>", the result is "<a/>" followed by a newline and
                    // "<b/>".
                    if (nodeContent.ToString().Length > 0)
					    nodeContent.Append(Environment.NewLine );
					nodeContent.Append( ( ( IAbstractWebFormGenerator )baseDesignerNode ).GenerateHTML( webFormPart ) );
				}
			}

			// Setting InnerXml parses the joined text as XML, so malformed markup from any child
			// throws an XmlException at this point. With no generating children, the table is left
			// empty.
			contentNode.InnerXml = nodeContent.ToString();

			// The edited node is handed to ReplaceNodes together with the same expression that
			// found it.
			XmlHelpers.ReplaceNodes( xPathExpressionContent, contentNode, xmlDocument );
            
		}


        // Returns the hidden-item markup built for this node and its ConditionalConfirmDialog
        // control only when HasConditionalConfirm is true. Otherwise it returns null, which the
        // caller reads as a request to drop the placeholder.
        private string GenerateConditionalConfirmHiddenAbstractForm()
        {
            if (HasConditionalConfirm())
            {
                StringBuilder hidden = new StringBuilder();				
                hidden.Append( GenerateConditionalConfirmHiddenItems( this, ConditionalConfirmDialog ) );
                return hidden.ToString();
            }
            return null;
        }


        // The ConditionalConfirm textblock must be in the template whether or not a conditional
        // confirm is configured. The check runs before either branch, so a missing placeholder
        // always throws.
        private void UpdateConditionalConfirmAbstractForm(XmlDocument xmlDocument)
        {
            string hidden;
            XPathExpression xPathExpressionConfirmMessage;
            hidden = GenerateConditionalConfirmHiddenAbstractForm();

            xPathExpressionConfirmMessage = XPathExpression.Compile( "//textblock[@controlName=\"ConditionalConfirm\"]" );

            if ( xmlDocument.SelectNodes( xPathExpressionConfirmMessage.Expression ).Count == 0 )
                throw new WebPanelDesignerException( Resources.CannotFindNodeXPath );

            // A null or empty result removes every matching textblock from the template.
            if ( string.IsNullOrEmpty( hidden ) )
            {
                XmlHelpers.RemoveNodes( xPathExpressionConfirmMessage, xmlDocument );
            }
            else
            {
                // The markup is parsed in its own document, so it must be well formed with exactly
                // one root element, or LoadXml throws.
                XmlDocument nodeDoc = new XmlDocument();

                nodeDoc.LoadXml( hidden );

                // The parsed element is deep-copied into the target document with ImportNode,
                // because a node owned by one XmlDocument cannot be inserted into another.
                XmlNode item = xmlDocument.ImportNode( nodeDoc.DocumentElement, true );

                XmlHelpers.ReplaceNodes( xPathExpressionConfirmMessage, item, xmlDocument );
            }
        }

        // Returns true when NoAuthorization is set or when ContainsK2BControlWithAddItem reports a
        // match. Because || short-circuits, the control search is skipped whenever NoAuthorization
        // is already true.
        private bool ShouldGenerateHiddenItemsAbstractForm()
        {
            return NoAuthorization || ContainsK2BControlWithAddItem();
        }

    }
}
