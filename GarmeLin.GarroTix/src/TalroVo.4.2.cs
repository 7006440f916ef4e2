/*
 * Rewrites an imported pattern instance XML document so that older node and attribute shapes take
 * the form the current pattern expects. Each Convert method handles one kind of node (links,
 * selection/view/tab parameters, attributes and variables, order attributes, filters, print and
 * Excel actions). Most of them chain RenameProperty, TransformAnyUriToType and
 * TransformToComplexProperty in a fixed order: renames come before the type transforms that read
 * the renamed attribute, and wrapping into complex properties comes last.
 * PostConversionConvertLink looks up web panels in currentModel and swaps each missing one for
 * _dummyWebPanelObject, logging a warning.
 */
using System;
using System.Linq;

using System.Xml;

using Artech.Common.Helpers.Errors;
using Artech.Packages.Patterns.Custom;
using Artech.Genexus.Common;
using Artech.Packages.Patterns.WorkWithDevices;
using GarmeLin.GarroTix.Migrations;
using Artech.Udm.Framework;
using Artech.Architecture.Common.Objects;


namespace GarmeLin.GarroTix
{
	partial class TalroVo : PatternImportHelper
	{
        public void ConvertStandardActionPrintAndExcelToModes(XmlNode objectNode, bool isTabular)
        {
            XmlNode modesNode;
            bool excelMode;
            bool printMode;
            String printCondition;
            String excelCondition;

            // Both branches do the same thing: reuse the existing modes child or append a new
            // empty one. So modesNode is never null below.
            if (isTabular)
            {
                modesNode = objectNode.SelectSingleNode("modes");

                if (modesNode == null)
                {
                    modesNode = objectNode.OwnerDocument.CreateElement("modes");
                    objectNode.AppendChild(modesNode);
                }
            }
            else
            {
                modesNode = objectNode.SelectSingleNode("modes");

                if (modesNode == null)
                {
                    modesNode = objectNode.OwnerDocument.CreateElement("modes");
                    objectNode.AppendChild(modesNode);
                }
            }


            excelMode = false;
            printMode = false;
            printCondition = string.Empty;
            excelCondition = string.Empty;


            // An Excel or Print action without a condition attribute keeps any condition found
            // earlier. A later matching action that has a condition overwrites it. Any other
            // action name is ignored.
            foreach (XmlNode action in objectNode.SelectNodes("actions/action"))
            {
                if ((string)action.Attributes["name"].Value == "Excel")
                {
                    excelMode = true;
                    if (action.Attributes["condition"] != null)
                        excelCondition = (string)action.Attributes["condition"].Value;
                    continue;
                }
                if ((string)action.Attributes["name"].Value == "Print")
                {
                    printMode = true;
                    if (action.Attributes["condition"] != null)
                        printCondition = (string)action.Attributes["condition"].Value;
                    continue;
                }

            }

            // Print becomes the Report mode and Excel the Export mode. For example, one Excel
            // action with condition C and no Print action gives Report="False", Export="<default>"
            // and ExportCondition=C.
            AddStandardMode(modesNode, "Report", printMode, printCondition);
            AddStandardMode(modesNode, "Export", excelMode, excelCondition);
        }

        /// <summary>
        /// Writes the mode attribute as "&lt;default&gt;" when the action existed and "False"
        /// otherwise. XmlAttributeCollection.Append replaces a same-named attribute, so running
        /// this again overwrites the mode value rather than duplicating it.
        /// </summary>
        public void AddStandardMode(XmlNode modesNode, String mode, bool hasMode, String condition)
        {
            XmlAttribute newAttribute;
            XmlAttribute modeCondition;

            newAttribute = modesNode.OwnerDocument.CreateAttribute(mode);

            newAttribute.Value = hasMode ? "<default>" : "False";
            modesNode.Attributes.Append(newAttribute);

            // An empty condition adds no condition attribute. Any condition attribute left from an
            // earlier run stays as it was.
            if (condition != string.Empty)
            {
                modeCondition = modesNode.OwnerDocument.CreateAttribute(mode + "Condition");
                modeCondition.Value = condition;
                modesNode.Attributes.Append(modeCondition);
            }
        }

