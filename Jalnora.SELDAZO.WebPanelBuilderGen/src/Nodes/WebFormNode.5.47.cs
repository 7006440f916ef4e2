/*
 * Builds the HTML web form for this root node by editing the layout XML of its form part. Each
 * feature either gets a template section filled with markup or has its template section removed:
 * the title, the error viewer and the conditional confirmation dialog. The content that child
 * nodes generate goes into the data section, and the contextual help control goes into the hidden
 * items section. Each block is written as markup, wrapped in its own XmlDocument through
 * AddElement, and handed to AddSection with a template DIV found by GetTemplateSection. The layout
 * document is changed in place, and its outer XML is the result.
 */
using Artech.Architecture.Common.Collections;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Collections;
using Artech.Common.Collections.ThreadSafe;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.Procedures;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.LayoutAttribute;
using Jalnora.SELDAZO.Packages.PatternBase.OD;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.agg;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Utility;
using Jalnora.SELDAZO.WebPanelBuilderGen.Utils.SelectionControl;
using Artech.Udm.Framework;
using LanviRa.Compatibility;
using LanviRa.Resources;
using LanviRa.Utils;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using Jalnora.SELDAZO.Common;
using System.Runtime.CompilerServices;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.IO;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.DROPs;
using Jalnora.SELDAZO.ObjectDesigner.Resources;
using ImageType = LanviRa.Resources.Icons;
using Jalnora.SELDAZO.Common.Builder.Validation;
using Jalnora.SELDAZO.Packages.Editors.UI;
using Jalnora.SELDAZO.WebPanelBuilderGen.Utility.wizard;
using Jalnora.SELDAZO.WebPanelBuilderGen.Utility.Wizard;
using Jalnora.SELDAZO.Common.Wizard;
using Jalnora.SELDAZO.ObjectDesigner.Tools;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// These attributes declare the variables, methods and controls the node owns. GetWebForm
	// refers to several of them by key rather than by final name, such as "ConfirmationSubId",
	// "ConfirmMessage", "ConfirmYes", "ConfirmNo" and "TableConditionalConfirm", and resolves them
	// through GetVariableName, GetMethodName and GetControlName.
	[NodeDefinition("WebForm", false, ImageType.WebPanel, typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.ObjectDesigner, "MultipleFilterItem_{InternalName}", searchable: true)]
	[VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.ObjectDesigner, "K2BFilterValuesSDT_{InternalName}", searchable: true)]
	[VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.ObjectDesigner, "K2BFilterValuesSDTItem_{InternalName}", searchable: true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.GxEvent, MethodVisibilityType_Enum.ObjectDesigner | MethodVisibilityType_Enum.GeneXusPanelStandard, "PopOver_UC.ClearComponent", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.GxEvent, MethodVisibilityType_Enum.ObjectDesigner | MethodVisibilityType_Enum.GeneXusPanelStandard, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("OpenPage", MethodType_Enum.U_Subroutine, MethodVisibilityType_Enum.GeneXusPanelStandard, "'U_OpenPage'", standard: false)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.HTMLContainer, ControlVisibilityType_Enum.ObjectDesigner, "ContextHelpUserControl", standard: true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.HTMLContainer, ControlVisibilityType_Enum.ObjectDesigner, "LineSeparatorUserControl", standard: true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.U_Subroutine, MethodVisibilityType_Enum.GeneXusPanelStandard, "'U_WizardConfirm'", standard: true)]
	[MethodDef("RefreshPage", MethodType_Enum.U_Subroutine, MethodVisibilityType_Enum.GeneXusPanelStandard, "'U_RefreshPage'", standard: false)]
	[MethodDef("StartPage", MethodType_Enum.U_Subroutine, MethodVisibilityType_Enum.GeneXusPanelStandard, "'U_StartPage'", standard: false)]
	[MethodDef("ConfirmNo", MethodType_Enum.GxEvent, MethodVisibilityType_Enum.GeneXusPanelPublic, "'ConfirmNo'", standard: true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.GxEvent, MethodVisibilityType_Enum.GeneXusPanelPublic, "GlobalEvents.K2B_WizardConfirm", standard: true)]
	[MethodDef("ConfirmYes", MethodType_Enum.GxEvent, MethodVisibilityType_Enum.GeneXusPanelPublic, "'ConfirmYes'", standard: true)]
	[MethodDef("Start", MethodType_Enum.GxEvent, MethodVisibilityType_Enum.ObjectDesigner | MethodVisibilityType_Enum.GeneXusPanelStandard, "Start", false)]
	[MethodDef("Refresh", MethodType_Enum.GxEvent, MethodVisibilityType_Enum.ObjectDesigner | MethodVisibilityType_Enum.GeneXusPanelStandard, "Refresh", false)]
	[ControlDef("PopOverSection", ControlType_Enum.HTMLContainer, ControlVisibilityType_Enum.ObjectDesigner, "PopOver_Section", standard: true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.HTMLContainer, ControlVisibilityType_Enum.ObjectDesigner, "PopOver_WC", standard: true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.HTMLContainer, ControlVisibilityType_Enum.ObjectDesigner, "PopOver_UC", standard: true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.HTMLContainer, ControlVisibilityType_Enum.ObjectDesigner, "Table_LineSeparator_ContextHelp_Container", standard: true)]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.HTMLContainer, ControlVisibilityType_Enum.ObjectDesigner, "I_ButtonConfirmNo", standard: true)]
	[ControlDef("ButtonConfirmYes", ControlType_Enum.HTMLContainer, ControlVisibilityType_Enum.ObjectDesigner, "I_ButtonConfirmYes", standard: true)]
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.HTMLContainer, ControlVisibilityType_Enum.ObjectDesigner, "Section_CondConf_Dialog", standard: true)]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.HTMLContainer, ControlVisibilityType_Enum.ObjectDesigner, "Confirm_Hidden_ActionsTable", standard: true)]
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.HTMLContainer, ControlVisibilityType_Enum.ObjectDesigner, "Section_CondConf_Dialog_Inner", standard: true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.ObjectDesigner, "GridColumn", true)]
	[VariableDef("Message", VariableVisibilityType_Enum.ObjectDesigner, "Message", false)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.ObjectDesigner, "TrnContext", false)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.GeneXusPanelPublic, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.GeneXusPanelPublic, "InCollection", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.ObjectDesigner, "TrnContextAtt", false)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.ObjectDesigner, "GridStateFilterValue", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.ObjectDesigner, "ServerDateVariable", true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.ObjectDesigner, "GridStateKey", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.GeneXusPanelPublic, "GridState", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.ObjectDesigner, "HttpRequest", false)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.ObjectDesigner, "ConfirmationRequired", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.GeneXusPanelPublic, "ConfirmationSubId", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.GeneXusPanelPublic, "ActivityList", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.GeneXusPanelPublic, "ActivityListItem", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.ObjectDesigner, "ConfirmMessage", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.GeneXusPanelPublic, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.ObjectDesigner, "LineSeparatorControlsListItem", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.GeneXusPanelPublic, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.ObjectDesigner, "ControlsListItem", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.ObjectDesigner, "ServerNowVariable", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.ObjectDesigner, "GridColumns", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.ObjectDesigner, "CurrentColumn", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.ObjectDesigner, "FoundColumn", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.ObjectDesigner, "PopOverControlsItem", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.ObjectDesigner, "PopOverSelectedUrl", true)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.HTMLContainer, ControlVisibilityType_Enum.ObjectDesigner, "TableConditionalConfirm", true)]
	[VariableDef("Window", VariableVisibilityType_Enum.ObjectDesigner, "Window", false)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.ObjectDesigner, "GridColumnSelectedByDefault", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.ObjectDesigner, "AttributeName", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.ObjectDesigner, "ColumnTitle", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.ObjectDesigner, "WizardItemInCollection", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.ObjectDesigner, "WizardItemIndex", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.ObjectDesigner, "WizardMainSDT", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.ObjectDesigner, "WizardData", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.ObjectDesigner, "WizardStepCompleted", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.ObjectDesigner, "PopOverControls", true)]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("ActivityLogProperties")]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
	    // NoInlining stops the JIT from inlining this method, so it always runs as its own stack
	    // frame.
	    [MethodImpl(MethodImplOptions.NoInlining)]
		public string GetWebForm(WebFormPart webFormPart)
		{
			// Without a layout object there is nothing to read the form from, so the method throws
			// a WebPanelDesignerException before the dereference on the next line.
			if (LayoutObject == null)
			{
				throw new WebPanelDesignerException("GetWebForm - layoutDocument is null");
			}

			// Looks up the layout element that belongs to the root of this node's form part; that
			// element holds the template DIVs that all later steps edit.
			var layoutDocument = LayoutObject.Layout.GetLayoutElement(GetFormPart().Root);
			if (layoutDocument == null)
			{
				throw new WebPanelDesignerException("GetWebForm - layoutDocument is null");
			}
			// A dynamic container is rejected before the cast below, because the rest of the
			// method needs a plain XmlDocument to run XPath queries on.
			if (layoutDocument.IsDynamicContainer)
			{
				throw new WebPanelDesignerException("GetWebForm - layoutDocument is DynamicContainer");
			}
			// Every later AddSection and RemoveSection call changes this same document, and its
			// OuterXml is returned at the end, so the edits build up in it in the order shown.
			XmlDocument layoutDoc = (XmlDocument)layoutDocument.Document;

			// With a non-empty Title the title container is filled. With a null or empty Title,
			// the DIV whose id ends in "Delete" is removed instead, which is a different id from
			// the one used when the title is added.
			if (!string.IsNullOrEmpty(Title))
			{
				XmlDocument titleForm = new XmlDocument();
				// The text block holding the Title value is placed in its own XmlDocument so that
				// AddSection can insert it as one unit.
				AddElement(titleForm, TextBlock("ED_TB_Title", "TextBlock_Title", Title));
				AddSection(GetTemplateSection("//DIV[@id=\"K2BSection_TitleContainer\"]"), titleForm, layoutDoc, true);
			}
			else
			{
				RemoveSection(GetTemplateSection("//DIV[@id=\"K2BSection_TitleContainerDelete\"]"), layoutDoc);
			}

			// The error viewer follows the same pattern as the title: fill the container when
			// NeedErrorView is true, otherwise remove the matching "Delete" DIV.
			if (NeedErrorView)
			{
				XmlDocument errorViewerForm = new XmlDocument();
				AddElement(errorViewerForm, ErrorViewer("ErrorViewer", "ErrorViewer"));
				AddSection(GetTemplateSection("//DIV[@id=\"K2BSection_ErrorViewerContainer\"]"), errorViewerForm, layoutDoc, true);
			}
			else
			{
				RemoveSection(GetTemplateSection("//DIV[@id=\"K2BSection_ErrorViewerContainerDelete\"]"), layoutDoc);
			}

			// When a conditional confirmation is needed, the dialog markup is built as a string: a
			// table with one centered row and cell, a hidden variable, and then three nested
			// sections holding the message and the two buttons.
			if (HasConditionalConfirm())
			{
				// The settings of the form part supply the alt text and tooltip text for the Yes
				// and No buttons.
				WebPanelDesignerSettings settings = ((FormDesignerPart)GetFormPart()).GetSettingsProperties<WebPanelDesignerSettings>();
				StringBuilder confirmHtml = new StringBuilder();
				confirmHtml.Append(BeginTable(GetControlName("TableConditionalConfirm"), "Table_ConditionalConfirm"));
				confirmHtml.Append("<TR align=\"center\" valign=\"middle\"><TD>");

				// The ConfirmationSubId variable is written with visible set to false, so it is
				// part of the form without being shown.
				Dictionary<string, object> properties = new Dictionary<string, object>();
				properties.Add("visible", false);
				confirmHtml.Append(WebForm.Variable(GetVariableName("ConfirmationSubId"), string.Empty, null, properties));

				// A new dictionary is created here rather than reusing the old one, so that
				// visible=false does not also apply to ConfirmMessage; the message gets only
				// ReadOnly=true.
				properties = new Dictionary<string, object>();
				properties.Add("ReadOnly", true);
				// The nesting order is dialog section, then inner section, then buttons section,
				// and the three EndSection calls below close them in reverse order.
				confirmHtml.Append(BeginSection("Section_CondConf_Dialog", "Section_CondConf_Dialog"));
				confirmHtml.Append(BeginSection("Section_CondConf_DialogInner", "Section_CondConf_DialogInner"));
				confirmHtml.Append(WebForm.Variable(GetVariableName("ConfirmMessage"), "Attribute_ConditionalConfirm", null, properties));
				confirmHtml.Append(BeginSection("ConditionalConfirmButtons", "Section_CondConf_Buttons"));
				// The Yes and No buttons are bound to the method names resolved from the
				// "ConfirmYes" and "ConfirmNo" keys declared in the attributes above.
				confirmHtml.Append(Button("I_ButtonConfirmYes", settings.ConfirmYesAltText, settings.ConfirmYesTooltipText, GetMethodName("ConfirmYes")));
				confirmHtml.Append(Button("I_ButtonConfirmNo", settings.ConfirmNoAltText, settings.ConfirmNoTooltipText, GetMethodName("ConfirmNo")));
				confirmHtml.Append(EndSection());
				confirmHtml.Append(EndSection());
				confirmHtml.Append(EndSection());
				confirmHtml.Append("</TD></TR>");
				confirmHtml.Append(EndTable());

				XmlDocument confirmForm = new XmlDocument();
				AddElement(confirmForm, confirmHtml.ToString());
				// The finished dialog goes into the ConditionalConfirm template DIV. Unlike the
				// title and error viewer calls, this call passes false as the last argument.
				AddSection(GetTemplateSection("//DIV[@id=\"K2BSection_ConditionalConfirm\"]"), confirmForm, layoutDoc, false);
			}
			else
			{
				// Without a conditional confirmation, the whole ConditionalConfirm template DIV is
				// removed, so no dialog markup stays in the form.
				RemoveSection(GetTemplateSection("//DIV[@id=\"K2BSection_ConditionalConfirm\"]"), layoutDoc);
			}

			// The AllGridContainer DIV must be present in the layout document itself. If the
			// template lacks it, the method throws here instead of going on to the removal below.
			if (layoutDoc.SelectSingleNode("//DIV[@id=\"K2BSection_AllGridContainer\"]") == null)
			{
				throw new WebPanelDesignerException("GetWebForm - AllGridContainer section not found");
			}
			// This section is removed every time, whatever options the node has.
			RemoveSection(GetTemplateSection("//DIV[@id=\"K2BSection_AllGridContainer\"]"), layoutDoc);

			// All markup from the children is wrapped in one outer section, which is then placed
			// in the DataGen template DIV.
			StringBuilder strSections = new StringBuilder();
			strSections.Append(BeginSection());
			// Children are visited in collection order, so that order decides where each child's
			// markup appears on the page. Children that do not implement IWebFormGenerator add
			// nothing.
			foreach (BaseDesignerNode child in Children)
			{
				if (child is IWebFormGenerator)
				{
					strSections.Append(((IWebFormGenerator)child).GetWebForm(webFormPart));
				}
			}
			strSections.Append(EndSection());

			XmlDocument dataGenForm = new XmlDocument();
			AddElement(dataGenForm, strSections.ToString());
			AddSection(GetTemplateSection("//DIV[@id=\"K2BSection_DataGen\"]"), dataGenForm, layoutDoc, false);

			// A fresh builder and document are used for the hidden items. The hidden items section
			// is always added, even when it holds nothing between its begin and end markers.
			strSections = new StringBuilder();
			XmlDocument hiddenItemsForm = new XmlDocument();
			strSections.Append(BeginSection());
			// Variable and SDTVariable nodes that have a non-empty ContextualHelpValue are counted
			// together. For example, one such Variable and no SDTVariables gives 1 + 0 > 0, so the
			// contextual help user control is added once, bound to the ContextualHelpControlsList
			// variable.
			IBaseCollection<BaseDesignerNode> helpVariables = base.SelectElements("//Variable[@ContextualHelpValue!=\"\"]");
			IBaseCollection<BaseDesignerNode> helpSdtVariables = base.SelectElements("//SDTVariable[@ContextualHelpValue!=\"\"]");
			if (helpVariables.Count + helpSdtVariables.Count > 0)
			{
				strSections.Append(ContextualHelpUserControl("I_ContextualHelpUserContol", GetVariableName("ContextualHelpControlsList")));
			}
			strSections.Append(EndSection());
			AddElement(hiddenItemsForm, strSections.ToString());
			AddSection(GetTemplateSection("//DIV[@id=\"K2BSection_HiddenItemsContainer\"]"), hiddenItemsForm, layoutDoc, false);

			// Returns the serialized layout with all section changes made above.
			return layoutDoc.OuterXml;
        }
	}
}
