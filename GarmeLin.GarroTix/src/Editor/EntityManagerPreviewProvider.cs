/*
 * Builds a preview web panel for an entity manager pattern element by generating its variables
 * first and then its web form, both onto the same new WebPanel. Variables come from the element
 * itself, its subWorkWith children and its general and paralelTransaction children; duplicates by
 * name are dropped case-insensitively. The web form is generated from a prepared pattern instance,
 * then each subWorkWith or tabular placeholder component is swapped for the layout table generated
 * for that child. Transaction and web component contents are pulled in where a tabular child's
 * display mode asks for them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;

using Artech.Common.Helpers.Structure;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common;
using Artech.Common;
using Artech.Common.Properties;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Preview;
using Artech.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common;

using LanviRa.Utils.Preview;
using LanviRa.Utils;

using LanviRa.Resources;

namespace GarmeLin.GarroTix.Editor
{
    /// <summary>
    /// Preview provider for the entity manager element; m_element and the template and instance
    /// helpers come from the base provider.
    /// </summary>
    public class EntityManagerPreviewProvider : GarroTixPreviewProvider
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public EntityManagerPreviewProvider(PatternInstanceElement e) : base(e)
        {

        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetVariablesDKT()
        {
            return "AllObjectVariables";
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetWebFormDKT()
        {
            return "EntityManagerWebForm";
        }

        /// <summary>
        /// Variables are filled before the web form is generated, so obj already holds them when
        /// the form parts are generated from it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override KBObject GetObjectForElement()
        {
            WebPanel obj = new WebPanel(this.GetPatternInstance().Model);

            UpdateVariables(obj);
            UpdateWebForm(obj);

            return obj;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void UpdateWebForm(WebPanel obj)
        {
            // The tab attribute is changed on the instance returned here, and the form below is
            // generated from that instance.
            PatternInstance instance = GarroTixPreviewProvider.CreateDummyPatternInstanceFoPreview(this.GetPatternInstance());

            // Need to remove 'tabCodeIncludedInURL' from the tab components.
            UpdateTabsNotIncludedInUrl(instance);

            XmlDocument doc = new XmlDocument();
            // The generated object wraps the element found at this element's Path inside that
            // instance, and its web form output is passed through GetWebFormSource before parsing.
            doc.LoadXml(this.GetWebFormSource(new GeneratedObject(instance.PatternPart.SelectSingleElement(GetPatternInstanceElement().Path)).GetWebFormPartContent(obj)));

            // Placeholder replacement must run before the caption update and before the XML is
            // written back to obj.
            IncludeSubWorkWithForms(obj, doc);
            IncludeTabularForms(obj, doc);
            UpdateTitleCaption(doc);

            obj.WebForm.EditableContent = doc.OuterXml;
        }

        /// <summary>
        /// Turns off tabCodeIncludedInURL on every components element whose componentDistribution
        /// is exactly "Tabs" and which has the flag set; other distributions keep their value.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void UpdateTabsNotIncludedInUrl(PatternInstance patternInstance)
        {
            foreach (PatternInstanceElement element in patternInstance.PatternPart.RootElement.SelectElements("//components")
                .Where(elem => elem.Attributes.GetPropertyValue<string>("componentDistribution") == "Tabs" &&
                         elem.Attributes.GetPropertyValue<bool>("tabCodeIncludedInURL")))
            {
                element.Attributes.SetPropertyValue("tabCodeIncludedInURL", false);
            }
        }

        /// <summary>
        /// Example: a description of "Customer" gives the caption "Customer - ". If the form has no
        /// SELDAZOPgmDesc textblock, the document is left unchanged.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void UpdateTitleCaption(XmlDocument doc)
        {
            XmlNode titleNode = doc.SelectSingleNode("//textblock[@controlName='SELDAZOPgmDesc']");

            if (titleNode != null)
                titleNode.Attributes["caption"].Value = m_element.Attributes.GetPropertyValue<string>("description") + " - ";
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void IncludeTabularForms(WebPanel obj, XmlDocument doc)
        {
            // Each general or paralelTransaction child is matched to its placeholder by the
            // control name built from its code attribute; children without a placeholder in the
            // form are skipped.
            foreach (PatternInstanceElement tabular in m_element.SelectElements(".//general|.//paralelTransaction"))
            {
                XmlNode componentNode = doc.SelectSingleNode("//component[@controlName='" + LanviRa.Utils.ControlNames.ComponentWebComponent(tabular.Attributes.GetPropertyValue<string>("code")) + "']");

                if (componentNode != null)
                {
                    string partContent = Jalnora.SELDAZO.Common.GeneratedObject.GetPartContent(obj, obj.WebForm, this.GetPatternInstance(), tabular, this.GetTemplatesPath(), "TabularComponentWebForm");
                    partContent = this.GetWebFormSource(partContent);

                    XmlDocument tabularDoc = new XmlDocument();
                    tabularDoc.LoadXml(partContent);

                    string contentInDisplayMode = tabular.Attributes.GetPropertyValue<string>("contentInDisplayMode");

                    // Attributes mode keeps the attribute table and drops the transaction
                    // component; any other mode than the three tested here leaves both in place.
                    if (contentInDisplayMode == "Attributes")
                    {
                        XmlNode relatedTransactionWebForm = tabularDoc.SelectSingleNode("//component[@controlName='TransactionComponent']");
                        if (relatedTransactionWebForm != null)
                            relatedTransactionWebForm.ParentNode.RemoveChild(relatedTransactionWebForm);
                    }
                    else if (contentInDisplayMode == "Transaction" || contentInDisplayMode == "WebComponent")
                    {
                        // Transaction and WebComponent modes drop the attribute table and keep the
                        // transaction component's parent as the spot where the outside content
                        // goes.
                        XmlNode tableAttributes = tabularDoc.SelectSingleNode("//table[@controlName='TableAttributes']");
                        if (tableAttributes != null)
                            tableAttributes.ParentNode.RemoveChild(tableAttributes);

                        XmlNode relatedTransactionWebFormControls = null;
                        XmlNode relatedTransactionWebForm = tabularDoc.SelectSingleNode("//component[@controlName='TransactionComponent']");
                        if (relatedTransactionWebForm != null)
                        {
                            relatedTransactionWebFormControls = relatedTransactionWebForm.ParentNode;
                            relatedTransactionWebFormControls.RemoveChild(relatedTransactionWebForm);
                        }

                        XmlDocument contentDoc = new XmlDocument();
                        if (contentInDisplayMode == "Transaction")
                        {
                            Transaction relatedTransaction = GetTransactionForTabularElement(tabular);
                            if (relatedTransaction != null)
                                contentDoc.LoadXml(relatedTransaction.WebForm.EditableContent);
                        }
                        else
                        {
                            WebPanel componentWebPanel = tabular.Attributes.GetPropertyValue<WebPanel>("contentWebComponent");
                            if (componentWebPanel != null)
                                contentDoc.LoadXml(componentWebPanel.WebForm.EditableContent);
                        }

                        // Content is appended only when a TransactionComponent existed and a
                        // document was actually loaded; a missing transaction or web panel leaves
                        // contentDoc without a root, so nothing is added.
                        if (relatedTransactionWebFormControls != null && contentDoc.DocumentElement != null)
                            relatedTransactionWebFormControls.AppendChild(tabularDoc.ImportNode(contentDoc.SelectSingleNode("//layout/table"), true));
                    }

                    XmlNode componentParent = componentNode.ParentNode;
                    // RemoveAll on an element clears its attributes as well as its children, so
                    // the placeholder's parent ends up holding only the imported table.
                    componentParent.RemoveAll();
                    componentParent.AppendChild(doc.ImportNode(tabularDoc.SelectSingleNode("//layout/table"), true));
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private Transaction GetTransactionForTabularElement(PatternInstanceElement tabular)
        {
            Transaction tran = null;

            // A paralelTransaction uses its own relatedTransaction attribute; any other type falls
            // back to the pattern instance's parent, and the result is null when that parent is
            // not a Transaction.
            if (tabular.Type == "ParalelTransaction")
                tran = tabular.Attributes.GetPropertyValue<Transaction>("relatedTransaction");
            else
                //Need to get the parent related transaction.
                tran = this.GetPatternInstance().Parent as Transaction;

            return tran;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void IncludeSubWorkWithForms(WebPanel obj, XmlDocument doc)
        {
            // Same replacement as for tabular children, but with the BaseGridObjectWebForm
            // template and no display-mode handling.
            foreach (PatternInstanceElement subWorkWith in m_element.SelectElements(".//subWorkWith"))
            {
                XmlNode subWorkWithNode = doc.SelectSingleNode("//component[@controlName='" + LanviRa.Utils.ControlNames.ComponentWebComponent(subWorkWith.Attributes.GetPropertyValue<string>("code")) + "']");

                if (subWorkWithNode != null)
                {
                    string partContent = this.GetWebFormSource(Jalnora.SELDAZO.Common.GeneratedObject.GetPartContent(obj, obj.WebForm, this.GetPatternInstance(), subWorkWith, this.GetTemplatesPath(), "BaseGridObjectWebForm"));

                    XmlDocument componentDoc = new XmlDocument();
                    componentDoc.LoadXml(partContent);

                    XmlNode subWorkWithParent = subWorkWithNode.ParentNode;
                    subWorkWithParent.RemoveAll();
                    subWorkWithParent.AppendChild(doc.ImportNode(componentDoc.SelectSingleNode("//layout/table"), true));
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void UpdateVariables(WebPanel obj)
        {
            // Collects the inner Variable XML of every child, with the Part wrapper tags stripped,
            // so it can be spliced into the main element's part.
            StringBuilder partContent = new StringBuilder();

            foreach (PatternInstanceElement subWorkWith in m_element.SelectElements(".//subWorkWith"))
            {
                partContent.Append(new GeneratedObject(subWorkWith).GetVariablesPartContent(obj).Replace(String.Format("<Part type=\"{0}\">", PartType.Variables), "").Replace("</Part>", ""));
            }

            foreach (PatternInstanceElement instanceElement in m_element.SelectElements(".//general | .//paralelTransaction"))
            {
                partContent.Append(Jalnora.SELDAZO.Common.GeneratedObject.GetPartContent(obj, obj.Variables, this.GetPatternInstance(), instanceElement, this.GetTemplatesPath(), "TabularComponentVariables").Replace(String.Format("<Part type=\"{0}\">", PartType.Variables), "").Replace("</Part>", ""));
            }

            // The main part's wrapper becomes a Variables element and the child XML is inserted
            // just before its closing tag. Example: a main part holding variable A plus child XML
            // for B gives one Variables element with A then B.
            string variablesString = new GeneratedObject(GetPatternInstanceElement()).GetVariablesPartContent(obj)
                .Replace(String.Format("<Part type=\"{0}\">", PartType.Variables), "<Variables>")
                .Replace("</Part>", partContent.ToString() + "</Variables>");

            XmlDocument variablesDoc = new XmlDocument();
            variablesDoc.LoadXml(variablesString);

            List<XmlNode> nodesToRemove = new List<XmlNode>();
            List<string> variableNames = new List<string>();

            // Main variables come first in document order, so on a name clash the main one is
            // kept. Example: Mode from the main part and MODE from a child leave only Mode.
            foreach (XmlNode node in variablesDoc.SelectNodes("//Variable"))
            {
                string varName = node.Attributes["Name"].Value;
                if (variableNames.Any(adv => adv.Equals(varName, StringComparison.InvariantCultureIgnoreCase)))
                {
                    nodesToRemove.Add(node);
                    continue;
                }

                variableNames.Add(varName);
            }

            // Duplicates are gathered first and removed afterwards so the node list being iterated
            // is not changed inside the loop.
            foreach (XmlNode node in nodesToRemove)
            {
                node.ParentNode.RemoveChild(node);
            }

            VariableTransformation.Deserialize<KMString>(variablesDoc.OuterXml, obj.Variables);

            // Adds non-standard variables of each tabular child's transaction, and of its web
            // component in WebComponent mode, when no variable with the same lower-cased name
            // exists yet; a missing transaction yields nothing.
            foreach (PatternInstanceElement tabular in m_element.SelectElements(".//general | .//paralelTransaction"))
            {
                foreach (Variable variable in GetTransactionForTabularElement(tabular)?.Variables.Variables.Where(v => !v.IsStandard) ?? Enumerable.Empty<Variable>())
                {
                    if (obj.Variables.Variables.All(existingVariable => existingVariable.Name.ToLowerInvariant() != variable.Name.ToLowerInvariant()))
                        obj.Variables.Variables.Add(variable.Clone(obj.Variables));
                }

                if (tabular.Attributes.GetPropertyValue<string>("contentInDisplayMode") == "WebComponent")
                {
                    WebPanel componentWebPanel = tabular.Attributes.GetPropertyValue<WebPanel>("contentWebComponent");
                    if (componentWebPanel != null)
                    {
                        foreach (Variable variable in componentWebPanel.Variables.Variables.Where(v => !v.IsStandard))
                        {
                            if (obj.Variables.Variables.All(existingVariable => existingVariable.Name.ToLowerInvariant() != variable.Name.ToLowerInvariant()))
                                obj.Variables.Variables.Add(variable.Clone(obj.Variables));
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Flattens the action group metadata of the subWorkWith elements found with the
        /// document-wide //subWorkWith path into one sequence.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override IEnumerable<ActionGroupPreviewMetadata> GetActionGroupsForGrid(string value)
        {
            return m_element.SelectElements("//subWorkWith")
                .SelectMany(e => GarroTixPreviewProvider.ExtractActionGroupMetadata(e));
        }
    }
}
