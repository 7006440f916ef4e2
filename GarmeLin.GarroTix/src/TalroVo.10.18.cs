/*
 * Converts one entity-manager tab XML element into pattern form and sends it to either a general
 * section or a parallel-transaction section, returning true only for the general case. Plain
 * update and delete actions become flags and conditions on a modes element. In the general case,
 * tab attribute links and autolink settings are collected as auto-link entries on the shared
 * _autoLinkTransactionAttribute list, and ConvertParametersNodeToString builds their argument
 * text. Every call also adds the tab's web component to obsoleteObjects.
 * SetPropertyInTransactionAttribute is a separate helper that sets one property on a named
 * transaction attribute.
 */
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Properties;
using Jalnora.Packages.Patterns.Custom;
using Jalnora.Packages.Patterns.Objects.EntityAPI;
using Jalnora.Udm.Framework;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml;
using System.Xml.XPath;

namespace GarmeLin.GarroTix
{
	partial class TalroVo : PatternImportHelper
	{
        [MethodImpl(MethodImplOptions.NoInlining)]
		public bool ConvertTabularNode(XmlElement levelElement, XmlElement entityManagerTab, bool useTransactionInTabularAttributes, bool hasGeneralTab)
		{
			string transactionName;
			XmlElement modesNode;
			bool canDelete, canUpdate;
			string delCondition, updCondition;
			XmlAttribute useAttr;
			IEnumerator enumNodes;
			string webPanelName;
			WebPanel webPanel;
			string tabComponentName;

			// XmlAttributeCollection.Append replaces any attribute of the same name, so a
			// useTransaction value already on the tab is overwritten with NotInDisplay.
			if (!useTransactionInTabularAttributes)
			{
				useAttr = entityManagerTab.OwnerDocument.CreateAttribute("useTransaction");
				useAttr.Value = "NotInDisplay";
				entityManagerTab.Attributes.Append(useAttr);
			}

			// The description takes the original name here because both later paths overwrite name
			// with "<default>" or an "H"-prefixed name.
			entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;

			transactionName = GetTabTransactionName(entityManagerTab);

			// An existing modes child is reused; otherwise a detached element is created, and the
			// AppendChild call further down attaches it or moves the existing one to the end.
			modesNode = (XmlElement)entityManagerTab.SelectSingleNode("modes");

			if (modesNode == null)
			{
				modesNode = entityManagerTab.OwnerDocument.CreateElement("modes");
			}

			canUpdate = false;
			canDelete = false;
			updCondition = "";
			delCondition = "";

			// Update and delete actions that name a gxobject are kept and renamed UserUpdate or
			// UserDelete. Those without one are removed, and only their flag and condition are
			// kept; if several match, the last condition wins. Names are matched
			// case-insensitively.
			enumNodes = entityManagerTab.SelectNodes("actions/action").GetEnumerator();
			while (enumNodes.MoveNext())
			{
				XmlNode actionNode = (XmlNode)enumNodes.Current;
				if (actionNode.Attributes["name"].Value.ToLower() == "update")
				{
					if (!string.IsNullOrEmpty(actionNode.Attributes["gxobject"].Value))
					{
						actionNode.Attributes["name"].Value = "UserUpdate";
					}
					else
					{
						canUpdate = true;
						updCondition = actionNode.Attributes["condition"].Value;
						RemoveAction((XmlElement)actionNode);
					}
				}
				if (actionNode.Attributes["name"].Value.ToLower() == "delete")
				{
					if (!string.IsNullOrEmpty(actionNode.Attributes["gxobject"].Value))
					{
						actionNode.Attributes["name"].Value = "UserDelete";
					}
					else
					{
						canDelete = true;
						delCondition = actionNode.Attributes["condition"].Value;
						RemoveAction((XmlElement)actionNode);
					}
				}
			}

			// Append replaces existing Update and Delete attributes with empty ones, so earlier
			// values are lost. Each ends up either "False" or an empty string when a plain action
			// was found.
			modesNode.Attributes.Append(modesNode.OwnerDocument.CreateAttribute("Update"));
			modesNode.Attributes.Append(modesNode.OwnerDocument.CreateAttribute("Delete"));

			if (!canUpdate)
				modesNode.Attributes["Update"].Value = "False";
			if (!canDelete)
				modesNode.Attributes["Delete"].Value = "False";

			// Condition attributes are added only for non-empty conditions, so a plain action
			// without a condition leaves no UpdateCondition or DeleteCondition.
			if (updCondition != "")
			{
				modesNode.Attributes.Append(modesNode.OwnerDocument.CreateAttribute("UpdateCondition"));
				modesNode.Attributes["UpdateCondition"].Value = updCondition;
			}
			if (delCondition != "")
			{
				modesNode.Attributes.Append(modesNode.OwnerDocument.CreateAttribute("DeleteCondition"));
				modesNode.Attributes["DeleteCondition"].Value = delCondition;
			}

			entityManagerTab.AppendChild(modesNode);

			obsoleteObjects.Add(new KBObjectNameKey(currentModel, ObjClass.WebPanel, new QualifiedName(entityManagerTab.Attributes["wcname"].Value)));

			// General-tab path: applies when the tab has no transaction or uses the main one, and
			// hasGeneralTab is false. The tab becomes "<default>" if its wcname matches the old
			// general component; otherwise, for example, wcname "Orders" gives "HOrders".
			if ((transactionName == "" || transactionName == mainTransactionName) && !hasGeneralTab)
			{
				if (oldSettingsFile.GetGeneralTabComponentName(mainTransactionName) == entityManagerTab.Attributes["wcname"].Value)
					entityManagerTab.Attributes["name"].Value = "<default>";
				else
					entityManagerTab.Attributes["name"].Value = "H" + entityManagerTab.Attributes["wcname"].Value;

				// Each linked tab attribute is mapped to the converted web panel "H" plus its
				// converted name. A missing webpanel attribute, a missing panel or an attribute
				// not in the KB is logged, and the link is skipped.
				enumNodes = entityManagerTab.SelectNodes("attributes/attribute").GetEnumerator();
				while (enumNodes.MoveNext())
				{
					XmlNode tabAttributeNode = (XmlNode)enumNodes.Current;
					if (tabAttributeNode.SelectSingleNode("link") != null)
					{
						webPanelName = tabAttributeNode.SelectSingleNode("link").Attributes["webpanel"]?.Value;
						if (webPanelName == null)
						{
							LogInstanceError(entityManagerTab, string.Format("Link to web panel {0} not found. Add link to converted object in {1} transaction attribute webpanelproperty", webPanelName, tabAttributeNode.Attributes["attribute"].Value));
						}
						else
						{
							webPanel = WebPanel.Get(currentModel, new QualifiedName("H" + GetConvertedObjectName(webPanelName)));
							if (webPanel == null)
							{
								LogInstanceError(entityManagerTab, string.Format("Link to web panel {0} not found. Add link to converted object in {1} transaction attribute webpanelproperty", webPanelName, tabAttributeNode.Attributes["attribute"].Value));
							}
							else if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, tabAttributeNode.Attributes["attribute"].Value) == null)
							{
								LogInstanceError(entityManagerTab, string.Format("Attribute {0} referenced in 90 General Tab not found on KB", tabAttributeNode.Attributes["attribute"].Value));
							}
							else
							{
								_autoLinkTransactionAttribute.Add(new AutoLinkTransactionAttribute(Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, tabAttributeNode.Attributes["attribute"].Value).Name, new KBObjectReference(webPanel.Key), ConvertParametersNodeToString(tabAttributeNode.SelectSingleNode("link").SelectNodes("arguments/argument"))));
							}
						}
					}

