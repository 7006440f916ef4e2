/*
 * Converts a pattern instance XML document in place into a different layout. Print and Excel
 * actions on selections and tabs become attributes on a modes element. Link parameters become
 * arguments. Parameters, attributes, variables and order attributes are passed through the
 * inherited AddPrefixToElement, FixPartGlobalID and RenameElement helpers. Each Convert method
 * takes the whole document. PostConversionConvertLink also checks each link's web panel against
 * currentModel and logs the links whose panel is missing.
 */
using System;
using System.Runtime.CompilerServices;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Packages.Patterns.Custom;

namespace GarmeLin.GarroTix
{
	internal class TalroVo : PatternImportHelper
	{
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertStandardActionPrintAndExcelToModes(XmlDocument instanceFile)
        {
            // Selections are always handled as non-tabular.
            foreach (XmlNode objectNode in instanceFile.DocumentElement.SelectNodes("/instance/level/selection"))
            {
                ConvertStandardActionPrintAndExcelToModes(objectNode, false);
            }
            foreach (XmlNode element in instanceFile.DocumentElement.SelectNodes("/instance/level/view/tabs/tab"))
            {
                // Every tab must carry a type attribute, or reading Value throws. Only the exact
                // value "Tabular" selects the tabular path.
                if (!(element.Attributes["type"].Value == "Tabular"))
                {
                    ConvertStandardActionPrintAndExcelToModes(element, false);
                }
                else
                {
                    ConvertStandardActionPrintAndExcelToModes(element, true);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertStandardActionPrintAndExcelToModes(XmlNode objectNode, bool isTabular)
        {
            // Reuses an existing modes child or creates one, so the mode attributes collect on a
            // single element.
            XmlNode modesNode = null;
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
            bool hasExport = false;
            bool hasReport = false;
            string reportCondition = string.Empty;
            string exportCondition = string.Empty;
            // Each action needs a name attribute. If several Excel or Print actions exist, the
            // condition of the last one that has a condition wins.
            foreach (XmlNode item in objectNode.SelectNodes("actions/action"))
            {
                if (item.Attributes["name"].Value == "Excel")
                {
                    hasExport = true;
                    if (item.Attributes["condition"] != null)
                    {
                        exportCondition = item.Attributes["condition"].Value;
                    }
                }
                if (item.Attributes["name"].Value == "Print")
                {
                    hasReport = true;
                    if (item.Attributes["condition"] != null)
                    {
                        reportCondition = item.Attributes["condition"].Value;
                    }
                }
            }
            // Report is added before Export, so a full result reads Report, ReportCondition,
            // Export, ExportCondition.
            AddStandardMode(modesNode, "Report", hasReport, reportCondition);
            AddStandardMode(modesNode, "Export", hasExport, exportCondition);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddStandardMode(XmlNode modesNode, string mode, bool hasMode, string condition)
        {
            // Example: a Print action with condition "X" gives Report="<default>"
            // ReportCondition="X". With no Print action, Report="False" and no condition attribute
            // is added. XmlAttributeCollection.Append replaces an existing attribute of the same
            // name, so a second run overwrites the value rather than duplicating it.
            XmlAttribute attribute = modesNode.OwnerDocument.CreateAttribute(mode);
            if (!hasMode)
            {
                attribute.Value = "False";
            }
            else
            {
                attribute.Value = "<default>";
            }
            modesNode.Attributes.Append(attribute);
            // An empty condition, which is the default when no action had one, adds no Condition
            // attribute.
            if (condition != string.Empty)
            {
                XmlAttribute attributeCondition = modesNode.OwnerDocument.CreateAttribute(mode + "Condition");
                attributeCondition.Value = condition;
                modesNode.Attributes.Append(attributeCondition);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertLink(XmlDocument instanceFile)
        {
            // The two AddPrefixToElement calls run while the elements still have their old names.
            AddPrefixToElement(instanceFile.DocumentElement, "//link/parameters/parameter", "name");
            AddPrefixToElement(instanceFile.DocumentElement, "//link/parameters/parameter", "name", "value");
            // Each parameter is renamed before its parameters parent, because the
            // //link/parameters/parameter path stops matching once the parent is called arguments.
            RenameElement(instanceFile.DocumentElement, "//link/parameters/parameter", "argument");
            RenameElement(instanceFile.DocumentElement, "//link/parameters", "arguments");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PostConversionConvertLink(XmlDocument instanceFile)
        {
            string warningMsg;
            // The knowledge base is searched for a web panel named "H" plus the result of
            // GetObjectName on the link's webpanel value.
            foreach (XmlElement item in instanceFile.SelectNodes("//link"))
            {
                if (KBObject.Get(currentModel, ObjClass.WebPanel, new QualifiedName("H" + GetObjectName(item.Attributes["webpanel"].Value))) == null)
                {
                    warningMsg = "Link to web panel " + item.Attributes["webpanel"].Value + " doesn´t exist in Knowledge Base. Fix object name in converted instance";
                    LogWarning(warningMsg);
                    // The error is attached to the link's great-grandparent node, so a link must
                    // sit at least three levels deep.
                    LogInstanceError(item.ParentNode.ParentNode.ParentNode, warningMsg);
                    // A missing panel is replaced by the dummy web panel object, so
                    // FixPartGlobalID below still gets an object name to resolve.
                    item.Attributes["webpanel"].Value = _dummyWebPanelObject.ToString();
                }
                FixPartGlobalID(item, "webpanel", ObjClass.WebPanel);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertSelectionViewAndTabsParameters(XmlDocument instanceFile)
        {
            // The same three steps repeat for selection, view and tab parameters: domain to
            // basedOn, a global ID fix on basedOn, then name.
            AddPrefixToElement(instanceFile.DocumentElement, "//selection/parameters/parameter", "domain", "basedOn");
            FixPartGlobalID(instanceFile.DocumentElement, "//selection/parameters/parameter", "basedOn", ObjClass.Domain);
            AddPrefixToElement(instanceFile.DocumentElement, "//selection/parameters/parameter", "name");
            AddPrefixToElement(instanceFile.DocumentElement, "//view/parameters/parameter", "domain", "basedOn");
            FixPartGlobalID(instanceFile.DocumentElement, "//view/parameters/parameter", "basedOn", ObjClass.Domain);
            AddPrefixToElement(instanceFile.DocumentElement, "//view/parameters/parameter", "name");
            AddPrefixToElement(instanceFile.DocumentElement, "//tab/parameters/parameter", "domain", "basedOn");
            FixPartGlobalID(instanceFile.DocumentElement, "//tab/parameters/parameter", "basedOn", ObjClass.Domain);
            AddPrefixToElement(instanceFile.DocumentElement, "//tab/parameters/parameter", "name");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertAttributesAndVariables(XmlDocument instanceFile)
        {
            // This runs before the rename below, so elements that later become variables also get
            // their domain handled into basedOn.
            AddPrefixToElement(instanceFile.DocumentElement, "//attribute", "domain", "basedOn");
            FixPartGlobalID(instanceFile.DocumentElement, "//attribute", "basedOn", ObjClass.Domain);
            // Attributes whose name starts with "&" become variable elements. After this,
            // //attribute matches only real attributes.
            RenameElement(instanceFile.DocumentElement, "//attribute[starts-with(@name, \"&\")]", "variable");
            // Only variables whose parent is an attributes element are adjusted.
            foreach (XmlNode item in instanceFile.DocumentElement.SelectNodes("//attributes/variable"))
            {
                // For example, "&Count" becomes "Count".
                if (item.Attributes["name"].Value.StartsWith("&"))
                {
                    item.Attributes["name"].Value = item.Attributes["name"].Value.Substring(1);
                }
                // A non-empty value is copied into onLoadValue, and the value attribute is kept.
                if (item.Attributes["value"] != null && !string.IsNullOrEmpty(item.Attributes["value"].Value))
                {
                    XmlAttribute xmlAttribute = item.OwnerDocument.CreateAttribute("onLoadValue");
                    xmlAttribute.Value = item.Attributes["value"].Value;
                    item.Attributes.Append(xmlAttribute);
                }
            }
            // This runs after the rename, so name to attribute applies only to elements still
            // named attribute.
            AddPrefixToElement(instanceFile.DocumentElement, "//attribute", "name", "attribute");
            FixPartGlobalID(instanceFile.DocumentElement, "//attribute", "attribute", ObjClass.Attribute);
            FixVariableBasedOnProperty(instanceFile.DocumentElement, "//attributes/variable", "name", "basedOn");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertOrderAttributes(XmlDocument instanceFile)
        {
            // The prefix and ID fix apply to every orderAttribute. The rename then changes only
            // those directly under an order element.
            AddPrefixToElement(instanceFile.DocumentElement, "//orderAttribute", "name", "attribute");
            FixPartGlobalID(instanceFile.DocumentElement, "//orderAttribute", "attribute", ObjClass.Attribute);
            RenameElement(instanceFile.DocumentElement, "//order/orderAttribute", "attribute");
        }
    }
}
