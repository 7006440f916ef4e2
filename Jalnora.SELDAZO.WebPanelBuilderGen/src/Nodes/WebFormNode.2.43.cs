/*
 * Rewrites an XML layout document into the web form's abstract preview: the ContentTable gets
 * markup from the child nodes, the ConditionalConfirm and HiddenItems placeholder textblocks are
 * swapped for generated markup or removed, and extra HTML sections are appended to the root. Each
 * placeholder update finds its marker by controlName and throws WebPanelDesignerException with
 * ERR_InvalidLayoutTable when the marker is absent, so the layout must contain all of them.
 * Generated markup is parsed in a separate XmlDocument and brought in with ImportNode, because a
 * node owned by one document cannot be inserted into another.
 */
using System.Linq;
using System.Text;
using System.Runtime.CompilerServices;
using System.Xml;
using System.Xml.XPath;

using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Common.Diagnostics;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;

using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.SubTypeGroupHelpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	#region Web Form node definition

	// The names declared in these attributes are the keys used below, for example
	// TableConditionalConfirm and ButtonConfirmYes with the indexer, ConfirmMessage with
	// GetPropertyValueString and ConfirmYes and ConfirmNo with GetImplementationClient.
	[NodeDefinition("WebForm",
					false,
					"LanviRa.Resources.Icons, WebPanel",
					typeof(LanviRa.Resources.Icons),
					InternalNameVisible = false,
					CaptionProperties = "Title"
					)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Public, "TrnContextAtt", false)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Public, "GridStateKey", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Public, "TrnContext", false)]
	[VariableDef("Window", VariableVisibilityType_Enum.Public, "Window", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.Public, "Message", false)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Private, "GridState", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Public, "WizardData", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Public, "WizardStepCompleted", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Public, "ServerNowVariable", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Public, "GridStateFilterValue", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Public, "ServerDateVariable", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Public, "ConfirmMessage", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]
	[MethodDef("StartPage", MethodType_Enum.GeneratedEvent, MethodVisibilityType_Enum.Private, "'U_StartPage'", false)]
	[MethodDef("RefreshPage", MethodType_Enum.GeneratedEvent, MethodVisibilityType_Enum.Private, "'U_RefreshPage'", false)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "PopOver_UC.ClearComponent", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.GeneratedEvent, MethodVisibilityType_Enum.Private, "'U_WizardConfirm'", true)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.Textblock, ControlVisibilityType_Enum.None, "TableConditionalConfirm", true)]
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.Textblock, ControlVisibilityType_Enum.None, "Section_CondConf_Dialog", true)]
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Textblock, ControlVisibilityType_Enum.None, "Section_CondConf_Dialog_Inner", true)]
	[ControlDef("ButtonConfirmYes", ControlType_Enum.Textblock, ControlVisibilityType_Enum.None, "I_ButtonConfirmYes", true)]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.Textblock, ControlVisibilityType_Enum.None, "I_ButtonConfirmNo", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Textblock, ControlVisibilityType_Enum.None, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Textblock, ControlVisibilityType_Enum.None, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Textblock, ControlVisibilityType_Enum.None, "PopOver_UC", true)]
	[ControlDef("PopOverSection", ControlType_Enum.Textblock, ControlVisibilityType_Enum.None, "PopOver_Section", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Textblock, ControlVisibilityType_Enum.None, "PopOver_WC", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Textblock, ControlVisibilityType_Enum.None, "ContextHelpUserControl", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Textblock, ControlVisibilityType_Enum.None, "LineSeparatorUserControl", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Private, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Public, "ControlsListItem", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Private, "ConfirmationSubId", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Private, "ActivityList", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Private, "ActivityListItem", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Private, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Private, "InCollection", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Public, "HttpRequest", false)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Private, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Public, "LineSeparatorControlsListItem", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Public, "GridColumn", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Public, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Public, "GridColumnSelectedByDefault", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Public, "AttributeName", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Public, "ColumnTitle", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Public, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "Refresh", false)]
	[MethodDef("OpenPage", MethodType_Enum.GeneratedEvent, MethodVisibilityType_Enum.Private, "'U_OpenPage'", false)]
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "Start", false)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Public, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Public, "ConfirmationRequired", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Public, "WizardItemIndex", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Public, "WizardMainSDT", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Public, "WizardItemInCollection", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Public, "PopOverControls", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Public, "GridColumns", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Public, "CurrentColumn", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Public, "FoundColumn", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Public, "PopOverControlsItem", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Public, "PopOverSelectedUrl", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue,
						IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		
		// Replaces everything inside the first table whose controlName is ContentTable with the
		// concatenated output of the children in this.Table that implement
		// IAbstractWebFormGenerator, in enumeration order; other children contribute nothing. If
		// no child contributes, the table ends up empty.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateChildrenContentAbstractForm(XmlDocument xmlDocument, WebFormPart webFormPart)
		{
			XPathExpression xPathExpression = xmlDocument.CreateNavigator().Compile(@"//table[@controlName=""ContentTable""]");
			// SelectSingleNode returns the first match in document order, so only one ContentTable
			// is filled even if the layout has several.
			XmlNode parent = xmlDocument.SelectSingleNode(xPathExpression.Expression);
			if (parent == null)
			{
				throw new WebPanelDesignerException(KBObject.DesignerMessages["ERR_InvalidLayoutTable"]);
			}
			StringBuilder contentHtml = new StringBuilder();
			// Each child builds its own fragment from the same webFormPart, and the fragments are
			// simply appended, so their order in the table is their order in the output.
			foreach (BaseDesignerNode currentDesignerNode in this.Table)
			{
				if (currentDesignerNode is IAbstractWebFormGenerator){
					contentHtml.Append(((IAbstractWebFormGenerator)currentDesignerNode).UpdateChildrenContentAbstractForm(webFormPart));
				}
			}
			// Assigning InnerXml discards the table's previous children; the joined fragments must
			// be well-formed XML content or the assignment throws XmlException and the table is
			// left as it was.
			parent.InnerXml = contentHtml.ToString();
		}

		// Returns null when the form has no conditional confirm; otherwise builds the hidden
		// confirm dialog from the named table, section and button controls, the ConfirmMessage
		// property and the client-side code of the ConfirmYes and ConfirmNo events.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GenerateConditionalConfirmHiddenAbstractForm()
		{
			if (HasConditionalConfirm())
			{
				((FormDesignerPart)this.TemplatePart).GetSettingsProperties<WebPanelDesignerSettings>();
				StringBuilder hiddenItems_sb = new StringBuilder();
				// AppendLine adds a newline after the fragment, so the returned string is never
				// empty when the confirm exists, which is what the caller's IsNullOrEmpty test
				// relies on.
				hiddenItems_sb.AppendLine(GetConditionalConfirmHiddenItems(this["TableConditionalConfirm"], this["Section_CondConf_Dialog"],
					this["Section_CondConf_DialogInner"], GetPropertyValueString("ConfirmMessage"),
					this["Confirm_Hidden_ActionsTable"], this["ButtonConfirmYes"], this["ButtonConfirmNo"],
					this.GetImplementationClient("ConfirmYes"), this.GetImplementationClient("ConfirmNo")));
				return hiddenItems_sb.ToString();
			}
			return null;
		}

		// Swaps the ConditionalConfirm placeholder for the confirm dialog markup, or deletes the
		// placeholder when there is no confirm, so it never reaches the preview as a bare marker.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateConditionalConfirmAbstractForm(XmlDocument xmlDocument)
		{
			string conditionalConfirmHtmlString = null;
			if (HasConditionalConfirm())
			{
				conditionalConfirmHtmlString = GenerateConditionalConfirmHiddenAbstractForm();
			}

			// Remove / Generate CondConfirm
			XPathExpression conditionalConfirmTmp = xmlDocument.CreateNavigator().Compile(@"//textblock[@controlName=""ConditionalConfirm""]");
			// The placeholder check runs before either branch, so the later SelectSingleNode calls
			// always find a node and ParentNode can be used without a null test.
			if (xmlDocument.SelectNodes(conditionalConfirmTmp.Expression).Count == 0)
			{
				throw new WebPanelDesignerException(KBObject.DesignerMessages["ERR_InvalidLayoutTable"]);
			}
			if (!string.IsNullOrEmpty(conditionalConfirmHtmlString))
			{
				XmlDocument conditionalConfirmNodeXmlDoc = new XmlDocument();
				// The generated markup is loaded as a whole document, so it must have exactly one
				// root element; that root, with all its descendants, is what gets imported.
				conditionalConfirmNodeXmlDoc.InnerXml = conditionalConfirmHtmlString;
				XmlNode conditionalConfirm = xmlDocument.ImportNode(conditionalConfirmNodeXmlDoc.DocumentElement, true);
				XmlNode oldConditionalConfirm = xmlDocument.SelectSingleNode(conditionalConfirmTmp.Expression);
				// Only the first ConditionalConfirm textblock is replaced; any further matches
				// stay in the layout untouched.
				oldConditionalConfirm.ParentNode.ReplaceChild(conditionalConfirm, oldConditionalConfirm);
			}
			else
			{
				XmlNode oldConditionalConfirm = xmlDocument.SelectSingleNode(conditionalConfirmTmp.Expression);
				// With no confirm markup the placeholder is removed outright, leaving nothing in
				// its place.
				oldConditionalConfirm.ParentNode.RemoveChild(oldConditionalConfirm);
			}
		}
		
		// True when any feature that needs hidden helper markup is present. The non-virtual wizard
		// term alone makes it true, so every form that IsVirtual rejects gets hidden items
		// regardless of the other checks.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool ShouldGenerateHiddenItemsAbstractForm()
		{
			return (this.HasControlsForContext() || this.HasTabbedContentTables() || this.HasHasSectionsOrWebComponents()
				|| this.HasActivityMonitor() || this.HasLogEvents() || this.HasPopover() || (!WizardDesignerHelper.IsVirtual(this))
				|| this.HasAjax() || this.HasContextualHelpControls());
		}

		// Replaces the HiddenItems placeholder with hidden helper markup when
		// ShouldGenerateHiddenItemsAbstractForm says so, and removes it otherwise; a missing
		// placeholder is an error in both cases.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateHiddenItemsAbstractForm(XmlDocument xmlDocument)
		{
			XPathExpression xPathExpression = xmlDocument.CreateNavigator().Compile(@"//textblock[@controlName=""HiddenItems""]");
			if (xmlDocument.SelectNodes(xPathExpression.Expression).Count == 0)
			{
				throw new WebPanelDesignerException(KBObject.DesignerMessages["ERR_InvalidLayoutTable"]);
			}

			if (ShouldGenerateHiddenItemsAbstractForm())
			{
				XmlDocument hiddenText = new XmlDocument();

				StringBuilder hiddenItems_sb = new StringBuilder();

				// Three fragments are joined in this order: the line separator and context help
				// container preview with the LanviRaTable_Invisible style, the popover controls,
				// then the referenced patterns.
				hiddenItems_sb.Append(LineSeparatorDesignerHelper.GenerateLineSeparatorPreview(this["Table_LineSeparator_ContextHelp_Container"], "LanviRaTable_Invisible"));
				hiddenItems_sb.Append(GetAbstractPopOverControls());
				hiddenItems_sb.Append(WebPanelDesignerHelper.GetReferencedPatterns(this, WebPanelGenerator.Instance));

				// The joined string is parsed as one document, so together the three fragments
				// must form a single root element; two sibling roots would make this assignment
				// throw XmlException.
				hiddenText.InnerXml = hiddenItems_sb.ToString();
				XmlNode newNode = xmlDocument.ImportNode(hiddenText.DocumentElement, true);

				XmlNode oldNode = xmlDocument.SelectSingleNode(xPathExpression.Expression);
				// The imported root takes the placeholder's position under the same parent, so the
				// hidden items keep the place the layout gave them.
				oldNode.ParentNode.ReplaceChild(newNode, oldNode);
			}
			else
			{
				XmlNode oldNode = xmlDocument.SelectSingleNode(xPathExpression.Expression);
				oldNode.ParentNode.RemoveChild(oldNode);
			}
		}

		// Parses each string in htmlFormSections on its own and appends its root element as the
		// last child of the layout's root, in list order. An empty list leaves the document
		// unchanged, and every section must be a well-formed fragment with a single root.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateHtmlFormSections(XmlDocument xmlDocument)
		{
			foreach (string htmlSection in htmlFormSections)
			{
				XmlDocument htmlSectionDom = new XmlDocument();
				htmlSectionDom.InnerXml = htmlSection;
				XmlNode content = xmlDocument.ImportNode(htmlSectionDom.DocumentElement, true);
				// Appending rather than replacing means each call adds the sections again, so
				// running it twice on the same document duplicates them.
				xmlDocument.DocumentElement.AppendChild(content);
			}
		}
	}

	#endregion

}
