/*
 * Builds the abstract web form markup for a web panel designer root node. GetAbstractWebForm
 * clears two per-call lists and loads an XML document from the part's model. It then runs a fixed
 * chain of update steps that fill or trim that document, and ends with cleanup passes before
 * returning the serialized XML. Hidden controls go into a "HiddenItems" textblock, which is filled
 * or removed depending on a flag. Extra HTML sections queued in htmlFormSections are parsed and
 * appended under the document root near the end of the chain.
 */
using System;
using System.Xml;
using System.Xml.XPath;
using System.Collections.Generic;
using Artech.Genexus.Common.Objects;
using Concrete = Artech.Genexus.Common.Objects.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Common.Helpers.Structure;
using Artech.Architecture.Common.Collections;
using Artech.Genexus.Common.Outputs;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Entities;
using Artech.Udm.Framework;
using Artech.Architecture.Common.Properties;
using Artech.Genexus.Common.Params;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.WebPanelBuilderGen.Procedures.Code;
using Artech.Genexus.Common.Parts.WebForm;
using LanviRa.Utils;
using Artech.Genexus.Common.Objects.WebForm;
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The attributes declare the variables, events and controls this root node contributes. Some
	// variable entries carry an {InternalName} token in their third argument. Some method entries
	// pass judgeClientCalls as true and others don't, so check the attribute list before adding a
	// similar entry. The class implements many generator interfaces, and the abstract form path
	// here is one of them.
	[VariableDef("Window", VariableVisibilityType_Enum.Hidden, "Window", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.Hidden, "Message", false)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Hidden, "TrnContext", false)]
	[VariableDef("MultiRowCurrentIndex", default(VariableVisibilityType_Enum), "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", default(VariableVisibilityType_Enum), "InCollection", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Hidden, "GridStateFilterValue", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Hidden, "ServerDateVariable", true)]
	[VariableDef("GridState", default(VariableVisibilityType_Enum), "GridState", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Hidden, "TrnContextAtt", false)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Hidden, "GridStateKey", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Hidden, "HttpRequest", false)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Hidden, "ConfirmationRequired", true)]
	[VariableDef("ConfirmationSubId", default(VariableVisibilityType_Enum), "ConfirmationSubId", true)]
	[VariableDef("ActivityListItem", default(VariableVisibilityType_Enum), "ActivityListItem", true)]
	[VariableDef("ActivityList", default(VariableVisibilityType_Enum), "ActivityList", true)]
	[VariableDef("LineSeparatorControlsList", default(VariableVisibilityType_Enum), "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Hidden, "LineSeparatorControlsListItem", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Hidden, "ControlsListItem", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Hidden, "ConfirmMessage", true)]
	[VariableDef("ContextualHelpControlsList", default(VariableVisibilityType_Enum), "ControlsList", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Hidden, "CurrentColumn", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Hidden, "AttributeName", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Hidden, "GridColumns", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Hidden, "PopOverSelectedUrl", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Hidden, "FoundColumn", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Hidden, "ColumnTitle", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Hidden, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Hidden, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Hidden, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Hidden, "GridColumnSelectedByDefault", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Hidden, "GridColumn", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Hidden, "ServerNowVariable", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Hidden, "WizardItemInCollection", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Hidden, "WizardMainSDT", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Hidden, "WizardData", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Hidden, "WizardStepCompleted", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Hidden, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Hidden, "PopOverControlsItem", true)]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Hidden, "WizardItemIndex", true)]
	[VariableDef("ActivityLogProperties")]
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]    
    [MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "Refresh")]
    [MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "Start")]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, default(MethodVisibilityType_Enum), "GlobalEvents.SELDAZO_WizardConfirm", judgeClientCalls:true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.Invisible, "'U_WizardConfirm'", judgeClientCalls:true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "PopOver_UC.ActivateComponent", judgeClientCalls:true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "PopOver_UC.ClearComponent", judgeClientCalls:true)]
    [MethodDef("StartPage", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.Invisible, "'U_StartPage'", false)]
    [MethodDef("RefreshPage", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.Invisible, "'U_RefreshPage'", false )]
    [MethodDef("OpenPage", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.Invisible, "'U_OpenPage'", false)]
    [MethodDef("ConfirmYes", MethodType_Enum.Event, default(MethodVisibilityType_Enum), "'ConfirmYes'", judgeClientCalls:true)]
    [MethodDef("ConfirmNo", MethodType_Enum.Event, default(MethodVisibilityType_Enum), "'ConfirmNo'", judgeClientCalls:true)]
    [ControlDef("ContextHelpUserControl", default(ControlType_Enum), default(ControlVisibilityType_Enum), "ContextHelpUserControl", true)]
    [ControlDef("PopOverUserControlName", default(ControlType_Enum), default(ControlVisibilityType_Enum), "PopOver_UC", true)]
    [ControlDef("PopOverWebComponent", default(ControlType_Enum), default(ControlVisibilityType_Enum), "PopOver_WC", true)]    
    [ControlDef("PopOverSection", default(ControlType_Enum), default(ControlVisibilityType_Enum), "PopOver_Section", true)]
    [ControlDef("ButtonConfirmYes", default(ControlType_Enum), default(ControlVisibilityType_Enum), "I_ButtonConfirmYes", true)]
    [ControlDef("ButtonConfirmNo", default(ControlType_Enum), default(ControlVisibilityType_Enum), "I_ButtonConfirmNo", true)]
    [ControlDef("Section_CondConf_Dialog", default(ControlType_Enum), default(ControlVisibilityType_Enum), "Section_CondConf_Dialog", true)]
    [ControlDef("Section_CondConf_DialogInner", default(ControlType_Enum), default(ControlVisibilityType_Enum), "Section_CondConf_Dialog_Inner", true)]
	[ControlDef("TableConditionalConfirm", default(ControlType_Enum), default(ControlVisibilityType_Enum), "TableConditionalConfirm", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", default(ControlType_Enum), default(ControlVisibilityType_Enum), "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("LineSeparatorUserControl", default(ControlType_Enum), default(ControlVisibilityType_Enum), "LineSeparatorUserControl", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", default(ControlType_Enum), default(ControlVisibilityType_Enum), "Table_LineSeparator_ContextHelp_Container", true)]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, ObjectDesigner.Commands.IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, LayoutNodes.IHTMLFormProcessor, IDynamicVariablesGenerator, Jalnora.SELDAZO.Common.Helpers.PopOver.IPopOverGenerator	
    {
		// Fills or removes the "HiddenItems" textblock. The document must contain at least one
		// such textblock, even when nothing hidden is generated, or this step throws and the whole
		// GetAbstractWebForm call fails.
		private void UpdateHiddenItemsAbstractForm(XmlDocument xmlDocument)
		{
			XmlNode html;
			XPathExpression xpath;
			
			// The expression is compiled only to reuse its text: every lookup below passes
			// xpath.Expression back to SelectNodes, which runs the query again each time.
			xpath = xmlDocument.CreateNavigator().Compile("//textblock[@controlName=\"HiddenItems\"]");
			
			//Get the HTML section that has the content for Hidden
			if (xmlDocument.SelectNodes(xpath.Expression).Count == 0)
			{
				// The check runs before the flag is read, so a missing textblock fails in both
				// branches.
				throw new Exception.WebPanelDesignerException("Error in GenerateTextOutput method: Hidden items were not found. Please review structure of generated XML.");
			}
			
            // On true, content goes only into the first matching textblock. On false, every
            // matching textblock is deleted, so no empty placeholder reaches the later cleanup
            // passes.
            if (ShouldGenerateHiddenItemsAbstractForm())
            {
                // When the query matches several textblocks, only index 0 receives the hidden form
                // and the others stay untouched.
                html = xmlDocument.SelectNodes(xpath.Expression)[0];
                //Generate the abstract form for invisible controls.
            
                //Will contain the resulting abstract form
			    var invisibleHiddenAbstractForm = new System.Text.StringBuilder();

                //Add the code to hide the container of line separators and contextual help
                invisibleHiddenAbstractForm.Append(this.Table_LineSeparator_ContextHelp_Container.Content.Replace("LanviRaTable", "LanviRaTable_Invisible"));
                
		        // Content is built in a fixed order: the container table (its "LanviRaTable" text
		        // swapped for "LanviRaTable_Invisible"), then the optional line separator forms,
		        // then the pop-over controls.
		        if (ShouldGenerateLineSeparatorUserControl())
		        { 
			        //Generate the line separator abstract forms and add to the invisible variable
			        invisibleHiddenAbstractForm.Append(GenerateLineSeparatorHiddenAbstractForm());
		        }

			    // Pop-over controls are appended whether or not line separators were generated.
			    invisibleHiddenAbstractForm.Append(GetAbstractPopOverControls());

                // The combined string is written into the textblock in one call, after all three
                // pieces are assembled.
                AppendContentToNode(html, invisibleHiddenAbstractForm.ToString(), xmlDocument);
            }
            
            else {
                // Every match is detached from its own parent, so textblocks nested at different
                // depths are all removed.
                foreach (XmlNode hiddenItemsNode in xmlDocument.SelectNodes(xpath.Expression))
                {
                    XmlNode parentNode = hiddenItemsNode.ParentNode;
                    parentNode.RemoveChild(hiddenItemsNode);
                }
            }
		}

		// Appends each queued HTML section as a new last child of the document root, in list
		// order. If the list is empty, the document is left unchanged.
		private void UpdateHtmlFormSections(XmlDocument xmlDocument)
		{
			foreach (string htmlFormSection in htmlFormSections)
			{
				XmlDocument newDoc = new XmlDocument();
				// Each entry must be well-formed XML with a single root element, or LoadXml throws
				// an XmlException and the whole form generation stops.
				newDoc.LoadXml(htmlFormSection);

				// ImportNode is required because XmlNode.AppendChild rejects a node that belongs
				// to another XmlDocument. The deep flag copies the section's whole subtree, not
				// just its root element.
				XmlNode html = xmlDocument.ImportNode(newDoc.DocumentElement, true);
				// The section goes under the root element, not into any particular table, so its
				// placement is after all existing top-level content.
				xmlDocument.DocumentElement.AppendChild(html);
			}
		}

        // Steps run in order against one shared XmlDocument, and each step sees the changes made
        // by earlier ones. Cleanup runs last, so it also covers the appended HTML sections.
        public string GetAbstractWebForm(WebFormPart webFormPart)
        {
			// Both lists are instance fields, so they are recreated on each call. Without this,
			// entries from a previous generation would leak into the next one.
			NonDeletableTables = new List< string>();
            // Whatever the steps between here and UpdateHtmlFormSections add to this list gets
            // appended to the root in that step.
            htmlFormSections = new List<string>();
            // The base XML comes from the part's model and must already contain the "HiddenItems"
            // textblock that UpdateHiddenItemsAbstractForm requires.
            XmlDocument xmlDocument = GetAbstractXML(webFormPart.Model);
            UpdateTitleAbstractForm(xmlDocument);
            UpdateErrorViewerAbstractForm(xmlDocument);
            UpdateChildrenContentAbstractForm(xmlDocument, webFormPart);
            UpdateHiddenItemsAbstractForm(xmlDocument);
            UpdateConditionalConfirmAbstractForm(xmlDocument);
            UpdateHtmlFormSections(xmlDocument);
            // The three cleanup passes come after every content step, so they run on the final
            // structure rather than on placeholders that later steps would fill or remove.
            CleanupDisposableCells(xmlDocument);
            CleanupEmptyRows(xmlDocument);
            CleanupRedundantTables(xmlDocument);
    
            // InnerXml serializes the whole document, root element included, as a single string.
            return xmlDocument.InnerXml;
        }
	}
}
