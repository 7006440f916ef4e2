/*
 * Builds the abstract web form XML for a WebForm designer node. GetAbstractWebForm recreates two
 * per-call lists, loads the abstract XML from the part's model, and runs a fixed sequence of
 * passes that each change the same XmlDocument in place before serializing it. The hidden-items
 * pass either deletes the HiddenItems textblock or swaps it for a table built from generated
 * line-separator markup. The sections pass appends each string in htmlFormSections under the root
 * element. Each fragment is parsed in its own XmlDocument and then imported, because a node owned
 * by one document cannot be inserted into another.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using LanviRa.Utils;
	using System;
	using System.Collections.Generic;
	using System.Windows.Forms;
	using System.Linq;
	using System.Runtime.CompilerServices;
	using System.Xml;
	using System.Xml.XPath;
	using System.Text;
	using Jalnora.Architecture.Common.Objects;
	using Jalnora.Common.Helpers;
	using Jalnora.Common.Helpers.Encoding;
	using Jalnora.Common.Helpers.IO;
	using Jalnora.Common.Helpers.Reflection;
	using Jalnora.Common.Helpers.Structure;
	using Jalnora.Common.Helpers.Text;
	using Jalnora.Common.Structure;
	using Jalnora.Genexus.Common;
	using Jalnora.Genexus.Common.Nodes;
	using Jalnora.Genexus.Common.Parts;
	using Jalnora.Genexus.Common.Parts.Code;
	using Jalnora.Genexus.Common.Parts.Attributes;
	using Jalnora.Genexus.Common.Parts.WebForm;
	using Jalnora.Genexus.Common.Objects;
	using Entities = Jalnora.Genexus.Common.Entities;
	using Jalnora.Genexus.Common.Collections;
	using Jalnora.Genexus.Common.Expr.Visitors;
	using Properties = Jalnora.Common.Properties;
	using UI = Jalnora.Common.UI;
	
	using Jalnora.SELDAZO.ObjectDesigner.Helpers;
	using static Jalnora.SELDAZO.ObjectDesigner.Helpers.KBInternalNames;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.Language;
	using Jalnora.SELDAZO.ObjectDesigner.Language.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Jalnora.SELDAZO.ObjectDesigner.UDM.ControlGeneration;
	using Jalnora.SELDAZO.ObjectDesigner.UDM.Refactor;
	using Jalnora.SELDAZO.ObjectDesigner.Commands;
	using Jalnora.SELDAZO.ObjectDesigner.Exception;
	using Jalnora.SELDAZO.ObjectDesigner.UDM.OEHookInteropTypes;
	using Jalnora.SELDAZO.ObjectDesigner.Utils;
	using UDMTypes = Jalnora.SELDAZO.ObjectDesigner.UDM.UDMTypes;
	
	using Jalnora.SELDAZO.Common.Components.OEHook.Types;
	using Jalnora.SELDAZO.Common.Components.OEHook.Types.Objects;
	using LanviRa.Resources;
	using Jalnora.GXplorer.Common;
	using WebPanelBuilderGen = Jalnora.SELDAZO.WebPanelBuilderGen;
	using WebPanelBuilderGen.Helpers;
	using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
	using Jalnora.SELDAZO.WebPanelBuilderGen.GridControl;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
	using IHTMLFormProcessor = Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.IHTMLFormProcessor;
	
	// Each VariableDef, MethodDef and ControlDef attribute declares a named variable, method or
	// control with its kind, visibility and target name; some target names embed an {InternalName}
	// placeholder.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible=false, CaptionProperties="Title")]
	[VariableDef("Window", VariableVisibilityType_Enum.Parm, "Window", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.Parm, "Message", false)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.ReadWrite, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.ReadWrite, "InCollection", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Parm, "TrnContext", false)]
	[VariableDef("GridState", VariableVisibilityType_Enum.ReadWrite, "GridState", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Parm, "GridStateFilterValue", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Parm, "TrnContextAtt", false)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Parm, "GridStateKey", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Parm, "HttpRequest", false)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Parm, "ConfirmationRequired", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.ReadWrite, "ActivityListItem", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Parm, "ConfirmMessage", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.ReadWrite, "ConfirmationSubId", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.ReadWrite, "ActivityList", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.ReadWrite, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Parm, "LineSeparatorControlsListItem", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.ReadWrite, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Parm, "ControlsListItem", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Parm, "ServerDateVariable", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Parm, "GridColumn", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Parm, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Parm, "ColumnTitle", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Parm, "GridColumnSelectedByDefault", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Parm, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "Refresh", false)]
	[MethodDef("OpenPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_OpenPage'", false)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Parm, "MultipleFilterItem_{InternalName}", true)]
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "Start", false)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Parm, "AttributeName", true)]
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.HtmlTag, ControlVisibilityType_Enum.None, "Section_CondConf_Dialog", true)]
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.HtmlTag, ControlVisibilityType_Enum.None, "Section_CondConf_Dialog_Inner", true)]
	[ControlDef("ButtonConfirmYes", ControlType_Enum.HtmlTag, ControlVisibilityType_Enum.None, "I_ButtonConfirmYes", true)]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.HtmlTag, ControlVisibilityType_Enum.None, "I_ButtonConfirmNo", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.HtmlTag, ControlVisibilityType_Enum.None, "Confirm_Hidden_ActionsTable", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Parm, "WizardStepCompleted", true)]
	[MethodDef("StartPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_StartPage'", false)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Parm, "WizardMainSDT", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Parm, "ServerNowVariable", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Parm, "WizardData", true)]
	[MethodDef("RefreshPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_RefreshPage'", false)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Parm, "WizardItemInCollection", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.HtmlTag, ControlVisibilityType_Enum.None, "Table_LineSeparator_ContextHelp_Container", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Parm, "GridColumns", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.HtmlTag, ControlVisibilityType_Enum.None, "ContextHelpUserControl", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Parm, "CurrentColumn", true)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.HtmlTag, ControlVisibilityType_Enum.None, "TableConditionalConfirm", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_WizardConfirm'", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Parm, "WizardItemIndex", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.HtmlTag, ControlVisibilityType_Enum.None, "LineSeparatorUserControl", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Parm, "FoundColumn", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator

	{
		// Replaces the HiddenItems textblock with a table that wraps the line-separator markup, or
		// removes the textblock when there is no markup. If the textblock is missing, the method
		// throws, so the form must always contain it.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateHiddenItemsAbstractForm(XmlDocument xmlDocument)
		{
			string lineSep;
			XPathExpression hiddenItemsTableXPath;
			StringBuilder sb;
			XmlDocument auxXmlDocument;
			XmlNode hiddenItemsNode;
			// The markup is produced before anything is checked, because its emptiness decides
			// between replacing and removing the node.
			lineSep = GenerateLineSeparatorHiddenAbstractForm();
			hiddenItemsTableXPath = XmlExpressions.CompiledXPathExpression("//textblock[@controlName=\"HiddenItems\"]");

			// The query uses the expression's string, not the compiled object. No match throws
			// WebPanelDesignerException. Several matches are not rejected here.
			if (xmlDocument.SelectNodes(hiddenItemsTableXPath.Expression).Count == 0)
			{
				throw new WebPanelDesignerException("Hidden Items control not found");
			}

			// Null or empty markup, for example "", means there is nothing to show. The textblock
			// is removed and no table is built.
			if (String.IsNullOrEmpty(lineSep))
			{
				RemoveNode(hiddenItemsTableXPath, xmlDocument);
				return;
			}

			// The string is the opening text returned for the
			// Table_LineSeparator_ContextHelp_Container control, then the separator markup, then
			// the closing table text. Together they must form one well-formed element, or LoadXml
			// throws XmlException.
			sb = new StringBuilder();
			sb.Append(this.GetAttributeValueString("Table_LineSeparator_ContextHelp_Container", "LanviRaTable_Invisible"));
			sb.Append(lineSep);
			sb.Append(GetCloseTableString());

			auxXmlDocument = new XmlDocument();
			// Setting the resolver to null stops LoadXml from fetching any external DTDs or
			// entities that the generated markup refers to.
			auxXmlDocument.XmlResolver = null;
			auxXmlDocument.LoadXml(sb.ToString());
			// The deep import copies the parsed table and its whole subtree into xmlDocument, so
			// it can replace the textblock there.
			hiddenItemsNode = xmlDocument.ImportNode(auxXmlDocument.DocumentElement, true);
			ReplaceNode(hiddenItemsTableXPath, hiddenItemsNode, xmlDocument);
		}

		// Appends each string in htmlFormSections, in list order, as the last child of the root
		// element. An empty list leaves the document unchanged.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateHtmlFormSections(XmlDocument xmlDocument)
		{
			XmlDocument sectionDocument;
			XmlNode sectionNode;
			foreach (string section in htmlFormSections)
			{
				// Every entry must be a single-rooted XML fragment. A malformed entry throws
				// XmlException, and the entries before it stay appended.
				sectionDocument = new XmlDocument();
				// External resolution is turned off for each fragment, as for the hidden-items
				// table.
				sectionDocument.XmlResolver = null;
				sectionDocument.LoadXml(section);
				sectionNode = xmlDocument.ImportNode(sectionDocument.DocumentElement, true);
				xmlDocument.DocumentElement.AppendChild(sectionNode);
			}
		}

		// Entry point that turns the part's model into the final abstract form string. The passes
		// share xmlDocument and the two lists, so they must run in this order on each call.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			// Both lists get new instances on every call, so entries left from an earlier form do
			// not leak into this one.
			NonDeletableTables = new List<String>();
			htmlFormSections = new List<String>();
			// All later passes work on this one document. None of them returns a new one.
			XmlDocument xmlDocument = GetAbstractXML(webFormPart.Model);

			UpdateTitleAbstractForm(xmlDocument);
			UpdateErrorViewerAbstractForm(xmlDocument);
			// Takes the part as well as the document, unlike the passes around it.
			UpdateChildrenContentAbstractForm(xmlDocument, webFormPart);
			// Can throw if the HiddenItems textblock is missing, which aborts the whole form
			// before any later pass runs.
			UpdateHiddenItemsAbstractForm(xmlDocument);
			UpdateConditionalConfirmAbstractForm(xmlDocument);
			// Runs after the content passes, so the fragments appended here end up after the
			// children the root already has.
			UpdateHtmlFormSections(xmlDocument);
			// The three cleanup passes come after every insertion, so content added by the earlier
			// passes is also subject to them.
			CleanupDisposableCells(xmlDocument);
			CleanupEmptyRows(xmlDocument);
			CleanupRedundantTables(xmlDocument);
			// OuterXml serializes the whole document, including its root element, as one string.
			return xmlDocument.OuterXml;
		}
	}
}
