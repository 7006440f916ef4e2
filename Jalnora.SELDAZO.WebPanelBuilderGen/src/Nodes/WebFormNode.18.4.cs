/*
 * Fills the abstract web form XML of a web panel node from the node's own state. The content
 * table's rows are rebuilt from the node's children, one row per child that can render itself. The
 * conditional-confirm text block is either replaced with the dialog control's markup or removed. A
 * pop-over check decides whether hidden items are generated. Each updater finds its placeholder
 * element by an XPath on the controlName attribute and raises WebPanelDesignerException when that
 * placeholder is missing, so the input document must already contain those placeholders.
 */
using System;
using System.Linq;
using System.Xml;
using System.Xml.XPath;
using System.Runtime.CompilerServices;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Architecture.UI.Framework.Services;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Messages;
using Artech.Common.Diagnostics;
using Jalnora.SELDAZO.WebPanelBuilderGen.WebPanelHelperClasses;
using System.Text;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Interop.PanelExporter;
using Jalnora.SELDAZO.Common.Helpers.PropertyLayoutTable;
using Artech.Genexus.Common;
using Artech.Common.Collections;
using Artech.Architecture.UI.Framework.References;
using Jalnora.SELDAZO.ObjectDesigner.RuleParser;
using Artech.Common.Helpers.Static;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Artech.Common;
using Artech.Architecture.Common.Entities;
using Artech.Udm.Framework;
using Artech.Genexus.Common.Entities;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.NodeNames;
using Artech.Architecture.UI.Framework.Diagnostics;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The attributes declare, by key, the controls, variables and events or subroutines this node
	// works with. Each one gives a visibility and a generated name, and methods are also marked as
	// Event or Subroutine. Several generated names contain an {InternalName} placeholder, and some
	// subroutine names are quoted strings such as 'U_OpenPage'. The key in the first argument is
	// what code like GetControl("ConditionalConfirmDialog") looks up, so renaming a key breaks
	// those lookups.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Generic, ControlVisibilityType_Enum.Public, "ContextHelpUserControl", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Generic, ControlVisibilityType_Enum.Public, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.Generic, ControlVisibilityType_Enum.Public, "K2BT_ConfirmDialog", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Generic, ControlVisibilityType_Enum.Public, "LineSeparatorUserControl", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Generic, ControlVisibilityType_Enum.Public, "PopOver_UC", true)]
	[ControlDef("ModalWindow", ControlType_Enum.Generic, ControlVisibilityType_Enum.Public, "K2BT_ModalWindow", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Generic, ControlVisibilityType_Enum.Public, "PopOver_WC", true)]
	[ControlDef("PopOverSection", ControlType_Enum.Generic, ControlVisibilityType_Enum.Public, "PopOver_Section", true)]
	[ControlDef("ModalWebComponent", ControlType_Enum.Generic, ControlVisibilityType_Enum.Public, "K2BT_ModalWindowComponent", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Protected, "WizardData", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Protected, "GridStateFilterValue", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Protected, "TrnContextAtt", false)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Protected, "GridStateKey", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.Protected, "SavedGridView", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Protected, "WizardItemIndex", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Protected, "WizardStepCompleted", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Protected, "WizardMainSDT", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Protected, "WizardItemInCollection", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Protected, "TrnContext", false)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Protected, "ConfirmMessage", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Protected, "ControlsListItem", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Protected, "ConfirmationRequired", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Protected, "ServerDateVariable", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Protected, "ServerNowVariable", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
	[VariableDef("Window", VariableVisibilityType_Enum.Protected, "Window", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.Protected, "Message", false)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Protected, "LineSeparatorControlsListItem", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Protected, "HttpRequest", false)]
	[VariableDef("Guid")]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Protected, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Protected, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Protected, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Protected, "GridColumnSelectedByDefault", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Protected, "GridColumn", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Protected, "ModalWindowOrigin", true)]
    [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Protected, "ModalEventReturnValues", true)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Protected, "ModalEventProgramName", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.Protected, "GridConfiguration", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Protected, "CurrentColumn", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Protected, "GridColumns", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Protected, "PopOverSelectedUrl", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Protected, "FoundColumn", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Protected, "AttributeName", true)]
	[VariableDef("Session")]
	[VariableDef("OutFile")]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Protected, "ColumnTitle", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Protected, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Protected, "PopOverControlsItem", true)]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "Refresh", false)]
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "Start", false)]
	[MethodDef("OpenPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_OpenPage'", false)]
	[MethodDef("StartPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_StartPage'", false)]
	[MethodDef("RefreshPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_RefreshPage'", false)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_WizardConfirm'", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "GlobalEvents.K2BT_ModalCancelled", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "PopOver_UC.ClearComponent", true)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "K2BT_ModalWindow.OnClose", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ConfirmYes'", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ConfirmNo'", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator
		, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {

		// NoInlining stops the JIT from inlining this method into its callers.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateChildrenContentAbstractForm(XmlDocument xmlDocument, WebFormPart webFormPart)
		{
			// The compiled expression is used for its Expression string in the lookup and is
			// passed whole to ReplaceChildNode, so both steps target the same ContentTable
			// element.
			XPathExpression xPathExpression = XPathExpression.Compile("//table[@controlName=\"ContentTable\"]");
			// Only the first matching table is filled; later tables with the same controlName are
			// left as they are.
			XmlNode x = xmlDocument.SelectSingleNode(xPathExpression.Expression);
			if (x == null)
			{
				// A web form without the ContentTable placeholder cannot be filled, so generation
				// stops here rather than producing a form with no content.
				throw new WebPanelDesignerException("The content table could not be found in the web form.");
			}
			StringBuilder stringBuilder = new StringBuilder();
			// Rows follow the order of Children, so reordering children reorders the table rows.
			foreach (BaseDesignerNode child in Children)
			{
				IAbstractWebFormGenerator generator = child as IAbstractWebFormGenerator;
				// Children that do not implement IAbstractWebFormGenerator contribute no row at
				// all, not even an empty one.
				if (generator == null)
				{
					continue;
				}
				// Each child gets its own row and single cell. For example, two generating
				// children whose output is A and B give "<tr><td>A</td></tr><tr><td>B</td></tr>".
				// A null result from a child appends nothing, which leaves an empty cell.
				stringBuilder.Append("<tr>");
				stringBuilder.Append("<td>");
				stringBuilder.Append(generator.GenerateAbstractWebForm(webFormPart));
				stringBuilder.Append("</td>");
				stringBuilder.Append("</tr>");
			}
			// Setting InnerXml discards every existing child of the table, including earlier rows.
			// With no generating children the table ends up empty. The combined markup must parse
			// as an XML fragment, or the setter throws an XmlException.
			x.InnerXml = stringBuilder.ToString();
			XmlExtensionMethods.ReplaceChildNode(xPathExpression, x, xmlDocument);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GenerateConditionalConfirmHiddenAbstractForm()
		{
			// A null return tells UpdateConditionalConfirmAbstractForm to drop the placeholder
			// instead of replacing it.
			if (!HasConditionalConfirm())
			{
				return null;
			}
			StringBuilder stringBuilder = new StringBuilder();
			// Looks up the control declared under the key ConditionalConfirmDialog and renders its
			// call markup for the abstract form.
			stringBuilder.Append(WebPanelHelper.ControlCallAbstractForm(this, GetControl("ConditionalConfirmDialog")));
			return stringBuilder.ToString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateConditionalConfirmAbstractForm(XmlDocument xmlDocument)
		{
			// The markup is built before the placeholder check, so both the removal branch and the
			// replacement branch see the same value.
			string value = GenerateConditionalConfirmHiddenAbstractForm();
			XPathExpression xPathExpression = XPathExpression.Compile("//textblock[@controlName=\"ConditionalConfirm\"]");
			// The placeholder must exist even when there is nothing to insert, so a form lacking
			// it fails whether or not a conditional confirm is present.
			if (xmlDocument.SelectNodes(xPathExpression.Expression).Count == 0)
			{
				throw new WebPanelDesignerException("The conditional confirm text block could not be found in the web form.");
			}
			// When there is no conditional confirm (null) or the markup is empty, the placeholder
			// text block is removed from the form.
			if (string.IsNullOrEmpty(value))
			{
				XmlExtensionMethods.RemoveChildNode(xPathExpression, xmlDocument);
				return;
			}
			XmlDocument xmlDocument2 = new XmlDocument();
			// LoadXml needs the markup to be a well-formed document with a single root element.
			// Text with several top-level elements or none throws an XmlException.
			xmlDocument2.LoadXml(value);
			// A node created in one XmlDocument cannot be inserted into another, so the root is
			// imported deeply (with all its descendants) into the target document first.
			XmlNode xmlNode = xmlDocument.ImportNode(xmlDocument2.DocumentElement, true);
			XmlExtensionMethods.ReplaceChildNode(xPathExpression, xmlNode, xmlDocument);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool ShouldGenerateHiddenItemsAbstractForm()
		{
			// Pop-over panels always generate hidden items. Other panels do so only when
			// ContainsSELDAZOControlWithAddItem is true, so the result is false only for a
			// non-pop-over panel with no such control.
			if (!IsPopOver())
			{
				return ContainsSELDAZOControlWithAddItem();
			}
			return true;
		}
	}
}
