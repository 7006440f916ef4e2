/*
 * Builds the web form markup for a web panel designer root node by taking the HTML of a layout web
 * panel and filling or dropping its named DIV sections. GetWebForm checks the layout object and
 * loads its form as one XmlDocument. It then edits the title, error viewer, conditional confirm,
 * grid and hidden-items sections in that order, each by parsing a generated fragment and passing
 * it to UtilitiesWebForm with an XPath on a DIV id. The grid section gets the markup of each child
 * node that can generate its own web form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using Artech.Genexus.Common.Helpers;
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
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// These attributes declare the controls, variables and methods the node contributes, each with
	// a lookup key as the first argument and a generated name further on. GetWebForm depends on
	// those keys: GetControl("ConditionalConfirmDialog"), GetVariableName("ConfirmationSubId"),
	// GetVariableName("ConfirmMessage"), GetVariableName("ContextualHelpControlsList") and
	// GetMethodName("ConfirmYes") or GetMethodName("ConfirmNo") all use keys declared here.
	// Renaming a key here without changing those calls breaks the lookups. Some generated names
	// carry an {InternalName} placeholder in the name string.
	[ControlDef("ContextHelpUserControl", ControlType_Enum.SpecificControlDef, ControlVisibilityType_Enum.Public, "ContextHelpUserControl", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.SpecificControlDef, ControlVisibilityType_Enum.Public, "LineSeparatorUserControl", true)]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.SpecificControlDef, ControlVisibilityType_Enum.Public, "K2BT_ConfirmDialog", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.SpecificControlDef, ControlVisibilityType_Enum.Public, "PopOver_UC", true)]
	[ControlDef("ModalWebComponent", ControlType_Enum.SpecificControlDef, ControlVisibilityType_Enum.Public, "K2BT_ModalWindowComponent", true)]
	[ControlDef("ModalWindow", ControlType_Enum.SpecificControlDef, ControlVisibilityType_Enum.Public, "K2BT_ModalWindow", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.SpecificControlDef, ControlVisibilityType_Enum.Public, "PopOver_WC", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.SpecificControlDef, ControlVisibilityType_Enum.Public, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("PopOverSection", ControlType_Enum.SpecificControlDef, ControlVisibilityType_Enum.Public, "PopOver_Section", true)]
	[VariableDef("ServerDateVariable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "ServerDateVariable", true)]
	[VariableDef("ServerNowVariable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "ServerNowVariable", true)]
	[VariableDef("WizardData", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "WizardData", true)]
	[VariableDef("GridStateFilterValue", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "GridStateFilterValue", true)]
	[VariableDef("TrnContextAtt", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "TrnContextAtt", false)]
	[VariableDef("GridStateKey", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "GridStateKey", true)]
	[VariableDef("GridState", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "GridState", true)]
	[VariableDef("SavedGridView", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "SavedGridView", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("WizardItemIndex", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "WizardItemIndex", true)]
	[VariableDef("StepCompleted", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "WizardStepCompleted", true)]
	[VariableDef("WizardMainSDT", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "WizardMainSDT", true)]
	[VariableDef("WizardItemInCollection", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "WizardItemInCollection", true)]
	[VariableDef("TrnContext", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "TrnContext", false)]
	[VariableDef("ConfirmMessage", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "ConfirmMessage", true)]
	[VariableDef("ContextualHelpControlsList", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "ControlsListItem", true)]
	[VariableDef("ConfirmationSubId", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
	[VariableDef("ActivityList", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "ActivityList", true)]
	[VariableDef("ActivityListItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
	[VariableDef("ConfirmationRequired", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "ConfirmationRequired", true)]
	[VariableDef("InCollection", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "InCollection", true)]
	[VariableDef("Window", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "Window", false)]
	[VariableDef("Message", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "Message", false)]
	[VariableDef("MultiRowCurrentIndex", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
	[VariableDef("LineSeparatorControlsList", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem", true)]
	[VariableDef("HttpRequest", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "HttpRequest", false)]
	[VariableDef("Guid")]
	[VariableDef("K2BFilterValuesSDTItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "K2BFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("MultipleFilterItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("K2BFilterValuesSDT", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "K2BFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SelectedByDefault", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault", true)]
	[VariableDef("GridColumn", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "GridColumn", true)]
	[VariableDef("ModalWindowOrigin", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "ModalWindowOrigin", true)]
	[MethodDef("Refresh", MethodType_Enum.Public, MethodVisibilityType_Enum.Internal, "Refresh", false)]
	[MethodDef("OpenPage", MethodType_Enum.UserProcedure, MethodVisibilityType_Enum.UserProcedure, "'U_OpenPage'", false)]
	[MethodDef("Start", MethodType_Enum.Public, MethodVisibilityType_Enum.Internal, "Start", false)]
	[MethodDef("ConfirmYes", MethodType_Enum.Public, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Public, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.UserProcedure, MethodVisibilityType_Enum.UserProcedure, "'U_WizardConfirm'", true)]
	[MethodDef("RefreshPage", MethodType_Enum.UserProcedure, MethodVisibilityType_Enum.UserProcedure, "'U_RefreshPage'", false)]
	[MethodDef("StartPage", MethodType_Enum.UserProcedure, MethodVisibilityType_Enum.UserProcedure, "'U_StartPage'", false)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Public, MethodVisibilityType_Enum.Public, "GlobalEvents.K2B_WizardConfirm", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Public, MethodVisibilityType_Enum.Internal, "GlobalEvents.K2BT_ModalCancelled", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Public, MethodVisibilityType_Enum.Internal, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.Public, MethodVisibilityType_Enum.Internal, "K2BT_ModalWindow.OnClose", true)]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.Public, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.Public, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Public, MethodVisibilityType_Enum.Internal, "PopOver_UC.ClearComponent", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Public, MethodVisibilityType_Enum.Internal, "PopOver_UC.ActivateComponent", true)]
	[VariableDef("ModalEventReturnValues", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "ModalEventReturnValues", true)]
	[VariableDef("ModalEventProgramName", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "ModalEventProgramName", true)]
	[VariableDef("GridConfiguration", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "GridConfiguration", true)]
	[VariableDef("CurrentColumn", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "CurrentColumn", true)]
	[VariableDef("GridColumns", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "GridColumns", true)]
	[VariableDef("PopOverSelectedUrl", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "PopOverSelectedUrl", true)]
	[VariableDef("FoundColumn", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "FoundColumn", true)]
	[VariableDef("AttributeName", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "AttributeName", true)]
	[VariableDef("Session")]
	[VariableDef("OutFile")]
	[VariableDef("ColumnTitle", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "ColumnTitle", true)]
	[VariableDef("PopOverControlsSDT", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Private, "PopOverControlsItem", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		#region Public Methods
		/// <summary>
		/// Get the code of the Web Panel
		/// </summary>
		/// <returns>Code</returns>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string GetWebForm(WebFormPart webFormPart)
		{
			// Fail fast before any markup is built, because every later step edits the document
			// loaded from this layout object.
			if (LayoutObject == null)
				throw new WebPanelDesignerException(WebPanelBuilderMessages.LayoutObjectNotFound);

			// The layout is found by name inside the model of the designer part. The direct cast
			// throws InvalidCastException if FormDesignerPart is not a FormDesignerPart, rather
			// than returning null.
			var layoutWebPanel = UtilitiesWebForm.ResolveLayoutObject(LayoutObject.Name, ((FormDesignerPart)FormDesignerPart).Model);
			// Two separate failures share one message here: a name that resolves to nothing, and
			// (one line below) a resolved object that has no web form. The second raises
			// LayoutObjectNotValid instead.
			if (layoutWebPanel == null)
				throw new WebPanelDesignerException(WebPanelBuilderMessages.LayoutObjectNotFound);
			if (UtilitiesWebForm.HasNoWebForm(layoutWebPanel))
				throw new WebPanelDesignerException(WebPanelBuilderMessages.LayoutObjectNotValid);

			// This document is the single working copy that every following section edits in
			// place. The method returns only the post-processed form of it, so the order of the
			// edits below decides which DIVs still exist when later XPaths run.
			XmlDocument webPanelHTMLDoc = UtilitiesWebForm.GetWebFormDocument(layoutWebPanel);

			// A null or empty Title takes the removal branch, so the title markup is only
			// generated when there is text to show.
			if (!string.IsNullOrEmpty(this.Title))
			{
				// The text block is parsed into its own document so it can be passed as a node
				// tree rather than as a string. LoadXml throws XmlException if the generated text
				// block is not well-formed.
				XmlDocument titleDoc = new XmlDocument();
				titleDoc.LoadXml(WebForm.TextBlock("ED_TB_Title", "TextBlock_Title", this.Title));
				// The replace branch targets the K2BSection_TitleContainer id, while the removal
				// branch targets K2BSection_TitleContainerDelete. The two branches therefore
				// address different DIVs of the layout.
				UtilitiesWebForm.ReplaceXmlGenericNode(UtilitiesWebForm.GetXPath("//DIV[@id=\"K2BSection_TitleContainer\"]"), titleDoc, webPanelHTMLDoc, true);
			}
			else
			{
				// No title, remove whole element in the markup
				UtilitiesWebForm.RemoveXmlGenericNode(UtilitiesWebForm.GetXPath("//DIV[@id=\"K2BSection_TitleContainerDelete\"]"), webPanelHTMLDoc);
			}

			// NeedErrorView picks between inserting an error viewer control and dropping its
			// container. As with the title, the replace and remove branches use different DIV ids.
			if (NeedErrorView)
			{
				XmlDocument errorViewerDoc = new XmlDocument();
				errorViewerDoc.LoadXml(UtilitiesWebForm.ErrorViewer("ErrorViewer", "ErrorViewer"));
				UtilitiesWebForm.ReplaceXmlGenericNode(UtilitiesWebForm.GetXPath("//DIV[@id=\"K2BSection_ErrorViewerContainer\"]"), errorViewerDoc, webPanelHTMLDoc, true);
			}
			else
			{
				// The ErrorViewerContainerDelete id is the one removed when no error view is
				// needed.
				UtilitiesWebForm.RemoveXmlGenericNode(UtilitiesWebForm.GetXPath("//DIV[@id=\"K2BSection_ErrorViewerContainerDelete\"]"), webPanelHTMLDoc);
			}

			// The conditional confirm block is built as one string. It opens with the dialog user
			// control and is closed by TableEnd near the end, so the pieces must be appended in
			// exactly this order for the result to parse as XML.
			if (HasConditionalConfirm())
			{
				// The settings supply the image and tooltip of the Yes and No buttons. They are
				// only read when a conditional confirm is present.
				WebPanelDesignerSettings settings = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();

				StringBuilder string_Table_ConditionalConfirm = new StringBuilder();
				// The dialog control is the user control registered under the
				// ConditionalConfirmDialog key in the class attributes, rendered with the id
				// Table_ConditionalConfirm.
				string_Table_ConditionalConfirm.Append(UtilitiesWebForm.UserControl(GetControl("ConditionalConfirmDialog"), "Table_ConditionalConfirm"));
				string_Table_ConditionalConfirm.Append("<TR align=\"center\" valign=\"middle\"><TD>");

				Dictionary<string, object> dictionary_Attribute_ConditionalConfirm = new Dictionary<string, object>();
				// ConfirmationSubId is emitted hidden through the visible=false attribute. It is
				// placed in the form but not shown to the user.
				dictionary_Attribute_ConditionalConfirm.Add("visible", false);
				string_Table_ConditionalConfirm.Append(WebForm.Variable(GetVariableName("ConfirmationSubId"), string.Empty, null, dictionary_Attribute_ConditionalConfirm));

				// A fresh dictionary is created instead of reusing the old one, so ConfirmMessage
				// gets only ReadOnly=true and does not inherit visible=false. Reusing the first
				// dictionary would hide the message text.
				dictionary_Attribute_ConditionalConfirm = new Dictionary<string, object>();
				dictionary_Attribute_ConditionalConfirm.Add("ReadOnly", true);

				string_Table_ConditionalConfirm.Append(WebForm.ModalWindow("Section_CondConf_Dialog", "Section_CondConf_Dialog"));
				string_Table_ConditionalConfirm.Append(WebForm.ModalWindow("Section_CondConf_DialogInner", "Section_CondConf_DialogInner"));
				// Only the ConfirmMessage variable receives the ReadOnly dictionary. The
				// ModalWindow calls before and after it do not take an attribute dictionary.
				string_Table_ConditionalConfirm.Append(WebForm.Variable(GetVariableName("ConfirmMessage"), "Attribute_ConditionalConfirm", null, dictionary_Attribute_ConditionalConfirm));
				string_Table_ConditionalConfirm.Append(WebForm.ModalWindow("ConditionalConfirmButtons", "Section_CondConf_Buttons"));
				// Each button is bound to the generated event name of the ConfirmYes or ConfirmNo
				// method from the class attributes, so a click raises that event.
				string_Table_ConditionalConfirm.Append(WebForm.ButtonCond("I_ButtonConfirmYes", settings.Image_ConfirmYes, settings.Tooltip_ConfirmYes, GetMethodName("ConfirmYes"))); // ConfirmYes
				string_Table_ConditionalConfirm.Append(WebForm.ButtonCond("I_ButtonConfirmNo", settings.Image_ConfirmNo, settings.Tooltip_ConfirmNo, GetMethodName("ConfirmNo"))); // ConfirmNo
				string_Table_ConditionalConfirm.Append(NewLine);
				string_Table_ConditionalConfirm.Append(NewLine);
				string_Table_ConditionalConfirm.Append(NewLine);
				string_Table_ConditionalConfirm.Append("</TD></TR>");
				string_Table_ConditionalConfirm.Append(UtilitiesWebForm.TableEnd);

				// LoadXml throws XmlException if any appended fragment breaks well-formedness. The
				// whole conditional confirm block then fails as a unit, and no partial markup is
				// inserted.
				XmlDocument conditionalConfirmDoc = new XmlDocument();
				conditionalConfirmDoc.LoadXml(string_Table_ConditionalConfirm.ToString());
				// This call passes false as the last argument, where the title and error viewer
				// replacements pass true.
				UtilitiesWebForm.ReplaceXmlGenericNode(UtilitiesWebForm.GetXPath("//DIV[@id=\"K2BSection_ConditionalConfirm\"]"), conditionalConfirmDoc, webPanelHTMLDoc, false);
			}
			else
			{
				// Without a conditional confirm the same K2BSection_ConditionalConfirm id is
				// removed. Here the replace and remove branches address the same DIV.
				UtilitiesWebForm.RemoveXmlGenericNode(UtilitiesWebForm.GetXPath("//DIV[@id=\"K2BSection_ConditionalConfirm\"]"), webPanelHTMLDoc);
			}

			// SelectSingleNode returns null when no DIV has this id. The layout is rejected at
			// this point, after the earlier sections have already been edited in the working
			// document but before anything is returned.
			if (webPanelHTMLDoc.SelectSingleNode("//DIV[@id=\"K2BSection_AllGridContainer\"]") == null)
				throw new WebPanelDesignerException(WebPanelBuilderMessages.GridContainerNotFound);

			// The grid container is checked first and then passed to removal with the same XPath.
			// The check has to run before this call, because it reads the document before the node
			// is taken out.
			UtilitiesWebForm.RemoveXmlGenericNode(UtilitiesWebForm.GetXPath("//DIV[@id=\"K2BSection_AllGridContainer\"]"), webPanelHTMLDoc);

			StringBuilder string_DataGen = new StringBuilder();
			// The data section begins with TableBegin, and each child fragment is appended after
			// it. TableBegin plus all child fragments must together form well-formed XML, or the
			// parse below throws.
			string_DataGen.Append(UtilitiesWebForm.TableBegin);

			// Children are visited in the order of this.Nodes, so their markup appears in that
			// order. Nodes that do not implement IWebFormGenerator add nothing. The same
			// webFormPart is passed down to each child.
			foreach (BaseDesignerNode baseNode in this.Nodes)
			{
				if (baseNode is IWebFormGenerator)
					string_DataGen.Append(((IWebFormGenerator)baseNode).GetWebForm(webFormPart));
			}

			string_DataGen.Append(NewLine);

			XmlDocument dataGenDoc = new XmlDocument();
			// If no child generates markup, the string holds only TableBegin and a line break.
			dataGenDoc.LoadXml(string_DataGen.ToString());
			UtilitiesWebForm.ReplaceXmlGenericNode(UtilitiesWebForm.GetXPath("//DIV[@id=\"K2BSection_DataGen\"]"), dataGenDoc, webPanelHTMLDoc, false);

			StringBuilder string_HiddenItems = new StringBuilder();
			XmlDocument hiddenItemsDoc = new XmlDocument();
			string_HiddenItems.Append(UtilitiesWebForm.TableBegin);

			// Two queries collect plain and SDT variables whose ContextualHelpValue attribute is
			// not empty. Contextual help is emitted once for the whole form, not once per
			// variable.
			IEnumerable<VariableNode> contextualHelpVariables = SelectElements<VariableNode>("//Variable[@ContextualHelpValue!=\"\"]");
			IEnumerable<BaseDesignerNode> contextualHelpSDTVariables = SelectElements<SDTVariableNode>("//SDTVariable[@ContextualHelpValue!=\"\"]");
			// Union merges both sequences as BaseDesignerNode and drops duplicates. Any stops at
			// the first element found, so one matching variable is enough to add the contextual
			// help control.
			if (contextualHelpVariables.Union<BaseDesignerNode>(contextualHelpSDTVariables).Any())
			{
				// The help control is bound to the variable name generated for the
				// ContextualHelpControlsList key.
				string_HiddenItems.Append(UtilitiesWebForm.ContextualHelpUserControl("I_ContextualHelpUserContol", GetVariableName("ContextualHelpControlsList")));
			}

			string_HiddenItems.Append(NewLine);

			// When no variable has contextual help, the hidden-items fragment is only TableBegin
			// plus a line break. It is still parsed and passed on, so the hidden-items DIV is
			// handed to the replace call in every case.
			hiddenItemsDoc.LoadXml(string_HiddenItems.ToString());
			UtilitiesWebForm.ReplaceXmlGenericNode(UtilitiesWebForm.GetXPath("//DIV[@id=\"K2BSection_HiddenItemsContainer\"]"), hiddenItemsDoc, webPanelHTMLDoc, false);

			// The edited document is finalized by PostProcessHtml, and its result is what the
			// caller receives as the web panel code.
			return UtilitiesWebForm.PostProcessHtml(webPanelHTMLDoc);
		}
		#endregion
	}
}
