/*
 * Builds the abstract layout of a web panel form from a template XML document and from generated
 * markup fragments. The two methods that take an XmlDocument edit the template in place through
 * XPath lookups and the shared RemoveNode and ReplaceNode helpers. One drops the error viewer, and
 * the other fills the content table from the child nodes. The two string methods each return a
 * hidden fragment, for a conditional confirm dialog or a line separator user control, or null when
 * that feature is off. Markup is assembled as text from Begin and End helper pairs, so every
 * opener needs its closer, in reverse order.
 */
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using LanviRa.Resources;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Xml.XPath;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each ControlDef pairs a lookup name, given as the first argument, with a second name, given
	// as the fourth argument. The strings passed to GetControl below match these first arguments
	// exactly. So renaming an entry means changing the matching GetControl call too. The same
	// holds for MethodDef with GetMethod and for VariableDef with GetVariable.
	[ControlDefAttribute("PopOverWebComponent", ControlType_Enum.SimpleControl, ControlVisibilityType_Enum.PublicPrivate, "PopOver_WC", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.SimpleControl, ControlVisibilityType_Enum.PublicPrivate, "PopOver_UC", true)]
	[ControlDefAttribute("ContextHelpUserControl", ControlType_Enum.SimpleControl, ControlVisibilityType_Enum.PublicPrivate, "ContextHelpUserControl", true)]
	[ControlDefAttribute("ButtonConfirmYes", ControlType_Enum.SimpleControl, ControlVisibilityType_Enum.PublicPrivate, "I_ButtonConfirmYes", true)]
	[ControlDefAttribute("LineSeparatorUserControl", ControlType_Enum.SimpleControl, ControlVisibilityType_Enum.PublicPrivate, "LineSeparatorUserControl", true)]
	[ControlDefAttribute("ButtonConfirmNo", ControlType_Enum.SimpleControl, ControlVisibilityType_Enum.PublicPrivate, "I_ButtonConfirmNo", true)]
	[ControlDefAttribute("TableConditionalConfirm", ControlType_Enum.SimpleControl, ControlVisibilityType_Enum.PublicPrivate, "TableConditionalConfirm", true)]
	[ControlDefAttribute("Confirm_Hidden_ActionsTable", ControlType_Enum.SimpleControl, ControlVisibilityType_Enum.PublicPrivate, "Confirm_Hidden_ActionsTable", true)]
	[ControlDefAttribute("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.SimpleControl, ControlVisibilityType_Enum.PublicPrivate, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDefAttribute("Section_CondConf_Dialog", ControlType_Enum.SimpleControl, ControlVisibilityType_Enum.PublicPrivate, "Section_CondConf_Dialog", true)]
	[ControlDefAttribute("Section_CondConf_DialogInner", ControlType_Enum.SimpleControl, ControlVisibilityType_Enum.PublicPrivate, "Section_CondConf_Dialog_Inner", true)]
	[ControlDefAttribute("PopOverSection", ControlType_Enum.SimpleControl, ControlVisibilityType_Enum.PublicPrivate, "PopOver_Section", true)]

	[MethodDefAttribute("Start", MethodType_Enum.SimpleMethod, MethodVisibilityType_Enum.PublicReal, "Start", false)]
	[MethodDefAttribute("OpenPage", MethodType_Enum.CompositeMethod, MethodVisibilityType_Enum.PublicVirtual, "'U_OpenPage'", false)]
	[MethodDefAttribute("Refresh", MethodType_Enum.SimpleMethod, MethodVisibilityType_Enum.PublicReal, "Refresh", false)]
	[MethodDefAttribute("RefreshPage", MethodType_Enum.CompositeMethod, MethodVisibilityType_Enum.PublicVirtual, "'U_RefreshPage'", false)]
	[MethodDefAttribute("GlobalWizardConfirm", MethodType_Enum.SimpleMethod, MethodVisibilityType_Enum.PublicPrivate, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDefAttribute("UserWizardConfirm", MethodType_Enum.CompositeMethod, MethodVisibilityType_Enum.PublicVirtual, "'U_WizardConfirm'", true)]
	[MethodDefAttribute("StartPage", MethodType_Enum.CompositeMethod, MethodVisibilityType_Enum.PublicVirtual, "'U_StartPage'", false)]
	[MethodDefAttribute("PopOverClearComponent", MethodType_Enum.SimpleMethod, MethodVisibilityType_Enum.PublicReal, "PopOver_UC.ClearComponent", true)]
	[MethodDefAttribute("PopOverActivateComponent", MethodType_Enum.SimpleMethod, MethodVisibilityType_Enum.PublicReal, "PopOver_UC.ActivateComponent", true)]
	[MethodDefAttribute("ConfirmYes", MethodType_Enum.SimpleMethod, MethodVisibilityType_Enum.PublicPrivate, "'ConfirmYes'", true)]
	[MethodDefAttribute("ConfirmNo", MethodType_Enum.SimpleMethod, MethodVisibilityType_Enum.PublicPrivate, "'ConfirmNo'", true)]

	[VariableDef("StepCompleted", VariableVisibilityType_Enum.PublicPrivate, "WizardStepCompleted", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.PublicPrivate, "WizardMainSDT", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.PublicPrivate, "WizardData", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.PublicPrivate, "WizardItemIndex", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.PublicPrivate, "WizardItemInCollection", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.PublicPrivate, "PopOverSelectedUrl", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.PublicPrivate, "PopOverControlsItem", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.PublicPrivate, "PopOverControls", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.BackendOnly, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.PublicPrivate, "LineSeparatorControlsListItem", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.BackendOnly, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.PublicPrivate, "ControlsListItem", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.BackendOnly, "ActivityList", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.BackendOnly, "ActivityListItem", true)]
	[VariableDef("Message", VariableVisibilityType_Enum.PublicPrivate, "Message", false)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.PublicPrivate, "TrnContext", false)]
	[VariableDef("Window", VariableVisibilityType_Enum.PublicPrivate, "Window", false)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.BackendOnly, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.BackendOnly, "InCollection", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.PublicPrivate, "GridStateFilterValue", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.PublicPrivate, "ServerDateVariable", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.BackendOnly, "GridState", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.PublicPrivate, "TrnContextAtt", false)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.PublicPrivate, "GridStateKey", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.PublicPrivate, "HttpRequest", false)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.PublicPrivate, "ConfirmationRequired", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.BackendOnly, "ConfirmationSubId", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.PublicPrivate, "ConfirmMessage", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.PublicPrivate, "CurrentColumn", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.PublicPrivate, "AttributeName", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.PublicPrivate, "GridColumns", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.PublicPrivate, "FoundColumn", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.PublicPrivate, "ColumnTitle", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.PublicPrivate, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.PublicPrivate, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.PublicPrivate, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.PublicPrivate, "GridColumnSelectedByDefault", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.PublicPrivate, "GridColumn", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.PublicPrivate, "ServerNowVariable", true)]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("ActivityLogProperties")]

	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	public partial class WebFormNode : SELDAZO.ObjectDesigner.UDM.BaseDesignerRootNode, IVariablesGenerator, SELDAZO.ObjectDesigner.Interop.IMethodsGenerator, IWebFormGenerator, IRulesGenerator, SELDAZO.ObjectDesigner.Commands.IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, Jalnora.SELDAZO.ObjectDesigner.Interop.ILanviRaPreview, SELDAZO.WebPanelBuilderGen.LayoutNodes.IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator
	{
		#region AbstractForm
		// Leaves the template untouched when NeedErrorView is true. Otherwise it removes the error
		// viewer element from the template or throws.
		private void UpdateErrorViewerAbstractForm(XmlDocument xmlDocument)
		{
			XPathExpression errorViewerXPath;

			if (!NeedErrorView)
			{
				// Matches errorviewer elements at any depth whose controlName attribute is exactly
				// SELDAZOErrorViewer. The same compiled expression is used for the count check and
				// for the removal.
				errorViewerXPath = GetXPathExpression("//errorviewer[@controlName=\"SELDAZOErrorViewer\"]");

				// This throws when the template has no SELDAZOErrorViewer node, so a second call
				// on the same document with NeedErrorView false fails, because the first call
				// already removed the node.
				if (xmlDocument.SelectNodes(errorViewerXPath.Expression).Count != 0)
				{
					// RemoveNode is given the XPath expression rather than a node, so it looks the
					// element up again in the same document.
					RemoveNode(errorViewerXPath, xmlDocument);
				}
				else
				{
					throw new WebPanelDesignerException(Messages.ErrorViewerNotFound());
				}
			}
		}

		// Rebuilds the ContentTable element from the child Items, with one row holding one cell
		// per child that implements IAbstractWebFormGenerator. For example, with three children
		// where only the first and third implement it, the table gets two rows in that order. The
		// second child adds nothing.
		private void UpdateChildrenContentAbstractForm(XmlDocument xmlDocument, WebFormPart webFormPart)
		{
			XPathExpression tableXPath;
			XmlNode tableNode;

			StringBuilder childrenContent;

			tableXPath = GetXPathExpression("//table[@controlName=\"ContentTable\"]");

			tableNode = xmlDocument.SelectSingleNode(tableXPath.Expression);
			// A template without ContentTable stops generation with an exception instead of
			// producing a form with no content.
			if (tableNode == null)
			{
				throw new WebPanelDesignerException(Messages.NodeTableContentNotFound());
			}

			childrenContent = new StringBuilder();
			// Rows follow the order of Items, so reordering the children reorders the generated
			// rows.
			foreach (BaseDesignerNode baseDesignerNode in Items)
			{
				if (baseDesignerNode is IAbstractWebFormGenerator)
				{
					childrenContent.AppendLine(BeginRow());
					childrenContent.AppendLine(BeginCell());
					childrenContent.AppendLine(((IAbstractWebFormGenerator)baseDesignerNode).GenerateAbstractWebForm(webFormPart));
					childrenContent.AppendLine(EndCell());
					childrenContent.AppendLine(EndRow());
				}
			}

			// Setting InnerXml parses the joined string as XML and replaces every existing child
			// of the table. The row and cell helpers and each child's output must therefore
			// combine into well-formed XML, or the parse fails. With no qualifying child the
			// string is empty and the table is left with no children.
			tableNode.InnerXml = childrenContent.ToString();

			// ReplaceNode receives the node that was already changed in place and locates its
			// target again through the same expression.
			ReplaceNode(tableXPath, tableNode, xmlDocument);
		}

		// Returns null when HasConditionalConfirm is false. Otherwise it nests
		// Section_CondConf_DialogInner inside Section_CondConf_Dialog inside
		// Table_ConditionalConfirm. The innermost section holds one row with the ConfirmMessage
		// variable, then one row with the action table. The action table places the Yes and No
		// buttons in two cells of a single row.
		private string GenerateConditionalConfirmHiddenAbstractForm()
		{
			if (HasConditionalConfirm())
			{
				// The settings supply the Yes and No captions and the design-time button styles
				// used further down.
				WebPanelDesignerSettings webPanelDesignerSettings = FormDesigner.GetSettingsProperties<WebPanelDesignerSettings>();
				StringBuilder webPanelAbstractGeneration = new StringBuilder();

				// The four GeneratePackedControl calls in this method are balanced by the four
				// EndTable calls below. Adding or removing a container means adding or removing an
				// EndTable at the matching depth.
				webPanelAbstractGeneration.AppendLine(GeneratePackedControl(GetControl("TableConditionalConfirm"), "Table_ConditionalConfirm"));
				webPanelAbstractGeneration.AppendLine(BeginRow());
				webPanelAbstractGeneration.AppendLine(BeginCell());
				webPanelAbstractGeneration.AppendLine(GeneratePackedControl(GetControl("Section_CondConf_Dialog"), "Section_CondConf_Dialog"));
				webPanelAbstractGeneration.AppendLine(BeginRow());
				webPanelAbstractGeneration.AppendLine(BeginCell());
				webPanelAbstractGeneration.AppendLine(GeneratePackedControl(GetControl("Section_CondConf_DialogInner"), "Section_CondConf_DialogInner"));
				webPanelAbstractGeneration.AppendLine(BeginRow());
				webPanelAbstractGeneration.AppendLine(BeginCell());

				// The ConfirmMessage variable goes into the layout hidden, disabled, read-only and
				// without a label.
				Dictionary<string, object> confirmMessageProperties = new Dictionary<string, object>();
				confirmMessageProperties["visible"] = false;
				confirmMessageProperties["labelPosition"] = "None";
				confirmMessageProperties["enabled"] = false;
				confirmMessageProperties["ReadOnly"] = true;

				webPanelAbstractGeneration.AppendLine(WebLayoutHelper.Variable(GetVariable("ConfirmMessage"), "Attribute_ConditionalConfirm", null, null, confirmMessageProperties));
				webPanelAbstractGeneration.AppendLine(EndCell());
				webPanelAbstractGeneration.AppendLine(EndRow());
				webPanelAbstractGeneration.AppendLine(BeginRow());
				webPanelAbstractGeneration.AppendLine(BeginCell());
				// Unlike the other three containers, the action table is packed with a null second
				// argument.
				webPanelAbstractGeneration.AppendLine(GeneratePackedControl(GetControl("Confirm_Hidden_ActionsTable"), null));
				webPanelAbstractGeneration.AppendLine(BeginRow());
				webPanelAbstractGeneration.AppendLine(BeginCell());

				// The Yes button uses the general CommandButtonDesignTimeStyle, while the No
				// button uses ConfirmNoDesignTimeStyle. Each button is bound to its own method,
				// ConfirmYes or ConfirmNo.
				webPanelAbstractGeneration.AppendLine(WebLayoutHelper.CommandButton(GetControl("ButtonConfirmYes"),
					webPanelDesignerSettings.ConfirmYesCaption,
					webPanelDesignerSettings.CommandButtonDesignTimeStyle,
					GetMethod("ConfirmYes")));
				webPanelAbstractGeneration.AppendLine(EndCell());
				webPanelAbstractGeneration.AppendLine(BeginCell());
				webPanelAbstractGeneration.AppendLine(WebLayoutHelper.CommandButton(GetControl("ButtonConfirmNo"),
					webPanelDesignerSettings.ConfirmNoCaption,
					webPanelDesignerSettings.ConfirmNoDesignTimeStyle,
					GetMethod("ConfirmNo")));
				// These closers end the buttons row and then the action table, returning to the
				// cell of the inner section.
				webPanelAbstractGeneration.AppendLine(EndCell());
				webPanelAbstractGeneration.AppendLine(EndRow());
				webPanelAbstractGeneration.AppendLine(EndTable());

				// Unwinds the remaining nesting from the inside out: the inner section, then the
				// dialog section, then the outer Table_ConditionalConfirm.
				webPanelAbstractGeneration.AppendLine(EndCell());
				webPanelAbstractGeneration.AppendLine(EndRow());
				webPanelAbstractGeneration.AppendLine(EndTable());
				webPanelAbstractGeneration.AppendLine(EndCell());
				webPanelAbstractGeneration.AppendLine(EndRow());
				webPanelAbstractGeneration.AppendLine(EndTable());
				webPanelAbstractGeneration.AppendLine(EndCell());
				webPanelAbstractGeneration.AppendLine(EndRow());
				webPanelAbstractGeneration.AppendLine(EndTable());

				return webPanelAbstractGeneration.ToString();
			}
			else
			{
				return null;
			}
		}

		// Returns null when ShouldGenerateLineSeparatorUserControl is false. Otherwise it returns
		// a single user control between the BeginUserControl and EndUserControl markers.
		private string GenerateLineSeparatorHiddenAbstractForm()
		{
			if (ShouldGenerateLineSeparatorUserControl())
			{
				StringBuilder lineSeparatorAbstractGeneration = new StringBuilder();
				lineSeparatorAbstractGeneration.AppendLine(BeginUserControl());

				Dictionary<string, object> lineSeparatorWebTypeProperties = new Dictionary<string, object>();
				// The ListControls value is an ampersand followed by the text form of the
				// LineSeparatorControlsList variable. For example, a variable that prints as
				// LineSeparatorControlsList gives &LineSeparatorControlsList.
				lineSeparatorWebTypeProperties["ListControls"] = string.Concat("&", GetVariable("LineSeparatorControlsList"));

				// The control is created as the SELDAZOLineSeparator user control against the
				// current KB model. The begin and end markers around it bracket the user-control
				// markup.
				lineSeparatorAbstractGeneration.AppendLine(WebLayoutHelper.UserControl(FormDesigner.GetKBModel(), GetControl("LineSeparatorUserControl"), "SELDAZOLineSeparator", lineSeparatorWebTypeProperties));
				lineSeparatorAbstractGeneration.AppendLine(EndUserControl());
				return lineSeparatorAbstractGeneration.ToString();
			}
			// A null result here, as with the confirm fragment, means the feature is off, so
			// callers must allow for a missing fragment.
			return null;
		}
		#endregion
	}
}
