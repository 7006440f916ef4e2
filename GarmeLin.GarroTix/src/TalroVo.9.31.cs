/*
 * Rewrites one tab element of the pattern XML in place and records what it implies in state shared
 * across the class. ConvertTabularNode turns the tab's update and delete actions into a modes
 * element and queues the tab's old web component in obsoleteObjects. It then either handles the
 * tab as the main transaction's general tab, collecting link and autolink settings into
 * _autoLinkTransactionAttribute, or binds it to a related transaction. It reads currentModel,
 * mainTransactionName and oldSettingsFile, so these must be set before it runs.
 * ConvertParametersNodeToString formats the link arguments stored in those autolink entries.
 */
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using GarmeLin.K2B.Common;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.Common;
using GxAttribute = Artech.Genexus.Common.Objects.Attribute;

namespace GarmeLin.GarroTix
{
	internal partial class TalroVo : PatternImportHelper
	{
		/// <summary>
		/// Returns true only when the tab was processed as the general tab of the main transaction,
		/// and false when it was bound to another transaction.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool ConvertTabularNode(XmlElement levelElement, XmlElement entityManagerTab, bool useTransactionInTabularAttributes, bool hasGeneralTab)
		{
			string mainTransaction = "";
			XmlElement modes = null;
			bool updAttExist = false, delAttExist = false;
			string updAttCondition = "", delAttCondition = "";
			XmlAttribute useTransactionAttribute = null;
			string linkObjName = null;
			WebPanel linkWebPanel = null;
			string panelNameToCompare;

			// When tabular attributes must not use the transaction, the tab is marked
			// NotInDisplay.
			if (!useTransactionInTabularAttributes)
			{
				useTransactionAttribute = entityManagerTab.OwnerDocument.CreateAttribute("useTransaction");
				useTransactionAttribute.Value = "NotInDisplay";
				entityManagerTab.Attributes.Append(useTransactionAttribute);
			}

			// The description copies the original name here, before the name is replaced with
			// "<default>" or an "H" name further down.
			entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;
			mainTransaction = GetTabTransactionName(entityManagerTab);

			modes = entityManagerTab.SelectSingleNode("modes") as XmlElement;

			// A newly created modes element is detached until the AppendChild below; if it already
			// existed, that call moves it to the end of the tab.
			if (modes == null)
				modes = entityManagerTab.OwnerDocument.CreateElement("modes");

			foreach (XmlNode node in entityManagerTab.SelectNodes("actions/action"))
			{
				// Only an update action with an empty gxobject counts as the standard mode; one
				// bound to an object is kept as a user action under a new name.
				if (node.Attributes["name"].Value.ToLower() == "update")
				{
					if (string.IsNullOrEmpty(node.Attributes["gxobject"].Value))
					{
						updAttExist = true;
						updAttCondition = node.Attributes["condition"].Value;
						ProcessStandardAction(node as XmlElement);
					}
					else
						node.Attributes["name"].Value = "UserUpdate";
				}

				// An action renamed UserUpdate above no longer matches here, so one action never
				// feeds both modes.
				if (node.Attributes["name"].Value.ToLower() == "delete")
				{
					if (string.IsNullOrEmpty(node.Attributes["gxobject"].Value))
					{
						delAttExist = true;
						delAttCondition = node.Attributes["condition"].Value;
						ProcessStandardAction(node as XmlElement);
					}
					else
						node.Attributes["name"].Value = "UserDelete";
				}
			}

			// Both attributes start empty and get "False" only when the matching standard action
			// is missing.
			modes.Attributes.Append(modes.OwnerDocument.CreateAttribute("Update"));
			modes.Attributes.Append(modes.OwnerDocument.CreateAttribute("Delete"));

			if (!updAttExist)
				modes.Attributes["Update"].Value = "False";

			if (!delAttExist)
				modes.Attributes["Delete"].Value = "False";

			if (updAttCondition != "")
			{
				modes.Attributes.Append(modes.OwnerDocument.CreateAttribute("UpdateCondition"));
				modes.Attributes["UpdateCondition"].Value = updAttCondition;
			}

			if (delAttCondition != "")
			{
				modes.Attributes.Append(modes.OwnerDocument.CreateAttribute("DeleteCondition"));
				modes.Attributes["DeleteCondition"].Value = delAttCondition;
			}

			entityManagerTab.AppendChild(modes);

			// The tab's web panel is queued as obsolete in both branches below.
			obsoleteObjects.Add(new KBObjectNameKey(currentModel, ObjClass.WebPanel, new QualifiedName(entityManagerTab.Attributes["wcname"].Value)));

			// An empty tab transaction counts as the main transaction, but a tab file that already
			// has a general tab always goes to the related-transaction branch.
			if (((mainTransaction == "") || (mainTransaction == mainTransactionName)) && !hasGeneralTab)
			{
				// Only the component that the old settings name as the main transaction's tabular
				// component becomes "<default>". For example, wcname "Customer" becomes
				// "HCustomer".
				if (oldSettingsFile.GetTabularComponentName(mainTransactionName) == entityManagerTab.Attributes["wcname"].Value)
					entityManagerTab.Attributes["name"].Value = "<default>";
				else
					entityManagerTab.Attributes["name"].Value = "H" + entityManagerTab.Attributes["wcname"].Value;

				foreach (XmlNode attributeNode in entityManagerTab.SelectNodes("attributes/attribute"))
				{
					if (attributeNode.SelectSingleNode("link") != null)
					{
						linkObjName = attributeNode.SelectSingleNode("link").Attributes["webpanel"].Value;
						if (linkObjName != null)
						{
							// The link target is looked up by its converted name with the same "H"
							// prefix given to tabs.
							linkWebPanel = WebPanel.Get(currentModel, new QualifiedName("H" + GetConvertedObjectName(linkObjName)));
							if (linkWebPanel == null)
							{
								LogInstanceError(entityManagerTab, string.Format("Link to web panel {0} not found. Add link to converted object in {1} transaction attribute webpanelproperty", linkObjName, attributeNode.Attributes["attribute"].Value));
							}
							else if (GxAttribute.Get(currentModel, attributeNode.Attributes["attribute"].Value) != null)
							{
								_autoLinkTransactionAttribute.Add(new AutoLinkTransactionAttribute(GxAttribute.Get(currentModel, attributeNode.Attributes["attribute"].Value).Name, new KBObjectReference(linkWebPanel.Key), ConvertParametersNodeToString(attributeNode.SelectSingleNode("link").SelectNodes("arguments/argument"))));
							}
							else
							{
								LogInstanceError(entityManagerTab, string.Format("Attribute {0} referenced in 90 General Tab not found on KB", attributeNode.Attributes["attribute"].Value));
							}
						}
						else
						{
							LogInstanceError(entityManagerTab, string.Format("Link to web panel {0} not found. Add link to converted object in {1} transaction attribute webpanelproperty", linkObjName, attributeNode.Attributes["attribute"].Value));
						}
					}

					// An autolink value of "false" is recorded only when the attribute exists in
					// the model.
					if (attributeNode.Attributes["autolink"].Value.ToLower() == "false")
					{
						if (GxAttribute.Get(currentModel, attributeNode.Attributes["attribute"].Value) != null)
							_autoLinkTransactionAttribute.Add(new AutoLinkTransactionAttribute(GxAttribute.Get(currentModel, attributeNode.Attributes["attribute"].Value).Name, "False"));
					}
				}

				foreach (XmlNode node in entityManagerTab.SelectNodes("actions/action"))
				{
					// Actions are limited to display mode. For example, condition "&Active"
					// becomes "&Active and (&Mode = K2BTrnMode.Display)".
					if (string.IsNullOrEmpty(node.Attributes["condition"].Value))
					{
						node.Attributes["condition"].Value = "&Mode = K2BTrnMode.Display";
					}
					else
					{
						node.Attributes["condition"].Value += " and (&Mode = K2BTrnMode.Display)";
					}
				}

				ProcessGeneral(entityManagerTab, "general");
				return true;
			}

			if (mainTransaction == string.Empty)
				mainTransaction = mainTransactionName;

			// The tab that matches the component name derived from both transaction names becomes
			// the default tab.
			panelNameToCompare = GetTabComponentName(mainTransactionName, mainTransaction);

			if (entityManagerTab.Attributes["wcname"].Value == panelNameToCompare)
				entityManagerTab.Attributes["name"].Value = "<default>";
			else
				entityManagerTab.Attributes["name"].Value = "H" + entityManagerTab.Attributes["wcname"].Value;

			SetRelatedTransactionInTab(entityManagerTab, mainTransaction);
			ProcessGeneral(entityManagerTab, "paralelTransaction");

			return false;
		}

		/// <summary>
		/// Arguments with empty text are dropped. For example, arguments a="1" and b="" yield "a =
		/// 1", and an empty list yields an empty string.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string ConvertParametersNodeToString(XmlNodeList xmlNodeList)
		{
			if (xmlNodeList.Count == 0)
				return string.Empty;

			return string.Join(", ", xmlNodeList.Cast<XmlNode>().Where((XmlNode node) => { return !string.IsNullOrEmpty(node.InnerText); }).Select((XmlNode node) => { return $"{node.Attributes["name"].InnerText} = {node.InnerText}"; }));
		}

		/// <summary>
		/// Returns false without changes when the structure has no TransactionAttribute with that
		/// name.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool SetPropertyInTransactionAttribute(Transaction trn, string attributeName, string propertyName, object value)
		{
			TransactionAttribute attribute = trn.Structure.GetAttribute(attributeName) as TransactionAttribute;
			if (attribute != null)
			{
				attribute.Properties.SetPropertyValue(propertyName, value);
				return true;
			}
			return false;
		}
	}
}
