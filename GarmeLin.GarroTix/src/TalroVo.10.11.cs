/*
 * Converts an exported tab element of an entity-manager tabular level into the form the pattern
 * importer expects, and resolves link parameter lists and transaction-attribute properties for
 * that conversion. ConvertTabularNode rewrites the tab in place. It derives a modes element from
 * the tab's update and delete actions and marks the tab's old web component as obsolete. It then
 * takes one of two paths. A tab tied to the main transaction is merged as the general tab and
 * records auto-link entries for its attributes. Any other tab is bound to its related transaction
 * as a parallel transaction.
 */
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Genexus.Common;

namespace GarmeLin.GarroTix
{
    internal class TalroVo : PatternImportHelper
    {
        /// <summary>
        /// Returns true when the tab was merged as the general tab of the main transaction, and
        /// false when it was bound to a separate related transaction.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ConvertTabularNode(XmlElement levelElement, XmlElement entityManagerTab, bool useTransactionInTabularAttributes, bool hasGeneralTab)
        {
            string relatedTransaction;
            XmlElement modesElement;
            bool hasUpdateMode;
            bool hasDeleteMode;
            string updateCondition;
            string deleteCondition;

            // When attributes are not taken from the transaction, the tab is marked so that the
            // transaction does not appear in display mode.
            if (!useTransactionInTabularAttributes)
            {
                XmlAttribute useTransactionAttribute = entityManagerTab.OwnerDocument.CreateAttribute("useTransaction");
                useTransactionAttribute.Value = "NotInDisplay";
                entityManagerTab.Attributes.Append(useTransactionAttribute);
            }

            entityManagerTab.SetAttribute("description", (string)entityManagerTab.GetAttribute("name"));

            relatedTransaction = GetTabTransactionName(entityManagerTab);

            // An existing modes element is reused and a new one is created only when absent.
            // AppendChild later attaches it either way, moving an existing child to the end.
            modesElement = (XmlElement)entityManagerTab.SelectSingleNode("modes");
            if (modesElement == null)
            {
                modesElement = entityManagerTab.OwnerDocument.CreateElement("modes");
            }

            hasUpdateMode = false;
            hasDeleteMode = false;
            updateCondition = "";
            deleteCondition = "";

            // Only built-in update and delete actions, those with an empty gxobject, enable a mode
            // and supply its condition. Actions that call their own object are renamed UserUpdate
            // or UserDelete, so the delete check that follows no longer matches them.
            foreach (XmlNode modeAction in entityManagerTab.SelectNodes("actions/action"))
            {
                if (modeAction.Attributes["name"].Value.ToLower() == "update")
                {
                    if (string.IsNullOrEmpty(modeAction.Attributes["gxobject"].Value))
                    {
                        hasUpdateMode = true;
                        updateCondition = modeAction.Attributes["condition"].Value;
                        ProcessModeAction((XmlElement)modeAction);
                    }
                    else
                    {
                        modeAction.Attributes["name"].Value = "UserUpdate";
                    }
                }

                if (modeAction.Attributes["name"].Value.ToLower() == "delete")
                {
                    if (string.IsNullOrEmpty(modeAction.Attributes["gxobject"].Value))
                    {
                        hasDeleteMode = true;
                        deleteCondition = modeAction.Attributes["condition"].Value;
                        ProcessModeAction((XmlElement)modeAction);
                    }
                    else
                    {
                        modeAction.Attributes["name"].Value = "UserDelete";
                    }
                }
            }

            // Appending an attribute that already exists replaces it, so Update and Delete start
            // out empty and are set to False only when no built-in action enabled that mode.
            modesElement.Attributes.Append(modesElement.OwnerDocument.CreateAttribute("Update"));
            modesElement.Attributes.Append(modesElement.OwnerDocument.CreateAttribute("Delete"));

            if (!hasUpdateMode)
            {
                modesElement.Attributes["Update"].Value = "False";
            }
            if (!hasDeleteMode)
            {
                modesElement.Attributes["Delete"].Value = "False";
            }

            // Conditions are written only when non-empty. With several built-in update actions,
            // the last one's condition wins.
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

            // The tab's own web component, named by wcname, is recorded for removal, since its
            // content now lives in the tab.
            obsoleteObjects.Add(new KBObjectNameKey((KBModel)currentModel, ObjClass.WebPanel, new QualifiedName((string)entityManagerTab.GetAttribute("wcname"))));

            // A tab with no related transaction, or one related to the main transaction, is merged
            // as the general tab, but only when no general tab already exists.
            if ((relatedTransaction == "" || relatedTransaction == mainTransactionName) && !hasGeneralTab)
            {
                // The tab becomes the default one only when the old settings listed this web
                // component for the main transaction. Otherwise it is named "H" plus the component
                // name.
                if ((string)oldSettingsFile.GetProperty(mainTransactionName) == (string)entityManagerTab.GetAttribute("wcname"))
                {
                    entityManagerTab.SetAttribute("name", "<default>");
                }
                else
                {
                    entityManagerTab.SetAttribute("name", "H" + ((string)entityManagerTab.GetAttribute("wcname")));
                }

                foreach (XmlNode attributeNode in entityManagerTab.SelectNodes("attributes/attribute"))
                {
                    string attributeName = attributeNode.Attributes["attribute"].Value;

                    if (attributeNode.SelectSingleNode("link") != null)
                    {
                        string webPanelName = attributeNode.SelectSingleNode("link").Attributes["webpanel"].Value;

                        if (webPanelName == null)
                        {
                            LogInstanceError(entityManagerTab, string.Format("Link to web panel {0} not found. Add link to converted object in {1} transaction attribute webpanelproperty", webPanelName, attributeName));
                        }
                        else
                        {
                            // Linked web panels are looked up under their converted KB name, which
                            // carries the same "H" prefix used for tab names above.
                            WebPanel webPanel = WebPanel.Get(currentModel, new QualifiedName("H" + GetNameInKB(webPanelName)));
                            if (webPanel == null)
                            {
                                LogInstanceError(entityManagerTab, string.Format("Link to web panel {0} not found. Add link to converted object in {1} transaction attribute webpanelproperty", webPanelName, attributeName));
                            }
                            else if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, attributeName) == null)
                            {
                                LogInstanceError(entityManagerTab, string.Format("Attribute {0} referenced in 90 General Tab not found on KB", attributeName));
                            }
                            else
                            {
                                // Each resolvable link becomes an auto-link entry holding the KB
                                // attribute name, the panel reference and the argument values
                                // joined into one parameter string.
                                _autoLinkTransactionAttribute.Add(new AutoLinkTransactionAttribute(Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, attributeName).Name, new KBObjectReference(webPanel.Key), ConvertParametersNodeToString(attributeNode.SelectSingleNode("link").SelectNodes("arguments/argument"))));
                            }
                        }
                    }

