/*
 * Builds the markup for a web panel's form by cloning the form of the assigned layout object and
 * filling its marked DIV placeholders. The title, error viewer and conditional confirm dialog are
 * each inserted or have their placeholder passed to the removal helper, depending on node
 * settings. Markup from every child node that generates web forms goes into the data placeholder,
 * and a contextual help user control goes into the hidden items placeholder when any variable
 * carries help text. Each fragment is built as a string, parsed into its own XmlDocument and
 * inserted with InsertGridIntoXML, and the finished copy is returned as a string.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Runtime.CompilerServices;

using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Collections;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.Genexus.Common.Parts.SDT;

using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Properties;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common;

using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Helpers;

using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.Common.Properties;
using Jalnora.SELDAZO.Common.UDM.Values;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The ControlDef, MethodDef and VariableDef attributes declare named controls, events and
	// variables for the node; GetWebForm later reads values under several of the same keys, such
	// as ConditionalConfirmDialog, ConfirmMessage, ConfirmYes and ContextualHelpControlsList, to
	// name elements of the generated form.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), CaptionProperties = "Title", InternalNameVisible = false)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.SingleInstance, ControlVisibilityType_Enum.Null, "PopOver_WC", true)]
    [ControlDef("ModalWindow", ControlType_Enum.SingleInstance, ControlVisibilityType_Enum.Null, "K2BT_ModalWindow", true)]
    [ControlDef("ModalWebComponent", ControlType_Enum.SingleInstance, ControlVisibilityType_Enum.Null, "K2BT_ModalWindowComponent", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.SingleInstance, ControlVisibilityType_Enum.Null, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("PopOverSection", ControlType_Enum.SingleInstance, ControlVisibilityType_Enum.Null, "PopOver_Section", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.SingleInstance, ControlVisibilityType_Enum.Null, "PopOver_UC", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.SingleInstance, ControlVisibilityType_Enum.Null, "ContextHelpUserControl", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.SingleInstance, ControlVisibilityType_Enum.Null, "LineSeparatorUserControl", true)]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.SingleInstance, ControlVisibilityType_Enum.Null, "K2BT_ConfirmDialog", true)]
	
	[MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Null, "'ConfirmYes'", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Null, "'ConfirmNo'", true)]
    [MethodDef("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.Null, "K2BT_ConfirmDialog.OnOKClicked", true)]
    [MethodDef("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Null, "K2BT_ConfirmDialog.OnCancelClicked", true)]
    
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.System, "Refresh", false)]
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.System, "Start", false)]
	
    [VariableDef("WizardData", VariableVisibilityType_Enum.WithSet, "WizardData", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.WithSet, "GridStateFilterValue", true)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.WithSet, "TrnContextAtt", false)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.WithSet, "GridStateKey", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.ReadOnly, "GridState", true)]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.WithSet, "SavedGridView", true)]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("ActivityLogProperty")]
    
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.WithSet, "WizardItemIndex", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.WithSet, "WizardStepCompleted", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.WithSet, "WizardMainSDT", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.WithSet, "WizardItemInCollection", true)]
    
    [VariableDef("TrnContext", VariableVisibilityType_Enum.WithSet, "TrnContext", false)]
    
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.WithSet, "ServerNowVariable", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.WithSet, "ServerDateVariable", true)]
    
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.ReadOnly, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.WithSet, "ControlsListItem", true)]
    
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.WithSet, "ConfirmMessage", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.ReadOnly, "ConfirmationSubId", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.WithSet, "ConfirmationRequired", true)]
    
    [VariableDef("ActivityList", VariableVisibilityType_Enum.ReadOnly, "ActivityList", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.ReadOnly, "ActivityListItem", true)]
	
    [MethodDef("StartPage", MethodType_Enum.WebForm, MethodVisibilityType_Enum.ReadOnly, "'U_StartPage'", false)]
    [MethodDef("OpenPage", MethodType_Enum.WebForm, MethodVisibilityType_Enum.ReadOnly, "'U_OpenPage'", false)]
    [MethodDef("RefreshPage", MethodType_Enum.WebForm, MethodVisibilityType_Enum.ReadOnly, "'U_RefreshPage'", false)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.WebForm, MethodVisibilityType_Enum.ReadOnly, "'U_WizardConfirm'", true)]
    
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Null, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.System, "GlobalEvents.K2BT_ModalConfirmed", true)]
    [MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.System, "GlobalEvents.K2BT_ModalCancelled", true)]
    [MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.System, "K2BT_ModalWindow.OnClose", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.System, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.System, "PopOver_UC.ClearComponent", true)]
	
	[VariableDef("InCollection", VariableVisibilityType_Enum.ReadOnly, "InCollection", true)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.ReadOnly, "MultiRowCurrentIndex", true)]
    
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.ReadOnly, "LineSeparatorControlsList", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.WithSet, "LineSeparatorControlsListItem", true)]
	
	[VariableDef("Window", VariableVisibilityType_Enum.WithSet, "Window", false)]
	
	[VariableDef("Message", VariableVisibilityType_Enum.WithSet, "Message", false)]
	
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.WithSet, "HttpRequest", false)]
	
	[VariableDef("Guid")]
    [VariableDef("Session")]
    [VariableDef("OutFile")]
	
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.WithSet, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.WithSet, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.WithSet, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.WithSet, "GridColumnSelectedByDefault", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.WithSet, "GridColumn", true)]
    [VariableDef("GridConfiguration", VariableVisibilityType_Enum.WithSet, "GridConfiguration", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.WithSet, "CurrentColumn", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.WithSet, "GridColumns", true)]
	
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.WithSet, "ModalWindowOrigin", true)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.WithSet, "ModalEventReturnValues", true)]
    [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.WithSet, "ModalEventProgramName", true)]
    
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.WithSet, "PopOverSelectedUrl", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.WithSet, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.WithSet, "PopOverControlsItem", true)]
	
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.WithSet, "FoundColumn", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.WithSet, "ColumnTitle", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.WithSet, "AttributeName", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator,IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		/// <summary>
		/// Gets the web form contents.
		/// </summary>
		/// <param name="webFormPart">The web form part.</param>
		/// <returns>The web form contents.</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
        public string GetWebForm(WebFormPart webFormPart)
        {
            // A layout object is a precondition, because the whole output is built from its form;
            // without one nothing can be generated and an exception is thrown.
            if (LayoutObject == null)
                throw new WebPanelDesignerException(MsgGetText("NodesCommon_LayoutShouldExist"));

            // A missing layout form raises the same message as a missing layout object, while a
            // layout whose form uses an HTML template is rejected with a separate message, since
            // only a form document can be cloned and searched by DIV id.
            WebFormPart layoutWebForm = WebFormsHelper.GetLayoutWebForm(LayoutObject.Model, DesignerPart.KBObject);
            if (layoutWebForm == null)
				throw new WebPanelDesignerException(MsgGetText("NodesCommon_LayoutShouldExist"));
			else if (layoutWebForm.HasHTMLTemplate)
				throw new WebPanelDesignerException(MsgGetText("NodesCommon_LayoutObjectHTMLTemplate"));

            // The deep clone keeps the layout object's own document unchanged; every later
            // insertion and removal acts only on this copy.
            XmlDocument transformedContents = (XmlDocument)layoutWebForm.Document.CloneNode(true);

            // An empty or null Title produces no title text block, and the separate placeholder
            // whose id ends in Delete is passed to the removal helper instead.
            if (!string.IsNullOrEmpty(Title))
			{
                XmlDocument newTitle = new XmlDocument();
                // LoadXml throws when the string is not well-formed XML with a single root
                // element, so each fragment produced by the WebForm helpers must form one complete
                // element.
                newTitle.LoadXml(WebForm.TextBlock("ED_TB_Title", "TextBlock_Title", Title));
				// The last argument is true for the title and the error viewer, and false for the
				// confirm dialog, data and hidden items insertions further down.
				InsertGridIntoXML("//DIV[@id=\"SELDAZOSection_TitleContainer\"]", newTitle, transformedContents, true);
			}
			else
			{
				// The id used here differs from the insertion target above (it carries a Delete
				// suffix), so the layout is expected to provide both placeholders.
				RemovePlaceholderCellIfNoContentMethod("//DIV[@id=\"SELDAZOSection_TitleContainerDelete\"]", transformedContents);
			}

			// The error viewer follows the same pattern as the title: insert into the container
			// when NeedErrorView is set, otherwise hand the Delete-suffixed placeholder to the
			// removal helper.
			if (NeedErrorView)
			{
                XmlDocument newErrorContainer = new XmlDocument();
                newErrorContainer.LoadXml(WebForm.ErrorViewer("ErrorViewer", "ErrorViewer"));
				InsertGridIntoXML("//DIV[@id=\"SELDAZOSection_ErrorViewerContainer\"]", newErrorContainer, transformedContents, true);
			}
			else
			{
				RemovePlaceholderCellIfNoContentMethod("//DIV[@id=\"SELDAZOSection_ErrorViewerContainerDelete\"]", transformedContents);
			}

            // The confirm dialog is built only when HasConditionalConfirm reports true; otherwise
            // its placeholder, which uses the same id as the insertion target, is passed to the
            // removal helper.
            if (this.HasConditionalConfirm())
            {
                // The cast assumes the designer part is a FormDesignerPart and throws
                // InvalidCastException otherwise; the settings supply the text and type of the Yes
                // and No buttons.
                WebPanelDesignerSettings designerSettings = ((FormDesignerPart)DesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
                StringBuilder confirmDialogOutput = new StringBuilder();

                // The dialog is nested as a table, then one centered row and cell, then three
                // sections (outer dialog, inner dialog, buttons); the closing calls further down
                // must come in reverse order or LoadXml will reject the markup.
                confirmDialogOutput.Append(WebForm.BeginTable((string)GetPropertyValue("ConditionalConfirmDialog"), "Table_ConditionalConfirm"));
                confirmDialogOutput.Append("<TR align=\"center\" valign=\"middle\"><TD>");

                // The confirmation sub id variable is placed in the dialog with visibility set to
                // false.
                Dictionary<string, object> properties = new Dictionary<string, object>();
                properties.Add("visible", false);
                confirmDialogOutput.Append(WebForm.Variable((string)GetPropertyValue("ConfirmationSubId"), string.Empty, null, properties));

                // A fresh dictionary is created so that the message field gets only ReadOnly and
                // does not also inherit the visible=false setting used for the hidden variable.
                properties = new Dictionary<string, object>();
                properties.Add("ReadOnly", true);

                confirmDialogOutput.Append(WebForm.BeginSection("Section_CondConf_Dialog", "Section_CondConf_Dialog"));
                confirmDialogOutput.Append(WebForm.BeginSection("Section_CondConf_DialogInner", "Section_CondConf_DialogInner"));
                confirmDialogOutput.Append(WebForm.Variable((string)GetPropertyValue("ConfirmMessage"), "Attribute_ConditionalConfirm", null, properties));
                confirmDialogOutput.Append(WebForm.BeginSection("ConditionalConfirmButtons", "Section_CondConf_Buttons"));
                
                // Each button is bound to the event name read from the ConfirmYes or ConfirmNo
                // property, with caption and button type taken from the designer settings.
                confirmDialogOutput.Append(WebForm.Button("I_ButtonConfirmYes", designerSettings.YesButtonText, designerSettings.YesButtonType, (string)GetPropertyValue("ConfirmYes")));
                confirmDialogOutput.Append(WebForm.Button("I_ButtonConfirmNo", designerSettings.NoButtonText, designerSettings.NoButtonType, (string)GetPropertyValue("ConfirmNo")));

                // These three EndSection calls close, in order, the buttons section, the inner
                // dialog section and the outer dialog section opened above.
                confirmDialogOutput.Append(WebForm.EndSection());
                confirmDialogOutput.Append(WebForm.EndSection());
                confirmDialogOutput.Append(WebForm.EndSection());
                confirmDialogOutput.Append("</TD></TR>");
                confirmDialogOutput.Append(WebForm.EndTable());

                XmlDocument newConditionalConfirm = new XmlDocument();
                newConditionalConfirm.LoadXml(confirmDialogOutput.ToString());
                // The whole dialog is parsed as one document rooted at the table and placed into
                // the ConditionalConfirm placeholder.
                InsertGridIntoXML("//DIV[@id=\"SELDAZOSection_ConditionalConfirm\"]", newConditionalConfirm, transformedContents, false);
            }
            else
                RemovePlaceholderCellIfNoContentMethod("//DIV[@id=\"SELDAZOSection_ConditionalConfirm\"]", transformedContents);

            // The layout must contain the AllGridContainer DIV; a layout without it is rejected
            // here, before any child markup is generated.
            if (transformedContents.SelectSingleNode("//DIV[@id=\"SELDAZOSection_AllGridContainer\"]") == null)
                throw new WebPanelDesignerException(MsgGetText("NodesCommon_AllGridContainerShouldExist"));
            RemovePlaceholderCellIfNoContentMethod("//DIV[@id=\"SELDAZOSection_AllGridContainer\"]", transformedContents);

			// LoadXml accepts only one root element, so the output of all children is collected
			// between a single BeginSection and EndSection instead of being parsed child by child.
			StringBuilder gridBuilder = new StringBuilder(); 
            gridBuilder.Append(WebForm.BeginSection());
            // Children are visited in their stored order, and that order becomes the order of
            // their markup in the form; children that do not implement IWebFormGenerator add
            // nothing.
            foreach (BaseDesignerNode node in Children)
            {
				if (node is IWebFormGenerator)
                {
					// Every child receives the same webFormPart, and its returned string is
					// appended unparsed, so each child's markup must be valid inside the enclosing
					// section.
					gridBuilder.Append(((IWebFormGenerator)node).GetWebForm(webFormPart));
				}
			}
            gridBuilder.Append(WebForm.EndSection());

			XmlDocument newDataList = new XmlDocument();
            newDataList.LoadXml(gridBuilder.ToString());
			// All child markup lands in the DataGen placeholder; with no generating children this
			// still inserts an empty section.
			InsertGridIntoXML("//DIV[@id=\"SELDAZOSection_DataGen\"]", newDataList, transformedContents, false);

            // The builder is replaced rather than cleared, and the hidden items are collected
            // inside their own section in the same way.
            gridBuilder = new StringBuilder();
            XmlDocument hiddenItems = new XmlDocument();
            gridBuilder.Append(WebForm.BeginSection());

            #region Check if OptimizeContextualHelp
            // The cast to IEnumerable<BaseDesignerNode> gives both queries a common element type
            // so Union can combine plain variables and SDT variables whose ContextualHelpValue is
            // not empty.
            IEnumerable<BaseDesignerNode> variablesWithContextualHelpValue = ((IEnumerable<BaseDesignerNode>)this.SelectElements<VariableNode>("//Variable[@ContextualHelpValue!=\"\"]")).Union(this.SelectElements<SDTVariableNode>("//SDTVariable[@ContextualHelpValue!=\"\"]"));
            // Any stops at the first match, so one variable with help text is enough to add the
            // control; with none, the hidden items section stays empty but is still inserted.
            if (variablesWithContextualHelpValue.Any())
            { 
                // One contextual help user control is added, bound to the name read from the
                // ContextualHelpControlsList property, however many variables carry help text.
                gridBuilder.Append(WebForm.UserControl("I_ContextualHelpUserContol", (string)GetPropertyValue("ContextualHelpControlsList")));
            }
            #endregion // Check if OptimizeContextualHelp

            gridBuilder.Append(WebForm.EndSection());
            hiddenItems.LoadXml(gridBuilder.ToString());
            // The hidden items section is inserted into its placeholder in the same way as the
            // data section.
            InsertGridIntoXML("//DIV[@id=\"SELDAZOSection_HiddenItemsContainer\"]", hiddenItems, transformedContents, false);
            
            // The result is the serialized clone including every insertion and removal made above;
            // the layout object's document itself is left as it was.
            return transformedContents.OuterXml;
		}        
    }
}
