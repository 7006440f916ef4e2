/*
 * Rewrites a pattern instance XML document in place, moving older layouts of actions, component
 * sections and reports into a newer element and attribute shape. Most steps call helpers inherited
 * from PatternImportHelper with an XPath, so each step works on the node and attribute names that
 * the earlier steps left behind. The order of calls within each method matters for that reason.
 * ConvertComponentSection regroups component sections under new formSection elements.
 * ConvertReportAttributes merges report columns into the sibling attributes list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Packages.Patterns.Custom;
using Jalnora.SELDAZO.Common;
using Artech.Architecture.Common.Descriptors;
using Artech.Common.Framework.Transaction;
using System.Windows.Forms;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.UI.Services;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Services;
using Artech.Common.Collections;
using Artech.Architecture.UI.Framework.Packages;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Architecture.Common.Exceptions;
using Artech.Genexus.Common;
using Artech.Architecture.Common.Helpers;

namespace GarmeLin.GarroTix
{
    /// <summary>
    /// Holds no state of its own apart from what it reads from the base class, such as
    /// currentModel; every method works only on the XmlDocument or element passed in.
    /// </summary>
    internal class TalroVo : PatternImportHelper
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ConvertActions(System.Xml.XmlDocument instanceFile)
        {
            // Print and Excel actions, in either letter case, are removed before any conversion,
            // so none of the later steps touch them.
            RemoveNodes(instanceFile.DocumentElement, "//actions/action[@name=\"Print\" or @name=\"print\" or @name=\"Excel\" or @name=\"excel\"]");
            ConvertObjectReference(instanceFile.DocumentElement, "//actions/action", "gxobject", Guid.Empty);
            ConvertImagesToReference(instanceFile.DocumentElement, "//actions/action", "image");
            ConvertObjectReference(instanceFile.DocumentElement, "//actions/action", "image", ObjClass.Image);
            ConvertImagesToReference(instanceFile.DocumentElement, "//actions/action", "disabledImage");
            ConvertObjectReference(instanceFile.DocumentElement, "//actions/action", "disabledImage", ObjClass.Image);
            // The name is converted while it is still called name, because the next line renames
            // it to value and later paths would no longer find it.
            ConvertAttributeNameReference(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "name");
            RenameAttribute(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "name", "value");
            // Children are renamed before their parent: renaming parameters first would break the
            // parameters/parameter path used here.
            RenameNodes(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "argument");
            RenameNodes(instanceFile.DocumentElement, "//actions/action/parameters", "arguments");
            // Must run before the rename below, which takes comboAction/action out of reach of
            // this path.
            ConvertObjectReference(instanceFile.DocumentElement, "//actions/comboAction/action", "gxobject", Guid.Empty);
            RenameNodes(instanceFile.DocumentElement, "//actions/comboAction/action", "actionInCombo");
            RenameAttribute(instanceFile.DocumentElement, "//actions/action", "Layout", "layout");
            // From here on, combo entries are addressed as actionInCombo, the name given two lines
            // above.
            RenameAttribute(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo", "Layout", "layout");
            ConvertAttributeNameReference(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "name");
            RenameAttribute(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "name", "value");
            RenameNodes(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "argument");
            RenameNodes(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters", "arguments");
            RenameAttribute(instanceFile.DocumentElement, "//actions/comboAction", "Layout", "layout");
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void CreateAttributeInFormAndWebComponentInFormFromPath(XmlElement currentNode, string path)
        {
            // Collects every node matching path under currentNode and creates one formSection
            // under the parent of the first match. WebComponent nodes get names, all originals are
            // removed, and the collected nodes are appended to the new section. With no match,
            // formSection stays null and nothing is moved.
            bool isFirstNode = true;
            int cTopCounter = 0;
            int cBottomCounter = 0;
            XmlNode formSection = null;

            System.Collections.Generic.List<XmlNode> listToMove = new System.Collections.Generic.List<XmlNode>();
            foreach (System.Xml.XmlNode childNode in currentNode.SelectNodes(path))
            {
                if (isFirstNode)
                {
                    formSection = childNode.OwnerDocument.CreateNode(XmlNodeType.Element, "formSection", childNode.OwnerDocument.NamespaceURI);
                    isFirstNode = false;
                    childNode.ParentNode.AppendChild(formSection);
                }
                // Every matched node needs a type attribute, and WebComponent nodes also need
                // layout; a missing one throws NullReferenceException.
                if (childNode.Attributes["type"].Value == "WebComponent")
                {
                    XmlAttribute nameAttribute = childNode.OwnerDocument.CreateAttribute("name");
                    childNode.Attributes.Append(nameAttribute);
                    if (childNode.Attributes["layout"].Value == "Top")
                    {
                        // The first Top component has no suffix and later ones are numbered from
                        // 1. Three Top components become WebComponentTop, WebComponentTop1 and
                        // WebComponentTop2. Bottom components use their own counter.
                        childNode.Attributes["name"].Value = "WebComponentTop" + (cTopCounter > 0 ? cTopCounter.ToString() : "");
                        cTopCounter++;
                    }
                    else
                    {
                        childNode.Attributes["name"].Value = "WebComponentBottom" + (cBottomCounter > 0 ? cBottomCounter.ToString() : "");
                        cBottomCounter++;
                    }
                }
                // The list keeps references to the nodes, so they can be attached again after
                // RemoveNodes takes the matches out of the tree.
                listToMove.Add(childNode);
            }

            RemoveNodes(currentNode, path);

            foreach (XmlNode xmlNode in listToMove)
                formSection.AppendChild(xmlNode);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ConvertComponentSectionAlignProperty(XmlElement documentElement, string xpath)
        {
            foreach (XmlElement node in documentElement.SelectNodes(xpath))
            {
                // Only an align that exists and equals "<default>" is replaced; explicit
                // alignments are kept.
                if (node.Attributes["align"] == null)
                    continue;
                if (node.Attributes["align"].Value != "<default>")
                    continue;
                // A Bottom layout gets Center; any other layout, including a missing-but-present
                // attribute value other than Bottom, gets the value written below. A node with
                // align but no layout attribute throws.
                if (node.Attributes["layout"].Value == "Bottom")
                    node.Attributes["align"].Value = "Center";
                else
                    node.Attributes["align"].Value = "Rigth";
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ConvertComponentSection(System.Xml.XmlDocument instanceFile)
        {
            // Parameter and domain references are converted before their attributes are renamed to
            // value and basedOn, so the conversions still find the old names.
            ConvertAttributeNameReference(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "name");
            RenameAttribute(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "name", "value");
            RenameNodes(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "argument");
            RenameNodes(instanceFile.DocumentElement, "//componentSection/parameters", "arguments");
            ConvertObjectReference(instanceFile.DocumentElement, "//componentSection/attributes/attribute", "domain", ObjClass.Domain);
            RenameAttribute(instanceFile.DocumentElement, "//componentSection/attributes/attribute", "domain", "basedOn");
            ConvertObjectReference(instanceFile.DocumentElement, "//componentSection", "gxobject", Guid.Empty);
            ConvertComponentSectionAlignProperty(instanceFile.DocumentElement, "//componentSection");

            // Each selection and each tab element gets its own formSection, holding only its
            // direct componentSection children.
            foreach (XmlElement topElement in instanceFile.SelectNodes("//selection"))
            {
                CreateAttributeInFormAndWebComponentInFormFromPath(topElement, "componentSection");
            }

            foreach (XmlElement xmlElement in instanceFile.SelectNodes("//tab"))
            {
                CreateAttributeInFormAndWebComponentInFormFromPath(xmlElement, "componentSection");
            }

            // These renames only match component sections already moved under a formSection.
            // Sections of any type not named here keep the componentSection name.
            RenameNodes(instanceFile.DocumentElement, "//formSection/componentSection[@type = \"WebComponent\"]", "webComponent");
            RenameNodes(instanceFile.DocumentElement, "//formSection/componentSection[@type = \"Attributes\" or @type = \"FreeStyleGrid\"]", "attributesSection");
        }
        
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ConvertReportAttributes(System.Xml.XmlDocument instanceFile)
        {
            // Each report must have a sibling modes element and paperType and orientation
            // attributes, or the lines below throw.
            foreach (XmlElement xmlElement in instanceFile.DocumentElement.SelectNodes("//report"))
            {
                XmlAttribute mode = xmlElement.OwnerDocument.CreateAttribute("paperType");
                XmlAttribute orientation = xmlElement.OwnerDocument.CreateAttribute("orientation");
                // The new attributes are appended empty and filled through the indexer on the next
                // lines, so they end up holding the report's values.
                xmlElement.ParentNode["modes"].Attributes.Append(mode);
                xmlElement.ParentNode["modes"].Attributes.Append(orientation);
                xmlElement.ParentNode["modes"].Attributes["paperType"].Value = xmlElement.Attributes["paperType"].Value;
                xmlElement.ParentNode["modes"].Attributes["orientation"].Value = xmlElement.Attributes["orientation"].Value;
                // When the report lists any reportAttribute, every existing attribute is first
                // marked WorkWithAndExport. This also guarantees that the UseIn attribute exists
                // before the loop below sets it to All.
                if (xmlElement.SelectNodes("reportAttribute").Count > 0)
                {
                    foreach (XmlNode reportAttribute in xmlElement.ParentNode.SelectNodes("attributes/attribute"))
                    {
                        XmlAttribute newAttribute = reportAttribute.OwnerDocument.CreateAttribute("UseIn");
                        reportAttribute.Attributes.Append(newAttribute);
                        reportAttribute.Attributes["UseIn"].Value = "WorkWithAndExport";
                    }
                }

                foreach (XmlElement reportAttribute in xmlElement.SelectNodes("reportAttribute"))
                {
                    bool found = false;
                    // A match needs a noSkip attribute and equal names after GetAttributeName on
                    // the report side and ResolveAttributeName with currentModel on the attribute
                    // side. Every matching attribute is set to All, not just the first.
                    foreach (XmlNode attribute in xmlElement.ParentNode.SelectNodes("attributes/attribute"))
                    {
                        if (attribute.Attributes["noSkip"] != null
                            && GetAttributeName(reportAttribute.Attributes["name"].Value) == ResolveAttributeName(attribute.Attributes["attribute"].Value, currentModel))
                        {
                            attribute.Attributes["UseIn"].Value = "All";
                            found = true;
                        }
                    }
                    // A report column with no match is added as a new attribute element used only
                    // in the report. It copies the name and description, which must both be
                    // present on the reportAttribute. EnsureTreeElement is then called on it with
                    // ObjClass.Attribute.
                    if (!found)
                    {
                        XmlElement newReportNode = xmlElement.OwnerDocument.CreateElement("attribute");
                        xmlElement.ParentNode["attributes"].AppendChild(newReportNode);
                        XmlAttribute attribute = newReportNode.OwnerDocument.CreateAttribute("attribute");
                        attribute.Value = reportAttribute.Attributes["name"].Value;
                        XmlAttribute description = newReportNode.OwnerDocument.CreateAttribute("description");
                        description.Value = reportAttribute.Attributes["description"].Value;
                        XmlAttribute UseIn = newReportNode.OwnerDocument.CreateAttribute("UseIn");
                        UseIn.Value = "Report";
                        newReportNode.Attributes.Append(UseIn);
                        newReportNode.Attributes.Append(attribute);
                        newReportNode.Attributes.Append(description);
                        EnsureTreeElement(newReportNode, "attribute", ObjClass.Attribute);
                    }
                }
            }
        }
    }
}