                    // An explicit autolink of false is recorded as its own entry, even when the
                    // attribute also produced a link entry above.
                    if (attributeNode.Attributes["autolink"].Value.ToLower() == "false" && Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, attributeName) != null)
                    {
                        _autoLinkTransactionAttribute.Add(new AutoLinkTransactionAttribute(Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, attributeName).Name, "False"));
                    }
                }

                // Merged actions must show only in display mode, so that clause is and-ed onto any
                // existing condition, for example "&A > 0" becomes "&A > 0 and (&Mode =
                // SELDAZOTrnMode.Display)".
                foreach (XmlNode actionNode in entityManagerTab.SelectNodes("actions/action"))
                {
                    XmlAttribute conditionAttribute = actionNode.Attributes["condition"];
                    if (string.IsNullOrEmpty(conditionAttribute.Value))
                    {
                        conditionAttribute.Value = "&Mode = SELDAZOTrnMode.Display";
                    }
                    else
                    {
                        conditionAttribute.Value = conditionAttribute.Value + " and (&Mode = SELDAZOTrnMode.Display)";
                    }
                }

                ProcessAttributesTab(entityManagerTab, "general");
                return true;
            }

            // An empty related transaction falls back to the main one. For example, main
            // "Customer" with related "Invoice" gives the default component name
            // "CustomerInvoice", and a tab whose wcname matches it is named "<default>".
            if (relatedTransaction == string.Empty)
            {
                relatedTransaction = (string)mainTransactionName;
            }

            string defaultComponentName = string.Concat(mainTransactionName, relatedTransaction);
            if ((string)entityManagerTab.GetAttribute("wcname") == defaultComponentName)
            {
                entityManagerTab.SetAttribute("name", "<default>");
            }
            else
            {
                entityManagerTab.SetAttribute("name", "H" + (string)entityManagerTab.GetAttribute("wcname"));
            }

            // The name is converted to its KB form only after the default-name comparison, which
            // uses the exported names.
            relatedTransaction = GetTransactionNameInKB(relatedTransaction);
            SetRelatedTransactionInTab(entityManagerTab, relatedTransaction);
            ProcessAttributesTab(entityManagerTab, "paralelTransaction");
            return false;
        }

        /// <summary>
        /// Joins the value attributes of the given argument nodes with ", " and skips arguments
        /// that have no value attribute. For example, values "&amp;A" and "&amp;B" give "&amp;A,
        /// &amp;B", and an empty list gives an empty string.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string ConvertParametersNodeToString(XmlNodeList xmlNodeList)
        {
            if (xmlNodeList.Count == 0)
            {
                return string.Empty;
            }
            return string.Join(", ", xmlNodeList.Cast<XmlNode>().Where(x => x.Attributes["value"] != null).Select(y => y.Attributes["value"].Value));
        }

        /// <summary>
        /// Sets one property on a named attribute of a transaction. It returns false without
        /// changing anything when the transaction is null or has no such attribute, and true once
        /// the property is assigned.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool SetPropertyInTransactionAttribute(Transaction trn, string attributeName, string propertyName, object value)
        {
            TransactionAttribute tAtt;

            if (trn != null)
            {
                tAtt = (TransactionAttribute)trn[attributeName];
            }
            else
            {
                return false;
            }

            if (tAtt == null)
                return false;

            tAtt.Properties[propertyName] = value;

            return true;
        }
    }
}
