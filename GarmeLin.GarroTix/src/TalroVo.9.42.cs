/*
 * Converts one XML tab element into the newer tab format and classifies it as either the general
 * tab or a parallel-transaction tab, returning true for the general case. It rewrites the tab's
 * update and delete actions into a `modes` child and queues the tab's web component in
 * `obsoleteObjects`. For a general tab it also records attribute links and autolink settings in
 * `_autoLinkTransactionAttribute` and limits every action to display mode. The class fields
 * `currentModel`, `mainTransactionName` and `oldSettingsFile` are read but not changed here.
 */
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using System;
using System.Linq;
using System.Xml;
using CommonAttributes = Artech.Genexus.Common.Objects.Attribute;

namespace GarmeLin.GarroTix
{
	partial class TalroVo: Jalnora.Packages.Patterns.Custom.PatternImportHelper
	{
		public bool ConvertTabularNode(XmlElement levelElement, XmlElement entityManagerTab, bool useTransactionInTabularAttributes, bool hasGeneralTab)
		{
			// When attributes do not use the transaction, the tab is marked `NotInDisplay`.
			if (!useTransactionInTabularAttributes)
			{
				XmlAttribute useTransactionAttribute = entityManagerTab.OwnerDocument.CreateAttribute("useTransaction");
				useTransactionAttribute.Value = "NotInDisplay";
				entityManagerTab.Attributes.Append(useTransactionAttribute);
			}

			// This must run before `name` is replaced further down, so that `description` keeps
			// the original tab name.
			entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;

			string relatedTransactionName = GetTabTransactionName(entityManagerTab);

			// An existing `modes` element is reused, and `AppendChild` below moves it to the end
			// instead of adding it twice.
			XmlElement modes = (XmlElement)entityManagerTab.SelectSingleNode("modes");
			if (modes == null)
				modes = entityManagerTab.OwnerDocument.CreateElement("modes");

			bool hasUpdate = false, hasDelete = false;
			string updateCondition = "", deleteCondition = "";

			foreach (XmlNode node in entityManagerTab.SelectNodes("actions/action"))
			{
				// Only an action with an empty `gxobject` counts as the built-in update; an action
				// that calls an object is renamed `UserUpdate`, so the delete check below skips
				// it. If several built-in updates exist, the last condition wins.
				if (node.Attributes["name"].Value.ToLower() == "update")
				{
					if (string.IsNullOrEmpty(node.Attributes["gxobject"].Value))
					{
						hasUpdate = true;
						updateCondition = node.Attributes["condition"].Value;
						ConvertAttributeNode((XmlElement)node);
					}
					else
					{
						node.Attributes["name"].Value = "UserUpdate";
					}
				}

				if (node.Attributes["name"].Value.ToLower() != "delete")
					continue;

				if (string.IsNullOrEmpty(node.Attributes["gxobject"].Value))
				{
					hasDelete = true;
					deleteCondition = node.Attributes["condition"].Value;
					ConvertAttributeNode((XmlElement)node);
				}
				else
				{
					node.Attributes["name"].Value = "UserDelete";
				}
			}

			// Appending an attribute whose name is already present replaces the old one, so both
			// start empty and are set to `False` only when no built-in action was found.
			modes.Attributes.Append(modes.OwnerDocument.CreateAttribute("Update"));
			modes.Attributes.Append(modes.OwnerDocument.CreateAttribute("Delete"));

			if (!hasUpdate)
				modes.Attributes["Update"].Value = "False";

			if (!hasDelete)
				modes.Attributes["Delete"].Value = "False";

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

			entityManagerTab.AppendChild(modes);

			obsoleteObjects.Add(new KBObjectNameKey(currentModel, ObjClass.WebPanel, new QualifiedName(entityManagerTab.Attributes["wcname"].Value)));

			// A tab that has no related transaction, or whose related transaction is the main one,
			// becomes the general tab, but only while no general tab exists yet.
			if ((relatedTransactionName == "" || relatedTransactionName == mainTransactionName) && !hasGeneralTab)
			{
				if (entityManagerTab.Attributes["wcname"].Value == oldSettingsFile.GetGeneralTabWebComponentName(mainTransactionName))
					entityManagerTab.Attributes["name"].Value = "<default>";
				else
					entityManagerTab.Attributes["name"].Value = string.Concat("H", entityManagerTab.Attributes["wcname"].Value);

				foreach (XmlNode attributeNode in entityManagerTab.SelectNodes("attributes/attribute"))
				{
					// Each linked attribute whose web panel exists as `H` plus the converted name
					// is queued with the types of its link arguments.
					if (attributeNode.SelectSingleNode("link") != null)
					{
						string wpName = attributeNode.SelectSingleNode("link").Attributes["webpanel"]?.Value;
						if (wpName == null)
						{
							LogInstanceError(entityManagerTab, string.Format("Link to web panel {0} not found. Add link to converted object in {1} transaction attribute webpanelproperty", wpName, attributeNode.Attributes["attribute"].Value));
						}
						else
						{
							WebPanel wp = WebPanel.Get(currentModel, new QualifiedName(string.Concat("H", GetConvertedObjectName(wpName))));
							if (wp == null)
							{
								LogInstanceError(entityManagerTab, string.Format("Link to web panel {0} not found. Add link to converted object in {1} transaction attribute webpanelproperty", wpName, attributeNode.Attributes["attribute"].Value));
							}
							else
							{
								CommonAttributes linkedAttribute = CommonAttributes.Get(currentModel, attributeNode.Attributes["attribute"].Value);
								if (linkedAttribute != null)
									_autoLinkTransactionAttribute.Add(new AutoLinkTransactionAttribute(linkedAttribute.Name, new KBObjectReference(wp.Key), ConvertParametersNodeToString(attributeNode.SelectSingleNode("link").SelectNodes("arguments/argument"))));
								else
									LogInstanceError(entityManagerTab, string.Format("Attribute {0} referenced in 90 General Tab not found on KB", attributeNode.Attributes["attribute"].Value));
							}
						}
					}

					// Only attributes with autolink `false` get an explicit `False` entry.
					if (attributeNode.Attributes["autolink"].Value.ToLower() != "false")
						continue;

					CommonAttributes autoLinkAttribute = CommonAttributes.Get(currentModel, attributeNode.Attributes["attribute"].Value);
					if (autoLinkAttribute != null)
						_autoLinkTransactionAttribute.Add(new AutoLinkTransactionAttribute(autoLinkAttribute.Name, "False"));
				}

				foreach (XmlNode actionNode in entityManagerTab.SelectNodes("actions/action"))
				{
					XmlAttribute condition = actionNode.Attributes["condition"];
					// For example, `X` becomes `X and (&Mode = K2BTrnMode.Display)`, and an empty
					// condition becomes just the mode test.
					if (string.IsNullOrEmpty(condition.Value))
						condition.Value = "&Mode = K2BTrnMode.Display";
					else
						condition.Value = string.Concat(condition.Value, " and (&Mode = K2BTrnMode.Display)");
				}

				SetTabType(entityManagerTab, "general");
				return true;
			}

			if (relatedTransactionName == string.Empty)
				relatedTransactionName = mainTransactionName;

			// For example, main `Customer` with related `Invoice` gives `CustomerInvoice`; a
			// matching `wcname` makes the tab `<default>`, and any other name gets the `H` prefix.
			string wcTransactionName = string.Concat(mainTransactionName, relatedTransactionName);

			if (entityManagerTab.Attributes["wcname"].Value == wcTransactionName)
				entityManagerTab.Attributes["name"].Value = "<default>";
			else
				entityManagerTab.Attributes["name"].Value = string.Concat("H", entityManagerTab.Attributes["wcname"].Value);

			SetRelatedTransactionInTab(entityManagerTab, relatedTransactionName);
			SetTabType(entityManagerTab, "paralelTransaction");
			return false;
		}

		public string ConvertParametersNodeToString(XmlNodeList xmlNodeList)
		{
			if (xmlNodeList.Count == 0)
				return string.Empty;

			// For example, three argument nodes with types `A` and `B` and one with no type give
			// `A, B`.
			return string.Join(", ", (from p in xmlNodeList.Cast<XmlNode>()
									  where p.Attributes["type"] != null
									  select p.Attributes["type"].InnerText));
		}
		/// <summary>
		/// Returns false and changes nothing when the transaction's structure has no attribute with
		/// that name.
		/// </summary>
		public bool SetPropertyInTransactionAttribute(Transaction trn, string attributeName, string propertyName, object value)
		{
			TransactionAttribute att = trn.Structure.GetAttribute(attributeName);

			if (att == null)
				return false;

			att.Properties.SetPropertyValue(propertyName, value);

			return true;
		}
	}
}
