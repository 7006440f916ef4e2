/*
 * Builds a preview object for a pattern element: a new web panel whose variables and web form are
 * rendered from templates, then merged with the forms and variables of nested subWorkWith, general
 * and paralelTransaction elements. GetObjectForElement creates the panel on the instance's model,
 * fills its variables through UpdateVariables and then its web form through UpdateWebForm. Both
 * steps render text with GetPartContent, parse it as XML and splice in fragments rendered for each
 * child of m_element. Variables are deduplicated by case-insensitive name. Each child's form
 * placeholder is found by the control name ControlNames.ComponentWebComponent builds from the
 * child's code.
 */
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Packages.Patterns.Objects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Runtime.CompilerServices;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common.Preview;
using LanviRa.Utils;

namespace GarmeLin.GarroTix.Editor
{

    public class EntityManagerPreviewProvider : GarroTixPreviewProvider
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public EntityManagerPreviewProvider(PatternInstanceElement e)
            : base(e)
        {

        }

        /// <summary>
        /// Relative folder of the templates that every GetPartContent call in this class renders
        /// from.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetTemplatesPath()
        {
            return @"Packages\Patterns\GarroTix\Templates";
        }

        /// <summary>
        /// Template name used for the panel's own variables and reused for each subWorkWith element
        /// in UpdateVariables.
        /// </summary>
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

