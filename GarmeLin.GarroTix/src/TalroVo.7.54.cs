/*
 * Converts one tab element of an older entity-manager XML settings document into the newer tab
 * form, editing the element in place. ConvertTabularNode rewrites the tab's attributes and builds
 * a modes child from its update and delete actions. It queues the tab's old web component as
 * obsolete and then decides whether the tab becomes the general tab or a parallel-transaction tab.
 * For a general tab it records link and autolink settings for each attribute in
 * _autoLinkTransactionAttribute, using ConvertParametersNodeToString for link arguments, and
 * limits every action to display mode. SetPropertyInTransactionAttribute sets one property on a
 * named attribute of a transaction.
 */
using System;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using GarmeLin.K2B.Common.Exceptions;
using Artech.Udm.Framework;
using System.Xml;
using Artech.Architecture.UI.Framework.Packaging;
using Artech.Genexus.Common.Parts;
using Artech.Architecture.UI.Framework.Services;
using Artech.Genexus.Common;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using Artech.Common.Util;
using Artech.Packages.Patterns.Custom;
using Artech.Common.Helpers.Structure;

namespace GarmeLin.GarroTix
{
    partial class TalroVo : PatternImportHelper
    {
        /// <summary>
        /// Returns true when the tab is converted as the general tab and false when it becomes a
        /// parallel-transaction tab. When hasGeneralTab is true, a tab with an empty or
        /// main-transaction name still goes down the parallel path, because a general tab already
        /// exists.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ConvertTabularNode(XmlElement levelElement, XmlElement entityManagerTab, bool useTransactionInTabularAttributes, bool hasGeneralTab)
        {
            // When tabular attributes do not use the transaction, the tab is marked NotInDisplay.
            if (!useTransactionInTabularAttributes)
            {
                XmlAttribute useTransaction = entityManagerTab.OwnerDocument.CreateAttribute("useTransaction");
                useTransaction.Value = "NotInDisplay";
                entityManagerTab.Attributes.Append(useTransaction);
            }
            // The description is copied from name here because name is overwritten further down
            // with "<default>" or "H" plus wcname.
            entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;
            string name = GetTabTransactionName(entityManagerTab);
            // An existing modes element is reused, or a new one is created. Either way it is
            // appended to the tab at the end of the mode handling.
            XmlElement xmlModes = (XmlElement)entityManagerTab.SelectSingleNode("modes");
            if (xmlModes == null)
            {
                xmlModes = entityManagerTab.OwnerDocument.CreateElement("modes");
            }
            bool updateWithTransaction = false;
            bool deleteWithTransaction = false;
            string updatecondition = "";
            string deleteCondition = "";
            // An update or delete action with an empty gxobject is left to the transaction: its
            // flag is set, its condition is kept and the action is converted. An action with a
            // gxobject is renamed UserUpdate or UserDelete instead. If several such actions exist,
            // the condition of the last one wins.
            foreach (XmlNode xmode in entityManagerTab.SelectNodes("actions/action"))
            {
                if (xmode.Attributes["name"].Value.ToLower() == "update")
                {
                    if (string.IsNullOrEmpty(xmode.Attributes["gxobject"].Value))
                    {
                        updateWithTransaction = true;
                        updatecondition = xmode.Attributes["condition"].Value;
                        ConvertTransactionAction((XmlElement)xmode);
                    }
                    else
                    {
                        xmode.Attributes["name"].Value = "UserUpdate";
                    }
                }
                if (xmode.Attributes["name"].Value.ToLower() == "delete")
                {
                    if (string.IsNullOrEmpty(xmode.Attributes["gxobject"].Value))
                    {
                        deleteWithTransaction = true;
                        deleteCondition = xmode.Attributes["condition"].Value;
                        ConvertTransactionAction((XmlElement)xmode);
                    }
                    else
                    {
                        xmode.Attributes["name"].Value = "UserDelete";
                    }
                }
            }
            // Update and Delete are always added, with an empty value. They are set to "False"
            // only when no action handled by the transaction was found.
            xmlModes.Attributes.Append(xmlModes.OwnerDocument.CreateAttribute("Update"));
            xmlModes.Attributes.Append(xmlModes.OwnerDocument.CreateAttribute("Delete"));
            if (!updateWithTransaction)
            {
                xmlModes.Attributes["Update"].Value = "False";
            }
            if (!deleteWithTransaction)
            {
                xmlModes.Attributes["Delete"].Value = "False";
            }
            // The condition attributes are written only when the matching condition is non-empty.
            if (updatecondition != "")
            {
                xmlModes.Attributes.Append(xmlModes.OwnerDocument.CreateAttribute("UpdateCondition"));
                xmlModes.Attributes["UpdateCondition"].Value = updatecondition;
            }
            if (deleteCondition != "")
            {
                xmlModes.Attributes.Append(xmlModes.OwnerDocument.CreateAttribute("DeleteCondition"));
                xmlModes.Attributes["DeleteCondition"].Value = deleteCondition;
            }
            entityManagerTab.AppendChild(xmlModes);
            // The tab's old web component is queued in obsoleteObjects on both branches.
            obsoleteObjects.Add(new KBObjectNameKey(currentModel, ObjClass.WebPanel, new QualifiedName(entityManagerTab.Attributes["wcname"].Value)));

            // For example, with an empty name and no general tab, the tab is named "<default>" if
            // the old settings give its wcname as the general tab web component. Otherwise wcname
            // X gives the name "HX".
            if ((name == "" || name == mainTransactionName) && !hasGeneralTab)
            {
                if (GetGeneralTabWebComponentName(oldSettingsFile, mainTransactionName) == entityManagerTab.Attributes["wcname"].Value)
                {
                    entityManagerTab.Attributes["name"].Value = "<default>";
                }
                else
                {
                    entityManagerTab.Attributes["name"].Value = "H" + entityManagerTab.Attributes["wcname"].Value;
                }
            }
            else
            {
                // An empty name reaches this point only when a general tab already exists, and it
                // is mapped to the main transaction.
                if (name == string.Empty)
                {
                    name = mainTransactionName;
                }
                string webComponentName = GetTabWebComponentName(mainTransactionName, name);
                if (entityManagerTab.Attributes["wcname"].Value == webComponentName)
                {
                    entityManagerTab.Attributes["name"].Value = "<default>";
                }
                else
                {
                    entityManagerTab.Attributes["name"].Value = "H" + entityManagerTab.Attributes["wcname"].Value;
                }
                // A parallel-transaction tab returns here, so the attribute links and action
                // conditions below are not processed for it.
                SetRelatedTransactionInTab(entityManagerTab, name);
                SetTabType(entityManagerTab, "paralelTransaction");
                return false;
            }

            // For an attribute with a link, the target web panel is looked up as "H" plus the
            // compliant name. If the panel or the KB attribute is missing, an error is logged.
            // Otherwise an auto-link to the panel, with its joined arguments, is recorded.
            foreach (XmlNode node in entityManagerTab.SelectNodes("attributes/attribute"))
            {
                if (node.SelectSingleNode("link") != null)
                {
                    string webclass = node.SelectSingleNode("link").Attributes["webpanel"].Value;
                    if (webclass != null)
                    {
                        WebPanel webPanel = WebPanel.Get(currentModel, new QualifiedName("H" + GetCompliantName3(webclass)));
                        if (webPanel == null)
                        {
                            LogInstanceError(entityManagerTab, string.Format("Link to web panel {0} not found. Add link to converted object in {1} transaction attribute webpanelproperty", webclass, node.Attributes["attribute"].Value));
                        }
                        else if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, node.Attributes["attribute"].Value) == null)
                        {
                            LogInstanceError(entityManagerTab, string.Format("Attribute {0} referenced in 90 General Tab not found on KB", node.Attributes["attribute"].Value));
                        }
                        else
                        {
                            _autoLinkTransactionAttribute.Add(new AutoLinkTransactionAttribute(Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, node.Attributes["attribute"].Value).Name, new KBObjectReference(webPanel.Key), ConvertParametersNodeToString(node.SelectSingleNode("link").SelectNodes("arguments/argument"))));
                        }
                    }
                    else
                    {
                        LogInstanceError(entityManagerTab, string.Format("Link to web panel {0} not found. Add link to converted object in {1} transaction attribute webpanelproperty", webclass, node.Attributes["attribute"].Value));
                    }
                }
                // An autolink value of "false", compared without regard to case, is recorded as
                // "False" only if the attribute exists in the KB. Otherwise it is skipped without
                // a log.
                if (node.Attributes["autolink"].Value.ToLower() == "false")
                {
                    if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, node.Attributes["attribute"].Value) != null)
                    {
                        _autoLinkTransactionAttribute.Add(new AutoLinkTransactionAttribute(Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, node.Attributes["attribute"].Value).Name, "False"));
                    }
                }
            }

            // Every action gets a display-mode guard, including the update and delete actions
            // converted above. An empty condition becomes "&Mode = K2BTrnMode.Display", and a
            // condition C becomes "C and (&Mode = K2BTrnMode.Display)".
            foreach (XmlNode xmodeactionNode in entityManagerTab.SelectNodes("actions/action"))
            {
                if (string.IsNullOrEmpty(xmodeactionNode.Attributes["condition"].Value))
                {
                    xmodeactionNode.Attributes["condition"].Value = "&Mode = K2BTrnMode.Display";
                }
                else
                {
                    xmodeactionNode.Attributes["condition"].Value = xmodeactionNode.Attributes["condition"].Value + " and (&Mode = K2BTrnMode.Display)";
                }
            }
            SetTabType(entityManagerTab, "general");
            return true;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string ConvertParametersNodeToString(XmlNodeList xmlNodeList)
        {
            // The value attributes written by ConvertLink are joined with ", "; an argument
            // without one is skipped. For example, values A and B give "A, B". An empty list
            // gives an empty string.
            return xmlNodeList.Count > 0 ? string.Join(", ", xmlNodeList.Cast<XmlNode>().Where(node => node.Attributes["value"] != null).Select(item => item.Attributes["value"].Value)) : string.Empty;
        }
        /// <summary>
        /// Finds the attribute by name among the transaction's parts and sets the property on it.
        /// Returns true when it is found. When it is not found, it returns false and changes
        /// nothing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool SetPropertyInTransactionAttribute(Transaction trn, string attributeName, string propertyName, object value)
        {
            TransactionAttribute attribute = (TransactionAttribute)trn.GetAllParts().Get(attributeName);
            if (attribute != null)
            {
                attribute.SetPropertyValue(propertyName, value);
                return true;
            }
            return false;
        }
    }
}
