/*
 * Rewrites one tab element of a pattern instance's XML in place and records side effects in state
 * shared across the partial class: the model, the main transaction name, the old settings file,
 * the list of obsolete objects and the list of transaction-attribute autolink entries.
 * ConvertTabularNode turns the tab's update and delete actions into a modes element and schedules
 * the tab's old web component as obsolete. The tab is then either folded into the main
 * transaction, which returns true, or bound to a related transaction, which returns false. The
 * other two methods serve as helpers: one joins link argument texts, the other sets a property on
 * a transaction structure attribute.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml;

using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using GarmeLin.K2B.Common;
using Artech.Packages.Patterns.Custom;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace GarmeLin.GarroTix
{
    internal partial class TalroVo : PatternImportHelper
    {
        /// <summary>
        /// Returns true when the tab was merged into the main transaction's display and its general
        /// element was dropped, and false when it stays a tab tied to its own transaction.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ConvertTabularNode(XmlElement levelElement, XmlElement entityManagerTab, bool useTransactionInTabularAttributes, bool hasGeneralTab)
        {
            string str                  = null;
            XmlElement xmlModes         = null;
            bool hasUpdateAction        = false;
            bool hasDeleteAction        = false;

            string deleteCondition = ""
                , updateCondition = "";

            XmlAttribute useTransaction;

            // The useTransaction attribute is added only when the caller says tabular attributes
            // do not use the transaction, and its value is always NotInDisplay.
            if (!useTransactionInTabularAttributes)
            {
                useTransaction = entityManagerTab.OwnerDocument.CreateAttribute("useTransaction");
                useTransaction.Value = "NotInDisplay";
                entityManagerTab.Attributes.Append(useTransaction);
            }

            // The name is copied into description before either branch below overwrites name with
            // "<default>" or an H-prefixed web component name.
            entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;

            str = GetTabTransactionName(entityManagerTab);

            // <modes>
            xmlModes = (XmlElement)entityManagerTab.SelectSingleNode("modes");
            // An existing modes element is reused; the AppendChild further down moves it to the
            // end of the tab instead of duplicating it.
            if (xmlModes == null)
                xmlModes = entityManagerTab.OwnerDocument.CreateElement("modes");

            // Matching is case-insensitive, so "Update" and "UPDATE" both match. An action that
            // calls a gxobject is kept and renamed UserUpdate or UserDelete, while an action
            // without one is removed and turned into a mode flag and condition.
            foreach (XmlNode xmlNode in entityManagerTab.SelectNodes("actions/action"))
            {
                XmlAttribute xmlNameAttribute = xmlNode.Attributes["name"];
                if (xmlNameAttribute.Value.ToLower() == "update")
                {
                    if (!String.IsNullOrWhiteSpace(xmlNode.Attributes["gxobject"].Value))
                    {
                        xmlNameAttribute.Value = "UserUpdate";
                    }
                    else
                    {
                        hasUpdateAction = true;
                        updateCondition = xmlNode.Attributes["condition"].Value;
                        RemoveElement((XmlElement)xmlNode);
                    }
                }
                else if (xmlNameAttribute.Value.ToLower() == "delete")
                {
                    if (!String.IsNullOrWhiteSpace(xmlNode.Attributes["gxobject"].Value))
                    {
                        xmlNameAttribute.Value = "UserDelete";
                    }
                    else
                    {
                        hasDeleteAction = true;
                        deleteCondition = xmlNode.Attributes["condition"].Value;
                        RemoveElement((XmlElement)xmlNode);
                    }
                }
            }

            // Both attributes start with an empty value, so when a plain action was found the flag
            // stays empty, and it becomes "False" only when no such action existed.
            xmlModes.Attributes.Append(entityManagerTab.OwnerDocument.CreateAttribute("Update"));
            xmlModes.Attributes.Append(entityManagerTab.OwnerDocument.CreateAttribute("Delete"));

            if (!hasUpdateAction)
                xmlModes.Attributes["Update"].Value = "False";

            if (!hasDeleteAction)
                xmlModes.Attributes["Delete"].Value = "False";

            // When several plain update actions appear, the condition comes from the last one
            // processed, and an empty condition adds no attribute.
            if (updateCondition != "")
            {
                xmlModes.Attributes.Append(entityManagerTab.OwnerDocument.CreateAttribute("UpdateCondition"));
                xmlModes.Attributes["UpdateCondition"].Value = updateCondition;
            }

            if (deleteCondition != "")
            {
                xmlModes.Attributes.Append(entityManagerTab.OwnerDocument.CreateAttribute("DeleteCondition"));
                xmlModes.Attributes["DeleteCondition"].Value = deleteCondition;
            }

            entityManagerTab.AppendChild(xmlModes);

            string wcName = entityManagerTab.Attributes["wcname"].Value;
            // The old web component is marked obsolete in both branches, before the tab is
            // renamed.
            obsoleteObjects.Add(new KBObjectNameKey(currentModel, ObjClass.WebPanel, new QualifiedName(wcName)));

            // Taken when the tab has no transaction of its own or uses the main one, and only when
            // no separate general tab exists.
            if ((str == "" || str == mainTransactionName) && !hasGeneralTab)
            {
                // For example, a web component named Customers that is not the main transaction's
                // default becomes HCustomers.
                if (oldSettingsFile.GetDefaultWebComponentName(mainTransactionName) == wcName)
                    entityManagerTab.Attributes["name"].Value = "<default>";
                else
                    entityManagerTab.Attributes["name"].Value = "H" + wcName;

                foreach (XmlNode xmlLinkAttributeNode in entityManagerTab.SelectNodes("attributes/attribute"))
                {
                    string attributeName = xmlLinkAttributeNode.Attributes["attribute"].Value;
                    XmlNode xmlLink = xmlLinkAttributeNode.SelectSingleNode("link");
                    // The linked web panel is looked up under "H" plus its converted name. When
                    // the panel or the attribute is missing from the model, an error is logged and
                    // no link entry is added.
                    if (xmlLink != null)
                    {
                        string webpanelName = xmlLink.Attributes["webpanel"].Value;
                        if (webpanelName == null)
                        {
                            LogInstanceError(entityManagerTab, string.Format("Link to web panel {0} not found. Add link to converted object in {1} transaction attribute webpanelproperty", webpanelName, attributeName));
                        }
                        else
                        {
                            WebPanel webPanel = WebPanel.Get(currentModel, new QualifiedName("H" + GetNewObjectName(webpanelName)));
                            if (webPanel == null)
                            {
                                LogInstanceError(entityManagerTab, string.Format("Link to web panel {0} not found. Add link to converted object in {1} transaction attribute webpanelproperty", webpanelName, attributeName));
                            }
                            else if (Attribute.Get(currentModel, attributeName) == null)
                            {
                                LogInstanceError(entityManagerTab, string.Format("Attribute {0} referenced in 90 General Tab not found on KB", attributeName));
                            }
                            else
                            {
                                _autoLinkTransactionAttribute.Add(new AutoLinkTransactionAttribute(Attribute.Get(currentModel, attributeName).Name,
                                                                                                   new KBObjectReference(webPanel.Key),
                                                                                                   this.ConvertParametersNodeToString(xmlLink.SelectNodes("arguments/argument"))));
                            }
                        }
                    }

                    // Only attributes whose autolink is "false" in any letter case, and that exist
                    // in the model, get an entry that disables autolink.
                    if (xmlLinkAttributeNode.Attributes["autolink"].Value.ToLower() != "false")
                        continue;
                    if (Attribute.Get(currentModel, attributeName) == null)
                        continue;
                    _autoLinkTransactionAttribute.Add(new AutoLinkTransactionAttribute(Attribute.Get(currentModel, attributeName).Name, "False"));
                }

                // Each remaining action is limited to display mode. An empty condition becomes the
                // display test alone, and a condition X becomes "X and (&Mode =
                // K2BTrnMode.Display)".
                foreach (XmlNode group in entityManagerTab.SelectNodes("actions/action"))
                {
                    XmlAttribute condition = group.Attributes["condition"];
                    if (String.IsNullOrWhiteSpace(condition.Value))
                        condition.Value = "&Mode = K2BTrnMode.Display";
                    else
                        condition.Value = condition.Value + " and (&Mode = K2BTrnMode.Display)";
                }

                RemoveChildElement(entityManagerTab, "general");
                return true;
            }

            // An empty transaction reaches this point only when a general tab exists, and it then
            // falls back to the main transaction.
            if (str == string.Empty)
                str = mainTransactionName;

            // The tab is named "<default>" only when its web component equals the main
            // transaction's tabular default for this transaction.
            if (wcName == GetTabularWebComponentName(mainTransactionName, str))
                entityManagerTab.Attributes["name"].Value = "<default>";
            else
                entityManagerTab.Attributes["name"].Value = "H" + wcName;

            // The tab is linked to its transaction before the paralelTransaction child is removed.
            SetRelatedTransactionInTab(entityManagerTab, str);
            RemoveChildElement(entityManagerTab, "paralelTransaction");

            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string ConvertParametersNodeToString(XmlNodeList xmlNodeList)
        {
            // An empty list yields an empty string. Otherwise arguments with empty text are
            // skipped, so texts A, empty and B give "A, B".
            if (xmlNodeList.Count == 0)
                return string.Empty;
            return string.Join(", ", xmlNodeList.Cast<XmlNode>().Where(xmlArg => !string.IsNullOrEmpty(xmlArg.InnerText))
                .Select(xmlArg => xmlArg.InnerText));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool SetPropertyInTransactionAttribute(Transaction trn, string attributeName, string propertyName, object value)
        {
            // Returns false without changing anything when the structure has no attribute of that
            // name, and true once the property is set.
            TransactionAttribute trnAttribute = (TransactionAttribute)trn.Structure.GetAttribute(attributeName);
            if (trnAttribute == null)
                return false;

            trnAttribute.Properties.Set(propertyName, value);

            return true;
        }
    }
}
