/*
 * Fills in an XML form template for a web panel by finding placeholder elements through XPath on
 * their controlName attribute. Each placeholder is then removed, filled with generated markup, or
 * reported as a WebPanelDesignerException if it is missing from the template. The generated markup
 * comes from child nodes that implement IAbstractWebFormGenerator, from the conditional-confirm
 * dialog, from pop-over hidden items, and from the htmlFormSections strings. Generated strings are
 * parsed into temporary XmlDocuments and imported into the target document before they are
 * inserted. The class attributes declare the logical control, method and variable names that
 * GetControlName, GetMethodName and GetVariableName turn into generated names.
 */
using System.Text;
using System.Xml;
using System.Xml.XPath;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// These attribute keys are the logical names used in the form code below. For example,
	// "TableConditionalConfirm" and "ConfirmMessage" are resolved through GetControlName and
	// GetVariableName when the confirm dialog markup is built.
	[ControlDef("ButtonConfirmYes", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Persistent, "I_ButtonConfirmYes", IsTemplateable = true)]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Persistent, "I_ButtonConfirmNo", IsTemplateable = true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Persistent, "LineSeparatorUserControl", IsTemplateable = true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Persistent, "ContextHelpUserControl", IsTemplateable = true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Persistent, "PopOver_UC", IsTemplateable = true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Persistent, "PopOver_WC", IsTemplateable = true)]
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Persistent, "Section_CondConf_Dialog", IsTemplateable = true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Persistent, "Table_LineSeparator_ContextHelp_Container", IsTemplateable = true)]
	[ControlDef("PopOverSection", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Persistent, "PopOver_Section", IsTemplateable = true)]
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Persistent, "Section_CondConf_Dialog_Inner", IsTemplateable = true)]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Persistent, "Confirm_Hidden_ActionsTable", IsTemplateable = true)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Persistent, "TableConditionalConfirm", IsTemplateable = true)]
	[MethodDef("RefreshPage", MethodType_Enum.SystemAction, MethodVisibilityType_Enum.AlwaysPublic, "'U_RefreshPage'")]
	[MethodDef("ConfirmNo", MethodType_Enum.UserAction, MethodVisibilityType_Enum.AlwaysPrivate, "'ConfirmNo'", IsTemplateable = true)]
	[MethodDef("OpenPage", MethodType_Enum.SystemAction, MethodVisibilityType_Enum.AlwaysPublic, "'U_OpenPage'")]
	[MethodDef("StartPage", MethodType_Enum.SystemAction, MethodVisibilityType_Enum.AlwaysPublic, "'U_StartPage'")]
	[MethodDef("ConfirmYes", MethodType_Enum.UserAction, MethodVisibilityType_Enum.AlwaysPrivate, "'ConfirmYes'", IsTemplateable = true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.UserAction, MethodVisibilityType_Enum.ReadOnly, "PopOver_UC.ActivateComponent", IsTemplateable = true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.UserAction, MethodVisibilityType_Enum.ReadOnly, "PopOver_UC.ClearComponent", IsTemplateable = true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.UserAction, MethodVisibilityType_Enum.AlwaysPrivate, "GlobalEvents.SELDAZO_WizardConfirm", IsTemplateable = true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.SystemAction, MethodVisibilityType_Enum.AlwaysPublic, "'U_WizardConfirm'", IsTemplateable = true)]
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[VariableDef("Message", VariableVisibilityType_Enum.Output)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Output)]
	[VariableDef("Window", VariableVisibilityType_Enum.Output)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Input, "MultiRowCurrentIndex", IsTemplateable = true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Input, "InCollection", IsTemplateable = true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Output)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Output, "ServerDateVariable", IsTemplateable = true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Output, "ServerNowVariable", IsTemplateable = true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Output, "GridStateFilterValue", IsTemplateable = true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Output, "GridStateKey", IsTemplateable = true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Input, "GridState", IsTemplateable = true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Input, "ActivityListItem", IsTemplateable = true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Input, "ActivityList", IsTemplateable = true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Output, "ConfirmationRequired", IsTemplateable = true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Output, "ConfirmMessage", IsTemplateable = true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Input, "ConfirmationSubId", IsTemplateable = true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Output, "LineSeparatorControlsListItem", IsTemplateable = true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Output, "HttpRequest")]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Input, "LineSeparatorControlsList", IsTemplateable = true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Input, "ControlsList", IsTemplateable = true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Output, "ControlsListItem", IsTemplateable = true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Output, "WizardData", IsTemplateable = true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Output, "ColumnTitle", IsTemplateable = true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Output, "GridColumnSelectedByDefault", IsTemplateable = true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Output, "AttributeName", IsTemplateable = true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Output, "GridColumns", IsTemplateable = true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Output, "CurrentColumn", IsTemplateable = true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Output, "GridColumn", IsTemplateable = true)]
	[MethodDef("Start", MethodType_Enum.UserAction, MethodVisibilityType_Enum.ReadOnly, "Start", IsTemplateable = false)]
	[MethodDef("Refresh", MethodType_Enum.UserAction, MethodVisibilityType_Enum.ReadOnly, "Refresh", IsTemplateable = false)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Output, "MultipleFilterItem_{InternalName}", IsTemplateable = true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Output, "SELDAZOFilterValuesSDT_{InternalName}", IsTemplateable = true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Output, "SELDAZOFilterValuesSDTItem_{InternalName}", IsTemplateable = true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Output, "FoundColumn", IsTemplateable = true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Output, "WizardStepCompleted", IsTemplateable = true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.Output, "SavedGridView", IsTemplateable = true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Output, "WizardItemIndex", IsTemplateable = true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Output, "WizardMainSDT", IsTemplateable = true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Output, "WizardItemInCollection", IsTemplateable = true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Output, "PopOverControls", IsTemplateable = true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Output, "PopOverControlsItem", IsTemplateable = true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Output, "PopOverSelectedUrl", IsTemplateable = true)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, LayoutNodes.IHTMLFormProcessor, IDynamicVariablesGenerator, Jalnora.SELDAZO.Common.Helpers.PopOver.IPopOverGenerator, IForm
	{
		// The error viewer placeholder is handled in one of two ways, depending on NeedErrorView:
		// it is kept as it is, or it is removed and must therefore exist.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void UpdateErrorViewerAbstractForm(XmlDocument xmlDocument)
		{
			// When an error view is needed, the method returns early and leaves the errorviewer
			// element in the template exactly as written.
			if (NeedErrorView)
			{
				return;
			}
			XPathExpression xPathExpression = XPathExpression.Compile("//errorviewer[@controlName=\"SELDAZOErrorViewer\"]");
			// A template without the SELDAZOErrorViewer placeholder is a template error rather
			// than an optional part, so removal is only attempted after at least one match is
			// found.
			if (xmlDocument.SelectNodes(xPathExpression.Expression).Count != 0)
			{
				RemoveNodes(xPathExpression, xmlDocument);
			}
			else
			{
				throw new WebPanelDesignerException(ErrorViewerNotFoundMessage());
			}
		}

		// Rebuilds the ContentTable placeholder with one wrapped block per generating child, in
		// the order of Children. Children that do not implement IAbstractWebFormGenerator are
		// skipped and add nothing.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void UpdateChildrenContentAbstractForm(XmlDocument xmlDocument, WebFormPart webFormPart)
		{
			XPathExpression xPathExpression = XPathExpression.Compile("//table[@controlName=\"ContentTable\"]");
			// SelectSingleNode takes only the first ContentTable match, so any later duplicates in
			// the template are not filled here.
			XmlNode xmlNode = xmlDocument.SelectSingleNode(xPathExpression.Expression);
			if (xmlNode == null)
			{
				throw new WebPanelDesignerException(ContentTableNotFoundMessage());
			}
			StringBuilder stringBuilder = new StringBuilder();
			foreach (BaseDesignerNode baseDesignerNode in Children)
			{
				IAbstractWebFormGenerator generator = baseDesignerNode as IAbstractWebFormGenerator;
				if (generator == null)
				{
					continue;
				}
				// Each generated child is wrapped as content prefix, cell prefix, child markup,
				// cell suffix, content suffix. The prefixes and suffixes only balance if all four
				// are appended for every child.
				stringBuilder.Append(ChildContentPrefix());
				stringBuilder.Append(ChildCellPrefix());
				stringBuilder.Append(generator.GenerateAbstractWebForm(webFormPart));
				stringBuilder.Append(ChildCellSuffix());
				stringBuilder.Append(ChildContentSuffix());
			}
			// Assigning InnerXml parses the whole concatenated string and discards the table's
			// previous children. The string must be a well-formed XML fragment, or XmlException is
			// thrown. With no generating children, the table is left empty.
			xmlNode.InnerXml = stringBuilder.ToString();
			// The node passed to ReplaceNodes is the same one already selected from the document,
			// now with its new inner content.
			ReplaceNodes(xPathExpression, xmlNode, xmlDocument);
		}

		// Returns null when there is no conditional confirm. UpdateConditionalConfirmAbstractForm
		// treats that null as the signal to remove the ConditionalConfirm placeholder.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		string GenerateConditionalConfirmHiddenAbstractForm()
		{
			if(HasConditionalConfirm())
			{
				((FormDesignerPart)DesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
				StringBuilder stringBuilder=new StringBuilder();
				// The table, dialog sections, message variable, hidden actions table, Yes/No
				// buttons and ConfirmYes/ConfirmNo methods are all resolved from the names
				// declared in the class attributes. The arguments are passed in that order.
				AppendConditionalConfirmHidden(stringBuilder, GetControlName("TableConditionalConfirm"), GetControlName("Section_CondConf_Dialog"), GetControlName("Section_CondConf_DialogInner"), GetVariableName("ConfirmMessage"), GetControlName("Confirm_Hidden_ActionsTable"), GetControlName("ButtonConfirmYes"), GetControlName("ButtonConfirmNo"), GetMethodName("ConfirmYes"), GetMethodName("ConfirmNo"));
				return stringBuilder.ToString();
			}
			return null;
		}

		// The hidden dialog markup is generated before the placeholder is checked. Because of
		// this, a missing ConditionalConfirm textblock throws whether or not this form uses a
		// conditional confirm.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void UpdateConditionalConfirmAbstractForm(XmlDocument xmlDocument)
		{
			string hiddenContent = GenerateConditionalConfirmHiddenAbstractForm();
			XPathExpression xPathExpression = XPathExpression.Compile("//textblock[@controlName=\"ConditionalConfirm\"]");
			if (xmlDocument.SelectNodes(xPathExpression.Expression).Count == 0)
			{
				throw new WebPanelDesignerException(ConditionalConfirmNotFoundMessage());
			}
			// Both null and empty content mean there is nothing to show, so the placeholder is
			// removed rather than replaced with an empty element.
			if (string.IsNullOrEmpty(hiddenContent))
			{
				RemoveNodes(xPathExpression, xmlDocument);
			}
			else
			{
				XmlDocument contentDocument = new XmlDocument();
				// LoadXml requires exactly one root element, so the generated dialog markup must
				// be wrapped in a single outer element.
				contentDocument.LoadXml(hiddenContent);
				// ImportNode with deep set to true copies the whole subtree into xmlDocument's
				// ownership. A node owned by contentDocument cannot be inserted directly, because
				// XmlDocument rejects nodes from a different document context.
				XmlNode xmlNode = xmlDocument.ImportNode(contentDocument.DocumentElement, true);
				ReplaceNodes(xPathExpression, xmlNode, xmlDocument);
			}
		}

		// Hidden items are generated only when the form has pop-over controls. When there are
		// none, the HiddenItems placeholder is dropped.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		bool ShouldGenerateHiddenItemsAbstractForm()
		{
			return HasPopOverControls();
		}

		// Follows the same pattern as the conditional confirm: the placeholder must exist, is
		// removed when nothing applies, and is otherwise replaced by one imported element.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void UpdateHiddenItemsAbstractForm(XmlDocument xmlDocument)
		{
			XPathExpression xPathExpression = XPathExpression.Compile("//textblock[@controlName=\"HiddenItems\"]");
			if (xmlDocument.SelectNodes(xPathExpression.Expression).Count == 0)
			{
				throw new WebPanelDesignerException(HiddenItemsNotFoundMessage());
			}
			if (!ShouldGenerateHiddenItemsAbstractForm())
			{
				RemoveNodes(xPathExpression, xmlDocument);
				return;
			}
			StringBuilder stringBuilder = new StringBuilder();
			// The container uses the LanviRaTable_Invisible class so that the hidden items
			// take up no visible space in the rendered form.
			stringBuilder.Append(GetTableStartMarkup(GetControlName("Table_LineSeparator_ContextHelp_Container"), "LanviRaTable_Invisible"));
			if (HasPopOverControls())
			{
				stringBuilder.Append(GetAbstractPopOverControls());
			}
			// The table start and end markup give the generated string a single root element,
			// which LoadXml needs even when the inner content is several elements.
			stringBuilder.Append(GetTableEndMarkup());
			XmlDocument contentDocument = new XmlDocument();
			contentDocument.LoadXml(stringBuilder.ToString());
			XmlNode xmlNode = xmlDocument.ImportNode(contentDocument.DocumentElement, true);
			ReplaceNodes(xPathExpression, xmlNode, xmlDocument);
		}

		// Appends every string in htmlFormSections, in list order, as a new last child of the
		// document root. An empty list leaves the document unchanged. Each string must be
		// well-formed XML with one root element, or LoadXml throws.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void UpdateHtmlFormSections(XmlDocument xmlDocument)
		{
			foreach (string section in htmlFormSections)
			{
				// Each section is parsed in its own XmlDocument, so a malformed section fails by
				// itself. Sections parsed before it have already been appended by then.
				XmlDocument sectionDocument = new XmlDocument();
				sectionDocument.LoadXml(section);
				XmlNode xmlNode = xmlDocument.ImportNode(sectionDocument.DocumentElement, true);
				// AppendChild places each section after all of the template's existing root
				// content and after any sections appended earlier.
				xmlDocument.DocumentElement.AppendChild(xmlNode);
			}
		}
	}
}
