/*
 * Converts one tab element of an XML settings document in place. It reads the tab's update and
 * delete actions to build a "modes" child that records whether each action is native and under
 * what condition. It then handles the tab in one of two ways. A tab with no transaction of its
 * own, or one that uses the main transaction, becomes the general tab when none exists yet: its
 * attribute links become auto-link entries and its actions are limited to display mode. Any other
 * tab is tied to its own transaction. The helpers below join argument nodes into a parameter
 * string and set a property on a transaction attribute.
 */
using System.Linq;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Custom;

namespace GarmeLin.GarroTix
{
    internal partial class TalroVo : PatternImportHelper
    {

        /// <summary>
        /// Returns true only when the tab was turned into the general tab and false when it was set
        /// up as a related transaction tab; a call with hasGeneralTab true can never return true.
        /// </summary>
        public bool ConvertTabularNode(XmlElement levelElement, XmlElement entityManagerTab, bool useTransactionInTabularAttributes, bool hasGeneralTab)
        {
            if (useTransactionInTabularAttributes == false)
            {
                // When tabular attributes should not use the transaction, the tab is marked
                // useTransaction="NotInDisplay".
                XmlAttribute useKbModelTransaction = entityManagerTab.OwnerDocument.CreateAttribute("useTransaction");
                useKbModelTransaction.Value = "NotInDisplay";
                entityManagerTab.Attributes.Append(useKbModelTransaction);
            }
            // The description is copied from the name before the name is rewritten further down,
            // so it keeps the tab's name as it was on input.
            entityManagerTab.Attributes.GetNamedItem("description").Value = entityManagerTab.Attributes.GetNamedItem("name").Value;
            string tabTransactionName = GetTabTransactionName(entityManagerTab);
            // An existing modes child is reused, otherwise a new one is created; either way it is
            // appended to the tab after the loop, and appending an existing child moves it to the
            // end.
            XmlElement tabTxtModes = (XmlElement)entityManagerTab.SelectSingleNode("modes");
            if (tabTxtModes == null)
            {
                tabTxtModes = entityManagerTab.OwnerDocument.CreateElement("modes");
            }
            bool hasNativeUpdate = false;
            bool hasNativeDelete = false;
            string tabTxtCondition = "";
            string tabTxtDeleteCondition = "";
            // Only actions named update or delete, in any letter case, are examined. One with an
            // empty gxobject counts as native: its condition is kept and a user event entry is
            // added. One that names a gxobject is renamed UserUpdate or UserDelete instead. If
            // several native updates appear, the last one's condition is kept.
            foreach (XmlNode tabTxtActions in entityManagerTab.SelectNodes("actions/action"))
            {
                if (tabTxtActions.Attributes.GetNamedItem("name").Value.ToLower().Equals("update"))
                {
                    if (string.IsNullOrEmpty(tabTxtActions.Attributes.GetNamedItem("gxobject").Value))
                    {
                        hasNativeUpdate = true;
                        tabTxtCondition = tabTxtActions.Attributes.GetNamedItem("condition").Value;
                        AddUserEventEntry((XmlElement)tabTxtActions);
                    }
                    else
                    {
                        tabTxtActions.Attributes.GetNamedItem("name").Value = "UserUpdate";
                    }
                }
                else if (tabTxtActions.Attributes.GetNamedItem("name").Value.ToLower().Equals("delete"))
                {
                    if (string.IsNullOrEmpty(tabTxtActions.Attributes.GetNamedItem("gxobject").Value))
                    {
                        hasNativeDelete = true;
                        tabTxtDeleteCondition = tabTxtActions.Attributes.GetNamedItem("condition").Value;
                        AddUserEventEntry((XmlElement)tabTxtActions);
                    }
                    else
                    {
                        tabTxtActions.Attributes.GetNamedItem("name").Value = "UserDelete";
                    }
                }
            }
            // Update and Delete start with empty values and become "False" only when no native
            // action of that kind was found, so a tab with a native update keeps Update as an
            // empty string.
            tabTxtModes.Attributes.Append(tabTxtModes.OwnerDocument.CreateAttribute("Update"));
            tabTxtModes.Attributes.Append(tabTxtModes.OwnerDocument.CreateAttribute("Delete"));
            if (hasNativeUpdate == false)
            {
                tabTxtModes.Attributes.GetNamedItem("Update").Value = "False";
            }
            if (hasNativeDelete == false)
            {
                tabTxtModes.Attributes.GetNamedItem("Delete").Value = "False";
            }
            // A condition attribute is written only for a non-empty condition, so a native action
            // without a condition adds no UpdateCondition or DeleteCondition.
            if (tabTxtCondition != "")
            {
                tabTxtModes.Attributes.Append(tabTxtModes.OwnerDocument.CreateAttribute("UpdateCondition"));
                tabTxtModes.Attributes.GetNamedItem("UpdateCondition").Value = tabTxtCondition;
            }
            if (tabTxtDeleteCondition != "")
            {
                tabTxtModes.Attributes.Append(tabTxtModes.OwnerDocument.CreateAttribute("DeleteCondition"));
                tabTxtModes.Attributes.GetNamedItem("DeleteCondition").Value = tabTxtDeleteCondition;
            }
            entityManagerTab.AppendChild(tabTxtModes);
            // The tab's web component, taken from wcname, is listed as obsolete on both paths,
            // before the branch below.
            obsoleteObjects.Add(new KBObjectNameKey(currentModel, ObjClass.WebPanel, new QualifiedName(entityManagerTab.Attributes.GetNamedItem("wcname").Value)));
            // Example: a tab transaction of "" with hasGeneralTab false enters this branch. The
            // same tab with hasGeneralTab true falls through instead, and its empty transaction
            // name is replaced by mainTransactionName.
            if ((tabTransactionName == "" || tabTransactionName == mainTransactionName) && hasGeneralTab == false)
            {
                // The tab whose web component matches the one recorded in the old settings file
                // becomes "<default>". Any other tab is renamed "H" plus wcname, so wcname
                // "WCInvoice" gives "HWCInvoice".
                if (GetGeneralTabWebComponentName(oldSettingsFile, mainTransactionName) == entityManagerTab.Attributes.GetNamedItem("wcname").Value)
                {
                    entityManagerTab.Attributes.GetNamedItem("name").Value = "<default>";
                }
                else
                {
                    entityManagerTab.Attributes.GetNamedItem("name").Value = "H" + entityManagerTab.Attributes.GetNamedItem("wcname").Value;
                }
                // A link becomes an auto-link entry only when its webpanel value is present and
                // both the "H"-prefixed web panel and the attribute exist in the current model. In
                // every other case an error is logged on the tab and the link is skipped.
                foreach (XmlNode levelAction in entityManagerTab.SelectNodes("attributes/attribute"))
                {
                    if (levelAction.SelectSingleNode("link") != null)
                    {
                        XmlNode tabTxtWebpanelNode = levelAction.SelectSingleNode("link").Attributes.GetNamedItem("webpanel");
                        var tabTxtWebpanelProperty = tabTxtWebpanelNode == null ? null : tabTxtWebpanelNode.Value;
                        if (tabTxtWebpanelProperty == null)
                        {
                            LogInstanceError(entityManagerTab, string.Format("Link to web panel {0} not found. Add link to converted object in {1} transaction attribute webpanelproperty", tabTxtWebpanelProperty,
                                    levelAction.Attributes.GetNamedItem("attribute").Value));
                        }
                        else
                        {
                            var objectWebPanelLink = Jalnora.Genexus.Common.Objects.WebPanel.Get(currentModel, new QualifiedName("H" + FindWebpanelObjectRefFromActionImported(tabTxtWebpanelProperty)));
                            if (objectWebPanelLink == null)
                            {
                                LogInstanceError(entityManagerTab, string.Format("Link to web panel {0} not found. Add link to converted object in {1} transaction attribute webpanelproperty", tabTxtWebpanelProperty,
                                        levelAction.Attributes.GetNamedItem("attribute").Value));
                            }
                            else if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, levelAction.Attributes.GetNamedItem("attribute").Value) == null)
                            {
                                LogInstanceError(entityManagerTab, string.Format("Attribute {0} referenced in 90 General Tab not found on KB", levelAction.Attributes.GetNamedItem("attribute").Value));
                            }
                            else
                            {
                                // The link's argument nodes are joined by their names into the
                                // parameter string of the entry.
                                _autoLinkTransactionAttribute.Add(new AutoLinkTransactionAttribute(Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, levelAction.Attributes.GetNamedItem("attribute").Value).Name,
                                        new KBObjectReference(objectWebPanelLink.Key), ConvertParametersNodeToString(levelAction.SelectSingleNode("link").SelectNodes("arguments/argument"))));
                            }
                        }
                    }
                    // Separately from any link, an attribute marked autolink="false" adds an entry
                    // that switches auto-link off, as long as the attribute exists in the model.
                    // An attribute with both a valid link and autolink="false" therefore gets two
                    // entries.
                    if (levelAction.Attributes.GetNamedItem("autolink").Value.ToLower().Equals("false"))
                    {
                        if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, levelAction.Attributes.GetNamedItem("attribute").Value) != null)
                        {
                            _autoLinkTransactionAttribute.Add(new AutoLinkTransactionAttribute(Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, levelAction.Attributes.GetNamedItem("attribute").Value).Name, "False"));
                        }
                    }
                }
                // Every action is limited to display mode. An empty condition is replaced
                // outright, while a condition such as "&X > 0" becomes "&X > 0 and (&Mode =
                // K2BTrnMode.Display)".
                foreach (XmlNode levelAction in entityManagerTab.SelectNodes("actions/action"))
                {
                    XmlNode actionCondition = levelAction.Attributes.GetNamedItem("condition");
                    if (string.IsNullOrEmpty(actionCondition.Value))
                    {
                        actionCondition.Value = "&Mode = K2BTrnMode.Display";
                    }
                    else
                    {
                        actionCondition.Value = actionCondition.Value + " and (&Mode = K2BTrnMode.Display)";
                    }
                }
                SetEntityPanelName(entityManagerTab, "general");
                return true;
            }
            // This fallback matters only when hasGeneralTab kept an empty-transaction tab out of
            // the branch above.
            if (tabTransactionName == string.Empty)
            {
                tabTransactionName = mainTransactionName;
            }
            // The naming rule matches the general-tab case, but the comparison uses the web
            // component name computed from the main and tab transactions.
            string tabWebComponentName = GetTabWebComponentName(mainTransactionName, tabTransactionName);
            if (entityManagerTab.Attributes.GetNamedItem("wcname").Value == tabWebComponentName)
            {
                entityManagerTab.Attributes.GetNamedItem("name").Value = "<default>";
            }
            else
            {
                entityManagerTab.Attributes.GetNamedItem("name").Value = "H" + entityManagerTab.Attributes.GetNamedItem("wcname").Value;
            }
            SetRelatedTransactionInTab(entityManagerTab, tabTransactionName);
            SetEntityPanelName(entityManagerTab, "paralelTransaction");
            return false;
        }

        /// <summary>
        /// Joins the name attributes of the nodes with ", " and skips nodes that have none. Names
        /// A, missing and B give "A, B". The result is empty both for an empty list and for a list
        /// in which no node has a name.
        /// </summary>
        public string ConvertParametersNodeToString(XmlNodeList xmlNodeList)
        {
            if (xmlNodeList.Count == 0)
            {
                return string.Empty;
            }

            return string.Join(", ", xmlNodeList.Cast<XmlNode>().Where(xmlNode => xmlNode.Attributes.GetNamedItem("name") != null).Select(xmlNode => (string)xmlNode.Attributes.GetNamedItem("name").Value));
        }

        /// <summary>
        /// Looks up the attribute by name in the transaction. When it is not found, the method
        /// returns false and changes nothing; otherwise it sets the property on that attribute and
        /// returns true.
        /// </summary>
        public bool SetPropertyInTransactionAttribute(Transaction trn, string attributeName, string propertyName, object value)
        {
            Jalnora.Genexus.Common.Parts.TransactionAttribute transactionAttribute;

            transactionAttribute = (Jalnora.Genexus.Common.Parts.TransactionAttribute)trn.Attributes.Get(attributeName);

            if (transactionAttribute == null)
            {
                return false;
            }

            transactionAttribute.TransactionAttributeProperties.SetPropertyValue(propertyName, value);

            return true;
        }
    }
}
