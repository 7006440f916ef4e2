/*
 * Rewrites a pattern instance's XML in place during import. It adds Report and Export mode
 * attributes derived from Print and Excel actions, and reshapes link, selection, view, tab,
 * attribute, variable, order and filter nodes through helpers inherited from PatternImportHelper.
 * Several methods first move a value into an attribute such as basedOn or attribute, then pass
 * that same attribute to ConvertV12AttributeKeyToV15Guid, so the order of calls inside each method
 * matters. PostConversionConvertLink looks up web panels in currentModel and replaces unknown ones
 * with _dummyWebPanelObject, logging each replacement.
 */
using System;
using System.Xml;

using Artech.Architecture.Common.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Genexus.Common.Helpers;
using Artech.Packages.Patterns.Helpers;
using Artech.Udm.Framework;
using Artech.Genexus.Common;
using System.Linq;
using Artech.Genexus.Common.Objects.Visual;
using Artech.Architecture.BL.Framework;
using Artech.Architecture.Language;
using System.Runtime.CompilerServices;
namespace GarmeLin.GarroTix
{
    // Entity Services Import logic
    internal class TalroVo : PatternImportHelper
    {
        /// <summary>
        /// Analize the report and print actions and add those modes to the transaction.
        /// </summary>
        /// <param name="objectNode"></param>
        /// <param name="isTabular"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertStandardActionPrintAndExcelToModes(XmlNode objectNode, bool isTabular)
        {
            // Both branches below look up the same modes child and create it when missing, so the
            // resulting node does not depend on isTabular.
            XmlNode modesNode = null;

            if (isTabular)
            {
                modesNode = objectNode.SelectSingleNode("modes");

                if (modesNode == null)
                {
                    // A new modes element is appended as the last child of objectNode, so
                    // AddStandardMode always has a node to write into.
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

            // The flags stay false and the conditions stay empty unless a matching action is
            // found, which makes AddStandardMode write False and no Condition attribute.
            bool hasExcelLayout = false;
            bool hasModeReport = false;

            string condition = string.Empty;
            string conditionExcel = string.Empty;

            // Every action must carry a name attribute, because the indexer returns null and
            // .Value then throws. With two Print actions with conditions A and then B, condition
            // ends as B. A later Print action without a condition leaves the earlier value in
            // place.
            foreach (XmlNode actionNode in objectNode.SelectNodes("actions/action"))
            {
                if (actionNode.Attributes["name"].Value == "Excel")
                {
                    hasExcelLayout = true;
                    if (actionNode.Attributes["condition"] != null)
                    {
                        conditionExcel = actionNode.Attributes["condition"].Value;
                    }
                }
                if (actionNode.Attributes["name"].Value == "Print")
                {
                    hasModeReport = true;
                    if (actionNode.Attributes["condition"] != null)
                    {
                        condition = actionNode.Attributes["condition"].Value;
                    }
                }
            }

            // report
            AddStandardMode(modesNode, "Report", hasModeReport, condition);

            // export xlsx
            AddStandardMode(modesNode, "Export", hasExcelLayout, conditionExcel);
        }

        /// <summary>
        /// Add an standard mode
        /// </summary>
        /// <param name="modesNode"></param>
        /// <param name="mode"></param>
        /// <param name="hasMode"></param>
        /// <param name="condition"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddStandardMode(XmlNode modesNode, string mode, bool hasMode, string condition)
        {
            // The mode name doubles as the attribute name, so "Report" produces Report and
            // ReportCondition attributes on the modes node.
            XmlAttribute modeAttribute = null;
            XmlAttribute modeConditionAttribute = null;

            modeAttribute = modesNode.OwnerDocument.CreateAttribute(mode);
            // For example, Print present with condition X gives Report="<default>"
            // ReportCondition="X". With no Excel action, the result is Export="False" and no
            // ExportCondition.
            if (hasMode)
            {
                modeAttribute.Value = "<default>";
            }
            else
            {
                modeAttribute.Value = "False";
            }
            // XmlAttributeCollection.Append replaces an existing attribute with the same name, so
            // calling this twice for one mode keeps only the latest value.
            modesNode.Attributes.Append(modeAttribute);

            // An empty condition adds no Condition attribute, so any existing one on the node is
            // left untouched.
            if (condition != string.Empty)
            {
                modeConditionAttribute = modesNode.OwnerDocument.CreateAttribute(mode + "Condition");
                modeConditionAttribute.Value = condition;
                modesNode.Attributes.Append(modeConditionAttribute);
            }
        }

        /// <summary>
        /// The first three steps select nodes through //link/parameters/parameter and run before
        /// the step that targets //link/parameters as a whole. Within them, names are deleted
        /// before the global name-to-value rule runs on the same parameters.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertLink(XmlDocument instanceFile)
        {
            // unchanged normal parameters
            this.DeleteNodeAttributes(instanceFile.DocumentElement, "//link/parameters/parameter", "name");

            // normal parameters
            this.ChangeAttributeLocationByGlobalRule(instanceFile.DocumentElement, "//link/parameters/parameter", "name", "value");

            // unchanged arguments
            this.ChangeAttributeLocation(instanceFile.DocumentElement, "//link/parameters/parameter", "argument");

            // convert link arguments
            this.ChangeAttributeLocation(instanceFile.DocumentElement, "//link/parameters", "arguments");
        }

        /// <summary>
        /// Each link's webpanel value is checked against the model before it is converted to a
        /// GUID, so a missing panel is swapped for the dummy object first.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void PostConversionConvertLink(XmlDocument instanceFile)
        {
            string logMessage;

            // convert links 
            foreach (XmlElement linkNode in instanceFile.SelectNodes("//link"))
            {
                // The lookup key is "H" followed by the GUID that GetGuidFromName derives from the
                // webpanel name. A null result means no such web panel exists in currentModel.
                if (this.currentModel.Objects.Get(
                            ObjClass.WebPanel,
                            new QualifiedName("H" + this.GetGuidFromName(linkNode.Attributes["webpanel"].Value.ToString()))) == null)
                {
                    logMessage = "Link to web panel " + linkNode.Attributes["webpanel"].Value.ToString() + " doesn´t exist in Knowledge Base. Fix object name in converted instance";
                    this.LogWarning(logMessage);
                    // The instance error is attached to the link's great-grandparent node, so
                    // every link must sit at least three levels deep.
                    LogInstanceError(
                        (linkNode.ParentNode.ParentNode
                                .ParentNode),
                        logMessage);
                    // Replacing the name with the dummy web panel lets the following
                    // ConvertV12AttributeKeyToV15Guid call still resolve to an existing object.
                    linkNode.Attributes["webpanel"].Value = _dummyWebPanelObject.ToString();
                }

                // convert link Description
                this.ConvertV12AttributeKeyToV15Guid(linkNode, "webpanel", ObjClass.WebPanel);
            }
        }

        /// <summary>
        /// Selection, view and tab parameters each get the same three steps. The domain is moved
        /// into basedOn, basedOn is converted to a Domain GUID, and the name attribute is deleted.
        /// The GUID step reads the basedOn attribute the first step targets.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertSelectionViewAndTabsParameters(XmlDocument instanceFile)
        {
            // domains selection parameters
            this.ChangeAttributeLocationByGlobalRule(instanceFile.DocumentElement, "//selection/parameters/parameter", "domain", "basedOn");

            //Selection parameters
            this.ConvertV12AttributeKeyToV15Guid(instanceFile.DocumentElement, "//selection/parameters/parameter", "basedOn", ObjClass.Domain);

            // unchanged automatic Selection parameters
            this.DeleteNodeAttributes(instanceFile.DocumentElement, "//selection/parameters/parameter", "name");

            // domains view parameters
            this.ChangeAttributeLocationByGlobalRule(instanceFile.DocumentElement, "//view/parameters/parameter", "domain", "basedOn");

            // view parameters
            this.ConvertV12AttributeKeyToV15Guid(instanceFile.DocumentElement, "//view/parameters/parameter", "basedOn", ObjClass.Domain);

            // unchanged domain Selection parameters
            this.DeleteNodeAttributes(instanceFile.DocumentElement, "//view/parameters/parameter", "name");

            // domains tab parameters
            this.ChangeAttributeLocationByGlobalRule(instanceFile.DocumentElement, "//tab/parameters/parameter", "domain", "basedOn");

            // tabs parameters
            this.ConvertV12AttributeKeyToV15Guid(instanceFile.DocumentElement, "//tab/parameters/parameter", "basedOn", ObjClass.Domain);

            // unchanged domains Selection parameters
            this.DeleteNodeAttributes(instanceFile.DocumentElement, "//tab/parameters/parameter", "name");
        }


        /// <summary>
        /// The domain is first moved into basedOn and converted, before attributes named with a
        /// leading &amp; are relocated as variable elements. The variable loop runs only after that
        /// relocation.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public void ConvertAttributesAndVariables(XmlDocument instanceFile)
        {
            // set domain location in attributes
            this.ChangeAttributeLocationByGlobalRule(instanceFile.DocumentElement, "//attribute", "domain", "basedOn");

            // set basedOn location in attributes
            this.ConvertV12AttributeKeyToV15Guid(instanceFile.DocumentElement, "//attribute", "basedOn", ObjClass.Domain);

            // set variable element location
            this.ChangeAttributeLocation(instanceFile.DocumentElement, "//attribute[starts-with(@name, \"&\")]", "variable");

            // set onLoadValue on variable element
            foreach (XmlNode attNode in instanceFile.DocumentElement.SelectNodes("//attributes/variable"))
            {
                // The leading ampersand is stripped, e.g. "&Count" becomes "Count". A variable
                // without a name attribute throws here.
                if (attNode.Attributes["name"].Value.StartsWith("&"))
                {
                    attNode.Attributes["name"].Value = attNode.Attributes["name"].Value.Substring(1);
                }
                // Variables with a missing or empty value get no onLoadValue. A value of "0" is
                // copied unchanged.
                if (attNode.Attributes["value"] == null)
                {
                    continue;
                }
                if (string.IsNullOrEmpty(attNode.Attributes["value"].Value))
                {
                    continue;
                }
                XmlAttribute onLoadValueNode = attNode.OwnerDocument.CreateAttribute("onLoadValue");
                onLoadValueNode.Value = attNode.Attributes["value"].Value;
                attNode.Attributes.Append(onLoadValueNode);
            }

            // Remaining attribute nodes have their name moved into attribute, which the next call
            // converts to an Attribute GUID. FixVariableBasedOnProperty then reads the names
            // already stripped of the ampersand.
            this.ChangeAttributeLocationByGlobalRule(instanceFile.DocumentElement, "//attribute", "name", "attribute");

            // set attribute element location
            this.ConvertV12AttributeKeyToV15Guid(instanceFile.DocumentElement, "//attribute", "attribute", ObjClass.Attribute);

            // set basedOn location in variables
            this.FixVariableBasedOnProperty(instanceFile.DocumentElement, "//attributes/variable", "name", "basedOn");
        }

        /// <summary>
        /// The name is moved into attribute and converted to an Attribute GUID before the
        /// orderAttribute under order is relocated. This mirrors the attribute steps in
        /// ConvertAttributesAndVariables.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public void ConvertOrderAttributes(XmlDocument instanceFile)
        {
            // set attribute location in orderAttribute
            this.ChangeAttributeLocationByGlobalRule(instanceFile.DocumentElement, "//orderAttribute", "name", "attribute");

            // set attribute element location in orderAttribute
            this.ConvertV12AttributeKeyToV15Guid(instanceFile.DocumentElement, "//orderAttribute", "attribute", ObjClass.Attribute);

            // set orderAttribute element location
            this.ChangeAttributeLocation(instanceFile.DocumentElement, "//order/orderAttribute", "attribute");
        }

        /// <summary>
        /// After the per-filter loop, the domain is moved into basedOn and converted. Variable
        /// basedOn values are then fixed, and only last is the filterAttributes node relocated, so
        /// the earlier steps still find //filter/filterAttributes/filterAttribute.
        /// </summary>
        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public void ConvertFilters(XmlDocument instanceFile)
        {
            // set saveState to true and readOnly to false to all attributes in filters. 
            // This is the V12 beheavior.

            foreach (XmlNode filterNode in instanceFile.DocumentElement.SelectNodes("//filterAttribute"))
            {
                // Both the "<defautl>" and "<default>" spellings become "True", while "False" or
                // any other explicit value is kept. Every filterAttribute must have saveState,
                // name and Enable attributes, or the indexer returns null and the access throws.
                if (filterNode.Attributes["saveState"].Value == "<defautl>")
                {
                    filterNode.Attributes["saveState"].Value = "True";
                }
                else if (filterNode.Attributes["saveState"].Value == "<default>")
                {
                    filterNode.Attributes["saveState"].Value = "True";
                }
                // The name is replaced in place by the GUID that GetGuidFromName returns for it.
                // The later FixVariableBasedOnProperty call therefore reads this converted name.
                filterNode.Attributes["name"].Value = this.GetGuidFromName(filterNode.Attributes["name"].Value);
                // The comparison ignores case, so "False" and "FALSE" both add readOnly="True".
                // Any other Enable value adds no readOnly attribute.
                if (filterNode.Attributes["Enable"].Value.ToLower() == "false")
                {
                    XmlAttribute newNode = filterNode.OwnerDocument.CreateAttribute("readOnly");
                    newNode.Value = "True";
                    filterNode.Attributes.Append(newNode);
                }
                // set property askMessage located in controlInfo At filter Attribute level
                this.ConvertFilterControlInfo(filterNode);
            }

            // set domain location on filterAttribute
            this.ChangeAttributeLocationByGlobalRule(instanceFile.DocumentElement, "//filterAttribute", "domain", "basedOn");

            // set basedOn location on filterAttribute
            this.ConvertV12AttributeKeyToV15Guid(instanceFile.DocumentElement, "//filterAttribute", "basedOn", ObjClass.Domain);

            // set basedOn location in filterAttributes
            this.FixVariableBasedOnProperty(instanceFile.DocumentElement, "//filter/filterAttributes/filterAttribute", "name", "basedOn");

            // set filterAttributes element location
            this.ChangeAttributeLocation(instanceFile.DocumentElement, "//filter/filterAttributes", "attributes");

        }

        /// <summary>
        /// Only the first controlInfo child is processed. A filter without one is left unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ConvertFilterControlInfo(XmlNode filterAttributeNode)
        {
            XmlElement controlInfoElement;

            // set proeprty itemValues
            if (filterAttributeNode.SelectSingleNode("controlInfo") != null)
            {
                // The cast assumes controlInfo is an element, which holds for any node selected by
                // an element name.
                controlInfoElement = (XmlElement)filterAttributeNode.SelectSingleNode("controlInfo");

                // The itemValues node is relocated first. The two GUID conversions then act on the
                // itemValue and itemDescription attributes of controlInfo, using the Attribute
                // object class.
                this.ChangeAttributeLocation(controlInfoElement, "itemValues", "itemValue");

                // set itemValue property included in itemValues node
                this.ConvertV12AttributeKeyToV15Guid(controlInfoElement, "itemValue", ObjClass.Attribute);

                // set itemDescription property included in itemValues node
                this.ConvertV12AttributeKeyToV15Guid(controlInfoElement, "itemDescription", ObjClass.Attribute);

            }
        }
    }
}
