/*
 * Reshapes the XML of a pattern instance in place: its actions, its component sections and its
 * report settings. ConvertActions and ConvertComponentSection each run a fixed chain of
 * XPath-driven helper calls over the whole document. ConvertComponentSection also calls the align
 * conversion, and then, for every selection and tab element, the routine that gathers component
 * sections into a new formSection. ConvertReportAttributes copies paper settings from each report
 * element onto its sibling modes element and merges report attributes into the sibling attributes
 * list, giving each a UseIn value. Within each method the order of steps matters, because later
 * XPaths name elements that earlier steps produce.
 */
using System;
using System.Runtime.CompilerServices;
using System.Xml;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Custom;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Collections;
using System.Xml.Serialization;
using Artech.Architecture.Common.Objects.Properties;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.Common.Descriptors;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common;
using Artech.Architecture.UI.Framework.Packages;
using Artech.Architecture.UI.Framework.Controls;
using System.Windows.Forms;
using Artech.Architecture.UI.Framework.Services.Actions;
using Artech.Architecture.UI.Framework.UIBridge;
using Artech.Genexus.Common.Parts;
using Artech.Architecture.UI.Framework.Composition;
using Artech.Architecture.Common.Objects.Roles;
using Artech.Packages.Patterns.Versioning;
using Artech.Architecture.Common.Helpers;
using Artech.Genexus.Common.Parts.SDT;
using s = Artech.Packages.Patterns;
using Artech.Architecture.Common.Exceptions;
using Artech.Udm.Framework;
using Artech.Packages.Patterns.UIObjects;
using Artech.Genexus.Common.Entities.APIObjects;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Artech.Packages.Patterns.UI;
using Artech.Genexus.Common.Parts.SubTypeGroup;
using Artech.Genexus.Common.Parts.Condition;
using LanviRa.Utils;
using Artech.Genexus.Common.Services;
using Jalnora.SELDAZO.Common;
using Artech.Architecture.UI.Framework.Search;
using Artech.GXplorer.Common.CommonObjects;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Architecture.Common.Icons;
using Artech.Architecture.Common.Events;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.GXplorer.Common;
using Artech.Architecture.Common.Storage;
using Artech.Architecture.Common.ForeignKeys;
using Artech.Architecture.Common.Entities;
using Artech.Genexus.Common.Parts.Dynamic;
using LanviRa.Resources;
using SELDAZO.Packages.Editors.UI;
using Artech.Packages.Patterns.Custom.PatternElements;
using Artech.Common.Collections;
using Artech.Common.Framework.Transactions;
using GarmeLin.K2B.Common;

