/*
 * Converts one tab node from an older entity-manager settings XML into the newer pattern format,
 * rewriting the node in place. ConvertTabularNode turns built-in update and delete actions into
 * mode flags and conditions, and marks the tab's old web component obsolete. It then takes one of
 * two paths, the general tab or a parallel-transaction tab, and each path ends with the base
 * Convert call. On the general path, attribute links and autolink flags are queued as
 * AutoLinkTransactionAttribute entries, and ConvertParametersNodeToString flattens the link
 * arguments. SetPropertyInTransactionAttribute sets one property on a named transaction attribute
 * and reports whether it was found.
 */
using System;
using System.Linq;
using System.Xml;
using System.Text;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Types;
using Artech.Udm.Framework;
using Artech.Architecture.Language.BusinessLogic.BusinessLogicPattern;
using Artech.Common.Properties;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Architecture.Common.Helpers;
using Artech.Genexus.Common.Parts;
using Artech.Architecture.Common.WorkstationPluggability.Services;
using Artech.GXplorer.Common.Dialogs;
using Artech.Architecture.Common.Projects;
using System.Windows.Forms;
using Artech.Architecture.Language.Services;
using Artech.Architecture.Language.BusinessLogic;
using Artech.Architecture.Common.Objects.Properties;
using GarmeLin.K2B.Common;
using LanviRa.KBSearchUtils;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Logic;
using LanviRa.Exceptions;
using LanviRa.Languages;
using LanviRa;
using GarmeLin.K2B.Common.Logic.ObjectsHelper.LinksHelpers;
using Artech.Packages.Patterns;
using GarmeLin.K2B.Common.Dialogs;
using LanviRa.KBCommandLine;
using GarmeLin.GarroTix.Logic;

