/*
 * Converts one tab element of an older entity-manager XML settings document into the newer tab
 * format, while recording side results in shared helper state. ConvertTabularNode copies the tab's
 * built-in Update and Delete actions and their conditions into a modes element. It records the
 * tab's old web panel as obsolete. It then treats the tab either as the main transaction's general
 * tab or as a tab for a related transaction. On the general-tab path it collects attribute link
 * settings through ConvertParametersNodeToString and limits the remaining actions to display mode.
 * SetPropertyInTransactionAttribute is a small helper that sets a property on a named attribute of
 * a transaction.
 */
using System.Collections;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using LanviRa;

namespace GarmeLin.GarroTix
{
    internal partial class TalroVo : PatternImportHelper
    {
        #region Import

        /// <summary>
        /// Returns true when the tab was handled as the general tab of the main transaction, and
        /// false when it became a related-transaction tab. The caller can pass that result as
        /// hasGeneralTab for later tabs, so at most one tab takes the general path.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] public bool ConvertTabularNode(XmlElement levelElement, XmlElement entityManagerTab, bool useTransactionInTabularAttributes, bool hasGeneralTab)
        {
            // When tabular attributes should not use the transaction, the tab is marked with
            // useTransaction="NotInDisplay".
            if (!useTransactionInTabularAttributes)
            {
                XmlAttribute enableUseTransactionAttribute = entityManagerTab.OwnerDocument.CreateAttribute("useTransaction");
                enableUseTransactionAttribute.Value = "NotInDisplay";
                entityManagerTab.Attributes.Append(enableUseTransactionAttribute);
            }

            // The description is copied from the old name here because both exit paths overwrite
            // name later.
            entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;
            string historyTransactionName = GetTabTransactionName(entityManagerTab);

            // An existing modes element is reused, otherwise a new one is created. It is attached
            // or moved to the end of the tab at the AppendChild call below.
            XmlElement myModesElement = (XmlElement)entityManagerTab.SelectSingleNode("modes");
            if (myModesElement == null)
                myModesElement = entityManagerTab.OwnerDocument.CreateElement("modes");

            bool hasUpdate = false, hasDelete = false;
            string updateCondition = "", deleteCondition = "";
            IEnumerator XmlNodesTabActionElements = entityManagerTab.SelectNodes("actions/action").GetEnumerator();
            try
            {
                while (XmlNodesTabActionElements.MoveNext())
                {
                    XmlNode XmlActionNode = (XmlNode)XmlNodesTabActionElements.Current;

                    // An action with an empty gxobject is a built-in Update. It is removed and its
                    // condition is moved into modes. An action that names a gxobject is kept but
                    // renamed UserUpdate, so the delete check below no longer matches it.
                    if (XmlActionNode.Attributes["name"].Value.ToLower() == "update")
                    {
                        if (string.IsNullOrEmpty(XmlActionNode.Attributes["gxobject"].Value))
                        {
                            hasUpdate = true;
                            updateCondition = XmlActionNode.Attributes["condition"].Value;
                            RemoveElement((XmlElement)XmlActionNode);
                        }
                        else
                            XmlActionNode.Attributes["name"].Value = "UserUpdate";
                    }
                    if (XmlActionNode.Attributes["name"].Value.ToLower() == "delete")
                    {
                        // Works the same as the update case. If several built-in Delete actions
                        // exist, the condition of the last one is kept.
                        if (string.IsNullOrEmpty(XmlActionNode.Attributes["gxobject"].Value))
                        {
                            hasDelete = true;
                            deleteCondition = XmlActionNode.Attributes["condition"].Value;
                            RemoveElement((XmlElement)XmlActionNode);
                        }
                        else
                            XmlActionNode.Attributes["name"].Value = "UserDelete";
                    }
                }
            }
            finally
            {
                // The enumerator is disposed only if it implements IDisposable, which matches what
                // a foreach loop would do.
                System.IDisposable disposable = XmlNodesTabActionElements as System.IDisposable;
                if (disposable != null) disposable.Dispose();
            }

            // Both attributes start empty and are set to "False" only when no built-in action was
            // found. A found mode keeps an empty value.
            myModesElement.Attributes.Append(myModesElement.OwnerDocument.CreateAttribute("Update"));
            myModesElement.Attributes.Append(myModesElement.OwnerDocument.CreateAttribute("Delete"));
            if (!hasUpdate)
                myModesElement.Attributes["Update"].Value = "False";
            if (!hasDelete)
                myModesElement.Attributes["Delete"].Value = "False";
            // Condition attributes are written only when the removed action had a non-empty
            // condition.
            if (updateCondition != "")
            {
                myModesElement.Attributes.Append(myModesElement.OwnerDocument.CreateAttribute("UpdateCondition"));
                myModesElement.Attributes["UpdateCondition"].Value = updateCondition;
            }
            if (deleteCondition != "")
            {
                myModesElement.Attributes.Append(myModesElement.OwnerDocument.CreateAttribute("DeleteCondition"));
                myModesElement.Attributes["DeleteCondition"].Value = deleteCondition;
            }
            // AppendChild moves a modes element that is already in the tab to the end, and inserts
            // a newly created one.
            entityManagerTab.AppendChild(myModesElement);

            // The tab's old web panel, identified by wcname, is queued as obsolete on both paths.
            obsoleteObjects.Add(new KBObjectNameKey(currentModel, ObjClass.WebPanel, new QualifiedName(entityManagerTab.Attributes["wcname"].Value)));

            // A tab with no transaction, or with the main transaction, becomes the general tab,
            // but only if no general tab exists yet.
            if ((historyTransactionName == "" || historyTransactionName == mainTransactionName) && !hasGeneralTab)
            {
                // The tab is named "<default>" if its wcname is the main transaction's general web
                // component in the old settings. Otherwise it is named "H" plus wcname, so for
                // example "Orders" becomes "HOrders".
                if (oldSettingsFile.GetGeneralWebComponentName(mainTransactionName) == entityManagerTab.Attributes["wcname"].Value)
                    entityManagerTab.SetAttribute("name", "<default>");
                else
                    entityManagerTab.SetAttribute("name", "H" + entityManagerTab.Attributes["wcname"].Value);

                #region Set attribute link from attribute tabulargrid to transaction
                string wcLink;
                IEnumerator XmlAttributeElements = entityManagerTab.SelectNodes("attributes/attribute").GetEnumerator();
                try
                {
                    while (XmlAttributeElements.MoveNext())
                    {
                        XmlNode currentXmlAttributeNode = (XmlNode)XmlAttributeElements.Current;
                        if (currentXmlAttributeNode.SelectSingleNode("link") != null)
                        {
                            // The web panel from the link is used to look up a panel named "H"
                            // plus the name that GetWebPanelTransactionName returns for it.
                            wcLink = currentXmlAttributeNode.SelectSingleNode("link").Attributes["webpanel"].Value;
                            if (wcLink == null)
                            {
                                LogInstanceError(entityManagerTab, string.Format("Link to web panel {0} not found. Add link to converted object in {1} transaction attribute webpanelproperty", wcLink, currentXmlAttributeNode.Attributes["attribute"].Value));
                            }
                            else
                            {
                                WebPanel webP2 = WebPanel.Get(currentModel, new QualifiedName("H" + GetWebPanelTransactionName(wcLink)));

                                if (webP2 == null)
                                {
                                    LogInstanceError(entityManagerTab, string.Format("Link to web panel {0} not found. Add link to converted object in {1} transaction attribute webpanelproperty", wcLink, currentXmlAttributeNode.Attributes["attribute"].Value));
                                }
                                else if (Attribute.Get(currentModel, currentXmlAttributeNode.Attributes["attribute"].Value) != null)
                                {
                                    // Records an auto-link for the attribute. The link points to
                                    // the H-prefixed panel and passes the link's argument names as
                                    // a comma-separated string.
                                    _autoLinkTransactionAttribute.Add(new AutoLinkTransactionAttribute(Attribute.Get(currentModel, currentXmlAttributeNode.Attributes["attribute"].Value).Name, new KBObjectReference(webP2.Key), ConvertParametersNodeToString(currentXmlAttributeNode.SelectSingleNode("link").SelectNodes("arguments/argument"))));
                                }
                                else
                                {
                                    LogInstanceError(entityManagerTab, string.Format("Attribute {0} referenced in 90 General Tab not found on KB", currentXmlAttributeNode.Attributes["attribute"].Value));
                                }
                            }
                        }
                        // Every attribute node is expected to have an autolink attribute. A value
                        // of "false" for an attribute that exists in the model records an entry
                        // with "False".
                        if (currentXmlAttributeNode.Attributes["autolink"].Value.ToLower() == "false" && Attribute.Get(currentModel, currentXmlAttributeNode.Attributes["attribute"].Value) != null)
                            _autoLinkTransactionAttribute.Add(new AutoLinkTransactionAttribute(Attribute.Get(currentModel, currentXmlAttributeNode.Attributes["attribute"].Value).Name, "False"));
                    }
                }
                finally
                {
                    System.IDisposable disposable = XmlAttributeElements as System.IDisposable;
                    if (disposable != null) disposable.Dispose();
                }
                #endregion

                // This second pass sees only the actions left after the built-in Update and Delete
                // actions were removed above.
                XmlNodesTabActionElements = entityManagerTab.SelectNodes("actions/action").GetEnumerator();
                try
                {
                    while (XmlNodesTabActionElements.MoveNext())
                    {
                        XmlNode XmlActionNode = (XmlNode)XmlNodesTabActionElements.Current;

                        // Every remaining tab action is limited to display mode. An existing
                        // condition is kept and combined with "and", for example "&X > 0" becomes
                        // "(&X > 0) and (&Mode = K2BTrnMode.Display)".
                        if (string.IsNullOrEmpty(XmlActionNode.Attributes["condition"].Value))
                            XmlActionNode.Attributes["condition"].Value = "&Mode = K2BTrnMode.Display";
                        else
                            XmlActionNode.Attributes["condition"].Value = "(" + XmlActionNode.Attributes["condition"].Value + ") and (&Mode = K2BTrnMode.Display)";
                    }
                }
                finally
                {
                    System.IDisposable disposable = XmlNodesTabActionElements as System.IDisposable;
                    if (disposable != null) disposable.Dispose();
                }

                // On this path, an empty general child is removed before returning.
                RemoveIfEmptyNode(entityManagerTab, "general");
                return true;
            }

            // A tab without its own transaction falls back to the main transaction name before the
            // default-tab comparison.
            if (historyTransactionName == string.Empty)
                historyTransactionName = mainTransactionName;

            if (entityManagerTab.Attributes["wcname"].Value == GetTabWebComponentName(mainTransactionName, historyTransactionName))
                entityManagerTab.SetAttribute("name", "<default>");
            else
                entityManagerTab.SetAttribute("name", "H" + entityManagerTab.Attributes["wcname"].Value);

            // Links the tab to its transaction, then drops the paralelTransaction child if it ends
            // up empty.
            SetRelatedTransactionInTab(entityManagerTab, historyTransactionName);
            RemoveIfEmptyNode(entityManagerTab, "paralelTransaction");
            return false;
        }

        /// <summary>
        /// Joins the name attribute of each element node with ", ". For example, arguments A and B
        /// give "A, B". Nodes that are not elements, such as comments, are skipped.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] public string ConvertParametersNodeToString(XmlNodeList xmlNodeList)
        {
            if (xmlNodeList.Count == 0)
                return string.Empty;

            return string.Join(", ", xmlNodeList.Cast<XmlNode>().Where(node => node.NodeType == XmlNodeType.Element).Select(node => node.Attributes["name"].Value));
        }


        /// <summary>
        /// Returns false and changes nothing when the transaction has no attribute with that name.
        /// Otherwise it sets the property and returns true.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] public bool SetPropertyInTransactionAttribute(Transaction trn, string attributeName, string propertyName, object value)
        {
            var attr = trn.Attributes.Get(attributeName);
            if (attr == null)
                return false;
            attr.Properties.SetPropertyValue(propertyName, value);
            return true;
        }

        #endregion
    }
}
