/*
 * Builds a preview WebPanel for an entity manager pattern element by generating its variables and
 * web form from templates and merging in the pieces produced for nested elements.
 * GetObjectForElement creates the panel in the pattern instance's model and fills the variables
 * before the web form. The variables step combines the variable parts of the main element, its
 * subWorkWith elements and its general/paralelTransaction tabular elements. It drops
 * case-insensitive duplicate names, then clones in non-standard variables from related
 * transactions and web components. The web form step replaces each component placeholder in the
 * generated form with the layout table generated for the matching nested element, and then sets
 * the title caption.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Artech.Common.Helpers.Structures;
using Artech.Common.Services;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Artech.Packages.Patterns.Objects;
using GarmeLin.K2B.Common;
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using LanviRa.Utils.Preview;
using LanviRa.Utils.UI;
using System.Linq;

namespace GarmeLin.GarroTix.Editor
{
    /// <summary>
    /// Works on the pattern instance element passed to the constructor (m_element), using the base
    /// provider's template path, pattern instance and form helpers.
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
        /// Variables are filled first, so the web form is generated against a panel whose variables
        /// are already in place.
        /// </summary>
        protected override KBObject GetObjectForElement()
        {
            WebPanel obj = new WebPanel(GetPatternInstance().Model);

            UpdateVariables(obj);

            UpdateWebForm(obj);

            return obj;
        }

        private void UpdateWebForm(WebPanel obj)
        {
            // Clears the tab-code-in-URL flag on the instance returned by
            // CreateDummyPatternInstanceFoPreview; the form below is generated from
            // GetPatternInstanceElement, not from that instance.
            PatternInstance patternInstance = CreateDummyPatternInstanceFoPreview(GetPatternInstance());
            UpdateTabsNotIncludedInUrl(patternInstance);

            XmlDocument doc = new XmlDocument();
            // The main form is generated from the panel, passed through GetWebFormSource and
            // parsed, so its component placeholders can be found by XPath.
            doc.LoadXml(GetWebFormSource(new GeneratedObject(GetPatternInstanceElement()).GetWebFormPartContent(obj)));

            // Sub work-with forms are merged before tabular forms, and the caption is set last,
            // after all placeholders have been replaced.
            IncludeSubWorkWithForms(obj, doc);
            IncludeTabularForms(obj, doc);

            UpdateTitleCaption(doc);

            obj.WebForm.EditableContent = doc.OuterXml;
        }

        private void UpdateTabsNotIncludedInUrl(PatternInstance patternInstance)
        {
            // Matches every components element anywhere under the root whose distribution is
            // "Tabs" and whose flag is true, then sets the flag to false; groups already false or
            // not tabbed are left alone.
            foreach (PatternInstanceElement componentGroupElement in ((PatternInstanceElement)patternInstance.PatternPart.RootElement).SelectElements("//components").Where(elem => ((PropertiesObject)elem.Attributes).GetPropertyValue<string>("componentDistribution") == "Tabs" && ((PropertiesObject)elem.Attributes).GetPropertyValue<bool>("tabCodeIncludedInURL")))
                ((PropertiesObject)componentGroupElement.Attributes).SetPropertyValue("tabCodeIncludedInURL", false);
        }

        private void UpdateTitleCaption(XmlDocument doc)
        {
            // A missing K2BPgmDesc text block leaves the form unchanged; when present, its caption
            // attribute is expected to exist.
            XmlNode controlAppTitle = doc.SelectSingleNode("//textblock[@controlName='K2BPgmDesc']");

            if (controlAppTitle == null)
                return;

            // For example, a description of "Customers" gives the caption "Customers - ".
            controlAppTitle.Attributes["caption"].Value = ((PropertiesObject)m_element.Attributes).GetPropertyValue<string>("description") + " - ";
        }

        private void IncludeTabularForms(WebPanel obj, XmlDocument doc)
        {
            // Each tabular element's placeholder is found through the control name derived from
            // its "code" property; elements with no matching placeholder are skipped.
            foreach (PatternInstanceElement componentElement in m_element.SelectElements(".//general|.//paralelTransaction"))
            {
                XmlNode componentInPage = doc.SelectSingleNode("//component[@controlName='" + LanviRa.Utils.ControlNames.ComponentWebComponent(((PropertiesObject)componentElement.Attributes).GetPropertyValue<string>("code")) + "']");

                if (componentInPage == null)
                    continue;

                string source = GeneratedObject.GetPartContent(obj, obj.WebForm, GetPatternInstance(), componentElement, GetTemplatesPath(), "TabularComponentWebForm");
                source = GetWebFormSource(source);

                XmlDocument embeddedComponent = new XmlDocument();
                embeddedComponent.LoadXml(source);

                string contentInDisplayMode = ((PropertiesObject)componentElement.Attributes).GetPropertyValue<string>("contentInDisplayMode");

                // "Attributes" keeps the attribute table and drops the transaction component;
                // "Transaction" and "WebComponent" do the reverse; any other value leaves the
                // generated tabular form as it is.
                if (contentInDisplayMode == "Attributes")
                {
                    XmlNode transactionComponent = embeddedComponent.SelectSingleNode("//component[@controlName='TransactionComponent']");
                    if (transactionComponent != null)
                        transactionComponent.ParentNode.RemoveChild(transactionComponent);
                }
                else if (contentInDisplayMode == "Transaction" || contentInDisplayMode == "WebComponent")
                {
                    XmlNode tableAttributes = embeddedComponent.SelectSingleNode("//table[@controlName='TableAttributes']");
                    if (tableAttributes != null)
                        tableAttributes.ParentNode.RemoveChild(tableAttributes);

                    XmlNode componentContainer = null;
                    XmlNode transactionComponent = embeddedComponent.SelectSingleNode("//component[@controlName='TransactionComponent']");
                    if (transactionComponent != null)
                    {
                        // The transaction component's parent is remembered before removal, so the
                        // related form's table can be appended in the same spot.
                        componentContainer = transactionComponent.ParentNode;
                        componentContainer.RemoveChild(transactionComponent);
                    }

                    XmlDocument relatedForm = new XmlDocument();
                    // The transaction load expects the related transaction to be present, because
                    // EditableContent is read without a null check. A missing panel loads nothing.
                    if (contentInDisplayMode == "Transaction")
                    {
                        Transaction relatedTransaction = GetTransactionForTabularElement(componentElement);
                        relatedForm.LoadXml(relatedTransaction.WebForm.EditableContent);
                    }
                    else
                    {
                        WebPanel webformRelated = ((PropertiesObject)componentElement.Attributes).GetPropertyValue<WebPanel>("contentWebComponent");
                        if (webformRelated != null)
                            relatedForm.LoadXml(webformRelated.WebForm.EditableContent);
                    }

                    // DocumentElement stays null when nothing was loaded, as in WebComponent mode
                    // with no panel set, so the container is then left empty.
                    if (componentContainer != null && relatedForm.DocumentElement != null)
                        componentContainer.AppendChild(embeddedComponent.ImportNode(relatedForm.SelectSingleNode("//layout/table"), true));
                }

                XmlNode componentParent = componentInPage.ParentNode;
                // RemoveAll clears the parent's children and attributes, so the placeholder and
                // any siblings are replaced by the single imported table.
                componentParent.RemoveAll();
                componentParent.AppendChild(doc.ImportNode(embeddedComponent.SelectSingleNode("//layout/table"), true));
            }
        }

        private Transaction GetTransactionForTabularElement(PatternInstanceElement tabular)
        {
            Transaction relatedTransaction;
            // A paralelTransaction element names its transaction in a property; a general element
            // uses the pattern instance's parent, which is null when that parent is not a
            // Transaction.
            if (tabular.Type == "ParalelTransaction")
                relatedTransaction = ((PropertiesObject)tabular.Attributes).GetPropertyValue<Transaction>("relatedTransaction");
            else
                relatedTransaction = GetPatternInstance().Parent as Transaction;

            return relatedTransaction;
        }


        private void IncludeSubWorkWithForms(WebPanel obj, XmlDocument doc)
        {
            // Same placeholder replacement as the tabular forms, but using the
            // BaseGridObjectWebForm template and without any display-mode editing.
            foreach (PatternInstanceElement componentElement in m_element.SelectElements(".//subWorkWith"))
            {
                XmlNode componentInPage = doc.SelectSingleNode("//component[@controlName='" + LanviRa.Utils.ControlNames.ComponentWebComponent(((PropertiesObject)componentElement.Attributes).GetPropertyValue<string>("code")) + "']");

                if (componentInPage == null)
                    continue;

                string source = GeneratedObject.GetPartContent(obj, obj.WebForm, GetPatternInstance(), componentElement, GetTemplatesPath(), "BaseGridObjectWebForm");
                source = GetWebFormSource(source);
                XmlDocument subWorkWithComponent = new XmlDocument();
                subWorkWithComponent.LoadXml(source);

                XmlNode componentParent = componentInPage.ParentNode;
                componentParent.RemoveAll();
                XmlNode layoutTable = subWorkWithComponent.SelectSingleNode("//layout/table");

                componentParent.AppendChild(doc.ImportNode(layoutTable, true));
            }
        }

        private void UpdateVariables(WebPanel obj)
        {
            StringBuilder sb = new StringBuilder();
            // The Part wrapper is stripped from each nested variable part, leaving bare Variable
            // elements that can be joined inside one root.
            foreach (PatternInstanceElement e in m_element.SelectElements(".//subWorkWith"))
                sb.Append(new GeneratedObject(e).GetVariablesPartContent(obj).Replace(@"<Part type=""" + PartType.Variables + @""">", "").Replace("</Part>", ""));

            foreach (PatternInstanceElement e in m_element.SelectElements(".//general | .//paralelTransaction"))
                sb.Append(GeneratedObject.GetPartContent(obj, obj.Variables, GetPatternInstance(), e, GetTemplatesPath(), "TabularComponentVariables").Replace(@"<Part type=""" + PartType.Variables + @""">", "").Replace("</Part>", ""));

            // The main element's Part opening tag becomes <Variables> and its closing tag becomes
            // the collected nested variables plus </Variables>, so the result is one XML document
            // with the main variables listed first.
            string source = new GeneratedObject(GetPatternInstanceElement()).GetVariablesPartContent(obj).Replace(@"<Part type=""" + PartType.Variables + @""">", "<Variables>").Replace("</Part>", sb.ToString() + "</Variables>");

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(source);

            List<XmlNode> duplicatedVars = new List<XmlNode>();
            List<string> varNames = new List<string>();
            // Names are compared ignoring case, and the first occurrence wins. If the main part
            // declares "CustomerId" and a sub work-with part declares "customerid", the later one
            // is removed. Removal waits until after the scan so the node list being enumerated
            // does not change.
            foreach (XmlNode var in doc.SelectNodes(@"//Variable"))
            {
                string name = var.Attributes["Name"].Value;
                if (varNames.Any(adv => adv.Equals(name, StringComparison.InvariantCultureIgnoreCase)))
                {
                    duplicatedVars.Add(var);
                    continue;
                }

                varNames.Add(name);
            }

            foreach (XmlNode var in duplicatedVars)
                var.ParentNode.RemoveChild(var);

            // The de-duplicated XML is loaded into the panel's variable collection, and the loops
            // below check names against it.
            VariableTransformation.Deserialize<KMString>(doc.OuterXml, obj.Variables);

            foreach (PatternInstanceElement tabular in m_element.SelectElements(".//general | .//paralelTransaction"))
            {
                // Only non-standard variables are copied. A name already on the panel, compared in
                // lower case, is skipped, so variables from the generated parts keep precedence
                // over transaction variables.
                foreach (Variable v in GetTransactionForTabularElement(tabular).Variables.Variables.Where(variable => { return !variable.IsStandard; }))
                {
                    bool notExisting = obj.Variables.Variables.All(existingVariable => existingVariable.Name.ToLowerInvariant() != v.Name.ToLowerInvariant());
                    if (!notExisting)
                        continue;
                    obj.Variables.Variables.Add(v.Clone(obj.Variables));
                }

                // In WebComponent mode, the related panel's non-standard variables are added too,
                // under the same name check, after the transaction's.
                if (((PropertiesObject)tabular.Attributes).GetPropertyValue<string>("contentInDisplayMode") == "WebComponent")
                {
                    WebPanel panelRelated = ((PropertiesObject)tabular.Attributes).GetPropertyValue<WebPanel>("contentWebComponent");
                    if (panelRelated != null)
                    {
                        foreach (Variable v in panelRelated.Variables.Variables.Where(variable => { return !variable.IsStandard; }))
                        {
                            bool notExisting = obj.Variables.Variables.All(existingVariable => existingVariable.Name.ToLowerInvariant() != v.Name.ToLowerInvariant());
                            if (!notExisting)
                                continue;
                            obj.Variables.Variables.Add(v.Clone(obj.Variables));
                        }
                    }
                }
            }
        }

        protected override IEnumerable<ActionGroupPreviewMetadata> GetActionGroupsForGrid(string value)
        {
            // The absolute path selects subWorkWith elements anywhere in the element's document;
            // the value argument is not used.
            return m_element.SelectElements("//subWorkWith").SelectMany(e => ExtractActionGroupMetadata(e));
        }
    }
}
