/*
 * Rewrites a pattern instance XML document in place through a series of XPath-driven passes that
 * remove, rename and re-point elements and attributes, using helpers inherited from
 * PatternImportHelper. Action entries, component sections and reports each get their own pass.
 * Component sections are also gathered into formSection groups under each selection and tab.
 * Report settings are moved onto the sibling modes element, and reportAttribute entries are merged
 * into the attribute list. Within each pass the order of calls matters, because later XPath
 * expressions name elements by the names that earlier renames gave them.
 */
using System;
using System.Linq;
using System.Xml;

using Jalnora.Common.Collections;
using Jalnora.Common.Helpers.IO;
using Jalnora.Genexus.Common;

using Jalnora.Common.Helpers;
using Jalnora.Architecture.Common.Helpers;
using Jalnora.Packages.Patterns.Custom;

namespace GarmeLin.GarroTix
{
    partial class TalroVo : PatternImportHelper
    {
        /// <summary>
        /// Print and export actions are removed first, so none of the later passes touch them.
        /// Every rename path below still spells the old element names, so parameter and parameters
        /// are renamed only after the work on their attributes is done.
        /// </summary>
        public void ConvertActions(XmlDocument instanceFile)
        {
            // Remove print and export actions.
            this.RemoveNodes(instanceFile.DocumentElement, "//actions/action[@name=\"Print\" or @name=\"print\" or @name=\"Excel\" or @name=\"excel\"]");

            // Set gxobject to Guid.empty for UserCustomAction
            this.SetAttributeValueRecursive(instanceFile.DocumentElement, "//actions/action", "gxobject", Guid.Empty);

            // Convert images to reference.
            this.ConvertImagesToReference(instanceFile.DocumentElement, "//actions/action", "image");
            // This runs after ConvertImagesToReference on the same attribute, so it acts on the
            // converted value; the same pairing repeats for disabledImage.
            this.SetAttributeValueRecursive(instanceFile.DocumentElement, "//actions/action", "image", ObjClass.Image);
            this.ConvertImagesToReference(instanceFile.DocumentElement, "//actions/action", "disabledImage");
            this.SetAttributeValueRecursive(instanceFile.DocumentElement, "//actions/action", "disabledImage", ObjClass.Image);

            // Rename name attribute of Parameters to value
            this.FormatAttributeValueInElements(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "name");
            // The name attribute is formatted before it is renamed to value, and the element
            // renames follow, because both paths still end in parameters/parameter.
            this.RenameAttributesInElements(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "name", "value");
            // Rename Parameter tag to Argument
            this.RenameAttributesInElements(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "argument");
            this.RenameAttributesInElements(instanceFile.DocumentElement, "//actions/action/parameters", "arguments");

            // Combo entries get the same empty gxobject before their rename, since this path
            // matches only while they are still called action.
            this.SetAttributeValueRecursive(instanceFile.DocumentElement, "//actions/comboAction/action", "gxobject", Guid.Empty);
            // we need to rename 'action' element in comboAction to 'actionInCombo'
            this.RenameAttributesInElements(instanceFile.DocumentElement, "//actions/comboAction/action", "actionInCombo");

            // layout in action
            this.RenameAttributesInElements(instanceFile.DocumentElement, "//actions/action", "Layout", "layout");
            // layout in actionInCombo
            this.RenameAttributesInElements(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo", "Layout", "layout");

            // Rename Parameter and Arguments in Combo Actions
            this.FormatAttributeValueInElements(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "name");
            // These paths use actionInCombo, so they match only because of the rename above.
            this.RenameAttributesInElements(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "name", "value");
            this.RenameAttributesInElements(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "argument");
            this.RenameAttributesInElements(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters", "arguments");

            this.RenameAttributesInElements(instanceFile.DocumentElement, "//actions/comboAction", "Layout", "layout");
        }

        /// <summary>
        /// Move the nodes found by path into a new formSection and name the web components in them
        /// </summary>
        /// <param name="currentNode"></param>
        /// <param name="path"></param>
        public void CreateAttributeInFormAndWebComponentInFormFromPath(XmlElement currentNode, string path)
        {
            // isFirst ensures one formSection per call, created on the first match; topCount and
            // bottomCount number web components separately by layout.
            bool isFirst = true;
            int topCount = 0;
            int bottomCount = 0;
            XmlNode formSection = null;
            IBaseCollection<XmlNode> nodes = new BaseCollection<XmlNode>();

            // With a relative path such as componentSection, matches are direct children of
            // currentNode, and every match must carry a type attribute for the lookup below.
            foreach (XmlNode node in currentNode.SelectNodes(path))
            {
                if (isFirst)
                {
                    // The formSection is created in the owner document and appended to the first
                    // match's parent, so with child matches it becomes the last child of
                    // currentNode.
                    formSection = node.OwnerDocument.CreateNode(XmlNodeType.Element, "formSection", node.OwnerDocument.NamespaceURI);
                    isFirst = false;
                    node.ParentNode.AppendChild(formSection);
                }
                // Only WebComponent sections get a generated name, and for them a layout attribute
                // is required.
                if (node.Attributes["type"].Value == "WebComponent")
                {
                    XmlAttribute nameAttribute = node.OwnerDocument.CreateAttribute("name");
                    node.Attributes.Append(nameAttribute);
                    if (node.Attributes["layout"].Value == "Top")
                    {
                        // The first Top component gets no suffix and later ones are numbered from
                        // 1, so three Top components become WebComponentTop, WebComponentTop1 and
                        // WebComponentTop2. Any layout other than Top is counted as Bottom.
                        node.Attributes["name"].Value = "WebComponentTop" + (topCount > 0 ? topCount.ToString() : "");
                        topCount++;
                    }
                    else
                    {
                        node.Attributes["name"].Value = "WebComponentBottom" + (bottomCount > 0 ? bottomCount.ToString() : "");
                        bottomCount++;
                    }
                }
                nodes.Add(node);
            }

            // With no match formSection stays null, but nodes is then empty, so the loop below
            // never uses it. The removed nodes are still held in nodes and are re-attached under
            // formSection in their original order.
            this.RemoveNodes(currentNode, path);

            foreach (XmlNode node in nodes)
            {
                formSection.AppendChild(node);
            }
        }

        /// <summary>
        /// Convert ComponentSection align property related
        /// </summary>
        /// <param name="documentElement"></param>
        /// <param name="xpath"></param>
        public void ConvertComponentSectionAlignProperty(XmlElement documentElement, string xpath)
        {
            foreach (XmlElement componentSection in documentElement.SelectNodes(xpath))
            {
                // Sections without align are skipped, and any align other than <default> is kept
                // as it is.
                if (componentSection.Attributes["align"] == null)
                {
                    continue;
                }
                if (componentSection.Attributes["align"].Value == "<default>")
                {
                    // A <default> align is resolved from layout: Bottom gives Center and every
                    // other layout gives the fixed value below. layout must be present here.
                    if (componentSection.Attributes["layout"].Value == "Bottom")
                    {
                        componentSection.Attributes["align"].Value = "Center";
                    }
                    else
                    {
                        componentSection.Attributes["align"].Value = "Rigth";
                    }
                }
            }
        }

        /// <summary>
        /// Format FormSection related to componentSection
        /// </summary>
        /// <param name="instanceFile"></param>
        public void ConvertComponentSection(XmlDocument instanceFile)
        {
            // //componentSection
            this.FormatAttributeValueInElements(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "name");
            // Same chain as for actions: format name, rename it to value, then rename the
            // parameter and parameters elements.
            this.RenameAttributesInElements(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "name", "value");
            this.RenameAttributesInElements(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "argument");

            this.RenameAttributesInElements(instanceFile.DocumentElement, "//componentSection/parameters", "arguments");

            // Rename attribute in Domain element
            this.SetAttributeValueRecursive(instanceFile.DocumentElement, "//componentSection/attributes/attribute", "domain", ObjClass.Domain);
            // The domain value is set first, while the attribute still has its old name, and only
            // then renamed to basedOn.
            this.RenameAttributesInElements(instanceFile.DocumentElement, "//componentSection/attributes/attribute", "domain", "basedOn");

            this.SetAttributeValueRecursive(instanceFile.DocumentElement, "//componentSection", "gxobject", Guid.Empty);
            // Align conversion runs while every section is still named componentSection; after the
            // renames at the end, the //componentSection path would no longer reach grouped
            // sections.
            this.ConvertComponentSectionAlignProperty(instanceFile.DocumentElement, "//componentSection");

            // Group componentSections in selections and tabs into formSections
            foreach (XmlElement selectionNode in instanceFile.SelectNodes("//selection"))
            {
                // Each selection and tab gets its own formSection holding its direct
                // componentSection children, with web components named.
                CreateAttributeInFormAndWebComponentInFormFromPath(selectionNode, "componentSection");
            }
            foreach (XmlElement element in instanceFile.SelectNodes("//tab"))
            {
                CreateAttributeInFormAndWebComponentInFormFromPath(element, "componentSection");
            }

            // Only sections inside a formSection are renamed by type. WebComponent becomes
            // webComponent, Attributes and FreeStyleGrid become attributesSection, and any other
            // type keeps the componentSection name.
            this.RenameAttributesInElements(instanceFile.DocumentElement, "//formSection/componentSection[@type = \"WebComponent\"]", "webComponent");
            // //attributesSection
            this.RenameAttributesInElements(instanceFile.DocumentElement, "//formSection/componentSection[@type = \"Attributes\" or @type = \"FreeStyleGrid\"]", "attributesSection");
        }

        public void ConvertReportAttributes(XmlDocument instanceFile)
        {
            foreach (XmlElement report in instanceFile.DocumentElement.SelectNodes("//report"))
            {
                // paperType and orientation are copied onto the first modes child of the report's
                // parent, so both the modes element and both report attributes must exist.
                XmlAttribute paperType = report.OwnerDocument.CreateAttribute("paperType");
                XmlAttribute orientation = report.OwnerDocument.CreateAttribute("orientation");
                // Add these attributes to the modes section
                report.ParentNode["modes"].Attributes.Append(paperType);
                report.ParentNode["modes"].Attributes.Append(orientation);
                report.ParentNode["modes"].Attributes["paperType"].Value = report.Attributes["paperType"].Value;
                report.ParentNode["modes"].Attributes["orientation"].Value = report.Attributes["orientation"].Value;


                // Change attributes in Report according its necesity
                if (report.SelectNodes("reportAttribute").Count > 0)
                {
                    foreach (XmlNode noSkipAttribute in report.ParentNode.SelectNodes("attributes/attribute"))
                    {
                        XmlAttribute as_uin = noSkipAttribute.OwnerDocument.CreateAttribute("UseIn");
                        noSkipAttribute.Attributes.Append(as_uin);
                        noSkipAttribute.Attributes["UseIn"].Value = "WorkWithAndExport";
                    }
                }
                foreach (XmlElement reportAttribute in report.SelectNodes("reportAttribute"))
                {
                    bool as_exists = false;
                    foreach (XmlNode as_attribute in report.ParentNode.SelectNodes("attributes/attribute"))
                    {
                        if (as_attribute.Attributes["noSkip"] == null)
                        {
                            continue;
                        }
                        // Only attributes that have a noSkip attribute are compared, by normalized
                        // name, and every match is set to All, not just the first.
                        if ((this.NormalizeName(reportAttribute.Attributes["name"].Value) != currentModel.NormalizeName(as_attribute.Attributes["attribute"].Value))) 
                        {
                            continue;
                        }
                        as_exists = true;
                        as_attribute.Attributes["UseIn"].Value = "All";
                    }
                    // Without a match, a new attribute element is appended with UseIn Report and
                    // the reportAttribute's name and description. Example: reportAttributes A and
                    // B against a list holding noSkip A and C leave A as All and C as
                    // WorkWithAndExport, and add B as Report. The new element has no noSkip, so a
                    // repeated reportAttribute name adds a second element.
                    if (!as_exists)
                    {
                        XmlElement lo_attribute = report.OwnerDocument.CreateElement("attribute");
                        report.ParentNode["attributes"].AppendChild(lo_attribute);
                        XmlAttribute as_nameAttribute = report.OwnerDocument.CreateAttribute("attribute");
                        as_nameAttribute.Value = reportAttribute.Attributes["name"].Value;
                        XmlAttribute as_descriptionAttribute = report.OwnerDocument.CreateAttribute("description");
                        as_descriptionAttribute.Value = reportAttribute.Attributes["description"].Value;
                        XmlAttribute as_UseInAttribute = report.OwnerDocument.CreateAttribute("UseIn");
                        as_UseInAttribute.Value = "Report";
                        lo_attribute.Attributes.Append(as_UseInAttribute);
                        lo_attribute.Attributes.Append(as_nameAttribute);
                        lo_attribute.Attributes.Append(as_descriptionAttribute);
                        // The object-class setting is applied with the new element as the starting
                        // node.
                        this.SetAttributeValueRecursive(lo_attribute, "attribute", ObjClass.Attribute);

                    }
                }
            }
        }
    }
}
