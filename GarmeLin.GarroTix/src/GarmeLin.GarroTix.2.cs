/*
 * Converts one tabular tab element of an XML pattern instance into either a "general" tab or a
 * "paralelTransaction" tab, rewriting its name, description, action list and modes in place. Along
 * the way it records results in state shared across the partial class: the tab's old web panel
 * goes into obsoleteObjects, link and autolink settings of its attributes go into
 * _autoLinkTransactionAttribute, and problems are reported through LogInstanceError.
 * ConvertTabularNode drives the work and calls ConvertParametersNodeToString to flatten link
 * arguments. SetPropertyInTransactionAttribute sets a single property on a named transaction
 * attribute.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml;
using Artech.Architecture.Common.Descriptors;
using Artech.Packages.Patterns;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.Dynamic;
using Artech.Genexus.Common.Objects.Patterns;
using Artech.Genexus.Common.Objects.Patterns.Custom;
using GarmeLin.Common.Pattern;
using Artech.Architecture.Language.Library;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services; // Artech.Architecture.Common.dll
using Artech.Architecture.Common.Diagnostics;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.KBVersion;
using GarmeLin.K2B.Common;
using System.Windows.Forms;
using Artech.Architecture.Common.Validations;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Helpers.Structures;
using Artech.Common.Helpers;
using Artech.Packages.Patterns.Instances;
using Artech.Udm.Framework;
using Artech.Genexus.Common.Services;
using LanviRa.Resources;
using LanviRa.Utils;
using Artech.Architecture.UI.Framework;

namespace GarmeLin.GarroTix
{
    internal partial class TalroVo : Jalnora.Packages.Patterns.Custom.PatternImportHelper
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ConvertTabularNode(XmlElement levelElement, XmlElement entityManagerTab, bool useTransactionInTabularAttributes, bool hasGeneralTab)
        {
            string relatedTransaction = "";
            XmlElement instanceModesElement = null;
            bool hasUpdate = false;
            bool hasDelete = false;
            string updateConditionValue = "";
            string deleteConditionValue = "";
            XmlAttribute useTransactionAtt = null;
            string webPanelRef = null;
            WebPanel linkedWebPanel = null;
            string defaultWebComponentName = "";

            // When the tabular attributes do not use the transaction, the tab is marked
            // useTransaction="NotInDisplay".
            if (!useTransactionInTabularAttributes)
            {
                useTransactionAtt = entityManagerTab.OwnerDocument.CreateAttribute("useTransaction");
                useTransactionAtt.Value = "NotInDisplay";
                entityManagerTab.Attributes.Append(useTransactionAtt);
            }

            // The description must be copied from the name here, because every path below
            // overwrites the name with "<default>" or "H" plus the wcname.
            entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;
            relatedTransaction = GetTabTransactionName(entityManagerTab);

            // An existing modes element is reused; otherwise a new one is created and attached by
            // the AppendChild further down.
            instanceModesElement = (XmlElement)entityManagerTab.SelectSingleNode("modes");
            if (instanceModesElement == null)
            {
                instanceModesElement = entityManagerTab.OwnerDocument.CreateElement("modes");
            }

            // A built-in Update or Delete action, one with an empty gxobject, is removed and
            // becomes a mode flag carrying its condition. One that points to a gxobject is kept as
            // a user action instead. For example, "Update" with no gxobject and condition "&X = 1"
            // sets hasUpdate and later UpdateCondition="&X = 1".
            foreach (XmlNode actionNode in entityManagerTab.SelectNodes("actions/action"))
            {
                if (actionNode.Attributes["name"].Value.ToLower() == "update")
                {
                    if (!String.IsNullOrEmpty(actionNode.Attributes["gxobject"].Value))
                    {
                        actionNode.Attributes["name"].Value = "UserUpdate";
                    }
                    else
                    {
                        hasUpdate = true;
                        updateConditionValue = actionNode.Attributes["condition"].Value;
                        RemoveActionNode((XmlElement)actionNode);
                    }
                }

                // This check reads the name after the rename above; "UserUpdate" never matches
                // "delete", so an action is handled at most once.
                if (actionNode.Attributes["name"].Value.ToLower() == "delete")
                {
                    if (!String.IsNullOrEmpty(actionNode.Attributes["gxobject"].Value))
                    {
                        actionNode.Attributes["name"].Value = "UserDelete";
                    }
                    else
                    {
                        hasDelete = true;
                        deleteConditionValue = actionNode.Attributes["condition"].Value;
                        RemoveActionNode((XmlElement)actionNode);
                    }
                }
            }

            // Both mode attributes are always added, starting empty. Each is set to "False" only
            // when no matching built-in action was found.
            instanceModesElement.Attributes.Append(instanceModesElement.OwnerDocument.CreateAttribute("Update"));
            instanceModesElement.Attributes.Append(instanceModesElement.OwnerDocument.CreateAttribute("Delete"));
            if (!hasUpdate)
            {
                instanceModesElement.Attributes["Update"].Value = "False";
            }
            if (!hasDelete)
            {
                instanceModesElement.Attributes["Delete"].Value = "False";
            }
            // Condition attributes are written only for a non-empty condition taken from a removed
            // built-in action.
            if (updateConditionValue != "")
            {
                instanceModesElement.Attributes.Append(instanceModesElement.OwnerDocument.CreateAttribute("UpdateCondition"));
                instanceModesElement.Attributes["UpdateCondition"].Value = updateConditionValue;
            }
            if (deleteConditionValue != "")
            {
                instanceModesElement.Attributes.Append(instanceModesElement.OwnerDocument.CreateAttribute("DeleteCondition"));
                instanceModesElement.Attributes["DeleteCondition"].Value = deleteConditionValue;
            }
            entityManagerTab.AppendChild(instanceModesElement);

            // The tab's current wcname web panel is listed as obsolete on both the parallel and
            // the general path.
            obsoleteObjects.Add(new KBObjectNameKey(currentModel, ObjClass.WebPanel, new QualifiedName(entityManagerTab.Attributes["wcname"].Value)));

            // A tab bound to a transaction other than the main one, or any tab when hasGeneralTab
            // is set, becomes a parallel-transaction tab. With hasGeneralTab and no related
            // transaction, the main transaction is used.
            if ((relatedTransaction != "" && relatedTransaction != mainTransactionName) || hasGeneralTab)
            {
                if (relatedTransaction == string.Empty)
                {
                    relatedTransaction = mainTransactionName;
                }
                defaultWebComponentName = GetTabWebComponentName(mainTransactionName, relatedTransaction);
                // A tab whose wcname equals the computed default component name is named
                // "<default>"; otherwise its name gets an "H" prefix, so wcname "Orders" becomes
                // "HOrders".
                if (entityManagerTab.Attributes["wcname"].Value == defaultWebComponentName)
                {
                    entityManagerTab.Attributes["name"].Value = "<default>";
                }
                else
                {
                    entityManagerTab.Attributes["name"].Value = "H" + entityManagerTab.Attributes["wcname"].Value;
                }
                SetRelatedTransactionInTab(entityManagerTab, relatedTransaction);
                RenameNode(entityManagerTab, "paralelTransaction");
                return false;
            }

            // On the general path the default name is found by comparing against the general tab
            // component name read from oldSettingsFile, not against the computed default.
            if (oldSettingsFile.GetGeneralTabWebComponentName(mainTransactionName) == entityManagerTab.Attributes["wcname"].Value)
            {
                entityManagerTab.Attributes["name"].Value = "<default>";
            }
            else
            {
                entityManagerTab.Attributes["name"].Value = "H" + entityManagerTab.Attributes["wcname"].Value;
            }

            // For each tab attribute, a link is turned into an auto-link entry only if the web
            // panel "H" plus GetWebPanelName(reference) exists in the model and the attribute
            // exists in the KB. Otherwise an error is logged and nothing is added.
            foreach (XmlNode attributeNode in entityManagerTab.SelectNodes("attributes/attribute"))
            {
                if (attributeNode.SelectSingleNode("link") != null)
                {
                    webPanelRef = attributeNode.SelectSingleNode("link").Attributes["webpanel"].Value;
                    if (webPanelRef == null)
                    {
                        LogInstanceError(entityManagerTab, String.Format("Link to web panel {0} not found. Add link to converted object in {1} transaction attribute webpanelproperty", webPanelRef, attributeNode.Attributes["attribute"].Value));
                    }
                    else
                    {
                        linkedWebPanel = WebPanel.Get(currentModel, new QualifiedName("H" + GetWebPanelName(webPanelRef)));
                        if (linkedWebPanel == null)
                        {
                            LogInstanceError(entityManagerTab, String.Format("Link to web panel {0} not found. Add link to converted object in {1} transaction attribute webpanelproperty", webPanelRef, attributeNode.Attributes["attribute"].Value));
                        }
                        else if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, attributeNode.Attributes["attribute"].Value) == null)
                        {
                            LogInstanceError(entityManagerTab, String.Format("Attribute {0} referenced in 90 General Tab not found on KB", attributeNode.Attributes["attribute"].Value));
                        }
                        else
                        {
                            _autoLinkTransactionAttribute.Add(new AutoLinkTransactionAttribute(Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, attributeNode.Attributes["attribute"].Value).Name, new KBObjectReference(linkedWebPanel.Key), ConvertParametersNodeToString(attributeNode.SelectSingleNode("link").SelectNodes("arguments/argument"))));
                        }
                    }
                }

                // The autolink value is compared case-insensitively. An attribute found in the
                // model gets an entry with autolink "False", which can be in addition to the link
                // entry added above.
                if (attributeNode.Attributes["autolink"].Value.ToLower() == "false"
                    && Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, attributeNode.Attributes["attribute"].Value) != null)
                {
                    _autoLinkTransactionAttribute.Add(new AutoLinkTransactionAttribute(Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, attributeNode.Attributes["attribute"].Value).Name, "False"));
                }
            }

            // Restrict the tab actions to display mode
            foreach (XmlNode actionNode in entityManagerTab.SelectNodes("actions/action"))
            {
                if (!String.IsNullOrEmpty(actionNode.Attributes["condition"].Value))
                {
                    // Wrapping the existing condition keeps it intact and adds the display-mode
                    // check with "and"; for example "&A > 0" becomes "(&A > 0) and (&Mode =
                    // K2BTrnMode.Display)".
                    actionNode.Attributes["condition"].Value = "(" + actionNode.Attributes["condition"].Value + ") and (&Mode = K2BTrnMode.Display)";
                }
                else
                {
                    // An empty condition becomes the display-mode check alone, with no "and"
                    // wrapper.
                    actionNode.Attributes["condition"].Value = "&Mode = K2BTrnMode.Display";
                }
            }

            // Only tabs that were not turned into parallel transactions reach this point and
            // become the general tab.
            RenameNode(entityManagerTab, "general");
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string ConvertParametersNodeToString(XmlNodeList xmlNodeList)
        {
            // An empty list yields an empty string without enumerating.
            if (xmlNodeList.Count == 0) return string.Empty;
            // XML comments among the argument nodes are skipped, and each remaining node's "name"
            // value is joined with ", ". For example, arguments named A and B give "A, B".
            return string.Join(", ", xmlNodeList.Cast<XmlNode>().Where(node => !(node is XmlComment)).Select(node =>
                $"{ImportUtils.xPatternAttributeValue(node, "name")}"));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool SetPropertyInTransactionAttribute(Transaction trn, string attributeName, string propertyName, object value)
        {
            // The attribute is looked up by name on the transaction. When it is missing, the
            // method returns false and the transaction is left unchanged; otherwise the property
            // is set and true is returned.
            TransactionAttribute transactionAttribute = trn.Attributes.Get<TransactionAttribute>(attributeName);
            if (transactionAttribute == null)
            {
                return false;
            }
            transactionAttribute.Properties.Set(propertyName, value);
            return true;
        }
    }
}
