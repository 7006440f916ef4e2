/*
 * Rewrites an entity-manager tab element in place while importing pattern settings. The tab's
 * explicit "update" and "delete" actions are folded into a modes element, and the tab's old web
 * panel is recorded in obsoleteObjects. The tab is then classified either as the general tab of
 * the main transaction or as a tab for a parallel transaction. For a general tab, attribute links
 * and autolink flags are collected into _autoLinkTransactionAttribute, with link arguments built
 * by ConvertParametersNodeToString. All of this reads the class fields currentModel and
 * mainTransactionName.
 */
using System.Linq;
using System.Xml;
using System.Windows.Forms;
using System;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.UI.WizardEngine.Controls;
using Artech.Genexus.Common.Types;
using GarmeLin.K2B.Common;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Packages.Patterns.UI.WizardEngine;
using LanviRa.Utils.UI;
using Artech.Architecture.Common;
using Artech.Common.Helpers.Types;
using System.Runtime.CompilerServices;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.Combinations;
using Artech.Architecture.Common.Services;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Packages.Patterns.Objects.DTOs;

namespace GarmeLin.GarroTix
{
    partial class TalroVo : PatternImportHelper
    {
        /// <summary>
        /// Returns true only when the tab became the general tab, so the caller can pass that back
        /// in hasGeneralTab and make later tabs parallel-transaction tabs.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ConvertTabularNode(XmlElement levelElement, XmlElement entityManagerTab, bool useTransactionInTabularAttributes, bool hasGeneralTab)
        {
            string relatedTransaction;
            
            XmlElement modes;

            bool userUpdate;
            bool userDelete;
            string updateCondition;
            string deleteCondition;
            XmlAttribute useTransactionAtt;
            string wpKeyAttribute;
            WebPanel wp;
            string defaultWcName;

            // When tabular attributes do not use the transaction, the tab is marked "NotInDisplay"
            // before any other change is made.
            if (!useTransactionInTabularAttributes)
            {
                useTransactionAtt = entityManagerTab.OwnerDocument.CreateAttribute("useTransaction");
                useTransactionAtt.Value = "NotInDisplay";
                entityManagerTab.Attributes.Append(useTransactionAtt);
            }
            // The description takes the original name here, because name is overwritten further
            // down with "<default>" or an "H" prefix.
            entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;

            relatedTransaction = GetTabTransactionName(entityManagerTab);
            modes = (XmlElement)entityManagerTab.SelectSingleNode("modes");
            // If there is no modes element, a new one is built and attached at the end of the
            // method.
            if (modes == null)
            {
                modes = entityManagerTab.OwnerDocument.CreateElement("modes");
            }

            userUpdate = false;
            userDelete = false;
            updateCondition = "";
            deleteCondition = "";

            // Every action is expected to carry name, gxobject and condition attributes. The name
            // is compared case-insensitively.
            foreach (XmlNode updatePropXml in entityManagerTab.SelectNodes("actions/action"))
            {
                //if user update is explicit on the ESD, don't add default user update
                if (updatePropXml.Attributes["name"].Value.ToLower() == "update")
                {
                    // An update action that has its own gxobject stays in the actions list as
                    // "UserUpdate". One without a gxobject is removed, and its condition moves to
                    // modes.
                    if (!string.IsNullOrEmpty(updatePropXml.Attributes["gxobject"].Value))
                    {
                        updatePropXml.Attributes["name"].Value = "UserUpdate";
                    }
                    else
                    {
                        userUpdate = true;
                        updateCondition = updatePropXml.Attributes["condition"].Value;
                        RemoveNode((XmlElement)updatePropXml);
                    }
                }
                else if (updatePropXml.Attributes["name"].Value.ToLower() == "delete")
                {
                    if (!string.IsNullOrEmpty(updatePropXml.Attributes["gxobject"].Value))
                    {
                        updatePropXml.Attributes["name"].Value = "UserDelete";
                    }
                    else
                    {
                        userDelete = true;
                        deleteCondition = updatePropXml.Attributes["condition"].Value;
                        RemoveNode((XmlElement)updatePropXml);
                    }
                }
            }

            // Each attribute starts out empty. If the element already has an attribute of the same
            // name, appending replaces it.
            modes.Attributes.Append(modes.OwnerDocument.CreateAttribute("Update"));
            modes.Attributes.Append(modes.OwnerDocument.CreateAttribute("Delete"));

            // Update stays empty when a plain update action was found and becomes "False" when
            // none was. Delete below follows the same rule.
            if (!userUpdate)
            {
                modes.Attributes["Update"].Value = "False";
            }

            if (!userDelete)
            {
                modes.Attributes["Delete"].Value = "False";
            }

            // A condition is written only if it is non-empty, so a plain action with an empty
            // condition adds no UpdateCondition or DeleteCondition.
            if (updateCondition != "")
            {
                modes.Attributes.Append(modes.OwnerDocument.CreateAttribute("UpdateCondition"));
                modes.Attributes["UpdateCondition"].Value = updateCondition;
            }

            if (deleteCondition != "")
            {
                modes.Attributes.Append(modes.OwnerDocument.CreateAttribute("DeleteCondition"));
                modes.Attributes["DeleteCondition"].Value = deleteCondition;
            }

            // When modes was already a child of the tab, appending it moves it to the end rather
            // than duplicating it.
            entityManagerTab.AppendChild(modes);

            // The tab's current web panel, named by wcname, is marked obsolete whichever branch
            // follows.
            obsoleteObjects.Add(new KBObjectNameKey(currentModel, ObjClass.WebPanel, new QualifiedName(entityManagerTab.Attributes["wcname"].Value)));

            // The first tab that relates to no transaction, or to the main one, becomes the
            // general tab. Once hasGeneralTab is true, such tabs fall through to the
            // parallel-transaction path instead.
            if ((relatedTransaction == "" || relatedTransaction == mainTransactionName) && !hasGeneralTab)
            {
                // For example, with oldSettingsFile "X" and main transaction "Customer", a wcname
                // of "XCustomer" makes this the default tab; any other wcname W gives the name
                // "HW".
                if (String.Format("{0}{1}", oldSettingsFile, this.mainTransactionName) == entityManagerTab.Attributes["wcname"].Value)
                {
                    entityManagerTab.Attributes["name"].Value = "<default>";
                }
                else
                {
                    entityManagerTab.Attributes["name"].Value = "H" + entityManagerTab.Attributes["wcname"].Value;
                }

                foreach (XmlNode attributeXml in entityManagerTab.SelectNodes("attributes/attribute"))
                {
                    XmlNode link = attributeXml.SelectSingleNode("link");
                    if (link != null)
                    {
                        // The linked web panel is looked up under "H" plus WCName of the key. An
                        // error is logged and nothing is added if the panel or the attribute is
                        // missing from the model.
                        wpKeyAttribute = link.Attributes["webpanel"].Value;
                        if (wpKeyAttribute == null)
                        {
                            LogInstanceError(entityManagerTab, string.Format("Link to web panel {0} not found. Add link to converted object in {1} transaction attribute webpanelproperty", wpKeyAttribute, attributeXml.Attributes["attribute"].Value));
                        }
                        else
                        {
                            wp = WebPanel.Get(currentModel, new QualifiedName("H" + WCName(wpKeyAttribute)));
                            if (wp == null)
                            {
                                LogInstanceError(entityManagerTab, string.Format("Link to web panel {0} not found. Add link to converted object in {1} transaction attribute webpanelproperty", wpKeyAttribute, attributeXml.Attributes["attribute"].Value));
                            }
                            else if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, attributeXml.Attributes["attribute"].Value) == null)
                            {
                                LogInstanceError(entityManagerTab, string.Format("Attribute {0} referenced in 90 General Tab not found on KB", attributeXml.Attributes["attribute"].Value));
                            }
                            else
                            {
                                // The link arguments become a comma-separated list of
                                // non-transient argument names.
                                _autoLinkTransactionAttribute.Add(new AutoLinkTransactionAttribute(Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, attributeXml.Attributes["attribute"].Value).Name, new KBObjectReference(wp.Key), ConvertParametersNodeToString(link.SelectNodes("arguments/argument"))));
                            }
                        }
                    }

