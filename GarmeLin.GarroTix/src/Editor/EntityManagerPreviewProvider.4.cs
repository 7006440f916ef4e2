/*
 * Builds a preview web panel for an entity manager pattern instance by merging the generated parts
 * of its child elements into one object. GetObjectForElement creates the panel and fills its
 * variables from the main part, from each subWorkWith element and from each general or
 * paralelTransaction element, then builds its web form. The form step loads the main generated
 * form as XML and replaces each child's placeholder component with that child's generated layout
 * table. When a tabular element asks for it, the form of a related transaction or web component is
 * pulled in as well. Variable names stay unique without regard to case.
 */
namespace GarmeLin.GarroTix.Editor
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Xml;
    using Artech.Common.Properties;
    using Artech.Genexus.Common;
    using Artech.Genexus.Common.Objects;
    using Artech.Genexus.Common.Parts;
    using Jalnora.SELDAZO.Common;
    using Jalnora.SELDAZO.Common.Preview;
    using Artech.Packages.Patterns.Objects;
    using LanviRa.Utils;
    using LanviRa.Utils.Preview;

    /// <summary>
    /// Preview provider whose fixed key overrides and object assembly all work on the pattern
    /// element held by the base class in m_element.
    /// </summary>
    public class EntityManagerPreviewProvider : GarroTixPreviewProvider
    {
        public EntityManagerPreviewProvider(PatternInstanceElement e) : base(e)
        {
        }

        public override string GetVariablesDKT()
        {
            return "AllObjectVariables";
        }

        public override string GetWebFormDKT()
        {
            return "EntityManagerWebForm";
        }

        /// <summary>
        /// Variables are filled before the web form, so the form step receives a panel whose
        /// variable part is already loaded.
        /// </summary>
        protected override Jalnora.Architecture.Common.Objects.KBObject GetObjectForElement()
        {
            var obj = new WebPanel(this.GetPatternInstance().Model);
            this.UpdateVariables(obj);
            this.UpdateWebForm(obj);
            return obj;
        }

        private void UpdateWebForm(WebPanel obj)
        {
            // Only the tab flags of this instance are changed; the form source below is still
            // generated from the provider's own pattern instance element.
            PatternInstance patternInstance = (PatternInstance)CreateDummyPatternInstanceFoPreview(this.GetPatternInstance());
            XmlDocument subWorkDoc = null;
            this.UpdateTabsNotIncludedInUrl(patternInstance);
            subWorkDoc = new XmlDocument();
            subWorkDoc.LoadXml(this.GetWebFormSource(new GeneratedObject(this.GetPatternInstanceElement()).GetWebFormPartContent(obj)));
            this.IncludeSubWorkWithForms(obj, subWorkDoc);
            this.IncludeTabularForms(obj, subWorkDoc);
            this.UpdateTitleCaption(subWorkDoc);
            // The edited XML is written back as the panel's editable form content only after all
            // placeholder swaps and the caption update are done.
            obj.WebForm.EditableContent = subWorkDoc.OuterXml;
        }

        private void UpdateTabsNotIncludedInUrl(PatternInstance patternInstance)
        {
            // Only components laid out as tabs that currently carry the tabCodeIncludedInURL flag
            // are changed; other components keep their settings.
            foreach (PatternInstanceElement tab in patternInstance.PatternPart.RootElement.SelectElements("//components")
                .Where(elem => elem.Attributes.GetPropertyValue<string>("componentDistribution") == "Tabs" && elem.Attributes.GetPropertyValue<bool>("tabCodeIncludedInURL")))
            {
                tab.Attributes.SetPropertyValue("tabCodeIncludedInURL", false);
            }
        }

        private void UpdateTitleCaption(XmlDocument doc)
        {
            XmlNode titleNode = doc.SelectSingleNode("//textblock[@controlName='K2BPgmDesc']") as XmlNode;
            if (titleNode != null)
            {
                // Throws if the caption attribute is missing. The description gets a trailing
                // separator, so a description of "Customer" yields the caption "Customer - ".
                titleNode.Attributes["caption"].Value = (m_element.Attributes.GetPropertyValue<string>("description") + " - ");
            }
        }

        private void IncludeTabularForms(WebPanel obj, XmlDocument doc)
        {
            XmlNode prevTables = null;
            string content;
            XmlDocument subWorkDoc;
            string controlName;
            XmlNode include;
            XmlDocument auxDoc;
            XmlNode prevAttributesTag, tag, tag1;
            var generalElements = this.m_element.SelectElements(".//general|.//paralelTransaction");
            foreach (PatternInstanceElement generalElement in generalElements)
            {
                // The placeholder is found by the control name that
                // ControlNames.ComponentWebComponent derives from the element's code; elements
                // without a placeholder in the main form are skipped.
                prevTables = doc.SelectSingleNode(string.Concat("//component[@controlName='", LanviRa.Utils.ControlNames.ComponentWebComponent(generalElement.Attributes.GetPropertyValue<string>("code")), "']"));
                if (prevTables == null)
                {
                    continue;
                }
                content = this.GetWebFormSource(GeneratedObject.GetPartContent(obj, obj.WebForm, this.GetPatternInstance(), generalElement, this.GetTemplatesPath(), "TabularComponentWebForm"));
                subWorkDoc = new XmlDocument();
                subWorkDoc.LoadXml(content);
                // Values of contentInDisplayMode other than Attributes, Transaction or
                // WebComponent leave both the attribute table and the transaction component in the
                // tabular form.
                controlName = generalElement.Attributes.GetPropertyValue<string>("contentInDisplayMode");
                if (controlName == "Attributes")
                {
                    include = subWorkDoc.SelectSingleNode("//component[@controlName='TransactionComponent']");
                    if (include != null)
                    {
                        // In Attributes mode only the attribute table remains, so the transaction
                        // component placeholder is dropped.
                        include.ParentNode.RemoveChild(include);
                    }
                }
                else if (controlName == "Transaction" || controlName == "WebComponent")
                {
                    prevAttributesTag = subWorkDoc.SelectSingleNode("//table[@controlName='TableAttributes']");
                    if (prevAttributesTag != null)
                    {
                        prevAttributesTag.ParentNode.RemoveChild(prevAttributesTag);
                    }
                    tag = null;
                    tag1 = subWorkDoc.SelectSingleNode("//component[@controlName='TransactionComponent']");
                    if (tag1 != null)
                    {
                        // The parent of the removed transaction component is kept so that the
                        // embedded form can be appended in its place.
                        tag = tag1.ParentNode;
                        tag.RemoveChild(tag1);
                    }
                    auxDoc = new XmlDocument();
                    if (controlName == "Transaction")
                    {
                        Transaction transaction = GetTransactionForTabularElement(generalElement);
                        auxDoc.LoadXml(transaction.WebForm.EditableContent);
                    }
                    else
                    {
                        WebPanel webComponent = generalElement.Attributes.GetPropertyValue<WebPanel>("contentWebComponent");
                        if (webComponent != null)
                        {
                            auxDoc.LoadXml(webComponent.WebForm.EditableContent);
                        }
                    }
                    // If there is no web component, auxDoc stays empty with a null
                    // DocumentElement, and nothing is embedded.
                    if (tag != null && auxDoc.DocumentElement != null)
                    {
                        // ImportNode is needed because XmlNode.AppendChild throws for a node owned
                        // by a different XmlDocument; the deep import copies the whole first
                        // layout table of the source form.
                        tag.AppendChild(subWorkDoc.ImportNode(auxDoc.SelectSingleNode("//layout/table"), true));
                    }
                }
                XmlNode parent = prevTables.ParentNode;
                // RemoveAll clears both the children and the attributes of the placeholder's
                // parent before the generated tabular table is put in as its only child.
                parent.RemoveAll();
                parent.AppendChild(doc.ImportNode(subWorkDoc.SelectSingleNode("//layout/table"), true));
            }
        }

        private Transaction GetTransactionForTabularElement(PatternInstanceElement tabular)
        {
            Transaction transaction;
            // A paralelTransaction element names its own related transaction; any other element
            // uses the instance parent, which gives null when that parent is not a Transaction.
            if (tabular.Type == "ParalelTransaction")
            {
                transaction = tabular.Attributes.GetPropertyValue<Transaction>("relatedTransaction");
            }
            else
            {
                transaction = this.GetPatternInstance().Parent as Transaction;
            }
            return transaction;
        }

        private void IncludeSubWorkWithForms(WebPanel obj, XmlDocument doc)
        {
            XmlNode prevTables = null;
            string content;
            XmlDocument subGridDoc;
            var subGrids = this.m_element.SelectElements(".//subWorkWith");
            foreach (PatternInstanceElement gridElement in subGrids)
            {
                // Each subWorkWith element is matched to its placeholder by the control name built
                // from its code; elements without a placeholder add nothing.
                prevTables = doc.SelectSingleNode(string.Concat("//component[@controlName='", LanviRa.Utils.ControlNames.ComponentWebComponent(gridElement.Attributes.GetPropertyValue<string>("code")), "']"));
                if (prevTables != null)
                {
                    content = GeneratedObject.GetPartContent(obj, obj.WebForm, this.GetPatternInstance(), gridElement, this.GetTemplatesPath(), "BaseGridObjectWebForm");
                    content = this.GetWebFormSource(content);
                    subGridDoc = new XmlDocument();
                    subGridDoc.LoadXml(content);
                    XmlNode parent = prevTables.ParentNode;
                    parent.RemoveAll();
                    // As with the tabular forms, the placeholder's parent is emptied and receives
                    // an imported copy of the grid form's layout table.
                    parent.AppendChild(doc.ImportNode(subGridDoc.SelectSingleNode("//layout/table"), true));
                }
            }
        }

        private void UpdateVariables(WebPanel obj)
        {
            StringBuilder variables = new StringBuilder();
            foreach (PatternInstanceElement elem in this.m_element.SelectElements(".//subWorkWith"))
            {
                // Each child's variables part has its Part wrapper stripped, so that only bare
                // Variable nodes are collected for the combined list.
                variables.Append(new GeneratedObject(elem).GetVariablesPartContent(obj)
                    .Replace(string.Format("<Part type=\"{0}\">", PartType.Variables), "")
                    .Replace("</Part>", ""));
            }
            foreach (PatternInstanceElement elem in this.m_element.SelectElements(".//general | .//paralelTransaction"))
            {
                variables.Append(GeneratedObject.GetPartContent(obj, obj.Variables, this.GetPatternInstance(), elem, this.GetTemplatesPath(), "TabularComponentVariables")
                    .Replace(string.Format("<Part type=\"{0}\">", PartType.Variables), "")
                    .Replace("</Part>", ""));
            }
            // The main part becomes the root: with a main part of <Part type="X"><Variable
            // Name="A"/></Part>, the result is <Variables><Variable Name="A"/> followed by the
            // collected child variables, then </Variables>.
            string content = new GeneratedObject(this.GetPatternInstanceElement()).GetVariablesPartContent(obj)
                .Replace(string.Format("<Part type=\"{0}\">", PartType.Variables), "<Variables>")
                .Replace("</Part>", variables.ToString() + "</Variables>");
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(content);
            List<XmlNode> nodes = new List<XmlNode>();
            List<string> names = new List<string>();
            // The first occurrence of each name wins. If "Mode" comes before "mode", the second
            // node is queued for removal. Nodes are removed only after the scan, so the node list
            // is not changed while it is being read.
            foreach (XmlNode node in doc.SelectNodes("//Variable"))
            {
                var varName = node.Attributes["Name"].Value;
                if (names.Any(adv => adv.Equals(varName, StringComparison.InvariantCultureIgnoreCase)))
                {
                    nodes.Add(node);
                    continue;
                }
                names.Add(varName);
            }
            foreach (XmlNode node in nodes)
            {
                node.ParentNode.RemoveChild(node);
            }
            // The deduplicated XML is loaded into the panel's variables part before the copies
            // below, so those copies are checked against it.
            VariableTransformation.Deserialize<KMString>(doc.OuterXml, obj.Variables);
            foreach (PatternInstanceElement tabularElem in this.m_element.SelectElements(".//general | .//paralelTransaction"))
            {
                // GetTransactionForTabularElement can yield null when the instance parent is not a
                // Transaction or no related transaction is set; in that case this loop is skipped.
                Transaction tabularTransaction = GetTransactionForTabularElement(tabularElem);
                // The if covers only the following foreach; the WebComponent check further down
                // runs even when no transaction is found.
                if (tabularTransaction != null)
                foreach (var existingVariable in tabularTransaction.Variables.Variables.Where(v => !v.IsStandard))
                {
                    // Only non-standard transaction variables whose name is not yet present,
                    // ignoring case, are cloned into the panel's variable part.
                    if (obj.Variables.Variables.All(v => v.Name.ToLowerInvariant() != existingVariable.Name.ToLowerInvariant()))
                    {
                        obj.Variables.Variables.Add(existingVariable.Clone(obj.Variables));
                    }
                }
                // In WebComponent mode the chosen web panel's non-standard variables are added
                // under the same rule of case-insensitive name uniqueness.
                if (tabularElem.Attributes.GetPropertyValue<string>("contentInDisplayMode") == "WebComponent")
                {
                    WebPanel webComponent = tabularElem.Attributes.GetPropertyValue<WebPanel>("contentWebComponent");
                    if (webComponent != null)
                    {
                        foreach (var existingVariable in webComponent.Variables.Variables.Where(v => !v.IsStandard))
                        {
                            if (obj.Variables.Variables.All(v => v.Name.ToLowerInvariant() != existingVariable.Name.ToLowerInvariant()))
                            {
                                obj.Variables.Variables.Add(existingVariable.Clone(obj.Variables));
                            }
                        }
                    }
                }
            }
        }

        protected override IEnumerable<ActionGroupPreviewMetadata> GetActionGroupsForGrid(string value)
        {
            // The path starts with //, so it is evaluated from the document root and can match
            // subWorkWith elements anywhere in the instance tree; the metadata of all matches is
            // flattened into one sequence.
            return this.m_element.SelectElements("//subWorkWith").SelectMany(e => GarroTixPreviewProvider.ExtractActionGroupMetadata(e));
        }
    }
}
