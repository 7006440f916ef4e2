/*
 * Builds an in-memory WebPanel that previews an entity manager pattern element, without generating
 * the real objects. GetObjectForElement fills the panel's variables first and its web form second.
 * Variables come from the main element, each subWorkWith child and each general or
 * paralelTransaction tab, and names that repeat without regard to case are dropped. The web form
 * is generated from the main element, and then each child's component placeholder is swapped for
 * the layout table generated from that child's own template. Grid action groups are gathered from
 * subWorkWith elements.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Preview;
using Artech.Packages.Patterns.Objects;
using LanviRa.Utils;
using LanviRa.Utils.Preview;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;

namespace GarmeLin.GarroTix.Editor
{
    /// <summary>
    /// Preview provider for an entity manager instance; m_element (from the base class) is the
    /// pattern element whose children drive both variable merging and form composition.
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
        /// Runs UpdateVariables before UpdateWebForm on a fresh WebPanel created in the pattern
        /// instance's model, so the generated form parts are built for a panel that already holds
        /// the merged variables.
        /// </summary>
        protected override KBObject GetObjectForElement()
        {
            WebPanel obj = new WebPanel(this.GetPatternInstance().Model);
            UpdateVariables(obj);
            UpdateWebForm(obj);

            return obj;
        }

        private void UpdateWebForm(WebPanel obj)
        {
            // Gets the instance returned by CreateDummyPatternInstanceFoPreview and clears the URL
            // tab-code flags on that instance, not on this provider's own pattern instance.
            PatternInstance patternInstance = (PatternInstance)CreateDummyPatternInstanceFoPreview((PatternInstance)this.GetPatternInstance());
            UpdateTabsNotIncludedInUrl(patternInstance);

            XmlDocument doc = new XmlDocument();
            // Generates the main web form part for the panel, passes it through GetWebFormSource
            // and parses it, so the placeholders below can be found by XPath.
            doc.LoadXml(this.GetWebFormSource(new Jalnora.SELDAZO.Common.GeneratedObject((PatternInstanceElement)this.GetPatternInstanceElement()).GetWebFormPartContent(obj)));

            // Sub work-with panels are inlined first, then tabs, then the title; each step edits
            // the same document in place.
            this.IncludeSubWorkWithForms(obj, doc);
            this.IncludeTabularForms(obj, doc);
            this.UpdateTitleCaption(doc);

            // The composed XML becomes the panel's form content; nothing earlier writes to
            // obj.WebForm.
            obj.WebForm.EditableContent = doc.OuterXml;
        }

        private void UpdateTabsNotIncludedInUrl(PatternInstance patternInstance)
        {
            // Selects every components element, at any depth, whose distribution is Tabs and whose
            // tabCodeIncludedInURL is true. For example, two tab groups where only one has the
            // flag set give one match, and that one is switched to false.
            var tabsElements = patternInstance.PatternPart.RootElement.SelectElements("//components")
                .Where(elem => elem.Attributes.GetPropertyValue<string>("componentDistribution") == "Tabs")
                .Where(elem => elem.Attributes.GetPropertyValue<bool>("tabCodeIncludedInURL"));

            foreach (var tabsElem in tabsElements)
            {
                tabsElem.Attributes.SetPropertyValue("tabCodeIncludedInURL", false);
            }
        }

        private void UpdateTitleCaption(XmlDocument doc)
        {
            // The title text block is optional; when it is absent the form is left unchanged.
            XmlNode titleNode = doc.SelectSingleNode("//textblock[@controlName='K2BPgmDesc']");
            if (titleNode != null)
            {
                // The caption becomes the element description followed by " - ", so a description
                // of "Customers" gives "Customers - ".
                titleNode.Attributes["caption"].Value = this.m_element.Attributes.GetPropertyValue<string>("description") + " - ";
            }
        }

        private void IncludeTabularForms(WebPanel obj, XmlDocument doc)
        {
            // The XPath union visits general and paralelTransaction descendants in document order.
            foreach (PatternInstanceElement child in m_element.SelectElements(".//general|.//paralelTransaction"))
            {
                // The placeholder control name is derived from the child's code; a child whose
                // placeholder is not in the main form is skipped entirely.
                XmlNode tabularCompNode = doc.SelectSingleNode("//component[@controlName='" + ControlNames.ComponentWebComponent(child.Attributes.GetPropertyValue<string>("code")) + "']");
                if (tabularCompNode == null)
                    continue;

                // Each tab is generated from the TabularComponentWebForm template against the real
                // pattern instance and the child element.
                string src = Jalnora.SELDAZO.Common.GeneratedObject.GetPartContent(obj, obj.WebForm, (PatternInstance)GetPatternInstance(), child, GetTemplatesPath(), "TabularComponentWebForm");
                src = GetWebFormSource(src);
                XmlDocument componentWebForm = new XmlDocument();
                componentWebForm.LoadXml(src);

                string contentInDisplayMode = child.Attributes.GetPropertyValue<string>("contentInDisplayMode");

                // In Attributes mode the attribute table is kept and the embedded transaction
                // component is dropped.
                if (contentInDisplayMode == "Attributes")
                {
                    XmlNode attrTableNode = componentWebForm.SelectSingleNode("//component[@controlName='TransactionComponent']");
                    if (attrTableNode != null)
                    {
                        attrTableNode.ParentNode.RemoveChild(attrTableNode);
                    }
                }
                else if (contentInDisplayMode == "Transaction" || contentInDisplayMode == "WebComponent")
                {
                    // In Transaction or WebComponent mode the reverse holds: the attribute table
                    // goes, and the transaction component's parent is kept as the insertion point
                    // for the real content.
                    XmlNode layoutTableNode = componentWebForm.SelectSingleNode("//table[@controlName='TableAttributes']");
                    if (layoutTableNode != null)
                    {
                        layoutTableNode.ParentNode.RemoveChild(layoutTableNode);
                    }

                    XmlNode tabParent = null;
                    XmlNode transCompNode = componentWebForm.SelectSingleNode("//component[@controlName='TransactionComponent']");
                    if (transCompNode != null)
                    {
                        tabParent = transCompNode.ParentNode;
                        tabParent.RemoveChild(transCompNode);
                    }

                    // If the mode is WebComponent but no component object is set, this document
                    // stays empty, its DocumentElement is null and nothing is appended.
                    XmlDocument contentWebForm = new XmlDocument();
                    if (contentInDisplayMode == "Transaction")
                    {
                        Transaction transaction = GetTransactionForTabularElement(child);
                        contentWebForm.LoadXml(transaction.WebForm.EditableContent);
                    }
                    else
                    {
                        WebPanel componentObject = child.Attributes.GetPropertyValue<WebPanel>("contentWebComponent");
                        if (componentObject != null)
                            contentWebForm.LoadXml(componentObject.WebForm.EditableContent);
                    }

                    if (tabParent != null && contentWebForm.DocumentElement != null)
                    {
                        // Only the first layout/table of the transaction or web component form is
                        // copied in, deep-imported so that it belongs to componentWebForm.
                        tabParent.AppendChild(componentWebForm.ImportNode(contentWebForm.SelectSingleNode("//layout/table"), true));
                    }
                }

                // Any other display mode leaves the template's form as generated; in every case
                // the placeholder's parent is emptied and gets the tab's layout table.
                XmlNode tabularContentNode = tabularCompNode.ParentNode;
                tabularContentNode.RemoveAll();
                tabularContentNode.AppendChild(doc.ImportNode(componentWebForm.SelectSingleNode("//layout/table"), true));
            }
        }

        private Transaction GetTransactionForTabularElement(PatternInstanceElement tabular)
        {
            // A paralelTransaction tab uses its own relatedTransaction; any other tab falls back
            // to the pattern instance's parent, which is null when that parent is not a
            // Transaction.
            if (tabular.Type == "ParalelTransaction")
            {
                return tabular.Attributes.GetPropertyValue<Transaction>("relatedTransaction");
            }
            return ((PatternInstance)GetPatternInstance()).Parent as Transaction;
        }

        private void IncludeSubWorkWithForms(WebPanel obj, XmlDocument doc)
        {
            // Same placeholder swap as for tabs, using the BaseGridObjectWebForm template and with
            // no display-mode handling.
            foreach (PatternInstanceElement child in this.m_element.SelectElements(".//subWorkWith"))
            {
                XmlNode subPanelNode = doc.SelectSingleNode("//component[@controlName='" + ControlNames.ComponentWebComponent(child.Attributes.GetPropertyValue<string>("code")) + "']");
                if (subPanelNode != null)
                {
                    string src = string.Empty;
                    src = Jalnora.SELDAZO.Common.GeneratedObject.GetPartContent(obj, obj.WebForm, (PatternInstance)this.GetPatternInstance(), child, GetTemplatesPath(), "BaseGridObjectWebForm");
                    src = GetWebFormSource(src);
                    XmlDocument subPatternWebForm = new XmlDocument();
                    subPatternWebForm.LoadXml(src);
                    XmlNode subpanelContentNode = subPanelNode.ParentNode;
                    subpanelContentNode.RemoveAll();
                    subpanelContentNode.AppendChild(doc.ImportNode(subPatternWebForm.SelectSingleNode("//layout/table"), true));
                }
            }
        }

        private void UpdateVariables(WebPanel obj)
        {
            // Collects bare Variable fragments from children, to be spliced inside the main
            // element's variables part.
            StringBuilder variablesXml = new StringBuilder();

            foreach (PatternInstanceElement subWorkWith in this.m_element.SelectElements(".//subWorkWith"))
            {
                // Removing the opening Part tag and every closing Part tag leaves only the
                // Variable nodes, so fragments can be concatenated.
                variablesXml.Append(new Jalnora.SELDAZO.Common.GeneratedObject(subWorkWith).GetVariablesPartContent(obj).Replace("<Part type=\"" + PartType.Variables + "\">", "").Replace("</Part>", ""));
            }

            foreach (PatternInstanceElement tabular in this.m_element.SelectElements(".//general | .//paralelTransaction"))
            {
                // Tabs use the TabularComponentVariables template, wrapped and unwrapped the same
                // way as sub work-with variables.
                variablesXml.Append(Jalnora.SELDAZO.Common.GeneratedObject.GetPartContent(obj, obj.Variables, (PatternInstance)this.GetPatternInstance(), tabular, GetTemplatesPath(), "TabularComponentVariables").Replace("<Part type=\"" + PartType.Variables + "\">", "").Replace("</Part>", ""));
            }

            string initialVariablesXml = new Jalnora.SELDAZO.Common.GeneratedObject((PatternInstanceElement)this.GetPatternInstanceElement()).GetVariablesPartContent(obj);

            // The main part's wrapper becomes a Variables root, with the child fragments inserted
            // before its close. For example, main content A with fragments B and C gives
            // <Variables>A B C</Variables>.
            initialVariablesXml = initialVariablesXml.Replace("<Part type=\"" + PartType.Variables + "\">", "<Variables>").Replace("</Part>", variablesXml.ToString() + "</Variables>");

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(initialVariablesXml);

            // Keeps the first occurrence of each name, compared case-insensitively: with &Mode
            // followed by &mode, the second is removed. Removals wait until enumeration ends, so
            // the node list is not changed while it is being read.
            IEnumerator variables = doc.SelectNodes("//Variable").GetEnumerator();

            List<XmlNode> nodesToRemove = new List<XmlNode>();

            List<string> addedVars = new List<string>();

            while (variables.MoveNext())
            {
                XmlNode variable = (XmlNode)variables.Current;
                var varName = variable.Attributes["Name"].Value as string;

                if (addedVars.Any(adv => adv.Equals(varName, StringComparison.InvariantCultureIgnoreCase)))
                {
                    nodesToRemove.Add(variable);
                }
                else
                {
                    addedVars.Add(varName);
                }
            }

            foreach (XmlNode node in nodesToRemove)
            {
                node.ParentNode.RemoveChild(node);
            }

            // The deduplicated XML replaces the panel's variables through VariableTransformation.
            VariableTransformation.Deserialize<KMString>(doc.OuterXml, obj.Variables);

            var patternInstanceElement = this.m_element;
            // Non-standard variables of each tab's transaction are then cloned into the panel, but
            // only when no existing variable has the same lower-invariant name. Standard variables
            // are never copied here.
            foreach (PatternInstanceElement element in patternInstanceElement.SelectElements(".//general | .//paralelTransaction"))
            {
                Transaction transaction = GetTransactionForTabularElement(element);
                if (transaction != null)
                foreach (Variable transactionVariable in transaction.Variables.Variables.Where(v => v.IsStandard == false))
                {
                    var currVariable = transactionVariable;
                    if (obj.Variables.Variables.All(existingVariable => existingVariable.Name.ToLowerInvariant() != currVariable.Name.ToLowerInvariant()))
                    {
                        obj.Variables.Variables.Add(currVariable.Clone(obj.Variables));
                    }
                }

                // if the tab is contained inside a transaction, the webcomponent will have also variables
                // this variables is inlcuded into the transaction
                if (element.Attributes.GetPropertyValue<string>("contentInDisplayMode") == "WebComponent")
                {
                    // A missing contentWebComponent skips this step silently; its variables pass
                    // the same name check as the transaction's.
                    var componentObject = element.Attributes.GetPropertyValue<WebPanel>("contentWebComponent");
                    if (componentObject != null)
                    {
                        foreach (Variable componentVariable in componentObject.Variables.Variables.Where(v => v.IsStandard == false))
                        {
                            var currVariable = componentVariable;
                            // sometimes modeling try to include the variable twice, we need to filter both variables here
                            if (obj.Variables.Variables.All(existingVariable => existingVariable.Name.ToLowerInvariant() != currVariable.Name.ToLowerInvariant()))
                            {
                                obj.Variables.Variables.Add(currVariable.Clone(obj.Variables));
                            }
                        }
                    }
                }
            }
        }

        protected override IEnumerable<ActionGroupPreviewMetadata> GetActionGroupsForGrid(string value)
        {
            // The value argument is not used; the metadata of every matched subWorkWith element is
            // flattened into one sequence.
            return this.m_element.SelectElements("//subWorkWith").SelectMany((e) => GarroTixPreviewProvider.ExtractActionGroupMetadata(e));
        }
    }
}