        /// <summary>
        /// The panel is never saved here; it is built in memory on the instance's model only to
        /// hold the generated variables and form for the preview.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override KBObject GetObjectForElement()
        {
            WebPanel webPanel = new WebPanel(((PatternInstance)GetPatternInstance()).Model);
            UpdateVariables(webPanel);
            UpdateWebForm(webPanel);
            return webPanel;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateWebForm(WebPanel obj)
        {
            // The web form template is rendered against the instance returned by
            // CreateDummyPatternInstanceFoPreview, while the nested forms below are rendered
            // against GetPatternInstance().
            PatternInstance patternInstance = (PatternInstance)CreateDummyPatternInstanceFoPreview((PatternInstance)GetPatternInstance());

            // Must run before GetPartContent so the template sees the cleared tab flags.
            UpdateTabsNotIncludedInUrl(patternInstance);

            // Template output is passed through GetWebFormSource before parsing, because LoadXml
            // needs a single well-formed document.
            string source = (string)GetPartContent((KBObject)obj, (KBObjectPart)obj.WebForm, patternInstance, (PatternInstanceElement)GetPatternInstanceElement(), (string)GetTemplatesPath(), (string)GetWebFormDKT());
            source = (string)GetWebFormSource(source);

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(source);

            // Subforms are spliced first, then tabular forms, then the caption is set; each step
            // edits the same doc in place before it is written back as the form's editable
            // content.
            IncludeSubWorkWithForms(obj, doc);
            IncludeTabularForms(obj, doc);
            UpdateTitleCaption(doc);

            ((WebFormPart)obj.WebForm).EditableContent = doc.OuterXml;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateTabsNotIncludedInUrl(PatternInstance patternInstance)
        {
            // Only components with componentDistribution "Tabs" and tabCodeIncludedInURL true
            // match; each has the flag set to false, and every other component is left as it is.
            foreach (PatternInstanceElement instruction in ((PatternInstanceElement)patternInstance.PatternPart.RootElement).SelectElements("//components").Where(elem => elem.Attributes.GetPropertyValue<string>("componentDistribution") == "Tabs" && elem.Attributes.GetPropertyValue<bool>("tabCodeIncludedInURL")))
            {
                instruction.Attributes.SetPropertyValue("tabCodeIncludedInURL", false);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateTitleCaption(XmlDocument doc)
        {
            // If the rendered form has no K2BPgmDesc text block, the caption is left unchanged.
            XmlNode titleBlock = doc.SelectSingleNode("//textblock[@controlName='K2BPgmDesc']");
            if (titleBlock != null)
            {
                // A description of "Customer" gives the caption "Customer - ".
                titleBlock.Attributes["caption"].Value = m_element.Attributes.GetPropertyValue<string>("description") + " - ";
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void IncludeTabularForms(WebPanel obj, XmlDocument doc)
        {
            // Each general or paralelTransaction element is matched to its component placeholder
            // in the main form; elements with no placeholder are skipped.
            foreach (PatternInstanceElement tabular in m_element.SelectElements(".//general|.//paralelTransaction"))
            {
                XmlNode tabularForm = doc.SelectSingleNode("//component[@controlName='" + LanviRa.Utils.ControlNames.ComponentWebComponent(tabular.Attributes.GetPropertyValue<string>("code")) + "']");
                if (tabularForm == null)
                {
                    continue;
                }

                string source = (string)GetPartContent((KBObject)obj, (KBObjectPart)obj.WebForm, (PatternInstance)GetPatternInstance(), tabular, (string)GetTemplatesPath(), "TabularComponentWebForm");
                source = (string)GetWebFormSource(source);

                XmlDocument docTabular = new XmlDocument();
                docTabular.LoadXml(source);

                // contentInDisplayMode picks what the tab shows: "Attributes" keeps the template's
                // TableAttributes table, while "Transaction" and "WebComponent" swap in another
                // object's form. Any other value leaves the rendered template untouched.
                string textContentInDisplayMode = tabular.Attributes.GetPropertyValue<string>("contentInDisplayMode");
                if (Equals(textContentInDisplayMode, "Attributes"))
                {
                    XmlNode transactionComponent = docTabular.SelectSingleNode("//component[@controlName='TransactionComponent']");
                    if (transactionComponent != null)
                    {
                        transactionComponent.ParentNode.RemoveChild(transactionComponent);
                    }
                }
                else if (Equals(textContentInDisplayMode, "Transaction") || Equals(textContentInDisplayMode, "WebComponent"))
                {
                    // The attribute table is dropped so that only the embedded form shows.
                    XmlNode tableAttributesSource = docTabular.SelectSingleNode("//table[@controlName='TableAttributes']");
                    if (tableAttributesSource != null)
                    {
                        tableAttributesSource.ParentNode.RemoveChild(tableAttributesSource);
                    }

                    XmlNode tableAttributes = null;
                    XmlNode transactionComponent = docTabular.SelectSingleNode("//component[@controlName='TransactionComponent']");
                    if (transactionComponent != null)
                    {
                        // The component's parent becomes the insertion point for the embedded
                        // layout table once the component itself is removed.
                        tableAttributes = transactionComponent.ParentNode;
                        tableAttributes.RemoveChild(transactionComponent);
                    }

                    XmlDocument docContent = new XmlDocument();
                    // "Transaction" reads the form of the transaction chosen by
                    // GetTransactionForTabularElement, and "WebComponent" reads the form of the
                    // panel in contentWebComponent.
                    if (Equals(textContentInDisplayMode, "Transaction"))
                    {
                        Transaction transaction = GetTransactionForTabularElement(tabular);
                        docContent.LoadXml(((WebFormPart)transaction.WebForm).EditableContent);
                    }
                    else
                    {
                        WebPanel tabularObject = tabular.Attributes.GetPropertyValue<WebPanel>("contentWebComponent");
                        if (tabularObject != null)
                        {
                            docContent.LoadXml(((WebFormPart)tabularObject.WebForm).EditableContent);
                        }
                    }

                    // DocumentElement is null when nothing was loaded, for example when
                    // contentWebComponent is unset, so no table is appended in that case.
                    if (tableAttributes != null && docContent.DocumentElement != null)
                    {
                        tableAttributes.AppendChild(docTabular.ImportNode(docContent.SelectSingleNode("//layout/table"), true));
                    }
                }

                // RemoveAll strips the placeholder's parent of all children and attributes, so the
                // tabular layout table becomes its only content.
                XmlNode tabularFormParent = tabularForm.ParentNode;
                tabularFormParent.RemoveAll();
                tabularFormParent.AppendChild(doc.ImportNode(docTabular.SelectSingleNode("//layout/table"), true));
            }
        }

        /// <summary>
        /// A ParalelTransaction element names its own transaction in relatedTransaction; any other
        /// element uses the pattern instance's parent, which is null if that parent is not a
        /// Transaction.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Transaction GetTransactionForTabularElement(PatternInstanceElement tabular)
        {
            Transaction transaction;
            if (Equals(tabular.Type, "ParalelTransaction"))
            {
                transaction = tabular.Attributes.GetPropertyValue<Transaction>("relatedTransaction");
            }
            else
            {
                transaction = ((PatternInstance)GetPatternInstance()).Parent as Transaction;
            }
            return transaction;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void IncludeSubWorkWithForms(WebPanel obj, XmlDocument doc)
        {
            // Each subWorkWith element renders the BaseGridObjectWebForm template; the
            // placeholder's parent is cleared and its content replaced with that template's layout
            // table. Elements without a placeholder are skipped.
            foreach (PatternInstanceElement subWorkWithForm in m_element.SelectElements(".//subWorkWith"))
            {
                XmlNode subWorkWithFormNode = doc.SelectSingleNode("//component[@controlName='" + LanviRa.Utils.ControlNames.ComponentWebComponent(subWorkWithForm.Attributes.GetPropertyValue<string>("code")) + "']");
                if (subWorkWithFormNode != null)
                {
                    string source = (string)GetPartContent((KBObject)obj, (KBObjectPart)obj.WebForm, (PatternInstance)GetPatternInstance(), subWorkWithForm, (string)GetTemplatesPath(), "BaseGridObjectWebForm");
                    source = (string)GetWebFormSource(source);

                    XmlDocument docSubWorkWith = new XmlDocument();
                    docSubWorkWith.LoadXml(source);

                    XmlNode tableAttributes = subWorkWithFormNode.ParentNode;
                    tableAttributes.RemoveAll();
                    tableAttributes.AppendChild(doc.ImportNode(docSubWorkWith.SelectSingleNode("//layout/table"), true));
                }
            }
        }

        /// <summary>
        /// Rendered variables come first and win on name clashes; non-standard variables from the
        /// tabular elements' transactions, and then from their web components, are added only under
        /// names not yet present.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateVariables(WebPanel obj)
        {
            string source = (string)GetPartContent((KBObject)obj, ((WebPanel)obj).Variables, (PatternInstance)GetPatternInstance(), (PatternInstanceElement)GetPatternInstanceElement(), (string)GetTemplatesPath(), (string)GetVariablesDKT());

            StringBuilder sbExceptedVariablesFromTabular = new StringBuilder();

            foreach (PatternInstanceElement subWorkWithForm in m_element.SelectElements(".//subWorkWith"))
            {
                // Only the Part wrapper tags are stripped, so each fragment is a bare list of
                // Variable nodes ready to be spliced into the main list.
                sbExceptedVariablesFromTabular.Append(((string)GetPartContent((KBObject)obj, ((WebPanel)obj).Variables, (PatternInstance)GetPatternInstance(), subWorkWithForm, (string)GetTemplatesPath(), (string)GetVariablesDKT())).Replace(string.Format("<Part type=\"{0}\">", PartType.Variables), "").Replace("</Part>", ""));
            }

            foreach (PatternInstanceElement tabular in m_element.SelectElements(".//general | .//paralelTransaction"))
            {
                sbExceptedVariablesFromTabular.Append(((string)GetPartContent((KBObject)obj, ((WebPanel)obj).Variables, (PatternInstance)GetPatternInstance(), tabular, (string)GetTemplatesPath(), "TabularComponentVariables")).Replace(string.Format("<Part type=\"{0}\">", PartType.Variables), "").Replace("</Part>", ""));
            }

            // The main Part wrapper is renamed to Variables and the collected fragments go just
            // before its closing tag, giving one list: main template variables first, then
            // subWorkWith, then tabular ones.
            source = source.Replace(string.Format("<Part type=\"{0}\">", PartType.Variables), "<Variables>").Replace("</Part>", sbExceptedVariablesFromTabular.ToString() + "</Variables>");

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(source);

            List<XmlNode> duplicatedVariables = new List<XmlNode>();
            List<string> exceptedVariablesFromTabulars = new List<string>();

            // Names are compared case-insensitively and the first occurrence is kept: with A, B
            // from the main template and b, C from a subform, the node named b is marked as a
            // duplicate.
            foreach (XmlNode xmlNode in doc.SelectNodes("//Variable"))
            {
                String varName;
                varName = xmlNode.Attributes["Name"].Value;

                bool bExcludeVariable = exceptedVariablesFromTabulars.Any(adv => adv.Equals(varName, StringComparison.InvariantCultureIgnoreCase));
                if (!bExcludeVariable)
                {
                    exceptedVariablesFromTabulars.Add(varName);
                }
                else
                {
                    duplicatedVariables.Add(xmlNode);
                }
            }

            // Duplicates are collected during the scan and removed afterwards, so the node list
            // being walked is not changed mid-loop.
            foreach (XmlNode duplicatedVariable in duplicatedVariables)
            {
                duplicatedVariable.ParentNode.RemoveChild(duplicatedVariable);
            }

            // The cleaned XML is loaded into the panel's variables part, which the lookups below
            // then check for existing names.
            VariableTransformation.Deserialize<KMString>(doc.OuterXml, (VariablesPart)((WebPanel)obj).Variables);

            foreach (PatternInstanceElement tabular in m_element.SelectElements(".//general | .//paralelTransaction"))
            {
                // Standard variables are skipped, and a transaction variable is cloned into the
                // panel only if no existing variable has the same name ignoring case.
                foreach (Jalnora.Genexus.Common.Variable v in ((VariablesPart)GetTransactionForTabularElement(tabular).Variables).Variables.Where(v => !v.IsStandard)) //Here, I'm excluding Standard variables
                {
                    if (((VariablesPart)((WebPanel)obj).Variables).Variables.All(existingVariable => existingVariable.Name.ToLowerInvariant() != v.Name.ToLowerInvariant()))
                    {
                        ((VariablesPart)((WebPanel)obj).Variables).Variables.Add(v.Clone((VariablesPart)((WebPanel)obj).Variables));
                    }
                }

                // Web component variables are merged only in "WebComponent" mode, using the same
                // non-standard, first-name-wins rule.
                if (Equals(tabular.Attributes.GetPropertyValue<string>("contentInDisplayMode"), "WebComponent"))
                {
                    WebPanel webCompObject = tabular.Attributes.GetPropertyValue<WebPanel>("contentWebComponent");
                    if (webCompObject != null)
                    {
                        foreach (Jalnora.Genexus.Common.Variable v in ((VariablesPart)webCompObject.Variables).Variables.Where(v => !v.IsStandard)) //Here, I'm excluding Standard variables
                        {
                            if (((VariablesPart)((WebPanel)obj).Variables).Variables.All(existingVariable => existingVariable.Name.ToLowerInvariant() != v.Name.ToLowerInvariant()))
                            {
                                ((VariablesPart)((WebPanel)obj).Variables).Variables.Add(v.Clone((VariablesPart)((WebPanel)obj).Variables));
                            }
                        }
                    }
                }
            }
        }
    }                   
}
