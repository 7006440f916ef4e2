/*
 * Converts one tab element of an old settings document in place: it fills attributes, builds a
 * modes child from the tab's update and delete actions, and records the tab's old web component as
 * obsolete. The tab then takes one of two paths. It becomes the general tab, with attribute link
 * data collected and action conditions limited to display mode, or it is bound to a related
 * transaction. The members share inherited state: currentModel, mainTransactionName,
 * oldSettingsFile, obsoleteObjects and _autoLinkTransactionAttribute.
 */
using System;
using System.Linq;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Language.Definition;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Architecture.Common.Layouts;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Wizard;
using GarmeLin.K2BCommon;
using Artech.Genexus.Common.Objects;
using System.Xml.XPath;
using Artech.Architecture.Common.Properties;
using Artech.Common.Helpers;
using Artech.Architecture.Common.Objects.Properties;
using Artech.Architecture.Language.Expressions;
using Artech.Architecture.Language.Expressions.Properties;
using Artech.Architecture.Language.Expressions.Grammar;
using Artech.Genexus.Common.Catalogs;

namespace GarmeLin.GarroTix
{
	class TalroVo : PatternImportHelper
	{
		/// <summary>
		/// Returns true when the tab was converted as the general tab and false when it was tied to
		/// a related transaction, so the caller can tell whether a general tab now exists.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

