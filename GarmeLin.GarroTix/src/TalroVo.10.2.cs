/*
 * Converts one old-format tab element of pattern settings XML into the new layout in place, and
 * queues the tab's old web panel, keyed by its wcname, as obsolete. ConvertTabularNode first turns
 * the tab's built-in update and delete actions into a modes element, then takes one of two paths.
 * A tab bound to no transaction or to the main one, when no general tab exists yet, becomes the
 * general tab: its attribute links become auto-link records and its actions are limited to display
 * mode. Any other tab becomes a tab tied to its transaction in the KB.
 */
using System;
using System.Xml;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Udm.Framework;
using Artech.Genexus.Common.Parts;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Custom;
using Jalnora.SELDAZO.WebPanel.KBObjects;
using Artech.Packages.Patterns.Util;
using GarmeLin.K2B.Common;
using Jalnora.SELDAZO.Common.GarroTix;
using System.Runtime.CompilerServices;

namespace GarmeLin.GarroTix
{
    /// <summary>
    /// Builds on PatternImportHelper, whose model, main transaction name, settings file, error log
    /// and obsolete-object list the methods below use.
    /// </summary>
    internal class TalroVo : PatternImportHelper
    {

        /// <summary>
        /// Edits entityManagerTab in place and returns true when the tab was converted as the
        /// general tab, or false when it was tied to a transaction. Expects each action to carry
        /// name, gxobject and condition attributes, and each tab attribute to carry attribute and
        /// autolink.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ConvertTabularNode(XmlElement levelElement, XmlElement entityManagerTab, bool useTransactionInTabularAttributes, bool hasGeneralTab)
        {
            string transactionName;
            XmlElement modesNode;
            bool hasUpdateAction, hasDeleteAction;
            string updateCondition, deleteCondition;

            if (!useTransactionInTabularAttributes)
            {
                XmlAttribute useTransaction = entityManagerTab.OwnerDocument.CreateAttribute("useTransaction");
                useTransaction.Value = "NotInDisplay";
                entityManagerTab.Attributes.Append(useTransaction);
            }

            // Copies name into description before name is overwritten further down with
            // "<default>" or an "H" prefix.
            entityManagerTab.SetAttribute("description", entityManagerTab.GetAttribute("name"));
            transactionName = GetTabTransactionName(entityManagerTab);
            modesNode = (XmlElement)entityManagerTab.SelectSingleNode("modes");
            // An existing modes node is reused; AppendChild below moves it to the end of the tab.
            if (modesNode == null)
            {
                modesNode = entityManagerTab.OwnerDocument.CreateElement("modes");
            }

            hasUpdateAction = false;
            hasDeleteAction = false;
            updateCondition = "";
            deleteCondition = "";

            // An update or delete action (name compared case-insensitively) with a non-empty
            // gxobject is renamed UserUpdate or UserDelete. Without one it counts as the built-in
            // action: it is flagged, its condition is kept and it is converted. If several match,
            // the last condition wins.
            foreach (XmlNode node in entityManagerTab.SelectNodes("actions/action"))
            {
                if (node.Attributes["name"].Value.ToLower() == "update")
                {
                    if (!string.IsNullOrEmpty(node.Attributes["gxobject"].Value))
                    {
                        node.Attributes["name"].Value = "UserUpdate";
                    }
                    else
                    {
                        hasUpdateAction = true;
                        updateCondition = node.Attributes["condition"].Value;
                        ConvertAction((XmlElement)node);
                    }
                }
                if (node.Attributes["name"].Value.ToLower() == "delete")
                {
                    if (!string.IsNullOrEmpty(node.Attributes["gxobject"].Value))
                    {
                        node.Attributes["name"].Value = "UserDelete";
                    }
                    else
                    {
                        hasDeleteAction = true;
                        deleteCondition = node.Attributes["condition"].Value;
                        ConvertAction((XmlElement)node);
                    }
                }
            }

            // Both mode attributes are always added, empty. Each is set to "False" only when no
            // built-in action of that kind was found, and condition attributes are added only for
            // non-empty conditions.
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

            obsoleteObjects.Add(new KBObjectNameKey(currentModel, ObjClass.WebPanel, new QualifiedName(entityManagerTab.Attributes["wcname"].Value)));

            // General-tab path. It is taken only while the caller reports no general tab and the
            // tab's transaction is empty or equals the main one.
            if ((transactionName == "" || transactionName == mainTransactionName) && !hasGeneralTab)
            {
                // The tab becomes "<default>" when its wcname matches the general-tab component
                // read from the old settings. Otherwise it is renamed with an "H" prefix, e.g.
                // wcname "CustomerGeneral" gives "HCustomerGeneral".
                if (GetGeneralTabWebComponentName(oldSettingsFile, mainTransactionName) == entityManagerTab.Attributes["wcname"].Value)
                {
                    entityManagerTab.Attributes["name"].Value = "<default>";
                }
                else
                {
                    entityManagerTab.Attributes["name"].Value = "H" + entityManagerTab.Attributes["wcname"].Value;
                }

                // A linked attribute becomes an auto-link record pointing at web panel "H" plus
                // the minimized link name, with its argument values joined. An error is logged
                // when the link, the panel or the KB attribute is missing.
                foreach (XmlNode node in entityManagerTab.SelectNodes("attributes/attribute"))
                {
                    if (node.SelectSingleNode("link") != null)
                    {
                        var webPanelName = node.SelectSingleNode("link").Attributes["webpanel"]?.Value;

                        if (webPanelName == null)
                        {
                            LogInstanceError(entityManagerTab, string.Format("Link to web panel {0} not found. Add link to converted object in {1} transaction attribute webpanelproperty", webPanelName, node.Attributes["attribute"].Value));
                        }
                        else
                        {
                            WebPanel webPanelObj = (WebPanel)currentModel.GetObject<WebPanel>(new QualifiedName("H" + GetNewNameAfterMinimize(webPanelName)));
                            if (webPanelObj == null)
                            {
                                LogInstanceError(entityManagerTab, string.Format("Link to web panel {0} not found. Add link to converted object in {1} transaction attribute webpanelproperty", webPanelName, node.Attributes["attribute"].Value));
                            }
                            else if (currentModel.GetByName(node.Attributes["attribute"].Value) != null)
                            {
                                _autoLinkTransactionAttribute.Add(new GarmeLin.K2B.Common.AutoLinkTransactionAttribute(currentModel.GetByName(node.Attributes["attribute"].Value).Guid.ToString(), new KBObjectReference(webPanelObj.Key), this.ConvertParametersNodeToString(node.SelectSingleNode("link").SelectNodes("arguments/argument"))));
                            }
                            else
                            {
                                LogInstanceError(entityManagerTab, string.Format("Attribute {0} referenced in 90 General Tab not found on KB", node.Attributes["attribute"].Value));
                            }
                        }
                    }

                    // An attribute marked autolink false (case-insensitive) that exists in the KB
                    // gets a record with value "False".
                    if (node.Attributes["autolink"].Value.ToLower() == "false" && currentModel.GetByName(node.Attributes["attribute"].Value) != null)
                    {
                        _autoLinkTransactionAttribute.Add(new GarmeLin.K2B.Common.AutoLinkTransactionAttribute(currentModel.GetByName(node.Attributes["attribute"].Value).Guid.ToString(), "False"));
                    }
                }

                // This runs after the mode conditions were captured, so modes keep the original
                // text. An empty condition becomes "&Mode = K2BTrnMode.Display", and "&A > 0"
                // becomes "&A > 0 and (&Mode = K2BTrnMode.Display)".
                foreach (XmlNode node in entityManagerTab.SelectNodes("actions/action"))
                {
                    if (string.IsNullOrEmpty(node.Attributes["condition"].Value))
                    {
                        node.Attributes["condition"].Value = "&Mode = K2BTrnMode.Display";
                    }
                    else
                    {
                        node.Attributes["condition"].Value += " and (&Mode = K2BTrnMode.Display)";
                    }
                }

                ConvertWidgetProperties(entityManagerTab, "general");
                return true;
            }

            // Transaction-tab path. An empty transaction name falls back to the main transaction.
            if (transactionName == string.Empty)
            {
                transactionName = mainTransactionName;
            }

            // The tab is named "<default>" only when its wcname matches the component name derived
            // from the main and tab transactions; otherwise it gets the "H" prefix.
            if (entityManagerTab.Attributes["wcname"].Value == GetTabWebComponentName(mainTransactionName, transactionName))
            {
                entityManagerTab.Attributes["name"].Value = "<default>";
            }
            else
            {
                entityManagerTab.Attributes["name"].Value = "H" + entityManagerTab.Attributes["wcname"].Value;
            }

            // Resolves the name as it is known in the KB before binding the tab to it.
            transactionName = GetTransactionNameInKB(transactionName);
            SetRelatedTransactionInTab(entityManagerTab, transactionName);
            ConvertWidgetProperties(entityManagerTab, "paralelTransaction");
            return false;
        }

