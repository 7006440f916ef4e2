namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Runtime.CompilerServices;
	using System.Text;
	using System.Xml;
	using System.Xml.XPath;

	using Artech.Architecture.Common;
	using Artech.Common.Collections;
	using Artech.Common.Cryptography;
	using Artech.Common.Diagnostics;
	using Artech.Common.Helpers;
	using Artech.Common.Helpers.Errors;
	using Artech.Common.Helpers.LanviRa;
	using Artech.Common.Helpers.Reflection;
	using Artech.Common.IO;
	using Artech.Common.Notifications;
	using Artech.Common.Objects;
	using Artech.Common.Services;
	using Artech.Common.Texts;
	using Artech.Common.Util;
	using Artech.Common.Xml;
	using Artech.Core.Messages;
	using Artech.Core.UI.Framework.Messages;
	using Artech.Genexus.Common;
	using Artech.Genexus.Common.CoreObjects;
	using Artech.Genexus.Common.Expressions;
	using Artech.Genexus.Common.Helpers;
	using Artech.Genexus.Common.Objects;
	using Artech.Genexus.Common.Objects.Properties;
	using Artech.Genexus.Common.Parts;
	using Artech.Genexus.Common.Parts.SDT;
	using Artech.Genexus.Common.Types;
	using Jalnora.SELDAZO.Common.Helpers;
	using Jalnora.SELDAZO.ObjectDesigner;
	using Jalnora.SELDAZO.ObjectDesigner.Expressions;
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.Interop.DynamicSetting;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using Jalnora.SELDAZO.Packages.Editors.UI.Helpers;
	using Jalnora.SELDAZO.WebPanelBuilderGen.DynamicSetting;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Enums;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Util;

	// Declares the controls, variables and methods this root node contributes to a web panel.
	// Names containing {InternalName} are expanded per node, so each node gets its own filter
	// variables.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof (LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.BuilderControl, ControlVisibilityType_Enum.Public, "Section_CondConf_Dialog", true)]
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.BuilderControl, ControlVisibilityType_Enum.Public, "Section_CondConf_Dialog_Inner", true)]
	[VariableDef("Window", VariableVisibilityType_Enum.Private, "Window", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.Private, "Message", false)]
	[ControlDef("ButtonConfirmYes", ControlType_Enum.BuilderControl, ControlVisibilityType_Enum.Public, "I_ButtonConfirmYes", true)]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.BuilderControl, ControlVisibilityType_Enum.Public, "I_ButtonConfirmNo", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.BuilderControl, ControlVisibilityType_Enum.Public, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.BuilderControl, ControlVisibilityType_Enum.Public, "Table_LineSeparator_ContextHelp_Container", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext", false)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt", false)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.BuilderControl, ControlVisibilityType_Enum.Public, "ContextHelpUserControl", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.StandardMethod, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.StandardMethod, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
	[MethodDef("Refresh", MethodType_Enum.StandardMethod, MethodVisibilityType_Enum.Internal, "Refresh", false)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Private, "HttpRequest", false)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired", true)]
	[MethodDef("Start", MethodType_Enum.StandardMethod, MethodVisibilityType_Enum.Internal, "Start", false)]
	[MethodDef("OpenPage", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.Protected, "'U_OpenPage'", false)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable", true)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.BuilderControl, ControlVisibilityType_Enum.Public, "TableConditionalConfirm", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn", true)]
	[VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.Private, "K2BFilterValuesSDT_{InternalName}", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault", true)]
	[VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "K2BFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}", true)]
	[MethodDef("RefreshPage", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.Protected, "'U_RefreshPage'", false)]
	[MethodDef("StartPage", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.Protected, "'U_StartPage'", false)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.StandardMethod, MethodVisibilityType_Enum.Public, "GlobalEvents.K2B_WizardConfirm", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.Protected, "'U_WizardConfirm'", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.BuilderControl, ControlVisibilityType_Enum.Public, "LineSeparatorUserControl", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, Commands.IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, LayoutNodes.IHTMLFormProcessor, IDynamicVariablesGenerator
	{
		// Replaces the contents of the ContentTable with the markup of every direct child node
		// that implements IAbstractWebFormGenerator, in child order. Whatever was inside the table
		// before is discarded. With no such children the table ends up empty apart from
		// whitespace.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateChildrenContentAbstractForm(XmlDocument xmlDocument, WebFormPart webFormPart)
		{
			XPathExpression xPathExpression;
			XmlNode xmlNode;
			StringBuilder stringBuilder;
			xPathExpression = XPathExpression.Compile("//table[@controlName=\"ContentTable\"]");
			xmlNode = xmlDocument.SelectSingleNode(xPathExpression.Expression);
			// The layout template must contain the ContentTable; without it there is nowhere to
			// place the children, so generation stops with an error.
			if (xmlNode == null)
			{
				throw new WebPanelDesignerException("Unable to update the ContentTable control in the HTML form definition");
			}
			stringBuilder = new StringBuilder();
			foreach (BaseDesignerNode designerNode in Nodes)
			{
				if (designerNode is IAbstractWebFormGenerator)
				{
					stringBuilder.Append(Environment.NewLine);
					stringBuilder.Append(StringUtil.Indent());
					stringBuilder.Append(((IAbstractWebFormGenerator)designerNode).UpdateHtlmForm(webFormPart));
					stringBuilder.Append(StringUtil.UnIndent());
					stringBuilder.Append(Environment.NewLine);
				}
			}
			// Assigning InnerXml parses the concatenated fragments, so every child must return
			// well-formed XML. A malformed fragment throws here.
			xmlNode.InnerXml = stringBuilder.ToString();
			ReplaceNode(xPathExpression, xmlNode, xmlDocument);
		}

		// Builds the hidden conditional-confirm dialog markup, or returns null when the panel has
		// no conditional confirm. The caller treats null or empty as a request to remove the
		// placeholder.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GenerateConditionalConfirmHiddenAbstractForm()
		{
			if (HasConditionalConfirm())
			{
				WebPanelDesignerSettings webPanelDesignerSettings = WebDesigner.GetSettingsProperties<WebPanelDesignerSettings>();
				StringBuilder stringBuilder = new StringBuilder();
				stringBuilder.Append(WebLayoutHelper.DivStart(ControlName("TableConditionalConfirm"), "Table_ConditionalConfirm"));
				stringBuilder.Append(Environment.NewLine);
				stringBuilder.Append(StringUtil.Indent());
				stringBuilder.Append(WebLayoutHelper.DivStart(ControlName("Section_CondConf_Dialog"), "Section_CondConf_Dialog"));
				stringBuilder.Append(Environment.NewLine);
				stringBuilder.Append(StringUtil.Indent());
				stringBuilder.Append(WebLayoutHelper.DivStart(ControlName("Section_CondConf_DialogInner"), "Section_CondConf_DialogInner"));
				stringBuilder.Append(Environment.NewLine);
				stringBuilder.Append(StringUtil.Indent());
				// The message variable is rendered hidden, disabled, read-only and without a
				// label, so it only carries the confirm text to the dialog and is never edited by
				// the user.
				Dictionary<string, object> dictionary = new Dictionary<string, object>();
				dictionary["visible"] = false;
				dictionary["labelPosition"] = "None";
				dictionary["enabled"] = false;
				dictionary["ReadOnly"] = true;
				stringBuilder.Append(WebLayoutHelper.Variable(Variable("ConfirmMessage"), "Attribute_ConditionalConfirm", null, null, dictionary));

				stringBuilder.Append(StringUtil.UnIndent());
				stringBuilder.Append(Environment.NewLine);
				stringBuilder.Append(Environment.NewLine);
				stringBuilder.Append(StringUtil.Indent());
				stringBuilder.Append(WebLayoutHelper.DivStart(ControlName("Confirm_Hidden_ActionsTable"), null));
				stringBuilder.Append(Environment.NewLine);
				stringBuilder.Append(StringUtil.Indent());

				// Only the Yes button uses ButtonConfirmCssClass; the No button uses the general
				// ButtonCssClass, so the two buttons can be styled differently through the
				// settings.
				stringBuilder.Append(WebLayoutHelper.Button(ControlName("ButtonConfirmYes"), webPanelDesignerSettings.ButtonConfirmYesCaption, webPanelDesignerSettings.ButtonConfirmCssClass, Method("ConfirmYes")));
				stringBuilder.Append(StringUtil.UnIndent());
				stringBuilder.Append(StringUtil.Indent());
				stringBuilder.Append(WebLayoutHelper.Button(ControlName("ButtonConfirmNo"), webPanelDesignerSettings.ButtonConfirmNoCaption, webPanelDesignerSettings.ButtonCssClass, Method("ConfirmNo")));
				stringBuilder.Append(StringUtil.UnIndent());
				stringBuilder.Append(Environment.NewLine);
				// Four DivStart calls are opened above and closed by the four DivEnd calls in
				// reverse order. The result must parse as one well-formed XML element because the
				// caller loads it with XmlDocument.InnerXml.
				stringBuilder.Append(WebLayoutHelper.DivEnd());

				stringBuilder.Append(StringUtil.UnIndent());
				stringBuilder.Append(Environment.NewLine);
				stringBuilder.Append(WebLayoutHelper.DivEnd());

				stringBuilder.Append(StringUtil.UnIndent());
				stringBuilder.Append(Environment.NewLine);
				stringBuilder.Append(WebLayoutHelper.DivEnd());

				stringBuilder.Append(StringUtil.UnIndent());
				stringBuilder.Append(Environment.NewLine);
				stringBuilder.Append(WebLayoutHelper.DivEnd());

				return stringBuilder.ToString();
			}
			return null;
		}

		// Produces the hidden K2BLineSeparator user control, or null when it should not be
		// generated. The markup has no surrounding element of its own;
		// UpdateHiddenItemsAbstractForm wraps it in a container div.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GenerateLineSeparatorHiddenAbstractForm()
		{
			if (ShouldGenerateLineSeparatorUserControl())
			{
				StringBuilder stringBuilder = new StringBuilder();
				stringBuilder.Append(Environment.NewLine);
				stringBuilder.Append(StringUtil.Indent());
				Dictionary<string, object> formVariableProperties = new Dictionary<string, object>();
				// The property value is the variable name prefixed with "&", so the control is
				// bound to the variable itself rather than given a literal string.
				formVariableProperties["ListControls"] = String.Concat("&", Variable("LineSeparatorControlsList"));

				stringBuilder.Append(WebLayoutHelper.UserControl(WebDesigner.Model, ControlName("LineSeparatorUserControl"), "K2BLineSeparator", formVariableProperties));
				stringBuilder.Append(StringUtil.UnIndent());
				stringBuilder.Append(Environment.NewLine);
				return stringBuilder.ToString();
			}
			return null;
		}

		// Swaps the ConditionalConfirm placeholder textblock for the generated dialog, or deletes
		// the placeholder when no dialog is generated.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateConditionalConfirmAbstractForm(XmlDocument xmlDocument)
		{
			String conditionalConfirmHiddenItems = GenerateConditionalConfirmHiddenAbstractForm();
			XPathExpression xpathDoc = XPathExpression.Compile("//textblock[@controlName=\"ConditionalConfirm\"]");
			// The placeholder is checked before the null test. Because of this, a template without
			// it fails even when no dialog is needed.
			if (xmlDocument.SelectNodes(xpathDoc.Expression).Count == 0)
			{
				throw new WebPanelDesignerException("Unable to find the ConditionalConfirm control in the HTML form definition");
			}
			if (String.IsNullOrEmpty(conditionalConfirmHiddenItems))
			{
				RemoveNode(xpathDoc, xmlDocument);
				return;
			}

			// The fragment is parsed in a separate document and imported, because a node from one
			// XmlDocument cannot be inserted into another without ImportNode.
			XmlDocument doc = new XmlDocument();
			doc.InnerXml = conditionalConfirmHiddenItems;
			XmlNode textBlockConditionConfimNode = xmlDocument.ImportNode(doc.DocumentElement, true);
			ReplaceNode(xpathDoc, textBlockConditionConfimNode, xmlDocument);
		}
		
		// Swaps the HiddenItems placeholder textblock for an invisible container holding the line
		// separator control, or deletes the placeholder when nothing is generated. In this method
		// the local name conditionalConfirmHiddenItems holds the line separator markup.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateHiddenItemsAbstractForm(XmlDocument xmlDocument)
		{
			String conditionalConfirmHiddenItems = GenerateLineSeparatorHiddenAbstractForm();
			XPathExpression xpathDoc = XPathExpression.Compile("//textblock[@controlName=\"HiddenItems\"]");
			// A missing HiddenItems placeholder throws even if the line separator is not needed.
			if (xmlDocument.SelectNodes(xpathDoc.Expression).Count == 0)
			{
				throw new WebPanelDesignerException("Unable to find the HiddenItems control in the HTML form definition");
			}
			if (String.IsNullOrEmpty(conditionalConfirmHiddenItems))
			{
				RemoveNode(xpathDoc, xmlDocument);
				return;
			}
			StringBuilder panelGeneratedSource = new StringBuilder();
			// The wrapper gives the separator markup a single root element, so it can be loaded as
			// XmlDocument.DocumentElement. The markup alone has leading and trailing whitespace
			// around the control.
			panelGeneratedSource.Append(WebLayoutHelper.DivStart(ControlName("Table_LineSeparator_ContextHelp_Container"), "LanviRaTable_Invisible"));
			if (!String.IsNullOrEmpty(conditionalConfirmHiddenItems))
			{
				panelGeneratedSource.Append(conditionalConfirmHiddenItems);
			}
			panelGeneratedSource.Append(WebLayoutHelper.DivEnd());
			XmlDocument doc = new XmlDocument();
			doc.InnerXml = panelGeneratedSource.ToString();
			XmlNode textBlockHiddenItemsNode = xmlDocument.ImportNode(doc.DocumentElement, true);
			ReplaceNode(xpathDoc, textBlockHiddenItemsNode, xmlDocument);
		}
	}
}
