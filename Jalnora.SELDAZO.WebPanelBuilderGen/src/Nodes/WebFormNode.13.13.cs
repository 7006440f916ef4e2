/*
 * Fills an XML abstract-form document for the web form from generated markup strings. Each
 * fragment is built as text, parsed into a scratch XmlDocument, imported into the target document,
 * and placed at a control found by XPath through DevicesUtilities. Child nodes that implement
 * IAbstractWebFormGenerator each become one row in the ContentTable. A conditional-confirm dialog
 * and a hidden-items container are written into their textblock placeholders, or the placeholders
 * are removed when there is nothing to put there. Each string in htmlFormSections is appended
 * under the document's first child. A missing table or textblock placeholder raises
 * WebPanelDesignerException.
 */
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Events;
using Jalnora.Architecture.Common.Events.Specialized;
using Jalnora.Architecture.Common.Helpers;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Objects.Properties;
using Jalnora.Common.Collections;
using Jalnora.Common.Helpers;
using Jalnora.Common.Packages;
using Jalnora.Common.Util;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Categories;
using Jalnora.Genexus.Common.CodeGenerators;
using Jalnora.Genexus.Common.CodeParsers;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.ObjectIdentifiers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.Layout;
using Jalnora.Genexus.Common.Properties;
using Jalnora.Genexus.Common.Resources;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.Server.WebSDK;
using Jalnora.SELDAZO.Common.SynchronizationHelper.DeploymentHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Array.Variables;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.File;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Settings;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Util;
using Jalnora.SELDAZO.ObjectDesigner.Variables;
using Jalnora.SELDAZO.ObjectDesigner.Wiring;
using Jalnora.SELDAZO.WebPanelBuilderGen.Array.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers.DeviceTools;
using Jalnora.SELDAZO.WebPanelBuilderGen.Jobs;
using Jalnora.SELDAZO.WebPanelBuilderGen.Jobs.DataReposJobs;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Events;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Resources;
using LanviRa.Resources;
using LanviRa.Utils;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Xml.XPath;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The MethodDef, ControlDef and VariableDef attributes pair a key with a generated name. Keys
	// passed below to GetSpecialControlName, GetSpecialVariableName and GetXEventCode, such as
	// "TableConditionalConfirm", "ConfirmMessage" and "ConfirmYes", are among the keys declared
	// here, so renaming a key here and not in those calls breaks the lookup.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[MethodDef("ConfirmYes", MethodType_Enum.Method, MethodVisibilityType_Enum.Private, "'ConfirmYes'", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Method, MethodVisibilityType_Enum.Private, "'ConfirmNo'", true)]
	[ControlDef("ButtonConfirmYes", ControlType_Enum.Table, ControlVisibilityType_Enum.InternalUseOnly, "I_ButtonConfirmYes", true)]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.Table, ControlVisibilityType_Enum.InternalUseOnly, "I_ButtonConfirmNo", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Method, MethodVisibilityType_Enum.Private, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.ExternalInternalUse, "'U_WizardConfirm'", true)]
	[MethodDef("StartPage", MethodType_Enum.Event, MethodVisibilityType_Enum.ExternalInternalUse, "'U_StartPage'", false)]
	[MethodDef("RefreshPage", MethodType_Enum.Event, MethodVisibilityType_Enum.ExternalInternalUse, "'U_RefreshPage'", false)]
	[MethodDef("OpenPage", MethodType_Enum.Event, MethodVisibilityType_Enum.ExternalInternalUse, "'U_OpenPage'", false)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Method, MethodVisibilityType_Enum.InternalUseOnly, "PopOver_UC.ClearComponent", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Method, MethodVisibilityType_Enum.InternalUseOnly, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("Start", MethodType_Enum.Method, MethodVisibilityType_Enum.InternalUseOnly, "Start", false)]
	[MethodDef("Refresh", MethodType_Enum.Method, MethodVisibilityType_Enum.InternalUseOnly, "Refresh", false)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.InternalUseOnly, "TrnContextAtt", false)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.InternalUseOnly, "TrnContext", false)]
	[VariableDef("Window", VariableVisibilityType_Enum.InternalUseOnly, "Window", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.InternalUseOnly, "Message", false)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Runtime, "GridState", true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.InternalUseOnly, "GridStateKey", true)]
	[ControlDef("PopOverSection", ControlType_Enum.Table, ControlVisibilityType_Enum.InternalUseOnly, "PopOver_Section", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Table, ControlVisibilityType_Enum.InternalUseOnly, "PopOver_WC", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.InternalUseOnly, "WizardData", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.InternalUseOnly, "WizardStepCompleted", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.InternalUseOnly, "ServerNowVariable", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.InternalUseOnly, "GridStateFilterValue", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.InternalUseOnly, "ServerDateVariable", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.InternalUseOnly, "ConfirmMessage", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Table, ControlVisibilityType_Enum.InternalUseOnly, "ContextHelpUserControl", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Runtime, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.InternalUseOnly, "ControlsListItem", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Runtime, "ConfirmationSubId", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Runtime, "ActivityList", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Runtime, "ActivityListItem", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Runtime, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Runtime, "InCollection", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.InternalUseOnly, "HttpRequest", false)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Table, ControlVisibilityType_Enum.InternalUseOnly, "LineSeparatorUserControl", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Runtime, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.InternalUseOnly, "LineSeparatorControlsListItem", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.InternalUseOnly, "GridColumn", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.InternalUseOnly, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.InternalUseOnly, "GridColumnSelectedByDefault", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.InternalUseOnly, "AttributeName", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.InternalUseOnly, "ColumnTitle", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.InternalUseOnly, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.InternalUseOnly, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.InternalUseOnly, "ConfirmationRequired", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Table, ControlVisibilityType_Enum.InternalUseOnly, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.Table, ControlVisibilityType_Enum.InternalUseOnly, "TableConditionalConfirm", true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.InternalUseOnly, "WizardItemIndex", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.InternalUseOnly, "WizardMainSDT", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.InternalUseOnly, "WizardItemInCollection", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.InternalUseOnly, "PopOverControls", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.InternalUseOnly, "GridColumns", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.InternalUseOnly, "CurrentColumn", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.InternalUseOnly, "FoundColumn", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.InternalUseOnly, "PopOverControlsItem", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Table, ControlVisibilityType_Enum.InternalUseOnly, "PopOver_UC", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.InternalUseOnly, "PopOverSelectedUrl", true)]
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.Table, ControlVisibilityType_Enum.InternalUseOnly, "Section_CondConf_Dialog", true)]
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Table, ControlVisibilityType_Enum.InternalUseOnly, "Section_CondConf_Dialog_Inner", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Table, ControlVisibilityType_Enum.InternalUseOnly, "Table_LineSeparator_ContextHelp_Container", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		// Rebuilds the ContentTable contents from scratch on each call, one row per qualifying
		// child node, in the order of base.Nodes.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateChildrenContentAbstractForm(XmlDocument xmlDocument, WebFormPart webFormPart)
		{
			// The compiled expression is kept because the same XPath object is handed to
			// DevicesUtilities afterwards. Only its Expression string is used for the lookup, and
			// SelectSingleNode takes the first matching table only.
			XPathExpression xPathExpression = XPathExpression.Compile("//table[@controlName=\"ContentTable\"]");
			XmlNode xmlNode = xmlDocument.SelectSingleNode(xPathExpression.Expression);
			if (xmlNode == null)
			{
				// Fails fast when the template lacks the ContentTable, so content is never written
				// to a wrong or missing anchor.
				throw new WebPanelDesignerException(Resources.GeneratorResources.XMLTableNotFound);
			}
			StringBuilder stringBuilder = new StringBuilder();
			// Children that do not implement IAbstractWebFormGenerator are skipped entirely. For
			// example, three children of which two are generators produce exactly two rows.
			foreach (BaseDesignerNode baseDesignerNode in base.Nodes)
			{
				if (baseDesignerNode is IAbstractWebFormGenerator)
				{
					// Each generator's fragment is wrapped in its own row holding a single cell,
					// so children stack vertically.
					stringBuilder.Append(HTMLElementHelper.RowStartElement());
					stringBuilder.Append(HTMLElementHelper.CellStartElement());
					stringBuilder.Append(((IAbstractWebFormGenerator)baseDesignerNode).GetAbstractFormResources(webFormPart));
					stringBuilder.Append(HTMLElementHelper.CellEndElement());
					stringBuilder.Append(HTMLElementHelper.RowEndElement());
				}
			}
			// Assigning InnerXml replaces whatever the table held before. The concatenated text
			// must be well-formed XML, or the assignment throws. With no qualifying children the
			// builder is empty and the table is simply cleared.
			xmlNode.InnerXml = stringBuilder.ToString();
			// The filled node and its XPath are passed on so the device-specific or default copy
			// of the table is updated as well.
			DevicesUtilities.UpdateDeviceOrDefaultContent(xPathExpression, xmlNode, xmlDocument);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GenerateConditionalConfirmHiddenAbstractForm()
		{
			// Returns null when there is no conditional confirm. The caller treats null or empty
			// as a signal to remove the placeholder.
			if (this.HasConditionalConfirm())
			{
				base.DesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
				StringBuilder stringBuilder = new StringBuilder();
				// Emits the whole confirmation dialog markup in one call, using the resolved names
				// of the outer table, both dialog sections, the message variable, the hidden
				// actions table and the Yes and No buttons. The x-event code of ConfirmYes and
				// ConfirmNo is wired to the two buttons.
				HTMLElementHelper.AppendConfirmationDialogTable(stringBuilder, base.GetSpecialControlName("TableConditionalConfirm"), base.GetSpecialControlName("Section_CondConf_Dialog"), base.GetSpecialControlName("Section_CondConf_DialogInner"), base.GetSpecialVariableName("ConfirmMessage"), base.GetSpecialControlName("Confirm_Hidden_ActionsTable"), base.GetSpecialControlName("ButtonConfirmYes"), base.GetSpecialControlName("ButtonConfirmNo"), base.GetXEventCode("ConfirmYes"), base.GetXEventCode("ConfirmNo"));
				return stringBuilder.ToString();
			}
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateConditionalConfirmAbstractForm(XmlDocument xmlDocument)
		{
			// The markup is generated before the placeholder check, so the check below runs
			// regardless of whether there is anything to insert.
			string text = this.GenerateConditionalConfirmHiddenAbstractForm();
			XPathExpression xpathExpression = XPathExpression.Compile("//textblock[@controlName=\"ConditionalConfirm\"]");
			// A template without the ConditionalConfirm textblock is an error even when no confirm
			// is needed, because removal also depends on locating it.
			if (xmlDocument.SelectSingleNode(xpathExpression.Expression) == null)
			{
				throw new WebPanelDesignerException(Resources.GeneratorResources.ConditionalConfirmTextBlockNotFound);
			}
			// With no confirm markup, the placeholder is removed rather than left as an empty
			// textblock in the output.
			if (string.IsNullOrEmpty(text))
			{
				DevicesUtilities.RemoveDeviceOrDefaultContent(xpathExpression, xmlDocument);
				return;
			}
			// The string is parsed in a separate document because InnerXml on the target would
			// replace all its content. The fragment must have exactly one root element, otherwise
			// parsing throws.
			XmlDocument xmlDocument2 = new XmlDocument();
			xmlDocument2.InnerXml = text;
			// ImportNode with deep set to true copies the parsed tree into the target document,
			// since a node owned by another XmlDocument cannot be inserted directly.
			XmlNode confirmationHiddenNode = xmlDocument.ImportNode(xmlDocument2.FirstChild, true);
			DevicesUtilities.UpdateDeviceOrDefaultContent(xpathExpression, confirmationHiddenNode, xmlDocument);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool ShouldGenerateHiddenItemsAbstractForm()
		{
			// Hidden items exist only to host pop-over controls, so their presence alone decides
			// whether the hidden-items block is generated.
			return this.HasPopOverControls();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateHiddenItemsAbstractForm(XmlDocument xmlDocument)
		{
			// Same placeholder contract as the conditional confirm: locate it first, then either
			// fill it or remove it.
			XPathExpression xpathExpression = XPathExpression.Compile("//textblock[@controlName=\"HiddenItems\"]");
			if (xmlDocument.SelectSingleNode(xpathExpression.Expression) == null)
			{
				// Thrown before the pop-over check, so a template missing HiddenItems fails even
				// when there are no pop-over controls.
				throw new WebPanelDesignerException(Resources.GeneratorResources.HiddenItemsTextBlockNotFound);
			}
			// Without pop-over controls the HiddenItems textblock is dropped from the document
			// instead of being left empty.
			if (!this.ShouldGenerateHiddenItemsAbstractForm())
			{
				DevicesUtilities.RemoveDeviceOrDefaultContent(xpathExpression, xmlDocument);
				return;
			}
			StringBuilder stringBuilder = new StringBuilder();
			// The invisible container div is the single root element that lets the combined markup
			// parse as one XML document below. Its name comes from the
			// Table_LineSeparator_ContextHelp_Container control key.
			stringBuilder.Append(HTMLElementHelper.DivStartElement(base.GetSpecialControlName("Table_LineSeparator_ContextHelp_Container"), "LanviRaTable_Invisible"));
			if (this.HasPopOverControls())
			{
				stringBuilder.Append(this.GetAbstractPopOverControls());
			}
			stringBuilder.Append(HTMLElementHelper.DivEndElement());
			// The finished string is the div start, the pop-over markup and the div end, in that
			// order. An unbalanced fragment from GetAbstractPopOverControls would make the parse
			// fail.
			string submittedXml = stringBuilder.ToString();
			XmlDocument xmlDocument2 = new XmlDocument();
			xmlDocument2.InnerXml = submittedXml;
			// The container is imported with all its descendants and then set as the device or
			// default content of the HiddenItems placeholder.
			XmlNode innerContext = xmlDocument.ImportNode(xmlDocument2.FirstChild, true);
			DevicesUtilities.UpdateDeviceOrDefaultContent(xpathExpression, innerContext, xmlDocument);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateHtmlFormSections(XmlDocument xmlDocument)
		{
			// Sections are appended in list order. An empty list leaves the document unchanged.
			foreach (string submittedXml in this.htmlFormSections)
			{
				// Each section string is parsed on its own, so each must be well-formed XML with a
				// single root element.
				XmlDocument xmlDocument2 = new XmlDocument();
				xmlDocument2.InnerXml = submittedXml;
				XmlNode innerContext = xmlDocument.ImportNode(xmlDocument2.FirstChild, true);
				// The imported node is added after any existing children of the document's first
				// node, with no device-specific handling.
				xmlDocument.FirstChild.AppendChild(innerContext);
			}
		}
	}
}
