/*
 * Builds the HTML web form for a WebForm designer root node. It first runs the layout template
 * against the part's knowledge-base object, which yields an XmlDocument. It then handles each
 * marked DIV section of that document in turn: each one is either filled through
 * SetXSLBlockByXPath or cleared through RemoveChildsInsideCommentsByXPath. The title, error
 * viewer, conditional confirm dialog and hidden items are generated here, and the data-gen section
 * is built from the markup returned by descendant nodes that also implement IWebFormGenerator. The
 * XML of the whole template is returned as one string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;

using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The attributes register the node under the name "WebForm" and declare the methods, controls
	// and variables it contributes, each with a key and a generated name. GetWebForm reaches some
	// of these only through their keys. ConditionalConfirmDialog, ConfirmationSubId,
	// ConfirmMessage, ConfirmYes, ConfirmNo and ContextualHelpControlsList go through
	// GetRuntimeControlName, GetRuntimeVariableName and GetRuntimeMethodName, so renaming a key
	// here without also changing those calls breaks the lookup.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(global::LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[MethodDef("PopOverClearComponent", MethodType_Enum.None, MethodVisibilityType_Enum.Interface, "PopOver_UC.ClearComponent", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.None, MethodVisibilityType_Enum.Interface, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("Start",MethodType_Enum.None,MethodVisibilityType_Enum.Interface,"Start", false)]
	[MethodDef("StartPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'U_StartPage'", false)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'U_WizardConfirm'", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.None, MethodVisibilityType_Enum.Public, "GlobalEvents.K2B_WizardConfirm", true)]
	[MethodDef("RefreshPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'U_RefreshPage'", false)]
	[MethodDef("OpenPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'U_OpenPage'", false)]
	[MethodDef("Refresh", MethodType_Enum.None, MethodVisibilityType_Enum.Interface, "Refresh", false)]
	[MethodDef("ConfirmYes", MethodType_Enum.None, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.None, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.None, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.None, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.None, MethodVisibilityType_Enum.Interface, "K2BT_ModalWindow.OnClose", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.None, MethodVisibilityType_Enum.Interface, "GlobalEvents.K2BT_ModalCancelled", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.None, MethodVisibilityType_Enum.Interface, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[ControlDef("ContextHelpUserControl", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.None, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.None, "ContextHelpUserControl", true)]
	[ControlDef("LineSeparatorUserControl", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.None, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.None, "LineSeparatorUserControl", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.None, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.None, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("PopOverSection", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.None, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.None, "PopOver_Section", true)]
	[ControlDef("PopOverUserControlName", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.None, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.None, "PopOver_UC", true)]
	[ControlDef("PopOverWebComponent", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.None, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.None, "PopOver_WC", true)]
	[ControlDef("ModalWindow", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.None, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.None, "K2BT_ModalWindow", true)]
	[ControlDef("ModalWebComponent", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.None, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.None, "K2BT_ModalWindowComponent", true)]
	[ControlDef("ConditionalConfirmDialog", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.None, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.None, "K2BT_ConfirmDialog", true)]
	[VariableDef("WizardData", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Interface, "WizardData", true)]
	[VariableDef("WizardItemIndex", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Interface, "WizardItemIndex", true)]
	[VariableDef("StepCompleted", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Interface, "WizardStepCompleted", true)]
	[VariableDef("WizardMainSDT", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Interface, "WizardMainSDT", true)]
	[VariableDef("WizardItemInCollection", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Interface, "WizardItemInCollection", true)]
	[VariableDef("ContextualHelpControlsList", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.None, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Interface, "ControlsListItem", true)]
	[VariableDef("ConfirmationSubId", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.None, "ConfirmationSubId", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("ActivityList", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.None, "ActivityList", true)]
	[VariableDef("ActivityListItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.None, "ActivityListItem", true)]
	[VariableDef("ConfirmationRequired", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Interface, "ConfirmationRequired", true)]
	[VariableDef("InCollection", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.None, "InCollection", true)]
	[VariableDef("ServerDateVariable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Interface, "ServerDateVariable", true)]
	[VariableDef("ServerNowVariable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Interface, "ServerNowVariable", true)]
	[VariableDef("Window", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Interface, "Window", false)]
	[VariableDef("Message", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Interface, "Message", false)]
	[VariableDef("ConfirmMessage", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Interface, "ConfirmMessage", true)]
	[VariableDef("TrnContext", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Interface, "TrnContext", false)]
	[VariableDef("TrnContextAtt", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Interface, "TrnContextAtt", false)]
	[VariableDef("MultiRowCurrentIndex", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.None, "MultiRowCurrentIndex", true)]
	[VariableDef("GridStateKey", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Interface, "GridStateKey", true)]
	[VariableDef("GridState", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.None, "GridState", true)]
	[VariableDef("SavedGridView", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Interface, "SavedGridView", true)]
	[VariableDef("GridStateFilterValue", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Interface, "GridStateFilterValue", true)]
	[VariableDef("LineSeparatorControlsList", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.None, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Interface, "LineSeparatorControlsListItem", true)]
	[VariableDef("HttpRequest", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Interface, "HttpRequest", false)]
	[VariableDef("Guid")]
	[VariableDef("K2BFilterValuesSDTItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Interface, "K2BFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("MultipleFilterItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Interface, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("K2BFilterValuesSDT", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Interface, "K2BFilterValuesSDT_{InternalName}", true)]
	[VariableDef("ModalEventReturnValues", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Interface, "ModalEventReturnValues", true)]
	[VariableDef("ModalEventProgramName", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Interface, "ModalEventProgramName", true)]
	[VariableDef("GridConfiguration", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Interface, "GridConfiguration", true)]
	[VariableDef("SelectedByDefault", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Interface, "GridColumnSelectedByDefault", true)]
	[VariableDef("GridColumn", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Interface, "GridColumn", true)]
	[VariableDef("CurrentColumn", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Interface, "CurrentColumn", true)]
	[VariableDef("GridColumns", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Interface, "GridColumns", true)]
	[VariableDef("ModalWindowOrigin", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Interface, "ModalWindowOrigin", true)]
	[VariableDef("PopOverSelectedUrl", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Interface, "PopOverSelectedUrl", true)]
	[VariableDef("FoundColumn", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Interface, "FoundColumn", true)]
	[VariableDef("AttributeName", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Interface, "AttributeName", true)]
	[VariableDef("Session")]
	[VariableDef("OutFile")]
	[VariableDef("ColumnTitle", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Interface, "ColumnTitle", true)]
	[VariableDef("PopOverControlsSDT", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Interface, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Interface, "PopOverControlsItem", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		// Gets its result by mutating the processed template in place, one section at a time, and
		// serialising the whole document at the end. Any failure before that point, a thrown
		// designer exception or an XmlException from LoadXml, aborts the call, so no partial form
		// is returned.
		public string GetWebForm(WebFormPart webFormPart)
		{
			// A missing layout object and a null template result both throw the same resource
			// message, so the caller cannot tell these two failures apart.
			if (LayoutObject == null)
				throw new WebPanelDesignerException(Resources.WpDesignerProcessingxsl);

			//Parse datagen xsl using item properties
			object xml = LayoutObject.Template.Process(Part.KBObject);
			// The template's Process call returns object, so the result has to be checked for null
			// and for type before it can be used as XML.
			if (xml == null)
				throw new WebPanelDesignerException(Resources.WpDesignerProcessingxsl);

			// A ListedPreviewCode result gets its own message, because the cast below would
			// otherwise fail with a generic InvalidCastException.
			if (xml is ListedPreviewCode)
				throw new WebPanelDesignerException(Resources.WP_CannotPrintAsText);

			// Any result that is neither null, ListedPreviewCode nor XmlDocument still throws an
			// InvalidCastException here.
			XmlDocument dataGenTemplateXML = (XmlDocument)xml;

			// Only a null or empty Title removes the title container. A title made only of spaces
			// counts as set and goes through the else branch, so it is rendered.
			if (string.IsNullOrEmpty(this.Title))
			{
				//Remove unused <!--K2BSection_TitleContainerDelete-->
				RemoveChildsInsideCommentsByXPath("//DIV[@id=\"K2BSection_TitleContainerDelete\"]", dataGenTemplateXML);
			}
			else
			{
				//Replace <!--K2BSection_TitleContainer--> for title html
				XmlDocument titleHTML = new XmlDocument();
				// LoadXml needs the helper's markup to be one well-formed root element, and if it
				// is not, an XmlException stops the whole form. The title text is passed straight
				// into that markup.
				titleHTML.LoadXml(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock("ED_TB_Title", "TextBlock_Title", this.Title));
				// The title and error viewer blocks pass true as the last argument, while the
				// conditional confirm, data-gen and hidden-item blocks pass false.
				SetXSLBlockByXPath("//DIV[@id=\"K2BSection_TitleContainer\"]", titleHTML, dataGenTemplateXML, true);
			}

			//Create a RuntimeErrors table
			if (!NeedErrorView)
				//<!--K2BSection_ErrorViewerContainerDelete-->
				RemoveChildsInsideCommentsByXPath("//DIV[@id=\"K2BSection_ErrorViewerContainerDelete\"]", dataGenTemplateXML);
			else
			{
				//<!--K2BSection_ErrorViewerContainer-->
				XmlDocument errorViewerHTML = new XmlDocument();
				// Built only when NeedErrorView is true; otherwise the section is removed by the
				// branch above.
				errorViewerHTML.LoadXml(Jalnora.Genexus.Common.Helpers.WebForm.ErrorViewer("ErrorViewer", "ErrorViewer"));
				SetXSLBlockByXPath("//DIV[@id=\"K2BSection_ErrorViewerContainer\"]", errorViewerHTML, dataGenTemplateXML, true);
			}

			// Either the whole dialog is generated or its section is cleared. The section is never
			// left as the raw template.
			if (HasConditionalConfirm())
			{
				// The settings are read only inside this branch, and they supply just the captions
				// and CSS classes of the two buttons.
				WebPanelDesignerSettings codeSettings = Part.GetSettingsProperties<WebPanelDesignerSettings>();

				StringBuilder conditionalConfirmBuilder = new StringBuilder();
				// The dialog is opened by one StartUserControl and later closed by one
				// EndUserControl. Inside it the markup has to stay balanced so that LoadXml
				// accepts it, so any element added here needs its matching close tag in the same
				// order.
				conditionalConfirmBuilder.Append(Jalnora.Genexus.Common.Helpers.WebForm.StartUserControl(this.GetRuntimeControlName("ConditionalConfirmDialog"), "Table_ConditionalConfirm"));
				conditionalConfirmBuilder.Append("<TR align=\"center\" valign=\"middle\"><TD>");

				// The visible=false flag keeps the ConfirmationSubId variable in the markup while
				// hiding it.
				Dictionary<string, object> extraControlParams = new Dictionary<string, object>();
				extraControlParams.Add("visible", false);
				conditionalConfirmBuilder.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable(this.GetRuntimeVariableName("ConfirmationSubId"), string.Empty, null, extraControlParams));

				// A new dictionary is created instead of reusing the old one. Reusing it would
				// pass visible=false as well as ReadOnly to the ConfirmMessage variable and hide
				// the message.
				extraControlParams = new Dictionary<string, object>();
				extraControlParams.Add("ReadOnly", true);
				// Three StartTable calls nest the outer dialog, the inner dialog and the button
				// row. They are matched by the three EndTable calls below, innermost first.
				conditionalConfirmBuilder.Append(Jalnora.Genexus.Common.Helpers.WebForm.StartTable("Section_CondConf_Dialog", "Section_CondConf_Dialog"));
				conditionalConfirmBuilder.Append(Jalnora.Genexus.Common.Helpers.WebForm.StartTable("Section_CondConf_DialogInner", "Section_CondConf_DialogInner"));
				conditionalConfirmBuilder.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable(this.GetRuntimeVariableName("ConfirmMessage"), "Attribute_ConditionalConfirm", null, extraControlParams));

				conditionalConfirmBuilder.Append(Jalnora.Genexus.Common.Helpers.WebForm.StartTable("ConditionalConfirmButtons", "Section_CondConf_Buttons"));
				// Each button is bound through GetRuntimeMethodName to the ConfirmYes or ConfirmNo
				// event declared on the class, with the captions and classes taken from the
				// settings.
				conditionalConfirmBuilder.Append(Jalnora.Genexus.Common.Helpers.WebForm.Button("I_ButtonConfirmYes", codeSettings.ConfirmYesButtonCaption, codeSettings.ConfirmYesButtonClass, this.GetRuntimeMethodName("ConfirmYes")));
				conditionalConfirmBuilder.Append(Jalnora.Genexus.Common.Helpers.WebForm.Button("I_ButtonConfirmNo", codeSettings.ConfirmNoButtonCaption, codeSettings.ConfirmNoButtonClass, this.GetRuntimeMethodName("ConfirmNo")));
				conditionalConfirmBuilder.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());
				conditionalConfirmBuilder.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());
				conditionalConfirmBuilder.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());
				conditionalConfirmBuilder.Append("</TD></TR>");
				conditionalConfirmBuilder.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndUserControl());

				//<!--K2BSection_ConditionalConfirm-->
				XmlDocument conditionalConfirmXML = new XmlDocument();
				// The dialog is parsed separately and then placed into the template under the
				// K2BSection_ConditionalConfirm DIV.
				conditionalConfirmXML.LoadXml(conditionalConfirmBuilder.ToString());
				SetXSLBlockByXPath("//DIV[@id=\"K2BSection_ConditionalConfirm\"]", conditionalConfirmXML, dataGenTemplateXML, false);
			}
			else
			{
				//Remove unused <!--K2BSection_ConditionalConfirm-->
				RemoveChildsInsideCommentsByXPath("//DIV[@id=\"K2BSection_ConditionalConfirm\"]", dataGenTemplateXML);
			}

			// The AllGridContainer DIV is required. Its absence throws WpDesignerDataGenMissing
			// before any descendant markup is generated.
			XmlNode allGridContainer = dataGenTemplateXML.SelectSingleNode("//DIV[@id=\"K2BSection_AllGridContainer\"]");
			if (allGridContainer == null)
				throw new WebPanelDesignerException(Resources.WpDesignerDataGenMissing);

			// The container is checked first and only then cleared, so the check above has to stay
			// before this call.
			RemoveChildsInsideCommentsByXPath("//DIV[@id=\"K2BSection_AllGridContainer\"]", dataGenTemplateXML);

			//Create all code-blocks
			StringBuilder filterListItemBuilder = new StringBuilder();
			// Wrapping all descendant output in one table gives LoadXml a single root element.
			// With no generating descendants the section still gets a valid empty table.
			filterListItemBuilder.Append(Jalnora.Genexus.Common.Helpers.WebForm.StartTable());
			// Output follows the order of Descendants. Nodes that do not implement
			// IWebFormGenerator add nothing, and webFormPart is passed to each generator
			// unchanged.
			foreach (BaseDesignerNode node in Descendants)
			{
				if (node is IWebFormGenerator)
					filterListItemBuilder.Append((node as IWebFormGenerator).GetWebForm(webFormPart));
			}
			filterListItemBuilder.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());

			//<!--K2BSection_DataGen-->
			XmlDocument dataGenHTML = new XmlDocument();
			// One malformed fragment from any descendant makes this LoadXml throw and fails the
			// whole form.
			dataGenHTML.LoadXml(filterListItemBuilder.ToString());
			SetXSLBlockByXPath("//DIV[@id=\"K2BSection_DataGen\"]", dataGenHTML, dataGenTemplateXML, false);

			//<!--K2BSection_HiddenItemsContainer-->
			StringBuilder hiddenItemsBuilder = new StringBuilder();
			// Like the data-gen section, the hidden items are wrapped in a single table so the
			// fragment always parses, even when nothing is added to it.
			XmlDocument hiddenItemsHTML = new XmlDocument();
			hiddenItemsBuilder.Append(Jalnora.Genexus.Common.Helpers.WebForm.StartTable());

			//Create ContextualHelpInfo UserControls
			IEnumerable<VariableNode> contextualHelpVariables = SelectElements<VariableNode>("//Variable[@ContextualHelpValue!=\"\"]");
			IEnumerable<BaseDesignerNode> contextualHelpSDTVariables = SelectElements<SDTVariableNode>("//SDTVariable[@ContextualHelpValue!=\"\"]");
			// Any only tests whether a match exists at all. With three plain variables and two SDT
			// variables that have help values, the result is still a single JSFunction call and
			// not five.
			if (contextualHelpVariables.Cast<BaseDesignerNode>().Union(contextualHelpSDTVariables).Any())
			{
				// One script block is bound to the ContextualHelpControlsList variable declared on
				// the class, and it is named I_ContextualHelpUserContol.
				hiddenItemsBuilder.Append(Jalnora.Genexus.Common.Helpers.WebForm.JSFunction("I_ContextualHelpUserContol", this.GetRuntimeVariableName("ContextualHelpControlsList")));
			}
			hiddenItemsBuilder.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());

			// When no variable has contextual help, the fragment is an empty table and it is still
			// placed into the hidden items section.
			hiddenItemsHTML.LoadXml(hiddenItemsBuilder.ToString());
			SetXSLBlockByXPath("//DIV[@id=\"K2BSection_HiddenItemsContainer\"]", hiddenItemsHTML, dataGenTemplateXML, false);

			// The whole processed template is returned, including the sections left unchanged from
			// the layout, not only the generated blocks.
			return dataGenTemplateXML.OuterXml;
		}
	}
}
