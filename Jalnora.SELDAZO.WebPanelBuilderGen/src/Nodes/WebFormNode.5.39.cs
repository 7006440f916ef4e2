/*
 * Builds the HTML web form for a designer root node by cloning the layout object's HTML template
 * and then filling in or deleting its named DIV sections. GetWebForm works in a fixed order. It
 * first handles the title, the error viewer and the conditional-confirm dialog. It then removes
 * the all-grid container and collects each IWebFormGenerator child's markup into the data-gen
 * section. Last, it adds a contextual help control to the hidden-items section when any Variable
 * or SDTVariable node has a ContextualHelpValue. Child nodes receive the same webFormPart, so a
 * child that also holds generators can pass the call further down the node tree.
 */
using Jalnora.Common.Collections;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Core.Helpers;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.Nodes;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Annotations;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.WebForm;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.WebFormInteraction.ActivityLog;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using GXProperties = Jalnora.Genexus.Common.Properties;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each ControlDef, VariableDef and MethodDef attribute pairs a key with a generated name.
	// GetWebForm looks up names by these keys, such as ConfirmationSubId, ConfirmMessage,
	// TableConditionalConfirm, ConfirmYes, ConfirmNo and ContextualHelpControlsList. If a key is
	// renamed here, every GetControlName, GetVariableName or GetMethodName call that uses it must
	// change as well.
	[ControlDef("PopOverSection", ControlType_Enum.None, ControlVisibilityType_Enum.None, "PopOver_Section")]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Internal, "ControlsList")]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.None, "ControlsListItem")]
	[ControlDef("ContextHelpUserControl", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.None, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.None, "ContextHelpUserControl")]
	[ControlDef("LineSeparatorUserControl", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.None, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.None, "LineSeparatorUserControl")]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Internal, "LineSeparatorControlsList")]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.None, "LineSeparatorControlsListItem")]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.None, ControlVisibilityType_Enum.None, "Table_LineSeparator_ContextHelp_Container")]
	[VariableDef("GridState", VariableVisibilityType_Enum.Internal, "GridState")]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.None, "GridColumn")]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.None, "SELDAZOFilterValuesSDT_{InternalName}")]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.None, "SELDAZOFilterValuesSDTItem_{InternalName}")]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.None, "GridColumnSelectedByDefault")]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.None, "GridStateKey")]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.None, "AttributeName")]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.None, "ColumnTitle")]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.None, "TrnContextAtt", false)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.None, "GridStateFilterValue")]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.None, "ServerDateVariable")]
	[VariableDef("WizardData", VariableVisibilityType_Enum.None, "WizardData")]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.None, "WizardStepCompleted")]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.None, "ServerNowVariable")]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.None, "MultipleFilterItem_{InternalName}")]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.None, "ConfirmationRequired")]
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.None, ControlVisibilityType_Enum.None, "Section_CondConf_Dialog")]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.None, ControlVisibilityType_Enum.None, "TableConditionalConfirm")]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.None, ControlVisibilityType_Enum.None, "I_ButtonConfirmNo")]
	[ControlDef("ButtonConfirmYes", ControlType_Enum.None, ControlVisibilityType_Enum.None, "I_ButtonConfirmYes")]
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.None, ControlVisibilityType_Enum.None, "Section_CondConf_Dialog_Inner")]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.None, ControlVisibilityType_Enum.None, "Confirm_Hidden_ActionsTable")]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Internal, "ConfirmationSubId")]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.None, "ConfirmMessage")]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Internal, "ActivityList")]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Internal, "ActivityListItem")]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Internal, "MultiRowCurrentIndex")]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Internal, "InCollection")]
	[VariableDef("Window", VariableVisibilityType_Enum.None, "Window", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.None, "Message", false)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.None, "TrnContext", false)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.None, "WizardItemIndex")]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.None, "WizardMainSDT")]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.None, "WizardItemInCollection")]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.None, "PopOverControls")]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.None, "PopOverControlsItem")]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.None, "PopOverSelectedUrl")]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.None, "HttpRequest", false)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.None, "GridColumns")]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.None, "CurrentColumn")]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.None, "FoundColumn")]
	[ControlDef("PopOverWebComponent", ControlType_Enum.None, ControlVisibilityType_Enum.None, "PopOver_WC")]
	[ControlDef("PopOverUserControlName", ControlType_Enum.None, ControlVisibilityType_Enum.None, "PopOver_UC")]
	[MethodDef("PopOverClearComponent", MethodType_Enum.TitleBar, MethodVisibilityType_Enum.Public, "PopOver_UC.ClearComponent")]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.TitleBar, MethodVisibilityType_Enum.Public, "PopOver_UC.ActivateComponent")]
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[MethodDef("ConfirmYes", MethodType_Enum.TitleBar, MethodVisibilityType_Enum.Internal, "'ConfirmYes'")]
	[MethodDef("ConfirmNo", MethodType_Enum.TitleBar, MethodVisibilityType_Enum.Internal, "'ConfirmNo'")]
	[MethodDef("StartPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'U_StartPage'", false)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'U_WizardConfirm'")]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.TitleBar, MethodVisibilityType_Enum.Internal, "GlobalEvents.SELDAZO_WizardConfirm")]
	[MethodDef("RefreshPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'U_RefreshPage'", false)]
	[MethodDef("OpenPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'U_OpenPage'", false)]
	[MethodDef("Start", MethodType_Enum.TitleBar, MethodVisibilityType_Enum.Public, "Start", false)]
	[MethodDef("Refresh", MethodType_Enum.TitleBar, MethodVisibilityType_Enum.Public, "Refresh", false)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator,
		IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		// Keeps the JIT from inlining this method into its callers.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string GetWebForm(WebFormPart webFormPart)
		{
			// Starts as null and is assigned only in the branch that clones the layout template.
			// Every other branch throws, so later code always works on a cloned document.
			XmlDocument webFormXml = null;
			StringBuilder tableBuilder;
			XmlDocument tableXml;
			StringBuilder webFormVariableBuilder;
			XmlDocument hiddenItemsXml;
			XmlDocument datagenXml;
			XmlDocument titleXml;
			XmlDocument errorViewerXml;
			Dictionary<string, object> htmlInformation;

			WebPanelDesignerSettings webPanelSettings;
			// The HTML template must come from a layout object. A missing layout object and a
			// layout object with no HtmlLayoutSDT value both raise the same
			// WEBFORM_HTML_SDT_ERROR.
			if(this.LayoutObject != null)
			{
				// Reads the node property whose definition matches the HtmlLayoutSDT property id.
				// The result is used below as an XmlDocument template.
				object layoutObjectSdt = this.LayoutObject.GetNodeProperty(this.ObjectDesignerEngine.GetPropertiesById(Properties.HtmlLayoutSDT.Id));

				if(layoutObjectSdt == null)
				{
					throw new WebPanelDesignerException(HtmlPanellGenMessages.WEBFORM_HTML_SDT_ERROR);
				}
				else if(!this.LayoutObject.SupportsHtmlGeneration)
				{
					throw new WebPanelDesignerException(HtmlPanellGenMessages.WEBFORM_HTML_SDT_INVALID);
				}
				else
				{
					// Clones the template so the section inserts and removals below change only
					// this copy. A value that is not an XmlDocument fails at this cast with an
					// InvalidCastException.
					webFormXml = (XmlDocument)((XmlDocument)layoutObjectSdt).Clone();
				}
			}
			else
				throw new WebPanelDesignerException(HtmlPanellGenMessages.WEBFORM_HTML_SDT_ERROR);

			// With a non-empty Title, a TextBlock named TextBlock_Title is placed into the
			// SELDAZOSection_TitleContainer DIV. With a null or empty Title, the DIV with id
			// SELDAZOSection_TitleContainerDelete is removed instead, because the insert and
			// removal paths target different ids.
			if((!string.IsNullOrEmpty(this.Title)))
			{
				titleXml = new XmlDocument();
				titleXml.InnerXml = Jalnora.Genexus.Common.Helpers.WebForm.TextBlock("ED_TB_Title", "TextBlock_Title", this.Title);
				Jalnora.Genexus.Common.Helpers.WebForm.ReadHtml("//DIV[@id=\"SELDAZOSection_TitleContainer\"]", titleXml, webFormXml, true);
			}
			else
				Jalnora.Genexus.Common.Helpers.WebForm.RemoveHtmlElement("//DIV[@id=\"SELDAZOSection_TitleContainerDelete\"]", webFormXml);

			// Works the same way as the title step: an ErrorViewer control goes into
			// SELDAZOSection_ErrorViewerContainer, or the
			// SELDAZOSection_ErrorViewerContainerDelete DIV is removed.
			if((NeedErrorView))
			{
				errorViewerXml = new XmlDocument();
				errorViewerXml.InnerXml = Jalnora.Genexus.Common.Helpers.WebForm.ErrorViewer("ErrorViewer", "ErrorViewer");
				Jalnora.Genexus.Common.Helpers.WebForm.ReadHtml("//DIV[@id=\"SELDAZOSection_ErrorViewerContainer\"]", errorViewerXml, webFormXml, true);
			}
			else
				Jalnora.Genexus.Common.Helpers.WebForm.RemoveHtmlElement("//DIV[@id=\"SELDAZOSection_ErrorViewerContainerDelete\"]", webFormXml);

            // The confirmation dialog markup is built only when the node has a conditional
            // confirm. Otherwise the SELDAZOSection_ConditionalConfirm DIV is removed, so the
            // template never keeps an empty placeholder.
            if (this.HasConditionalConfirm())
            {
                // The settings supply the captions and image URLs for the Yes and No buttons.
                webPanelSettings = this.GetSettingsProperties<WebPanelDesignerSettings>();
                webFormVariableBuilder = new StringBuilder();
                // The outer table wraps the whole dialog. Inside its single cell are the hidden
                // ConfirmationSubId variable and then the dialog sections.
                webFormVariableBuilder.Append(ControlDefTagHelper.TableControlDefTag(this.GetControlName("TableConditionalConfirm"), "Table_ConditionalConfirm"));
                webFormVariableBuilder.Append("<TR align=\"center\" valign=\"middle\"><TD>");
                // This dictionary holds only visible=false, for the ConfirmationSubId variable.
                htmlInformation = new Dictionary<string, object>();
                htmlInformation.Add("visible", false);
                webFormVariableBuilder.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable(this.GetVariableName("ConfirmationSubId"), string.Empty, null, htmlInformation));
                // A fresh dictionary is needed here. Reusing the first one would also make
                // ConfirmMessage carry visible=false as well as ReadOnly.
                htmlInformation = new Dictionary<string, object>();
                htmlInformation.Add("ReadOnly", true);
                // Opens three nested sections: the dialog, then its inner section, then the
                // buttons section. These are closed by the three EndControlDefTag calls further
                // down, in reverse order.
                webFormVariableBuilder.Append(ControlDefTagHelper.ControlDefTag("Section_CondConf_Dialog", "Section_CondConf_Dialog"));
                webFormVariableBuilder.Append(ControlDefTagHelper.ControlDefTag("Section_CondConf_DialogInner", "Section_CondConf_DialogInner"));
                webFormVariableBuilder.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable(this.GetVariableName("ConfirmMessage"), "Attribute_ConditionalConfirm", null, htmlInformation));
                webFormVariableBuilder.Append(ControlDefTagHelper.ControlDefTag("ConditionalConfirmButtons", "Section_CondConf_Buttons"));
                // Both buttons are wired to the ConfirmYes and ConfirmNo method names declared in
                // the class attributes.
                webFormVariableBuilder.Append(Jalnora.Genexus.Common.Helpers.WebForm.Button("I_ButtonConfirmYes", webPanelSettings.ConditionalConfirm.Yes.Caption, webPanelSettings.ConditionalConfirm.Yes.ImgUrl, this.GetMethodName("ConfirmYes")));
                webFormVariableBuilder.Append(Jalnora.Genexus.Common.Helpers.WebForm.Button("I_ButtonConfirmNo", webPanelSettings.ConditionalConfirm.No.Caption, webPanelSettings.ConditionalConfirm.No.ImgUrl, this.GetMethodName("ConfirmNo")));
                // Closes, in order, the buttons section, the inner dialog and the outer dialog.
                webFormVariableBuilder.Append(ControlDefTagHelper.EndControlDefTag());
                webFormVariableBuilder.Append(ControlDefTagHelper.EndControlDefTag());
                webFormVariableBuilder.Append(ControlDefTagHelper.EndControlDefTag());
                webFormVariableBuilder.Append("</TD></TR>");
                webFormVariableBuilder.Append(ControlDefTagHelper.EndTableControlDefTag());
                tableXml = new XmlDocument();
                // Assigning InnerXml parses the built text. The builder must yield well-formed XML
                // with one root, which here is the table tag, or an XmlException is thrown.
                tableXml.InnerXml = webFormVariableBuilder.ToString();
                // The false flag differs from the title and error viewer inserts, which pass true.
                Jalnora.Genexus.Common.Helpers.WebForm.ReadHtml("//DIV[@id=\"SELDAZOSection_ConditionalConfirm\"]", tableXml, webFormXml, false);
            }
            else
                Jalnora.Genexus.Common.Helpers.WebForm.RemoveHtmlElement("//DIV[@id=\"SELDAZOSection_ConditionalConfirm\"]", webFormXml);

			// The template must contain the SELDAZOSection_AllGridContainer DIV. If it is missing,
			// generation stops with WEBFORM_PANEL_ERROR. If it is present, it is deleted from the
			// output.
			if((webFormXml.DocumentElement.SelectSingleNode("//DIV[@id=\"SELDAZOSection_AllGridContainer\"]")) == null)
				throw new WebPanelDesignerException(PanelGenLegacyMessages.WEBFORM_PANEL_ERROR);
			else
				Jalnora.Genexus.Common.Helpers.WebForm.RemoveHtmlElement("//DIV[@id=\"SELDAZOSection_AllGridContainer\"]", webFormXml);

			tableBuilder = new StringBuilder();
			// The opening and closing ControlDef tags give the children's fragments a single root,
			// so the text parses even when no child contributes markup. For example, with no
			// IWebFormGenerator children, datagenXml is just the empty wrapper.
			tableBuilder.Append(ControlDefTagHelper.ControlDefTag());
			// Nodes that do not implement IWebFormGenerator are skipped. The rest are appended in
			// enumeration order, which becomes their order in the data-gen section.
			foreach (BaseDesignerNode item in this)
			{
				if (item is IWebFormGenerator)
				{
					tableBuilder.Append(((IWebFormGenerator)item).GetWebForm(webFormPart));
				}
			}
			tableBuilder.Append(ControlDefTagHelper.EndControlDefTag());
			datagenXml = new XmlDocument();
			datagenXml.InnerXml = tableBuilder.ToString();
			Jalnora.Genexus.Common.Helpers.WebForm.ReadHtml("//DIV[@id=\"SELDAZOSection_DataGen\"]", datagenXml, webFormXml, false);

			tableBuilder = new StringBuilder();
			hiddenItemsXml = new XmlDocument();
			tableBuilder.Append(ControlDefTagHelper.ControlDefTag());
			// Both queries run through SelectElements on this node, one for plain variables and
			// one for SDT variables.
			IBaseCollection<BaseDesignerNode> helpVariables = base.SelectElements("//Variable[@ContextualHelpValue!=\"\"]");
			IBaseCollection<BaseDesignerNode> helpSdtVariables = base.SelectElements("//SDTVariable[@ContextualHelpValue!=\"\"]");
			// Only the total matters. For example, 0 plain and 2 SDT variables with help text
			// gives 2, so one contextual help control is added. 0 and 0 leaves only the empty
			// wrapper in the hidden-items section.
			if (helpVariables.Count + helpSdtVariables.Count > 0)
			{
				// A single control serves every variable with help text. It is bound to the
				// ContextualHelpControlsList variable.
				tableBuilder.Append(Jalnora.Genexus.Common.Helpers.WebForm.ContextualHelpUserControl("I_ContextualHelpUserContol", this.GetVariableName("ContextualHelpControlsList")));
			}
			tableBuilder.Append(ControlDefTagHelper.EndControlDefTag());
			hiddenItemsXml.InnerXml = tableBuilder.ToString();
			Jalnora.Genexus.Common.Helpers.WebForm.ReadHtml("//DIV[@id=\"SELDAZOSection_HiddenItemsContainer\"]", hiddenItemsXml, webFormXml, false);

			// Returns the serialized clone after all section edits. The layout object's own
			// template is left as it was.
			return webFormXml.InnerXml;
		}
	}
}