					// This check is independent of the link branch, so one attribute can get both
					// a link entry and a "False" autolink entry.
					if (tabAttributeNode.Attributes["autolink"].Value.ToLower() == "false")
					{
						if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, tabAttributeNode.Attributes["attribute"].Value) != null)
						{
							_autoLinkTransactionAttribute.Add(new AutoLinkTransactionAttribute(Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, tabAttributeNode.Attributes["attribute"].Value).Name, "False"));
						}
					}
				}

				enumNodes = entityManagerTab.SelectNodes("actions/action").GetEnumerator();
				while (enumNodes.MoveNext())
				{
					XmlNode actionNode = (XmlNode)enumNodes.Current;
					// Tab actions are limited to display mode. An existing condition is ANDed, so
					// "&X > 0" becomes "&X > 0 and (&Mode = SELDAZOTrnMode.Display)".
					if (string.IsNullOrEmpty(actionNode.Attributes["condition"].Value))
					{
						actionNode.Attributes["condition"].Value = "&Mode = SELDAZOTrnMode.Display";
					}
					else
					{
						XmlAttribute conditionAttr = actionNode.Attributes["condition"];
						conditionAttr.Value = conditionAttr.Value + " and (&Mode = SELDAZOTrnMode.Display)";
					}
				}

				// Only the general path returns true, after writing the tab under the "general"
				// section.
				WriteToEMPattern(entityManagerTab, "general");
				return true;
			}

			// Parallel-transaction path: a tab without a transaction falls back to the main one
			// before its component name is looked up.
			if (transactionName == "")
				transactionName = mainTransactionName;

			tabComponentName = GetTabComponentName(mainTransactionName, transactionName);

			if (entityManagerTab.Attributes["wcname"].Value == tabComponentName)
				entityManagerTab.Attributes["name"].Value = "<default>";
			else
				entityManagerTab.Attributes["name"].Value = "H" + entityManagerTab.Attributes["wcname"].Value;

			// The KB-side transaction name is resolved before the tab is linked to it, and the
			// method returns false.
			transactionName = GetTransactionNameInKB(transactionName);
			SetRelatedTransactionInTab(entityManagerTab, transactionName);
			WriteToEMPattern(entityManagerTab, "paralelTransaction");
			return false;
		}
		
        [MethodImpl(MethodImplOptions.NoInlining)]
		public string ConvertParametersNodeToString(XmlNodeList xmlNodeList)
		{
			// Only element nodes contribute their inner text, so arguments "&A" and "&B" give "&A,
			// &B"; an empty list gives an empty string.
			if (xmlNodeList.Count > 0)
				return string.Join(", ",
					xmlNodeList.Cast<XmlNode>()
					.Where(node => node.NodeType == XmlNodeType.Element)
					.Select(node => node.InnerText));

			return string.Empty;
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
		public bool SetPropertyInTransactionAttribute(Transaction trn, string attributeName, string propertyName, object value)
		{
			// Returns true only after the property is set on an attribute found by name; a null
			// lookup returns false and changes nothing.
			TransactionAttribute attribute = (TransactionAttribute)(trn.Attributes[attributeName]);
            if (attribute != null)
            {
                attribute.Properties.SetPropertyValue(propertyName, value);
                return true;
            }

            return false;
		}
	}
}
