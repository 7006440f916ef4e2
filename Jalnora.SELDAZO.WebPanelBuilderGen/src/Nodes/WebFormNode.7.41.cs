/*
 * Builds the HTML web form of a web panel designer root node by loading its layout document and
 * filling or removing the layout's marked DIV sections. GetWebForm checks and loads the layout,
 * then works in a set order: title, error viewer, the conditional-confirmation dialog, the grid
 * container, the children's generated markup and finally the contextual-help control. The class
 * attributes declare the controls, methods and variables the node contributes, each pairing a
 * logical name with a generated name. The code builds every fragment as a string, parses it into
 * an XmlDocument and splices it into the one layout document, whose outer XML is the result.
 */
using System.Collections.Generic;
using System.Xml;
using System.Xml.XPath;
using System.Text;
using System.Windows.Forms;
using System.Linq;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Types;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Translator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;

using Artech.Common.Collections;
using Artech.Architecture.UI.Framework.Dialogs;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

using LanviRa.Resources;
using System;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.EditorsElements;
using Jalnora.SELDAZO.ObjectDesigner.EditorsElementsTabProperties;
using Jalnora.SELDAZO.ObjectDesigner.Common;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The logical names in the ControlDef, MethodDef and VariableDef attributes are the keys later
	// passed to GetControlName, GetMethodName and GetVariableName. For example,
	// TableConditionalConfirm, ConfirmYes and ConfirmationSubId are all looked up while GetWebForm
	// builds the confirmation dialog. Some generated names carry an {InternalName} placeholder.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), CaptionProperties = "Title", InternalNameVisible = false)]

	[ControlDef("ContextHelpUserControl", ControlType_Enum.INHERITED, ControlVisibilityType_Enum.AUTOMATIC, "ContextHelpUserControl", true)]
	[ControlDef("ButtonConfirmYes", ControlType_Enum.INHERITED, ControlVisibilityType_Enum.AUTOMATIC, "I_ButtonConfirmYes", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.INHERITED, ControlVisibilityType_Enum.AUTOMATIC, "LineSeparatorUserControl", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.EVENT, MethodVisibilityType_Enum.A_USER, "PopOver_UC.ClearComponent", true)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.INHERITED, ControlVisibilityType_Enum.AUTOMATIC, "TableConditionalConfirm", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.INHERITED, ControlVisibilityType_Enum.AUTOMATIC, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.INHERITED, ControlVisibilityType_Enum.AUTOMATIC, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.INHERITED, ControlVisibilityType_Enum.AUTOMATIC, "Section_CondConf_Dialog_Inner", true)]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("ActivityLogProperties")]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.INHERITED, ControlVisibilityType_Enum.AUTOMATIC, "I_ButtonConfirmNo", true)]
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.INHERITED, ControlVisibilityType_Enum.AUTOMATIC, "Section_CondConf_Dialog", true)]
	[MethodDef("StartPage", MethodType_Enum.INHERITED, MethodVisibilityType_Enum.A_USER_INTERNAL_SUB, "'U_StartPage'", false)]
	[MethodDef("RefreshPage", MethodType_Enum.INHERITED, MethodVisibilityType_Enum.A_USER_INTERNAL_SUB, "'U_RefreshPage'", false)]
	[MethodDef("OpenPage", MethodType_Enum.INHERITED, MethodVisibilityType_Enum.A_USER_INTERNAL_SUB, "'U_OpenPage'", false)]
	[MethodDef("Start", MethodType_Enum.EVENT, MethodVisibilityType_Enum.A_USER, "Start", false)]
	[MethodDef("Refresh", MethodType_Enum.EVENT, MethodVisibilityType_Enum.A_USER, "Refresh", false)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.INHERITED, MethodVisibilityType_Enum.A_USER_INTERNAL_SUB, "'U_WizardConfirm'", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.EVENT, MethodVisibilityType_Enum.A_USER, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.EVENT, MethodVisibilityType_Enum.AUTOMATIC, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.EVENT, MethodVisibilityType_Enum.AUTOMATIC, "'ConfirmNo'", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.EVENT, MethodVisibilityType_Enum.AUTOMATIC, "'ConfirmYes'", true)]
	[ControlDef("PopOverSection", ControlType_Enum.INHERITED, ControlVisibilityType_Enum.AUTOMATIC, "PopOver_Section", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.INHERITED, ControlVisibilityType_Enum.AUTOMATIC, "PopOver_UC", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.INHERITED, ControlVisibilityType_Enum.AUTOMATIC, "PopOver_WC", true)]
	[VariableDef("Message", VariableVisibilityType_Enum.A_USER, "Message", false)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.A_USER, "TrnContext", false)]
	[VariableDef("Window", VariableVisibilityType_Enum.A_USER, "Window", false)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.AUTOMATIC, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.AUTOMATIC, "InCollection", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.A_USER, "GridStateFilterValue", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.A_USER, "ServerDateVariable", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.AUTOMATIC, "GridState", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.A_USER, "TrnContextAtt", false)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.A_USER, "GridStateKey", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.A_USER, "HttpRequest", false)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.A_USER, "ConfirmationRequired", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.AUTOMATIC, "ConfirmationSubId", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.AUTOMATIC, "ActivityListItem", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.AUTOMATIC, "ActivityList", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.AUTOMATIC, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.A_USER, "LineSeparatorControlsListItem", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.A_USER, "ControlsListItem", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.A_USER, "ConfirmMessage", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.AUTOMATIC, "ControlsList", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.A_USER, "CurrentColumn", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.A_USER, "AttributeName", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.A_USER, "GridColumns", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.A_USER, "PopOverSelectedUrl", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.A_USER, "FoundColumn", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.A_USER, "ColumnTitle", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.A_USER, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.A_USER, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.A_USER, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.A_USER, "GridColumnSelectedByDefault", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.A_USER, "GridColumn", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.A_USER, "ServerNowVariable", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.A_USER, "WizardItemInCollection", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.A_USER, "WizardMainSDT", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.A_USER, "WizardData", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.A_USER, "WizardStepCompleted", true)]

	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.A_USER, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.A_USER, "PopOverControlsItem", true)]


	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.A_USER, "WizardItemIndex", true)]
	public partial class WebFormNode : BaseDesignerRootNode,
															IVariablesGenerator,
															IMethodsGenerator,
															IWebFormGenerator,
															IRulesGenerator,
															IGetCommands,
															INodeGetDefaultValue,
															IAbstractWebFormGenerator,
															ISelectWebFormGenerator,
															INodeIsVisibleProperty,
															ILanviRaPreview,
															IHTMLFormProcessor,
															IDynamicVariablesGenerator,
															IPopOverGenerator
	{
		/// <summary>
		/// Returns the whole form as one XML string and sets GridLayout as a side effect. It throws
		/// WebPanelDesignerException when the layout is missing, cannot be found or is empty, and
		/// when the layout has no grid container. Parsing of generated fragments can also fail if
		/// their markup is not well-formed.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string GetWebForm(WebFormPart webFormPart)
		{
			XmlDocument mainLayoutObject = null;
			XmlNode gridLayoutObject = null;
			StringBuilder finalHTML = null;
			XmlDocument dataGenDocument;
			XmlDocument hiddenItemsDocument;
			XmlDocument titleLayoutObject;
			XmlDocument errorViewer;
			WebPanelDesignerSettings settings;
			StringBuilder buttonsHtml;
			Dictionary<string, object> dicAttrs;
			XmlDocument confirmDocument;

			// With no layout object, there is no key to look the layout up by, so generation stops
			// before anything is built.
			if (LayoutObject == null)
			{
				throw new WebPanelDesignerException(Constants.ERROR_LOADING_LAYOUT);
			}

			// The layout is resolved by key within the part's model. A null result and an empty
			// layout are reported with different messages.
			WebFormLayout layout = WebFormLayout.Get(LayoutObject.Key, Part.Model);
			if (layout == null)
			{
				throw new WebPanelDesignerException(Constants.ERROR_LOADING_LAYOUT);
			}
			if (layout.IsEmpty)
			{
				throw new WebPanelDesignerException(Constants.LAYOUT_EMPTY);
			}
			// Every step below edits this one document in place, so a later XPath sees the changes
			// of earlier steps.
			mainLayoutObject = (XmlDocument)layout.GetLayoutDocument();

			// With a title, a text block replaces the TitleContainer section. Without one, the
			// section removed is the one with the id ending in Delete, not the container that
			// would have been replaced.
			if (!string.IsNullOrEmpty(Title))
			{
				titleLayoutObject = new XmlDocument();
				titleLayoutObject.LoadXml(GetTextBlock("ED_TB_Title", "TextBlock_Title", Title));
				ReplaceSection(GetXPath("//DIV[@id=\"SELDAZOSection_TitleContainer\"]"), titleLayoutObject, mainLayoutObject, true);
			}
			else
			{
				RemoveSection(GetXPath("//DIV[@id=\"SELDAZOSection_TitleContainerDelete\"]"), mainLayoutObject);
			}

			// Same pattern as the title: the ErrorViewer user control fills the container only
			// when NeedErrorView is set, and otherwise the Delete-suffixed section is removed.
			if (!NeedErrorView)
			{
				RemoveSection(GetXPath("//DIV[@id=\"SELDAZOSection_ErrorViewerContainerDelete\"]"), mainLayoutObject);
			}
			else
			{
				errorViewer = new XmlDocument();
				errorViewer.LoadXml(GetUserControl("ErrorViewer", "ErrorViewer"));
				ReplaceSection(GetXPath("//DIV[@id=\"SELDAZOSection_ErrorViewerContainer\"]"), errorViewer, mainLayoutObject, true);
			}

			if (base.HasConditionalConfirm())
			{
				// The button styles and text classes for the dialog come from the designer
				// settings stored on the part.
				settings = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();

				// The dialog is a table holding a hidden ConfirmationSubId variable. After it come
				// three nested sections: the dialog, its inner section, and within that the
				// read-only message followed by a buttons section.
				buttonsHtml = new StringBuilder();
				buttonsHtml.Append(GetTableStart(GetControlName("TableConditionalConfirm"), "Table_ConditionalConfirm"));
				buttonsHtml.Append("<TR align=\"center\" valign=\"middle\"><TD>");
				dicAttrs = new Dictionary<string, object>();
				dicAttrs.Add("visible", false);
				buttonsHtml.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable(GetVariableName("ConfirmationSubId"), String.Empty, null, dicAttrs));
				// A new dictionary is created rather than the old one reused, so the hidden flag
				// set for ConfirmationSubId does not carry over to the message variable.
				dicAttrs = new Dictionary<string, object>();
				dicAttrs.Add("ReadOnly", true);
				buttonsHtml.Append(GetSectionStart("Section_CondConf_Dialog", "Section_CondConf_Dialog"));
				buttonsHtml.Append(GetSectionStart("Section_CondConf_DialogInner", "Section_CondConf_DialogInner"));
				buttonsHtml.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable(GetVariableName("ConfirmMessage"), "Attribute_ConditionalConfirm", null, dicAttrs));
				buttonsHtml.Append(GetSectionStart("ConditionalConfirmButtons", "Section_CondConf_Buttons"));
				// Yes uses the prompt button style and prompt text class, while No uses the cancel
				// style with the general text class. Each button is bound to the event name that
				// GetMethodName returns for its logical method.
				buttonsHtml.Append(Generator.GetButtonCode("I_ButtonConfirmYes", settings.ButtonPromptStyle, settings.ButtonPromptTextClass, GetMethodName("ConfirmYes")));
				buttonsHtml.Append(Generator.GetButtonCode("I_ButtonConfirmNo", settings.ButtonCancelStyle, settings.TextClass, GetMethodName("ConfirmNo")));
				// These three closings match the three GetSectionStart calls, innermost first. A
				// missing or extra one leaves the markup unbalanced, and LoadXml below throws on
				// markup that is not well-formed.
				buttonsHtml.Append(Constants.HTMLElements.ENDSECTION);
				buttonsHtml.Append(Constants.HTMLElements.ENDSECTION);
				buttonsHtml.Append(Constants.HTMLElements.ENDSECTION);
				buttonsHtml.Append("</TD></TR>");
				buttonsHtml.Append(Constants.HTMLElements.ENDTABLE);

				confirmDocument = new XmlDocument();
				confirmDocument.LoadXml(buttonsHtml.ToString());
				ReplaceSection(GetXPath("//DIV[@id=\"SELDAZOSection_ConditionalConfirm\"]"), confirmDocument, mainLayoutObject, false);
			}
			else
			{
				// Without any conditional confirm, the placeholder section is dropped so no empty
				// dialog stays in the form.
				RemoveSection(GetXPath("//DIV[@id=\"SELDAZOSection_ConditionalConfirm\"]"), mainLayoutObject);
			}

			// The grid container is required. Its markup is copied into GridLayout and then
			// removed, so the returned form never contains it and the grid markup lives only in
			// that property.
			gridLayoutObject = (XmlNode)mainLayoutObject.SelectSingleNode("//DIV[@id=\"SELDAZOSection_AllGridContainer\"]");
			if (gridLayoutObject == null)
			{
				throw new WebPanelDesignerException(Constants.GRIDLAYOUT_EMPTY);
			}

			// GridLayout is assigned before the children are asked for their markup in the loop
			// below.
			GridLayout = gridLayoutObject.OuterXml;
			RemoveSection(GetXPath("//DIV[@id=\"SELDAZOSection_AllGridContainer\"]"), mainLayoutObject);

			// The children's fragments are wrapped in one start and end section because an XML
			// document needs a single root element. Without the wrapper, two sibling fragments
			// would make LoadXml fail. If no child generates anything, the result is an empty
			// section that still replaces DataGen.
			finalHTML = new StringBuilder();
			finalHTML.Append(Constants.HTMLElements.STARTSECTION);
			// Children are visited in their stored order, so their markup appears in that order.
			// Children that do not implement IWebFormGenerator contribute nothing.
			foreach (BaseDesignerNode child in this.Children)
			{
				if (child is IWebFormGenerator)
				{
					finalHTML.Append(((IWebFormGenerator)child).GetWebForm(webFormPart));
				}
			}
			finalHTML.Append(Constants.HTMLElements.ENDSECTION);
			dataGenDocument = new XmlDocument();
			dataGenDocument.LoadXml(finalHTML.ToString());
			ReplaceSection(GetXPath("//DIV[@id=\"SELDAZOSection_DataGen\"]"), dataGenDocument, mainLayoutObject, false);

			finalHTML = new StringBuilder();
			hiddenItemsDocument = new XmlDocument();
			finalHTML.Append(Constants.HTMLElements.STARTSECTION);
			// The contextual-help control is added only when at least one Variable or SDTVariable
			// node has a non-empty ContextualHelpValue. For example, one such Variable and no such
			// SDTVariable gives 1 + 0 = 1, so the control is emitted, bound to the
			// ContextualHelpControlsList variable.
			IBaseCollection<BaseDesignerNode> helpVariables = base.SelectElements("//Variable[@ContextualHelpValue!=\"\"]");
			IBaseCollection<BaseDesignerNode> helpSDTVariables = base.SelectElements("//SDTVariable[@ContextualHelpValue!=\"\"]");
			if (helpVariables.Count() + helpSDTVariables.Count() > 0)
			{
				finalHTML.Append(GetContextualHelpUserControl("I_ContextualHelpUserContol", GetVariableName("ContextualHelpControlsList")));
			}
			// The hidden-items section is replaced even when no help control was added, leaving an
			// empty wrapper section in place of the container.
			finalHTML.Append(Constants.HTMLElements.ENDSECTION);
			hiddenItemsDocument.LoadXml(finalHTML.ToString());
			ReplaceSection(GetXPath("//DIV[@id=\"SELDAZOSection_HiddenItemsContainer\"]"), hiddenItemsDocument, mainLayoutObject, false);

			// The outer XML of the edited layout document is the form. It already reflects every
			// replacement and removal made above, including the grid container taken out into
			// GridLayout.
			return mainLayoutObject.OuterXml;
		}
	}
}
