/*
 * Builds an editable preview of an entity manager pattern instance as a new WebPanel created in
 * the pattern instance's model. GetObjectForElement first fills the panel's variables and then its
 * web form. Variables come from the instance itself, its subWorkWith elements and its tabular
 * (general and paralelTransaction) elements. They are merged into one XML document, deduplicated
 * by name ignoring case, then topped up with the non-standard variables of related transactions
 * and web components. The web form is generated as XML, each component placeholder is replaced by
 * a table from a separately generated sub-form, and the title caption is set before the result is
 * written back.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Graphics;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Graphics;
using Jalnora.SELDAZO.Common.Preview;
using Artech.Packages.Patterns.Objects;
using LanviRa.Utils;
using LanviRa.Utils.Preview;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml;

namespace GarmeLin.GarroTix.Editor
{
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

        protected override KBObject GetObjectForElement()
        {
            WebPanel obj = new WebPanel(GetPatternInstance().Model);
            // Variables are loaded into obj first, and the generators called later for the form
            // receive this same obj.
            UpdateVariables(obj);
            UpdateWebForm(obj);
            return obj;
        }

        private void UpdateWebForm(WebPanel obj)
        {
            PatternInstance patternInstance = (PatternInstance)CreateDummyPatternInstanceFoPreview(GetPatternInstance());
            UpdateTabsNotIncludedInUrl(patternInstance);

            XmlDocument doc = new XmlDocument();
            // The generated form is parsed into one DOM, the include steps below rewrite it in
            // place, and its OuterXml becomes the panel's editable form content.
            doc.LoadXml(GetWebFormSource(new GeneratedObject(GetPatternInstanceElement()).GetWebFormPartContent(obj)));
            IncludeSubWorkWithForms(obj, doc);
            IncludeTabularForms(obj, doc);
            UpdateTitleCaption(doc);

            obj.WebForm.EditableContent = doc.OuterXml;
        }

        /// <summary>
        /// Sets tabCodeIncludedInURL to false on every components element in the given instance's
        /// pattern tree whose componentDistribution is "Tabs" and whose flag is currently true. For
        /// example, a Tabs element with the flag on is switched off, while a non-Tabs element with
        /// the flag on is left as is.
        /// </summary>
        private void UpdateTabsNotIncludedInUrl(PatternInstance patternInstance)
        {
            foreach (var elem in ((PatternInstanceElement)patternInstance.PatternPart.RootElement).SelectElements("//components")
                                                                                               .Where(elem => elem.Attributes.GetPropertyValue<string>("componentDistribution") == "Tabs" && elem.Attributes.GetPropertyValue<bool>("tabCodeIncludedInURL")))
            {
                elem.Attributes.SetPropertyValue("tabCodeIncludedInURL", false);
            }
        }

        private void UpdateTitleCaption(XmlDocument doc)
        {
            XmlNode n;

            n = doc.SelectSingleNode("//textblock[@controlName='K2BPgmDesc']");
            if (n != null)
            {
                // The caption becomes the element's description followed by " - ", so a
                // description of "Customer" gives "Customer - "; when no such textblock exists the
                // form is left unchanged.
                n.Attributes["caption"].Value = m_element.Attributes.GetPropertyValue<string>("description") + " - ";
            }
        }

        private void IncludeTabularForms(WebPanel obj, XmlDocument doc)
        {
            XmlNode originalComponent;
            string componentSource;
            XmlDocument componentDoc;
            string communicationType;
            XmlNode attrContent;
            XmlNode trnContent;
            XmlNode trnContainer;
            XmlNode tableAttributes;
            XmlDocument xdoc;
            Transaction t;
            WebPanel baseWebComponent;
            // Each tabular element is rendered with the TabularComponentWebForm template and
            // swapped in for its placeholder component, which is found by the control name derived
            // from the element's code. Elements whose placeholder is absent from the form are
            // skipped.
            foreach (PatternInstanceElement elem in m_element.SelectElements(".//general|.//paralelTransaction"))
            {
                originalComponent = doc.SelectSingleNode("//component[@controlName='" + ControlNames.ComponentWebComponent(elem.Attributes.GetPropertyValue<string>("code")) + "']");
                if (originalComponent == null)
                {
                    continue;
                }

                componentSource = GetWebFormSource(GeneratedObject.GetPartContent(obj, obj.WebForm, GetPatternInstance(), elem, GetTemplatesPath(), "TabularComponentWebForm"));
                componentDoc = new XmlDocument();
                componentDoc.LoadXml(componentSource);

                communicationType = elem.Attributes.GetPropertyValue<string>("contentInDisplayMode");
                // In "Attributes" mode only the TransactionComponent slot is dropped, so the
                // template's attribute table stays. Any other mode value outside the three handled
                // here keeps both parts of the template.
                if (communicationType == "Attributes")
                {
                    attrContent = componentDoc.SelectSingleNode("//component[@controlName='TransactionComponent']");
                    if (attrContent != null)
                    {
                        attrContent.ParentNode.RemoveChild(attrContent);
                    }
                }
                else if (communicationType == "Transaction" || communicationType == "WebComponent")
                {
                    // In "Transaction" and "WebComponent" modes the attribute table is dropped.
                    // The TransactionComponent node is removed, but its parent is kept so that the
                    // imported form can be appended in its place.
                    tableAttributes = componentDoc.SelectSingleNode("//table[@controlName='TableAttributes']");
                    if (tableAttributes != null)
                    {
                        tableAttributes.ParentNode.RemoveChild(tableAttributes);
                    }

                    trnContainer = null;
                    trnContent = componentDoc.SelectSingleNode("//component[@controlName='TransactionComponent']");
                    if (trnContent != null)
                    {
                        trnContainer = trnContent.ParentNode;
                        trnContainer.RemoveChild(trnContent);
                    }

                    xdoc = new XmlDocument();
                    // The form comes from the element's transaction in "Transaction" mode and from
                    // its contentWebComponent in "WebComponent" mode. If that object is null, xdoc
                    // stays empty and the check below skips the import.
                    if (communicationType == "Transaction")
                    {
                        t = GetTransactionForTabularElement(elem);
                        if (t != null)
                            xdoc.LoadXml(t.WebForm.EditableContent);
                    }
                    else
                    {
                        baseWebComponent = elem.Attributes.GetPropertyValue<WebPanel>("contentWebComponent");
                        if (baseWebComponent != null)
                            xdoc.LoadXml(baseWebComponent.WebForm.EditableContent);
                    }

                    // If the template has no transaction component placeholder there is nowhere to
                    // put the imported form, so it is left out; the same holds when there is no form.
                    if (trnContainer != null && xdoc.DocumentElement != null)
                    {
                        trnContainer.AppendChild(componentDoc.ImportNode(xdoc.SelectSingleNode("//layout/table"), true));
                    }
                }

                // RemoveAll clears the placeholder's parent entirely, children and attributes
                // alike. ImportNode is needed because the table belongs to componentDoc and can
                // only be appended to doc once it has been imported.
                XmlNode parent = originalComponent.ParentNode;
                parent.RemoveAll();
                parent.AppendChild(doc.ImportNode(componentDoc.SelectSingleNode("//layout/table"), true));
            }
        }

        /// <summary>
        /// A "ParalelTransaction" element uses its own relatedTransaction property. Any other
        /// element falls back to the pattern instance's parent, which yields null when that parent
        /// is not a Transaction.
        /// </summary>
        private Transaction GetTransactionForTabularElement(PatternInstanceElement tabular)
        {
            Transaction result = null;
            if (tabular.Type == "ParalelTransaction")
            {
                result = tabular.Attributes.GetPropertyValue<Transaction>("relatedTransaction");
            }
            else
            {
                result = GetPatternInstance().Parent as Transaction;
            }
            return result;
        }

        private void IncludeSubWorkWithForms(WebPanel obj, XmlDocument doc)
        {
            XmlNode originalComponent;
            string componentSource;
            XmlDocument xdoc;

            // Same placeholder swap as for tabular elements, but each subWorkWith is rendered with
            // the BaseGridObjectWebForm template and needs no mode handling.
            foreach (PatternInstanceElement elem in m_element.SelectElements(".//subWorkWith"))
            {
                originalComponent = doc.SelectSingleNode("//component[@controlName='" + ControlNames.ComponentWebComponent(elem.Attributes.GetPropertyValue<string>("code")) + "']");
                if (originalComponent != null)
                {
                    componentSource = GetWebFormSource(GeneratedObject.GetPartContent(obj, obj.WebForm, GetPatternInstance(), elem, GetTemplatesPath(), "BaseGridObjectWebForm"));
                    xdoc = new XmlDocument();
                    xdoc.LoadXml(componentSource);
                    XmlNode parent = originalComponent.ParentNode;
                    parent.RemoveAll();
                    parent.AppendChild(doc.ImportNode(xdoc.SelectSingleNode("//layout/table"), true));
                }
            }
        }

        private void UpdateVariables(WebPanel obj)
        {
            StringBuilder sb = new StringBuilder();
            string variablesPart;
            XmlDocument doc;
            List<XmlNode> varsToRemove;
            List<string> varNames;

            //Link components can have variables in workpanel 
            foreach (PatternInstanceElement elem in m_element.SelectElements(".//subWorkWith"))
            {
                // Removing the opening Part tag and every "</Part>" leaves bare Variable elements,
                // so fragments from several elements can be concatenated into one buffer.
                sb.Append(new GeneratedObject(elem).GetVariablesPartContent(obj).Replace(string.Format(CultureInfo.InvariantCulture, "<Part type=\"{0}\">", PartType.Variables), "").Replace("</Part>", ""));
            }

            foreach (PatternInstanceElement elem in m_element.SelectElements(".//general | .//paralelTransaction"))
            {
                sb.Append(GeneratedObject.GetPartContent(obj, obj.Variables, GetPatternInstance(), elem, GetTemplatesPath(), "TabularComponentVariables").Replace(string.Format(CultureInfo.InvariantCulture, "<Part type=\"{0}\">", PartType.Variables), "").Replace("</Part>", ""));
            }
            // The instance's own Part wrapper is rewritten into a single Variables root with the
            // buffered fragments placed just before its closing tag. For example, an own variable
            // A plus a buffered B gives a Variables element containing A then B.
            variablesPart = new GeneratedObject(GetPatternInstanceElement()).GetVariablesPartContent(obj).Replace(string.Format(CultureInfo.InvariantCulture, "<Part type=\"{0}\">", PartType.Variables), "<Variables>").Replace("</Part>", sb.ToString() + "</Variables>");

            doc = new XmlDocument();
            doc.LoadXml(variablesPart);
            varsToRemove = new List<XmlNode>();

            varNames = new List<string>();
            // The first variable with a given name wins and later ones are queued for removal,
            // compared ignoring case, so "Mode" followed by "MODE" keeps only "Mode". Removal
            // waits until the enumeration of the selected nodes has finished.
            foreach (XmlNode nodvar in doc.SelectNodes("//Variable"))
            {
                var varName = nodvar.Attributes["Name"].Value;
                if (varNames.Any(v => v.Equals(varName, StringComparison.InvariantCultureIgnoreCase)))
                {
                    varsToRemove.Add(nodvar);
                }
                else
                {
                    varNames.Add(varName);
                }
            }

            foreach (XmlNode node in varsToRemove)
            {
                node.ParentNode.RemoveChild(node);
            }

            VariableTransformation.Deserialize<KMString>(doc.OuterXml, obj.Variables);

            //Allowing for tableTab to have variables on the "parent base" :
            foreach (PatternInstanceElement general in m_element.SelectElements(".//general | .//paralelTransaction"))
            {
                // Non-standard variables of the element's transaction are cloned into the panel
                // when no variable already there has the same lower-cased name. Because the check
                // runs after each addition, a name is never added twice.
                Transaction trn = GetTransactionForTabularElement(general);
                if (trn != null)
                foreach (var var in trn.Variables.Variables.Where(v => !v.IsStandard))
                {
                    if (obj.Variables.Variables.All(existingVariable => existingVariable.Name.ToLowerInvariant() != var.Name.ToLowerInvariant()))
                    {
                        obj.Variables.Variables.Add(var.Clone(obj.Variables));
                    }
                }

                // Add mandatory variables of web component to parent.
                if (general.Attributes.GetPropertyValue<string>("contentInDisplayMode") == "WebComponent")
                {
                    // Only in "WebComponent" mode, the non-standard variables of the configured
                    // web component are merged under the same name rule; nothing is added when no
                    // component is set.
                    WebPanel tabularComponent = general.Attributes.GetPropertyValue<WebPanel>("contentWebComponent");
                    if (tabularComponent != null)
                        foreach (var var in tabularComponent.Variables.Variables.Where(v => !v.IsStandard))
                        {
                            if (obj.Variables.Variables.All(existingVariable => existingVariable.Name.ToLowerInvariant() != var.Name.ToLowerInvariant()))
                            {
                                obj.Variables.Variables.Add(var.Clone(obj.Variables));
                            }
                        }
                }
            }
        }
        
        protected override IEnumerable<ActionGroupPreviewMetadata> GetActionGroupsForGrid(string value)
        {
            // The "//" path searches the whole document instead of only below m_element, and
            // action group metadata from every subWorkWith found is flattened into one sequence.
            return this.m_element.SelectElements("//subWorkWith").SelectMany(e => ExtractActionGroupMetadata(e));
        }
    }

}
