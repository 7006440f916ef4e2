/*
 * This part of WebFormNode writes GeneXus-style source text for wizard steps and prepares the
 * layout XML of the web form. The wizard helpers emit assignment lines that copy a grid's SDT
 * variable, plain variables and attribute-based SDT variables into the variable registered as
 * WizardMainSDT. GenerateUserWizardConfirm supplies the starting comment text for the user's
 * confirm method. GetAbstractXML loads the responsive layout document, keeps the global grid
 * table's markup in GridLayout and sets m_maxFormId to the highest numeric Form id.
 * AddHTMLFormSection then numbers each new HTML section from that counter, so it depends on
 * GetAbstractXML having run first, and a later GetAbstractXML call recomputes the counter from the
 * document.
 */
#region References

using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.XPath;
using System.Text;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Common;
using Jalnora.SELDAZO.ObjectDesigner.Designer;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Actions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Layout.Controls.BasicControls;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Resources;
using Artech.Genexus.Common.Parts.UIControls;
using Artech.Common.Framework;
using LanviRa.Utils;
using LanviRa.Resources;

#endregion

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The ControlDef, MethodDef and VariableDef attributes register ids with the names used in
	// generated code. The methods below pass ids declared here, such as WizardMainSDT,
	// StepCompleted and SDTVariable, to GetVariableNameFromId. Several variable names carry an
	// {InternalName} placeholder inside their string.
	[ControlDef("ButtonConfirmYes", ControlType_Enum.StringControl, ControlVisibilityType_Enum.ExplicitInDesigner, "I_ButtonConfirmYes", true)]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.StringControl, ControlVisibilityType_Enum.ExplicitInDesigner, "I_ButtonConfirmNo", true)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.StringControl, ControlVisibilityType_Enum.ExplicitInDesigner, "TableConditionalConfirm", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.StringControl, ControlVisibilityType_Enum.ExplicitInDesigner, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.StringControl, ControlVisibilityType_Enum.ExplicitInDesigner, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.StringControl, ControlVisibilityType_Enum.ExplicitInDesigner,"Section_CondConf_Dialog_Inner", true)]
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.StringControl, ControlVisibilityType_Enum.ExplicitInDesigner, "Section_CondConf_Dialog", true)]
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible=false, CaptionProperties="Title")]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.StringControl, ControlVisibilityType_Enum.ExplicitInDesigner, "ContextHelpUserControl", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.StringControl, ControlVisibilityType_Enum.ExplicitInDesigner, "LineSeparatorUserControl", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.StringControl, ControlVisibilityType_Enum.ExplicitInDesigner, "PopOver_UC", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.StringControl, ControlVisibilityType_Enum.ExplicitInDesigner, "PopOver_WC", true)]
	[ControlDef("PopOverSection", ControlType_Enum.StringControl, ControlVisibilityType_Enum.ExplicitInDesigner, "PopOver_Section", true)]
	[MethodDef("StartPage", MethodType_Enum.ConstantMethod, MethodVisibilityType_Enum.PublicInDesigner, "'U_StartPage'", false)]
	[MethodDef("RefreshPage", MethodType_Enum.ConstantMethod, MethodVisibilityType_Enum.PublicInDesigner, "'U_RefreshPage'", false)]
	[MethodDef("OpenPage", MethodType_Enum.ConstantMethod, MethodVisibilityType_Enum.PublicInDesigner, "'U_OpenPage'", false)]
	[MethodDef("Start", MethodType_Enum.BuiltInMethod, MethodVisibilityType_Enum.PrivateInDesigner, "Start", false)]
	[MethodDef("Refresh", MethodType_Enum.BuiltInMethod, MethodVisibilityType_Enum.PrivateInDesigner, "Refresh", false)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.ConstantMethod, MethodVisibilityType_Enum.PublicInDesigner, "'U_WizardConfirm'", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.BuiltInMethod, MethodVisibilityType_Enum.PrivateInDesigner, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.BuiltInMethod, MethodVisibilityType_Enum.PrivateInDesigner, "PopOver_UC.ClearComponent", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.BuiltInMethod, MethodVisibilityType_Enum.ExplicitInDesigner, "GlobalEvents.K2B_WizardConfirm", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.BuiltInMethod, MethodVisibilityType_Enum.ExplicitInDesigner, "'ConfirmNo'", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.BuiltInMethod, MethodVisibilityType_Enum.ExplicitInDesigner, "'ConfirmYes'", true)]
	[VariableDef("Message", VariableVisibilityType_Enum.InternallyDefinedByBuilder, "Message", false)]
	[VariableDef("Window", VariableVisibilityType_Enum.InternallyDefinedByBuilder, "Window", false)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.InternallyDefinedByBuilder, "TrnContext", false)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.InternallyDefinedByUser, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.InternallyDefinedByUser, "InCollection", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.InternallyDefinedByBuilder, "GridStateFilterValue", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.InternallyDefinedByBuilder, "ServerDateVariable", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.InternallyDefinedByUser, "GridState", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.InternallyDefinedByBuilder, "TrnContextAtt", false)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.InternallyDefinedByBuilder, "GridStateKey", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.InternallyDefinedByBuilder, "HttpRequest", false)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.InternallyDefinedByBuilder, "ConfirmationRequired", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.InternallyDefinedByUser, "ConfirmationSubId", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.InternallyDefinedByUser, "ActivityListItem", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.InternallyDefinedByUser, "ActivityList", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.InternallyDefinedByUser, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.InternallyDefinedByBuilder, "LineSeparatorControlsListItem", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.InternallyDefinedByBuilder, "ControlsListItem", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.InternallyDefinedByBuilder, "ConfirmMessage", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.InternallyDefinedByUser, "ControlsList", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.InternallyDefinedByBuilder, "CurrentColumn", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.InternallyDefinedByBuilder, "AttributeName", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.InternallyDefinedByBuilder, "GridColumns", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.InternallyDefinedByBuilder, "PopOverSelectedUrl", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.InternallyDefinedByBuilder, "FoundColumn", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.InternallyDefinedByBuilder, "ColumnTitle", true)]
    [VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.InternallyDefinedByBuilder, "K2BFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.InternallyDefinedByBuilder, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.InternallyDefinedByBuilder, "K2BFilterValuesSDT_{InternalName}", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.InternallyDefinedByBuilder, "GridColumnSelectedByDefault", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.InternallyDefinedByBuilder, "GridColumn", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.InternallyDefinedByBuilder, "ServerNowVariable", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.InternallyDefinedByBuilder, "WizardItemInCollection", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.InternallyDefinedByBuilder, "WizardMainSDT", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.InternallyDefinedByBuilder, "WizardData", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.InternallyDefinedByBuilder, "WizardStepCompleted", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.InternallyDefinedByBuilder, "PopOverControls", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.InternallyDefinedByBuilder, "PopOverControlsItem", true)]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.InternallyDefinedByBuilder, "WizardItemIndex", true)]
    [VariableDef("ActivityLogProperties")]
	public partial class WebFormNode : BaseDesignerRootNode , IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, WebPanelBuilderGen.LayoutNodes.IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator
	{
		#region Generated Code
        // Emits one assignment that stores a grid's SDT variable at the grid's item path inside
        // the wizard's main SDT.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void AppendGridsBasedOnSDTWizardSDTSave(StringBuilder sb, WebPanelBuilderGen.Nodes.BaseGridNode baseGridNode, BaseCollection<ReferencedSDT> referenceCollectionSDT)
        {
            // Finds the referenced SDT that belongs to this grid. When no entry matches, the grid
            // is skipped and no line is written.
            ReferencedSDT referenceSDT = GetReferenceSDTFromGridNode(baseGridNode, referenceCollectionSDT);
            if (referenceSDT != null)
            {
                // Suppose the main SDT variable were named MainSDT and ItemPath() returned
                // ".Lines". The line would then read "&MainSDT.Lines= &" followed by the grid's
                // SDTVariable name. The path text is joined as is, so ItemPath must supply its own
                // leading separator.
                sb.AppendLine("&" + GetVariableNameFromId("WizardMainSDT") + referenceSDT.ItemPath() +
                    "= &" + baseGridNode.GetVariableNameFromId("SDTVariable"));
            }
        }
	
        // Emits one assignment for each plain variable that WizardMainSDTMatchVariables reports as
        // matching a field of the main SDT.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void AppendPlainVariablesWizardSDTSave(StringBuilder sb, BaseCollection<string> plainFields)
        {
            // The same name appears on both sides of each assignment, so a field is copied only
            // from a variable with that exact name.
            foreach (string item in WizardMainSDTMatchVariables(true, plainFields))
            {
                // For the item "CustomerId", the line reads "&<main SDT>.CustomerId  = &CustomerId
                // ", including the extra spaces.
                sb.AppendLine("&" + GetVariableNameFromId("WizardMainSDT") + "." + item + "  = &" + item + "  ");
            }
        }
	
        // Maps each Attributes node that is based on a whole SDT to the referenced SDT entry for
        // that same SDT.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private Dictionary<AttributesNode, ReferencedSDT> GetAttributesSDTWizardRelated(BaseCollection<ReferencedSDT> referencedSDTs)
        {
            Dictionary<AttributesNode, ReferencedSDT> dictionary = new Dictionary<AttributesNode, ReferencedSDT>();
            // Searches every Attributes element below this node, at any depth.
            foreach (AttributesNode currentNode in SelectElements(".//Attributes"))
            {
                // Nodes with a BasedOnSDTLevel value are excluded here. Only nodes bound to the
                // SDT itself, and not to one of its levels, take part.
                if (currentNode.BasedOnSDT != null && string.IsNullOrEmpty(currentNode.BasedOnSDTLevel))
                {
                    // Resolves the SDT object from the form designer part's model. The "as" cast
                    // gives null when the object is not an SDT, and such a node then finds no
                    // match below.
                    Genexus.Common.Objects.SDT relatedSDT = currentNode.BasedOnSDT.GetKBObject(FormDesignerPart.Model) as Genexus.Common.Objects.SDT;
                    // Find returns the first referenced entry whose SDT equals the resolved
                    // object. When none does, it gives null.
                    ReferencedSDT referencedSDT = referencedSDTs.Find((referenceSDT) =>
                    {
                        return referenceSDT.SDT.Equals(relatedSDT);
                    });
                    if (referencedSDT != null)
                    {
                        // Nodes that have no matching entry are left out of the map, so they
                        // produce no assignment later.
                        dictionary.Add(currentNode, referencedSDT);
                    }
                }
            }
            return dictionary;
        }

        // Emits one main SDT assignment for each attribute node returned by
        // GetAttributesSDTWizardRelated. Each line has the same shape as the grid lines above, but
        // uses the attribute node's own SDTVariable name.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void AppendPlanAttributesSDTWizardSDTSave(StringBuilder sb, BaseCollection<ReferencedSDT> plainSDTReferences)
        {
            Dictionary<AttributesNode,ReferencedSDT> attNodesSDTsRelated = GetAttributesSDTWizardRelated(plainSDTReferences);
            foreach (AttributesNode attNode in attNodesSDTsRelated.Keys)
            {
                sb.AppendLine("&" + GetVariableNameFromId("WizardMainSDT") + attNodesSDTsRelated[attNode].ItemPath() +
                    "= &" + attNode.GetVariableNameFromId("SDTVariable"));
            }
        }

        // Returns the default text for the user's wizard confirm method. The text is three comment
        // lines written into the generated code, and it names the StepCompleted and WizardMainSDT
        // variables as they are actually registered.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("UserWizardConfirm")]
        public string GenerateUserWizardConfirm()
        {
            // Outside a wizard the method returns null instead of text, so no default content is
            // offered for this method.
            if (IsInsideWizard())
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("// This method will be invoked on K2B_WizardConfirm.");
                sb.AppendLine("// Use this method to validate the step's contents, set the &" + GetVariableNameFromId("StepCompleted") + " value to False if the user should stay in this step.");
                sb.AppendLine("// This method can also be used to load data onto the &" + GetVariableNameFromId("WizardMainSDT") + " variable.");
                return sb.ToString();
            }
            return null;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("PopOverActivateComponent")]
        public string GeneratePopOverActivateComponent()
        {
            // Hands the work to GeneratePopOverActivateComponent2. This method only binds that
            // helper to the PopOverActivateComponent method id.
            return this.GeneratePopOverActivateComponent2();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("PopOverClearComponent")]
        public string GeneratePopOverClearComponent()
        {
            // Hands the work to GeneratePopOverClearComponent2 for the PopOverClearComponent
            // method id.
            return this.GeneratePopOverClearComponent2();
        }

        // Returns the layout document for the form after capturing the grid layout and setting
        // m_maxFormId. It throws WebPanelDesignerException when the layout object is not set, its
        // property is empty or not XML, or the document has no global grid table.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public XmlDocument GetAbstractXML(KBModel model)
		{
			XmlDocument xmlDocumentWebForm = null;
			XPathExpression expr;
			// The layout definition is read from the object that ResponsiveLayoutObject names, as
			// the value of its responsive layout property.
			if (ResponsiveLayoutObject != null){
                object resObject = model.Objects.Get(ResponsiveLayoutObject)
                    .GetPropertyValue(PWBDesignerNode.PropertyResponsiveLayoutObject);
                if (resObject == null)
                {
                    throw new WebPanelDesignerException(NET5CompatCheck.PanelBuilderErrorString);
                }
                // Any property value that is not an XmlDocument is rejected as an invalid layout
                // definition.
                if (!(resObject is XmlDocument))
                {
                    throw new WebPanelDesignerException(Resources.PanelBuilder_InvalidResponsiveLayoutDef);
                }
                xmlDocumentWebForm = (XmlDocument)resObject;
			}else{
				throw new WebPanelDesignerException(NET5CompatCheck.PanelBuilderErrorString);
			}
			// Selects the first table in the whole document whose controlName attribute is
			// GlobalGridTable.
			expr = XPathExpression.Compile("//table[@controlName=\"GlobalGridTable\"]");
			System.Xml.XmlNode nodeToProcess = xmlDocumentWebForm.SelectSingleNode(expr.Expression);
			if (nodeToProcess == null)
				throw new WebPanelDesignerException(Resources.PanelBuilder_InvalidResponsiveLayoutDef);
			// The grid table's markup is saved before RemoveXmlNodesIfEmpty is applied with the
			// same expression. GridLayout therefore keeps that markup whatever the call then does
			// to the node.
			GridLayout = nodeToProcess.OuterXml;
			RemoveXmlNodesIfEmpty(expr, xmlDocumentWebForm);
			// The counter is reset before scanning, so it reflects only the Form ids in this
			// document.
			m_maxFormId = 0;
			// This loop keeps the largest id among all Form elements. For ids 1, 4 and 2 it leaves
			// 4, and with no Form elements it stays 0.
			foreach (System.Xml.XmlNode xmlNodeFormElement in xmlDocumentWebForm.SelectNodes("//Form"))
			{
				// A Form element without an id attribute is skipped and does not count toward the
				// maximum.
				if (xmlNodeFormElement.Attributes["id"] == null)
					continue;
				int num = 0;
				// Int32.Parse throws FormatException on an id that is not numeric and
				// OverflowException on one outside the int range, which stops the whole call.
				num = Int32.Parse(xmlNodeFormElement.Attributes["id"].Value);
				if (m_maxFormId < num)
					m_maxFormId = num;
			}
			return xmlDocumentWebForm;
		}
		#endregion
        // Wraps an XML fragment in a new html-type Form element, stores it in htmlFormSections and
        // returns the id that was assigned to it.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int AddHTMLFormSection(string innerXml)
        {
            StringBuilder sb = new StringBuilder();
            // The pre-increment takes the next id after the current maximum. With m_maxFormId at
            // 4, the first section gets id 5 and the next gets 6, so the new ids never repeat a
            // Form id counted by GetAbstractXML.
            int htmlSectionId = ++m_maxFormId;
            sb.Append(String.Format("<Form id=\"{0}\" type=\"html\">", htmlSectionId));
            // innerXml is inserted exactly as given, with no escaping, so the caller must pass
            // well-formed markup for the section to be valid XML.
            sb.Append(innerXml);
            sb.Append("</Form>");
        // Sections are added in the order they are created, and each one is stored as a complete
        // Form element string.
        htmlFormSections.Add(sb.ToString());
            return htmlSectionId;
        }
        // Applies RemoveXmlNodesIfEmpty to every cell element in the document.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void CleanupDisposableCells(XmlDocument xmlDocumentWebForm)
		{
			// The expression "//cell" matches cells at any depth, including cells nested inside
			// other tables.
			XPathExpression expr = XPathExpression.Compile("//cell");
			RemoveXmlNodesIfEmpty(expr, xmlDocumentWebForm);
		}
	}
}
