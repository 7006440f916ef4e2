/*
 * Builds the final web form markup for a designer root node from a layout template selected out of
 * LayoutObject by the designer's current selection. GetWebForm fills or removes named DIV sections
 * of that template: the title, the error viewer, a conditional-confirmation dialog, a data section
 * built from the child controls, and a hidden-items section for contextual help. Confirm button
 * captions and CSS classes come from the root FormDesignerPart's WebPanelDesignerSettings. The
 * class attributes register, under logical names, the variables, methods and controls that
 * GetWebForm later resolves. The template must be an XmlDocument holding an AllGridContainer DIV,
 * or generation stops with a WebPanelDesignerException.
 */
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Xml;

using Artech.Common.Framework.Node;
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Artech.Common.Helpers;
using Artech.Common.Collections;
using Artech.Udm.Framework;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.UI.Framework.UDM;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Nodes;
using Artech.Genexus.Common.Parts;
using Artech.Common.Util;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Parsers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Nodes;

using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.HTTPLayout;
using Jalnora.SELDAZO.WebPanelBuilderGen.HTTPLayout.HTTPFeatureBuilderStructure;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;

using LanviRa.Utils.Catalog;
using LanviRa.Resources;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Services;
using Artech.Common.Helpers.Structure;
using Artech.Common.Helpers.Types;
using System.Xml.XPath;
using Jalnora.SELDAZO.WebPanelBuilderGen.HTTPLayout.HTTPVariableBuilderStructure;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each attribute pairs a logical name with a generated name. GetWebForm resolves several of
	// these logical names through Variables.GetName, Methods.GetEventFullyQualifiedName and
	// ControlDefs.GetName, for example "ConfirmationSubId", "ConfirmMessage", "ConfirmYes" and
	// "TableConditionalConfirm".
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(global::LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = new string[] { "Title" })]
	[VariableDef("Message", VariableVisibilityType_Enum.Internal, "Message", false)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Internal, "TrnContext", false)]
	[VariableDef("Window", VariableVisibilityType_Enum.Internal, "Window", false)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Exported, "MultiRowCurrentIndex")]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Exported, "InCollection")]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Internal, "TrnContextAtt", false)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Internal, "ServerDateVariable")]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Internal, "ServerNowVariable")]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Internal, "GridStateFilterValue")]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Internal, "GridStateKey")]
	[VariableDef("GridState", VariableVisibilityType_Enum.Exported, "GridState")]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Exported, "ActivityListItem")]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Exported, "ActivityList")]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Internal, "ConfirmationRequired")]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Internal, "ConfirmMessage")]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Exported, "ConfirmationSubId")]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Internal, "LineSeparatorControlsListItem")]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Internal, "HttpRequest", false)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Exported, "LineSeparatorControlsList")]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Exported, "ControlsList")]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Internal, "ControlsListItem")]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Internal, "WizardData")]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Internal, "ColumnTitle")]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Internal, "GridColumnSelectedByDefault")]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Internal, "AttributeName")]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Internal, "GridColumns")]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Internal, "CurrentColumn")]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Internal, "GridColumn")]
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.External, "Start", false)]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.External, "Refresh", false)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Internal, "MultipleFilterItem_{InternalName}")]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Internal, "SELDAZOFilterValuesSDT_{InternalName}")]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Internal, "SELDAZOFilterValuesSDTItem_{InternalName}")]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Internal, "FoundColumn")]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Internal, "WizardStepCompleted")]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.Internal, "SavedGridView")]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Internal, "WizardItemIndex")]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Internal, "WizardMainSDT")]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Internal, "WizardItemInCollection")]
	[MethodDef("RefreshPage", MethodType_Enum.UserProcedure, MethodVisibilityType_Enum.Internal, "'U_RefreshPage'", false)]
	[MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Event, "'ConfirmNo'")]
	[MethodDef("OpenPage", MethodType_Enum.UserProcedure, MethodVisibilityType_Enum.Internal, "'U_OpenPage'", false)]
	[MethodDef("StartPage", MethodType_Enum.UserProcedure, MethodVisibilityType_Enum.Internal, "'U_StartPage'", false)]
	[MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Event, "'ConfirmYes'")]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.External, "PopOver_UC.ActivateComponent")]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.External, "PopOver_UC.ClearComponent")]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Event, "GlobalEvents.SELDAZO_WizardConfirm")]
	[MethodDef("UserWizardConfirm", MethodType_Enum.UserProcedure, MethodVisibilityType_Enum.Internal, "'U_WizardConfirm'")]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Internal, "PopOverControls")]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Internal, "PopOverControlsItem")]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Internal, "PopOverSelectedUrl")]
	[ControlDef("ButtonConfirmYes", ControlType_Enum.Unknown, ControlVisibilityType_Enum.Normal, "I_ButtonConfirmYes", true)]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.Unknown, ControlVisibilityType_Enum.Normal, "I_ButtonConfirmNo", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Unknown, ControlVisibilityType_Enum.Normal, "LineSeparatorUserControl", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Unknown, ControlVisibilityType_Enum.Normal, "ContextHelpUserControl", true)]
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.Unknown, ControlVisibilityType_Enum.Normal, "Section_CondConf_Dialog", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Unknown, ControlVisibilityType_Enum.Normal, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("PopOverSection", ControlType_Enum.Unknown, ControlVisibilityType_Enum.Normal, "PopOver_Section", true)]
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Unknown, ControlVisibilityType_Enum.Normal, "Section_CondConf_Dialog_Inner", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Unknown, ControlVisibilityType_Enum.Normal, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.Unknown, ControlVisibilityType_Enum.Normal, "TableConditionalConfirm", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Unknown, ControlVisibilityType_Enum.Normal, "PopOver_UC", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Unknown, ControlVisibilityType_Enum.Normal, "PopOver_WC", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]

	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue,
											IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{	
		#region Control Defines
		// Literal control names and ids written into the generated markup; each one is inserted
		// into the form as given, except where noted.
		private const string K2BSECTION_TITLE_CONTAINER_NAME = "TextBlock_Title";
		private const string CONDITIONAL_CONFIRM_DIALOG_NAME = "Section_CondConf_Dialog";
		// Used as both the id and the name argument of the error viewer at the replacement step.
		private const string K2BSECTION_ERROR_VIEWER = "ErrorViewer";
		private const string CONDITIONAL_CONFIRM_DIALOG_INNER_NAME = "Section_CondConf_DialogInner";
		private const string CONDITIONAL_CONFIRM_VALUE_ATTRIBUTE = "Attribute_ConditionalConfirm";
		private const string CONDITIONAL_CONFIRM_BUTTONS_SECTION = "Section_CondConf_Buttons";
		// The Yes and No button names go into the markup directly; they equal the generated names
		// declared for ButtonConfirmYes and ButtonConfirmNo in the class attributes.
		private const string CONDITIONAL_CONFIRM_YES_NAME = "I_ButtonConfirmYes";
		private const string CONDITIONAL_CONFIRM_NO_NAME = "I_ButtonConfirmNo";
		// This value is a logical name passed through ControlDefs.GetName, so the table's
		// generated name comes from the ControlDef entry for "TableConditionalConfirm".
		private const string CONDITIONAL_CONFIRM_TABLE_NAME = "TableConditionalConfirm";
		// A logical variable name resolved through Variables.GetName, matching the
		// "ConfirmMessage" VariableDef, not a literal control name.
		private const string G_CONDITIONAL_CONFIRMATION_MSG = "ConfirmMessage";

		#endregion

		#region Control methods
		// Loads the template, edits its sections in a fixed order and returns the whole document
		// as an XML string. The title, error viewer and confirmation steps each either replace a
		// section or remove one. The AllGridContainer check runs before the data and hidden
		// sections are written. Any child control implementing IWebFormGenerator is called with
		// the same webFormPart.
		public string GetWebForm(WebFormPart webFormPart)
		{
			XmlDocument tmpXmlObject;
			StringBuilder HTMLbuilder;

			// The root designer part supplies the selected item that decides which layout
			// XmlHelper.Select returns from LayoutObject.
			FormDesignerPart designer = this.RootDesignerPart as FormDesignerPart;
			// A missing layout object and a selection that matches nothing both raise the same
			// resource message.
			if (LayoutObject == null)
			{
				throw new WebPanelDesignerException(Resources.TRN_TEXTBLOCKTITLEPROPERTYINVALID);
			}

			object layoutDocument = XmlHelper.Select(LayoutObject, UserServices.Instance.GetSelectedItem(designer));

			if (layoutDocument == null)
			{
				throw new WebPanelDesignerException(Resources.TRN_TEXTBLOCKTITLEPROPERTYINVALID);
			}
			// Only a whole XmlDocument is accepted; a selected XmlElement gets its own message,
			// and the cast below assumes every other result is a document.
			if (layoutDocument is XmlElement)
			{
				throw new WebPanelDesignerException(Resources.TRN_TEXTBLOCKTITLENODESHOULDBEXMLDOC);
			}
			tmpXmlObject = (XmlDocument)layoutDocument;

			// The empty-title case removes the section whose id ends in "Delete", a different id
			// from the one the filled case replaces.
			if (!string.IsNullOrEmpty(Title))
			{
				XmlDocument titleContainer = new XmlDocument();
				titleContainer.LoadXml(WebFormHelper.TextBlock("ED_TB_Title", K2BSECTION_TITLE_CONTAINER_NAME, Title));
				// The title and error-viewer replacements pass true as the final ReplaceSection
				// argument, while the later sections pass false.
				WebFormHelper.ReplaceSection(WebFormHelper.GetSectionPath("//DIV[@id=\"SELDAZOSection_TitleContainer\"]"), titleContainer, tmpXmlObject, true);
			}
			else
			{
				WebFormHelper.RemoveSection(WebFormHelper.GetSectionPath("//DIV[@id=\"SELDAZOSection_TitleContainerDelete\"]"), tmpXmlObject);
			}

			// The error viewer follows the same pattern: replace
			// SELDAZOSection_ErrorViewerContainer, or remove the separate "...Delete" section.
			if (NeedErrorView)
			{
				XmlDocument errorViewerContainer = new XmlDocument();
				errorViewerContainer.LoadXml(WebFormHelper.ErrorViewer(K2BSECTION_ERROR_VIEWER, K2BSECTION_ERROR_VIEWER));
				WebFormHelper.ReplaceSection(WebFormHelper.GetSectionPath("//DIV[@id=\"SELDAZOSection_ErrorViewerContainer\"]"), errorViewerContainer, tmpXmlObject, true);
			}
			else
			{
				WebFormHelper.RemoveSection(WebFormHelper.GetSectionPath("//DIV[@id=\"SELDAZOSection_ErrorViewerContainerDelete\"]"), tmpXmlObject);
			}

			// The confirmation markup is built as one string and then parsed. Its layout is a
			// table holding one cell, which contains a hidden ConfirmationSubId variable and a
			// dialog section. The dialog holds an inner section with the read-only message, then a
			// buttons section with Yes and No.
			if (HasConditionalConfirm())
			{
				// Button captions and CSS classes come from the designer's settings, so a change
				// there alters the generated buttons.
				WebPanelDesignerSettings settings = ((FormDesignerPart)this.RootDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();

				StringBuilder confirmBuilder = new StringBuilder();
				confirmBuilder.Append(WebFormHelper.BeginTable(ControlDefs.GetName(this, CONDITIONAL_CONFIRM_TABLE_NAME), "Table_ConditionalConfirm"));
				confirmBuilder.Append("<TR align=\"center\" valign=\"middle\"><TD>");

				// The hidden ID variable gets visible=false in its own dictionary; a fresh
				// dictionary with ReadOnly=true is made for the message, so the two attribute sets
				// never mix.
				Dictionary<string, object> extraAttributes = new Dictionary<string, object>();
				extraAttributes.Add("visible", false);
				confirmBuilder.Append(WebForm.Variable(Variables.GetName(this, "ConfirmationSubId"), string.Empty, null, extraAttributes));

				extraAttributes = new Dictionary<string, object>();
				extraAttributes.Add("ReadOnly", true);

				confirmBuilder.Append(WebFormHelper.BeginSection(CONDITIONAL_CONFIRM_DIALOG_NAME, CONDITIONAL_CONFIRM_DIALOG_NAME));
				confirmBuilder.Append(WebFormHelper.BeginSection(CONDITIONAL_CONFIRM_DIALOG_INNER_NAME, CONDITIONAL_CONFIRM_DIALOG_INNER_NAME));
				// The message variable is bound to the "Attribute_ConditionalConfirm" value and
				// rendered read-only.
				confirmBuilder.Append(WebForm.Variable(Variables.GetName(this, G_CONDITIONAL_CONFIRMATION_MSG), CONDITIONAL_CONFIRM_VALUE_ATTRIBUTE, null, extraAttributes));
				confirmBuilder.Append(WebFormHelper.BeginSection("ConditionalConfirmButtons", CONDITIONAL_CONFIRM_BUTTONS_SECTION));

				// Each button fires the fully qualified event name of the ConfirmYes or ConfirmNo
				// method declared on this class.
				confirmBuilder.Append(WebFormHelper.Button(CONDITIONAL_CONFIRM_YES_NAME, settings.ConfirmYesCaption, settings.ConfirmYesClass, Methods.GetEventFullyQualifiedName(this, "ConfirmYes")));
				confirmBuilder.Append(WebFormHelper.Button(CONDITIONAL_CONFIRM_NO_NAME, settings.ConfirmNoCaption, settings.ConfirmNoClass, Methods.GetEventFullyQualifiedName(this, "ConfirmNo")));

				// The three EndDiv calls close the buttons, inner and dialog sections in that
				// order. The string must be well-formed XML, or LoadXml below throws.
				confirmBuilder.Append(WebFormHelper.EndDiv());
				confirmBuilder.Append(WebFormHelper.EndDiv());
				confirmBuilder.Append(WebFormHelper.EndDiv());

				confirmBuilder.Append("</TD></TR>");
				confirmBuilder.Append(WebFormHelper.EndTable());

				XmlDocument conditionalConfirmContainer = new XmlDocument();
				conditionalConfirmContainer.LoadXml(confirmBuilder.ToString());
				// Both branches target the same SELDAZOSection_ConditionalConfirm id, unlike the
				// title and error viewer, which use a separate "Delete" id.
				WebFormHelper.ReplaceSection(WebFormHelper.GetSectionPath("//DIV[@id=\"SELDAZOSection_ConditionalConfirm\"]"), conditionalConfirmContainer, tmpXmlObject, false);
			}
			else
			{
				WebFormHelper.RemoveSection(WebFormHelper.GetSectionPath("//DIV[@id=\"SELDAZOSection_ConditionalConfirm\"]"), tmpXmlObject);
			}

			// A template without the AllGridContainer DIV is rejected before any child markup is
			// merged. If it exists, it is removed in the next step.
			if (tmpXmlObject.SelectSingleNode("//DIV[@id=\"SELDAZOSection_AllGridContainer\"]") == null)
				throw new WebPanelDesignerException(Resources.TMP_FILE_NOT_FOUND);

			WebFormHelper.RemoveSection(WebFormHelper.GetSectionPath("//DIV[@id=\"SELDAZOSection_AllGridContainer\"]"), tmpXmlObject);

			// Child output is wrapped in one DIV so LoadXml always gets a single root element.
			// With no generating controls it parses an empty DIV; with several, their fragments
			// become siblings inside it. Children contribute in Controls order, and children
			// without IWebFormGenerator add nothing.
			HTMLbuilder = new StringBuilder();
			HTMLbuilder.Append(WebFormHelper.BeginDiv());
			foreach (BaseDesignerNode control in Controls)
			{
				if (control is IWebFormGenerator)
				{
					HTMLbuilder.Append(((IWebFormGenerator)control).GetWebForm(webFormPart));
				}
			}
			HTMLbuilder.Append(WebFormHelper.EndDiv());

			XmlDocument dataGenContainer = new XmlDocument();
			dataGenContainer.LoadXml(HTMLbuilder.ToString());
			// The wrapped child markup replaces SELDAZOSection_DataGen with false as the final
			// argument.
			WebFormHelper.ReplaceSection(WebFormHelper.GetSectionPath("//DIV[@id=\"SELDAZOSection_DataGen\"]"), dataGenContainer, tmpXmlObject, false);

			// A new builder is required, because the previous one still holds the data-section
			// markup.
			HTMLbuilder = new StringBuilder();
			XmlDocument hiddenContainer = new XmlDocument();
			HTMLbuilder.Append(WebFormHelper.BeginDiv());

			// The two XPath queries count Variable and SDTVariable nodes whose ContextualHelpValue
			// is not empty. For example, two help variables and no help SDT variables give 2 + 0 =
			// 2, which is above 0, so the help control is emitted.
			IBaseCollection<BaseDesignerNode> helpVariables = SelectElements("//Variable[@ContextualHelpValue!=\"\"]");
			IBaseCollection<BaseDesignerNode> helpSDTVariables = SelectElements("//SDTVariable[@ContextualHelpValue!=\"\"]");
			if (helpVariables.Count + helpSDTVariables.Count > 0)
			{
				// A single contextual-help user control serves all such variables and is bound to
				// the ContextualHelpControlsList variable.
				HTMLbuilder.Append(WebFormHelper.ContextualHelpUserControl("I_ContextualHelpUserContol", Variables.GetName(this, "ContextualHelpControlsList")));
			}

			// The wrapping DIV is written even when no help control is added, so the hidden-items
			// section is still replaced with an empty DIV.
			HTMLbuilder.Append(WebFormHelper.EndDiv());

			hiddenContainer.LoadXml(HTMLbuilder.ToString());
			WebFormHelper.ReplaceSection(WebFormHelper.GetSectionPath("//DIV[@id=\"SELDAZOSection_HiddenItemsContainer\"]"), hiddenContainer, tmpXmlObject, false);

			// The returned string is the whole edited template, including any sections left
			// untouched above.
			return tmpXmlObject.OuterXml;
		}
		#endregion
	}
}
