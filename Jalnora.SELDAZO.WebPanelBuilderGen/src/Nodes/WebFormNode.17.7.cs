/*
 * Builds the HTML web form of a web panel root node by filling a layout template. GetWebForm first
 * gathers the HTML of child nodes through GetChildrenWebForms. It then builds a block of hidden
 * container markup: the modal window, the confirm dialog buttons, the contextual help control and
 * the confirmation variable. Next it loads the template document and inserts these fragments into
 * DIVs located by id. Optional regions (title, error viewer, conditional confirm) are filled when
 * needed and otherwise passed to XmlReplaceText. The attribute lists on the class declare the
 * variables, controls and events that these methods look up by key through GetPropertyValue and
 * ControlInfo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml;
using System.Text;
using Artech.Architecture.Common.Entities;
using Artech.Architecture.UI.Framework.Design;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Entities.Variables;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.SELDAZO_Web_Common;
using LanviRa.Resources;
using HtmlStringGenerator = Artech.Genexus.Common.Helpers.WebForm;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Entities.WebForm;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Model = Jalnora.SELDAZO.WebPanelBuilderGen.Composition.Model;
using Jalnora.SELDAZO.WebPanelBuilderGen.State;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Exception = Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Utils;
using Jalnora.SELDAZO.Common;



namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	#region VariableAttributes
	// Variable declarations for this node; the keys ConfirmMessage and ConfirmationSubId, read
	// below through GetPropertyValue, are declared here, and the multiple filter entries carry an
	// {InternalName} placeholder in their names.
	[VariableDef("OutFile")]
	[VariableDef("GridActiveState")]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Internal, "PopOverControls", true)]
	[VariableDef("Session")]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("Guid")]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Internal, "PopOverControlsItem", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.Internal, "GridConfiguration", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Internal, "CurrentColumn", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Internal, "AttributeName", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Internal, "PopOverSelectedUrl", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Internal, "FoundColumn", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Internal, "GridColumns", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Internal, "WizardItemInCollection", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Internal, "WizardMainSDT", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Internal, "WizardStepCompleted",true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.Internal, "SavedGridView", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Internal, "WizardItemIndex", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Internal, "GridStateFilterValue", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Internal, "GridStateKey", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Internal, "WizardData", true)]

	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Internal, "TrnContextAtt")]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Internal, "TrnContext")]
	[VariableDef("ServerDateVariable",VariableVisibilityType_Enum.Internal, "ServerDateVariable", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Internal, "ServerNowVariable", true)]

	[VariableDef("Message", VariableVisibilityType_Enum.Internal, "Message")]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Internal, "ControlsListItem", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Internal, "HttpRequest")]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Internal, "LineSeparatorControlsListItem", true)]

	[VariableDef("Window", VariableVisibilityType_Enum.Internal, "Window")]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Internal, "ConfirmMessage", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Internal, "ConfirmationRequired", true)]

	//Multiple Filters variables
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Internal, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Internal, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Internal, "MultipleFilterItem_{InternalName}", true)]

	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Internal, "ColumnTitle", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Internal, "GridColumnSelectedByDefault", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Internal, "GridColumn", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Internal, "ModalWindowOrigin", true)]
	
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Internal, "ModalEventReturnValues", true)]

	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Internal, "ModalEventProgramName", true)]
	
	#endregion

	#region ControlAttributes

	[ControlDef("ModalWebComponent", ControlType_Enum.Flat, ControlVisibilityType_Enum.Public, "K2BT_ModalWindowComponent",  true)]

	[ControlDef("ModalWindow", ControlType_Enum.Flat, ControlVisibilityType_Enum.Public, "K2BT_ModalWindow", true)]

	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.Flat, ControlVisibilityType_Enum.Public, "K2BT_ConfirmDialog", true)]

	[ControlDef("PopOverSection", ControlType_Enum.Flat, ControlVisibilityType_Enum.Public, "PopOver_Section", true)]

	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Flat, ControlVisibilityType_Enum.Public, "LineSeparatorUserControl", true)]

	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Flat, ControlVisibilityType_Enum.Public, "Table_LineSeparator_ContextHelp_Container", true)]

	[ControlDef("ContextHelpUserControl", ControlType_Enum.Flat, ControlVisibilityType_Enum.Public, "ContextHelpUserControl", true)]

	[ControlDef("PopOverUserControlName", ControlType_Enum.Flat, ControlVisibilityType_Enum.Public, "PopOver_UC", true)]

	[ControlDef("PopOverWebComponent", ControlType_Enum.Flat, ControlVisibilityType_Enum.Public, "PopOver_WC", true)]

	#endregion

	#region MethodAttributes

	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.EventBased, MethodVisibilityType_Enum.Protected, "K2BT_ModalWindow.OnClose", true)]

	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.EventBased, MethodVisibilityType_Enum.Protected, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.EventBased, MethodVisibilityType_Enum.Protected, "GlobalEvents.K2BT_ModalCancelled", true)]


	[MethodDef("GlobalWizardConfirm", MethodType_Enum.EventBased, MethodVisibilityType_Enum.Public, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.UserBased, MethodVisibilityType_Enum.Internal, "'U_WizardConfirm'", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.EventBased, MethodVisibilityType_Enum.Protected, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.EventBased, MethodVisibilityType_Enum.Protected, "PopOver_UC.ClearComponent", true)]

	[MethodDef("ConfirmYes", MethodType_Enum.EventBased, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.EventBased, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.EventBased, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.EventBased, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]
	
	[MethodDef("Refresh", MethodType_Enum.EventBased, MethodVisibilityType_Enum.Protected, "Refresh")]

	[MethodDef("RefreshPage", MethodType_Enum.UserBased, MethodVisibilityType_Enum.Internal, "'U_RefreshPage'")]
	[MethodDef("OpenPage", MethodType_Enum.UserBased, MethodVisibilityType_Enum.Internal, "'U_OpenPage'")]
	[MethodDef("StartPage", MethodType_Enum.UserBased, MethodVisibilityType_Enum.Internal, "'U_StartPage'")]

	[MethodDef("Start", MethodType_Enum.EventBased, MethodVisibilityType_Enum.Protected, "Start")]

	#endregion


	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	public partial class WebFormNode : BaseDesignerRootNode,IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.IHTMLFormProcessor, IDynamicVariablesGenerator, Jalnora.SELDAZO.Common.Helpers.PopOver.IPopOverGenerator, IForm
	{
		#region IWebFormGenerator Membres

		/// <summary>
		/// Produces the whole form as one XML string. Child HTML and hidden containers are built
		/// before the template is loaded, then inserted into it. Every optional DIV is then either
		/// filled or passed to XmlReplaceText, so the template's placeholder sections are never
		/// returned untouched. A null LayoutObject stops generation with a
		/// WebPanelDesignerException before any template work.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetWebForm(WebFormPart webFormPart)
		{
			// Assigned only after the container fragments are built, so a failure in those helpers
			// never touches the template.
			XmlDocument webpageDocument;

			// Child section HTML goes into its own builder because it is inserted into a different
			// DIV than the hidden containers.
			StringBuilder web = new StringBuilder();
			// Controles ocultos
			web.AppendLine(GetChildrenWebForms(webFormPart));

			// Bajar el HTML del web form template e insertar en varios divs.
			if (LayoutObject == null)
				throw new Exception.WebPanelDesignerException(Properties.Resources.NoLayoutObject);
			// Reading the settings requires LayoutObject, which the check above guarantees; these
			// settings supply the button image URLs used by the confirm dialog buttons.
			var settings = ((FormDesignerPart)LayoutObject.KBObject.Parts.Get<FormDesignerPart>()).GetSettingsProperties<WebPanelDesignerSettings>();
			
			// Container tags
			StringBuilder container = new StringBuilder();

			// The container fragments are appended in a fixed order: modal window, confirm dialog
			// sections and buttons, contextual help control, then the hidden ConfirmationSubId
			// variable. They all land together in the hidden items DIV.
			container.AppendLine(CreateModalWindowWebFormNode(settings));
			container.AppendLine(CreateConfirmDialogsWebFormNode(settings));
			container.AppendLine(CreateContextualHelpUserControlWebFormNode());
			// The confirmation id variable is rendered with an empty class string, unlike the
			// confirm message variable, which gets a class and a hidden flag.
			container.AppendLine(HtmlStringGenerator.Variable(GetPropertyValue<string>("ConfirmationSubId"), string.Empty));
			
			// The cast assumes the template is returned as an XmlDocument; the XPath lookups below
			// depend on its DIV ids.
			webpageDocument = (XmlDocument)GetWebFormTemplate();

			// Controlar los contenedores generales
			InsertHTML("//DIV[@id=\"SELDAZOSection_HiddenItemsContainer\"]", webpageDocument, container.ToString(), false);

			// Si estoy dentro del contenedor de Grilla se inserta el HTML generado de este grupo sino va al de la grilla (Todos)
			if (webpageDocument.SelectSingleNode("//DIV[@id=\"SELDAZOSection_AllGridContainer\"]") != null)
				InsertHTML("//DIV[@id=\"SELDAZOSection_AllGridContainer\"]", webpageDocument, web.ToString(), false);
			else
				InsertHTML("//DIV[@id=\"SELDAZOSection_DataGen\"]", webpageDocument, web.ToString(), false);

			// These two "Delete" DIVs are cleared on every call, whatever the title or error
			// viewer settings are.
			XmlReplaceText("//DIV[@id=\"SELDAZOSection_TitleContainerDelete\"]", webpageDocument);
			XmlReplaceText("//DIV[@id=\"SELDAZOSection_ErrorViewerContainerDelete\"]", webpageDocument);

			// An empty or null Title clears the title DIV instead of inserting an empty text
			// block.
			if (!string.IsNullOrEmpty(Title))
			{
				XmlDocument titleDocument = new XmlDocument();
                // The text block markup is loaded into a document before insertion, so it must be
                // well-formed XML; LoadXml throws an XmlException otherwise, and InnerXml hands
                // over the parsed form.
                titleDocument.LoadXml(HtmlStringGenerator.TextBlock("ED_TB_Title", "TextBlock_Title", Title));
                InsertHTML("//DIV[@id=\"SELDAZOSection_TitleContainer\"]", webpageDocument, titleDocument.InnerXml, true);
			}
			else
				XmlReplaceText("//DIV[@id=\"SELDAZOSection_TitleContainer\"]", webpageDocument);

			// The error viewer is added only when NeedErrorView is true; otherwise its DIV is
			// cleared in the same way as an empty title.
			if (NeedErrorView)
			{

				XmlDocument errorViewerDocument = new XmlDocument();
                errorViewerDocument.LoadXml(HtmlStringGenerator.ErrorViewerControl("ErrorViewer", "ErrorViewer"));
                InsertHTML("//DIV[@id=\"SELDAZOSection_ErrorViewerContainer\"]", webpageDocument, errorViewerDocument.InnerXml, true);
			
			}
			else
				XmlReplaceText("//DIV[@id=\"SELDAZOSection_ErrorViewerContainer\"]", webpageDocument);

			
			//if there is a ConditionalConfirm, it will leave the UI code.
			if (HasConditionalConfirm())
			{
				XmlDocument conditionalConfirmDocument = new XmlDocument();
				// The conditional confirm dialog control is wrapped in a table named
				// Table_ConditionalConfirm, then parsed as XML before insertion.
				conditionalConfirmDocument.LoadXml(HtmlStringGenerator.Table(ControlInfo("ConditionalConfirmDialog"), "Table_ConditionalConfirm"));
				InsertHTML("//DIV[@id=\"SELDAZOSection_ConditionalConfirm\"]", webpageDocument, conditionalConfirmDocument.InnerXml, false);
			}
			else
				XmlReplaceText("//DIV[@id=\"SELDAZOSection_ConditionalConfirm\"]", webpageDocument);


			// The serialized document is returned as a single string, including every template
			// region that was filled or cleared above.
			return webpageDocument.InnerXml;
		}

		/// <summary>
		/// Returns a hidden ConfirmMessage variable, created with the "visible" tag set to false,
		/// followed by a table row that holds the ModalWindow component. The row is written as raw
		/// TR/TD markup, so it relies on being placed where a table row is valid.
		/// </summary>
		private string CreateModalWindowWebFormNode(WebPanelDesignerSettings settings)
		{
			Dictionary<string, object> tagDictionary = new Dictionary<string, object>();
			StringBuilder web = new StringBuilder();

			tagDictionary.Add("visible", false);
			web.Append(HtmlStringGenerator.Variable(GetPropertyValue<string>("ConfirmMessage"),"Attribute_ConditionalConfirm", null, tagDictionary));

			// The row centers the component both horizontally and vertically inside its cell.
			web.Append("<TR align=\"center\" valign=\"middle\"><TD>");
			web.Append(HtmlStringGenerator.ModalWindowComponent(ControlInfo("ModalWindow"), "Section_CondConf_Dialog"));
			web.Append("</TD></TR>");

			return web.ToString();
		}

		/// <summary>
		/// Returns the conditional confirm dialog markup: three sections followed by Yes and No
		/// buttons. Both buttons take the same default and hover image URLs from the designer
		/// settings, and each is bound to its own event through ControlInfo.
		/// </summary>
		private string CreateConfirmDialogsWebFormNode(WebPanelDesignerSettings settings)
		{
			StringBuilder web = new StringBuilder();

			// The outer dialog section shares its name with the section referenced by the modal
			// window component in CreateModalWindowWebFormNode.
			web.Append(HtmlStringGenerator.Section("Section_CondConf_Dialog", "Section_CondConf_Dialog"));
			web.Append(HtmlStringGenerator.Section("Section_CondConf_DialogInner", "Section_CondConf_DialogInner"));

			web.Append(HtmlStringGenerator.Section("ConditionalConfirmButtons", "Section_CondConf_Buttons"));
			web.Append(HtmlStringGenerator.Button("I_ButtonConfirmYes", settings.ButtonImageUrlDefault, settings.ButtonImageUrlHover, this.ControlInfo("ConfirmYes")));
			web.Append(HtmlStringGenerator.Button("I_ButtonConfirmNo", settings.ButtonImageUrlDefault, settings.ButtonImageUrlHover, this.ControlInfo("ConfirmNo")));

			return web.ToString();
		}

		/// <summary>
		/// Adds the contextual help user control only when at least one Variable or SDTVariable
		/// node has a non-empty ContextualHelpValue attribute. Union drops any node returned by
		/// both queries. With no such nodes the result is an empty string, so GetWebForm appends
		/// just a blank line for it.
		/// </summary>
		private string CreateContextualHelpUserControlWebFormNode()
		{
			StringBuilder web = new StringBuilder();
			BaseDesignerNode[] varNodes = SelectElements("//Variable[@ContextualHelpValue!=\"\"]").Union(SelectElements("//SDTVariable[@ContextualHelpValue!=\"\"]")).ToArray();

			if (varNodes.Any())
			{
				// A single control serves all variables with help text; it is bound to the
				// ContextualHelpControlsList control info rather than to each variable.
				web.AppendLine(HtmlStringGenerator.ContextHelpUserControl("I_ContextualHelpUserContol", ControlInfo("ContextualHelpControlsList")));
				web.AppendLine();
			}

			return web.ToString();
		}


		/// <summary>
		/// Empties the DIV found by xpath by inserting an empty string. If InsertHTML raises a
		/// WebPanelDesignerException, its GeneratorError text is parsed as XML and inserted into
		/// the same DIV, so the error shows up inside the form instead of stopping generation.
		/// Other exception types pass to the caller, and a GeneratorError that is not well-formed
		/// XML makes LoadXml throw.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void XmlReplaceText(string xpath, XmlDocument doc)
		{
			try
			{
				InsertHTML(xpath, doc, string.Empty, false);
			}
			catch (Exception.WebPanelDesignerException ex)
			{
				XmlDocument auxdoc = new XmlDocument();
				auxdoc.LoadXml(ex.GeneratorError);
				InsertHTML(xpath, doc, auxdoc.InnerXml, false);
			}
		}
		
		/// <summary>
		/// Obtiene los distintos secciones del form y generar el Html correspondiente según el tipo de sección.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetChildrenWebForms(WebFormPart webFormPart)
		{
			// Concatenates the HTML of this node's direct children, one fragment per line, in
			// enumeration order.
			StringBuilder sb = new StringBuilder();
			foreach (var grandchild in this)
			{
				// Children that do not implement IWebFormGenerator contribute nothing; with no
				// such children the result is only the trailing newline.
				if (grandchild is IWebFormGenerator)
					sb.AppendLine(((IWebFormGenerator)grandchild).GetWebForm(webFormPart));
			}
			// The trailing blank line separates the child HTML from whatever follows it in the
			// target DIV.
			sb.AppendLine();
			return sb.ToString();
		}




		#endregion
	}
}
