/*
 * Rewrites the XML description of an entity manager tab into the layout used for pattern import,
 * and records side effects on the shared import state. ConvertTabularNode marks the tab's built-in
 * update and delete actions as edit modes and decides whether the tab is a parallel transaction or
 * a general tab. It then hands the tab to ConvertGeneralTabNode. Along the way it queues the old
 * web component as obsolete and collects auto-link settings for transaction attributes.
 * ConvertParametersNodeToString and SetPropertyInTransactionAttribute are small helpers for link
 * arguments and attribute properties.
 */
using LanviRa.Utils;
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Helpers.Structures;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Udm.Framework;
using Artech.Genexus.Common.Parts;
using Artech.Architecture.Common.Entities;
using Artech.Architecture.Common.Packages;
using LanviRa.Resources;

namespace GarmeLin.GarroTix
{
	internal class TalroVo : PatternImportHelper
	{


		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool ConvertTabularNode(XmlElement levelElement, XmlElement entityManagerTab, bool useTransactionInTabularAttributes, bool hasGeneralTab)
		{
			// When tabular attributes should not use the transaction, the tab is tagged so the
			// transaction is not shown in display mode.
			if (!useTransactionInTabularAttributes)
			{
				XmlAttribute useTransactionAttribute = entityManagerTab.OwnerDocument.CreateAttribute("useTransaction");
				useTransactionAttribute.Value = "NotInDisplay";
				entityManagerTab.Attributes.Append(useTransactionAttribute);
			}
			entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;
			string tabTransactionName = GetTabTransactionName(entityManagerTab);
			// An existing modes element is reused; otherwise a new one is built and appended to
			// the tab further down.
			XmlElement modesElement = (XmlElement)entityManagerTab.SelectSingleNode("modes");
			if (modesElement == null)
			{
				modesElement = entityManagerTab.OwnerDocument.CreateElement("modes");
			}
			bool hasUpdate = false;
			bool hasDelete = false;
			string updateCondition = "";
			string deleteCondition = "";
			foreach (XmlNode actionNode in entityManagerTab.SelectNodes("actions/action"))
			{
				// Only actions whose gxobject is empty count as the tab's own update or delete;
				// actions that call an object are renamed so they stay ordinary user actions.
				if (actionNode.Attributes["name"].Value.ToLower() == "update")
				{
					if (string.IsNullOrEmpty(actionNode.Attributes["gxobject"].Value))
					{
						hasUpdate = true;
						updateCondition = actionNode.Attributes["condition"].Value;
						replaceNodeConcurrencyBy((XmlElement)actionNode);
					}
					else
					{
						actionNode.Attributes["name"].Value = "UserUpdate";
					}
				}
				if (actionNode.Attributes["name"].Value.ToLower() == "delete")
				{
					if (string.IsNullOrEmpty(actionNode.Attributes["gxobject"].Value))
					{
						hasDelete = true;
						deleteCondition = actionNode.Attributes["condition"].Value;
						replaceNodeConcurrencyBy((XmlElement)actionNode);
					}
					else
					{
						actionNode.Attributes["name"].Value = "UserDelete";
					}
				}
			}
			// The new attributes start with an empty value, and only a missing action sets them to
			// False, so a present action leaves Update or Delete empty.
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
			// The tab's old web component is always queued as obsolete, before either conversion
			// path runs.
			this.obsoleteObjects.Add(new KBObjectNameKey(currentModel, ObjClass.WebPanel, new QualifiedName(entityManagerTab.Attributes["wcname"].Value)));
			// Example: main transaction Customer and tab transaction CustomerAddress give
			// CustomerCustomerAddress, and a tab whose wcname matches it becomes the default tab.
			if (hasGeneralTab || (tabTransactionName != "" && !string.Equals(tabTransactionName, mainTransactionName)))
			{
				if (tabTransactionName == string.Empty)
				{
					tabTransactionName = (string)mainTransactionName;
				}
				string parallelTabName = mainTransactionName + tabTransactionName;
				if (entityManagerTab.Attributes["wcname"].Value == parallelTabName)
				{
					entityManagerTab.Attributes["name"].Value = "<default>";
				}
				else
				{
					entityManagerTab.Attributes["name"].Value = "H" + entityManagerTab.Attributes["wcname"].Value;
				}
				this.SetRelatedTransactionInTab(entityManagerTab, tabTransactionName);
				this.ConvertGeneralTabNode(entityManagerTab, "paralelTransaction");
				return false;
			}
			// For a general tab, the default is whichever web component the old settings map to
			// the main transaction.
			if (string.Equals(oldSettingsFile[mainTransactionName], entityManagerTab.Attributes["wcname"].Value))
			{
				entityManagerTab.Attributes["name"].Value = "<default>";
			}
			else
			{
				entityManagerTab.Attributes["name"].Value = "H" + entityManagerTab.Attributes["wcname"].Value;
			}
			foreach (XmlNode attributeNode in entityManagerTab.SelectNodes("attributes/attribute"))
			{
				string attributeName = attributeNode.Attributes["attribute"].Value;
				// A link is turned into an auto-link entry only when the linked panel exists under
				// its H-prefixed tab name and the attribute exists in the model; otherwise an
				// error is logged and the attribute is skipped.
				if (attributeNode.SelectSingleNode("link") != null)
				{
					string webPanelName = attributeNode.SelectSingleNode("link").Attributes["webpanel"].Value;
					if (webPanelName != null)
					{
						WebPanel webPanel = (WebPanel)this.currentModel.Objects.Get(new QualifiedName("H" + this.GetTransactionTabName(webPanelName)));
						if (webPanel == null)
						{
							LogInstanceError(entityManagerTab, string.Format("Link to web panel {0} not found. Add link to converted object in {1} transaction attribute webpanelproperty", webPanelName, attributeName));
						}
						else if (this.currentModel.GetTransactionAttribute(attributeName) == null)
						{
							LogInstanceError(entityManagerTab, string.Format("Attribute {0} referenced in 90 General Tab not found on KB", attributeName));
						}
						else
						{
							this._autoLinkTransactionAttribute.Add(new AutoLinkTransactionAttribute(Convert.ToString(this.currentModel.GetTransactionAttribute(attributeName).WebPanelProperty), new KBObjectReference(webPanel.Key), this.ConvertParametersNodeToString(attributeNode.SelectSingleNode("link").SelectNodes("arguments/argument"))));
						}
					}
					else
					{
						LogInstanceError(entityManagerTab, string.Format("Link to web panel {0} not found. Add link to converted object in {1} transaction attribute webpanelproperty", webPanelName, attributeName));
					}
				}
				// An attribute with autolink false gets an entry that turns auto-linking off, but
				// only when it exists in the model.
				if (attributeNode.Attributes["autolink"].Value.ToLower() == "false" && this.currentModel.GetTransactionAttribute(attributeName) != null)
				{
					this._autoLinkTransactionAttribute.Add(new AutoLinkTransactionAttribute(Convert.ToString(this.currentModel.GetTransactionAttribute(attributeName).WebPanelProperty), "False"));
				}
			}
			foreach (XmlNode actionNode in entityManagerTab.SelectNodes("actions/action"))
			{
				// Every action is limited to display mode, for example &X > 0 becomes &X > 0 and
				// (&Mode = K2BTrnMode.Display).
				if (string.IsNullOrEmpty(actionNode.Attributes["condition"].Value))
				{
					actionNode.Attributes["condition"].Value = "&Mode = K2BTrnMode.Display";
				}
				else
				{
					actionNode.Attributes["condition"].Value = actionNode.Attributes["condition"].Value + " and (&Mode = K2BTrnMode.Display)";
				}
			}
			this.ConvertGeneralTabNode(entityManagerTab, "general");
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string ConvertParametersNodeToString(XmlNodeList xmlNodeList)
		{
			bool flag = xmlNodeList.Count == 0;
			string result;
			if (flag)
			{
				result = string.Empty;
			}
			else
			{
				// Arguments with empty text are dropped and the rest get the transaction prefix,
				// joined with a comma and a space; an empty list gives an empty string.
				result = string.Join(", ", xmlNodeList.Cast<XmlNode>().Where((XmlNode node) => !string.IsNullOrEmpty(node.InnerText)).Select((XmlNode node) => QualifiedName.Prefix(ObjClass.Transaction) + node.InnerText));
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool SetPropertyInTransactionAttribute(Transaction trn, string attributeName, string propertyName, object value)
		{
			// Looks the attribute up by name in the given transaction and sets the user-defined
			// property only if it is found; the return value reports whether it was set.
			TransactionAttribute transactionAttribute2 = (TransactionAttribute)trn.Attributes.Get(attributeName);
			bool flag = !(transactionAttribute2 == null);
			bool result;
			if (flag)
			{
				transactionAttribute2.UDPs.Set(propertyName, value);
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}
	}
}
