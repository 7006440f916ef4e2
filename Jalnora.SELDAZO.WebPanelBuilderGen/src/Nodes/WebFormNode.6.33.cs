/*
 * Fills placeholder elements in an abstract web form XmlDocument with generated markup. Each
 * Update method finds its placeholder by controlName: the ContentTable table, or the
 * ConditionalConfirm and HiddenItems text blocks. If the placeholder is absent, the method throws
 * WebPanelDesignerException with Messages.CouldNotFindTag. Otherwise it either swaps in new markup
 * or, when there is nothing to generate, passes the compiled expression to Evaluate with no
 * replacement node. The markup comes from executable child nodes, the conditional-confirm dialog
 * template, and the invisible container plus pop-over controls. String fragments are parsed into a
 * scratch XmlDocument and deep-imported before insertion, and stored HTML form sections are
 * appended to the root element.
 */
using System.Drawing.Design;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Xml.XPath;
using Artech.Architecture.UI.Framework.Designer;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Collections;
using Artech.Common.Framework;
using Artech.Common.Framework.Audit;
using Artech.Common.Helpers;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDPanel;
using Jalnora.SELDAZO.Cloud.Gam.Entities;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeEditor;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CodeParser;
using Jalnora.SELDAZO.Common.CodeParser.Synthax;
using Jalnora.SELDAZO.Common.CodeParser.Synthax.ExternalCode;
using Jalnora.SELDAZO.Common.FormProcessor;
using Jalnora.SELDAZO.Common.FormProcessor.SelectElement;
using Jalnora.SELDAZO.Common.Generator;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.WebPopup;
using Jalnora.SELDAZO.Packages.Editors.UI.Editors.Attributes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Controls;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Controls.AbstractControls;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Controls.AbstractControls.Decorators;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Controls.Filter;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Controls.Filter.FilterItems;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Recommendations;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Recommendations.Exclusions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.Properties.TypeConverters;
using Jalnora.SELDAZO.WebPanelBuilderGen.Utils;
using Jalnora.SELDAZO.WorkingSet;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// In several attributes the first argument differs from the third, e.g. ControlDef
	// ButtonConfirmYes with I_ButtonConfirmYes, or PopOverUserControlName with PopOver_UC; the
	// lookups later in this file pass the first value.
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Private, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, "PopOverControlsItem", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, "PopOverSelectedUrl", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.Private, "SavedGridView", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn", true)]
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.SimpleSubroutine, "Start", false)]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.SimpleSubroutine, "Refresh", false)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.UserAvailable, "ControlsList", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.UserAvailable, "LineSeparatorControlsList", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Private, "HttpRequest", false)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.UserAvailable, "ConfirmationSubId", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.UserAvailable, "ActivityList", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.UserAvailable, "ActivityListItem", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.UserAvailable, "GridState", true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt", false)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.UserAvailable, "InCollection", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.UserAvailable, "MultiRowCurrentIndex", true)]
	[VariableDef("Window", VariableVisibilityType_Enum.Private, "Window", false)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.Private, "Message", false)]
	[MethodDef("OpenPage", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.AvailableToSDK, "'U_OpenPage'", false)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.SimpleSubroutine, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.SimpleSubroutine, "PopOver_UC.ClearComponent", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.AvailableToSDK, "'U_WizardConfirm'", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'ConfirmNo'", true)]
	[MethodDef("StartPage", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.AvailableToSDK, "'U_StartPage'", false)]
	[MethodDef("RefreshPage", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.AvailableToSDK, "'U_RefreshPage'", false)]
	[MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'ConfirmYes'", true)]
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[ControlDef("Section_CondConf_Dialog", default(ControlType_Enum), ControlVisibilityType_Enum.Public, "Section_CondConf_Dialog", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", default(ControlType_Enum), ControlVisibilityType_Enum.Public, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("Section_CondConf_DialogInner", default(ControlType_Enum), ControlVisibilityType_Enum.Public, "Section_CondConf_Dialog_Inner", true)]
	[ControlDef("PopOverSection", default(ControlType_Enum), ControlVisibilityType_Enum.Public, "PopOver_Section", true)]
	[ControlDef("ContextHelpUserControl", default(ControlType_Enum), ControlVisibilityType_Enum.Public, "ContextHelpUserControl", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", default(ControlType_Enum), ControlVisibilityType_Enum.Public, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("LineSeparatorUserControl", default(ControlType_Enum), ControlVisibilityType_Enum.Public, "LineSeparatorUserControl", true)]
	[ControlDef("TableConditionalConfirm", default(ControlType_Enum), ControlVisibilityType_Enum.Public, "TableConditionalConfirm", true)]
	[ControlDef("ButtonConfirmNo", default(ControlType_Enum), ControlVisibilityType_Enum.Public, "I_ButtonConfirmNo", true)]
	[ControlDef("ButtonConfirmYes", default(ControlType_Enum), ControlVisibilityType_Enum.Public, "I_ButtonConfirmYes", true)]
	[ControlDef("PopOverWebComponent", default(ControlType_Enum), ControlVisibilityType_Enum.Public, "PopOver_WC", true)]
	[ControlDef("PopOverUserControlName", default(ControlType_Enum), ControlVisibilityType_Enum.Public, "PopOver_UC", true)]
	public partial class WebFormNode : BaseDesignerRootNode,
		IForm,
		IVariablesGenerator,
		IMethodsGenerator,
		IWebFormGenerator,
		IRulesGenerator,
		IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator,
		INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator
	{
		// Fills the ContentTable placeholder with the output of every executable child node that
		// implements IAbstractWebFormGenerator, in the order GetExecutableNodes yields them; other
		// children contribute nothing. NoInlining keeps this and the following methods as separate
		// stack frames.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateChildrenContentAbstractForm(XmlDocument xmlDocument, WebFormPart webFormPart)
		{
			// The compiled expression is kept for the ReplaceWith call at the end, while the
			// lookup uses only its Expression string; if several tables carry this controlName,
			// SelectSingleNode takes the first in document order.
			XPathExpression xpathExpression = xmlDocument.CreateNavigator().Compile("//table[@controlName=\"ContentTable\"]");
			XmlNode xmlNode = xmlDocument.SelectSingleNode(xpathExpression.Expression);
			if (xmlNode == null)
			{
				throw new WebPanelDesignerException(Messages.CouldNotFindTag("ContentTable"));
			}
			StringBuilder stringBuilder = new StringBuilder();
			// Every child gets the same webFormPart, and the results are joined with no separator,
			// so each fragment must be complete XML for the InnerXml assignment to parse. For
			// example, fragments "<a/>" and "<b/>" give "<a/><b/>", leaving the table with two
			// child elements; if no child contributes, the string is empty and the table is left
			// with no children.
			foreach (BaseDesignerNode designerNode in GetExecutableNodes())
			{
				if (designerNode is IAbstractWebFormGenerator)
				{
					stringBuilder.Append((designerNode as IAbstractWebFormGenerator).UpdateWebFormPart(webFormPart));
				}
			}
			// Setting InnerXml replaces all existing children of the table with the parsed
			// children's markup, so it is stored as XML elements, not as text.
			xmlNode.InnerXml = stringBuilder.ToString();
			// ReplaceWith receives the node after it has been filled in place, together with the
			// same expression that located it.
			xpathExpression.ReplaceWith(xmlNode, xmlDocument);
		}

		// Returns the conditional-confirm dialog markup, or null when HasConditionalConfirm is
		// false; UpdateConditionalConfirmAbstractForm reads that null as "no dialog" and skips the
		// replacement.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GenerateConditionalConfirmHiddenAbstractForm()
		{
			if (HasConditionalConfirm())
			{
				((FormDesignerPart)WebPanel).GetSettingsProperties<WebPanelDesignerSettings>();
				StringBuilder contentStringBuilder = new StringBuilder();

				// TableConditionalConfirm_Open writes into contentStringBuilder. The string keys
				// match the first arguments of this class's ControlDef, VariableDef and MethodDef
				// attributes: the dialog's tables and buttons, the ConfirmMessage variable, and
				// the ConfirmYes and ConfirmNo events.
				Jalnora.SELDAZO.ObjectDesigner.Utils.AbstractTemplateHelper.TableConditionalConfirm_Open(
					contentStringBuilder,
					gp("TableConditionalConfirm"),
					gp("Section_CondConf_Dialog"),
					gp("Section_CondConf_DialogInner"),
					GetProperty("ConfirmMessage"),
					gp("Confirm_Hidden_ActionsTable"),
					gp("ButtonConfirmYes"),
					gp("ButtonConfirmNo"),
					GetMethod("ConfirmYes"),
					GetMethod("ConfirmNo"));

				return contentStringBuilder.ToString();
			}
			return null;
		}

		// Replaces the ConditionalConfirm text-block placeholder with the dialog markup from
		// GenerateConditionalConfirmHiddenAbstractForm, or evaluates the expression without
		// replacement when no dialog is needed.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateConditionalConfirmAbstractForm(XmlDocument xmlDocument)
		{
			XPathExpression xpathExpression = xmlDocument.CreateNavigator().Compile("//textblock[@controlName=\"ConditionalConfirm\"]");
			// The markup is built before the placeholder check, so the template runs even when the
			// method then throws for a missing tag.
			string contentString = GenerateConditionalConfirmHiddenAbstractForm();

			if (xmlDocument.SelectNodes(xpathExpression.Expression).Count == 0)
			{
				throw new WebPanelDesignerException(Messages.CouldNotFindTag("ConditionalConfirm"));
			}

			if (contentString != null)
			{
				// The markup is loaded as a whole document, so it must have exactly one root
				// element; malformed markup surfaces as an XmlException from the InnerXml setter.
				XmlDocument auxXmlDoc = new XmlDocument();
				auxXmlDoc.InnerXml = contentString;

				// A deep ImportNode copies the root and all its descendants into xmlDocument,
				// because a node owned by auxXmlDoc cannot be inserted into another document
				// directly.
				XmlNode xmlNode = xmlDocument.ImportNode(auxXmlDoc.DocumentElement, true);
				xpathExpression.ReplaceWith(xmlNode, xmlDocument);
			}
			else
			{
				// No dialog: the same compiled expression goes to Evaluate instead, with no
				// replacement node.
				xpathExpression.Evaluate(xmlDocument);
			}
		}

		// The single gate for hidden items; it returns true only when pop-over controls exist, so
		// the container table is emitted only alongside pop-overs.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool ShouldGenerateHiddenItemsAbstractForm()
		{
			return HasPopOverControls();
		}

		// Replaces the HiddenItems text-block placeholder with an invisible container table
		// followed by the pop-over controls markup.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateHiddenItemsAbstractForm(XmlDocument xmlDocument)
		{
			XPathExpression xpathExpression = xmlDocument.CreateNavigator().Compile("//textblock[@controlName=\"HiddenItems\"]");
			// The placeholder is required even when nothing will be generated, because this check
			// runs before the gate.
			if (xmlDocument.SelectNodes(xpathExpression.Expression).Count <= 0)
			{
				throw new WebPanelDesignerException(Messages.CouldNotFindTag("HiddenItems"));
			}

			if (!ShouldGenerateHiddenItemsAbstractForm())
			{
				xpathExpression.Evaluate(xmlDocument);
				return;
			}
			StringBuilder stringBuilder = new StringBuilder();
			// The container table comes first, wrapped with the LanviRaTable_Invisible class, and
			// the pop-over markup follows it.
			stringBuilder.Append(ControlUtils.WrapInTable(gp("Table_LineSeparator_ContextHelp_Container"), "LanviRaTable_Invisible"));
			if (HasPopOverControls())
			{
				stringBuilder.Append(GetAbstractPopOverControls());
			}
			XmlDocument auxXmlDoc = new XmlDocument();
			// The whole builder is parsed as one document, so the container and pop-over markup
			// together must form a single root element; only DocumentElement is imported.
			auxXmlDoc.InnerXml = stringBuilder.ToString();
			XmlNode xmlNode = xmlDocument.ImportNode(auxXmlDoc.DocumentElement, true);
			xpathExpression.ReplaceWith(xmlNode, xmlDocument);
		}

		// Appends each stored section string, in enumeration order, as a new last child of the
		// root element of xmlDocument; an empty collection leaves the document unchanged.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateHtmlFormSections(XmlDocument xmlDocument)
		{
			foreach (string htmlSection in htmlFormSections)
			{
				XmlDocument auxDocument = new XmlDocument();
				XmlNode mainNode;

				// Each section is parsed on its own and must be a well-formed single-root
				// document. An XmlException on one section stops the loop, and the sections
				// already appended stay in the document.
				auxDocument.InnerXml = htmlSection;
				mainNode = xmlDocument.ImportNode(auxDocument.DocumentElement, true);
				xmlDocument.DocumentElement.AppendChild(mainNode);
			}
		}
	}
}
