/*
 * Builds the web form markup for a root designer node by editing an XML layout template that is
 * stored as a string property on the layout object. Each section of the template is a DIV with a
 * known id, found by XPath. That section is either filled with generated markup or removed,
 * depending on the node's state: the title, the error viewer, the conditional-confirm dialog, the
 * data area built from child nodes, and the hidden items. The grid container DIV is cut out of the
 * template and kept in GridLayout before the children are asked for their markup. The edited
 * template is then returned as a single XML string.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Text;
using System.Xml;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Entities;
using Artech.Common.Collections;
using Artech.Common.Helpers.Reflection;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Common.Framework.Constraints;
using Artech.Common.Framework.Commands;
using Artech.Common.Framework.ImageList;
using Artech.Common.Services;
using Artech.Genexus.Common.Collections;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts.WEB;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Controls;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.Tools.ExportTool;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Entities;
using Jalnora.SELDAZO.WebPanelBuilderGen.Entities.WsGenConstants;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Constraints;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Factory;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Media;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Rules;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.Managers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Converters;
using Artech.Udm.Framework;

using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Services;
using Artech.Udm.Utils.ServiceBroker;
using Artech.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Factory.Context;
using Jalnora.SELDAZO.WebPanelBuilderGen.Delegates;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Artech.Common.Controls;
using Artech.Core.UI.Interface;
using SELDAZO.Packages.Editors.UI;
using Artech.Architecture.UI.Framework.Services;
using System.Windows.Forms;
using Artech.Genexus.Common.Tools.HtmlVariableQMLHelper;
using Jalnora.SELDAZO.ObjectDesigner.Window;
using Artech.Genexus.Common.Tools.TransactionPanelHandler.Factory;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The VariableDef, MethodDef and ControlDef attributes pair a key with a generated name.
	// GetWebForm looks up some of these by key: "ConfirmationSubId", "ConfirmMessage" and
	// "ContextualHelpControlsList" through GetVariableName, "TableConditionalConfirm" through
	// GetGxDesignerPartFromNode, and "ConfirmYes"/"ConfirmNo" through
	// GetEventJavaScriptFromMethodName. Renaming a key here without changing those calls breaks
	// the lookup.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties="Title")]

	[VariableDef("Message", VariableVisibilityType_Enum.Private, "Message", false)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext", false)]
	[VariableDef("Window", VariableVisibilityType_Enum.Private, "Window", false)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt", false)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Private, "HttpRequest", false)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, "PopOverSelectedUrl", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle", true)]
	[VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "K2BFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.Private, "K2BFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Private, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, "PopOverControlsItem", true)]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex", true)]
	[VariableDef("ActivityLogProperties")]
	
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.None, "Start", false)]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.None, "Refresh", false)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Subroutine, "'U_WizardConfirm'", true)]
	[MethodDef("StartPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Subroutine, "\'U_StartPage\'", false)]
	[MethodDef("RefreshPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Subroutine, "\'U_RefreshPage\'", false)]
	[MethodDef("OpenPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Subroutine, "'U_OpenPage'", false)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.None, "PopOver_UC.ClearComponent", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.None, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "GlobalEvents.K2B_WizardConfirm", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "\'ConfirmNo\'", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "\'ConfirmYes\'", true)]

	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Public, ControlVisibilityType_Enum.Public, "LineSeparatorUserControl", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Public, ControlVisibilityType_Enum.Public, "ContextHelpUserControl", true)]
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.Public, ControlVisibilityType_Enum.Public, "Section_CondConf_Dialog", true)]
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Public, ControlVisibilityType_Enum.Public, "Section_CondConf_Dialog_Inner", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Public, ControlVisibilityType_Enum.Public, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.Public, ControlVisibilityType_Enum.Public, "TableConditionalConfirm", true)]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.Public, ControlVisibilityType_Enum.Public, "I_ButtonConfirmNo", true)]
	[ControlDef("ButtonConfirmYes", ControlType_Enum.Public, ControlVisibilityType_Enum.Public, "I_ButtonConfirmYes", true)]
	[ControlDef("PopOverSection", ControlType_Enum.Public, ControlVisibilityType_Enum.Public, "PopOver_Section", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Public, ControlVisibilityType_Enum.Public, "PopOver_UC", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Public, ControlVisibilityType_Enum.Public, "PopOver_WC", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Public, ControlVisibilityType_Enum.Public, "Table_LineSeparator_ContextHelp_Container", true)]
	
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator
	{
		// Returns the whole edited layout document as XML. webFormPart is not used directly; it is
		// only passed on to each child that also generates web form markup.
		public string GetWebForm(WebFormPart webFormPart)
		{
			Dictionary<string, object> varDict;
			XmlDocument ReplacingDoc;
			XmlDocument addingErrorViewerDoc;
			XmlDocument hiddenItemsDoc;
			XmlDocument titleDoc;
			XmlDocument dataGenDoc;
			XmlDocument conditionalConfirmDoc;
			XmlNode AllGridContainerNode;
			// settings is assigned only inside the conditional-confirm branch and is read nowhere
			// else.
			WebPanelDesignerSettings settings;

			// Three separate checks guard the template. A missing layout object and a null
			// property value both throw the same "no default form" error. An empty string throws a
			// different error, which asks for an upgrade of the imported form.
			if (LayoutObject == null)
				throw new WebPanelDesignerException(Resources.TransactionCantGenerateWithoutDefaultForm);

			object obj = LayoutObject.Properties.GetPropertyValue(Part.LayoutPropertyName);
			
			if (obj == null)
				throw new WebPanelDesignerException(Resources.TransactionCantGenerateWithoutDefaultForm);

			// The property value is cast straight to string, so a value of any other type fails
			// here with an InvalidCastException rather than with a designer exception.
			if (string.IsNullOrEmpty((string)obj))
				throw new WebPanelDesignerException(Resources.ImportedUpgradePrompt);
			
			// ReplacingDoc is the one document that every later step edits in place. Sections that
			// are filled or removed earlier are no longer there to be found by later XPath
			// queries.
			ReplacingDoc = XmlUtils.GetXmlDocument((string)obj);
			
			// With a non-empty Title, the title text is wrapped in a visual container and replaces
			// the content of K2BSection_TitleContainer. With an empty Title, the element with id
			// K2BSection_TitleContainerDelete is removed instead. The final argument to
			// ReplaceElementContent is true here and for the error viewer, and false for every
			// other section.
			if (!string.IsNullOrEmpty(Title))
			{
				titleDoc = new XmlDocument();
				
				titleDoc.LoadXml(XmlUtils.GetCompleteVisualContainer("ED_TB_Title", "TextBlock_Title", Title));
				
				XmlUtils.ReplaceElementContent("//DIV[@id=\"K2BSection_TitleContainer\"]", titleDoc, ReplacingDoc, true);
			}
			else
				XmlUtils.RemoveXmlElement("//DIV[@id=\"K2BSection_TitleContainerDelete\"]", ReplacingDoc);

			
			// The error viewer follows the same fill-or-remove pattern as the title, keyed on
			// NeedErrorView. It fills K2BSection_ErrorViewerContainer or removes
			// K2BSection_ErrorViewerContainerDelete.
			if (NeedErrorView)
			{
				addingErrorViewerDoc = new XmlDocument();
				
				addingErrorViewerDoc.LoadXml(XmlUtils.CreateVisualContainerAlgorithm("ErrorViewer", "ErrorViewer"));
				
				XmlUtils.ReplaceElementContent("//DIV[@id=\"K2BSection_ErrorViewerContainer\"]", addingErrorViewerDoc, ReplacingDoc, true);
			}
			else
			{
				XmlUtils.RemoveXmlElement("//DIV[@id=\"K2BSection_ErrorViewerContainerDelete\"]", ReplacingDoc);
			}

			//conditional confirm
			if (HasConditionalConfirm())
			{
				// The designer settings supply the caption and CSS class for the Yes and No
				// buttons of the confirm dialog.
				settings = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();

				// The dialog is built as text and parsed at 219, so the string must be well-formed
				// XML. The three CommonHeader calls (204, 205, 207) are closed by the three
				// CommonFooter calls at 212–214, and the visual container opened here is closed at
				// 216. Adding a header without a matching footer makes LoadXml throw.
				StringBuilder tempTableBuilder = new StringBuilder();
				tempTableBuilder.Append(XmlUtils.CreateVisualContainerAlgorithm(DesignerNodeHelper.GetGxDesignerPartFromNode(this, "TableConditionalConfirm"), "Table_ConditionalConfirm"));
				tempTableBuilder.Append("<TR align=\"center\" valign=\"middle\"><TD>");

				// Each variable gets its own property dictionary. The hidden ConfirmationSubId
				// gets visible=false, while ConfirmMessage at 206 gets only ReadOnly=true. Reusing
				// one dictionary would carry the hidden flag over to the message.
				varDict = new Dictionary<string, object>();
				varDict.Add("visible", false);
				tempTableBuilder.Append(WebForm.Variable(this.GetVariableName("ConfirmationSubId"), string.Empty, null, varDict));

				varDict = new Dictionary<string, object>();
				varDict.Add("ReadOnly", true);
				tempTableBuilder.Append(WebForm.CommonHeader("Section_CondConf_Dialog", "Section_CondConf_Dialog"));
				tempTableBuilder.Append(WebForm.CommonHeader("Section_CondConf_DialogInner", "Section_CondConf_DialogInner"));
				tempTableBuilder.Append(WebForm.Variable(this.GetVariableName("ConfirmMessage"), "Attribute_ConditionalConfirm", null, varDict));
				tempTableBuilder.Append(WebForm.CommonHeader("ConditionalConfirmButtons", "Section_CondConf_Buttons"));

				// Each button's click script comes from a method key. The MethodDef attributes map
				// "ConfirmYes" and "ConfirmNo" to the 'ConfirmYes' and 'ConfirmNo' events, which
				// are the handlers these buttons fire.
				tempTableBuilder.Append(WebForm.Button("I_ButtonConfirmYes", settings.ConfirmYesCaption, settings.ConfirmYesClass, this.GetEventJavaScriptFromMethodName("ConfirmYes")));
				tempTableBuilder.Append(WebForm.Button("I_ButtonConfirmNo", settings.ConfirmNoCaption, settings.ConfirmNoClass, this.GetEventJavaScriptFromMethodName("ConfirmNo")));

				tempTableBuilder.Append(WebForm.CommonFooter());
				tempTableBuilder.Append(WebForm.CommonFooter());
				tempTableBuilder.Append(WebForm.CommonFooter());
				tempTableBuilder.Append("</TD></TR>");
				tempTableBuilder.Append(XmlUtils.EndVisualContainerAlgorithm());

				conditionalConfirmDoc = new XmlDocument();
				conditionalConfirmDoc.LoadXml(tempTableBuilder.ToString());
				
				XmlUtils.ReplaceElementContent("//DIV[@id=\"K2BSection_ConditionalConfirm\"]", conditionalConfirmDoc, ReplacingDoc, false);
			}
			else
				XmlUtils.RemoveXmlElement("//DIV[@id=\"K2BSection_ConditionalConfirm\"]", ReplacingDoc);

			// The grid container is the one section the template must contain; without it,
			// generation stops with LayoutWithoutGridContainer.
			AllGridContainerNode = ReplacingDoc.SelectSingleNode("//DIV[@id=\"K2BSection_AllGridContainer\"]");

			if (AllGridContainerNode == null)
				throw new WebPanelDesignerException(Resources.LayoutWithoutGridContainer);

			// GridLayout receives the outer XML, which includes the container DIV itself. The DIV
			// is then deleted from the template, so the returned form never contains the grid
			// container. This extraction runs before the children generate their markup at 240.
			GridLayout = AllGridContainerNode.OuterXml;
			XmlUtils.RemoveXmlElement("//DIV[@id=\"K2BSection_AllGridContainer\"]", ReplacingDoc);

			StringBuilder allItems = new StringBuilder();
			// Child fragments are concatenated between one CommonHeader/CommonFooter pair and
			// parsed at 246. Because XmlDocument.LoadXml accepts only a single root element, this
			// wrapper must enclose all the fragments.
			allItems.Append(WebForm.CommonHeader());

			// Children are visited in collection order, so the order of their markup follows the
			// order of the nodes. Children that do not implement IWebFormGenerator add nothing and
			// raise no error.
			foreach (BaseDesignerNode node in Children)
			{
				if (node is IWebFormGenerator)
					allItems.Append(((IWebFormGenerator)node).GetWebForm(webFormPart));
			}

			allItems.Append(WebForm.CommonFooter());

			dataGenDoc = new XmlDocument();
			dataGenDoc.LoadXml(allItems.ToString());
			XmlUtils.ReplaceElementContent("//DIV[@id=\"K2BSection_DataGen\"]", dataGenDoc, ReplacingDoc, false);

			StringBuilder allHidden = new StringBuilder();
			hiddenItemsDoc = new XmlDocument();
			allHidden.Append(WebForm.CommonHeader());

			// These queries run over the designer node tree, not over the XML layout. Under XPath
			// rules, @ContextualHelpValue!="" is false when the attribute is absent, so only nodes
			// that carry a non-empty help value are counted.
			IBaseCollection<BaseDesignerNode> helpVariables = SelectElements("//Variable[@ContextualHelpValue!=\"\"]");
			IBaseCollection<BaseDesignerNode> helpSDTVariables = SelectElements("//SDTVariable[@ContextualHelpValue!=\"\"]");

			// For example, with 2 matching Variable nodes and 0 matching SDTVariable nodes, the
			// sum is 2, so one contextual help user control is added, bound to the
			// ContextualHelpControlsList variable. With no matches, the hidden section still gets
			// the empty header/footer wrapper, which keeps the parse at 261 valid.
			if (helpVariables.Count + helpSDTVariables.Count > 0)
				allHidden.Append(WebForm.UserControl("I_ContextualHelpUserContol", this.GetVariableName("ContextualHelpControlsList")));

			allHidden.Append(WebForm.CommonFooter());

			hiddenItemsDoc.LoadXml(allHidden.ToString());
			
			// The hidden items section is always replaced, never removed, so
			// K2BSection_HiddenItemsContainer must exist in the template.
			XmlUtils.ReplaceElementContent("//DIV[@id=\"K2BSection_HiddenItemsContainer\"]", hiddenItemsDoc, ReplacingDoc, false);
			
			// The returned string holds the filled sections and no longer holds the removed
			// sections or the grid container.
			return ReplacingDoc.OuterXml;
		}
	}
}
