/*
 * Builds the final HTML of a web panel's form from a layout template. It fills or strips named DIV
 * placeholders in this order: title, error viewer, conditional confirmation dialog, the grid area
 * for child nodes, and hidden items. Each section's markup is built as a string, parsed into its
 * own XmlDocument and passed, with the template, to RemoveHtmlFromXmlElement; a disabled feature
 * instead gets the two-argument form of that call on its placeholder DIV. Child nodes that
 * implement IWebFormGenerator add their markup in ChildrenNodes order, and the method returns the
 * modified template's OuterXml.
 */
using System.Collections.Generic;
using System.Xml;
using System.Windows.Forms;
using System.Text;

using Artech.Architecture.UI.Helpers;
using Artech.Common.Collections;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.Entities;
using Artech.Udm.Framework;
using Artech.Common.Helpers.Process;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.PackageManager;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.Common.ProgressReport;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Nodes;
using Jalnora.SELDAZO.Common.Helpers.WebOptimized;
using Jalnora.SELDAZO.Common.Nodes.Settings;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

using Resources = Jalnora.SELDAZO.WebPanelBuilderGen.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The logical names that GetWebForm passes to GetControlName, GetVariableName and
	// GetMethodName, such as "TableConditionalConfirm", "ConfirmationSubId", "ConfirmMessage",
	// "ConfirmYes" and "ContextualHelpControlsList", appear as first arguments in these
	// declarations, so renaming one side without the other breaks that pairing.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons),
		InternalNameVisible = false,
		CaptionProperties = "Title")]

	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Static, ControlVisibilityType_Enum.Optimized, "Section_CondConf_Dialog_Inner", true)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.Static, ControlVisibilityType_Enum.Optimized, "TableConditionalConfirm", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Static, ControlVisibilityType_Enum.Optimized, "LineSeparatorUserControl", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Static, ControlVisibilityType_Enum.Optimized, "ContextHelpUserControl", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Evt, MethodVisibilityType_Enum.Optimized, "PopOver_UC.ClearComponent", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Evt, MethodVisibilityType_Enum.Protected, "GlobalEvents.K2B_WizardConfirm", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Sub, MethodVisibilityType_Enum.Private, "'U_WizardConfirm'", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Evt, MethodVisibilityType_Enum.Optimized, "PopOver_UC.ActivateComponent", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Static, ControlVisibilityType_Enum.Optimized, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Static, ControlVisibilityType_Enum.Optimized, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("PopOverSection", ControlType_Enum.Static, ControlVisibilityType_Enum.Optimized, "PopOver_Section", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Static, ControlVisibilityType_Enum.Optimized, "PopOver_WC", true)]
	[ControlDef("ButtonConfirmYes", ControlType_Enum.Static, ControlVisibilityType_Enum.Optimized, "I_ButtonConfirmYes", true)]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.Static, ControlVisibilityType_Enum.Optimized, "I_ButtonConfirmNo", true)]
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.Static, ControlVisibilityType_Enum.Optimized, "Section_CondConf_Dialog", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Static, ControlVisibilityType_Enum.Optimized, "PopOver_UC", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Evt, MethodVisibilityType_Enum.Protected, "'ConfirmYes'", true)]
	[MethodDef("StartPage", MethodType_Enum.Sub, MethodVisibilityType_Enum.Private, "'U_StartPage'")]
	[MethodDef("RefreshPage", MethodType_Enum.Sub, MethodVisibilityType_Enum.Private, "'U_RefreshPage'")]
	[MethodDef("ConfirmNo", MethodType_Enum.Evt, MethodVisibilityType_Enum.Protected, "'ConfirmNo'", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.PublicReadonly, "TrnContextAtt")]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.PublicReadonly, "GridStateKey", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.PublicReadonly, "TrnContext")]
	[VariableDef("Window", VariableVisibilityType_Enum.PublicReadonly, "Window")]
	[VariableDef("Message", VariableVisibilityType_Enum.PublicReadonly, "Message")]
	[VariableDef("GridState", VariableVisibilityType_Enum.Private, "GridState", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.PublicReadonly, "WizardData", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.PublicReadonly, "WizardStepCompleted", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.PublicReadonly, "ServerNowVariable", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.PublicReadonly, "GridStateFilterValue", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.PublicReadonly, "ServerDateVariable", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.PublicReadonly, "ConfirmMessage", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Private, "ControlsList", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Private, "ConfirmationSubId", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Private, "ActivityList", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Private, "ActivityListItem", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.PublicReadonly, "ControlsListItem", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Private, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Private, "InCollection", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.PublicReadonly, "HttpRequest")]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Private, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.PublicReadonly, "LineSeparatorControlsListItem", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.PublicReadonly, "GridColumn", true)]
	[VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.PublicReadonly, "K2BFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.PublicReadonly, "GridColumnSelectedByDefault", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.PublicReadonly, "AttributeName", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.PublicReadonly, "ColumnTitle", true)]
	[VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.PublicReadonly, "K2BFilterValuesSDTItem_{InternalName}", true)]
	[MethodDef("Refresh", MethodType_Enum.Evt, MethodVisibilityType_Enum.Optimized, "Refresh", false)]
	[MethodDef("OpenPage", MethodType_Enum.Sub, MethodVisibilityType_Enum.Private, "'U_OpenPage'")]
	[MethodDef("Start", MethodType_Enum.Evt, MethodVisibilityType_Enum.Optimized, "Start")]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.PublicReadonly, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.PublicReadonly, "ConfirmationRequired", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.PublicReadonly, "WizardItemIndex", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.PublicReadonly, "WizardMainSDT", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.PublicReadonly, "WizardItemInCollection", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.PublicReadonly, "PopOverControls", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.PublicReadonly, "GridColumns", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.PublicReadonly, "CurrentColumn", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.PublicReadonly, "FoundColumn", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.PublicReadonly, "PopOverControlsItem", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.PublicReadonly, "PopOverSelectedUrl", true)]

	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		// The webFormPart argument is not read here except to forward it unchanged to each child
		// generator. Any failure to find or parse the template surfaces as an exception rather
		// than an empty string.
		public string GetWebForm(WebFormPart webFormPart)
		{
			XmlDocument webForm;
			XmlDocument hiddenItemsContainer;
			XmlDocument allControlsContainer;
			XmlDocument errorViewerContainer;
			XmlDocument titleContainer;
			XmlDocument conditionalConfirmContainer;

			string webPanelContent;
			StringBuilder sb, sbAllControls, sbHiddenVariables;

			// Both a missing layout object and a null rendered layout raise the same
			// "Err_NoWebForm" message, so the caller cannot tell these two cases apart from the
			// text.
			if (this.LayoutObject == null) { throw new WebPanelDesignerException(WebPanelBuilderStringTable.GetString("Err_NoWebForm")); }

			// The template comes from the layout object rendered for this part's KB object, and
			// every later step edits this one XmlDocument in place.
			webForm = this.LayoutObject.GetHtmlLayout(this.Part.KBObject);

			if (webForm == null) { throw new WebPanelDesignerException(WebPanelBuilderStringTable.GetString("Err_NoWebForm")); }
			// A document that exists but serializes to nothing gets its own error resource,
			// separate from the null checks above.
			if (string.IsNullOrEmpty(webForm.OuterXml)) { throw new WebPanelDesignerException(Resources.WebForm_Error_WebFormEmptyObject); }

			#region prepare titleContainer and replace title
			// With a Title, a text block holding it is placed into K2BSection_TitleContainer; with
			// no Title, the separate "...Delete" DIV is removed instead, so the template carries
			// one placeholder for each outcome.
			if (!string.IsNullOrEmpty(Title))
			{
				titleContainer = new XmlDocument();
				titleContainer.LoadXml(WebFormHelper.TextBlock("ED_TB_Title", "TextBlock_Title", Title));
				RemoveHtmlFromXmlElement("//DIV[@id=\"K2BSection_TitleContainer\"]", titleContainer, webForm, true);
			}
			else
			{
				RemoveHtmlFromXmlElement("//DIV[@id=\"K2BSection_TitleContainerDelete\"]", webForm);
			}
			#endregion

			#region error viewer
			// Same pattern as the title: NeedErrorView decides between inserting an ErrorViewer
			// control and dropping the matching "...Delete" placeholder.
			if (NeedErrorView)
			{
				errorViewerContainer = new XmlDocument();
				errorViewerContainer.LoadXml(WebFormHelper.ErrorViewer("ErrorViewer", "ErrorViewer"));
				RemoveHtmlFromXmlElement("//DIV[@id=\"K2BSection_ErrorViewerContainer\"]", errorViewerContainer, webForm, true);
			}
			else
			{
				RemoveHtmlFromXmlElement("//DIV[@id=\"K2BSection_ErrorViewerContainerDelete\"]", webForm);
			}
			#endregion

			#region conditional confirm container
			// The confirmation dialog is a table holding a hidden id variable, a read-only message
			// variable and Yes/No buttons, built only when HasConditionalConfirm() is true.
			if (HasConditionalConfirm())
			{
				// The cast requires Part to be a FormDesignerPart; any other part type throws
				// InvalidCastException here. The settings supply the button captions and tooltips.
				WebPanelDesignerSettings settings = ((FormDesignerPart)this.Part).GetSettingsProperties<WebPanelDesignerSettings>();

				sb = new StringBuilder();
				sb.Append(WebFormHelper.BeginTable(this.GetControlName("TableConditionalConfirm"), "Table_ConditionalConfirm"));
				sb.Append("<TR align=\"center\" valign=\"middle\"><TD>");

				// Confirmation id
				Dictionary<string, object> hiddenDict = new Dictionary<string, object>();
				// The ConfirmationSubId variable is rendered with visible set to false, so it sits
				// in the form without being shown.
				hiddenDict.Add("visible", false);
				sb.Append(WebForm.Variable(this.GetVariableName("ConfirmationSubId"), string.Empty, null, hiddenDict));

				Dictionary<string, object> dict = new Dictionary<string, object>();
				// The confirmation message is shown read-only, so the user sees but cannot edit
				// the ConfirmMessage text.
				dict.Add("ReadOnly", true);
				sb.Append(WebFormHelper.BeginSection("Section_CondConf_Dialog", "Section_CondConf_Dialog"));
				sb.Append(WebFormHelper.BeginSection(this.GetControlName("Section_CondConf_DialogInner"), "Section_CondConf_DialogInner"));
				sb.Append(WebForm.Variable(this.GetVariableName("ConfirmMessage"), "Attribute_ConditionalConfirm", null, dict));
				sb.Append(WebFormHelper.BeginSection("ConditionalConfirmButtons", "Section_CondConf_Buttons"));
				// Each button uses a fixed control id and is wired to the generated name of the
				// ConfirmYes or ConfirmNo method.
				sb.Append(WebFormHelper.Button("I_ButtonConfirmYes", settings.ConfirmYesCaption, settings.ConfirmYesTooltip, this.GetMethodName("ConfirmYes")));
				sb.Append(WebFormHelper.Button("I_ButtonConfirmNo", settings.ConfirmNoCaption, settings.ConfirmNoTooltip, this.GetMethodName("ConfirmNo")));
				// These three EndSection calls close, in reverse order, the buttons section, the
				// inner dialog section and the outer dialog section; removing or reordering one
				// leaves the markup unbalanced, and LoadXml below would then throw.
				sb.Append(WebFormHelper.EndSection());
				sb.Append(WebFormHelper.EndSection());
				sb.Append(WebFormHelper.EndSection());
				sb.Append("</TD></TR>");
				sb.Append(WebFormHelper.EndTable());

				conditionalConfirmContainer = new XmlDocument();
				// LoadXml needs well-formed XML, so the literal TR/TD tags above must stay matched
				// with the table opened by BeginTable.
				conditionalConfirmContainer.LoadXml(sb.ToString());
				// Unlike the title and error viewer calls, this one passes false as the last flag,
				// and the same DIV id is used whether the feature is on or off.
				RemoveHtmlFromXmlElement("//DIV[@id=\"K2BSection_ConditionalConfirm\"]", conditionalConfirmContainer, webForm, false);
			}
			else
			{
				RemoveHtmlFromXmlElement("//DIV[@id=\"K2BSection_ConditionalConfirm\"]", webForm);
			}
			#endregion

			// The grid container is the only placeholder whose absence is treated as an error, and
			// the check must run before the removal below.
			if (webForm.SelectSingleNode("//DIV[@id=\"K2BSection_AllGridContainer\"]") == null) { throw new WebPanelDesignerException(WebPanelBuilderStringTable.GetString("Err_NoAllGridContainer")); }

			//Remove all web objects and external objects container
			RemoveHtmlFromXmlElement("//DIV[@id=\"K2BSection_AllGridContainer\"]", webForm);

			#region child controls
			// All child markup is wrapped in one outer section so the concatenated fragments form
			// a single root element that LoadXml accepts; with no generating children, this is
			// just an empty section.
			sbAllControls = new StringBuilder();
			sbAllControls.Append(WebFormHelper.BeginSection());

			// Children that do not implement IWebFormGenerator are skipped silently, and the rest
			// appear in the form in the same order as ChildrenNodes.
			foreach (BaseDesignerNode node in ChildrenNodes)
			{
				if (node is IWebFormGenerator)
				{
					sbAllControls.Append(((IWebFormGenerator)node).GetWebForm(webFormPart));
				}
			}

			sbAllControls.Append(WebFormHelper.EndSection());

			allControlsContainer = new XmlDocument();
			allControlsContainer.LoadXml(sbAllControls.ToString());
			// The wrapped child markup goes into the K2BSection_DataGen placeholder rather than
			// into the grid container removed above.
			RemoveHtmlFromXmlElement("//DIV[@id=\"K2BSection_DataGen\"]", allControlsContainer, webForm, false);
			#endregion

			#region hidden items
			sbHiddenVariables = new StringBuilder();
			hiddenItemsContainer = new XmlDocument();
			sbHiddenVariables.Append(WebFormHelper.BeginSection());

			// In XPath, @ContextualHelpValue!="" matches only elements that have the attribute
			// with a non-empty value; elements without the attribute are not counted.
			var variablesWithHelp = SelectElements("//Variable[@ContextualHelpValue!=\"\"]");
			var sdtVariablesWithHelp = SelectElements("//SDTVariable[@ContextualHelpValue!=\"\"]");
			// Plain and SDT variables are counted together, so one variable with help, for example
			// one SDTVariable and zero plain Variables, is enough to add the control.
			if (variablesWithHelp.Count + sdtVariablesWithHelp.Count > 0)
			{
				// A single contextual help user control, bound to the ContextualHelpControlsList
				// variable, serves every variable with help.
				sbHiddenVariables.Append(WebFormHelper.UserControl("I_ContextualHelpUserContol", this.GetVariableName("ContextualHelpControlsList")));
			}

			// The hidden-items section is closed and inserted even when it is empty, so the
			// K2BSection_HiddenItemsContainer placeholder is always handled.
			sbHiddenVariables.Append(WebFormHelper.EndSection());

			hiddenItemsContainer.LoadXml(sbHiddenVariables.ToString());
			RemoveHtmlFromXmlElement("//DIV[@id=\"K2BSection_HiddenItemsContainer\"]", hiddenItemsContainer, webForm, false);
			#endregion

			// The returned string is the whole edited template, including every section filled or
			// removed above.
			webPanelContent = webForm.OuterXml;

			return webPanelContent;
		}
	}
}
