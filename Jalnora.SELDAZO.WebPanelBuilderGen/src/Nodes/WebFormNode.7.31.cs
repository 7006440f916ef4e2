/*
 * Produces the page layout for a web panel designer's root node by taking a master page and
 * swapping or deleting placeholder DIVs that are found by their id attribute. The class attributes
 * declare the controls, methods and variables the generated form relies on, and GetWebForm refers
 * to several of them by key through GetControlName, GetVariableName and GetMethodName. Child nodes
 * that implement IWebFormGenerator add their own markup, which is joined inside one section. Each
 * fragment is parsed with LoadXml before insertion, so every piece of markup built here or by a
 * child must be well-formed XML.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml;
using Artech.Common.Collections;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using LanviRa.Resources;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The first string of each ControlDef, MethodDef and VariableDef matches the keys that
	// GetWebForm passes to GetControlName, GetMethodName and GetVariableName, such as
	// "ConfirmationSubId", "ConfirmMessage" and "ConfirmYes". The following string is the
	// generated name, and for the filter variables it contains an {InternalName} placeholder.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[ControlDef("ButtonConfirmYes", ControlType_Enum.Default, ControlVisibilityType_Enum.Default, "I_ButtonConfirmYes", true)]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.Default, ControlVisibilityType_Enum.Default, "I_ButtonConfirmNo", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Default, ControlVisibilityType_Enum.Default, "LineSeparatorUserControl", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Default, ControlVisibilityType_Enum.Default, "ContextHelpUserControl", true)]
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.Default, ControlVisibilityType_Enum.Default, "Section_CondConf_Dialog", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Default, ControlVisibilityType_Enum.Default, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("PopOverSection", ControlType_Enum.Default, ControlVisibilityType_Enum.Default, "PopOver_Section", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Default, ControlVisibilityType_Enum.Default, "PopOver_UC", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Default, ControlVisibilityType_Enum.Default, "PopOver_WC", true)]
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Default, ControlVisibilityType_Enum.Default, "Section_CondConf_Dialog_Inner", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Default, ControlVisibilityType_Enum.Default, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.Default, ControlVisibilityType_Enum.Default, "TableConditionalConfirm", true)]

	[MethodDef("RefreshPage", MethodType_Enum.UserControl, MethodVisibilityType_Enum.Private, "'U_RefreshPage'", false)]
	[MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Default, "'ConfirmNo'", true)]
	[MethodDef("OpenPage", MethodType_Enum.UserControl, MethodVisibilityType_Enum.Private, "'U_OpenPage'", false)]
	[MethodDef("StartPage", MethodType_Enum.UserControl, MethodVisibilityType_Enum.Private, "'U_StartPage'", false)]
	[MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Default, "'ConfirmYes'", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "PopOver_UC.ClearComponent", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Default, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.UserControl, MethodVisibilityType_Enum.Private, "'U_WizardConfirm'", true)]

	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Session, "TrnContextAtt", false)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Session, "ServerDateVariable", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Session, "ServerNowVariable", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Session, "GridStateFilterValue", true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Session, "GridStateKey", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Session, "ConfirmationRequired", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Session, "ConfirmMessage", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Session, "LineSeparatorControlsListItem", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Session, "HttpRequest", false)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Session, "ControlsListItem", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Session, "WizardData", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Session, "ColumnTitle", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Session, "GridColumnSelectedByDefault", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Session, "AttributeName", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Session, "GridColumns", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Session, "CurrentColumn", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Session, "GridColumn", true)]

	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "Start", false)]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "Refresh", false)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Session, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Session, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Session, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Session, "FoundColumn", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Session, "WizardStepCompleted", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.Session, "SavedGridView", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Session, "WizardItemIndex", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Session, "WizardMainSDT", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Session, "WizardItemInCollection", true)]

	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Session, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Session, "PopOverControlsItem", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Session, "PopOverSelectedUrl", true)]

	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]

	[VariableDef("Message", VariableVisibilityType_Enum.Session, "Message", false)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Session, "TrnContext", false)]
	[VariableDef("Window", VariableVisibilityType_Enum.Session, "Window", false)]
	public class WebFormNode : BaseDesignerRootNode,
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
		IPopOverGenerator,
		IForm
	{
		// Builds the page markup by filling the master page of the designer's language. The steps
		// run in order: title, error viewer, conditional confirm, grid placeholder, child markup,
		// then hidden items. It throws WebPanelDesignerException when there is no layout object,
		// no master page, an empty master page, or no SELDAZOSection_AllGridContainer. It returns
		// the whole layout as XML.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetWebForm(WebFormPart webFormPart)
		{
			// Each of these locals stays null unless the branch that needs it runs. The
			// conditional confirm locals, for example, are only filled when HasConditionalConfirm
			// is true.
			XmlDocument layout = default;
			StringBuilder conditionalConfirmBuilder = default;
			XmlDocument conditionalConfirmDoc = default;
			XmlDocument hiddenItemsDoc = default;
			XmlDocument titleContainerDoc = default;
			XmlDocument configurationDoc = default(XmlDocument);
			Dictionary<string, object> parameters = default(Dictionary<string, object>);
			StringBuilder htmlBuilder = default(StringBuilder);

			// This check runs first because the master page lookup below dereferences
			// LayoutObject.
			if (this.LayoutObject == null)
			{
				throw new WebPanelDesignerException(Resources.ERR_LayoutObjectNotFound);
			}

			// A null master page reuses the layout-not-found message, while a page that exists but
			// is empty gets a separate message.
			var masterPage = this.LayoutObject.MasterPages.GetMasterPage(this.DesignerPart.GetLanguageFromGXProperties());
			if (masterPage == null)
			{
				throw new WebPanelDesignerException(Resources.ERR_LayoutObjectNotFound);
			}
			if (masterPage.IsEmpty)
			{
				throw new WebPanelDesignerException(Resources.ERR_LayoutObjectEmpty);
			}
			// Every later replacement and removal edits this document, and its OuterXml is the
			// value returned at the end.
			layout = masterPage.XmlDocument;

			if (!string.IsNullOrEmpty(this.Title))
			{
				//Generate Title
				titleContainerDoc = new XmlDocument();
				// The title is passed as an argument to the embedded template, and the result is
				// parsed as XML. The resulting markup must therefore stay well-formed after the
				// title text is inserted.
				titleContainerDoc.LoadXml(ResourceLoader.GetEmbeddedFileContent("ED_TB_Title", "TextBlock_Title", this.Title));
				ReplaceContent(ElementFind.Create("//DIV[@id=\"SELDAZOSection_TitleContainer\"]"), titleContainerDoc, layout, true);
			}
			else
			{
				// The master page uses two ids. The TitleContainer DIV receives the title, and the
				// TitleContainerDelete DIV is dropped when the title is null or empty, so a layout
				// can mark a wider wrapper for removal.
				RemoveNode(ElementFind.Create("//DIV[@id=\"SELDAZOSection_TitleContainerDelete\"]"), layout);
			}

			// This follows the same replace-or-delete pattern as the title. The
			// ErrorViewerContainer id is filled, or the ErrorViewerContainerDelete id is removed.
			if (this.NeedErrorView)
			{
				//Execution of ErrorViewer Control
				XmlDocument errorViewerDocument = new XmlDocument();
				errorViewerDocument.LoadXml(ResourceLoader.GetEmbeddedFileContent("ErrorViewer", "ErrorViewer"));
				ReplaceContent(ElementFind.Create("//DIV[@id=\"SELDAZOSection_ErrorViewerContainer\"]"), errorViewerDocument, layout, true);
			}
			else
			{
				RemoveNode(ElementFind.Create("//DIV[@id=\"SELDAZOSection_ErrorViewerContainerDelete\"]"), layout);
			}

			//This is how the conditional confirm page it is built
			//It is not prepared in the general way to support multiple
			//subforms like the rest of the rules
			if (this.HasConditionalConfirm())
			{
				// The cast requires DesignerPart to be a FormDesignerPart. The settings supply the
				// captions and CSS classes for the Yes and No buttons below.
				WebPanelDesignerSettings settings = ((FormDesignerPart)this.DesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();

				conditionalConfirmBuilder = new StringBuilder();
				// The markup nests a table, a row and a cell, a hidden ConfirmationSubId variable,
				// and then three sections: dialog, inner and buttons. The three EndSection calls
				// close them in reverse order. LoadXml fails if this nesting does not balance.
				conditionalConfirmBuilder.Append(WebForm.BeginTable(GetControlName("TableConditionalConfirm"), "Table_ConditionalConfirm"));
				conditionalConfirmBuilder.Append("<TR align=\"center\" valign=\"middle\"><TD>");

				// A new dictionary is made each time instead of clearing the old one. The first
				// dictionary hides ConfirmationSubId, and the second makes ConfirmMessage
				// read-only.
				parameters = new Dictionary<string, object>();
				parameters.Add("visible", false);
				conditionalConfirmBuilder.Append(WebForm.Variable(GetVariableName("ConfirmationSubId"), string.Empty, null, parameters));

				parameters = new Dictionary<string, object>();
				parameters.Add("ReadOnly", true);
				conditionalConfirmBuilder.Append(WebForm.BeginSection("Section_CondConf_Dialog", "Section_CondConf_Dialog"));
				conditionalConfirmBuilder.Append(WebForm.BeginSection("Section_CondConf_DialogInner", "Section_CondConf_DialogInner"));
				conditionalConfirmBuilder.Append(WebForm.Variable(GetVariableName("ConfirmMessage"), "Attribute_ConditionalConfirm", null, parameters));

				conditionalConfirmBuilder.Append(WebForm.BeginSection("ConditionalConfirmButtons", "Section_CondConf_Buttons"));
				// The literal control names "I_ButtonConfirmYes" and "I_ButtonConfirmNo" are the
				// generated names declared in the ControlDef attributes. Their click events
				// resolve through the ConfirmYes and ConfirmNo method keys.
				conditionalConfirmBuilder.Append(WebForm.Button("I_ButtonConfirmYes", settings.ConfirmYesCaption, settings.ConfirmYesClass, GetMethodName("ConfirmYes")));
				conditionalConfirmBuilder.Append(WebForm.Button("I_ButtonConfirmNo", settings.ConfirmNoCaption, settings.ConfirmNoClass, GetMethodName("ConfirmNo")));
				conditionalConfirmBuilder.Append(WebForm.EndSection());
				conditionalConfirmBuilder.Append(WebForm.EndSection());
				conditionalConfirmBuilder.Append(WebForm.EndSection());

				conditionalConfirmBuilder.Append("</TD></TR>");
				conditionalConfirmBuilder.Append(WebForm.EndTable());

				conditionalConfirmDoc = new XmlDocument();
				conditionalConfirmDoc.LoadXml(conditionalConfirmBuilder.ToString());

				// Both branches target the same ConditionalConfirm id. The placeholder is either
				// filled or deleted, so it never reaches the output untouched.
				ReplaceContent(ElementFind.Create("//DIV[@id=\"SELDAZOSection_ConditionalConfirm\"]"), conditionalConfirmDoc, layout, false);
			}
			else
			{
				RemoveNode(ElementFind.Create("//DIV[@id=\"SELDAZOSection_ConditionalConfirm\"]"), layout);
			}

			// The master page must contain SELDAZOSection_AllGridContainer even though the next
			// line always deletes it. The existence check has to run before the removal, because
			// afterwards the node is gone.
			if (layout.SelectSingleNode("//DIV[@id=\"SELDAZOSection_AllGridContainer\"]") == null)
			{
				throw new WebPanelDesignerException(Resources.ERR_AllGridContainerNotFound);
			}
			RemoveNode(ElementFind.Create("//DIV[@id=\"SELDAZOSection_AllGridContainer\"]"), layout);

			htmlBuilder = new StringBuilder();
			// Wrapping every child's output in one section gives LoadXml a single root element. If
			// no child implements IWebFormGenerator, the result is an empty section.
			htmlBuilder.Append(WebForm.BeginSection());
			// Children are visited in their stored order, so that order decides the order of their
			// markup. Children that do not implement IWebFormGenerator add nothing.
			foreach (BaseDesignerNode child in this.Children)
			{
				IWebFormGenerator generator = child as IWebFormGenerator;
				if (generator != null)
				{
					htmlBuilder.Append(generator.GetWebForm(webFormPart));
				}
			}
			htmlBuilder.Append(WebForm.EndSection());

			configurationDoc = new XmlDocument();
			configurationDoc.LoadXml(htmlBuilder.ToString());
			ReplaceContent(ElementFind.Create("//DIV[@id=\"SELDAZOSection_DataGen\"]"), configurationDoc, layout, false);

			// A fresh builder is needed because the previous content has already been parsed into
			// configurationDoc.
			htmlBuilder = new StringBuilder();
			hiddenItemsDoc = new XmlDocument();
			htmlBuilder.Append(WebForm.BeginSection());

			// These queries search the designer tree for plain and SDT variables whose
			// ContextualHelpValue is not empty.
			IBaseCollection<BaseDesignerNode> linchesElements = base.SelectElements("//Variable[@ContextualHelpValue!=\"\"]");
			IBaseCollection<BaseDesignerNode> linchesElementsSDT = base.SelectElements("//SDTVariable[@ContextualHelpValue!=\"\"]");
			// One contextual help user control serves all matching variables. For example, 0 plain
			// matches and 2 SDT matches give 0 + 2 > 0, so the control is added once.
			if (linchesElements.Count + linchesElementsSDT.Count > 0)
			{
				htmlBuilder.Append(WebForm.UserControl("I_ContextualHelpUserContol", GetVariableName("ContextualHelpControlsList")));
			}
			// When nothing matches, the section stays empty but still replaces the
			// HiddenItemsContainer placeholder.
			htmlBuilder.Append(WebForm.EndSection());

			hiddenItemsDoc.LoadXml(htmlBuilder.ToString());
			ReplaceContent(ElementFind.Create("//DIV[@id=\"SELDAZOSection_HiddenItemsContainer\"]"), hiddenItemsDoc, layout, false);

			// The result is the master page document after all the substitutions and removals
			// above.
			return layout.OuterXml;
		}
	}
}
