/*
 * Produces the web form markup for a root designer node by starting from the XML source of its
 * layout object and editing that document in place. Named DIV placeholders in the layout are
 * either filled with generated fragments or removed. The title and error viewer are handled first,
 * then an optional conditional-confirm dialog, then the markup of every child node that can
 * generate a web form, and last a hidden-items section. Each fragment is built as a string, parsed
 * into its own XmlDocument and handed to PlaceControlsPlaceholders with an XPath that targets a
 * DIV by id. The edited layout document is serialized and returned.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Jalnora.Architecture.UI.Framework.UIElement;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Framework.Consts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.Grid;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Variables.ExternalSDT;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.NodeUI;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.Udm.Framework;
using System.Windows.Forms;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.ThemeClasses;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Wizard;
using LanviRa.Resources;
using System.Xml;
using Jalnora.Common.Collections;
using Jalnora.Genexus.Common.Helpers.PopOver;
using Jalnora.Genexus.Common.Helpers.Rules;
using Jalnora.Genexus.Common.Helpers.ContextHelp;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.Genexus.Common.Helpers.Modal;
using Jalnora.SELDAZO.Common.Helpers.ModalHelp;
using Jalnora.SELDAZO.Common.Helpers.Confirm;
using Jalnora.Genexus.Common.Helpers.Activity;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.Trn;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Variables.CollectionSDT;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Variables;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Rules;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Common;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The attributes register, by name, the variables, controls and methods this node contributes
	// to the generated object. Where a Value is given, it is the name used in the generated code,
	// and GetInternalName calls below look up these entries by their first argument, such as
	// ConfirmationSubId, ConfirmMessage, ConfirmYes and ConfirmNo.
	[LanviRa.Resources.Icons("WebForm", ReturnToIconsOf = "WebPanel")]
	[NodeDefinition(InternalNameVisible = false, CaptionProperties = "Title")]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("CurrentColumn", Visibility = VariableVisibilityType.Private)]
	[VariableDef("ContextualHelpControlsList", Visibility = VariableVisibilityType.Public, Value = "ControlsList")]
	[VariableDef("ContextualHelpControlsListItem", Visibility = VariableVisibilityType.Private, Value = "ControlsListItem")]
	[VariableDef("AttributeName", Visibility = VariableVisibilityType.Private)]
	[VariableDef("WizardItemInCollection", Visibility = VariableVisibilityType.Private)]
	[VariableDef("WizardItemIndex", Visibility = VariableVisibilityType.Private)]
	[VariableDef("SavedGridView", Visibility = VariableVisibilityType.Private)]
	[VariableDef("Session")]
	[VariableDef("StepCompleted", Visibility = VariableVisibilityType.Private, Value = "WizardStepCompleted")]
	[VariableDef("ColumnTitle", Visibility = VariableVisibilityType.Private)]
	[VariableDef("Guid")]
	[VariableDef("OutFile")]
	[VariableDef("PopOverSelectedUrl", Visibility = VariableVisibilityType.Private)]
	[VariableDef("FoundColumn", Visibility = VariableVisibilityType.Private)]
	[VariableDef("PopOverControlsSDTItem", Visibility = VariableVisibilityType.Private, Value = "PopOverControlsItem")]
	[VariableDef("SELDAZOFilterValuesSDTItem", Visibility = VariableVisibilityType.Private, Value = "SELDAZOFilterValuesSDTItem_{InternalName}")]
	[VariableDef("SELDAZOFilterValuesSDT", Visibility = VariableVisibilityType.Private, Value = "SELDAZOFilterValuesSDT_{InternalName}")]
	[VariableDef("MultipleFilterItem", Visibility = VariableVisibilityType.Private, Value = "MultipleFilterItem_{InternalName}")]
	[VariableDef("ModalWindowOrigin", Visibility = VariableVisibilityType.Private)]
	[VariableDef("LineSeparatorControlsList", Visibility = VariableVisibilityType.Public, Value = "LineSeparatorControlsList")]
	[VariableDef("LineSeparatorControlsListItem", Visibility = VariableVisibilityType.Private)]
	[VariableDef("InCollection", Visibility = VariableVisibilityType.Public, Value="InCollection")]
	[VariableDef("GridColumn", Visibility = VariableVisibilityType.Private)]
	[VariableDef("GridColumns", Visibility = VariableVisibilityType.Private)]
	[VariableDef("WizardMainSDT", Visibility = VariableVisibilityType.Private)]
	[VariableDef("WizardData", Visibility = VariableVisibilityType.Private)]
	[VariableDef("PopOverControlsSDT", Visibility = VariableVisibilityType.Private, Value = "PopOverControls")]
	[VariableDef("ModalEventProgramName", Visibility = VariableVisibilityType.Private)]
	[VariableDef("ModalEventReturnValues", Visibility = VariableVisibilityType.Private)]
	[VariableDef("ConfirmMessage", Visibility = VariableVisibilityType.Private)]
	[VariableDef("ConfirmationRequired", Visibility = VariableVisibilityType.Private)]
	[VariableDef("ConfirmationSubId", Visibility = VariableVisibilityType.Public)]
	[VariableDef("ServerNowVariable", Visibility = VariableVisibilityType.Private)]
	[VariableDef("ServerDateVariable", Visibility = VariableVisibilityType.Private)]
	[VariableDef("SelectedByDefault", Visibility = VariableVisibilityType.Private, Value = "GridColumnSelectedByDefault")]
	[VariableDef("GridStateFilterValue", Visibility = VariableVisibilityType.Private)]
	[VariableDef("GridStateKey", Visibility = VariableVisibilityType.Private)]
	[VariableDef("GridState", Visibility = VariableVisibilityType.Public)]
	[VariableDef("GridConfiguration", Visibility = VariableVisibilityType.Private)]
	[VariableDef("ActivityList", Visibility = VariableVisibilityType.Public)]
	[VariableDef("ActivityListItem", Visibility = VariableVisibilityType.Public)]
	[VariableDef("HttpRequest", Visibility = VariableVisibilityType.Private, Inherited = false)]
	[VariableDef("TrnContext", Visibility = VariableVisibilityType.Private, Inherited = false)]
	[VariableDef("TrnContextAtt", Visibility = VariableVisibilityType.Private, Inherited = false)]
	[VariableDef("Message", Visibility = VariableVisibilityType.Private, Inherited = false)]
	[VariableDef("MultiRowCurrentIndex", Visibility = VariableVisibilityType.Public)]
	[VariableDef("Window", Visibility = VariableVisibilityType.Private, Inherited = false)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType.UserControl)]
	[ControlDef("ContextHelpUserControl", ControlType.UserControl)]
	[ControlDef("ModalWindow", ControlType.UserControl, UserControlVirtualName = "K2BT_ModalWindow")]
	[ControlDef("ModalWebComponent", ControlType.UserControl, UserControlVirtualName = "K2BT_ModalWindowComponent")]
	[ControlDef("ConditionalConfirmDialog", ControlType.UserControl, UserControlVirtualName = "K2BT_ConfirmDialog")]
	[ControlDef("LineSeparatorUserControl", ControlType.UserControl)]
	[ControlDef("PopOverUserControlName", ControlType.UserControl, UserControlVirtualName = "PopOver_UC")]
	[ControlDef("PopOverWebComponent", ControlType.UserControl, UserControlVirtualName = "PopOver_WC")]
	[ControlDef("PopOverSection", ControlType.UserControl, UserControlVirtualName = "PopOver_Section")]
	[MethodDef("ConfirmYes", MethodType.Regular, MethodVisibilityType.Public, Value="'ConfirmYes'", IsDefaultMethod = true)]
	[MethodDef("ConfirmNo", MethodType.Regular, MethodVisibilityType.Public, Value="'ConfirmNo'", IsDefaultMethod = true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType.Regular, MethodVisibilityType.PrivateImplements, ReferencedName="GlobalEvents.K2BT_ModalConfirmed", Value = "")]
	[MethodDef("ModalCancelledGlobalEvent", MethodType.Regular, MethodVisibilityType.PrivateImplements, ReferencedName="GlobalEvents.K2BT_ModalCancelled", Value = "")]
	[MethodDef("PopOverClearComponent", MethodType.Regular, MethodVisibilityType.PrivateImplements, ReferencedName="PopOver_UC.ClearComponent", Value = "")]
	[MethodDef("UserWizardConfirm", MethodType.Routine, MethodVisibilityType.ProtectedOverload, Value="'U_WizardConfirm'", IsDefaultMethod = true)]
	[MethodDef("GlobalWizardConfirm", MethodType.Regular, MethodVisibilityType.Public, ReferencedName="GlobalEvents.SELDAZO_WizardConfirm", Value = "")]
	[MethodDef("PopOverActivateComponent", MethodType.Regular, MethodVisibilityType.PrivateImplements, ReferencedName="PopOver_UC.ActivateComponent", Value = "")]
	[MethodDef("ModalWindowCloseEvent", MethodType.Regular, MethodVisibilityType.PrivateImplements, ReferencedName="K2BT_ModalWindow.OnClose", Value = "")]
	[MethodDef("OpenPage", MethodType.Routine, MethodVisibilityType.ProtectedOverload, Value = "'U_OpenPage'")]
	[MethodDef("Refresh", MethodType.Regular, MethodVisibilityType.PrivateImplements, Value = "Refresh")]
	[MethodDef("StartPage", MethodType.Routine, MethodVisibilityType.ProtectedOverload, Value = "'U_StartPage'")]
	[MethodDef("Start", MethodType.Regular, MethodVisibilityType.PrivateImplements, Value = "Start")]
	[MethodDef("ConfirmDialogCancel", MethodType.Regular, MethodVisibilityType.Public, ReferencedName="K2BT_ConfirmDialog.OnCancelClicked", Value = "")]
	[MethodDef("RefreshPage", MethodType.Routine, MethodVisibilityType.ProtectedOverload, Value = "'U_RefreshPage'")]
	[MethodDef("ConfirmDialogOK", MethodType.Regular, MethodVisibilityType.Public, ReferencedName="K2BT_ConfirmDialog.OnOKClicked", Value = "")]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		// Validates the layout object and its source, applies each conditional section, merges the
		// child nodes' forms into the data container and returns the layout's InnerXml. Every
		// placeholder edit goes to the same layoutDocument, so the returned string carries all the
		// steps in this method.
		public string GetWebForm(WebFormPart webFormPart)
		{
			// Assigned only after the checks below pass, so every later step works on a non-null
			// document.
			XmlDocument layoutDocument;

			// A missing layout object and a null source raise the same LayoutObjectNotSet message,
			// while an empty database value raises LayoutSourceEmpty instead.
			if(LayoutObject == null)
				throw new WebPanelDesignerException(Strings.LayoutObjectNotSet);

			// The source is read as a property of the layout part through the object's type
			// descriptor and is expected to be an XmlDocument, since the cast below throws
			// InvalidCastException for any other type.
			object layoutV = ((KBObject) LayoutObject).GetPropertyValue(Properties.KBOBJECT.TypeDescriptor.LayoutPart.Source);
			if(layoutV == null)
				throw new WebPanelDesignerException(Strings.LayoutObjectNotSet);

			if(layoutV is System.DBNull)
				throw new WebPanelDesignerException(Strings.LayoutSourceEmpty);

			layoutDocument = ((XmlDocument) layoutV);

			// A title made only of whitespace counts as absent. When a title exists, the text
			// block goes into the TitleContainer DIV. When it does not, the removal targets the
			// DIV whose id ends in TitleContainerDelete.
			if (!String.IsNullOrWhiteSpace(Title))
			{
				StringBuilder userWebFormStructure = new StringBuilder();
				// The single text block is the root element of the fragment, which
				// XmlDocument.InnerXml needs, because a string with more than one top-level
				// element fails to parse.
				userWebFormStructure.Append(GxmlWebControls.TextBlock("ED_TB_Title", "TextBlock_Title", Title));
				XmlDocument xmlDocUser = new XmlDocument();
				xmlDocUser.InnerXml = userWebFormStructure.ToString();
				// The title and error viewer placements pass true as the last argument, and the
				// other three placements in this method pass false.
				PlaceControlsPlaceholders("//DIV[@id=\"SELDAZOSection_TitleContainer\"]", layoutDocument, xmlDocUser, true);
			}
			else
			{
				RemovePlaceholder("//DIV[@id=\"SELDAZOSection_TitleContainerDelete\"]", layoutDocument);
			}

			// When NeedErrorView is false, the removal targets the DIV whose id ends in
			// ErrorViewerContainerDelete, not the container that is filled in the true branch.
			if (NeedErrorView)
			{
				XmlDocument xmlDocUser = new XmlDocument();
				xmlDocUser.InnerXml = GxmlDesigner.PlaceHolder("ErrorViewer", "ErrorViewer");
				PlaceControlsPlaceholders("//DIV[@id=\"SELDAZOSection_ErrorViewerContainer\"]", layoutDocument, xmlDocUser, true);
			}
			else
			{
				RemovePlaceholder("//DIV[@id=\"SELDAZOSection_ErrorViewerContainerDelete\"]", layoutDocument);
			}

            // Fetched even when no confirm dialog is built, and only read for the Yes and No
            // button captions and titles. The cast throws if RootPart is not a FormDesignerPart.
            WebPanelDesignerSettings settings = ((FormDesignerPart)this.RootPart).GetSettingsProperties<WebPanelDesignerSettings>();

			if (HasConditionalConfirm())
			{
				StringBuilder initialFormStructure = new StringBuilder();
				// Opens the fragment's single root from the ConditionalConfirmDialog control
				// definition, tagged Table_ConditionalConfirm. The EndTable call after the closing
				// TD and TR ends it, so the row and the table must stay balanced for
				// confirmDocument to parse.
				initialFormStructure.Append(Gxml.TAG(UI.ControlDefinition(this.GetControl("ConditionalConfirmDialog")) , "Table_ConditionalConfirm"));
				initialFormStructure.Append("<TR align=\"center\" valign=\"middle\"><TD>");
				// ConfirmationSubId is emitted with no theme class and marked not visible, so it
				// is part of the form but not shown.
				Dictionary<string, object> controlProperties = new Dictionary<string, object>() { { "visible", false } };
				initialFormStructure.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable(this.GetInternalName("ConfirmationSubId"), string.Empty, (ControlInfo)null, controlProperties));
				// Replaces the hidden-control properties so that the ConfirmMessage variable below
				// is read-only. The visible flag is not carried over.
				controlProperties = new Dictionary<string, object>() { { "ReadOnly", true } };
				// Three sections nest here: dialog, inner and buttons. They close through the
				// three EndSection calls after the buttons in reverse order, and dropping any one
				// of them leaves the markup unbalanced.
				initialFormStructure.Append(GxmlWebControls.BeginSection("Section_CondConf_Dialog", "Section_CondConf_Dialog"));
				initialFormStructure.Append(GxmlWebControls.BeginSection("Section_CondConf_DialogInner", "Section_CondConf_DialogInner"));
				initialFormStructure.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable(this.GetInternalName("ConfirmMessage"), "Attribute_ConditionalConfirm", (ControlInfo)null, controlProperties));
				initialFormStructure.Append(GxmlWebControls.BeginSection("ConditionalConfirmButtons", "Section_CondConf_Buttons"));
				// Each button raises the event named by GetInternalName for the ConfirmYes or
				// ConfirmNo method declared in the class attributes.
				initialFormStructure.Append(GxmlWebControls.Button("I_ButtonConfirmYes", settings.ButtonYes, settings.ButtonYesTitle, this.GetInternalName("ConfirmYes")));
				initialFormStructure.Append(GxmlWebControls.Button("I_ButtonConfirmNo", settings.ButtonNo, settings.ButtonNoTitle, this.GetInternalName("ConfirmNo")));
				initialFormStructure.Append(GxmlWebControls.EndSection());
				initialFormStructure.Append(GxmlWebControls.EndSection());
				initialFormStructure.Append(GxmlWebControls.EndSection());
				initialFormStructure.Append(@"</TD></TR>");
				initialFormStructure.Append(GxmlWebControls.EndTable());
				XmlDocument confirmDocument = new XmlDocument();
				confirmDocument.InnerXml = initialFormStructure.ToString();
				PlaceControlsPlaceholders("//DIV[@id=\"SELDAZOSection_ConditionalConfirm\"]", layoutDocument, confirmDocument, false);
			}
			else
			{
				// Without a conditional confirm, the same DIV id that would hold the dialog is
				// removed from the layout.
				RemovePlaceholder("//DIV[@id=\"SELDAZOSection_ConditionalConfirm\"]", layoutDocument);
			}

			// Checked first so that a layout with no AllGridContainer DIV is rejected with
			// AllGridContainerNotFound. When the DIV is present it is then removed outright.
			if (layoutDocument.SelectSingleNode("//DIV[@id=\"SELDAZOSection_AllGridContainer\"]") == null)
				throw new WebPanelDesignerException(Strings.AllGridContainerNotFound);

			RemovePlaceholder("//DIV[@id=\"SELDAZOSection_AllGridContainer\"]", layoutDocument);

			// Wraps every child's output in one section so the combined string has a single root
			// element for InnerXml. With no generating children, it is just an empty section.
			StringBuilder controlsStructure = new StringBuilder();
			controlsStructure.Append(GxmlWebControls.BeginSection());
			// Children appear in the order the collection yields them. Children that do not
			// implement IWebFormGenerator add nothing.
			IEnumerable<BaseDesignerNode> items = this.NewCollection();
			foreach(BaseDesignerNode child in items)
			{
				if(child is IWebFormGenerator)
				{
					// The same webFormPart is passed to each child, so the children build their
					// markup against the part this method received.
					controlsStructure.Append((child as IWebFormGenerator).GetWebForm(webFormPart));
				}
			}

			controlsStructure.Append(GxmlWebControls.EndSection());

			XmlDocument xmlDoc = new XmlDocument();
			xmlDoc.InnerXml = controlsStructure.ToString();
			// All child markup lands in the DataGen DIV as one fragment.
			PlaceControlsPlaceholders("//DIV[@id=\"SELDAZOSection_DataGen\"]", layoutDocument, xmlDoc, false);

			StringBuilder variablesStructure = new StringBuilder();
			XmlDocument docHidden = new XmlDocument();
			variablesStructure.Append(GxmlWebControls.BeginSection());
			// Picks Variable and SDTVariable elements whose ContextualHelpValue is not the empty
			// string, the two kinds of node that carry contextual help.
			IEnumerable<VariableNode> variables = this.SelectElements<VariableNode>("//Variable[@ContextualHelpValue!=\"\"]");
			IEnumerable<SDTVariableNode> sdtVariables = this.SelectElements<SDTVariableNode>("//SDTVariable[@ContextualHelpValue!=\"\"]");
			// Union combines the two sets only so that Any can test whether either is non-empty.
			// One help user control is added whether one variable or many qualify, and it is bound
			// to the ContextualHelpControlsList variable.
			if(variables.Union<BaseDesignerNode>(sdtVariables).Any())
				variablesStructure.Append(GxmlWebControls.UserControl("I_ContextualHelpUserContol", this.GetInternalName("ContextualHelpControlsList")));

			variablesStructure.Append(GxmlWebControls.EndSection());
			// When no variable qualifies, an empty section is still placed, so the
			// HiddenItemsContainer DIV is always filled rather than removed.
			docHidden.InnerXml = variablesStructure.ToString();
			PlaceControlsPlaceholders("//DIV[@id=\"SELDAZOSection_HiddenItemsContainer\"]", layoutDocument, docHidden, false);
			
			// The result is the whole edited layout, including every placement and removal made
			// above, serialized as one string.
			return layoutDocument.InnerXml;
		}
	}
}