        /// <summary>
        /// The parameter name goes through RenameProperty twice, the second time to value. Then
        /// each parameter and its parameters container become the complex properties argument and
        /// arguments, innermost first.
        /// </summary>
        public void ConvertLink(XmlDocument instanceFile)
        {
            RenameProperty(instanceFile.DocumentElement, "//link/parameters/parameter", "name");
            RenameProperty(instanceFile.DocumentElement, "//link/parameters/parameter", "name", "value");
            TransformToComplexProperty(instanceFile.DocumentElement, "//link/parameters/parameter", "argument");
            TransformToComplexProperty(instanceFile.DocumentElement, "//link/parameters", "arguments");
        }

        /// <summary>
        /// Runs after conversion because it needs the knowledge base. Each link's web panel is
        /// looked up as "H" plus the localized name, so a link to P is checked as "H" +
        /// GetLocalizedObjectName(P).
        /// </summary>
        public void PostConversionConvertLink(XmlDocument instanceFile)
        {
            foreach (XmlElement link in instanceFile.SelectNodes("//link"))
            {
                if (KBObject.Get(currentModel, ObjClass.WebPanel, new QualifiedName("H" + GetLocalizedObjectName(link.Attributes["webpanel"].Value.ToString()))) == null)
                {
                    string warnMessage = "Link to web panel " + link.Attributes["webpanel"].Value.ToString() + " doesn´t exist in Knowledge Base. Fix object name in converted " +
                    "instance";
                    LogWarning(warnMessage);
                    // Besides the log warning, the error is attached to the link's third ancestor
                    // node so it is shown against the instance.
                    LogInstanceError(link.ParentNode.ParentNode.ParentNode, warnMessage);

                    // The missing name is replaced first, so TransformAnyUriToType below gets the
                    // dummy object rather than the unresolved name.
                    link.Attributes["webpanel"].Value = _dummyWebPanelObject.ToString();
                }

                TransformAnyUriToType(link, "webpanel", ObjClass.WebPanel);
            }
        }

        /// <summary>
        /// Selection, view and tab parameters get the same three steps. domain is renamed to
        /// basedOn before TransformAnyUriToType reads basedOn as a Domain reference.
        /// </summary>
        public void ConvertSelectionViewAndTabsParameters(XmlDocument instanceFile)
        {
            RenameProperty(instanceFile.DocumentElement, "//selection/parameters/parameter", "domain", "basedOn");
            TransformAnyUriToType(instanceFile.DocumentElement, "//selection/parameters/parameter", "basedOn", ObjClass.Domain);
            RenameProperty(instanceFile.DocumentElement, "//selection/parameters/parameter", "name");

            RenameProperty(instanceFile.DocumentElement, "//view/parameters/parameter", "domain", "basedOn");
            TransformAnyUriToType(instanceFile.DocumentElement, "//view/parameters/parameter", "basedOn", ObjClass.Domain);
            RenameProperty(instanceFile.DocumentElement, "//view/parameters/parameter", "name");

            RenameProperty(instanceFile.DocumentElement, "//tab/parameters/parameter", "domain", "basedOn");
            TransformAnyUriToType(instanceFile.DocumentElement, "//tab/parameters/parameter", "basedOn", ObjClass.Domain);
            RenameProperty(instanceFile.DocumentElement, "//tab/parameters/parameter", "name");
        }

        /// <summary>
        /// Order matters here. Domain references are converted on every attribute node first. Then
        /// nodes whose name starts with "&amp;" become variable nodes, and only after that are the
        /// remaining attribute nodes renamed and typed as Attribute references.
        /// </summary>
        public void ConvertAttributesAndVariables(XmlDocument instanceFile)
        {
            RenameProperty(instanceFile.DocumentElement, "//attribute", "domain", "basedOn");
            TransformAnyUriToType(instanceFile.DocumentElement, "//attribute", "basedOn", ObjClass.Domain);
            TransformToComplexProperty(instanceFile.DocumentElement, "//attribute[starts-with(@name, \"&\")]", "variable");

            foreach (XmlNode variable in instanceFile.DocumentElement.SelectNodes("//attributes/variable"))
            {
                // Strips the variable prefix: "&Count" becomes "Count". FixVariableBasedOnProperty
                // later reads the name without it.
                if (variable.Attributes["name"].Value.StartsWith("&"))
                {
                    variable.Attributes["name"].Value = variable.Attributes["name"].Value.Substring(1);
                }

                // A non-empty value is copied to onLoadValue. For example, value="0" adds
                // onLoadValue="0" and keeps value. A missing or empty value adds nothing.
                if (variable.Attributes["value"] != null && !string.IsNullOrEmpty(variable.Attributes["value"].Value))
                {
                    XmlAttribute onLoadValue = variable.OwnerDocument.CreateAttribute("onLoadValue");
                    onLoadValue.Value = variable.Attributes["value"].Value;
                    variable.Attributes.Append(onLoadValue);
                }
            }

            RenameProperty(instanceFile.DocumentElement, "//attribute", "name", "attribute");
            TransformAnyUriToType(instanceFile.DocumentElement, "//attribute", "attribute", ObjClass.Attribute);
            FixVariableBasedOnProperty((XmlElement)instanceFile.DocumentElement, "//attributes/variable", "name", "basedOn");
        }

