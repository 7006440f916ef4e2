/*
 * Assembles the web form markup for a designer root node: it loads a base layout from the model,
 * parses it as XML and then fills or prunes its named DIV sections. GetWebForm handles the
 * sections in a fixed order: title, error viewer, conditional-confirmation dialog, grid container,
 * the data section built from child nodes, and hidden items. Each fragment is built as a string,
 * parsed into its own XmlDocument and passed to ImportNode together with the XPath of its target
 * DIV. The grid container's inner XML is saved to GridLayout along the way, and the finished
 * layout is returned as a string.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;

using Jalnora.Common.Collections;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Structures;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Loggers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Udm.Framework;

using Jalnora.SELDAZO.Common;
using LanviRa.FormUtilities;
using LanviRa.Metadata;
using LanviRa.Security;

using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Parameter;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The keys that GetWebForm passes to GetControlName, GetVariableName and GetMethodName
	// (TableConditionalConfirm, ConfirmationSubId, ConfirmMessage, ConfirmYes, ConfirmNo,
	// ContextualHelpControlsList) appear among the definitions declared here. Keep the two in step
	// when renaming either side.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.Table, ControlVisibilityType_Enum.DisplayInPreview, "TableConditionalConfirm", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Table, ControlVisibilityType_Enum.DisplayInPreview, "ContextHelpUserControl", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Table, ControlVisibilityType_Enum.DisplayInPreview, "LineSeparatorUserControl", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Table, ControlVisibilityType_Enum.DisplayInPreview, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.Table, ControlVisibilityType_Enum.DisplayInPreview, "Section_CondConf_Dialog", true)]
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Table, ControlVisibilityType_Enum.DisplayInPreview, "Section_CondConf_Dialog_Inner", true)]
	[ControlDef("ButtonConfirmYes", ControlType_Enum.Table, ControlVisibilityType_Enum.DisplayInPreview, "I_ButtonConfirmYes", true)]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.Table, ControlVisibilityType_Enum.DisplayInPreview, "I_ButtonConfirmNo", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Table, ControlVisibilityType_Enum.DisplayInPreview, "Confirm_Hidden_ActionsTable", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.CallHierarchical, MethodVisibilityType_Enum.CallableFromParent, "'ConfirmYes'", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.CallHierarchical, MethodVisibilityType_Enum.CallableFromParent, "'ConfirmNo'", true)]
	[MethodDef("StartPage", MethodType_Enum.CallInternal1, MethodVisibilityType_Enum.CallableFromAnywere, "'U_StartPage'", false)]
	[MethodDef("RefreshPage", MethodType_Enum.CallInternal1, MethodVisibilityType_Enum.CallableFromAnywere, "'U_RefreshPage'", false)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.CallInternal1, MethodVisibilityType_Enum.CallableFromAnywere, "'U_WizardConfirm'", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.CallHierarchical, MethodVisibilityType_Enum.CallableFromParent, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[VariableDef("Window", VariableVisibilityType_Enum.GenerateInternalSection, "Window", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.GenerateInternalSection, "Message", false)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.DisplayInPreview, "InCollection", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.GenerateInternalSection, "TrnContext", false)]
	[VariableDef("GridState", VariableVisibilityType_Enum.DisplayInPreview, "GridState", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.GenerateInternalSection, "GridStateFilterValue", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.GenerateInternalSection, "TrnContextAtt", false)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.GenerateInternalSection, "GridStateKey", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.GenerateInternalSection, "HttpRequest", false)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.GenerateInternalSection, "ConfirmationRequired", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.DisplayInPreview, "ActivityListItem", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.GenerateInternalSection, "ConfirmMessage", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.DisplayInPreview, "ConfirmationSubId", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.DisplayInPreview, "ActivityList", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.DisplayInPreview, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.GenerateInternalSection, "LineSeparatorControlsListItem", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.DisplayInPreview, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.GenerateInternalSection, "ControlsListItem", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.GenerateInternalSection, "ServerDateVariable", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.GenerateInternalSection, "GridColumn", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.GenerateInternalSection, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.GenerateInternalSection, "ColumnTitle", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.GenerateInternalSection, "GridColumnSelectedByDefault", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.GenerateInternalSection, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[MethodDef("Refresh", MethodType_Enum.CallHierarchical, MethodVisibilityType_Enum.Private, "Refresh", false)]
	[MethodDef("OpenPage", MethodType_Enum.CallInternal1, MethodVisibilityType_Enum.CallableFromAnywere, "'U_OpenPage'", false)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.GenerateInternalSection, "MultipleFilterItem_{InternalName}", true)]
	[MethodDef("Start", MethodType_Enum.CallHierarchical, MethodVisibilityType_Enum.Private, "Start", false)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.GenerateInternalSection, "AttributeName", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.GenerateInternalSection, "WizardStepCompleted", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.GenerateInternalSection, "WizardMainSDT", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.GenerateInternalSection, "ServerNowVariable", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.GenerateInternalSection, "WizardData", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.GenerateInternalSection, "WizardItemInCollection", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.GenerateInternalSection, "GridColumns", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.GenerateInternalSection, "CurrentColumn", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.GenerateInternalSection, "WizardItemIndex", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.GenerateInternalSection, "FoundColumn", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.DisplayInPreview, "MultiRowCurrentIndex", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, Jalnora.SELDAZO.ObjectDesigner.Interop.ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator
	{
#region WebForm generation methods (IWebFormGenerator)

		// Keeps the JIT from inlining this method. It returns the base layout's XML with its
		// sections filled, and throws WebPanelDesignerException when no layout is referenced, when
		// the reference is not a WebPanel, when the layout is multi-form or when the grid
		// container is missing.
		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string GetWebForm(WebFormPart webFormPart)
		{
			// Locals are declared up front, and some are reused: xmlCtrlsStr builds two separate
			// fragments and svcProperties is replaced between the two confirmation variables.
			WebPanel layout;
			XmlDocument xmlLayout;
            XmlNode entryPointNode;
			StringBuilder xmlCtrlsStr;

			XmlDocument errorViewerLayout, dynamicContainer, hiddenItems, titleLayout;
			WebPanelDesignerSettings settings;
            StringBuilder confirmationHtml;

            Dictionary<string, object> svcProperties;
			XmlDocument xSecConditionalConfirmButtons;

			KBObjectReference layoutRef = LayoutObject;
			if (layoutRef == null)
				throw new WebPanelDesignerException(Jalnora.Architecture.Common.Resources.ItemNullReferenced);

			// A reference that resolves to something other than a WebPanel gives null from the
			// 'as' cast. That case raises the same exception as a missing reference.
			layout = CurrentModel.Get(layoutRef) as WebPanel;

			if (layout == null)
				throw new WebPanelDesignerException(Jalnora.Architecture.Common.Resources.ItemNullReferenced);

			xmlLayout = new XmlDocument();
			// Parsing the editable content into a new document means every edit below changes only
			// this in-memory copy, not the stored string. Content that is not well-formed XML
			// throws XmlException here.
			xmlLayout.InnerXml = layout.WebForm.EditableContent;

			// Only single-form layouts are accepted. A GxMultiForm root element is rejected before
			// any section is touched.
			if (xmlLayout.DocumentElement.Name == "GxMultiForm")
				throw new WebPanelDesignerException("The base layout cannot be a multiple form layout");

			if (!string.IsNullOrEmpty(this.Title))
			{
                titleLayout = new XmlDocument();
				// AddParameter's result is assigned to InnerXml, so it has to be well-formed XML
				// with a single root element.
				titleLayout.InnerXml = this.AddParameter("ED_TB_Title", "TextBlock_Title", this.Title);
				ImportNode(new XPathExpression("//DIV[@id=\"SELDAZOSection_TitleContainer\"]"), titleLayout, xmlLayout, true);
			}
			else
			{
				// Without a title, the helper receives the "Delete" variant of the title container
				// instead of importing content. The error viewer branch below follows the same
				// pattern.
				SelectSingleNode(new XPathExpression("//DIV[@id=\"SELDAZOSection_TitleContainerDelete\"]"), xmlLayout);
			}

			if (this.NeedErrorView)
			{
                errorViewerLayout = new XmlDocument();
				errorViewerLayout.InnerXml = AddParameter("ErrorViewer", "ErrorViewer");
				ImportNode(new XPathExpression("//DIV[@id=\"SELDAZOSection_ErrorViewerContainer\"]"), errorViewerLayout, xmlLayout, true);
			}
			else
			{
				SelectSingleNode(new XPathExpression("//DIV[@id=\"SELDAZOSection_ErrorViewerContainerDelete\"]"), xmlLayout);
			}

			if (this.HasConditionalConfirm())
			{
				// The cast throws InvalidCastException if Parent is not a FormDesignerPart. These
				// settings supply the captions and theme classes of the two confirmation buttons.
				settings = ((FormDesignerPart) this.Parent).GetSettingsProperties<WebPanelDesignerSettings>();

                confirmationHtml = new StringBuilder();
				confirmationHtml.Append(LanviRa.FormUtilities.Preview.Table(this.GetControlName("TableConditionalConfirm"), "Table_ConditionalConfirm"));
				confirmationHtml.Append("<TR align=\"center\" valign=\"middle\"><TD>");

				// The hidden ConfirmationSubId variable gets only visible=false. A fresh
				// dictionary is built next, so ReadOnly applies only to ConfirmMessage and the
				// message is not hidden.
				svcProperties = new Dictionary<string, object>();
				svcProperties["visible"] = false;
				confirmationHtml.Append(WebForm.Variable(this.GetVariableName("ConfirmationSubId"), string.Empty, null, svcProperties));

				svcProperties = new Dictionary<string, object>();
				svcProperties["ReadOnly"] = true;
				// The dialog and inner-dialog section names match the Section_CondConf_Dialog and
				// Section_CondConf_DialogInner control definitions. The buttons section follows
				// the message.
				confirmationHtml.Append(LanviRa.FormUtilities.Preview.FieldSetSection("Section_CondConf_Dialog", "Section_CondConf_Dialog"));
				confirmationHtml.Append(LanviRa.FormUtilities.Preview.FieldSetSection("Section_CondConf_DialogInner", "Section_CondConf_DialogInner"));
				confirmationHtml.Append(WebForm.Variable(this.GetVariableName("ConfirmMessage"), "Attribute_ConditionalConfirm", null, svcProperties));
				confirmationHtml.Append(LanviRa.FormUtilities.Preview.FieldSetSection("ConditionalConfirmButtons", "Section_CondConf_Buttons"));

				// Each button row carries its caption, its theme class and the generated name of
				// the ConfirmYes or ConfirmNo method, so a click is bound to that method.
				confirmationHtml.Append(LanviRa.FormUtilities.Preview.TableRow("I_ButtonConfirmYes", settings.ConfirmYesCaption, settings.ConfirmYesThemeClass, this.GetMethodName("ConfirmYes")));
				confirmationHtml.Append(LanviRa.FormUtilities.Preview.TableRow("I_ButtonConfirmNo", settings.ConfirmNoCaption, settings.ConfirmNoThemeClass, this.GetMethodName("ConfirmNo")));
				confirmationHtml.Append(LanviRa.FormUtilities.Preview.AddNewLine());
				confirmationHtml.Append(LanviRa.FormUtilities.Preview.AddNewLine());
				confirmationHtml.Append(LanviRa.FormUtilities.Preview.AddNewLine());
				// This closes the TD and TR written literally before the hidden variable. Without
				// it the assembled string would not parse as XML.
				confirmationHtml.Append("</TD></TR>");
				confirmationHtml.Append(LanviRa.FormUtilities.Preview.TableEnd());

				xSecConditionalConfirmButtons = new XmlDocument();
				// Every fragment appended above has to combine into one well-formed, single-rooted
				// document, or XmlException is thrown here.
				xSecConditionalConfirmButtons.InnerXml = confirmationHtml.ToString();
				ImportNode(new XPathExpression("//DIV[@id=\"SELDAZOSection_ConditionalConfirm\"]"), xSecConditionalConfirmButtons, xmlLayout, false);
			}
			else
			{
				// Without a conditional confirm, the helper receives the confirmation section
				// itself, not a "Delete" variant as the title and error viewer branches use.
				SelectSingleNode(new XPathExpression("//DIV[@id=\"SELDAZOSection_ConditionalConfirm\"]"), xmlLayout);
			}

			// This calls XmlDocument.SelectSingleNode directly instead of the helper, so a missing
			// grid container is detected and reported with a clear message.
			entryPointNode = xmlLayout.SelectSingleNode("//DIV[@id=\"SELDAZOSection_AllGridContainer\"]");
			if (entryPointNode == null)
				throw new WebPanelDesignerException("The grid container could not be found in the base layout");

            // GridLayout is captured before the same container is passed to the helper on the next
            // line. It therefore holds the container's content exactly as it appears in the base
            // layout.
            GridLayout = entryPointNode.InnerXml;
			SelectSingleNode(new XPathExpression("//DIV[@id=\"SELDAZOSection_AllGridContainer\"]"), xmlLayout);

			xmlCtrlsStr = new StringBuilder();
			xmlCtrlsStr.Append(LanviRa.FormUtilities.Preview.OpenContainer());
			// Children contribute markup in GetChildren order, and children that do not implement
			// IWebFormGenerator are skipped. With no generating children, the data section
			// receives only the container opening and a new line.
			foreach (BaseDesignerNode child in GetChildren())
			{
				if (child is IWebFormGenerator)
					xmlCtrlsStr.Append((child as IWebFormGenerator).GetWebForm(webFormPart));
			}
			xmlCtrlsStr.Append(LanviRa.FormUtilities.Preview.AddNewLine());

			dynamicContainer = new XmlDocument();
			dynamicContainer.InnerXml = xmlCtrlsStr.ToString();
			ImportNode(new XPathExpression("//DIV[@id=\"SELDAZOSection_DataGen\"]"), dynamicContainer, xmlLayout, false);

			// A fresh builder and document are used for the hidden-items fragment, so nothing from
			// the data section carries over.
			xmlCtrlsStr = new StringBuilder();
            hiddenItems = new XmlDocument();
			xmlCtrlsStr.Append(LanviRa.FormUtilities.Preview.OpenContainer());

			// The contextual help row is added when any Variable or SDTVariable has a non-empty
			// ContextualHelpValue. For example, 2 matching Variables plus 0 SDTVariables gives 2,
			// which is greater than 0, so the row referencing ContextualHelpControlsList is added.
			// A total of 0 leaves only the container opening and the new line.
			if ((SelectElements("//Variable[@ContextualHelpValue!=\"\"]").Count + SelectElements("//SDTVariable[@ContextualHelpValue!=\"\"]").Count) > 0)
			{
				xmlCtrlsStr.Append(LanviRa.FormUtilities.Preview.TableRow("I_ContextualHelpUserContol", this.GetVariableName("ContextualHelpControlsList")));
			}
			xmlCtrlsStr.Append(LanviRa.FormUtilities.Preview.AddNewLine());

			hiddenItems.InnerXml = xmlCtrlsStr.ToString();
			ImportNode(new XPathExpression("//DIV[@id=\"SELDAZOSection_HiddenItemsContainer\"]"), hiddenItems, xmlLayout, false);

            // The result includes every section edit made above.
            return xmlLayout.InnerXml;
		}

#endregion
	}
}
