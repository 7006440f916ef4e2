/*
 * Converts one entity-manager tab element of a pattern XML definition, in place, into the newer
 * tab layout. ConvertTabularNode rewrites the tab's naming attributes and folds its plain update
 * and delete actions into a modes element. It then either points the tab at a related transaction
 * and returns false, or gathers auto-link settings for the tab's attributes, limits its remaining
 * actions to display mode and returns true. ConvertParametersNodeToString builds the argument text
 * for each gathered link. State such as currentModel, mainTransactionName, oldSettingsFile,
 * obsoleteObjects and _autoLinkTransactionAttribute is inherited from PatternImportHelper and is
 * shared across calls.
 */
#region

using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Packages.Patterns.Custom;

#endregion

namespace GarmeLin.GarroTix
{
    internal class TalroVo : PatternImportHelper
    {
        #region Public Methods

        /// <summary>
        /// Expects the tab to carry description, name and wcname attributes, and every action to
        /// carry name, gxobject and condition; a missing one throws when its Value is read. A false
        /// result means the tab was retargeted to a transaction, and true means it was kept and its
        /// attribute links were collected.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ConvertTabularNode(XmlElement levelElement, XmlElement entityManagerTab,
            bool useTransactionInTabularAttributes, bool hasGeneralTab)
        {
            // The attribute is added only when the flag is false; when it is true the tab gets no
            // useTransaction attribute here.
            if (!useTransactionInTabularAttributes)
            {
                XmlAttribute useTransNode = entityManagerTab.OwnerDocument.CreateAttribute("useTransaction");
                useTransNode.Value = "NotInDisplay";
                entityManagerTab.Attributes.Append(useTransNode);
            }

            // The old name is copied into description before name is overwritten later with
            // "<default>" or "H" plus wcname.
            entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;
            string relatedTransaction = GetTabTransactionName(entityManagerTab);

            // An existing modes element is reused; a new one stays detached until the AppendChild
            // after the action loop.
            XmlElement modesNode = (XmlElement)entityManagerTab.SelectSingleNode("modes");
            if ((modesNode == null))
            {
                modesNode = entityManagerTab.OwnerDocument.CreateElement("modes");
            }

            bool update = false;
            bool delete = false;
            string updateCondition = "";
            string deleteCondition = "";
            // An update or delete action with a gxobject is kept and renamed. One without a
            // gxobject is removed and only its condition is kept, so with several such actions the
            // last condition wins.
            foreach (XmlNode action in entityManagerTab.SelectNodes("actions/action"))
            {
                string actionName = action.Attributes["name"].Value.ToLower();
                if ((actionName == "update"))
                {
                    if (!string.IsNullOrEmpty(action.Attributes["gxobject"].Value))
                    {
                        action.Attributes["name"].Value = "UserUpdate";
                    }
                    else
                    {
                        update = true;
                        updateCondition = action.Attributes["condition"].Value;
                        RemoveNode((XmlElement)action);
                    }
                }
                else if ((actionName == "delete"))
                {
                    if (!string.IsNullOrEmpty(action.Attributes["gxobject"].Value))
                    {
                        action.Attributes["name"].Value = "UserDelete";
                    }
                    else
                    {
                        delete = true;
                        deleteCondition = action.Attributes["condition"].Value;
                        RemoveNode((XmlElement)action);
                    }
                }
            }

            // Both attributes start out empty and become "False" only when no plain action was
            // found. Example: one plain update with condition "&X > 0" gives Update="",
            // Delete="False" and UpdateCondition="&X > 0".
            modesNode.Attributes.Append(modesNode.OwnerDocument.CreateAttribute("Update"));
            modesNode.Attributes.Append(modesNode.OwnerDocument.CreateAttribute("Delete"));
            if ((update == false))
            {
                modesNode.Attributes["Update"].Value = "False";
            }

            if ((delete == false))
            {
                modesNode.Attributes["Delete"].Value = "False";
            }

            if ((updateCondition != ""))
            {
                modesNode.Attributes.Append(modesNode.OwnerDocument.CreateAttribute("UpdateCondition"));
                modesNode.Attributes["UpdateCondition"].Value = updateCondition;
            }

            if ((deleteCondition != ""))
            {
                modesNode.Attributes.Append(modesNode.OwnerDocument.CreateAttribute("DeleteCondition"));
                modesNode.Attributes["DeleteCondition"].Value = deleteCondition;
            }

            // For a reused modes element this moves it to the end of the tab's children.
            entityManagerTab.AppendChild(modesNode);
            // The web panel named by wcname is listed as obsolete in both branches below.
            obsoleteObjects.Add(new KBObjectNameKey(currentModel, ObjClass.WebPanel,
                new QualifiedName(entityManagerTab.Attributes["wcname"].Value)));

            // Example: with mainTransactionName "Customer", no related transaction and
            // hasGeneralTab true, relatedTransaction becomes "Customer" and generalComponentName
            // becomes "CustomerCustomer".
            if ((((relatedTransaction != "") && (relatedTransaction != mainTransactionName)) || hasGeneralTab))
            {
                if ((relatedTransaction == string.Empty))
                {
                    relatedTransaction = mainTransactionName;
                }

                string generalComponentName = (mainTransactionName + relatedTransaction);
                if ((entityManagerTab.Attributes["wcname"].Value == generalComponentName))
                {
                    entityManagerTab.Attributes["name"].Value = "<default>";
                }
                else
                {
                    entityManagerTab.Attributes["name"].Value = ("H" + entityManagerTab.Attributes["wcname"].Value);
                }

                // This branch returns before any link collection or action-condition change.
                SetRelatedTransactionInTab(entityManagerTab, relatedTransaction);
                RemoveAttribute(entityManagerTab, "paralelTransaction");
                return false;
            }

            // The default name depends on whether wcname matches the general-tab component
            // recorded in the old settings for the main transaction.
            if ((oldSettingsFile.GetGeneralTabComponentName(mainTransactionName) == entityManagerTab.Attributes["wcname"].Value))
            {
                entityManagerTab.Attributes["name"].Value = "<default>";
            }
            else
            {
                entityManagerTab.Attributes["name"].Value = ("H" + entityManagerTab.Attributes["wcname"].Value);
            }

            // Each attribute can add up to two entries: one for its link and another when autolink
            // is "false".
            foreach (XmlNode att in entityManagerTab.SelectNodes("attributes/attribute"))
            {
                XmlNode linkNode = att.SelectSingleNode("link");
                if ((linkNode != null))
                {
                    string panelReferenceName = linkNode.Attributes["webpanel"].Value;
                    if ((panelReferenceName == null))
                    {
                        LogInstanceError(entityManagerTab,
                            string.Format(
                                "Link to web panel {0} not found. Add link to converted object in {1} transaction attribute webpanelproperty",
                                panelReferenceName, att.Attributes["attribute"].Value));
                    }
                    else
                    {
                        // The converted panel is looked up under the same "H" prefix that is used
                        // to name converted tabs above.
                        WebPanel wp = WebPanel.Get(currentModel,
                            new QualifiedName("H" + GetConvertedObjectName(panelReferenceName)));
                        if ((wp == null))
                        {
                            LogInstanceError(entityManagerTab,
                                string.Format(
                                    "Link to web panel {0} not found. Add link to converted object in {1} transaction attribute webpanelproperty",
                                    panelReferenceName, att.Attributes["attribute"].Value));
                        }
                        else if ((Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, att.Attributes["attribute"].Value) == null))
                        {
                            LogInstanceError(entityManagerTab,
                                string.Format("Attribute {0} referenced in 90 General Tab not found on KB",
                                    att.Attributes["attribute"].Value));
                        }
                        else
                        {
                            // The entry stores the knowledge-base attribute's own name, a
                            // reference to the panel and the argument text.
                            _autoLinkTransactionAttribute.Add(new AutoLinkTransactionAttribute(
                                Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, att.Attributes["attribute"].Value).Name,
                                new KBObjectReference(wp.Key),
                                ConvertParametersNodeToString(linkNode.SelectNodes("arguments/argument"))));
                        }
                    }
                }

