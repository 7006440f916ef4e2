/*
 * Builds a preview WebPanel for a pattern instance element by merging generated parts into one
 * object. GetObjectForElement first assembles the panel's variables from the element and its
 * subWorkWith, general and paralelTransaction children, then renders the main web form and splices
 * generated sub-forms into it. Sub-forms go into the placeholder components whose control names
 * come from each child's code. All steps read the same element (m_element) and pattern instance
 * held by the base provider.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml;
using Jalnora.Packages.Patterns.Objects;
using Jalnora.Common.Properties;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Preview;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen.SELDAZOPreview;
using LanviRa.Utils.Preview;
using LanviRa.Utils;

namespace GarmeLin.GarroTix.Editor
{
	public class EntityManagerPreviewProvider:GarroTixPreviewProvider
	{
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public EntityManagerPreviewProvider(PatternInstanceElement e): base(e)
		{
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetVariablesDKT()
        {
            return "AllObjectVariables";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetWebFormDKT()
        {
            return "EntityManagerWebForm";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override KBObject GetObjectForElement()
        {
            // The panel is created in the pattern instance's model. Variables are filled before
            // the web form, so the panel already carries its merged variables when its form parts
            // are generated from it.
            WebPanel webPanel = new WebPanel(this.GetPatternInstance().Model);

            this.UpdateVariables(webPanel);
            this.UpdateWebForm(webPanel);

            return webPanel;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateWebForm(WebPanel obj)
        {
            // Tab flags are cleared on the instance returned here, not on
            // base.GetPatternInstance(). The templates below still receive the base instance.
            PatternInstance pi = (PatternInstance)CreateDummyPatternInstanceFoPreview((PatternInstance)base.GetPatternInstance());
            this.UpdateTabsNotIncludedInUrl(pi);

            XmlDocument doc = new XmlDocument();
            // The main form is generated from the whole pattern instance element for this panel
            // and passed through GetWebFormSource. It is then parsed so that placeholders can be
            // replaced as XML nodes.
            doc.LoadXml(this.GetWebFormSource(new GeneratedObject(base.GetPatternInstanceElement()).GetWebFormPartContent(obj)));

            // Sub-forms are spliced in first, then the title is set. The finished document is
            // written back as the panel's editable form content.
            this.IncludeSubWorkWithForms(obj, doc);
            this.IncludeTabularForms(obj, doc);
            this.UpdateTitleCaption(doc);

            obj.WebForm.EditableContent = doc.OuterXml;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateTabsNotIncludedInUrl(PatternInstance patternInstance)
        {
            // Matches every components element at any depth whose componentDistribution is exactly
            // "Tabs" and whose tabCodeIncludedInURL is true. For example, a Tabs element with the
            // flag true ends up with it false, while a non-Tabs element keeps its flag.
            var elementsToUpdate = patternInstance.PatternPart.RootElement.SelectElements("//components").Where(
                elem => elem.Attributes.GetPropertyValue<string>("componentDistribution") == "Tabs" &&
                        elem.Attributes.GetPropertyValue<bool>("tabCodeIncludedInURL"));

            foreach (var elem in elementsToUpdate)
            {
                elem.Attributes.SetPropertyValue("tabCodeIncludedInURL", false);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateTitleCaption(XmlDocument doc)
        {
            // If the form has no SELDAZOPgmDesc text block, the document is left unchanged.
            // Otherwise its caption becomes the description plus " - ", so "Customers" becomes
            // "Customers - ".
            XmlNode textBlockTitle = doc.SelectSingleNode("//textblock[@controlName='SELDAZOPgmDesc']");
            if (textBlockTitle != null)
            {
                textBlockTitle.Attributes["caption"].Value = this.m_element.Attributes.GetPropertyValue<string>("description") + " - ";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void IncludeTabularForms(WebPanel obj, XmlDocument doc)
        {

            // Each general or paralelTransaction descendant maps to one placeholder component.
            // Children whose placeholder is absent from the main form are skipped.
            foreach (PatternInstanceElement tabular in this.m_element.SelectElements(".//general|.//paralelTransaction"))
            {
                string code = ControlNames.ComponentWebComponent(tabular.Attributes.GetPropertyValue<string>("code"));
                XmlNode xmlNode = doc.SelectSingleNode("//component[@controlName='" + code + "']");
                if (xmlNode == null)
                    continue;

                // Renders the TabularComponentWebForm template for this child into a separate
                // document, trimmed by display mode before splicing.
                string tabularWebform = GeneratedObject.GetPartContent(obj, obj.WebForm, (PatternInstance)base.GetPatternInstance(), tabular, this.GetTemplatesPath(), "TabularComponentWebForm");
                tabularWebform = this.GetWebFormSource(tabularWebform);
                XmlDocument xmlDocument = new XmlDocument();
                xmlDocument.LoadXml(tabularWebform);

                string contentInDisplayMode = tabular.Attributes.GetPropertyValue<string>("contentInDisplayMode");

                // In "Attributes" mode the attribute table stays and the TransactionComponent
                // placeholder is dropped. Modes other than the three named values leave the
                // template form as generated.
                if (contentInDisplayMode == "Attributes")
                {
                    XmlNode transactionComponent = xmlDocument.SelectSingleNode("//component[@controlName='TransactionComponent']");
                    if (transactionComponent != null)
                        transactionComponent.ParentNode.RemoveChild(transactionComponent);
                }
                else if (contentInDisplayMode == "Transaction" || contentInDisplayMode == "WebComponent")
                {
                    // In "Transaction" and "WebComponent" modes the attribute table is removed.
                    // The TransactionComponent's parent is remembered so another object's form
                    // table can be appended there in its place.
                    XmlNode tableAttributes = xmlDocument.SelectSingleNode("//table[@controlName='TableAttributes']");
                    if (tableAttributes != null)
                        tableAttributes.ParentNode.RemoveChild(tableAttributes);

                    XmlNode parent = null;
                    XmlNode transactionComponent = xmlDocument.SelectSingleNode("//component[@controlName='TransactionComponent']");
                    if (transactionComponent != null)
                    {
                        parent = transactionComponent.ParentNode;
                        parent.RemoveChild(transactionComponent);
                    }

                    XmlDocument xmlDocument2 = new XmlDocument();
                    if (contentInDisplayMode == "Transaction")
                    {
                        // The foreign form comes from the related transaction resolved by
                        // GetTransactionForTabularElement. In the other mode it comes from the
                        // contentWebComponent panel.
                        Transaction relatedTransaction = this.GetTransactionForTabularElement(tabular);
                        xmlDocument2.LoadXml(relatedTransaction.WebForm.EditableContent);
                    }
                    else
                    {
                        WebPanel webComponent = tabular.Attributes.GetPropertyValue<WebPanel>("contentWebComponent");
                        if (webComponent != null)
                            xmlDocument2.LoadXml(webComponent.WebForm.EditableContent);
                    }

                    // DocumentElement is null when xmlDocument2 was never loaded. The append needs
                    // both that and a remembered parent.
                    if (parent != null && xmlDocument2.DocumentElement != null)
                        parent.AppendChild(xmlDocument.ImportNode(xmlDocument2.SelectSingleNode("//layout/table"), true));
                }

                // Everything under the placeholder's parent is cleared, not only the placeholder,
                // and replaced by the sub-form's layout/table.
                XmlNode targetNode = xmlNode.ParentNode;
                targetNode.RemoveAll();
                targetNode.AppendChild(doc.ImportNode(xmlDocument.SelectSingleNode("//layout/table"), true));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private Transaction GetTransactionForTabularElement(PatternInstanceElement tabular)
        {
            Transaction transaction = null;
            // A "ParalelTransaction" element names its transaction in relatedTransaction. Any
            // other type falls back to the pattern instance's parent, giving null when that parent
            // is not a Transaction.
            if (tabular.Type == "ParalelTransaction")
                transaction = tabular.Attributes.GetPropertyValue<Transaction>("relatedTransaction");
            else
                transaction = this.GetPatternInstance().Parent as Transaction;
            return transaction;
        }
		
		[MethodImpl(MethodImplOptions.NoInlining)]
        private void IncludeSubWorkWithForms(WebPanel obj, XmlDocument doc)
        {
            // Handles subWorkWith children the same way as tabular ones, using the
            // BaseGridObjectWebForm template. There is no display-mode trimming here.
            foreach (PatternInstanceElement subWorkWith in this.m_element.SelectElements(".//subWorkWith"))
            {
                string code = ControlNames.ComponentWebComponent(subWorkWith.Attributes.GetPropertyValue<string>("code"));
                XmlNode xmlNode;
                if ((xmlNode = doc.SelectSingleNode("//component[@controlName='" + code + "']")) != null)
                {
                    string tabularWebform = this.GetWebFormSource(GeneratedObject.GetPartContent(obj, obj.WebForm, (PatternInstance)base.GetPatternInstance(), subWorkWith, this.GetTemplatesPath(), "BaseGridObjectWebForm"));
                    XmlDocument xmlDocument = new XmlDocument();
                    xmlDocument.LoadXml(tabularWebform);
                    XmlNode targetNode = xmlNode.ParentNode;
                    targetNode.RemoveAll();
                    targetNode.AppendChild(doc.ImportNode(xmlDocument.SelectSingleNode("//layout/table"), true));
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateVariables(WebPanel obj)
        {
            // The builder collects the bare Variable nodes of each child's variables part. The
            // Part wrapper is stripped so that they can be inserted inside the main part.
            var sb = new StringBuilder();
            const string variablesTemplate = "<Part type=\"{0}\">";

            foreach (var subWorkWith in this.m_element.SelectElements(".//subWorkWith"))
                sb.Append(new GeneratedObject(subWorkWith).GetVariablesPartContent(obj).Replace(string.Format(variablesTemplate, PartType.Variables), "").Replace("</Part>", ""));

            foreach (var variableProvider in this.m_element.SelectElements(".//general | .//paralelTransaction"))
                sb.Append(GeneratedObject.GetPartContent(obj, obj.Variables, (PatternInstance)base.GetPatternInstance(), variableProvider, this.GetTemplatesPath(), "TabularComponentVariables").Replace(string.Format(variablesTemplate, PartType.Variables), "").Replace("</Part>", ""));

            // The main part's opening Part tag becomes <Variables>. Each "</Part>" is replaced by
            // the collected child variables followed by </Variables>, producing one document that
            // holds all variables.
            var variablesXml = (new GeneratedObject(base.GetPatternInstanceElement()).GetVariablesPartContent(obj) as string).
                Replace(string.Format(variablesTemplate, PartType.Variables), "<Variables>").
                Replace("</Part>", sb.ToString() + "</Variables>");

            var xmlVariables = new XmlDocument();
            xmlVariables.LoadXml(variablesXml);

            // Duplicate names are matched case-insensitively and the first occurrence wins. With
            // "Mode" then "mode", the second node is removed. Removal waits until the loop ends so
            // the node list is not changed while it is being walked.
            var repeatedVariables = new List<XmlNode>();
            var standardVariableNames = new List<string>();
            foreach (XmlNode variableNode in xmlVariables.SelectNodes("//Variable"))
            {
                string varName = variableNode.Attributes["Name"].Value;
                if (standardVariableNames.Any(name => name.Equals(varName, StringComparison.InvariantCultureIgnoreCase)))
                    repeatedVariables.Add(variableNode);
                else
                    standardVariableNames.Add(varName);
            }

            foreach (XmlNode s in repeatedVariables)
                s.ParentNode.RemoveChild(s);

            // The deduplicated XML is loaded into the panel's variables part. Only after this can
            // variables from other objects be checked against existing names.
            VariableTransformation.Deserialize<KMString>(xmlVariables.OuterXml, obj.Variables);

            foreach (var x in this.m_element.SelectElements(".//general | .//paralelTransaction"))
            {
                // Adds each non-standard variable of the related transaction that has no
                // case-insensitive name match on the panel. Each is added as a clone whose owner
                // is the panel's variables part.
                foreach (var variable in ((VariablesPart)this.GetTransactionForTabularElement(x).Variables).Variables.Where(v => !v.IsStandard))
                {
                    if (((VariablesPart)obj.Variables).Variables.All(existingVariable => existingVariable.Name.ToLowerInvariant() != variable.Name.ToLowerInvariant()))
                        ((VariablesPart)obj.Variables).Variables.Add(variable.Clone(obj.Variables));
                }

                // In "WebComponent" mode the content panel's non-standard variables are merged
                // too, using the same name check.
                if (x.Attributes.GetPropertyValue<string>("contentInDisplayMode") == "WebComponent")
                {
                    var tabularComponent = x.Attributes.GetPropertyValue<WebPanel>("contentWebComponent");

                    // A missing web component is skipped here, and the form merge inserts
                    // nothing for it.
                    if (tabularComponent != null)
                    {
                        foreach (var variable in ((VariablesPart)tabularComponent.Variables).Variables.Where(v => !v.IsStandard))
                        {
                            if (((VariablesPart)obj.Variables).Variables.All(existingVariable => existingVariable.Name.ToLowerInvariant() != variable.Name.ToLowerInvariant()))
                                ((VariablesPart)obj.Variables).Variables.Add(variable.Clone(obj.Variables));
                        }
                    }
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
		protected override IEnumerable<ActionGroupPreviewMetadata> GetActionGroupsForGrid(string value)
        {
            // Unlike the ".//" paths elsewhere, "//subWorkWith" matches subWorkWith elements
            // anywhere in the element's document. Their action group metadata is flattened into
            // one sequence, and the value argument is not consulted.
            return this.m_element.SelectElements("//subWorkWith").SelectMany(e => ExtractActionGroupMetadata(e));
        }
	}
}
