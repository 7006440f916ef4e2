/*
 * Generates source text for a wizard step's confirm handling and prepares the form's abstract
 * layout XML. AppendWizardConfirmMainSDTVariablesSave gathers field paths and SDT references. It
 * then appends assignment lines that copy plain variables, SDT-based attribute groups, layout
 * variables and grid data or selections into the WizardMainSDT variable. GenerateUserWizardConfirm
 * returns a commented starter body for the user's confirm event, but only when the node is inside
 * a wizard. GetAbstractXML loads and checks the responsive layout's XML, sets GridLayout and sets
 * m_maxFormId to the highest Form id found. AddHTMLFormSection numbers new html Form sections from
 * that counter, so calling GetAbstractXML first makes new ids start above the existing ones.
 */
using System;
using System.Xml.XPath;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Xml;

using LanviRa.Drawings;

using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Entities;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Architecture.Language.Expressions;
using Jalnora.Common.Collections;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.ContextHelp.Properties;
using Jalnora.SELDAZO.ContextHelp.ResourcesGen;
using Jalnora.SELDAZO.LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Engine;
using Jalnora.SELDAZO.ObjectDesigner.Engine.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Engine.WebTools;
using Jalnora.SELDAZO.ObjectDesigner.Engine.WebTools.Action;
using Jalnora.SELDAZO.ObjectDesigner.Engine.WebTools.Theme;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Entities.Variables;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Plugin33;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Utils;
using Jalnora.Udm.Framework;
using Jalnora.Elderen.Common.Entities.Actions;
using Jalnora.Elderen.Common.Objects;
using Jalnora.Elderen.Common;
using Jalnora.Elderen.Common.Objects.Properties;
using Jalnora.Udm.Framework.References;

using Jalnora.SELDAZO.WebPanelBuilderGen.SELDAZOAttributes;
using Jalnora.SELDAZO.WebPanelBuilderGen.VariablesElements;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.FilterNode;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.WizardNode;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.EmailControlsNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.EmailControlsNodes.Processor;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Grids;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Object;
using Jalnora.Elderen.Common.Contents;
using System.Windows.Forms;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common.Entities.Resource;

using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.Udm.Framework.UI.Editors;