                // Matching is case-insensitive, so any value other than "false" in any casing
                // skips the explicit entry.
                if ((att.Attributes["autolink"].Value.ToLower() != "false"))
                {
                    continue;
                }

                if ((Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, att.Attributes["attribute"].Value) == null))
                {
                    continue;
                }

                _autoLinkTransactionAttribute.Add(new AutoLinkTransactionAttribute(
                    Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, att.Attributes["attribute"].Value).Name,
                    "False"));
            }

            // This covers the renamed UserUpdate and UserDelete actions as well as any other
            // action. Example: "&A > 0" becomes "&A > 0 and (&Mode = K2BTrnMode.Display)".
            foreach (XmlNode action in entityManagerTab.SelectNodes("actions/action"))
            {
                if (string.IsNullOrEmpty(action.Attributes["condition"].Value))
                {
                    action.Attributes["condition"].Value = "&Mode = K2BTrnMode.Display";
                }
                else
                {
                    action.Attributes["condition"].Value =
                        (action.Attributes["condition"].Value + " and (&Mode = K2BTrnMode.Display)");
                }
            }

            RemoveAttribute(entityManagerTab, "general");
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string ConvertParametersNodeToString(XmlNodeList xmlNodeList)
        {
            if ((xmlNodeList.Count == 0))
            {
                return String.Empty;
            }

            return string.Join(", ", (xmlNodeList.Cast<XmlNode>().Where(node => (node.GetAttribute("Name").ToLower() != "autogenerated"))).Select(node => node.GetAttribute("Name").GetTransactionAttributeName()));
        }

        /// <summary>
        /// Returns false without changing anything when no attribute with that name is found in the
        /// transaction; otherwise it sets the property and returns true.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool SetPropertyInTransactionAttribute(Transaction trn, string attributeName, string propertyName,
            object value)
        {
            TransactionAttribute attribute = ((TransactionAttribute)(trn.Attributes.GetByName(attributeName)));
            if ((attribute == null))
            {
                return false;
            }

            attribute.SetPropertyValue(propertyName, value);
            return true;
        }

        #endregion
    }
}
