/*
 * Rewrites pattern-instance XML in place through a chain of helper calls. Print and Excel actions
 * become Report and Export flags on a modes element. Link, selection, view, tab, attribute, order
 * and filter nodes have their attributes renamed or wrapped and their object references resolved
 * against the knowledge base. Within each method the order of the calls matters, because later
 * calls select nodes or attributes by the names that earlier calls produce.
 * PostConversionConvertLink replaces a web panel that cannot be resolved with _dummyWebPanelObject
 * and logs it.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Entities;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Entities;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Location;
using Artech.Udm.Framework;

using Artech.Packages.Patterns.Objects.PatternSupport;
using Artech.Packages.Patterns.Objects.PatternRedirection;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Custom;

namespace GarmeLin.GarroTix
{
    internal partial class TalroVo : PatternImportHelper
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertStandardActionPrintAndExcelToModes(XmlNode objectNode, bool isTabular)
        {
                XmlNode modesNode = null;
                bool hasExportAction = false, hasReportAction = false;
                string reportActionCondition = string.Empty, exportActionCondition = string.Empty;
                
                // Either value of isTabular takes the same steps: reuse the existing modes child
                // or create and append one, so modesNode is never null afterwards.
                if (isTabular)
                {
                    modesNode = objectNode.SelectSingleNode("modes");
                    if (modesNode == null)
                    {
                        modesNode = objectNode.OwnerDocument.CreateElement("modes");
                        objectNode.AppendChild(modesNode);
                    }
                }
                if (!isTabular)
                {
                     modesNode = objectNode.SelectSingleNode("modes");
                     if (modesNode == null)
                     {
                         modesNode = objectNode.OwnerDocument.CreateElement("modes");
                         objectNode.AppendChild(modesNode);
                     }
                }
                // Each action must have a name attribute, or the Value access throws. The names
                // are matched exactly and case-sensitively, so "excel" is ignored. If two actions
                // share a name, the later one's condition overwrites the earlier one's.
                foreach (XmlNode actionNode in objectNode.SelectNodes("actions/action"))
                {
                    if (actionNode.SelectSingleNode("@name").Value.Equals("Excel"))
                    {
                        hasExportAction = true;
                        if (actionNode.SelectSingleNode("@condition") != null)
                        {
                            exportActionCondition = (string)actionNode.SelectSingleNode("@condition").Value;
                        }
                    }
                    if (actionNode.SelectSingleNode("@name").Value.Equals("Print"))
                    {
                        hasReportAction = true;
                        if (actionNode.SelectSingleNode("@condition") != null)
                        {
                            reportActionCondition = (string)actionNode.SelectSingleNode("@condition").Value;
                        }
                    }
                }
                // Both modes are always written, so a missing action still produces an explicit
                // "False". For example, a single Print action with condition "A" yields
                // Report="<default>" ReportCondition="A" Export="False".
                AddStandardMode(modesNode, "Report", hasReportAction, reportActionCondition);
                AddStandardMode(modesNode, "Export", hasExportAction, exportActionCondition);

            }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddStandardMode(XmlNode modesNode, string mode, bool hasMode, string condition)
        {
            // Builds the mode attribute from the owner document so it can be appended to
            // modesNode. XmlAttributeCollection.Append replaces any existing attribute with the
            // same name, so running this twice leaves one attribute per mode.
            XmlAttribute modeAttribute, modeConditionAttribute;
            modeAttribute = (XmlAttribute)modesNode.OwnerDocument.CreateAttribute(mode);
            if (hasMode)
                modeAttribute.Value = "<default>";
            else
                modeAttribute.Value = "False";
            modesNode.Attributes.Append(modeAttribute);
            // An empty condition adds no "<mode>Condition" attribute at all, rather than an empty
            // one.
            if (condition != string.Empty)
            {
                modeConditionAttribute = (XmlAttribute)modesNode.OwnerDocument.CreateAttribute(mode+"Condition");
                modeConditionAttribute.Value = condition;
                modesNode.Attributes.Append(modeConditionAttribute);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertLink(XmlDocument instanceFile)
        {
            // The name attribute of each link parameter is handled before the "name"-to-"value"
            // call, and both run before the parameters are wrapped. Later calls therefore see
            // nodes in the shape earlier calls left them.
            ConvertAttribute(instanceFile, "//link/parameters/parameter", "name");
            ConvertAttribute(instanceFile, "//link/parameters/parameter", "name", "value");
            // Wraps the parameters as argument and arguments nodes only after their attributes are
            // converted, because the earlier calls select by the //link/parameters/parameter path.
            AddNodes(instanceFile, "//link/parameters/parameter", "argument");
            AddNodes(instanceFile, "//link/parameters", "arguments");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PostConversionConvertLink(XmlDocument instanceFile)
        {
			string logMessage;
            // Runs after the structural conversion, so every link is expected to carry a webpanel
            // attribute; a link without one throws here.
            foreach (XmlElement linkNode in instanceFile.SelectNodes("//link"))
            {
                // The lookup name is "H" followed by the EncodingDecodingName result for the
                // stored name, searched only among WebPanel objects in currentModel.
                if (KnowledgeBase.ResolveObject(currentModel, ObjClass.WebPanel, new QualifiedName("H" + EncodingDecodingName(linkNode.SelectSingleNode("@webpanel").Value).ToString())) == null)
                {
                    logMessage = "Link to web panel " + linkNode.SelectSingleNode("@webpanel").Value.ToString() + " doesn´t exist in Knowledge Base. Fix object name in converted instance";
					LogWarning(logMessage);
                    // The error is attached to the link's great-grandparent node, so a link must
                    // sit at least three levels below the document root.
                    LogInstanceError(linkNode.ParentNode.ParentNode.ParentNode, logMessage);
                    // Substitutes the dummy web panel so that the following
                    // ConvertPatternAttribute call has an object it can resolve.
                    linkNode.SelectSingleNode("@webpanel").Value = _dummyWebPanelObject.ToString();
                }
                ConvertPatternAttribute(linkNode, "webpanel", ObjClass.WebPanel);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertSelectionViewAndTabsParameters(XmlDocument instanceFile)
        {
            // For each of the selection, view and tab parameter sets, "basedOn" is resolved as a
            // Domain only after the "domain"/"basedOn" call has run.
            ConvertAttribute(instanceFile, "//selection/parameters/parameter", "domain", "basedOn");
            ConvertPatternAttribute(instanceFile, "//selection/parameters/parameter", "basedOn", ObjClass.Domain);
            ConvertAttribute(instanceFile, "//selection/parameters/parameter", "name");
            ConvertAttribute(instanceFile, "//view/parameters/parameter", "domain", "basedOn");
            ConvertPatternAttribute(instanceFile, "//view/parameters/parameter", "basedOn", ObjClass.Domain);
            ConvertAttribute(instanceFile, "//view/parameters/parameter", "name");
            ConvertAttribute(instanceFile, "//tab/parameters/parameter", "domain", "basedOn");
            ConvertPatternAttribute(instanceFile, "//tab/parameters/parameter", "basedOn", ObjClass.Domain);
            ConvertAttribute(instanceFile, "//tab/parameters/parameter", "name");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertAttributesAndVariables(XmlDocument instanceFile)
        {
            XmlAttribute loadValueAttribute;
            
            ConvertAttribute(instanceFile, "//attribute", "domain", "basedOn");
            ConvertPatternAttribute(instanceFile, "//attribute", "basedOn", ObjClass.Domain);
            // Only attribute nodes whose name begins with "&" are handed to AddNodes with
            // "variable". The loop below then visits the variable elements under attributes.
            AddNodes(instanceFile, "//attribute[starts-with(@name, \"&\")]", "variable");
            foreach (XmlNode attribNode in instanceFile.SelectNodes("//attributes/variable"))
            {
                if (((string)attribNode.SelectSingleNode("@name").Value).StartsWith("&"))
                {
                    // Strips the single leading "&", so "&Total" becomes "Total".
                    attribNode.SelectSingleNode("@name").Value = ((string)attribNode.SelectSingleNode("@name").Value).Substring(1);
                }
                // A non-empty value is copied into onLoadValue. A missing or empty value adds
                // nothing.
                if (attribNode.SelectSingleNode("@value") != null && !string.IsNullOrEmpty((string)attribNode.SelectSingleNode("@value").Value))
                {  
                    loadValueAttribute = attribNode.OwnerDocument.CreateAttribute("onLoadValue");
                    loadValueAttribute.Value = (string)attribNode.SelectSingleNode("@value").Value;
                    attribNode.Attributes.Append(loadValueAttribute);
                }
            }
            // Runs after the variable handling, so the "name"/"attribute" conversion and the
            // Attribute resolution act on the remaining //attribute nodes.
            ConvertAttribute(instanceFile, "//attribute", "name", "attribute");
            ConvertPatternAttribute(instanceFile, "//attribute", "attribute", ObjClass.Attribute);
            // Uses the stripped variable names together with basedOn.
            FixVariableBasedOnProperty(instanceFile.DocumentElement, "//attributes/variable", "name", "basedOn");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertOrderAttributes(XmlDocument instanceFile)
        {
            // Resolves the attribute reference before wrapping, while the //orderAttribute path
            // still matches.
            ConvertAttribute(instanceFile, "//orderAttribute", "name", "attribute");
            ConvertPatternAttribute(instanceFile, "//orderAttribute", "attribute", ObjClass.Attribute);
            AddNodes(instanceFile, "//order/orderAttribute", "attribute");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertFilters(XmlDocument instanceFile)
        {
            XmlAttribute attr;
            
            // Every filterAttribute must carry saveState, name and Enable attributes, or the Value
            // access throws.
            foreach (XmlNode filterAttributeNode in instanceFile.SelectNodes("//filterAttribute"))
            {
                // Both the "<default>" and "<defautl>" spellings are set to "True". Any other
                // value is kept unchanged.
                if ((string)filterAttributeNode.SelectSingleNode("@saveState").Value == "<default>")
                {
                    filterAttributeNode.SelectSingleNode("@saveState").Value = "True";
                }
                if ((string)filterAttributeNode.SelectSingleNode("@saveState").Value == "<defautl>")
                {
                    filterAttributeNode.SelectSingleNode("@saveState").Value = "True";
                }
                filterAttributeNode.SelectSingleNode("@name").Value = EncodingDecodingName(filterAttributeNode.SelectSingleNode("@name").Value);
                // The comparison ignores case, so "False" or "FALSE" adds readOnly="True". "0" or
                // an empty value adds nothing.
                if (((string)filterAttributeNode.SelectSingleNode("@Enable").Value).ToLower() == "false")
                {
                    attr = filterAttributeNode.OwnerDocument.CreateAttribute("readOnly");
                    attr.Value = "True";
                    filterAttributeNode.Attributes.Append(attr);
                }
                // Control info is converted per node inside the loop, before the domain/basedOn
                // calls below run across the whole document.
                ConvertFilterControlInfo(filterAttributeNode);
            }
            ConvertAttribute(instanceFile, "//filterAttribute", "domain", "basedOn");
            ConvertPatternAttribute(instanceFile, "//filterAttribute", "basedOn", ObjClass.Domain);
            FixVariableBasedOnProperty(instanceFile.DocumentElement, "//filter/filterAttributes/filterAttribute", "name", "basedOn");
            // The filterAttributes container is wrapped last, after every call that selects by its
            // current path.
            AddNodes(instanceFile, "//filter/filterAttributes", "attributes");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertFilterControlInfo(XmlNode filterAttributeNode)
        {
            XmlElement controlInfoNode;
            controlInfoNode = (XmlElement)filterAttributeNode.SelectSingleNode("controlInfo");
            // A filter without a controlInfo child is left unchanged.
            if ((XmlElement)filterAttributeNode.SelectSingleNode("controlInfo") != null)
            {
                // itemValues is processed with "itemValue" before the itemValue and
                // itemDescription references are resolved as Attribute objects.
                AddNodes(controlInfoNode, "itemValues", "itemValue");
                ConvertPatternAttribute(controlInfoNode, "itemValue", ObjClass.Attribute);
                ConvertPatternAttribute(controlInfoNode, "itemDescription", ObjClass.Attribute);
            }
            
        }
    }
}