namespace GarmeLin.GarroTix
{
    internal partial class TalroVo : PatternImportHelper
    {
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public void ConvertActions(XmlDocument instanceFile)
        {
            // Export action
            AddElementRef(instanceFile.DocumentElement, "//actions/action[@name=\"Print\" or @name=\"print\" or @name=\"Excel\" or @name=\"excel\"]");

            SetGXObjectAttribute(instanceFile.DocumentElement, "//actions/action", "gxobject", Guid.Empty);

            ConvertImagesToReference(instanceFile.DocumentElement, "//actions/action", "image");
            SetGXObjectAttribute(instanceFile.DocumentElement, "//actions/action", "image", ObjClass.Image);
            ConvertImagesToReference(instanceFile.DocumentElement, "//actions/action", "disabledImage");
            SetGXObjectAttribute(instanceFile.DocumentElement, "//actions/action", "disabledImage", ObjClass.Image);

            // In each parameters chain the parameter-level calls come before the call on the
            // parameters element above them, because the child XPaths still go through parameters.
            ConvertParameterName(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "name");
            SetAttrValue(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "name", "value");
            AddElementRef(instanceFile.DocumentElement, "//actions/action/parameters/parameter", "argument");
            AddElementRef(instanceFile.DocumentElement, "//actions/action/parameters", "arguments");

            // The gxobject step on combo actions has to run before the actionInCombo call, since
            // its XPath addresses the element as action.
            SetGXObjectAttribute(instanceFile.DocumentElement, "//actions/comboAction/action", "gxobject", Guid.Empty);
            AddElementRef(instanceFile.DocumentElement, "//actions/comboAction/action", "actionInCombo");

            // Both action and combo layouts are renamed from "Layout" to "layout". The combo XPath
            // uses the element name actionInCombo.
            SetAttrValue(instanceFile.DocumentElement, "//actions/action", "Layout", "layout");
            SetAttrValue(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo", "Layout", "layout");

            // These steps select actionInCombo, so they only find elements once the actionInCombo
            // call above has run.
            ConvertParameterName(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "name");
            SetAttrValue(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "name", "value");
            AddElementRef(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters/parameter", "argument");
            AddElementRef(instanceFile.DocumentElement, "//actions/comboAction/actionInCombo/parameters", "arguments");

            // The comboAction element's own Layout is handled last, after every step on its
            // children.
            SetAttrValue(instanceFile.DocumentElement, "//actions/comboAction", "Layout", "layout");
        }


        /// <summary>
        /// Gathers the elements matched by path under currentNode into one new formSection element,
        /// naming each WebComponent by its layout and a running count. Every match needs a type
        /// attribute, and each WebComponent needs a layout attribute; otherwise GetNamedItem
        /// returns null and reading Value throws NullReferenceException. With no match, no
        /// formSection is created and nothing is moved.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public void CreateAttributeInFormAndWebComponentInFormFromPath(XmlElement currentNode, string path)
        {
            // Only marks the first pass of the loop, so the section is made once, on the first
            // matched node, and appended to that node's parent.
            bool insideTopTab = true;
            int countTops = 0;
            int countBottoms = 0;
            XmlNode formSection = null;
            IBaseCollection<XmlNode> nodesNotUsedInSwitch = new BaseCollection<XmlNode>();
            foreach (XmlNode node in currentNode.SelectNodes(path))
            {
                if (insideTopTab)
                {
                    formSection = node.OwnerDocument.CreateNode(XmlNodeType.Element, "formSection", node.OwnerDocument.NamespaceURI);
                    insideTopTab = false;
                    node.ParentNode.AppendChild(formSection);
                }

                if (node.Attributes.GetNamedItem("type").Value == "WebComponent")
                {
                    // SetNamedItem replaces any name attribute the node already had with this
                    // empty one, which is then filled below.
                    XmlAttribute nameAttr = node.OwnerDocument.CreateAttribute("name");
                    node.Attributes.SetNamedItem(nameAttr);
                    // Any layout other than "Top" counts as bottom. Example: matches laid out Top,
                    // Bottom, Top, Top are named WebComponentTop, WebComponentBottom,
                    // WebComponentTop1, WebComponentTop2, so the first of each kind carries no
                    // number.
                    if (node.Attributes.GetNamedItem("layout").Value == "Top")
                    {
                        node.Attributes.GetNamedItem("name").Value = "WebComponentTop" + (countTops > 0 ? countTops.ToString() : "");
                        countTops++;
                    }
                    else
                    {
                        node.Attributes.GetNamedItem("name").Value = "WebComponentBottom" + (countBottoms > 0 ? countBottoms.ToString() : "");
                        countBottoms++;
                    }
                }
                // Every match is collected, not only web components, so attribute sections move
                // into the formSection too.
                nodesNotUsedInSwitch.Add(node);
            }
            // AddElementRef sees the matches while they still sit at their original place under
            // currentNode, before any is moved.
            AddElementRef(currentNode, path);

            // AppendChild on a node already in the tree first removes it from its old parent, so
            // this moves each match into formSection in match order.
            foreach (XmlNode xmlNode in nodesNotUsedInSwitch)
            {
                formSection.AppendChild(xmlNode);
            }
        }

        /// <summary>
        /// Replaces the "&lt;default&gt;" placeholder in align with a concrete value chosen from
        /// layout: Bottom gives Center, and any other layout, Top included, gives Right. Elements
        /// without align, or with any other align value, are left alone. A "&lt;default&gt;"
        /// element without a layout attribute throws NullReferenceException.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public void ConvertComponentSectionAlignProperty(XmlElement documentElement, string xpath)
        {
            foreach (XmlElement element in documentElement.SelectNodes(xpath))
            {
                if (element.Attributes.GetNamedItem("align") != null && element.Attributes.GetNamedItem("align").Value == "<default>")
                {
                    switch (element.Attributes.GetNamedItem("layout").Value)
                    {
                        case "Bottom":
                            element.Attributes.GetNamedItem("align").Value = "Center";
                            break;
                        default:
                            element.Attributes.GetNamedItem("align").Value = "Right";
                            break;
                    }

                }
            }
        }

        /// <summary>
        /// Runs the parameter and attribute conversions, then the align conversion, then the
        /// grouping into formSection, and last the two calls that need that grouping.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public void ConvertComponentSection(XmlDocument instanceFile)
        {
            ConvertParameterName(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "name");
            SetAttrValue(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "name", "value");
            AddElementRef(instanceFile.DocumentElement, "//componentSection/parameters/parameter", "argument");
            AddElementRef(instanceFile.DocumentElement, "//componentSection/parameters", "arguments");
            SetGXObjectAttribute(instanceFile.DocumentElement, "//componentSection/attributes/attribute", "domain", ObjClass.Domain);
            SetAttrValue(instanceFile.DocumentElement, "//componentSection/attributes/attribute", "domain", "basedOn");
            SetGXObjectAttribute(instanceFile.DocumentElement, "//componentSection", "gxobject", Guid.Empty);
            ConvertComponentSectionAlignProperty(instanceFile.DocumentElement, "//componentSection");

            // Each selection and each tab gets its own formSection holding its direct
            // componentSection children; sections outside a selection or tab are never grouped.
            foreach (XmlElement selection in instanceFile.SelectNodes("//selection"))
            {
                CreateAttributeInFormAndWebComponentInFormFromPath(selection, "componentSection");
            }

            foreach (XmlElement selection in instanceFile.SelectNodes("//tab"))
            {
                CreateAttributeInFormAndWebComponentInFormFromPath(selection, "componentSection");
            }

            // These XPaths only match sections already moved into a formSection by the loops
            // above, so they must follow them. A type other than WebComponent, Attributes or
            // FreeStyleGrid is matched by neither call.
            AddElementRef(instanceFile.DocumentElement, "//formSection/componentSection[@type = \"WebComponent\"]", "webComponent");
            AddElementRef(instanceFile.DocumentElement, "//formSection/componentSection[@type = \"Attributes\" or @type = \"FreeStyleGrid\"]", "attributesSection");
        }

        /// <summary>
        /// For each report element, copies its paperType and orientation onto the sibling modes
        /// element, then merges its reportAttribute children into the sibling attributes list. The
        /// report's parent must have a modes child, and the report must carry both attributes, or a
        /// NullReferenceException follows. A new entry also needs an attributes child.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public void ConvertReportAttributes(XmlDocument instanceFile)
        {
            foreach (XmlElement reportTab in instanceFile.DocumentElement.SelectNodes("//report"))
            {
                XmlAttribute paperTypeAttr = reportTab.OwnerDocument.CreateAttribute("paperType");
                XmlAttribute orientationAttr = reportTab.OwnerDocument.CreateAttribute("orientation");

                // SetNamedItem replaces any same-named attribute already on modes, so the report's
                // values take its place.
                reportTab.ParentNode.SelectSingleNode("modes").Attributes.SetNamedItem(paperTypeAttr);
                reportTab.ParentNode.SelectSingleNode("modes").Attributes.SetNamedItem(orientationAttr);

                reportTab.ParentNode.SelectSingleNode("modes").Attributes.GetNamedItem("paperType").Value = reportTab.Attributes.GetNamedItem("paperType").Value;
                reportTab.ParentNode.SelectSingleNode("modes").Attributes.GetNamedItem("orientation").Value = reportTab.Attributes.GetNamedItem("orientation").Value;

                // Only when the report lists attributes are all existing entries marked
                // WorkWithAndExport. This also ensures every entry has UseIn before the loop below
                // sets it to All.
                if (reportTab.SelectNodes("reportAttribute").Count > 0)
                {
                    foreach (XmlNode riAttr in reportTab.ParentNode.SelectNodes("attributes/attribute"))
                    {
                        XmlAttribute reportInformationUseIn = riAttr.OwnerDocument.CreateAttribute("UseIn");
                        riAttr.Attributes.SetNamedItem(reportInformationUseIn);
                        riAttr.Attributes.GetNamedItem("UseIn").Value = "WorkWithAndExport";
                    }
                }

                foreach (XmlElement ra in reportTab.SelectNodes("reportAttribute"))
                {
                    bool found = false;
                    foreach (XmlNode attr in reportTab.ParentNode.SelectNodes("attributes/attribute"))
                    {
                        // Entries without noSkip are never matched, so they keep
                        // WorkWithAndExport.
                        if (attr.Attributes.GetNamedItem("noSkip") == null)
                            continue;

                        // Names are compared after full-name conversion: the inherited
                        // GetAttributeFullName on the report side, and AttributeHelper with
                        // currentModel on the list side. Every matching entry is set to All, not
                        // only the first.
                        if (GetAttributeFullName(ra.Attributes.GetNamedItem("name").Value) == AttributeHelper.GetAttributeFullName(attr.Attributes.GetNamedItem("attribute").Value, currentModel))
                        {
                            attr.Attributes.GetNamedItem("UseIn").Value = "All";
                            found = true;
                        }
                    }

                    // Example: with reportAttributes X and Y and a list holding X with noSkip, X
                    // is set to All, a new entry for Y is appended with UseIn Report, and the rest
                    // stay WorkWithAndExport. New entries lack noSkip, so a repeated name adds a
                    // second entry.
                    if (!found)
                    {
                        XmlElement newNode = reportTab.OwnerDocument.CreateElement("attribute");
                        reportTab.ParentNode.SelectSingleNode("attributes").AppendChild(newNode);
                        XmlAttribute attribute = newNode.OwnerDocument.CreateAttribute("attribute");
                        attribute.Value = ra.Attributes.GetNamedItem("name").Value;

                        XmlAttribute description = newNode.OwnerDocument.CreateAttribute("description");
                        description.Value = ra.Attributes.GetNamedItem("description").Value;

                        XmlAttribute useIn = newNode.OwnerDocument.CreateAttribute("UseIn");
                        useIn.Value = "Report";

                        newNode.Attributes.SetNamedItem(useIn);
                        newNode.Attributes.SetNamedItem(attribute);
                        newNode.Attributes.SetNamedItem(description);
                        SetGXObjectAttribute(newNode, "attribute", ObjClass.Attribute);
                    }
                }
            }
        }
    }
}
