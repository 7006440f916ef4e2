/*
 * Converts one tab element of an older pattern settings XML into the newer entity manager tab
 * format, and records the side effects in shared helper state such as obsoleteObjects and
 * _autoLinkTransactionAttribute. ConvertTabularNode rewrites the tab's attributes and actions,
 * then decides whether the tab becomes the general tab or a parallel transaction tab.
 * ConvertParametersNodeToString flattens link arguments for the autolink entries.
 * SetPropertyInTransactionAttribute sets a single property on an attribute in a transaction's
 * structure.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml;

using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Packages.Patterns.Custom;
using GarmeLin.K2B;

namespace GarmeLin.GarroTix
{
	/// <summary>
	/// Import helper that adds tab conversion and transaction-attribute utilities on top of
	/// PatternImportHelper's shared conversion state.
	/// </summary>
	internal class TalroVo : PatternImportHelper
	{
		/// <summary>
		/// Returns true when the tab was converted as the general tab and false when it was
		/// converted as a parallel transaction tab. It mutates entityManagerTab in place and
		/// expects it to carry name, description and wcname attributes.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool ConvertTabularNode(XmlElement levelElement, XmlElement entityManagerTab, bool useTransactionInTabularAttributes, bool hasGeneralTab)
		{
			if (useTransactionInTabularAttributes == false)
			{
				XmlAttribute useTransactionAttribute = entityManagerTab.OwnerDocument.CreateAttribute("useTransaction");
				useTransactionAttribute.Value = "NotInDisplay";
				entityManagerTab.Attributes.Append(useTransactionAttribute);
			}

			entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;

			string transactionName = GetTabTransactionName(entityManagerTab);

			XmlElement modesElem = (XmlElement)entityManagerTab.SelectSingleNode("modes");
			if (modesElem == null)
				modesElem = entityManagerTab.OwnerDocument.CreateElement("modes");

			bool hasUpdate = false;
			bool hasDelete = false;
			string updateCondition = "";
			string deleteCondition = "";

			// Update and Delete actions without a gxobject are removed and turned into modes
			// settings. Ones that point to an object are kept as user actions under a new name. If
			// several such actions exist, the last condition seen wins.
			foreach (XmlNode action in entityManagerTab.SelectNodes("actions/action"))
			{
				if (action.Attributes["name"].Value.ToLower() == "update")
				{
					if (string.IsNullOrEmpty(action.Attributes["gxobject"].Value))
					{
						hasUpdate = true;
						updateCondition = action.Attributes["condition"].Value;
						RemoveActionNode((XmlElement)action);
					}
					else
						action.Attributes["name"].Value = "UserUpdate";
				}
				if (action.Attributes["name"].Value.ToLower() == "delete")
				{
					if (string.IsNullOrEmpty(action.Attributes["gxobject"].Value))
					{
						hasDelete = true;
						deleteCondition = action.Attributes["condition"].Value;
						RemoveActionNode((XmlElement)action);
					}
					else
						action.Attributes["name"].Value = "UserDelete";
				}
			}

			// Both mode attributes are always added. They are set to "False" only when no matching
			// built-in action was found, and otherwise stay empty.
			modesElem.Attributes.Append(modesElem.OwnerDocument.CreateAttribute("Update"));
			modesElem.Attributes.Append(modesElem.OwnerDocument.CreateAttribute("Delete"));
			if (!hasUpdate)
				modesElem.Attributes["Update"].Value = "False";
			if (!hasDelete)
				modesElem.Attributes["Delete"].Value = "False";
			// Conditions are written only when non-empty, so an action without a condition adds no
			// UpdateCondition or DeleteCondition attribute.
			if (updateCondition != "")
			{
				modesElem.Attributes.Append(modesElem.OwnerDocument.CreateAttribute("UpdateCondition"));
				modesElem.Attributes["UpdateCondition"].Value = updateCondition;
			}
			if (deleteCondition != "")
			{
				modesElem.Attributes.Append(modesElem.OwnerDocument.CreateAttribute("DeleteCondition"));
				modesElem.Attributes["DeleteCondition"].Value = deleteCondition;
			}
			entityManagerTab.AppendChild(modesElem);

			string wcname = entityManagerTab.Attributes["wcname"].Value;
			// The old tab's web component is queued as obsolete whichever branch follows.
			obsoleteObjects.Add(new KBObjectNameKey(currentModel, ObjClass.WebPanel, new QualifiedName(wcname)));

			// A tab for no transaction, or for the main one, becomes the general tab unless one
			// already exists. With hasGeneralTab set, it falls through to the parallel-tab path
			// instead.
			if ((transactionName == "" || transactionName == mainTransactionName) && !hasGeneralTab)
			{
				// Naming example: for wcname "Customer", the tab is named "<default>" when it
				// matches the old general-tab component, and "HCustomer" otherwise.
				if (oldSettingsFile.GetGeneralTabWebComponentName(mainTransactionName) == entityManagerTab.Attributes["wcname"].Value)
					entityManagerTab.Attributes["name"].Value = "<default>";
				else
					entityManagerTab.Attributes["name"].Value = "H" + entityManagerTab.Attributes["wcname"].Value;

				foreach (XmlNode attribute in entityManagerTab.SelectNodes("attributes/attribute"))
				{
					if (attribute.SelectSingleNode("link") != null)
					{
						string webPanelName = attribute.SelectSingleNode("link").Attributes["webpanel"].Value;
						if (webPanelName != null)
						{
							// The lookup applies the same "H" prefix used for renamed tabs, so it
							// finds the converted object rather than the old one.
							WebPanel webPanel = WebPanel.Get(currentModel, new QualifiedName("H" + ReplaceInvalidCharactersInObjectName(webPanelName)));
							if (webPanel == null)
							{
								LogInstanceError(entityManagerTab, string.Format("Link to web panel {0} not found. Add link to converted object in {1} transaction attribute webpanelproperty", webPanelName, attribute.Attributes["attribute"].Value));
							}
							else
							{
								Jalnora.Genexus.Common.Objects.Attribute kbAttribute = Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, attribute.Attributes["attribute"].Value);
								if (kbAttribute != null)
									_autoLinkTransactionAttribute.Add(new AutoLinkTransactionAttribute(kbAttribute.Name, new KBObjectReference(webPanel.Key), ConvertParametersNodeToString(attribute.SelectSingleNode("link").SelectNodes("arguments/argument"))));
								else
									LogInstanceError(entityManagerTab, string.Format("Attribute {0} referenced in 90 General Tab not found on KB", attribute.Attributes["attribute"].Value));
							}
						}
						else
						{
							LogInstanceError(entityManagerTab, string.Format("Link to web panel {0} not found. Add link to converted object in {1} transaction attribute webpanelproperty", webPanelName, attribute.Attributes["attribute"].Value));
						}
					}

					// Autolink "false" is recorded for the KB attribute. An attribute missing from
					// the KB is skipped without logging.
					if (attribute.Attributes["autolink"].Value.ToLower() == "false")
					{
						Jalnora.Genexus.Common.Objects.Attribute kbAttribute = Jalnora.Genexus.Common.Objects.Attribute.Get(currentModel, attribute.Attributes["attribute"].Value);
						if (kbAttribute != null)
							_autoLinkTransactionAttribute.Add(new AutoLinkTransactionAttribute(kbAttribute.Name, "False"));
					}
				}

				foreach (XmlNode action in entityManagerTab.SelectNodes("actions/action"))
				{
					// General-tab actions are limited to display mode; an existing condition is
					// kept and combined with it, e.g. "X" becomes "(X) and (&Mode =
					// K2BTrnMode.Display)".
					if (string.IsNullOrEmpty(action.Attributes["condition"].Value))
						action.Attributes["condition"].Value = "&Mode = K2BTrnMode.Display";
					else
						action.Attributes["condition"].Value = "(" + action.Attributes["condition"].Value + ") and (&Mode = K2BTrnMode.Display)";
				}

				AddParalelAttribute(entityManagerTab, "general");
				return true;
			}

			// Example: with main transaction "Invoice" and tab transaction "Line", only wcname
			// "InvoiceLine" gets "<default>". An empty transaction name compares against
			// "InvoiceInvoice".
			if (transactionName == string.Empty)
				transactionName = mainTransactionName;

			string defaultWcname = mainTransactionName + transactionName;
			if (entityManagerTab.Attributes["wcname"].Value == defaultWcname)
				entityManagerTab.Attributes["name"].Value = "<default>";
			else
				entityManagerTab.Attributes["name"].Value = "H" + entityManagerTab.Attributes["wcname"].Value;

			// The name is resolved to its KB form before being stored as the tab's related
			// transaction.
			transactionName = GetTransactionNameInKB(transactionName);
			SetRelatedTransactionInTab(entityManagerTab, transactionName);
			AddParalelAttribute(entityManagerTab, "paralelTransaction");
			return false;
		}


		[MethodImpl(MethodImplOptions.NoInlining)]
		public string ConvertParametersNodeToString(XmlNodeList xmlNodeList)
		{
			// Nodes whose Attributes is null, such as text or comment nodes, are skipped. Two
			// arguments "A" and "B" yield "A, B".
			if (xmlNodeList.Count == 0)
				return string.Empty;
			else
				return String.Join(", ", xmlNodeList.Cast<XmlNode>().Where(node => node.Attributes != null).Select(node => node.InnerText));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool SetPropertyInTransactionAttribute(Transaction trn, string attributeName, string propertyName,
		object value)
		{
			// Returns false without changing anything when the attribute is not in the
			// transaction's structure, so callers can report it.
			TransactionAttribute trnAtt = trn.Structure.GetAttribute(attributeName);
			if (trnAtt == null)
				return false;
			trnAtt.Properties.SetPropertyValue(propertyName, value);
			return true;
		}
	}
}
