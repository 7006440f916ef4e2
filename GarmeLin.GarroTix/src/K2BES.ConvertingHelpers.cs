/*
 * Converts one tab element of an entity-manager pattern XML definition into the form the target
 * pattern instance expects, plus two small helpers used by that conversion. ConvertTabularNode
 * rewrites the tab in place: it folds built-in update and delete actions into a modes element and
 * queues the tab's old web component as obsolete. It then either treats the tab as the main
 * transaction's general tab, recording auto-link settings for its attributes, or ties it to a
 * parallel transaction. Results accumulate in class-level collections such as obsoleteObjects and
 * _autoLinkTransactionAttribute rather than being returned.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Extensions;
using Jalnora.Common.Services;
using Jalnora.Genexus.Common.Interfaces;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Packages.Patterns.Objects;
using Jalnora.Udm.Framework;
using KB = Jalnora.Genexus.Common;
using GarmeLin.K2B.Common;
using Jalnora.SELDAZO.Common.Genexus.CodeExpression;
using Jalnora.Packages.Patterns.UI.Wizards.Pages;
using Jalnora.Architecture.Common.Helpers;
using Jalnora.Genexus.Common.Exceptions;
using Jalnora.Architecture.Common.Objects.Parts;
using Jalnora.Packages.Patterns;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common;
using GarmeLin.K2B.Common.Genexus;
using Jalnora.Architecture.Language;

namespace GarmeLin.GarroTix
{
    partial class TalroVo : PatternImportHelper
    {
        /// <summary>
        /// Returns true only when the tab was handled as the general tab of the main transaction,
        /// and false when it was linked to another transaction; in both cases entityManagerTab is
        /// modified in place.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ConvertTabularNode(XmlElement levelElement, XmlElement entityManagerTab, bool useTransactionInTabularAttributes, bool hasGeneralTab)
        {
            string transactionName = null;
            XmlElement modesNode = null;
            bool hasUpdateAction = false;
            bool hasDeleteAction = false;
            string updateCondition = String.Empty;
            string deleteCondition = String.Empty;
            XmlAttribute useTransaction;
            string webPanelName;
            WebPanel webPanel;
            string defaultWebComponentName;

            // The useTransaction attribute with value NotInDisplay is added only when the caller
            // says tabular attributes do not use the transaction.
            if (!useTransactionInTabularAttributes)
            {
                useTransaction = entityManagerTab.OwnerDocument.CreateAttribute("useTransaction");
                useTransaction.Value = "NotInDisplay";
                entityManagerTab.Attributes.Append(useTransaction);
            }
            // The description keeps the original tab name; this must happen before name is
            // overwritten with "<default>" or an "H" prefixed name further down.
            entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;
            transactionName = GetTabTransactionName(entityManagerTab);
            modesNode = (XmlElement)entityManagerTab.SelectSingleNode("modes");
            // A missing modes element is created detached and only attached by the AppendChild
            // below; if it already existed, that AppendChild moves it to the tab's last child
            // position.
            if (modesNode == null)
            {
                modesNode = entityManagerTab.OwnerDocument.CreateElement("modes");
            }

            // Only update or delete actions with an empty gxobject set the mode flags and supply a
            // condition; if several qualify, the last one's condition wins. Those with a gxobject
            // are renamed to UserUpdate or UserDelete instead.
            foreach (XmlNode action in entityManagerTab.SelectNodes("actions/action"))
            {
                if (action.Attributes["name"].Value.ToLower() == "update")
                {
                    if (String.IsNullOrEmpty(action.Attributes["gxobject"].Value))
                    {
                        hasUpdateAction = true;
                        updateCondition = action.Attributes["condition"].Value;
                        UpdateStringValueInPropertyInXml(action as XmlElement);
                    }
                    else
                    {
                        action.Attributes["name"].Value = "UserUpdate";
                    }
                }
                else if (action.Attributes["name"].Value.ToLower() == "delete")
                {
                    if (String.IsNullOrEmpty(action.Attributes["gxobject"].Value))
                    {
                        hasDeleteAction = true;
                        deleteCondition = action.Attributes["condition"].Value;
                        UpdateStringValueInPropertyInXml(action as XmlElement);
                    }
                    else
                    {
                        action.Attributes["name"].Value = "UserDelete";
                    }
                }
            }

            // Both attributes are created with empty values and set to "False" only when no
            // matching built-in action was found, so a present action leaves the value empty.
            modesNode.Attributes.Append(modesNode.OwnerDocument.CreateAttribute("Update"));
            modesNode.Attributes.Append(modesNode.OwnerDocument.CreateAttribute("Delete"));
            if (!hasUpdateAction)
            {
                modesNode.Attributes["Update"].Value = "False";
            }
            if (!hasDeleteAction)
            {
                modesNode.Attributes["Delete"].Value = "False";
            }
            // The conditions were captured before the general-tab branch appends the display-mode
            // clause to action conditions, so the modes element keeps them unchanged.
            if (updateCondition != "")
            {
                modesNode.Attributes.Append(modesNode.OwnerDocument.CreateAttribute("UpdateCondition"));
                modesNode.Attributes["UpdateCondition"].Value = updateCondition;
            }
            if (deleteCondition != "")
            {
                modesNode.Attributes.Append(modesNode.OwnerDocument.CreateAttribute("DeleteCondition"));
                modesNode.Attributes["DeleteCondition"].Value = deleteCondition;
            }
            entityManagerTab.AppendChild(modesNode);
            // The old web component named by wcname is queued as obsolete for every tab, whichever
            // branch follows.
            obsoleteObjects.Add(new KBObjectNameKey(currentModel, ObjClass.WebPanel, new Jalnora.Architecture.Common.Objects.QualifiedName(entityManagerTab.Attributes["wcname"].Value)));

            // General-tab case: the tab has no transaction of its own or uses the main one, and no
            // separate general tab exists.
            if ((transactionName == "" || transactionName == mainTransactionName) && !hasGeneralTab)
            {
                // oldSettingsFile is a format string filled with the main transaction name; a
                // match marks this tab as the default one.
                if (String.Format(oldSettingsFile, mainTransactionName) == entityManagerTab.Attributes["wcname"].Value)
                {
                    entityManagerTab.Attributes["name"].Value = "<default>";
                }
                else
                {
                    entityManagerTab.Attributes["name"].Value = "H" + entityManagerTab.Attributes["wcname"].Value;
                }

                foreach (XmlNode attributeNode in entityManagerTab.SelectNodes("attributes/attribute"))
                {
                    XmlNode linkNode = attributeNode.SelectSingleNode("link");
                    if (linkNode != null)
                    {
                        webPanelName = linkNode.Attributes["webpanel"].Value;
                        if (webPanelName == null)
                        {
                            LogInstanceError(entityManagerTab, $"Link to web panel {webPanelName} not found. Add link to converted object in {attributeNode.Attributes["attribute"].Value} transaction attribute webpanelproperty");
                        }
                        else
                        {
                            // Linked panels are looked up by "H" plus the converted panel name,
                            // the same prefix used for converted tab names.
                            webPanel = (WebPanel)currentModel.Objects.Get(new Jalnora.Architecture.Common.Objects.QualifiedName("H" + GetGenexusForDHHPanelName(webPanelName)));
                            if (webPanel == null)
                            {
                                LogInstanceError(entityManagerTab, $"Link to web panel {webPanelName} not found. Add link to converted object in {attributeNode.Attributes["attribute"].Value} transaction attribute webpanelproperty");
                            }
                            else if (currentModel.Attributes.Get(attributeNode.Attributes["attribute"].Value) != null)
                            {
                                // Records the KB attribute's name, a reference to the panel and
                                // the link's attribute-typed arguments as a comma-separated list.
                                _autoLinkTransactionAttribute.Add(new AutoLinkTransactionAttribute(currentModel.Attributes.Get(attributeNode.Attributes["attribute"].Value).Name,
                                                                                                    new KBObjectReference(webPanel.Key),
                                                                                                    ConvertParametersNodeToString(linkNode.SelectNodes("arguments/argument"))));
                            }
                            else
                            {
                                // Logged when the tab refers to an attribute absent from the
                                // current model.
                                LogInstanceError(entityManagerTab, $"Attribute {attributeNode.Attributes["attribute"].Value} referenced in 90 General Tab not found on KB");
                            }
                        }
                    }
                    // Checked independently of any link, so one attribute can yield both a link
                    // record and an autolink "False" record.
                    if (attributeNode.Attributes["autolink"].Value.ToLower() == "false" && currentModel.Attributes.Get(attributeNode.Attributes["attribute"].Value) != null)
                    {
                        _autoLinkTransactionAttribute.Add(new AutoLinkTransactionAttribute(currentModel.Attributes.Get(attributeNode.Attributes["attribute"].Value).Name, "False"));
                    }
                }

                // Restricts every action to display mode, e.g. "&Total > 0" becomes "&Total > 0
                // and (&Mode = K2BTrnMode.Display)", while an empty condition becomes just the
                // display clause.
                foreach (XmlNode action in entityManagerTab.SelectNodes("actions/action"))
                {
                    if (String.IsNullOrEmpty(action.Attributes["condition"].Value))
                    {
                        action.Attributes["condition"].Value = "&Mode = K2BTrnMode.Display";
                        continue;
                    }
                    XmlAttribute conditionAttribute = action.Attributes["condition"];
                    conditionAttribute.Value = conditionAttribute.Value + " and (&Mode = K2BTrnMode.Display)";
                }
                ConvertActionProceduresNodeToCallEventAction(this, entityManagerTab, "general");
                return true;
            }

            // Reached when a general tab already exists or the tab uses another transaction; an
            // empty name falls back to the main transaction.
            if (transactionName == String.Empty)
            {
                transactionName = (string)mainTransactionName;
            }
            // E.g. main transaction "Customer" and tab transaction "Invoice" give
            // "CustomerInvoice"; a tab whose wcname equals this becomes the default tab.
            defaultWebComponentName = mainTransactionName + transactionName;
            if (entityManagerTab.Attributes["wcname"].Value == defaultWebComponentName)
            {
                entityManagerTab.Attributes["name"].Value = "<default>";
            }
            else
            {
                entityManagerTab.Attributes["name"].Value = "H" + entityManagerTab.Attributes["wcname"].Value;
            }
            // The KB name is resolved only after the default component name is built, so that name
            // uses the tab's own transaction name.
            transactionName = GetTransactionNameInKB(transactionName);
            SetRelatedTransactionInTab(entityManagerTab, transactionName);
            ConvertActionProceduresNodeToCallEventAction(this, entityManagerTab, "paralelTransaction");
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string ConvertParametersNodeToString(XmlNodeList xmlNodeList)
        {
            // Example: arguments typed attribute with sources A and B, plus one of another type,
            // yield "A, B"; other types are skipped.
            if (xmlNodeList.Count == 0)
                return String.Empty;
            return String.Join(", ", xmlNodeList.Cast<XmlNode>()
                                                .Where(m => m.NullSafeSelectSingleNode("type").NullSafeGetAttributeValue() == "attribute")
                                                .Select(m => m.NullSafeSelectSingleNode("source").NullSafeGetAttributeValue()));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool SetPropertyInTransactionAttribute(Transaction trn, string attributeName, string propertyName, object value)
        {
            // Returns false without changes when the transaction has no attribute of that name;
            // otherwise the property is set and true is returned.
            TransactionAttribute att = trn.Attributes.Get(attributeName);
            if (att == null)
            {
                return false;
            }
            att.Properties.Set(propertyName, value);
            return true;
        }
    }
}
