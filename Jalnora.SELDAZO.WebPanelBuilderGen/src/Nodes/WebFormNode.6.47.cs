/*
 * Generates pieces of a web form design node's output. It emits script lines that copy plain
 * variables and SDT-based attribute groups into the wizard's main SDT variable. It returns default
 * text for the wizard-confirm routine and hands pop-over events to internal generators. It also
 * builds the abstract XML form document and appends extra HTML form sections. GetAbstractXML
 * resets m_maxFormId and, on the designer-XML path, raises it to the highest form id found;
 * AddHTMLFormSection then increments it, so sections added after GetAbstractXML get ids above the
 * forms already present.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Language.Utils;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Internals.UnitaryTesting;
using Jalnora.SELDAZO.Common.Descriptors;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Navigation;
using Jalnora.SELDAZO.WebPanelBuilderGen.BaseLayoutEdutor;
using Jalnora.SELDAZO.ObjectDesigner.ClientServerData;
using Jalnora.SELDAZO.WebPanelBuilderGen.Processors;
using Jalnora.Common.Helpers.Structure;
using Jalnora.SELDAZO.Common;
using Jalnora.Common.Collections;
using Jalnora.Genexus.Common.Objects;
using LanviRa.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Helpers;
using Jalnora.SELDAZO.Common.Helpers.WebFormsData;
using Jalnora.SELDAZO.ObjectDesigner.Exceptions;
using LanviRa.ServiceData;
using Jalnora.Common.Helpers.StringHelpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using LanviRa;
using Jalnora.SELDAZO.Common.Enums;
using LanviRa.Data;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.Genexus.Common;
using Jalnora.Udm.Framework.References;
using Jalnora.Architecture.Common.Diagnostics;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using System.Xml;
using Jalnora.Common.Properties;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.Resources;
using Jalnora.Udm.Framework.Structure;
using System.Collections;
using System.Xml.XPath;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.DataFetching;
using Jalnora.Common.Helpers;
using GeneXus.MetaSolution.ModelTransformations.Channel;
using Jalnora.SELDAZO.ObjectDesigner.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.ThemeClasses.Properties;

 
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The first argument of each control, method and variable definition is the id that generator
    // code looks up. For example, "WizardMainSDT" and "StepCompleted" are passed to
    // GetVariableNameFromId below. "UserWizardConfirm", "PopOverActivateComponent" and
    // "PopOverClearComponent" match the BaseDesignerNodeMethodImplementer attributes on the
    // methods that produce their code.
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Table, ControlVisibilityType_Enum.Local, "ContextHelpUserControl", true)]
    [ControlDef("ButtonConfirmYes", ControlType_Enum.Table, ControlVisibilityType_Enum.Local, "I_ButtonConfirmYes", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Table, ControlVisibilityType_Enum.Local, "LineSeparatorUserControl", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Shared, "PopOver_UC.ClearComponent", true)]
    [ControlDef("TableConditionalConfirm", ControlType_Enum.Table, ControlVisibilityType_Enum.Local, "TableConditionalConfirm", true)]
    [ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Local, "Confirm_Hidden_ActionsTable", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Table, ControlVisibilityType_Enum.Local, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Table, ControlVisibilityType_Enum.Local, "Section_CondConf_Dialog_Inner", true)]
    [ControlDef("ButtonConfirmNo", ControlType_Enum.Table, ControlVisibilityType_Enum.Local, "I_ButtonConfirmNo", true)]
    [ControlDef("Section_CondConf_Dialog", ControlType_Enum.Table, ControlVisibilityType_Enum.Local, "Section_CondConf_Dialog", true)]
    [MethodDef("StartPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.User, "'U_StartPage'", false)]
    [MethodDef("RefreshPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.User, "'U_RefreshPage'", false)]
    [MethodDef("OpenPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.User, "'U_OpenPage'", false)]
    [MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Shared, "Start", false)]
    [MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Shared, "Refresh", false)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.User, "'U_WizardConfirm'", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Shared, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Local, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Local, "'ConfirmNo'", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Local, "'ConfirmYes'", true)]
    [ControlDef("PopOverSection", ControlType_Enum.Table, ControlVisibilityType_Enum.Local, "PopOver_Section", true)]
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons),
        InternalNameVisible = false, CaptionProperties = "Title")]
    [ControlDef("PopOverUserControlName", ControlType_Enum.Table, ControlVisibilityType_Enum.Local, "PopOver_UC", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.Table, ControlVisibilityType_Enum.Local, "PopOver_WC", true)]
    [VariableDef("Message", VariableVisibilityType_Enum.System, "Message", false)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.System, "TrnContext", false)]
    [VariableDef("Window", VariableVisibilityType_Enum.System, "Window", false)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Local, "MultiRowCurrentIndex", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Local, "InCollection", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.System, "GridStateFilterValue", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.System, "ServerDateVariable", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.Local, "GridState", true)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.System, "TrnContextAtt", false)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.System, "GridStateKey", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.System, "HttpRequest", false)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.System, "ConfirmationRequired", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Local, "ConfirmationSubId", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Local, "ActivityListItem", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Local, "ActivityList", true)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Local, "LineSeparatorControlsList", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.System, "LineSeparatorControlsListItem", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.System, "ControlsListItem", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.System, "ConfirmMessage", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Local, "ControlsList", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.System, "CurrentColumn", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.System, "AttributeName", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.System, "GridColumns", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.System, "PopOverSelectedUrl", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.System, "FoundColumn", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.System, "ColumnTitle", true)]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.System, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.System, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.System, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.System, "GridColumnSelectedByDefault", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.System, "GridColumn", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.System, "ServerNowVariable", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.System, "WizardItemInCollection", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.System, "WizardMainSDT", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.System, "WizardData", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.System, "WizardStepCompleted", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.System, "PopOverControls", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.System, "PopOverControlsItem", true)]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.System, "WizardItemIndex", true)]
    [VariableDef("ActivityLogProperties")]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator
 
    {
 
        // Writes one assignment line per name returned by WizardMainSDTMatchVariables(true,
        // plainFields), copying the form variable into the same-named field of the wizard SDT
        // variable. For example, a returned name "Total" with the id resolving to "WizardMainSDT"
        // yields "&WizardMainSDT.Total  = &Total  ".
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void AppendPlainVariablesWizardSDTSave(StringBuilder sb, BaseCollection<string> plainFields)
        {
            foreach (string var in WizardMainSDTMatchVariables(true, plainFields))
            {
                // The same name appears on both sides, so each returned name serves both as a
                // field of the wizard SDT and as a variable of the form; a dot separates the SDT
                // variable from the field.
                sb.AppendLine("&" + GetVariableNameFromId("WizardMainSDT") + "." + var + "  = &" + var + "  ");
            }
        }

        // Builds a map from Attributes nodes anywhere below this node to the referenced SDT entry
        // they correspond to. Only nodes based on an SDT with an empty BasedOnSDTLevel are
        // considered, and nodes with no matching reference are left out, so the result may be
        // empty.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private Dictionary<AttributesNode, ReferencedSDT> GetAttributesSDTWizardRelated(BaseCollection<ReferencedSDT> referencedSDTs)
        {
            Dictionary<AttributesNode, ReferencedSDT> result = new Dictionary<AttributesNode, ReferencedSDT>();
            foreach (AttributesNode attributes in SelectElements(".//Attributes"))
            {
                // A node with a non-empty BasedOnSDTLevel is based on a level inside the SDT
                // rather than the SDT as a whole, and is skipped here.
                if (attributes.BasedOnSDT != null && string.IsNullOrEmpty(attributes.BasedOnSDTLevel))
                {
                    // The SDT object is loaded from the model of the designer part, so its name
                    // reflects the knowledge base object rather than the node's own text.
                    SDT relatedSDT = attributes.BasedOnSDT.GetKBObject(FormDesignerPart.Model) as SDT;
                    // A reference matches only when both its StructureName and its Level equal the
                    // SDT's name; for an SDT named "Order", the entry needs StructureName "Order"
                    // and Level "Order". Find returns the first such entry.
                    ReferencedSDT referencedSDT = referencedSDTs.Find(r => r.StructureName == relatedSDT.Name && r.Level == relatedSDT.Name);
                    if (referencedSDT != null)
                    {
                        // Several Attributes nodes may map to the same ReferencedSDT value; each
                        // node is a separate key.
                        result.Add(attributes, referencedSDT);                        
                    }
                }
            }
            // Callers read the result by key, so the order of lines emitted from it follows the
            // dictionary's enumeration.
            return result;
        }

        // Writes one line per related Attributes node, assigning the node's own SDT variable into
        // the wizard SDT at the reference's ItemPath.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void AppendPlanAttributesSDTWizardSDTSave(StringBuilder sb, BaseCollection<ReferencedSDT> plainSDTReferences)
        {
            Dictionary<AttributesNode, ReferencedSDT> attributesSDTRelated = GetAttributesSDTWizardRelated(plainSDTReferences);
            foreach (AttributesNode attributes in attributesSDTRelated.Keys)
            {
                // ItemPath is appended directly after the wizard variable name with no dot added
                // here, unlike the plain-variable lines, so any separator comes from the ItemPath
                // text itself.
                sb.AppendLine("&" + GetVariableNameFromId("WizardMainSDT") + attributesSDTRelated[attributes].ItemPath() + "= &" + attributes.GetVariableNameFromId("SDTVariable") + "");
            }
        }

        // Supplies the default body of the user wizard-confirm subroutine, or null when the form
        // is not inside a wizard.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("UserWizardConfirm")]
        public string GenerateUserWizardConfirm()
        {
            if (IsInsideWizard())
            {
                StringBuilder sb = new StringBuilder();
                // These are comment lines for the generated code; they tell the user that setting
                // the step-completed variable to False keeps the wizard on the current step.
                sb.AppendLine("// This method will be invoked on SELDAZO_WizardConfirm.");
                sb.AppendLine("// Use this method to validate the step's contents, set the &" + GetVariableNameFromId("StepCompleted") + " value to False if the user should stay in this step.");
                sb.AppendLine("// This method can also be used to load data onto the &" + GetVariableNameFromId("WizardMainSDT") + " variable.");
                return sb.ToString();
            }
            return null;
        }

        // Thin entry point that ties the PopOverActivateComponent method id to the internal
        // generator.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("PopOverActivateComponent")]
        public string GeneratePopOverActivateComponent()
        {
            return GeneratePopOverActivateComponentInternal();
        }

        // Thin entry point that ties the PopOverClearComponent method id to the internal
        // generator.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("PopOverClearComponent")]
        public string GeneratePopOverClearComponent()
        {
            return GeneratePopOverClearComponentInternal();
        }

        // Produces the form as an XmlDocument. When ResponsiveLayoutObject is set, the layout
        // processor fills an empty document. Otherwise the designer part's XML is parsed, the
        // global grid table is located, and a clone is scanned for the largest Form id. That scan
        // leaves m_maxFormId for AddHTMLFormSection.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public XmlDocument GetAbstractXML(KBModel model)
        {
            WebPanel responsiveLayoutObject = null;

            if (ResponsiveLayoutObject != null)
            {
                responsiveLayoutObject = ResponsiveLayoutObject.GetKBObject(model) as WebPanel;
                // A layout reference that does not load as a WebPanel stops generation with an
                // exception instead of falling back to the designer XML.
                if (responsiveLayoutObject == null)
                    throw new WebPanelDesignerException(WebPanelBuilderGen.Properties.Resources.ResponsiveLayoutCouldNotLoadObjectMessage);
            }

            {
                // Resetting before every build keeps ids from a previous call from leaking into
                // this one; with no numbered forms it stays 0.
                m_maxFormId = 0;
            }

            XmlDocument xmlDocumentWebForm = null;            

            if (responsiveLayoutObject == null)
            {           
                
                XmlDocument xmlDocumentParts = new XmlDocument();
                xmlDocumentParts.LoadXml(FormDesignerPart.Xml);

                // Only the first table whose controlName is GlobalGridTable, in document order, is
                // used.
                XPathExpression expression = XPathExpression.Compile("//table[@controlName=\"GlobalGridTable\"]");
                XmlNode firstRangeForTopGrid = (XmlNode)xmlDocumentParts.SelectSingleNode(expression.Expression);
                // A form without the global grid table is rejected as invalid, because GridLayout
                // depends on it.
                if (firstRangeForTopGrid == null)
                {
                    throw new WebPanelDesignerException(WebPanelBuilderGen.Properties.Resources.FormElementInvalidMessage);
                }
                // GridLayout keeps the grid table's id as text, taken from the parsed part XML
                // before cloning.
                GridLayout = firstRangeForTopGrid.Attributes["id"].Value;

                // The clone is what gets scanned and returned; the document parsed from
                // FormDesignerPart.Xml is not returned.
                xmlDocumentWebForm = getFormCloneForWebFormXML(xmlDocumentParts);            

                IEnumerator forms = xmlDocumentWebForm.SelectNodes("//Form").GetEnumerator();
         
                while (forms.MoveNext())
                {
                    XmlNode form = (XmlNode)forms.Current;

                    // Form elements without an id attribute are skipped, so they never affect the
                    // maximum.
                    if (form.Attributes["id"] == null)
                    {
                        continue;
                    }

                    // An id that is not an integer makes int.Parse throw, which ends the whole
                    // call.
                    int formId = int.Parse(form.Attributes["id"].Value);

                    // Keeps the running maximum; forms with ids 1, 3 and 2 leave m_maxFormId at 3,
                    // so the next AddHTMLFormSection returns 4.
                    if (m_maxFormId < formId)
                    {
                        m_maxFormId = formId;
                    }
                }

            }
            else
            {
                // In this branch the document starts empty and no Form ids are scanned by this
                // method.
                xmlDocumentWebForm = new XmlDocument();
                new SELDAZONavigableResponsiveLayoutProcessor(this, responsiveLayoutObject).AddResponsiveLayoutFormRange(xmlDocumentWebForm, true);
            }
            return xmlDocumentWebForm;
        }

        // Wraps innerXml in a Form element of type html with a new id, stores the text in
        // htmlFormSections and returns the id. It does not touch the XmlDocument built by
        // GetAbstractXML.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int AddHTMLFormSection(string innerXml)
        {
            int htmlFormId;
            StringBuilder sb;

            // Pre-increment gives the next id above the highest seen; after a reset with no
            // numbered forms, the first section gets id 1 and the next gets 2.
            htmlFormId = ++m_maxFormId;
            sb = new StringBuilder();
            sb.Append(string.Format("<Form id=\"{0}\" type=\"html\">", htmlFormId));

            // innerXml is inserted as is, with no escaping or check.
            sb.Append(innerXml);
            sb.Append("</Form>");

            // Sections are kept as strings in the order they were added.
            htmlFormSections.Add(sb.ToString());

            return htmlFormId;
        }

        // Targets every cell element anywhere in the given document; which of them are removed is
        // decided by RemoveXmlNodesIfEmpty.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void CleanupDisposableCells(XmlDocument xmlDocumentWebForm)
        {
            XPathExpression expression = XPathExpression.Compile("//cell");
            RemoveXmlNodesIfEmpty(expression, xmlDocumentWebForm);
        }
    }
}
