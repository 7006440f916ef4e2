/*
 * Rewrites one tab element of an entity-manager pattern instance in place, turning it into either
 * a "general" tab or a "paralelTransaction" tab. Built-in update and delete actions on the tab
 * become flags and conditions on a modes element. Links and autolink settings on the general tab's
 * attributes are collected into the class's _autoLinkTransactionAttribute list, with link
 * arguments flattened to text by ConvertParametersNodeToString. The tab's web component is added
 * to obsoleteObjects. SetPropertyInTransactionAttribute sets one property on a named attribute of
 * a transaction and reports whether that attribute was found.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework;
using Artech.Common.Helpers.Errors;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.Patterns;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Artech.Packages.Patterns.Custom;
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace GarmeLin.GarroTix
{
	internal partial class TalroVo : PatternImportHelper
	{
		#region Methods
		/// <summary>
		/// Returns true when the tab was converted to the general tab and false when it was
		/// converted to a parallel transaction tab.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool ConvertTabularNode(XmlElement levelElement, XmlElement entityManagerTab, bool useTransactionInTabularAttributes, bool hasGeneralTab)
		{
			// Tabs whose tabular attributes should not use the transaction are marked with
			// useTransaction="NotInDisplay".
			if (!useTransactionInTabularAttributes)
			{
				XmlAttribute useTransactionAtt = entityManagerTab.OwnerDocument.CreateAttribute("useTransaction");
				useTransactionAtt.Value = "NotInDisplay";
				entityManagerTab.Attributes.Append(useTransactionAtt);
			}
			// The description must be copied here, because name is overwritten further down with
			// "<default>" or "H" plus the wcname.
			entityManagerTab.Attributes["description"].Value = entityManagerTab.Attributes["name"].Value;

			string transactionName = GetTabTransactionName(entityManagerTab);
			string wpName;

			// An existing modes element is reused, otherwise a new one is built. Either way it is
			// appended at the end of the tab later on.
			XmlElement modesElm = entityManagerTab.SelectSingleNode("modes") as XmlElement;
			if (modesElm == null)
			{
				modesElm = entityManagerTab.OwnerDocument.CreateElement("modes");
			}

			bool hasUpdateAction = false;
			bool hasDeleteAction = false;
			string updateCondition = "";
			string deleteCondition = "";
			// An update or delete action with an empty gxobject counts as the built-in mode: its
			// condition is kept and the action is removed. One with a gxobject is renamed to
			// UserUpdate or UserDelete. If several built-in actions match, the last condition
			// wins.
			foreach (XmlNode actionNode in entityManagerTab.SelectNodes(@"actions/action"))
			{
				if (actionNode.Attributes["name"].Value.ToLower() == "update")
				{
					if (string.IsNullOrEmpty(actionNode.Attributes["gxobject"].Value))
					{
						hasUpdateAction = true;
						updateCondition = actionNode.Attributes["condition"].Value;
						RemoveElement((XmlElement)actionNode);
					}
					else
					{
						actionNode.Attributes["name"].Value = "UserUpdate";
					}
				}
				else if (actionNode.Attributes["name"].Value.ToLower() == "delete")
				{
					if (string.IsNullOrEmpty(actionNode.Attributes["gxobject"].Value))
					{
						hasDeleteAction = true;
						deleteCondition = actionNode.Attributes["condition"].Value;
						RemoveElement((XmlElement)actionNode);
					}
					else
					{
						actionNode.Attributes["name"].Value = "UserDelete";
					}
				}
			}

			// Both attributes start empty and are set to "False" only when no built-in action was
			// found. For example, a tab with a built-in update and no delete gets Update="" and
			// Delete="False".
			modesElm.Attributes.Append(modesElm.OwnerDocument.CreateAttribute("Update"));
			modesElm.Attributes.Append(modesElm.OwnerDocument.CreateAttribute("Delete"));
			if (!hasUpdateAction)
			{
				modesElm.GetAttributeNode("Update").Value = "False";
			}
			if (!hasDeleteAction)
			{
				modesElm.GetAttributeNode("Delete").Value = "False";
			}
			// Condition attributes are written only when the removed action had a non-empty
			// condition.
			if (updateCondition != "")
			{
				modesElm.Attributes.Append(modesElm.OwnerDocument.CreateAttribute("UpdateCondition"));
				modesElm.GetAttributeNode("UpdateCondition").Value = updateCondition;
			}
			if (deleteCondition != "")
			{
				modesElm.Attributes.Append(modesElm.OwnerDocument.CreateAttribute("DeleteCondition"));
				modesElm.GetAttributeNode("DeleteCondition").Value = deleteCondition;
			}
			entityManagerTab.AppendChild(modesElm);

			obsoleteObjects.Add(new KBObjectNameKey(currentModel, ObjClass.WebPanel, new QualifiedName(entityManagerTab.Attributes["wcname"].Value)));

			// The tab becomes the general tab only if it has no transaction or uses the main one,
			// and no general tab exists yet.
			if ((transactionName == "" || transactionName == mainTransactionName) && !hasGeneralTab)
			{
				#region General Tab
				if (oldSettingsFile.GetGeneralTabWebComponentName(mainTransactionName) == entityManagerTab.Attributes["wcname"].Value)
				{
					entityManagerTab.GetAttributeNode("name").Value = "<default>";
				}
				else
				{
					entityManagerTab.GetAttributeNode("name").Value = "H" + entityManagerTab.Attributes["wcname"].Value;
				}

				// For each linked attribute, the target web panel is looked up as "H" plus the
				// converted panel name. A link is recorded only when both the panel and the KB
				// attribute exist; otherwise an error is logged against the instance.
				foreach (XmlNode attNode in entityManagerTab.SelectNodes("attributes/attribute"))
				{
					if (attNode.SelectSingleNode("link") != null)
					{
						wpName = attNode.SelectSingleNode("link").Attributes["webpanel"].Value;
						if (wpName != null)
						{
							WebPanel wpInfo = WebPanel.Get(currentModel, new QualifiedName("H" + ConvertPatternObjectName(wpName)));
							if (wpInfo != null)
							{
								if (Attribute.Get(currentModel, attNode.Attributes["attribute"].Value) != null)
								{
									_autoLinkTransactionAttribute.Add(new AutoLinkTransactionAttribute(
												Attribute.Get(currentModel, attNode.Attributes["attribute"].Value).Name,
												new KBObjectReference(wpInfo.Key),
												ConvertParametersNodeToString(attNode.SelectSingleNode("link").SelectNodes("arguments/argument"))
										));
								}
								else
								{
									LogInstanceError(entityManagerTab, string.Format("Attribute {0} referenced in 90 General Tab not found on KB", attNode.Attributes["attribute"].Value));
								}
							}
							else
							{
								LogInstanceError(entityManagerTab, string.Format("Link to web panel {0} not found. Add link to converted object in {1} transaction attribute webpanelproperty", wpName, attNode.Attributes["attribute"].Value));
							}
						}
						else
						{
							LogInstanceError(entityManagerTab, string.Format("Link to web panel {0} not found. Add link to converted object in {1} transaction attribute webpanelproperty", wpName, attNode.Attributes["attribute"].Value));
						}
					}
					// An explicit autolink="false" is recorded as "False" only for attributes
					// found in the KB. Attributes that are not found are skipped without logging.
					if (attNode.Attributes["autolink"].Value.ToLower() == "false")
					{
						if (Attribute.Get(currentModel, attNode.Attributes["attribute"].Value) != null)
						{
							_autoLinkTransactionAttribute.Add(new AutoLinkTransactionAttribute(
										Attribute.Get(currentModel, attNode.Attributes["attribute"].Value).Name, "False"));
						}
					}
				}

				// Every action left on the general tab is limited to display mode. For example,
				// "&X > 0" becomes "&X > 0 and (&Mode = K2BTrnMode.Display)", and an empty
				// condition becomes just the display check.
				foreach (XmlNode actionNode in entityManagerTab.SelectNodes(@"actions/action"))
				{
					XmlAttribute conditionAtt = actionNode.Attributes["condition"];
					if (string.IsNullOrEmpty(conditionAtt.Value))
					{
						conditionAtt.Value = "&Mode = K2BTrnMode.Display";
					}
					else
					{
						conditionAtt.Value = conditionAtt.Value + " and (&Mode = K2BTrnMode.Display)";
					}
				}

				RenameElement(entityManagerTab, "general");
				return true;
				#endregion
			}

			// A tab with no transaction falls back to the main one. The default web component name
			// is the two names joined, so main "Customer" and tab "Invoice" give
			// "CustomerInvoice".
			if (transactionName == string.Empty)
			{
				transactionName = mainTransactionName;
			}
			string wcName = mainTransactionName + transactionName;
			if (entityManagerTab.Attributes["wcname"].Value == wcName)
			{
				entityManagerTab.GetAttributeNode("name").Value = "<default>";
			}
			else
			{
				entityManagerTab.GetAttributeNode("name").Value = "H" + entityManagerTab.Attributes["wcname"].Value;
			}
			// The name is resolved to its KB form before it is set as the tab's related
			// transaction.
			transactionName = GetTransactionNameInKB(transactionName);
			SetRelatedTransactionInTab(entityManagerTab, transactionName);
			RenameElement(entityManagerTab, "paralelTransaction");
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string ConvertParametersNodeToString(XmlNodeList xmlNodeList)
		{
			// Returns the value attributes joined with ", ", skipping nodes that have none. For
			// example, values A and B give "A, B", and an empty list gives an empty string.
			if (xmlNodeList.Count == 0)
			{
				return string.Empty;
			}
			return string.Join(", ",
				xmlNodeList
				.Cast<XmlNode>()
				.Where(n => n.Attributes["value"] != null)
				.Select(n => n.Attributes["value"].Value));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool SetPropertyInTransactionAttribute(Transaction trn, string attributeName, string propertyName, object value)
		{
			// When the lookup yields null, nothing is set and false is returned.
			TransactionAttribute attr = (TransactionAttribute)trn.Attributes.Get(attributeName);
			if (attr != null)
			{
				attr.Properties.Set(propertyName, value);
				return true;
			}
			return false;
		}
		#endregion
	}
}
