/*
 * Rewrites an XML form document in place for the abstract web form. The title, error viewer,
 * content table and conditional-confirm placeholders are each found by an XPath match on their
 * controlName attribute. Each placeholder is then either replaced through ReplaceSingleNode or
 * dropped through RemoveSingleNode, depending on this node's Title, NeedErrorView and
 * HasConditionalConfirm. The content table is refilled with markup from every child node that
 * implements IAbstractWebFormGenerator, each child's part wrapped in top and bottom matter.
 * Several steps throw WebPanelDesignerException when an expected placeholder is absent from the
 * document.
 */
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// These attributes declare the variables, controls and methods this root node contributes,
	// each giving a key, visibility or type, a generated name and a boolean flag; a few entries
	// give only a name.
	[NodeDefinition("WebForm", false, @"LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[VariableDef("Window", VariableVisibilityType_Enum.External, "Window", false)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.None, "InCollection", true)]
	[VariableDef("Message", VariableVisibilityType_Enum.External, "Message", false)]
	[VariableDef("GridState", VariableVisibilityType_Enum.None, "GridState", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.External, "TrnContext", false)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.External, "GridStateKey", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.External, "TrnContextAtt", false)]
	[ControlDef("ModalWebComponent", ControlType_Enum.None, ControlVisibilityType_Enum.None, "K2BT_ModalWindowComponent", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.External, "ServerNowVariable", true)]
	[ControlDef("ModalWindow", ControlType_Enum.None, ControlVisibilityType_Enum.None, "K2BT_ModalWindow", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.External, "GridStateFilterValue", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.External, "ServerDateVariable", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.None, "MultiRowCurrentIndex", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.External, "HttpRequest", false)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.External, "LineSeparatorControlsListItem", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.External, "ConfirmationRequired", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.None, "ConfirmationSubId", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.External, "ConfirmMessage", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.External, "ModalWindowOrigin", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.None, "ActivityList", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.None, "ActivityListItem", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.None, "ControlsList", true)]
	[MethodDef("Refresh", MethodType_Enum.Local, MethodVisibilityType_Enum.Public, "Refresh", false)]
	[MethodDef("OpenPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_OpenPage'", false)]
	[MethodDef("StartPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_StartPage'", false)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.None, ControlVisibilityType_Enum.None, "PopOver_UC", true)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.External, "ModalEventReturnValues", true)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.External, "ModalEventProgramName", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.None, ControlVisibilityType_Enum.None, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.None, ControlVisibilityType_Enum.None, "ContextHelpUserControl", true)]
	[MethodDef("Start", MethodType_Enum.Local, MethodVisibilityType_Enum.Public, "Start", false)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.External, "GridColumns", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.External, "GridConfiguration", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.External, "CurrentColumn", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.External, "PopOverControlsItem", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.External, "PopOverSelectedUrl", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.External, "FoundColumn", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.External, "AttributeName", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.External, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.External, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.External, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.External, "ColumnTitle", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.External, "GridColumnSelectedByDefault", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.External, "GridColumn", true)]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.Local, MethodVisibilityType_Enum.None, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[ControlDef("PopOverSection", ControlType_Enum.None, ControlVisibilityType_Enum.None, "PopOver_Section", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.External, "PopOverControls", true)]
	[VariableDef("Session")]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.None, "LineSeparatorControlsList", true)]
	[MethodDef("RefreshPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_RefreshPage'", false)]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.None, ControlVisibilityType_Enum.None, "K2BT_ConfirmDialog", true)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.Local, MethodVisibilityType_Enum.None, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Local, MethodVisibilityType_Enum.None, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[VariableDef("ActivityLogProperties")]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_WizardConfirm'", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Local, MethodVisibilityType_Enum.Public, "PopOver_UC.ActivateComponent", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.External, "SavedGridView", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.None, ControlVisibilityType_Enum.None, "PopOver_WC", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.External, "WizardItemIndex", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Local, MethodVisibilityType_Enum.None, "'ConfirmYes'", true)]
	[VariableDef("OutFile")]
	[VariableDef("Guid")]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.External, "WizardItemInCollection", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.External, "WizardStepCompleted", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.External, "WizardData", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Local, MethodVisibilityType_Enum.None, "'ConfirmNo'", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.External, "ControlsListItem", true)]
	[VariableDef("ActivityLogProperty")]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.None, ControlVisibilityType_Enum.None, "LineSeparatorUserControl", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.External, "WizardMainSDT", true)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.Local, MethodVisibilityType_Enum.Public, "K2BT_ModalWindow.OnClose", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Local, MethodVisibilityType_Enum.Public, "PopOver_UC.ClearComponent", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Local, MethodVisibilityType_Enum.Public, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Local, MethodVisibilityType_Enum.Public, "GlobalEvents.K2BT_ModalCancelled", true)]
	public partial class WebFormNode: BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		// No value is assigned here, so the list stays null until a caller sets it.
		public List<string> NonDeletableTables { get; set; }

		// Returns a new array copied from the list, so changes to the array do not affect
		// NonDeletableTables; a null list throws NullReferenceException.
		private string[] GetNonDeletableTables()
		{
			return NonDeletableTables.ToArray();
		}

		// A null or empty Title removes the title textblock. Otherwise the text goes into that
		// textblock's caption child, and a missing textblock is treated as an error.
		private void UpdateTitleAbstractForm(XmlDocument xmlDocument)
		{
			// Compiling the expression validates the XPath; only its Expression string is used for
			// the lookups below.
			XPathExpression path = XPathExpression.Compile("//textblock[@controlName=\"Title\"]");

			if (string.IsNullOrEmpty(this.Title))
			{
				// The missing-placeholder check is skipped on this path, because RemoveSingleNode
				// is reached before any lookup.
				RemoveSingleNode(path, xmlDocument);
				return;
			}

			// SelectSingleNode returns the first match in document order, so only one title
			// textblock is updated even if several share the controlName.
			XmlNode xmlNode = xmlDocument.SelectSingleNode(path.Expression);

			if (xmlNode != null)
			{
				// Setting InnerText escapes markup characters, so a Title such as "A < B" is
				// stored as text rather than parsed as XML. A textblock without a caption child
				// throws NullReferenceException here.
				xmlNode.SelectSingleNode("caption").InnerText = this.Title;
				// The modified node is handed back to ReplaceSingleNode with the same path, so the
				// document ends up holding the updated caption.
				ReplaceSingleNode(path, xmlNode, xmlDocument);
			}

			else
			{
				// The exception is only reached when Title has text but the document has no
				// matching title textblock.
				throw new WebPanelDesignerException("UpdateTitleAbstractForm xmlNode is null");
			}
		}

		// Does nothing when NeedErrorView is true, and in that case it does not check whether the
		// viewer exists. When the viewer is not needed, it must be present so it can be removed.
		private void UpdateErrorViewerAbstractForm(XmlDocument xmlDocument)
		{
			if (!NeedErrorView)
			{
				XPathExpression path = XPathExpression.Compile("//errorviewer[@controlName=\"SELDAZOErrorViewer\"]");

				// Zero matches means the expected output of the transform lacks the error viewer,
				// which is reported rather than silently ignored.
				if (xmlDocument.SelectNodes(path.Expression).Count == 0)
				{
					throw new WebPanelDesignerException("UpdateErrorViewerAbstractForm unavailable xsl output");
				}

				RemoveSingleNode(path, xmlDocument);
			}
		}

		// The ContentTable placeholder is required and its existing contents are fully
		// overwritten.
		private void UpdateChildrenContentAbstractForm(XmlDocument xmlDocument, WebFormPart webFormPart)
		{
			XPathExpression path = XPathExpression.Compile("//table[@controlName=\"ContentTable\"]");
			XmlNode contentTableNode = xmlDocument.SelectSingleNode(path.Expression);

			if (contentTableNode == null)
			{
				throw new WebPanelDesignerException("UpdateErrorViewerAbstractForm unavailable: ");
			}

			var parts = new StringBuilder();

			// Children that do not implement IAbstractWebFormGenerator are skipped and add no
			// markup at all, not even the surrounding matter.
			foreach (BaseDesignerNode webForm in Children)
			{
				if (webForm is IAbstractWebFormGenerator child)
				{
					// Each child gets its own wrapper. With two generator children the result is
					// top, top-control, part A, bottom-control, bottom, then the same five pieces
					// for part B, in Children order.
					parts.Append(GetTopMatterPart());
					parts.Append(GetTopMatterControlPart());
					parts.Append(child.GetPart(webFormPart));
					parts.Append(GetBottomMatterControlPart());
					parts.Append(GetBottomMatterPart());
				}
			}

			// InnerXml is set, so the concatenated child markup is parsed into XML child nodes
			// inside ContentTable.
			contentTableNode.InnerXml = parts.ToString();
			// ReplaceSingleNode puts the filled table back at the location matched by the same
			// path. With no generator children the table ends up empty.
			ReplaceSingleNode(path, contentTableNode, xmlDocument);
		}

		// Produces the markup for a hidden input bound to the ConditionalConfirmDialog variable
		// when this form has a conditional confirm, and null otherwise.
		private string GenerateConditionalConfirmHiddenAbstractForm()
		{
			if (this.HasConditionalConfirm())
			{
				StringBuilder tagHidden = new StringBuilder();
				// InputTagHidden appends into the builder, and CurrentFrame is passed along with
				// the variable to shape the tag.
				HTMLControlBuilder.InputTagHidden(tagHidden, this.CurrentFrame, this.FindVariableByName("ConditionalConfirmDialog"));
				return tagHidden.ToString();
			}

			return null;
		}

		// Swaps the ConditionalConfirm textblock for the hidden input when there is one, or
		// removes the textblock when there is not.
		private void UpdateConditionalConfirmAbstractForm(XmlDocument xmlDocument)
		{
			string htmlToUpdate = GenerateConditionalConfirmHiddenAbstractForm();
			XPathExpression path = XPathExpression.Compile("//textblock[@controlName=\"ConditionalConfirm\"]");
			XmlNode node = null;

			// The placeholder must exist in both branches, so this check runs before the markup is
			// inspected.
			if (xmlDocument.SelectNodes(path.Expression).Count == 0)
			{
				throw new WebPanelDesignerException("UpdateConditionalConfirm unavailable xsl output");
			}

			// A null result from the generator, meaning no conditional confirm, takes the removal
			// branch.
			if (!string.IsNullOrEmpty(htmlToUpdate))
			{
				// The markup is parsed in a separate document and then imported, because a node
				// owned by another XmlDocument cannot be inserted directly. LoadXml throws
				// XmlException unless the markup is well-formed with a single root element.
				XmlDocument doc = new XmlDocument();
				doc.LoadXml(htmlToUpdate);
				// The deep import copies the element with all its attributes and descendants into
				// xmlDocument's ownership.
				node = xmlDocument.ImportNode(doc.DocumentElement, true);
				ReplaceSingleNode(path, node, xmlDocument);
			}
			else
			{
				RemoveSingleNode(path, xmlDocument);
			}
		}

		// True when either condition holds: the form needs a user-credentials holder, or it
		// contains a dynamic combo control with an add-item option.
		private bool ShouldGenerateHiddenItemsAbstractForm()
		{
			return this.NeedsUserCredentialsHolder() || this.ContainsSELDAZODynamiccomboControlWithAddItem();
		}
	}
}