        /// <summary>
        /// Joins the value attribute of each node named argument, compared trimmed and
        /// case-insensitively, with ", ". For example, values "&amp;Id" and "&amp;Name" give
        /// "&amp;Id, &amp;Name", and an empty list gives an empty string.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string ConvertParametersNodeToString(XmlNodeList xmlNodeList)
        {
            string arguments;

            if (xmlNodeList.Count == 0)
            {
                return string.Empty;
            }

            arguments = string.Join(", ", xmlNodeList.Cast<XmlNode>().Where(node => node.Name.Trim().Equals("argument", StringComparison.OrdinalIgnoreCase)).Select(node => node.Attributes["value"].Value));

            return arguments;
        }

        /// <summary>
        /// Looks up attributeName in the level from trn.Parts.Get&lt;TransactionLevel&gt;(). It
        /// returns false without changing anything when the attribute is absent; otherwise it sets
        /// the property and returns true.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool SetPropertyInTransactionAttribute(Transaction trn, string attributeName, string propertyName, object value)
        {
            TransactionAttribute trnAttribute;

            if ((trnAttribute = (TransactionAttribute)trn.Parts.Get<TransactionLevel>().Attributes.Get(attributeName)) == null)
            {
                return false;
            }

            trnAttribute.GetProperties().SetPropertyValue(propertyName, value);

            return true;
        }
    }
}
