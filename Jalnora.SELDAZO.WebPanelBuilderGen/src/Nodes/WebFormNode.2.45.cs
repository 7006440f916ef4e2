/*
 * Builds the final web form markup for a designer root node by taking the layout XML document
 * attached to the currently open object and editing its marked DIV sections one after another.
 * Each optional block (title, error viewer, conditional confirmation dialog) is either filled with
 * markup generated here or removed, depending on the node's properties. The grid container section
 * is required and always removed, and the data section is filled with the concatenated output of
 * every child that implements IWebFormGenerator. A hidden items section gets the contextual help
 * user control only when some variable defines a help value. The edited document is then returned
 * as a string.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Collections;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Framework.Library;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.DataMap;
using Jalnora.SELDAZO.Common.FilterMap;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.Attributes;
using Jalnora.Udm.Framework.Exceptions;
using Jalnora.Udm.Framework.References;
using LanviRa.Resources;
using Jalnora.Udm.Framework.Handlers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Code;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.CodeGenerators;
using Jalnora.SELDAZO.WebPanelBuilderGen.CodeGenerators.Actions;
using Jalnora.SELDAZO.WebPanelBuilderGen.CodeGenerators.Events;
using Jalnora.SELDAZO.ObjectDesigner.Overloads;
using Jalnora.SELDAZO.ObjectDesigner.Rules.Overloads;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Variables;
using LanviRa.Utils;
using LanviRa.Utils.IO;
using Jalnora.SELDAZO.WebGrid;
using ObjectType = Jalnora.SELDAZO.Common.ObjectType;
using Event = Jalnora.SELDAZO.WebPanelBuilderGen.CodeGenerators.Events.Event;
using Jalnora.SELDAZO.ObjectDesigner.Edit.UI;
using Jalnora.SELDAZO.WebComponents;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Variables.GridStates;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Variables.ActivityLog;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Helpers.CustomAttributes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The declared controls, methods and variables map a logical name to the name used in
	// generated code; GetWebForm looks up several of these logical names, such as
	// TableConditionalConfirm, ConfirmationSubId, ConfirmMessage, ConfirmYes, ConfirmNo and
	// ContextualHelpControlsList, so renaming one here means changing the matching lookup string
	// too.
	[NodeDefinitionAttribute("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof (Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[ControlDefAttribute("Section_CondConf_DialogInner", ControlType_Enum.PublicProperty, ControlVisibilityType_Enum.Public, "Section_CondConf_Dialog_Inner", true)]
	[ControlDefAttribute("TableConditionalConfirm", ControlType_Enum.PublicProperty, ControlVisibilityType_Enum.Public, "TableConditionalConfirm", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.PublicProperty, ControlVisibilityType_Enum.Public, "LineSeparatorUserControl", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.PublicProperty, ControlVisibilityType_Enum.Public, "ContextHelpUserControl", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.ApiCall, MethodVisibilityType_Enum.None, "PopOver_UC.ClearComponent", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.ApiCall, MethodVisibilityType_Enum.Public, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.SystemEvent, MethodVisibilityType_Enum.ObjectGenerator, "'U_WizardConfirm'", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.ApiCall, MethodVisibilityType_Enum.None, "PopOver_UC.ActivateComponent", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.PublicProperty, ControlVisibilityType_Enum.Public, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.PublicProperty, ControlVisibilityType_Enum.Public,	"Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("PopOverSection", ControlType_Enum.PublicProperty, ControlVisibilityType_Enum.Public, "PopOver_Section", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.PublicProperty, ControlVisibilityType_Enum.Public, "PopOver_WC", true)]
	[ControlDef("ButtonConfirmYes", ControlType_Enum.PublicProperty, ControlVisibilityType_Enum.Public, "I_ButtonConfirmYes", true)]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.PublicProperty, ControlVisibilityType_Enum.Public, "I_ButtonConfirmNo", true)]
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.PublicProperty, ControlVisibilityType_Enum.Public, "Section_CondConf_Dialog", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.PublicProperty, ControlVisibilityType_Enum.Public, "PopOver_UC", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.ApiCall, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
	[MethodDef("StartPage", MethodType_Enum.SystemEvent, MethodVisibilityType_Enum.ObjectGenerator, "'U_StartPage'", false)]
	[MethodDef("RefreshPage", MethodType_Enum.SystemEvent, MethodVisibilityType_Enum.ObjectGenerator, "'U_RefreshPage'", false)]
	[MethodDef("ConfirmNo", MethodType_Enum.ApiCall, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.ObjectGeneratorOnly, "TrnContextAtt", false)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.ObjectGeneratorOnly, "GridStateKey", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.ObjectGeneratorOnly, "TrnContext", false)]
	[VariableDef("Window", VariableVisibilityType_Enum.ObjectGeneratorOnly, "Window", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.ObjectGeneratorOnly, "Message", false)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Protected, "GridState", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.ObjectGeneratorOnly, "WizardData", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.ObjectGeneratorOnly, "WizardStepCompleted", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.ObjectGeneratorOnly, "ServerNowVariable", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.ObjectGeneratorOnly, "GridStateFilterValue", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.ObjectGeneratorOnly, "ServerDateVariable", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.ObjectGeneratorOnly, "ConfirmMessage", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Protected, "ControlsList", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Protected, "ConfirmationSubId", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Protected, "ActivityList", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Protected, "ActivityListItem", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.ObjectGeneratorOnly, "ControlsListItem", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Protected, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Protected, "InCollection", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.ObjectGeneratorOnly, "HttpRequest", false)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Protected, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.ObjectGeneratorOnly, "LineSeparatorControlsListItem", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.ObjectGeneratorOnly, "GridColumn", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.ObjectGeneratorOnly, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.ObjectGeneratorOnly, "GridColumnSelectedByDefault", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.ObjectGeneratorOnly, "AttributeName", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.ObjectGeneratorOnly, "ColumnTitle", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.ObjectGeneratorOnly, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[MethodDef("Refresh", MethodType_Enum.ApiCall, MethodVisibilityType_Enum.None, "Refresh", false)]
	[MethodDef("OpenPage", MethodType_Enum.SystemEvent, MethodVisibilityType_Enum.ObjectGenerator, "'U_OpenPage'", false)]
	[MethodDef("Start", MethodType_Enum.ApiCall, MethodVisibilityType_Enum.None, "Start", false)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.ObjectGeneratorOnly, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.ObjectGeneratorOnly, "ConfirmationRequired", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.ObjectGeneratorOnly, "WizardItemIndex", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.ObjectGeneratorOnly, "WizardMainSDT", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.ObjectGeneratorOnly, "WizardItemInCollection", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.ObjectGeneratorOnly, "PopOverControls", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.ObjectGeneratorOnly, "GridColumns", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.ObjectGeneratorOnly, "CurrentColumn", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.ObjectGeneratorOnly, "FoundColumn", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.ObjectGeneratorOnly, "PopOverControlsItem", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.ObjectGeneratorOnly, "PopOverSelectedUrl", true)]

	public partial class WebFormNode: BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		/// <summary>
		/// Devuelve el objeto webform en forma de texto
		/// </summary>
		/// <returns>Codigo fuente del objeto</returns>
		public string GetWebForm(WebFormPart webFormPart)
		{
			// A missing layout makes the method fail at once instead of producing a partial form.
			if (LayoutObject == null)
				throw new WebPanelDesignerException("LayoutGenerator == null");
			// The layout is looked up per open object in the part's environment, so the same node
			// can hold layouts for different objects.
			object wp = LayoutObject[((FormDesignerPart)Part).Environment.OpenObject];
			if (wp == null)
				throw new WebPanelDesignerException("Layout == null");
			// Only plain XmlDocument layouts are supported, and the Spanish message reports an
			// unsupported model; any other non-XmlDocument value would make the cast below throw
			// InvalidCastException.
			if (wp is OpenToolsXmlDocument)
				throw new WebPanelDesignerException("Modelo no soportado");

			// Every later step edits this same document in place, so the order of the section
			// edits below is the order in which the layout is changed.
			XmlDocument baseAux = (XmlDocument)wp;

			// Without a title, the section marked with the "Delete" id variant is removed; with a
			// title, a different id is targeted and replaced by a text block.
			if (string.IsNullOrEmpty(Title))
			{
				RemoveSection(BuildXPath("//DIV[@id=\"SELDAZOSection_TitleContainerDelete\"]"), baseAux);
			}
			else
			{
				XmlDocument titleDoc = new XmlDocument();
				// The helper returns markup as a string, and LoadXml throws XmlException if that
				// markup is not well-formed XML.
				titleDoc.LoadXml(Jalnora.Genexus.Common.Helpers.WebForm.TextBlock("ED_TB_Title", "TextBlock_Title", Title));
				ReplaceSection(BuildXPath("//DIV[@id=\"SELDAZOSection_TitleContainer\"]"), titleDoc, baseAux, true);
			}

			// The error viewer follows the same pattern as the title, but removal uses the
			// "Delete" id variant and replacement uses the plain container id.
			if (NeedErrorView)
			{
				XmlDocument errorViewerDoc = new XmlDocument();
				errorViewerDoc.LoadXml(Jalnora.Genexus.Common.Helpers.WebForm.ErrorViewer("ErrorViewer", "ErrorViewer"));
				ReplaceSection(BuildXPath("//DIV[@id=\"SELDAZOSection_ErrorViewerContainer\"]"), errorViewerDoc, baseAux, true);
			}
			else
			{
				RemoveSection(BuildXPath("//DIV[@id=\"SELDAZOSection_ErrorViewerContainerDelete\"]"), baseAux);
			}

			// The confirmation dialog is built only when HasConditionalConfirm reports true;
			// otherwise its placeholder section is removed so no empty dialog remains in the form.
			if (HasConditionalConfirm())
			{
				// The settings supply the CSS class and caption for each of the two confirmation
				// buttons.
				WebPanelDesignerSettings settings = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();

				// The markup is a table with one centered cell wrapping the dialog, built as one
				// string so it can be parsed into a single document.
				StringBuilder conditionalConfirmationContaint = new StringBuilder();
				conditionalConfirmationContaint.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginTable(GetControlName("TableConditionalConfirm"), "Table_ConditionalConfirm"));
				conditionalConfirmationContaint.Append("<TR align=\"center\" valign=\"middle\"><TD>");

				// The confirmation sub-id variable is rendered hidden through the visible=false
				// property.
				Dictionary<string, object> properties = new Dictionary<string, object>();
				properties.Add("visible", false);

				conditionalConfirmationContaint.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable(GetVariableName(
					"ConfirmationSubId"), String.Empty, null, properties));

				// A fresh dictionary is used so the message variable gets only ReadOnly and does
				// not inherit visible=false from the previous variable.
				properties = new Dictionary<string, object>();
				properties.Add("ReadOnly",	true);

				// The outer and inner dialog DIVs use the same string for both arguments; the
				// outer one matches the name declared for the Section_CondConf_Dialog control.
				conditionalConfirmationContaint.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginDiv("Section_CondConf_Dialog", "Section_CondConf_Dialog"));
				conditionalConfirmationContaint.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginDiv("Section_CondConf_DialogInner", "Section_CondConf_DialogInner"));

				// The confirmation message is shown read-only with its own attribute class.
				conditionalConfirmationContaint.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable(GetVariableName(
					"ConfirmMessage"), "Attribute_ConditionalConfirm", null, properties));

				// The buttons sit in their own DIV so they stay together inside the inner dialog.
				conditionalConfirmationContaint.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginDiv("ConditionalConfirmButtons", "Section_CondConf_Buttons"));

				// Each button's literal name matches the name declared for its control, and its
				// click is bound to the generated name of the ConfirmYes or ConfirmNo method.
				conditionalConfirmationContaint.Append(Jalnora.Genexus.Common.Helpers.WebForm.Button("I_ButtonConfirmYes",
					settings.ButtonConfirmYesClass, settings.ButtonConfirmYesText, GetMethodName("ConfirmYes")));

				conditionalConfirmationContaint.Append(Jalnora.Genexus.Common.Helpers.WebForm.Button("I_ButtonConfirmNo",
					settings.ButtonConfirmNoClass,	settings.ButtonConfirmNoText, GetMethodName("ConfirmNo")));

				// The three EndDiv calls close, in reverse order, the buttons DIV, the inner
				// dialog DIV and the outer dialog DIV; dropping one would leave the markup
				// unbalanced and make LoadXml fail.
				conditionalConfirmationContaint.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndDiv());
				conditionalConfirmationContaint.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndDiv());
				conditionalConfirmationContaint.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndDiv());
				// The cell and row are closed before the table so the nesting matches the opening
				// order.
				conditionalConfirmationContaint.Append("</TD></TR>");
				conditionalConfirmationContaint.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndTable());

				XmlDocument conditionalConfirmDoc = new XmlDocument();
				conditionalConfirmDoc.LoadXml(conditionalConfirmationContaint.ToString());
				// This ReplaceSection call passes false as its last argument, unlike the title and
				// error viewer calls, which pass true.
				ReplaceSection(BuildXPath("//DIV[@id=\"SELDAZOSection_ConditionalConfirm\"]"), conditionalConfirmDoc, baseAux, false);
			}
			else
			{
				RemoveSection(BuildXPath("//DIV[@id=\"SELDAZOSection_ConditionalConfirm\"]"), baseAux);
			}

			// The grid container must exist in the layout; a layout without it is rejected instead
			// of being silently accepted.
			if (baseAux.SelectSingleNode("//DIV[@id=\"SELDAZOSection_AllGridContainer\"]") == null)
				throw new WebPanelDesignerException("AllGridContainer == null");
			// Once its presence is confirmed, the grid container is always removed from the
			// output.
			RemoveSection(BuildXPath("//DIV[@id=\"SELDAZOSection_AllGridContainer\"]"), baseAux);

			// All child fragments are wrapped in one DIV because an XmlDocument needs a single
			// root element; two children would otherwise produce two roots and make LoadXml throw.
			StringBuilder floatingContent = new StringBuilder();
			floatingContent.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginDiv());

			// Children are visited in collection order, so their order here sets the order of
			// their markup in the data section; children that do not implement IWebFormGenerator
			// add nothing.
			foreach (BaseDesignerNode node in Children)
			{
				if (node is IWebFormGenerator)
				{
					floatingContent.Append(
				((IWebFormGenerator)node).GetWebForm(webFormPart));
				}
			}
			floatingContent.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndDiv());

			XmlDocument dataGenDoc = new XmlDocument();
			dataGenDoc.LoadXml(floatingContent.ToString());
			// The data section is replaced even when no child contributes, leaving an empty
			// wrapper DIV.
			ReplaceSection(BuildXPath("//DIV[@id=\"SELDAZOSection_DataGen\"]"), dataGenDoc, baseAux, false);

			// The hidden items section is also wrapped in one DIV, so it always parses even when
			// nothing is added inside.
			StringBuilder hiddenItemsContent = new StringBuilder();
			XmlDocument hiddenItemsDoc = new XmlDocument();
			hiddenItemsContent.Append(Jalnora.Genexus.Common.Helpers.WebForm.BeginDiv());

			// Both plain variables and SDT variables are searched for a non-empty
			// ContextualHelpValue attribute.
			IBaseCollection<BaseDesignerNode> helpVariables = SelectElements("//Variable[@ContextualHelpValue!=\"\"]");
			IBaseCollection<BaseDesignerNode> helpSdtVariables = SelectElements("//SDTVariable[@ContextualHelpValue!=\"\"]");
			// For example, with zero help variables and one help SDT variable the sum is 1, so the
			// help user control is added once; with none of either, the wrapper DIV stays empty.
			if (helpVariables.Count + helpSdtVariables.Count > 0)
			{
				// The user control is bound to the generated name of the
				// ContextualHelpControlsList variable, which must stay declared on the class.
				hiddenItemsContent.Append(Jalnora.Genexus.Common.Helpers.WebForm.UserControl("I_ContextualHelpUserContol",
					GetVariableName("ContextualHelpControlsList")));
			}
			hiddenItemsContent.Append(Jalnora.Genexus.Common.Helpers.WebForm.EndDiv());

			hiddenItemsDoc.LoadXml(hiddenItemsContent.ToString());
			ReplaceSection(BuildXPath("//DIV[@id=\"SELDAZOSection_HiddenItemsContainer\"]"), hiddenItemsDoc, baseAux, false);

			// The result is the serialized form of the same layout document that every step above
			// edited in place.
			return GetXmlString(baseAux);
		}
	}
}
