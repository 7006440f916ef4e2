/*
 * Converts an XML pattern instance document in place, one section per public method.
 * ConvertStandardActionPrintAndExcelToModes reads the Excel and Print actions under a node and
 * records them on a "modes" element through AddStandardMode. The other Convert methods run fixed
 * sequences of the inherited Fix helpers over XPath selections for links, selection, view and tab
 * parameters, attributes and variables, order attributes and filters. PostConversionConvertLink
 * looks up each link's web panel in the inherited currentModel and falls back to
 * _dummyWebPanelObject when none is found.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Xml;
using System.Xml.Xsl;

using Artech.Common.Helpers.Encoding;
using Artech.Architecture.Common.Exceptions;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Entities;
using Artech.Architecture.Language.Services;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.Consts.UI;
using Artech.Genexus.Common.Parts.UI;
using CSharpModelCore = Artech.Architecture.Language.Services.ModelGeneration.CSharp;

using GarmeLin.K2B.Common;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Services;

namespace GarmeLin.GarroTix
{
        internal class TalroVo : PatternImportHelper
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void ConvertStandardActionPrintAndExcelToModes(XmlNode objectNode, bool isTabular)
            {
                // These defaults mean that with no Excel or Print action, both modes end up
                // "False" and no condition attributes are written.
                XmlNode modesNode = null;
                bool hasExcel = false, hasReport=false;
                string reportCondition = string.Empty, excelCondition = string.Empty;

                // Both branches run the same query, so isTabular does not change the result here.
                if (!isTabular)
                {
                    //Level Object
                    modesNode = objectNode.SelectSingleNode("modes");
                }
                else
                {
                    //Views & Tabs
                    modesNode = objectNode.SelectSingleNode("modes");
                }

                // A new "modes" element is appended only when none exists, so a later call on the
                // same node reuses it.
                if (modesNode == null)
                {
                    modesNode = objectNode.OwnerDocument.CreateElement("modes");
                    objectNode.AppendChild(modesNode);
                }

                // Each action must carry a "name" attribute; if it is missing, the indexer returns
                // null and reading Value throws a NullReferenceException.
                IEnumerator standardActionItemEnumerator = objectNode.SelectNodes("actions/action").GetEnumerator();

                while (standardActionItemEnumerator.MoveNext())
                {
                    XmlNode standardActionItemNode = (XmlNode)standardActionItemEnumerator.Current;
                    // When several actions share a name, the last one's condition wins, but the
                    // has-flag stays true.
                    if (standardActionItemNode.Attributes["name"].Value == "Excel")
                    {
                        hasExcel = true;
                        if (standardActionItemNode.Attributes["condition"] != null)
                            excelCondition = standardActionItemNode.Attributes["condition"].Value;
                    }
                    else if (standardActionItemNode.Attributes["name"].Value == "Print")
                    {
                        hasReport = true;
                        if (standardActionItemNode.Attributes["condition"] != null)
                            reportCondition = standardActionItemNode.Attributes["condition"].Value;
                    }
                }
                // Example: one Print action with condition "&x>0" and no Excel action gives
                // Report="<default>", ReportCondition="&x>0" and Export="False", with no
                // ExportCondition.
                AddStandardMode(modesNode, "Report", hasReport, reportCondition);
                AddStandardMode(modesNode, "Export", hasExcel, excelCondition);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void AddStandardMode(XmlNode modesNode, string mode, bool hasMode, string condition)
            {
                XmlAttribute attributeElement = null, conditionAttrib;

                // The attribute name is the mode itself, for example "Report" or "Export".
                attributeElement = modesNode.OwnerDocument.CreateAttribute(mode);

                if (hasMode)
                    attributeElement.InnerText = "<default>";
                else
                    attributeElement.InnerText = "False";

                // XmlAttributeCollection.Append replaces any attribute of the same name that is
                // already there, so repeated calls overwrite rather than duplicate.
                modesNode.Attributes.Append(attributeElement);

                // An empty condition writes no "<mode>Condition" attribute at all. This holds even
                // when the mode is enabled.
                if (condition != string.Empty)
                {
                    conditionAttrib = modesNode.OwnerDocument.CreateAttribute(mode + "Condition");
                    conditionAttrib.InnerText = condition;
                    modesNode.Attributes.Append(conditionAttrib);
                }
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void ConvertLink(XmlDocument instanceFile)
            {
                // All four fixes run over every link parameter anywhere in the document, because
                // the XPath begins with "//". The last call works on the "arguments" attribute of
                // the parameters element rather than on each parameter.
                this.FixVariableBasedOnProperty(instanceFile.DocumentElement, "//link/parameters/parameter", "name");
                this.FixObjectNameReference(instanceFile.DocumentElement, "//link/parameters/parameter", "name", "value");
                this.FixVariableNameReference(instanceFile.DocumentElement, "//link/parameters/parameter", "argument");
                this.FixVariableNameReference(instanceFile.DocumentElement, "//link/parameters", "arguments");
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void PostConversionConvertLink(XmlDocument instanceFile)
            {
                string errorMessage;
                // Every "//link" element needs a "webpanel" attribute; a missing one throws when
                // its Value is read.
                IEnumerator linkItemEnumerator = instanceFile.SelectNodes("//link").GetEnumerator();

                while (linkItemEnumerator.MoveNext())
                {
                    XmlElement linkItemNode = (XmlElement)linkItemEnumerator.Current;

                    // The lookup name is "H" followed by the web panel value after
                    // CleanNonAlphanumericCharacters. Only a null result from the model triggers
                    // the fallback.
                    if (this.currentModel.Objects.Get(Jalnora.Genexus.Common.ObjClass.WebPanel, new QualifiedName((string)("H" + this.CleanNonAlphanumericCharacters(linkItemNode.Attributes["webpanel"].Value.ToString())))) == null)
                    {
                        errorMessage = "Link to web panel " + linkItemNode.Attributes["webpanel"].Value.ToString() + " doesn´t exist in Knowledge Base. Fix object name in converted instance";

                        LogWarning(errorMessage);
                        // The error is logged against the link's great-grandparent node, so the
                        // link must be nested at least three levels deep.
                        LogInstanceError(linkItemNode.ParentNode.ParentNode.ParentNode, errorMessage);
                        // The missing name is replaced by the dummy object's name before the
                        // reference fix below runs. That fix therefore always runs, on either the
                        // original or the substituted name.
                        linkItemNode.Attributes["webpanel"].Value = _dummyWebPanelObject.Name;
                    }

                    this.FixObjectNameReference(linkItemNode, "webpanel", Jalnora.Genexus.Common.ObjClass.WebPanel);
                }
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void ConvertSelectionViewAndTabsParameters(XmlDocument instanceFile)
            {
                // The same three steps repeat for selection, view and tab parameters. The "domain"
                // call comes first so that the following "basedOn" call sees the attribute it
                // names.
                this.FixObjectNameReference(instanceFile.DocumentElement, "//selection/parameters/parameter", "domain", "basedOn");
                this.FixObjectNameReference(instanceFile.DocumentElement, "//selection/parameters/parameter", "basedOn", Jalnora.Genexus.Common.ObjClass.Domain);
                this.FixVariableBasedOnProperty(instanceFile.DocumentElement, "//selection/parameters/parameter", "name");
                this.FixObjectNameReference(instanceFile.DocumentElement, "//view/parameters/parameter", "domain", "basedOn");
                this.FixObjectNameReference(instanceFile.DocumentElement, "//view/parameters/parameter", "basedOn", Jalnora.Genexus.Common.ObjClass.Domain);
                this.FixVariableBasedOnProperty(instanceFile.DocumentElement, "//view/parameters/parameter", "name");
                this.FixObjectNameReference(instanceFile.DocumentElement, "//tab/parameters/parameter", "domain", "basedOn");
                this.FixObjectNameReference(instanceFile.DocumentElement, "//tab/parameters/parameter", "basedOn", Jalnora.Genexus.Common.ObjClass.Domain);
                this.FixVariableBasedOnProperty(instanceFile.DocumentElement, "//tab/parameters/parameter", "name");
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void ConvertAttributesAndVariables(XmlDocument instanceFile)
            {
                XmlAttribute forSetValueNode;

                // The same domain-then-basedOn ordering as for parameters, applied to every
                // "//attribute" element.
                this.FixObjectNameReference(instanceFile.DocumentElement, "//attribute", "domain", "basedOn");
                this.FixObjectNameReference(instanceFile.DocumentElement, "//attribute", "basedOn", Jalnora.Genexus.Common.ObjClass.Domain);

                // Only attributes whose name starts with "&" are treated as variable references.
                this.FixVariableNameReference(instanceFile.DocumentElement, "//attribute[starts-with(@name, \"&\")]", "variable");

                IEnumerator variableNodeEnumerator = instanceFile.DocumentElement.SelectNodes("//attributes/variable").GetEnumerator();
                while (variableNodeEnumerator.MoveNext())
                {
                    XmlNode variableNode = (XmlNode)variableNodeEnumerator.Current;
                    // A leading "&" is stripped, so "&Foo" becomes "Foo". Names without it are
                    // left as they are.
                    if (variableNode.Attributes["name"].Value.StartsWith("&")) 
                    {
                        variableNode.Attributes["name"].Value = variableNode.Attributes["name"].Value.Substring(1);
                    }
                    // A non-empty "value" is copied into a new "onLoadValue" attribute, and
                    // "value" itself is kept. An absent or empty value adds nothing.
                    if (variableNode.Attributes["value"] != null && !string.IsNullOrEmpty(variableNode.Attributes["value"].Value))
                    {
                        forSetValueNode = variableNode.OwnerDocument.CreateAttribute("onLoadValue");
                        forSetValueNode.InnerText = variableNode.Attributes["value"].Value;
                        variableNode.Attributes.Append(forSetValueNode);
                    }
                };

                // Runs after the variable loop, so attribute-name fixes see the variable names
                // after the "&" has been stripped.
                this.FixObjectNameReference(instanceFile.DocumentElement, "//attribute", "name", "attribute");
                this.FixObjectNameReference(instanceFile.DocumentElement, "//attribute", "attribute", Jalnora.Genexus.Common.ObjClass.Attribute);

                // Uses the four-argument overload with "basedOn", unlike the three-argument calls
                // used for parameters.
                FixVariableBasedOnProperty((XmlElement)instanceFile.DocumentElement, "//attributes/variable", "name", "basedOn");
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void ConvertOrderAttributes(XmlDocument instanceFile)
            {
                // The name is mapped to "attribute" first and then resolved as an Attribute
                // object. The last call applies only to orderAttribute elements directly under an
                // order element.
                this.FixObjectNameReference(instanceFile.DocumentElement, "//orderAttribute", "name", "attribute");
                this.FixObjectNameReference(instanceFile.DocumentElement, "//orderAttribute", "attribute", Jalnora.Genexus.Common.ObjClass.Attribute);
                this.FixVariableNameReference(instanceFile.DocumentElement, "//order/orderAttribute", "attribute");
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void ConvertFilters(XmlDocument instanceFile)
            {
                XmlAttribute filterEnableAttributeNode;

                // Each filterAttribute must carry "saveState", "name" and "Enable" attributes; any
                // of them missing throws when its Value is read.
                IEnumerator filterAttributeNodeEnumerator = instanceFile.DocumentElement.SelectNodes("//filterAttribute").GetEnumerator();

                while (filterAttributeNodeEnumerator.MoveNext())
                {
                    XmlNode filterAttributeNode = (XmlNode)filterAttributeNodeEnumerator.Current;

                    //Backward-compatibility with KB prior to GX9 U3.
                    //if saveState == <default> then set to True
                    if (filterAttributeNode.Attributes["saveState"].Value == "<default>")
                        filterAttributeNode.Attributes["saveState"].Value = "True";
                    // This second literal is checked as well, and it is also mapped to "True".
                    if (filterAttributeNode.Attributes["saveState"].Value == "<defautl>")
                        filterAttributeNode.Attributes["saveState"].Value = "True";

                    // The name is cleaned before the domain, basedOn and variable fixes that run
                    // after the loop.
                    filterAttributeNode.Attributes["name"].Value = this.CleanNonAlphanumericCharacters(filterAttributeNode.Attributes["name"].Value);

                    //Check if "Enable" == false
                    String enableValue = filterAttributeNode.Attributes["Enable"].Value.ToLower();
                    // The comparison ignores case through ToLower, so "False" or "FALSE" also adds
                    // readOnly="True". Any other value adds nothing.
                    if (enableValue == "false")
                    {
                        filterEnableAttributeNode = filterAttributeNode.OwnerDocument.CreateAttribute("readOnly");
                        filterEnableAttributeNode.InnerText = "True";
                        filterAttributeNode.Attributes.Append(filterEnableAttributeNode);
                    }

                    // Control info is converted per filter inside the loop, before the
                    // document-wide domain and basedOn fixes.
                    this.ConvertFilterControlInfo(filterAttributeNode);
                }
                this.FixObjectNameReference(instanceFile.DocumentElement, "//filterAttribute", "domain", "basedOn");
                this.FixObjectNameReference(instanceFile.DocumentElement, "//filterAttribute", "basedOn", Jalnora.Genexus.Common.ObjClass.Domain);
                // The variable basedOn fix is limited to filterAttributes under
                // filter/filterAttributes, while the domain fixes above match any filterAttribute.
                FixVariableBasedOnProperty((XmlElement)instanceFile.DocumentElement, "//filter/filterAttributes/filterAttribute", "name", "basedOn");
                this.FixVariableNameReference(instanceFile.DocumentElement, "//filter/filterAttributes", "attributes");
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void ConvertFilterControlInfo(XmlNode filterAttributeNode)
            {
                // Only the first "controlInfo" child is converted. A filter without one is left
                // unchanged.
                XmlElement controlInfoNode;

                if (filterAttributeNode.SelectSingleNode("controlInfo") != null)
                {
                    controlInfoNode = (XmlElement)filterAttributeNode.SelectSingleNode("controlInfo");
                    // The multi-value fix on itemValues runs before itemValue is resolved as an
                    // Attribute object, followed by itemDescription.
                    this.FixMultipleVariableToObjectReference(controlInfoNode, "itemValues", "itemValue");
                    this.FixObjectNameReference(controlInfoNode, "itemValue", Jalnora.Genexus.Common.ObjClass.Attribute);
                    this.FixObjectNameReference(controlInfoNode, "itemDescription", Jalnora.Genexus.Common.ObjClass.Attribute);
                }
            }
        }
    }
