/*
 * Converts one tab element of an XML pattern instance in place, turning it into either the general
 * tab or a parallel transaction tab. ConvertTabularNode folds plain update and delete actions into
 * a modes element, registers the tab's old web component as obsolete, then branches on the tab's
 * related transaction. The general branch gathers autolink settings into
 * _autoLinkTransactionAttribute, using ConvertParametersNodeToString for link parameters. The
 * methods rely on shared partial-class state: currentModel, mainTransactionName, oldSettingsFile
 * and obsoleteObjects.
 */
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Packages.Patterns.Custom;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace GarmeLin.GarroTix
{
    internal partial class TalroVo : PatternImportHelper
    {
        /// <summary>
        /// Returns true only when the tab was renamed "general", and false when it became
        /// "paralelTransaction". Passing hasGeneralTab as true always forces the parallel branch.
        /// </summary>
        public bool ConvertTabularNode(XmlElement levelElement, XmlElement entityManagerTab, bool useTransactionInTabularAttributes, bool hasGeneralTab)
        {
            string relatedTransaction;
            XmlElement modesElement;
            bool hasUpdate;
            bool hasDelete;
            string condition;
            string deleteCondition;
            XmlAttribute useTrn;

            IEnumerator xmlEnum;

            // When this flag is false, the tab is marked so that the transaction is not used in
            // display.
            if (!useTransactionInTabularAttributes)
            {
                useTrn = entityManagerTab.OwnerDocument.CreateAttribute("useTransaction");
                useTrn.Value = "NotInDisplay";
                entityManagerTab.Attributes.Append(useTrn);
            }

            // The original name is copied into description before name is overwritten below with
            // "<default>" or an "H"-prefixed name, so the old label survives.
            entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;
            relatedTransaction = GetTabTransactionName(entityManagerTab);

            // An existing modes element is reused. A newly created one stays detached until it is
            // appended further down.
            modesElement = (XmlElement)entityManagerTab.SelectSingleNode("modes");
            if (modesElement == null)
            {
                modesElement = entityManagerTab.OwnerDocument.CreateElement("modes");
            }

            hasUpdate = false;
            hasDelete = false;
            condition = "";
            deleteCondition = "";

            //Convert actions
            xmlEnum = entityManagerTab.SelectNodes("actions/action").GetEnumerator();
            // Update or delete actions that reference an object (gxobject set) are kept and
            // renamed UserUpdate or UserDelete. Those without one are removed and only their
            // condition is kept. If several such actions exist, the last condition read wins.
            while (xmlEnum.MoveNext())
            {
                XmlNode act = (XmlNode)xmlEnum.Current;
                if (act.Attributes["name"].Value.ToLower() == "update")
                {
                    //If referenced object in action parameter exists
                    if (!string.IsNullOrEmpty(act.Attributes["gxobject"].Value))
                    {
                        act.Attributes["name"].Value = "UserUpdate";
                    }
                    else
                    {
                        hasUpdate = true;
                        condition = act.Attributes["condition"].Value;
                        RemoveElement((XmlElement)act);
                    }
                }
                else if (act.Attributes["name"].Value.ToLower() == "delete")
                {
                    //If referenced object in action parameter exists
                    if (!string.IsNullOrEmpty(act.Attributes["gxobject"].Value))
                    {
                        act.Attributes["name"].Value = "UserDelete";
                    }
                    else
                    {
                        hasDelete = true;
                        deleteCondition = act.Attributes["condition"].Value;
                        RemoveElement((XmlElement)act);
                    }
                }
            }

            // Both attributes start empty and are set to "False" only when no built-in action was
            // found. For example, a tab with just a plain delete action gets Update="False" and
            // Delete="".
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
            if (condition != "")
            {
                modesElement.Attributes.Append(modesElement.OwnerDocument.CreateAttribute("UpdateCondition"));
                modesElement.Attributes["UpdateCondition"].Value = condition;
            }
            if (deleteCondition != "")
            {
                modesElement.Attributes.Append(modesElement.OwnerDocument.CreateAttribute("DeleteCondition"));
                modesElement.Attributes["DeleteCondition"].Value = deleteCondition;
            }
            // If modesElement was already a child, AppendChild moves it to the end of the tab
            // rather than duplicating it.
            entityManagerTab.AppendChild(modesElement);

            // The old web component is marked obsolete by its wcname before the branch, so this
            // happens for both outcomes.
            obsoleteObjects.Add(new KBObjectNameKey((KBModel)this.currentModel, ObjClass.WebPanel, new QualifiedName(entityManagerTab.Attributes["wcname"].Value)));

            // The general branch applies only when the tab's transaction is empty or is the main
            // one, and no general tab exists yet.
            if ((relatedTransaction == "" || relatedTransaction == mainTransactionName) && !hasGeneralTab)
            {
                // The tab becomes the default only when its wcname matches the general tab
                // component recorded in the old settings. Otherwise wcname "CustGen" becomes the
                // name "HCustGen".
                if (oldSettingsFile.GetGeneralTabWebComponentName(mainTransactionName) == entityManagerTab.Attributes["wcname"].Value)
                {
                    entityManagerTab.Attributes["name"].Value = "<default>";
                }
                else
                {
                    entityManagerTab.Attributes["name"].Value = "H" + entityManagerTab.Attributes["wcname"].Value;
                }

                xmlEnum = entityManagerTab.SelectNodes("attributes/attribute").GetEnumerator();
                while (xmlEnum.MoveNext())
                {
                    XmlNode attrLevelNode = (XmlNode)xmlEnum.Current;

                    //Add links for autolinks
                    if (attrLevelNode.SelectSingleNode("link") != null)
                    {
                        // A missing link target, web panel or KB attribute is logged against the
                        // tab instead of throwing, and the attribute is skipped. The target panel
                        // is looked up under the "H" prefix plus its converted name.
                        string webPanelRef = attrLevelNode.SelectSingleNode("link").Attributes["webpanel"].Value;

                        WebPanel wpLink;

                        if (webPanelRef == null)
                        {
                            LogInstanceError(entityManagerTab, string.Format("Link to web panel {0} not found. Add link to converted object in {1} transaction attribute webpanelproperty", webPanelRef, attrLevelNode.Attributes["attribute"].Value));
                        }
                        else
                        {
                            wpLink = WebPanel.Get(this.currentModel, new QualifiedName("H" + GetConvertedObjectName(webPanelRef)));

                            if (wpLink == null)
                            {
                                LogInstanceError(entityManagerTab, string.Format("Link to web panel {0} not found. Add link to converted object in {1} transaction attribute webpanelproperty", webPanelRef, attrLevelNode.Attributes["attribute"].Value));
                            }
                            else if (Jalnora.Genexus.Common.Objects.Attribute.Get(this.currentModel, attrLevelNode.Attributes["attribute"].Value) == null)
                            {
                                LogInstanceError(entityManagerTab, string.Format("Attribute {0} referenced in 90 General Tab not found on KB", attrLevelNode.Attributes["attribute"].Value));
                            }
                            else
                            {
                                // Records the attribute's KB name, a reference to the linked web
                                // panel and the comma-joined link argument attributes.
                                _autoLinkTransactionAttribute.Add(new AutoLinkTransactionAttribute(Jalnora.Genexus.Common.Objects.Attribute.Get(this.currentModel, attrLevelNode.Attributes["attribute"].Value).Name, new Architecture.Common.Objects.KBObjectReference(wpLink.Key), ConvertParametersNodeToString(attrLevelNode.SelectSingleNode("link").SelectNodes("arguments/argument"))));
                            }
                        }
                    }

                    // An attribute with autolink set to false gets a "False" entry. Attributes not
                    // found in the KB are skipped silently here.
                    if (attrLevelNode.Attributes["autolink"].Value.ToLower() == "false")
                    {
                        if (Jalnora.Genexus.Common.Objects.Attribute.Get(this.currentModel, attrLevelNode.Attributes["attribute"].Value) == null)
                        {
                            continue;
                        }
                        _autoLinkTransactionAttribute.Add(new AutoLinkTransactionAttribute(Jalnora.Genexus.Common.Objects.Attribute.Get(this.currentModel, attrLevelNode.Attributes["attribute"].Value).Name, "False"));
                    }
                }

                // Every remaining action is restricted to display mode. For example, the condition
                // "&X > 0" becomes "&X > 0 and (&Mode = K2BTrnMode.Display)", and an empty
                // condition becomes just the display test.
                xmlEnum = entityManagerTab.SelectNodes("actions/action").GetEnumerator();
                while (xmlEnum.MoveNext())
                {
                    XmlNode act = (XmlNode)xmlEnum.Current;
                    if (string.IsNullOrEmpty(act.Attributes["condition"].Value))
                    {
                        act.Attributes["condition"].Value = "&Mode = K2BTrnMode.Display";
                    }
                    else
                    {
                        act.Attributes["condition"].Value = act.Attributes["condition"].Value + " and (&Mode = K2BTrnMode.Display)";
                    }
                }

                RenameElement(entityManagerTab, "general");
                return true;
            }

            // A tab with no related transaction falls back to the main transaction in this branch.
            if (relatedTransaction == string.Empty)
            {
                relatedTransaction = mainTransactionName;
            }

            // The default parallel tab is identified by concatenation. With main "Customer" and
            // related "Invoice", wcname "CustomerInvoice" becomes "<default>" and anything else
            // gets the "H" prefix.
            string wpName = mainTransactionName + relatedTransaction;
            if (entityManagerTab.Attributes["wcname"].Value == wpName)
            {
                entityManagerTab.Attributes["name"].Value = "<default>";
            }
            else
            {
                entityManagerTab.Attributes["name"].Value = "H" + entityManagerTab.Attributes["wcname"].Value;
            }

            // The related name is translated to its KB transaction name before being written into
            // the tab.
            relatedTransaction = GetTransactionNameInKB(relatedTransaction);
            SetRelatedTransactionInTab(entityManagerTab, relatedTransaction);
            RenameElement(entityManagerTab, "paralelTransaction");
            return false;
        }

        /// <summary>
        /// Joins the text of each argument's "attribute" child, skipping arguments that have none.
        /// Arguments CustId and InvId yield "CustId, InvId", and an empty list yields an empty
        /// string.
        /// </summary>
        public string ConvertParametersNodeToString(XmlNodeList xmlNodeList)
        {
            if (xmlNodeList.Count == 0)
                return string.Empty;
            return string.Join(", ", xmlNodeList.Cast<XmlNode>().Where(param => param.SelectSingleNode("attribute") != null).Select(param => param.SelectSingleNode("attribute").InnerText));
        }

        /// <summary>
        /// Returns false without changes when the transaction structure has no attribute of that
        /// name. Otherwise the property is set on the underlying attribute object that the
        /// structure entry points to.
        /// </summary>
        public bool SetPropertyInTransactionAttribute(Transaction trn, string attributeName, string propertyName, object value)
        {
            Jalnora.Genexus.Common.Parts.TransactionAttribute trnAttribute = null;

            trnAttribute = (Jalnora.Genexus.Common.Parts.TransactionAttribute)trn.Structure.GetAttribute(attributeName);

            if (trnAttribute == null)
                return false;
            trnAttribute.Attribute.SetPropertyValue(propertyName, value);
            return true;
        }
    }
}
