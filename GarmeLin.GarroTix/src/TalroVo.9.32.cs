/*
 * Converts one tab element of a pattern instance's XML in place and records follow-up work in
 * shared collections. ConvertTabularNode fills in the tab's description and builds its modes
 * element from its update and delete actions. It also queues the tab's web panel in
 * obsoleteObjects. It then takes one of two paths. A tab tied to the main transaction, or to none,
 * becomes the general tab when none exists yet: its attribute links and autolink settings go into
 * _autoLinkTransactionAttribute and its actions are limited to display mode. Any other tab becomes
 * a parallel-transaction tab.
 */
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Packages.Patterns.Custom;
using GxAttribute = Artech.Genexus.Common.Objects.Attribute;
namespace GarmeLin.GarroTix
{
    partial class TalroVo : PatternImportHelper
    {
        /// <summary>
        /// Returns true only when the tab took the general-tab path, and false when it was set up
        /// as a parallel-transaction tab.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ConvertTabularNode(XmlElement levelElement, XmlElement entityManagerTab, bool useTransactionInTabularAttributes, bool hasGeneralTab)		
        {
            // The useTransaction attribute is added only when the flag is false; when it is true,
            // the tab keeps whatever it already has.
            if (!useTransactionInTabularAttributes)
            {
                XmlAttribute useTransaction = entityManagerTab.OwnerDocument.CreateAttribute("useTransaction");
                useTransaction.Value = "NotInDisplay";
                entityManagerTab.Attributes.Append(useTransaction);
            }

            //Define tab description as the name of the tab
            entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;
            // An empty result here is treated as the main transaction in both paths below.
            string relatedTransaction = GetTabTransactionName(entityManagerTab);

            // An existing modes child is reused; otherwise a new one is created, and either way
            // the AppendChild call further down attaches it as the last child.
            XmlElement modesElement = (XmlElement)entityManagerTab.SelectSingleNode("modes");
            if (modesElement == null)
            {
                modesElement = entityManagerTab.OwnerDocument.CreateElement("modes");
            }

            bool isUpdateable = false;
            bool isDeletable = false;

            string updateCondition = "";
            string deleteCondition = "";

            // An update or delete action with an empty gxobject is a built-in mode: it sets the
            // matching flag, supplies the mode condition and has its parameters converted. If
            // several match, the last condition wins.
            foreach (XmlNode action in entityManagerTab.SelectNodes("actions/action"))
            {
                if (action.Attributes["name"].Value.ToLower() == "update")
                {
                    if (string.IsNullOrEmpty(action.Attributes["gxobject"].Value))
                    {
                        isUpdateable = true;
                        updateCondition = action.Attributes["condition"].Value;

                        ConvertParameters((XmlElement)action);
                    }
                    else
                    {
                        // An action bound to a gxobject is renamed so the name check for delete
                        // below cannot match it.
                        action.Attributes["name"].Value = "UserUpdate";
                    }
                }

                if (action.Attributes["name"].Value.ToLower() == "delete")
                {
                    if (string.IsNullOrEmpty(action.Attributes["gxobject"].Value))
                    {
                        isDeletable = true;
                        deleteCondition = action.Attributes["condition"].Value;

                        ConvertParameters((XmlElement)action);
                    }
                    else
                    {
                        action.Attributes["name"].Value = "UserDelete";//Otherwise GX will not generate Delete action (its a system name)
                    }
                }
            }

            // CreateAttribute gives empty values, so an allowed mode keeps an empty Update or
            // Delete and only a missing mode is set to False. For example, a tab whose only action
            // is a delete with a gxobject ends with Update="False" and Delete="False".
            modesElement.Attributes.Append(modesElement.OwnerDocument.CreateAttribute("Update"));
            modesElement.Attributes.Append(modesElement.OwnerDocument.CreateAttribute("Delete"));

            if (!isUpdateable)
                modesElement.Attributes["Update"].Value = "False";

            if (!isDeletable)
                modesElement.Attributes["Delete"].Value = "False";

            // The condition attributes are written only when a built-in action supplied a
            // non-empty condition.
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

            // The web panel named by wcname is queued as obsolete on both paths.
            obsoleteObjects.Add(new KBObjectNameKey((KBModel)currentModel, ObjClass.WebPanel, new QualifiedName(entityManagerTab.Attributes["wcname"].Value)));

            // This is the general-tab path. For example, with oldSettingsFile "X" and main
            // transaction "Cust", a wcname of "XCust" becomes "<default>" and a wcname of "Other"
            // becomes "HOther".
            if ((relatedTransaction == "" || relatedTransaction == mainTransactionName) && !hasGeneralTab)
            {
                if (string.Concat(oldSettingsFile, mainTransactionName) == entityManagerTab.Attributes["wcname"].Value)
                    entityManagerTab.Attributes["name"].Value = "<default>";
                else
                    entityManagerTab.Attributes["name"].Value = "H" + entityManagerTab.Attributes["wcname"].Value;

                // Each linked attribute is checked against the converted web panel and the KB
                // attribute before an auto-link entry is queued; each failed check is logged
                // against the tab instead.
                foreach (XmlNode attribute in entityManagerTab.SelectNodes("attributes/attribute"))
                {
                    XmlNode link = attribute.SelectSingleNode("link");
                    if (link != null)
                    {
                        string webPanelName = link.Attributes["webpanel"].Value;
                        if (webPanelName == null)
                        {
                            LogInstanceError(entityManagerTab, string.Format("Link to web panel {0} not found. Add link to converted object in {1} transaction attribute webpanelproperty", webPanelName, attribute.Attributes["attribute"].Value));
                        }
                        else
                        {
                            // The converted panel is looked up with the same "H" prefix that is
                            // used when renaming tabs.
                            WebPanel linkedWebPanel = WebPanel.Get((KBModel)currentModel, new QualifiedName("H" + GetConvertedObjectName(webPanelName)));
                            if (linkedWebPanel == null)
                            {
                                LogInstanceError(entityManagerTab, string.Format("Link to web panel {0} not found. Add link to converted object in {1} transaction attribute webpanelproperty", webPanelName, attribute.Attributes["attribute"].Value));
                            }
                            else if (GxAttribute.Get((KBModel)currentModel, attribute.Attributes["attribute"].Value) == null)
                            {
                                LogInstanceError(entityManagerTab, string.Format("Attribute {0} referenced in 90 General Tab not found on KB", attribute.Attributes["attribute"].Value));
                            }
                            else
                            {
                                //Create pattern to link attribute to the other web panel
                                _autoLinkTransactionAttribute.Add(new AutoLinkTransactionAttribute(GxAttribute.Get((KBModel)currentModel, attribute.Attributes["attribute"].Value).Name, new KBObjectReference(linkedWebPanel.Key), ConvertParametersNodeToString(link.SelectNodes("arguments/argument"))));
                            }
                        }
                    }

                    // The comparison ignores case. An attribute that is not found in the KB is
                    // skipped without logging.
                    if (attribute.Attributes["autolink"].Value.ToLower() == "false") //if not set to false means default = true
                    {
                        if (GxAttribute.Get((KBModel)currentModel, attribute.Attributes["attribute"].Value) != null)
                            _autoLinkTransactionAttribute.Add(new AutoLinkTransactionAttribute(GxAttribute.Get((KBModel)currentModel, attribute.Attributes["attribute"].Value).Name, "False"));
                    }
                }

                // Every action is restricted to display mode. An empty condition becomes just the
                // mode test, and "&A > 0" becomes "(&A > 0) and (&Mode = K2BTrnMode.Display)".
                foreach (XmlNode action in entityManagerTab.SelectNodes("actions/action"))
                {
                    if (string.IsNullOrEmpty(action.Attributes["condition"].Value))
                    {
                        action.Attributes["condition"].Value = "&Mode = K2BTrnMode.Display";
                    }
                    else
                    {
                        XmlAttribute condition = action.Attributes["condition"];
                        condition.Value = "(" + condition.Value + ") and (&Mode = K2BTrnMode.Display)";
                    }
                }

                ConvertActionsInCurrentTab(entityManagerTab, "general");

                return true;
            }

            // This is the parallel-transaction path. For example, with main transaction "Cust" and
            // related transaction "Order", a wcname of "CustOrder" becomes "<default>"; any other
            // wcname gets the "H" prefix.
            if (relatedTransaction == string.Empty)
                relatedTransaction = mainTransactionName;

            string relatedWebComponentName = string.Concat(mainTransactionName, relatedTransaction);
            if (entityManagerTab.Attributes["wcname"].Value == relatedWebComponentName)
                entityManagerTab.Attributes["name"].Value = "<default>";
            else
                entityManagerTab.Attributes["name"].Value = "H" + entityManagerTab.Attributes["wcname"].Value;

            // This runs after the tab's name has been set, so it sees the final name.
            SetRelatedTransactionInTab(entityManagerTab, relatedTransaction);

            ConvertActionsInCurrentTab(entityManagerTab, "paralelTransaction");

            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string ConvertParametersNodeToString(XmlNodeList xmlNodeList)
        {
            // Joins the inner text of element nodes only, so two argument elements with text "&A"
            // and "&B" give "&A, &B" and an empty list gives an empty string.
            return xmlNodeList.Count == 0 ? string.Empty : string.Join(", ", xmlNodeList.Cast<XmlNode>().Where(child => child.NodeType == XmlNodeType.Element).Select(child => (string)((XmlElement)child).InnerText));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool SetPropertyInTransactionAttribute(Transaction trn, string attributeName, string propertyName, object value)
        {
            // The attribute is looked up by name. When it is missing, the method returns false and
            // leaves trn unchanged; the transaction itself is not saved here.
            TransactionAttribute attribute = (TransactionAttribute)trn.Attributes.TryGet(attributeName);
            if (attribute != null)
            {
                attribute.Properties.Set(propertyName, value);

                return true;
            }
            else
                return false;
        }
    }
}
