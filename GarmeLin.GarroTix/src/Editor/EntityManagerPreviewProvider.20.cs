/*
 * Builds a WebPanel that previews an entity manager element, filling its variables part before its
 * web form. Variables come from the element's own generated part, each nested subWorkWith, and
 * each general or paralelTransaction child; duplicate names are dropped case-insensitively. The
 * web form is generated from the instance returned by CreateDummyPatternInstanceFoPreview, after
 * tab components there have tabCodeIncludedInURL turned off. Placeholder components in that form
 * are then replaced by separately generated subforms, and the title textblock's caption is set.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;

using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Architecture.Common.Objects;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.Common.Preview;
using System.Xml;
using Jalnora.SELDAZO.Common;
using Artech.Packages.Patterns.Objects;
using Artech.Architecture.Common;
using System.Windows.Forms;
using Artech.Common.Properties;

namespace GarmeLin.GarroTix.Editor
{
#region EntityManagerPreviewProvider
    /// <summary>
    /// Preview provider whose result is assembled from this element and its nested subWorkWith,
    /// general and paralelTransaction elements.
    /// </summary>
    public class EntityManagerPreviewProvider : GarmeLin.GarroTix.Editor.GarroTixPreviewProvider
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public EntityManagerPreviewProvider(PatternInstanceElement e)
            : base(e)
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
            WebPanel obj = new WebPanel(this.GetPatternInstance().Model);

            UpdateVariables(obj);
            UpdateWebForm(obj);
            
            return obj;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateWebForm(WebPanel obj)
        {
            // The tab flag change below is made on the instance returned here, and the main form
            // is generated from that same instance, looked up by this element's path.
            PatternInstance patternInstance = (PatternInstance)CreateDummyPatternInstanceFoPreview((PatternInstance)this.GetPatternInstance());

            UpdateTabsNotIncludedInUrl(patternInstance);

            XmlDocument doc = new XmlDocument();
            // The main web form is generated from the dummy copy, so the tab change above applies.
            doc.LoadXml(this.GetWebFormSource(new GeneratedObject((PatternInstanceElement)patternInstance.PatternPart.SelectSingleElement(this.GetPatternInstanceElement().Path)).GetWebFormPartContent(obj)));

            // Subforms replace their placeholders first, and the caption is set last, on the fully
            // assembled document.
            this.IncludeSubWorkWithForms(obj, doc);
            this.IncludeTabularForms(obj, doc);
            UpdateTitleCaption(doc);

            // The whole assembled XML becomes the panel's editable web form content.
            obj.WebForm.EditableContent = doc.OuterXml;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateTabsNotIncludedInUrl(PatternInstance patternInstance)
        {
            // Only components elements whose componentDistribution is "Tabs" and whose
            // tabCodeIncludedInURL is true are changed; all others keep their values.
            foreach (PatternInstanceElement component in ((PatternInstanceElement)(patternInstance.PatternPart.RootElement)).SelectElements("//components").Where(elem => elem.Attributes.GetPropertyValue<String>("componentDistribution") == "Tabs" && elem.Attributes.GetPropertyValue<bool>("tabCodeIncludedInURL")))
            {
                component.Attributes.SetPropertyValue("tabCodeIncludedInURL", false);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateTitleCaption(XmlDocument doc)
        {
            // Only the first textblock with this controlName is updated; if there is none, the
            // document is left as it is.
            XmlNode textBlockNode = doc.SelectSingleNode("//textblock[@controlName='K2BPgmDesc']");
            if (textBlockNode != null)
            {
                // For a description of "Customers" the caption becomes "Customers - ".
                textBlockNode.Attributes["caption"].Value = m_element.Attributes.GetPropertyValue<string>("description") + " - ";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void IncludeTabularForms(WebPanel obj, XmlDocument doc)
        {
            // Each general or paralelTransaction element is matched to its placeholder by a
            // control name built from its code; elements without a placeholder in the form are
            // skipped.
            foreach (PatternInstanceElement element in m_element.SelectElements(".//general|.//paralelTransaction"))
            {
                XmlNode control = doc.SelectSingleNode("//component[@controlName='" + LanviRa.Utils.ControlNames.ComponentWebComponent(element.Attributes.GetPropertyValue<string>("code")) + "']");
                if (control == null)
                    continue;

                // The tabular form comes from the TabularComponentWebForm template and is passed
                // through GetWebFormSource before it is parsed.
                string source = Jalnora.SELDAZO.Common.GeneratedObject.GetPartContent(obj, obj.WebForm, (PatternInstance)this.GetPatternInstance(), element, this.GetTemplatesPath(), "TabularComponentWebForm");
                source = this.GetWebFormSource(source);

                XmlDocument temp = new XmlDocument();
                temp.LoadXml(source);

                string contentInDisplayMode = element.Attributes.GetPropertyValue<string>("contentInDisplayMode");
                // In "Attributes" mode, the transaction component is dropped and the attributes
                // table stays.
                if (contentInDisplayMode == "Attributes")
                {
                    XmlNode sourceTable = temp.SelectSingleNode("//component[@controlName='TransactionComponent']");
                    if (sourceTable != null)
                    {
                        sourceTable.ParentNode.RemoveChild(sourceTable);
                    }
                }
                else if (contentInDisplayMode == "Transaction" || contentInDisplayMode == "WebComponent")
                {
                    // In the other two modes, the attributes table is dropped, and the transaction
                    // component's parent becomes the point where the foreign form's table is
                    // inserted.
                    XmlNode attributesTable = temp.SelectSingleNode("//table[@controlName='TableAttributes']");
                    if (attributesTable != null)
                    {
                        attributesTable.ParentNode.RemoveChild(attributesTable);
                    }

                    XmlNode targetTable = null;
                    XmlNode sourceTable = temp.SelectSingleNode("//component[@controlName='TransactionComponent']");
                    if (sourceTable != null)
                    {
                        targetTable = sourceTable.ParentNode;
                        targetTable.RemoveChild(sourceTable);
                    }

                    // If no web component is set, temp2 stays empty, its DocumentElement is null,
                    // and nothing is appended below.
                    XmlDocument temp2 = new XmlDocument();
                    if (contentInDisplayMode == "Transaction")
                    {
                        Jalnora.Genexus.Common.Objects.Transaction tabularTrn = GetTransactionForTabularElement(element);
                        temp2.LoadXml(((WebFormPart)tabularTrn.WebForm).EditableContent);
                    }
                    else
                    {
                        Jalnora.Genexus.Common.Objects.WebPanel webComponent = element.Attributes.GetPropertyValue<Jalnora.Genexus.Common.Objects.WebPanel>("contentWebComponent");
                        if (webComponent != null)
                            temp2.LoadXml(webComponent.WebForm.EditableContent);
                    }

                    if (targetTable != null && temp2.DocumentElement != null)
                    {
                        // A deep import of the first layout/table of the transaction's or web
                        // component's form, placed where the transaction component was.
                        targetTable.AppendChild(temp.ImportNode(temp2.SelectSingleNode("//layout/table"), true));
                    }
                }

                // RemoveAll clears the placeholder's parent of children and attributes, and the
                // first layout/table of the tabular form takes its place. For any other mode
                // value, the form is used unchanged.
                XmlNode controlParent = control.ParentNode;
                controlParent.RemoveAll();
                controlParent.AppendChild(doc.ImportNode(temp.SelectSingleNode("//layout/table"), true));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override IEnumerable<LanviRa.Utils.Preview.ActionGroupPreviewMetadata> GetActionGroupsForGrid(string value)
        {
            // The value argument is ignored. Action groups are gathered from the path
            // //subWorkWith, not the relative .//subWorkWith used elsewhere in this class.
            return m_element.SelectElements("//subWorkWith").SelectMany(e => ExtractActionGroupMetadata(e));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private Jalnora.Genexus.Common.Objects.Transaction GetTransactionForTabularElement(PatternInstanceElement tabular)
        {
            Jalnora.Genexus.Common.Objects.Transaction trn = null;

            // A ParalelTransaction uses its relatedTransaction attribute. Any other element uses
            // the pattern instance's parent, and the result is null when that parent is not a
            // Transaction.
            if (tabular.Type.Equals("ParalelTransaction"))
            {
                trn = ((PatternInstanceElement)tabular).Attributes.GetPropertyValue<Jalnora.Genexus.Common.Objects.Transaction>("relatedTransaction");
            }
            else
            {
                trn = ((PatternInstance)GetPatternInstance()).Parent as Jalnora.Genexus.Common.Objects.Transaction;
            }
            return trn;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void IncludeSubWorkWithForms(WebPanel obj, XmlDocument doc)
        {
            // Each subWorkWith is matched to its placeholder component by a control name built
            // from its code, in the same way as the tabular elements.
            foreach (PatternInstanceElement m_element in m_element.SelectElements(".//subWorkWith"))
            {
                XmlNode control = doc.SelectSingleNode("//component[@controlName='" + LanviRa.Utils.ControlNames.ComponentWebComponent(m_element.Attributes.GetPropertyValue<string>("code")) + "']");

                if (control == null)
                    continue;

                // Grid subforms come from the BaseGridObjectWebForm template; the first
                // layout/table of the result replaces the placeholder parent's contents.
                string temp = Jalnora.SELDAZO.Common.GeneratedObject.GetPartContent(obj, obj.WebForm, (PatternInstance)GetPatternInstance(), m_element, GetTemplatesPath(), "BaseGridObjectWebForm");
                temp = this.GetWebFormSource(temp);

                XmlDocument tempDoc = new XmlDocument();
                tempDoc.LoadXml(temp);

                XmlNode obj1 = control.ParentNode;
                obj1.RemoveAll();
                obj1.AppendChild(doc.ImportNode(tempDoc.SelectNodes("//layout/table").Item(0), true));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateVariables(WebPanel obj)
        {
            // Collects bare Variable fragments from every nested element, to be merged into one
            // document below.
            StringBuilder sbPart = new StringBuilder();

            foreach (PatternInstanceElement subWorkWith in m_element.SelectElements(".//subWorkWith"))
            {
                // Removing the opening Part tag and every closing Part tag leaves only the inner
                // variable XML to concatenate.
                sbPart.Append(new GeneratedObject(subWorkWith).GetVariablesPartContent(obj).Replace(String.Format("<Part type=\"{0}\">", PartType.Variables), "").Replace("</Part>", ""));
            }

            foreach (PatternInstanceElement patternInstanceElem in m_element.SelectElements(".//general | .//paralelTransaction"))
            {
                sbPart.Append(Jalnora.SELDAZO.Common.GeneratedObject.GetPartContent(obj, obj.Variables, (PatternInstance)GetPatternInstance(), patternInstanceElem, GetTemplatesPath(), "TabularComponentVariables").Replace(String.Format("<Part type=\"{0}\">", PartType.Variables), "").Replace("</Part>", ""));
            }

            // In the main part, the Part tags become a Variables root that encloses the collected
            // fragments. For example, main "<Part type=..><Variable Name="A"/></Part>" and
            // fragment "<Variable Name="a"/>" give "<Variables><Variable Name="A"/><Variable
            // Name="a"/></Variables>".
            String sbPart2 = new GeneratedObject((PatternInstanceElement)GetPatternInstanceElement()).GetVariablesPartContent(obj).Replace(String.Format("<Part type=\"{0}\">", PartType.Variables), "<Variables>").Replace("</Part>", sbPart.ToString() + "</Variables>");

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(sbPart2);

            List<XmlNode> tabularVariablesNode = new List<XmlNode>();
            List<string> addedVariables = new List<string>();

            // The first occurrence of a name wins, ignoring case. In the example above, the later
            // "a" is marked as a duplicate. Removal waits until the scan is done, so the node list
            // being walked is not changed during the scan.
            foreach (XmlNode variableNode in doc.SelectNodes("//Variable"))
            {
                var varName = variableNode.Attributes["Name"].Value;
                if (addedVariables.Any(adv => adv.Equals(varName, StringComparison.InvariantCultureIgnoreCase)))
                {
                    tabularVariablesNode.Add(variableNode);
                    continue;
                }
                addedVariables.Add(varName);
            }

            foreach (XmlNode variableNode in tabularVariablesNode)
            {
                variableNode.ParentNode.RemoveChild(variableNode);
            }

            // The deduplicated XML is loaded into the panel's variables part.
            VariableTransformation.Deserialize<KMString>(doc.OuterXml, obj.Variables);

            // For each tabular element, non-standard variables of its transaction are cloned into
            // the panel when no variable there already has the same name, ignoring case. A null
            // transaction adds nothing.
            foreach (PatternInstanceElement patternInstanceElem in m_element.SelectElements(".//general | .//paralelTransaction"))
            {
                Jalnora.Genexus.Common.Objects.Transaction tabularTrn = GetTransactionForTabularElement(patternInstanceElem);
                IEnumerable<Variable> cloneStandardVariables = tabularTrn == null ? Enumerable.Empty<Variable>() : (from existingVariable in tabularTrn.Variables.Variables where !existingVariable.IsStandard select existingVariable);
                foreach (var v in cloneStandardVariables)
                {
                    if (obj.Variables.Variables.All(existingVariable => existingVariable.Name.ToLowerInvariant() != v.Name.ToLowerInvariant()))
                    {
                        obj.Variables.Variables.Add(v.Clone(obj.Variables));
                    }
                }

                // In WebComponent mode, the content web component's non-standard variables are
                // also cloned. Each check runs against the panel's current list, so a name added
                // earlier from any source is not added again.
                if (patternInstanceElem.Attributes.GetPropertyValue<string>("contentInDisplayMode") == "WebComponent")
                {
                    var webComponent = patternInstanceElem.Attributes.GetPropertyValue<Jalnora.Genexus.Common.Objects.WebPanel>("contentWebComponent");
                    if (webComponent != null)
                    {
                        cloneStandardVariables = (from existingVariable in webComponent.Variables.Variables where !existingVariable.IsStandard select existingVariable);
                        foreach (var v in cloneStandardVariables)
                        {
                            if (obj.Variables.Variables.All(existingVariable => existingVariable.Name.ToLowerInvariant() != v.Name.ToLowerInvariant()))
                            {
                                obj.Variables.Variables.Add(v.Clone(obj.Variables));
                            }
                        }
                    }
                }
            }
        }
    }
    #endregion EntityManagerPreviewProvider
}