                    // Each attribute must carry an autolink attribute. A "false" value turns
                    // autolink off for that attribute, but only when the attribute exists in the
                    // model.
                    if (attributeXml.Attributes["autolink"].Value.ToLower() == "false")
                    {
                        if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, attributeXml.Attributes["attribute"].Value) != null)
                        {
                            _autoLinkTransactionAttribute.Add(new AutoLinkTransactionAttribute(Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, attributeXml.Attributes["attribute"].Value).Name, "False"));
                        }
                    }
                }

                // Every remaining action on the general tab is limited to display mode. An
                // existing condition c becomes "c and (&Mode = K2BTrnMode.Display)".
                foreach (XmlNode node in entityManagerTab.SelectNodes("actions/action"))
                {
                    XmlAttribute condition = node.Attributes["condition"];
                    if (!string.IsNullOrEmpty(condition.Value))
                    {
                        condition.Value = condition.Value + " and (&Mode = K2BTrnMode.Display)";
                    }
                    else
                    {
                        condition.Value = "&Mode = K2BTrnMode.Display";
                    }
                }

                SetTabType(entityManagerTab, "general");
                return true;
            }

            // An empty related transaction only reaches this point when a general tab already
            // exists. It is then treated as the main transaction.
            if (relatedTransaction == string.Empty)
            {
                relatedTransaction = this.mainTransactionName;
            }

            // For example, main "Customer" and related "Invoice" give "CustomerInvoice". A wcname
            // equal to that gives the name "<default>"; otherwise the name is "H" plus the wcname.
            defaultWcName = mainTransactionName + relatedTransaction;
            if (entityManagerTab.Attributes["wcname"].Value == defaultWcName)
            {
                entityManagerTab.Attributes["name"].Value = "<default>";
            }
            else
            {
                entityManagerTab.Attributes["name"].Value = "H" + entityManagerTab.Attributes["wcname"].Value;
            }

            SetRelatedTransactionInTab(entityManagerTab, relatedTransaction);
            SetTabType(entityManagerTab, "paralelTransaction");
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string ConvertParametersNodeToString(XmlNodeList xmlNodeList)
        {
            // An empty argument list gives an empty string.
            if (xmlNodeList.Count == 0)
                return string.Empty;

            // Arguments whose trimmed type is "transient" are skipped, and the others' trimmed
            // names are joined in document order. For example, a, b (transient) and c give "a, c".
            return string.Join(", ", xmlNodeList.Cast<XmlNode>()
                .Where(parameterNode => XmlHelper.GetTrimmedValue(parameterNode, "type") != "transient")
                .Select(parameterNode => XmlHelper.GetTrimmedValue(parameterNode, "name")));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool SetPropertyInTransactionAttribute(Transaction trn, string attributeName, string propertyName, object value)
        {
            // Returns false and changes nothing when the attribute is not in the transaction
            // structure. Otherwise the property is set directly on that structure attribute.
            TransactionAttribute trnAtt = trn.Structure.GetAttribute(attributeName);

            if (trnAtt == null)
            {
                return false;
            }

            trnAtt.Properties.Set(propertyName, value);
            return true;
        }
    }
}
