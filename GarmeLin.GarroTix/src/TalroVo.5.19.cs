/*
 * Rewrites pattern instance XML into a new layout by editing nodes in place. Print and Excel
 * action elements become Report and Export attributes on a modes element, and link, selection,
 * view, tab, attribute, variable, order and filter nodes go through helper calls inherited from
 * PatternImportHelper, using fixed XPath queries. In several sequences a name such as basedOn or
 * attribute is the last argument of one helper call and the target of the next, so the calls must
 * stay in their order. After conversion, PostConversionConvertLink checks each link's web panel
 * against currentModel.
 */
using System;
using System.Linq;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Packages.Patterns.Custom;

namespace GarmeLin.GarroTix
{
    internal class TalroVo:PatternImportHelper
    {
         /// <summary>
         /// Finds or creates the modes child of objectNode; either value of isTabular leads to the
         /// same steps. It then scans the actions/action children and passes one flag and one
         /// condition for each mode to AddStandardMode.
         /// </summary>
         public void ConvertStandardActionPrintAndExcelToModes(XmlNode objectNode, bool isTabular)
        {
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
            else {
                modesNode = objectNode.SelectSingleNode("modes");
                if (modesNode == null)
                {
                    modesNode = objectNode.OwnerDocument.CreateElement("modes");
                    objectNode.AppendChild(modesNode);
                }
            }
            bool export = false;
            bool print = false;
            string printCondition = string.Empty;
            string exportCondition = string.Empty;
            // Every action must carry a name attribute. With repeated Excel or Print actions, a
            // later condition overwrites an earlier one, but a later action without a condition
            // keeps the earlier text.
            foreach (XmlNode actionNode in objectNode.SelectNodes("actions/action"))
            {
                if (actionNode.Attributes["name"].Value == "Excel")
                {
                    export = true;
                    if (actionNode.Attributes["condition"] != null)
                        exportCondition = (string)actionNode.Attributes["condition"].Value;
                }
                if (actionNode.Attributes["name"].Value == "Print")
                {
                    print = true;
                    if (actionNode.Attributes["condition"] != null)
                        printCondition = (string)actionNode.Attributes["condition"].Value;
                }                
            }
            // Report is fed from the Print actions and Export from the Excel actions, and both
            // attributes are written even when no such action exists.
            AddStandardMode(modesNode, "Report", print, printCondition);
            AddStandardMode(modesNode, "Export", export, exportCondition);
        }

         /// <summary>
         /// Writes the mode attribute and, when condition is not empty, a second attribute named
         /// mode plus Condition. For example, mode Report, hasMode true and condition &amp;Ok give
         /// Report="&lt;default&gt;" and ReportCondition="&amp;Ok". With hasMode false and an empty
         /// condition the result is only Report="False".
         /// </summary>
         public void AddStandardMode(XmlNode modesNode, string mode, bool hasMode, string condition)
         {
            XmlAttribute attr = modesNode.OwnerDocument.CreateAttribute(mode);
            XmlAttribute attrCondition = null;

            if (hasMode)
                attr.Value = "<default>";
            else
                attr.Value = "False";

            // XmlAttributeCollection.Append removes an existing attribute with the same name
            // first, so a repeated call replaces the value rather than adding a duplicate.
            modesNode.Attributes.Append(attr);

            // The condition attribute depends only on the text, not on hasMode, so a disabled mode
            // can still carry a condition.
            if (condition != string.Empty)
            {                
                attrCondition = modesNode.OwnerDocument.CreateAttribute(mode + "Condition");
                attrCondition.Value = condition;
                modesNode.Attributes.Append(attrCondition);
            }
        }

        /// <summary>
        /// Runs four helper calls on the parameters under each link; the name attribute is handled
        /// twice, first alone and then with value as the extra argument.
        /// </summary>
        public void ConvertLink(XmlDocument instanceFile)
        {
            UpdateInstanceObjectToType(instanceFile.DocumentElement, "//link/parameters/parameter", "name");
            UpdateInstanceObjectToType(instanceFile.DocumentElement, "//link/parameters/parameter", "name", "value");
            UpdateInstanceToHaveReferenceNoAttributes(instanceFile.DocumentElement, "//link/parameters/parameter", "argument");
            UpdateInstanceToHaveReferenceNoAttributes(instanceFile.DocumentElement, "//link/parameters", "arguments");
        }

