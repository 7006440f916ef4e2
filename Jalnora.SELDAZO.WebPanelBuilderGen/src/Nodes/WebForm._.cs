/*
 * Fills a web form's XML template with abstract-form markup. Each Update method finds a
 * placeholder element by XPath on its controlName attribute and throws WebPanelDesignerException
 * if it is missing. It then either removes the placeholder or builds markup in a StringBuilder,
 * parses that into a temporary XmlDocument, imports the first child node and puts it in the
 * template. ContentTable receives one wrapped block per generator child in Nodes.
 * ConditionalConfirm and HiddenItems are replaced or dropped depending on HasConditionalConfirm
 * and AddContextualHelpControl, and each entry of htmlFormSections is appended under the
 * document's first child.
 */
#region Using directives
using System.Text;
using System.Xml;

using Artech.Common.Helpers;
using Artech.Genexus.Common;
using Artech.Genexus;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Types;
using Artech.Udm.Framework;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.Layout;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using System.Linq;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Jalnora.SELDAZO.ObjectDesigner.TypeConverters;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Common;
using Artech.Genexus.Common.Helpers;
using LanviRa.Resources;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using System.Xml.XPath;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using System.Runtime.CompilerServices;
#endregion

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The control, method and variable names declared in these attributes are the keys later
	// passed to ControlNameAsHTMLId, Property_DefaultVariableName and Property_DefaultMethodName,
	// for example TableConditionalConfirm, ConfirmMessage and ConfirmYes in the confirm markup.
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.HTML_DIV, ControlVisibilityType_Enum.VisibleInvisible, "Section_CondConf_Dialog_Inner", true)]
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.HTML_DIV, ControlVisibilityType_Enum.VisibleInvisible, "TableConditionalConfirm", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.HTML_DIV, ControlVisibilityType_Enum.VisibleInvisible, "LineSeparatorUserControl", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.HTML_DIV, ControlVisibilityType_Enum.VisibleInvisible, "ContextHelpUserControl", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Client, MethodVisibilityType_Enum.PublicNotImplementedInUserControl, @"PopOver_UC.ClearComponent", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Client, MethodVisibilityType_Enum.Protected, @"GlobalEvents.K2B_WizardConfirm", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.PrivateNotImplemented, @"'U_WizardConfirm'", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Client, MethodVisibilityType_Enum.PublicNotImplementedInUserControl, @"PopOver_UC.ActivateComponent", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.HTML_DIV, ControlVisibilityType_Enum.VisibleInvisible, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.HTML_DIV, ControlVisibilityType_Enum.VisibleInvisible, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("PopOverSection", ControlType_Enum.HTML_DIV, ControlVisibilityType_Enum.VisibleInvisible, "PopOver_Section", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.HTML_DIV, ControlVisibilityType_Enum.VisibleInvisible, "PopOver_WC", true)]
	[ControlDef("ButtonConfirmYes", ControlType_Enum.HTML_DIV, ControlVisibilityType_Enum.VisibleInvisible, "I_ButtonConfirmYes", true)]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.HTML_DIV, ControlVisibilityType_Enum.VisibleInvisible, "I_ButtonConfirmNo", true)]
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.HTML_DIV, ControlVisibilityType_Enum.VisibleInvisible, "Section_CondConf_Dialog", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.HTML_DIV, ControlVisibilityType_Enum.VisibleInvisible, "PopOver_UC", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Client, MethodVisibilityType_Enum.Protected, @"'ConfirmYes'", true)]
	[MethodDef("StartPage", MethodType_Enum.Event, MethodVisibilityType_Enum.PrivateNotImplemented, @"'U_StartPage'", false)]
	[MethodDef("RefreshPage", MethodType_Enum.Event, MethodVisibilityType_Enum.PrivateNotImplemented, @"'U_RefreshPage'", false)]
	[MethodDef("ConfirmNo", MethodType_Enum.Client, MethodVisibilityType_Enum.Protected, @"'ConfirmNo'", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Protected, "TrnContextAtt", false)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Protected, "GridStateKey", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Protected, "TrnContext", false)]
	[VariableDef("Window", VariableVisibilityType_Enum.Protected, "Window", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.Protected, "Message", false)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Protected, "WizardData", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Protected, "WizardStepCompleted", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Protected, "ServerNowVariable", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Protected, "GridStateFilterValue", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Protected, "ServerDateVariable", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Protected, "ConfirmMessage", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Protected, "ControlsListItem", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Protected, "HttpRequest", false)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Protected, "LineSeparatorControlsListItem", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Protected, "GridColumn", true)]
	[VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.Protected, "K2BFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Protected, "GridColumnSelectedByDefault", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Protected, "AttributeName", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Protected, "ColumnTitle", true)]
	[VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Protected, "K2BFilterValuesSDTItem_{InternalName}", true)]
	[MethodDef("Refresh", MethodType_Enum.Client, MethodVisibilityType_Enum.PublicNotImplementedInUserControl, @"Refresh", false)]
	[MethodDef("OpenPage", MethodType_Enum.Event, MethodVisibilityType_Enum.PrivateNotImplemented, @"'U_OpenPage'", false)]
	[MethodDef("Start", MethodType_Enum.Client, MethodVisibilityType_Enum.PublicNotImplementedInUserControl, "Start", false)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Protected, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Protected, "ConfirmationRequired", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Protected, "WizardItemIndex", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Protected, "WizardMainSDT", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Protected, "WizardItemInCollection", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Protected, "PopOverControls", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Protected, "GridColumns", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Protected, "CurrentColumn", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Protected, "FoundColumn", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Protected, "PopOverControlsItem", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Protected, "PopOverSelectedUrl", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		
		#region Private methods

		// Replaces the inner XML of the first ContentTable table with the output of every child
		// node that implements IAbstractWebFormGenerator, in Nodes order. Other children are
		// skipped, so with no generator children the table is emptied. For example, two generator
		// children produce two wrapped blocks, one after the other.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateChildrenContentAbstractForm(XmlDocument xmlDocument, WebFormPart webFormPart)
		{
			XPathExpression xpathExpr = null;
			XmlNode contentTable = null;

			StringBuilder childrenConf;

			// The loop body runs once: every path ends in either a throw or the break after the
			// table is filled.
			while (true)
			{
				xpathExpr = xpathExpr = xmlDocument.CreateNavigator().Compile("//table[@controlName=\"ContentTable\"]");
				// The "//" expression searches the whole document, and SelectSingleNode returns
				// only the first matching table in document order.
				contentTable = xmlDocument.SelectSingleNode(xpathExpr.Expression);

				if (contentTable == null)
				{
					// Without this check, the assignment to InnerXml further down would fail on a
					// null node.
					throw new WebPanelDesignerException("Error while processing UpdateChildrenContentAbstractForm(). HTML for children not found.");
				}
				else
				{
					childrenConf = new StringBuilder();
				}

				foreach (BaseDesignerNode child in Nodes)
				{
					if (child is IAbstractWebFormGenerator)
					{
						// Each child's rules are nested inside the container markup, which in turn
						// sits inside the table markup. The end strings are appended in reverse
						// order so that each start is closed by its matching end.
						childrenConf.Append(ContentTableStart);
						childrenConf.Append(ContentAbstractFormContainerStart);
						childrenConf.Append((child as IAbstractWebFormGenerator).GenerateRulesAbstractForm(webFormPart));
						childrenConf.Append(ContentAbstractFormContainerEnd);
						childrenConf.Append(ContentTableEnd);
					}
				}

				// Assigning InnerXml parses the whole concatenated string and replaces all
				// existing children of the table, so the fragment must be well-formed XML or the
				// assignment throws XmlException.
				contentTable.InnerXml = childrenConf.ToString();
				break;
			}


		}

		/// <summary>
		/// Generates the contents of the hidden div of a conditional confirm.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GenerateConditionalConfirmHiddenAbstractForm()
		{
			// A null return means there is no conditional confirm, and
			// UpdateConditionalConfirmAbstractForm then removes its placeholder.
			if (HasConditionalConfirm())
			{
				// Get settings, but currently not used.
				WebPanelDesignerSettings settings = Part.GetSettingsProperties<WebPanelDesignerSettings>();
				StringBuilder confirmHtml = new StringBuilder();


				// ConditionalConfirmHtml uses positional placeholders filled in argument order:
				// {0} to {2} are the table and dialog ids, {3} is the ConfirmMessage variable, {4}
				// to {6} are the actions table and button ids, and {7} and {8} are the ConfirmYes
				// and ConfirmNo method names. Reordering these arguments changes which value lands
				// where.
				confirmHtml.AppendFormat(ConditionalConfirmHtml,
					ControlNameAsHTMLId("TableConditionalConfirm"),
					ControlNameAsHTMLId("Section_CondConf_Dialog"),
					ControlNameAsHTMLId("Section_CondConf_DialogInner"),
					Property_DefaultVariableName("ConfirmMessage"),
					ControlNameAsHTMLId("Confirm_Hidden_ActionsTable"),
					ControlNameAsHTMLId("ButtonConfirmYes"),
					ControlNameAsHTMLId("ButtonConfirmNo"),
					Property_DefaultMethodName("ConfirmYes"),
					Property_DefaultMethodName("ConfirmNo")
				);

				return confirmHtml.ToString();
			}

			return null;
		}

		/// <summary>
		/// Updates the contents of the conditional confirm dialog.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateConditionalConfirmAbstractForm(XmlDocument xmlDocument)
		{
			// The markup is built before the template lookup, but the lookup below runs either
			// way, so a missing placeholder throws even when no confirm is needed.
			string confirmHTML = GenerateConditionalConfirmHiddenAbstractForm();

			XPathExpression xpathExpr = null;
			XmlDocument xmlConfirm = null;
			XmlNode confirmNode = null;

			// This loop also runs once; each branch either breaks or throws.
			while (true)
			{
				xpathExpr = xmlDocument.CreateNavigator().Compile("//textblock[@controlName=\"ConditionalConfirm\"]");

				XmlNode confirmTemplateNode = xmlDocument.SelectSingleNode(xpathExpr.Expression);

				if (confirmTemplateNode == null)
				{
					throw new WebPanelDesignerException("Error while processing UpdateConditionalConfirmAbstractForm(). Confirmation HTML not found.");
				}

				// A null or empty result removes the placeholder, so no empty textblock remains in
				// the form.
				if (string.IsNullOrEmpty(confirmHTML))
				{
					confirmTemplateNode.ParentNode.RemoveChild(confirmTemplateNode);
					break;
				}
				else
				{
					xmlConfirm = new XmlDocument();
				}

				// The confirm markup is parsed in its own document, so it must have a single root
				// element or this assignment throws XmlException.
				xmlConfirm.InnerXml = confirmHTML;
				// ImportNode with deep set to true copies the parsed element and its whole subtree
				// into xmlDocument. A node owned by another document cannot be inserted directly.
				confirmNode = xmlDocument.ImportNode(xmlConfirm.ChildNodes[0], true);

				// ReplaceChild puts the dialog exactly where the placeholder textblock was,
				// keeping its position among its siblings.
				confirmTemplateNode.ParentNode.ReplaceChild(confirmNode, confirmTemplateNode);
				break;
			}
		}

		/// <summary>
		/// Returns <see langword="true"/> if hidden items and widgets (controls outside of content table) should be generated as HTML.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool ShouldGenerateHiddenItemsAbstractForm()
		{
			// The only criterion is whether the contextual help control is added, so hidden items
			// exist only together with the pop-over controls.
			return AddContextualHelpControl();
		}

		/// <summary>
		/// Updates the contents of the hidden items and widgets (controls outside of content table).
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateHiddenItemsAbstractForm(XmlDocument xmlDocument)
		{
			XPathExpression xpathExpr = null;

			StringBuilder bottomConf;
			XmlDocument bottomDoc;
			XmlNode bottomNode;

			while (true)
			{
				// The lookup happens before the decision to generate, so the HiddenItems textblock
				// must exist in the template even when it ends up removed.
				xpathExpr = xmlDocument.CreateNavigator().Compile("//textblock[@controlName=\"HiddenItems\"]");
				XmlNode bottomContainer = xmlDocument.SelectSingleNode(xpathExpr.Expression);

				if (bottomContainer == null)
				{
					throw new WebPanelDesignerException("Error while processing UpdateHiddenItemsAbstractForm(). HTML container item not found.");
				}

				// If nothing hidden is needed, the placeholder is removed and the method stops
				// without building any markup.
				if (!ShouldGenerateHiddenItemsAbstractForm())
				{
					bottomContainer.ParentNode.RemoveChild(bottomContainer);
					break;
				}
				else
				{
					bottomConf = new StringBuilder();
				}

				// The line-separator and context-help container is always written first, through
				// GetHiddenControl with the LanviRaTable_Invisible argument.
				bottomConf.Append(GetHiddenControl(ControlNameAsHTMLId("Table_LineSeparator_ContextHelp_Container"), "LanviRaTable_Invisible"));

				// Because this branch is reached only after ShouldGenerateHiddenItemsAbstractForm
				// returned true, the pop-over controls are appended whenever
				// AddContextualHelpControl gives the same answer on both calls.
				if (AddContextualHelpControl())
				{
					bottomConf.Append(GetAbstractPopOverControls());
				}

				// HiddenItemsStart is appended after the container and the pop-over markup, so it
				// ends the concatenated string.
				bottomConf.Append(HiddenItemsStart);

				bottomDoc = new XmlDocument();
				// The concatenation of container, pop-over markup and HiddenItemsStart must parse
				// as one document with a single root element, or this assignment throws
				// XmlException.
				bottomDoc.InnerXml = bottomConf.ToString();
				// Only the first child node of the parsed document is imported and used to replace
				// the placeholder.
				bottomNode = xmlDocument.ImportNode(bottomDoc.ChildNodes[0], true);

				bottomContainer.ParentNode.ReplaceChild(bottomNode, bottomContainer);
				break;
			}
		}
		#endregion

		#region Generation methods
		#region Abstract form methods		
		

		// Appends each string in htmlFormSections, in collection order, as the new last child of
		// the template's first node. An empty collection leaves the document unchanged.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateHtmlFormSections(XmlDocument xmlDocument)
		{
			XmlNode appendChild;
			foreach (string section in htmlFormSections)
			{
				XmlDocument xmlDocumentSection = new XmlDocument();
				// Each section is parsed in its own document, so each string must be well-formed
				// XML with one root element.
				xmlDocumentSection.InnerXml = section;
				appendChild = xmlDocument.ImportNode(xmlDocumentSection.ChildNodes[0], true);
				// Appending under FirstChild rather than replacing a placeholder means repeated
				// calls add the sections again.
				xmlDocument.FirstChild.AppendChild(appendChild);
			}
		}
		#endregion
		#endregion
	}
}
