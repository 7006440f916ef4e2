/*
 * Rewrites pattern instance XML into a new layout. Most public methods take the instance document
 * and run a fixed series of base-class helpers over XPath selections: attribute renames, element
 * renames, name-to-key conversions and variable name conversions. Some methods also edit
 * attributes directly. The order of calls inside each method matters, because later XPaths expect
 * the names left by earlier steps or the names that later renames will remove.
 * PostConversionConvertLink looks up web panels in currentModel and falls back to
 * _dummyWebPanelObject before turning names into keys.
 */
using System;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Custom;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;

namespace GarmeLin.GarroTix
{
    /// <summary>
    /// Holds the conversion steps for one pattern; it keeps no state of its own beyond what the
    /// helper base provides.
    /// </summary>
    class TalroVo : PatternImportHelper
    {
        /// <summary>
        /// Scans actions/action for actions named Excel and Print, remembers whether each is
        /// present and its condition, and then writes Report and Export attributes on the modes
        /// child. The modes child is created if it is absent. For example, a Print action with
        /// condition="X" and no Excel action gives Report="&lt;default&gt;" ReportCondition="X"
        /// Export="False".
        /// </summary>
        public void ConvertStandardActionPrintAndExcelToModes(XmlNode objectNode, bool isTabular)
        {
            XmlNode modesNode = null;
            bool hasPrint = false;
            bool hasExport = false;
            // An empty string means no condition was found, and AddStandardMode then writes no
            // condition attribute.
            string exportCondition = String.Empty;
            string reportCondition = String.Empty;

            if (isTabular)
            {
                // An existing modes element is reused, so the new attributes join whatever it
                // already has.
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
            // Every action must carry a name attribute. If two actions share a name, the later
            // condition wins, but a later action without a condition keeps the earlier value.
            foreach (XmlNode actionNode in objectNode.SelectNodes("actions/action"))
            {
                if (actionNode.Attributes["name"].Value == "Excel")
                {
                    hasExport = true;
                    if (actionNode.Attributes["condition"] != null)
                    {
                        exportCondition = actionNode.Attributes["condition"].Value;
                    }
                }
                if (actionNode.Attributes["name"].Value == "Print")
                {
                    hasPrint = true;
                    if (actionNode.Attributes["condition"] != null)
                    {
                        reportCondition = actionNode.Attributes["condition"].Value;
                    }
                }
            }
            // Report is written before Export, which sets the attribute order on the modes
            // element.
            this.AddStandardMode(modesNode, "Report", hasPrint, reportCondition);
            this.AddStandardMode(modesNode, "Export", hasExport, exportCondition);
        }

        /// <summary>
        /// Writes the attribute named by mode as "&lt;default&gt;" when the mode is present and
        /// "False" otherwise. It then adds mode + "Condition" only when a condition was captured.
        /// </summary>
        public void AddStandardMode(XmlNode modesNode, string mode, bool hasMode, string condition)
        {
            XmlAttribute modeAttribute = null;
            XmlAttribute modeConditionAttribute = null;

            modeAttribute = modesNode.OwnerDocument.CreateAttribute(mode);

            if (hasMode)
            {
                modeAttribute.Value = "<default>";
            }
            else
            {
                modeAttribute.Value = "False";
            }
            // XmlAttributeCollection.Append replaces an existing attribute of the same name, so
            // running this twice on one node overwrites rather than duplicates.
            modesNode.Attributes.Append(modeAttribute);

            if (condition != string.Empty)
            {
                modeConditionAttribute = modesNode.OwnerDocument.CreateAttribute(mode + "Condition");
                modeConditionAttribute.Value = condition;

                modesNode.Attributes.Append(modeConditionAttribute);
            }
        }

        #region Useful link

        /// <summary>
        /// The order matters. The variable names in the name attribute are converted first, then
        /// name becomes value. The parameter elements are renamed before their parent, because the
        /// first three XPaths rely on both the old parent and the old child names.
        /// </summary>
        public void ConvertLink(XmlDocument instanceFile)
        {
            this.ConvertVariableNames(instanceFile.DocumentElement, "//link/parameters/parameter", "name");

            this.RenameAttributes(instanceFile.DocumentElement, "//link/parameters/parameter", "name", "value");

            //parameter -> acabar en argument
            this.RenameElements(instanceFile.DocumentElement, "//link/parameters/parameter", "argument");

            this.RenameElements(instanceFile.DocumentElement, "//link/parameters", "arguments");
        }

        /// <summary>
        /// Runs after the main conversion and checks that each link's webpanel names an existing
        /// web panel before turning that name into a key.
        /// </summary>
        public void PostConversionConvertLink(XmlDocument instanceFile)
        {
            foreach (XmlElement itemNode in instanceFile.SelectNodes("//link"))
            {
                // The lookup uses the valid form of the name with "H" in front, so a webpanel
                // value of "Orders" is searched as "HOrders".
                if (KBObject.Get(currentModel, Jalnora.Genexus.Common.ObjClass.WebPanel, new QualifiedName("H" + this.GetValidName(itemNode.Attributes["webpanel"].Value))) == null)
                {
                    string message = "Link to web panel " + itemNode.Attributes["webpanel"].Value.ToString() + " doesn´t exist in Knowledge Base. Fix object name in converted instance";
                    LogWarning(message);
                    // The instance error is attached to the link's great-grandparent node.
                    LogInstanceError(itemNode.ParentNode.ParentNode.ParentNode, message);
                    // Substituting the placeholder panel's name lets the key conversion below
                    // resolve to an object that exists.
                    itemNode.Attributes["webpanel"].Value = _dummyWebPanelObject.Name;
                }

                this.ConvertNameToKey(itemNode,
                                      "webpanel", Jalnora.Genexus.Common.ObjClass.WebPanel);
            }
        }
        #endregion

        #region Attributes and variables
        /// <summary>
        /// Repeats the same three steps for selection, view and tab parameters. The domain
        /// attribute is renamed to basedOn before the key conversion, which reads basedOn.
        /// </summary>
        public void ConvertSelectionViewAndTabsParameters(XmlDocument instanceFile)
        {
            this.RenameAttributes(instanceFile.DocumentElement, "//selection/parameters/parameter",
                                  "domain", "basedOn");
            this.ConvertNamesToKeys(instanceFile.DocumentElement, "//selection/parameters/parameter",
                                    "basedOn", Jalnora.Genexus.Common.ObjClass.Domain);
            this.ConvertVariableNames(instanceFile.DocumentElement, "//selection/parameters/parameter",
                                      "name");
            this.RenameAttributes(instanceFile.DocumentElement, "//view/parameters/parameter",
                                  "domain", "basedOn");
            this.ConvertNamesToKeys(instanceFile.DocumentElement, "//view/parameters/parameter",
                                    "basedOn", Jalnora.Genexus.Common.ObjClass.Domain);
            this.ConvertVariableNames(instanceFile.DocumentElement, "//view/parameters/parameter",
                                      "name");
            this.RenameAttributes(instanceFile.DocumentElement, "//tab/parameters/parameter",
                                  "domain", "basedOn");
            this.ConvertNamesToKeys(instanceFile.DocumentElement, "//tab/parameters/parameter",
                                    "basedOn", Jalnora.Genexus.Common.ObjClass.Domain);
            this.ConvertVariableNames(instanceFile.DocumentElement, "//tab/parameters/parameter",
                                      "name");
        }

        /// <summary>
        /// The domain attribute becomes a basedOn key. Elements named with a leading "&amp;" become
        /// variables with the "&amp;" stripped, and a nonempty value is copied to onLoadValue. The
        /// remaining attribute elements get their name turned into an attribute key.
        /// </summary>
        public void ConvertAttributesAndVariables(XmlDocument instanceFile)
        {
            this.RenameAttributes(instanceFile.DocumentElement, "//attribute",
                                  "domain", "basedOn");

            this.ConvertNamesToKeys(instanceFile.DocumentElement, "//attribute",
                                    "basedOn", Jalnora.Genexus.Common.ObjClass.Domain);

            this.RenameElements(instanceFile.DocumentElement, "//attribute[starts-with(@name, \"&\")]",
                                "variable");

            foreach (XmlNode xmlElement in instanceFile.DocumentElement.SelectNodes("//attributes/variable"))
            {
                // For example, "&Count" becomes "Count". Names without "&" are left as they are.
                if (xmlElement.Attributes["name"].Value.StartsWith("&"))
                {
                    xmlElement.Attributes["name"].Value = xmlElement.Attributes["name"].Value.Substring(1);
                }

                // The onLoadValue copy is skipped when value is missing or empty, and the original
                // value attribute is kept.
                if (xmlElement.Attributes["value"] == null)
                    continue;
                if (string.IsNullOrEmpty(xmlElement.Attributes["value"].Value))
                    continue;

                XmlAttribute attribute = xmlElement.OwnerDocument.CreateAttribute("onLoadValue");
                attribute.Value = xmlElement.Attributes["value"].Value;
                xmlElement.Attributes.Append(attribute);
            }

            this.RenameAttributes(instanceFile.DocumentElement, "//attribute",
                                  "name", "attribute");

            this.ConvertNamesToKeys(instanceFile.DocumentElement, "//attribute",
                                    "attribute", Jalnora.Genexus.Common.ObjClass.Attribute);

            this.FixVariableBasedOnProperty((XmlElement)instanceFile.DocumentElement,
                                            "//attributes/variable", "name", "basedOn");
        }
        #endregion

        #region Order

        /// <summary>
        /// Convierte atributos en orden
        /// </summary>
        public void ConvertOrderAttributes(XmlDocument instanceFile)
        {
            //Convertir atributo de ordenación -> orderAttribute @ name
            this.RenameAttributes(instanceFile.DocumentElement, "//orderAttribute",
                                  "name", "attribute");

            // The key conversion has to come after the rename to attribute. The element rename has
            // to come last, because afterwards //orderAttribute no longer matches.
            this.ConvertNamesToKeys(instanceFile.DocumentElement, "//orderAttribute",
                                    "attribute", Jalnora.Genexus.Common.ObjClass.Attribute);

            //Convert order/orderAttribute "attribute" node
            this.RenameElements(instanceFile.DocumentElement, "//order/orderAttribute",
                                "attribute");
        }
        #endregion

        #region Filters
        /// <summary>
        /// Each filterAttribute must carry saveState, name and Enable attributes. saveState
        /// "&lt;default&gt;" becomes "True", name is made valid, and Enable "false" adds
        /// readOnly="True". controlInfo item attributes are converted, and then domain is handled
        /// as basedOn.
        /// </summary>
        public void ConvertFilters(XmlDocument instanceFile)
        {
            foreach (XmlNode xmlnode in instanceFile.DocumentElement.SelectNodes("//filterAttribute"))
            {
                XmlAttribute attribute;

                if (xmlnode.Attributes["saveState"].Value == "<default>")
                {
                    xmlnode.Attributes["saveState"].Value = "True";
                }

                if (xmlnode.Attributes["saveState"].Value == "<defautl>")
                {
                    xmlnode.Attributes["saveState"].Value = "True";
                }

                xmlnode.Attributes["name"].Value = this.GetValidName(xmlnode.Attributes["name"].Value);

                // The comparison is case-insensitive, so "False" and "FALSE" also add readOnly.
                if (xmlnode.Attributes["Enable"].Value.ToLower() == "false")
                {
                    attribute = xmlnode.OwnerDocument.CreateAttribute("readOnly");
                    attribute.Value = "True";
                    xmlnode.Attributes.Append(attribute);
                }

                this.ConvertFilterControlInfo(xmlnode);
            }

            this.RenameAttributes(instanceFile.DocumentElement, "//filterAttribute",
                                  "domain", "basedOn");

            this.ConvertNamesToKeys(instanceFile.DocumentElement, "//filterAttribute",
                                    "basedOn", Jalnora.Genexus.Common.ObjClass.Domain);

            // This XPath still names filterAttributes, so it must run before that element is
            // renamed to attributes below.
            this.FixVariableBasedOnProperty((XmlElement)instanceFile.DocumentElement,
                                            "//filter/filterAttributes/filterAttribute", "name", "basedOn");

            //Convert filter/filterAttributes node
            this.RenameElements(instanceFile.DocumentElement, "//filter/filterAttributes",
                                "attributes");
        }

        /// <summary>
        /// Acts only on a direct controlInfo child. Without one, the filter attribute is left
        /// unchanged.
        /// </summary>
        public void ConvertFilterControlInfo(XmlNode filterAttributeNode)
        {
            XmlElement controlInfoNode = (XmlElement)filterAttributeNode.SelectSingleNode("controlInfo");
            if (controlInfoNode != null)
            {
                // itemValues is renamed to itemValue first, so that the key conversion on the next
                // line finds it.
                this.RenameAttribute(controlInfoNode, "itemValues", "itemValue");
                this.ConvertNameToKey(controlInfoNode, "itemValue", Jalnora.Genexus.Common.ObjClass.Attribute);
                this.ConvertNameToKey(controlInfoNode, "itemDescription", Jalnora.Genexus.Common.ObjClass.Attribute);
            }
        }
        #endregion
    }
}
