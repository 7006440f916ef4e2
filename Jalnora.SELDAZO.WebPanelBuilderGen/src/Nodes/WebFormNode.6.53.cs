/*
 * Builds the abstract web form XML for this web panel node and returns it as one XML string.
 * GetAbstractWebForm loads a template document from the part's KB model, then runs a fixed chain
 * of passes that edit that same XmlDocument in place: title, error viewer, child content, the two
 * hidden placeholders, appended HTML sections and three cleanup passes. The HiddenItems and
 * ConditionalConfirm passes each require a textblock placeholder in the template. Each one
 * replaces it with markup built as text through WebLayoutHelper, or removes it when nothing is
 * generated, and throws WebPanelDesignerException if the placeholder is absent. The instance lists
 * NonDeletableTables and htmlFormSections are reset at the start of every call, and
 * UpdateHtmlFormSections appends whatever htmlFormSections holds by the time it runs.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.XPath;

using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Utils.Extensions;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes {
    // The attributes register the node with the designer as "WebForm", with its caption taken from
    // the Title property. They also declare the variables, methods and controls the node
    // generates. The first argument is the key the code below passes to GetVariableName,
    // GetControlName and CallManualNode, for example "ButtonConfirmYes". The third argument is the
    // generated name, which can differ from the key: "StepCompleted" becomes "WizardStepCompleted"
    // and "ButtonConfirmYes" becomes "I_ButtonConfirmYes".
    [Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible=false, CaptionProperties="Title")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("Window", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.PROTECTED, "Window", false)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("Message", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.PROTECTED, "Message", false)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("MultiRowCurrentIndex", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.PUBLIC, "MultiRowCurrentIndex", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("InCollection", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.PUBLIC, "InCollection", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("TrnContext", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.PROTECTED, "TrnContext", false)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridState", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.PUBLIC, "GridState", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridStateFilterValue", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.PROTECTED, "GridStateFilterValue", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("TrnContextAtt", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.PROTECTED, "TrnContextAtt", false)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridStateKey", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.PROTECTED, "GridStateKey", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("HttpRequest", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.PROTECTED, "HttpRequest", false)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ConfirmationRequired", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.PROTECTED, "ConfirmationRequired", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ActivityListItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.PUBLIC, "ActivityListItem", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ConfirmMessage", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.PROTECTED, "ConfirmMessage", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ConfirmationSubId", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.PUBLIC, "ConfirmationSubId", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ActivityList", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.PUBLIC, "ActivityList", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("LineSeparatorControlsList", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.PUBLIC, "LineSeparatorControlsList", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("LineSeparatorControlsListItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.PROTECTED, "LineSeparatorControlsListItem", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ContextualHelpControlsList", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.PUBLIC, "ControlsList", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ContextualHelpControlsListItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.PROTECTED, "ControlsListItem", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ServerDateVariable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.PROTECTED, "ServerDateVariable", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridColumn", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.PROTECTED, "GridColumn", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("SELDAZOFilterValuesSDT", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.PROTECTED, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ColumnTitle", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.PROTECTED, "ColumnTitle", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("SelectedByDefault", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.PROTECTED, "GridColumnSelectedByDefault", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("SELDAZOFilterValuesSDTItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.PROTECTED, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDef("Refresh", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.SIMPLE, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.EXTENDED, "Refresh", false)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDef("OpenPage", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.USER, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.USER, "'U_OpenPage'", false)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("MultipleFilterItem", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.PROTECTED, "MultipleFilterItem_{InternalName}", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDef("Start", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.SIMPLE, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.EXTENDED, "Start", false)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("AttributeName", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.PROTECTED, "AttributeName", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDef("StartPage", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.USER, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.USER, "'U_StartPage'", false)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDef("RefreshPage", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.USER, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.USER, "'U_RefreshPage'", false)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("StepCompleted", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.PROTECTED, "WizardStepCompleted", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("WizardMainSDT", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.PROTECTED, "WizardMainSDT", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("ServerNowVariable", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.PROTECTED, "ServerNowVariable", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("WizardData", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.PROTECTED, "WizardData", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("WizardItemInCollection", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.PROTECTED, "WizardItemInCollection", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridColumns", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.PROTECTED, "GridColumns", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("CurrentColumn", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.PROTECTED, "CurrentColumn", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("WizardItemIndex", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.PROTECTED, "WizardItemIndex", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("FoundColumn", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.PROTECTED, "FoundColumn", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("Section_CondConf_Dialog", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.VIEW, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.USER, "Section_CondConf_Dialog", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("Section_CondConf_DialogInner", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.VIEW, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.USER, "Section_CondConf_Dialog_Inner", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("ButtonConfirmYes", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.VIEW, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.USER, "I_ButtonConfirmYes", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("ButtonConfirmNo", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.VIEW, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.USER, "I_ButtonConfirmNo", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("Confirm_Hidden_ActionsTable", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.VIEW, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.USER, "Confirm_Hidden_ActionsTable", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("Table_LineSeparator_ContextHelp_Container", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.VIEW, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.USER, "Table_LineSeparator_ContextHelp_Container", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("ContextHelpUserControl", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.VIEW, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.USER, "ContextHelpUserControl", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDef("ConfirmNo", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.SIMPLE, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.PRIVATE, "'ConfirmNo'", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDef("ConfirmYes", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.SIMPLE, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.PRIVATE, "'ConfirmYes'", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("TableConditionalConfirm", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.VIEW, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.USER, "TableConditionalConfirm", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("LineSeparatorUserControl", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.VIEW, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.USER, "LineSeparatorUserControl", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDef("GlobalWizardConfirm", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.SIMPLE, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.PRIVATE, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.MethodDef("UserWizardConfirm", Jalnora.SELDAZO.ObjectDesigner.Generator.MethodType_Enum.USER, Jalnora.SELDAZO.ObjectDesigner.Generator.MethodVisibilityType_Enum.USER, "'U_WizardConfirm'", true)]
	public partial class WebFormNode : BaseDesignerRootNode, Jalnora.SELDAZO.ObjectDesigner.Interop.IVariablesGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.IMethodsGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.IWebFormGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.IRulesGenerator, Jalnora.SELDAZO.ObjectDesigner.Commands.IGetCommands, Jalnora.SELDAZO.ObjectDesigner.Interop.INodeGetDefaultValue, Jalnora.SELDAZO.ObjectDesigner.Interop.IAbstractWebFormGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.ISelectWebFormGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.INodeIsVisibleProperty, Jalnora.SELDAZO.ObjectDesigner.Interop.ILanviRaPreview, Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.IHTMLFormProcessor, Jalnora.SELDAZO.ObjectDesigner.Interop.IDynamicVariablesGenerator
    {
        #region Abstract Form

        // Produces the abstract form for the given part by running every pass on one shared
        // XmlDocument. The order matters. Both placeholder passes must run while their textblocks
        // still exist. Sections are appended only after the placeholders are resolved. The three
        // cleanup passes come last, so they work on the finished tree rather than on a template
        // that is still being filled.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GetAbstractWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
        {
            // Both lists are recreated on every call, so sections or table names collected during
            // an earlier generation do not carry over into this one.
            NonDeletableTables = new List<string>();
            htmlFormSections = new List<string>();
            // The template comes from the part's KB model. Later passes expect it to contain
            // textblocks whose controlName is "HiddenItems" or "ConditionalConfirm"; if either is
            // missing, generation stops with an exception.
            XmlDocument doc = GetAbstractXML(webFormPart.KBModel);
            UpdateTitleAbstractForm(doc);
            UpdateErrorViewerAbstractForm(doc);
            // This is the only pass that receives the web form part itself; the others work only
            // on the document and this node's own state.
            UpdateChildrenContentAbstractForm(doc, webFormPart);
            UpdateHiddenItemsAbstractForm(doc);
            UpdateConditionalConfirmAbstractForm(doc);
            // Runs after both placeholder passes, so the appended sections always end up after the
            // template's existing content under the root element.
            UpdateHtmlFormSections(doc);
            // Cleanup starts here and runs in a fixed order: cells, then rows, then tables, each
            // on the tree left by the step before.
            CleanupDisposableCells(doc);
            CleanupEmptyRows(doc);
            CleanupRedundantTables(doc);
            // OuterXml includes the root element itself, so the caller gets a complete XML
            // document as text.
            return doc.OuterXml;
        }

        // Appends each string in htmlFormSections as a new last child of the root, in list order;
        // an empty list leaves the document unchanged. Each string must be well-formed XML with a
        // single root element, otherwise the InnerXml setter throws an XmlException.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void UpdateHtmlFormSections(XmlDocument xmlDocument) {
            foreach (string section in htmlFormSections) {
                // A fresh XmlDocument is used to parse each section on its own, so one section's
                // content cannot interfere with the next.
                XmlDocument doc = new XmlDocument();
                doc.InnerXml = section;
                // ImportNode with deep set to true copies the section and all its descendants into
                // the target document's ownership. A node from another XmlDocument cannot be
                // appended directly.
                XmlNode cellNode = xmlDocument.ImportNode(doc.DocumentElement, true);
                xmlDocument.DocumentElement.AppendChild(cellNode);
            }
        }

        // Resolves the ConditionalConfirm placeholder. When the node has a conditional confirm,
        // the placeholder becomes the confirmation dialog; otherwise it is deleted. The confirm
        // markup is generated before the placeholder is checked, but a missing placeholder throws
        // either way.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void UpdateConditionalConfirmAbstractForm(XmlDocument xmlDocument) {
            string hidden = this.GenerateConditionalConfirmHiddenAbstractForm();
            // The expression matches any textblock element at any depth whose controlName
            // attribute is exactly "ConditionalConfirm"; only its Expression text is passed to
            // SelectNodes.
            XPathExpression xpathExpression = XPathExpression.Compile("//textblock[@controlName=\"ConditionalConfirm\"]");
            // The template must contain the placeholder even when no confirm is generated, so a
            // missing placeholder is always reported as an error.
            if (xmlDocument.SelectNodes(xpathExpression.Expression).Count == 0) {
                throw new WebPanelDesignerException(Properties.Resources.ConditionalConfirmPlaceholderNotFound);
            }
            // The generator returns null when HasConditionalConfirm is false. The placeholder is
            // then removed so no empty textblock is left in the form.
            if (string.IsNullOrEmpty(hidden)) {
                RemoveNode(xpathExpression, xmlDocument);
                return;
            }
            // The generated markup has exactly one root, the TableConditionalConfirm table, so it
            // can be parsed as a document and its DocumentElement imported.
            XmlDocument hiddenItemsDocs = new XmlDocument();
            hiddenItemsDocs.InnerXml = hidden;
            XmlNode node = xmlDocument.ImportNode(hiddenItemsDocs.DocumentElement, true);
            ReplaceNode(xpathExpression, node, xmlDocument);
		}

        // Resolves the HiddenItems placeholder with the line separator user control. Unlike the
        // confirm pass, the generator returns only a row, so the container table is added here
        // around it.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void UpdateHiddenItemsAbstractForm(XmlDocument xmlDocument) {
			// A null or empty result means no line separator is needed, and the placeholder is
			// removed below.
			string hidden = this.GenerateLineSeparatorHiddenAbstractForm();
			XPathExpression xpathExpression = XPathExpression.Compile("//textblock[@controlName=\"HiddenItems\"]");
			if (xmlDocument.SelectNodes(xpathExpression.Expression).Count == 0) {
				throw new WebPanelDesignerException(Properties.Resources.HiddenItemsPlaceholderNotFound);
			}
			if (string.IsNullOrEmpty(hidden)) {
				RemoveNode(xpathExpression, xmlDocument);
				return;
			}
			StringBuilder textContainer = new StringBuilder();
			// The text from AddDesignAttribute opens the container table: it is paired with the
			// EndTable appended after the row. The "LanviRaTable_Invisible" design attribute is
			// applied to that table.
			textContainer.Append(this.GetControlName("Table_LineSeparator_ContextHelp_Container")
                                 .AddDesignAttribute("LanviRaTable_Invisible"));
			textContainer.Append(hidden);
			textContainer.Append(WebLayoutHelper.EndTable());
			XmlDocument hiddenItemsDocs = new XmlDocument();
			// Opening table, row and closing table together form one element, which is what lets
			// the wrapped string be parsed as a document.
			hiddenItemsDocs.InnerXml = textContainer.ToString();
			XmlNode node = xmlDocument.ImportNode(hiddenItemsDocs.DocumentElement, true);
			ReplaceNode(xpathExpression, node, xmlDocument);
		}

        // Returns a single row holding one cell with the SELDAZOLineSeparator user control, or
        // null when ShouldGenerateLineSeparatorUserControl is false. The row has no table of its
        // own, because UpdateHiddenItemsAbstractForm supplies the container table.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private string GenerateLineSeparatorHiddenAbstractForm() {
			if (ShouldGenerateLineSeparatorUserControl()) {
				StringBuilder hiddenTableAbstractForm = new StringBuilder();
				hiddenTableAbstractForm.Append(WebLayoutHelper.BeginRow());
				hiddenTableAbstractForm.Append(WebLayoutHelper.BeginCell());

				// The user control's ListControls parameter is built from the generated name of
				// the LineSeparatorControlsList variable.
				Dictionary<string, object> parameters = new Dictionary<string, object> {
					{ "ListControls", string.Join("&", GetVariableName("LineSeparatorControlsList"))}
				};

				// The KB model is taken from the first FormDesignerPart among the parent part
				// nodes. First() throws InvalidOperationException if there is none, and the cast
				// throws if the first match is of another type.
				KBModel model = ((FormDesignerPart)this.GetParentPartNodes(typeof(FormDesignerPart)).First()).KBModel;
				// The user control's name comes from the LineSeparatorUserControl control declared
				// on the class, and "SELDAZOLineSeparator" selects the control type to render.
				hiddenTableAbstractForm.Append(WebLayoutHelper.UserControl(model, (string)GetControlName("LineSeparatorUserControl"), "SELDAZOLineSeparator", parameters));
				hiddenTableAbstractForm.Append(WebLayoutHelper.EndCell());
				hiddenTableAbstractForm.Append(WebLayoutHelper.EndRow());

				return hiddenTableAbstractForm.ToString();
			}
			return null;
		}

        // Builds the conditional confirmation dialog as nested tables, or returns null when
        // HasConditionalConfirm is false. Structure: TableConditionalConfirm, then
        // Section_CondConf_Dialog, then Section_CondConf_DialogInner. The inner table has two
        // rows: one with the ConfirmMessage variable, one with Confirm_Hidden_ActionsTable holding
        // the Yes and No buttons side by side.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private string GenerateConditionalConfirmHiddenAbstractForm() {
			if (this.HasConditionalConfirm()) {
				// Button types and links come from the WebPanelDesignerSettings of the first
				// FormDesignerPart parent. Because of the "as" cast, a parent of another type
				// would give null here and a NullReferenceException.
				WebPanelDesignerSettings webPanelSettings = (this.GetParentPartNodes(typeof(FormDesignerPart)).First() as FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
				StringBuilder hiddenTableAbstractForm = new StringBuilder();
				
				// Each table is opened by the AddDesignAttribute text of its control name and
				// closed by one of the four EndTable calls at the end, in reverse order of
				// opening.
				hiddenTableAbstractForm.Append(GetControlName("TableConditionalConfirm").AddDesignAttribute("Table_ConditionalConfirm"));
				hiddenTableAbstractForm.Append(WebLayoutHelper.BeginRow());
				hiddenTableAbstractForm.Append(WebLayoutHelper.BeginCell());
				//Dialog Table
				hiddenTableAbstractForm.Append(GetControlName("Section_CondConf_Dialog").AddDesignAttribute("Section_CondConf_Dialog"));
				hiddenTableAbstractForm.Append(WebLayoutHelper.BeginRow());
				hiddenTableAbstractForm.Append(WebLayoutHelper.BeginCell());
				//Dialog Content Table
				hiddenTableAbstractForm.Append(GetControlName("Section_CondConf_DialogInner").AddDesignAttribute("Section_CondConf_DialogInner"));
				hiddenTableAbstractForm.Append(WebLayoutHelper.BeginRow());
				hiddenTableAbstractForm.Append(WebLayoutHelper.BeginCell());

                // The message variable is rendered hidden, disabled, read-only and without a
                // label, so it carries the ConfirmMessage value without showing as a field.
                Dictionary<string, object> controlProperties = new Dictionary<string, object> {
                    { "visible", false },
                    { "labelPosition", "None" },
                    { "enabled", false},
                    { "ReadOnly", true }
                };
                // "Attribute_ConditionalConfirm" is the class given to the message variable; the
                // two null arguments are passed through unchanged to WebLayoutHelper.Variable.
                hiddenTableAbstractForm.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Variable((string)GetVariableName("ConfirmMessage"), "Attribute_ConditionalConfirm", null, null, controlProperties));
				hiddenTableAbstractForm.Append(WebLayoutHelper.EndCell());
				hiddenTableAbstractForm.Append(WebLayoutHelper.EndRow());

				// Second row of the inner dialog table; it holds the actions table with the two
				// buttons.
				hiddenTableAbstractForm.Append(WebLayoutHelper.BeginRow());
				hiddenTableAbstractForm.Append(WebLayoutHelper.BeginCell());

				// AddDesignAttribute receives null here, so unlike the other three tables no
				// design name is passed for the actions table.
				hiddenTableAbstractForm.Append(GetControlName("Confirm_Hidden_ActionsTable")
                            .AddDesignAttribute(null));
                hiddenTableAbstractForm.Append(WebLayoutHelper.BeginRow());
				hiddenTableAbstractForm.Append(WebLayoutHelper.BeginCell());

				// The Yes button's event comes from CallManualNode for the "ConfirmYes" method
				// declared on the class; its look and link come from ButtonYesType and
				// ButtonYesLink in the settings.
				hiddenTableAbstractForm.Append(WebLayoutHelper.Button(GetControlName("ButtonConfirmYes"), webPanelSettings.ButtonYesType, webPanelSettings.ButtonYesLink, CallManualNode(this, "ConfirmYes")));
				hiddenTableAbstractForm.Append(WebLayoutHelper.EndCell());
				// A second cell in the same row places No beside Yes rather than under it.
				hiddenTableAbstractForm.Append(WebLayoutHelper.BeginCell());
				hiddenTableAbstractForm.Append(WebLayoutHelper.Button(GetControlName("ButtonConfirmNo"), webPanelSettings.ButtonNoType, webPanelSettings.ButtonNoLink, CallManualNode(this, "ConfirmNo")));
				hiddenTableAbstractForm.Append(WebLayoutHelper.EndCell());
				hiddenTableAbstractForm.Append(WebLayoutHelper.EndRow());
				// Closing sequence, innermost first: actions table, then the inner dialog's cell
				// and row and table, then the dialog's, then the outer TableConditionalConfirm's.
				// Each EndTable is preceded by the EndCell and EndRow that enclosed the nested
				// table, so the string parses as one element.
				hiddenTableAbstractForm.Append(WebLayoutHelper.EndTable());
				hiddenTableAbstractForm.Append(WebLayoutHelper.EndCell());
				hiddenTableAbstractForm.Append(WebLayoutHelper.EndRow());
				hiddenTableAbstractForm.Append(WebLayoutHelper.EndTable());
				hiddenTableAbstractForm.Append(WebLayoutHelper.EndCell());
				hiddenTableAbstractForm.Append(WebLayoutHelper.EndRow());
				hiddenTableAbstractForm.Append(WebLayoutHelper.EndTable());
				hiddenTableAbstractForm.Append(WebLayoutHelper.EndCell());
				hiddenTableAbstractForm.Append(WebLayoutHelper.EndRow());
				// This closes TableConditionalConfirm, the single root that
				// UpdateConditionalConfirmAbstractForm parses and imports.
				hiddenTableAbstractForm.Append(WebLayoutHelper.EndTable());
				return hiddenTableAbstractForm.ToString();
			}
			return null;
		}

        #endregion
   }
}
