/*
 * Converts one tab element of an imported pattern instance's XML into the form that ConvertNode
 * handles next, and records the objects and attribute links the conversion creates.
 * ConvertTabularNode rewrites the tab in place. It builds a "modes" child from the tab's update
 * and delete actions, marks the tab's old web component as obsolete, and then turns the tab into
 * either the general tab or a parallel transaction tab. ConvertParametersNodeToString turns link
 * arguments into a parameter list. SetPropertyInTransactionAttribute sets one property on one
 * attribute of a transaction structure.
 */
using Artech.Architecture.Common;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Helpers.Searcher;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Interfaces;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.SD;
using Artech.Genexus.Common.Output;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.UI;
using GarmeLin.K2B.Common;
using System;
using System.Linq;
using System.Windows.Forms;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Artech.Architecture.UI.Framework.WorkWith;
using Artech.Common.Properties;
using Artech.Udm.Framework;
using Artech.Architecture.Common.Properties;
using System.Xml;
using LanviRa.Resources;
using LanviRa.Utils;
using Artech.Packages.Patterns.Professional;
using Artech.Common.Framework.Commands;
using Artech.Udm.Framework.Services;
using LanviRa.Utils.V18.Windows;
using Jalnora.SELDAZO.JSON;
using SELDAZO.Packages.Editors.UI;
using Artech.Architecture.Common.Categories;
using Artech.Architecture.Language.Helpers;
using LanviRa.Utils.UI;
using GarmeLin.WorkWithDevices.K2BWWDCommon;
using Jalnora.SELDAZO.ObjectDesigner.Forms;
using Artech.Genexus.Common.Collections;

