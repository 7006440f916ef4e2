/*
 * Builds a web panel's HTML form by loading the layout's HTML skeleton as an XmlDocument and
 * working through its named DIV sections in a fixed order. Each optional part (title, error
 * viewer, conditional confirm dialog) is built as a fragment document and handed to FillSection,
 * or its container is passed to RemoveContainer. The all-grid container is required and then
 * removed. Each child node that implements IWebFormGenerator then contributes its markup to the
 * data section, and contextual help markup goes into the hidden items section. The edited skeleton
 * is returned as one XML string.
 */
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// These attributes declare the variables, controls and methods this root node contributes.
	// GetWebForm reads several of them back by their first argument: "ConditionalConfirmDialog"
	// through GetControlDef, and "ConfirmationSubId", "ConfirmMessage" and
	// "ContextualHelpControlsList" through GetVariableInternalname. Some third arguments carry an
	// {InternalName} placeholder inside the name.
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Advanced, "WizardStepCompleted", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Advanced, "PopOverSelectedUrl", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Advanced, "FoundColumn", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Advanced, "PopOverControlsItem", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Advanced, "ModalWindowOrigin", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Advanced, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Advanced, "GridColumns", true)]
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Advanced, "CurrentColumn", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Advanced, "AttributeName", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Advanced, "WizardItemInCollection", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Advanced, "WizardItemIndex", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.Advanced, "SavedGridView", true)]
	[VariableDef("Session")]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Advanced, "ColumnTitle", true)]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("Guid")]
	[VariableDef("OutFile")]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Advanced, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Advanced, "WizardMainSDT", true)]
	[ControlDef("ModalWebComponent", ControlType_Enum.Default, ControlVisibilityType_Enum.Default, "K2BT_ModalWindowComponent", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Advanced, "GridColumnSelectedByDefault", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.Advanced, "GridConfiguration", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Advanced, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Advanced, "GridColumn", true)]
	[ControlDef("ModalWindow", ControlType_Enum.Default, ControlVisibilityType_Enum.Default, "K2BT_ModalWindow", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.GlobalEvent, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.GlobalEvent, "GlobalEvents.K2BT_ModalCancelled", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.GlobalEvent, "PopOver_UC.ClearComponent", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Function, MethodVisibilityType_Enum.Private, "'U_WizardConfirm'", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.GlobalEvent, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.GlobalEvent, "K2BT_ModalWindow.OnClose", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Default, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Advanced, "ControlsListItem", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Advanced, "ConfirmMessage", true)]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.Default, ControlVisibilityType_Enum.Default, "K2BT_ConfirmDialog", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Default, "ConfirmationSubId", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Default, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Advanced, "ConfirmationRequired", true)]
	[MethodDef("OpenPage", MethodType_Enum.Function, MethodVisibilityType_Enum.Private, "'U_OpenPage'", false)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Default, "ActivityListItem", true)]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.GlobalEvent, "Refresh", false)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Default, "ActivityList", true)]
	[MethodDef("StartPage", MethodType_Enum.Function, MethodVisibilityType_Enum.Private, "'U_StartPage'", false)]
	[MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Default, "'ConfirmNo'", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Default, "'ConfirmYes'", true)]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Default, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[MethodDef("RefreshPage", MethodType_Enum.Function, MethodVisibilityType_Enum.Private, "'U_RefreshPage'", false)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.Default, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Default, "LineSeparatorControlsList", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Default, ControlVisibilityType_Enum.Default, "PopOver_WC", true)]
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.GlobalEvent, "Start", false)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Default, ControlVisibilityType_Enum.Default, "PopOver_UC", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Default, "GridState", true)]
	[ControlDef("PopOverSection", ControlType_Enum.Default, ControlVisibilityType_Enum.Default, "PopOver_Section", true)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Advanced, "ModalEventProgramName", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Advanced, "WizardData", true)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Advanced, "ModalEventReturnValues", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Advanced, "ServerNowVariable", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Advanced, "GridStateFilterValue", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Advanced, "ServerDateVariable", true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Advanced, "GridStateKey", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Default, ControlVisibilityType_Enum.Default, "ContextHelpUserControl", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Default, ControlVisibilityType_Enum.Default, "Table_LineSeparator_ContextHelp_Container", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Advanced, "HttpRequest", false)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Default, ControlVisibilityType_Enum.Default, "LineSeparatorUserControl", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Advanced, "LineSeparatorControlsListItem", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Default, "MultiRowCurrentIndex", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Advanced, "TrnContext", false)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Advanced, "TrnContextAtt", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.Advanced, "Message", false)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Default, "InCollection", true)]
	[VariableDef("Window", VariableVisibilityType_Enum.Advanced, "Window", false)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Advanced, "PopOverControls", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		// NoInlining keeps the JIT from inlining this method into its callers. The method either
		// returns the whole form as XML or throws WebPanelDesignerException when the layout is
		// missing, uses sections, or lacks the all-grid container.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetWebForm(WebFormPart webFormPart)
		{
			// With no layout object there is no skeleton to fill, so generation stops with the
			// generic unknown-error message.
			if (LayoutObject == null)
			{
				throw new WebPanelDesignerException(Jalnora.Common.Properties.Resources.UnknownErrorSection);
			}
			// The visual is resolved for the KB object that owns the form designer part. A null
			// result aborts with the same generic message as a missing layout object.
			var visual = LayoutObject.Layout.GetVisual(FormDesignerPart.KBObject);
			if (visual == null)
			{
				throw new WebPanelDesignerException(Jalnora.Common.Properties.Resources.UnknownErrorSection);
			}
			// Section layouts are rejected before any skeleton edit, so no partial output is
			// produced for them.
			if (visual.IsSectionLayout)
			{
				throw new WebPanelDesignerException(ControlBuilderResources.Sections_ContainerGridUnsupported);
			}
			// Every later step edits the document referenced here, and its OuterXml is the return
			// value.
			XmlDocument xmlDocument = visual.HTMLSkeleton;

			// A null or empty Title takes the else branch. The fill targets the id
			// SELDAZOSection_TitleContainer, while the removal targets a different id ending in
			// "Delete".
			if (!string.IsNullOrEmpty(Title))
			{
				XmlDocument xmlDocument4 = new XmlDocument();
				// Setting InnerXml parses the string, so the TextBlock markup must be well-formed
				// XML with a single root.
				xmlDocument4.InnerXml = Jalnora.Genexus.Common.Helpers.WebForm.TextBlock("ED_TB_Title", "TextBlock_Title", Title);
				// The last argument is true here and for the error viewer, but false for the
				// confirm dialog, data and hidden-item sections.
				FillSection("//DIV[@id=\"SELDAZOSection_TitleContainer\"]", xmlDocument4, xmlDocument, true);
			}
			else
			{
				RemoveContainer("//DIV[@id=\"SELDAZOSection_TitleContainerDelete\"]", xmlDocument);
			}

			// Follows the same fill-or-remove pattern as the title, with the removal again aimed
			// at the id ending in "Delete".
			if (NeedErrorView)
			{
				XmlDocument xmlDocument5 = new XmlDocument();
				xmlDocument5.InnerXml = Jalnora.Genexus.Common.Helpers.WebForm.ErrorViewer("ErrorViewer", "ErrorViewer");
				FillSection("//DIV[@id=\"SELDAZOSection_ErrorViewerContainer\"]", xmlDocument5, xmlDocument, true);
			}
			else
			{
				RemoveContainer("//DIV[@id=\"SELDAZOSection_ErrorViewerContainerDelete\"]", xmlDocument);
			}

			// The confirm dialog is a table holding a hidden sub-id variable, a read-only message
			// and Yes/No buttons. Its fill and its removal both target the same id,
			// SELDAZOSection_ConditionalConfirm.
			if (HasConditionalConfirm())
			{
				// The settings supply the image and alt text for both buttons.
				WebPanelDesignerSettings settingsProperties = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
				StringBuilder stringBuilder2 = new StringBuilder();
				stringBuilder2.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(GetControlDef("ConditionalConfirmDialog"), "Table_ConditionalConfirm"));
				// This opens the row and cell that the string appended after the three EndDiv
				// calls closes. Both literals must stay paired or the InnerXml parse will fail.
				stringBuilder2.Append("<TR align=\"center\" valign=\"middle\"><TD>");
				// The ConfirmationSubId variable is rendered with visible set to false.
				Dictionary<string, object> dictionary = new Dictionary<string, object>
				{
					{ "visible", false }
				};
				stringBuilder2.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable(GetVariableInternalname("ConfirmationSubId"), string.Empty, null, dictionary));
				// The dictionary is replaced rather than extended, so the message variable gets
				// only ReadOnly and not the hidden flag.
				dictionary = new Dictionary<string, object>
				{
					{ "ReadOnly", true }
				};
				// Three BeginDiv calls (dialog, inner, buttons) are matched by the three EndDiv
				// calls that follow the buttons. The nesting order must hold for the fragment to
				// parse.
				stringBuilder2.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginDiv("Section_CondConf_Dialog", "Section_CondConf_Dialog"));
				stringBuilder2.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginDiv("Section_CondConf_DialogInner", "Section_CondConf_DialogInner"));
				stringBuilder2.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable(GetVariableInternalname("ConfirmMessage"), "Attribute_ConditionalConfirm", null, dictionary));
				stringBuilder2.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginDiv("ConditionalConfirmButtons", "Section_CondConf_Buttons"));
				// Each button's last argument comes from GetSubAttribute with the name of a
				// declared event, "ConfirmYes" or "ConfirmNo".
				stringBuilder2.Append(Jalnora.Genexus.Common.Helpers.WebForm.Button("I_ButtonConfirmYes", settingsProperties.ConfirmYesImage, settingsProperties.ConfirmYesAlt, GetSubAttribute("ConfirmYes")));
				stringBuilder2.Append(Jalnora.Genexus.Common.Helpers.WebForm.Button("I_ButtonConfirmNo", settingsProperties.ConfirmNoImage, settingsProperties.ConfirmNoAlt, GetSubAttribute("ConfirmNo")));
				stringBuilder2.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndDiv());
				stringBuilder2.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndDiv());
				stringBuilder2.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndDiv());
				stringBuilder2.Append("</TD></TR>");
				stringBuilder2.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());
				XmlDocument xmlDocument6 = new XmlDocument();
				// The builder must yield one well-formed root element; otherwise InnerXml throws
				// an XmlException before the section is touched.
				xmlDocument6.InnerXml = stringBuilder2.ToString();
				FillSection("//DIV[@id=\"SELDAZOSection_ConditionalConfirm\"]", xmlDocument6, xmlDocument, false);
			}
			else
			{
				RemoveContainer("//DIV[@id=\"SELDAZOSection_ConditionalConfirm\"]", xmlDocument);
			}

			// The all-grid container is mandatory. Its absence is reported as a designer
			// exception, and when present it is passed to RemoveContainer.
			if (xmlDocument.SelectSingleNode("//DIV[@id=\"SELDAZOSection_AllGridContainer\"]") == null)
			{
				throw new WebPanelDesignerException(ControlBuilderResources.Sections_AllGridContainerNotFound);
			}
			RemoveContainer("//DIV[@id=\"SELDAZOSection_AllGridContainer\"]", xmlDocument);

			// The child markup is wrapped in one outer div so the concatenated output parses as a
			// single root, even when no child generates anything. For example, with zero
			// generating children the fragment is just an empty div.
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginDiv());
			// Children are visited in order, and those that do not implement IWebFormGenerator add
			// nothing. Each generator receives the same webFormPart.
			foreach (BaseDesignerNode child in Children)
			{
				IWebFormGenerator generator = child as IWebFormGenerator;
				if (generator != null)
				{
					stringBuilder.Append(generator.GetWebForm(webFormPart));
				}
			}
			stringBuilder.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndDiv());
			XmlDocument xmlDocument2 = new XmlDocument();
			// A child that returns malformed markup makes this parse throw, so one bad child
			// aborts the whole form.
			xmlDocument2.InnerXml = stringBuilder.ToString();
			FillSection("//DIV[@id=\"SELDAZOSection_DataGen\"]", xmlDocument2, xmlDocument, false);

			stringBuilder = new StringBuilder();
			XmlDocument xmlDocument3 = new XmlDocument();
			// As with the data section, the wrapper div is always emitted, so the hidden items
			// section is filled even when no contextual help exists.
			stringBuilder.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginDiv());
			// In XPath 1.0, comparing a missing attribute with an empty string yields false. Only
			// nodes that carry a non-empty ContextualHelpValue are therefore selected.
			IEnumerable<VariableNode> source = SelectElements<VariableNode>("//Variable[@ContextualHelpValue!=\"\"]");
			IEnumerable<BaseDesignerNode> source2 = SelectElements<SDTVariableNode>("//SDTVariable[@ContextualHelpValue!=\"\"]");
			// Union merges both node kinds and drops duplicates. Any() is true as soon as either
			// query yields one node, e.g. one SDTVariable with help text and no plain Variable.
			if (source.Cast<BaseDesignerNode>().Union(source2).Any())
			{
				// A single contextual help control is added, bound to the ControlsList variable
				// declared on the class, however many nodes carry help text.
				stringBuilder.Append(Jalnora.Genexus.Common.Helpers.WebForm.ContextualHelp("I_ContextualHelpUserContol", GetVariableInternalname("ContextualHelpControlsList")));
			}
			stringBuilder.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndDiv());
			xmlDocument3.InnerXml = stringBuilder.ToString();
			FillSection("//DIV[@id=\"SELDAZOSection_HiddenItemsContainer\"]", xmlDocument3, xmlDocument, false);

			// The result is the whole skeleton after all fills and removals, serialized as one XML
			// string.
			return xmlDocument.OuterXml;
		}
	}
}
