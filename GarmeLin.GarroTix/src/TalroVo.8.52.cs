/*
 * Converts one tab element of an entity-manager pattern instance into the newer pattern's XML
 * layout, with two small helpers used along the way. ConvertTabularNode first turns each
 * attribute's web-panel link into an auto-link record in the shared _autoLinkTransactionAttribute
 * list. It then either promotes the tab to the level's general tab or handles it as a tabular tab.
 * When transactionRef matches mainTransactionName, it reads update and delete settings from the
 * tab's modes node, or from the old settings file when there is none, and rewrites or promotes the
 * tab's actions. The modes node is read before it is finally removed, and the tab is renamed to
 * "<default>".
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Language.Framework;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.WebPanelBuilderGen.Common.Properties;
using Artech.Packages.Patterns.Custom;
using Artech.Udm.Framework;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml;

namespace GarmeLin.GarroTix
{
internal partial class TalroVo : PatternImportHelper
{
/// <summary>
/// Changes entityManagerTab and levelElement in place and returns true once every step has run;
/// useTransactionInTabularAttributes is not read here.
/// </summary>
[MethodImpl(MethodImplOptions.NoInlining)]
public bool ConvertTabularNode(XmlElement levelElement, XmlElement entityManagerTab, bool useTransactionInTabularAttributes, bool hasGeneralTab)
 {
XmlElement modesNode;
string transactionRef;
bool updateEnabled;
bool deleteEnabled;
string deleteCondition;
string updateCondition;
XmlAttribute useTransactionAttr;

#pragma warning disable 219 // The value assigned to the local variable isn't used
string activeTab;
#pragma warning restore 219


// modesNode is null when the tab has no modes child; the mode-reading branch below checks for that
// and falls back to oldSettingsFile.
modesNode = entityManagerTab.SelectSingleNode("modes") as XmlElement;
transactionRef = "";
updateEnabled = false;
deleteEnabled = false;

#pragma warning disable 219 // The value assigned to the local variable isn't used
updateCondition = "";
#pragma warning restore 219

            // Read existing tabs for new pattern base
            foreach (XmlNode attrPatternTabs in entityManagerTab.SelectNodes("attributes/attribute"))
            {
                // Get the web panel linked to the attribute
                var webPanelProperty = GxListUtil.TranslateListString(currentModel, attrPatternTabs.SelectSingleNode("link")?["webpanel"]?.InnerText);
                // if webpanel link to convert, verify if exist and link
                if (webPanelProperty != null)
                {
                    // The web panel is looked up by the instance name with an "H" prefix; for
                    // example, a GetInstanceName result of Customer looks for a web panel named
                    // HCustomer.
                    WebPanel tabWebPanel = (WebPanel)currentModel.Objects.Get(Jalnora.Genexus.Common.ObjClass.WebPanel, new QualifiedName($"H{GetInstanceName(webPanelProperty)}"));
                    if(tabWebPanel == null)
                    {
                        // When the panel is missing, an error is logged against the tab and the
                        // attribute is skipped, so no auto-link record is added for it.
                        LogInstanceError(entityManagerTab, string.Format("Link to web panel {0} not found. Add link to converted object in {1} transaction attribute webpanelproperty", webPanelProperty, attrPatternTabs.Attributes["attribute"].InnerText));
                        continue;
                    }
	                // Any translated autolink value other than "false" produces a real link that
	                // carries the panel reference and the arguments joined by
	                // ConvertParametersNodeToString.
	                if (GxListUtil.TranslateListString(currentModel, attrPatternTabs.SelectSingleNode("link")?["autolink"]?.InnerText) != "false")
	                {
	                    // GetTransactionAttribute may return null, in which case the record is
	                    // built with a null attribute name.
	                    _autoLinkTransactionAttribute.Add(new AutoLinkTransactionAttribute(GetTransactionAttribute(GxListUtil.TranslateListString(currentModel, attrPatternTabs.Attributes["attribute"].InnerText))?.Name, new KBObjectReference(tabWebPanel.Key), ConvertParametersNodeToString(attrPatternTabs.SelectNodes("link/arguments/argument"))));
	                }
	                else
	                {
	                    // With autolink turned off, the record stores the string "False" instead
	                    // of a web panel reference.
	                    _autoLinkTransactionAttribute.Add(new AutoLinkTransactionAttribute(GetTransactionAttribute(GxListUtil.TranslateListString(currentModel, attrPatternTabs.Attributes["attribute"].InnerText))?.Name, "False"));
	                }
                }
            }




useTransactionAttr = (XmlAttribute)entityManagerTab.Attributes["useTransaction"];
string combinedConditionToHandleDisplay;
		// With a general tab, only the first attribute node's condition is changed, because both
		// paths inside the loop break after one pass.
		if (hasGeneralTab)
            {
				// Adds (&Mode = K2BTrnMode.Display) to the condition of the first attribute
				foreach (XmlNode condition in entityManagerTab.SelectNodes("attributes/attribute"))
				{
					// An empty condition becomes just the display-mode test; otherwise the test is
					// appended, so "A > 0" becomes "A > 0 and (&Mode = K2BTrnMode.Display)".
					if (condition.SelectSingleNode("condition").InnerText == "")
					{
						condition.SelectSingleNode("condition").InnerText = "&Mode = K2BTrnMode.Display";
						break;
					}
					combinedConditionToHandleDisplay = condition.SelectSingleNode("condition").InnerText + " and (&Mode = K2BTrnMode.Display)";
					condition.SelectSingleNode("condition").InnerText = combinedConditionToHandleDisplay;
					break;
				}
			
                // The condition is edited before this call, so the tab that is promoted already
                // carries it.
                PromoteTabToLevel(levelElement, entityManagerTab, "general");
                activeTab = "General";
            }
            else
            {
                if (transactionRef == String.Empty)
                {
                    modesNode.RemoveChild(entityManagerTab);
                }
                activeTab = "Tabular";
            }
            // These values stand unless the main-transaction branch below reads new ones from the
            // modes settings.
            if (hasGeneralTab)
            {
                updateEnabled = false;
            }
            else
            {
                deleteCondition = "";
                updateCondition = "";
            }
            XmlElement entityInfoModesNode;
            // Outside the main transaction, delete is disabled and the tab's actions are left as
            // they are.
            if (transactionRef != mainTransactionName)
            {
                deleteEnabled = false;
            }
            else
            {
                // Each flag is true only when its node text is exactly "True"; the conditions are
                // copied as plain text.
                if (modesNode != null)
                {
                    updateCondition = modesNode.SelectSingleNode("UpdateCondition").InnerText;
                    deleteCondition = modesNode.SelectSingleNode("DeleteCondition").InnerText;
                    updateEnabled = (modesNode.SelectSingleNode("Update").InnerText == "True");
                    deleteEnabled = (modesNode.SelectSingleNode("Delete").InnerText == "True");
                }
                else
                {
                    entityInfoModesNode = (XmlElement)oldSettingsFile.SelectSingleNode("settings/sheets/general");
                    updateCondition = entityInfoModesNode.SelectSingleNode("UpdateCondition").InnerText;
                    deleteCondition = entityInfoModesNode.SelectSingleNode("DeleteCondition").InnerText;
                    updateEnabled = (entityInfoModesNode.SelectSingleNode("Update").InnerText == "True");
                    deleteEnabled = (entityInfoModesNode.SelectSingleNode("Delete").InnerText == "True");
                }
                // Only actions that have a gxobject child are inspected: delete and update are
                // renamed to UserDelete and UserUpdate, and any other name is promoted to a mode
                // of levelElement. Actions without gxobject are left unchanged.
                foreach (XmlNode mode in entityManagerTab.SelectNodes("actions/action"))
                {
                    bool flag = false;
                    if (mode.SelectSingleNode("gxobject") != null)
                    {
                        switch (mode.SelectSingleNode("name").InnerText)
                        {
                            case "delete":
                                mode.SelectSingleNode("name").InnerText = "UserDelete";
                               break;
                            case "update":
                                mode.SelectSingleNode("name").InnerText = "UserUpdate";
                                break;
                            default:
                                flag = true;
                                break;
                        }
                    }
                    if (flag)
                    {
                        PromoteActionToMode((XmlElement)mode, levelElement);
                    }
                }
                if (modesNode != null)
                {
                    // Convert.ToString on a bool writes "True" or "False", the same form that was
                    // compared when the flag was read.
                    modesNode.SelectSingleNode("Update").InnerText = Convert.ToString(updateEnabled);
                }
                else
                {
                    oldSettingsFile.SelectSingleNode("settings/sheets/general");
                }
            }



            // description is set after name, so it also becomes "<default>".
            entityManagerTab.SelectSingleNode("name").InnerText = "<default>";
            entityManagerTab.SelectSingleNode("description").InnerText = entityManagerTab.SelectSingleNode("name").InnerText;

            // The modes node is removed only here, after its settings were read above.
            Helper.RemoveNode(entityManagerTab, "modes");

            // useTransaction ends as "NotInDisplay" whatever its earlier value was.
            useTransactionAttr.Value = "NotInDisplay";
            return true;
 }
/// <summary>
/// Only argument nodes whose parameter child has non-empty text are kept; each is converted whole
/// by ConvertParameterToString. For example, parameter texts "a", "" and "b" give "a, b". An empty
/// list, or one where every parameter is empty, gives an empty string. Each argument node needs a
/// parameter child, since p["parameter"] is read directly.
/// </summary>
[MethodImpl(MethodImplOptions.NoInlining)]
public string ConvertParametersNodeToString(XmlNodeList xmlNodeList)
 {

            if (xmlNodeList.Count == 0)
            {
                return string.Empty;
            } else
            {
                return string.Join(", ", xmlNodeList.Cast<XmlNode>().Where(p => p["parameter"].InnerText.Length > 0).Select(p => ConvertParameterToString(p)));
            }
 }
/// <summary>
/// Looks the attribute up by name in trn and returns false without changes when it is absent;
/// otherwise it sets propertyName to value and returns true, leaving any check of the property name
/// to Properties.Set.
/// </summary>
[MethodImpl(MethodImplOptions.NoInlining)]
public bool SetPropertyInTransactionAttribute(Transaction trn, string attributeName, string propertyName, object value)
 {
TransactionAttribute attribute;


            // Obtener el atributo específico
            attribute = (TransactionAttribute)trn.Attributes.Get(attributeName);
            if (attribute == null)
            {
                // El atributo no se encontró
                return false;
            }

            // Establecer el valor de la propiedad en el atributo
            attribute.Properties.Set(propertyName, value);

            // Devolver verdadero si el atributo y la propiedad fueron encontrados y establecidos correctamente
            return true;
 }
}
} 
