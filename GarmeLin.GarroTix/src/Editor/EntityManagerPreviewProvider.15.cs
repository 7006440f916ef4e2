/*
 * Builds a preview WebPanel for an entity-manager pattern instance by creating an empty WebPanel
 * in the instance's model, filling its variables and then its web form. The web form starts as the
 * main generated form. Each placeholder component for a subWorkWith element is replaced with a
 * rendered grid layout, and each placeholder for a general or paralelTransaction element with a
 * rendered tabular layout. Variables come from the main, sub-work-with and tabular part templates,
 * deduplicated by name ignoring case. Non-standard variables from referenced transactions and web
 * components are then added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Helpers.Helpers;
using Artech.Architecture.Common.Services;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Objects;
using System.Xml;
using Artech.Packages.Patterns.Objects;
using GarmeLin.K2B.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Preview;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Packages.Patterns.Engines;
using Artech.Packages.Patterns;
using Artech.Common.Helpers;
using Artech.Udm.Framework;
using Artech.Common.Helpers.Structures;
using LanviRa.Utils.Preview;
using Artech.Common;
using PatternsNames;
using LanviRa.Utils;


namespace GarmeLin.GarroTix.Editor
{
    public class EntityManagerPreviewProvider : GarroTixPreviewProvider
    {
        public EntityManagerPreviewProvider(PatternInstanceElement e) : base(e) {}
                
        public override string GetVariablesDKT() { return "AllObjectVariables"; }
        public override string GetWebFormDKT() { return "EntityManagerWebForm"; }

        /// <summary>
        /// A new WebPanel is built on every call, and variables are filled before the web form.
        /// </summary>
        protected override KBObject GetObjectForElement()
        {
            WebPanel obj = null;

            obj = new WebPanel(GetPatternInstance().Model);
            UpdateVariables(obj);
            UpdateWebForm(obj);

            return obj;
        }

        private void UpdateWebForm(WebPanel obj) {
            // The instance returned by the helper is what UpdateTabsNotIncludedInUrl changes; the
            // form itself is generated from GetPatternInstanceElement.
            PatternInstance patternInstance = CreateDummyPatternInstanceFoPreview(GetPatternInstance());
            UpdateTabsNotIncludedInUrl(patternInstance);
            var doc = new XmlDocument();
            // GetWebFormSource turns the generated part content into a form document; LoadXml
            // throws if the result is not well-formed XML.
            doc.LoadXml(GetWebFormSource(new GeneratedObject((PatternInstanceElement)GetPatternInstanceElement()).GetWebFormPartContent(obj)));

            // Placeholders are replaced by sub-work-with grids first, then by tabular forms; the
            // caption is set last on the combined document.
            IncludeSubWorkWithForms(obj, doc);
            IncludeTabularForms(obj, doc);
            UpdateTitleCaption(doc);
            // The edited document is serialized back into the panel's web form.
            obj.WebForm.EditableContent = doc.OuterXml;
        }

        private void UpdateTabsNotIncludedInUrl(PatternInstance patternInstance)
        {
            // The "//" path searches from the document root, so every components element
            // qualifies, however deep. The "Tabs" comparison is exact and case-sensitive. Matching
            // elements get tabCodeIncludedInURL set to false.
            var tabularComponentsWithTabsOption = ((PatternInstanceElement)patternInstance.PatternPart.RootElement)
                .SelectElements("//components").
                Where(elem => ((PropertiesObject)elem.Attributes).GetPropertyValue<string>("componentDistribution") == "Tabs" && ((PropertiesObject)elem.Attributes).GetPropertyValue<bool>("tabCodeIncludedInURL"));

            foreach (var elem in tabularComponentsWithTabsOption)
                ((PropertiesObject)elem.Attributes).SetPropertyValue("tabCodeIncludedInURL", false);
        }

        private void UpdateTitleCaption(XmlDocument doc) {
            // When the form has the K2BPgmDesc text block, its caption becomes the element's
            // description plus " - ", so "Customers" shows as "Customers - ".
            XmlNode node = doc.SelectSingleNode("//textblock[@controlName='K2BPgmDesc']");
            if (node != null)
                node.Attributes["caption"].Value = ((PropertiesObject)m_element.Attributes).GetPropertyValue<string>("description") + " - ";
        }

        private void IncludeTabularForms(WebPanel obj, XmlDocument doc)
        {
            // Both element kinds are searched relative to m_element, and each is handled in
            // document order.
            foreach (var elem in m_element.SelectElements(".//general|.//paralelTransaction")) {
                // The placeholder's control name is derived from the element's code; elements with
                // no matching component in the main form are skipped.
                XmlNode compNode = doc.SelectSingleNode(@"//component[@controlName='" + ControlNames.ComponentWebComponent(((PropertiesObject)elem.Attributes).GetPropertyValue<string>("code")) + "']");
                if (compNode == null)
                    continue;

                // The TabularComponentWebForm template is rendered for this element and parsed
                // separately, so it can be trimmed before being imported.
                string tabularWebForm = Jalnora.SELDAZO.Common.GeneratedObject.GetPartContent(obj, obj.WebForm, GetPatternInstance(), elem, GetTemplatesPath(), "TabularComponentWebForm");
                tabularWebForm = GetWebFormSource(tabularWebForm);
                XmlDocument tabularDoc = new XmlDocument();
                tabularDoc.LoadXml(tabularWebForm);

                string contentInDisplayMode = ((PropertiesObject)elem.Attributes).GetPropertyValue<string>("contentInDisplayMode");
                // "Attributes" keeps the attribute table and drops the TransactionComponent.
                // "Transaction" and "WebComponent" drop the attribute table and put a referenced
                // form in the TransactionComponent's place. Any other value leaves the template as
                // rendered.
                switch (contentInDisplayMode) {
                    case "Attributes":
                        XmlNode attrTransactionNode = tabularDoc.SelectSingleNode("//component[@controlName='TransactionComponent']");
                        if (attrTransactionNode != null)
                        {
                            attrTransactionNode.ParentNode.RemoveChild(attrTransactionNode);
                        }
                        break;
                    case "Transaction":
                    case "WebComponent":
                        XmlNode tableNode = tabularDoc.SelectSingleNode("//table[@controlName='TableAttributes']");
                        if (tableNode != null)
                        {
                            tableNode.ParentNode.RemoveChild(tableNode);
                        }

                        XmlNode containerNode = null;
                        XmlNode transactionNode = tabularDoc.SelectSingleNode("//component[@controlName='TransactionComponent']");
                        if (transactionNode != null)
                        {
                            containerNode = transactionNode.ParentNode;
                            containerNode.RemoveChild(transactionNode);
                        }

                        XmlDocument formDoc = new XmlDocument();
                        if (contentInDisplayMode == "Transaction")
                        {
                            // For a general element this is the pattern instance's parent
                            // transaction; for a paralelTransaction it is the element's
                            // relatedTransaction.
                            Transaction referencedTransaction = this.GetTransactionForTabularElement(elem);
                            formDoc.LoadXml(referencedTransaction.WebForm.EditableContent);
                        }
                        else
                        {
                            // In WebComponent mode the layout comes from the web panel set on the
                            // element; a null panel leaves formDoc empty.
                            WebPanel webPanel = ((PropertiesObject)elem.Attributes).GetPropertyValue<WebPanel>("contentWebComponent");
                            if (webPanel != null)
                                formDoc.LoadXml(webPanel.WebForm.EditableContent);
                        }

                        // When the template has no TransactionComponent, there is no container to
                        // receive the referenced layout, so nothing is added. The same holds when no
                        // referenced form was loaded.
                        if (containerNode != null && formDoc.DocumentElement != null)
                        {
                            // Only the first layout table of the referenced form is imported.
                            containerNode.AppendChild(tabularDoc.ImportNode(formDoc.SelectSingleNode("//layout/table"), true));
                        }
                        break;
                }

                // The placeholder's parent is emptied of all children (and, for an element, its
                // attributes) and then holds only the tabular template's layout table.
                XmlNode contentNode = compNode.ParentNode;
                contentNode.RemoveAll();
                contentNode.AppendChild(doc.ImportNode(tabularDoc.SelectSingleNode("//layout/table"), true));
            }

        }

        private Transaction GetTransactionForTabularElement(PatternInstanceElement tabular)
        {
            Transaction relatedTransaction;
            // The type match is exact and case-sensitive; any other type, including general, falls
            // back to the parent object. That gives null when the parent is not a Transaction.
            if (tabular.Type == "ParalelTransaction")
            {
                relatedTransaction = ((PropertiesObject)tabular.Attributes).GetPropertyValue<Transaction>("relatedTransaction");
            }
            else
            {
                relatedTransaction = this.GetPatternInstance().Parent as Transaction;
            }
            return relatedTransaction;
        }

        private void IncludeSubWorkWithForms(WebPanel obj, XmlDocument doc)
        {
            // Each sub work with is rendered through the BaseGridObjectWebForm template. Its
            // layout table replaces the whole content of the placeholder's parent, as in
            // IncludeTabularForms.
            foreach (var elem in m_element.SelectElements(".//subWorkWith"))
            {
                XmlNode contentNode = doc.SelectSingleNode("//component[@controlName='" + ControlNames.ComponentWebComponent(((PropertiesObject)elem.Attributes).GetPropertyValue<string>("code")) + "']");
                if (contentNode == null)
                    continue;

                string gridWebForm = Jalnora.SELDAZO.Common.GeneratedObject.GetPartContent(obj, obj.WebForm, GetPatternInstance(), elem, GetTemplatesPath(), "BaseGridObjectWebForm");
                gridWebForm = GetWebFormSource(gridWebForm);

                XmlDocument processedGrid = new XmlDocument();
                processedGrid.LoadXml(gridWebForm);
                XmlNode parentNode = contentNode.ParentNode;
                parentNode.RemoveAll();
                parentNode.AppendChild(doc.ImportNode(processedGrid.SelectSingleNode("//layout/table"), true));
            }
        }

        
        /// <summary>
        /// Two passes are made. The first merges XML variable parts from templates and deduplicates
        /// them before deserializing. The second copies variables directly from referenced objects,
        /// skipping names already present.
        /// </summary>
        private void UpdateVariables(WebPanel obj)
        {
            StringBuilder includedVariables = new StringBuilder();

            //Finding subwork and extract variables
            foreach (var elem in m_element.SelectElements(".//subWorkWith")) {
                // The Part wrapper tags are stripped so each fragment can be concatenated inside
                // one Variables element.
                includedVariables.Append(new GeneratedObject(elem).GetVariablesPartContent(obj)
                    .Replace(string.Format("<Part type=\"{0}\">", Genexus.Common.PartType.Variables), "")
                    .Replace("</Part>", ""));
            }

            // Each tabular element contributes the variables of its TabularComponentVariables
            // template.
            foreach (var elem in m_element.SelectElements(".//general | .//paralelTransaction")) {
                includedVariables.Append(Jalnora.SELDAZO.Common.GeneratedObject.GetPartContent(obj, obj.Variables, GetPatternInstance(), elem, GetTemplatesPath(), "TabularComponentVariables")
                    .Replace(string.Format("<Part type=\"{0}\">", Genexus.Common.PartType.Variables), "")
                    .Replace("</Part>", ""));
            }

            //unserialize for the main transaction
            string varPart = new GeneratedObject((PatternInstanceElement)this.GetPatternInstanceElement()).GetVariablesPartContent(obj)
               .Replace(string.Format("<Part type=\"{0}\">", Genexus.Common.PartType.Variables), "<Variables>")
               .Replace("</Part>", includedVariables.ToString() + "</Variables>");

            // The main part's opening tag became <Variables> and its closing tag became the
            // collected fragments plus </Variables>, so varPart is one document with the main
            // variables first.
            var doc = new XmlDocument();
            doc.LoadXml(varPart);

            //Removes duplicate variables
            List<XmlNode> variablesToReplace = new List<XmlNode>();
            // The first occurrence of a name wins and later ones are dropped ignoring case. For
            // example, "Customer" followed by "CUSTOMER" keeps only "Customer", so the main part's
            // definitions take precedence over the fragments.
            List<string> existingVariables = new List<string>();
            foreach (XmlNode variable in doc.SelectNodes("//Variable")) {
                string currentVariableName = variable.Attributes["Name"].Value;
                if (existingVariables.Any(adv => adv.Equals(currentVariableName, StringComparison.InvariantCultureIgnoreCase)))
                    variablesToReplace.Add(variable);
                else
                    existingVariables.Add(currentVariableName);
            }

            // Duplicates are removed only after the scan so the node list is not changed while it
            // is being enumerated.
            foreach (XmlNode variable in variablesToReplace)
                variable.ParentNode.RemoveChild(variable);

            // The deduplicated XML is loaded into the panel's variables part.
            VariableTransformation.Deserialize<KMString>(doc.OuterXml, obj.Variables);

            foreach (var elem in m_element.SelectElements(".//general | .//paralelTransaction")) {

                // This runs for every tabular element whatever its display mode; a null
                // transaction adds nothing.
                Transaction referencedTransaction = this.GetTransactionForTabularElement(elem);
                if (referencedTransaction != null)
                foreach (Variable variable in referencedTransaction.Variables.Variables.Where(v => !v.IsStandard)) {
                    // The All check is true only when no existing name matches after lowercasing.
                    // A clash skips the variable, so earlier definitions are never overwritten.
                    if (!obj.Variables.Variables.All(existingVariable => existingVariable.Name.ToLowerInvariant() != variable.Name.ToLowerInvariant()))
                        continue;

                    // The variable is cloned against the panel's variables part before being
                    // added, instead of adding the transaction's own instance.
                    obj.Variables.Variables.Add((Variable)variable.Clone(obj.Variables));

                }
                
                // Only WebComponent mode also pulls variables from the element's web panel, using
                // the same skip-on-clash rule.
                if (((PropertiesObject)elem.Attributes).GetPropertyValue<string>("contentInDisplayMode")=="WebComponent") {

                    WebPanel webPanel = ((PropertiesObject)elem.Attributes).GetPropertyValue<WebPanel>("contentWebComponent");

                    if (webPanel!=null) {

                        foreach (Variable variable in webPanel.Variables.Variables.Where(v => !v.IsStandard)) {

                            if (!obj.Variables.Variables.All(existingVariable => existingVariable.Name.ToLowerInvariant() != variable.Name.ToLowerInvariant()))
                                continue;

                            obj.Variables.Variables.Add((Variable)variable.Clone(obj.Variables));

                        }

                    }

                }

                
            }

        }

        /// <summary>
        /// The "//" path selects subWorkWith elements from the document root rather than under
        /// m_element. The value argument is not used in building the result.
        /// </summary>
        protected override IEnumerable<ActionGroupPreviewMetadata> GetActionGroupsForGrid(string value)
        {
            return m_element.SelectElements("//subWorkWith")
                .SelectMany(e => ExtractActionGroupMetadata(e));
        }
    }
}