using GX;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Entities;
using Jalnora.SELDAZO.WebPanelBuilderGen.ObjDesignerExtensions;
using Jalnora.SELDAZO.ObjectDesigner.Engine.Commands.Enabler;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The variable, method and control ids declared here (WizardMainSDT, WizardItemInCollection,
    // WizardItemIndex, StepCompleted and others) are the ids the methods below pass to
    // GetVariableNameFromId when they build generated source lines.
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons),
        InternalNameVisible = false,
        CaptionProperties = "Title")]

    [VariableDef("Window", VariableVisibilityType_Enum.Protected, "Window", false)]
    [VariableDef("Message", VariableVisibilityType_Enum.Protected, "Message", false)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Private, "MultiRowCurrentIndex", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Private, "InCollection", true)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Protected, "TrnContext", false)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Private, "GridState", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Protected, "GridStateFilterValue", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Protected, "TrnContextAtt", false)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Protected, "GridStateKey", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Protected, "HttpRequest", false)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Protected, "ConfirmationRequired", true)]

    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Private, "ActivityListItem", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Protected, "ConfirmMessage", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Private, "ConfirmationSubId", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Private, "ActivityList", true)]

    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Private, "LineSeparatorControlsList", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Protected, "LineSeparatorControlsListItem", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Private, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Protected, "ControlsListItem", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Protected, "ServerDateVariable", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Protected, "GridColumn", true)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Protected, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Protected, "ColumnTitle", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Protected, "GridColumnSelectedByDefault", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Protected, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]

    [MethodDef("Refresh", MethodType_Enum.System, MethodVisibilityType_Enum.Public, "Refresh", false)]
    [MethodDef("OpenPage", MethodType_Enum.Event, MethodVisibilityType_Enum.EldeRen, "'U_OpenPage'", false)]
    [MethodDef("StartPage", MethodType_Enum.Event, MethodVisibilityType_Enum.EldeRen, "'U_StartPage'", false)]
    [MethodDef("RefreshPage", MethodType_Enum.Event, MethodVisibilityType_Enum.EldeRen, "'U_RefreshPage'", false)]
    [MethodDef("Start", MethodType_Enum.System, MethodVisibilityType_Enum.Public, "Start", false)]

    [ControlDef("Section_CondConf_Dialog", ControlType_Enum.Invalid, ControlVisibilityType_Enum.Private, "Section_CondConf_Dialog", true)]
    [ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Invalid, ControlVisibilityType_Enum.Private, "Section_CondConf_Dialog_Inner", true)]
    [ControlDef("ButtonConfirmYes", ControlType_Enum.Invalid, ControlVisibilityType_Enum.Private, "I_ButtonConfirmYes", true)]
    [ControlDef("ButtonConfirmNo", ControlType_Enum.Invalid, ControlVisibilityType_Enum.Private, "I_ButtonConfirmNo", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.System, MethodVisibilityType_Enum.Private, "'ConfirmNo'", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.System, MethodVisibilityType_Enum.Private, "'ConfirmYes'", true)]
    [ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Invalid, ControlVisibilityType_Enum.Private, "Confirm_Hidden_ActionsTable", true)]
    [ControlDef("TableConditionalConfirm", ControlType_Enum.Invalid, ControlVisibilityType_Enum.Private, "TableConditionalConfirm", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Invalid, ControlVisibilityType_Enum.Private, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Invalid, ControlVisibilityType_Enum.Private, "LineSeparatorUserControl", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Invalid, ControlVisibilityType_Enum.Private, "ContextHelpUserControl", true)]

    [MethodDef("GlobalWizardConfirm", MethodType_Enum.System, MethodVisibilityType_Enum.Private, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.EldeRen, "'U_WizardConfirm'", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Protected, "MultipleFilterItem_{InternalName}", true)]

	[VariableDef("AttributeName", VariableVisibilityType_Enum.Protected, "AttributeName", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Protected, "WizardStepCompleted", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Protected, "WizardMainSDT", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Protected, "ServerNowVariable", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Protected, "WizardData", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Protected, "WizardItemInCollection", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Protected, "GridColumns", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Protected, "CurrentColumn", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Protected, "WizardItemIndex", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Protected, "FoundColumn", true)]

    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator,
        IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator,
        INodeIsVisibleProperty, ILanviRaPreview, LayoutNodes.IHTMLFormProcessor,
        IDynamicVariablesGenerator
    {
        // Builds the whole save block for the wizard confirm event in a fixed order: plain
        // variables, then attribute groups based on SDTs, then layout variables, then grids. Every
        // step only appends lines of the form "&WizardMainSDT... = &..." to sb, so the order of
        // the calls is the order of the lines in the generated code.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendWizardConfirmMainSDTVariablesSave(StringBuilder sb)
        {
            // Both collections start empty and are filled by GetWizardSDTFields: the first holds
            // plain field names and the second holds the entries handed to the grid step.
            BaseCollection<string> collectionFields = new BaseCollection<string>();
            BaseCollection<string> collectionGridNodes = new BaseCollection<string>();
            GetWizardSDTFields(collectionFields, collectionGridNodes);
            // Only the plain field collection is used here; the grid collection is kept until the
            // grid step at the end.
            AppendPlainVariablesWizardSDTSave(sb, collectionFields);

            // GetAllReferencedSDTs fills two separate collections. The first feeds the attribute
            // and layout steps, and the second feeds only the grid step, where SDT-based grids are
            // matched against it.
            BaseCollection<ReferencedSDT> referenceCollectionSDTs = new BaseCollection<ReferencedSDT>();
            BaseCollection<ReferencedSDT> referenceCollectionSDT = new BaseCollection<ReferencedSDT>();
            GetAllReferencedSDTs(referenceCollectionSDTs, referenceCollectionSDT);

            AppendPlanAttributesSDTWizardSDTSave(sb, referenceCollectionSDTs);
            AppendPlainLayoutVariablesWizardSDTSave(sb, referenceCollectionSDTs);
            // The grid collection is passed as the parameter named collectionFields, which
            // ShouldGenerateSelectionInitialization checks for each grid that is not SDT-based.
            AppendGridsVariablesWizardSDTSave(sb, collectionGridNodes, referenceCollectionSDT);
        }

        /// <summary>
        /// This methods generates the Selection Saving for the GridNodes.
        /// </summary>
        /// <param name="sb">StringBuilder to append the text on the UserWizardConfirm Event</param>
        /// <param name="collectionFields">WizardSDT Variables Paths</param>
        /// <param name="referenceCollectionSDT">ReferencedSDT Collection</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendGridsVariablesWizardSDTSave(StringBuilder sb, BaseCollection<string> collectionFields, BaseCollection<ReferencedSDT> referenceCollectionSDT)
        {
            
            // Each grid takes one of two paths. An SDT grid copies its whole SDT variable into the
            // wizard SDT. Any other grid saves only its selection, and only when
            // ShouldGenerateSelectionInitialization accepts it; when neither applies, nothing is
            // written for that grid.
            foreach (BaseGridNode baseGridNode in SelectGrids())
            {
                if (baseGridNode.GridType == BaseGridNode.GridType_Enum.SDTGrid)
                {
                    AppendGridsBasedOnSDTWizardSDTSave(sb, baseGridNode, referenceCollectionSDT);
                } else if (ShouldGenerateSelectionInitialization(baseGridNode, collectionFields))
                {
                    // SaveSelectionToSDT receives resolved names rather than ids: the wizard SDT
                    // variable, the item variable named after this grid's InternalName, the grid's
                    // internal name, its SDT level items and the WizardItemInCollection and
                    // WizardItemIndex helper variables for the generated loop.
                    baseGridNode.SaveSelectionToSDT(sb, GetVariableNameFromId("WizardMainSDT"),
                        GetVariableNameFromId(GetWizardSDTItemInternalName(baseGridNode.InternalName)),
                        baseGridNode.InternalName, GetSDTLevelItems(baseGridNode.InternalName),
                        GetVariableNameFromId("WizardItemInCollection"),
                        GetVariableNameFromId("WizardItemIndex"));
                }
            }
        }

        /// <summary>
        /// From a gridNode object, get the ReferencedSDT Object related;
        /// </summary>
        /// <param name="baseGridNode">BaseGridNode</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private ReferencedSDT GetReferenceSDTFromGridNode(BaseGridNode baseGridNode, BaseCollection<ReferencedSDT> referenceCollectionSDT)
        {
            // A grid with no GridSDT reference yields null, which the caller treats as "write
            // nothing".
            if (baseGridNode.GridSDT != null)
            {
                // The "as" cast yields null when the model object is not an SDT, and that also
                // ends in a null result.
                SDT relatedSDT = baseGridNode.GridSDT.GetKBObject(FormDesignerPart.Model) as SDT;
                if (relatedSDT != null)
                {
                    // Matching is by reference equality between the grid's SDT object and each
                    // entry's RelatedKBObject. The caller checks the result against null, so a
                    // grid whose SDT is not in the collection produces no line.
                    return referenceCollectionSDT.Find(rT => rT.RelatedKBObject == relatedSDT);
                }
            }
            return null;
        }
        /// <summary>
        /// Should append the GridNode to the UserWizard Event Saving, when it has it's own SDT, and is based on a Grid.       
        /// </summary>
        /// <param name="sb">StringBuilder to append the text on the UserWizardConfirm Event</param>
        /// <param name="baseGridNode">A BaseGridNode object node, to obtain the Tree Element path</param>
        /// <param name="referenceCollectionSDT">ReferencedSDT Collection</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendGridsBasedOnSDTWizardSDTSave(StringBuilder sb, BaseGridNode baseGridNode, BaseCollection<ReferencedSDT> referenceCollectionSDT)
        {
            // Skipping a null reference means an SDT grid whose SDT was not collected by
            // GetAllReferencedSDTs silently adds nothing to the save block.
            ReferencedSDT referencedSDT = GetReferenceSDTFromGridNode(baseGridNode, referenceCollectionSDT);
            if (referencedSDT != null) {
                // ItemPath is appended straight after the variable name with no separator of its
                // own. For example, if ItemPath returned ".Orders" and the ids resolved to
                // "WizardMainSDT" and "OrdersSDT", the line would read "&WizardMainSDT.Orders=
                // &OrdersSDT".
                sb.AppendLine("&" + GetVariableNameFromId("WizardMainSDT") + referencedSDT.ItemPath() + "= &" + baseGridNode.GetVariableNameFromId("SDTVariable"));
            }
        }
        /// <summary>
        /// Generation Saving Plain Variables on the WizardSDT;
        /// </summary>
        /// <param name="sb">StringBuilder to append the text on the UserWizardConfirm Event</param>
        /// <param name="plainFields">List of variables to save</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendPlainVariablesWizardSDTSave(StringBuilder sb, BaseCollection<string> plainFields)
        {
            // WizardMainSDTMatchVariables is called with true and the plain field list, and only
            // the names it returns are written.
            foreach (string fieldName in WizardMainSDTMatchVariables(true, plainFields))
            {
                // The same name is used for the SDT member and the source variable. For a field
                // "CustomerId" this produces "&WizardMainSDT.CustomerId  = &CustomerId  ", so a
                // matching variable must exist under exactly that name.
                sb.AppendLine("&" + GetVariableNameFromId("WizardMainSDT") + "." + fieldName + "  = &" + fieldName + "  ");
            }
        }

        /// <summary>
        /// Gets a dictionary with the nodes that are SDT Based on reference element Tree path.
        /// </summary>
        /// <param name="referencedSDTs">Reference variables list</param>
        /// <returns>A dictionary with node, and the reference type SDT</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Dictionary<AttributesNode, ReferencedSDT> GetAttributesSDTWizardRelated(BaseCollection<ReferencedSDT> referencedSDTs)
        {
            Dictionary<AttributesNode, ReferencedSDT> toReturn = new Dictionary<AttributesNode, ReferencedSDT>();
            // Scans every Attributes element below this node, at any depth.
            foreach (AttributesNode attributesNode in SelectElements(".//Attributes"))
            {
                // Only groups based on a whole SDT qualify, meaning BasedOnSDT is set and
                // BasedOnSDTLevel is empty. Groups bound to an SDT level are skipped here.
                if (attributesNode.BasedOnSDT != null && String.IsNullOrEmpty(attributesNode.BasedOnSDTLevel))
                {
                    SDT relatedSDT = attributesNode.BasedOnSDT.GetKBObject(this.FormDesignerPart.Model) as SDT;
                    // Like the grid lookup, this matches on reference equality with
                    // RelatedKBObject. Groups whose SDT has no collected reference are left out of
                    // the result.
                    ReferencedSDT foundReference = referencedSDTs.Find((reference) => reference.RelatedKBObject == relatedSDT);
                    if (foundReference != null)
                    {
                        // Each key is the node itself, so the later loop writes one assignment per
                        // qualifying Attributes node.
                        toReturn.Add(attributesNode, foundReference);
                    }
                }
            }
            return toReturn;
        }
        /// <summary>
        /// Save SDT based variables on the wizardSDT;
        /// </summary>
        /// <param name="sb">StringBuilder to append the text on the UserWizardConfirm Event</param>
        /// <param name="plainSDTReferences">SDT Common Object Reference Variables</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendPlanAttributesSDTWizardSDTSave(StringBuilder sb, BaseCollection<ReferencedSDT> plainSDTReferences)
        {
            // Produces the same "&WizardMainSDT<ItemPath>= &<SDTVariable>" line shape as the SDT
            // grid case, but takes the SDTVariable name from each attributes node.
            Dictionary<AttributesNode, ReferencedSDT> SDTAttributesNode = GetAttributesSDTWizardRelated(plainSDTReferences);
            foreach (AttributesNode attributesNode in SDTAttributesNode.Keys)
            {
                sb.AppendLine("&" + GetVariableNameFromId("WizardMainSDT") + SDTAttributesNode[attributesNode].ItemPath() + "= &" + attributesNode.GetVariableNameFromId("SDTVariable"));
            }
        }

        // Supplies the initial body of the user's U_WizardConfirm event. Outside a wizard it
        // returns null and adds no body. Inside a wizard the body consists only of comment lines
        // in the generated language's "//" syntax, which explain the StepCompleted and
        // WizardMainSDT variables by their resolved names.
        [MethodImpl(MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementerAttribute("UserWizardConfirm")]
        public String GenerateUserWizardConfirm()
        {
            if (IsInsideWizard())
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine("// This method will be invoked on SELDAZO_WizardConfirm.");
                sb.AppendLine("// Use this method to validate the step's contents, set the &" + GetVariableNameFromId("StepCompleted") + " value to False if the user should stay in this step.");
                sb.AppendLine("// This method can also be used to load data onto the &" + GetVariableNameFromId("WizardMainSDT") + " variable.");
                return sb.ToString();
            }
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public XmlDocument GetAbstractXML(KBModel model)
        {
            Jalnora.Elderen.Common.Objects.WebPanel webPanel;
            // The layout reference must exist and must resolve to a WebPanel in the given model. A
            // missing reference and a reference to some other object type raise the same
            // RESPONSIVE_LAYOUT_NULL exception.
            KBObjectReference responsiveLayoutObject = this.ResponsiveLayoutObject;
            if (responsiveLayoutObject == null)
            {
                throw new WebPanelDesignerException(SELDAZOResourcesGen.RESPONSIVE_LAYOUT_NULL);
            }
            webPanel = responsiveLayoutObject.GetKBObject(model)
                as Jalnora.Elderen.Common.Objects.WebPanel;

            if (webPanel == null)
            {
                throw new WebPanelDesignerException(SELDAZOResourcesGen.RESPONSIVE_LAYOUT_NULL);
            }

            XmlDocument xmlDocumentWebForm = new XmlDocument();
            // LoadXml throws an XmlException when the web panel source is not well-formed XML,
            // before any of the structural checks below run.
            xmlDocumentWebForm.LoadXml(webPanel.Source.Xml);

            // The root element must be GxMultiForm, and the GlobalGridTable check below must also
            // pass, or the layout is rejected with ABSTRACT_NOT_VALID.
            if (xmlDocumentWebForm.DocumentElement.Name != "GxMultiForm")
            {
                throw new WebPanelDesignerException(SELDAZOResourcesGen.ABSTRACT_NOT_VALID);
            }

            XPathExpression xPathExpression;
            // Looks anywhere in the document for a table whose controlName is GlobalGridTable;
            // SelectSingleNode returns the first match in document order.
            xPathExpression = XPathExpression.Compile("//table[@controlName=\"GlobalGridTable\"]");

            XmlNode xmlNodeGridTable = xmlDocumentWebForm.SelectSingleNode(xPathExpression.Expression);
            if (xmlNodeGridTable == null)
            {
                throw new WebPanelDesignerException(SELDAZOResourcesGen.ABSTRACT_NOT_VALID);
            }

            // The node was selected by controlName="GlobalGridTable", so this always sets
            // GridLayout to "GlobalGridTable".
            GridLayout = xmlNodeGridTable.GetAttributeStringValue("controlName");

            xPathExpression.Evaluate(xmlDocumentWebForm);
            // The counter is reset before the scan, so it reflects only this document. If the
            // document has no Form carrying an id attribute, it stays 0 and the first added
            // section gets id 1.
            m_maxFormId = 0;

            // Form elements without an id attribute are ignored. For example, Forms with ids 1, 4
            // and 2 leave m_maxFormId at 4.
            foreach (XmlNode xmlNodeForm in xmlDocumentWebForm.SelectNodes("//Form"))
            {
                if (xmlNodeForm.Attributes["id"] != null)
                {
                    int id = xmlNodeForm.Attributes["id"].Value.ToInt();
                    if (m_maxFormId < id)
                    {
                        m_maxFormId = id;
                    }
                }
            }
            return xmlDocumentWebForm;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int AddHTMLFormSection(String innerXml)
        {
            StringBuilder sb = new StringBuilder();
            // Pre-increment gives each new section the next id above the current maximum. After a
            // scan ending at 4, the first call returns 5 and the second returns 6.
            int formId = ++m_maxFormId;
            // innerXml is inserted as raw text without escaping, so it must be a well-formed
            // fragment for the wrapped Form element to be valid XML.
            sb.Append(String.Format("<Form id=\"{0}\" type=\"html\">", formId));
            sb.Append(innerXml);
            sb.Append("</Form>");

            // The section text is only stored in htmlFormSections and is not inserted into any
            // XmlDocument here. The returned id is the only handle the caller gets back for the
            // new section.
            htmlFormSections.Add(sb.ToString());

            return formId;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CleanupDisposableCells(XmlDocument xmlDocumentWebForm)
        {
            XPathExpression xPathExpression;
            // Selects every cell element at any depth. RemoveXmlNodesIfEmpty decides which of them
            // are removed.
            xPathExpression = XPathExpression.Compile("//cell");
            RemoveXmlNodesIfEmpty(xPathExpression, xmlDocumentWebForm);
        }
    }
}
