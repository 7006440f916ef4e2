/*
 * Rewrites pattern instance XML in place for an import, covering action lists, component sections
 * and report settings. Each public method runs a fixed sequence of inherited helpers over XPath
 * selections, and later steps select tags or attributes that earlier steps produce, so the order
 * of calls matters. Component sections under each selection and tab are gathered into a new
 * formSection and then retagged by type. Report paper settings are copied onto the sibling modes
 * element, and report columns are merged into the sibling attribute list with a UseIn marker.
 */
using System;
using System.Xml;
using Artech.Common.Collections;
using Artech.Packages.Patterns.Custom;
using Artech.Genexus.Common;

namespace GarmeLin.GarroTix
{
    internal class TalroVo : PatternImportHelper
    {
        public void ConvertActions(XmlDocument instanceFile)
        {
            // Print and Excel actions, in both capitalizations shown, are removed before anything
            // else, so none of the later conversions touch them.
            RemoveNodes(instanceFile.DocumentElement, "//actions/action[@name=\"Print\" or @name=\"print\" or @name=\"Excel\" or @name=\"excel\"]");

            ChangeObjectStructureWithGuid(instanceFile.DocumentElement, "//actions/action", "gxobject", Guid.Empty);
            ConvertImagesToReference(instanceFile.DocumentElement, "//actions/action", "image");
            ChangeObjectStructureWithGuid(instanceFile.DocumentElement, "//actions/action", "image", ObjClass.Image);
            ConvertImagesToReference(instanceFile.DocumentElement, "//actions/action", "disabledImage");
            ChangeObjectStructureWithGuid(instanceFile.DocumentElement, "//actions/action", "disabledImage", ObjClass.Image);

            ChangeValueInAttribute(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "name");
            ConvertEnumValues(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "name", "value");
            ChangeTagsInsideTag(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "argument");
            // The parameters container is handled only after every parameter-level step, because
            // those steps select through the parameters path.
            ChangeTagsInsideTag(instanceFile.DocumentElement, "//actions/action/parameters", "arguments");

            ChangeObjectStructureWithGuid(instanceFile.DocumentElement, "//actions/comboAction/action", "gxobject", Guid.Empty);
            ChangeTagsInsideTag(instanceFile.DocumentElement, "//actions/comboAction/action", "actionInCombo");

            ConvertEnumValues(instanceFile.DocumentElement, "//actions/action", "Layout", "layout");
            ConvertEnumValues(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo", "Layout", "layout");

            ChangeValueInAttribute(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "name");
            ConvertEnumValues(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "name", "value");
            ChangeTagsInsideTag(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "argument");
            ChangeTagsInsideTag(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters", "arguments");

            ConvertEnumValues(instanceFile.DocumentElement, "//actions/comboAction", "Layout", "layout");
        }

        /// <summary>
        /// Gathers every node that path matches under currentNode into one new formSection and
        /// names the WebComponent ones along the way.
        /// </summary>
        public void CreateAttributeInFormAndWebComponentInFormFromPath(XmlElement currentNode, string path)
        {
            // The formSection is created only when the first match is seen, so a call with no
            // matches adds nothing.
            bool notFormSection = true;
            int x = 0, y = 0;
            XmlNode formSection = null;
            IBaseCollection<XmlNode> targetNodes = new BaseCollection<XmlNode>();
            XmlAttribute currentNodeNameAttribute;
            foreach (XmlNode status in currentNode.SelectNodes(path))
            {
                if (notFormSection)
                {
                    formSection = status.OwnerDocument.CreateNode(XmlNodeType.Element, "formSection", status.OwnerDocument.NamespaceURI);
                    notFormSection = false;
                    // The section goes under the first match's parent, and all later matches are
                    // moved there too, whatever their own parent is.
                    status.ParentNode.AppendChild(formSection);
                }

                // Every matched node must carry a type attribute, and WebComponent nodes must also
                // carry a layout attribute.
                if (status.Attributes["type"].Value == "WebComponent")
                {
                    // Appending an attribute named name replaces any existing name attribute on
                    // the node.
                    currentNodeNameAttribute = status.OwnerDocument.CreateAttribute("name");
                    status.Attributes.Append(currentNodeNameAttribute);
                    if (status.Attributes["layout"].Value == "Top")
                    {
                        // Counters run separately per layout, so three Top components and one
                        // Bottom component become WebComponentTop, WebComponentTop1,
                        // WebComponentTop2 and WebComponentBottom.
                        status.Attributes["name"].Value = "WebComponentTop" + (x > 0 ? x.ToString() : "");
                        x++;
                    }
                    else
                    {
                        status.Attributes["name"].Value = "WebComponentBottom" + (y > 0 ? y.ToString() : "");
                        y++;
                    }
                }
                // All matches are collected here, not only WebComponents.
                targetNodes.Add(status);
            }

            // The collection keeps references to the removed nodes, so they can be re-attached
            // under formSection in their original order.
            RemoveNodes(currentNode, path);

            foreach (XmlNode item in targetNodes)
            {
                formSection.AppendChild(item);
            }
        }

        public void ConvertComponentSectionAlignProperty(XmlElement documentElement, string xpath)
        {
            foreach (XmlElement node in documentElement.SelectNodes(xpath))
            {
                // Only an align that is exactly "<default>" is rewritten, and only then is layout
                // read, so nodes without align or with an explicit value are left as they are.
                if (node.Attributes["align"] == null)
                    continue;
                else if (node.Attributes["align"].Value != "<default>")
                    continue;
                else if (node.Attributes["layout"].Value == "Bottom")
                    node.Attributes["align"].Value = "Center";
                else
                    node.Attributes["align"].Value = "Rigth";
            }
        }

        /// <summary>
        /// Converts component-section parameters, domains and alignment, then groups the sections
        /// and retags them.
        /// </summary>
        public void ConvertComponentSection(XmlDocument instanceFile)
        {
            //Argument
            ChangeValueInAttribute(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "name");

            ConvertEnumValues(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "name", "value");

            ChangeTagsInsideTag(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "argument");

            // parameters
            ChangeTagsInsideTag(instanceFile.DocumentElement, "//componentSection/parameters", "arguments");

            ChangeObjectStructureWithGuid(instanceFile.DocumentElement, "//componentSection/attributes/attribute", "domain", ObjClass.Domain);

            ConvertEnumValues(instanceFile.DocumentElement, "//componentSection/attributes/attribute", "domain", "basedOn");

            ChangeObjectStructureWithGuid(instanceFile.DocumentElement, "//componentSection", "gxobject", Guid.Empty);

            // This runs before grouping, while the nodes are still componentSection elements, and
            // it covers them wherever they sit.
            ConvertComponentSectionAlignProperty(instanceFile.DocumentElement, "//componentSection");

            // Each selection and each tab gets its own formSection.
            foreach (XmlElement selectionElement in instanceFile.SelectNodes("//selection"))
            {
                CreateAttributeInFormAndWebComponentInFormFromPath(selectionElement, "componentSection");
            }

            foreach (XmlElement componentSection in instanceFile.SelectNodes("//tab"))
            {
                CreateAttributeInFormAndWebComponentInFormFromPath(componentSection, "componentSection");
            }
            // Both retagging paths require a formSection parent, so they must follow the grouping,
            // and component sections outside any selection or tab are not retagged.
            ChangeTagsInsideTag(instanceFile.DocumentElement, "//formSection/componentSection[@type = \"WebComponent\"]", "webComponent");
            ChangeTagsInsideTag(instanceFile.DocumentElement, "//formSection/componentSection[@type = \"Attributes\" or @type = \"FreeStyleGrid\"]", "attributesSection");
        }

        /// <summary>
        /// Each report's parent must have a modes child and an attributes child, and the report
        /// must carry paperType and orientation.
        /// </summary>
        public void ConvertReportAttributes(XmlDocument instanceFile)
        {
            foreach (XmlElement report in instanceFile.DocumentElement.SelectNodes("//report"))
            {
                XmlAttribute paperType = report.OwnerDocument.CreateAttribute("paperType");
                XmlAttribute orientation = report.OwnerDocument.CreateAttribute("orientation");
                report.ParentNode.SelectSingleNode("modes").Attributes.Append(paperType);
                report.ParentNode.SelectSingleNode("modes").Attributes.Append(orientation);
                report.ParentNode.SelectSingleNode("modes").Attributes["paperType"].Value = report.Attributes["paperType"].Value;
                report.ParentNode.SelectSingleNode("modes").Attributes["orientation"].Value = report.Attributes["orientation"].Value;

                // When the report lists any column, every existing sibling attribute is first
                // marked WorkWithAndExport.
                if (report.SelectNodes("reportAttribute").Count > 0)
                {
                    foreach (XmlNode reportAttributes in report.ParentNode.SelectNodes("attributes/attribute"))
                    {
                        XmlAttribute useInReport = reportAttributes.OwnerDocument.CreateAttribute("UseIn");
                        reportAttributes.Attributes.Append(useInReport);
                        reportAttributes.Attributes["UseIn"].Value = "WorkWithAndExport";
                    }
                }
                foreach (XmlElement attribute in report.SelectNodes("reportAttribute"))
                {
                    bool flag = false;
                    foreach (XmlNode attributes in report.ParentNode.SelectNodes("attributes/attribute"))
                    {
                        // Attributes without noSkip are skipped, and this includes the ones
                        // created below, since they never receive noSkip.
                        if (attributes.Attributes["noSkip"] == null)
                            continue;
                        if (ApplyUpgradeRenameType(attribute.Attributes["name"].Value) == GetAttributeName(attributes.Attributes["attribute"].Value, currentModel))
                        {
                            attributes.Attributes["UseIn"].Value = "All";
                            flag = true;
                        }
                    }

                    // A column with no matching attribute is appended as a new Report-only
                    // attribute.
                    if (!flag)
                    {
                        XmlElement currentNode = report.OwnerDocument.CreateElement("attribute");
                        report.ParentNode.SelectSingleNode("attributes").AppendChild(currentNode);
                        var reportAttribute = currentNode.OwnerDocument.CreateAttribute("attribute");
                        // The stored name is the raw column name, not the renamed one used in the
                        // comparison above.
                        reportAttribute.Value = attribute.Attributes["name"].Value;

                        var reportAttributeDescription = currentNode.OwnerDocument.CreateAttribute("description");
                        reportAttributeDescription.Value = attribute.Attributes["description"].Value;

                        var reportAttributeUseIn = currentNode.OwnerDocument.CreateAttribute("UseIn");
                        reportAttributeUseIn.Value = "Report";
                        // The append order leaves UseIn first, then attribute, then description on
                        // the new element.
                        currentNode.Attributes.Append(reportAttributeUseIn);

                        currentNode.Attributes.Append(reportAttribute);
                        currentNode.Attributes.Append(reportAttributeDescription);
                        ChangeObjectStructureWithGuid(currentNode, "attribute", ObjClass.Attribute);
                    }
                }
            }
        }
    }
}
