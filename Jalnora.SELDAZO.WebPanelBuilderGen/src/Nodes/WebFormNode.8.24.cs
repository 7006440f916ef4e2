/*
 * Builds the abstract web form XML for a web panel root node by editing placeholders in a
 * caller-supplied XmlDocument. The ContentTable element receives one row per child node that can
 * produce abstract form markup. The ConditionalConfirm and HiddenItems textblocks are replaced
 * with generated tables, or removed when there is nothing to show. Stored HTML sections from the
 * htmlFormSections field are appended to the document root. Each placeholder update throws
 * WebPanelDesignerException when its anchor element is absent, so the incoming document must
 * already contain ContentTable, ConditionalConfirm and HiddenItems.
 */
using System.Linq;
using System.Text;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Interop.Events;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Data;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Help;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Types;
using LanviRa.Resources;
using System.Xml;
using Jalnora.SELDAZO.Common;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.Addons;
using System.Xml.XPath;
using Jalnora.SELDAZO.Common.Constants;
using Jalnora.Common.Framework.Storage;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.Genexus.Common.Properties;
using Jalnora.Udm.Framework.References;
using System.Resources;
using System.Windows.Forms;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.Addons.DinamicInclude;
using LanviRa.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.PromptGrids;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Data;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.AdditionalParameters.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	#region ControlDefAttribute


	// The control names declared here are the keys that the methods below pass to
	// FormDesignerHelper.GetInternalName, for example "TableConditionalConfirm" and
	// "ButtonConfirmYes", so a rename must be made on both sides to keep those lookups matching.
	[ControlDefAttribute("ButtonConfirmYes", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "I_ButtonConfirmYes")]
	[ControlDefAttribute("ButtonConfirmNo", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "I_ButtonConfirmNo")]
	[ControlDefAttribute("LineSeparatorUserControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "LineSeparatorUserControl")]
	[ControlDefAttribute("ContextHelpUserControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "ContextHelpUserControl")]
	[ControlDefAttribute("Section_CondConf_Dialog", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "Section_CondConf_Dialog")]
	[ControlDefAttribute("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "Table_LineSeparator_ContextHelp_Container")]
	[ControlDefAttribute("PopOverSection", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "PopOver_Section")]
	[ControlDefAttribute("Section_CondConf_DialogInner", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "Section_CondConf_Dialog_Inner")]
	[ControlDefAttribute("Confirm_Hidden_ActionsTable", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "Confirm_Hidden_ActionsTable")]
	[ControlDefAttribute("TableConditionalConfirm", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "TableConditionalConfirm")]
	#endregion

	#region MethodDefAttribute


	[MethodDefAttribute("RefreshPage", MethodType_Enum.ReadyEvent, MethodVisibilityType_Enum.Protected, "'U_RefreshPage'", false)]
	[MethodDefAttribute("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ConfirmNo'")]
	[MethodDefAttribute("OpenPage", MethodType_Enum.ReadyEvent, MethodVisibilityType_Enum.Protected, "'U_OpenPage'", false)]
	[MethodDefAttribute("StartPage", MethodType_Enum.ReadyEvent, MethodVisibilityType_Enum.Protected, "'U_StartPage'", false)]
	[MethodDefAttribute("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ConfirmYes'")]
	[MethodDefAttribute("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.ExternalCall, "PopOver_UC.ActivateComponent")]
	[MethodDefAttribute("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.ExternalCall, "PopOver_UC.ClearComponent")]
	[MethodDefAttribute("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.SELDAZO_WizardConfirm")]
	[MethodDefAttribute("UserWizardConfirm", MethodType_Enum.ReadyEvent, MethodVisibilityType_Enum.Protected, "'U_WizardConfirm'")]
	#endregion

	#region ControlDefAttribute


	[ControlDefAttribute("PopOverUserControlName", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "PopOver_UC")]
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), CaptionProperties = "Title", InternalNameVisible = false)]
	[ControlDefAttribute("PopOverWebComponent", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "PopOver_WC")]
	#endregion

	#region VariableDefAttribute


	[VariableDefAttribute("Message", VariableVisibilityType_Enum.Protected, "Message", false)]
	[VariableDefAttribute("TrnContext", VariableVisibilityType_Enum.Protected, "TrnContext", false)]
	[VariableDefAttribute("Window", VariableVisibilityType_Enum.Protected, "Window", false)]
	[VariableDefAttribute("MultiRowCurrentIndex", VariableVisibilityType_Enum.Private, "MultiRowCurrentIndex")]
	[VariableDefAttribute("InCollection", VariableVisibilityType_Enum.Private, "InCollection")]
	[VariableDefAttribute("TrnContextAtt", VariableVisibilityType_Enum.Protected, "TrnContextAtt", false)]
	[VariableDefAttribute("ServerDateVariable", VariableVisibilityType_Enum.Protected, "ServerDateVariable")]
	[VariableDefAttribute("ServerNowVariable", VariableVisibilityType_Enum.Protected, "ServerNowVariable")]
	[VariableDefAttribute("GridStateFilterValue", VariableVisibilityType_Enum.Protected, "GridStateFilterValue")]
	[VariableDefAttribute("GridStateKey", VariableVisibilityType_Enum.Protected, "GridStateKey")]
	[VariableDefAttribute("GridState", VariableVisibilityType_Enum.Private, "GridState")]
	[VariableDefAttribute("ActivityListItem", VariableVisibilityType_Enum.Private, "ActivityListItem")]
	[VariableDefAttribute("ActivityList", VariableVisibilityType_Enum.Private, "ActivityList")]
	[VariableDefAttribute("ConfirmationRequired", VariableVisibilityType_Enum.Protected, "ConfirmationRequired")]
	[VariableDefAttribute("ConfirmMessage", VariableVisibilityType_Enum.Protected, "ConfirmMessage")]
	[VariableDefAttribute("ConfirmationSubId", VariableVisibilityType_Enum.Private, "ConfirmationSubId")]
	[VariableDefAttribute("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Protected, "LineSeparatorControlsListItem")]
	[VariableDefAttribute("HttpRequest", VariableVisibilityType_Enum.Protected, "HttpRequest", false)]
	[VariableDefAttribute("LineSeparatorControlsList", VariableVisibilityType_Enum.Private, "LineSeparatorControlsList")]
	[VariableDefAttribute("ContextualHelpControlsList", VariableVisibilityType_Enum.Private, "ControlsList")]
	[VariableDefAttribute("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Protected, "ControlsListItem")]
	[VariableDefAttribute("WizardData", VariableVisibilityType_Enum.Protected, "WizardData")]
	[VariableDefAttribute("ColumnTitle", VariableVisibilityType_Enum.Protected, "ColumnTitle")]
	[VariableDefAttribute("SelectedByDefault", VariableVisibilityType_Enum.Protected, "GridColumnSelectedByDefault")]
	[VariableDefAttribute("AttributeName", VariableVisibilityType_Enum.Protected, "AttributeName")]
	[VariableDefAttribute("GridColumns", VariableVisibilityType_Enum.Protected, "GridColumns")]
	[VariableDefAttribute("CurrentColumn", VariableVisibilityType_Enum.Protected, "CurrentColumn")]
	[VariableDefAttribute("GridColumn", VariableVisibilityType_Enum.Protected, "GridColumn")]
	#endregion

	#region MethodDefAttribute


	[MethodDefAttribute("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.ExternalCall, "Start", false)]
	[MethodDefAttribute("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.ExternalCall, "Refresh", false)]
	#endregion

	#region VariableDefAttribute


	[VariableDefAttribute("MultipleFilterItem", VariableVisibilityType_Enum.Protected, "MultipleFilterItem_{InternalName}")]
	[VariableDefAttribute("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Protected, "SELDAZOFilterValuesSDT_{InternalName}")]
	[VariableDefAttribute("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Protected, "SELDAZOFilterValuesSDTItem_{InternalName}")]
	[VariableDefAttribute("FoundColumn", VariableVisibilityType_Enum.Protected, "FoundColumn")]
	[VariableDefAttribute("StepCompleted", VariableVisibilityType_Enum.Protected, "WizardStepCompleted")]
	[VariableDefAttribute("SavedGridView", VariableVisibilityType_Enum.Protected, "SavedGridView")]
	[VariableDefAttribute("WizardItemIndex", VariableVisibilityType_Enum.Protected, "WizardItemIndex")]
	[VariableDefAttribute("WizardMainSDT", VariableVisibilityType_Enum.Protected, "WizardMainSDT")]
	[VariableDefAttribute("WizardItemInCollection", VariableVisibilityType_Enum.Protected, "WizardItemInCollection")]
	[VariableDefAttribute("PopOverControlsSDT", VariableVisibilityType_Enum.Protected, "PopOverControls")]
	[VariableDefAttribute("PopOverControlsSDTItem", VariableVisibilityType_Enum.Protected, "PopOverControlsItem")]
	[VariableDefAttribute("PopOverSelectedUrl", VariableVisibilityType_Enum.Protected, "PopOverSelectedUrl")]
	#endregion

	[VariableDefAttribute("ActivityLogProperties")]
	[VariableDefAttribute("ActivityLogProperty")]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator,
		IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty,
		ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		// Rebuilds the whole content of the ContentTable element from the current child nodes,
		// replacing whatever rows it held before.
		private void UpdateChildrenContentAbstractForm(XmlDocument xmlDocument, WebFormPart webFormPart)
		{
			// The compiled expression is used twice: its Expression string drives
			// SelectSingleNode, and the expression itself is handed to InsertOrUpdateElement to
			// locate the same element again.
			XPathExpression table = XPathExpression.Compile("//table[@controlName=\"ContentTable\"]");
			XmlNode tableNode = xmlDocument.SelectSingleNode(table.Expression);

			// A missing ContentTable stops generation before any child markup is produced, so the
			// document is left unchanged.
			if (tableNode == null)
			{
				throw new WebPanelDesignerException(SR.ContentTableNotFound);
			}

			StringBuilder content = new StringBuilder();

			// Rows follow the order of ChildNodes, and children that do not implement
			// IAbstractWebFormGenerator produce no row; with three children of which two generate,
			// the table gets two rows.
			foreach (BaseDesignerNode node in ChildNodes)
			{
				if (!(node is IAbstractWebFormGenerator))
				{
					continue;
				}

				// Each generating child is wrapped in its own row and single cell, so children
				// stack vertically rather than sitting side by side.
				content.Append(SR.BeginRow);
				content.Append(SR.BeginCell);
				content.Append(((IAbstractWebFormGenerator)node).GenerateAbstractWebForm(webFormPart));
				content.Append(SR.EndCell);
				content.Append(SR.EndRow);
			}

			// Assigning InnerXml discards the previous rows, and the combined markup must parse as
			// a well-formed XML fragment or XmlDocument throws. With no generating children the
			// table ends up empty rather than removed.
			tableNode.InnerXml = content.ToString();
			InsertOrUpdateElement(table, tableNode, xmlDocument);
		}

		// Returns the markup for the hidden conditional-confirmation dialog, or null when the node
		// has no conditional confirm; the caller treats null or empty as a signal to remove the
		// placeholder.
		private string GenerateConditionalConfirmHiddenAbstractForm()
		{
			if (HasConditionalConfirm())
			{
				((FormDesignerPart)ParentNode).GetSettingsProperties<WebPanelDesignerSettings>();

				StringBuilder builder = new StringBuilder();

				// The argument order pairs each control name with its role: outer table, dialog
				// section, inner section, message attribute, actions table, the two buttons, and
				// then the Yes and No event methods.
				FormDesignerHelper.AppendConditionalConfirmTable(builder,
					FormDesignerHelper.GetInternalName(this, "TableConditionalConfirm"),
					FormDesignerHelper.GetInternalName(this, "Section_CondConf_Dialog"),
					FormDesignerHelper.GetInternalName(this, "Section_CondConf_DialogInner"),
					GetAttribute("ConfirmMessage"),
					FormDesignerHelper.GetInternalName(this, "Confirm_Hidden_ActionsTable"),
					FormDesignerHelper.GetInternalName(this, "ButtonConfirmYes"),
					FormDesignerHelper.GetInternalName(this, "ButtonConfirmNo"),
					GetMethod("ConfirmYes"),
					GetMethod("ConfirmNo"));

				return builder.ToString();
			}

			return null;
		}

		// Replaces the ConditionalConfirm textblock with the generated dialog table, or removes it
		// when there is no confirmation to show.
		private void UpdateConditionalConfirmAbstractForm(XmlDocument xmlDocument)
		{
			// The markup is generated before the placeholder check, so even a node without a
			// conditional confirm still fails when the template lacks the ConditionalConfirm
			// textblock.
			string content = GenerateConditionalConfirmHiddenAbstractForm();
			XPathExpression htmlNode = XPathExpression.Compile("//textblock[@controlName=\"ConditionalConfirm\"]");

			if (xmlDocument.SelectNodes(htmlNode.Expression).Count == 0)
			{
				throw new WebPanelDesignerException(SR.ConditionalConfirmNotFound);
			}

			// Removing the placeholder here, instead of leaving it, means a later run cannot find
			// it and will throw at the check above.
			if (string.IsNullOrEmpty(content))
			{
				RemoveElement(htmlNode, xmlDocument);
				return;
			}

			// Parsing into a separate document requires the generated markup to have exactly one
			// root element; otherwise InnerXml throws an XmlException.
			var htmlCode = new XmlDocument();
			htmlCode.InnerXml = content;

			// A deep import copies the parsed table and all its descendants into the target
			// document, because nodes owned by another XmlDocument cannot be inserted directly.
			var tableNode = xmlDocument.ImportNode(htmlCode.DocumentElement, true);
			InsertOrUpdateElement(htmlNode, tableNode, xmlDocument);
		}

		// Hidden items are needed only when the node has popover controls.
		private bool ShouldGenerateHiddenItemsAbstractForm()
		{
			return HasPopOverControls();
		}

		// Replaces the HiddenItems textblock with an invisible container table holding popover
		// markup, or removes the textblock when there are no hidden items.
		private void UpdateHiddenItemsAbstractForm(XmlDocument xmlDocument)
		{
			XPathExpression hiddenNodeExpression = XPathExpression.Compile("//textblock[@controlName=\"HiddenItems\"]");

			// As with the confirmation placeholder, the HiddenItems anchor must exist even when
			// nothing will be generated for it.
			if (xmlDocument.SelectNodes(hiddenNodeExpression.Expression).Count == 0)
			{
				throw new WebPanelDesignerException(SR.TableHiddenActionsNotFound);
			}

			if (!ShouldGenerateHiddenItemsAbstractForm())
			{
				RemoveElement(hiddenNodeExpression, xmlDocument);
				return;
			}

			// The container uses the "LanviRaTable_Invisible" class and the internal name resolved
			// from Table_LineSeparator_ContextHelp_Container, so its contents are present in the
			// form without being displayed as a visible table.
			StringBuilder hiddenItems = new StringBuilder();
			hiddenItems.Append(FormDesignerHelper.BeginTable(
				FormDesignerHelper.GetInternalName(this, "Table_LineSeparator_ContextHelp_Container"),
				"LanviRaTable_Invisible"));

			// Popover controls go inside the container, between the opening table markup and
			// SR.EndTable.
			if (HasPopOverControls())
			{
				hiddenItems.Append(GetAbstractPopOverControls());
			}

			// Closing the table gives the markup a single root element, which the InnerXml parse
			// below needs.
			hiddenItems.Append(SR.EndTable);

			XmlDocument htmlCode = new XmlDocument();
			htmlCode.InnerXml = hiddenItems.ToString();

			// The deep import copies the whole container table into the target document before it
			// takes the place of the placeholder.
			XmlNode hiddenNode = xmlDocument.ImportNode(htmlCode.DocumentElement, true);
			InsertOrUpdateElement(hiddenNodeExpression, hiddenNode, xmlDocument);
		}

		// Appends each stored section as a new last child of the document root, in the order
		// htmlFormSections yields them; an empty collection leaves the document unchanged.
		private void UpdateHtmlFormSections(XmlDocument xmlDocument)
		{
			foreach (string existingSectionContent in htmlFormSections)
			{
				// Each section is parsed on its own, so each string must be well-formed XML with
				// one root element; a malformed entry throws and leaves any sections already
				// appended in place.
				XmlDocument htmlCode = new XmlDocument();
				htmlCode.InnerXml = existingSectionContent;

				XmlNode node = xmlDocument.ImportNode(htmlCode.DocumentElement, true);
				// AppendChild does not check for existing copies, so calling this method twice on
				// the same document adds every section a second time.
				xmlDocument.DocumentElement.AppendChild(node);
			}
		}
	}
}