namespace GarmeLin.GarroTix
{
    /// <summary>
    /// Works on inherited state such as currentModel, mainTransactionName, oldSettingsFile,
    /// obsoleteObjects and _autoLinkTransactionAttribute, which these methods read from and add to
    /// across calls.
    /// </summary>
    internal class TalroVo : PatternImportHelper
    {
        /// <summary>
        /// Returns true when the tab was converted as the general tab and false for a
        /// parallel-transaction tab. When hasGeneralTab is true, a tab that would qualify as
        /// general takes the parallel path instead.
        /// </summary>
        public bool ConvertTabularNode(XmlElement levelElement, XmlElement entityManagerTab, bool useTransactionInTabularAttributes, bool hasGeneralTab)
        {
            // When the tabular attributes do not use the transaction, the tab is marked
            // useTransaction="NotInDisplay".
            if (!useTransactionInTabularAttributes)
            {
                XmlAttribute useTransactionAttr = entityManagerTab.OwnerDocument.CreateAttribute("useTransaction");
                useTransactionAttr.Value = "NotInDisplay";
                entityManagerTab.Attributes.Append(useTransactionAttr);
            }

            // Copied before the name is replaced below, so description keeps the old tab name.
            entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;

            //Get CrudTransactionName
            string mainCrudTransactionName = GetTabTransactionName(entityManagerTab);

            // An existing modes node is reused; a new one stays detached until AppendChild near
            // the end.
            XmlElement modes = (XmlElement)entityManagerTab.SelectSingleNode("modes");
            if (modes == null)
            {
                modes = entityManagerTab.OwnerDocument.CreateElement("modes");
            }

            // An empty condition means no condition attribute is written later.
            bool hasUpdate = false;
            bool hasDelete = false;
            string updateCondition = "";
            string deleteCondition = "";

            foreach (XmlNode action in entityManagerTab.SelectNodes("actions/action"))
            {
                // The name is compared case-insensitively. An update with no gxobject is the
                // built-in action and becomes a mode. One that calls an object stays a user action
                // and is renamed UserUpdate. If several built-in updates exist, the last condition
                // wins.
                if (action.Attributes["name"].Value.ToLower() == "update")
                {
                    if (string.IsNullOrEmpty(action.Attributes["gxobject"].Value))
                    {
                        hasUpdate = true;
                        updateCondition = action.Attributes["condition"].Value;
                        RenameCorrespondingActionToUserDefinedActions((XmlElement)action);
                    }
                    else
                    {
                        action.Attributes["name"].Value = "UserUpdate";
                    }
                }

                // This check runs after any rename, so a renamed UserUpdate no longer matches
                // here; delete follows the same rule as update.
                if (action.Attributes["name"].Value.ToLower() == "delete")
                {
                    if (string.IsNullOrEmpty(action.Attributes["gxobject"].Value))
                    {
                        hasDelete = true;
                        deleteCondition = action.Attributes["condition"].Value;
                        RenameCorrespondingActionToUserDefinedActions((XmlElement)action);
                    }
                    else
                    {
                        action.Attributes["name"].Value = "UserDelete";
                    }
                }
            }

            // Append replaces any attribute of the same name, so both start empty and are set to
            // "False" only when no built-in action was found.
            modes.Attributes.Append(modes.OwnerDocument.CreateAttribute("Update"));
            modes.Attributes.Append(modes.OwnerDocument.CreateAttribute("Delete"));
            if (!hasUpdate)
            {
                modes.Attributes["Update"].Value = "False";
            }
            if (!hasDelete)
            {
                modes.Attributes["Delete"].Value = "False";
            }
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
            // For an existing modes node, AppendChild moves it to the last child position.
            entityManagerTab.AppendChild(modes);

            // The old web component is listed as obsolete on both paths.
            obsoleteObjects.Add(new KBObjectNameKey(currentModel, ObjClass.WebPanel, new QualifiedName(entityManagerTab.Attributes["wcname"].Value)));

            // For example, with mainTransactionName "Customer", a tab whose transaction is "" or
            // "Customer" becomes general if none exists yet; a tab on "Invoice" goes to the
            // parallel path.
            if ((mainCrudTransactionName == "" || mainCrudTransactionName.Equals(mainTransactionName)) && !hasGeneralTab)
            {
                // Only the tab matching the old general web component becomes the default tab; any
                // other gets "H" plus its wcname.
                if (GetOldGeneralWebComponentName(oldSettingsFile, mainTransactionName).Equals(entityManagerTab.Attributes["wcname"].Value))
                {
                    entityManagerTab.Attributes["name"].Value = "<default>";
                }
                else
                {
                    entityManagerTab.Attributes["name"].Value = "H" + entityManagerTab.Attributes["wcname"].Value;
                }

                // Each attribute link becomes an auto-link entry to the converted web panel.
                // Lookup failures are logged against the instance, and the loop continues.
                foreach (XmlNode attribute in entityManagerTab.SelectNodes("attributes/attribute"))
                {
                    string attributeName = attribute.Attributes["attribute"].Value;
                    XmlNode link = attribute.SelectSingleNode("link");
                    if (link != null)
                    {
                        string webPanelName = link.Attributes["webpanel"].Value;
                        if (webPanelName == null)
                        {
                            LogInstanceError(entityManagerTab, string.Format("Link to web panel {0} not found. Add link to converted object in {1} transaction attribute webpanelproperty", webPanelName, attributeName));
                        }
                        else
                        {
                            WebPanel webPanel = WebPanel.Get(currentModel, new QualifiedName("H" + GetConvertedObjectName(webPanelName)));
                            if (webPanel == null)
                            {
                                LogInstanceError(entityManagerTab, string.Format("Link to web panel {0} not found. Add link to converted object in {1} transaction attribute webpanelproperty", webPanelName, attributeName));
                            }
                            else
                            {
                                Jalnora.Genexus.Common.Objects.Attribute linkedAttribute = Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, attributeName);
                                if (linkedAttribute != null)
                                {
                                    // Link arguments are flattened into one string, for example
                                    // "&CustomerId, &Mode".
                                    _autoLinkTransactionAttribute.Add(new AutoLinkTransactionAttribute(linkedAttribute.Name, new KBObjectReference(webPanel.Key), ConvertParametersNodeToString(link.SelectNodes("arguments/argument"))));
                                }
                                else
                                {
                                    LogInstanceError(entityManagerTab, string.Format("Attribute {0} referenced in 90 General Tab not found on KB", attributeName));
                                }
                            }
                        }
                    }

                    // autolink="false" queues an entry that disables the auto-link; an attribute
                    // missing from the model is skipped without a log.
                    if (attribute.Attributes["autolink"].Value.ToLower() == "false")
                    {
                        Jalnora.Genexus.Common.Objects.Attribute autoLinkAttribute = Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, attributeName);
                        if (autoLinkAttribute != null)
                        {
                            _autoLinkTransactionAttribute.Add(new AutoLinkTransactionAttribute(autoLinkAttribute.Name, "False"));
                        }
                    }
                }

