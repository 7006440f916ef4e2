/*
 * Builds the final web form markup for a web panel from its stored layout. GetWebForm clones the
 * layout XML kept as a custom property of the part's object and edits only that copy, locating
 * placeholder DIVs by id. It fills or deletes the title, error viewer and conditional confirm
 * areas, requires and then removes the all-grid container, splices in the markup of the child
 * nodes that generate web forms, and fills the hidden items area. Each generated fragment is
 * parsed with LoadXml before it is spliced in, so it must be well-formed XML with one root. The
 * edited clone's outer XML is the result.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using System.Collections.Generic;
	using System.Text;
	using System.Xml;
	using Artech.Common.Collections;
	using Artech.Genexus.Common.Helpers;
	using Artech.Genexus.Common.Parts;
	using Jalnora.SELDAZO.Common.CodeParseHelper;
	using Jalnora.SELDAZO.ObjectDesigner;
	using Jalnora.SELDAZO.ObjectDesigner.Commands;
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
	using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
	using LanviRa.Resources;

	/// <summary>
	/// When creating a Web Panel object a WebFormNode is used.
	/// </summary>
	[NodeDefinitionAttribute("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[ControlDefAttribute("Section_CondConf_DialogInner", ControlType_Enum.Default, ControlVisibilityType_Enum.Design_RunTime, "Section_CondConf_Dialog_Inner", true)]
	[MethodDefAttribute("GlobalWizardConfirm", MethodType_Enum.OnEvent, MethodVisibilityType_Enum.Design_RunTime, "GlobalEvents.K2B_WizardConfirm", true)]
	[ControlDefAttribute("ContextHelpUserControl", ControlType_Enum.Default, ControlVisibilityType_Enum.Design_RunTime, "ContextHelpUserControl", true)]
	[MethodDefAttribute("PopOverClearComponent", MethodType_Enum.OnEvent, MethodVisibilityType_Enum.RunTime_Only, "PopOver_UC.ClearComponent", true)]
	[ControlDefAttribute("LineSeparatorUserControl", ControlType_Enum.Default, ControlVisibilityType_Enum.Design_RunTime, "LineSeparatorUserControl", true)]
	[ControlDefAttribute("TableConditionalConfirm", ControlType_Enum.Default, ControlVisibilityType_Enum.Design_RunTime, "TableConditionalConfirm", true)]
	[MethodDefAttribute("UserWizardConfirm", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.Design_Only, "'U_WizardConfirm'", true)]
	[MethodDefAttribute("PopOverActivateComponent", MethodType_Enum.OnEvent, MethodVisibilityType_Enum.RunTime_Only, "PopOver_UC.ActivateComponent", true)]
	[ControlDefAttribute("Confirm_Hidden_ActionsTable", ControlType_Enum.Default, ControlVisibilityType_Enum.Design_RunTime, "Confirm_Hidden_ActionsTable", true)]
	[ControlDefAttribute("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Default, ControlVisibilityType_Enum.Design_RunTime, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDefAttribute("PopOverSection", ControlType_Enum.Default, ControlVisibilityType_Enum.Design_RunTime, "PopOver_Section", true)]
	[ControlDefAttribute("PopOverWebComponent", ControlType_Enum.Default, ControlVisibilityType_Enum.Design_RunTime, "PopOver_WC", true)]
	[ControlDefAttribute("ButtonConfirmYes", ControlType_Enum.Default, ControlVisibilityType_Enum.Design_RunTime, "I_ButtonConfirmYes", true)]
	[ControlDefAttribute("ButtonConfirmNo", ControlType_Enum.Default, ControlVisibilityType_Enum.Design_RunTime, "I_ButtonConfirmNo", true)]
	[ControlDefAttribute("Section_CondConf_Dialog", ControlType_Enum.Default, ControlVisibilityType_Enum.Design_RunTime, "Section_CondConf_Dialog", true)]
	[ControlDefAttribute("PopOverUserControlName", ControlType_Enum.Default, ControlVisibilityType_Enum.Design_RunTime, "PopOver_UC", true)]
	[MethodDefAttribute("ConfirmYes", MethodType_Enum.OnEvent, MethodVisibilityType_Enum.Design_RunTime, "'ConfirmYes'", true)]
	[MethodDefAttribute("StartPage", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.Design_Only, "'U_StartPage'", false)]
	[MethodDefAttribute("RefreshPage", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.Design_Only, "'U_RefreshPage'", false)]
	[MethodDefAttribute("ConfirmNo", MethodType_Enum.OnEvent, MethodVisibilityType_Enum.Design_RunTime, "'ConfirmNo'", true)]
	[VariableDefAttribute("TrnContextAtt", VariableVisibilityType_Enum.RunTime_Only, "TrnContextAtt", false)]
	[VariableDefAttribute("GridStateKey", VariableVisibilityType_Enum.RunTime_Only, "GridStateKey", true)]
	[VariableDefAttribute("TrnContext", VariableVisibilityType_Enum.RunTime_Only, "TrnContext", false)]
	[VariableDefAttribute("Window", VariableVisibilityType_Enum.RunTime_Only, "Window", false)]
	[VariableDefAttribute("Message", VariableVisibilityType_Enum.RunTime_Only, "Message", false)]
	[VariableDefAttribute("GridState", VariableVisibilityType_Enum.Design_RunTime, "GridState", true)]
	[VariableDefAttribute("WizardData", VariableVisibilityType_Enum.RunTime_Only, "WizardData", true)]
	[VariableDefAttribute("StepCompleted", VariableVisibilityType_Enum.RunTime_Only, "WizardStepCompleted", true)]
	[VariableDefAttribute("ServerNowVariable", VariableVisibilityType_Enum.RunTime_Only, "ServerNowVariable", true)]
	[VariableDefAttribute("GridStateFilterValue", VariableVisibilityType_Enum.RunTime_Only, "GridStateFilterValue", true)]
	[VariableDefAttribute("ServerDateVariable", VariableVisibilityType_Enum.RunTime_Only, "ServerDateVariable", true)]
	[VariableDefAttribute("ConfirmMessage", VariableVisibilityType_Enum.RunTime_Only, "ConfirmMessage", true)]
	[VariableDefAttribute("ContextualHelpControlsList", VariableVisibilityType_Enum.Design_RunTime, "ControlsList", true)]
	[VariableDefAttribute("ConfirmationSubId", VariableVisibilityType_Enum.Design_RunTime, "ConfirmationSubId", true)]
	[VariableDefAttribute("ActivityList", VariableVisibilityType_Enum.Design_RunTime, "ActivityList", true)]
	[VariableDefAttribute("ActivityListItem", VariableVisibilityType_Enum.Design_RunTime, "ActivityListItem", true)]
	[VariableDefAttribute("ContextualHelpControlsListItem", VariableVisibilityType_Enum.RunTime_Only, "ControlsListItem", true)]
	[VariableDefAttribute("MultiRowCurrentIndex", VariableVisibilityType_Enum.Design_RunTime, "MultiRowCurrentIndex", true)]
	[VariableDefAttribute("InCollection", VariableVisibilityType_Enum.Design_RunTime, "InCollection", true)]
	[VariableDefAttribute("HttpRequest", VariableVisibilityType_Enum.RunTime_Only, "HttpRequest", false)]
	[VariableDefAttribute("LineSeparatorControlsList", VariableVisibilityType_Enum.Design_RunTime, "LineSeparatorControlsList", true)]
	[VariableDefAttribute("LineSeparatorControlsListItem", VariableVisibilityType_Enum.RunTime_Only, "LineSeparatorControlsListItem", true)]
	[VariableDefAttribute("GridColumn", VariableVisibilityType_Enum.RunTime_Only, "GridColumn", true)]
	[VariableDefAttribute("K2BFilterValuesSDT", VariableVisibilityType_Enum.RunTime_Only, "K2BFilterValuesSDT_{InternalName}", true)]
	[VariableDefAttribute("SelectedByDefault", VariableVisibilityType_Enum.RunTime_Only, "GridColumnSelectedByDefault", true)]
	[VariableDefAttribute("AttributeName", VariableVisibilityType_Enum.RunTime_Only, "AttributeName", true)]
	[VariableDefAttribute("ColumnTitle", VariableVisibilityType_Enum.RunTime_Only, "ColumnTitle", true)]
	[VariableDefAttribute("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.RunTime_Only, "K2BFilterValuesSDTItem_{InternalName}", true)]
	[MethodDefAttribute("Refresh", MethodType_Enum.OnEvent, MethodVisibilityType_Enum.RunTime_Only, "Refresh", false)]
	[MethodDefAttribute("OpenPage", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.Design_Only, "'U_OpenPage'", false)]
	[MethodDefAttribute("Start", MethodType_Enum.OnEvent, MethodVisibilityType_Enum.RunTime_Only, "Start", false)]
	[VariableDefAttribute("MultipleFilterItem", VariableVisibilityType_Enum.RunTime_Only, "MultipleFilterItem_{InternalName}", true)]
	[VariableDefAttribute("ConfirmationRequired", VariableVisibilityType_Enum.RunTime_Only, "ConfirmationRequired", true)]
	[VariableDefAttribute("ActivityLogProperties")]
	[VariableDefAttribute("ActivityLogProperty")]
	[VariableDefAttribute("WizardItemIndex", VariableVisibilityType_Enum.RunTime_Only, "WizardItemIndex", true)]
	[VariableDefAttribute("WizardMainSDT", VariableVisibilityType_Enum.RunTime_Only, "WizardMainSDT", true)]
	[VariableDefAttribute("WizardItemInCollection", VariableVisibilityType_Enum.RunTime_Only, "WizardItemInCollection", true)]
	[VariableDefAttribute("PopOverControlsSDT", VariableVisibilityType_Enum.RunTime_Only, "PopOverControls", true)]
	[VariableDefAttribute("GridColumns", VariableVisibilityType_Enum.RunTime_Only, "GridColumns", true)]
	[VariableDefAttribute("CurrentColumn", VariableVisibilityType_Enum.RunTime_Only, "CurrentColumn", true)]
	[VariableDefAttribute("FoundColumn", VariableVisibilityType_Enum.RunTime_Only, "FoundColumn", true)]
	[VariableDefAttribute("PopOverControlsSDTItem", VariableVisibilityType_Enum.RunTime_Only, "PopOverControlsItem", true)]
	[VariableDefAttribute("PopOverSelectedUrl", VariableVisibilityType_Enum.RunTime_Only, "PopOverSelectedUrl", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, Jalnora.SELDAZO.Common.Helpers.PopOver.IPopOverGenerator, Jalnora.SELDAZO.Common.IForm
	{
		// Produces the web form by editing a copy of the layout in a fixed order and returning it
		// as a string. It throws WebPanelDesignerException when the layout is absent, is a string,
		// or lacks the all-grid container.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string GetWebForm(WebFormPart webFormPart)
		{
			// A missing layout object is reported the same way as an empty layout property below,
			// through the EmptyLayout resource.
			if (LayoutObject == null)
				throw new WebPanelDesignerException(Resources.EmptyLayout);

			// The layout is read for this part's own object, so the same layout object can yield
			// different values for different objects.
			object layout = this.LayoutObject.Layout.GetCustomProperty(this.WebPanelPart.KBObject);
			if (layout == null)
				throw new WebPanelDesignerException(Resources.EmptyLayout);

			// A string value is rejected with a separate message before the cast below, because a
			// string cannot be treated as an XmlNode.
			if (layout is string)
				throw new WebPanelDesignerException(Resources.InvalidLayout);

			// Cloning keeps every later edit off the stored layout, so repeated calls each start
			// from the same source. The cast to XmlDocument throws InvalidCastException if the
			// value is some other kind of node or object.
			XmlDocument layoutDocument = (XmlDocument)((XmlNode)layout).Clone();

			// The delete and replace paths target different ids: an empty or null title removes
			// the "...TitleContainerDelete" DIV, and a set title replaces the "...TitleContainer"
			// DIV with a text block.
			if (string.IsNullOrEmpty(this.Title))
			{
				XmlDocumentHelper.DeleteNode("//DIV[@id=\"K2BSection_TitleContainerDelete\"]", layoutDocument);
			}
			else
			{
				XmlDocument titleDocument = new XmlDocument();
				titleDocument.LoadXml(GeneratorHelper.TextBlockWebForm("ED_TB_Title", "TextBlock_Title", Title));
				XmlDocumentHelper.ReplaceNode("//DIV[@id=\"K2BSection_TitleContainer\"]", titleDocument, layoutDocument, true);
			}

			// As with the title, the error viewer is either placed into "...ErrorViewerContainer"
			// or its "...Delete" DIV is removed.
			if (this.NeedErrorView)
			{
				XmlDocument errorViewerDocument = new XmlDocument();
				errorViewerDocument.LoadXml(GeneratorHelper.PlayerErrorViewerWebForm("ErrorViewer", "ErrorViewer"));
				XmlDocumentHelper.ReplaceNode("//DIV[@id=\"K2BSection_ErrorViewerContainer\"]", errorViewerDocument, layoutDocument, true);
			}
			else
			{
				XmlDocumentHelper.DeleteNode("//DIV[@id=\"K2BSection_ErrorViewerContainerDelete\"]", layoutDocument);
			}

			// When conditional confirmation applies, the "K2BSection_ConditionalConfirm" DIV is
			// replaced with a one-cell table. Otherwise that same DIV is deleted, so the
			// placeholder never reaches the output.
			if (this.HasConditionalConfirm())
			{
				// The captions and theme classes of the Yes and No buttons come from the part's
				// designer settings.
				WebPanelDesignerSettings settings = this.WebPanelPart.GetSettingsProperties<WebPanelDesignerSettings>();

				StringBuilder confirmHtml = new StringBuilder();
				confirmHtml.Append(GeneratorHelper.BeginTable(GetControlName("TableConditionalConfirm"), "Table_ConditionalConfirm"));
				confirmHtml.Append("<TR align=\"center\" valign=\"middle\"><TD>");

				// The ConfirmationSubId variable is emitted with visible set to false, so it is
				// present in the form but not shown.
				Dictionary<string, object> variableProperties = new Dictionary<string, object>();
				variableProperties.Add("visible", false);
				confirmHtml.Append(WebForm.Variable(GetVariableName("ConfirmationSubId"), string.Empty, null, variableProperties));

				// A fresh dictionary is created so that the hidden flag above does not carry over.
				// ConfirmMessage gets only ReadOnly set to true.
				variableProperties = new Dictionary<string, object>();
				variableProperties.Add("ReadOnly", true);
				// Three sections are opened here, in the order dialog, inner and buttons. The
				// three EndSection calls close them in reverse, and the table ends after them,
				// which keeps the fragment well-formed for LoadXml.
				confirmHtml.Append(GeneratorHelper.BeginSection("Section_CondConf_Dialog", "Section_CondConf_Dialog"));
				confirmHtml.Append(GeneratorHelper.BeginSection("Section_CondConf_DialogInner", "Section_CondConf_DialogInner"));
				confirmHtml.Append(WebForm.Variable(GetVariableName("ConfirmMessage"), "Attribute_ConditionalConfirm", null, variableProperties));
				confirmHtml.Append(GeneratorHelper.BeginSection("ConditionalConfirmButtons", "Section_CondConf_Buttons"));
				// Each button is bound to the name that GetMethodName returns for ConfirmYes or
				// ConfirmNo, which are the events declared on the class.
				confirmHtml.Append(GeneratorHelper.Button("I_ButtonConfirmYes", settings.ConfirmYesCaption, settings.ConfirmYesThemeClass, GetMethodName("ConfirmYes")));
				confirmHtml.Append(GeneratorHelper.Button("I_ButtonConfirmNo", settings.ConfirmNoCaption, settings.ConfirmNoThemeClass, GetMethodName("ConfirmNo")));
				confirmHtml.Append(GeneratorHelper.EndSection());
				confirmHtml.Append(GeneratorHelper.EndSection());
				confirmHtml.Append(GeneratorHelper.EndSection());

				confirmHtml.Append("</TD></TR>");
				confirmHtml.Append(GeneratorHelper.EndTable());

				XmlDocument conditionalConfirmDocument = new XmlDocument();
				conditionalConfirmDocument.LoadXml(confirmHtml.ToString());
				// This call passes false as the last argument, while the title and error viewer
				// replacements pass true.
				XmlDocumentHelper.ReplaceNode("//DIV[@id=\"K2BSection_ConditionalConfirm\"]", conditionalConfirmDocument, layoutDocument, false);
			}
			else
			{
				XmlDocumentHelper.DeleteNode("//DIV[@id=\"K2BSection_ConditionalConfirm\"]", layoutDocument);
			}

			// The all-grid container must exist even though it is deleted at once. A layout
			// without it is rejected here, before any child markup is generated.
			if (layoutDocument.SelectSingleNode("//DIV[@id=\"K2BSection_AllGridContainer\"]") == null)
				throw new WebPanelDesignerException(Resources.MissingAllGridContainer);

			XmlDocumentHelper.DeleteNode("//DIV[@id=\"K2BSection_AllGridContainer\"]", layoutDocument);

			StringBuilder html = new StringBuilder();
			// All child fragments are wrapped in one section, which gives LoadXml a single root
			// element whether zero, one or many children contribute.
			html.Append(GeneratorHelper.BeginSection());
			// Children are visited in their stored order, and only those that implement
			// IWebFormGenerator add markup. Each gets the same webFormPart.
			foreach (BaseDesignerNode node in Children)
			{
				if (node is IWebFormGenerator)
				{
					html.Append(((IWebFormGenerator)node).GetWebForm(webFormPart));
				}
			}
			html.Append(GeneratorHelper.EndSection());

			XmlDocument dataDocument = new XmlDocument();
			dataDocument.LoadXml(html.ToString());
			// The combined child markup takes the place of the "K2BSection_DataGen" DIV.
			XmlDocumentHelper.ReplaceNode("//DIV[@id=\"K2BSection_DataGen\"]", dataDocument, layoutDocument, false);

			html = new StringBuilder();
			XmlDocument hiddenItemsDocument = new XmlDocument();
			html.Append(GeneratorHelper.BeginSection());

			// Both plain and SDT variables count, but only those whose ContextualHelpValue is not
			// empty. For example, one Variable and zero SDTVariables with help text give a count
			// of 1, so the control is added.
			IBaseCollection<BaseDesignerNode> variables = base.SelectElements("//Variable[@ContextualHelpValue!=\"\"]");
			IBaseCollection<BaseDesignerNode> sdtVariables = base.SelectElements("//SDTVariable[@ContextualHelpValue!=\"\"]");
			if (variables.Count + sdtVariables.Count > 0)
			{
				// The contextual help control is emitted once at most and is bound to the
				// ContextualHelpControlsList variable, however many variables carry help.
				html.Append(GeneratorHelper.ContextualHelpUserControl("I_ContextualHelpUserContol", GetVariableName("ContextualHelpControlsList")));
			}
			// The wrapper section is emitted even when no help control was added, so the hidden
			// items DIV is always replaced rather than left as a placeholder.
			html.Append(GeneratorHelper.EndSection());

			hiddenItemsDocument.LoadXml(html.ToString());
			XmlDocumentHelper.ReplaceNode("//DIV[@id=\"K2BSection_HiddenItemsContainer\"]", hiddenItemsDocument, layoutDocument, false);

			// The outer XML of the edited clone is returned. The stored layout itself is left
			// unchanged.
			return layoutDocument.OuterXml;
		}
	}
}
