/*
 * Builds a throwaway web panel that previews an entity manager pattern element in the editor.
 * GetObjectForElement creates the panel against the pattern instance's model, fills its variables,
 * then assembles its web form. The form starts as the element's own generated form. Each
 * placeholder component for a sub work-with or a general or parallel transaction tab is then
 * replaced by the layout table of that item's own generated form, and the title text block gets
 * the element's description. Variables from the element, its sub work-withs and tabs, the related
 * transactions and the content web components are merged. When names match case-insensitively, the
 * first one kept wins.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Preview;
using Artech.Packages.Patterns.Objects;
using LanviRa.Utils.Preview;

namespace GarmeLin.GarroTix.Editor
{
    public class EntityManagerPreviewProvider : GarroTixPreviewProvider
    {

        public EntityManagerPreviewProvider(PatternInstanceElement e)
            : base(e)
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

        protected override KBObject GetObjectForElement()
        {
            // The panel is only built in memory for the preview, and its variables are filled
            // before the web form is built.
            Jalnora.Genexus.Common.Objects.WebPanel obj = new Jalnora.Genexus.Common.Objects.WebPanel(this.GetPatternInstance().Model);
            this.UpdateVariables(obj);
            this.UpdateWebForm(obj);
            return obj;
        }

        private void UpdateWebForm(WebPanel obj)
        {
            // The tab URL flags are changed on the instance returned by this call, not on
            // GetPatternInstance() itself.
            PatternInstance parentInstance = (PatternInstance)CreateDummyPatternInstanceFoPreview(GetPatternInstance());
            this.UpdateTabsNotIncludedInUrl(parentInstance);
            XmlDocument doc = new XmlDocument();
            // The generated form text must be well-formed XML, since LoadXml throws otherwise.
            doc.LoadXml(GetWebFormSource(new GeneratedObject((PatternInstanceElement)GetPatternInstanceElement()).GetWebFormPartContent(obj)));
            // Sub work-with placeholders are replaced before tab placeholders; each step looks up
            // only its own controls by name.
            IncludeSubWorkWithForms(obj, doc);
            IncludeTabularForms(obj, doc);
            this.UpdateTitleCaption(doc);
            obj.WebForm.EditableContent = doc.OuterXml;
        }

        private void UpdateTabsNotIncludedInUrl(PatternInstance patternInstance)
        {
            // Only components whose distribution is Tabs and whose flag is set are touched: a Tabs
            // component with the flag true becomes false, and all others keep their value.
            foreach (var elem in patternInstance.PatternPart.RootElement.SelectElements("//components").Where(elem => elem.Attributes.GetPropertyValue<string>("componentDistribution") == "Tabs" && elem.Attributes.GetPropertyValue<bool>("tabCodeIncludedInURL")))
            {
                elem.Attributes.SetPropertyValue("tabCodeIncludedInURL", false);
            }
        }

        private void UpdateTitleCaption(XmlDocument doc)
        {
            // When the form has no such text block, the generated caption is left as it is.
            XmlNode txtDesc = doc.SelectSingleNode("//textblock[@controlName='K2BPgmDesc']");
            if (txtDesc != null)
            {
                // For example, the description "Customer" gives the caption "Customer - ".
                txtDesc.Attributes["caption"].Value = m_element.Attributes.GetPropertyValue<string>("description") + " - ";
            }
        }

        private void IncludeTabularForms(WebPanel obj, XmlDocument doc)
        {
            XmlNode tableNode;
            string webFormXML;
            XmlDocument sourceDocument;
            string tabType;
            XmlNode transactionNode, tbWebComponent, tableComponent, columnParentTable;
            XmlDocument tabNewDoc;
            Transaction contentTransaction;
            WebPanel contentWebComponent;
            // Each general or parallel transaction element has a placeholder component whose
            // control name is derived from its code; elements whose placeholder is not in the form
            // are skipped.
            foreach (var tabbedControl in m_element.SelectElements(".//general|.//paralelTransaction"))
            {
                tableNode = doc.SelectSingleNode("//component[@controlName='" + ControlNames.ComponentWebComponent(tabbedControl.Attributes.GetPropertyValue<string>("code")) + "']");
                if (tableNode == null)
                {
                    continue;
                }

                // The tab is rendered through the TabularComponentWebForm template against the
                // same panel.
                webFormXML = GeneratedObject.GetPartContent(obj, obj.WebForm,
                    (PatternInstance)GetPatternInstance(), tabbedControl, GetTemplatesPath(),
                    "TabularComponentWebForm");
                webFormXML = GetWebFormSource(webFormXML);
                sourceDocument = new XmlDocument();
                sourceDocument.LoadXml(webFormXML);

                tabType = tabbedControl.Attributes.GetPropertyValue<string>("contentInDisplayMode");
                // Attributes keeps the attribute table and drops the transaction component.
                // Transaction and WebComponent do the reverse and then graft the content's layout
                // table where the component was. Any other value leaves the template form
                // unchanged.
                switch (tabType)
                {
                    case "Attributes":
                        transactionNode = sourceDocument.SelectSingleNode("//component[@controlName='TransactionComponent']");
                        if (transactionNode != null)
                        {
                            transactionNode.ParentNode.RemoveChild(transactionNode);
                        }
                        break;
                    case "Transaction":
                    case "WebComponent":
                        // remove attributes table
                        tableComponent = sourceDocument.SelectSingleNode("//table[@controlName='TableAttributes']");
                        if (tableComponent != null)
                        {
                            tableComponent.ParentNode.RemoveChild(tableComponent);
                        }

                        // Reset on every pass so a tab without a transaction component does not
                        // reuse the parent found for an earlier tab.
                        columnParentTable = null;
                        tbWebComponent = sourceDocument.SelectSingleNode("//component[@controlName='TransactionComponent']");
                        if (tbWebComponent != null)
                        {
                            columnParentTable = tbWebComponent.ParentNode;
                            columnParentTable.RemoveChild(tbWebComponent);
                        }

                        // put the content of the tab in place of the component
                        tabNewDoc = new XmlDocument();
                        if (tabType == "Transaction")
                        {
                            // A general tab takes the instance's parent transaction, and a
                            // parallel transaction tab takes its related transaction; either may
                            // be null, leaving the new document empty.
                            contentTransaction = GetTransactionForTabularElement(tabbedControl);
                            if (contentTransaction != null)
                                tabNewDoc.LoadXml(contentTransaction.WebForm.EditableContent);
                        }
                        else
                        {
                            contentWebComponent = tabbedControl.Attributes.GetPropertyValue<WebPanel>("contentWebComponent");
                            if (contentWebComponent != null)
                                tabNewDoc.LoadXml(contentWebComponent.WebForm.EditableContent);
                        }
                        // DocumentElement stays null when no content was loaded, so the column is
                        // then left empty.
                        if (columnParentTable != null && tabNewDoc.DocumentElement != null)
                        {
                            // Only the first layout table of the content form is imported;
                            // ImportNode is needed because nodes cannot be appended across
                            // documents.
                            columnParentTable.AppendChild(sourceDocument.ImportNode(tabNewDoc.SelectSingleNode("//layout/table"), true));
                        }
                        break;
                }

                // RemoveAll clears every child and attribute of the placeholder's parent, so
                // siblings of the placeholder are dropped too, and the parent ends up holding only
                // the imported table.
                XmlNode parentNode = tableNode.ParentNode;
                parentNode.RemoveAll();
                parentNode.AppendChild(doc.ImportNode(sourceDocument.SelectSingleNode("//layout/table"), true));
            }
        }

        private Transaction GetTransactionForTabularElement(PatternInstanceElement tabular)
        {
            // Only the exact type string "ParalelTransaction" uses the related transaction; any
            // other element falls back to the instance's parent, or null when that parent is not a
            // Transaction.
            if (tabular.Type == "ParalelTransaction")
                return tabular.Attributes.GetPropertyValue<Transaction>("relatedTransaction");
            Transaction transaction = GetPatternInstance().Parent as Transaction;
            return transaction;
        }

        private void IncludeSubWorkWithForms(WebPanel obj, XmlDocument doc)
        {
            XmlNode transactionNode;
            string webFormXML = "";
            XmlDocument sourceDocument;
            foreach (var tabbedControl in m_element.SelectElements(".//subWorkWith"))
            {
                // Uses the same placeholder naming as the tabs, so a sub work-with without a
                // placeholder in the form is skipped.
                transactionNode = doc.SelectSingleNode("//component[@controlName='" + ControlNames.ComponentWebComponent(tabbedControl.Attributes.GetPropertyValue<string>("code")) + "']");
                if (transactionNode == null)
                {
                    continue;
                }
                // Each sub work-with is rendered through the BaseGridObjectWebForm template, and
                // its first layout table replaces the whole content of the placeholder's parent.
                webFormXML = GeneratedObject.GetPartContent(obj, obj.WebForm,
                                (PatternInstance)GetPatternInstance(), tabbedControl, GetTemplatesPath(),
                                "BaseGridObjectWebForm");
                webFormXML = GetWebFormSource(webFormXML);
                sourceDocument = new XmlDocument();
                sourceDocument.LoadXml(webFormXML);
                XmlNode parentNode = transactionNode.ParentNode;
                parentNode.RemoveAll();
                parentNode.AppendChild(doc.ImportNode(sourceDocument.SelectSingleNode("//layout/table"), true));
            }
        }

        private void UpdateVariables(WebPanel obj)
        {
            // This is the opening tag that wraps every generated variables part, built from
            // PartType.Variables.
            string partHeader = string.Format("<Part type=\"{0}\">", PartType.Variables);
            StringBuilder sbVariables = new StringBuilder();
            foreach (var subWorkWith in m_element.SelectElements(".//subWorkWith"))
            {
                // The wrapper tags are stripped so that only the bare variable elements remain and
                // can be concatenated.
                sbVariables.Append(new GeneratedObject(subWorkWith).GetVariablesPartContent(obj).Replace(partHeader, "").Replace("</Part>", ""));
            }
            foreach (var tabbedControl in m_element.SelectElements(".//general | .//paralelTransaction"))
            {
                sbVariables.Append(GeneratedObject.GetPartContent(obj, obj.Variables, (PatternInstance)GetPatternInstance(), tabbedControl, GetTemplatesPath(), "TabularComponentVariables").Replace(partHeader, "").Replace("</Part>", ""));
            }
            // The element's own part becomes the outer document: its header turns into
            // <Variables>, and its closing tag turns into the collected fragments followed by
            // </Variables>. This works only while each part carries one closing </Part>, because
            // Replace rewrites every occurrence.
            string variablesXml = new GeneratedObject((PatternInstanceElement)GetPatternInstanceElement()).GetVariablesPartContent(obj)
                .Replace(partHeader, "<Variables>")
                .Replace("</Part>", sbVariables.ToString() + "</Variables>");

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(variablesXml);
            List<XmlNode> duplicatedVariables = new List<XmlNode>();
            List<string> existingVariables = new List<string>();
            // The first occurrence of a name wins, compared case-insensitively: "CustomerId"
            // followed later by "customerid" keeps the first and marks the second. Removal waits
            // until after the loop so the node list being walked is not changed.
            foreach (XmlNode existingVariable in doc.SelectNodes("//Variable"))
            {
                string varName = existingVariable.Attributes["Name"].Value;
                if (!existingVariables.Any(adv => adv.Equals(varName, StringComparison.InvariantCultureIgnoreCase)))
                    existingVariables.Add(varName);
                else
                    duplicatedVariables.Add(existingVariable);
            }
            foreach (XmlNode duplicatedVariable in duplicatedVariables)
            {
                duplicatedVariable.ParentNode.RemoveChild(duplicatedVariable);
            }
            // The de-duplicated XML is loaded into the panel's variables part in one step.
            Jalnora.Genexus.Common.VariableTransformation.Deserialize<KMString>(doc.OuterXml, obj.Variables);

            // Variables that exist only on a tab's transaction or content web panel are added
            // after deserialization. Standard ones are skipped, and a name already present, in any
            // case, is not added again.
            foreach (var tabbedControl in m_element.SelectElements(".//general | .//paralelTransaction"))
            {
                Transaction tabTransaction = GetTransactionForTabularElement(tabbedControl);
                if (tabTransaction != null)
                foreach (var v in tabTransaction.Variables.Variables.Where(v => !v.IsStandard))
                {
                    if (obj.Variables.Variables.All(existingVariable => existingVariable.Name.ToLowerInvariant() != v.Name.ToLowerInvariant()))
                        obj.Variables.Variables.Add(v.Clone(obj.Variables));
                }
                // Web component variables are merged only for tabs whose display mode is exactly
                // "WebComponent".
                if (tabbedControl.Attributes.GetPropertyValue<string>("contentInDisplayMode")== "WebComponent")
                {
                    WebPanel webpanelComponent = tabbedControl.Attributes.GetPropertyValue<WebPanel>("contentWebComponent");
                    if(webpanelComponent!= null)
                    {
                        foreach (Variable v in webpanelComponent.Variables.Variables.Where(v => !v.IsStandard))
                        {
                            if (obj.Variables.Variables.All(existingVariable => existingVariable.Name.ToLowerInvariant() != v.Name.ToLowerInvariant()))
                                obj.Variables.Variables.Add(v.Clone(obj.Variables));
                        }
                    }
                }
            }
        }

        protected override IEnumerable<ActionGroupPreviewMetadata> GetActionGroupsForGrid(string value)
        {
            // The path starts at the document root, unlike the relative paths used elsewhere, so
            // every subWorkWith element reachable from it contributes its action groups.
            return m_element.SelectElements("//subWorkWith").SelectMany(e => ExtractActionGroupMetadata(e));
        }
    }
}
