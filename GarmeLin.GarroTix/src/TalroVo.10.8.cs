/*
 * Converts one tab element of a pattern instance's XML and reports whether it became the general
 * tab. The tab's update and delete actions are turned into mode flags and conditions. If the tab
 * belongs to the main transaction and no general tab exists yet, its attribute links are
 * registered as auto-link entries and each of its actions is limited to display mode. Otherwise it
 * is tied to its own transaction. Shared state from the helper base (current model, obsolete
 * objects, old settings) is read and extended along the way.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml;
using Artech.Packages.Patterns.Custom;
using Artech.Genexus.Common.Parts;
using Artech.Architecture.Common.Objects;
using Artech.Packages.Patterns.Common;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;

namespace GarmeLin.GarroTix
{
	/// <summary>
	/// Adds tab, argument-list and transaction-property conversion on top of the shared pattern
	/// import state.
	/// </summary>
	internal class TalroVo : PatternImportHelper
	{
		/// <summary>
		/// Returns true only when the tab was treated as the general tab. Callers can pass that
		/// back as hasGeneralTab, so a later main-transaction tab takes the parallel-transaction
		/// path.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool ConvertTabularNode(XmlElement levelElement, XmlElement entityManagerTab, bool useTransactionInTabularAttributes, bool hasGeneralTab)
		{
			// When the transaction is not to be used in tabular attributes, the tab is marked
			// NotInDisplay.
			if (!useTransactionInTabularAttributes)
			{
				XmlAttribute useTransaction = entityManagerTab.OwnerDocument.CreateAttribute("useTransaction");
				useTransaction.Value = "NotInDisplay";
				entityManagerTab.Attributes.Append(useTransaction);
			}
			entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;
			string transactionName = GetTabTransactionName(entityManagerTab);
			XmlElement modes = (XmlElement)entityManagerTab.SelectSingleNode("modes");
			if (modes == null)
			{
				modes = entityManagerTab.OwnerDocument.CreateElement("modes");
			}
			bool hasUpdateAction = false;
			bool hasDeleteAction = false;
			string updateCondition = "";
			string deleteCondition = "";
			// An update or delete action with an empty gxobject is removed and becomes a mode. One
			// with a gxobject is kept but renamed, so it no longer matches either name. If several
			// match, the last condition seen wins.
			foreach (XmlNode action in entityManagerTab.SelectNodes("actions/action"))
			{
				if (action.Attributes["name"].Value.ToLower() == "update")
				{
					if (string.IsNullOrEmpty(action.Attributes["gxobject"].Value))
					{
						hasUpdateAction = true;
						updateCondition = action.Attributes["condition"].Value;
						RemoveElement((XmlElement)action);
					}
					else
					{
						action.Attributes["name"].Value = "UserUpdate";
					}
				}
				if (action.Attributes["name"].Value.ToLower() == "delete")
				{
					if (string.IsNullOrEmpty(action.Attributes["gxobject"].Value))
					{
						hasDeleteAction = true;
						deleteCondition = action.Attributes["condition"].Value;
						RemoveElement((XmlElement)action);
					}
					else
					{
						action.Attributes["name"].Value = "UserDelete";
					}
				}
			}
			// Both mode attributes are always added. They stay empty when a matching action was
			// found and are set to "False" otherwise.
			modes.Attributes.Append(modes.OwnerDocument.CreateAttribute("Update"));
			modes.Attributes.Append(modes.OwnerDocument.CreateAttribute("Delete"));
			if (!hasUpdateAction)
			{
				modes.Attributes["Update"].Value = "False";
			}
			if (!hasDeleteAction)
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
			// Appending also moves an existing modes element to the end of the tab.
			entityManagerTab.AppendChild(modes);
			// The web panel named by wcname is queued as obsolete on both paths.
			obsoleteObjects.Add(new KBObjectNameKey((KBModel)currentModel, ObjClass.WebPanel, new QualifiedName(entityManagerTab.Attributes["wcname"].Value)));
			// An empty transaction name counts as the main transaction. This path is taken only
			// while no general tab has been produced.
			if ((transactionName == "" || transactionName == mainTransactionName) && !hasGeneralTab)
			{
				if (oldSettingsFile.GetGeneralTabName(mainTransactionName) == entityManagerTab.Attributes["wcname"].Value)
				{
					entityManagerTab.Attributes["name"].Value = "<default>";
				}
				else
				{
					entityManagerTab.Attributes["name"].Value = "H" + entityManagerTab.Attributes["wcname"].Value;
				}
				// Each linked attribute is resolved to the web panel named "H" plus its corrected
				// name, then registered with its argument string. A failed lookup is logged
				// against the tab instead of stopping the conversion.
				foreach (XmlNode attribute in entityManagerTab.SelectNodes("attributes/attribute"))
				{
					XmlNode link = attribute.SelectSingleNode("link");
					if (link != null)
					{
						string webPanelName = link.Attributes["webpanel"].Value;
						if (webPanelName == null)
						{
							LogInstanceError(entityManagerTab, String.Format("Link to web panel {0} not found. Add link to converted object in {1} transaction attribute webpanelproperty", webPanelName, attribute.Attributes["attribute"].Value));
						}
						else
						{
							Jalnora.Genexus.Common.Objects.WebPanel webPanel = Jalnora.Genexus.Common.Objects.WebPanel.Get(currentModel, new QualifiedName("H" + CorrectWebPanelName(webPanelName)));
							if (webPanel == null)
							{
								LogInstanceError(entityManagerTab, String.Format("Link to web panel {0} not found. Add link to converted object in {1} transaction attribute webpanelproperty", webPanelName, attribute.Attributes["attribute"].Value));
							}
							else if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, attribute.Attributes["attribute"].Value) != null)
							{
								_autoLinkTransactionAttribute.Add(new AutoLinkTransactionAttribute(Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, attribute.Attributes["attribute"].Value).Name, new KBObjectReference(webPanel.Key), ConvertParametersNodeToString(link.SelectNodes("arguments/argument"))));
							}
							else
							{
								LogInstanceError(entityManagerTab, String.Format("Attribute {0} referenced in 90 General Tab not found on KB", attribute.Attributes["attribute"].Value));
							}
						}
					}
					// autolink="false" is recorded separately, even for attributes that also have
					// a link.
					if (attribute.Attributes["autolink"].Value.ToLower() == "false")
					{
						Jalnora.Genexus.Common.Objects.Attribute kbAttribute = Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, attribute.Attributes["attribute"].Value);
						if (kbAttribute != null)
						{
							_autoLinkTransactionAttribute.Add(new AutoLinkTransactionAttribute(kbAttribute.Name, "False"));
						}
					}
				}
				// SelectNodes runs again here, so the actions removed above are not visited. Every
				// remaining action is limited to display mode, and any existing condition is kept
				// with an "and".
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
				HandleAutoLinkTab(entityManagerTab, "general");
				return true;
			}
			if (transactionName == string.Empty)
			{
				transactionName = mainTransactionName;
			}
			// The tab becomes the default tab when its wcname equals the load-level name built
			// from the main and tab transactions.
			string defaultTabName = Util.TransactionLoadLevelName(mainTransactionName, transactionName);
			if (entityManagerTab.Attributes["wcname"].Value == defaultTabName)
			{
				entityManagerTab.Attributes["name"].Value = "<default>";
			}
			else
			{
				entityManagerTab.Attributes["name"].Value = "H" + entityManagerTab.Attributes["wcname"].Value;
			}
			transactionName = GetTransactionNameInKB(transactionName);
			SetRelatedTransactionInTab(entityManagerTab, transactionName);
			HandleAutoLinkTab(entityManagerTab, "paralelTransaction");
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string ConvertParametersNodeToString(XmlNodeList xmlNodeList)
		{
			if (xmlNodeList.Count == 0)
			{
				return string.Empty;
			}
			return string.Join(", ", from XmlNode node in xmlNodeList
				where !((XmlElement)node).InnerText.Equals((((XmlElement)node).GetAttribute("name") ?? "") + ((((XmlElement)node).GetAttribute("defaultValue") != string.Empty) ? "/*??*/" : string.Empty))
				select (((XmlElement)node).GetAttribute("name") ?? "") + ((((XmlElement)node).GetAttribute("defaultValue") != string.Empty) ? "/*??*/" : string.Empty));
		}

		/// <summary>
		/// Returns false without changing anything when the transaction structure has no attribute
		/// by that name. Otherwise it sets the property and returns true.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool SetPropertyInTransactionAttribute(Jalnora.Genexus.Common.Objects.Transaction trn, string attributeName, string propertyName, object value)
		{
			TransactionAttribute transactionAttribute = (TransactionAttribute)trn.Structure.GetAttribute(attributeName);
			if (transactionAttribute == null)
			{
				return false;
			}
			transactionAttribute.Properties.SetPropertyValue(propertyName, value);
			return true;
		}
	}
}