        /// <summary>
        /// Must run after the instance is converted. Each link's webpanel value is looked up in
        /// currentModel as a WebPanel named H followed by the short name that
        /// GetWpShortNameBasedOnWpNameFromGAM returns.
        /// </summary>
        public void PostConversionConvertLink(XmlDocument instanceFile)
        {
            string warningMessage;
            foreach (XmlElement link in instanceFile.SelectNodes("//link"))
            {
                //validate panel in LINK exist
                if (currentModel.Objects.Get(ObjClass.WebPanel, new QualifiedName("H"+ GetWpShortNameBasedOnWpNameFromGAM(link.Attributes["webpanel"].Value.ToString()))) == null)
                { 
                    warningMessage = "Link to web panel " + link.Attributes["webpanel"].Value.ToString() + " doesn´t exist in Knowledge Base. Fix object name in converted instance";
                    LogWarning(warningMessage);
                    // The instance error is recorded against the link's great-grandparent node,
                    // not against the link itself.
                    LogInstanceError(link.ParentNode.ParentNode.ParentNode, warningMessage);
                    // The dummy panel's name replaces the missing one before
                    // UpdateInstanceWithChildReference runs, so the reference is built from the
                    // dummy object.
                    link.Attributes["webpanel"].Value = _dummyWebPanelObject.Name;
                }
                UpdateInstanceWithChildReference(link, "webpanel", ObjClass.WebPanel);
             }
        }

        /// <summary>
        /// Applies the same three-call sequence to selection, view and tab parameters: domain to
        /// basedOn, a Domain reference on basedOn, then the name.
        /// </summary>
        public void ConvertSelectionViewAndTabsParameters(XmlDocument instanceFile)
        {
            UpdateInstanceObjectToType(instanceFile.DocumentElement, "//selection/parameters/parameter", "domain", "basedOn");
            UpdateInstanceToHaveReferenceButDiferentName(instanceFile.DocumentElement, "//selection/parameters/parameter", "basedOn", ObjClass.Domain);
            UpdateInstanceObjectToType(instanceFile.DocumentElement, "//selection/parameters/parameter", "name");
            UpdateInstanceObjectToType(instanceFile.DocumentElement, "//view/parameters/parameter", "domain", "basedOn");
            UpdateInstanceToHaveReferenceButDiferentName(instanceFile.DocumentElement, "//view/parameters/parameter", "basedOn", ObjClass.Domain);
            UpdateInstanceObjectToType(instanceFile.DocumentElement, "//view/parameters/parameter", "name");
            UpdateInstanceObjectToType(instanceFile.DocumentElement, "//tab/parameters/parameter", "domain", "basedOn");
            UpdateInstanceToHaveReferenceButDiferentName(instanceFile.DocumentElement, "//tab/parameters/parameter", "basedOn", ObjClass.Domain);
            UpdateInstanceObjectToType(instanceFile.DocumentElement, "//tab/parameters/parameter", "name");
        }

        public void ConvertAttributesAndVariables(XmlDocument instanceFile)
        {
            //When variables or load values are related with attributes, they are converted instances to attributes in KB model, 
            //if the instance is not found, instances to atttirbute with '&' are conveted to variable
            UpdateInstanceObjectToType(instanceFile.DocumentElement, "//attribute", "domain", "basedOn");
            UpdateInstanceToHaveReferenceButDiferentName(instanceFile.DocumentElement, "//attribute", "basedOn", ObjClass.Domain);
            UpdateInstanceToHaveReferenceNoAttributes(instanceFile.DocumentElement, "//attribute[starts-with(@name, \"&\")]", "variable");
            // Strips one leading ampersand and copies a non-empty value into onLoadValue. For
            // example, name="&Total" value="0" becomes name="Total" with onLoadValue="0", and the
            // value attribute stays in place.
            foreach (XmlNode variableNode in instanceFile.DocumentElement.SelectNodes("//attributes/variable"))
            {
                if (variableNode.Attributes["name"].Value.StartsWith("&") == true)
                {
                    variableNode.Attributes["name"].Value = variableNode.Attributes["name"].Value.Substring(1);
                }
                if (variableNode.Attributes["value"] != null && !string.IsNullOrEmpty(variableNode.Attributes["value"].Value))
                {
                    XmlAttribute attribute = variableNode.OwnerDocument.CreateAttribute("onLoadValue");
                    attribute.Value = variableNode.Attributes["value"].Value;
                    variableNode.Attributes.Append(attribute);
                }
            }
            // Runs after the variable pass, so the ampersand-prefixed attributes selected earlier
            // have already been handled before names become Attribute references.
            UpdateInstanceObjectToType(instanceFile.DocumentElement, "//attribute", "name", "attribute");
            UpdateInstanceToHaveReferenceButDiferentName(instanceFile.DocumentElement, "//attribute", "attribute", ObjClass.Attribute);
            FixVariableBasedOnProperty((XmlElement)instanceFile.DocumentElement, "//attributes/variable", "name", "basedOn");
        }