namespace GarmeLin.GarroTix
{
    internal class TalroVo : PatternImportHelper
    {
        /// <summary>
        /// Returns true when the tab became the general tab and false when it became a parallel
        /// transaction tab. The tab must carry "name", "description" and "wcname" attributes, and
        /// each of its actions must carry "name", "gxobject" and "condition", or these lookups
        /// throw NullReferenceException.
        /// </summary>
        public bool ConvertTabularNode(
          XmlElement levelElement,
          XmlElement entityManagerTab,
          bool useTransactionInTabularAttributes,
          bool hasGeneralTab)
        {
            if (!useTransactionInTabularAttributes)
            {
                // XmlAttributeCollection.Append replaces any attribute of the same name, so an
                // existing useTransaction value is overwritten rather than duplicated.
                XmlAttribute xmlAttribute = entityManagerTab.OwnerDocument.CreateAttribute("useTransaction");
                xmlAttribute.Value = "NotInDisplay";
                entityManagerTab.Attributes.Append(xmlAttribute);
            }
            // The original name is kept as the description because later steps overwrite "name"
            // with "<default>" or an "H" prefix.
            entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;
            string leftName = this.GetTabTransactionName(entityManagerTab);
            // A newly created "modes" element is detached until it is appended, after all its
            // attributes are set.
            XmlElement xmlElement = entityManagerTab["modes"];
            if (xmlElement == null)
                xmlElement = entityManagerTab.OwnerDocument.CreateElement("modes");
            bool hasUpdate = false;
            bool hasDelete = false;
            string updateCondition = "";
            string deleteCondition = "";
            // Only update or delete actions with an empty gxobject count as built-in modes and are
            // converted. Those calling an object are renamed to UserUpdate or UserDelete. That
            // rename happens before the delete test, so one node never matches both tests. If
            // several actions match, the last one's condition wins.
            foreach (XmlNode xmlNode in entityManagerTab.SelectNodes("actions/action"))
            {
                if (xmlNode.Attributes["name"].Value.ToLower() == "update")
                {
                    if (string.IsNullOrEmpty(xmlNode.Attributes["gxobject"].Value))
                    {
                        hasUpdate = true;
                        updateCondition = xmlNode.Attributes["condition"].Value;
                        this.ConvertActionNode((XmlElement)xmlNode);
                    }
                    else
                        xmlNode.Attributes["name"].Value = "UserUpdate";
                }
                if (xmlNode.Attributes["name"].Value.ToLower() == "delete")
                {
                    if (string.IsNullOrEmpty(xmlNode.Attributes["gxobject"].Value))
                    {
                        hasDelete = true;
                        deleteCondition = xmlNode.Attributes["condition"].Value;
                        this.ConvertActionNode((XmlElement)xmlNode);
                    }
                    else
                        xmlNode.Attributes["name"].Value = "UserDelete";
                }
            }
            // Both attributes start with an empty value and are set to "False" only when no
            // built-in action was found.
            xmlElement.Attributes.Append(xmlElement.OwnerDocument.CreateAttribute("Update"));
            xmlElement.Attributes.Append(xmlElement.OwnerDocument.CreateAttribute("Delete"));
            if (!hasUpdate)
                xmlElement.Attributes["Update"].Value = "False";
            if (!hasDelete)
                xmlElement.Attributes["Delete"].Value = "False";
            // A condition attribute is added only when the matching action had a non-empty
            // condition.
            if (updateCondition != "")
            {
                xmlElement.Attributes.Append(xmlElement.OwnerDocument.CreateAttribute("UpdateCondition"));
                xmlElement.Attributes["UpdateCondition"].Value = updateCondition;
            }
            if (deleteCondition != "")
            {
                xmlElement.Attributes.Append(xmlElement.OwnerDocument.CreateAttribute("DeleteCondition"));
                xmlElement.Attributes["DeleteCondition"].Value = deleteCondition;
            }
            // If "modes" already existed, AppendChild moves it to the end of the tab's children.
            entityManagerTab.AppendChild(xmlElement);
            // The tab's old web component is marked obsolete in both branches below.
            this.obsoleteObjects.Add(new KBObjectNameKey((KBModel)this.currentModel, ObjClass.WebPanel, new QualifiedName(entityManagerTab.Attributes["wcname"].Value)));
            // The tab becomes the general tab only when it refers to no transaction or to the main
            // one, and hasGeneralTab is false.
            if ((leftName == "" || leftName == this.mainTransactionName) && !hasGeneralTab)
            {
                // If the tab's web component matches the one recorded in the old settings under
                // the main transaction, it keeps the default name. Otherwise wcname "Foo" gives
                // the name "HFoo".
                if (this.oldSettingsFile[this.mainTransactionName] == entityManagerTab.Attributes["wcname"].Value)
                    entityManagerTab.Attributes["name"].Value = "<default>";
                else
                    entityManagerTab.Attributes["name"].Value = "H" + entityManagerTab.Attributes["wcname"].Value;
                // For each attribute, a link to a web panel becomes an auto-link entry, and
                // autolink="false" becomes an entry that turns auto-linking off.
                foreach (XmlNode xmlNode in entityManagerTab.SelectNodes("attributes/attribute"))
                {
                    XmlNode link = xmlNode["link"];
                    if (link != null)
                    {
                        string webpanelProperty = link.Attributes["webpanel"]?.Value;
                        if (webpanelProperty == null)
                        {
                            this.LogInstanceError(entityManagerTab, string.Format("Link to web panel {0} not found. Add link to converted object in {1} transaction attribute webpanelproperty", webpanelProperty, xmlNode.Attributes["attribute"].Value));
                        }
                        else
                        {
                            // The target is looked up under "H" plus the converted work-with panel
                            // name, the same prefix used for renamed tabs above.
                            WebPanel webPanel = WebPanel.Get(this.currentModel, new QualifiedName("H" + this.ConvertWorkWithWebPanelName(webpanelProperty)));
                            if (webPanel != null)
                            {
                                Jalnora.Genexus.Common.Objects.Attribute attribute = Jalnora.Genexus.Common.Objects.Attribute.Get(this.currentModel, xmlNode.Attributes["attribute"].Value);
                                // Each entry pairs the attribute name, the panel reference and the
                                // argument list built by ConvertParametersNodeToString.
                                if (attribute != null)
                                    this._autoLinkTransactionAttribute.Add(new AutoLinkTransactionAttribute(attribute.Name, new KBObjectReference(webPanel.Key), ConvertParametersNodeToString(link.SelectNodes("arguments/argument"))));
                                else
                                    this.LogInstanceError(entityManagerTab, string.Format("Attribute {0} referenced in 90 General Tab not found on KB", xmlNode.Attributes["attribute"].Value));
                            }
                            else
                                this.LogInstanceError(entityManagerTab, string.Format("Link to web panel {0} not found. Add link to converted object in {1} transaction attribute webpanelproperty", webpanelProperty, xmlNode.Attributes["attribute"].Value));
                        }
                    }
                    // The "autolink" attribute must be present on every tabular attribute node.
                    // Attributes not found in the model are skipped here without logging.
                    if (xmlNode.Attributes["autolink"].Value.ToLower() == "false")
                    {
                        Jalnora.Genexus.Common.Objects.Attribute attribute = Jalnora.Genexus.Common.Objects.Attribute.Get(this.currentModel, xmlNode.Attributes["attribute"].Value);
                        if (attribute != null)
                            this._autoLinkTransactionAttribute.Add(new AutoLinkTransactionAttribute(attribute.Name, "False"));
                    }
                }
                // On the general tab, every action is limited to display mode. An existing
                // condition C becomes "(C) and (&Mode = K2BTrnMode.Display)".
                foreach (XmlNode node in entityManagerTab.SelectNodes("actions/action"))
                {
                    XmlAttribute condition = node.Attributes["condition"];
                    // An empty condition becomes the display-mode test alone, with no surrounding
                    // parentheses.
                    if (string.IsNullOrEmpty(condition.Value))
                        condition.Value = "&Mode = K2BTrnMode.Display";
                    else
                        condition.Value = "(" + condition.Value + ") and (&Mode = K2BTrnMode.Display)";
                }
                this.ConvertNode(entityManagerTab, "general");
                return true;
            }
            // An empty transaction name falls back to the main transaction, so the default-name
            // test and SetRelatedTransactionInTab always receive a name.
            if (leftName == string.Empty)
                leftName = (string)this.mainTransactionName;
            string tabWebComponentName = GetTabWebComponentName(this.mainTransactionName, leftName);
            // The tab keeps the default name only when its web component equals the name derived
            // from the main and related transactions. Otherwise it gets the "H" prefix.
            if (entityManagerTab.Attributes["wcname"].Value == tabWebComponentName)
                entityManagerTab.Attributes["name"].Value = "<default>";
            else
                entityManagerTab.Attributes["name"].Value = "H" + entityManagerTab.Attributes["wcname"].Value;
            this.SetRelatedTransactionInTab(entityManagerTab, leftName);
            this.ConvertNode(entityManagerTab, "paralelTransaction");
            return false;
        }

        /// <summary>
        /// Arguments whose attribute child has an "extended" attribute are dropped. For example,
        /// children "CustomerId", "OrderId" and an extended "Total" give "CustomerId, OrderId". An
        /// empty list gives "". Every argument needs an "attribute" child, or the filter throws.
        /// </summary>
        public string ConvertParametersNodeToString(XmlNodeList xmlNodeList) => xmlNodeList.Count == 0 ? string.Empty : string.Join(", ", xmlNodeList.Cast<XmlNode>().Where<XmlNode>((System.Func<XmlNode, bool>)(n => n["attribute"].Attributes["extended"] == null)).Select<XmlNode, string>((System.Func<XmlNode, string>)(n => n["attribute"].InnerText)));
        /// <summary>
        /// Returns false, setting nothing, when the structure has no attribute of that name.
        /// Otherwise it sets the property and returns true.
        /// </summary>
        public bool SetPropertyInTransactionAttribute(Transaction trn, string attributeName, string propertyName, object value)
        {
            TransactionAttribute transactionAttribute = (TransactionAttribute)trn.TransactionStructureParts.Structure.Get(attributeName);
            if (transactionAttribute == null)
                return false;
            
            transactionAttribute.SetProperty(propertyName, value);
            return true;
        }
    }
}
