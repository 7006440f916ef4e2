/*
 * Converts a pattern instance XML document, in place, to a newer element and attribute layout.
 * Each public method handles one area: actions, component sections or report attributes. They work
 * through XPath queries and the rename, add-property and reference helpers inherited from
 * PatternImportHelper. Inside each method the order of steps matters, because later queries select
 * names that earlier steps produce.
 */
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.Events;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts.Variables;
using Artech.Packages.Patterns.Custom;
using Artech.Udm.Framework;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace GarmeLin.GarroTix
{
    class TalroVo : PatternImportHelper
    {
        /// <summary>
        /// Print and Excel actions, in either case, are dropped first so none of the later steps
        /// touch them. Each parameter's name is turned into a reference before it is renamed to
        /// value. The combo's action elements become actionInCombo before any query that selects
        /// actionInCombo, so the Layout rename and the parameter steps find them.
        /// </summary>
        public void ConvertActions(XmlDocument instanceFile)
        {
            RemoveElements(instanceFile.DocumentElement, "//actions/action[@name=\"Print\" or @name=\"print\" or @name=\"Excel\" or @name=\"excel\"]");
            AddProperty(instanceFile.DocumentElement, "//actions/action", "gxobject", Guid.Empty);
            ConvertImagesToReference(instanceFile.DocumentElement, "//actions/action", "image");
            AddProperty(instanceFile.DocumentElement, "//actions/action", "image", Genexus.Common.ObjClass.Image);
            ConvertImagesToReference(instanceFile.DocumentElement, "//actions/action", "disabledImage");
            AddProperty(instanceFile.DocumentElement, "//actions/action", "disabledImage", Genexus.Common.ObjClass.Image);
            ConvertAttributesToReference(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "name");
            RenameAttribute(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "name", "value");
            RenameElement(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "argument");
            RenameElement(instanceFile.DocumentElement, "//actions/action/parameters", "arguments");
            AddProperty(instanceFile.DocumentElement, "//actions/comboAction/action", "gxobject", Guid.Empty);
            RenameElement(instanceFile.DocumentElement, "//actions/comboAction/action", "actionInCombo");
            RenameAttribute(instanceFile.DocumentElement, "//actions/action", "Layout", "layout");
            RenameAttribute(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo", "Layout", "layout");
            ConvertAttributesToReference(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "name");
            RenameAttribute(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "name", "value");
            RenameElement(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "argument");
            RenameElement(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters", "arguments");
            RenameAttribute(instanceFile.DocumentElement, "//actions/comboAction", "Layout", "layout");
        }

        /// <summary>
        /// Gathers the children of currentNode that match path, which is relative, and moves them
        /// under a single new formSection. That formSection is appended to the parent of the first
        /// match. With no matches, nothing is created, and the final loop has nothing to append.
        /// </summary>
        public void CreateAttributeInFormAndWebComponentInFormFromPath(XmlElement currentNode, string path)
        {
            bool create = true;
            int topCount = 0;
            int bottomCount = 0;
            XmlNode newFormSection = null;
            // The matched nodes are held here so the references are still available after
            // RemoveElements runs on the same path.
            ICollection<XmlNode> newFormSections = new Jalnora.Common.Collections.BaseCollection<XmlNode>();
            foreach (XmlNode fs in currentNode.SelectNodes(path))
            {
                if (create)
                {
                    newFormSection = fs.OwnerDocument.CreateNode(XmlNodeType.Element, "formSection", fs.OwnerDocument.NamespaceURI);
                    create = false;
                    fs.ParentNode.AppendChild(newFormSection);
                }
                // Each matched node must carry a type attribute, and WebComponent nodes must also
                // carry a layout attribute, or the lookups below throw.
                if (fs.Attributes["type"].Value == "WebComponent")
                {
                    XmlAttribute nameAttribute = fs.OwnerDocument.CreateAttribute("name");
                    fs.Attributes.Append(nameAttribute);
                    // Any layout other than Top is counted as Bottom. The first Top gets the name
                    // WebComponentTop, the second WebComponentTop1 and the third WebComponentTop2;
                    // Bottom names are numbered the same way with their own counter.
                    if (fs.Attributes["layout"].Value == "Top")
                    {
                        fs.Attributes["name"].Value = "WebComponentTop" + (topCount > 0 ? topCount.ToString() : "");
                        topCount++;
                    }
                    else
                    {
                        fs.Attributes["name"].Value = "WebComponentBottom" + (bottomCount > 0 ? bottomCount.ToString() : "");
                        bottomCount++;
                    }
                }
                newFormSections.Add(fs);
            }
            // After the matches are removed, appending each saved node places it under the new
            // formSection, in the order it was found.
            RemoveElements(currentNode, path);
            foreach (XmlNode child in newFormSections)
            {
                newFormSection.AppendChild(child);
            }
        }

        /// <summary>
        /// Only an align of "&lt;default&gt;" is rewritten. Such a node must have a layout
        /// attribute, since it is read without a null check. A Bottom layout becomes Center, and
        /// every other layout gets the value set in the first branch.
        /// </summary>
        public void ConvertComponentSectionAlignProperty(XmlElement documentElement, string xpath)
        {
            foreach (XmlElement node in documentElement.SelectNodes(xpath))
            {
                if ((node.Attributes["align"] != null) && (node.Attributes["align"].Value == "<default>"))
                {
                    if (node.Attributes["layout"].Value != "Bottom")
                    {
                        node.Attributes["align"].Value = "Rigth";
                    }
                    else
                    {
                        node.Attributes["align"].Value = "Center";
                    }
                }
            }
        }

        /// <summary>
        /// The parameter and attribute steps run while elements are still under componentSection.
        /// Each selection and tab then has its component sections wrapped in a formSection, so the
        /// final renames, which require a formSection parent, can match.
        /// </summary>
        public void ConvertComponentSection(XmlDocument instanceFile)
        {
            ConvertAttributesToReference(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "name");
            RenameAttribute(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "name", "value");
            RenameElement(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "argument");
            RenameElement(instanceFile.DocumentElement, "//componentSection/parameters", "arguments");
            AddProperty(instanceFile.DocumentElement, "//componentSection/attributes/attribute", "domain", Genexus.Common.ObjClass.Domain);
            RenameAttribute(instanceFile.DocumentElement, "//componentSection/attributes/attribute", "domain", "basedOn");
            AddProperty(instanceFile.DocumentElement, "//componentSection", "gxobject", Guid.Empty);

            ConvertComponentSectionAlignProperty(instanceFile.DocumentElement, "//componentSection");

            foreach (XmlElement sectionNode in instanceFile.SelectNodes("//selection"))
            {
                CreateAttributeInFormAndWebComponentInFormFromPath(sectionNode, "componentSection");
            }
            foreach (XmlElement tabNode in instanceFile.SelectNodes("//tab"))
            {
                CreateAttributeInFormAndWebComponentInFormFromPath(tabNode, "componentSection");
            }

            // WebComponent sections become webComponent, and Attributes or FreeStyleGrid sections
            // become attributesSection. Sections of any other type keep the componentSection name.
            RenameElement(instanceFile.DocumentElement, "//formSection/componentSection[@type = \"WebComponent\"]", "webComponent");
            RenameElement(instanceFile.DocumentElement, "//formSection/componentSection[@type = \"Attributes\" or @type = \"FreeStyleGrid\"]", "attributesSection");
        }

        /// <summary>
        /// Every report must have a sibling modes element, and paperType and orientation
        /// attributes, because they are read without null checks.
        /// </summary>
        public void ConvertReportAttributes(XmlDocument instanceFile)
        {
            foreach (XmlElement report in instanceFile.DocumentElement.SelectNodes("//report"))
            {
                XmlAttribute paperType = report.OwnerDocument.CreateAttribute("paperType");
                XmlAttribute orientation = report.OwnerDocument.CreateAttribute("orientation");
                // The report's paperType and orientation are copied onto the modes element beside
                // it.
                report.ParentNode.SelectSingleNode("modes").Attributes.Append(paperType);
                report.ParentNode.SelectSingleNode("modes").Attributes.Append(orientation);
                report.ParentNode.SelectSingleNode("modes").Attributes["paperType"].Value = report.Attributes["paperType"].Value;
                report.ParentNode.SelectSingleNode("modes").Attributes["orientation"].Value = report.Attributes["orientation"].Value;
                // When a report lists at least one reportAttribute, every existing attribute is
                // first marked WorkWithAndExport. This also guarantees that UseIn exists before
                // the matching loop below overwrites it.
                if (report.SelectNodes("reportAttribute").Count > 0)
                {
                    foreach (XmlNode existingAttr in report.ParentNode.SelectNodes("attributes/attribute"))
                    {
                        XmlAttribute useInAttr = existingAttr.OwnerDocument.CreateAttribute("UseIn");
                        existingAttr.Attributes.Append(useInAttr);
                        existingAttr.Attributes["UseIn"].Value = "WorkWithAndExport";
                    }
                }
                foreach (XmlElement reportAttribute in report.SelectNodes("reportAttribute"))
                {
                    bool attrExists = false;
                    // An existing attribute matches only if it has a noSkip attribute and resolves
                    // to the same object ID as the report attribute's name. Every match becomes
                    // All, not only the first one.
                    foreach (XmlNode existingAttr in report.ParentNode.SelectNodes("attributes/attribute"))
                    {
                        if (existingAttr.Attributes["noSkip"] != null
                            && GetAttributeId(reportAttribute.Attributes["name"].Value) == IDMapping.GetCurrentObjectID(existingAttr.Attributes["attribute"].Value, currentModel))
                        {
                            existingAttr.Attributes["UseIn"].Value = "All";
                            attrExists = true;
                        }
                    }
                    // A report attribute with no match is appended as a new attribute element
                    // marked Report. It keeps the report attribute's name and description, and the
                    // name is then turned into a reference by AddProperty.
                    if (!attrExists)
                    {
                        XmlElement attrNode = report.OwnerDocument.CreateElement("attribute");
                        report.ParentNode.SelectSingleNode("attributes").AppendChild(attrNode);
                        XmlAttribute aa = attrNode.OwnerDocument.CreateAttribute("attribute");
                        aa.Value = reportAttribute.Attributes["name"].Value;
                        XmlAttribute ab = attrNode.OwnerDocument.CreateAttribute("description");
                        ab.Value = reportAttribute.Attributes["description"].Value;
                        XmlAttribute useIn = attrNode.OwnerDocument.CreateAttribute("UseIn");
                        useIn.Value = "Report";
                        attrNode.Attributes.Append(useIn);
                        attrNode.Attributes.Append(aa);
                        attrNode.Attributes.Append(ab);

                        AddProperty(attrNode, "attribute", Genexus.Common.ObjClass.Attribute);
                    }
                }
            }
        }

    }
}
