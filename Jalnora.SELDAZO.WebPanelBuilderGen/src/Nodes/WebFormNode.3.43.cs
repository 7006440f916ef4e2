/*
 * Produces the web form markup for a designer root node by filling or deleting named DIV sections
 * in a layout XML template and returning the result as one XML string. GetWebForm builds the
 * template from LayoutObject, works on a clone of it and handles the sections in a fixed order:
 * title, error viewer, conditional confirmation dialog, the grid container, the child nodes'
 * markup and the hidden contextual help control. Each section is found by its DIV id, so the
 * template must use those ids. Child nodes that implement IWebFormGenerator return their own
 * fragments, so the page is built recursively through the node tree.
 */
#region References
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml;

using Artech.Common.Collections;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using CodeParseHelper = Jalnora.SELDAZO.Common.CodeParseHelper;
#endregion //References
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each MethodDef, VariableDef and ControlDef entry pairs a key with a generated name;
	// GetWebForm looks names up by these keys, as in GetClientMethodName("ConfirmYes"),
	// GetControlName("TableConditionalConfirm") and GetPropertyValueString("ConfirmMessage").
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[CodeParseHelper.MethodDef("Start", CodeParseHelper.MethodType_Enum.Subroutine, CodeParseHelper.MethodVisibilityType_Enum.Private, "Start", false)]
	[CodeParseHelper.MethodDef("ConfirmYes", CodeParseHelper.MethodType_Enum.Subroutine, CodeParseHelper.MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
	[CodeParseHelper.MethodDef("StartPage", CodeParseHelper.MethodType_Enum.Function, CodeParseHelper.MethodVisibilityType_Enum.Default, "'U_StartPage'", false)]
	[CodeParseHelper.MethodDef("UserWizardConfirm", CodeParseHelper.MethodType_Enum.Function, CodeParseHelper.MethodVisibilityType_Enum.Default, "'U_WizardConfirm'", true)]
	[CodeParseHelper.MethodDef("Refresh", CodeParseHelper.MethodType_Enum.Subroutine, CodeParseHelper.MethodVisibilityType_Enum.Private, "Refresh", false)]
	[CodeParseHelper.MethodDef("GlobalWizardConfirm", CodeParseHelper.MethodType_Enum.Subroutine, CodeParseHelper.MethodVisibilityType_Enum.Public, "GlobalEvents.K2B_WizardConfirm", true)]
	[CodeParseHelper.MethodDef("RefreshPage", CodeParseHelper.MethodType_Enum.Function, CodeParseHelper.MethodVisibilityType_Enum.Default, "'U_RefreshPage'", false)]
	[CodeParseHelper.MethodDef("ConfirmNo", CodeParseHelper.MethodType_Enum.Subroutine, CodeParseHelper.MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]
	[CodeParseHelper.MethodDef("OpenPage", CodeParseHelper.MethodType_Enum.Function, CodeParseHelper.MethodVisibilityType_Enum.Default, "'U_OpenPage'", false)]
	[CodeParseHelper.MethodDef("PopOverActivateComponent", CodeParseHelper.MethodType_Enum.Subroutine, CodeParseHelper.MethodVisibilityType_Enum.Private, "PopOver_UC.ActivateComponent", true)]
	[CodeParseHelper.MethodDef("PopOverClearComponent", CodeParseHelper.MethodType_Enum.Subroutine, CodeParseHelper.MethodVisibilityType_Enum.Private, "PopOver_UC.ClearComponent", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Private, "PopOverControls", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Private, "HttpRequest", false)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn", true)]
	[VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.Private, "K2BFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle", true)]
	[VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "K2BFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt", false)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext", false)]
	[VariableDef("Window", VariableVisibilityType_Enum.Private, "Window", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.Private, "Message", false)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, "PopOverControlsItem", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, "PopOverSelectedUrl", true)]
	[ControlDef("ButtonConfirmYes", ControlType_Enum.Button, ControlVisibilityType_Enum.Visible, "I_ButtonConfirmYes", true)]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.Button, ControlVisibilityType_Enum.Visible, "I_ButtonConfirmNo", true)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.Button, ControlVisibilityType_Enum.Visible, "TableConditionalConfirm", true)]
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.Button, ControlVisibilityType_Enum.Visible, "Section_CondConf_Dialog", true)]
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Button, ControlVisibilityType_Enum.Visible, "Section_CondConf_Dialog_Inner", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Button, ControlVisibilityType_Enum.Visible, "PopOver_WC", true)]
	[ControlDef("PopOverSection", ControlType_Enum.Button, ControlVisibilityType_Enum.Visible, "PopOver_Section", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Button, ControlVisibilityType_Enum.Visible, "PopOver_UC", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Button, ControlVisibilityType_Enum.Visible, "LineSeparatorUserControl", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Button, ControlVisibilityType_Enum.Visible, "ContextHelpUserControl", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Button, ControlVisibilityType_Enum.Visible, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Button, ControlVisibilityType_Enum.Visible, "Confirm_Hidden_ActionsTable", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator,
										IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, 
										ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator,
										IPopOverGenerator, IForm
	{

		// Turns the layout template into the final form XML; each fragment is built as a string,
		// parsed into its own XmlDocument and then put into the matching section of the working
		// copy.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetWebForm(WebFormPart webFormPart)
		{
			// A missing layout object throws the same "layout document not found" error as a
			// missing XML document.
			if (LayoutObject == null)
				throw new WebPanelDesignerException(Properties.Resources.DesignerNoFoundLayoutDocument);
			// The table layout of the form document is turned into XML for the design part's KB
			// object; a null result is rejected on the next line.
			XmlDocument layoutDocument = GetXMLFromTableLayout(LayoutObject.FormDocument, base.DesignPart.KBObject);
			if (layoutDocument == null)
				throw new WebPanelDesignerException(Properties.Resources.DesignerNoFoundLayoutDocument);
			// InnerText joins only text content, so a layout made of elements with no text at all
			// also counts as empty and throws.
			if (layoutDocument.InnerText == string.Empty)
				throw new WebPanelDesignerException(Properties.Resources.DesignerEmptyLayoutDocument);
			// All later edits go to this clone, so layoutDocument itself is left as it was
			// returned.
			XmlDocument document = (XmlDocument)layoutDocument.Clone();

			// The two branches use different ids: a non-empty Title fills
			// "K2BSection_TitleContainer", while an empty or null Title deletes
			// "K2BSection_TitleContainerDelete".
			if (!string.IsNullOrEmpty(Title))
			{
				XmlDocument xmlDocument2 = new XmlDocument();
				// Assigning InnerXml needs a well-formed fragment with a single root element, or
				// XmlDocument throws an XmlException.
				xmlDocument2.InnerXml = WebForm.Variable("ED_TB_Title", "TextBlock_Title", Title);
				ReplaceSectionContent(document.SelectSingleNode("//DIV[@id=\"K2BSection_TitleContainer\"]"), xmlDocument2, document, true);
			}
			else
			{
				RemoveNode(document.SelectSingleNode("//DIV[@id=\"K2BSection_TitleContainerDelete\"]"), document);
			}
			// The error viewer follows the same pattern as the title: fill
			// "K2BSection_ErrorViewerContainer" when NeedErrorView is set, otherwise delete the
			// "...Delete" variant.
			if (NeedErrorView)
			{
				XmlDocument xmlDocument3 = new XmlDocument();
				xmlDocument3.InnerXml = WebForm.UserControl("ErrorViewer", "ErrorViewer");
				ReplaceSectionContent(document.SelectSingleNode("//DIV[@id=\"K2BSection_ErrorViewerContainer\"]"), xmlDocument3, document, true);
			}
			else
			{
				RemoveNode(document.SelectSingleNode("//DIV[@id=\"K2BSection_ErrorViewerContainerDelete\"]"), document);
			}
			// Builds a table with one centred cell holding a hidden sub-id variable and nested
			// dialog DIVs: dialog, then inner, then a buttons DIV with Yes and No buttons after
			// the read-only message.
			if (HasConditionalConfirm())
			{
				Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart formDesignerPart = (Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart)base.DesignPart;
				// The Yes and No captions and themes come from the design part's
				// WebPanelDesignerSettings, so the cast to FormDesignerPart must hold for any node
				// that has a conditional confirm.
				WebPanelDesignerSettings webpanelDsgnSettings = formDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
				StringBuilder stringBuilder1 = new StringBuilder();
				stringBuilder1.Append(RenderTableStart(GetControlName("TableConditionalConfirm"), "Table_ConditionalConfirm"));
				stringBuilder1.Append("<TR align=\"center\" valign=\"middle\"><TD>");
				Dictionary<string, object> dictionary = new Dictionary<string, object>();
				// The ConfirmationSubId variable is rendered with visible set to false, so it is
				// in the form but not shown.
				dictionary.Add("visible", false);
				stringBuilder1.Append(WebForm.Variable(GetPropertyValueString("ConfirmationSubId"), string.Empty, null, dictionary));
				// A new dictionary is used so that the message variable gets only ReadOnly;
				// reusing the old one would also pass visible = false to it.
				dictionary = new Dictionary<string, object>();
				dictionary.Add("ReadOnly", true);
				stringBuilder1.Append(RenderDivContainerDialog("Section_CondConf_Dialog", "Section_CondConf_Dialog"));
				stringBuilder1.Append(RenderDivContainerDialog("Section_CondConf_DialogInner", "Section_CondConf_DialogInner"));
				stringBuilder1.Append(WebForm.Variable(GetPropertyValueString("ConfirmMessage"), "Attribute_ConditionalConfirm", null, dictionary));
				stringBuilder1.Append(RenderDivContainerDialog("ConditionalConfirmButtons", "Section_CondConf_Buttons"));
				// I_ButtonConfirmYes
				stringBuilder1.Append(RenderButton("I_ButtonConfirmYes", webpanelDsgnSettings.ConfirmYes, webpanelDsgnSettings.ConfirmYesTheme, this.GetClientMethodName("ConfirmYes")));
				// I_ButtonConfirmNo
				stringBuilder1.Append(RenderButton("I_ButtonConfirmNo", webpanelDsgnSettings.ConfirmNo, webpanelDsgnSettings.ConfirmNoTheme, this.GetClientMethodName("ConfirmNo")));
				// The three closes match the DIVs opened above in reverse order (buttons, inner,
				// dialog); fewer closes would leave the XML unbalanced and the InnerXml assignment
				// would fail.
				stringBuilder1.Append(RenderDivContainerEnd());
				stringBuilder1.Append(RenderDivContainerEnd());
				stringBuilder1.Append(RenderDivContainerEnd());
				// The cell and row are closed before RenderTableEnd so the table nests correctly.
				stringBuilder1.Append("</TD></TR>");
				stringBuilder1.Append(RenderTableEnd());
				XmlDocument xmlDocument4 = new XmlDocument();
				xmlDocument4.InnerXml = stringBuilder1.ToString();
				// Unlike the title and error viewer, filling and deleting here both use
				// "K2BSection_ConditionalConfirm", and the last argument is false.
				ReplaceSectionContent(document.SelectSingleNode("//DIV[@id=\"K2BSection_ConditionalConfirm\"]"), xmlDocument4, document, false);
			}
			else
			{
				// With no conditional confirm, the whole confirmation section is removed from the
				// copy.
				RemoveNode(document.SelectSingleNode("//DIV[@id=\"K2BSection_ConditionalConfirm\"]"), document);
			}
			// The template must contain "K2BSection_AllGridContainer", or the schema error is
			// thrown; once checked, that section is always removed.
			if (document.SelectSingleNode("//DIV[@id=\"K2BSection_AllGridContainer\"]") == null)
				throw new WebPanelDesignerException(Properties.Resources.WbpDesignerSchemaFileError);
			RemoveNode(document.SelectSingleNode("//DIV[@id=\"K2BSection_AllGridContainer\"]"), document);

			// Child fragments are joined in the order of Children, and nodes that do not implement
			// IWebFormGenerator add nothing.
			StringBuilder stringBuilder3 = new StringBuilder();
			stringBuilder3.Append(RenderDivContainerStart());
			foreach (BaseDesignerNode baseDesignerNode in Children)
			{
				if (baseDesignerNode is IWebFormGenerator)
					stringBuilder3.Append(((IWebFormGenerator)baseDesignerNode).GetWebForm(webFormPart));
			}
			// The opening and closing container DIVs give the joined child fragments a single
			// root, which the InnerXml assignment needs even when there are several children or
			// none.
			stringBuilder3.Append(RenderDivContainerEnd());
			XmlDocument xmlDocument5 = new XmlDocument();
			xmlDocument5.InnerXml = stringBuilder3.ToString();
			ReplaceSectionContent(document.SelectSingleNode("//DIV[@id=\"K2BSection_DataGen\"]"), xmlDocument5, document, false);

			// The same builder variable is reset for the hidden items section, so nothing from the
			// child markup carries over.
			stringBuilder3 = new StringBuilder();
			XmlDocument xmlDocument6 = new XmlDocument();
			stringBuilder3.Append(RenderDivContainerStart());
			// Only Variable and SDTVariable elements whose ContextualHelpValue is not empty are
			// counted; for example, 2 plus 0 matches is enough to add the help control.
			IBaseCollection<BaseDesignerNode> helpVariables = base.SelectElements("//Variable[@ContextualHelpValue!=\"\"]");
			IBaseCollection<BaseDesignerNode> helpSdtVariables = base.SelectElements("//SDTVariable[@ContextualHelpValue!=\"\"]");
			// The help control is rendered once for the whole form, with the
			// ContextualHelpControlsList variable name, no matter how many variables match.
			if (helpVariables.Count + helpSdtVariables.Count > 0)
				stringBuilder3.Append(RenderContextualHelpUserControl("I_ContextualHelpUserContol", GetPropertyValueString("ContextualHelpControlsList")));
			stringBuilder3.Append(RenderDivContainerEnd());
			// When no variable has help text, the section is still replaced, with an empty
			// container DIV.
			xmlDocument6.InnerXml = stringBuilder3.ToString();
			ReplaceSectionContent(document.SelectSingleNode("//DIV[@id=\"K2BSection_HiddenItemsContainer\"]"), xmlDocument6, document, false);
			// The serialized working copy is returned, including every section that was filled or
			// removed above.
			return document.OuterXml;
		}
	}
}