        public void ConvertOrderAttributes(XmlDocument instanceFile)
        {
            UpdateInstanceObjectToType(instanceFile.DocumentElement, "//orderAttribute", "name", "attribute");
            UpdateInstanceToHaveReferenceButDiferentName(instanceFile.DocumentElement, "//orderAttribute", "attribute", ObjClass.Attribute);
            UpdateInstanceToHaveReferenceNoAttributes(instanceFile.DocumentElement, "//order/orderAttribute", "attribute");
        }

        /// <summary>
        /// Each filterAttribute must have saveState, name and Enable attributes. The per-node edits
        /// are done before the document-wide helper calls below.
        /// </summary>
        public void ConvertFilters(XmlDocument instanceFile)
        {
            foreach (XmlNode filterAttributeNode in instanceFile.DocumentElement.SelectNodes("//filterAttribute"))
            {

                // Either of these two marker strings becomes True; any other saveState value is
                // left unchanged.
                if (filterAttributeNode.Attributes["saveState"].Value == "<default>")
                    filterAttributeNode.Attributes["saveState"].Value = "True";
                if (filterAttributeNode.Attributes["saveState"].Value == "<defautl>")
                    filterAttributeNode.Attributes["saveState"].Value = "True";
                filterAttributeNode.Attributes["name"].Value = GetWpShortNameBasedOnWpNameFromGAM(filterAttributeNode.Attributes["name"].Value);

                // Enable is compared without regard to case, so False or FALSE both add
                // readOnly="True".
                if (filterAttributeNode.Attributes["Enable"].Value.ToLower() == "false")
                {
                    XmlAttribute attribute = filterAttributeNode.OwnerDocument.CreateAttribute("readOnly");
                    attribute.Value = "True";
                    filterAttributeNode.Attributes.Append(attribute);
                }

                // Control info is converted node by node here because it sits inside each filter
                // attribute rather than at a fixed XPath.
                ConvertFilterControlInfo(filterAttributeNode);

            }
            UpdateInstanceObjectToType(instanceFile.DocumentElement, "//filterAttribute", "domain", "basedOn");
            UpdateInstanceToHaveReferenceButDiferentName(instanceFile.DocumentElement, "//filterAttribute", "basedOn", ObjClass.Domain);
            FixVariableBasedOnProperty((XmlElement)instanceFile.DocumentElement, "//filter/filterAttributes/filterAttribute", "name", "basedOn");
            UpdateInstanceToHaveReferenceNoAttributes(instanceFile.DocumentElement, "//filter/filterAttributes", "attributes");
        }

        /// <summary>
        /// Only the first controlInfo child is used, and nothing happens when there is none. The
        /// itemValues list is converted first, then itemValue and itemDescription each get an
        /// Attribute reference.
        /// </summary>
        public void ConvertFilterControlInfo(XmlNode filterAttributeNode)
        {
            //When there is attributes in control info, attribute references have to be udpated to treat atttribute name
            if (filterAttributeNode.SelectSingleNode("controlInfo") != null) 
            { 
                XmlElement controlInfoElement =  (XmlElement)filterAttributeNode.SelectSingleNode("controlInfo");
                UpdateInstanceWithChildReferenceListImportedAsString(controlInfoElement, "itemValues", "itemValue");
                UpdateInstanceWithChildReference(controlInfoElement, "itemValue", ObjClass.Attribute);
                UpdateInstanceWithChildReference(controlInfoElement, "itemDescription", ObjClass.Attribute);
            }

        }


        
    }
}