		public bool ConvertTabularNode(XmlElement levelElement, XmlElement entityManagerTab, bool useTransactionInTabularAttributes, bool hasGeneralTab)
		{
			XmlElement modes = null;
			string relatedTransactionName;
			XmlAttribute useTransactionNode;
			bool hasUpdate = false, hasDelete = false;
			string updateCondition, deleteCondition;
			string tabularWCName;

			// The useTransaction attribute is only added when the caller's flag is false.
			if (!useTransactionInTabularAttributes)
			{
				useTransactionNode = entityManagerTab.OwnerDocument.CreateAttribute("useTransaction");
				useTransactionNode.Value = "NotInDisplay";
				entityManagerTab.Attributes.Append(useTransactionNode);
			}
			// The description must be copied here, because the name is overwritten later with
			// "<default>" or "H" plus the wcname.
			entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;

			relatedTransactionName = GetTabTransactionName(entityManagerTab);

			// An existing modes element is reused, and a new one is created otherwise; either way
			// it is appended to the tab further down.
			modes = (XmlElement)entityManagerTab.SelectSingleNode("modes");
			if (modes == null)
				modes = entityManagerTab.OwnerDocument.CreateElement("modes");

			updateCondition = "";
			deleteCondition = "";

			// Only update and delete actions with an empty gxobject count as standard actions,
			// matched case-insensitively. Ones that call an object are renamed UserUpdate or
			// UserDelete. If several standard actions share a name, the last one's condition wins.
			foreach (XmlNode actionNode in entityManagerTab.SelectNodes("actions/action"))
			{
				switch (actionNode.Attributes["name"].Value.ToLower())
				{
					case "update":
						if (string.IsNullOrEmpty(actionNode.Attributes["gxobject"].Value))
						{
							hasUpdate = true;
							updateCondition = actionNode.Attributes["condition"].Value;
							HandleStandardLogicActionProperties(actionNode as XmlElement);
						}
						else
							actionNode.Attributes["name"].Value = "UserUpdate";
						break;
					case "delete":
						if (string.IsNullOrEmpty(actionNode.Attributes["gxobject"].Value))
						{
							hasDelete = true;
							deleteCondition = actionNode.Attributes["condition"].Value;
							HandleStandardLogicActionProperties(actionNode as XmlElement);
						}
						else
							actionNode.Attributes["name"].Value = "UserDelete";
						break;
				}
			}

			// New attributes start with an empty value, and only a missing standard action sets
			// "False", so a present action leaves Update or Delete empty.
			modes.Attributes.Append(modes.OwnerDocument.CreateAttribute("Update"));
			modes.Attributes.Append(modes.OwnerDocument.CreateAttribute("Delete"));
			if (!hasUpdate)
				modes.Attributes["Update"].Value = "False";
			if (!hasDelete)
				modes.Attributes["Delete"].Value = "False";

			// The condition attributes are written only for non-empty conditions. They get the
			// original text, before the display-mode clause is added below.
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

			// The old web component is listed as obsolete on both paths.
			obsoleteObjects.Add(new KBObjectNameKey(currentModel, ObjClass.WebPanel, new QualifiedName(entityManagerTab.Attributes["wcname"].Value)));

			// The general-tab path runs when the tab has no related transaction, or uses the main
			// one, and no general tab has been converted yet.
			if ((relatedTransactionName == "" || relatedTransactionName == mainTransactionName) && !hasGeneralTab)
			{
				// Matching the general tab's web component from the old settings gives
				// "<default>". Any other wcname is prefixed, so "Orders" becomes "HOrders".
				if (GetGeneralTabWCName(oldSettingsFile, mainTransactionName) == entityManagerTab.Attributes["wcname"].Value)
					entityManagerTab.Attributes["name"].Value = "<default>";
				else
					entityManagerTab.Attributes["name"].Value = "H" + entityManagerTab.Attributes["wcname"].Value;

				foreach (XmlNode autoLinkProp in entityManagerTab.SelectNodes("attributes/attribute"))
				{
					string attributeName = autoLinkProp.Attributes["attribute"].Value;
					// A link resolves to the web panel named "H" plus GetWPTrueName of its
					// webpanel value, and its arguments are joined into one string.
					if (autoLinkProp.SelectSingleNode("link") != null)
					{
						string tabularWPName = autoLinkProp.SelectSingleNode("link").Attributes["webpanel"].Value;
						if (tabularWPName == null)
						{
							LogInstanceError(entityManagerTab, String.Format("Link to web panel {0} not found. Add link to converted object in {1} transaction attribute webpanelproperty", tabularWPName, attributeName));
						}
						else
						{
							WebPanel tabularWP = WebPanel.Get(currentModel, new QualifiedName("H" + GetWPTrueName(tabularWPName)));
							if (tabularWP == null)
							{
								LogInstanceError(entityManagerTab, String.Format("Link to web panel {0} not found. Add link to converted object in {1} transaction attribute webpanelproperty", tabularWPName, attributeName));
							}
							else if (Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, attributeName) != null)
							{
								_autoLinkTransactionAttribute.Add(new AutoLinkTransactionAttribute(Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, attributeName).Name, new KBObjectReference(tabularWP.Key), ConvertParametersNodeToString(autoLinkProp.SelectSingleNode("link").SelectNodes("arguments/argument"))));
							}
							else
								LogInstanceError(entityManagerTab, String.Format("Attribute {0} referenced in 90 General Tab not found on KB", attributeName));
						}
					}

					// An autolink of false is recorded as a separate entry, and only for
					// attributes that exist in the model.
					if (autoLinkProp.Attributes["autolink"].Value.ToLower() == "false" && Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, attributeName) != null)
					{
						_autoLinkTransactionAttribute.Add(new AutoLinkTransactionAttribute(Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, attributeName).Name, "False"));
					}
				}

				// Every action is limited to display mode. An empty condition becomes "&Mode =
				// K2BTrnMode.Display", and a condition "X" becomes "X and (&Mode =
				// K2BTrnMode.Display)".
				foreach (XmlNode actionNode in entityManagerTab.SelectNodes("actions/action"))
				{
					if (string.IsNullOrEmpty(actionNode.Attributes["condition"].Value))
						actionNode.Attributes["condition"].Value = "&Mode = K2BTrnMode.Display";
					else
						actionNode.Attributes["condition"].Value = actionNode.Attributes["condition"].Value + " and (&Mode = K2BTrnMode.Display)";
				}

				ConvertTabularEvents(entityManagerTab, "general");
				return true;
			}

			// An empty related name reaches this point only when a general tab already exists, and
			// it falls back to the main transaction.
			if (relatedTransactionName == string.Empty)
				relatedTransactionName = (string)mainTransactionName;

			// The tab's name follows the same rule as the general tab, but it is compared against
			// the tabular web component name for this pair of transactions.
			tabularWCName = GetTabularWCName(mainTransactionName, relatedTransactionName);
			if (entityManagerTab.Attributes["wcname"].Value == tabularWCName)
				entityManagerTab.Attributes["name"].Value = "<default>";
			else
				entityManagerTab.Attributes["name"].Value = "H" + entityManagerTab.Attributes["wcname"].Value;

			SetRelatedTransactionInTab(entityManagerTab, relatedTransactionName);
			ConvertTabularEvents(entityManagerTab, "paralelTransaction");
			return false;
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

		public string ConvertParametersNodeToString(XmlNodeList xmlNodeList)
		{
			// An empty list gives an empty string. Otherwise the inner text of each element node
			// is joined with ", ", so arguments "&A" and "&B" give "&A, &B".
			return (xmlNodeList.Count == 0) ? String.Empty : String.Join(", ", (from XmlNode node in xmlNodeList
																				 where node.NodeType == XmlNodeType.Element
																				 select node.InnerText));
		}
		
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

		public bool SetPropertyInTransactionAttribute(Transaction trn, string attributeName, string propertyName, object value)
		{
			// Returns false when the transaction is null or has no attribute with that name.
			// Returns true only after the property was set.
			TransactionAttribute attr = null;
			if (trn != null)
				attr = (TransactionAttribute)trn.Attributes.Get(attributeName);
			else
				return false;

			if (attr != null)
				attr.SetPropertyValue(propertyName, value);
			else
				return false;

			return true;
		}
	}
}