        /// <summary>
        /// Only the order/orderAttribute nodes are wrapped as complex properties, and only after
        /// their name has become a typed Attribute reference.
        /// </summary>
        public void ConvertOrderAttributes(XmlDocument instanceFile)
        {
            RenameProperty(instanceFile.DocumentElement, "//orderAttribute", "name", "attribute");
            TransformAnyUriToType(instanceFile.DocumentElement, "//orderAttribute", "attribute", ObjClass.Attribute);
            TransformToComplexProperty(instanceFile.DocumentElement, "//order/orderAttribute", "attribute");
        }

        public void ConvertFilters(XmlDocument instanceFile)
        {
            foreach (XmlNode filterAttribute in instanceFile.DocumentElement.SelectNodes("//filterAttribute"))
            {
                // The "<default>" save state becomes an explicit "True". The check below maps a
                // second literal form the same way.
                if (filterAttribute.Attributes["saveState"].Value == "<default>")
                    filterAttribute.Attributes["saveState"].Value = "True";
                if (filterAttribute.Attributes["saveState"].Value == "<defautl>")
                    filterAttribute.Attributes["saveState"].Value = "True";
                filterAttribute.Attributes["name"].Value = GetLocalizedObjectName(filterAttribute.Attributes["name"].Value);

                // The comparison ignores case, so "False" or "FALSE" also add readOnly="True". The
                // Enable attribute itself is left in place.
                if (filterAttribute.Attributes["Enable"].Value.ToLower() == "false")
                {
                    XmlAttribute readOnly = filterAttribute.OwnerDocument.CreateAttribute("readOnly");
                    readOnly.Value = "True";
                    filterAttribute.Attributes.Append(readOnly);
                }

                // Runs for each filter before the domain renames below. It only touches the nested
                // controlInfo node.
                ConvertFilterControlInfo(filterAttribute);
            }

            RenameProperty(instanceFile.DocumentElement, "//filterAttribute", "domain", "basedOn");
            TransformAnyUriToType(instanceFile.DocumentElement, "//filterAttribute", "basedOn", ObjClass.Domain);
           
            // The path is limited to filters under filter/filterAttributes, after basedOn has been
            // typed as a Domain.
            FixVariableBasedOnProperty((XmlElement)instanceFile.DocumentElement, "//filter/filterAttributes/filterAttribute", "name", "basedOn");

            // Wrapping runs last because the XPath expressions above still address the unwrapped
            // filterAttributes structure.
            TransformToComplexProperty(instanceFile.DocumentElement, "//filter/filterAttributes", "attributes");
        }

        public void ConvertFilterControlInfo(XmlNode filterAttributeNode)
        {
            XmlElement controlInfo;

            // Filters without a controlInfo child are left unchanged. When one exists, itemValues
            // is wrapped as itemValue first. Then itemValue and itemDescription are each turned
            // into Attribute references.
            if (filterAttributeNode.SelectSingleNode("controlInfo") != null)
            {
                controlInfo = (XmlElement)filterAttributeNode.SelectSingleNode("controlInfo");                               
                
                TransformToComplexProperty((XmlElement)controlInfo, "itemValues", "itemValue");
                TransformAnyUriToType((XmlElement)controlInfo, "itemValue", ObjClass.Attribute);

                TransformAnyUriToType((XmlElement)controlInfo, "itemDescription", ObjClass.Attribute);
            }


        }
	}

}
