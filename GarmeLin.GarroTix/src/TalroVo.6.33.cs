/*
 * Rewrites a pattern instance XML document in place, turning its action, component-section and
 * report markup into a different element and attribute layout. Each public method runs a fixed
 * sequence of inherited helper calls, each given an XPath. The order of those calls matters
 * because later XPaths use element names that earlier rename calls pass in.
 * ConvertReportAttributes also depends on the inherited currentModel field and on DestiniyAttName
 * for matching names.
 */
using Artech.Architecture.Common.Location;
using Artech.BLM._ExtraDataObsolete;
using Artech.Common.Collections;
using Artech.Common.Exceptions;
using Artech.Common.Helpers.Text;
using Artech.Common.Objects;
using Artech.Common.Services;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Layout;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.LayoutBuilder;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Services;
using Artech.Genexus.Common.Types;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Resolutions;
using GarmeLin.K2B.Common.Custom;
using Artech.Udm.Framework;
using Artech.Udm.Framework.Visitors;
using Artech.Udm.Framework.Visitors.Text;
using LanviRa.Utils;
using LanviRa.Utils.Extensions;
using System;
using System.Linq;
using System.Xml;

namespace GarmeLin.GarroTix
{
    /// <summary>
    /// Holds no state of its own; every method edits the XmlDocument or XmlElement it receives.
    /// </summary>
    internal class TalroVo : PatternImportHelper
    {
        /// <summary>
        /// Converts Actions and Combo Action from GenexusTransactionBase patter import file to match WWBase remaining properties names
        /// </summary>
        /// <param name="instanceFile">Pattern instance file</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ConvertActions(XmlDocument instanceFile)
        {
            // Only actions named Print, print, Excel or excel are passed here, and no attribute
            // name is given, unlike the parameter calls below.
            SetAttributesFromUpperParent(instanceFile.DocumentElement, "//actions/action[@name=\"Print\" or @name=\"print\" or @name=\"Excel\" or @name=\"excel\"]");
            SetAttributesToObject(instanceFile.DocumentElement, "//actions/action", "gxobject", Guid.Empty);
            // For each of image and disabledImage, ConvertImagesToReference runs before
            // SetAttributesToObject with ObjClass.Image on the same attribute name.
            ConvertImagesToReference(instanceFile.DocumentElement, "//actions/action", "image");
            SetAttributesToObject(instanceFile.DocumentElement, "//actions/action", "image", ObjClass.Image);
            ConvertImagesToReference(instanceFile.DocumentElement, "//actions/action", "disabledImage");
            SetAttributesToObject(instanceFile.DocumentElement, "//actions/action", "disabledImage", ObjClass.Image);
            // The parameter steps run child-first: the attribute rename at 48 and the element
            // rename at 49 still select by "parameters/parameter". The parent "parameters" is
            // renamed last at 50 because the earlier XPaths pass through it.
            SetAttributesFromUpperParent(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "name");
            RenameAttribute(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "name", "value");
            RenameChildNode(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "argument");
            RenameChildNode(instanceFile.DocumentElement, "//actions/action/parameters", "arguments");
            // gxobject is handled while the element is still named "action"; the XPaths at 54-58
            // select "actionInCombo" and so need the rename at 52 to have run first.
            SetAttributesToObject(instanceFile.DocumentElement, "//actions/comboAction/action", "gxobject", Guid.Empty);
            RenameChildNode(instanceFile.DocumentElement, "//actions/comboAction/action", "actionInCombo");
            RenameAttribute(instanceFile.DocumentElement, "//actions/action", "Layout", "layout");
            RenameAttribute(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo", "Layout", "layout");
            SetAttributesFromUpperParent(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "name");
            RenameAttribute(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "name", "value");
            RenameChildNode(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "argument");
            RenameChildNode(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters", "arguments");
            RenameAttribute(instanceFile.DocumentElement, "//actions/comboAction", "Layout", "layout");
        }
        
        /// <summary>
        /// Groups the nodes found by path under currentNode into one new formSection element,
        /// naming WebComponent nodes along the way. The formSection is made once, on the first
        /// match, and appended to that node's parent. Every matched node ends up in it, whatever
        /// its type. With no matches, formSectionNode stays null and the move loop at 98 has
        /// nothing to do.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void CreateAttributeInFormAndWebComponentInFormFromPath(XmlElement currentNode, string path)
        {
            bool flag = true;
            int topCounter = 0;
            int bottomCounter = 0;
            XmlNode formSectionNode = null;
            IBaseCollection<XmlNode> webComponentNodeList = new BaseCollection<XmlNode>();
            foreach (XmlNode node in currentNode.SelectNodes(path))
            {
                if (flag)
                {
                    formSectionNode = node.OwnerDocument.CreateNode(XmlNodeType.Element, "formSection", node.OwnerDocument.NamespaceURI);
                    flag = false;
                    node.ParentNode.AppendChild(formSectionNode);
                }
                // Each matched node needs a "type" attribute. WebComponent nodes with layout "Top"
                // are named WebComponentTop, WebComponentTop1, WebComponentTop2 and so on. Any
                // other layout value counts as bottom and gets WebComponentBottom,
                // WebComponentBottom1 and so on.
                if (node.Attribute("type").Value == "WebComponent")
                {
                    XmlAttribute nameAttribute = node.OwnerDocument.CreateAttribute("name");
                    node.Attributes.Append(nameAttribute);
                    if (node.Attribute("layout").Value == "Top")
                    {
                        node.Attribute("name").Value = "WebComponentTop" + (topCounter > 0 ? topCounter.ToString() : "");
                        topCounter++;
                    }
                    else
                    {
                        node.Attribute("name").Value = "WebComponentBottom" + (bottomCounter > 0 ? bottomCounter.ToString() : "");
                        bottomCounter++;
                    }
                }
                webComponentNodeList.Add(node);
            }

            // Runs while the nodes still sit at their original path, before they are moved into
            // formSection.
            SetAttributesFromUpperParent(currentNode, path);

            foreach (XmlNode wNode in webComponentNodeList)
            {
                // AppendChild on a node already in the tree moves it, so each node leaves its old
                // parent.
                formSectionNode.AppendChild(wNode);
            }
        }

        /// <summary>
        /// Only an align value of exactly "&lt;default&gt;" is replaced; a missing align or any
        /// other value is left as is. For example, layout="Bottom" gives "Center", while "Top" or
        /// any other layout gives "Right".
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ConvertComponentSectionAlignProperty(XmlElement documentElement, string xpath)
        {
            foreach (XmlElement node in documentElement.SelectNodes(xpath))
            {
                if (node.Attribute("align") == null)
                {
                    continue;
                }
                if (node.Attribute("align").Value != "<default>")
                {
                    continue;
                }
                if (node.Attribute("layout").Value == "Bottom")
                {
                    node.Attribute("align").Value = "Center";
                    continue;
                }
                node.Attribute("align").Value = "Right";
            }
        }

        /// <summary>
        /// The parameter block mirrors the one in ConvertActions, and domain is handled before
        /// being renamed to basedOn. Align is resolved before grouping, while the nodes are still
        /// reachable at "//componentSection".
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ConvertComponentSection(XmlDocument instanceFile)
        {
            SetAttributesFromUpperParent(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "name");
            RenameAttribute(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "name", "value");
            RenameChildNode(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "argument");
            RenameChildNode(instanceFile.DocumentElement, "//componentSection/parameters", "arguments");
            SetAttributesToObject(instanceFile.DocumentElement, "//componentSection/attributes/attribute", "domain", ObjClass.Domain);
            RenameAttribute(instanceFile.DocumentElement, "//componentSection/attributes/attribute", "domain", "basedOn");
            SetAttributesToObject(instanceFile.DocumentElement, "//componentSection", "gxobject", Guid.Empty);
            ConvertComponentSectionAlignProperty(instanceFile.DocumentElement, "//componentSection");

            // The path "componentSection" is relative, so only direct children of each selection
            // or tab element are grouped, and each parent gets its own formSection.
            foreach (XmlElement node in instanceFile.SelectNodes("//selection"))
            {
                CreateAttributeInFormAndWebComponentInFormFromPath(node, "componentSection");
            }
            foreach (XmlElement node in instanceFile.SelectNodes("//tab"))
            {
                CreateAttributeInFormAndWebComponentInFormFromPath(node, "componentSection");
            }

            // Only componentSection nodes moved under a formSection are renamed. Types other than
            // WebComponent, Attributes or FreeStyleGrid keep the name componentSection.
            RenameChildNode(instanceFile.DocumentElement, "//formSection/componentSection[@type = \"WebComponent\"]", "webComponent");
            RenameChildNode(instanceFile.DocumentElement, "//formSection/componentSection[@type = \"Attributes\" or @type = \"FreeStyleGrid\"]", "attributesSection");
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ConvertReportAttributes(XmlDocument instanceFile)
        {
            //  For each report element we will check its parent element and move the attributes upper.
            //<wwframework>
            //                            <reports>
            //                                <report name="reportTransactionName" paperType="A3" orientation="LANDSCAPE">
            //                                     <reportAttribute view="list" attribute="Encargado" name="transactionEncargadoName"/> -----> <attributes><attribute [..]UseIn="Report" view="list"/></attributes>
            //                                </report>
            //                            </reports>
            //</wwframework>
            //  Also If the UseIn attribute is not filled then its value will be changed to WorkWithAndExport, because if its value is empty It will not be display
            foreach (XmlElement node in instanceFile.DocumentElement.SelectNodes("//report"))
            {
                // Copies paperType and orientation from the report onto the "modes" sibling. Both
                // report attributes and that sibling must exist.
                XmlAttribute paperTypeAtt = node.OwnerDocument.CreateAttribute("paperType");
                XmlAttribute orientationAtt = node.OwnerDocument.CreateAttribute("orientation");
                node.ParentNode.SelectSingleNode("modes").Attributes.Append(paperTypeAtt);
                node.ParentNode.SelectSingleNode("modes").Attributes.Append(orientationAtt);
                node.ParentNode.SelectSingleNode("modes").Attribute("paperType").Value = node.Attribute("paperType").Value;
                node.ParentNode.SelectSingleNode("modes").Attribute("orientation").Value = node.Attribute("orientation").Value;
                // This reset runs before the matching loop below. Every existing attribute
                // therefore gets WorkWithAndExport first, and only the matched ones are then
                // raised to All at 188.
                if (node.SelectNodes("reportAttribute").Count > 0)
                {
                    foreach (XmlNode attNode in node.ParentNode.SelectNodes("attributes/attribute"))
                    {
                        XmlAttribute attUseInForParent = attNode.OwnerDocument.CreateAttribute("UseIn");
                        attNode.Attributes.Append(attUseInForParent);
                        attNode.Attribute("UseIn").Value = "WorkWithAndExport";
                    }
                }
                foreach (XmlElement reportAttributeNode in node.SelectNodes("reportAttribute")) //  For each attribute in the report
                {
                    bool found = false;
                    foreach (XmlNode att in node.ParentNode.SelectNodes("attributes/attribute"))
                    {
                        // A transaction attribute matches only if it has a noSkip attribute. The
                        // report name, mapped through DestiniyAttName, must also equal the
                        // attribute's name completed against currentModel. Every match is set to
                        // All, not just the first.
                        if (att.Attribute("noSkip") != null && this.DestiniyAttName(reportAttributeNode.Attribute("name").Value) == GetCompletedName(att.Attribute("attribute").Value, this.currentModel))
                        {
                            found = true;
                            att.Attribute("UseIn").Value = "All";
                        }
                    }
                    //If the attribute of reportAttribute doesnt exists in transaction, we add it to transaction attributes with its specific description and Add attribute to transaction attributes with UseIn = Report
                    if (found == false)
                    {
                        // Elements added here get only attribute, description and UseIn, with no
                        // noSkip. Later reportAttributes therefore never match them, and two
                        // reportAttributes with the same name each add their own element.
                        XmlElement newAttributesElem = (XmlElement)node.ParentNode.OwnerDocument.CreateNode(XmlNodeType.Element, "attribute", node.ParentNode.OwnerDocument.NamespaceURI);
                        node.ParentNode.SelectSingleNode("attributes").AppendChild(newAttributesElem);
                        XmlAttribute attribute = (XmlAttribute)newAttributesElem.OwnerDocument.CreateNode(XmlNodeType.Attribute, "attribute", newAttributesElem.OwnerDocument.NamespaceURI);
                        newAttributesElem.Attributes.SetNamedItem(attribute);
                        attribute.Value = reportAttributeNode.Attribute("name").Value;
                        XmlAttribute description = (XmlAttribute)newAttributesElem.OwnerDocument.CreateNode(XmlNodeType.Attribute, "description", newAttributesElem.OwnerDocument.NamespaceURI);
                        newAttributesElem.Attributes.SetNamedItem(description);
                        description.Value = reportAttributeNode.Attribute("description").Value;
                        XmlAttribute useIn = (XmlAttribute)newAttributesElem.OwnerDocument.CreateNode(XmlNodeType.Attribute, "UseIn", newAttributesElem.OwnerDocument.NamespaceURI);
                        newAttributesElem.Attributes.SetNamedItem(useIn);
                        useIn.Value = "Report";
                        // Appending an attribute that is already in the collection moves it to the
                        // end, leaving the final order UseIn, attribute, description.
                        newAttributesElem.Attributes.Append(useIn);
                        newAttributesElem.Attributes.Append(attribute);
                        newAttributesElem.Attributes.Append(description);
                        // We need to create the definitions of this new elements
                        SetAttributesToObject(newAttributesElem, "attribute", ObjClass.Attribute);
                    }
                }
            }
        }
    }
}