                // Every action is limited to display mode. An empty condition becomes the mode
                // test, and "&X > 0" becomes "&X > 0 and (&Mode = K2BTrnMode.Display)".
                foreach (XmlNode action in entityManagerTab.SelectNodes("actions/action"))
                {
                    XmlAttribute condition = action.Attributes["condition"];
                    if (string.IsNullOrEmpty(condition.Value))
                    {
                        condition.Value = "&Mode = K2BTrnMode.Display";
                    }
                    else
                    {
                        condition.Value = condition.Value + " and (&Mode = K2BTrnMode.Display)";
                    }
                }

                base.Convert(entityManagerTab, "general");
                return true;
            }

            // An empty transaction name reaches this point only when a general tab already exists,
            // and it then falls back to the main transaction.
            if (mainCrudTransactionName == string.Empty)
            {
                mainCrudTransactionName = mainTransactionName;
            }

            string tabWebComponentName = GetOldTabularWebComponentName(mainTransactionName, mainCrudTransactionName);
            // The default-tab rule is the same as above, but it compares against the old tabular
            // web component name for the main and crud transaction pair.
            if (entityManagerTab.Attributes["wcname"].Value.Equals(tabWebComponentName))
            {
                entityManagerTab.Attributes["name"].Value = "<default>";
            }
            else
            {
                entityManagerTab.Attributes["name"].Value = "H" + entityManagerTab.Attributes["wcname"].Value;
            }

            // The tab is linked to its transaction before the base conversion runs with the
            // "paralelTransaction" kind.
            SetRelatedTransactionInTab(entityManagerTab, mainCrudTransactionName);
            base.Convert(entityManagerTab, "paralelTransaction");
            return false;
        }

        /// <summary>
        /// Joins the inner text of the non-null nodes with ", ". For example, nodes "&amp;A" and
        /// "&amp;B" give "&amp;A, &amp;B", and an empty list gives an empty string.
        /// </summary>
        public string ConvertParametersNodeToString(XmlNodeList xmlNodeList)
        {
            if (xmlNodeList.Count == 0)
                return String.Empty;

            return string.Join(", ", xmlNodeList.Cast<XmlNode>().Where(x => x != null).Select(x => x.InnerText));
        }

        /// <summary>
        /// Returns true only when trn is non-null and has the named attribute; otherwise it changes
        /// nothing and returns false.
        /// </summary>
        public bool SetPropertyInTransactionAttribute(Transaction trn, string attributeName, string propertyName, Object value)
        {
            if (trn != null)
            {
                TransactionAttribute trnAttr = trn.TransactionAttributes.Get(attributeName);
                if (trnAttr != null)
                {
                    trnAttr.SetPropertyValue(propertyName, value);
                    return true;
                }
                return false;
            }
            return false;
        }
    }
}
