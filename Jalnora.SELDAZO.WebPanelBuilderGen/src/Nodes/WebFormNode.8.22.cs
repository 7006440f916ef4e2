/*
 * Builds the web form markup for a root designer node. It clones a layout template tied to the
 * part's KB object, then fills each named DIV section in turn: title, error viewer, conditional
 * confirmation dialog, grid container, data generated by child nodes, and hidden items. Each
 * section is found by an XPath on its id and handed to SetControlText, either with a fragment
 * parsed into its own XmlDocument or with only the XPath and the target document. Child nodes that
 * implement IWebFormGenerator supply their markup in the order they appear in Nodes, and the
 * method returns the filled clone's InnerXml.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;

using Artech.Common.Collections;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Parts;

using LanviRa.Resources;
using LanviRa.Utils;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Utilities;
using Jalnora.SELDAZO.Common.CodeParseHelper;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;

using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The attributes list the variables, events, subroutines and controls the node declares by
	// key; GetWebForm looks up names through keys that appear here, such as "ConfirmationSubId",
	// "ConfirmMessage", "ContextualHelpControlsList", "ConfirmYes", "ConfirmNo" and
	// "TableConditionalConfirm".
	[NodeDefinition(
		"WebForm",
		false,
		"LanviRa.Resources.Icons, WebPanel",
		typeof(LanviRa.Resources.Icons),
		InternalNameVisible = false,
		CaptionProperties = "Title")]
	[VariableDef("Message", VariableVisibilityType_Enum.Read, "Message", false)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Read, "TrnContext", false)]
	[VariableDef("Window", VariableVisibilityType_Enum.Read, "Window", false)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.None, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.None, "InCollection", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Read, "TrnContextAtt", false)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Read, "ServerDateVariable", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Read, "ServerNowVariable", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Read, "GridStateFilterValue", true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Read, "GridStateKey", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.None, "GridState", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.None, "ActivityListItem", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.None, "ActivityList", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Read, "ConfirmationRequired", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Read, "ConfirmMessage", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.None, "ConfirmationSubId", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Read, "LineSeparatorControlsListItem", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Read, "HttpRequest", false)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.None, "LineSeparatorControlsList", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.None, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Read, "ControlsListItem", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Read, "WizardData", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Read, "ColumnTitle", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Read, "GridColumnSelectedByDefault", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Read, "AttributeName", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Read, "GridColumns", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Read, "CurrentColumn", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Read, "GridColumn", true)]
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Overriden, "Start", false)]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Overriden, "Refresh", false)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Read, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.Read, "K2BFilterValuesSDT_{InternalName}", true)]
	[VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Read, "K2BFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Read, "FoundColumn", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Read, "WizardStepCompleted", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.Read, "SavedGridView", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Read, "WizardItemIndex", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Read, "WizardMainSDT", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Read, "WizardItemInCollection", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Read, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Read, "PopOverControlsItem", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Read, "PopOverSelectedUrl", true)]
	[MethodDef("RefreshPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.SubRoutine, "'U_RefreshPage'", false)]
	[MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Normal, "'ConfirmNo'", true)]
	[MethodDef("OpenPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.SubRoutine, "'U_OpenPage'", false)]
	[MethodDef("StartPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.SubRoutine, "'U_StartPage'", false)]
	[MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Normal, "'ConfirmYes'", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Overriden, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Overriden, "PopOver_UC.ClearComponent", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Normal, "GlobalEvents.K2B_WizardConfirm", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.SubRoutine, "'U_WizardConfirm'", true)]
	[ControlDef("ButtonConfirmYes", ControlType_Enum.None, ControlVisibilityType_Enum.None, "I_ButtonConfirmYes", true)]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.None, ControlVisibilityType_Enum.None, "I_ButtonConfirmNo", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.None, ControlVisibilityType_Enum.None, "LineSeparatorUserControl", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.None, ControlVisibilityType_Enum.None, "ContextHelpUserControl", true)]
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.None, ControlVisibilityType_Enum.None, "Section_CondConf_Dialog", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.None, ControlVisibilityType_Enum.None, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("PopOverSection", ControlType_Enum.None, ControlVisibilityType_Enum.None, "PopOver_Section", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.None, ControlVisibilityType_Enum.None, "PopOver_UC", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.None, ControlVisibilityType_Enum.None, "PopOver_WC", true)]
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.None, ControlVisibilityType_Enum.None, "Section_CondConf_Dialog_Inner", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.None, ControlVisibilityType_Enum.None, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.None, ControlVisibilityType_Enum.None, "TableConditionalConfirm", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	public partial class WebFormNode : BaseDesignerRootNode,
						IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands,
						INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty,
						ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		// NoInlining keeps the JIT from inlining this method into its callers. Any missing or
		// empty layout stops generation with a WebPanelDesignerException before any markup is
		// built.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetWebForm(WebFormPart webFormPart)
		{
			// A missing LayoutObject and a missing layout for the KB object raise the same
			// message, so the message alone does not tell the two cases apart.
			if (LayoutObject == null)
			{
				throw new WebPanelDesignerException("LayoutObject of BaseForm node not found");
			}
			// The layout is looked up by the KB object of this node's part, so each object gets
			// its own template.
			var baseLayoutObject = LayoutObject.Layouts.Get(Part.KBObject);
			if (baseLayoutObject == null)
			{
				throw new WebPanelDesignerException("LayoutObject of BaseForm node not found");
			}
			// An empty template has none of the K2BSection DIVs that the steps below select, so it
			// is rejected here.
			if (baseLayoutObject.IsEmpty)
			{
				throw new WebPanelDesignerException("XmlDocument type of LayoutObject is needed");
			}
			// Working on a clone leaves the stored template unchanged for later calls; the cast
			// throws InvalidCastException if the clone is not an XmlDocument.
			XmlDocument htmlDoc = (XmlDocument)baseLayoutObject.Clone();

			// With a title, a TextBlock variable holding Title goes into the title container;
			// without one, the differently named TitleContainerDelete DIV is passed with no
			// fragment.
			if (!string.IsNullOrEmpty(Title))
			{
				XmlDocument titleDoc = new XmlDocument();
				titleDoc.LoadXml(WebForm.Variable("ED_TB_Title", "TextBlock_Title", Title));
				SetControlText("//DIV[@id=\"K2BSection_TitleContainer\"]", titleDoc, htmlDoc, true);
			}
			else
			{
				SetControlText("//DIV[@id=\"K2BSection_TitleContainerDelete\"]", htmlDoc);
			}

			// The error viewer follows the same pattern, keyed on NeedErrorView instead of Title.
			if (!NeedErrorView)
			{
				SetControlText("//DIV[@id=\"K2BSection_ErrorViewerContainerDelete\"]", htmlDoc);
			}
			else
			{
				XmlDocument errorViewerDoc = new XmlDocument();
				errorViewerDoc.LoadXml(WebForm.Variable("ErrorViewer", "ErrorViewer"));
				SetControlText("//DIV[@id=\"K2BSection_ErrorViewerContainer\"]", errorViewerDoc, htmlDoc, true);
			}

			// The dialog markup is a one-cell table holding a hidden ConfirmationSubId variable
			// and nested sections. Those sections contain a read-only ConfirmMessage and Yes and
			// No buttons wired to the ConfirmYes and ConfirmNo events.
			if (HasConditionalConfirm())
			{
				// The cast assumes Part is a FormDesignerPart; any other part type throws
				// InvalidCastException. Button captions and CSS classes come from these settings.
				WebPanelDesignerSettings settings = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();
				StringBuilder confirmCode = new StringBuilder();
				confirmCode.Append(WebForm.TABLE(this.GetControlNameK2B("TableConditionalConfirm"), "Table_ConditionalConfirm"));
				confirmCode.Append("<TR align=\"center\" valign=\"middle\"><TD>");
				Dictionary<string, object> additionalProperties = new Dictionary<string, object>();
				additionalProperties.Add("visible", false);
				confirmCode.Append(WebForm.Variable(
					this.GetVariableNameK2B("ConfirmationSubId"),
					string.Empty,
					null,
					additionalProperties));
				// A fresh dictionary is built so that visible=false, set for the hidden id
				// variable, is not also applied to the message variable, which gets only
				// ReadOnly=true.
				additionalProperties = new Dictionary<string, object>();
				additionalProperties.Add("ReadOnly", true);
				confirmCode.Append(WebForm.BeginSection("Section_CondConf_Dialog", "Section_CondConf_Dialog"));
				confirmCode.Append(WebForm.BeginSection("Section_CondConf_DialogInner", "Section_CondConf_DialogInner"));
				confirmCode.Append(WebForm.Variable(
					this.GetVariableNameK2B("ConfirmMessage"),
					"Attribute_ConditionalConfirm",
					null,
					additionalProperties));
				confirmCode.Append(WebForm.BeginSection("ConditionalConfirmButtons", "Section_CondConf_Buttons"));
				confirmCode.Append(WebForm.Button(
					"I_ButtonConfirmYes",
					settings.ConfirmYesButtonCaption,
					settings.ConfirmYesButtonClass,
					this.GetMethodNameK2B("ConfirmYes")));
				confirmCode.Append(WebForm.Button(
					"I_ButtonConfirmNo",
					settings.ConfirmNoButtonCaption,
					settings.ConfirmNoButtonClass,
					this.GetMethodNameK2B("ConfirmNo")));
				// The three EndSection calls close, in reverse order, the buttons section, the
				// inner dialog section and the outer dialog section opened above. Unbalanced tags
				// would make LoadXml below throw.
				confirmCode.Append(WebForm.EndSection());
				confirmCode.Append(WebForm.EndSection());
				confirmCode.Append(WebForm.EndSection());
				confirmCode.Append("</TD></TR>");
				confirmCode.Append(WebForm.EndTABLE());
				XmlDocument confirmDoc = new XmlDocument();
				// LoadXml throws XmlException if any helper returned markup that is not
				// well-formed XML.
				confirmDoc.LoadXml(confirmCode.ToString());
				// Unlike the title and error viewer calls, this call and the later fragment writes
				// pass false as the last argument.
				SetControlText("//DIV[@id=\"K2BSection_ConditionalConfirm\"]", confirmDoc, htmlDoc, false);
			}
			else
			{
				SetControlText("//DIV[@id=\"K2BSection_ConditionalConfirm\"]", htmlDoc);
			}

			// The grid container is the one section whose absence is an error, and it is checked
			// explicitly before SetControlText is called on it.
			if (htmlDoc.SelectSingleNode("//DIV[@id=\"K2BSection_AllGridContainer\"]") == null)
			{
				throw new WebPanelDesignerException("AllGridContainer section not found");
			}
			SetControlText("//DIV[@id=\"K2BSection_AllGridContainer\"]", htmlDoc);

			// Child output is wrapped in a single section because XmlDocument.LoadXml needs
			// exactly one root element. Several concatenated child fragments would not parse on
			// their own, and no children still yields a valid empty section.
			StringBuilder hTMLCode = new StringBuilder();
			hTMLCode.Append(WebForm.BeginSection());
			// Children that do not implement IWebFormGenerator add nothing; the rest append their
			// markup in Nodes order.
			foreach (BaseDesignerNode childNode in Nodes)
			{
				IWebFormGenerator webFormGenerator = childNode as IWebFormGenerator;
				if (webFormGenerator != null)
				{
					hTMLCode.Append(webFormGenerator.GetWebForm(webFormPart));
				}
			}
			hTMLCode.Append(WebForm.EndSection());

			XmlDocument dataGenDoc = new XmlDocument();
			dataGenDoc.LoadXml(hTMLCode.ToString());
			SetControlText("//DIV[@id=\"K2BSection_DataGen\"]", dataGenDoc, htmlDoc, false);

			// The builder is replaced rather than reused, so the hidden items fragment starts
			// empty and again gets one wrapping section as its root.
			hTMLCode = new StringBuilder();
			XmlDocument hiddenDoc = new XmlDocument();
			hTMLCode.Append(WebForm.BeginSection());

			IBaseCollection<BaseDesignerNode> NodesList;
			// The XPath inequality only selects elements that carry a ContextualHelpValue
			// attribute with a non-empty value. Elements without the attribute are not counted.
			NodesList = SelectElements("//Variable[@ContextualHelpValue!=\"\"]");

			IBaseCollection<BaseDesignerNode> NodesList1;
			NodesList1 = SelectElements("//SDTVariable[@ContextualHelpValue!=\"\"]");
			bool AddingContextualHelp;
			// Plain variables and SDT variables are counted together; for example, two matching
			// Variable nodes and zero SDTVariable nodes give 2 > 0, so the help control is added.
			if ((((NodesList.Count + NodesList1.Count) > 0)))
			{
				AddingContextualHelp = true;
			}
			else
			{
				AddingContextualHelp = false;
			}

			if (AddingContextualHelp)
			{
				// A single contextual help user control serves every matching variable; it is
				// bound to the ContextualHelpControlsList variable declared on the class.
				hTMLCode.Append(WebForm.UserControl(
					"I_ContextualHelpUserContol",
					this.GetVariableNameK2B("ContextualHelpControlsList")));
			}
			// When no variable has contextual help, the empty wrapping section is still written
			// into the hidden items container.
			hTMLCode.Append(WebForm.EndSection());

			hiddenDoc.LoadXml(hTMLCode.ToString());
			SetControlText("//DIV[@id=\"K2BSection_HiddenItemsContainer\"]", hiddenDoc, htmlDoc, false);

			// InnerXml serializes the whole modified clone, including every section replaced
			// above.
			return htmlDoc.InnerXml;
		}
	}
}
