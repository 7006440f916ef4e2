/*
 * Produces generated source lines and XML for a web form designer node. Two helpers emit
 * assignment lines that copy plain variables and SDT-based attribute variables into the variable
 * registered as WizardMainSDT. Three event generators return method bodies for wizard confirmation
 * and pop-over handling. GetAbstractXML validates and converts the responsive layout into an
 * XmlDocument and records the highest Form id in m_maxFormId. AddHTMLFormSection then numbers new
 * HTML Form sections above that id, so sections added before a later GetAbstractXML call can share
 * ids with sections added after it, because that call resets the counter.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Xml.XPath;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Exceptions;
using Artech.Architecture.UIFramework.Services;
using Artech.Genexus.Common;

using LanviRa.Utils;
using LanviRa.Resources;

using Artech.Common.Helpers;
using Artech.Common.Collections;
using System.Windows.Forms;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Utils;
using Jalnora.SELDAZO.Common.Exceptions;
using Jalnora.SELDAZO.Common.SELDAZOAppProperties;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.WinForm.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.MultiDataProviderGrid;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Category;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.CodeParseHelper;

using System.Xml;
using System.Text;
using System.Linq;
using Artech.Genexus.Common.Objects.Attribute;

using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.Commands.Helpers;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common.CommandHandlers;

using Artech.Architecture.UI.Framework;
using Jalnora.SELDAZO.ObjectDesigner.Commands.Help;
using static Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.UI.Framework.Environment;
using Jalnora.SELDAZO.WebPanelBuilderGen.ControlResolvers;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes {
    // The ControlDef, MethodDef and VariableDef attributes register ids that code looks up, as
    // GetVariableNameFromId("WizardMainSDT") does below, mapped to generated names; names
    // containing {InternalName} carry a placeholder, and quoted method names such as
    // 'U_WizardConfirm' are user events.
    [ControlDef("Section_CondConf_DialogInner", ControlType_Enum.None, ControlVisibilityType_Enum.BasedOnRootType, "Section_CondConf_Dialog_Inner", true)]
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible=false, CaptionProperties="Title")]
    [ControlDef("TableConditionalConfirm", ControlType_Enum.None, ControlVisibilityType_Enum.BasedOnRootType, "TableConditionalConfirm", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.None, ControlVisibilityType_Enum.BasedOnRootType, "LineSeparatorUserControl", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.None, ControlVisibilityType_Enum.BasedOnRootType, "ContextHelpUserControl", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.None, MethodVisibilityType_Enum.BasedOnRootType, "PopOver_UC.ClearComponent", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.None, MethodVisibilityType_Enum.None, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.Public, "'U_WizardConfirm'", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.None, MethodVisibilityType_Enum.BasedOnRootType, "PopOver_UC.ActivateComponent", true)]
    [ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.None, ControlVisibilityType_Enum.BasedOnRootType, "Confirm_Hidden_ActionsTable", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.None, ControlVisibilityType_Enum.BasedOnRootType, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("PopOverSection", ControlType_Enum.None, ControlVisibilityType_Enum.BasedOnRootType, "PopOver_Section", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.None, ControlVisibilityType_Enum.BasedOnRootType, "PopOver_WC", true)]
    [ControlDef("ButtonConfirmYes", ControlType_Enum.None, ControlVisibilityType_Enum.BasedOnRootType, "I_ButtonConfirmYes", true)]
    [ControlDef("ButtonConfirmNo", ControlType_Enum.None, ControlVisibilityType_Enum.BasedOnRootType, "I_ButtonConfirmNo", true)]
    [ControlDef("Section_CondConf_Dialog", ControlType_Enum.None, ControlVisibilityType_Enum.BasedOnRootType, "Section_CondConf_Dialog", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.None, ControlVisibilityType_Enum.BasedOnRootType, "PopOver_UC", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.None, MethodVisibilityType_Enum.None, "'ConfirmYes'", true)]
    [MethodDef("StartPage", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.Public, "'U_StartPage'", false)]
    [MethodDef("RefreshPage", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.Public, "'U_RefreshPage'", false)]
    [MethodDef("ConfirmNo", MethodType_Enum.None, MethodVisibilityType_Enum.None, "'ConfirmNo'", true)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Hidden, "TrnContextAtt", false)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Hidden, "GridStateKey", true)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Hidden, "TrnContext", false)]
    [VariableDef("Window", VariableVisibilityType_Enum.Hidden, "Window", false)]
    [VariableDef("Message", VariableVisibilityType_Enum.Hidden, "Message", false)]
    [VariableDef("GridState", VariableVisibilityType_Enum.None, "GridState", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Hidden, "WizardData", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Hidden, "WizardStepCompleted", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Hidden, "ServerNowVariable", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Hidden, "GridStateFilterValue", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Hidden, "ServerDateVariable", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Hidden, "ConfirmMessage", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.None, "ControlsList", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.None, "ConfirmationSubId", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.None, "ActivityList", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.None, "ActivityListItem", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Hidden, "ControlsListItem", true)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.None, "MultiRowCurrentIndex", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.None, "InCollection", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Hidden, "HttpRequest", false)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.None, "LineSeparatorControlsList", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Hidden, "LineSeparatorControlsListItem", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Hidden, "GridColumn", true)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Hidden, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Hidden, "GridColumnSelectedByDefault", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Hidden, "AttributeName", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Hidden, "ColumnTitle", true)]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Hidden, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [MethodDef("Refresh", MethodType_Enum.None, MethodVisibilityType_Enum.BasedOnRootType, "Refresh", false)]
    [MethodDef("OpenPage", MethodType_Enum.UserEvent, MethodVisibilityType_Enum.Public, "'U_OpenPage'", false)]
    [MethodDef("Start", MethodType_Enum.None, MethodVisibilityType_Enum.BasedOnRootType, "Start", false)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Hidden, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Hidden, "ConfirmationRequired", true)]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Hidden, "WizardItemIndex", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Hidden, "WizardMainSDT", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Hidden, "WizardItemInCollection", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Hidden, "PopOverControls", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Hidden, "GridColumns", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Hidden, "CurrentColumn", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Hidden, "FoundColumn", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Hidden, "PopOverControlsItem", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Hidden, "PopOverSelectedUrl", true)]
    public partial class WebFormNode :  BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm {

		#region Generated Code
		// Adds one line per matched plain field to sb, assigning the field's variable into the
		// same-named member of the wizard main SDT variable.
		private void AppendPlainVariablesWizardSDTSave(System.Text.StringBuilder sb, BaseCollection<string> plainFields)
		{
			// Only the names returned by WizardMainSDTMatchVariables(true, plainFields) are
			// written, so a plain field it leaves out produces no line; with a main SDT variable
			// named W and a field Amount the line is "&W.Amount  = &Amount  ", with two spaces
			// before the equals sign and two trailing.
			foreach(string plainField in WizardMainSDTMatchVariables(true, plainFields))
			{
				sb.AppendLine("&" + GetVariableNameFromId("WizardMainSDT") + "." + plainField + " " + " = " + "&" + plainField + "  ");
			}
		}
		// Pairs each Attributes node bound to a whole SDT with the entry of referencedSDTs for
		// that SDT; nodes with no matching entry are left out, so an empty collection yields an
		// empty dictionary.
		private Dictionary<AttributesNode, ReferencedSDT> GetAttributesSDTWizardRelated(BaseCollection<ReferencedSDT> referencedSDTs)
		{
			Dictionary<AttributesNode, ReferencedSDT> dict = new Dictionary<AttributesNode, ReferencedSDT>();
			// The ".//Attributes" path matches Attributes nodes at any depth below this node, not
			// only direct children.
			foreach(AttributesNode at in this.SelectElements(".//Attributes"))
			{
				// A node qualifies only when it has a BasedOnSDT and its BasedOnSDTLevel is null
				// or empty.
				if(at.BasedOnSDT != null && string.IsNullOrEmpty(at.BasedOnSDTLevel))
				{
					// The reference is resolved in the model of FormDesignerPart; the as cast
					// yields null when the object is not an SDT.
					SDT relatedSDT = at.BasedOnSDT.GetKBObject(FormDesignerPart.Model) as SDT;
					// Find returns the first reference whose SDT is this same object, or null when
					// none is.
					ReferencedSDT found = referencedSDTs.Find(r => r.SDT == relatedSDT);
					if(found != null)
					{
						dict.Add(at, found);
					}
				}
			}
			return dict;
		}
		// Adds one line per Attributes node paired by GetAttributesSDTWizardRelated, assigning
		// that node's SDT variable into the matching path of the wizard main SDT variable.
		private void AppendPlanAttributesSDTWizardSDTSave(System.Text.StringBuilder sb, BaseCollection<ReferencedSDT> plainSDTReferences)
		{
			Dictionary<AttributesNode, ReferencedSDT> dictionary = GetAttributesSDTWizardRelated(plainSDTReferences);
			foreach (AttributesNode node in dictionary.Keys)
			{
				// ItemPath() is appended directly after the variable name with no separator added
				// here, and "= &" has no space before the equals sign; with variable W, path P and
				// node variable V the line is "&WP= &V".
				sb.AppendLine("&" + GetVariableNameFromId("WizardMainSDT") +
				dictionary[node].ItemPath()
				+ "= &" + node.GetVariableNameFromId("SDTVariable"));
			}
		}
		// Supplies the body of the user wizard confirm event, made only of guidance comments
		// naming the step-completed and wizard main SDT variables.
		[BaseDesignerNodeMethodImplementer("UserWizardConfirm")]
		public string GenerateUserWizardConfirm()
		{
			if (IsInsideWizard())
			{
				System.Text.StringBuilder sb = new System.Text.StringBuilder();
				// These strings become comments in the generated code, so they describe its
				// behavior to whoever edits it.
				sb.AppendLine("// This method will be invoked on SELDAZO_WizardConfirm.");
				sb.AppendLine("// Use this method to validate the step's contents, set the &" + GetVariableNameFromId("StepCompleted") + " value to False if the user should stay in this step.");
				sb.AppendLine("// This method can also be used to load data onto the &" + GetVariableNameFromId("WizardMainSDT") + " variable.");

				return sb.ToString();
			}
			else
			{
				// Outside a wizard no body text is produced and the caller receives null.
				return null;
			}
		}
		// Returns the text built by GetPopOverActivateComponentMethodCode unchanged.
		[BaseDesignerNodeMethodImplementer("PopOverActivateComponent")]
		public string GeneratePopOverActivateComponent()
		{
			return GetPopOverActivateComponentMethodCode();
		}
		// Returns the text built by GetPopOverClearComponentMethodCode unchanged.
		[BaseDesignerNodeMethodImplementer("PopOverClearComponent")]
		public string GeneratePopOverClearComponent()
		{
			return GetPopOverClearComponentMethodCode();
		}
		// Builds the abstract XML of the form: it throws WebPanelDesignerException when the
		// layout, its forms metadata or the grid table is missing, then strips empty grid tables
		// and records the largest Form id.
		public XmlDocument GetAbstractXML(KBModel model)
		{
			XmlDocument xmlDocument;
			if (ResponsiveLayoutObject == null)
			{
				// A missing layout and missing forms metadata raise the same ERROR_GENERATING_XML
				// message, so the message alone does not tell which check failed.
				throw new WebPanelDesignerException(Messages.ERROR_GENERATING_XML);
			}
			XmlNode layoutwithcells = this.ResponsiveLayoutObject.FormsMetadata;
			if (layoutwithcells == null)
			{
				throw new WebPanelDesignerException(Messages.ERROR_GENERATING_XML);
			}
			// A layout that is a static table without cells cannot be turned into the abstract
			// XML and is rejected with the skeleton message; any other layout is converted.
			if (WebFormNode.IsStaticTableWithoutCells(layoutwithcells))
			{
				throw new WebPanelDesignerException(Messages.MESSAGE_SKELETON_AUTO);
			}
			xmlDocument = WebFormNode.CreateXmlFromDoc(layoutwithcells);
			// The compiled expression is used both for the presence check and for the removal that
			// follows.
			XPathExpression gridTableExpression = XPathExpression.Compile("//table[@controlName=\"GlobalGridTable\"]");
			// A converted document without a table whose controlName is GlobalGridTable is
			// rejected before any node is removed.
			if (xmlDocument.SelectSingleNode(gridTableExpression.Expression) == null)
			{
				throw new WebPanelDesignerException(Messages.ERROR_GENERATING_XML);
			}
			// Grid tables are handed to RemoveXmlNodesIfEmpty only after the presence check, so
			// the check sees the document as converted.
			RemoveXmlNodesIfEmpty(gridTableExpression, xmlDocument);
			// The counter is reset before the scan, so it reflects only the Form elements of this
			// document and not earlier calls.
			this.m_maxFormId = 0;
			foreach (XmlNode node in xmlDocument.SelectNodes("//Form"))
			{
				// Form elements without an id attribute take no part in the maximum.
				if (node.Attributes["id"] == null)
				{
					continue;
				}
				// With Form ids "3" and "7" the scan leaves m_maxFormId at 7; with no Form
				// carrying an id it stays 0.
				int idValue = Converter.ToInt32(node.Attributes["id"].Value);
				if (this.m_maxFormId < idValue)
				{
					this.m_maxFormId = idValue;
				}
			}
			return xmlDocument;
		}
		// Allocates the next Form id, stores the section text in htmlFormSections and returns that
		// id to the caller.
		public int AddHTMLFormSection(string innerXml)
		{
			// After GetAbstractXML has set the counter to 7, the first call returns 8 and the next
			// one 9; the counter is updated before the section is built.
			int id = this.m_maxFormId + 1;
			this.m_maxFormId = id;
			StringBuilder sb = new StringBuilder();
			// innerXml is placed verbatim between the opening and closing Form tags, so it has to
			// be well-formed XML for the stored section to be well-formed.
			sb.Append(string.Format("<Form id=\"{0}\" type=\"html\">", id));
			sb.Append(innerXml);
			sb.Append("</Form>");
			this.htmlFormSections.Add(sb.ToString());
			return id;
		}
		// Passes every cell element of the given document to RemoveXmlNodesIfEmpty, matching by
		// "//cell" at any depth.
		private void CleanupDisposableCells(XmlDocument xmlDocumentWebForm)
		{
			RemoveXmlNodesIfEmpty(XPathExpression.Compile("//cell"), xmlDocumentWebForm);
		}
		#endregion
	}
}
