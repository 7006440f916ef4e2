/*
 * Rewrites an entity-manager tab element in place into the newer tab layout, recording side
 * effects in shared fields (obsoleteObjects, _autoLinkTransactionAttribute). ConvertTabularNode
 * turns built-in update and delete actions into a modes element and queues the tab's web component
 * as obsolete. It then either treats the tab as the general tab, collecting auto-link entries and
 * limiting actions to display mode, or as a tab bound to a parallel transaction.
 * ConvertParametersNodeToString formats link arguments for those entries, and
 * SetPropertyInTransactionAttribute sets a property on one named attribute of a transaction.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Genexus.Common.Parts;
using Artech.Architecture.Common.Collections;
using Jalnora.SELDAZO.Common;
using GarmeLin.K2B.Common;
using Artech.Architecture.Common.Objects.Properties;

namespace GarmeLin.GarroTix
{
    internal partial class TalroVo : PatternImportHelper
    {
        /// <summary>
        /// Returns true only when the tab becomes the general tab; every other tab is set up as a
        /// parallel-transaction tab and the method returns false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ConvertTabularNode(XmlElement levelElement,
                                       XmlElement entityManagerTab,
                                       bool useTransactionInTabularAttributes,
                                       bool hasGeneralTab)
        {
            // Tabs that do not use the transaction in their attributes get
            // useTransaction="NotInDisplay"; otherwise no such attribute is added.
            if (!useTransactionInTabularAttributes)
            {
                XmlAttribute transactionAttribute = entityManagerTab.OwnerDocument.CreateAttribute("useTransaction");
                transactionAttribute.Value = "NotInDisplay";
                entityManagerTab.Attributes.Append(transactionAttribute);
            }
            // The display name is copied into description before name is overwritten below with
            // "<default>" or "H" plus wcname, so this step must stay first.
            entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;

            string levelTransaction = GetTabTransactionName(entityManagerTab);
            // An existing modes child is reused, otherwise a new one is created; AppendChild at
            // the end either attaches the new element or moves the existing one to the last
            // position.
            XmlElement modesElement = (XmlElement)entityManagerTab.SelectSingleNode("modes");
            if (modesElement == null)
            {
                modesElement = entityManagerTab.OwnerDocument.CreateElement("modes");
            }

            bool hasUpdate = false;
            bool hasDelete = false;
            string updateCondition = "";
            string deleteCondition = "";
            // An update or delete action with an empty gxobject is the built-in one: it is removed
            // and its condition kept for the modes element. One bound to an object is renamed
            // UserUpdate or UserDelete so it stays an ordinary action. Names compare
            // case-insensitively, and with duplicates the last condition wins.
            foreach (XmlNode node in entityManagerTab.SelectNodes("actions/action"))
            {
                if (node.Attributes["name"].Value.ToLower() == "update")
                {
                    if (string.IsNullOrEmpty(node.Attributes["gxobject"].Value))
                    {
                        hasUpdate = true;
                        updateCondition = node.Attributes["condition"].Value;
                        RemoveActionNode((XmlElement)node);
                    }
                    else
                    {
                        node.Attributes["name"].Value = "UserUpdate";
                    }
                }
                else if (node.Attributes["name"].Value.ToLower() == "delete")
                {
                    if (string.IsNullOrEmpty(node.Attributes["gxobject"].Value))
                    {
                        hasDelete = true;
                        deleteCondition = node.Attributes["condition"].Value;
                        RemoveActionNode((XmlElement)node);
                    }
                    else
                    {
                        node.Attributes["name"].Value = "UserDelete";
                    }
                }
            }

            // Append replaces any same-named attribute, so Update and Delete always start empty;
            // they become "False" only when no built-in action was found.
            modesElement.Attributes.Append(modesElement.OwnerDocument.CreateAttribute("Update"));
            modesElement.Attributes.Append(modesElement.OwnerDocument.CreateAttribute("Delete"));
            if (!hasUpdate)
            {
                modesElement.Attributes["Update"].Value = "False";
            }
            if (!hasDelete)
            {
                modesElement.Attributes["Delete"].Value = "False";
            }
            // Condition attributes are written only when the removed action carried a non-empty
            // condition.
            if (updateCondition != "")
            {
                modesElement.Attributes.Append(modesElement.OwnerDocument.CreateAttribute("UpdateCondition"));
                modesElement.Attributes["UpdateCondition"].Value = updateCondition;
            }
            if (deleteCondition != "")
            {
                modesElement.Attributes.Append(modesElement.OwnerDocument.CreateAttribute("DeleteCondition"));
                modesElement.Attributes["DeleteCondition"].Value = deleteCondition;
            }
            entityManagerTab.AppendChild(modesElement);

            // The web component named by wcname is queued as obsolete whichever branch follows.
            obsoleteObjects.Add(new KBObjectNameKey(currentModel, ObjClass.WebPanel, new QualifiedName(entityManagerTab.Attributes["wcname"].Value)));

            // The general path applies when the tab has no transaction or uses the main one, and
            // no general tab exists yet. Example: levelTransaction "" with hasGeneralTab false
            // takes this path.
            if ((levelTransaction == "" || levelTransaction == mainTransactionName) && !hasGeneralTab)
            {
                // The tab named in the settings as the main transaction's general tab becomes
                // "<default>"; any other is prefixed, so wcname "Customer" becomes "HCustomer".
                if (oldSettingsFile.GetGeneralTabName(mainTransactionName) == entityManagerTab.Attributes["wcname"].Value)
                {
                    entityManagerTab.Attributes["name"].Value = "<default>";
                }
                else
                {
                    entityManagerTab.Attributes["name"].Value = "H" + entityManagerTab.Attributes["wcname"].Value;
                }

                foreach (XmlNode attributeNode in entityManagerTab.SelectNodes("attributes/attribute"))
                {
                    // A linked web panel is looked up as "H" plus its KB name. When it is found
                    // and the attribute exists in the KB, an auto-link entry with the joined
                    // arguments is recorded. Otherwise the error is logged and the attribute is
                    // skipped.
                    XmlNode linkNode = attributeNode.SelectSingleNode("link");
                    if (linkNode != null)
                    {
                        string webPanelName = linkNode.Attributes["webpanel"].Value;
                        if (webPanelName != null)
                        {
                            WebPanel webPanel = WebPanel.Get(currentModel, new QualifiedName("H" + GetWebPanelNameInKB(webPanelName)));
                            if (webPanel == null)
                            {
                                LogInstanceError(entityManagerTab, string.Format("Link to web panel {0} not found. Add link to converted object in {1} transaction attribute webpanelproperty", webPanelName, attributeNode.Attributes["attribute"].Value));
                            }
                            else
                            {
                                Jalnora.Genexus.Common.Objects.Attribute linkedAttribute = Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, attributeNode.Attributes["attribute"].Value);
                                if (linkedAttribute != null)
                                {
                                    _autoLinkTransactionAttribute.Add(new AutoLinkTransactionAttribute(linkedAttribute.Name, new KBObjectReference(webPanel.Key), ConvertParametersNodeToString(linkNode.SelectNodes("arguments/argument"))));
                                }
                                else
                                {
                                    LogInstanceError(entityManagerTab, string.Format("Attribute {0} referenced in 90 General Tab not found on KB", attributeNode.Attributes["attribute"].Value));
                                }
                            }
                        }
                        else
                        {
                            LogInstanceError(entityManagerTab, string.Format("Link to web panel {0} not found. Add link to converted object in {1} transaction attribute webpanelproperty", webPanelName, attributeNode.Attributes["attribute"].Value));
                        }
                    }

                    // autolink="false" (any case) records an entry with "False"; attributes
                    // missing from the KB are skipped without logging.
                    if (attributeNode.Attributes["autolink"].Value.ToLower() == "false")
                    {
                        Jalnora.Genexus.Common.Objects.Attribute autoLinkAttribute = Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, attributeNode.Attributes["attribute"].Value);
                        if (autoLinkAttribute != null)
                        {
                            _autoLinkTransactionAttribute.Add(new AutoLinkTransactionAttribute(autoLinkAttribute.Name, "False"));
                        }
                    }
                }

                // Each action still in the tab is restricted to display mode. An empty condition
                // becomes "&Mode = K2BTrnMode.Display", and "&X > 0" becomes "&X > 0 and (&Mode =
                // K2BTrnMode.Display)".
                foreach (XmlNode actionNode in entityManagerTab.SelectNodes("actions/action"))
                {
                    if (string.IsNullOrEmpty(actionNode.Attributes["condition"].Value))
                    {
                        actionNode.Attributes["condition"].Value = "&Mode = K2BTrnMode.Display";
                    }
                    else
                    {
                        XmlAttribute conditionAttribute = actionNode.Attributes["condition"];
                        conditionAttribute.Value = conditionAttribute.Value + " and (&Mode = K2BTrnMode.Display)";
                    }
                }

                SetTabType(entityManagerTab, "general");
                return true;
            }

            // Reached with an empty level transaction only when a general tab already exists; it
            // then falls back to the main transaction.
            if (levelTransaction == string.Empty) levelTransaction = mainTransactionName;
            // The default component name is main plus level, e.g. "Invoice" and "Line" give
            // "InvoiceLine"; a tab whose wcname matches becomes "<default>".
            string webComponentName = mainTransactionName + levelTransaction;
            if (entityManagerTab.Attributes["wcname"].Value == webComponentName)
            {
                entityManagerTab.Attributes["name"].Value = "<default>";
            }
            else
            {
                entityManagerTab.Attributes["name"].Value = "H" + entityManagerTab.Attributes["wcname"].Value;
            }

            // The KB name is resolved only after webComponentName is built, so the comparison
            // above uses the name as written in the tab.
            levelTransaction = GetTransactionNameInKB(levelTransaction);
            SetRelatedTransactionInTab(entityManagerTab, levelTransaction);
            SetTabType(entityManagerTab, "paralelTransaction");
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string ConvertParametersNodeToString(XmlNodeList xmlNodeList)
        {
            // Joins the inner text of the nodes named "argument" with ", ", e.g. A and B give "A,
            // B"; an empty list gives an empty string.
            return xmlNodeList.Count == 0 ? string.Empty : string.Join(", ", xmlNodeList.Cast<XmlNode>().Where(node => node.Name == "argument").Select(node => node.InnerText));
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool SetPropertyInTransactionAttribute(Transaction trn, string attributeName, string propertyName, object value)
        {
            TransactionAttribute transactionMainAttribute = null;
            // Linear search over all attributes, skipping nulls; the first exact, case-sensitive
            // name match is used.
            foreach (TransactionAttribute att in trn.AllAttributes)
            {
                if (att != null)
                {
                    if (att.Name == attributeName)
                    {
                        transactionMainAttribute = att;
                        break;
                    }
                }
            }
            // False means no attribute matched and nothing was changed; true means the property
            // value was set.
            if (transactionMainAttribute == null) return false;

            transactionMainAttribute.GetProperties().SetPropertyValue(propertyName, value);
            return true;
        }
    }
}
