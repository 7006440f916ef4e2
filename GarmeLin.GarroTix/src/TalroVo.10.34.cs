/*
 * Converts one entity-manager tab element of a pattern instance XML into its new form. It marks
 * the tab's transaction use, builds a modes element from the built-in update and delete actions,
 * and records the tab's web component as an obsolete web panel. A tab that names no transaction or
 * the main one, when no general tab exists yet, becomes the general tab: its attribute links and
 * autolink flags are added to _autoLinkTransactionAttribute, and its actions are limited to
 * display mode. Any other tab is tied to its transaction through SetRelatedTransactionInTab. The
 * return value tells whether the tab became the general tab.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Xml;

using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Types;

using Artech.Packages.Patterns.Custom;
using Artech.Udm.Framework;
using LanviRa.Utils;
using GarmeLin.K2B.Common;
using GarmeLin.K2B.Common.Objects;
using Artech.Genexus.Common;

namespace GarmeLin.GarroTix
{
	internal partial class TalroVo : PatternImportHelper
	{
		#region General: ConvertTabularNode

		/// <summary>
		/// Returns if the entity has general tab
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool ConvertTabularNode(XmlElement levelElement, XmlElement entityManagerTab, bool useTransactionInTabularAttributes, bool hasGeneralTab)
		{
			// When tabular attributes must not use the transaction, the tab gets
			// useTransaction="NotInDisplay"; otherwise no such attribute is written.
			if (!useTransactionInTabularAttributes)
			{
				XmlAttribute modesAttribute = entityManagerTab.OwnerDocument.CreateAttribute("useTransaction");
				modesAttribute.Value = "NotInDisplay";
				entityManagerTab.Attributes.Append(modesAttribute);
			}

			// The description takes the tab name before the name is rewritten further down, so it
			// keeps the original name.
			entityManagerTab.GetAttributeNode("description").Value = entityManagerTab.GetAttributeNode("name").Value;

			string tabTransactionName = GetTabTransactionName(entityManagerTab);

			XmlElement modes = entityManagerTab.SelectSingleNode("modes") as XmlElement;

			// A modes element created here is attached to the tab only after its attributes are
			// set; an existing one is appended again, which moves it to the end of the tab's
			// children.
			if (modes == null)
				modes = entityManagerTab.OwnerDocument.CreateElement("modes");

			bool hasUpdate = false;
			bool hasDelete = false;
			string upCondition = "";
			string deleteCondition = "";

			// An update or delete action with an empty gxobject is the built-in mode: it sets the
			// flag and supplies the condition, and the last such action wins. An action that calls
			// a gxobject is renamed UserUpdate or UserDelete instead, so it stays an ordinary
			// action.
			foreach (XmlNode actionNode in entityManagerTab.SelectNodes("actions/action"))
			{
				if (actionNode.Attributes["name"].Value.ToLower() == "update")
				{
					if (String.IsNullOrEmpty(actionNode.Attributes["gxobject"].Value))
					{
						hasUpdate = true;
						upCondition = actionNode.Attributes["condition"].Value;
						this.ConvertCommonMethods((XmlElement)actionNode);
					}
					else
						actionNode.Attributes["name"].Value = "UserUpdate";
				}

				// The name is read again here, so an action just renamed to UserUpdate matches
				// neither branch.
				if (actionNode.Attributes["name"].Value.ToLower() == "delete")
				{
					if (String.IsNullOrEmpty(actionNode.Attributes["gxobject"].Value))
					{
						hasDelete = true;
						deleteCondition = actionNode.Attributes["condition"].Value;
						this.ConvertCommonMethods((XmlElement)actionNode);
					}
					else
						actionNode.Attributes["name"].Value = "UserDelete";
				}
			}

			// Both attributes start empty and are set to "False" only when no built-in action was
			// found.
			modes.Attributes.Append(modes.OwnerDocument.CreateAttribute("Update"));
			modes.Attributes.Append(modes.OwnerDocument.CreateAttribute("Delete"));

			if (!hasUpdate)
				modes.Attributes["Update"].Value = "False";

			if (!hasDelete)
				modes.Attributes["Delete"].Value = "False";

			// Condition attributes are written only for a nonempty condition.
			if (upCondition != "")
			{
				modes.Attributes.Append(modes.OwnerDocument.CreateAttribute("UpdateCondition"));
				modes.Attributes["UpdateCondition"].Value = upCondition;
			}

			if (deleteCondition != "")
			{
				modes.Attributes.Append(modes.OwnerDocument.CreateAttribute("DeleteCondition"));
				modes.Attributes["DeleteCondition"].Value = deleteCondition;
			}

			entityManagerTab.AppendChild(modes);

			// Every tab's wcname is registered as obsolete, whichever branch follows.
			this.obsoleteObjects.Add(new KBObjectNameKey(this.currentModel, ObjClass.WebPanel, new QualifiedName(entityManagerTab.Attributes["wcname"].Value)));

			// General-tab case. With mainTransactionName "Customer" and oldSettingsFile "Ent", a
			// wcname of "EntCustomer" becomes "<default>", while "CustomerInfo" becomes
			// "HCustomerInfo".
			if ((tabTransactionName == "" || tabTransactionName == this.mainTransactionName) && !hasGeneralTab)
			{
				if (string.Concat(this.oldSettingsFile, this.mainTransactionName) == entityManagerTab.Attributes["wcname"].Value)
					entityManagerTab.GetAttributeNode("name").Value = "<default>";
				else
					entityManagerTab.GetAttributeNode("name").Value = "H" + entityManagerTab.Attributes["wcname"].Value;

				foreach (XmlNode attributeNode in entityManagerTab.SelectNodes("attributes/attribute"))
				{
					if (attributeNode.SelectSingleNode("link") != null)
					{
						// The link target is looked up as "H" plus the converted name. A missing
						// panel or a missing attribute logs an error, and no link entry is added.
						string webPanelName = attributeNode.SelectSingleNode("link").Attributes["webpanel"].Value;
						if (webPanelName == null)
						{
							this.LogInstanceError(entityManagerTab, String.Format("Link to web panel {0} not found. Add link to converted object in {1} transaction attribute webpanelproperty", webPanelName, attributeNode.Attributes["attribute"].Value));
						}
						else
						{
							WebPanel webPanel = WebPanel.Get(this.currentModel, new QualifiedName("H" + this.GetConvertedWebPanelName(webPanelName)));

							if (webPanel == null)
							{
								this.LogInstanceError(entityManagerTab, String.Format("Link to web panel {0} not found. Add link to converted object in {1} transaction attribute webpanelproperty", webPanelName, attributeNode.Attributes["attribute"].Value));
							}
							else if (Jalnora.Genexus.Common.Objects.Attribute.Get(this.currentModel, attributeNode.Attributes["attribute"].Value) != null)
							{
								this._autoLinkTransactionAttribute.Add(
									new AutoLinkTransactionAttribute(
										Jalnora.Genexus.Common.Objects.Attribute.Get(this.currentModel, attributeNode.Attributes["attribute"].Value).Name,
										new KBObjectReference(webPanel.Key),
										this.ConvertParametersNodeToString(attributeNode.SelectSingleNode("link").SelectNodes("arguments/argument"))
										)
									);
							}
							else
							{
								this.LogInstanceError(entityManagerTab, String.Format("Attribute {0} referenced in 90 General Tab not found on KB", attributeNode.Attributes["attribute"].Value));
							}
						}
					}

					// This check is separate from the link above, so one attribute can get both a
					// link entry and a "False" autolink entry.
					if (attributeNode.Attributes["autolink"].Value.ToLower() == "false" &&
						Jalnora.Genexus.Common.Objects.Attribute.Get(this.currentModel, attributeNode.Attributes["attribute"].Value) != null)
					{
						this._autoLinkTransactionAttribute.Add(
							new AutoLinkTransactionAttribute(
								Jalnora.Genexus.Common.Objects.Attribute.Get(this.currentModel, attributeNode.Attributes["attribute"].Value).Name,
								"False"
								)
							);
					}
				}

				// Each action is limited to display mode. An existing condition "&IsAdmin" becomes
				// "(&IsAdmin) and (&Mode = K2BTrnMode.Display)".
				foreach (XmlNode actionNode in entityManagerTab.SelectNodes("actions/action"))
				{
					if (!String.IsNullOrEmpty(actionNode.Attributes["condition"].Value))
						actionNode.Attributes["condition"].Value = "(" + actionNode.Attributes["condition"].Value + ") and (&Mode = K2BTrnMode.Display)";
					else
						actionNode.Attributes["condition"].Value = "&Mode = K2BTrnMode.Display";
				}
				this.ConvertCommonMethods(entityManagerTab, "general");

				return true;
			}

			// An empty transaction name reaches this point only when a general tab already exists,
			// and it falls back to the main transaction.
			if (tabTransactionName == string.Empty)
				tabTransactionName = (string)this.mainTransactionName;

			// The default tab name joins the main transaction name with the tab's transaction
			// name. For example, "Customer" and "Invoice" give "CustomerInvoice".
			string defaultTabName = string.Concat(this.mainTransactionName, tabTransactionName);

			if (entityManagerTab.Attributes["wcname"].Value == defaultTabName)
				entityManagerTab.GetAttributeNode("name").Value = "<default>";
			else
				entityManagerTab.GetAttributeNode("name").Value = "H" + entityManagerTab.Attributes["wcname"].Value;

			this.SetRelatedTransactionInTab(entityManagerTab, tabTransactionName);
			this.ConvertCommonMethods(entityManagerTab, "paralelTransaction");

			return false;
		}
		#endregion

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string ConvertParametersNodeToString(XmlNodeList xmlNodeList)
		{
			// An empty argument list gives an empty string.
			if (xmlNodeList.Count == 0)
				return string.Empty;

			// Arguments with an empty name or value are dropped. For example, (A,1), (B,""), (C,2)
			// gives "A = 1, C = 2".
			return string.Join(", ", xmlNodeList.Cast<XmlNode>().Where(x => !string.IsNullOrEmpty(x.SelectSingleNode("name").InnerText) && !string.IsNullOrEmpty(x.SelectSingleNode("value").InnerText)).Select(x => string.Format(CultureInfo.InvariantCulture, "{0} = {1}", x.SelectSingleNode("name").InnerText, x.SelectSingleNode("value").InnerText)));
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool SetPropertyInTransactionAttribute(Transaction trn, string attributeName, string propertyName, object value)
		{
			// An attribute that is not in the transaction returns false, and no property is set.
			TransactionAttribute att = trn.Attributes.Get(attributeName);

			if (att == null)
				return false;

			att.SetPropertyValue(propertyName, value);

			return true;
		}
	}
}
