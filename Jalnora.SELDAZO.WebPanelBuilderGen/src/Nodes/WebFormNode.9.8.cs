/*
 * Builds the HTML web form of a web panel by loading a layout document and then filling or
 * removing its placeholder DIV sections, each found by its id attribute. GetWebForm works in a
 * fixed order: it loads and checks the layout, then handles the title, the error viewer, the
 * conditional confirm dialog, the required all-grid container, the child nodes' forms and the
 * hidden items. Each step edits the same XmlDocument in place, and its InnerXml is returned at the
 * end. The ControlDef, VariableDef and MethodDef attributes on the class declare names that the
 * form later looks up, such as "ConditionalConfirmDialog", "ConfirmMessage" and "ConfirmYes".
 */
using System;
using System.Xml;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using System.Drawing.Design;
using System.Runtime.CompilerServices;

using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Extensions;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Controls.Editors;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.Common.Helpers.PopOver;

using LanviRa.Utils;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	#region Control definition
	
	// The first argument of each ControlDef is the name used for lookups; GetWebForm calls
	// GetControl("ConditionalConfirmDialog") to get the table control of the confirm dialog, so
	// renaming an entry here means changing those lookups too.
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.Default, ControlVisibilityType_Enum.Default, "K2BT_ConfirmDialog", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Default, ControlVisibilityType_Enum.Default, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Default, ControlVisibilityType_Enum.Default, "LineSeparatorUserControl", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Default, ControlVisibilityType_Enum.Default, "ContextHelpUserControl", true)]
	[ControlDef("ModalWindow", ControlType_Enum.Default, ControlVisibilityType_Enum.Default, "K2BT_ModalWindow", true)]
	[ControlDef("ModalWebComponent", ControlType_Enum.Default, ControlVisibilityType_Enum.Default, "K2BT_ModalWindowComponent", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Default, ControlVisibilityType_Enum.Default, "PopOver_WC", true)]
	[ControlDef("PopOverSection", ControlType_Enum.Default, ControlVisibilityType_Enum.Default, "PopOver_Section", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Default, ControlVisibilityType_Enum.Default, "PopOver_UC", true)]
	
	#endregion

	#region Variable definition

	[VariableDef("WizardData", VariableVisibilityType_Enum.Session, "WizardData", true)]
	[VariableDef("Session")]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Session, "ConfirmMessage", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Local, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Session, "ControlsListItem", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Local, "ConfirmationSubId", true)]
	[VariableDef("Guid")]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Session, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Session, "PopOverControlsItem", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Session, "PopOverSelectedUrl", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Local, "ActivityList", true)] 
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Local, "ActivityListItem", true)]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Session, "WizardMainSDT", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Session, "WizardItemInCollection", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Session, "WizardItemIndex", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Session, "WizardStepCompleted", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Session, "ConfirmationRequired", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Local, "InCollection", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Session, "TrnContext", false)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Session, "TrnContextAtt", false)]
	[VariableDef("Window", VariableVisibilityType_Enum.Session, "Window", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.Session, "Message", false)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Session, "GridStateKey", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Session, "GridStateFilterValue", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Local, "GridState", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Local, "MultiRowCurrentIndex", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.Session, "SavedGridView", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Local, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Session, "LineSeparatorControlsListItem", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Session, "HttpRequest", false)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Session, "ServerDateVariable", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Session, "ServerNowVariable", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Session, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Session, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Session, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Session, "GridColumnSelectedByDefault", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Session, "GridColumn", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.Session, "GridConfiguration", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Session, "ModalWindowOrigin", true)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Session, "ModalEventReturnValues", true)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Session, "ModalEventProgramName", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Session, "CurrentColumn", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Session, "GridColumns", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Session, "AttributeName", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Session, "ColumnTitle", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Session, "FoundColumn", true)]
	[VariableDef("OutFile")]
	
	#endregion

	#region Method definition

	[MethodDef("RefreshPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'U_RefreshPage'", false)]
	[MethodDef("ConfirmNo", MethodType_Enum.ExtensionCode, MethodVisibilityType_Enum.Default, "'ConfirmNo'", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.ExtensionCode, MethodVisibilityType_Enum.Default, "'ConfirmYes'", true)]
	[MethodDef("StartPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'U_StartPage'", false)]
	[MethodDef("OpenPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'U_OpenPage'", false)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'U_WizardConfirm'", true)]
	[MethodDef("Refresh", MethodType_Enum.ExtensionCode, MethodVisibilityType_Enum.Public, "Refresh", false)]
	[MethodDef("Start", MethodType_Enum.ExtensionCode, MethodVisibilityType_Enum.Public, "Start", false)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.ExtensionCode, MethodVisibilityType_Enum.Public, "GlobalEvents.K2BT_ModalCancelled", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.ExtensionCode, MethodVisibilityType_Enum.Public, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.ExtensionCode, MethodVisibilityType_Enum.Default, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.ExtensionCode, MethodVisibilityType_Enum.Public, "PopOver_UC.ClearComponent", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.ExtensionCode, MethodVisibilityType_Enum.Public, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.ExtensionCode, MethodVisibilityType_Enum.Public, "K2BT_ModalWindow.OnClose", true)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.ExtensionCode, MethodVisibilityType_Enum.Default, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.ExtensionCode, MethodVisibilityType_Enum.Default, "K2BT_ConfirmDialog.OnCancelClicked", true)]

	#endregion
	
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), CaptionProperties = "Title", InternalNameVisible = false)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, 
								IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm 
	{
		#region IWebFormGenerator members
		
		// Returns the filled layout as an XML string. Every fragment it builds is parsed with
		// XmlDocument.LoadXml, so each helper's output must be well-formed XML with a single root,
		// or an XmlException is thrown.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetWebForm(WebFormPart webFormPart)
		{
			// Stays null only until the layout checks below pass; every later step edits this one
			// document.
			XmlDocument layoutDocument = null;

			#region Load layout
			// Three checks run in order before anything is edited: the layout object reference
			// must be set, its layout must resolve, and it must not be empty. The first two
			// failures share one message, and an empty layout gets its own message.
			if (LayoutObject == null)
			{
				throw new WebPanelDesignerException(Properties.Resources.LayoutObjectNotFound);
			}
			// The layout is resolved from the stored key together with the KB object of the parent
			// part, so the same key may give different results under a different object.
			var layout = LayoutHelper.GetLayout(LayoutObject.Key, ParentPart.KBObject);
			if (layout == null)
			{
				throw new WebPanelDesignerException(Properties.Resources.LayoutObjectNotFound);
			}
			if (layout.IsEmpty)
			{
				throw new WebPanelDesignerException(Properties.Resources.LayoutObjectIsEmpty);
			}
			// From here on the layout is changed only through LayoutHelper calls that find nodes
			// by DIV id selectors.
			layoutDocument = layout.GetLayoutDocument();
			#endregion
			#region Add container with title
			// The layout carries two title ids: "SELDAZOSection_TitleContainerDelete" is removed
			// when there is no title, and "SELDAZOSection_TitleContainer" is replaced when there
			// is one. For example, Title = "" removes the Delete container, while Title = "Orders"
			// puts the TextBlock_Title text block in place of the plain container.
			if (string.IsNullOrEmpty(Title))
			{
				LayoutHelper.RemoveElement(LayoutHelper.Selector("//DIV[@id=\"SELDAZOSection_TitleContainerDelete\"]"), layoutDocument);
			}
			else
			{
				XmlDocument titleDocument = new XmlDocument();
				// The text block markup is parsed on its own, so the HTML built from Title must be
				// valid XML.
				titleDocument.LoadXml(HTMLHelper.TextBlock("ED_TB_Title", "TextBlock_Title", Title));
				// This call passes true as the last argument, as the error viewer call does, while
				// the confirm, data and hidden-item replacements pass false.
				LayoutHelper.ReplaceElement(LayoutHelper.Selector("//DIV[@id=\"SELDAZOSection_TitleContainer\"]"), titleDocument, layoutDocument, true);
			}
			#endregion
			#region Error handling
			// The same two-id pattern as the title: "SELDAZOSection_ErrorViewerContainer" gets the
			// viewer, and the "Delete" variant is removed when no error view is needed.
			if (NeedErrorView)
			{
				XmlDocument errorViewerContainer = new XmlDocument();
				errorViewerContainer.LoadXml(HTMLHelper.ErrorViewer("ErrorViewer", "ErrorViewer"));
				LayoutHelper.ReplaceElement(LayoutHelper.Selector("//DIV[@id=\"SELDAZOSection_ErrorViewerContainer\"]"), errorViewerContainer, layoutDocument, true);
			}
			else
			{
				LayoutHelper.RemoveElement(LayoutHelper.Selector("//DIV[@id=\"SELDAZOSection_ErrorViewerContainerDelete\"]"), layoutDocument);
			}
			#endregion
			#region Conditional confirm
			// Unlike the title and error sections, the confirm section uses one id for both
			// replacing and removing.
			if (this.HasConditionalConfirm())
			{
				// ParentPart is cast to FormDesignerPart, so a parent of any other type throws
				// InvalidCastException here; the settings supply the captions and CSS classes of
				// the buttons.
				WebPanelDesignerSettings wpSettings = ((FormDesignerPart)this.ParentPart).GetSettingsProperties<WebPanelDesignerSettings>();
				var sb = new StringBuilder();
				// Nesting built here: a table with one row and cell, the hidden ConfirmationSubId
				// variable, then the Dialog section, the DialogInner section with the read-only
				// ConfirmMessage, and the Buttons section inside it. The three EndDiv calls below
				// close Buttons, DialogInner and Dialog in that order, and the tags must balance
				// for LoadXml to succeed.
				sb.Append(HTMLHelper.BeginTable(this.GetControl("ConditionalConfirmDialog"), "Table_ConditionalConfirm"));
				sb.Append("<TR align=\"center\" valign=\"middle\"><TD>");
				Dictionary<string, object> parametersVal = new Dictionary<string, object>();
				// The hidden sub-id variable gets only visible=false; a second dictionary is built
				// below so the message variable gets ReadOnly instead.
				parametersVal.Add("visible", false);
				sb.Append(WebForm.Variable(this.GetVariable("ConfirmationSubId"), string.Empty, (ControlInfo)null, parametersVal));
				parametersVal = new Dictionary<string, object>();
				parametersVal.Add("ReadOnly", true);
				sb.Append(HTMLHelper.BeginSection("Section_CondConf_Dialog", "Section_CondConf_Dialog"));
				sb.Append(HTMLHelper.BeginSection("Section_CondConf_DialogInner", "Section_CondConf_DialogInner"));
				sb.Append(WebForm.Variable(this.GetVariable("ConfirmMessage"), "Attribute_ConditionalConfirm", (ControlInfo)null, parametersVal));
				
				//Buttons
				sb.Append(HTMLHelper.BeginSection("ConditionalConfirmButtons", "Section_CondConf_Buttons"));
				// Yes and No buttons are bound to the ConfirmYes and ConfirmNo methods declared in
				// the MethodDef attributes; their ids, I_ButtonConfirmYes and I_ButtonConfirmNo,
				// are fixed.
				sb.Append(CommandHelper.CommandButton("I_ButtonConfirmYes", wpSettings.ConfirmYesButtonClass, wpSettings.ConfirmYesButtonCaption, this.GetMethod("ConfirmYes")));
				sb.Append(CommandHelper.CommandButton("I_ButtonConfirmNo", wpSettings.ConfirmNoButtonClass, wpSettings.ConfirmNoButtonCaption, this.GetMethod("ConfirmNo")));
				sb.Append(HTMLHelper.EndDiv());
				sb.Append(HTMLHelper.EndDiv());
				sb.Append(HTMLHelper.EndDiv());
				sb.Append("</TD></TR>");
				sb.Append(HTMLHelper.EndTable());
				XmlDocument footerDocument = new XmlDocument();
				// The whole dialog is parsed as one fragment whose root is the table.
				footerDocument.LoadXml(sb.ToString());
				LayoutHelper.ReplaceElement(LayoutHelper.Selector("//DIV[@id=\"SELDAZOSection_ConditionalConfirm\"]"), footerDocument, layoutDocument, false);
			}
			else
			{
				// With no conditional confirm the placeholder is dropped, so no dialog markup
				// reaches the form.
				LayoutHelper.RemoveElement(LayoutHelper.Selector("//DIV[@id=\"SELDAZOSection_ConditionalConfirm\"]"), layoutDocument);
			}
			#endregion
			#region All grid container
			// The layout must contain this container or generation stops with an exception; once
			// the check passes, the container is removed, so it never reaches the returned form.
			if (layoutDocument.SelectSingleNode("//DIV[@id=\"SELDAZOSection_AllGridContainer\"]") == null)
			{
				throw new WebPanelDesignerException(Properties.Resources.AllGridContainerNotFound);
			}
			LayoutHelper.RemoveElement(LayoutHelper.Selector("//DIV[@id=\"SELDAZOSection_AllGridContainer\"]"), layoutDocument);
			#endregion
			#region Child controls
			// Child forms are concatenated in the order of Children and wrapped in one DIV, which
			// gives LoadXml a single root even with several fragments. With no generating children
			// the placeholder becomes an empty DIV.
			StringBuilder dynamicControlDefinitions = new StringBuilder();
			dynamicControlDefinitions.Append(HTMLHelper.BeginDiv());
			foreach (BaseDesignerNode node in this.Children)
			{
				// Only children that implement the Interop IWebFormGenerator interface contribute;
				// others are skipped without error.
				if (node is Jalnora.SELDAZO.ObjectDesigner.Interop.IWebFormGenerator)
				{
					// Each child receives the same WebFormPart, and its fragment must nest
					// correctly inside the wrapping DIV.
					dynamicControlDefinitions.Append(((Jalnora.SELDAZO.ObjectDesigner.Interop.IWebFormGenerator)node).GetWebForm(webFormPart));
				}
			}
			dynamicControlDefinitions.Append(HTMLHelper.EndDiv());
			XmlDocument headerDocument = new XmlDocument();
			headerDocument.LoadXml(dynamicControlDefinitions.ToString());
			LayoutHelper.ReplaceElement(LayoutHelper.Selector("//DIV[@id=\"SELDAZOSection_DataGen\"]"), headerDocument, layoutDocument, false);
			#endregion
			#region Hidden items
			// A fresh builder is used so the child markup above does not leak into the
			// hidden-items section.
			dynamicControlDefinitions = new StringBuilder();
			XmlDocument dynamicControlsContainer = new XmlDocument();
			dynamicControlDefinitions.Append(HTMLHelper.BeginDiv());
			// Variables and SDT variables with a non-empty ContextualHelpValue are gathered, and
			// Any stops at the first match. For example, one Variable with help text and no SDT
			// variables is enough to add the contextual help user control.
			IEnumerable<BaseDesignerNode> contextualHelpVariables = this.SelectElements<VariableNode>("//Variable[@ContextualHelpValue!=\"\"]");
			if (contextualHelpVariables.Union(this.SelectElements<SDTVariableNode>("//SDTVariable[@ContextualHelpValue!=\"\"]")).Any())
			{
				// The user control is bound to the ContextualHelpControlsList variable and placed
				// with the fixed id I_ContextualHelpUserContol.
				dynamicControlDefinitions.Append(HTMLHelper.UserControl("I_ContextualHelpUserContol", this.GetVariable("ContextualHelpControlsList")));
			}
			// The wrapping DIV is always emitted, so the hidden-items placeholder is replaced even
			// when it ends up empty.
			dynamicControlDefinitions.Append(HTMLHelper.EndDiv());
			dynamicControlsContainer.LoadXml(dynamicControlDefinitions.ToString());
			LayoutHelper.ReplaceElement(LayoutHelper.Selector("//DIV[@id=\"SELDAZOSection_HiddenItemsContainer\"]"), dynamicControlsContainer, layoutDocument, false);
			#endregion
			// Returns the serialized markup of the whole edited layout, including any sections of
			// the layout that were not touched.
			return layoutDocument.InnerXml;
		}
		#endregion
	}
}
